// Stand-in for the maker's toolkit control ComboBoxEx: a ComboBox with the toolkit's look, which is not rebuilt.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class ComboBoxEx : ComboBox
    {
    }
}
