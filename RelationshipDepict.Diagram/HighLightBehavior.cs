/*
 * Raises a tunneling HighLightChanged routed event whenever the attached Text property changes,
 * carrying the old and new text. The event is raised on the element held in Ower. If Ower is not
 * set yet, raising waits until the element that carries Text is loaded, and Ower is read again
 * then. Handlers get a HighLightEventArgs whose HighLightItems list can collect the highlighted
 * pieces. Exceptions on the way are caught and logged with CatchAndLog.
 */
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RelationshipDepict.Diagram
{
    public class HighLightBehavior
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(HighLightBehavior), new PropertyMetadata(string.Empty, TextChanged));

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                UIElement element = GetOwer(d) as UIElement;
                // The lambda captures the variable element, not its current value, so the new
                // value read in the Loaded handler below is the one it raises on.
                Action action = () =>
                {
                    HighLightEventArgs args = new HighLightEventArgs(HighLightChangedEvent, d);
                    args.OldText = e.OldValue == null ? string.Empty : e.OldValue.ToString();
                    // Null old or new values are passed on as empty strings.
                    args.NewText = e.NewValue == null ? string.Empty : e.NewValue.ToString();

                    // When Ower is still not a UIElement, even after loading, no event is raised.
                    if (element != null)
                    {
                        args.Ower = element;
                        element.RaiseEvent(args);
                    }
                };
                if (element != null)
                {
                    action.Invoke();
                }
                else
                {
                    (d as FrameworkElement).Loaded += (a, b) =>
                    {
                        element = GetOwer(d) as UIElement;
                        action.Invoke();
                    };
                }
            }
            catch (Exception ex)
            {
                ex.CatchAndLog("高亮出错");
            }

        }

        public static object GetOwer(DependencyObject obj)
        {
            return obj.GetValue(OwerProperty);
        }

        public static void SetOwer(DependencyObject obj, object value)
        {
            obj.SetValue(OwerProperty, value);
        }
        public static readonly DependencyProperty OwerProperty =
         DependencyProperty.RegisterAttached("Ower", typeof(object), typeof(HighLightBehavior), new PropertyMetadata(null));

        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Tunnel routing sends the event from the root down to Ower, so handlers on ancestors run
        /// before those on Ower itself.
        /// </summary>
        public static readonly RoutedEvent HighLightChangedEvent =
        EventManager.RegisterRoutedEvent("HighLightChanged", RoutingStrategy.Tunnel, typeof(HighLightChangedEventHandler), typeof(HighLightBehavior));



        public static void AddHighLightChangedEventHandler(UIElement target, HighLightChangedEventHandler handler)
        {
            // Removing first keeps the same handler from being registered twice on one target.
            target.RemoveHandler(HighLightChangedEvent, handler);
            target.AddHandler(HighLightChangedEvent, handler);
        }

        public static void RemoveHighLightChangedEventHandler(UIElement target, HighLightChangedEventHandler handler)
        {
            target.RemoveHandler(HighLightChangedEvent, handler);
        }


    }

    public class HighLightEventArgs : RoutedEventArgs
    {
        public string OldText = string.Empty;
        public string NewText = string.Empty;
        public HighLightEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
            // Source is the element that carries Text, while Ower names the element the event is
            // raised on.
            this.Source = source;
        }

        public object Ower
        {
            get;
            set;
        }

        /// <summary>
        /// Created per event and exposed only through a getter, so handlers fill the same list
        /// rather than replace it.
        /// </summary>
        private List<object> _HighLightItems = new List<object>();
        public List<object> HighLightItems
        {
            get { return _HighLightItems; }
        }
    }
}
