/*
 * Shows a message with a percentage bar that callers fill in as work goes on. SetTotal must come
 * first to fix the scale. After that, RefreshProgress (counting up) or RefreshProgressBack
 * (counting down) turns a count into a whole percent and posts the text and bar width to the UI
 * dispatcher. Both methods share _percent, so a repeated value is not redrawn. The close button
 * raises ProgressClosed before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow
    {
        private int _total;
        /// <summary>
        /// Count per one percent, so a total of 500 gives 5.0.
        /// </summary>
        private double _step;
        /// <summary>
        /// Last percent drawn, shared by both refresh methods so that an unchanged value is
        /// skipped.
        /// </summary>
        private int _percent;
        public delegate void ProgressClosedEventHandler();

        /// <summary>
        /// Invoked by the close button before Close, when a handler is set.
        /// </summary>
        public ProgressClosedEventHandler ProgressClosed;

        public ProgressWindow(string msg)
        {
            InitializeComponent();
            textBlockMsg.Text = msg;
        }
        //当前窗口的最大值
        public void SetTotal(int total)
        {
            _total = total;
            // Example: 250 gives 2.5; a total of 0 or less gives a step under 0.001, so both
            // refresh methods then do nothing.
            _step = total / 100.0;
        }




        //由0开始到总数total 的进度条 如果当前值小于0，重新转为正数
        public void RefreshProgress(int current)
        {
            try
            {
                if (current < 0)
                {
                    // A negative count is treated as its positive value, so -40 counts as 40.
                    current = Math.Abs(current);
                }
                // Also stops refreshes made before SetTotal, while _step is still 0, which avoids
                // dividing by zero.
                if (_step < 0.001)
                {
                    return;
                }
                var per = current/_step;
                // Example: current 137 with step 2.5 gives 54.8, which rounds to 55.
                var percent = Convert.ToInt32(per);
                // Values over 100 are dropped and the bar keeps its last width.
                if (percent == _percent || percent > 100)
                {
                    return;
                }
                _percent = percent;
                var percentText = percent.ToString() + "%";
                // BeginInvoke lets a worker thread call this method; the UI update runs later on
                // the dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlockPercent.Text = percentText;
                    // Each percent is 1.90 units wide, so 100% fills 190.
                    rectangleDone.Width = 1.90 * _percent;
                }));

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// 倒计时 逆向进度
        /// </summary>
        public void RefreshProgressBack(int current)
        {
            try
            {
                if (_step < 0.001)
                {
                    return;
                }
                // Counts down: with total 200, step 2 and current 50, the result is 150 / 2 = 75%.
                var per = (_total - current) / _step;
                var percent = Convert.ToInt32(per);
                if (percent == _percent || percent > 100)
                {
                    return;
                }
                _percent = percent;
                var percentText = percent.ToString() + "%";
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlockPercent.Text = percentText;
                    rectangleDone.Width = 1.90 * _percent;
                }));

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
        private void closeBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ProgressClosed != null)
            {
                ProgressClosed.Invoke();
            }
            Close();
        }
    }
}
