/*
 * Opens Notepad and puts the given text into its edit area by sending WM_SETTEXT to the window's
 * "Edit" child through the user32 SendMessage and FindWindowEx imports. Any failure is passed to
 * CatchAndLog instead of reaching the caller.
 */
namespace RelationshipDepict.Import
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Miverio.IA.Client.Windows;

    public class NotePadHelper
    {
        public const uint WM_SETTEXT = 0x000C;
        [DllImport("User32.DLL")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, string IParam);
        [DllImport("User32.DLL")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string IpszClass, string IpszWindow);

        public static void OpenNotePadWithText(string text)
        {
            try
            {
                var p = default(Process);
                try
                {
                    p = new Process();
                    p.StartInfo.FileName = "notepad.exe";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.Start();
                }
                catch (Exception)
                {
                    // If the start fails, p is set to null and the text step is skipped without
                    // any report.
                    p = null;
                }

                if (p != null)
                {
                    // Process caches MainWindowHandle, so Refresh runs on each pass. The loop has
                    // no wait or limit and spins until Notepad creates its window.
                    while (p.MainWindowHandle == IntPtr.Zero)
                    {
                        p.Refresh();
                    }
                    // Sends the text to the first child window of class "Edit", replacing whatever
                    // it holds.
                    SendMessage(FindWindowEx(p.MainWindowHandle, IntPtr.Zero, "Edit", null),
                        WM_SETTEXT, 0, text);
                }
            }
            catch (Exception ex)
            {
                ex.CatchAndLog();
            }

        }

    }
}
