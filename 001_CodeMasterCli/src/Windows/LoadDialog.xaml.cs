/*
 * A progress dialog whose status text can be updated from any thread; the constructor puts
 * keyboard focus on a named element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace CodeMasterCli.Windows
{
    /// <summary>
    /// LoadDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LoadDialog : Window
    {
        public LoadDialog()
        {
            InitializeComponent();
            this.tbFocus.Focus();
        }
        public void SetProgressText(string desc)
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so the label
            // changes later and background workers may call this.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                message.Content = desc;
            }), null);
        }

        public void SetForeGround(string strForeGround)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
               
            }), null);
        }

        public void CloseDialog()
        {
            Close();
        }
     
    }
}
