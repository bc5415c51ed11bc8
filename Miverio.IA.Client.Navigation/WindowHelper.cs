/*
 * Brings a WPF window to the front: SetWindowToForeground restores it from minimized, then calls
 * user32 ShowWindow and SetForegroundWindow on its native handle before WPF's own Activate.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 窗口显示及前置（user32）
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// 按显示命令显示窗口（如 5 = SW_SHOW，9 = SW_RESTORE）
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// 将窗口置于前台
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 将WPF窗口还原（若最小化）并置于前台
        /// </summary>
        public static void SetWindowToForeground(Window window)
        {
            if (window == null) return;
            // ShowWindow with 5 displays the window in its current state and does not restore it,
            // so a minimized window is set to Normal first.
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            var handle = new WindowInteropHelper(window).Handle;
            // The handle is zero until the native window exists, for example before the window is
            // first shown; then only Activate is tried.
            if (handle != IntPtr.Zero)
            {
                ShowWindow(handle, 5);
                SetForegroundWindow(handle);
            }
            window.Activate();
        }
    }
}
