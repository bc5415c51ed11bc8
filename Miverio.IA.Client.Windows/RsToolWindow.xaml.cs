/*
 * Sizes this tool window from the RsWindowBase view model set as its DataContext and takes its
 * resize mode from that model's flags.
 */
using System.Windows;
using Miverio.IA.Client.Controls;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// RsToolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RsToolWindow : MetroWindow
    {
        public RsToolWindow()
        {
            InitializeComponent();
            this.DataContextChanged += RsToolWindow_DataContextChanged;
        }

        void RsToolWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RsWindowBase _window = e.NewValue as RsWindowBase;
            if (_window != null)
            {
                // Clamps the model's own height to the primary screen height minus 40: on a
                // 1080-pixel screen 700 stays and 1100 becomes 1040.
                if (_window.Height > SystemParameters.PrimaryScreenHeight - 40)
                {
                    _window.Height = SystemParameters.PrimaryScreenHeight - 40;
                }
                this.Height = _window.Height;
                this.Width = _window.Width;
                // Later checks override earlier ones: CanMinBox yields CanMinimize even when
                // CanMaxBox is false, and any model ResizeMode other than CanResize wins over
                // both.
                if (!_window.CanMaxBox)
                {
                    this.ResizeMode = ResizeMode.NoResize;
                }
                if (_window.CanMinBox)
                {
                    this.ResizeMode = ResizeMode.CanMinimize;
                }
                if (_window.ResizeMode != ResizeMode.CanResize)
                {
                    this.ResizeMode = _window.ResizeMode;
                }
            }
        }
    }
}
