/*
 * Numbers kinds of extracted data from 1; unassigned members count on, so Telephone is 3 and
 * MailTags 9.
 */
namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 提取数据类型
    /// </summary>
    public enum EnExtractionDataTypes
    {
        PhoneBill=1,
        MobilePhone = 2,
        Telephone,
        BankBill,
        BankPerson,
        BankOpenAccount,
        MailInfo,
        MailAccount,
        MailTags,
    }
}
