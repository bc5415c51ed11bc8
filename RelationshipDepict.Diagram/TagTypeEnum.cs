/*
 * Six tag object kinds with explicit values 1 to 6, so each name maps to a fixed number.
 */
namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 标签所属对象类型（标签应用的 ObjectType）；账号为 3，与缓存账户标签相同
    /// </summary>
    public enum TagTypeEnum
    {
        Detail = 1,
        Person = 2,
        BankAccount = 3,
        WeChatAccount = 4,
        Company = 5,
        IdCard = 6,
    }
}
