// Stand-in for EvroNix.Windows of the outside EvroNix libraries: the dialog window that
// navigation opens views in, the message and confirm boxes (shown with WPF's MessageBox), and
// the short notice ("light message") a view publishes.
using System.Windows;

namespace EvroNix.Windows
{
    /// <summary>A plain dialog window sized to its content: the view model navigation sets as its
    /// DataContext, shown through the data template registered for it.</summary>
    public class DialogWindow : Window
    {
        public DialogWindow()
        {
            SetBinding(ContentProperty, new System.Windows.Data.Binding());
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
        }
    }

    public enum MessageImages
    {
        None,
        True,
        Success,
        Warn,
        Warning,
        Error
    }

    /// <summary>A short notice: its text and the picture shown beside it.</summary>
    public class LightMessageArgs
    {
        public string Message { get; set; }

        public MessageImages MessageImage { get; set; }
    }

    public enum DialogInfoTypes
    {
        Information,
        Sure,
        Warning,
        Exclamation
    }

    public static class TORTAVIOMessageBox
    {
        /// <summary>The buttons a message box shows.</summary>
        public enum Buttons
        {
            OK,
            OKCancel,
            YesNo
        }

        /// <summary>True for OK or Yes, false for Cancel or No.</summary>
        public static bool? Show(string message, Buttons buttons)
        {
            var button = buttons == Buttons.YesNo ? MessageBoxButton.YesNo : buttons == Buttons.OKCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            var result = MessageBox.Show(message, string.Empty, button, MessageBoxImage.Information);
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }

        public static void ShowInfo(string message, DialogInfoTypes type = DialogInfoTypes.Information)
        {
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, ToImage(type));
        }

        /// <summary>True when the user confirms, false otherwise. The button texts are WPF's own.</summary>
        public static bool? ShowConfirm(string message, DialogInfoTypes type = DialogInfoTypes.Information, string okText = null, string cancelText = null, bool showCloseButton = true)
        {
            return MessageBox.Show(message, string.Empty, MessageBoxButton.OKCancel, ToImage(type)) == MessageBoxResult.OK;
        }

        internal static MessageBoxImage ToImage(DialogInfoTypes type)
        {
            switch (type)
            {
                case DialogInfoTypes.Warning:
                    return MessageBoxImage.Warning;
                case DialogInfoTypes.Exclamation:
                    return MessageBoxImage.Exclamation;
                case DialogInfoTypes.Sure:
                    return MessageBoxImage.Question;
                default:
                    return MessageBoxImage.Information;
            }
        }
    }

    public static class ConfirmWindow
    {
        /// <summary>
        /// Asks with three answers: 1 for the confirm button, -1 for the other button, 0 for
        /// cancel. Shown with WPF's MessageBox as Yes, No and Cancel; the texts and styles given
        /// are not applied.
        /// </summary>
        public static int Confirm(string message, string title, object image, string confirmText, Style confirmStyle, string cancelText, string otherText, Style otherStyle)
        {
            switch (MessageBox.Show(message, title ?? string.Empty, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return 1;
                case MessageBoxResult.No:
                    return -1;
                default:
                    return 0;
            }
        }
    }
}
