/*
 * Base view model for popup windows. It holds the size, minimize and maximize flags, resize mode
 * and close permission that RsToolWindow reads when the model becomes its DataContext.
 */
using Miverio.IA.Client.Navigation;
using System.Windows;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 弹出窗口ViewModel类：统一处理弹出窗口的属性、命令定义
    /// </summary>
    public class RsWindowBase : HViewModelBase
    {
        /// <summary>
        /// 设置窗口宽度
        /// </summary>
        public double Width
        {
            get => _Width;
            set
            {
                _Width = value;
                // Raises change notification so a bound window follows a later size change.
                OnPropertyChanged(() => this.Width);
            }
        }

        /// <summary>
        /// 设置窗口高度
        /// </summary>
        public double Height
        {
            get => _Height;
            set
            {
                _Height = value;
                OnPropertyChanged(() => this.Height);
            }
        }

        /// <summary>
        /// Backing values default to 1024 wide and 700 high, used when a popup sets no size of its
        /// own.
        /// </summary>
        private double _Width { get; set; } = 1024;
        private double _Height { get; set; } = 700;

        /// <summary>
        /// 是否能最大化
        /// </summary>
        public bool CanMaxBox { get; set; }
        /// <summary>
        /// 是否能最小化
        /// </summary>
        public bool CanMinBox { get; set; }
        /// <summary>
        /// 窗口的缩放方式（不设置时按 CanMaxBox、CanMinBox）
        /// </summary>
        public ResizeMode ResizeMode { get; set; } = ResizeMode.CanResize;

        /// <summary>
        /// Defaults to true; the setter notifies by the literal name "AllowCloseWindow", which must
        /// match if the property is renamed.
        /// </summary>
        private bool _allowCloseWindow = true;
        /// <summary>
        /// 允许窗体关闭
        /// </summary>
        public bool AllowCloseWindow
        {
            get => _allowCloseWindow;
            set
            {
                _allowCloseWindow = value;
                this.OnPropertyChanged("AllowCloseWindow");
            }
        }
    }
}
