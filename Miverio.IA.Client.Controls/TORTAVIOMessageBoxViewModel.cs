/*
 * Holds what a message box window shows and records the user's choice. Every setter raises a
 * change notification for the bound view. The OK and cancel commands both go through CloseWith,
 * which records the choice first and then closes the window in Windowbase. ConfirmResult stays
 * null until a command runs, so a window closed any other way leaves it null.
 */
namespace Miverio.IA.Client.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Model of TORTAVIOMessageBoxView: the message, its picture and layout, the button texts, and
    /// the choice made (true for the OK button, false for cancel, null when closed without one).
    /// </summary>
    public class TORTAVIOMessageBoxViewModel : ViewModelBase
    {
        public TORTAVIOMessageBoxViewModel()
        {
            // The command parameter is ignored; OK always records true and cancel always records
            // false.
            OkCommand = new DelegateCommand(obj => CloseWith(true));
            CancelCommand = new DelegateCommand(obj => CloseWith(false));
        }

        /// <summary>
        /// The window showing this model; the buttons close it.
        /// </summary>
        public Window Windowbase { get; set; }

        private string msg;
        public string Msg
        {
            get { return msg; }
            set { msg = value; OnPropertyChanged(() => Msg); }
        }

        private string msgDescription;
        public string MsgDescription
        {
            get { return msgDescription; }
            set { msgDescription = value; OnPropertyChanged(() => MsgDescription); }
        }

        private BitmapImage messageImage;
        public BitmapImage MessageImage
        {
            get { return messageImage; }
            set { messageImage = value; OnPropertyChanged(() => MessageImage); }
        }

        private EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight;
        public EnLayoutDirectionTypes LayoutDirection
        {
            get { return layoutDirection; }
            set { layoutDirection = value; OnPropertyChanged(() => LayoutDirection); }
        }

        /// <summary>
        /// True shows the cancel button beside OK.
        /// </summary>
        private bool isReturnResult;
        public bool IsReturnResult
        {
            get { return isReturnResult; }
            set { isReturnResult = value; OnPropertyChanged(() => IsReturnResult); }
        }

        private ControlTemplate customUIData;
        public ControlTemplate CustomUIData
        {
            get { return customUIData; }
            set { customUIData = value; OnPropertyChanged(() => CustomUIData); }
        }

        /// <summary>
        /// True shows CustomUIData in place of the message.
        /// </summary>
        private bool isUseCustomUIData;
        public bool IsUseCustomUIData
        {
            get { return isUseCustomUIData; }
            set { isUseCustomUIData = value; OnPropertyChanged(() => IsUseCustomUIData); }
        }

        /// <summary>
        /// These are the default button texts; set the properties before showing the window to
        /// replace them.
        /// </summary>
        private string buttonOKContent = "确定";
        public string ButtonOKContent
        {
            get { return buttonOKContent; }
            set { buttonOKContent = value; OnPropertyChanged(() => ButtonOKContent); }
        }

        private string buttonCancelContent = "取消";
        public string ButtonCancelContent
        {
            get { return buttonCancelContent; }
            set { buttonCancelContent = value; OnPropertyChanged(() => ButtonCancelContent); }
        }

        /// <summary>
        /// Only CloseWith assigns this, so a null value means no button was chosen.
        /// </summary>
        public bool? ConfirmResult { get; private set; }

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        private void CloseWith(bool result)
        {
            // Recorded before Close, because the view's Closing handler reads it. When closing is
            // disallowed and no result is set yet, that handler cancels the close.
            ConfirmResult = result;
            // If no window is assigned, the choice is still recorded but nothing closes.
            Windowbase?.Close();
        }
    }
}
