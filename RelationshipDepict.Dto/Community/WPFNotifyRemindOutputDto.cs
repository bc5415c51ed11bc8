namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区的待读提醒
    /// </summary>
    public class WPFNotifyRemindOutputDto
    {
    }
}
