using System;
using System.Runtime.InteropServices;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// user32.dll entry points used by the client.
    /// </summary>
    public class User32Utils
    {
        /// <summary>
        /// Brings the window to the foreground; fAltTab true restores a minimised window as Alt+Tab
        /// does.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Queues the message to the window's thread and returns without waiting.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
