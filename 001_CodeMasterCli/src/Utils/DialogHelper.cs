/*
 * Keeps one static main window, set through SetMainWindow. It uses that window as the default
 * owner when showing other windows, so dialogs stay tied to it. Every method logs exceptions
 * instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 对话框帮助类
    /// 作用：当对话框显示的时候，窗口可能跑到主窗口底下
    ///       通过DialogHelper管理主窗口，实现当对话框弹窗时，主窗口始终置顶
    /// </summary>
    public class DialogHelper
    {
        public static Window MainWindow
        {
            get { return m_pMainWindow; }
        }

        private static Window m_pMainWindow = null;

        /// <summary>
        /// 对话框帮助类
        /// </summary>
        /// <param name="win">显示窗口</param>
        public static void ShowDialog(Window win)
        {
            try
            {
                // If SetMainWindow has not been called, Owner is null and the dialog is unowned.
                // Setting an Owner that has never been shown throws, which is logged, and the
                // dialog does not open.
                win.Owner = m_pMainWindow;
                win.ShowInTaskbar = false;		//在任务栏中是否显示
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 对话框帮助类
        /// </summary>
        /// <param name="win">需要显示的窗体</param>
        /// <param name="baseWin">源窗体</param>
        public static void ShowDialog(Window win, Window baseWin)
        {
            try
            {
                // baseWin takes priority over the stored main window when choosing the owner.
                Window originalWin = null;
                if (baseWin != null)
                {
                    originalWin = baseWin;
                }
                else
                {
                    originalWin = m_pMainWindow;
                }
                win.Owner = originalWin;
                win.ShowInTaskbar = false;
                win.ShowDialog();
                // ShowDialog blocks until the dialog closes. Only after that are
                // SwitchToThisWindow and the owner's Activate and Focus run, so focus goes back to
                // the owner.
                IntPtr winHandle = new WindowInteropHelper(win).Handle;
                User32Utils.SwitchToThisWindow(winHandle, true);

                if (originalWin != null)
                {
                    originalWin.Activate();
                    originalWin.Focus();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="win"></param>
        /// <param name="baseWin"></param>
        public static void Show(Window win, Window baseWin = null)
        {
            try
            {
                Window originalWin = null;
                if (baseWin != null)
                {
                    originalWin = baseWin;
                }
                else
                {
                    originalWin = m_pMainWindow;
                }
                win.Owner = originalWin;
                // Show returns immediately. The new window is switched to first, and then the
                // owner is activated and focused in the same call.
                win.Show();
                IntPtr winHandle = new WindowInteropHelper(win).Handle;
                User32Utils.SwitchToThisWindow(winHandle, true);

                if (originalWin != null)
                {
                    originalWin.Activate();
                    originalWin.Focus();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 设置主窗体
        /// </summary>
        /// <param name="win"></param>
        public static void SetMainWindow(Window win)
        {
            try
            {
                // Keeps the reference for later calls. Nothing here checks for null, and passing
                // null clears the default owner.
                m_pMainWindow = win;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
