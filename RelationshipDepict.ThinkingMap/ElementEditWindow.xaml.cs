/*
 * Code-behind for a window that lays an editing text box over a diagram element. On load it
 * focuses the text box. On each render size change it sizes the border from the view model's edit
 * width and diagram scale, then places itself over the source block's screen position. When the
 * window closes, it activates the window held in Tag.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// ElementEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ElementEditView : Window
    {
        public ElementEditView()
        {
            InitializeComponent();

            // Removing each handler before adding it means the handler is attached exactly once.
            this.Closing -= new CancelEventHandler(ElementEditView_Closing);
            this.Closing += new CancelEventHandler(ElementEditView_Closing);
            this.Loaded -= new RoutedEventHandler(ElementEditView_Loaded);
            this.Loaded += new RoutedEventHandler(ElementEditView_Loaded);
        }

        private void ElementEditView_Closing(object sender, CancelEventArgs e)
        {
            // When Tag is set, activation returns to the window it holds.
            if (this.Tag != null)
            {
                (this.Tag as Window).Activate();
            }
        }

        private void ElementEditView_Loaded(object sender, RoutedEventArgs e)
        {
            elementTB.Focus();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            ElementEditViewModel vm = this.DataContext as ElementEditViewModel;
            if (vm == null)
            {
                return;
            }

            /* get mouse点击处的屏幕坐标 */
            Point clickPoint = vm.SourceBorderBlock.PointToScreen(new Point(0, 0));
            // Both factors stay 1 when there is no presentation source. M11 and M22 give device
            // pixels per device-independent unit, for example 1.5 at 144 DPI.
            double rateForScreenX = 1.0;
            double rateForScreenY = 1.0;
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                rateForScreenX = source.CompositionTarget.TransformToDevice.M11;
                rateForScreenY = source.CompositionTarget.TransformToDevice.M22;
            }

            /* 按放大比率设置编辑文字块的宽度和高度 */
            this.elementBD.Width = vm.EditWidth;
            // The height follows the text box's rendered height times the scale; for example, 20 ×
            // 1.5 = 30.
            this.elementBD.Height = this.elementTB.ActualHeight * vm.DiagramScale;

            /* 根据编辑文字块的宽度和高度以及鼠标点击处的屏幕坐标设置编辑窗口的Left和Top */
            this.Left = (clickPoint.X - 2.0 * vm.DiagramScale) / rateForScreenX;
            // PointToScreen gives device pixels, but Left and Top are device-independent, hence
            // the division. For example, X 300 at scale 1.5 and rate 1.5 gives (300 − 3) / 1.5 =
            // 198.
            this.Top = (clickPoint.Y - 2.0 * vm.DiagramScale) / rateForScreenY;
        }

        private void elementTB_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            /* 编辑文本框大小发生变化时改编辑文字块的宽度和高度 */
            TextBox tb = sender as TextBox;
            ElementEditViewModel vm = this.DataContext as ElementEditViewModel;
            // Only the height is resynced as the text grows; the width stays at the edit width set
            // on render.
            this.elementBD.Height = tb.ActualHeight * vm.DiagramScale;
        }
    }
}
