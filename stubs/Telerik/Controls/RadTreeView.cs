// Stands in for Telerik.Windows.Controls.RadTreeView / RadTreeViewItem (Telerik UI for WPF): a WPF TreeView whose selected item can be set and which reports SelectionChanged.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadTreeView : TreeView
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                var container = FindContainer(this, value);
                if (container != null)
                {
                    container.IsSelected = true;
                }
            }
        }

        /// <summary>Scrolls the item's node into view (the offset is not used here).</summary>
        public void BringItemIntoView(object item, Point offset)
        {
            FindContainer(this, item)?.BringIntoView();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            var removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            var added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, (IList)removed, (IList)added));
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent == null || item == null)
            {
                return null;
            }
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem direct)
            {
                return direct;
            }
            foreach (var child in parent.Items)
            {
                var found = FindContainer(parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl, item);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }
}
