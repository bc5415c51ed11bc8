/*
 * A popup that shows a message with bindable text, font size and brush, and can close itself. When
 * it opens with IsAutoClosed set and a positive Interval, a dispatcher timer is created on the
 * popup's own dispatcher. A tick closes the popup and discards the timer unless the pointer is
 * over the popup; in that case the popup stays open until a later tick finds the pointer away.
 * Closed_Clicked closes it on demand.
 */
namespace Miverio.IA.Client.Controls
{
    using Miverio.IA.LogService.LogLocal;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Threading;

    public partial class MesagePopup : Popup
    {
        /// <summary>
        /// Set only between an auto-close open and the tick that closes the popup; that tick stops
        /// the timer and sets this back to null.
        /// </summary>
        private DispatcherTimer timer;

        public static readonly DependencyProperty IsAutoClosedProperty =
            DependencyProperty.Register("IsAutoClosed", typeof(bool), typeof(MesagePopup), new PropertyMetadata(false));

        /// <summary>
        /// Seconds before auto-close. Zero or a negative value turns auto-close off even when
        /// IsAutoClosed is true.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(int), typeof(MesagePopup), new PropertyMetadata(3));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MesagePopup), new PropertyMetadata("提示内容"));

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(MesagePopup), new PropertyMetadata(12.0));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(MesagePopup), new PropertyMetadata(Brushes.Black));

        public MesagePopup()
        {
            InitializeComponent();
            this.Opened += new EventHandler(MesagePopup_Opened);
        }

        private void MesagePopup_Opened(object sender, EventArgs e)
        {
            if (this.IsAutoClosed && this.Interval > 0)
            {
                // Example: Interval is 3, and the pointer is over the popup at 3 s but gone by 4
                // s. The 3 s tick does nothing, and the popup closes at the 6 s tick.
                this.timer = new DispatcherTimer(TimeSpan.FromSeconds((double)this.Interval), DispatcherPriority.Background, (sender1, e1) =>
                {
                    if (!this.IsMouseOver)
                    {
                        DispatcherTimer t = sender1 as DispatcherTimer;
                        this.IsOpen = false;
                        t.Stop();
                        this.timer = null;
                    }
                }, this.Dispatcher);
                this.timer.Start();
            }
        }

        public bool IsAutoClosed
        {
            get
            {
                return (bool)GetValue(IsAutoClosedProperty);
            }
            set
            {
                SetValue(IsAutoClosedProperty, value);
            }
        }

        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }
            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        public Brush Foreground
        {
            get
            {
                return (Brush)GetValue(ForegroundProperty);
            }
            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        /// <summary>
        /// Handler with a routed-event signature. It only sets IsOpen to false and does not stop a
        /// running auto-close timer.
        /// </summary>
        private void Closed_Clicked(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }
    }
}
