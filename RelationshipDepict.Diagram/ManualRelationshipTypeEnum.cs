/*
 * Lists the pairs of object kinds a manual link can join; explicit values keep each pair's number
 * fixed.
 */
namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 人工连线两端对象的类型
    /// </summary>
    public enum ManualRelationshipTypeEnum
    {
        Person_Person = 0,
        Company_Company = 1,
        Person_Company = 2,
        Person_Phone = 3,
        Phone_Phone = 4,
        Phone_Company = 5,
        BankCard_BankCard = 6,
        Person_BankCard = 7,
        BankCard_Company = 8,
        BankCard_Phone = 9,
    }
}
