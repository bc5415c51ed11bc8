/*
 * Pans the diagram while the mouse drags a diagram item whose data context is a level-0
 * OrgTeamViewModel. MouseDown records the graph position and start point and arms panning. The
 * first MouseMove publishes PositionChanging and goes on only if that call returns false. Every
 * later move publishes PositionChanged with the accumulated position. MouseUp publishes
 * PositionChangeCompleted, hands control back to the primary tool and disarms. _canPan, isPanning,
 * currentPoint and currentGraphPosition carry state from one mouse event to the next.
 */
using System.Windows;

using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Pans the diagram while the root node is dragged with the mouse.
    /// </summary>
    public class RootNodePanningTool : ToolBase, IMouseListener
    {
        private const string ToolName = "RootNodePanningTool";

        protected IGraphServiceLocator ServiceLocator { get; set; }
        protected IHitTestService HitTestService
        {
            get { return this.ServiceLocator.HitTestService; }
        }
        protected IDiagramItem HitItem { get; set; }

        /// <summary>
        /// _canPan is set only by a press on a level-0 item and cleared on MouseUp. isPanning
        /// becomes true once PositionChanging is not cancelled.
        /// </summary>
        private bool isPanning;
        private Point currentPoint;
        private bool _canPan;

        public RootNodePanningTool()
            : base("")
        {
        }

        /// <summary>
        /// Initiates tool services.
        /// </summary>
        /// <param name="serviceLocator">Locator service for inter-service communication.</param>
        public override void Initialize(IGraphServiceLocator serviceLocator)
        {
            this.ServiceLocator = serviceLocator;
        }

        public bool IsPanned { get; set; }

        public bool MouseDoubleClick(PointerArgs e)
        {
          return false;
        }

        /// <summary>
        /// NaN marks a position that has not been recorded yet.
        /// </summary>
        private Point originalGraphPosition = new Point(double.NaN, double.NaN);
        private Point currentGraphPosition = new Point(double.NaN, double.NaN);
        private Point updatedGraphPosition = new Point(double.NaN, double.NaN);

        public bool MouseDown(PointerArgs e)
        {
            this.IsPanned = false;
            this.HitItem = this.HitTestService.ItemUnderMouse;
            if (this.HitItem != null)
            {
                RadDiagramItem item = HitItem as RadDiagramItem;
                if(item != null)
                {
                    OrgTeamViewModel ovm = item.DataContext as OrgTeamViewModel;
                    if(ovm != null)
                    {
                        // Only a level-0 item starts panning; a press on any other item is left
                        // for other tools.
                        if(ovm.Level == 0)
                        {
                            originalGraphPosition = Graph.Position;
                            currentGraphPosition = originalGraphPosition;

                            this.isPanning = false;
                            // InitialPoint is kept for the completion event, and currentPoint
                            // advances with each move.
                            this.InitialPoint = currentPoint = e.Point;
                            this._canPan = true;
                            Graph.Cursor = DiagramCursors.Panning;
                            // Returning true stops MapToolService.MouseDown, which uses Any, from
                            // offering the press to later tools.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool MouseMove(PointerArgs e)
        {
            // ToolService.IsMouseDown is set by MapToolService.MouseDown and cleared after
            // MouseUp.
            if (ToolService.IsMouseDown && _canPan)
            {
                if (this.isPanning || this.StartPan(e))
                {
                    ((IGraph)Graph).IsMouseCaptured = true;
                    var newPoint = e.Point;
                    // The mouse delta is added to the tracked graph position. For example,
                    // position (100,50), last point (10,10) and new point (25,5) give (115,45).
                    double newXGraphPosition = currentGraphPosition.X + newPoint.X - currentPoint.X;
                    double newYGraphPosition = currentGraphPosition.Y + newPoint.Y - currentPoint.Y;

                    updatedGraphPosition = new Point(newXGraphPosition, newYGraphPosition);
                    PositionChangedEventArgs args = new PositionChangedEventArgs(currentGraphPosition, updatedGraphPosition, null);
                    Graph.PublishDiagramEvent(DiagramEvent.PositionChanged, args);

                    // Advancing both values makes each event cover only the step since the
                    // previous move, while the position accumulates.
                    currentPoint = newPoint;
                    currentGraphPosition = updatedGraphPosition;

                    return true;
                }
            }
            return false;
        }

        public bool MouseUp(PointerArgs e)
        {
            if (this.isPanning)
            {
              if (this.InitialPoint.HasValue)
              {
                // The completion event reports the first press point and the release point in
                // mouse coordinates, not graph positions.
                this.Graph.PublishDiagramEvent(DiagramEvent.PositionChangeCompleted, new PositionChangedEventArgs(this.InitialPoint.Value, e.Point, null));
              }
            }
            this.isPanning = false;
            this.ToolService.ActivatePrimaryTool();
            this._canPan = false;
            // Returns true whether or not panning happened.
            return true;
        }

        private bool StartPan(PointerArgs e)
        {
            CancelingPositionChangedEventArgs args = new CancelingPositionChangedEventArgs(currentPoint, e.Point);
            // A true result from publishing PositionChanging counts as cancelled. When that
            // happens, panning does not start and the next move tries again.
            this.isPanning = !this.Graph.PublishDiagramEvent(DiagramEvent.PositionChanging, args);
            return this.isPanning;
        }
    }
}
