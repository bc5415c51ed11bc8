// Stands in for Telerik.Windows.Controls.RadDesktopAlert and RadDesktopAlertManager (Telerik UI for WPF): the alert is shown in a small topmost window in a screen corner and closes after ShowDuration milliseconds.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    public class RadDesktopAlert : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(RadDesktopAlert), new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>Milliseconds the alert stays open.</summary>
        public int ShowDuration { get; set; } = 5000;

        public event EventHandler Click;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled)
            {
                Click?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public enum AlertScreenPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    public class RadDesktopAlertManager
    {
        private readonly AlertScreenPosition position;
        private readonly double distance;
        private readonly Dictionary<RadDesktopAlert, Window> open = new Dictionary<RadDesktopAlert, Window>();

        public RadDesktopAlertManager(AlertScreenPosition position, double distanceBetweenAlerts)
        {
            this.position = position;
            this.distance = distanceBetweenAlerts;
        }

        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Topmost = true,
                Title = alert.Header == null ? string.Empty : alert.Header.ToString(),
                Content = alert,
            };
            window.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                double offset = distance;
                foreach (var other in open.Values)
                {
                    if (other != window)
                    {
                        offset += other.ActualHeight + distance;
                    }
                }
                bool left = position == AlertScreenPosition.TopLeft || position == AlertScreenPosition.BottomLeft;
                bool right = position == AlertScreenPosition.TopRight || position == AlertScreenPosition.BottomRight;
                bool top = position == AlertScreenPosition.TopLeft || position == AlertScreenPosition.TopCenter || position == AlertScreenPosition.TopRight;
                window.Left = left ? area.Left + distance : right ? area.Right - window.ActualWidth - distance : area.Left + (area.Width - window.ActualWidth) / 2;
                window.Top = top ? area.Top + offset : area.Bottom - window.ActualHeight - offset;
            };
            open[alert] = window;
            window.Closed += (s, e) => open.Remove(alert);
            if (alert.ShowDuration > 0 && alert.ShowDuration < int.MaxValue)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(alert.ShowDuration) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    CloseAlert(alert, useAnimation);
                };
                timer.Start();
            }
            window.Show();
        }

        public void CloseAlert(RadDesktopAlert alert, bool useAnimation)
        {
            if (open.TryGetValue(alert, out var window))
            {
                open.Remove(alert);
                window.Content = null;
                window.Close();
            }
        }
    }
}
