/*
 * Carries a record id and the master account to set on it.
 */
namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 修改账户关联分析的主账号
    /// </summary>
    public class ModifyBankDataDto
    {
        public string Id { get; set; }
        public string MasterAccount { get; set; }
    }

}
