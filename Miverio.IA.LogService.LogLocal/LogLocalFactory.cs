using Miverio.IA.LogService.LogLocal.Implementation;
using System;

namespace Miverio.IA.LogService.LogLocal
{
    /// <summary>
    /// Static entry point for the local log. Every call builds a new LogFileHelper, but they all
    /// share the single logger that Log4NetAdapter creates, so the per-call cost is only the small
    /// helper object.
    /// </summary>
    public static class LogLocalFactory
    {       
        /// <summary>
        ///记录日志信息
        /// </summary>
        /// <param name="message">日志信息</param>
        public static void LogInfo(string message)
        {
            // The overloads without location arguments find the caller through a fixed stack depth
            // in GetNameSpaceInfo. That depth only fits when the public method here calls Log
            // directly, so adding another wrapper layer in between would record the wrong method.
            new LogFileHelper().Log(message, LogLocalType.Info);
        }
        /// <summary>
        /// 记录日志信息
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="nameSpaceName">命名空间名称</param>
        /// <param name="className">所在类名</param>
        /// <param name="methodName">方法名</param>
        public static void LogInfo(string message, string nameSpaceName, string className, string methodName)
        {
            // The overloads that take explicit location strings skip the stack walk entirely, so
            // they are the ones to use when calling through your own wrapper.
            new LogFileHelper().Log(message, LogLocalType.Info, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// 记录日志警告信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常异常</param>
        public static void LogWarning(string message, Exception exception)
        {
            // Passing a null exception throws a NullReferenceException from GetAggregateBrife
            // before anything is written.
            new LogFileHelper().Log(message, exception, LogLocalType.Warning);
        }
        /// <summary>
        /// 记录日志警告信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常异常</param>
        /// <param name="nameSpaceName">命名空间名称</param>
        /// <param name="className">所在类名</param>
        /// <param name="methodName">方法名</param>
        public static void LogWarning(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Warning, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// 记录日志错误信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常对象</param>
        public static void LogError(string message, Exception exception)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Error);
        }
        /// <summary>
        /// 记录日志错误信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常对象</param>
        /// <param name="nameSpaceName">命名空间名称</param>
        /// <param name="className">所在类名</param>
        /// <param name="methodName">方法名</param>
        public static void LogError(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Error, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// 记录日志致命信息
        /// </summary>
        /// <param name="message">日志描述</param>
        public static void LogFatal(string message)
        {
            // Fatal without an exception goes through the message-only path, so the entry has no
            // detail section.
            new LogFileHelper().Log(message,LogLocalType.Fatal);
        }
        /// <summary>
        /// 记录日志致命信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常对象</param>
        public static void LogFatal(string message, Exception exception)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Fatal);
        }
        /// <summary>
        /// 记录日志致命信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="nameSpaceName">命名空间名称</param>
        /// <param name="className">所在类名</param>
        /// <param name="methodName">方法名</param>
        public static void LogFatal(string message, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }
        /// <summary>
        /// 记录日志致命信息
        /// </summary>
        /// <param name="message">日志描述</param>
        /// <param name="exception">异常对象</param>
        /// <param name="nameSpaceName">命名空间名称</param>
        /// <param name="className">所在类名</param>
        /// <param name="methodName">方法名</param>
        public static void LogFatal(string message, Exception exception, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// 记录日志警告信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>        
        public static void LogFileWarning(this Exception exception, string message)
        {
            // The extension form lets a catch block write ex.LogFileWarning("..."). It adds one
            // stack frame the same way the direct overloads do, so the caller depth still lines
            // up.
            new LogFileHelper().Log(message, exception, LogLocalType.Warning);
        }
        /// <summary>
        /// 记录日志警告信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>     
        public static void LogFileWarning(this Exception exception, string message, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Warning, nameSpaceName, className, methodName);
        }

        /// <summary>
        /// 记录日志错误信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>        
        public static void LogFileError(this Exception exception, string message)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Error);
        }

        /// <summary>
        /// 记录日志错误信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>   
        public static void LogFileError(this Exception exception, string message, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Error, nameSpaceName, className, methodName);
        }

        /// <summary>  
        /// 记录日志致命信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>   
        public static void LogFileFatal(this Exception exception, string message)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Fatal);
        }
        /// <summary>
        /// 记录日志致命信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="message">日志描述</param>        
        public static void LogFileFatal(this Exception exception, string message, string nameSpaceName, string className, string methodName)
        {
            new LogFileHelper().Log(message, exception, LogLocalType.Fatal, nameSpaceName, className, methodName);
        }
    }
}
