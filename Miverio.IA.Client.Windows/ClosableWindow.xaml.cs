/*
 * Code-behind for RsMessageWindow: it links a view model found in its DataContext back to the
 * window, closes on its close button, and lets content inside the window set the window's fill
 * brush through an attached property. FillBrush starts as an application resource brush. Any
 * FrameworkElement inside the window that sets the attached CloseBrush property overwrites
 * FillBrush with that value once the element has loaded.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Windows
{
    public partial class RsMessageWindow
    {
        public RsMessageWindow()
        {
            InitializeComponent();

            // If the key is missing or the resource is not a SolidColorBrush, FillBrush stays
            // null.
            FillBrush = Application.Current.Resources["Tortavio_Brush_Draw_Default"] as System.Windows.Media.SolidColorBrush;

            this.DataContextChanged += RsMessageWindow_DataContextChanged;
        }

        /// <summary>
        /// 当前创建窗体类的传入参数为新窗体的datacontext，则需要为dataContext成员添加 Curr域，表示窗口体
        /// </summary>
        private void RsMessageWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var context = this.DataContext;

            var viewModel = context as Navigation.HViewModelBase;
            if (viewModel != null)
            {
                    // Each DataContext change to an HViewModelBase creates a new WindowModelBase,
                    // replacing any earlier one, and points its Current at this window.
                    viewModel.Windowbase = new Miverio.IA.Client.Navigation.WindowModelBase();

                viewModel.Windowbase.Current = this;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        #region 事件订阅


        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Owner is null for a window opened without an owner; otherwise the owner is brought
            // back to the front after this window closes.
            Owner?.Activate();
        }

        #endregion


        public System.Windows.Media.SolidColorBrush FillBrush
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(FillBrushProperty); }
            set { SetValue(FillBrushProperty, value); }
        }

        public static readonly DependencyProperty FillBrushProperty =
            DependencyProperty.Register("FillBrush", typeof(System.Windows.Media.SolidColorBrush), typeof(RsMessageWindow), new PropertyMetadata(null));

        public static System.Windows.Media.SolidColorBrush GetCloseBrush(DependencyObject obj)
        {
            return (System.Windows.Media.SolidColorBrush)obj.GetValue(CloseBrushProperty);
        }

        public static void SetCloseBrush(DependencyObject obj, System.Windows.Media.SolidColorBrush value)
        {
            obj.SetValue(CloseBrushProperty, value);
        }

        public static readonly DependencyProperty CloseBrushProperty = DependencyProperty.RegisterAttached("CloseBrush", typeof(System.Windows.Media.SolidColorBrush), typeof(RsMessageWindow), new PropertyMetadata(null, CloseBrushChanged));

        private static void CloseBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only FrameworkElements are handled; setting CloseBrush on any other object never
            // reaches a window.
            if (d is FrameworkElement)
            {
                (d as FrameworkElement).Loaded += (s, e1) =>
                {
                    // The lookup waits for Loaded because the element has no window ancestor until
                    // it is in the visual tree.
                    var win = d.ParentOfType<RsMessageWindow>();
                    if (win != null)
                    {
                        win.FillBrush = e.NewValue as System.Windows.Media.SolidColorBrush;
                    }
                };
            }

        }
    }
}
