/*
 * Throttles presses on a button. When CanMultPress is true, every press is swallowed, and the
 * button's command runs only if more than one second has passed since the previous press, or since
 * the behavior was created. Setting CanMultPress also adds or removes the behavior when the button
 * loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Miverio.IA.Client.Controls.Behavior
{
    public class MouseSimglePressBehavior : Behavior<ButtonBase>
    {
        /// <summary>
        /// Starts at construction time, so a press within the first second after the behavior is
        /// created does not run the command.
        /// </summary>
        DateTime LastTime { get; set; } = DateTime.Now;

        #region Dependency

        public static readonly DependencyProperty CanMultPressProperty = DependencyProperty.RegisterAttached(
            "CanMultPress", typeof(bool), typeof(MouseSimglePressBehavior), new PropertyMetadata(default(bool), OnValueChanged));

        public static bool GetCanMultPress(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanMultPressProperty);
        }

        public static void SetCanMultPress(DependencyObject obj, bool value)
        {
            obj.SetValue(CanMultPressProperty, value);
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
                        var behavior = new MouseSimglePressBehavior();
                        if (behaviors.FirstOrDefault(T => T.GetType() == typeof(MouseSimglePressBehavior)) is null)
                        {
                            behaviors.Add(behavior);
                        }
                    }
                    else if (behaviors.FirstOrDefault(T => T.GetType() == typeof(MouseSimglePressBehavior)) is var mu && mu != null)
                    {
                        behaviors.Remove(mu);
                    }
                };
            }
        }

        #endregion


        const double TIMER_PERIOD = 1d;//1s周期


        protected override void OnAttached()
        {
            base.AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        /// <summary>
        /// Every press, executed or not, resets LastTime. Presses at 2.0 s, 2.8 s and 3.5 s run the
        /// command only at 2.0 s, because each later gap (0.8 s, 0.7 s) is measured from the
        /// previous press. Marking the event handled stops the button's own click handling, so the
        /// command is invoked here directly.
        /// </summary>
        private void AssociatedObject_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (GetCanMultPress(this.AssociatedObject) == false)
                return;

            if ((DateTime.Now - LastTime) > TimeSpan.FromSeconds(TIMER_PERIOD))
            {
                var button = base.AssociatedObject;
                button.Command?.Execute(button.CommandParameter);
            }
            LastTime = DateTime.Now;
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;

            base.OnDetaching();
        }
    }
}
