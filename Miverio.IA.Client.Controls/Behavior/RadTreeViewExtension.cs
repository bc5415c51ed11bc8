/*
 * Lets a right mouse press select the tree item under the pointer. Turning the attached
 * RightClickBehavior on subscribes a handler to the element's PreviewMouseRightButtonDown, and
 * turning it off removes it. The handler walks up from the clicked element to its RadTreeViewItem
 * and makes that item's data context the tree's selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Behavior
{
    public class RadTreeViewExtension
    {
        public static readonly DependencyProperty RightClickBehaviorProperty = DependencyProperty.RegisterAttached(
            "RightClickBehavior", typeof(bool), typeof(RadTreeViewExtension), new PropertyMetadata(default(bool), PropertyChanged));

        public static bool GetRightClickBehavior(DependencyObject obj)
        {
            return (bool)obj.GetValue(RightClickBehaviorProperty);
        }

        public static void SetRightClickBehavior(DependencyObject obj, bool value)
        {
            obj.SetValue(RightClickBehaviorProperty, value);
        }

        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Exceptions are swallowed here, for example the null reference raised when d is not a
            // FrameworkElement.
            try
            {
                var control = d as FrameworkElement;
                if (GetRightClickBehavior(control))
                {
                    // Removing before adding keeps a single subscription even when the property is
                    // set to true repeatedly.
                    control.PreviewMouseRightButtonDown -= RightClickBehavior_PreviewMouseRightButtonDown;
                    control.PreviewMouseRightButtonDown += RightClickBehavior_PreviewMouseRightButtonDown;
                }
                else
                {
                    control.PreviewMouseRightButtonDown -= RightClickBehavior_PreviewMouseRightButtonDown;
                }
            }
            catch (Exception)
            {

            }
        }

        private static void RightClickBehavior_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tree = sender as RadTreeView;
            var item = (e.OriginalSource as DependencyObject).ParentOfType<RadTreeViewItem>();
            if (tree != null && item != null)
            {
                tree.SelectedItem = item.DataContext;
            }
        }
    }
}
