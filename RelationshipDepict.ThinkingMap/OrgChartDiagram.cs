using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图画布: the diagram control that shows a map's topics and links.
    /// </summary>
    public class OrgChartDiagram : RadDiagram
    {
        private MapToolService toolService;

        /// <summary>
        /// 是否正在编辑节点文字
        /// </summary>
        public bool IsEdit { get; set; }

        /// <summary>
        /// 正在编辑的文本框
        /// </summary>
        public TextBox CurrentTextBox { get; set; }

        /// <summary>
        /// 工具服务 (made on first use over this diagram's service locator)
        /// </summary>
        public MapToolService ToolService
        {
            get { return toolService ?? (toolService = new MapToolService(this, ServiceLocator)); }
        }

        /// <summary>
        /// 中心主题图形: the shape of the root topic.
        /// </summary>
        public NodeShapeBase SubjectShape
        {
            get { return Shapes.OfType<NodeShapeBase>().FirstOrDefault(T => (T.DataContext as OrgTeamViewModel)?.Level == NodeLevelEnum.Root); }
        }

        /// <summary>
        /// The shape showing the topic with this id, or null.
        /// </summary>
        public NodeShapeBase GetShape(string id)
        {
            return Shapes.OfType<NodeShapeBase>().FirstOrDefault(T => T.Id == id);
        }

        /// <summary>
        /// The topic view model with this id, or null.
        /// </summary>
        public OrgTeamViewModel GetShapeVm(string id)
        {
            return GetShape(id)?.DataContext as OrgTeamViewModel;
        }

        /// <summary>
        /// The topic shape under the point (in diagram coordinates), or null.
        /// </summary>
        public NodeShapeBase GetHitTestShape(Point point)
        {
            return Shapes.OfType<NodeShapeBase>().LastOrDefault(T => T.Bounds.Contains(point));
        }

        public Point GetTransformedPointFrom(Point point)
        {
            return GetTransformedPoint(point);
        }

        private TreeLayoutSettings layoutSettings;

        /// <summary>
        /// Lays the topics out as a tree with the given settings, or with the last ones when none
        /// are given.
        /// </summary>
        public void SetLayout(TreeLayoutSettings settings, bool useAnimation = true)
        {
            layoutSettings = settings ?? layoutSettings;
            Layout(LayoutType.Tree, layoutSettings);
        }

        /// <summary>
        /// Scrolls the shape into view.
        /// </summary>
        public void ViewFouseShape(IShape shape)
        {
            if (shape != null)
            {
                BringIntoView(shape.Bounds, true);
            }
        }

        /// <summary>
        /// Ends text editing and drops the selection.
        /// </summary>
        public void ClearProperty()
        {
            IsEdit = false;
            CurrentTextBox = null;
            DeselectAll();
        }
    }

    /// <summary>
    /// 导图图形基类: the shape that shows one topic.
    /// </summary>
    public class ThinkingMapShapeBase : RadDiagramShape
    {
    }

    /// <summary>
    /// 节点图形: a topic shape bound to an OrgTeamViewModel.
    /// </summary>
    public class NodeShapeBase : ThinkingMapShapeBase
    {
        public string Id => (DataContext as OrgTeamViewModel)?.Id;

        /// <summary>
        /// Lets the shape take its content's size again.
        /// </summary>
        public void RestAutoSize()
        {
            Width = double.NaN;
            Height = double.NaN;
            InvalidateMeasure();
        }

        /// <summary>
        /// Makes this the only selected shape.
        /// </summary>
        public void SetSingSeleced()
        {
            var diagram = VisualTreeHelperEx.FindVisualParent<OrgChartDiagram>(this);
            diagram?.DeselectAll();
            IsSelected = true;
        }
    }

    /// <summary>
    /// 文本节点图形
    /// </summary>
    public class TextShape : NodeShapeBase
    {
    }

    /// <summary>
    /// 事项图形
    /// </summary>
    public class ItemShape : TextShape
    {
        /// <summary>
        /// 参与人状态
        /// </summary>
        public enum ParticipantState
        {
            Normal,
            Quit
        }
    }
}
