/*
 * Passes mouse-wheel input from a ScrollViewer to its parent when the viewer is already at the end
 * it would scroll toward, so an outer container can scroll instead. The attached OpenBehavior
 * property adds or removes the behavior when the element loads.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Miverio.IA.Client.Controls.Behavior
{
    public class ScrollViewerBehavior : Behavior<ScrollViewer>
    {
        #region Dependency

        public static readonly DependencyProperty OpenBehaviorProperty =
            DependencyProperty.RegisterAttached("OpenBehavior", typeof(bool), typeof(ScrollViewerBehavior), new PropertyMetadata(default(bool), OnValueChanged));

        public static bool GetOpenBehavior(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenBehaviorProperty);
        }

        public static void SetOpenBehavior(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenBehaviorProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                element.Loaded += (a, b) =>
                {
                    var behaviors = Interaction.GetBehaviors(element);
                    if ((bool)e.NewValue)
                    {
                        var behavior = new ScrollViewerBehavior();
                        if (behaviors.FirstOrDefault(T => T.GetType() == typeof(ScrollViewerBehavior)) is null)
                        {
                            behaviors.Add(behavior);
                        }
                    }
                    else if (behaviors.FirstOrDefault(T => T.GetType() == typeof(ScrollViewerBehavior)) is var mu && mu != null)
                    {
                        behaviors.Remove(mu);
                    }
                };
            }
        }

        #endregion


        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        /// <summary>
        /// A negative Delta scrolls down. With ExtentHeight 500 and ViewportHeight 200, at offset
        /// 100 the third test returns and the viewer scrolls itself. At offset 300 a downward wheel
        /// passes all three tests and is forwarded, and at offset 0 an upward wheel is forwarded.
        /// </summary>
        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var content = sender as ScrollViewer;
            // The first two tests leave the viewer in charge while it can still move in the
            // wheel's direction.
            if (e.Delta < 0 && content.VerticalOffset == 0) return;
            if (e.Delta > 0 && content.ExtentHeight == content.VerticalOffset + content.ViewportHeight) return;
            if (content.VerticalOffset > 0 && content.ExtentHeight > content.VerticalOffset + content.ViewportHeight) return;

            // A new MouseWheelEvent is raised on the logical parent so it bubbles up from there;
            // the original event is not marked handled, so the viewer still receives it as well.
            MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            arg.RoutedEvent = UIElement.MouseWheelEvent;
            var parenObj = content.Parent as UIElement;
            arg.Source = parenObj;
            parenObj.RaiseEvent(arg);
        }
    }
}
