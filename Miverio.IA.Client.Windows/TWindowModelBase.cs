/*
 * Main-window view model that follows the current WPF window. It attaches Closed and StateChanged
 * handlers to whichever window is Current, keeps CanMaximized in step with the window state, and
 * provides handlers for drag, maximize/restore, minimize and closing. Close applies one-off exit
 * and prompt settings around the base close and then restores the earlier ones.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Miverio.IA.LogService.LogLocal;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Navigation;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 主窗口ViewModel类：统一处理窗口的属性（标题、逻辑）定义
    /// </summary>
    public class TWindowModelBase : WindowModelBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TWindowModelBase()
        {

            // The closing command's CanExecute always returns false, so a bound command source
            // stays disabled; its execute only fills in a default ClosingTip.
            this.ClosingCommand = new DelegateCommand(ClosingCommandDefaultExecute, CanClosingCommandDefaultExecute);
            // Removing before adding keeps a single subscription if this runs again; the window
            // events follow the same pattern.
            PropertyChanged -= Windowbase_PropertyChanged;
            PropertyChanged += Windowbase_PropertyChanged;
            // Covers a window already set at construction; later windows arrive through
            // Windowbase_PropertyChanged.
            if (Current != null)
            {
                Current.Closed -= Current_Closed;
                Current.Closed += Current_Closed;
                Current.StateChanged-= Current_StateChanged;
                Current.StateChanged+= Current_StateChanged;
            }
        }

        private void Current_StateChanged(object sender, EventArgs e)
        {
            // Maximized or Minimized turns maximizing off; only the Normal state turns it back on,
            // matching the toggle below.
            if (Current.WindowState != WindowState.Normal)
            {
                CanMaximized = false;
            }
            else
            {
                if (Current.WindowState != WindowState.Maximized)
                {
                    CanMaximized = true;
                }
            }
        }

        /// <summary>
        /// 关闭应用程序的命令
        /// </summary>
        private void OnCloseCommandDefaultExecute(object obj)
        {
            // Passes the instance's current exit and prompt settings to Close.
            Close(ExitAppWhenWindowClosed, ShowClosingTip, ClosingTip);
        }
        /// <summary>
        /// 是否可关闭应用程序的命令
        /// </summary>
        private bool CanClosingCommandDefaultExecute(Object obj)
        {
            return false;
        }
        /// <summary>
        /// 当前窗口变更时挂接窗口事件
        /// </summary>
        private void Windowbase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Current matters; the new window gets the same Closed and
            // StateChanged handlers, again removed before added.
            if (e.PropertyName == "Current")
            {
                if (((WindowModelBase)sender).Current != null)
                {
                    ((WindowModelBase)sender).Current.Closed -= Current_Closed;
                    ((WindowModelBase)sender).Current.Closed += Current_Closed;
                    ((WindowModelBase)sender).Current.StateChanged-= Current_StateChanged;
                    ((WindowModelBase)sender).Current.StateChanged+= Current_StateChanged;
                }
            }
        }

        private void Current_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 关闭窗体时，是否关闭整个应用程序
        /// </summary>
        public bool ExitAppWhenWindowClosed { get; set; }
        /// <summary>
        /// 关闭应用程序是否显示提示信息
        /// </summary>
        public bool ShowClosingTip { get; set; }
        /// <summary>
        /// 是提示信息
        /// </summary>
        public string ClosingTip { get; set; }
        /// <summary>
        /// 设置标题栏可拖动
        /// </summary>
        /// <param name="obj"></param>
        private void MoveCommandDefaultExecute(Object obj)
        {
            if (Current != null)
            {
                try
                {
                    // DragMove throws when the left mouse button is not down; the exception is
                    // swallowed so such a call has no effect.
                    Current.DragMove();
                }
                catch (Exception)
                {
                    
                }
            }
        }
        /// <summary>
        /// 是否可拖动窗口
        /// </summary>
        private bool CanMoveCommandDefaultExecute(Object obj)
        {
            // Returns false, so a command wired to this would never allow dragging.
            return false;
        }
        /// <summary>
        /// 窗口最大化、还原命令
        /// </summary>
        private void MaximizeAndRestoreCommandDefaultExecute(Object obj)
        {
            if (Current == null)
            {
                return;
            }
            // From any non-Normal state, including Minimized, this restores to Normal; from Normal
            // it maximizes, and CanMaximized follows either way.
            if (Current.WindowState != WindowState.Normal)
            {
                Current.WindowState = WindowState.Normal;
                CanMaximized = true;
                return;
            }
            if (Current.WindowState != WindowState.Maximized)
            {
                Current.WindowState = WindowState.Maximized;
                CanMaximized = false;
            }
        }
        /// <summary>
        /// 是否可最大化、还原窗口
        /// </summary>
        private bool CanMaximizeAndRestoreCommandDefaultExecute(Object obj)
        {
            return CanMaximized;
        }
        /// <summary>
        /// 窗口最小化命令
        /// </summary>
        private void MinimizeCommandDefaultExecute(Object obj)
        {
            // Sets Minimized only if the window is not already minimized;
            // CanMinimizeCommandDefaultExecute gates this on CanMinimized.
            if (Current.WindowState != WindowState.Minimized)
                Current.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 是否可最小化窗口
        /// </summary>
        private bool CanMinimizeCommandDefaultExecute(Object obj)
        {
            return CanMinimized;
        }
        /// <summary>
        /// 窗体关闭
        /// </summary>
        /// <param name="obj"></param>
        private void ClosingCommandDefaultExecute(Object obj)
        {
            if (string.IsNullOrWhiteSpace(ClosingTip))
            {
                // With no tip set, builds a confirm-close prompt that names Header and adds the
                // exit wording only when ExitAppWhenWindowClosed is true.
                ClosingTip = string.Format("确定要关闭{0}窗口{1}吗？", Header, ExitAppWhenWindowClosed ? "并退出程序" : string.Empty);
            }
            
        }
        /// <summary>
        /// Temporarily replaces the three closing settings so base.Close sees the arguments, then
        /// puts back the saved values; if base.Close throws, the replaced values stay in place.
        /// </summary>
        public void Close(bool exit = false, bool showMsg = false, string msg = null)
        {
            var exitAppWhenWindowClosed = this.ExitAppWhenWindowClosed;
            var showClosingTip = this.ShowClosingTip;
            var closingTip = this.ClosingTip;
            this.ExitAppWhenWindowClosed=exit;
            this.ShowClosingTip=showMsg;
            this.ClosingTip=msg;
            base.Close();
            this.ExitAppWhenWindowClosed = exitAppWhenWindowClosed;
            this.ShowClosingTip=showClosingTip;
            this.ClosingTip=closingTip;
        }
    }
}
