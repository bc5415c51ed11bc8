/*
 * Eight condition operators with explicit values 0 to 7, so reordering members keeps their
 * numbers.
 */
namespace RelationshipDepict.Import
{
    /// <summary>
    /// 解析模板条件的运算符的类型
    /// </summary>
    public enum OperatorTypes
    {
        包含=0,

        等于=1,
        大于=2,
        小于=3,

        不等于=4,

        不包含=5,

        等于空=6,

        不等于空=7
    }
}
