// Stands in for Telerik.Windows.Controls.ParentOfTypeExtensions (Telerik UI for WPF): walks up the visual tree.
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = element == null ? null : (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element));
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    // Stands in for Telerik.Windows.Controls.ChildrenOfTypeExtensions (Telerik UI for WPF): walks down the visual tree.
    public static class ChildrenOfTypeExtensions
    {
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var result = new List<T>();
            Collect(element, result);
            return result;
        }

        private static void Collect<T>(DependencyObject element, List<T> result) where T : DependencyObject
        {
            if (element == null)
            {
                return;
            }
            int count = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    result.Add(found);
                }
                Collect(child, result);
            }
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System.Windows;
    using System.Windows.Media;

    // Stands in for the tree-walking extension methods of Telerik UI for WPF (GetVisualParent, FindChildByType).
    public static class TreeWalkExtensions
    {
        /// <summary>The nearest ancestor of type T, through the visual tree or, for content elements, the logical tree.</summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = element;
            while (current != null)
            {
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
                if (current is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The first descendant of type T in the visual tree, or null.</summary>
        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    return found;
                }
                var deeper = FindChildByType<T>(child);
                if (deeper != null)
                {
                    return deeper;
                }
            }
            return null;
        }
    }
}
