/*
 * Replaces the diagram's connection manipulation tool so that a click can insert or delete
 * intermediate points on polyline and spline connections. Dragging an existing manipulation point
 * is also wrapped in a single undoable composite command. MouseDown selects the clicked connection
 * and, when Ctrl is held or IsManipulationConnector is set, adds or removes a point through an
 * UndoableDelegateCommand. MouseMove starts the drag lazily through StartManipulate, which opens
 * manipulateCommand. MouseUp completes or rolls back that command, and every path ends in
 * CompleteToolAction, which clears the shared state. Initialize must run before any handler,
 * because every service is read through the stored locator.
 */
namespace RelationshipDepict.Diagram.Tool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Miverio.IA.Infrastructure.Core;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Diagrams.Core;

    /// <summary>
    /// Add/Remove connection points
    /// </summary>
    public class HConnectionManipulationTool : ConnectionManipulationTool
    {
        /// <summary>
        /// Hit tolerance in diagram units. Points are tested against a 16 by 16 square centred on
        /// the pointer (offset by snap / 2 = 8), and perpendicular distances must be below 16.
        /// </summary>
        private const double snap = 16;
        /// <summary>
        /// Flags used to locate the non-public GetManipulationCommand on the ConnectionTool base
        /// type by reflection.
        /// </summary>
        private readonly BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
        /// <summary>
        /// Composite undo entry for one drag. It is created in StartManipulate, finished in
        /// MouseUp, undone in UndoToolAction and set to null in CompleteToolAction.
        /// </summary>
        private CompositeAsyncStateCommand manipulateCommand;

        private IGraphServiceLocator serviceLocator;

        /// <summary>
        /// When true, a plain click adds or removes points as if Ctrl were held. CompleteToolAction
        /// resets it to false after each interaction.
        /// </summary>
        public bool IsManipulationConnector { get; set; }

        private IManipulationPointService ManipulationService
        {
            get
            {
                return this.serviceLocator.ManipulationPointService;
            }
        }

        private IUndoRedoService UndoRedoService
        {
            get
            {
                return this.serviceLocator.UndoRedoService;
            }
        }

        private ISelectionService<IDiagramItem> SelectionService
        {
            get
            {
                return this.serviceLocator.SelectionService;
            }
        }

        private ISnappingService SnappingService
        {
            get
            {
                return this.serviceLocator.SnappingService;
            }
        }

        /// <summary>
        /// Handles the event that was raised when the mouse left button is pressed.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <returns>True if <see cref="T:Telerik.Windows.Diagrams.Core.PointerArgs" /> is handled; otherwise - false.</returns>
        public override bool MouseDown(PointerArgs e)
        {
            if (!this.IsActive)
            {
                return false;
            }

            // A connection that disallows connector manipulation swallows the click before any
            // manipulation is initialised.
            if (this.ActiveManipulationPoint != null)
            {
                if (this.ActiveManipulationPoint.Connection != null &&
                    !this.ActiveManipulationPoint.Connection.IsConnectorsManipulationEnabled)
                {
                    return true;
                }

                this.ManipulationService.InitializeManipulation(this.ActiveManipulationPoint);
            }

            Point transformedPoint = e.TransformedPoint;
            EllipseGeometry geometry = new EllipseGeometry(e.Point, 4, 4);
            // The hit test uses the raw e.Point with a 4-unit radius, while the snapping below
            // works on the transformed point.
            RadDiagramConnection itemAt = HitTestHelper.HitTestFirstItem<RadDiagramItem>(this.Graph as Visual, geometry) as RadDiagramConnection;

            // 处理直接点击位于连线上的操作点时，没有新建与线交互的端点。
            if (itemAt != null)
            {
                // Selecting the connection here lets a click on the line itself, rather than on a
                // manipulation point, go on to the add and remove logic below.
                if (this.ActiveManipulationPoint == null || this.ActiveManipulationPoint.Connection == null)
                {
                    itemAt.IsSelected = true;//直接点击线也去移动顶点
                }
            }

            // With nothing selected, the event is reported as handled but the mouse is not
            // captured.
            if (!this.SelectionService.SelectedConnections.Any())
            {
                return true;
            }

            // Only the first selected connection is edited when several are selected.
            IConnection firedConnection = this.SelectionService.SelectedConnections.First();

            if (firedConnection.ConnectionType == ConnectionType.Bezier ||
                !firedConnection.IsConnectorsManipulationEnabled)
            {
                return true;
            }

            // Example: a pointer at (100,100) gives a square from (92,92) to (108,108). A
            // connection point at (105,97) lies inside it and is removed, while one at (110,100)
            // is not.
            Point offsetPoint = new Point(transformedPoint.X - snap / 2, transformedPoint.Y - snap / 2);
            var snappingRect = new Rect(offsetPoint, new Size(snap, snap));
            if (firedConnection.ConnectionPoints.Any(snappingRect.Contains))
            {
                if (this.ToolService.IsControlDown || this.IsManipulationConnector)
                {
                    this.RemovePoint(firedConnection, transformedPoint);
                }
            }
            else
            {
                // Any exception thrown while computing the foot point or adding the point,
                // including the InvalidOperationException from AddPoint's default branch, is
                // caught and ignored. The method then still captures the mouse.
                try
                {
                    if (this.IsManipulationConnector || this.ToolService.IsControlDown)
                    {
                        // With exactly one intermediate point, the click is projected onto the
                        // lines start–point and end–point, trying start first. With zero or
                        // several points, it is projected only onto the straight start–end line. A
                        // point is added only when the pointer lies within 16 units of that foot.
                        if (firedConnection.ConnectionPoints.Count == 1)
                        {
                            Point footPoint = transformedPoint.GetFootOfPerpendicular(firedConnection.StartPoint, firedConnection.ConnectionPoints[0]);
                            if (Math.Abs(transformedPoint.Distance(footPoint)) < snap)
                            {
                                this.AddPoint(firedConnection, footPoint);
                            }
                            else
                            {
                                footPoint = transformedPoint.GetFootOfPerpendicular(firedConnection.EndPoint, firedConnection.ConnectionPoints[0]);
                                if (Math.Abs(transformedPoint.Distance(footPoint)) < snap)
                                {
                                    this.AddPoint(firedConnection, footPoint);
                                }
                            }
                        }
                        else
                        {
                            Point footPoint = transformedPoint.GetFootOfPerpendicular(firedConnection.StartPoint, firedConnection.EndPoint);
                            if (Math.Abs(transformedPoint.Distance(footPoint)) < snap)
                            {
                                this.AddPoint(firedConnection, footPoint);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Capturing the mouse keeps MouseMove and MouseUp arriving at this tool while the
            // button is held.
            this.Graph.IsMouseCaptured = true;
            return true;
        }

        /// <summary>
        /// Handles the event that was raised when the mouse is moved.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <returns>True if <see cref="T:Telerik.Windows.Diagrams.Core.PointerArgs" /> is handled, otherwise - false.</returns>
        public override bool MouseMove(PointerArgs e)
        {
            if (!this.IsActive || this.ActiveManipulationPoint == null || this.ActiveManipulationPoint.Connection == null)
            {
                return false;
            }

            // Source and target end points are not dragged by this tool; these moves are returned
            // as unhandled.
            if (this.ActiveManipulationPoint.Type == ManipulationPointType.Source || this.ActiveManipulationPoint.Type == ManipulationPointType.Target)
            {
                return false;
            }

            if (!this.ManipulationService.IsManipulating)
            {
                // The drag begins on the first move rather than on MouseDown. If the service
                // refuses to start, the move is swallowed.
                if (!this.StartManipulate(e.TransformedPoint))
                {
                    return true;
                }
            }

            // Bezier handles are hidden for the length of the drag and made visible again in
            // MouseUp.
            if (this.ActiveManipulationPoint.Connection.ConnectionType == ConnectionType.Bezier)
            {
                this.ActiveManipulationPoint.Connection.ManipulationPoints.ForEach(m => m.Visibility = Visibility.Collapsed);
            }

            this.ManipulationService.Manipulate(e.TransformedPoint);
            return true;
        }

        /// <summary>
        /// Handles the event that was raised when the mouse button is released.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <returns>True if <see cref="T:Telerik.Windows.Diagrams.Core.PointerArgs" /> is handled; otherwise - false.</returns>
        public override bool MouseUp(PointerArgs e)
        {
            bool flag = false;
            if (this.IsActive)
            {
                if (this.ManipulationService.IsManipulating)
                {
                    if (this.ActiveManipulationPoint.Connection.ConnectionType == ConnectionType.Bezier)
                    {
                        this.ActiveManipulationPoint.Connection.ManipulationPoints.ForEach(m => m.Visibility = Visibility.Visible);
                    }

                    Point transformedPoint = e.TransformedPoint;
                    if (this.ManipulationService.CompleteManipulation(transformedPoint))
                    {
                        // Attaching is reported when the pointer is over a connector that belongs
                        // to a shape; otherwise the point is simply Moved.
                        ManipulationStatus status = this.Graph.ActiveConnector != null && this.Graph.ActiveConnector.Shape != null ? ManipulationStatus.Attaching : ManipulationStatus.Moved;
                        ManipulationEventArgs args = new ManipulationEventArgs(this.ActiveManipulationPoint, this.Graph.ActiveConnector, transformedPoint, status);

                        // The base class builds the concrete manipulation command. It is fetched
                        // by reflection and invoked on this instance with the event args and the
                        // graph.
                        MethodInfo method = typeof(ConnectionTool).GetMethod("GetManipulationCommand", this.bindingFlags);
                        ICommand command = (ICommand)method.Invoke(this, new object[] { args, this.Graph });
                        if (command != null)
                        {
                            // The final command is executed through the undo service and appended
                            // to the composite opened in StartManipulate. Complete(true) then
                            // closes that composite.
                            this.UndoRedoService.ExecuteCommand(command);
                            if (this.manipulateCommand != null)
                            {
                                this.manipulateCommand.AddCommand(command);
                            }

                            this.manipulateCommand.Complete(true, Enumerable.Empty<object>());
                        }
                    }
                    else
                    {
                        // When the service rejects the final position, everything recorded in the
                        // composite is undone.
                        this.UndoToolAction();
                    }
                }

                // The state is reset and the primary tool restored on every active mouse-up, even
                // when no drag took place.
                this.CompleteToolAction();
                this.ToolService.ActivatePrimaryTool();
            }

            return flag;
        }

        /// <summary>
        /// Handles the event that was raised when a key is down.
        /// </summary>
        /// <param name="key">The event data.</param>
        /// <returns>True if <see cref="T:Telerik.Windows.Diagrams.Core.KeyArgs" /> is handled, otherwise - false.</returns>
        public override bool KeyDown(KeyArgs key)
        {
            if (!this.IsActive)
            {
                return false;
            }

            // Escape rolls back the current drag and clears the state; every other key is left
            // unhandled.
            if (key.Key == System.Windows.Input.Key.Escape)
            {
                this.UndoToolAction();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes the tool with the specified graph.
        /// </summary>
        /// <param name="serviceLocator">The service provider.</param>
        public override void Initialize(IGraphServiceLocator serviceLocator)
        {
            // The locator is stored after base initialisation; the service properties dereference
            // it, so handlers called before Initialize would fail.
            base.Initialize(serviceLocator);
            this.serviceLocator = serviceLocator;
        }

        /// <summary>
        /// 添加连线顶点
        /// </summary>
        /// <param name="connection">连线</param>
        /// <param name="p">新顶点位置</param>
        private void AddPoint(IConnection connection, Point p)
        {
            // Position of p relative to the connection's Position. Only the spline branch uses it,
            // because the connection geometry is in local coordinates.
            var newPoint = new Point(p.X - connection.Position.X, p.Y - connection.Position.Y);

            switch (connection.ConnectionType)
            {
                case ConnectionType.Polyline:
                    {
                        // The working list puts StartPoint first and EndPoint last, so the search
                        // covers every drawn segment. The hit square is centred on the absolute
                        // point p.
                        var connectionPoints = new List<Point>(connection.ConnectionPoints);
                        connectionPoints.Insert(0, connection.StartPoint);
                        connectionPoints.Add(connection.EndPoint);
                        var oldIsModified = connection.IsModified;
                        var index = new Rect(new Point(p.X - snap / 2, p.Y - snap / 2), new Size(snap, snap)).IntersectsLineAtIndex(connectionPoints);
                        if (index > -1)
                        {
                            // Separate clones hold the before and after states, so the undo and
                            // redo delegates never share a list. The old IsModified value is
                            // captured as well, so undo restores it.
                            var oldPoints = connection.ConnectionPoints.Clone();
                            var newPoints = connection.ConnectionPoints.Clone();
                            newPoints.Insert(index, p);
                            var command = new UndoableDelegateCommand(
                                "Modify Connection Points",
                                x =>
                                {
                                    connection.SetConnectionPoints(newPoints);
                                    connection.IsModified = true;
                                    connection.Update(false);
                                },
                                x =>
                                {
                                    connection.SetConnectionPoints(oldPoints);
                                    connection.IsModified = oldIsModified;
                                    connection.Update(false);
                                });
                            this.UndoRedoService.ExecuteCommand(command);
                        }

                        break;
                    }

                case ConnectionType.Spline:
                    {
                        // The last figure of the rendered geometry is read. Its first
                        // PolyLineSegment supplies the drawn points; when there is none, only
                        // EndPoint is used, and the figure's start point is prepended.
                        PathGeometry pathGeometry = connection.Geometry as PathGeometry;
                        PathFigure pathFigure = pathGeometry.Figures[pathGeometry.Figures.Count - 1];
                        var segments = pathFigure.Segments.OfType<PolyLineSegment>().ToArray();
                        PointCollection manyPoints = !segments.Any() ? new PointCollection { connection.EndPoint } : segments.First().Points;
                        manyPoints.Insert(0, pathFigure.StartPoint);
                        // Copy of the drawn points, used later to strip them out so that only real
                        // connection points remain.
                        var result = manyPoints.Clone();

                        // The hit test uses the local newPoint here, because the figure's points
                        // are local.
                        var index = new Rect(new Point(newPoint.X - snap / 2, newPoint.Y - snap / 2), new Size(snap, snap)).IntersectsLineAtIndex(manyPoints);
                        if (index != -1)
                        {
                            manyPoints.Insert(index, p);
                            // Each existing connection point (converted to local coordinates for
                            // the test) is threaded into the same working list in path order.
                            // Threading stops at the first point that does not fall on a segment.
                            foreach (Point point in connection.ConnectionPoints)
                            {
                                index = new Rect(new Point(point.X - connection.Position.X - (snap / 2), point.Y - connection.Position.Y - (snap / 2)), new Size(snap, snap)).IntersectsLineAtIndex(manyPoints);
                                if (index == -1)
                                {
                                    break;
                                }

                                manyPoints.Insert(index, point);
                            }

                            // After the drawn points are removed, the list keeps only p and the
                            // threaded connection points in path order. The position of p in that
                            // list gives the index at which it goes into ConnectionPoints.
                            result.ForEach(z => manyPoints.Remove(z));
                            var newIndex = manyPoints.IndexOf(p);
                            if (newIndex != -1)
                            {
                                IList<Point> oldPoints = connection.ConnectionPoints.Clone();
                                IList<Point> newPoints = connection.ConnectionPoints.Clone();

                                var oldIsModified = connection.IsModified;
                                newPoints.Insert(newIndex, p);
                                var command = new UndoableDelegateCommand(
                                    "Modify Connection Points",
                                    x =>
                                    {
                                        connection.SetConnectionPoints(newPoints);
                                        connection.IsModified = true;
                                        connection.Update(false);
                                    },
                                    x =>
                                    {
                                        connection.SetConnectionPoints(oldPoints);
                                        connection.IsModified = oldIsModified;
                                        connection.Update(false);
                                    });
                                this.UndoRedoService.ExecuteCommand(command);
                            }
                        }

                        break;
                    }

                default:
                    {
                        // Any connection type other than Polyline and Spline lands here. MouseDown
                        // filters out Bezier before calling, and its catch absorbs this exception.
                        throw new InvalidOperationException("Adding an additional point to the Bezier type is not supported for now.");
                    }
            }
        }

        /// <summary>
        /// 重置连线状态
        /// </summary>
        private void CompleteToolAction()
        {
            // Clears all drag state shared between the handlers. The connector adorners are then
            // hidden on every shape and the adorners redrawn.
            this.manipulateCommand = null;
            this.ActiveManipulationPoint = null;
            this.IsManipulationConnector = false;
            this.ManipulationService.CleanManipulation();
            HConnectionManipulationTool.DeactivateConnectors(this.Graph);
            this.Graph.UpdateAdorners();
        }

        internal static void DeactivateConnectors(IGraph graph)
        {
            // ToArray takes a snapshot first, because the filter reads the same property that the
            // loop changes.
            foreach (IShape shape in graph.Shapes.Where<IShape>(s => s.IsConnectorsAdornerVisible).ToArray())
            {
                shape.IsConnectorsAdornerVisible = false;
            }
        }

        /// <summary>
        /// 移除连线顶点
        /// </summary>
        /// <param name="connection">连线</param>
        /// <param name="p">顶点位置</param>
        private void RemovePoint(IConnection connection, Point p)
        {
            IList<Point> newPoints;
            IList<Point> oldPoints;
            bool oldIsModified;

            if (connection.ConnectionType == ConnectionType.Polyline ||
                connection.ConnectionType == ConnectionType.Spline)
            {
                // A connection with no intermediate points has nothing to remove.
                if (!connection.ConnectionPoints.Any())
                {
                    return;
                }

                Rect snappingRect = new Rect(new Point(p.X - snap / 2, p.Y - snap / 2), new Size(snap, snap));
                var pointIndex = -1;
                // Every point is checked, so when several fall inside the square, the one with the
                // highest index is removed.
                for (int i = 0; i < connection.ConnectionPoints.Count; i++)
                {
                    if (snappingRect.Contains(connection.ConnectionPoints[i]))
                    {
                        pointIndex = i;
                    }
                }

                if (pointIndex > -1)
                {
                    oldPoints = connection.ConnectionPoints.Clone();
                    newPoints = connection.ConnectionPoints.Clone();

                    oldIsModified = connection.IsModified;
                    newPoints.RemoveAt(pointIndex);
                    // As in AddPoint, the command captures the old and new point lists and the old
                    // IsModified value. Executing it marks the connection modified and refreshes
                    // it without rerouting, and undo restores both the lists and the flag.
                    var command = new UndoableDelegateCommand(
                        "Modify Connection Points",
                        x =>
                        {
                            connection.SetConnectionPoints(newPoints);
                            connection.IsModified = true;
                            connection.Update(false);
                        },
                        x =>
                        {
                            connection.SetConnectionPoints(oldPoints);
                            connection.IsModified = oldIsModified;
                            connection.Update(false);
                        });
                    this.UndoRedoService.ExecuteCommand(command);
                }
            }
        }

        /// <summary>
        /// 执行操作之前的状态保存
        /// </summary>
        /// <param name="currentPoint">当前操作点的位置</param>
        /// <returns>是否完成状态保存</returns>
        private bool StartManipulate(Point currentPoint)
        {
            // Called only from MouseMove, after Source and Target points have been rejected. The
            // label therefore evaluates to "Change Target" and the shape is the connection's
            // Target.
            var flag = this.ManipulationService.StartManipulate(currentPoint);
            if (flag)
            {
                this.manipulateCommand = new CompositeAsyncStateCommand(
                    this.ActiveManipulationPoint.Type == ManipulationPointType.Source ? "Change Source" : "Change Target",
                    null,
                    null);
                // The composite is registered with the undo service first, so that later commands
                // can be collected into it.
                this.UndoRedoService.ExecuteCommand(this.manipulateCommand, Enumerable.Empty<object>());
                IShape shape = this.ActiveManipulationPoint.Type == ManipulationPointType.Source ? this.ActiveManipulationPoint.Connection.Source : this.ActiveManipulationPoint.Connection.Target;
                ManipulationEventArgs args = new ManipulationEventArgs(this.ActiveManipulationPoint, this.Graph.ActiveConnector, currentPoint, (shape != null) ? ManipulationStatus.Detaching : ManipulationStatus.Moving);
                MethodInfo method = typeof(ConnectionTool).GetMethod("GetManipulationCommand", this.bindingFlags);
                ICommand command = (ICommand)method.Invoke(this, new object[] { args, this.Graph });
                if (command != null)
                {
                    // When the end is attached to a shape, the detaching command runs at once. The
                    // command is added to the composite in either case, so undoing the composite
                    // reverses it.
                    if (shape != null)
                    {
                        command.Execute();
                    }

                    this.manipulateCommand.AddCommand(command);
                }
            }

            return flag;
        }

       private void UndoToolAction()
       {
            // The composite is undone only when it holds commands. The state is reset in every
            // case.
            if (this.manipulateCommand != null && this.manipulateCommand.Commands.Count() > 0)
            {
                this.manipulateCommand.Undo();
            }

            this.CompleteToolAction();
       }
    }
}
