// Stands in for the graph-source interfaces of Telerik UI for WPF (Telerik.Windows.Diagrams.Core): what a diagram reads its nodes and links from.
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Diagrams.Core
{
    public interface ILink
    {
        object Source { get; set; }

        object Target { get; set; }
    }

    public interface ILink<T> : ILink
    {
        new T Source { get; set; }

        new T Target { get; set; }
    }

    public interface IGraphSource
    {
        IEnumerable Items { get; }

        IEnumerable<ILink> Links { get; }
    }

    public interface IObservableGraphSource : IGraphSource
    {
        ILink CreateLink(object source, object target);

        object CreateNode(IShape shape);

        void AddLink(ILink link);

        void AddNode(object node);

        bool RemoveLink(ILink link);

        bool RemoveItem(object node);
    }
}
