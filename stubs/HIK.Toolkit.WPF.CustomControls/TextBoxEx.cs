// Stand-in for the maker's toolkit control TextBoxEx: a TextBox with the toolkit's look, which is not rebuilt.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class TextBoxEx : TextBox
    {
    }
}
