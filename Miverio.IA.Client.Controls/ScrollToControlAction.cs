/*
 * A trigger action that scrolls a given ScrollViewer vertically so the top of a target element
 * lines up with the top of the viewport. It does nothing unless both the viewer and the target are
 * set.
 */
namespace Miverio.IA.Client.Controls
{
    using System.Windows.Interactivity;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ScrollToControlAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.Register("ScrollViewer", typeof(ScrollViewer), typeof(ScrollToControlAction), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetControlProperty = DependencyProperty.Register("TargetControl", typeof(FrameworkElement), typeof(ScrollToControlAction), new PropertyMetadata(null));

        public ScrollViewer ScrollViewer
        {
            get
            {
                return (ScrollViewer)GetValue(ScrollViewerProperty);
            }
            set
            {
                SetValue(ScrollViewerProperty, value);
            }
        }

        public FrameworkElement TargetControl
        {
            get
            {
                return (FrameworkElement)GetValue(TargetControlProperty);
            }
            set
            {
                SetValue(TargetControlProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            if (TargetControl != null && ScrollViewer != null)
            {
                double tmp = ScrollViewer.VerticalOffset;
                // The point (0, current offset) in the target's coordinates maps to the target's
                // top in viewport coordinates plus the offset, which is the target's position
                // within the scrolled content. Example: with offset 100 and the target's top 50
                // below the viewport top, Y is 150, the offset that brings the target to the top.
                Point p = new Point(0, tmp);
                var p2 = TargetControl.TransformToVisual(ScrollViewer)
                                         .Transform(p);
                ScrollViewer.ScrollToVerticalOffset(p2.Y);
            }
        }
    }
}
