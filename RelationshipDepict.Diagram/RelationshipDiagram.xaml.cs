/*
 * Extends the diagram control for relationship nodes and links. It lays shapes out in one of
 * several tree shapes, aligns chosen nodes and spaces them evenly, turns double-clicks and
 * right-clicks into commands or selection on the bound graph source, and rebuilds key and command
 * bindings from that source. When GraphSource changes, bindings from the source's properties feed
 * this control's dependency properties, whose change callbacks rebuild InputBindings and
 * CommandBindings; a RelationshipDiagramSource is linked back to this diagram only once. Layout
 * runs deferred on the dispatcher: collapsed top-level containers are expanded so hidden children
 * are placed, then collapsed again. The constructor sets shared zoom constants, sets the undo
 * buffers to zero and installs a custom connection tool and manipulation point service.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using ICommand = System.Windows.Input.ICommand;
using InputBindingModel = RelationshipDepict.ThinkingMap.InputBindingModel;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// RelationshipDiagram.xaml 的交互逻辑
    /// </summary>
    public partial class RelationshipDiagram : RadDiagram
    {
        //Tree布局
        internal TreeLayoutSettings settings = new TreeLayoutSettings
        {
            KeepComponentsInOneRadialLayout = true,
            RadialFirstLEvelSeparation = 220.0,
            RadialSeparation = 180.0,
            UnderneathVerticalTopOffset = 60,
            VerticalSeparation = 60,
            HorizontalSeparation = 130,
            TreeLayoutType = TreeLayoutType.TreeDown
        };

        /// <summary>
        /// 排列方式
        /// </summary>
        /// <param name="type"></param>
        internal void AutoLayoutAsync(int type)
        {
            try
            {
                // Read now, at call time, and handed to the deferred action as its argument; it is
                // null when the undo service is not an HUndoRedoService. The action uses it only
                // to choose between the two layout branches below.
                var transactionScope = (this.UndoRedoService as HUndoRedoService)?.TransactionScope;
                // Queued at Background priority, so the method returns before any layout happens
                // and the work runs after pending dispatcher work. The surrounding try/catch
                // covers only the queueing, not the action when it later runs.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<UndoRedoTransactionScope>(tran =>
                {
                    // 1 radial, 2 horizontal mind map, 3 vertical mind map, 4 tip-over, 5 right, 6
                    // left, 7 up, 8 down; 0 and every other value select RadialTree. With 0, the
                    // root and expansion steps still run, but the branches below skip Layout,
                    // re-collapsing and AutoFit.
                    switch (type)
                    {
                        case 1:
                            settings.TreeLayoutType = TreeLayoutType.RadialTree;

                            break;
                        case 2:
                            settings.TreeLayoutType = TreeLayoutType.MindmapHorizontal;
                            break;
                        case 3:
                            settings.TreeLayoutType = TreeLayoutType.MindmapVertical;
                            break;
                        case 4:
                            settings.TreeLayoutType = TreeLayoutType.TipOverTree;
                            break;
                        case 5:
                            settings.TreeLayoutType = TreeLayoutType.TreeRight;
                            break;
                        case 6:
                            settings.TreeLayoutType = TreeLayoutType.TreeLeft;
                            break;
                        case 7:
                            settings.TreeLayoutType = TreeLayoutType.TreeUp;
                            break;
                        case 8:
                            settings.TreeLayoutType = TreeLayoutType.TreeDown;
                            break;
                        default:
                            settings.TreeLayoutType = TreeLayoutType.RadialTree;
                            break;
                    }

                    // A lazy query: it rescans Shapes when the foreach enumerates it, keeping
                    // shapes whose content is a RelationshipNode flagged as layout root.
                    var roots = this.Shapes.Where(T => (T.Content as RelationshipNode)?.IsLayoutRoot == true);

                    if (roots != null)
                    {
                        foreach (var shape in roots)
                        {
                            var parentcontain = shape.ParentContainer;

                            // Adds the shape only when no existing root has a node Id equal to
                            // this shape's Id, so repeated calls do not add the same root twice.
                            if (settings.Roots.FirstOrDefault(t => (t.Content as RelationshipNode)?.Id == shape.Id) == null)
                            {
                                settings.Roots.Add(shape);
                            }
                        }
                    }

                    // Ids of containers expanded for this layout, kept so the same containers can
                    // be collapsed again once positions are computed.
                    List<string> ids = new List<string>();
                    foreach (var T in this.Shapes)
                    {
                        // Each shape is checked; a hidden shape inside collapsed containers leads
                        // the search up to its top container.
                        FindAndCancelCollaspeDatas(ids, T);
                    }

                    // With a transaction scope the layout runs inside Ignore(), the custom
                    // service's scope for changes it does not record. If the service is not that
                    // type, Ignore is never called and using receives null, which C# accepts.
                    if (tran != null)
                    {
                        using (var hightTransaction = (this.UndoRedoService as HUndoRedoService)?.Ignore())
                        {
                            // Leaves the action with the containers still expanded and no layout
                            // done.
                            if (type == 0)
                                return;
                            // The layout runs while the recorded containers are open, so their
                            // children get real positions.
                            this.Layout(LayoutType.Tree, settings);

                            foreach (var T in this.Shapes)
                            {
                                // Walks up from every shape and collapses each ancestor whose Id
                                // was recorded, restoring the state the user had.
                                CollaspeDatas(ids, T);
                            }
                            // Fits the viewport to the new arrangement.
                            this.AutoFit();
                        }
                    }
                    else if (type != 0)
                    {
                        // Same steps as above, but outside any Ignore scope.
                        this.Layout(LayoutType.Tree, settings);
                        foreach (var T in this.Shapes)
                        {
                            CollaspeDatas(ids, T);
                        }

                        this.AutoFit();
                    }

                }), transactionScope);
            }
            catch (Exception ex)
            {
                // Only exceptions raised while queueing reach this handler.
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Climbs from a collapsed, non-visible shape through ParentContainer while each level is
        /// also collapsed and not visible. At the top (no parent) it expands a container and
        /// records its Id. Example: hidden A inside collapsed hidden top container B expands B and
        /// adds B.Id; a second child of B then finds B expanded, so B.Id is not added twice. If any
        /// level is visible or expanded, the climb stops and nothing changes.
        /// </summary>
        void FindAndCancelCollaspeDatas(List<string> ids, IShape shape)
        {
            // Visible or expanded shapes end the search here, leaving their ancestors as they are.
            if (shape.IsCollapsed && shape.Visibility != Visibility.Visible)
            {
                if (shape.ParentContainer != null)
                {
                    FindAndCancelCollaspeDatas(ids, shape.ParentContainer);
                }
                else
                {
                    // Only a container without a parent can be expanded; a plain top-level shape
                    // is left alone.
                    if (shape is IContainerShape)
                    {
                        if (shape.IsCollapsed && shape.Visibility != Visibility.Visible)
                        {
                            shape.IsCollapsed = false;
                            ids.Add(shape.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the search above, this climbs the whole ParentContainer chain whatever its state,
        /// collapsing any ancestor whose Id is in the list. Contains is a linear scan of the list.
        /// </summary>
        void CollaspeDatas(List<string> ids, IShape shape)
        {
            if (ids.Contains(shape.Id))
            {
                shape.IsCollapsed = true;
            }
            if (shape.ParentContainer != null)
            {
                CollaspeDatas(ids, shape.ParentContainer);
            }
        }

        /// <summary>
        /// 多个对齐方式
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="alignment"></param>
        public void Align(IEnumerable<RelationshipNode> nodes, Alignment alignment, bool isJustify = false)
        {
            // Nodes are matched by Id, so nodes with no shape on this diagram are ignored, and an
            // empty input changes nothing.
            var ids = nodes.Select(T => T.Id).ToList();
            // A lazy query: Count, base.Align and each ToList below rescan Shapes.
            var shapes = this.Shapes.Where(T => T.Content is RelationshipNode).Where(T => ids.Contains((T.Content as RelationshipNode).Id));
            if (shapes.Count() > 0)
            {
                base.Align(alignment, shapes);
                // Even spacing is added only after Bottom alignment (spread along X) or Left
                // alignment (spread along Y); other alignments ignore isJustify.
                if (isJustify)
                {
                    if (alignment == Alignment.Bottom || alignment == Alignment.Left)
                    {
                        if (alignment == Alignment.Bottom)
                        {
                            Horizontal(shapes.ToList());
                        }
                        if (alignment == Alignment.Left)
                        {
                            Vertical(shapes.ToList());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 横向平均对齐
        /// </summary>
        /// <param name="list"></param>
        void Horizontal(List<IShape> list)
        {
            // Sorts non-connection items by X through insertion with a strict less-than, so items
            // with equal X keep their input order. The first and last items stay put; each middle
            // item is placed right after its left neighbour plus a common gap. Example: X=0 w=50,
            // X=70 w=20, X=200 w=100 give width sum 170 and span 0 to 300, so gap (300-170)/2=65
            // and the middle item moves to 0+50+65=115.
            if (list.Count < 1)
            {
                return;
            }
            double ActualWidthSum = 0;
            List<RadDiagramItem> Hlist = new List<RadDiagramItem>();
            for (int i = 0; i < list.Count; i++)
            {
                bool isInsert = false;
                // Connections are skipped so only boxes are spaced.
                if (list[i] is RadDiagramItem && !(list[i] is RadDiagramConnection))
                {
                    var item = list[i] as RadDiagramItem;
                    for (int j = 0; j < Hlist.Count; j++)
                    {
                        if (item.X < Hlist[j].X)
                        {
                            Hlist.Insert(j, item);
                            isInsert = true;
                            break;
                        }
                    }

                    if (!isInsert)
                    {
                        Hlist.Add(item);
                    }

                    ActualWidthSum += item.ActualWidth;
                }
            }
            // When the first and last left edges match there is no span to share; this also covers
            // a single item.
            if (Hlist[0].X == Hlist[Hlist.Count - 1].X)
            {
                return;
            }

            // Free space is the span from the first item's left edge to the last item's right edge
            // minus every item's width, split over Count-1 gaps; it goes negative when the items
            // overlap.
            var sectionWidth = (Hlist[Hlist.Count - 1].X + Hlist[Hlist.Count - 1].ActualWidth - Hlist[0].X - ActualWidthSum) / (Hlist.Count - 1);
            for (int i = 0; i < Hlist.Count; i++)
            {
                if (i != 0 && i != Hlist.Count - 1)
                {
                    var positionX = Hlist[i].X;
                    var item = Hlist[i];
                    var per = Hlist[i - 1];
                    // Uses the neighbour's already-updated X, so placements chain from left to
                    // right; Y is kept.
                    item.Position = new Point(per.X + (per.ActualWidth) + sectionWidth, item.Position.Y);
                }
            }
        }

        /// <summary>
        /// 纵向平均对齐
        /// </summary>
        /// <param name="list"></param>
        void Vertical(List<IShape> list)
        {
            // The vertical mirror of Horizontal: items are sorted by Y, the first and last keep
            // their places and middle items are stacked with equal gaps. Example: Y=0 h=40, Y=100
            // h=10, Y=150 h=50 give height sum 100 and span 200, so gap (200-100)/2=50 and the
            // middle item moves to Y=0+40+50=90.
            if (list.Count < 1)
            {
                return;
            }
            double ActualHeightSum = 0;
            List<RadDiagramItem> Hlist = new List<RadDiagramItem>();
            for (int i = 0; i < list.Count; i++)
            {
                bool isInsert = false;
                if (list[i] is RadDiagramItem && !(list[i] is RadDiagramConnection))
                {
                    var item = list[i] as RadDiagramItem;
                    for (int j = 0; j < Hlist.Count; j++)
                    {
                        if (item.Y < Hlist[j].Y)
                        {
                            Hlist.Insert(j, item);
                            isInsert = true;
                            break;
                        }
                    }

                    if (!isInsert)
                    {
                        Hlist.Add(item);
                    }

                    ActualHeightSum += item.ActualHeight;
                }
            }
            // Equal top edges for the first and last item mean there is nothing to spread.
            if (Hlist[0].Y == Hlist[Hlist.Count - 1].Y)
            {
                return;
            }

            // Span from the first top edge to the last bottom edge, minus all heights, divided
            // over Count-1 gaps.
            var sectionHeight = (Hlist[Hlist.Count - 1].Y + Hlist[Hlist.Count - 1].ActualHeight - Hlist[0].Y - ActualHeightSum) / (Hlist.Count - 1);
            for (int i = 0; i < Hlist.Count; i++)
            {
                if (i != 0 && i != Hlist.Count - 1)
                {
                    var positionX = Hlist[i].Y;
                    var item = Hlist[i];
                    var per = Hlist[i - 1];
                    // Chains downward from the neighbour's updated Y; X is left alone.
                    item.Y = per.Y + (per.ActualHeight) + sectionHeight;
                }
            }
        }
        /// <summary>
        /// KeyBindings this control built from InputModels, kept so the next change removes exactly
        /// these and leaves other InputBindings in place.
        /// </summary>
        List<KeyBinding> CustomKeyBindings = new List<KeyBinding>();
        /// <summary>
        /// For each CommandBinding taken from CommandBindingSource, the KeyBindings made from its
        /// routed command's key gestures, so they can be removed when the source changes.
        /// </summary>
        Dictionary<CommandBinding, List<KeyBinding>> CustomCommandBindings = new Dictionary<CommandBinding, List<KeyBinding>>();

        public RelationshipDiagram()
        {
            InitializeComponent();

            //设置Zoom参数
            DiagramConstants.ZoomScaleFactor = 1.18;
            // DiagramConstants is set through the type, so these values apply to every diagram in
            // the process, not only this one.
            DiagramConstants.MaximumZoom = 4.2;
            DiagramConstants.MinimumZoom = 0.1;
            DiagramConstants.ConnectorActivationRadius = 50;
            DiagramConstants.ContainerMargin = 30;

            // 关掉页面撤销功能
            this.UndoRedoService.RedoBufferSize = 0;
            // With both buffers at zero the service keeps no undo or redo history.
            this.UndoRedoService.UndoBufferSize = 0;

            this.GraphSourceChanged += DiagramBase_GraphSourceChanged;
            this.PreviewMouseDoubleClick += RelationshipDiagram_PreviewMouseDoubleClick;
            this.PreviewMouseRightButtonDown += RelationshipDiagram_PreviewMouseRightButtonDown;
            this.MouseEnter += RelationshipDiagram_MouseEnter;
            this.KeyDown += RelationshipDiagram_KeyDown;
            var service = this.ServiceLocator.GetService<IToolService>();
            this.Loaded += (sender, args) =>
            {
                // Focus is deferred until loading finishes so KeyDown (the space-bar pan toggle)
                // and the key bindings work without a first click.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { this.Focus(); }));
            };
            // The tool is replaced by position in ToolList, so it depends on the connection
            // manipulation tool sitting at index 7.
            var ts = service as ToolService;
            if (ts != null)
            {
                //替换连线操作工具
                ts.ToolList[7] = new HConnectionManipulationTool();
            }

            //替换线上操作点
            this.ServiceLocator.Register<IManipulationPointService>(new HManipulationPointService(this));
        }

        /// <summary>
        /// SetCurrentValue flips pan mode without replacing the OneWay binding to the graph source,
        /// which SetValue would remove; the change callback then swaps the active tool.
        /// </summary>
        private void RelationshipDiagram_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                SetCurrentValue(IsPanActiveProperty, !IsPanActive);
            }
        }

        /// <summary>
        /// Reapplied on every mouse enter, so drops stay enabled even if AllowDrop was turned off
        /// meanwhile.
        /// </summary>
        private void RelationshipDiagram_MouseEnter(object sender, MouseEventArgs e)
        {
            this.AllowDrop = true;
        }

        /// <summary>
        /// Runs on every GraphSource change. Pan mode is bound to the new source whatever its type;
        /// a missing property only produces a WPF binding error, not an exception.
        /// </summary>
        private void DiagramBase_GraphSourceChanged(object sender, EventArgs e)
        {
            Binding IsPanbinding = new Binding
            {
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(nameof(IsPanActive))
            };
            IsPanbinding.Source = this.GraphSource;
            SetBinding(RelationshipDiagram.IsPanActiveProperty, IsPanbinding);

            RelationshipDiagramSource source = this.GraphSource as RelationshipDiagramSource;

            // The other bindings are set only for a RelationshipDiagramSource not yet linked to a
            // diagram. Setting source.Diagram at the end marks it, so a source seen again gets
            // only the pan binding.
            if (source != null && source.Diagram == null)
            {
                Binding AutoLayoutbinding = new Binding
                {
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(nameof(source.AutoLayout))
                };
                AutoLayoutbinding.Source = source;
                SetBinding(RelationshipDiagram.AutoLayoutProperty, AutoLayoutbinding);

                Binding commandBindingSource = new Binding
                {
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(nameof(source.CommandBindingModels))
                };
                commandBindingSource.Source = source;
                // A new list value reaches CommandBindingSourceChanged, which rebuilds the command
                // bindings.
                SetBinding(RelationshipDiagram.CommandBindingSourceProperty, commandBindingSource);

                Binding inputmodelSource = new Binding
                {
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(nameof(source.InputBindingModels))
                };
                inputmodelSource.Source = source;
                // A new list value reaches InputModelsChanged, which rebuilds the custom key
                // bindings.
                SetBinding(RelationshipDiagram.InputModelsProperty, inputmodelSource);

                Binding ConnectionDoubleClickCommandSource = new Binding
                {
                    Mode = BindingMode.Default,
                    Path = new PropertyPath(nameof(source.ConnectionDoubleClickCommand))
                };
                ConnectionDoubleClickCommandSource.Source = source;
                // Default mode takes the property's default binding direction rather than forcing
                // OneWay like the others.
                SetBinding(RelationshipDiagram.ConnectionDoubleClickCommandProperty, ConnectionDoubleClickCommandSource);

                source.Diagram = this;
            }
        }

        /// <summary>
        /// 是否手型模式
        /// </summary>
        public bool IsPanActive
        {
            get { return (bool)GetValue(IsPanActiveProperty); }
            set { SetValue(IsPanActiveProperty, value); }
        }
        /// <summary>
        /// 是否手型模式
        /// </summary>
        public static readonly DependencyProperty IsPanActiveProperty =
            DependencyProperty.Register("IsPanActive", typeof(bool), typeof(RelationshipDiagram), new PropertyMetadata(false, IsPanActiveChanged));

        /// <summary>
        /// true selects the pan tool and false the pointer tool, so the tool follows the property
        /// whether it was changed by the binding or by the space bar.
        /// </summary>
        private static void IsPanActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var diagram = d as RelationshipDiagram;
            if ((bool)e.NewValue)
            {
                diagram.ActiveTool = MouseTool.PanTool;
            }
            else
            {
                diagram.ActiveTool = MouseTool.PointerTool;
            }
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        public List<InputBindingModel> InputModels
        {
            get { return (List<InputBindingModel>)GetValue(InputModelsProperty); }
            set { SetValue(InputModelsProperty, value); }
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public static readonly DependencyProperty InputModelsProperty =
            DependencyProperty.Register("InputModels", typeof(List<InputBindingModel>), typeof(RelationshipDiagram), new PropertyMetadata(null, InputModelsChanged));

        /// <summary>
        /// Old custom key bindings are removed before new ones are built; a null list therefore
        /// just clears them.
        /// </summary>
        private static void InputModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RelationshipDiagram diagram = d as RelationshipDiagram;
            var source = e.NewValue as List<InputBindingModel>;
            foreach (KeyBinding keyBinding in diagram.CustomKeyBindings)
            {
                diagram.InputBindings.Remove(keyBinding);
            }
            diagram.CustomKeyBindings.Clear();

            if (source != null)
            {
                foreach (var model in source)
                {
                    // One KeyBinding per model; its Command is bound by path on model.Source, so
                    // later changes to that property reach the key binding.
                    KeyBinding keyBinding = new KeyBinding
                    {
                        Key = model.Key,
                        Modifiers = model.Modifiers
                    };

                    diagram.InputBindings.Add(keyBinding);
                    diagram.CustomKeyBindings.Add(keyBinding);

                    Binding commorbinding = new Binding
                    {
                        Mode = BindingMode.OneWay,
                        Path = new PropertyPath(model.CommandPropertyPath)
                    };
                    commorbinding.Source = model.Source;
                    BindingOperations.SetBinding(keyBinding, InputBinding.CommandProperty, commorbinding);

                    // A parameter binding is made only when a path is given; otherwise
                    // CommandParameter stays unset.
                    if (!string.IsNullOrEmpty(model.ParamPropertyPath))
                    {
                        Binding parambinding = new Binding
                        {
                            Mode = BindingMode.OneWay,
                            Path = new PropertyPath(model.ParamPropertyPath)
                        };
                        parambinding.Source = model.Source;
                        BindingOperations.SetBinding(keyBinding, InputBinding.CommandParameterProperty, parambinding);
                    }
                }

            }


        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public List<CommandBinding> CommandBindingSource
        {
            get { return (List<CommandBinding>)GetValue(CommandBindingSourceProperty); }
            set { SetValue(CommandBindingSourceProperty, value); }
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public static readonly DependencyProperty CommandBindingSourceProperty =
            DependencyProperty.Register("CommandBindingSource", typeof(List<CommandBinding>), typeof(RelationshipDiagram), new PropertyMetadata(null, CommandBindingSourceChanged));

        /// <summary>
        /// Rebuilds command bindings from the new list. The same CommandBinding instance twice in
        /// the list makes Dictionary.Add throw.
        /// </summary>
        private static void CommandBindingSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RelationshipDiagram diagram = d as RelationshipDiagram;
            // Clears the whole CommandBindings collection, including entries not added by this
            // method.
            diagram.CommandBindings.Clear();
            // Only the KeyBindings made from gestures are removed; InputModels bindings stay in
            // place.
            foreach (var k in (diagram.CustomCommandBindings.SelectMany(T => T.Value)))
            {
                diagram.InputBindings.Remove(k);
            }
            diagram.CustomCommandBindings.Clear();
            if (e.NewValue != null)
            {
                foreach (var item in (e.NewValue as List<CommandBinding>))
                {
                    diagram.CommandBindings.Add(item);
                    diagram.CustomCommandBindings.Add(item, new List<KeyBinding>());
                    RoutedCommand routedCommand = item.Command as RoutedCommand;
                    if (routedCommand != null && routedCommand.InputGestures != null)
                    {
                        // The foreach casts each gesture to KeyGesture, so gestures of these
                        // commands are expected to be key gestures; each gets its own KeyBinding
                        // on the diagram.
                        foreach (KeyGesture k in routedCommand.InputGestures)
                        {
                            KeyBinding keyBinding = new KeyBinding(routedCommand, k);
                            diagram.InputBindings.Add(keyBinding);
                            diagram.CustomCommandBindings[item].Add(keyBinding);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 图表的缩放
        /// </summary>
        public double DiagramZoom
        {
            get { return (double)GetValue(DiagramZoomProperty); }
            set { SetValue(DiagramZoomProperty, value); }
        }
        /// <summary>
        /// 图表的缩放
        /// </summary>
        public static readonly DependencyProperty DiagramZoomProperty =
            DependencyProperty.Register("DiagramZoom", typeof(double), typeof(RelationshipDiagram), new PropertyMetadata(1.0, DiagramZoomChanged));

        /// <summary>
        /// The new value is read through ToString and double.Parse. Zoom is set only when it
        /// differs at four decimals, so 1.00001 against 1.0 leaves Zoom alone; Zoom changes do not
        /// flow back into DiagramZoom here.
        /// </summary>
        private static void DiagramZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RelationshipDiagram diagram = d as RelationshipDiagram;
            double newzoom = double.Parse(e.NewValue.ToString());
            if (Math.Round(diagram.Zoom, 4) != Math.Round(newzoom, 4))
            {
                diagram.Zoom = newzoom;
            }
        }

        public ICommand ConnectionDoubleClickCommand
        {
            get { return (ICommand)GetValue(ConnectionDoubleClickCommandProperty); }
            set { SetValue(ConnectionDoubleClickCommandProperty, value); }
        }
        public static readonly DependencyProperty ConnectionDoubleClickCommandProperty =
            DependencyProperty.Register("ConnectionDoubleClickCommand", typeof(ICommand), typeof(RelationshipDiagram), new PropertyMetadata(null));

        /// <summary>
        /// Each data item gets a RelationshipShape, container or connection with the item as
        /// DataContext, which is where the double-click handler later reads it.
        /// </summary>
        protected override IShape GetShapeContainerForItemOverride(object item)
        {
            return new RelationshipShape() { DataContext = item };
        }

        protected override IContainerShape GetShapeContainerForItemOverride(IContainerItem item)
        {
            return new RelationshipContainerShape() { DataContext = item };
        }

        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RelationshipConnection() { DataContext = item };
        }

        /// <summary>
        /// Exposes the diagram's GetTransformedPoint to callers that hold only this control.
        /// </summary>
        public Point GetTransformedPointFrom(Point p)
        {
            return this.GetTransformedPoint(p);
        }

        /// <summary>
        /// Hit-tests a circle of radius 4 around the click and takes the first diagram item. A
        /// collapsed hit item swallows the event. Visible shapes and containers run the source's
        /// command and mark the event handled even when no command exists; a connection is handled
        /// only when ConnectionDoubleClickCommand is set.
        /// </summary>
        private void RelationshipDiagram_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Media.EllipseGeometry egByRect = null;
            egByRect = new System.Windows.Media.EllipseGeometry(e.GetPosition(this), 4, 4);
            RadDiagramItem item = HitTestHelper.HitTestFirstItem<RadDiagramItem>(this, egByRect);

            RadDiagramConnection connection = item as RadDiagramConnection;
            if (connection != null)
            {
                if (connection.Visibility == Visibility.Collapsed)
                {
                    e.Handled = true;
                    return;
                }
                if (ConnectionDoubleClickCommand != null)
                {
                    ConnectionDoubleClickCommand.Execute(item.DataContext);
                    e.Handled = true;
                }
            }
            else
            {
                RadDiagramShape shape = item as RadDiagramShape;
                if (shape != null)
                {
                    if (shape.Visibility == Visibility.Collapsed)
                    {
                        e.Handled = true;
                        return;
                    }
                    var source = this.GraphSource as RelationshipDiagramSource;
                    source?.ShapeDoubleClickedCommand?.Execute(shape.DataContext);
                    e.Handled = true;
                    return;
                }
                RadDiagramContainerShape container = item as RadDiagramContainerShape;
                if (container != null)
                {
                    if (container.Visibility == Visibility.Collapsed)
                    {
                        e.Handled = true;
                        return;
                    }
                    var source = this.GraphSource as RelationshipDiagramSource;
                    source?.ContainerDoubleClickCommand?.Execute(container.DataContext);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A click on empty space clears selection, and on an empty diagram also moves logical and
        /// keyboard focus here. A hit node or link becomes the only selection unless hidden, not
        /// visible or already selected. Links are read from Tag, not DataContext. The event is not
        /// marked handled, so later right-click handling still runs.
        /// </summary>
        private void RelationshipDiagram_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Media.EllipseGeometry egByRect = null;
            egByRect = new System.Windows.Media.EllipseGeometry(e.GetPosition(this), 4, 4);
            RadDiagramItem item = HitTestHelper.HitTestFirstItem<RadDiagramItem>(this, egByRect);

            if (item == null)
            {
                this.DeselectAll();
                if (this.Shapes.Count == 0)
                {
                    FocusManager.SetFocusedElement(this, this);
                    this.Focus();
                }
                return;
            }

            RelationshipNode node = item.DataContext as RelationshipNode;
            if (node != null && !node.IsHide && node.Visibility == Visibility.Visible && !node.IsSelected)
            {
                this.DeselectAll();
                node.IsSelected = true;
            }

            RelationshipLink link = item.Tag as RelationshipLink;
            if (link != null && !link.IsHide && link.Visibility == Visibility.Visible && !link.IsSelected)
            {
                this.DeselectAll();
                link.IsSelected = true;
            }
        }

        /// <summary>
        /// 滚动视图到节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="zoomLevel"></param>
        public void BringIntoView(IEnumerable<RelationshipNode> nodes, double zoomLevel = 1)
        {
            // Bounds of all matching shapes are merged. With no match the default zero Rect is
            // still passed to the base call.
            Rect rect = new Rect();
            var ids = nodes.Select(T => T.Id).ToList();
            var shapes = this.Shapes.Where(T => T.Content is RelationshipNode).Where(T => ids.Contains((T.Content as RelationshipNode).Id));
            if (shapes.Count() > 0)
            {
                rect = shapes.FirstOrDefault().Bounds;
            }
            foreach (var T in shapes)
            {
                rect.Union(T.Bounds);
            }

            var maxZoom = DiagramConstants.MaximumZoom;
            // MaximumZoom is capped at 1 during the call so fitting a small group never zooms past
            // 100%, then restored; the static value is visible to other diagrams while the cap
            // holds.
            DiagramConstants.MaximumZoom = 1;
            base.BringIntoView(rect, true);
            DiagramConstants.MaximumZoom = maxZoom;
        }

        /// <summary>
        /// The sender is read as a Popup; the context menu closes only when the clicked entry's
        /// SubChildren is a SubItemContextMenu, and other entries leave it open.
        /// </summary>
        private void ContentControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var sd = sender as System.Windows.Controls.Primitives.Popup;
            if (sd.DataContext != null)
            {
                var data = sd.DataContext as ContextMenuItem;
                if (data != null)
                {
                    if (data.SubChildren is SubItemContextMenu)
                    {
                        contextMenuControl.IsOpen = false;
                    }
                }
            }
        }
    }
}
