/*
 * An attached property that, when true, lets a PreviewMouseWheel handler take over wheel handling
 * for an element, normally a ScrollViewer. The handler swallows the wheel while a popup elsewhere
 * in the window is open. Only the innermost ScrollViewer able to scroll acts on a turn, and at its
 * top or bottom edge it passes a copy of the wheel event to the next ancestor ScrollViewer.
 * Exceptions in both callbacks are logged rather than thrown.
 */
namespace Miverio.IA.Client.Controls
{
    using Miverio.IA.LogService.LogLocal;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telerik.Windows.Controls;

    public class ScrollViewerExtension
    {
        public static readonly DependencyProperty IsListenScrollProperty = DependencyProperty.RegisterAttached("IsListenScroll", typeof(bool), typeof(ScrollViewerExtension), new PropertyMetadata(false, new PropertyChangedCallback(PropertyChanged)));

        public static bool GetIsListenScroll(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsListenScrollProperty);
        }

        public static void SetIsListenScroll(DependencyObject obj, bool value)
        {
            obj.SetValue(IsListenScrollProperty, value);
        }

        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FrameworkElement fe = d as FrameworkElement;
                if (GetIsListenScroll(fe))
                {
                    // Removing before adding keeps repeated true settings from attaching the
                    // handler twice. If d is not a FrameworkElement, fe is null and the resulting
                    // exception is caught and logged.
                    fe.PreviewMouseWheel -= new MouseWheelEventHandler(ScrollViewerBehavior_PreviewMouseWheel);
                    fe.PreviewMouseWheel += new MouseWheelEventHandler(ScrollViewerBehavior_PreviewMouseWheel);
                }
                else
                {
                    fe.PreviewMouseWheel -= new MouseWheelEventHandler(ScrollViewerBehavior_PreviewMouseWheel);
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("ScrollViewerExtension的PropertyChanged异常：", ex);
            }
        }

        private static void ScrollViewerBehavior_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Finds the Popup that contains the element under the pointer; this is null when
                // the pointer is not inside one.
                Popup pup = (e.OriginalSource as DependencyObject).ParentOfType<Popup>();
                if (pup == null || !pup.IsOpen)
                {
                    Window window = Window.GetWindow(sender as DependencyObject);
                    // While any popup in the window is open, wheel turns outside it are swallowed
                    // so the content underneath does not scroll.
                    if (window.ChildrenOfType<Popup>().Any(popup => popup.IsOpen == true))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                if (pup != null)
                {
                    // Inside a popup, the wheel is swallowed unless the popup's content holds a
                    // ScrollViewer that has something to scroll.
                    ScrollViewer scv = pup.Child.ChildrenOfType<ScrollViewer>().FirstOrDefault(T => T.ScrollableHeight != 0);
                    if (scv == null)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Finds the innermost ScrollViewer around the source that can scroll, skipping
                // those with ScrollableHeight 0. If that viewer is not the sender, the event is
                // left alone, so only one listening viewer acts on a turn. A source that is not a
                // Visual yields null and also returns early.
                ScrollViewer parentScroll = GetParentObject<ScrollViewer>(e.OriginalSource as DependencyObject);

                while (parentScroll != null && parentScroll.ScrollableHeight == 0)
                {
                    parentScroll = GetParentObject<ScrollViewer>(parentScroll);
                }

                if (parentScroll != sender)
                {
                    return;
                }

                MouseWheelEventArgs wheelArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                wheelArgs.RoutedEvent = UIElement.MouseWheelEvent;
                wheelArgs.Source = sender;
                ScrollViewer scroll = sender as ScrollViewer;
                // The loop guarantees the sender can scroll, so the offset-0 case in the bottom
                // test cannot trap a viewer with nothing to scroll. At an edge in the wheel's
                // direction, the copy goes to the next ScrollViewer up, whether or not that one
                // can scroll, and the original event stays unhandled.
                if ((e.Delta < 0 && IsVerticalScrollBarAtButtom(scroll)) || (e.Delta > 0 && IsVerticalScrollBarAtTop(scroll)))
                {
                    ScrollViewer parentScv = GetParentObject<ScrollViewer>(scroll);

                    if (parentScv != null)
                    {
                        parentScv.RaiseEvent(wheelArgs);
                    }
                }
                else
                {
                    // When not at an edge, the sender scrolls itself through the copy. Marking the
                    // preview handled keeps the original wheel event from reaching the element
                    // under the pointer.
                    scroll.RaiseEvent(wheelArgs);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("ScrollViewerExtension的PreviewMouseWheel异常：", ex);
            }
        }

        private static bool IsVerticalScrollBarAtButtom(ScrollViewer scr)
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

        private static bool IsVerticalScrollBarAtTop(ScrollViewer scr)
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
        /// Returns the nearest ancestor of type T, starting from the parent. Input that is not a
        /// Visual returns null without any search.
        /// </summary>
        private static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            if (obj is System.Windows.Media.Visual)
            {
                var parent = VisualTreeHelper.GetParent(obj);
                while (parent != null)
                {
                    if (parent is T)
                    {
                        return (T)parent;
                    }
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }
            return null;
        }
    }
}
