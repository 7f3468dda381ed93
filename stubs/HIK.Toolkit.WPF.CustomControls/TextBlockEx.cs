// Stand-in for the maker's toolkit control TextBlockEx: a TextBlock with the toolkit's look, which is not rebuilt.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class TextBlockEx : TextBlock
    {
    }
}
