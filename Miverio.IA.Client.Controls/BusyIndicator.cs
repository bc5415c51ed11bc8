/*
 * Shows a progress overlay whose visuals live on a separate UI thread, so the bar and its text can
 * repaint while the main UI thread is busy running work. The control's content is a
 * BusyIndicatorContent wrapping a HostVisual, and Show builds a progress bar, a label and percent
 * text on a dispatcher from UIDispatcher.RunNew, then attaches them to that HostVisual. Static
 * helpers act on the most recently constructed instance. BeginBusy sets IsBusy, which resets a
 * shared BusyIndicatorModel and wakes a background task that makes the overlay visible after 1.6
 * seconds, and then the work runs on the UI thread. BeginAutoBusy also lets a second task cycle
 * the bar value, and Stop cancels both tasks and shuts down both dispatchers.
 */
namespace Miverio.IA.Client.Controls
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using Miverio.IA.LogService.LogLocal;

    public class BusyIndicator : ContentControl
    {
        /// <summary>
        /// The visual target built on the background dispatcher renders into this HostVisual, and
        /// bContent places it in this control's visual tree.
        /// </summary>
        private HostVisual hostVisual = new HostVisual();
        private BusyIndicatorContent bContent;
        private VisualTargetPresentationSource visualTarget;
        /// <summary>
        /// Each constructor sets this, so the static methods below act on the last BusyIndicator
        /// created; when it is null, the guarded methods do nothing, and BeginAutoBusy runs its
        /// work directly.
        /// </summary>
        private static BusyIndicator Indicator
        {
            get;
            set;
        }

        private BusyIndicatorModel ViewModel
        {
            get;
            set;
        }
        private Task WaitTask { get; set; }
        private Task AutoTask { get; set; }
        private bool IsAuto { get; set; }
        /// <summary>
        /// This is reset right before the 1600 ms wait and is set nowhere in this class, so that
        /// wait runs to its timeout and acts as a plain delay.
        /// </summary>
        AutoResetEvent atuoEvent = new AutoResetEvent(true);
        /// <summary>
        /// Busy start sets this to wake WaitTask once per busy period, and CancelAll also sets it
        /// so the loop can notice cancellation.
        /// </summary>
        ManualResetEvent manualEvent = new ManualResetEvent(false);
        /// <summary>
        /// This stays set for the whole auto-busy period, so AutoTask keeps looping every 100 ms
        /// until IsBusyChanged resets it.
        /// </summary>
        ManualResetEvent AutoBusyEvent = new ManualResetEvent(false);
        CancellationTokenSource _autoTaskCancelToken = new CancellationTokenSource();
        CancellationTokenSource _waitTaskCancelToken = new CancellationTokenSource();
        public BusyIndicator()
        {
            Indicator = this;
            ViewModel = new BusyIndicatorModel();
            bContent = new BusyIndicatorContent(hostVisual);
            Content = bContent;
            IsEnabled = false;
            // Delays showing the overlay: after each wake-up it waits 1.6 s and makes the bar
            // visible only if the model is still busy, so a busy period shorter than that ends
            // with the bar still collapsed.
            WaitTask = Task.Run(() =>
            {
                while (manualEvent.WaitOne())
                {
                    if (_waitTaskCancelToken.IsCancellationRequested)
                    {
                        break;
                    };
                    // This is reset first so that the next WaitOne blocks until the next busy
                    // start.
                    manualEvent.Reset();
                    atuoEvent.Reset();
                    atuoEvent.WaitOne(1600);
                    if (ViewModel.IsBusy)
                    {
                        ViewModel.Visibility = Visibility.Visible;
                    }
                }
            });

            // Animates the bar in auto mode: every 100 ms Value steps up by one and wraps from
            // MaxValue back to 0. With MaxValue 10 the sequence is 0, 1, ..., 10, 0, which is
            // about 1.1 s per cycle.
            AutoTask = Task.Run(() =>
            {
                while (AutoBusyEvent.WaitOne())
                {
                    if (_autoTaskCancelToken.IsCancellationRequested)
                    {
                        break;
                    };
                    Thread.Sleep(100);
                    if (IsAuto)
                    {
                        // Exceptions from the model update are swallowed, so the loop keeps
                        // running after a failed step.
                        try
                        {
                            if (ViewModel.Value == ViewModel.MaxValue)
                            {
                                ViewModel.Value = 0;
                            }
                            else
                            {
                                ViewModel.Value = ViewModel.Value + 1;
                            }
                        }
                        catch { }
                    }
                }
            });
        }

        /// <summary>
        /// Marks every mouse-down as handled, which stops it bubbling to ancestor elements while
        /// the overlay is shown.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Builds the overlay only while the static dispatcher is still null, so it runs at most
        /// once per process across all instances; later calls rely on the existing tree.
        /// </summary>
        private void Show()
        {
            if (dispatcher == null)
            {
                dispatcher = UIDispatcher.RunNew();
                // The size is read here on the control's own thread, because the background
                // dispatcher cannot access this element's properties.
                Size renderSize = RenderSize;

                dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Every element below is created on the background thread and belongs to
                        // that dispatcher; these elements reach the ViewModel only through
                        // bindings.
                        visualTarget = new VisualTargetPresentationSource(hostVisual);
                        Grid grid = new Grid() { Background = System.Windows.Media.Brushes.Transparent };
                        grid.Arrange(new Rect(new Point(), renderSize));
                        Grid sp = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center};
                        RadProgressBar pb = new RadProgressBar()
                        {
                            Width = 200,
                            Height = 18,
                            Minimum = 0,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e24545"))
                        };
                        
                        // The bar's range and value follow the shared model one way, so
                        // SetMaxValue, SetValue and the auto loop drive the display by writing to
                        // the model.
                        pb.SetBinding(RangeBase.MaximumProperty, new Binding() { Mode = BindingMode.OneWay, Source = ViewModel, Path = new PropertyPath("MaxValue") });
                        pb.SetBinding(RangeBase.ValueProperty, new Binding() { Mode = BindingMode.OneWay, Source = ViewModel, Path = new PropertyPath("Value") });
                        pb.SetBinding(RangeBase.MinimumProperty, new Binding() { Mode = BindingMode.OneWay, Source = ViewModel, Path = new PropertyPath("MinValue") });
                        sp.Children.Add(pb);
                        // The label is shifted 20 units up from the panel's top-left corner and
                        // shows the text set by SetBusyContent.
                        TextBlock bb = new TextBlock() { Margin = new Thickness(0, -20, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top };
                        bb.SetBinding(TextBlock.TextProperty, new Binding() { Mode = BindingMode.OneWay, Source = ViewModel, Path = new PropertyPath("BusContent") });
                        sp.Children.Add(bb);

                        TextBlock textbox = new TextBlock() { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                        sp.Children.Add(textbox);
                        pb.ValueChanged += (a, b) =>
                        {
                            // Skipped when the range is empty, as after busy start in manual mode
                            // where MaxValue is 0. Otherwise, for example, Value 5 in the range
                            // 0..10 gives 5 / 10 * 100 = 50, shown as "50 %".
                            if (pb.Maximum - pb.Minimum > 0)
                            {
                                int d = Convert.ToInt32((pb.Value / (pb.Maximum - pb.Minimum)) * 100);
                                textbox.Text = d.ToString() + " %";
                            }
                        };
                        // The whole panel's visibility follows the model, which the busy logic
                        // switches between Collapsed and Visible.
                        sp.SetBinding(UIElement.VisibilityProperty, new Binding() { Mode = BindingMode.OneWay, Source = ViewModel, Path = new PropertyPath("Visibility") });
                        grid.Children.Add(sp);
                        visualTarget.RootVisual = grid;
                    }
                    catch (Exception ex)
                    {
                        // Setup failures are only logged; the dispatcher is already assigned at
                        // this point, so Show will not build the tree again.
                        LogService.LogLocal.LogLocalFactory.LogError(ex.Message, ex);
                    }
                });
            }
        }
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
        /// <summary>
        /// Changing this runs IsBusyChanged, which starts or ends a busy period.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, IsBusyChanged));

        /// <summary>
        /// Cancels both tokens first and then sets both events, so each blocked loop wakes, sees
        /// the cancellation and exits.
        /// </summary>
        public void CancelAll()
        {
            _waitTaskCancelToken?.Cancel();
            _autoTaskCancelToken?.Cancel();
            manualEvent.Set();
            AutoBusyEvent.Set();
        }
        private static void IsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyIndicator app = d as BusyIndicator;
            // Busy start resets the model and wakes WaitTask with the bar collapsed. MaxValue is
            // cleared only in manual mode, because BeginAutoBusy sets it to 10 before raising
            // IsBusy.
            if ((bool)e.NewValue)
            {
                app.ViewModel.IsBusy = true;
                if (!app.IsAuto)
                {
                    app.ViewModel.MaxValue = 0;
                }
                app.ViewModel.MinValue = 0;
                app.ViewModel.BusContent = string.Empty;
                app.ViewModel.Visibility = Visibility.Collapsed;
                app.manualEvent.Set();
                app.Show();
                // Puts the host back after the busy-end branch set Content to null.
                app.Content = app.bContent;
            }
            else
            {
                // Busy end removes the host from this control, stops the auto stepping and resets
                // both events so the tasks block until the next start; the model keeps its last
                // Value.
                app.Content = null;
                app.IsAuto = false;
                app.ViewModel.IsBusy = false;
                app.manualEvent.Reset();
                app.AutoBusyEvent.Reset();
                app.ViewModel.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Sets IsBusy on the calling thread and returns at once. A pool thread then runs method on
        /// the UI thread 150 ms later and clears IsBusy afterwards, which leaves the UI thread free
        /// to handle the busy change before method occupies it.
        /// </summary>
        public static void BeginBusy(Action method)
        {
            Indicator.IsBusy = true;
            Task.Run(() =>
            {
                Thread.Sleep(150);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    method?.Invoke();
                    Indicator.IsBusy = false;
                });
            });
        }
        /// <summary>
        /// With no indicator, this runs method synchronously on the calling thread. Otherwise it
        /// switches to auto mode, wakes AutoTask and fixes the range at 0..10 before BeginBusy
        /// raises IsBusy.
        /// </summary>
        public static void BeginAutoBusy(Action method)
        {
            if (Indicator == null)
            {
                method.Invoke();
                return;
            }
            Indicator.IsAuto = true;
            Indicator.AutoBusyEvent.Set();
            Indicator.ViewModel.MaxValue = 10;
            BeginBusy(method);
        }

        /// <summary>
        /// Ignored in auto mode or when there is no indicator, so callers cannot change the auto
        /// range.
        /// </summary>
        public static void SetMaxValue(int value)
        {
            if (Indicator != null)
            {
                if (!Indicator.IsAuto)
                {
                    Indicator.ViewModel.MinValue = 0;
                    Indicator.ViewModel.MaxValue = value;
                }
            }
        }
        public static void SetValue(int value)
        {
            if (Indicator != null)
            {
                if (!Indicator.IsAuto)
                {
                    Indicator.ViewModel.Value = value;
                }
            }
        }
        /// <summary>
        /// Reads return 0 when there is no indicator, and writes follow the same rules as SetValue.
        /// </summary>
        public static int Value
        {
            get
            {
                if (Indicator == null)
                {
                    return 0;
                }
                return Indicator.ViewModel.Value;
            }
            set
            {
                if (Indicator != null)
                {
                    if (!Indicator.IsAuto)
                    {
                        Indicator.ViewModel.Value = value;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the range and value setters, this also works in auto mode.
        /// </summary>
        public static void SetBusyContent(string value)
        {
            if (Indicator != null)
            {
                Indicator.ViewModel.BusContent = value;
            }
        }
        /// <summary>
        /// The background dispatcher shared by all instances; the first Show creates it and Stop
        /// shuts it down.
        /// </summary>
        static Dispatcher dispatcher = null;
        /// <summary>
        /// Stops both tasks, then shuts down the dispatcher of the thread that owns the indicator
        /// and the background dispatcher hosting the overlay.
        /// </summary>
        public static void Stop()
        {
            Indicator?.CancelAll();
            if (Indicator != null)
            {
                Indicator.Dispatcher.InvokeShutdown();
            }
            if (dispatcher != null)
            {
                dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
                dispatcher.InvokeShutdown();
            }
        }

        private static void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {

        }
    }
}
