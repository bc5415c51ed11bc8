/*
 * Holds node, link and group data as three strings for exchange.
 */
namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 文件交换数据对象
    /// </summary>
    public class CopyData
    {
        
        public string NodeData;
        public string LinkData;
        public string GroupData;
    }
}
