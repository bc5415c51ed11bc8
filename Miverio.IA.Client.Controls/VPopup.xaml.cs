/*
 * A Popup that repositions itself when its owning window moves or resizes, and activates its own
 * native window when a text box inside it is about to take keyboard focus. Both the Loaded event
 * and any change of IsEnablePositionUpdate run the same routine. That routine walks up the visual
 * tree to the first Window and hooks its LocationChanged and SizeChanged events. Each of those
 * events calls Popup's non-public UpdatePosition while the popup is open. The focus handling is
 * registered once per type, not per instance.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 自定义 Popup 实现:
    /// 1.父窗口被移动时自动更新位置
    /// 2.父窗口大小变化时自动更新位置
    /// </summary>
    public class VPopup : Popup
    {
        [DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        static VPopup()
        {
            // The final true makes the handler run even for events already marked handled, so text
            // boxes still get their window activated.
            EventManager.RegisterClassHandler(typeof(VPopup), UIElement.PreviewGotKeyboardFocusEvent,
                new KeyboardFocusChangedEventHandler((s, e) => ((VPopup)s).OnPreviewGotKeyboardFocus(s, e)), true);
        }

        public VPopup()
        {
            this.Loaded += VPopup_Loaded;
        }

        /// <summary>
        /// 是否开启位置更新或开启大小变化更新
        /// </summary>
        public bool IsEnablePositionUpdate
        {
            get { return (bool)GetValue(IsEnablePositionUpdateProperty); }
            set { SetValue(IsEnablePositionUpdateProperty, value); }
        }

        public static readonly DependencyProperty IsEnablePositionUpdateProperty =
            DependencyProperty.Register("IsEnablePositionUpdate", typeof(bool), typeof(VPopup),
                new PropertyMetadata(true, IsPositionUpdateChanged));

        #region 私有方法

        /// <summary>
        /// This callback fires only on a real change, so the default of true reaches VPopup_Loaded
        /// through the Loaded event alone. Setting the flag to false skips hooking but leaves
        /// earlier subscriptions attached.
        /// </summary>
        private static void IsPositionUpdateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VPopup).VPopup_Loaded(d as VPopup, null);
        }

        private void VPopup_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsEnablePositionUpdate)
            {
                DependencyObject tmpObj = VisualTreeHelper.GetParent(sender as Popup);
                while (tmpObj != null && !(tmpObj is Window))
                {
                    tmpObj = VisualTreeHelper.GetParent(tmpObj);
                }

                Window owner = tmpObj as Window;
                if (owner == null)
                    return;

                // Removing before adding keeps exactly one subscription per window, however many
                // times Loaded or the flag change runs this routine.
                owner.LocationChanged -= PositionChanged;
                owner.SizeChanged -= PositionChanged;

                owner.LocationChanged += PositionChanged;
                owner.SizeChanged += PositionChanged;
            }
        }

        private void PositionChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsOpen)
                {
                    // UpdatePosition is not public, so it is found by reflection. The empty catch
                    // also covers the case where GetMethod returns null, and the popup then simply
                    // keeps its old position.
                    typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
                }
            }
            catch
            {
            }
        }

        private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // PreviewGotKeyboardFocus event is going to happen so TextBox could get focus.
            // We need to activate the window before the TextBox can get the focus.
            TextBoxBase textBox = e.NewFocus as TextBoxBase;
            if (textBox == null)
                return;

            // A text box inside the popup has its own HwndSource, so this handle is the popup's
            // window, not the main window.
            HwndSource hwndSource = PresentationSource.FromVisual(textBox) as HwndSource;
            if (hwndSource == null)
                return;

            // Activates the popup's native window so the text box can actually receive keyboard
            // input.
            SetActiveWindow(hwndSource.Handle);
        }

        #endregion
    }
}
