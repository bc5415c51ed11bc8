using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图中的节点外形
    /// </summary>
    public class RelationshipShape : RadDiagramShape
    {
    }

    /// <summary>
    /// 关系图中的连线
    /// </summary>
    public class RelationshipConnection : RadDiagramConnection
    {
    }
}
