/*
 * Wraps a single check box whose content can be read and set through CheckBoxContent; its Checked
 * handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;


namespace CodeMasterCli.UserControls
{
    public partial class CameraTypeControl : UserControl
    {
        public object CheckBoxContent
        {
            get
            {
                return this.checkBox.Content;
            }
            set
            {
                this.checkBox.Content = value;
            }
        }

        public CameraTypeControl()
        {
            InitializeComponent();
        }

        public void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
