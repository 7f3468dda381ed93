/*
 * Lets the user pick a time as an "H:M" string through a popup with hour and minute list boxes.
 * Opening the popup parses Time into the _hour and _minute fields and selects the matching list
 * indexes. Selection handlers rewrite those fields and the preview box txtTime. The confirm button
 * copies txtTime back into Time. On losing focus, an out-of-range or malformed Time is reset to
 * "12:00".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for TimeSelectedControl.xaml
    /// </summary>
    public partial class TimeSelectedControl : UserControl
    {
        #region InputTime

        /// <summary>
        /// 输入时间值
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register("Time", typeof(string), typeof(TimeSelectedControl),
                                        new PropertyMetadata(""));

        /// <summary>
        /// 输入时间值
        /// </summary>
        public string Time
        {
            get { return (string)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        #endregion

        /// <summary>
        /// 小时
        /// </summary>
        private string _hour = "12";

        /// <summary>
        /// 分钟
        /// </summary>
        private string _minute = "00";

        public TimeSelectedControl()
        {
            InitializeComponent();
        }

        private void timeSelectedBtn_Click(object sender, RoutedEventArgs e)
        {
            // A Time without exactly one colon (for example the default "") keeps the previous
            // _hour and _minute, which start as 12 and 00.
            string[] tm = new string[0];
            tm = Time.Split(':');
            if (tm.Length == 2)
            {
                _hour = tm[0];
                _minute = tm[1];
            }

            // The text is used directly as a list index, so "09" selects index 9. Non-numeric text
            // such as "ab" makes Convert.ToInt32 throw. Setting the index can fire the selection
            // handlers, which overwrite the fields with the item's content.
            hourListBox.SelectedIndex = Convert.ToInt32(_hour);
            minuteListBox.SelectedIndex = Convert.ToInt32(_minute);

            txtTime.Text = _hour + ":" + _minute;

            // When the popup is already open, it is closed and reopened rather than left as is.
            if (popTimer.IsOpen)
            {
                popTimer.IsOpen = false;
                popTimer.IsOpen = true;
            }
            else
            {
                popTimer.IsOpen = true;
            }   
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonEx_Click(object sender, RoutedEventArgs e)
        {
            // Time changes only here; list selections alone only update txtTime.
            popTimer.IsOpen = false;
            Time = txtTime.Text;
        }

        private void RefrushTime()
        {
            txtTime.Text = _hour + ":" + _minute;
        }

        /// <summary>
        /// 小时选择框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both handlers skip null selections or items without content, so clearing a selection
            // leaves the last hour or minute in place.
            ListBoxItem hItem = hourListBox.SelectedItem as ListBoxItem;

            if (hItem != null && hItem.Content != null)
            {
                _hour = hItem.Content.ToString();
                RefrushTime();
            }
        }
        /// <summary>
        /// 分钟选择框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void minuteListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem minuteItem = minuteListBox.SelectedItem as ListBoxItem;

            if (minuteItem != null && minuteItem.Content != null)
            {
                _minute = minuteItem.Content.ToString();
                RefrushTime();
            }

        }

        /// <summary>
        /// Validates the committed Time property, not the preview text.
        /// </summary>
        private void txtOutTime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!CheckValue(Time))
            {
                Time = "12:00";
            }
        }

        /// <summary>
        /// 检查输入时间格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool CheckValue(string time)
        {
            string[] tm = new string[0];
            tm = time.Split(':');
            string hour = "";
            string minute = "";
            if (tm.Length == 2)
            {
                hour = tm[0];
                minute = tm[1];
            }
            // These initial values are always overwritten by TryParse; they do not act as
            // fallbacks.
            int ih = 12;
            int im = 0;
            if (!int.TryParse(hour, out ih) || !int.TryParse(minute,out im))
            {
                return false;
            }

            if (ih > 23 || ih < 0 || im > 59 || im < 0)
            {
                return false;
            }
            return true;
        }
    }
}
