/*
 * Static helpers that show message and confirm dialogs through TORTAVIOMessageBox. The caption
 * comes from DialogInfoTypes (Notify, Warning or Error), and Error messages go to the local error
 * log before the dialog appears. ShowInfo hands its whole body to ViewModelBase.InvokeOnUIThread.
 * The two confirm methods call the message box directly and return its answer: ShowConfirm as
 * bool, ShowConfirmMessage as bool? so that null can mean no dialog was shown.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.LogService.LogLocal;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// Inherits Window, but every member is static, so no instance is needed to show a dialog.
    /// </summary>
    public class ToolDialog : Window
    {
        /// <summary>
        /// 设置信息对话框的布局方向为内容垂直居中
        /// </summary>
        private const EnLayoutDirectionTypes _dialogLayoutDirction = EnLayoutDirectionTypes.TopToBottom;

        /// <summary>
        /// 显示信息对话框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dialogInfoType"></param>
        public static void ShowInfo(string message, BitmapImage messageImage = null, DialogInfoTypes dialogInfoType = DialogInfoTypes.Notify, Exception exception = null, string messageDescription = null, ControlTemplate customUI = null, bool isAutoCloseExistMessageBox = false)
        {
            // The whole body runs inside the delegate given to InvokeOnUIThread, including the
            // early returns, so nothing is logged or shown before that delegate runs.
            ViewModelBase.InvokeOnUIThread(() =>
            {
                // A blank message is still shown when customUI supplies the content; only a blank
                // message with no template is skipped.
                if (string.IsNullOrWhiteSpace(message) && customUI == null)
                {
                    return;
                }
                // Each type gets its own caption (提示 for Notify, 警告 for Warning, 错误 for Error);
                // any DialogInfoTypes value outside these three shows and logs nothing.
                if (dialogInfoType == DialogInfoTypes.Notify)
                {
                    //提示
                    TORTAVIOMessageBox.Alert("提示", message, messageDescription, messageImage, EnLayoutDirectionTypes.TopToBottom, customUI, isAutoCloseExistMessageBox);
                    return;
                }
                if (dialogInfoType == DialogInfoTypes.Warning)
                {
                    //警告
                    TORTAVIOMessageBox.Alert("警告", message, messageDescription, messageImage, EnLayoutDirectionTypes.TopToBottom, customUI, isAutoCloseExistMessageBox);
                    return;
                }
                if (dialogInfoType == DialogInfoTypes.Error)
                {
                    // The log always gets an exception: the one supplied, or a new Exception
                    // wrapping the message, so the entry has one either way.
                    if (exception == null)
                    {
                        LogLocalFactory.LogError(message, new Exception(message));
                    }
                    else
                    {
                        LogLocalFactory.LogError(message, exception);
                    }
                    //错误
                    TORTAVIOMessageBox.Alert("错误", message, messageDescription, messageImage, EnLayoutDirectionTypes.TopToBottom, customUI, isAutoCloseExistMessageBox);
                    return;
                }
            });
        }

        /// <summary>
        /// 显示异常
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowException(Exception ex)
        {
            // ex must not be null, since ex.Message is read directly; its message is both the
            // dialog text and the log message.
            ShowInfo(ex.Message, null, DialogInfoTypes.Error, ex);
        }
        /// <summary>
        /// 显示异常
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public static void ShowException(string message, Exception ex)
        {
            // A blank message falls back to the exception's own text, so ("", ex) behaves exactly
            // like ShowException(ex).
            if (!string.IsNullOrWhiteSpace(message))
            {
                ShowInfo(message, null, DialogInfoTypes.Error, ex);
                return;
            }
            ShowException(ex);
        }
        /// <summary>
        /// 显示确认对话框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dialogInfoType"></param>
        public static bool ShowConfirm(string message
                                        , DialogInfoTypes dialogInfoType = DialogInfoTypes.Notify
                                        , Exception exception = null
                                        , BitmapImage messageImage = null
                                        , string confirmButtonText = null
                                        , string cancelButtonText = null
                                        , bool isShowCloseButton = true
                                        , string messageDescription = null
                                        , ControlTemplate customUI = null)
        {
            // Starts false, so an unmatched dialog type returns false without a dialog. Unlike
            // ShowInfo, there is no check for a blank message and no UI-thread hand-off.
            bool res = false;
            if (dialogInfoType == DialogInfoTypes.Notify)
            {
                res = TORTAVIOMessageBox.Confirm("提示", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            else if (dialogInfoType == DialogInfoTypes.Warning)
            {
                res = TORTAVIOMessageBox.Confirm("警告", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            else if (dialogInfoType == DialogInfoTypes.Error)
            {
                //错误
                if (exception == null)
                {
                    // The error is logged before the dialog is shown, so it is recorded whatever
                    // the user answers.
                    LogLocalFactory.LogError(message, new Exception(message));
                }
                else
                {
                    LogLocalFactory.LogError(message, exception);
                }
                res = TORTAVIOMessageBox.Confirm("错误", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            return res;
        }

        /// <summary>
        /// 显示确认对话框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dialogInfoType"></param>
        public static bool? ShowConfirmMessage(string message
                                        , DialogInfoTypes dialogInfoType = DialogInfoTypes.Notify
                                        , Exception exception = null
                                        , BitmapImage messageImage = null
                                        , string confirmButtonText = null
                                        , string cancelButtonText = null
                                        , bool isShowCloseButton = true
                                        , string messageDescription = null
                                        , ControlTemplate customUI = null)
        {
            // Starts null and stays null only when the type matches none of the three; otherwise
            // it holds the message box's answer, so callers can tell "not shown" apart from
            // "cancelled".
            bool? res = null;
            if (dialogInfoType == DialogInfoTypes.Notify)
            {
                res = TORTAVIOMessageBox.Confirm("提示", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            else if (dialogInfoType == DialogInfoTypes.Warning)
            {
                res = TORTAVIOMessageBox.Confirm("警告", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            else if (dialogInfoType == DialogInfoTypes.Error)
            {
                //错误
                if (exception == null)
                {
                    // As in ShowConfirm, a missing exception is replaced by one built from the
                    // message so the log entry always carries one.
                    LogLocalFactory.LogError(message, new Exception(message));
                }
                else
                {
                    LogLocalFactory.LogError(message, exception);
                }
                res = TORTAVIOMessageBox.Confirm("错误", message, messageImage, EnLayoutDirectionTypes.TopToBottom, confirmButtonText, cancelButtonText, isShowCloseButton, messageDescription, customUI);
            }
            return res;
        }
    }
}
