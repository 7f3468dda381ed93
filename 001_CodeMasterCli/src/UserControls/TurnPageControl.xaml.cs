/*
 * A WPF pager that shows previous and next buttons, a list of numbered page entries and a go-to
 * box. Changing PageIndexCur or PageCount runs one callback that resets button visibility,
 * rebuilds PackInfoPageList and then selects the entry for the current page. PageCount is treated
 * as the number of the last page throughout. The control never writes PageIndexCur itself. Every
 * navigation executes PageChangedCommand with the target page number, and the display changes only
 * once something outside sets PageIndexCur.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// TurnPageControl.xaml 的交互逻辑
    /// </summary>
    public partial class TurnPageControl : UserControl
    {
        /// <summary>
        /// Set by InitPageBtn to the PageInfo whose text matches the current page, so a bound list
        /// can highlight it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
                DependencyProperty.Register("SelectedItem", typeof(object),
                typeof(TurnPageControl));
        /// <summary>
        /// PageIndexCur and PageCount share the same change callback. Setting either to its
        /// current value rebuilds nothing.
        /// </summary>
        public static readonly DependencyProperty PageIndexCurProperty =
                DependencyProperty.Register("PageIndexCur", typeof(int),
                typeof(TurnPageControl), new PropertyMetadata(0,OnPropertyChanged,null));
        public static readonly DependencyProperty PageCountProperty =
                DependencyProperty.Register("PageCount", typeof(int),
                typeof(TurnPageControl), new PropertyMetadata(0,OnPropertyChanged,null));
        /// <summary>
        /// Stored for bindings only; nothing in this control reads it.
        /// </summary>
        public static readonly DependencyProperty AllNumProperty =
                DependencyProperty.Register("AllNum", typeof(int),
                typeof(TurnPageControl));

        /// <summary>
        /// Executed with the target page number, as an int, by the previous, next and go-to
        /// actions.
        /// </summary>
        public static readonly DependencyProperty PageChangedCommandProperty =
                DependencyProperty.Register("PageChangedCommand", typeof(ICommand),
                typeof(TurnPageControl));

        /// <summary>
        /// Any failure while rebuilding is logged and swallowed, leaving the buttons and list in
        /// whatever state they had reached.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                TurnPageControl mPageControl = d as TurnPageControl;
                if (null == mPageControl)
                {
                    return;
                }
                mPageControl.PageCountChanged();
            }
            catch (Exception e1)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e1);
            }
        }

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }
        public ICommand PageChangedCommand
        {
            get { return (ICommand)this.GetValue(PageChangedCommandProperty); }
            set { this.SetValue(PageChangedCommandProperty, value); }
        }
        /// <summary>
        /// 页面索引
        /// </summary>
        public int PageIndexCur
        {
            get
            {
                return (int)this.GetValue(PageIndexCurProperty);
            }
            set
            {
                this.SetValue(PageIndexCurProperty, value);
            }
        }
        /// <summary>
        /// 每页显示的数量
        /// </summary>
        public int PageCount
        {
            get
            {
                return (int)this.GetValue(PageCountProperty);
            }
            set
            {
                this.SetValue(PageCountProperty, value);
            }
        }
        /// <summary>
        /// 总数量
        /// </summary>
        public int AllNum
        {
            get
            {
                return (int)this.GetValue(AllNumProperty);
            }
            set
            {
                this.SetValue(AllNumProperty, value);
            }
        }

        /// <summary>
        /// Cleared and refilled in place rather than replaced, so bindings to PackInfoPageList keep
        /// the same collection and see each change.
        /// </summary>
        private ObservableCollection<PageInfo> _packInfoPageList = new ObservableCollection<PageInfo>();
        public ObservableCollection<PageInfo> PackInfoPageList { get { return _packInfoPageList; } }
        /// <summary>
        /// Gap marker shown between page ranges; entries with this text are disabled.
        /// </summary>
        private const string _defaultText = "...";
        public TurnPageControl()
        {
            InitializeComponent();
            textBoxGoto.KeyDown += textBoxGoto_KeyDown;
        }

        /// <summary>
        /// 清空跳转页输入框，用于刷新历史记录后重置
        /// </summary>
        public void Reset()
        {
            // Only the go-to text is cleared; the page list and buttons are left as they are.
            textBoxGoto.Text = string.Empty;
        }

        #region 翻页
        /// <summary>
        /// 页总数发生改变
        /// </summary>
        private void PageCountChanged()
        {
            // Button state is reset before the list is rebuilt; both steps read only PageIndexCur
            // and PageCount.
            ResetTurnBtnState();
            InitPageBtn();
        }
        /// <summary>
        /// 按钮状态重置
        /// </summary>
        private void ResetTurnBtnState()
        {
            // With one page the go-to bar is hidden, but both arrows stay visible and disabled;
            // with zero pages the arrows are hidden too.
            try
            {
                //总页数大于1则显示跳转栏
                if (PageCount > 1)
                {
                    stackPanelGoto.Visibility = Visibility.Visible;
                }
                else
                {
                    stackPanelGoto.Visibility = Visibility.Collapsed;
                }
                //如果为0页则清空按钮
                if (PageCount == 0)
                {
                    PreviousPage.Visibility = Visibility.Collapsed;
                    NextPage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (PreviousPage.Visibility != Visibility.Visible)
                    {
                        PreviousPage.Visibility = Visibility.Visible;
                    }
                    if (NextPage.Visibility != Visibility.Visible)
                    {
                        NextPage.Visibility = Visibility.Visible;
                    }
                    //当前页小于等于1，上一页按钮禁用
                    PreviousPage.IsEnabled = PageIndexCur > 1;
                    //当前页等于总页数，下一页按钮禁用
                    NextPage.IsEnabled = PageIndexCur < PageCount;
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }
        /// <summary>
        /// 初始化按钮列表
        /// </summary>
        private void InitPageBtn()
        {
            try
            {
                _packInfoPageList.Clear();
                // Up to seven pages are all listed; zero pages leaves the list empty.
                if (PageCount <= 7)
                {
                    for (int i = 1; i <= PageCount; i++)
                    {
                        _packInfoPageList.Add(InitPage(i.ToString()));
                    }
                }
                else
                {
                    // Middle case, when the current page is above 4 and more than 3 below the
                    // last. With 20 pages at page 10 the list is 1 2 ... 10 ... 19 20, showing the
                    // current page without neighbours.
                    if ((PageIndexCur + 3) < PageCount && (PageIndexCur - 3) > 1)
                    {
                        _packInfoPageList.Add(InitPage("1"));
                        _packInfoPageList.Add(InitPage("2"));
                        _packInfoPageList.Add(InitPage(_defaultText));
                        _packInfoPageList.Add(InitPage(PageIndexCur.ToString()));
                        _packInfoPageList.Add(InitPage(_defaultText));
                        _packInfoPageList.Add(InitPage((PageCount - 1).ToString()));
                        _packInfoPageList.Add(InitPage(PageCount.ToString()));
                    }
                    //如果当前页之后有足够多的页，则显示前5页和最后一页
                    else if ((PageIndexCur + 7) < PageCount)
                    {
                        // Reached only with the current page at 4 or below, because the first test
                        // failed; 20 pages at page 2 gives 1 2 3 4 5 ... 20.
                        for (int i = 1; i <= 5; i++)
                        {
                            _packInfoPageList.Add(InitPage(i.ToString()));
                        }
                        _packInfoPageList.Add(InitPage(_defaultText));
                        _packInfoPageList.Add(InitPage(PageCount.ToString()));
                    }
                    //如果当前页接近最后一页，则显示第一页和最后5页
                    else if ((PageIndexCur + 7 - 3) >= PageCount)
                    {
                        // Taken once the current page is within 4 of the last: 20 pages at page 17
                        // gives 1 ... 16 17 18 19 20.
                        _packInfoPageList.Add(InitPage("1"));
                        _packInfoPageList.Add(InitPage(_defaultText));
                        // The loop starts at PageCount - 4, so exactly five trailing pages are
                        // listed.
                        for (int i = PageCount - 5 + 1; i <= PageCount; i++)
                        {
                            _packInfoPageList.Add(InitPage(i.ToString()));
                        }
                    }
                    else
                    {
                        // Remaining case, e.g. 9 pages at page 3 gives 1 2 3 4 5 ... 9, starting
                        // at page 1.
                        for (int i = 1; i <= 5; i++)
                        {
                            _packInfoPageList.Add(InitPage(i.ToString()));
                        }
                        _packInfoPageList.Add(InitPage(_defaultText));
                        _packInfoPageList.Add(InitPage(PageCount.ToString()));
                    }
                }


                // If no entry matches, as when PageIndexCur is 0, SelectedItem keeps its previous
                // value.
                foreach (PageInfo item in _packInfoPageList)
                {
                    if (PageIndexCur.ToString() == item.Text)
                    {
                        SelectedItem = item;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }
        /// <summary>
        /// 创建一个分页实体
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private PageInfo InitPage(string text)
        {
            // Only the "..." marker is disabled, so every numbered entry can be clicked.
            return new PageInfo { Text = text, IsEnabled = !text.Equals(_defaultText) };
        }
        /// <summary>
        /// 上一页按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PageChangedCommand != null)
                {
                    // The target stays at or above 1 because ResetTurnBtnState disables this
                    // button while PageIndexCur is 1 or less.
                    PageChangedCommand.Execute(PageIndexCur - 1);
                }
            }
            catch (Exception exception)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exception);
            }
        }
        /// <summary>
        /// 下一页按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PageChangedCommand != null)
                {
                    // Likewise, this button is disabled once PageIndexCur reaches PageCount.
                    PageChangedCommand.Execute(PageIndexCur + 1);
                }
            }
            catch (Exception exception)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exception);
            }
        }

        private void textBoxGoto_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Return triggers navigation, and only when a command is bound.
                if (e.Key == Key.Return)
                {
                    if (PageChangedCommand != null)
                    {
                        int page;
                        // Empty text, or a number too large for an int, becomes page 1, and a
                        // value above PageCount becomes PageCount, so 50 with 12 pages goes to 12.
                        // In both cases the box is rewritten to the page actually used.
                        if (!int.TryParse(textBoxGoto.Text, out page))
                        {
                            page = 1;
                            ResetGotoNum(textBoxGoto, page);
                        }
                        if (page > PageCount)
                        {
                            page = PageCount;
                            ResetGotoNum(textBoxGoto, page);
                        }
                        PageChangedCommand.Execute(page);
                    }
                }
            }
            catch (Exception exception)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exception);
            }
        }

        private void ResetGotoNum(TextBox tb, int num)
        {
            tb.Text = num.ToString();
            //重设文本光标位置避免光标在结尾处
            tb.SelectionStart = tb.Text.Length;
        }

        private void textBoxGoto_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text that contains a non-digit is marked handled, so it never reaches the
            // box.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion
    }
    /// <summary>
    /// Plain data for one page entry, whose Text is a page number or the gap marker. It raises no
    /// change notification, so entries are replaced by rebuilding the list rather than edited.
    /// </summary>
    public class PageInfo
    {
        public string Text
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
    }
}
