/*
 * Serves as the graph source behind a Telerik diagram, holding RelationshipNode items and
 * RelationshipLink links and exposing commands, zoom and display settings for binding. Model
 * objects become nodes or links through registered converters, picked by the first CheckKey match;
 * nodes fall back to a default converter. Adding a node, adding or removing a link, and deleting
 * nodes are each wrapped in an UndoableDelegateCommand, handed to UndoRedoService when it is set
 * and otherwise run once directly. Diagram must be assigned before Loaded, which runs once,
 * applies the stored zoom and raises LoadedCompleted. Any change to the item or link collections
 * re-raises the visible, hidden and selected counts.
 */
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using InputBindingModel = RelationshipDepict.ThinkingMap.InputBindingModel;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图数据对象
    /// </summary>
    public class RelationshipDiagramSource : ObservableGraphSourceBase<RelationshipNode, RelationshipLink>
    {
        /// <summary>
        /// Backing field for UndoRedoService; while it is null, every add and remove below runs
        /// immediately with no undo history.
        /// </summary>
        private IUndoRedoService undoRedoService;

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// 删除完成命令
        /// </summary>
        public DelegateCommand DeleteComplateCommand { get; set; }

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 选中的命令
        /// </summary>
        public DelegateCommand SelectionChangedCommand { get; set; }

        /// <summary>
        /// 双击控件
        /// </summary>
        public DelegateCommand ShapeDoubleClickedCommand { get; set; }

        /// <summary>
        /// 连接线双击
        /// </summary>
        public DelegateCommand ConnectionDoubleClickCommand { get; set; }

        /// <summary>
        /// 双击容器
        /// </summary>
        public DelegateCommand ContainerDoubleClickCommand { get; set; }

        /// <summary>
        /// 拖放
        /// </summary>
        public DelegateCommand DropCommand { get; set; }

        /// <summary>
        /// 拖拽进入图元
        /// </summary>
        public DelegateCommand DragEnterCommand { get; set; }

        /// <summary>
        /// 放入前的判断
        /// </summary>
        public Func<object, bool> BeginDropAction;

        /// <summary>
        /// 删除节点前的判断
        /// </summary>
        public Func<List<RelationshipNode>, bool> BeginDeleteItem;

        /// <summary>
        /// 撤销重做服务
        /// </summary>
        public IUndoRedoService UndoRedoService
        {
            get { return undoRedoService; }
            set
            {
                undoRedoService = value;
                OnPropertyChanged(() => UndoRedoService);

                // Registration happens only in this setter, so the service reaches the diagram's
                // ServiceLocator only if Diagram is already set when the service is assigned; the
                // Diagram setter does not register it.
                if (Diagram != null && value != null)
                {
                    //关联
                    Diagram.ServiceLocator.Register(value);
                }
            }
        }

        private List<InputBindingModel> _InputBindingModels;
        public List<InputBindingModel> InputBindingModels
        {
            get { return _InputBindingModels; }
            set
            {
                _InputBindingModels = value;
                OnPropertyChanged(() => InputBindingModels);
            }
        }

        private List<CommandBinding> _CommandBindingModels;
        public List<CommandBinding> CommandBindingModels
        {
            get { return _CommandBindingModels; }
            set
            {
                _CommandBindingModels = value;
                OnPropertyChanged(() => CommandBindingModels);
            }
        }

        private bool _IsContextMenuEnabled;
        public bool IsContextMenuEnabled
        {
            get { return _IsContextMenuEnabled; }
            set
            {
                _IsContextMenuEnabled = value;
                OnPropertyChanged(() => IsContextMenuEnabled);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<ContextMenuItem> _ContextMenu = new System.Collections.ObjectModel.ObservableCollection<ContextMenuItem>();
        /// <summary>
        /// 右键菜单
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ContextMenuItem> ContextMenu
        {
            get { return _ContextMenu; }
            set
            {
                _ContextMenu = value;
                OnPropertyChanged(() => ContextMenu);
            }
        }
        private bool _autoLayout = true;
        /// <summary>
        /// 自动布局
        /// </summary>
        public bool AutoLayout
        {
            get { return _autoLayout; }
            set
            {
                _autoLayout = value;
                OnPropertyChanged(() => AutoLayout);
            }
        }

        /// <summary>
        /// 是否检测自引用节点
        /// </summary>
        public bool IsCheckLinks = true;

        private bool allowDrop = true;
        public bool AllowDrop
        {
            get { return allowDrop; }
            set
            {
                allowDrop = value;
                OnPropertyChanged(() => AllowDrop);
            }
        }

        /// <summary>
        /// The setter only stores the rectangle here, while the getter returns the live Diagram
        /// viewport, or null when there is no diagram. The stored value is what LocaltionZoom later
        /// brings into view.
        /// </summary>
        private Rect? viewport;
        public Rect? Viewport
        {
            get
            {
                return Diagram?.Viewport;
            }
            set
            {
                viewport = value;
            }
        }

        private double _Zoom = 1;
        public double Zoom
        {
            get
            {
                return _Zoom;

            }
            set
            {
                _Zoom = value;
                OnPropertyChanged(() => Zoom);

            }
        }
        /// <summary>
        /// Holds the requested zoom. Before loading completes it is only stored, and Loaded copies
        /// it into Zoom.
        /// </summary>
        private double _LocaltionZoom = 1;
		/// <summary>
		/// 缩放比例
		/// </summary>
		public double LocaltionZoom
        {
            get
            {
                return _LocaltionZoom;

            }
            set
            {
                _LocaltionZoom = value;
                OnPropertyChanged(() => LocaltionZoom);
                //加载完成后有效
                if (IsLoadedComplated)
                {
                    Zoom = value;
                    if (viewport != null)
                    {
                        Diagram.BringIntoView(new Rect(viewport.Value.Location, viewport.Value.Size), true);
                    }

                }
            }
        }
        /// <summary>
        /// 编辑器背景颜色
        /// </summary>
        public Color Background
        {
            get { return _Background; }
            set
            {
                _Background = value;
                OnPropertyChanged(() => Background);
            }
        }

        private Color _Background;
        public bool IsBackgroundSurfaceVisible
        {
            get { return _IsBackgroundSurfaceVisible; }
            set
            {
                _IsBackgroundSurfaceVisible = value;
                OnPropertyChanged(() => IsBackgroundSurfaceVisible);

            }
        }
        private bool _IsBackgroundSurfaceVisible;


        /// <summary>
        /// 选中的边
        /// </summary>
        public List<RelationshipLink> SelectedLinks
        {
            get
            {
                // Builds a new list on every read; links that are selected but not Visible are
                // left out.
                return InternalLinks.Where(T => T.IsSelected && T.Visibility == Visibility.Visible).ToList();
            }
        }
        /// <summary>
        /// 选中的节点
        /// </summary>
        public IEnumerable<RelationshipNode> SelectedItems
        {
            get
            {
                // Returns a lazy query, so each enumeration re-reads the current selection rather
                // than a snapshot.
                return InternalItems.Where(T => T.IsSelected && T.Visibility == Visibility.Visible);
            }
        }

        /// <summary>
		/// 展现节点数量
		/// </summary>
		public int ShowItemsCount
        {
            get
            {
                // A node counts as shown only when it is not IsHide and its Visibility is Visible.
                // HideItemsCount matches exactly the opposite case, so the two counts always add
                // up to the item total.
                return InternalItems.Count(T => !T.IsHide && T.Visibility == Visibility.Visible);
            }
        }
        /// <summary>
        /// 隐藏节点数量
        /// </summary>
        public int HideItemsCount
        {
            get
            {
                return InternalItems.Count(T => T.IsHide || T.Visibility != Visibility.Visible);
            }
        }
        /// <summary>
        /// 展现线的数量
        /// </summary>
        public int ShowLinksCount
        {
            get
            {
                return InternalLinks.Count(T => !T.IsHide && T.Visibility == Visibility.Visible);
            }
        }

        /// <summary>
       /// 隐藏线的数量
       /// </summary>
        public int HideLinksCount
        {
            get
            {
                // Unlike HideItemsCount, this matches only Visibility.Hidden, so a Collapsed link
                // that is not IsHide is counted in neither link total.
                return InternalLinks.Count(T => T.IsHide || T.Visibility == Visibility.Hidden);
            }
        }

        /// <summary>
        /// 选择的节点数量
        /// </summary>
        public int SelectedItemsCount
        {
            get
            {
                return InternalItems.Count(T => T.IsSelected && T.Visibility == Visibility.Visible);
            }
        }
		/// <summary>
		/// 节点转换器
		/// </summary>
		public readonly List<INodeConverter> NodeConverters;

        /// <summary>
        /// Unlike nodes, links have no default converter; GetLinkConverter returns null when
        /// nothing matches.
        /// </summary>
        public readonly List<ILinkConverter> LinkConverters;

        public RelationshipDiagramSource()
        {
            NodeConverters = new List<INodeConverter>();
            // The fallback converter returns null for a null model. Otherwise it returns a bare
            // node whose Name is the model's full type name, for example a node named
            // System.String for a string model.
            DefaultConverter = new NodeConverter<object>("DefaultNode")
            {
                ConverterDelegate = obj =>
                {
                    if (obj == null)
                        return null;
                    return new RelationshipNode
                    {
                        Name = obj.GetType().FullName,

                    };
                }
            };
            LinkConverters = new List<ILinkConverter>();
            // Only these three commands are created here. DropCommand's can-execute check goes
            // through OnDrop, so BeginDropAction can veto a drop.
            LoadedCommand = new DelegateCommand(Loaded);
            ShapeDoubleClickedCommand = new DelegateCommand(ShapeDoubleClicked);
            DropCommand = new DelegateCommand(Drop, OnDrop);
            // Both collections feed the same handler, so adding or removing either a node or a
            // link refreshes all five counts.
            InternalItems.CollectionChanged += InternalData_CollectionChanged;
            InternalLinks.CollectionChanged += InternalData_CollectionChanged;
        }
        /// <summary>
        /// 放入
        /// </summary>
        /// <param name="obj"></param>
        public virtual void Drop(object obj)
        {

        }
        private bool OnDrop(object obj)
        {
            // With no BeginDropAction set, every drop is allowed.
            return BeginDropAction == null ? true : BeginDropAction.Invoke(obj);
        }

        /// <summary>
        /// 双击节点
        /// </summary>
        /// <param name="obj"></param>
        void ShapeDoubleClicked(object obj)
        {
            try
            {
                // Each node looks up its own action under the key "DoubleClicked", and a node with
                // none does nothing. Exceptions from the action are logged and not rethrown.
                if (obj is RelationshipNode node && node != null)
                {
                    var action = node.GetAction("DoubleClicked");
                    action?.Invoke();
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.CatchAndLog(e);
            }
        }
        void SelectionChanged(object obj)
        {
            // Assumes the argument is a SelectionChangedEventArgs; the cast result is used without
            // a null check.
            var args = obj as System.Windows.Controls.SelectionChangedEventArgs;
            if (args.AddedItems.Count != 1)
            {
                //AddedItems.Count大于1，说明是框选，AddedItems.Count=0，说明是取消单个选择
                return;
            }
            // Only a single newly selected node runs its "Selected" action; a single selected link
            // falls through with no effect.
            if (args.AddedItems[0] is RelationshipNode node && node != null)
            {
                var action = node.GetAction("Selected");
                action?.Invoke();
                
                return;
            }
        }
        /// <summary>
        /// 通过对象取值转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public INodeConverter GetConverter(object model)
        {
            // Converters are tried in list order and the first whose CheckKey accepts the model
            // wins, so registration order decides between overlapping converters.
            var converter = NodeConverters.FirstOrDefault(T => T.CheckKey(model));

            //如果型号为空返回默认模型
            if (converter != null)
                return converter;


            return DefaultConverter;
        }
        /// <summary>
        /// 通过对象取值转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ILinkConverter GetLinkConverter(object model)
        {
            // Returns null when no link converter accepts the model, since there is no link
            // fallback.
            return LinkConverters.FirstOrDefault(T => T.CheckKey(model));


        }

        /// <summary>
        /// 添加节点根据对象类型获取具体转换器
        /// </summary>
        /// <returns></returns>
        public RelationshipNode AddNodeItem(object model)
        {
            // Looks up the converter by the model itself; a null result is turned into
            // DefaultConverter by the overload that takes a converter.
            var converter = NodeConverters.FirstOrDefault(T => T.CheckKey(model));
            return AddNodeItem(model, converter);
        }

        /// <summary>
        /// 关系图节点转换
        /// </summary>
        public INodeConverter DefaultConverter;

        /// <summary>
        /// 添加节点根据对象类型获取具体转换器
        /// </summary>
        /// <returns></returns>
        public RelationshipNode AddNodeItem(object model, string converterKey)
        {
            // Same lookup, except CheckKey receives the key string instead of the model.
            var converter = NodeConverters.FirstOrDefault(T => T.CheckKey(converterKey));
            return AddNodeItem(model, converter);
        }
        /// <summary>
        /// 添加节点
        /// </summary>
        public RelationshipNode AddNodeItem(object model, INodeConverter converter)
        {
            // If the converter returns null, nothing is added, no undo entry is made and Complate
            // is not called.
            var c = converter ?? DefaultConverter;
            var node = c.Converter(model);
            if (node == null)
                return node;
            //记录连接边
            var link = new List<RelationshipLink>();
            //执行命令
            var command = new UndoableDelegateCommand("Add Node", obj =>
            {
                base.AddNode(node);
                foreach (var T in link)
                {
                    base.AddLink(T);
                }
                link.Clear();
            }, obj =>
            {
                //删除所有边
                foreach (var T in InternalLinks.Where(T => T.Source == node || T.Target == node).ToList())
                {
                    link.Add(T);
                    base.RemoveLink(T);

                }
                base.RemoveItem(node);

            });
            // ExecuteCommand both runs the command and records it for undo. Without a service the
            // command runs once and cannot be undone.
            if (UndoRedoService != null)
                UndoRedoService.ExecuteCommand(command);
            else
                command.Execute(null);
            //执行添加操作
            c.Complate(node);

            return node;
        }
        /// <summary>
        /// 给源节点和目标节点创建一个边
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override ILink CreateLink(object source, object target)
        {
            // The manual link model carries only the two node Ids, an empty relation list,
            // OperationType.New and LinkTypeEnum.手工. A source or target that is not a
            // RelationshipNode gives a null Id.
            var manualLink = new RelationshipDepict.Diagram.Object.ManualRelationLink()
            {
                SourceId = (source as RelationshipNode)?.Id,
                TargetId = (target as RelationshipNode)?.Id,
                Relation = new List<RelationLinkBase>(),
                OperationType = OperationType.New,
                LinkType = LinkTypeEnum.手工

            };
            // The link converter is chosen by matching the manual link model, and its Converter
            // result is used directly.
            var converter = GetLinkConverter(manualLink);

            var link = converter.Converter(manualLink);
            link.Source = source as RelationshipNode;
            link.Target = target as RelationshipNode;

            return link;

        }

        /// <summary>
        /// 添加边并处理
        /// </summary>
        public override void AddLink(RelationshipLink link)
        {
            // A link with a missing end, or with the same Id at both ends, is added and then
            // removed again through base, so it never stays in the graph and no undo entry is
            // made.
            if (link.Source == null || link.Target == null)
            {
                base.AddLink(link);
                base.RemoveLink(link);
                return;
            }
            if (link.Source.Id == link.Target.Id)
            {
                base.AddLink(link);
                base.RemoveLink(link);
                return;
            }

            //左键拖动【设置可见性】
            AddLinkItem(link);
            var item = Diagram.ContainerGenerator.ContainerFromItem(link);
            // Only a RadDiagramConnection container gets the binding. Its visibility is then
            // computed from both the link's Visibility and its IsHide flag, so either one can hide
            // it.
            if (item is RadDiagramConnection radDiagramConnection)
            {
                var visibilityMultiBinding = new MultiBinding();
                visibilityMultiBinding.Converter = new DiagramItemHideToVisibilityConverter();
                visibilityMultiBinding.Bindings.Add(new Binding("Visibility") { Source = link });
                visibilityMultiBinding.Bindings.Add(new Binding("IsHide") { Source = link });
                radDiagramConnection.SetBinding(UIElement.VisibilityProperty, visibilityMultiBinding);
            }

        }
        /// <summary>
        /// 添加边根据对象类型获取具体转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <param name="source">源</param>
        /// <param name="target">目标</param>
        public RelationshipLink AddLinkItem(object model, RelationshipNode source, RelationshipNode target)
        {
            // A null match here makes the converter overload build a plain RelationshipLink with
            // no model content.
            var converter = LinkConverters.FirstOrDefault(T => T.CheckKey(model));
            return AddLinkItem(model, source, target, converter);
        }

        /// <summary>
        /// 添加边根据对象类型获取具体转换器
        /// </summary>
        /// <param name="model"></param>
        /// <param name="converterKey"></param>
        /// <returns></returns>
        /// <param name="source">源</param>
        /// <param name="target">目标</param>
        public RelationshipLink AddLinkItem(object model, RelationshipNode source, RelationshipNode target, string converterKey)
        {
            var converter = LinkConverters.FirstOrDefault(T => T.CheckKey(converterKey));
            return AddLinkItem(model, source, target, converter);
        }
        /// <summary>
        /// 添加边到结果关系图中
        /// </summary>
        /// <param name="currntLink"></param>
        public void AddLinkItem(RelationshipLink currntLink)
        {
            // These checks apply only while IsCheckLinks is true. A link with a missing end, or
            // one from a node to itself, is dropped without error and without an undo entry.
            if (IsCheckLinks)
            {
                if (currntLink.Source == null || currntLink.Target == null)
                {
                    return;
                }
                if (currntLink.Source.Id == currntLink.Target.Id)
                {
                    return;
                }
            }

            // Applies only to links whose Content is not a ContainerRelationLink. Only the first
            // BorderBase that holds either end is checked, and its IsCollapsedCommand runs only
            // while that border is collapsed.
            if (!(currntLink.Content is ContainerRelationLink) && IsCheckLinks)
            {
                //查看哪个节点在容器里面
                var borderVM = InternalItems.Where(T => T is BorderBase).Select(T => T as BorderBase).FirstOrDefault(T => T.InternalItems.Contains(currntLink.Source) || T.InternalItems.Contains(currntLink.Target));
                if (borderVM != null && borderVM.IsCollapsed)
                {
                    // The shape's own IsCollapsedChanged handler restores its width on expand.
                    borderVM.IsCollapsedCommand.Execute(borderVM);
                }
            }
            // Redo and undo call the base add and remove directly, so undoing does not route back
            // through the RemoveLink override or fire DeleteComplateCommand.
            var command = new UndoableDelegateCommand("Add Link", redo =>
            {
                base.AddLink(currntLink);
            }, undo =>
            {
                base.RemoveLink(currntLink);
            });
            if (UndoRedoService != null)
            {
                UndoRedoService.ExecuteCommand(command);
            }
            else
                command.Execute(null);
        }
        /// <summary>
        /// 添加边关系边
        /// </summary>
        /// <returns></returns>
        /// <param name="source">源</param>
        /// <param name="target">目标</param>
        public RelationshipLink AddLinkItem(object model, RelationshipNode source, RelationshipNode target, ILinkConverter converter)
        {

            // With a converter, the link comes from the model and has its ends set afterwards.
            // Without one, a bare RelationshipLink joins the two nodes.
            RelationshipLink currntLink;
            if (converter != null)
            {
                currntLink = converter.Converter(model);
                currntLink.Source = source;
                currntLink.Target = target;
            }
            else
            {
                currntLink = new RelationshipLink(source, target);
            }
            AddLinkItem(currntLink);
            return currntLink;
        }
        /// <summary>
        /// 删除一条边
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        public override bool RemoveLink(RelationshipLink link)
        {
            // Exceptions from the base add or remove are logged and swallowed in both directions,
            // so a failed removal still counts as done.
            var command = new UndoableDelegateCommand("remove link", redo =>
            {
                try
                {
                    base.RemoveLink(link);
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e);
                }
            }, undo =>
            {
                try
                {
                    base.AddLink(link);
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e);
                }
            });
            // The method returns true and fires DeleteComplateCommand whether or not the removal
            // inside the command succeeded.
            if (UndoRedoService != null)
            {
                UndoRedoService.ExecuteCommand(command);
            }
            else
                command.Execute(null);
            DeleteComplateCommand?.Execute(link);
            return true;
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="items"></param>
        public void Delete(params RelationshipNode[] items)
        {
            //          执行删除操作
            if (BeginDeleteItem != null)
            {
                // BeginDeleteItem gets the nodes as a list. When it returns false nothing is
                // removed and DeleteComplateCommand is not fired.
                var b = BeginDeleteItem.Invoke(items.ToList());
                if (b)
                {
                    DeleteItems(items.ToArray());
                }

            }
            else
            {
                DeleteItems(items.ToArray());

            }
        }
        /// <summary>
        /// 删除项集合
        /// </summary>
        /// <param name="items"></param>
        public void DeleteItems(params RelationshipNode[] items)
        {
            //保存所有要删除的

            var links = new List<RelationshipLink>();
            //边框，【放到里面】
            //保存从容器中删除的
            var borderItem = new Dictionary<BorderBase, List<RelationshipNode>>();
            //执行命令
            var command = new UndoableDelegateCommand("Delete Items", redo =>
            {
                //清空记录还原的对象
                links.Clear();
                borderItem.Clear();

                //边框列表
                var containerList = InternalItems.Where(T => T is BorderBase).Select(T => (BorderBase)T).ToList();

                //查找所有对象的边，删除【没有处理容器的边】
                foreach (var item in items)
                {

                    //找到所有包含的容器

                    var borderContain = containerList.Where(T => T.InternalItems.Contains(item));
                    // A node can sit in several BorderBase containers. Each membership is recorded
                    // per border before the node is removed, so undo can put it back into every
                    // one.
                    foreach (var border in borderContain)
                    {
                        if (borderItem.ContainsKey(border))
                        {
                            borderItem[border].Add(item);
                        }
                        else
                        {
                            borderItem.Add(border, new List<RelationshipNode>() { item });
                        }

                        // Container membership is removed before the node's links and the node
                        // itself, so no border keeps a reference to a node that has left the
                        // graph.
                        border.RemoveItem(item);
                    }
                    //删除边
                    foreach (var T in InternalLinks.Where(T => T.Source == item || T.Target == item).ToList())
                    {
                        // Links are removed through base, bypassing the override, so one undo
                        // entry covers the whole batch. Each removed link is kept for undo.
                        base.RemoveLink(T);
                        links.Add(T);
                    }
                    //处理节点比如路径节点
                    (item as BorderBase)?.DeleteUndo();
                    // The node is removed from the graph first, and then the node's own Delete is
                    // called.
                    base.RemoveItem(item);
                    item.Delete();
                }
            }, undo =>
            {
                // Undo restores in dependency order: nodes first, then their BorderBase state via
                // DeleteRedo, then container membership, and links last so both ends are present
                // again.
                foreach (var item in items)
                {
                    base.AddNode(item);
                    (item as BorderBase)?.DeleteRedo();
                }

                //添加到边框中
                foreach (var T in borderItem)
                {
                    foreach (var K in T.Value)
                    {
                        T.Key.AddItem(K);
                    }

                }
                foreach (var T in links)
                {
                    base.AddLink(T);
                }
            });
            if (UndoRedoService != null)
            {
                UndoRedoService.ExecuteCommand(command);

            }
            else
                command.Execute(null);
            // Fires once per requested node after the command runs, with or without an undo
            // service.
            foreach (var item in items)
            {
                DeleteComplateCommand?.Execute(item);
            }
        }

        /// <summary>
        /// Loaded, LocaltionZoom, AddLink and UndoRedoService registration all read this, so it
        /// must be set before those run.
        /// </summary>
        private RelationshipDiagram _Diagram;

        public RelationshipDiagram Diagram
        {
            get { return _Diagram; }
            set
            {
                _Diagram = value;
                OnPropertyChanged(() => Diagram);
            }
        }

        public virtual void Loaded(object obj)
        {
            // Runs only once. If Diagram is still null, the flag stays false and a later call can
            // complete the load.
            if (IsLoadedComplated)
            {
                return;
            }
            if (Diagram == null)
            {
                return;
            }
            Zoom = LocaltionZoom;
            // The event is raised before the flag is set, so a handler that changes LocaltionZoom
            // at this point updates the value but does not trigger Zoom or BringIntoView.
            LoadedCompleted?.Invoke(Diagram);
            IsLoadedComplated = true;
            DataStatistics();
        }
        /// <summary>
        /// Private flag that gates LocaltionZoom's live effect and keeps Loaded from running twice.
        /// </summary>
        private bool IsLoadedComplated { get; set; }

        /// <summary>
        /// 加载完成后事件
        /// </summary>
        public event Action<RelationshipDiagram> LoadedCompleted;

        #region 数据统计
        private void InternalData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Fires on every add, remove, replace, move or reset in either collection.
            DataStatistics();

        }
        /// <summary>
		/// 刷新数据统计
		/// </summary>
		public void DataStatistics()
        {
            // The five counts are computed properties with no backing store, so raising their
            // names is what makes bindings re-query them. Changes to IsSelected or IsHide on an
            // existing node do not change the collections, so callers must invoke this or the
            // matching Refresh method themselves.
            RefreshShowItemsCount();
            RefreshHideItemsCount();
            RefreshShowLinksCount();
            RefreshHideLinksCount();
            RefreshSelectedItemsCount();
        }

        /// <summary>
        /// 刷新展现节点的数量
        /// </summary>
        public void RefreshShowItemsCount()
        {
            // Raised by string name because the count has no setter that would raise it.
            OnPropertyChanged("ShowItemsCount");
        }
        /// <summary>
        /// 刷新隐藏节点数量
        /// </summary>
        public void RefreshHideItemsCount()
        {
            OnPropertyChanged("HideItemsCount");
        }

        /// <summary>
        /// 刷新展现线的数量
        /// </summary>
        public void RefreshShowLinksCount()
        {
            OnPropertyChanged("ShowLinksCount");
        }
        /// <summary>
        /// 刷新隐藏线的数量
        /// </summary>
        public void RefreshHideLinksCount()
        {
            OnPropertyChanged("HideLinksCount");
        }
        /// <summary>
        /// 刷新选择的节点数量
        /// </summary>
        public void RefreshSelectedItemsCount()
        {
            // Selecting or deselecting nodes does not trigger the collection handler, so this is
            // the way to update a bound selection count.
            OnPropertyChanged("SelectedItemsCount");
        }
        #endregion
    }
}
