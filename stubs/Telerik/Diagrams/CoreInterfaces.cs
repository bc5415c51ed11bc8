// Stands in for the diagram item interfaces of Telerik UI for WPF (Telerik.Windows.Diagrams.Core): what shapes, connections, containers and the graph expose.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IDiagramItem
    {
        string Id { get; set; }

        Point Position { get; set; }

        Rect Bounds { get; }

        bool IsSelected { get; set; }

        object Content { get; set; }

        int ZIndex { get; set; }

        Visibility Visibility { get; set; }

        object DataContext { get; set; }
    }

    public interface IShape : IDiagramItem
    {
        double Width { get; set; }

        double Height { get; set; }

        bool IsConnectorsAdornerVisible { get; set; }

        bool IsCollapsed { get; set; }

        IContainerShape ParentContainer { get; set; }
    }

    public interface IConnection : IDiagramItem
    {
        IShape Source { get; set; }

        IShape Target { get; set; }

        Point StartPoint { get; set; }

        Point EndPoint { get; set; }

        IList<Point> ConnectionPoints { get; }

        ConnectionType ConnectionType { get; set; }

        bool IsConnectorsManipulationEnabled { get; set; }

        bool IsModified { get; set; }

        Geometry Geometry { get; }

        IList<IManipulationPoint> ManipulationPoints { get; }

        IConnector SourceConnectorResult { get; }

        IConnector TargetConnectorResult { get; }

        void SetConnectionPoints(IEnumerable<Point> points);

        void UpdateDeferredGeometry(Point startPoint, Point endPoint, Point[] connectionPoints);

        void Update(bool isManipulating = false);
    }

    public interface IContainerShape : IShape
    {
        /// <summary>The contents of the shapes the container holds.</summary>
        IEnumerable<object> Items { get; }
    }

    public interface IContainerItem
    {
        IEnumerable Items { get; }
    }

    public interface ICollapsible
    {
        bool IsCollapsed { get; set; }
    }

    public interface IContainerChild
    {
        IContainerShape ParentContainer { get; set; }
    }

    public interface IGraph
    {
        IEnumerable<IShape> Shapes { get; }

        IEnumerable<IConnection> Connections { get; }

        bool IsMouseCaptured { get; set; }
    }
}
