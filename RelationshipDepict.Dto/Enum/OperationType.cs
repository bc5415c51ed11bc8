/*
 * None is 0 and the default, so Add is 1, Delete 2, Update 3.
 */
namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OperationType
    {
        None,
        Add,
        Delete,
        Update,
        Merge,
    }
}
