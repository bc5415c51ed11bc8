/*
 * Routes errors to the local log and, through the display hooks the host sets in LoggerSetting, to
 * the user. LoggerSetting starts null and both of its callbacks are optional. With nothing set,
 * errors are only logged and nothing is shown.
 */
using System;
using Miverio.IA.LogService.LogLocal;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 日志与错误提示的显示方式，由程序启动时设置（LoggerHelper.LoggerSetting）。
    /// </summary>
    public class LoggerSetting
    {
        /// <summary>显示一条消息：标题、内容</summary>
        public Action<string, string> ShowMessage { get; set; }

        /// <summary>处理一个通讯（服务调用）异常：异常、附加说明</summary>
        public Action<Exception, string> CustomException { get; set; }
    }

    /// <summary>
    /// 本地日志（Miverio.IA.LogService.LogLocal 的 LogLocalFactory）与错误提示。
    /// </summary>
    public static class LoggerHelper
    {
        public static LoggerSetting LoggerSetting { get; set; }

        /// <summary>记录错误到本地日志</summary>
        public static void LogLocalError(Exception ex)
        {
            LogLocalFactory.LogError(ex?.Message, ex);
        }

        /// <summary>记录信息到本地日志</summary>
        public static void LogLocalInfo(string message)
        {
            LogLocalFactory.LogInfo(message);
        }

        /// <summary>
        /// 记录错误到本地日志；isShow 时再显示 message（为空时显示异常的消息）。
        /// </summary>
        public static void ShowLocalError(this Exception ex, string message = "", bool isShow = true)
        {
            // The same text, the caller's message or else the exception's, goes to both the log
            // and the display.
            LogLocalFactory.LogError(string.IsNullOrEmpty(message) ? ex?.Message : message, ex);
            if (isShow)
            {
                LoggerSetting?.ShowMessage?.Invoke("错误", string.IsNullOrEmpty(message) ? ex?.Message : message);
            }
        }

        /// <summary>
        /// 通讯（服务调用）异常：交给 LoggerSetting.CustomException 区分处理，未设置时同 ShowLocalError。
        /// </summary>
        public static void ShowCommunicationError(Exception ex, string message = "")
        {
            var custom = LoggerSetting?.CustomException;
            if (custom != null)
            {
                // Nothing is logged here, so logging and display are both left to the callback.
                custom(ex, message);
            }
            else
            {
                ShowLocalError(ex, message);
            }
        }
    }
}
