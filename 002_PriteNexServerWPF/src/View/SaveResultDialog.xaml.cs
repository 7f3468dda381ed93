/*
 * Shows a save result message with a success or failure icon, then runs the given callback in the
 * background once the window has loaded and closes itself when that callback finishes.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PriteNexServerWPF.View
{
    /// <summary>
    /// SaveResultDialog.xaml 的交互逻辑 (after 001 SaveResultDialog)
    /// </summary>
    public partial class SaveResultDialog
    {
        private string successIcon = "pack://application:,,,/PriteNexServerWPF;component/Resources/Img/icon_ok_green_big.png";
        private string failIcon = "pack://application:,,,/PriteNexServerWPF;component/Resources/Img/icon_error_big.png";

        private Action _Callback;
        public SaveResultDialog(Action callback, string titleMsg, bool isSuccess)
        {
            InitializeComponent();
            this.message.Content = titleMsg;
            // isSuccess chooses which pack URI is loaded into the icon: true gives the green
            // success image, false gives the error image.
            this.resultIcon.Source = isSuccess ?
                new BitmapImage(new Uri(successIcon)) : new BitmapImage(new Uri(failIcon));
            this._Callback = callback;
            this.Loaded += this.WaitingBox_Loaded;
        }

        private void WaitingBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _Callback.BeginInvoke(new AsyncCallback(this.OnComplate), null);
        }
        private void OnComplate(IAsyncResult ar)
        {
            // The completion callback runs off the UI thread, so Close is marshalled through the
            // Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Close();
            }));
        }
    }
}
