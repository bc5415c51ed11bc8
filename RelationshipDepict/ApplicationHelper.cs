/*
 * Lets only one instance run per product name. It holds a named mutex, and a second start brings
 * the running window to the front and exits.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict
{
    /// <summary>
    /// 程序实例检查：同一产品只运行一个实例。
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced, and owned, for as long as the
        /// process runs.
        /// </summary>
        private static Mutex appMutex;

        /// <summary>
        /// 已有实例在运行时，把它的窗口置前并退出本实例。
        /// </summary>
        public static void CheckAppIsMultiStart(string appName)
        {
            bool createdNew;
            // Requests initial ownership. If createdNew is false, another process already created
            // the mutex under the same name.
            appMutex = new Mutex(true, "RelationshipDepict_" + appName, out createdNew);
            if (createdNew) return;

            var current = Process.GetCurrentProcess();
            // Takes the first other process with the same executable name; that need not be the
            // one holding the mutex.
            var running = Process.GetProcessesByName(current.ProcessName).FirstOrDefault(p => p.Id != current.Id);
            if (running != null && running.MainWindowHandle != System.IntPtr.Zero)
            {
                WindowHelper.ShowWindow(running.MainWindowHandle, 9);
                WindowHelper.SetForegroundWindow(running.MainWindowHandle);
            }
            App.Current.ExitApplication();
        }
    }
}
