// Stands in for the diagram view-model bases of Telerik UI for WPF (Telerik.Windows.Controls.Diagrams.Extensions.ViewModels): graph sources holding node and link view models in observable collections.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams.Extensions.ViewModels
{
    public class ItemViewModelBase : ViewModelBase
    {
        private object content;
        private bool isSelected;
        private Visibility visibility = Visibility.Visible;
        private int zIndex;

        public object Content
        {
            get { return content; }
            set { if (content != value) { content = value; OnPropertyChanged("Content"); } }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected != value) { isSelected = value; OnPropertyChanged("IsSelected"); } }
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set { if (visibility != value) { visibility = value; OnPropertyChanged("Visibility"); } }
        }

        public int ZIndex
        {
            get { return zIndex; }
            set { if (zIndex != value) { zIndex = value; OnPropertyChanged("ZIndex"); } }
        }
    }

    public class NodeViewModelBase : ItemViewModelBase
    {
        private Point position;
        private double width;
        private double height;
        private double rotationAngle;

        public Point Position
        {
            get { return position; }
            set { if (position != value) { position = value; OnPropertyChanged("Position"); } }
        }

        public double Width
        {
            get { return width; }
            set { if (width != value) { width = value; OnPropertyChanged("Width"); } }
        }

        public double Height
        {
            get { return height; }
            set { if (height != value) { height = value; OnPropertyChanged("Height"); } }
        }

        public double RotationAngle
        {
            get { return rotationAngle; }
            set { if (rotationAngle != value) { rotationAngle = value; OnPropertyChanged("RotationAngle"); } }
        }
    }

    public class HierarchicalNodeViewModel : NodeViewModelBase
    {
        private bool isExpanded = true;

        public HierarchicalNodeViewModel()
        {
            Children = new ObservableCollection<HierarchicalNodeViewModel>();
        }

        public ObservableCollection<HierarchicalNodeViewModel> Children { get; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; OnPropertyChanged("IsExpanded"); } }
        }

        public bool HasChildren
        {
            get { return Children.Count > 0; }
        }
    }

    public class LinkViewModelBase<T> : ItemViewModelBase, ILink<T> where T : class
    {
        private T source;
        private T target;
        private CapType sourceCapType;
        private CapType targetCapType;

        public CapType SourceCapType
        {
            get { return sourceCapType; }
            set { if (sourceCapType != value) { sourceCapType = value; OnPropertyChanged("SourceCapType"); } }
        }

        public CapType TargetCapType
        {
            get { return targetCapType; }
            set { if (targetCapType != value) { targetCapType = value; OnPropertyChanged("TargetCapType"); } }
        }

        public LinkViewModelBase()
        {
        }

        public LinkViewModelBase(T source, T target)
        {
            this.source = source;
            this.target = target;
        }

        public T Source
        {
            get { return source; }
            set { if (source != value) { source = value; OnPropertyChanged("Source"); } }
        }

        public T Target
        {
            get { return target; }
            set { if (target != value) { target = value; OnPropertyChanged("Target"); } }
        }

        object ILink.Source
        {
            get { return Source; }
            set { Source = (T)value; }
        }

        object ILink.Target
        {
            get { return Target; }
            set { Target = (T)value; }
        }
    }

    /// <summary>A graph source of nodes and links, kept in plain lists.</summary>
    public class GraphSourceBase<TNode, TLink> : ViewModelBase, IGraphSource where TLink : ILink
    {
        public GraphSourceBase()
        {
            InternalItems = new ObservableCollection<TNode>();
            InternalLinks = new ObservableCollection<TLink>();
        }

        public ObservableCollection<TNode> InternalItems { get; }

        public ObservableCollection<TLink> InternalLinks { get; }

        public IEnumerable Items
        {
            get { return InternalItems; }
        }

        public IEnumerable<ILink> Links
        {
            get { return InternalLinks.Cast<ILink>(); }
        }

        public virtual void AddNode(TNode node)
        {
            InternalItems.Add(node);
        }

        public virtual void AddLink(TLink link)
        {
            InternalLinks.Add(link);
        }

        public virtual bool RemoveItem(TNode node)
        {
            return InternalItems.Remove(node);
        }

        public virtual bool RemoveLink(TLink link)
        {
            return InternalLinks.Remove(link);
        }

        public virtual void Clear()
        {
            InternalLinks.Clear();
            InternalItems.Clear();
        }
    }

    /// <summary>A graph source whose node and link collections the diagram observes; it can create, add and remove items for the diagram.</summary>
    public class ObservableGraphSourceBase<TNode, TLink> : GraphSourceBase<TNode, TLink>, IObservableGraphSource where TLink : ILink
    {
        public virtual ILink CreateLink(object source, object target)
        {
            return null;
        }

        public virtual object CreateNode(IShape shape)
        {
            return null;
        }

        void IObservableGraphSource.AddLink(ILink link)
        {
            AddLink((TLink)link);
        }

        void IObservableGraphSource.AddNode(object node)
        {
            AddNode((TNode)node);
        }

        bool IObservableGraphSource.RemoveLink(ILink link)
        {
            return RemoveLink((TLink)link);
        }

        bool IObservableGraphSource.RemoveItem(object node)
        {
            return RemoveItem((TNode)node);
        }
    }
}
