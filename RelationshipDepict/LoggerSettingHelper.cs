/*
 * Wires the logger's message and exception callbacks to UI dialogs and decides how an exception
 * reaches the user. InitLoggerSetting installs the callbacks. Custom exceptions go to ShowLogger,
 * which first lets CommonExceptionShow handle service faults whose detail type is one of the
 * listed kinds. It then maps endpoint, activation and product exceptions to fixed or own messages,
 * and falls back to a local error carrying the caller's message. Dialogs are marshalled onto the
 * UI thread whatever thread raised the callback.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Windows;
using System;
using System.ServiceModel;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict
{
    public static class LoggerSettingHelper
    {
        /// <summary>
        /// Replaces LoggerHelper.LoggerSetting wholesale, so calling it again discards any earlier
        /// callbacks. The tip argument of ShowMessage is ignored; only msg is shown.
        /// </summary>
        public static void InitLoggerSetting()
        {
            LoggerHelper.LoggerSetting = new LoggerSetting
            {
                ShowMessage = (tip,msg) => 
                {
                    // Routes the dialog through InvokeOnUIThread so it is created on the UI thread
                    // whatever thread raised the message.
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(msg);
                    });
                },
                CustomException = (ex, msg) =>
                {
                    ShowLogger(ex, msg);
                }
            };
        }

        /// <summary>
        /// 弹出的错误信息跟内部错误记录功能区分开
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="message"></param>
        private static void ShowLogger(Exception ex, string message)
        {
            // Stops here when CommonExceptionShow recognises the fault type, so those faults don't
            // also get one of the displays below.
            if (ex.CommonExceptionShow()) return;
            if (ex is EndpointNotFoundException)
            {
                LoggerHelper.ShowLocalError(ex, "找不到服务，请检查网络配置是否正确！");
            }
            else if (ex is ServiceActivationException)
            {
                LoggerHelper.ShowLocalError(ex, "服务无法激活，请检查服务是否启动！");
            }
            else if (ex is MiverioException)
            {
                // Product exceptions show their own message in a plain info dialog instead of
                // going through the local error display.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo(ex.Message);
                });
            }
            else
            {
                LoggerHelper.ShowLocalError(ex, message);
            }
        }

        /// <summary>
        /// 常见消息框提示，不记录日志文件
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool CommonExceptionShow(this Exception ex)
        {
            // Becomes true only for a FaultException<ExceptionDetail> whose Detail.Type matches a
            // listed enum name or exception full name. Validity, Authentication, SessionException
            // and VersionException match but show no dialog, yet still return true, which stops
            // ShowLogger from displaying anything for them.
            bool show = true;
            if (ex is FaultException<ExceptionDetail>)
            {
                var exdetail = ex as FaultException<ExceptionDetail>;
                // Enum-based detail types are compared with the enum member's name string, so
                // EnExceptionTypes.Information compares as "Information". The later branches
                // compare against a type's full name instead.
                if (exdetail.Detail.Type == EnExceptionTypes.Information.ToString())
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == EnExceptionTypes.Exception.ToString())
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == EnExceptionTypes.Validity.ToString())
                {

                }
                else if (exdetail.Detail.Type == EnExceptionTypes.VmValidity.ToString())
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == EnExceptionTypes.VmStop.ToString())
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        // VmStop adds a notice that the system will close automatically; this
                        // method only shows the text and closes nothing itself.
                        ToolDialog.ShowInfo($"{ex.Message}系统将自动关闭！");
                    });
                }
                else if (exdetail.Detail.Type == EnExceptionTypes.Authentication.ToString())
                {

                }
                else if (exdetail.Detail.Type == typeof(WarnningException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(AuthorityException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(DataAlreadyExistException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(DataNotExistException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(ImageNotExistException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(MessageException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(ParameterException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(SessionException).FullName)
                {

                }
                else if (exdetail.Detail.Type == typeof(StreamDataException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(TextExtractionException).FullName)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(ex.Message);
                    });
                }
                else if (exdetail.Detail.Type == typeof(VersionException).FullName)
                {
                   
                }
                else
                {
                    // An unrecognised fault type returns false, so ShowLogger falls through to its
                    // own handling.
                    show = false;
                }
            }
            else
            {
                show = false;
            }
            // Every exception passed in reaches this call, whether or not a dialog was queued.
            LoggerHelper.LogLocalError(ex);
            return show;
        }
    }
}
