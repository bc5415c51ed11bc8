/*
 * Builds one log4net logger in code, wired to a rolling file appender, and hands that same ILog to
 * every caller of InitLogger. It also supplies extension methods that flatten an exception and its
 * inner-exception chain into a short text summary for log messages, expanding the children of any
 * AggregateException.
 */
using System;
using System.Linq;
using System.Text;


using System;
using System.Text;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net;

namespace Miverio.IA.LogService.LogLocal.Implementation
{
    using System;
    using System.Linq;
    using System.Text;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Layout;
    using log4net;
    using log4net.Repository.Hierarchy;
    internal static class Log4NetAdapter
    {
        private static ILog _log;
        private static Hierarchy _hierarchy;

        internal static ILog InitLogger()
        {
            if (_log == null)
            {
                _hierarchy = (Hierarchy)LogManager.GetRepository();

                _hierarchy.Threshold = Level.All;

                // The logger comes straight from the repository's factory with an empty name and
                // gets its appender here, so no configuration file is read.
                Logger logger = _hierarchy.LoggerFactory.CreateLogger(_hierarchy, "");
                logger.Hierarchy = _hierarchy;
                logger.AddAppender(InitFileAppender());
                // log4net treats an unconfigured repository as disabled and drops events, so this
                // flag must be set.
                logger.Repository.Configured = true;
                logger.Level = Level.All;
                _log = new LogImpl(logger);//实际就是我紧跟着构建了一个对象而已。

            }
            return _log;
        }


        private static IAppender InitFileAppender()
        {
            PatternLayout patternLayout = new PatternLayout();
            // Print the date in ISO 8601 format
            patternLayout.ConversionPattern = "%n%n记录时间: %date %n日志等级: %-5level %n%message%n日志描述: %newline";
            patternLayout.ActivateOptions();

            RollingFileAppender roller = new RollingFileAppender();
            roller.File = @"Log\\";
            roller.AppendToFile = true;
            roller.MaxSizeRollBackups = 5;
            // With StaticLogFileName set to false below, the file name is the File prefix plus the
            // current time formatted by DatePattern, so a new file starts whenever that formatted
            // date changes.
            roller.RollingStyle = RollingFileAppender.RollingMode.Date;
            roller.DatePattern = @"yyyy\\yyyyMM\\yyyyMMdd'_Log.txt'";
            //帮助文档中的参数解释
            //  Read only.TheactivateOptions 
            //          operation has already been run.The setValue operation no longer has any effect.The latter is signaled by the 
            //          staticFileName flag being true, when DatePattern has not been set, or log4net.Appender.RollingFileAppender.StaticLogFileName in
            //          the case that DatePattern has been set.
            //静态文件名为导致无法连续时间段写入。设置为false解决问题。
            roller.StaticLogFileName = false;
            roller.MaximumFileSize = "100MB";
            roller.Layout = patternLayout;
            // MinimalLock opens and closes the file around each write, so other processes can
            // reach it between writes.
            roller.LockingModel = new FileAppender.MinimalLock();
            roller.ActivateOptions();

            return roller;
        }

        public static string GetAggregateBrife(this Exception ex)
        {
            StringBuilder reStr = new StringBuilder();

            Exception handleEx = ex;
            // Walks the InnerException chain and writes one line per level; an AggregateException
            // level is replaced by the recursive summaries of its children. A null ex gives an
            // empty string.
            while (handleEx != null)
            {
                if (handleEx is AggregateException)
                    reStr.AppendLine(GetBrifeFromAggregateException(handleEx as AggregateException));
                else
                    reStr.AppendLine(handleEx.GetType() + ": " + handleEx.Message);
                handleEx = handleEx.InnerException;
            }

            return reStr.ToString();
        }

        public static string GetBrifeFromAggregateException(this AggregateException ex)
        {
            // Each child goes through GetAggregateBrife, so nested aggregates recurse, and the
            // child summaries are joined with a newline plus tab.
            return string.Join("\n\t", ex.InnerExceptions.Select(e => GetAggregateBrife(e)));
        }
    }
}
