/*
 * Holds the display data of one solution in a selection list: its names, description, enabled flag
 * and four look properties (background, border, text weight and text colour). Each look property
 * stores its value and calls ModelBase's RaisePropertyChanged, so bound controls restyle. Within
 * this class, IsSelected is the only member that sets them, and it switches all four to the
 * pressed look.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Model.Show
{
    /// <summary>
    /// 方案选择项显示数据. Starts in the normal look; a selected item takes the pressed look, which
    /// SolutionItemControl then leaves alone on hover.
    /// </summary>
    public class SolutionItemShow : ModelBase
    {
        /// <summary>
        /// 显示名称 (translated), 原始名称 (the solution name sent to the core) and 描述.
        /// </summary>
        public string Name { get; set; }
        public string NameOriginal { get; set; }
        public string Description { get; set; }

        public bool IsEnabled { get; set; } = true;

        private bool _isSelected;
        /// <summary>
        /// Only a true value changes the look. A false value stores the flag and leaves the four
        /// look properties as they were.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (value)
                {
                    // A new BitmapImage is built from the pack URI on every true set, so the
                    // pressed background comes from the application's resource image.
                    BorderBack = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,../Resources/Img/icon_popup_rectangle_click.png", UriKind.RelativeOrAbsolute)));
                    BorderBrush = Brushes.Transparent;
                    TextWeight = FontWeights.Bold;
                    TextBrush = Brushes.White;
                }
            }
        }

        private Brush _borderBack = Brushes.Transparent;
        public Brush BorderBack
        {
            get { return _borderBack; }
            set { _borderBack = value; RaisePropertyChanged("BorderBack"); }
        }

        /// <summary>
        /// The initial border and text colours are parsed from hex colour strings by
        /// BrushConverter, once for each new item.
        /// </summary>
        private Brush _borderBrush = (Brush)new BrushConverter().ConvertFrom("#65A3B0C5");
        public Brush BorderBrush
        {
            get { return _borderBrush; }
            set { _borderBrush = value; RaisePropertyChanged("BorderBrush"); }
        }

        private FontWeight _textWeight = FontWeights.Normal;
        public FontWeight TextWeight
        {
            get { return _textWeight; }
            set { _textWeight = value; RaisePropertyChanged("TextWeight"); }
        }

        private Brush _textBrush = (Brush)new BrushConverter().ConvertFrom("#FF9CA6AE");
        public Brush TextBrush
        {
            get { return _textBrush; }
            set { _textBrush = value; RaisePropertyChanged("TextBrush"); }
        }
    }
}
