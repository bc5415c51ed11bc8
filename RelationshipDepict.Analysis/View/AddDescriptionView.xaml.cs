/*
 * Places the description window next to the mouse cursor each time its rendered size changes, and
 * keeps it inside the bottom and right edges of the main window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AddDescriptionView.xaml 的交互逻辑
    /// </summary>
    public partial class AddDescriptionView : Window
    {
        public AddDescriptionView()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // 1.0 is used while the window has no presentation source. Otherwise M11 and M22 give
            // device pixels per WPF unit, for example 1.5 at 150% scaling.
            var dpiXScaleFactor = 1.0;
            var dpiYScaleFactor = 1.0;
            var presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource != null)
            {
                dpiXScaleFactor = presentationSource.CompositionTarget.TransformToDevice.M11;
                dpiYScaleFactor = presentationSource.CompositionTarget.TransformToDevice.M22;
            }

            var point = Application.Current.MainWindow.PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));
            // PointToScreen returns device pixels, so the window size is scaled before it is
            // compared with the main window's far corner.
            var calPoint = new Point(point.X + sizeInfo.NewSize.Width * dpiXScaleFactor, point.Y + sizeInfo.NewSize.Height * dpiYScaleFactor);
            var mainWindowPoint = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
            var mainWindowEndPoint = new Point(mainWindowPoint.X + Application.Current.MainWindow.ActualWidth * dpiXScaleFactor, mainWindowPoint.Y + Application.Current.MainWindow.ActualHeight * dpiYScaleFactor);
            // Example at factor 1.5: cursor (1000, 800) and a 300 by 200 window give a far corner
            // of (1450, 1100); if the main window ends at (1400, 1050), the point moves back to
            // (950, 750).
            if (calPoint.Y > mainWindowEndPoint.Y)
            {
                point.Y = point.Y - (calPoint.Y - mainWindowEndPoint.Y);
            }
            if (calPoint.X > mainWindowEndPoint.X)
            {
                point.X = point.X - (calPoint.X - mainWindowEndPoint.X);
            }
            // The 110 and 50 offsets are subtracted in device pixels after the clamp, then
            // converted back to units: from (950, 750), Left becomes 560 and Top about 466.7.
            Left = (point.X - 110) / dpiXScaleFactor;
            Top = (point.Y - 50) / dpiYScaleFactor;
        }
    }
}
