/*
 * Detects a long press of the left mouse button and reports it by setting the attached IsPressed
 * property to true. The attached OpenBehavior property adds or removes the behavior when the
 * element loads. Once attached, a left-button press on an element whose CanPress is true arms a
 * thread-pool timer. Releasing the button, moving the pointer more than 5 units from where it went
 * down, or moving with the button up disarms the timer. If the timer fires first, its callback
 * moves to the UI thread, sets IsPressed while the pointer is still over the element, and disarms
 * the timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Behavior
{
    public class MouseLongPressBehavior : Behavior<FrameworkElement>
    {
        #region Dependency

        /// <summary>
        /// Read on each button-down: when false the press is ignored, although the start point is
        /// still recorded.
        /// </summary>
        public static readonly DependencyProperty CanPressProperty = DependencyProperty.RegisterAttached(
            "CanPress", typeof(bool), typeof(MouseLongPressBehavior), new PropertyMetadata(default(bool)));

        public static bool GetCanPress(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanPressProperty);
        }

        public static void SetCanPress(DependencyObject obj, bool value)
        {
            obj.SetValue(CanPressProperty, value);
        }

        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.RegisterAttached(
            "IsPressed", typeof(bool), typeof(MouseLongPressBehavior), new PropertyMetadata(default(bool)));

        public static bool GetIsPressed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPressedProperty);
        }

        public static void SetIsPressed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPressedProperty, value);
        }

        public static readonly DependencyProperty OpenBehaviorProperty =
            DependencyProperty.RegisterAttached("OpenBehavior", typeof(bool), typeof(MouseLongPressBehavior), new PropertyMetadata(default(bool), OnValueChanged));

        public static bool GetOpenBehavior(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenBehaviorProperty);
        }

        public static void SetOpenBehavior(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenBehaviorProperty, value);
        }

        /// <summary>
        /// Runs on every OpenBehavior change but does its work in a Loaded handler, so the behavior
        /// is added or removed only when the element next raises Loaded, using the value from this
        /// change; adding is skipped if a behavior of exactly this type is already present.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                element.Loaded += (a, b) =>
                {
                    var behaviors = Interaction.GetBehaviors(element);
                    if ((bool)e.NewValue)
                    {
                        var behavior = new MouseLongPressBehavior();
                        if (behaviors.FirstOrDefault(T => T.GetType() == typeof(MouseLongPressBehavior)) is null)
                        {
                            behaviors.Add(behavior);
                        }
                    }
                    else if (behaviors.FirstOrDefault(T => T.GetType() == typeof(MouseLongPressBehavior)) is var mu && mu != null)
                    {
                        behaviors.Remove(mu);
                    }
                };
            }

        }

        #endregion


        /// <summary>
        /// Created with no due time in OnAttached, armed by button-down, and disarmed by the other
        /// handlers and by its own callback.
        /// </summary>
        System.Threading.Timer timer;

        const int TIMER_PERIOD = 1000;//1s周期

        System.Windows.Point startPoint;

        protected override void OnAttached()
        {
            base.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            base.AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
            base.AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;

            // An Infinite due time keeps the timer idle until button-down calls Change.
            this.timer = new System.Threading.Timer(TimerCallback, null, System.Threading.Timeout.Infinite, TIMER_PERIOD);
        }

        private void AssociatedObject_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                this.timer.Change(System.Threading.Timeout.Infinite, TIMER_PERIOD);
                return;
            }

            // Measured against the enclosing Window, the same reference used for startPoint, so
            // the two points are comparable.
            var currentPoint = e.GetPosition(base.AssociatedObject.ParentOfType<Window>());
            //如果下压后移动超出界限
            if (Math.Abs(currentPoint.X - startPoint.X) + Math.Abs(currentPoint.Y - startPoint.Y) > 5)
            {
                // Manhattan distance: moving 3 right and 3 down gives 6, which is over 5 and
                // cancels the pending long press, while 2 and 2 gives 4 and keeps it.
                this.timer.Change(System.Threading.Timeout.Infinite, TIMER_PERIOD);
            }
        }

        private void TimerCallback(object state)
        {
            // The callback runs on a thread-pool thread, so the element is touched only through
            // the UI dispatcher; Invoke blocks the timer thread until that work finishes.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                if (base.AssociatedObject.IsMouseOver)
                {
                    SetIsPressed(base.AssociatedObject, true);
                }
                // Disarming after the first tick turns the periodic timer into one shot per press.
                this.timer.Change(System.Threading.Timeout.Infinite, TIMER_PERIOD);
            }));
        }

        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.timer.Change(System.Threading.Timeout.Infinite, TIMER_PERIOD);
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(base.AssociatedObject.ParentOfType<Window>());

            if (GetCanPress(base.AssociatedObject) == false)
                return;

            // Fires after the button has been held for TIMER_PERIOD milliseconds (1000, one
            // second).
            this.timer.Change(TIMER_PERIOD, TIMER_PERIOD);
        }

        protected override void OnDetaching()
        {
            // The timer is stopped and disposed before the handlers are removed, so it does not
            // keep ticking after detach.
            this.timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            this.timer.Dispose();

            base.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            base.AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            base.AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;

            base.OnDetaching();
        }
    }
}
