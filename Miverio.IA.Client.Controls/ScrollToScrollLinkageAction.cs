/*
 * A trigger action that passes mouse-wheel turns on its element to an enclosing ScrollViewer, so
 * an inner region can hand the wheel to an outer one. Invoke copies the incoming wheel arguments
 * into a new MouseWheel event sourced at the associated element. It raises that event on the
 * nearest ancestor ScrollViewer whose name matches TargetScrollViewerName. When the element is
 * itself a ScrollViewer, the top and bottom tests decide whether it has reached the edge the wheel
 * points to. The original event is never marked handled.
 */
namespace Miverio.IA.Client.Controls
{
    using System.Windows.Interactivity;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ScrollToScrollLinkageAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Defaults to "scvInfo". A null or empty name makes the search accept the nearest
        /// ScrollViewer of any name.
        /// </summary>
        public static readonly DependencyProperty TargetScrollViewerNameProperty = DependencyProperty.Register("TargetScrollViewerName", typeof(string), typeof(ScrollToScrollLinkageAction), new PropertyMetadata("scvInfo"));

        public string TargetScrollViewerName
        {
            get
            {
                return (string)GetValue(TargetScrollViewerNameProperty);
            }
            set
            {
                SetValue(TargetScrollViewerNameProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            MouseWheelEventArgs wheelArgs = parameter as MouseWheelEventArgs;
            if (wheelArgs == null)
            {
                return;
            }

            // The copy keeps the device, timestamp and delta but is raised as MouseWheel with this
            // element as source, so the ancestor receives it as its own wheel input.
            MouseWheelEventArgs wheelArgs2 = new MouseWheelEventArgs(wheelArgs.MouseDevice, wheelArgs.Timestamp, wheelArgs.Delta);
            wheelArgs2.RoutedEvent = UIElement.MouseWheelEvent;
            wheelArgs2.Source = this.AssociatedObject;

            // A plain element always forwards. A ScrollViewer forwards only when it sits at its
            // top and the wheel scrolls up, or at its bottom (or has nothing to scroll) and the
            // wheel scrolls down.
            if (this.AssociatedObject as ScrollViewer == null)
            {
                FrameworkElement frame = AssociatedObject;
                ScrollViewer parentScv = GetParentObject<ScrollViewer>(frame, TargetScrollViewerName);
                if (parentScv != null)
                {
                    parentScv.RaiseEvent(wheelArgs2);
                }
            }
            else
            {
                ScrollViewer scv = this.AssociatedObject as ScrollViewer;
                // ScrollableHeight 0 is tested separately because IsVerticalScrollBarAtButtom
                // returns false at offset 0. Without that test, a viewer with nothing to scroll
                // would never forward a downward turn.
                if ((wheelArgs.Delta < 0 && (scv.ScrollableHeight == 0 || this.IsVerticalScrollBarAtButtom(scv))) || (wheelArgs.Delta > 0 && this.IsVerticalScrollBarAtTop(scv)))
                {
                    ScrollViewer parentScv = GetParentObject<ScrollViewer>(scv, TargetScrollViewerName);
                    if (parentScv != null)
                    {
                        parentScv.RaiseEvent(wheelArgs2);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the offset is non-zero and offset plus viewport height exactly equals
        /// extent height. For example, extent 500, viewport 200 and offset 300 give true, while
        /// offset 299.5 gives false. A Disabled or Hidden vertical bar makes the result true
        /// regardless.
        /// </summary>
        private bool IsVerticalScrollBarAtButtom(ScrollViewer scr)
        {
            bool result = false;
            double dVer = scr.VerticalOffset;
            double dViewport = scr.ViewportHeight;
            double dExtent = scr.ExtentHeight;
            if (dVer != 0)
            {
                if (dVer + dViewport == dExtent)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            if (scr.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || scr.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// True at offset 0, or whenever the vertical bar is Disabled or Hidden.
        /// </summary>
        private bool IsVerticalScrollBarAtTop(ScrollViewer scr)
        {
            bool result = false;
            if (scr.VerticalOffset != 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            if (scr.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || scr.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Walks up the visual tree starting at the parent, so the element itself never matches.
        /// Returns the first T whose Name equals name, or the first T of any name when name is
        /// empty, and null if none is found.
        /// </summary>
        private T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
