// Stand-in for the maker's toolkit control SwitchEx: an on/off ToggleButton with the toolkit's look, which is not rebuilt.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class SwitchEx : System.Windows.Controls.Primitives.ToggleButton
    {
    }
}
