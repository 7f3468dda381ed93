// Stand-in for the maker's toolkit control TextBoxIP: an IP address box whose Text is the dotted address.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class TextBoxIP : TextBox
    {
    }
}
