// Stands in for the diagram controls of Telerik UI for WPF (RadDiagram, RadDiagramShape, RadDiagramContainerShape, RadDiagramConnection): an ItemsControl on a Canvas holding positioned shapes and straight connection lines built from its graph source, with zoom, selection, a simple tree layout and the services the program reaches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams
{
    public abstract class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Point), typeof(RadDiagramItem), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPositionChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadDiagramItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ZIndexProperty =
            DependencyProperty.Register("ZIndex", typeof(int), typeof(RadDiagramItem), new PropertyMetadata(0, (d, e) => Panel.SetZIndex((UIElement)d, (int)e.NewValue)));

        public string Id { get; set; } = Guid.NewGuid().ToString();

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public double X
        {
            get { return Position.X; }
            set { Position = new Point(value, Position.Y); }
        }

        public double Y
        {
            get { return Position.Y; }
            set { Position = new Point(Position.X, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public int ZIndex
        {
            get { return (int)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }

        public virtual Rect Bounds
        {
            get { return new Rect(Position, new Size(ActualWidth, ActualHeight)); }
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadDiagramItem)d;
            var p = (Point)e.NewValue;
            Canvas.SetLeft(item, p.X);
            Canvas.SetTop(item, p.Y);
            item.OnPositionChanged((Point)e.OldValue, p);
        }

        protected virtual void OnPositionChanged(Point oldPosition, Point newPosition)
        {
        }
    }

    public class RadDiagramShapeBase : RadDiagramItem, IShape
    {
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(RadDiagramShapeBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        public bool IsConnectorsAdornerVisible { get; set; }

        public IContainerShape ParentContainer { get; set; }
    }

    /// <summary>Finds the diagram item made for a data item.</summary>
    public class DiagramContainerGenerator
    {
        private readonly Dictionary<object, IDiagramItem> containers = new Dictionary<object, IDiagramItem>();

        internal Dictionary<object, IDiagramItem> Map
        {
            get { return containers; }
        }

        public object ContainerFromItem(object item)
        {
            return item != null && containers.TryGetValue(item, out var container) ? container : null;
        }
    }

    public class RoutingService
    {
        public IRouter Router { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.Diagrams;

    public class RadDiagramShape : RadDiagramShapeBase
    {
    }

    public class RadDiagramContainerShape : RadDiagramShapeBase, IContainerShape
    {
        private readonly List<IShape> children = new List<IShape>();
        private readonly ObservableCollection<object> items = new ObservableCollection<object>();

        public static readonly RoutedEvent IsCollapsedChangedEvent =
            EventManager.RegisterRoutedEvent("IsCollapsedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDiagramContainerShape));

        static RadDiagramContainerShape()
        {
            IsCollapsedProperty.OverrideMetadata(typeof(RadDiagramContainerShape), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadDiagramContainerShape)d).OnIsCollapsedChanged()));
        }

        public event RoutedEventHandler IsCollapsedChanged
        {
            add { AddHandler(IsCollapsedChangedEvent, value); }
            remove { RemoveHandler(IsCollapsedChangedEvent, value); }
        }

        /// <summary>The contents of the contained shapes.</summary>
        public IEnumerable<object> Items
        {
            get { return items; }
        }

        /// <summary>The diagram the container is on.</summary>
        public RadDiagram Diagram
        {
            get { return this.ParentOfType<RadDiagram>(); }
        }

        public IGraphServiceLocator ServiceLocator
        {
            get { return Diagram?.ServiceLocator; }
        }

        internal void AddChild(IShape shape)
        {
            children.Add(shape);
            items.Add(shape.Content);
            shape.ParentContainer = this;
        }

        /// <summary>Collapsing hides the contained shapes.</summary>
        private void OnIsCollapsedChanged()
        {
            foreach (var shape in children)
            {
                shape.Visibility = IsCollapsed ? Visibility.Collapsed : Visibility.Visible;
            }
            RaiseEvent(new RoutedEventArgs(IsCollapsedChangedEvent, this));
        }

        protected override void OnPositionChanged(Point oldPosition, Point newPosition)
        {
            UpdateChildrenPositions(oldPosition, newPosition);
        }

        /// <summary>Moves the contained shapes by the container's offset.</summary>
        protected virtual void UpdateChildrenPositions(Point oldPosition, Point newPosition)
        {
            var offset = newPosition - oldPosition;
            foreach (var shape in children)
            {
                shape.Position = shape.Position + offset;
            }
        }
    }

    public class RadDiagramConnection : RadDiagramItem, IConnection
    {
        private readonly Polyline line = new Polyline { Stroke = Brushes.Gray, StrokeThickness = 1 };
        private readonly List<Point> connectionPoints = new List<Point>();
        private IShape source;
        private IShape target;

        public RadDiagramConnection()
        {
            Content = line;
        }

        public static readonly DependencyProperty IsAutoUpdateSuppressedProperty =
            DependencyProperty.RegisterAttached("IsAutoUpdateSuppressed", typeof(bool), typeof(RadDiagramConnection), new PropertyMetadata(false, (d, e) =>
            {
                if (!(bool)e.NewValue && d is RadDiagramConnection connection)
                {
                    connection.Update();
                }
            }));

        public static bool GetIsAutoUpdateSuppressed(DependencyObject element)
        {
            return (bool)element.GetValue(IsAutoUpdateSuppressedProperty);
        }

        /// <summary>Switching suppression off redraws the connection at once.</summary>
        public static void SetIsAutoUpdateSuppressed(DependencyObject element, bool value)
        {
            element.SetValue(IsAutoUpdateSuppressedProperty, value);
        }

        public IShape Source
        {
            get { return source; }
            set { source = value; Update(); }
        }

        public IShape Target
        {
            get { return target; }
            set { target = value; Update(); }
        }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public IList<Point> ConnectionPoints
        {
            get { return connectionPoints; }
        }

        public ConnectionType ConnectionType { get; set; }

        public bool IsConnectorsManipulationEnabled { get; set; } = true;

        public bool IsModified { get; set; }

        public IList<IManipulationPoint> ManipulationPoints { get; } = new List<IManipulationPoint>();

        public IConnector SourceConnectorResult
        {
            get { return new ConnectorResult(source, StartPoint); }
        }

        public IConnector TargetConnectorResult
        {
            get { return new ConnectorResult(target, EndPoint); }
        }

        /// <summary>Draws the connection through the given points (relative to its position) until the next Update.</summary>
        public void UpdateDeferredGeometry(Point startPoint, Point endPoint, Point[] connectionPoints)
        {
            var origin = Position;
            Func<Point, Point> abs = p => new Point(p.X + origin.X, p.Y + origin.Y);
            line.Points = new PointCollection(new[] { abs(startPoint) }.Concat(connectionPoints.Select(abs)).Concat(new[] { abs(endPoint) }));
        }

        public Geometry Geometry
        {
            get
            {
                var figure = new PathFigure { StartPoint = StartPoint };
                figure.Segments.Add(new PolyLineSegment(connectionPoints.Concat(new[] { EndPoint }), true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        public void SetConnectionPoints(IEnumerable<Point> points)
        {
            var copy = points.ToList();
            connectionPoints.Clear();
            connectionPoints.AddRange(copy);
        }

        /// <summary>Draws the line from the source centre through the connection points to the target centre; on a diagram that routes connections, the router gives the points.</summary>
        public void Update(bool isManipulating = false)
        {
            var diagram = this.ParentOfType<RadDiagram>();
            if (!isManipulating && diagram != null && diagram.RouteConnections && diagram.RoutingService.Router != null && source != null && target != null)
            {
                SetConnectionPoints(diagram.RoutingService.Router.GetRoutePoints(this));
            }
            if (source != null)
            {
                // Ends go to the shape centres in this stub, while Telerik ends a connection at a
                // connector on the shape's edge.
                StartPoint = new Point(source.Position.X + source.Bounds.Width / 2, source.Position.Y + source.Bounds.Height / 2);
            }
            if (target != null)
            {
                EndPoint = new Point(target.Position.X + target.Bounds.Width / 2, target.Position.Y + target.Bounds.Height / 2);
            }
            // ConnectionType is not read here, so a Bezier or spline connection is drawn as
            // straight segments in this stub, unlike Telerik, which draws those types as curves.
            line.Points = new PointCollection(new[] { StartPoint }.Concat(connectionPoints).Concat(new[] { EndPoint }));
        }
    }

    public class RadDiagram : ItemsControl, IGraphInternal, IHitTestService, ISelectionService<IDiagramItem>, ISnappingService
    {
        private readonly ScaleTransform zoomTransform = new ScaleTransform(1, 1);
        private readonly TranslateTransform panTransform = new TranslateTransform();

        public static readonly DependencyProperty GraphSourceProperty =
            DependencyProperty.Register("GraphSource", typeof(IGraphSource), typeof(RadDiagram), new PropertyMetadata(null, (d, e) => ((RadDiagram)d).OnGraphSourceChanged((IGraphSource)e.OldValue, (IGraphSource)e.NewValue)));

        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(RadDiagram), new PropertyMetadata(1d, (d, e) => ((RadDiagram)d).OnZoomChanged((double)e.NewValue)));

        public RadDiagram()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            LayoutTransform = zoomTransform;
            RenderTransform = panTransform;
            Focusable = true;
            ContainerGenerator = new DiagramContainerGenerator();
            RoutingService = new RoutingService();
            ServiceLocator = new GraphServiceLocator();
            UndoRedoService = new UndoRedoService();
            ServiceLocator.Register<IUndoRedoService>(UndoRedoService);
            ServiceLocator.Register<IGraphInternal>(this);
            ServiceLocator.Register<IHitTestService>(this);
            ServiceLocator.Register<ISelectionService<IDiagramItem>>(this);
            ServiceLocator.Register<ISnappingService>(this);
            ServiceLocator.Register<IManipulationPointService>(new ManipulationPointService(this));
            ServiceLocator.Register<IToolService>(new ToolService(this, ServiceLocator));
        }

        /// <summary>How far the diagram surface is panned.</summary>
        public Point Position
        {
            get { return new Point(panTransform.X, panTransform.Y); }
            set { panTransform.X = value.X; panTransform.Y = value.Y; }
        }

        public IConnector ActiveConnector { get; private set; }

        public IDiagramItem ItemUnderMouse { get; private set; }

        public IEnumerable<IConnection> SelectedConnections
        {
            get { return Connections.Where(c => c.IsSelected); }
        }

        /// <summary>Panning events move the surface; nothing cancels them here.</summary>
        public bool PublishDiagramEvent(DiagramEvent diagramEvent, EventArgs args)
        {
            if ((diagramEvent == DiagramEvent.GraphPanned || diagramEvent == DiagramEvent.PositionChanged) && args is PositionChangedEventArgs moved)
            {
                Position = moved.NewPosition;
            }
            return args is CancelingPositionChangedEventArgs canceling && canceling.Cancel;
        }

        public void UpdateAdorners()
        {
            InvalidateVisual();
        }

        private PointerArgs Pointer(System.Windows.Input.MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            ItemUnderMouse = (e.OriginalSource as DependencyObject)?.ParentOfType<RadDiagramItem>() ?? e.OriginalSource as RadDiagramItem;
            var shape = ItemUnderMouse as IShape;
            ActiveConnector = shape == null ? null : new ConnectorResult(shape, GetTransformedPoint(point));
            return new PointerArgs(point, GetTransformedPoint(point));
        }

        private IMouseListener MouseTools
        {
            get { return ServiceLocator.GetService<IToolService>() as IMouseListener; }
        }

        private IKeyboardListener KeyTools
        {
            get { return ServiceLocator.GetService<IToolService>() as IKeyboardListener; }
        }

        private void SyncModifiers()
        {
            var tools = ServiceLocator.GetService<IToolService>();
            if (tools != null)
            {
                tools.IsControlDown = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0;
                tools.IsAltDown = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) != 0;
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            SyncModifiers();
            Focus();
            if (e.ClickCount > 1)
            {
                e.Handled |= MouseTools?.MouseDoubleClick(Pointer(e)) ?? false;
            }
            else
            {
                e.Handled |= MouseTools?.MouseDown(Pointer(e)) ?? false;
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            e.Handled |= MouseTools?.MouseMove(Pointer(e)) ?? false;
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled |= MouseTools?.MouseUp(Pointer(e)) ?? false;
            IsMouseCaptured = false;
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            SyncModifiers();
            e.Handled |= KeyTools?.KeyDown(new KeyArgs(e.Key)) ?? false;
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            SyncModifiers();
            e.Handled |= KeyTools?.KeyUp(new KeyArgs(e.Key)) ?? false;
        }

        public event EventHandler GraphSourceChanged;

        public IGraphSource GraphSource
        {
            get { return (IGraphSource)GetValue(GraphSourceProperty); }
            set { SetValue(GraphSourceProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public DiagramContainerGenerator ContainerGenerator { get; }

        public IGraphServiceLocator ServiceLocator { get; }

        public IUndoRedoService UndoRedoService { get; }

        public RoutingService RoutingService { get; }

        public bool RouteConnections { get; set; }

        private MouseTool activeTool;

        /// <summary>Switches the tool service between its pointer and panning tools.</summary>
        public MouseTool ActiveTool
        {
            get { return activeTool; }
            set
            {
                activeTool = value;
                ServiceLocator.GetService<IToolService>()?.ActivateTool(value == MouseTool.PanTool ? "Panning Tool" : "Pointer Tool");
            }
        }

        public object SelectedItem
        {
            get { return Shapes.Cast<IDiagramItem>().Concat(Connections).FirstOrDefault(i => i.IsSelected)?.DataContext; }
            set
            {
                foreach (var item in Shapes.Cast<IDiagramItem>().Concat(Connections))
                {
                    item.IsSelected = value != null && (item.DataContext == value || item == value);
                }
            }
        }

        public IList<IShape> Shapes
        {
            get { return Items.OfType<IShape>().ToList(); }
        }

        public IList<IConnection> Connections
        {
            get { return Items.OfType<IConnection>().ToList(); }
        }

        IEnumerable<IShape> IGraph.Shapes
        {
            get { return Shapes; }
        }

        IEnumerable<IConnection> IGraph.Connections
        {
            get { return Connections; }
        }

        /// <summary>The smallest rectangle around the selected items (empty with no selection).</summary>
        public Rect SelectionBounds
        {
            get
            {
                var rect = Rect.Empty;
                foreach (var item in Shapes.Cast<IDiagramItem>().Concat(Connections).Where(i => i.IsSelected))
                {
                    rect.Union(item.Bounds);
                }
                return rect;
            }
        }

        /// <summary>The part of the diagram surface the control shows.</summary>
        public Rect Viewport
        {
            get { return new Rect(0, 0, ActualWidth / Zoom, ActualHeight / Zoom); }
        }

        public new bool IsMouseCaptured
        {
            get { return base.IsMouseCaptured; }
            set { if (value) { CaptureMouse(); } else { ReleaseMouseCapture(); } }
        }

        public void DeselectAll()
        {
            SelectedItem = null;
        }

        /// <summary>Zooms so that every shape fits the control.</summary>
        public void AutoFit()
        {
            var bounds = Rect.Empty;
            foreach (var shape in Shapes)
            {
                bounds.Union(shape.Bounds);
            }
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            // Only Zoom changes here, and the fit is measured from the surface origin to the far
            // shape edges, unlike Telerik's AutoFit, which also pans the diagram to bring the
            // items into view.
            Zoom = Math.Max(DiagramConstants.MinimumZoom, Math.Min(DiagramConstants.MaximumZoom, Math.Min(ActualWidth / bounds.Right, ActualHeight / bounds.Bottom)));
        }

        /// <summary>Zooms (within the allowed range) so the rectangle fits, then scrolls it into view.</summary>
        public void BringIntoView(Rect rect, bool animate)
        {
            if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            if (ActualWidth > 0 && ActualHeight > 0)
            {
                Zoom = Math.Max(DiagramConstants.MinimumZoom, Math.Min(DiagramConstants.MaximumZoom, Math.Min(ActualWidth / rect.Width, ActualHeight / rect.Height)));
            }
            // The animate argument is ignored in this stub, while Telerik animates the move when
            // it is true.
            BringIntoView(new Rect(rect.X * Zoom, rect.Y * Zoom, rect.Width * Zoom, rect.Height * Zoom));
        }

        /// <summary>Lines the shapes up on the edge named by the alignment.</summary>
        public void Align(Alignment alignment, IEnumerable<IDiagramItem> items)
        {
            var list = items.ToList();
            if (list.Count == 0)
            {
                return;
            }
            switch (alignment)
            {
                case Alignment.Left:
                    {
                        double left = list.Min(i => i.Bounds.Left);
                        list.ForEach(i => i.Position = new Point(left, i.Position.Y));
                        break;
                    }
                case Alignment.Right:
                    {
                        double right = list.Max(i => i.Bounds.Right);
                        list.ForEach(i => i.Position = new Point(right - i.Bounds.Width, i.Position.Y));
                        break;
                    }
                case Alignment.Top:
                    {
                        double top = list.Min(i => i.Bounds.Top);
                        list.ForEach(i => i.Position = new Point(i.Position.X, top));
                        break;
                    }
                case Alignment.Bottom:
                    {
                        double bottom = list.Max(i => i.Bounds.Bottom);
                        list.ForEach(i => i.Position = new Point(i.Position.X, bottom - i.Bounds.Height));
                        break;
                    }
            }
            UpdateConnections();
        }

        /// <summary>Places the shapes level by level from the roots (shapes nothing points to when no roots are given), following the connections.</summary>
        public void Layout(LayoutType type, TreeLayoutSettings settings)
        {
            // The layout type argument is ignored, so every call builds this tree layout, unlike
            // Telerik, which also offers a Sugiyama layout.
            var shapes = Shapes.Where(s => s.Visibility == Visibility.Visible).ToList();
            var children = shapes.ToDictionary(s => s, s => new List<IShape>());
            var hasParent = new HashSet<IShape>();
            foreach (var connection in Connections)
            {
                if (connection.Source != null && connection.Target != null && children.ContainsKey(connection.Source) && children.ContainsKey(connection.Target))
                {
                    children[connection.Source].Add(connection.Target);
                    hasParent.Add(connection.Target);
                }
            }
            var roots = settings != null && settings.Roots.Count > 0 ? settings.Roots.Where(children.ContainsKey).ToList() : shapes.Where(s => !hasParent.Contains(s)).ToList();
            var treeType = settings == null ? TreeLayoutType.TreeDown : settings.TreeLayoutType;
            bool horizontal = treeType == TreeLayoutType.TreeRight || treeType == TreeLayoutType.TreeLeft || treeType == TreeLayoutType.LeftToRight || treeType == TreeLayoutType.RightToLeft || treeType == TreeLayoutType.MindmapHorizontal;
            bool reversed = treeType == TreeLayoutType.TreeUp || treeType == TreeLayoutType.BottomToTop || treeType == TreeLayoutType.TreeLeft || treeType == TreeLayoutType.RightToLeft;
            double levelGap = settings == null ? 50 : (horizontal ? settings.HorizontalSeparation : settings.VerticalSeparation);
            double siblingGap = settings == null ? 90 : (horizontal ? settings.VerticalSeparation : settings.HorizontalSeparation);
            var placed = new HashSet<IShape>();
            double next = 0;
            foreach (var root in roots.Concat(shapes))
            {
                if (!placed.Contains(root))
                {
                    next = Place(root, 0, next, children, placed, horizontal, reversed, levelGap, siblingGap);
                }
            }
            UpdateConnections();
        }

        private double Place(IShape shape, double depth, double offset, Dictionary<IShape, List<IShape>> children, HashSet<IShape> placed, bool horizontal, bool reversed, double levelGap, double siblingGap)
        {
            placed.Add(shape);
            double start = offset;
            foreach (var child in children[shape].Where(c => !placed.Contains(c)).ToList())
            {
                double size = horizontal ? shape.Bounds.Width : shape.Bounds.Height;
                offset = Place(child, depth + size + levelGap, offset, children, placed, horizontal, reversed, levelGap, siblingGap);
            }
            double extent = horizontal ? shape.Bounds.Height : shape.Bounds.Width;
            double along = offset > start ? (start + offset - siblingGap - extent) / 2 : offset;
            double level = reversed ? -depth : depth;
            shape.Position = horizontal ? new Point(level, along) : new Point(along, level);
            return Math.Max(offset, along + extent + siblingGap);
        }

        private void UpdateConnections()
        {
            foreach (var connection in Connections)
            {
                connection.Update();
            }
        }

        protected virtual IShape GetShapeContainerForItemOverride(object item)
        {
            return new RadDiagramShape { DataContext = item, Content = item };
        }

        protected virtual IContainerShape GetShapeContainerForItemOverride(IContainerItem item)
        {
            return new RadDiagramContainerShape { DataContext = item, Content = item };
        }

        protected virtual IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection { DataContext = item };
        }

        /// <summary>Turns a point on the control into a point on the diagram surface.</summary>
        public Point GetTransformedPoint(Point point)
        {
            // Only the zoom is undone here and the pan offset held in Position is left out,
            // whereas Telerik maps the point through the whole view transform, pan included.
            return new Point(point.X / Zoom, point.Y / Zoom);
        }

        private void OnZoomChanged(double zoom)
        {
            zoomTransform.ScaleX = zoom;
            zoomTransform.ScaleY = zoom;
        }

        private void OnGraphSourceChanged(IGraphSource oldSource, IGraphSource newSource)
        {
            if (oldSource != null)
            {
                if (oldSource.Items is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= OnSourceItemsChanged;
                var oldLinks = GetLinkCollection(oldSource);
                if (oldLinks != null) oldLinks.CollectionChanged -= OnSourceLinksChanged;
            }
            Rebuild(newSource);
            if (newSource != null)
            {
                if (newSource.Items is INotifyCollectionChanged items) items.CollectionChanged += OnSourceItemsChanged;
                var links = GetLinkCollection(newSource);
                if (links != null) links.CollectionChanged += OnSourceLinksChanged;
            }
            GraphSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Rebuild(IGraphSource source)
        {
            Items.Clear();
            ContainerGenerator.Map.Clear();
            if (source == null)
            {
                return;
            }
            foreach (var item in source.Items)
            {
                AddShape(item);
            }
            foreach (var link in source.Links)
            {
                AddConnection(link);
            }
        }

        private static INotifyCollectionChanged GetLinkCollection(IGraphSource source)
        {
            var property = source.GetType().GetProperty("InternalLinks");
            return property == null ? source.Links as INotifyCollectionChanged : property.GetValue(source) as INotifyCollectionChanged;
        }

        private void OnSourceItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sync(e, AddShape);
        }

        private void OnSourceLinksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sync(e, item => AddConnection((ILink)item));
        }

        private void Sync(NotifyCollectionChangedEventArgs e, Action<object> add)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Rebuild(GraphSource);
                return;
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    if (ContainerGenerator.Map.TryGetValue(item, out var container))
                    {
                        Items.Remove(container);
                        ContainerGenerator.Map.Remove(item);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    add(item);
                }
            }
        }

        private void AddShape(object item)
        {
            IShape shape = item is IContainerItem containerItem ? GetShapeContainerForItemOverride(containerItem) : GetShapeContainerForItemOverride(item);
            ContainerGenerator.Map[item] = shape;
            Items.Add(shape);
            if (item is IContainerItem ci && shape is RadDiagramContainerShape containerShape)
            {
                foreach (var child in ci.Items)
                {
                    if (ContainerGenerator.Map.TryGetValue(child, out var childShape) && childShape is IShape s)
                    {
                        containerShape.AddChild(s);
                    }
                }
            }
        }

        private void AddConnection(ILink link)
        {
            var connection = GetConnectionContainerForItemOverride(link);
            if (link.Source != null && ContainerGenerator.Map.TryGetValue(link.Source, out var source)) connection.Source = source as IShape;
            if (link.Target != null && ContainerGenerator.Map.TryGetValue(link.Target, out var target)) connection.Target = target as IShape;
            ContainerGenerator.Map[link] = connection;
            Items.Add(connection);
        }
    }
}
