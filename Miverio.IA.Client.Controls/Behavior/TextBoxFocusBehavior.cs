/*
 * Attached properties that give a TextBox keyboard focus and select all of its text. EventType
 * chooses when this happens: on Loaded, or each time Visibility becomes Visible, while None,
 * LostFocus and TextChanged wire nothing. IsFocused does it at once when set to true, then resets
 * itself when focus is lost.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls.Behavior
{
    public class TextBoxFocusBehavior
    {
        public enum EventTypes
        {
            None,
            Loaded,
            Visibility,
            LostFocus,
            TextChanged
        }

        // Using a DependencyProperty as the backing store for EventType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EventTypeProperty =
            DependencyProperty.RegisterAttached("EventType", typeof(EventTypes), typeof(TextBoxFocusBehavior), new PropertyMetadata(EventTypes.None, PropertyChanged));

        public static EventTypes GetEventType(DependencyObject obj)
        {
            return (EventTypes)obj.GetValue(EventTypeProperty);
        }

        public static void SetEventType(DependencyObject obj, EventTypes value)
        {
            obj.SetValue(EventTypeProperty, value);
        }

        /// <summary>
        /// Each change makes the box focusable and adds a new handler for the chosen event;
        /// handlers added by earlier changes stay subscribed.
        /// </summary>
        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as TextBox;
            if (d != null)
            {
                // Focusable is forced to true so the Loaded branch's Focusable check passes and
                // Focus can succeed.
                tb.Focusable = true;
                switch (GetEventType(d))
                {
                    case EventTypes.None:
                        break;
                    case EventTypes.Loaded:
                        tb.Loaded += (o, ex) =>
                        {
                            if (tb.Focusable) { tb.Focus(); }
                            // Start 0 with length Text.Length selects the whole text; for "abc"
                            // that is start 0, length 3.
                            tb.SelectionStart = 0;
                            tb.SelectionLength = tb.Text.Length;
                            tb.SelectedText = tb.Text;
                        };
                        break;
                    case EventTypes.Visibility:
                        // Visibility has no change event of its own, so a
                        // DependencyPropertyDescriptor value-changed callback is used to observe
                        // it.
                        DependencyPropertyDescriptor.FromProperty(TextBox.VisibilityProperty, typeof(TextBox))
                            .AddValueChanged(tb, (o, ex) =>
                            {
                                if (tb.Visibility == Visibility.Visible)
                                {
                                    tb.Focus();
                                    tb.SelectionStart = 0;
                                    tb.SelectionLength = tb.Text.Length;
                                    tb.SelectedText = tb.Text;
                                }
                            }
                            );
                        break;
                    case EventTypes.LostFocus:
                        break;
                    case EventTypes.TextChanged:
                        break;
                    default:
                        break;
                }
            }
        }

        public static readonly DependencyProperty IsFocusedProperty =
        DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(TextBoxFocusBehavior), new PropertyMetadata(false, IsFocusedChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Acts only on a change to true, and only while the box is focusable.
        /// </summary>
        private static void IsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as TextBox;
            if ((bool)e.NewValue == true && tb.Focusable == true)
            {
                tb.Focus();
                tb.SelectionStart = 0;
                tb.SelectionLength = tb.Text.Length;
                tb.SelectedText = tb.Text;
                // Writing false back on focus loss lets a later true count as a change and fire
                // this callback again; a new LostFocus handler is added each time.
                tb.LostFocus += (a, b) =>
                {
                    SetIsFocused(tb, false);
                };
            }
        }
    }
}
