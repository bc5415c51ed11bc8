namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the WeChat account jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IWXData
    {
        Dto.WXAccountDto GetWXAccountByAccount(string taskId, string account);
    }
}
