/*
 * A MetroWindow that takes the application's MainWindowStyle when one exists, caps its height to
 * the primary screen, and on closing asks SystemContext.AppClosing whether to go ahead, cancelling
 * the close otherwise.
 */
using System;
using System.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.LogService.LogLocal;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 此窗口具有应用程序的风格
    /// </summary>
    public partial class NoResizeWindow : MetroWindow
    {
        public NoResizeWindow()
        {
            InitializeComponent();

            Style s = Application.Current.TryFindResource("MainWindowStyle") as Style;
            if (s != null)
            {
                this.Style = s;
            }

            // 关闭程序
            this.Closing += NoResizeWindow_Closing;

            //窗体高度超出屏幕时限制高度；
            if (this.Height > SystemParameters.PrimaryScreenHeight - 40)
            {
                // Height is checked after InitializeComponent, so the XAML value is the one
                // capped; on a 1080 px screen the window is at most 1040 px high.
                this.Height = SystemParameters.PrimaryScreenHeight - 40;
            }
        }

        void NoResizeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

                bool? cancel = null;

                cancel = SystemContext.AppClosing(null);
                // Closing goes ahead only when AppClosing returns true; false or null cancels it.
                if (cancel != true)
                {
                    e.Cancel = true;
                    return;
                }

                BusyIndicator.Stop();
            }
            catch (Exception ex)
            {
                // An exception is logged and shown, but it does not cancel the close.
                LogLocalFactory.LogError(ex.Message, ex);
                System.Windows.MessageBox.Show("出错了", ex.StackTrace, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
