/*
 * Hooks three process-wide exception events onto an application. Call it once at startup, because
 * each call adds another set of handlers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict
{
    /// <summary>
    /// 程序级异常处理。
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// 界面线程的异常记录并提示，程序继续运行；其他线程的未处理异常记录后调用 fatalCallback（结束程序）；
        /// 未观察的任务异常只记录。
        /// </summary>
        public static void DealException(this Application app, Action fatalCallback)
        {
            app.DispatcherUnhandledException += (sender, args) =>
            {
                args.Exception.Show();
                // Marking the exception handled stops WPF from ending the application after an
                // error on the UI thread.
                args.Handled = true;
            };
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                (args.ExceptionObject as Exception)?.CatchAndLog("未处理的异常");
                // The AppDomain event cannot prevent the process from ending, so the callback is
                // the last place to clean up.
                fatalCallback?.Invoke();
            };
            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                args.Exception.CatchAndLog();
                args.SetObserved();
            };
        }
    }
}
