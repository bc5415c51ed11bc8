/*
 * Starts an executable through the shell in a normal visible window and blocks the calling thread
 * until the process exits or the timeout passes.
 */
using System.Diagnostics;

namespace Miverio.IA.Client.Common
{
    public class ProcessHelper
    {
        public static bool RunProcessInNewWindow(string exe, string argments = "", int timeout = -1)
        {
            ProcessStartInfo useExportInfo = new ProcessStartInfo();
            useExportInfo.FileName = exe;
            if (!string.IsNullOrEmpty(argments))
            {
                useExportInfo.Arguments = argments;
            }
            useExportInfo.WindowStyle = ProcessWindowStyle.Normal;
            useExportInfo.UseShellExecute = true;
            useExportInfo.CreateNoWindow = false;
            Process useExportProc = System.Diagnostics.Process.Start(useExportInfo);
            // The timeout is in milliseconds, and zero or a negative value waits with no limit.
            // The method returns true whether or not the process finished within the timeout.
            if (timeout > 0)
            {
                useExportProc.WaitForExit(timeout);
            }
            else
            {
                useExportProc.WaitForExit();
            }
            // Close releases the Process object's resources. It does not end a process that is
            // still running after the timeout.
            useExportProc.Close();
            return true;
        }
    }
}
