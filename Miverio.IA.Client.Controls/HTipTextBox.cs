/*
 * A popup that shows its Text in a read-only, wrapping text box at most 400 wide, and can pin its
 * window above other windows. The Topmost setting is applied when the property changes and again
 * each time the popup opens. SetTopmost finds the popup's native window through the child's
 * presentation source and passes it to SetWindowPos.
 */
namespace Miverio.IA.Client.Controls
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// Popup showing a text in a read-only, selectable, scrolling text box; Topmost puts the
    /// popup's window above other windows or back among them.
    /// </summary>
    public class HTipTextBox : Popup
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(HTipTextBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty TopmostProperty =
            DependencyProperty.Register("Topmost", typeof(bool), typeof(HTipTextBox), new PropertyMetadata(false, OnTopmostChanged));

        public HTipTextBox()
        {
            var textBox = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 400,
                Padding = new Thickness(4),
                Background = Brushes.White,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            // The binding is one-way from this popup's Text, and the box is read-only, so nothing
            // the box holds is written back.
            textBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Text") { Source = this, Mode = System.Windows.Data.BindingMode.OneWay });
            Child = textBox;
            // Reapplies the stored flag on every open, because a change made while the popup was
            // closed found no window to act on.
            Opened += (s, e) => SetTopmost(Topmost);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool Topmost
        {
            get { return (bool)GetValue(TopmostProperty); }
            set { SetValue(TopmostProperty, value); }
        }

        private static void OnTopmostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HTipTextBox)d).SetTopmost((bool)e.NewValue);
        }

        private void SetTopmost(bool topmost)
        {
            if (Child == null)
            {
                return;
            }
            // While the popup is not shown, the child has no window source, so the call does
            // nothing.
            var source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source == null || source.Handle == IntPtr.Zero)
            {
                return;
            }
            // Only the z-order changes: the zero position and size are ignored because of the
            // no-move and no-size flags, and no-activate leaves focus where it was.
            SetWindowPos(source.Handle, topmost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
    }
}
