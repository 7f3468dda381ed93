/*
 * Asks the user whether to exit or minimize, closing itself before running whichever
 * caller-supplied callback matches the pressed button; the plain close button dismisses it with no
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace CodeMasterCli.Windows
{
    public partial class CloseConfirmWindow : Window
    {
        private Action ExitAction;
        private Action MinimizeAction;
        public CloseConfirmWindow(Action exitAction, Action minimizeAction)
        {
            InitializeComponent();
            ExitAction = exitAction;
            MinimizeAction = minimizeAction;


        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            // The window has already been closed at this point, so the callback runs after
            // dismissal; a null callback just leaves the dialog dismissed.
            if (ExitAction != null)
            {
                ExitAction();
            }
            
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            if (MinimizeAction != null)
            {
                MinimizeAction();
            }
        }
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove requires the left button to be down, hence the check; holding it anywhere
            // on the window moves it.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            
        }
    }
}
