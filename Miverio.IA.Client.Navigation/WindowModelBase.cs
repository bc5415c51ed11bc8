/*
 * Base view model that tracks the WPF window it lives in, its title, and commands for confirming,
 * closing and after-close. Setting Current moves the Closed subscription to the new window.
 * Closing that window, through Close or by the user, then runs ClosedCommand when it can execute.
 * Header and Current raise property change notifications for binding.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Miverio.IA.Client.Windows;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 窗体基本管理：视图模型所在的窗口、标题及窗口命令
    /// </summary>
    public class WindowModelBase : WindowOperateModel
    {
        private Window _current;
        private string _header;

        /// <summary>
        /// 当前窗口；页面（非窗口）时为空
        /// </summary>
        public Window Current
        {
            get { return _current; }
            set
            {
                // Detaching from the old window first keeps a replaced window from running this
                // model's ClosedCommand when it later closes; assigning null only detaches.
                if (_current != null)
                {
                    _current.Closed -= Current_Closed;
                }
                _current = value;
                if (_current != null)
                {
                    _current.Closed += Current_Closed;
                }
                OnPropertyChanged("Current");
            }
        }

        /// <summary>
        /// 窗口标题
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// 是否可改变大小
        /// </summary>
        public bool IsResize { get; set; }

        /// <summary>
        /// 是否模态窗口
        /// </summary>
        public bool IsShowDialog { get; set; }

        /// <summary>
        /// 窗体执行并关闭命令
        /// </summary>
        public ICommand ConfirmCommand { get; set; }

        /// <summary>
        /// 窗体关闭中命令
        /// </summary>
        public ICommand ClosingCommand { get; set; }

        /// <summary>
        /// 窗体关闭后命令
        /// </summary>
        public ICommand ClosedCommand { get; set; }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        public void Close()
        {
            // Closing here raises the window's Closed event, which reaches Current_Closed like any
            // other close.
            if (Current != null)
            {
                Current.Close();
            }
        }

        private void Current_Closed(object sender, EventArgs e)
        {
            // ClosedCommand is read when the window closes, so it can be assigned at any time
            // before then; it receives a null parameter.
            if (ClosedCommand != null && ClosedCommand.CanExecute(null))
            {
                ClosedCommand.Execute(null);
            }
        }
    }
}
