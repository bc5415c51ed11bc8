/*
 * Direction codes: 转入 0, 转出 1, 其他 2.
 */
namespace RelationshipDepict
{
    public enum InOutTransTypes
    {
        转入 = 0,
        转出 = 1,
        其他 = 2,
    }
}
