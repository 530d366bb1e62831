using System;
using System.Runtime.InteropServices;

namespace CalreTra.TcDriveManagerUI.Helper
{
    /// <summary>
    /// The window functions of user32 that the run motor page uses for its function keys: system-wide hot keys
    /// (WM_HOTKEY to the window) and the mouse capture that keeps the key-up with the window while a key is held.
    /// </summary>
    public static class HotKeyHelper
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll", EntryPoint = "SetCapture")]
        private static extern IntPtr SetCapture(IntPtr hWnd);

        /// <summary>Captures the mouse for the window; returns the window that held it before.</summary>
        public static IntPtr SetCapture(long hWnd)
        {
            return SetCapture(new IntPtr(hWnd));
        }
    }
}
