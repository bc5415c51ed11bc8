/*
 * Turns a plain keystroke on the diagram into in-place editing of the selected team node. The
 * keydown handler puts that node into edit mode. When the key came through the IME as a letter, it
 * also swallows the key and sets two flags. The key-up override reads those flags and sends the
 * same key again through keybd_event, this time after edit mode is on.
 */
using Miverio.IA.Client.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// OrgDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class OrgDiagramView : UserControl
    {
        /// <summary>
        /// Set when a keydown has started edit mode; cleared once the key-up replay has run.
        /// </summary>
        private bool isSetFocues = false;
        /// <summary>
        /// True when that keydown was an IME-processed letter that was marked handled, so key-up
        /// must replay it.
        /// </summary>
        private bool isHandled = false;
        public OrgDiagramView()
        {
            InitializeComponent();
        }

        private void diagram_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OrgDiagramViewModel viewModel = DataContext as OrgDiagramViewModel; ;
            if (viewModel == null)
            {
                return;
            }
            var el = e.OriginalSource as FrameworkElement;
            // 如果当前触发事件的控件在Popup上，则不进行此方法的处理（比如视角切换器，触发当前画板的键盘方向按键移动画布）
            if (el != null && el.ParentOfType<Popup>() != null)
                return;

            // Modifier, navigation, space and tab keys never start editing.
            if ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl) || (e.Key == Key.LeftShift) || (e.Key == Key.RightShift) || e.Key == Key.CapsLock || e.Key == Key.LWin || e.Key == Key.RWin || e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.System || e.Key == Key.Space || e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                return;
            }
            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key != Key.Enter && e.Key != Key.Delete)
            {
                // Reached only for unmodified keys other than Enter and Delete.
                if (viewModel.DiagramSource.Diagram.SelectedItem is OrgTeamViewModel item)
                {
                    if (item.IsInEditMode)
                    {
                        return;
                    }
                    item.IsInEditMode = true;
                    isSetFocues = true;
                    var ImeProcessedKey = KeyInterop.VirtualKeyFromKey(e.ImeProcessedKey);
                    // Virtual-key codes 65 to 90 are A to Z. For example, an IME letter A gives 65
                    // and the keydown is suppressed, while an IME digit falls outside the range
                    // and is left unhandled.
                    isHandled = e.ImeProcessedKey != Key.None && ImeProcessedKey >= 65 && ImeProcessedKey <= 90;
                    e.Handled = isHandled;
                }
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (isSetFocues && isHandled)
            {
                int code;
                //keybd_event函数参数key的值，要通过控件KeyInterop.VirtualKeyFromKey方法从e.key方法主动获取
                if (e.ImeProcessedKey == Key.None)
                {
                    code =KeyInterop.VirtualKeyFromKey(e.Key);
                } else
                {
                    code = KeyInterop.VirtualKeyFromKey(e.ImeProcessedKey);
                }
                // Press then release, making one full keystroke of the same key.
                Win32.keybd_event((byte)code, (byte)0, 0, (System.UIntPtr)0);
                Win32.keybd_event((byte)code, (byte)0, (byte)Win32.KeyEventType.KEYEVENTF_KEYUP, (System.UIntPtr)0);
                isSetFocues = false;
            }
            base.OnPreviewKeyUp(e);
        }
    }
}
