/*
 * Code-behind for a borderless popup window that places itself next to the mouse inside the main
 * application window. It focuses the tag text box once loaded and can be dragged by its dock
 * panel. On closing, it re-activates the window stored in its Tag property.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Tag.View
{
    /// <summary>
    /// AddTagBox.xaml 的交互逻辑
    /// </summary>
    public partial class AddTagBox : Window
    {

        public AddTagBox()
        {
            this.InitializeComponent();

            // Removing the handler before adding it keeps a repeated subscription from running the
            // handler twice.
            Closing -= AddTagBox_Closing;
            Closing += AddTagBox_Closing;

            this.Loaded -= AddTagBox_Loaded;
            this.Loaded += AddTagBox_Loaded;
        }

        private void AddTagBox_Closing(object sender, CancelEventArgs e)
        {
            //反激活页面
            if (this.Tag != null)
            {
                (this.Tag as Window).Activate();
            }
        }

        private void AddTagBox_Loaded(object sender, RoutedEventArgs e)
        {
            //聚焦Text
            tbTags.Focus();
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            Double _zoomx = 1;

            Double _zoomy = 1;

            // The composition target's device transform gives the display scale, for example 1.25
            // at 125%, which later converts device pixels back to the window's Left and Top units.
            var mainsource = PresentationSource.FromVisual(this);

            if (mainsource != null)
            {
                _zoomx = mainsource.CompositionTarget.TransformToDevice.M11;

                _zoomy = mainsource.CompositionTarget.TransformToDevice.M22;
            }


            //鼠标位置
            var p = Mouse.GetPosition(Application.Current.MainWindow);
            var mousepoint = Application.Current.MainWindow.PointToScreen(p);

            //窗体右下
            var p4 = new Point(mousepoint.X + sizeInfo.NewSize.Width, mousepoint.Y + sizeInfo.NewSize.Height);
            //应用程序区域
            var p5 = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
            var p6 = new Point(p5.X + Application.Current.MainWindow.ActualWidth, p5.Y + Application.Current.MainWindow.ActualHeight);


            // Shifts the anchor up and left by any overflow past the main window's bottom-right
            // corner. Example: mouse at (1800,900), size 300x200, main window ending at
            // (1920,1080): p4=(2100,1100), so Y becomes 880 and X becomes 1620.
            if (p4.Y > p6.Y)
            {
                mousepoint.Y -= (p4.Y - p6.Y);
            }

            if (p4.X > p6.X)
            {
                mousepoint.X -= (p4.X - p6.X);
            }

            // The fixed 110 and 50 offsets move the window up and left of the anchor. Continuing
            // the example at scale 1.25, Left=(1620-110)/1.25=1208.
            this.Left = (mousepoint.X - 110) / _zoomx;
            this.Top = (mousepoint.Y - 50) / _zoomy;

        }
    }
}
