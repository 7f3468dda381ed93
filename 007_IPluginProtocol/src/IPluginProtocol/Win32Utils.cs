/*
 * Declares user32 entry points for reparenting, measuring, moving and restyling native windows,
 * plus a helper that strips a window's title bar and resizable frame.
 */
using System;
using System.Runtime.InteropServices;

namespace IPluginProtocol
{
    /// <summary>
    /// Sequential layout keeps the four ints in RECT order, so GetWindowRect fills them by
    /// reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LPRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// user32 calls the plug-ins use to embed their windows into the host's window handles.
    /// </summary>
    public static class Win32Utils
    {
        /// <summary>
        /// GWL_STYLE is the GetWindowLong/SetWindowLong index of the style bits; the two WS_ values
        /// are the style flags cleared together.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref LPRect lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// 去掉窗口标题栏和边框
        /// </summary>
        public static void SetWindowNoBorder(IntPtr hWnd)
        {
            // The style is read, masked and written back, so every other style bit is kept and
            // only the caption and thick frame are removed.
            int style = GetWindowLong(hWnd, GWL_STYLE);
            SetWindowLong(hWnd, GWL_STYLE, style & ~WS_CAPTION & ~WS_THICKFRAME);
        }
    }
}
