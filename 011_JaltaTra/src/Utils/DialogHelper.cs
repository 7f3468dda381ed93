/*
 * Shows a window modally on top of a given source window and hands focus back to the source once
 * the dialog closes.
 */
using System;
using System.Windows;

namespace JaltaTra.Utils
{
    /// <summary>
    /// 对话框帮助类
    /// 作用：当对话框显示的时候，窗口可能跑到主窗口底下
    ///       对话框以源窗体为Owner显示，关闭后源窗体重新激活
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// 对话框帮助类
        /// </summary>
        /// <param name="win">需要显示的窗体</param>
        /// <param name="baseWin">源窗体</param>
        public static void ShowDialog(this Window win, Window baseWin)
        {
            try
            {
                win.Owner = baseWin;
                win.ShowInTaskbar = false;
                // This calls the parameterless Window.ShowDialog, not this extension, so there is
                // no recursion; it blocks until win closes, and its result is dropped.
                win.ShowDialog();

                if (baseWin != null)
                {
                    baseWin.Activate();
                    baseWin.Focus();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
