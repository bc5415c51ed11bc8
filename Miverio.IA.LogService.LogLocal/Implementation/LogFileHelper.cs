/*
 * Formats a log message with a caller header and sends it to the shared log4net logger at the
 * level chosen by LogLocalType. Each instance takes the cached ILog from
 * Log4NetAdapter.InitLogger, so creating one per call builds no new logger. The header lists
 * namespace, class and method. These are either supplied by the caller or found by walking the
 * call stack past this class and LogLocalFactory. The exception overloads also add the
 * Log4NetAdapter summary of the exception chain.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;

namespace Miverio.IA.LogService.LogLocal.Implementation
{
    internal class LogFileHelper
    {
        private ILog _log;

        public LogFileHelper()
        {
            // Returns the shared logger, which is built on first use.
            _log = Log4NetAdapter.InitLogger();
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggerType"></param>
        internal void Log(string message, LogLocalType loggerType)
        {
            // The header ends with a newline, so the message starts on its own line. If the stack
            // walk failed, the header is null and string.Format inserts nothing.
            var messageInfo = string.Format("{0}日志信息: {1}", this.GetNameSpaceInfo(), message);

            switch (loggerType)
            {
                case LogLocalType.Warning:
                    _log.Warn(messageInfo);
                    break;
                case LogLocalType.Error:
                    _log.Error(messageInfo);
                    break;
                case LogLocalType.Fatal:
                    _log.Fatal(messageInfo);
                    break;
                case LogLocalType.Debug:
                    _log.Debug(messageInfo);
                    break;
                case LogLocalType.Info:
                    _log.Info(messageInfo);
                    break;
                // Reached only for values outside LogLocalType's five members, which are logged as
                // Info.
                default:
                    _log.Info(messageInfo);
                    break;
            }
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggerType"></param>
        internal void Log(string message, LogLocalType loggerType, string nameSpaceName, string className, string methodName)
        {
            // Uses the same level routing as the overload above, but the header comes from the
            // caller-supplied names instead of a stack walk.
            var messageInfo = string.Format("{0}日志信息: {1}", this.GetNameSpaceInfo(nameSpaceName, className, methodName), message);

            switch (loggerType)
            {
                case LogLocalType.Warning:
                    _log.Warn(messageInfo);
                    break;
                case LogLocalType.Error:
                    _log.Error(messageInfo);
                    break;
                case LogLocalType.Fatal:
                    _log.Fatal(messageInfo);
                    break;
                case LogLocalType.Debug:
                    _log.Debug(messageInfo);
                    break;
                case LogLocalType.Info:
                    _log.Info(messageInfo);
                    break;
                default:
                    _log.Info(messageInfo);
                    break;
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggerType"></param>
        internal void Log(string message, Exception ex, LogLocalType loggerType)
        {
            // The details are the text from GetAggregateBrife; a null ex gives an empty summary
            // because that extension method handles null.
            var messageInfo = string.Format("{0}日志信息: {1}\n详细信息: {2}", this.GetNameSpaceInfo(), message, ex.GetAggregateBrife());


            switch (loggerType)
            {
                case LogLocalType.Warning:
                    // Warning, Error, Fatal and Debug also pass the exception object, which
                    // log4net writes after the formatted message; the Info branches keep only the
                    // text summary.
                    _log.Warn(messageInfo, ex);
                    break;
                case LogLocalType.Error:
                    _log.Error(messageInfo, ex);
                    break;
                case LogLocalType.Fatal:
                    _log.Fatal(messageInfo, ex);
                    break;
                case LogLocalType.Debug:
                    _log.Debug(messageInfo, ex);
                    break;
                case LogLocalType.Info:
                    _log.Info(messageInfo);
                    break;
                default:
                    _log.Info(messageInfo);
                    break;
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggerType"></param>
        internal void Log(string message, Exception ex, LogLocalType loggerType, string nameSpaceName, string className, string methodName)
        {
            // Caller-supplied-header version of the exception overload, with identical level
            // routing.
            var messageInfo = string.Format("{0}日志信息: {1}\n详细信息: {2}", this.GetNameSpaceInfo(nameSpaceName, className, methodName), message, ex.GetAggregateBrife());

            switch (loggerType)
            {
                case LogLocalType.Warning:
                    _log.Warn(messageInfo, ex);
                    break;
                case LogLocalType.Error:
                    _log.Error(messageInfo, ex);
                    break;
                case LogLocalType.Fatal:
                    _log.Fatal(messageInfo, ex);
                    break;
                case LogLocalType.Debug:
                    _log.Debug(messageInfo, ex);
                    break;
                case LogLocalType.Info:
                    _log.Info(messageInfo);
                    break;
                default:
                    _log.Info(messageInfo);
                    break;
            }
        }

        /// <summary>
        /// 获取命名空间信息
        /// </summary>
        /// <returns>命名空间、类名及方法名</returns>


        public string GetNameSpaceInfo()
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // Skip the frames of this class and of any LogLocalFactory method that was not
                // inlined, so the first remaining frame is the caller of the factory.
                StackFrame[] frames = new StackTrace().GetFrames();
                int index = 0;
                while (frames[index].GetMethod().ReflectedType == typeof(LogFileHelper)) index++;
                while (frames[index].GetMethod().ReflectedType.Name == "LogLocalFactory") index++;
                // The factory is matched by simple type name only, so a caller in any type named
                // LogLocalFactory, whatever its namespace, is skipped too.
                MethodBase mb = frames[index].GetMethod();

                //命名空间
                string nameSpace = mb.ReflectedType.Namespace;
                //类名称
                string className = mb.ReflectedType.Name;
                //方法名称
                string methodName = mb.Name;

                sb.Append("命名空间: ");
                sb.Append(nameSpace);
                sb.Append(Environment.NewLine);

                sb.Append("所属类名: ");
                sb.Append(className);
                sb.Append(Environment.NewLine);

                sb.Append("方法名称: ");
                sb.Append(methodName);
                sb.Append(Environment.NewLine);

                return sb.ToString();
            }
            catch
            {
                // A null return leaves the header empty in the Log overloads instead of failing
                // the log call.
                return null;
            }
        }

        /// <summary>
        /// 获取命名空间信息
        /// </summary>
        /// <returns>命名空间、类名及方法名</returns>
        public string GetNameSpaceInfo(string nameSpaceName, string className, string methodName)
        {
            // A null argument leaves its label with an empty value, because StringBuilder.Append
            // ignores a null string.
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("命名空间: ");
                sb.Append(nameSpaceName);
                sb.Append(Environment.NewLine);

                sb.Append("所属类名: ");
                sb.Append(className);
                sb.Append(Environment.NewLine);

                sb.Append("方法名称: ");
                sb.Append(methodName);
                sb.Append(Environment.NewLine);

                return sb.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
