/*
 * Declares the user32 keybd_event import and its two flag values; callers combine the flags into
 * dwFlags to send a key press or a key release.
 */
using System;
using System.Runtime.InteropServices;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Windows 键盘输入接口 (user32).
    /// </summary>
    public static class Win32
    {
        public enum KeyEventType
        {
            KEYEVENTF_EXTENDEDKEY = 0x0001,
            KEYEVENTF_KEYUP = 0x0002
        }

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
    }
}
