// Stand-in for the maker's toolkit control ButtonEx: a Button with icons for its normal, hover and pressed states.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class ButtonEx : Button
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(ButtonEx));
        public static readonly DependencyProperty HoverIconProperty = DependencyProperty.Register(nameof(HoverIcon), typeof(ImageSource), typeof(ButtonEx));
        public static readonly DependencyProperty PressedIconProperty = DependencyProperty.Register(nameof(PressedIcon), typeof(ImageSource), typeof(ButtonEx));

        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource HoverIcon { get => (ImageSource)GetValue(HoverIconProperty); set => SetValue(HoverIconProperty, value); }
        public ImageSource PressedIcon { get => (ImageSource)GetValue(PressedIconProperty); set => SetValue(PressedIconProperty, value); }
    }
}
