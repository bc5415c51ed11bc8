/*
 * Extraction operations without explicit values: Add is 0, Update 1, Delete 2.
 */
namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 数据提取操作类型
    /// </summary>
    public enum EnExtractionOperateTypes
    {
        Add,
        Update,
        Delete,
    }
}
