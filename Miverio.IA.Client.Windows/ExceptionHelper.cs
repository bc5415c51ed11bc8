/*
 * Extension methods on Exception: one writes it to the local log only, the other hands it to
 * LoggerHelper to be logged and shown.
 */
using System;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 异常的记录与显示。
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>只记录到本地日志，不显示</summary>
        public static void CatchAndLog(this Exception ex, string message = null)
        {
            // A null or empty message falls back to the exception's own Message; with a null
            // exception the logged message is null.
            LogLocalFactory.LogError(string.IsNullOrEmpty(message) ? ex?.Message : message, ex);
        }

        /// <summary>记录并显示异常</summary>
        public static void Show(this Exception ex, string message = null)
        {
            // A null message is passed on as an empty string.
            LoggerHelper.ShowCommunicationError(ex, message ?? "");
        }
    }
}
