using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图节点视图模型: one topic of the map, with its parent, level, order and styles.
    /// </summary>
    public class OrgTeamViewModel : HierarchicalNodeViewModel
    {
        private int _ChildCount;
        private bool _IsInEditMode;

        public OrgTeamViewModel()
        {
            Styles = new ObservableDictionary<string, object>();
        }

        public string Id { get; set; }

        public NodeLevelEnum Level { get; set; }

        public int Sort { get; set; }

        public bool IsDrag { get; set; }

        public string StyleName { get; set; }

        public double DiagramScale { get; set; } = 1;

        public OrgTeamViewModel ParentNode { get; private set; }

        public ObservableDictionary<string, object> Styles { get; set; }

        public Font FontStyle => Styles["Font"] as Font;

        public Appearance AppearanceStyle => Styles["Appearance"] as Appearance;

        public Outline OutlineStyles => Styles["Outline"] as Outline;

        public bool CanAddChildLevel { get; set; } = true;

        public bool CanAddSameLevel => Level != NodeLevelEnum.Root;

        public ICommand DropCompletedCommand { get; set; }

        public ICommand ToggleVisibilityCommand { get; set; }

        public int ChildCount
        {
            get { return _ChildCount; }
            set { _ChildCount = value; OnPropertyChanged("ChildCount"); }
        }

        public bool IsInEditMode
        {
            get { return _IsInEditMode; }
            set { _IsInEditMode = value; OnPropertyChanged("IsInEditMode"); }
        }

        /// <summary>
        /// Moves the node under a new parent: it leaves the old parent's children, joins the new
        /// one's, and takes the level below it (the root's children are first level).
        /// </summary>
        public void SetParentNode(OrgTeamViewModel parent)
        {
            if (ParentNode != null)
            {
                ParentNode.Children.Remove(this);
            }
            ParentNode = parent;
            if (parent != null)
            {
                if (!parent.Children.Contains(this))
                {
                    parent.Children.Add(this);
                }
                if (Level != NodeLevelEnum.Outline && Level != NodeLevelEnum.Freedom)
                {
                    Level = parent.Level == NodeLevelEnum.Root ? NodeLevelEnum.First : NodeLevelEnum.Normal;
                }
            }
        }

        /// <summary>
        /// Counts all nodes under this one, at any depth.
        /// </summary>
        public int CalculateChildCount()
        {
            return Children.OfType<OrgTeamViewModel>().Sum(c => 1 + c.CalculateChildCount());
        }

        /// <summary>
        /// Tells the shape to draw the styles again.
        /// </summary>
        public void RefurbishStyle()
        {
            OnPropertyChanged("Styles");
        }

        public void SetIsExpanded(bool isExpanded)
        {
            IsExpanded = isExpanded;
        }
    }

    /// <summary>
    /// 概要节点视图模型: an outline that brackets a group of sibling topics.
    /// </summary>
    public class OutlineViewModel : OrgTeamViewModel
    {
        public OutlineViewModel()
        {
            Level = NodeLevelEnum.Outline;
        }

        public int Direction { get; set; }

        public List<string> OutlineNodes { get; set; } = new List<string>();

        public double OutlineRectWidth { get; set; }

        public double OutlineRectHeight { get; set; }
    }

    /// <summary>
    /// 虚拟节点: the placeholder shown where a dragged topic would land.
    /// </summary>
    public class VirtualModelNode : OrgTeamViewModel
    {
        public VirtualModelNode()
        {
            Level = NodeLevelEnum.Virtual;
        }
    }
}
