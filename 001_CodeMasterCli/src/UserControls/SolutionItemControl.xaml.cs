/*
 * Shows one selectable solution tile fed by the ItemSource object: assigning ItemSource splits its
 * name into centered text lines inside stackPanelName and appends a localized caption below them.
 * The mouse handlers restyle the tile by writing brush and font values onto ItemSource itself
 * rather than onto the control's elements. They report hover and selection to the owner through
 * the ChangeDescription and SelectSolution delegate fields. Hovering raises ChangeDescription with
 * true, and leaving raises it with false and empty strings, so the owner can show and hide a
 * description. Exceptions in every handler are logged instead of escaping.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.Show;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for SolutionItemControl.xaml
    /// </summary>
    public partial class SolutionItemControl : UserControl
    {
        /// <summary>
        /// Called with true, the combined title and the item description on hover, and with false
        /// and empty strings on leave.
        /// </summary>
        public delegate void ChangeDescriptionEvent(bool showFlag, string solName, string solDesc);
        public delegate void SelectSolutionEvent(string solName);

        /// <summary>
        /// These are public delegate fields rather than events; when one is null, its notification
        /// is skipped.
        /// </summary>
        public ChangeDescriptionEvent ChangeDescription;
        public SelectSolutionEvent SelectSolution;

        public SolutionItemShow ItemSource
        {
            get { return (SolutionItemShow)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }
        /// <summary>
        /// The metadata registers SourceChanged, so the tile is rebuilt only when a different
        /// ItemSource object is assigned; changing properties inside the same object does not run
        /// it.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(SolutionItemShow), typeof(SolutionItemControl), new PropertyMetadata(null, new PropertyChangedCallback(SourceChanged)));

        public static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                SolutionItemControl uc = d as SolutionItemControl;
                // A null item or an empty name returns before the panel is cleared, so lines built
                // for an earlier item stay visible.
                if (uc == null || uc.ItemSource == null || string.IsNullOrEmpty(uc.ItemSource.Name))
                    return;

                if (uc.stackPanelName != null && uc.stackPanelName.Children != null)
                {
                    uc.stackPanelName.Children.Clear();
                }
                string temp = uc.ItemSource.Name;
                // The verbatim separator is the four characters backslash, r, backslash, n, not a
                // real line break. A name written as Web\r\nService yields two TextBlocks, "Web"
                // and "Service", and RemoveEmptyEntries drops the empty pieces left by a leading,
                // trailing or doubled separator.
                string[] sArray = temp.Split(new string[] { @"\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string content in sArray)
                {
                    TextBlock control = new TextBlock();
                    control.Margin = new Thickness(5);
                    control.TextWrapping = TextWrapping.Wrap;
                    control.TextAlignment = TextAlignment.Center;
                    control.Text = content;

                    if (uc.stackPanelName != null && uc.stackPanelName.Children != null)
                    {
                        uc.stackPanelName.Children.Add(control);
                    }
                }

                // The caption is added only when the resource exists and its text is non-empty.
                object tempStr = SingleInstance<LanguageResources>.GetInstance().GetResource("startWindowSol");
                if (tempStr != null && !string.IsNullOrEmpty(tempStr.ToString()))
                {
                    TextBlock tb = new TextBlock();
                    tb.Text = tempStr.ToString();
                    if (uc.stackPanelName != null && uc.stackPanelName.Children != null)
                    {
                        uc.stackPanelName.Children.Add(tb);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public SolutionItemControl()
        {
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (ItemSource == null)
                    return;

                if (ChangeDescription != null)
                {
                    // The same literal separator is replaced by a space, so the example name
                    // becomes "Web Service" followed by the startWindowSolDesc resource text.
                    string temp = string.Format("{0}{1}", ItemSource.Name.Replace(@"\r\n", " "), SingleInstance<LanguageResources>.GetInstance().GetResourceStr("startWindowSolDesc"));
                    ChangeDescription(true, temp, ItemSource.Description);
                }

                // Hover styling applies only to an item that is enabled and not selected, so a
                // selected item keeps its own look.
                if (!ItemSource.IsSelected && ItemSource.IsEnabled)
                {
                    Uri ri = new Uri("pack://application:,,,../Resources/Img/icon_popup_rectangle_hover.png", UriKind.RelativeOrAbsolute);
                    BitmapImage bitmap = new BitmapImage(ri);
                    ItemSource.BorderBack = new ImageBrush(bitmap);
                    ItemSource.BorderBrush = Brushes.Transparent;
                    ItemSource.TextWeight = FontWeights.Bold;
                    var converter = new BrushConverter();
                    ItemSource.TextBrush = (Brush)converter.ConvertFrom("#FFFFFFFF");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (ItemSource == null)
                    return;

                if (ChangeDescription != null)
                {
                    ChangeDescription(false, "", "");
                }

                // Unlike MouseEnter, this check ignores IsEnabled, so a disabled, unselected item
                // is also reset to a transparent background, a translucent border, normal weight
                // and grey text.
                if (!ItemSource.IsSelected)
                {
                    ItemSource.BorderBack = Brushes.Transparent;
                    var converter = new BrushConverter();
                    ItemSource.BorderBrush = (Brush)converter.ConvertFrom("#65A3B0C5");
                    ItemSource.TextWeight = FontWeights.Normal;
                    ItemSource.TextBrush = (Brush)new BrushConverter().ConvertFrom("#FF9CA6AE");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ItemSource == null)
                    return;

                // Pressing only shows the click image; the selection is reported when the button
                // is released.
                if (!ItemSource.IsSelected)
                {
                    Uri ri = new Uri("pack://application:,,,../Resources/Img/icon_popup_rectangle_click.png", UriKind.RelativeOrAbsolute);
                    BitmapImage bitmap = new BitmapImage(ri);
                    ItemSource.BorderBack = new ImageBrush(bitmap);

                    ItemSource.BorderBrush = Brushes.Transparent;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The owner receives NameOriginal, not the Name that was split for display.
                if (SelectSolution != null && ItemSource != null)
                    SelectSolution(ItemSource.NameOriginal);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
