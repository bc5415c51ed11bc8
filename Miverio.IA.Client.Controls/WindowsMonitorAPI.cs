/*
 * Compares WPF's primary screen height with a height read from the screen device context, and
 * returns their ratio as a scaling factor. The device value is read through GetDC, GetDeviceCaps
 * and ReleaseDC, and is cached after the first nonzero read.
 */
using System;
using System.Runtime.InteropServices;

namespace Miverio.IA.Client.Controls
{
    public static class WindowsMonitorAPI
    {
        const string User32 = "user32.dll";
        const string Gdi32 = "gdi32.dll";

        [DllImport(Gdi32)]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport(User32)]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport(User32)]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// 逻辑值，与显示缩放率有关
        /// </summary>
        /// <returns></returns>
        static double GetLogicalHeight()
        {
            return System.Windows.SystemParameters.PrimaryScreenHeight;
        }

        static double logicalHeight = 0;
        /// <summary>
        /// 实际值，与显示缩放率无关
        /// </summary>
        /// <returns></returns>
        public static double GetActualHeight()
        {
            // A read of 0 is not cached, so a failed query is retried on the next call.
            if (logicalHeight <= 0)
            {
                // GetDC with a zero handle returns the DC for the whole screen. It must be
                // released with ReleaseDC right after the query.
                IntPtr hdc = GetDC(IntPtr.Zero);
                logicalHeight = GetDeviceCaps(hdc, 10);
                ReleaseDC(IntPtr.Zero, hdc);
            }
            return logicalHeight;
        }

        /// <summary>
        /// 获取高度的缩放比
        /// </summary>
        /// <returns></returns>
        public static double GetScalingRatio()
        {
            var logical = GetLogicalHeight(); var actual = GetActualHeight();
            // Example: a WPF height of 720 and a device height of 1080 give 0.667. If either value
            // is 0 or less, the ratio falls back to 1 to avoid dividing by zero.
            if (logical > 0 && actual > 0)
                return logical / actual;
            else
                return 1;
        }
    }
}
