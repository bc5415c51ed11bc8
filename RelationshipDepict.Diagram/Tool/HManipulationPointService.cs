/*
 * Changes how a dragged connection point moves in the diagram so that it snaps into line with
 * nearby points. Manipulate first aligns the point with the connection's own ends or its
 * neighbouring point through GetAbsPoint. It then pulls the point onto any point of another
 * connection lying within a 16-unit square around it. Finally it moves the matching entry in the
 * base class's InitialPoints, rebuilds the connection geometry, and calls the base type's
 * non-public OnManipulating through reflection.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram.Tool
{
    public class HManipulationPointService : ManipulationPointService
    {
        /// <summary>
        /// The snap distance in diagram units. GetAbsPoint uses it as the alignment tolerance, and
        /// Manipulate uses it as the side of the square searched around the point.
        /// </summary>
        private static double snap = 16.0;

        private RelationshipDiagram diagram;

        public HManipulationPointService(IGraphInternal graph) : base(graph)
        {
            diagram = Graph as RelationshipDiagram;
        }

        public override void Manipulate(Point newPoint)
        {
            var connection = base.ManipulationPoint.Connection;
            newPoint = this.GetAbsPoint(newPoint, connection);
            // The square is centred on the point: for (100, 100) it spans 92 to 108 on each axis.
            var refPoint = new Point(newPoint.X - snap / 2, newPoint.Y - snap / 2);//参考点
            var rect = new Rect(refPoint, new Size(snap, snap));
            var resultPoint = new Point();
            // Other connections are searched in order and the first connection point inside the
            // square wins. The dragged connection itself is skipped.
            foreach (var x in diagram.Connections)
            {
                if (x != connection && x.ConnectionPoints.Count >= 1)
                {
                    foreach (var point in x.ConnectionPoints)
                    {
                        if (rect.Contains(point))
                        {
                            resultPoint = point;
                            break;
                        }
                    }

                    // resultPoint keeps its default (0, 0) until a point is found, and a non-zero
                    // X and Y is taken as the sign that one was found.
                    if (resultPoint.X != 0 && resultPoint.Y != 0)
                    {
                        newPoint = resultPoint;
                        break;
                    }
                }
            }
            // The offset is measured after both snapping steps, so the stored points below move by
            // the snapped distance rather than the raw pointer distance.
            var vector = new Vector((newPoint.X - base.ManipulationPoint.Position.X), (newPoint.Y - base.ManipulationPoint.Position.Y));
            base.ManipulationPoint.Position = newPoint;
            var initialPoints = base.InitialPoints;
            var point2 = connection.TargetConnectorResult.AbsolutePosition.Substract(connection.Position);
            var point3 = connection.SourceConnectorResult.AbsolutePosition.Substract(connection.Position);
            switch (base.ManipulationPoint.Type)
            {
                // Bend shifts the stored point at index 1 and Center the one at index 0, both by
                // the offset.
                case ManipulationPointType.Bend:
                    initialPoints[1] += vector;
                    connection.UpdateDeferredGeometry(point3, point2, initialPoints.ToArray());
                    break;

                case ManipulationPointType.Center:
                    initialPoints[0] += vector;
                    connection.UpdateDeferredGeometry(point3, point2, initialPoints.ToArray());
                    break;

                // For Bezier connections the stored point at index 1 moves with the end, and for
                // the start the one at index 0. Other connection types get their geometry rebuilt
                // with unchanged points.
                case ManipulationPointType.EndConnector:
                    if (base.Connection.ConnectionType == ConnectionType.Bezier)
                    {
                        initialPoints[1] += vector;
                    }
                    connection.UpdateDeferredGeometry(point3, point2, initialPoints.ToArray());
                    break;

                case ManipulationPointType.StartConnector:
                    if (base.Connection.ConnectionType == ConnectionType.Bezier)
                    {
                        initialPoints[0] += vector;
                    }
                    connection.UpdateDeferredGeometry(point3, point2, initialPoints.ToArray());
                    break;

                case ManipulationPointType.RoutingPoint:
                    // With PointIndex -1 nothing is replaced or rebuilt. Otherwise the dragged
                    // position is stored relative to the connection's position.
                    if (base.PointIndex > -1)
                    {
                        initialPoints[base.PointIndex] = base.ManipulationPoint.Position.Substract(connection.Position);
                        connection.UpdateDeferredGeometry(point3, point2, initialPoints.ToArray());
                    }
                    break;
            }

            // Looks up OnManipulating on the direct base of the runtime type and invokes it with
            // no arguments, after the geometry has been updated.
            GetType().BaseType.GetMethod("OnManipulating", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod).Invoke(this, null);

        }

        /// <summary>
        /// Snaps each coordinate of newPoint on its own when it lies strictly within 16 units of a
        /// reference, and later checks override earlier ones. With two connection points, dragging
        /// index 0 uses the source connector and point 1 as references, and any other index uses
        /// point 0 and the target connector; otherwise the source and target connectors are used.
        /// Example: source X is 50, point 1 X is 60, and the dragged X is 55. X first snaps to 50
        /// and then to 60, since |60 − 50| &lt; 16.
        /// </summary>
        private Point GetAbsPoint(Point newPoint, IConnection connection)
        {
            if (connection.ConnectionPoints.Count == 2)
            {
                if (base.PointIndex == 0)
                {
                    if (System.Math.Abs(connection.SourceConnectorResult.AbsolutePosition.X - newPoint.X) < snap)
                    {
                        newPoint.X = connection.SourceConnectorResult.AbsolutePosition.X;
                    }
                    if (System.Math.Abs(connection.SourceConnectorResult.AbsolutePosition.Y - newPoint.Y) < snap)
                    {
                        newPoint.Y = connection.SourceConnectorResult.AbsolutePosition.Y;
                    }
                    if (System.Math.Abs(connection.ConnectionPoints[1].X - newPoint.X) < snap)
                    {
                        newPoint.X = connection.ConnectionPoints[1].X;
                    }
                    if (System.Math.Abs(connection.ConnectionPoints[1].Y - newPoint.Y) < snap)
                    {
                        newPoint.Y = connection.ConnectionPoints[1].Y;
                    }
                }
                else
                {
                    if (System.Math.Abs(connection.ConnectionPoints[0].X - newPoint.X) < snap)
                    {
                        newPoint.X = connection.ConnectionPoints[0].X;
                    }
                    if (System.Math.Abs(connection.ConnectionPoints[0].Y - newPoint.Y) < snap)
                    {
                        newPoint.Y = connection.ConnectionPoints[0].Y;
                    }
                    if (System.Math.Abs(connection.TargetConnectorResult.AbsolutePosition.X - newPoint.X) < snap)
                    {
                        newPoint.X = connection.TargetConnectorResult.AbsolutePosition.X;
                    }
                    if (System.Math.Abs(connection.TargetConnectorResult.AbsolutePosition.Y - newPoint.Y) < snap)
                    {
                        newPoint.Y = connection.TargetConnectorResult.AbsolutePosition.Y;
                    }
                }
            }
            else
            {
                if (System.Math.Abs(connection.SourceConnectorResult.AbsolutePosition.X - newPoint.X) < snap)
                {
                    newPoint.X = connection.SourceConnectorResult.AbsolutePosition.X;
                }
                if (System.Math.Abs(connection.SourceConnectorResult.AbsolutePosition.Y - newPoint.Y) < snap)
                {
                    newPoint.Y = connection.SourceConnectorResult.AbsolutePosition.Y;
                }
                if (System.Math.Abs(connection.TargetConnectorResult.AbsolutePosition.X - newPoint.X) < snap)
                {
                    newPoint.X = connection.TargetConnectorResult.AbsolutePosition.X;
                }
                if (System.Math.Abs(connection.TargetConnectorResult.AbsolutePosition.Y - newPoint.Y) < snap)
                {
                    newPoint.Y = connection.TargetConnectorResult.AbsolutePosition.Y;
                }
            }
            return newPoint;
        }
    }


}
