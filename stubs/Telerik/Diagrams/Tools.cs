// Stands in for the diagram tool framework of Telerik UI for WPF (Telerik.Windows.Diagrams.Core): tools that receive the diagram's mouse and key input through a tool service, the manipulation-point service that moves connection points, and the argument and event types they share.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Diagrams.Core
{
    public class PointerArgs : EventArgs
    {
        public PointerArgs(Point point, Point transformedPoint)
        {
            Point = point;
            TransformedPoint = transformedPoint;
        }

        /// <summary>The mouse position on the control.</summary>
        public Point Point { get; }

        /// <summary>The mouse position on the diagram surface.</summary>
        public Point TransformedPoint { get; }
    }

    public class KeyArgs : EventArgs
    {
        public KeyArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public enum DiagramEvent
    {
        PositionChanging,
        PositionChanged,
        PositionChangeCompleted,
        GraphPanStarting,
        GraphPanned,
        GraphPanStopped,
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(Point oldPosition, Point newPosition, IEnumerable<IDiagramItem> items)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
            Items = items;
        }

        public Point OldPosition { get; }

        public Point NewPosition { get; }

        public IEnumerable<IDiagramItem> Items { get; }
    }

    public class CancelingPositionChangedEventArgs : PositionChangedEventArgs
    {
        public CancelingPositionChangedEventArgs(Point oldPosition, Point newPosition)
            : base(oldPosition, newPosition, null)
        {
        }

        public bool Cancel { get; set; }
    }

    public static class DiagramCursors
    {
        public static Cursor Panning { get; } = Cursors.SizeAll;
    }

    public interface IConnector
    {
        IShape Shape { get; }

        Point AbsolutePosition { get; }
    }

    /// <summary>An end of a connection: the shape it is attached to (if any) and where it is.</summary>
    public class ConnectorResult : IConnector
    {
        public ConnectorResult(IShape shape, Point absolutePosition)
        {
            Shape = shape;
            AbsolutePosition = absolutePosition;
        }

        public IShape Shape { get; }

        public Point AbsolutePosition { get; }
    }

    /// <summary>The diagram as the tools see it.</summary>
    public interface IGraphInternal : IGraph
    {
        Point Position { get; set; }

        Cursor Cursor { get; set; }

        IConnector ActiveConnector { get; }

        /// <summary>Raises a diagram event; returns true when a handler cancelled it.</summary>
        bool PublishDiagramEvent(DiagramEvent diagramEvent, EventArgs args);

        void UpdateAdorners();
    }

    public interface ITool
    {
        string Name { get; }

        bool IsActive { get; }

        bool IsEnabled { get; set; }

        IToolService ToolService { get; set; }

        void Initialize(IGraphServiceLocator serviceLocator);

        bool ActivateTool();

        bool DeactivateTool();
    }

    public interface IMouseListener
    {
        bool MouseDown(PointerArgs e);

        bool MouseMove(PointerArgs e);

        bool MouseUp(PointerArgs e);

        bool MouseDoubleClick(PointerArgs e);
    }

    public interface IKeyboardListener
    {
        bool KeyDown(KeyArgs key);

        bool KeyUp(KeyArgs key);
    }

    public interface IToolService
    {
        ITool ActiveTool { get; }

        string PrimaryTool { get; set; }

        ObservableCollection<ITool> ToolList { get; }

        bool IsControlDown { get; set; }

        bool IsAltDown { get; set; }

        bool IsMouseDown { get; set; }

        void ActivatePrimaryTool();

        ITool FindTool(string name);

        ITool ActivateTool(string toolName);

        bool DeactivateTool(ITool tool);
    }

    public interface IHitTestService
    {
        IDiagramItem ItemUnderMouse { get; }
    }

    public interface ISelectionService<T>
    {
        IEnumerable<IConnection> SelectedConnections { get; }
    }

    public interface ISnappingService
    {
    }

    public interface IManipulationPoint
    {
        IConnection Connection { get; }

        ManipulationPointType Type { get; }

        Point Position { get; set; }

        Visibility Visibility { get; set; }
    }

    public enum ManipulationPointType
    {
        Source,
        Target,
        Bend,
        Center,
        StartConnector,
        EndConnector,
        RoutingPoint,
    }

    public enum ManipulationStatus
    {
        Moving,
        Moved,
        Detaching,
        Attaching,
    }

    public class ManipulationEventArgs : EventArgs
    {
        public ManipulationEventArgs(IManipulationPoint manipulationPoint, IConnector connector, Point point, ManipulationStatus status)
        {
            ManipulationPoint = manipulationPoint;
            Connector = connector;
            Point = point;
            Status = status;
        }

        public IManipulationPoint ManipulationPoint { get; }

        public IConnector Connector { get; }

        public Point Point { get; }

        public ManipulationStatus Status { get; }
    }

    public interface IManipulationPointService
    {
        bool IsManipulating { get; }

        void InitializeManipulation(IManipulationPoint manipulationPoint);

        bool StartManipulate(Point point);

        void Manipulate(Point newPoint);

        bool CompleteManipulation(Point point);

        void CleanManipulation();
    }

    /// <summary>Base of the services that work on one diagram.</summary>
    public abstract class MapGraphServiceBase
    {
        protected MapGraphServiceBase(IGraphInternal graph)
        {
            Graph = graph;
        }

        protected IGraphInternal Graph { get; }
    }

    /// <summary>Moves one manipulation point of a connection: a connection point (routing point) or an end.</summary>
    public class ManipulationPointService : MapGraphServiceBase, IManipulationPointService
    {
        public ManipulationPointService(IGraphInternal graph)
            : base(graph)
        {
        }

        protected IManipulationPoint ManipulationPoint { get; private set; }

        protected IConnection Connection
        {
            get { return ManipulationPoint?.Connection; }
        }

        /// <summary>The connection points (relative to the connection) when the manipulation started.</summary>
        protected IList<Point> InitialPoints { get; private set; }

        /// <summary>Index of the connection point being moved, -1 for an end.</summary>
        protected int PointIndex { get; private set; } = -1;

        public bool IsManipulating { get; private set; }

        public void InitializeManipulation(IManipulationPoint manipulationPoint)
        {
            ManipulationPoint = manipulationPoint;
            var connection = manipulationPoint?.Connection;
            InitialPoints = connection == null ? new List<Point>() : connection.ConnectionPoints.Select(p => p.Substract(connection.Position)).ToList();
            PointIndex = connection == null ? -1 : connection.ConnectionPoints.IndexOf(manipulationPoint.Position);
        }

        public bool StartManipulate(Point point)
        {
            IsManipulating = ManipulationPoint != null && ManipulationPoint.Connection != null;
            return IsManipulating;
        }

        public virtual void Manipulate(Point newPoint)
        {
            if (ManipulationPoint == null)
            {
                return;
            }
            ManipulationPoint.Position = newPoint;
            if (PointIndex > -1)
            {
                InitialPoints[PointIndex] = newPoint.Substract(Connection.Position);
            }
            OnManipulating();
        }

        public bool CompleteManipulation(Point point)
        {
            bool moved = IsManipulating;
            IsManipulating = false;
            return moved;
        }

        public void CleanManipulation()
        {
            ManipulationPoint = null;
            InitialPoints = null;
            PointIndex = -1;
            IsManipulating = false;
        }

        /// <summary>Applies the moved points to the connection.</summary>
        private void OnManipulating()
        {
            var connection = Connection;
            if (connection == null || InitialPoints == null)
            {
                return;
            }
            connection.SetConnectionPoints(InitialPoints.Select(p => new Point(p.X + connection.Position.X, p.Y + connection.Position.Y)));
            connection.Update(true);
        }
    }

    /// <summary>Base of every tool: a name, an active flag and the services it works with.</summary>
    public abstract class ToolBase : ITool
    {
        protected ToolBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsActive { get; private set; }

        public bool IsEnabled { get; set; } = true;

        public IToolService ToolService { get; set; }

        protected IGraphInternal Graph
        {
            get { return (ToolService as DiagramToolService)?.Graph ?? graph; }
        }

        private IGraphInternal graph;

        public Cursor Cursor { get; set; }

        /// <summary>Where the current mouse action started, if one is going on.</summary>
        protected Point? InitialPoint { get; set; }

        public virtual void Initialize(IGraphServiceLocator serviceLocator)
        {
            graph = serviceLocator.GetService<IGraphInternal>();
        }

        public bool ActivateTool()
        {
            if (!IsEnabled)
            {
                return false;
            }
            IsActive = true;
            OnActivated();
            return true;
        }

        public bool DeactivateTool()
        {
            if (!IsActive)
            {
                return false;
            }
            IsActive = false;
            OnDeactivated();
            return true;
        }

        protected virtual void OnActivated()
        {
            if (Cursor != null && Graph != null)
            {
                Graph.Cursor = Cursor;
            }
        }

        protected virtual void OnDeactivated()
        {
            InitialPoint = null;
            if (Graph != null)
            {
                Graph.Cursor = null;
            }
        }
    }

    /// <summary>A tool that reads the mouse and the keyboard; by default it handles nothing.</summary>
    public abstract class PrimaryMouseTool : ToolBase, IMouseListener, IKeyboardListener
    {
        protected PrimaryMouseTool(string name)
            : base(name)
        {
        }

        protected IGraphServiceLocator ServiceLocator { get; private set; }

        protected IHitTestService HitTestService
        {
            get { return ServiceLocator?.HitTestService; }
        }

        protected IDiagramItem HitItem { get; set; }

        public override void Initialize(IGraphServiceLocator serviceLocator)
        {
            base.Initialize(serviceLocator);
            ServiceLocator = serviceLocator;
        }

        public virtual bool MouseDown(PointerArgs e)
        {
            return false;
        }

        public virtual bool MouseMove(PointerArgs e)
        {
            return false;
        }

        public virtual bool MouseUp(PointerArgs e)
        {
            InitialPoint = null;
            return false;
        }

        public virtual bool MouseDoubleClick(PointerArgs e)
        {
            return false;
        }

        public virtual bool KeyDown(KeyArgs key)
        {
            return false;
        }

        public virtual bool KeyUp(KeyArgs key)
        {
            return false;
        }
    }

    /// <summary>Selects the item under the mouse (Ctrl adds to the selection); a click on empty space clears it.</summary>
    public class PointerTool : PrimaryMouseTool
    {
        public PointerTool()
            : base("Pointer Tool")
        {
        }

        public override bool MouseDown(PointerArgs e)
        {
            if (!IsActive || Graph == null)
            {
                return false;
            }
            var hit = HitTestService?.ItemUnderMouse;
            if (ToolService == null || !ToolService.IsControlDown)
            {
                foreach (var item in Graph.Shapes.Cast<IDiagramItem>().Concat(Graph.Connections))
                {
                    item.IsSelected = false;
                }
            }
            if (hit != null)
            {
                hit.IsSelected = true;
                ToolService?.ActivateTool("Dragging Tool");
                (ToolService?.ActiveTool as IMouseListener)?.MouseDown(e);
            }
            return hit != null;
        }
    }

    /// <summary>Moves the selected shapes with the mouse.</summary>
    public class DraggingTool : PrimaryMouseTool
    {
        private Point last;

        public DraggingTool()
            : base("Dragging Tool")
        {
        }

        public override bool MouseDown(PointerArgs e)
        {
            if (!IsActive)
            {
                return false;
            }
            InitialPoint = last = e.TransformedPoint;
            return true;
        }

        public override bool MouseMove(PointerArgs e)
        {
            if (!IsActive || InitialPoint == null || Graph == null)
            {
                return false;
            }
            var offset = e.TransformedPoint - last;
            last = e.TransformedPoint;
            foreach (var shape in Graph.Shapes.Where(s => s.IsSelected).ToList())
            {
                shape.Position = shape.Position + offset;
            }
            foreach (var connection in Graph.Connections)
            {
                connection.Update();
            }
            return true;
        }

        public override bool MouseUp(PointerArgs e)
        {
            if (!IsActive)
            {
                return false;
            }
            base.MouseUp(e);
            ToolService?.ActivatePrimaryTool();
            return true;
        }
    }

    /// <summary>Moves the diagram surface with the mouse.</summary>
    public class PanningTool : PrimaryMouseTool
    {
        private Point last;

        public PanningTool()
            : base("Panning Tool")
        {
            Cursor = DiagramCursors.Panning;
        }

        public override bool MouseDown(PointerArgs e)
        {
            if (!IsActive)
            {
                return false;
            }
            InitialPoint = last = e.Point;
            return true;
        }

        public override bool MouseMove(PointerArgs e)
        {
            if (!IsActive || InitialPoint == null || Graph == null)
            {
                return false;
            }
            var old = Graph.Position;
            var moved = new Point(old.X + e.Point.X - last.X, old.Y + e.Point.Y - last.Y);
            last = e.Point;
            Graph.PublishDiagramEvent(DiagramEvent.GraphPanned, new PositionChangedEventArgs(old, moved, null));
            return true;
        }
    }

    /// <summary>Drawing and editing tools the stand-in diagram lists but does not drive.</summary>
    public class PathTool : PrimaryMouseTool
    {
        /// <summary>
        /// In this stub the path tool handles no mouse or key input, since every handler returns
        /// false. Telerik's path tool lets the user draw path shapes on the diagram.
        /// </summary>
        public PathTool()
            : base("Path Tool")
        {
        }
    }

    /// <summary>
    /// This pencil tool also handles no input. Telerik's pencil tool draws freehand lines with the
    /// mouse.
    /// </summary>
    public class PencilTool : PrimaryMouseTool
    {
        public PencilTool()
            : base("Pencil Tool")
        {
        }
    }

    /// <summary>
    /// This text tool handles no input either. Telerik's text tool creates and edits text on the
    /// diagram with the mouse.
    /// </summary>
    public class TextTool : PrimaryMouseTool
    {
        public TextTool()
            : base("Text Tool")
        {
        }
    }

    /// <summary>
    /// Here rectangle selection handles no input and selects nothing. Telerik's tool selects the
    /// items inside a rectangle dragged with the mouse.
    /// </summary>
    public class RectangleSelectionTool : PrimaryMouseTool
    {
        public RectangleSelectionTool()
            : base("Rectangle Selection Tool")
        {
        }
    }

    public class ManipulationTool : PrimaryMouseTool
    {
        public ManipulationTool(string name)
            : base(name)
        {
        }
    }

    public class ConnectionTool : PrimaryMouseTool
    {
        /// <summary>
        /// This connection tool handles no mouse or key input and never draws anything. Telerik's
        /// connection tool draws new connections between shapes with the mouse.
        /// </summary>
        public ConnectionTool()
            : this("Connection Tool")
        {
        }

        protected ConnectionTool(string name)
            : base(name)
        {
        }

        /// <summary>The undoable change a finished end manipulation makes: attach the end to the connector's shape, detach it, or leave it where it was dropped.</summary>
        private static ICommand GetManipulationCommand(ManipulationEventArgs args, IGraphInternal graph)
        {
            var point = args.ManipulationPoint;
            var connection = point?.Connection;
            if (connection == null || (point.Type != ManipulationPointType.Source && point.Type != ManipulationPointType.Target))
            {
                return null;
            }
            bool isSource = point.Type == ManipulationPointType.Source;
            var oldShape = isSource ? connection.Source : connection.Target;
            var oldPoint = isSource ? connection.StartPoint : connection.EndPoint;
            IShape newShape = args.Status == ManipulationStatus.Attaching && args.Connector != null ? args.Connector.Shape : (args.Status == ManipulationStatus.Detaching || args.Status == ManipulationStatus.Moved ? null : oldShape);
            var newPoint = args.Point;
            Action<IShape, Point> apply = (shape, p) =>
            {
                if (isSource)
                {
                    connection.Source = shape;
                    if (shape == null) connection.StartPoint = p;
                }
                else
                {
                    connection.Target = shape;
                    if (shape == null) connection.EndPoint = p;
                }
                connection.Update();
            };
            return new UndoableDelegateCommand(isSource ? "Change Source" : "Change Target", x => apply(newShape, newPoint), x => apply(oldShape, oldPoint));
        }
    }

    /// <summary>Moves the points and ends of the selected connection.</summary>
    public class ConnectionManipulationTool : ConnectionTool
    {
        /// <summary>
        /// In this stub the tool reads no input, so nothing moves a connection through it.
        /// Telerik's tool does this with the mouse.
        /// </summary>
        public ConnectionManipulationTool()
            : base("ConnectionManipulation Tool")
        {
        }

        public IManipulationPoint ActiveManipulationPoint { get; set; }
    }

    /// <summary>A command whose action finishes later; Completed tells when, IsCommited whether it went through.</summary>
    public interface IAsyncStateCommand : ICommand
    {
        event EventHandler Completed;

        bool IsCommited { get; }
    }

    /// <summary>A command made of commands, finished later (Complete) once the action it records is done.</summary>
    public class CompositeAsyncStateCommand : CompositeCommand, IAsyncStateCommand
    {
        public CompositeAsyncStateCommand(string name, Action<object> execute, Action<object> undo)
            : base(name, execute, undo, null)
        {
        }

        public event EventHandler Completed;

        public bool IsCommited { get; private set; }

        public void Complete(bool commit, IEnumerable<object> state)
        {
            IsCommited = commit;
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The default tool service: the built-in tools in a list, the pointer tool as primary; the diagram sends it mouse and key input.</summary>
    public class ToolService : DiagramToolService
    {
        public ToolService(IGraphInternal graph, IGraphServiceLocator serviceLocator)
            : base(graph, serviceLocator)
        {
            ToolList.Add(new PointerTool());
            ToolList.Add(new PathTool());
            ToolList.Add(new PencilTool());
            ToolList.Add(new TextTool());
            ToolList.Add(new PanningTool());
            ToolList.Add(new ConnectionTool());
            ToolList.Add(new DraggingTool());
            ToolList.Add(new ConnectionManipulationTool());
            ToolList.Add(new RectangleSelectionTool());
            PrimaryTool = "Pointer Tool";
        }
    }

    /// <summary>Keeps the tools, activates one at a time and hands input to them until one handles it.</summary>
    public class DiagramToolService : MapGraphServiceBase, IToolService, IMouseListener, IKeyboardListener
    {
        private readonly IGraphServiceLocator serviceLocator;
        private string primaryTool;

        public DiagramToolService(IGraphInternal graph, IGraphServiceLocator serviceLocator)
            : base(graph)
        {
            this.serviceLocator = serviceLocator;
            ToolList = new ObservableCollection<ITool>();
            ToolList.CollectionChanged += OnToolListChanged;
        }

        public new IGraphInternal Graph
        {
            get { return base.Graph; }
        }

        public ObservableCollection<ITool> ToolList { get; }

        public ITool ActiveTool
        {
            get { return ToolList.FirstOrDefault(t => t.IsActive); }
        }

        public string PrimaryTool
        {
            get { return primaryTool; }
            set
            {
                if (primaryTool != value)
                {
                    primaryTool = value;
                    ActivateTool(primaryTool);
                }
            }
        }

        public bool IsControlDown { get; set; }

        public bool IsAltDown { get; set; }

        public bool IsMouseDown { get; set; }

        public void ActivatePrimaryTool()
        {
            ActivateTool(primaryTool);
        }

        public ITool FindTool(string name)
        {
            return ToolList.FirstOrDefault(t => t.Name == name);
        }

        public ITool ActivateTool(string toolName)
        {
            var tool = FindTool(toolName);
            if (tool != null && tool.IsEnabled)
            {
                ActiveTool?.DeactivateTool();
                tool.ActivateTool();
            }
            return tool;
        }

        public bool DeactivateTool(ITool tool)
        {
            return tool != null && tool.IsEnabled && tool.IsActive && tool.DeactivateTool();
        }

        public bool MouseDown(PointerArgs e)
        {
            IsMouseDown = true;
            return ToolList.OfType<IMouseListener>().ToList().Any(t => t.MouseDown(e));
        }

        public bool MouseMove(PointerArgs e)
        {
            return ToolList.OfType<IMouseListener>().ToList().Any(t => t.MouseMove(e));
        }

        public bool MouseUp(PointerArgs e)
        {
            bool handled = ToolList.OfType<IMouseListener>().ToList().Any(t => t.MouseUp(e));
            IsMouseDown = false;
            return handled;
        }

        public bool MouseDoubleClick(PointerArgs e)
        {
            return ToolList.OfType<IMouseListener>().ToList().Any(t => t.MouseDoubleClick(e));
        }

        public bool KeyDown(KeyArgs key)
        {
            return ToolList.OfType<IKeyboardListener>().ToList().Any(t => t.KeyDown(key));
        }

        public bool KeyUp(KeyArgs key)
        {
            return ToolList.OfType<IKeyboardListener>().ToList().Any(t => t.KeyUp(key));
        }

        private void OnToolListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (ITool tool in e.NewItems)
            {
                tool.ToolService = this;
                tool.Initialize(serviceLocator);
            }
        }
    }

    /// <summary>Geometry helpers on points, rectangles and point lists.</summary>
    public static class GeometryExtensions
    {
        public static Point Substract(this Point point, Point other)
        {
            return new Point(point.X - other.X, point.Y - other.Y);
        }

        public static Point Add(this Point point, Point other)
        {
            return new Point(point.X + other.X, point.Y + other.Y);
        }

        public static double Distance(this Point point, Point other)
        {
            return (point - other).Length;
        }

        /// <summary>The foot of the perpendicular from the point to the line through a and b.</summary>
        public static Point GetFootOfPerpendicular(this Point point, Point a, Point b)
        {
            var ab = b - a;
            double lengthSquared = ab.LengthSquared;
            if (lengthSquared == 0)
            {
                return a;
            }
            double t = Vector.Multiply(point - a, ab) / lengthSquared;
            return a + t * ab;
        }

        /// <summary>The index at which a point inside the rectangle would be inserted into the polyline: the end index of the first segment the rectangle touches, or -1.</summary>
        public static int IntersectsLineAtIndex(this Rect rect, IList<Point> points)
        {
            for (int i = 1; i < points.Count; i++)
            {
                if (SegmentIntersects(rect, points[i - 1], points[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool SegmentIntersects(Rect rect, Point a, Point b)
        {
            if (rect.Contains(a) || rect.Contains(b))
            {
                return true;
            }
            var corners = new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };
            for (int i = 0; i < 4; i++)
            {
                if (SegmentsCross(a, b, corners[i], corners[(i + 1) % 4]))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool SegmentsCross(Point p1, Point p2, Point q1, Point q2)
        {
            double d1 = Vector.CrossProduct(p2 - p1, q1 - p1);
            double d2 = Vector.CrossProduct(p2 - p1, q2 - p1);
            double d3 = Vector.CrossProduct(q2 - q1, p1 - q1);
            double d4 = Vector.CrossProduct(q2 - q1, p2 - q1);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        public static IList<Point> Clone(this IList<Point> points)
        {
            return new List<Point>(points);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList())
            {
                action(item);
            }
        }
    }
}
