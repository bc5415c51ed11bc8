using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using ICommand = System.Windows.Input.ICommand;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图数据源: the topics and links of one map, kept as a tree (every topic but the roots has
    /// a parent), with the converters that turn saved content into view models.
    /// </summary>
    /// <summary>
    /// 虚拟节点位置: the parent a dragged topic would join and its place among the children.
    /// </summary>
    public class VirtualShapePositionInfo
    {
        public OrgTeamViewModel parentNode;

        public int index;
    }

    public class DiagramGraphSource : ObservableGraphSourceBase<OrgTeamViewModel, Link>, IDisposable
    {
        private IUndoRedoService undoRedoService;
        private OrgChartDiagram diagram;
        private VirtualModelNode virtualNode;

        public readonly List<INodeConverter> NodeConverters = new List<INodeConverter>();

        public readonly List<ILinkConverter> LinkConverters = new List<ILinkConverter>();

        public string DiagramId { get; set; }

        public IUndoRedoService UndoRedoService
        {
            get { return undoRedoService; }
            set { undoRedoService = value; OnPropertyChanged("UndoRedoService"); }
        }

        public OrgChartDiagram Diagram
        {
            get { return diagram; }
            set { diagram = value; OnPropertyChanged("Diagram"); }
        }

        public List<CommandBinding> CommandBindingModels { get; set; }

        public ObservableCollection<ContextMenuItem> ContextMenu { get; set; }

        public bool IsContextMenuEnabled { get; set; }

        public bool AutoLayout { get; set; } = true;

        public TreeLayoutType LayoutType { get; set; } = TreeLayoutType.TreeRight;

        public StyleColorModel HBackground { get; set; }

        public bool IsBackgroundSurfaceVisible { get; set; }

        public double Zoom { get; set; } = 1;

        public Rect? Viewport { get; set; }

        public ICommand SelectionChangedCommand { get; set; }

        public ICommand DropCommand { get; set; }

        public ICommand DragOverCommand { get; set; }

        public ICommand DragEnterCommand { get; set; }

        public IEnumerable<OrgTeamViewModel> SelectedItems => InternalItems.Where(T => T.IsSelected);

        public int ShowItemsCount => InternalItems.Count(T => T.Visibility == Visibility.Visible);

        public int SelectedItemsCount => InternalItems.Count(T => T.IsSelected);

        public INodeConverter GetConverter(object model)
        {
            return NodeConverters.FirstOrDefault(T => T.CheckKey(model));
        }

        public ILinkConverter GetLinkConverter(object model)
        {
            return LinkConverters.FirstOrDefault(T => T.CheckKey(model));
        }

        /// <summary>
        /// Converts the content to a topic under parent (none for a root) and adds it through the
        /// undo service; isSelected selects the new topic.
        /// </summary>
        public OrgTeamViewModel AddNodeItem(OrgTeamViewModel parent, object model, bool isSelected = false)
        {
            var converter = GetConverter(model);
            var node = converter?.Converter(model);
            if (node == null)
                return node;
            var command = new UndoableDelegateCommand("Add Node", obj =>
            {
                node.SetParentNode(parent);
                base.AddNode(node);
            }, obj =>
            {
                foreach (var link in InternalLinks.Where(T => T.Source == node || T.Target == node).ToList())
                {
                    base.RemoveLink(link);
                }
                node.SetParentNode(null);
                base.RemoveItem(node);
            });
            if (UndoRedoService != null)
                UndoRedoService.ExecuteCommand(command);
            else
                command.Execute(null);
            converter.Complate(node);
            node.IsSelected = isSelected;
            return node;
        }

        /// <summary>
        /// Converts the content to a link from source to target and adds it; a load adds it
        /// without an undo record.
        /// </summary>
        public Link AddLinkItem(object model, OrgTeamViewModel source, OrgTeamViewModel target, bool isLoad = false)
        {
            var converter = GetLinkConverter(model);
            var link = converter?.Converter(model) ?? new Link();
            link.Source = source;
            link.Target = target;
            if (isLoad || UndoRedoService == null)
            {
                base.AddLink(link);
            }
            else
            {
                UndoRedoService.ExecuteCommand(new UndoableDelegateCommand("Add Link", obj => base.AddLink(link), obj => base.RemoveLink(link)));
            }
            return link;
        }

        /// <summary>
        /// Removes the topics and every link that touches them, as one undoable step.
        /// </summary>
        public void DeleteItems(params OrgTeamViewModel[] items)
        {
            var links = InternalLinks.Where(T => items.Contains(T.Source) || items.Contains(T.Target)).ToList();
            var parents = items.ToDictionary(T => T, T => T.ParentNode);
            var command = new UndoableDelegateCommand("Delete Items", obj =>
            {
                links.ForEach(T => base.RemoveLink(T));
                foreach (var item in items)
                {
                    item.SetParentNode(null);
                    base.RemoveItem(item);
                }
            }, obj =>
            {
                foreach (var item in items)
                {
                    base.AddNode(item);
                    item.SetParentNode(parents[item]);
                }
                links.ForEach(T => base.AddLink(T));
            });
            if (UndoRedoService != null)
                UndoRedoService.ExecuteCommand(command);
            else
                command.Execute(null);
        }

        public void DeleteLinks(params Link[] links)
        {
            var command = new UndoableDelegateCommand("Delete Link", obj =>
            {
                foreach (var link in links)
                    base.RemoveLink(link);
            }, obj =>
            {
                foreach (var link in links)
                    base.AddLink(link);
            });
            if (UndoRedoService != null)
                UndoRedoService.ExecuteCommand(command);
            else
                command.Execute(null);
        }

        /// <summary>
        /// The selected topics with every topic under them.
        /// </summary>
        public List<OrgTeamViewModel> GetFullSelectedNodes()
        {
            var result = new List<OrgTeamViewModel>();
            foreach (var node in GetListNodeToTreeRoot(SelectedItems.ToList()))
            {
                result.AddRange(GetFullTreeNodes(node));
            }
            return result;
        }

        /// <summary>
        /// The topic and all topics under it, parent before children.
        /// </summary>
        public List<OrgTeamViewModel> GetFullTreeNodes(OrgTeamViewModel node)
        {
            var result = new List<OrgTeamViewModel> { node };
            foreach (OrgTeamViewModel child in node.Children)
            {
                result.AddRange(GetFullTreeNodes(child));
            }
            return result;
        }

        /// <summary>
        /// Of the given topics, those with no ancestor among them (the tops of the chosen subtrees).
        /// </summary>
        public List<OrgTeamViewModel> GetListNodeToTreeRoot(List<OrgTeamViewModel> nodes)
        {
            return nodes.Where(T =>
            {
                var parent = T.ParentNode;
                while (parent != null)
                {
                    if (nodes.Contains(parent))
                        return false;
                    parent = parent.ParentNode;
                }
                return true;
            }).ToList();
        }

        /// <summary>
        /// Orders the children of every topic by their Sort value.
        /// </summary>
        public void ResetNodeSort()
        {
            foreach (var node in InternalItems)
            {
                var ordered = node.Children.OfType<OrgTeamViewModel>().OrderBy(T => T.Sort).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    ordered[i].Sort = i;
                    int old = node.Children.IndexOf(ordered[i]);
                    if (old != i)
                        node.Children.Move(old, i);
                }
            }
        }

        /// <summary>
        /// Gives each link the place of its target among the source's children.
        /// </summary>
        public void ResetLinesIndex()
        {
            foreach (var link in InternalLinks)
            {
                if (link.Target != null && link.Target.ParentNode == link.Source)
                    link.Index = link.Target.Sort;
            }
        }

        /// <summary>
        /// Orders each topic's children by the index of the link that reaches them from it, and
        /// stores that order as their Sort.
        /// </summary>
        public void LinkSort()
        {
            foreach (var node in InternalItems)
            {
                var ordered = node.Children.OfType<OrgTeamViewModel>()
                    .Select(T => new { Child = T, Link = InternalLinks.FirstOrDefault(L => L.Source == node && L.Target == T) })
                    .OrderBy(T => T.Link == null || T.Link.Index == int.MinValue ? int.MaxValue : T.Link.Index)
                    .Select(T => T.Child).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    ordered[i].Sort = i;
                    int old = node.Children.IndexOf(ordered[i]);
                    if (old != i)
                        node.Children.Move(old, i);
                }
            }
        }

        public void DataStatistics()
        {
            OnPropertyChanged("ShowItemsCount");
            OnPropertyChanged("SelectedItemsCount");
        }

        /// <summary>
        /// Where a dragged topic would land: under the unselected topic whose shape (widened by
        /// 60 on each side) holds the point and whose centre is nearest, after the children above
        /// the point. Null when no topic is near or there is no diagram.
        /// </summary>
        public VirtualShapePositionInfo GetVirtualPosition(Point point)
        {
            if (Diagram == null)
                return null;
            NodeShapeBase nearest = null;
            double best = double.MaxValue;
            foreach (var shape in Diagram.Shapes.OfType<NodeShapeBase>())
            {
                var vm = shape.DataContext as OrgTeamViewModel;
                if (vm == null || vm.IsSelected || vm is VirtualModelNode || vm.Visibility != Visibility.Visible)
                    continue;
                var bounds = shape.Bounds;
                bounds.Inflate(60, 60);
                if (!bounds.Contains(point))
                    continue;
                var centre = new Point(shape.Bounds.X + shape.Bounds.Width / 2, shape.Bounds.Y + shape.Bounds.Height / 2);
                var distance = (centre - point).Length;
                if (distance < best)
                {
                    best = distance;
                    nearest = shape;
                }
            }
            var parent = nearest?.DataContext as OrgTeamViewModel;
            if (parent == null)
                return null;
            int index = parent.Children.OfType<OrgTeamViewModel>().Count(T => !(T is VirtualModelNode) && T.Position.Y < point.Y);
            return new VirtualShapePositionInfo { parentNode = parent, index = index };
        }

        /// <summary>
        /// Shows the placeholder topic at the given place, linked to its parent; one placeholder at most.
        /// </summary>
        public void AddVirtualNode(VirtualShapePositionInfo position)
        {
            if (virtualNode != null && virtualNode.ParentNode == position.parentNode && virtualNode.Sort == position.index)
                return;
            RemoveVirtualNode();
            var content = new VirtualNodeInfoModel();
            var node = GetConverter(content)?.Converter(content) as VirtualModelNode ?? new VirtualModelNode { Id = content.Id, Content = content };
            node.Sort = position.index;
            node.SetParentNode(position.parentNode);
            virtualNode = node;
            base.AddNode(node);
            base.AddLink(new Link(position.parentNode, node) { Index = position.index });
        }

        public VirtualModelNode GetVirtualNode()
        {
            return virtualNode;
        }

        public void RemoveVirtualNode()
        {
            if (virtualNode != null)
            {
                foreach (var link in InternalLinks.Where(T => T.Target == virtualNode).ToList())
                {
                    base.RemoveLink(link);
                }
                base.RemoveItem(virtualNode);
                virtualNode.SetParentNode(null);
                virtualNode = null;
            }
        }

        public void Dispose()
        {
            RemoveVirtualNode();
            Clear();
            NodeConverters.Clear();
            LinkConverters.Clear();
            UndoRedoService?.Clear();
            Diagram = null;
        }
    }
}
