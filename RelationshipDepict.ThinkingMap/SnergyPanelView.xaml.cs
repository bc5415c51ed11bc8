/*
 * Creates a SnergyPanelViewModel in its constructor and makes it the DataContext. Setting MasterID
 * to a non-empty string passes it to that view model and loads data. Double-clicking an item runs
 * the view model's open command and then raises the bubbling OpenEvent with the item as the
 * source. The refresh button spins once and runs the reload command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// SnergyPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class SnergyPanelView : UserControl
    {
        /// <summary>
        /// The MasterID callback uses this field directly, so it depends on the constructor
        /// creating the view model before any MasterID value is set.
        /// </summary>
        private SnergyPanelViewModel ViewModel;

        #region 属性
        /// <summary>
        /// MasterID
        /// </summary>
        public static readonly DependencyProperty MasterIDProperty = DependencyProperty.Register("MasterID", typeof(string), typeof(SnergyPanelView), new PropertyMetadata(string.Empty, (d, e) =>
        {
            SnergyPanelView o = d as SnergyPanelView;
            if (o != null)
            {
                // Null or empty values are ignored, so clearing MasterID keeps the data loaded
                // last.
                if (e.NewValue is string str && !string.IsNullOrEmpty(str))
                {
                    o.ViewModel.MasterChartId = e.NewValue?.ToString() ?? "";
                    o.ViewModel.LoadData();
                }
            }
        }));
        public string MasterID
        {
            get { return (string)GetValue(MasterIDProperty); }
            set { SetValue(MasterIDProperty, value); }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 打开图
        /// </summary>
        public event RoutedEventHandler OpenEvent
        {
            add { AddHandler(OpenEventHandler, value); }
            remove { RemoveHandler(OpenEventHandler, value); }
        }
        /// <summary>
        /// Because the event bubbles, any ancestor element can handle a double-click open by adding
        /// a handler for this event.
        /// </summary>
        public static RoutedEvent OpenEventHandler = EventManager.RegisterRoutedEvent("OpenEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SnergyPanelView));
        #endregion
        public SnergyPanelView()
        {
            this.InitializeComponent();
            this.ViewModel = new SnergyPanelViewModel();
            this.DataContext = ViewModel;
        }

        private void Open_Click(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a double-click acts, and single clicks are ignored.
            if (e.ClickCount == 2)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                {
                    Model.SnergyModel dto = element.DataContext as Model.SnergyModel;
                    if (dto != null)
                    {
                        ViewModel.OpenCommand.Execute(dto);
                    }
                }
                Model.SnergyModel data = (sender as FrameworkElement).DataContext as Model.SnergyModel;
                // Handlers receive the clicked item's SnergyModel as e.Source. The event is raised
                // after the view model's open command has already run.
                base.RaiseEvent(new RoutedEventArgs(SnergyPanelView.OpenEventHandler, data));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reads the view model from DataContext, not from the field, so nothing happens if
            // DataContext has been replaced with another type.
            var vm = this.DataContext as SnergyPanelViewModel;
            if (vm != null)
            {
                //执行旋转动画
                RotateTransform rotateTransform = new RotateTransform();
                btnRefresh.RenderTransform = rotateTransform;
                btnRefresh.RenderTransformOrigin = new Point(0.5, 0.5);
                Storyboard storyboard1 = new Storyboard();
                DoubleAnimation doubleAnimation1 = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(doubleAnimation1, btnRefresh);
                Storyboard.SetTargetProperty(doubleAnimation1, new PropertyPath("RenderTransform.Angle"));
                // FillBehavior.Stop drops the animated angle after the one-second spin, so the
                // button returns to 0 degrees. A fresh transform on each click restarts the spin
                // from 0.
                storyboard1.FillBehavior = FillBehavior.Stop;
                storyboard1.Children.Add(doubleAnimation1);
                storyboard1.Begin();

                //重新加载
                vm.ReLoadCommand?.Execute(null);
            }
        }
    }
}
