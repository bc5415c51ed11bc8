/*
 * A view model that holds whether a window may be minimized, maximized, restored or closed, along
 * with commands for those actions, for moving and for double-clicks. All four flags start false.
 * Each flag raises PropertyChanged whenever it is set, even to the same value. The commands are
 * plain settable properties, so whoever creates the model must assign them, and any left
 * unassigned stay null.
 */
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Windows
{
    public class WindowOperateModel: ViewModelBase
    {
        /// <summary>
        /// 是否可以最小化
        /// </summary>
        private bool _CanMinimized;
        /// <summary>
        /// 是否可以最大化
        /// </summary>
        private bool _CanMaximized;
        /// <summary>
        /// 是否可以恢复
        /// </summary>
        private bool _CanRestored;
        /// <summary>
        /// 是否可以关闭
        /// </summary>
        private bool _CanClosed;
        /// <summary>
        /// 是否可以最小化
        /// </summary>
        public bool CanMinimized
        {
            get { return _CanMinimized; }
            set
            {
                _CanMinimized = value;
                // The lambda form lets the base class take the property name from the expression,
                // so renaming the property keeps the notification in step.
                OnPropertyChanged(() => CanMinimized);
            }
        }
        /// <summary>
        /// 是否可以最大化
        /// </summary>
        public bool CanMaximized
        {
            get { return _CanMaximized; }
            set
            {
                _CanMaximized = value;
                OnPropertyChanged(() => CanMaximized);
            }
        }
        /// <summary>
        /// 是否可以恢复
        /// </summary>
        public bool CanRestored
        {
            get { return _CanRestored; }
            set
            {
                _CanRestored = value;
                OnPropertyChanged(() => CanRestored);
            }
        }
        /// <summary>
        /// 是否可以关闭
        /// </summary>
        public bool CanClosed
        {
            get { return _CanClosed; }
            set
            {
                _CanClosed = value;
                OnPropertyChanged(() => CanClosed);
            }
        }
        /// <summary>
        /// 窗口最小化
        /// </summary>
        public DelegateCommand MinimizeCommand { get; set; }
        /// <summary>
        /// 窗口最大化
        /// </summary>
        public DelegateCommand MaximizeCommand { get; set; }
        /// <summary>
        /// 窗口恢复
        /// </summary>
        public DelegateCommand RestoreCommand { get; set; }
        /// <summary>
        /// 窗口移动
        /// </summary>
        public DelegateCommand MoveCommand { get; set; }
        /// <summary>
        /// 左键双击窗口的列表栏
        /// </summary>
        public DelegateCommand MouseDoubleClickCommand { get; set; }
        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand CloseCommand { get; set; }
    }
}
