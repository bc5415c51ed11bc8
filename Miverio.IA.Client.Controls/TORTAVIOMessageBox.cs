/*
 * Static helpers that show modal message, confirmation and input dialogs. Alert, Show, Confirm and
 * ConfirmMessage each build a TORTAVIOMessageBoxView with a new TORTAVIOMessageBoxViewModel as its
 * DataContext, give it an owner window, and block in ShowDialog. The confirm variants then read
 * ConfirmResult from the view model. The static MessageWindowActivated flag is raised around
 * ShowDialog in Alert, IsConfirm, Confirm and ConfirmMessage, and while it is set the confirm
 * variants refuse to open another dialog. The Prompt variants go through RadWindow.Prompt and read
 * results from static fields that their Closed handlers write, so they rely on the handler having
 * run by the time RadWindow.Prompt returns.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls.GridView;
using Miverio.IA.Client.Common;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 重写弹出提示框
    /// </summary>
    public class TORTAVIOMessageBox : Window
    {
        /// <summary>
        /// ShowDialog runs a nested message loop, so code reached while a dialog is open can call
        /// in again. In that case the confirm variants return false or null at once, and Alert can
        /// close the open box first.
        /// </summary>
        private static bool MessageWindowActivated = false;//true弹出窗已经处于激活状态

        #region 回填值变量

        /// <summary>
        /// 测试窗体弹出标记
        /// </summary>
        public static bool promptDialogResult = false;
        /// <summary>
        /// Holds the text from the last prompt closed through OnPromptClosed. It is set to an empty
        /// string when that prompt was not confirmed.
        /// </summary>
        private static string promptResult = string.Empty;

        /// <summary>
        /// 迁移窗体弹出标记
        /// </summary>
        private static bool? promptBoolResult = null;
        /// <summary>
        /// Only an OK close through OnPromptCancelClosed writes this field. After a cancel it still
        /// holds the earlier input, which is why the ref isCancel Prompt reads it only when
        /// promptBoolResult is true.
        /// </summary>
        private static string promptValueResult = string.Empty;
        #endregion

        #region 重构Alert弹出框内容

        /// <summary>
        /// 在当前窗口显示消息否则在MainWindow
        /// </summary>
        /// <param name="msg"></param>
        public static void Alert(string msg, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight, string msgDescription = null)
        {
            // Uses the fixed title 提示, passes no custom template and leaves auto-close off.
            Alert(GetCurrentWindow(), "提示", msg, msgDescription, messageImage, layoutDirection, null);
        }

        /// <summary>
        /// 获取当前打开的窗体
        /// </summary>
        /// <returns></returns>
        public static ContentControl GetCurrentWindow()
        {
            //获取当前打开的窗口
            WindowCollection owner = Application.Current.Windows;
            //非弹窗,且被激活
            foreach (Window window in owner)
            {
                // Skips message-box views so that one dialog never becomes the owner of the next.
                // Windows that are not active are passed over. When no window qualifies, the
                // application's main window is returned instead.
                if (!(window is TORTAVIOMessageBoxView) && window != null && window.IsActive)
                {
                    return window;
                }
            }
            //没获取到激活的窗体则返回MainWindow
            return Application.Current.MainWindow;
        }

        /// <summary>
        /// 自适应窗口，以当前窗口的弹出形式
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <param name="messageImage"></param>
        /// <param name="layoutDirection"></param>
        /// <param name="customUI"></param>
        public static void Alert(string title, string msg, string msgDescription = null, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight, ControlTemplate customUI = null, bool isAutoCloseExistMessageBox = false)
        {
            Alert(GetCurrentWindow(), title, msg, msgDescription, messageImage, layoutDirection, customUI, isAutoCloseExistMessageBox);
        }

        /// <summary>
        /// 提示文字信息，按钮事件。
        /// OwnerWindow(窗口父亲),title(标题),msg(提示信息)
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        public static void Alert(ContentControl ownerControl, string title, string msg, string msgDescription = null, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight, ControlTemplate customUI = null, bool isAutoCloseExistMessageBox = false)
        {
            // A deferred query: each Any and First below evaluates it again, so each one sees the
            // views that are open at that moment.
            var ExistWindows = (Application.Current.Windows.OfType<TORTAVIOMessageBoxView>());
            //如果已经存在相同的messagebox，则直接返回，不再显示
            if (ExistWindows.Any(T => T.Title == title && (T.DataContext as TORTAVIOMessageBoxViewModel).Msg == msg && (T.DataContext as TORTAVIOMessageBoxViewModel).MsgDescription == msgDescription))
            {
                // The check compares title, message and description by string equality. A box with
                // the same message but a different description still opens.
                return;
            }
            // Closes only the first open view, and only when a dialog opened here is currently
            // showing. Any other open views stay.
            if (MessageWindowActivated && isAutoCloseExistMessageBox)
            {
                if (ExistWindows.Any())
                {
                    ExistWindows.First().Close();
                }
            }
            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.MsgDescription = msgDescription;
                Model.IsReturnResult = false;
                Model.MessageImage = messageImage;
                Model.LayoutDirection = layoutDirection;
                Model.CustomUIData = customUI;
                // IsUseCustomUIData simply mirrors whether a template was passed. For example, a
                // null customUI gives false.
                if (customUI != null)
                {
                    Model.IsUseCustomUIData = true;
                }
                else
                {
                    Model.IsUseCustomUIData = false;
                }
                windows.DataContext = Model;
                // An owner that is not a Window, such as a UserControl, leaves Owner null, and
                // CenterOwner then has no owner to center on.
                windows.Owner = ownerControl as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageWindowActivated = true;
                // Blocks until the view closes. The flag is cleared after this call and also in
                // the catch block, so a failed show does not keep blocking later confirms.
                windows.ShowDialog();
                MessageWindowActivated = false;
            }
            catch (Exception ex)
            {
                MessageWindowActivated = false;
                LogLocalFactory.LogError("TORTAVIOMessageBox的Alert异常：", ex);
            }
        }

        /// <summary>
        /// Hands content and the caller's Closed handler straight to RadWindow.Alert.
        /// MessageWindowActivated is not touched, and any failure is only logged.
        /// </summary>
        public static void Alert(object content, EventHandler<WindowClosedEventArgs> closed)
        {
            try
            {
                RadWindow.Alert(content, closed);
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("TORTAVIOMessageBox的Alert异常：", ex);
            }
        }
        #endregion

        #region 重构Show弹出的文字信息
        /// <summary>
        /// Unlike Alert, Show does no duplicate check and does not set MessageWindowActivated, so a
        /// confirm opened while it is showing is not refused. Description and custom template are
        /// not set.
        /// </summary>
        public static void Show(string title, string msg, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight)
        {
            ContentControl ownerControl = GetCurrentWindow();
            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.IsReturnResult = false;
                Model.MessageImage = messageImage;
                Model.LayoutDirection = layoutDirection;
                windows.DataContext = Model;
                windows.Owner = ownerControl as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                windows.ShowDialog();
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("TORTAVIOMessageBox的Show异常：", ex);
            }
        }

        /// <summary>
        /// 传子窗对象 返回true或者false
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <param name="messageImage"></param>
        /// <param name="layoutDirection"></param>
        /// <returns></returns>
        public static bool Confirm(string title, string msg, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight, string confirmButtonText = null, string cancelButtonText = null, bool isShowCloseButton = true, string msgDescription = null, ControlTemplate customeUI = null)
        {
            // Empty or whitespace button texts fall back to the default labels below. The Confirm
            // overload this delegates to takes its owner from GetCurrentWindow again.
            ContentControl ownerControl = GetCurrentWindow();
            if (string.IsNullOrWhiteSpace(confirmButtonText))
            {
                confirmButtonText = "确定";
            }
            if (string.IsNullOrWhiteSpace(cancelButtonText))
            {
                cancelButtonText = "取消";
            }
            return Confirm(ownerControl, title, msg, confirmButtonText, cancelButtonText, isShowCloseButton, messageImage, msgDescription, layoutDirection, customeUI);

        }

        /// <summary>
        /// Returns false without showing anything while another dialog from here is open. The
        /// view's owner is taken from GetCurrentWindow.
        /// </summary>
        public static bool IsConfirm(ContentControl ownerControl, string title, string msg, string OkButtonContent = "进入", string CancelButtonContent = "取消")
        {
            bool confirmResult = false;
            if (MessageWindowActivated)
            {
                return false;
            }

            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.IsReturnResult = true;
                windows.DataContext = Model;
                windows.Owner = GetCurrentWindow() as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageWindowActivated = true;
                windows.ShowDialog();
                MessageWindowActivated = false;
                // Only an explicit true counts as confirmed: a false or null ConfirmResult both
                // give false.
                bool? dialogResult = Model.ConfirmResult;
                confirmResult = (dialogResult == true) ? true : false;
                return confirmResult;
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown from inside ShowDialog, returns false and
                // resets the flag. Unlike Alert, nothing is logged.
                MessageWindowActivated = false;
                return confirmResult;
            }
        }

        /// <summary>
        /// 是否确定传子窗对象 返回true或者false
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool Confirm(ContentControl ownerControl, string title, string msg, string okButtonContent, string cancelButtonContent, bool isShowCloseButton, BitmapImage messageImage = null, string msgDescription = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight, ControlTemplate customUI = null)
        {
            // Follows the same flow as IsConfirm, and also passes description, image, layout, both
            // button texts and the custom template. isShowCloseButton is set on the view's
            // IsCanClose.
            bool confirmResult = false;
            if (MessageWindowActivated)
            {
                return false;
            }
            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.MsgDescription = msgDescription;
                Model.IsReturnResult = true;
                Model.MessageImage = messageImage;
                Model.LayoutDirection = layoutDirection;
                Model.ButtonOKContent = okButtonContent;
                Model.ButtonCancelContent = cancelButtonContent;
                Model.CustomUIData = customUI;
                if (customUI != null)
                {
                    Model.IsUseCustomUIData = true;
                }
                else
                {
                    Model.IsUseCustomUIData = false;
                }
                windows.IsCanClose = isShowCloseButton;
                windows.DataContext = Model;
                windows.Owner = GetCurrentWindow() as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageWindowActivated = true;
                windows.ShowDialog();
                MessageWindowActivated = false;
                bool? dialogResult = Model.ConfirmResult;
                confirmResult = (dialogResult == true) ? true : false;
                return confirmResult;
            }
            catch (Exception ex)
            {
                MessageWindowActivated = false;
                return confirmResult;
            }
        }



        /// <summary>
        /// 信息提示框(是/否)
        /// </summary>
        /// <param name="ownerControl"></param>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        public static bool? ConfirmMessage(ContentControl ownerControl, string title, string msg, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight)
        {
            // Returns null when a dialog is already showing or when showing fails. After a normal
            // close it returns true only for an explicit true, so a null ConfirmResult becomes
            // false here.
            bool? confirmResult = null;
            if (MessageWindowActivated)
            {
                return null;
            }
            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.IsReturnResult = true;
                Model.MessageImage = messageImage;
                Model.LayoutDirection = layoutDirection;
                windows.DataContext = Model;
                windows.Owner = GetCurrentWindow() as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageWindowActivated = true;
                windows.ShowDialog();
                MessageWindowActivated = false;
                bool? dialogResult = Model.ConfirmResult;
                confirmResult = (dialogResult == true) ? true : false;
            }
            catch (Exception ex)
            {
                MessageWindowActivated = false;
            }
            return confirmResult;
        }

        public static bool? ConfirmMessage(ContentControl ownerControl, string title, string msg, string OkButtonContent, string CancelButtonContent, BitmapImage messageImage = null, EnLayoutDirectionTypes layoutDirection = EnLayoutDirectionTypes.LeftToRight)
        {
            bool? confirmResult = null;
            if (MessageWindowActivated)
            {
                return null;
            }
            try
            {
                TORTAVIOMessageBoxView windows = new TORTAVIOMessageBoxView();
                TORTAVIOMessageBoxViewModel Model = new TORTAVIOMessageBoxViewModel();
                windows.Title = title;
                Model.Windowbase = windows;
                Model.Msg = msg;
                Model.IsReturnResult = true;
                Model.MessageImage = messageImage;
                Model.LayoutDirection = layoutDirection;
                Model.ButtonOKContent = OkButtonContent;
                Model.ButtonCancelContent = CancelButtonContent;
                windows.DataContext = Model;
                windows.Owner = GetCurrentWindow() as Window;
                windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageWindowActivated = true;
                windows.ShowDialog();
                MessageWindowActivated = false;
                // Unlike the overload above, this one returns ConfirmResult unchanged, so a null
                // result stays null.
                confirmResult = Model.ConfirmResult;
            }
            catch (Exception ex)
            {
                MessageWindowActivated = false;
            }
            return confirmResult;
        }
        #endregion



        #region 输入提示框
        /// <summary>
        /// Builds the RadWindow dialog parameters. The owner is the control itself if it is a
        /// Window, otherwise the window that hosts it, or the main window when no control is given.
        /// </summary>
        private static DialogParameters NewDialogParameter(ContentControl ownerControl, string title, string msg, EventHandler<WindowClosedEventArgs> eventHandler = null)
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Header = title;
            parameters.Content = msg;

            //标题栏不适合拖动，故统一的功能的窗体不弹在鼠标处，弹窗在MainWindow,内部常用窗体弹自己。
            if (ownerControl is Window)
            {
                parameters.Owner = ownerControl;
            }
            else if (ownerControl != null)
            {
                // Window.GetWindow returns null for a control that is not in a window yet, which
                // leaves Owner null.
                parameters.Owner = Window.GetWindow(ownerControl);
            }
            else
            {
                parameters.Owner = Application.Current.MainWindow;
            }
            // Combining with a null handler leaves Closed as it was, so eventHandler is optional.
            parameters.Closed = parameters.Closed + eventHandler;
            return parameters;
        }

        /// <summary>
        /// Writes the static pair that the two Prompt overloads using it read right after
        /// RadWindow.Prompt returns.
        /// </summary>
        private static void OnPromptClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                // 输入的内容
                promptDialogResult = true;
                promptResult = e.PromptResult;
            }
            else
            {
                promptDialogResult = false;
                promptResult = string.Empty;
            }
        }

        /// <summary>
        /// Returns the entered text on OK, and an empty string on cancel or failure. The local
        /// promptResult hides the static field, which is why the field is qualified with the class
        /// name below.
        /// </summary>
        public static string Prompt(ContentControl ownerControl, string title, string prompt)
        {
            string promptResult = "";
            try
            {
                RadWindow.Prompt(NewDialogParameter(ownerControl, title, prompt, OnPromptClosed));
                promptResult = promptDialogResult ? TORTAVIOMessageBox.promptResult : promptResult;
            }
            catch (Exception ex)
            {
                return promptResult;
            }
            return promptResult;
        }

        /// <summary>
        /// Works like the overload above, except the box starts filled with defaultText, and
        /// defaultText is returned on cancel or failure. For example, with defaultText "a" a cancel
        /// returns "a", while entering "b" and confirming returns "b".
        /// </summary>
        public static string Prompt(ContentControl ownerControl, string title, string prompt, string defaultText)
        {
            string promptResult = defaultText;
            try
            {
                DialogParameters parameters = NewDialogParameter(ownerControl, title, prompt, OnPromptClosed);
                parameters.DefaultPromptResultValue = defaultText;
                RadWindow.Prompt(parameters);
                promptResult = promptDialogResult ? TORTAVIOMessageBox.promptResult : promptResult;
            }
            catch (Exception ex)
            {
                return promptResult;
            }
            return promptResult;
        }

        /// <summary>
        /// promptBoolResult keeps the raw dialog result, whether true, false or null. The text is
        /// copied only when the result is true.
        /// </summary>
        private static void OnPromptCancelClosed(object sender, WindowClosedEventArgs e)
        {
            promptBoolResult = null;
            if (e.DialogResult == true)
            {
                promptValueResult = e.PromptResult;
            }
            promptBoolResult = e.DialogResult;
        }

        /// <summary>
        /// isCancel is set to false only on an OK close. On any other close it is set to true and
        /// defaultText is returned. If an exception is thrown, isCancel keeps the caller's value.
        /// </summary>
        public static string Prompt(ContentControl ownerControl, string title, string prompt, string defaultText, ref bool isCancel)
        {
            string promptResult = defaultText;
            try
            {
                DialogParameters parameters = NewDialogParameter(ownerControl, title, prompt, OnPromptCancelClosed);
                parameters.DefaultPromptResultValue = defaultText;
                RadWindow.Prompt(parameters);

                if (promptBoolResult == true)
                {
                    promptResult = promptValueResult;
                    isCancel = false;
                }
                else
                {
                    isCancel = true;
                }
            }
            catch (Exception ex)
            {
                return promptResult;
            }
            return promptResult;
        }


        /// <summary>
        /// Results arrive only through the caller's handler; this method itself returns nothing
        /// from the prompt.
        /// </summary>
        public static void Prompt(object content, EventHandler<WindowClosedEventArgs> closed)
        {
            try
            {
                RadWindow.Prompt(content, closed);
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("TORTAVIOMessageBox的Prompt异常：", ex);
            }
        }

        #endregion
        #region 设置附近属性OKContent

        /// <summary>
        /// 获取OKContent信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetOKContent(DependencyObject obj)
        {
            // Returns null for a null object instead of throwing; SetOKContent does not have this
            // check.
            if (obj == null)
                return null;
            return (string)obj.GetValue(OKContentProperty);
        }

        /// <summary>
        /// 设置OKContent信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetOKContent(DependencyObject obj, string value)
        {
            obj.SetValue(OKContentProperty, value);
        }

        /// <summary>
        /// 附加属性
        /// </summary>
        public static readonly DependencyProperty OKContentProperty =
            DependencyProperty.RegisterAttached("OKContent", typeof(string), typeof(TORTAVIOMessageBox), new PropertyMetadata());
        #endregion
    }
}
