/*
 * Lets the user browse stored package records as a paged, filtered table, export them to CSV and
 * send them again to the output path. The filter fields of the bound HistoryWindowModel become a
 * WHERE clause in _sqlWhere. Query, export and re-upload all reuse that clause, and each sends its
 * SQL as JSON through GetData to an external component. Background threads or tasks do the
 * component calls. Results, progress and dialogs go back to the UI thread through the dispatcher.
 * Three data grids (left, main, right) show one table, and their scroll viewers copy each other's
 * vertical offset so the rows stay lined up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CodeMasterCli.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Model.DataBase;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Win32;
using CodeMasterCli.Model;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ResourcesManger;
using System.Data;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// HistoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryWindow : Window
    {
        //每页大小
        private const int pageNum = 20;
        //动态按钮
        private int m_nbuttonNum;
        /// <summary>
        /// Scroll viewer inside the main grid HistoryDataGrid. It is looked up in Window_Loaded and
        /// stays null until then.
        /// </summary>
        private ScrollViewer sv1;
        /// <summary>
        /// Scroll viewer of HistoryDataGridRight, which holds the operation buttons. It is looked
        /// up only when m_nbuttonNum is non-zero, so every use of it checks that count first.
        /// </summary>
        private ScrollViewer sv2;
        /// <summary>
        /// Scroll viewer of HistoryDataGridLeft. It follows the other two viewers' vertical offset.
        /// </summary>
        private ScrollViewer sv3;
        //是否关闭重传
        private Boolean m_bAutoReuploadExit = false;
        //重传窗口
        private ProgressWindow m_winProgress;
        //等待导出结果窗口
        private ProcessingWindow _winProcessing;
        //是否取消导出
        private bool _flagCancelExport = false;

        /// <summary>
        /// Exposes the same HistoryWindowModel instance that the constructor sets as the window's
        /// DataContext.
        /// </summary>
        public CodeMasterCli.Model.DataBase.HistoryWindowModel Model
        {
            // Returns the field itself, so changes made through this property show in the bound
            // controls.
            get { return _model; }
        }

        /// <summary>
        /// Paging command bound by controlTurnPage, which Init points at this window. Init assigns
        /// it before that binding is made, and it wraps Page_Changed.
        /// </summary>
        public CodeMasterCli.Utils.DelegateCommand PageChangedCmd { get; set; }
        //查询条件
        private CodeMasterCli.Model.DataBase.QueryCondition _queryCondition
            = new CodeMasterCli.Model.DataBase.QueryCondition();
        //数据绑定
        private CodeMasterCli.Model.DataBase.HistoryWindowModel _model
            = new CodeMasterCli.Model.DataBase.HistoryWindowModel();
        //查询条件
        private string _sqlSelectColumns = "";
        /// <summary>
        /// WHERE clause rebuilt by InitSqlWhereCondition. QueryData, the export and the manual
        /// re-upload all read it. A changed filter takes effect only after InitSqlWhereCondition
        /// has run again.
        /// </summary>
        private string _sqlWhere = "";
        //字符连接符
        private string _splitSign = "";

        /// <summary>
        /// splitSign replaces the "\r\n" line breaks between codes when a record is sent again. The
        /// three config objects decide which columns are selected and shown.
        /// </summary>
        public HistoryWindow(CommonConfig commonConfig, string splitSign,
            ImageEnableConfig imageConfig, bool showWeight, bool showVolume)
        {
            //初始化
            InitializeComponent();

            //输出结果分隔符
            _splitSign = splitSign;

            //历史记录配置
            Init(commonConfig, imageConfig, showWeight, showVolume);

            //dateTimePicker相关配置
            MinTimeDatePicker.DisplayDateEnd = System.DateTime.Now;
            // Dates after today cannot be picked in either date picker.
            MaxTimeDatePicker.DisplayDateEnd = System.DateTime.Now;

            //数据绑定配置: after Init, because the Out* and image settings raise no change
            //notification, and after DisplayDateEnd, which the bound dates must not pass
            this.DataContext = _model;
        }

        /// <summary>
        /// Runs a fresh search using the filter values currently typed in.
        /// </summary>
        private void queryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The WHERE clause must be rebuilt before QueryData, because the query thread
                // reads _sqlWhere.
                InitSqlWhereCondition();
                // -1 tells Query to count the records again and start at page 1.
                QueryData(-1);

                //清空快捷检索条件
                OnedayRadioButton.IsChecked = false;
                // Clearing every quick button lets a later click on any of them raise Checked
                // again. WPF raises that event only when IsChecked changes from something other
                // than true.
                OneweekRadioButton.IsChecked = false;
                OnemonthRadioButton.IsChecked = false;
                OneseasonRadioButton.IsChecked = false;
            }
            catch (Exception er)
            {
                // Exceptions are logged and not shown, so a failed search leaves the table as it
                // was.
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// Exports every record matching the current filter, not only the shown page, to a CSV file
        /// the user picks.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "CSV(*.csv) | *.csv";
            // The default file name is the current local time, for example 20-style digits in
            // year-month-day-hour-minute-second order with no separators.
            saveFileDialog.FileName = String.Format("{0}.csv", DateTime.Now.ToString("yyyyMMddHHmmss"));

            if (true == saveFileDialog.ShowDialog())
            {
                string filepath = saveFileDialog.FileName;
                if (string.IsNullOrEmpty(filepath))
                    return;

                // The export selects only _sqlSelectColumns, without the extra "other" column that
                // Query adds, and sorts by id instead of time.
                string strSql = string.Format("select {0} from {1} {2} order by {3} desc",
                                    _sqlSelectColumns, "package", _sqlWhere, "id");

                JObject jsonObjParam = new JObject();
                jsonObjParam["QuerySql"] = strSql;
                jsonObjParam["FilePath"] = filepath;
                // The units are sent in lower case, while the column headers built in Init show
                // them as configured.
                jsonObjParam["WeightUnit"] = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit.ToLower();
                jsonObjParam["LengthUnit"] = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit.ToLower();
                string strMsg = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResourceStr("historyPageExporting");
                _winProcessing = new ProcessingWindow(strMsg);
                // Closing the processing window calls CancelExport, which asks the component to
                // stop.
                _winProcessing.ProgressClosed = new ProgressWindow.ProgressClosedEventHandler(CancelExport);
                // The cancel flag is reset for this export before the worker starts.
                _flagCancelExport = false;

                // The worker thread is started before the modal dialog opens, because ShowDialog
                // blocks this handler until the window is closed. The window is closed either by
                // CloseMsgWindow, called from Export or HandleExportResult, or by the user.
                Thread thread = new Thread(Export);
                thread.Start(jsonObjParam);
                DialogHelper.ShowDialog(_winProcessing);
            }
        }

        /// <summary>
        /// Handler shared by the four quick-range radio buttons. It sets the time range and
        /// searches at once.
        /// </summary>
        private void QuickRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                //快捷检索时,清空其他输入的搜索条件
                _queryCondition.Clear();

                // If the sender is not a RadioButton, the range is left as it was, but QueryData
                // still runs with the previous _sqlWhere.
                RadioButton rb = sender as RadioButton;
                if (null != rb)
                {
                    DateTime dtNow = DateTime.Now;
                    MinTimeDatePicker.DisplayDateEnd = dtNow;//防止开始时间被选择今天以后
                    MaxTimeDatePicker.DisplayDateEnd = dtNow;
                    // The end-date handler is detached while EndTime is set to now. Otherwise
                    // IsMoreThanMin would check the new end against the old StartTime and could
                    // show a date warning in the middle of this update.
                    MaxTimeDatePicker.SelectedDataChagnedHandle = null;
                    _model.EndTime = dtNow;
                    MaxTimeDatePicker.SelectedDataChagnedHandle
                        = new CodeMasterCli.UserControls.DatePickerControl.SelectedDateChangedEventHandler(IsMoreThanMin); ;

                    // Each case sets StartTime to midnight of the chosen day. At 10:30 now, Oneday
                    // gives today at 00:00 and Oneweek gives 00:00 seven days back. The month
                    // cases use AddMonths, so from the 31st of a month, one month back clamps to
                    // the last day of a shorter month.
                    switch (rb.Name)
                    {
                        case "OnedayRadioButton":
                            _model.StartTime = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
                            break;
                        case "OneweekRadioButton":
                            dtNow = dtNow.AddDays(-7);
                            _model.StartTime = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
                            break;
                        case "OnemonthRadioButton":
                            dtNow = dtNow.AddMonths(-1);
                            _model.StartTime = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
                            break;
                        case "OneseasonRadioButton":
                            dtNow = dtNow.AddMonths(-3);
                            _model.StartTime = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
                            break;
                        default:
                            SingleInstance<Utils.Logger>.GetInstance().log.WarnFormat("[rbName={0}] unsupported.", rb.Name);
                            // An unknown button name only logs a warning and returns before any
                            // query runs.
                            return;
                    }

                    // Because _queryCondition was cleared above, the new WHERE clause is built
                    // from the model's current values with the new time range.
                    InitSqlWhereCondition();
                }

                QueryData(-1);
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// Restores the default filters and then searches today's records through the Oneday quick
        /// button.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //数值限制
                SetNumericControl();

                //恢复到初始状态
                controlTurnPage.Reset();
                // Resets the code filter and the upload-status choice to their first entries.
                _model.Code = "";
                _model.UploadStatusSelectedIndex = 0;
                // All four are cleared first so that setting Oneday to true always raises Checked,
                // even if it was already checked. The Checked handler then runs the search.
                OnedayRadioButton.IsChecked = false;
                OneweekRadioButton.IsChecked = false;
                OnemonthRadioButton.IsChecked = false;
                OneseasonRadioButton.IsChecked = false;

                OnedayRadioButton.IsChecked = true;

                //dateTimePicker相关配置
                MinTimeDatePicker.DisplayDateEnd = System.DateTime.Now;
                MaxTimeDatePicker.DisplayDateEnd = System.DateTime.Now;
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// Hooks the date checks and the scroll synchronisation. This must wait for Loaded because
        /// the grids' templates, and so their scroll viewers, exist only by then.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //绑定值变化的回调函数
                MinTimeDatePicker.SelectedDataChagnedHandle
                    = new CodeMasterCli.UserControls.DatePickerControl.SelectedDateChangedEventHandler(IsLessThanMax);
                MaxTimeDatePicker.SelectedDataChagnedHandle
                    = new CodeMasterCli.UserControls.DatePickerControl.SelectedDateChangedEventHandler(IsMoreThanMin);

                // The walk grid, first child, first child assumes the template's root holds the
                // ScrollViewer directly. If the cast fails the viewer stays null and is not
                // hooked.
                sv1 = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(HistoryDataGrid, 0), 0) as ScrollViewer;
                if (sv1 != null)
                {
                    sv1.ScrollChanged += new ScrollChangedEventHandler(sv1_ScrollChanged);
                }
                // The right grid takes part only when operation buttons exist. m_nbuttonNum is set
                // in InitColumnWidth, which Init calls in the constructor.
                if (m_nbuttonNum != 0)
                {
                    sv2 = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(HistoryDataGridRight, 0), 0) as ScrollViewer;
                    if (sv2 != null)
                    {
                        sv2.ScrollChanged += new ScrollChangedEventHandler(sv2_ScrollChanged);
                    }
                }
                sv3 = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(HistoryDataGridLeft, 0), 0) as ScrollViewer;
                if (sv3 != null)
                {
                    sv3.ScrollChanged += new ScrollChangedEventHandler(sv3_ScrollChanged);
                }
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// The main grid leads: its vertical offset is copied to the side grids, and its horizontal
        /// scroll bar decides the border visibility and the width of the operation column.
        /// </summary>
        private void sv1_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (m_nbuttonNum != 0)
                {
                    // Setting a follower to the offset it already has causes no further scroll
                    // change, so the copying between the three viewers settles after one round.
                    sv2.ScrollToVerticalOffset(sv1.VerticalOffset);
                }
                sv3.ScrollToVerticalOffset(sv1.VerticalOffset);
                // While the main grid shows a horizontal scroll bar, the operation column gets 10
                // extra units. With the default width 65 and 3 buttons it is 65*3 + 6*2 + 24 + 10
                // = 241, and 231 without the bar.
                if (sv1.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    bdleft.Visibility = Visibility.Visible;
                    if (m_nbuttonNum != 0)
                    {
                        bdright.Visibility = Visibility.Visible;
                        foreach (var column in HistoryDataGridRight.Columns)
                        {
                            // The operation column is found by comparing its header with the
                            // localized "historyPageOperation" text, so a header that differs from
                            // that resource is never resized.
                            if (column.Header != null && !string.IsNullOrEmpty(column.Header.ToString()) &&
                                (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageOperation") == column.Header.ToString())
                            {
                                column.Width = new DataGridLength((ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24 + 10));
                                column.MinWidth = column.MaxWidth = ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24 + 10;
                                // The main grid's limit is the window width minus the operation
                                // column and fixed margins of 40 and 50. At a width of 1200 with a
                                // 241 column this is 869.
                                HistoryDataGrid.MaxWidth = this.Width - 40 - column.Width.Value - 50;
                            }
                        }
                    }
                }
                else
                {
                    bdleft.Visibility = Visibility.Collapsed;
                    if (m_nbuttonNum != 0)
                    {
                        bdright.Visibility = Visibility.Collapsed;
                        foreach (var column in HistoryDataGridRight.Columns)
                        {
                            if (column.Header != null && !string.IsNullOrEmpty(column.Header.ToString()) &&
                                (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageOperation") == column.Header.ToString())
                            {
                                column.Width = new DataGridLength((ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24));
                                column.MinWidth = column.MaxWidth = ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24;
                                HistoryDataGrid.MaxWidth = this.Width - 40 - column.Width.Value - 50;
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// Attached only when the right grid exists, so it copies its offset to both other viewers
        /// without checking m_nbuttonNum.
        /// </summary>
        private void sv2_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                sv1.ScrollToVerticalOffset(sv2.VerticalOffset);
                sv3.ScrollToVerticalOffset(sv2.VerticalOffset);
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// The left grid's offset is copied to the main grid, and to the right grid only when that
        /// grid is in use.
        /// </summary>
        private void sv3_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                sv1.ScrollToVerticalOffset(sv3.VerticalOffset);
                if (m_nbuttonNum != 0)
                {
                    sv2.ScrollToVerticalOffset(sv3.VerticalOffset);
                }
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// The image buttons act on the row of the clicked button, which need not be the selected row.
        /// </summary>
        private void BtnAction_Click(object sender, RoutedEventArgs e)
        {
            // The record is taken from the clicked button's DataContext, which is the row's
            // PacketData.
            PacketData packet = ((FrameworkElement)sender).DataContext as PacketData;
            var rawpath = packet.rawPath;
            // rawPath may hold several images joined by ';'. They are all handed to the preview
            // window.
            string[] rawarr = ConvertStr2PathArr(rawpath);

            var param = new CImageShow()
            {
                bShowCode = _model.ShowPackageInfo
            };
            // Weight and volume are shown in the preview only when their columns are visible in
            // the table.
            param.bShowVolume = _model.OutVolume == Visibility.Visible;
            param.bShowWeight = _model.OutWeight == Visibility.Visible;
            param.cPackageData = packet;
            var win = new MultiImagePreviewWindow(rawarr, param);
            // Show is used instead of ShowDialog, so several previews can stay open beside the
            // history window.
            DialogHelper.Show(win, this);
        }

        /// <summary>
        /// Opens the cut-out images of the clicked row.
        /// </summary>
        private void BtnAction1_Click(object sender, RoutedEventArgs e)
        {
            var cutpath = (((FrameworkElement)sender).DataContext as PacketData).cutPath;
            OpenImage(cutpath);
        }

        /// <summary>
        /// Opens the overview images of the clicked row.
        /// </summary>
        private void BtnAction2_Click(object sender, RoutedEventArgs e)
        {
            var overpath = (((FrameworkElement)sender).DataContext as PacketData).overPath;
            OpenImage(overpath);
        }
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            // Keyboard focus moves to tmpFocus before DragMove, which takes over the mouse until
            // the button is released.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                tmpFocus.Focus();
                this.DragMove();
            }
        }

        /// <summary>
        /// Releasing the left button anywhere on the grid also moves focus to tmpFocus.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            tmpFocus.Focus();
        }

        /// <summary>
        /// Sends every record of the last search to the output path again, page by page, on a
        /// worker task behind a modal progress window.
        /// </summary>
        private void ManualUploadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // AllNum is set only by a search started from a button (pageIndex -1). If that
                // search found nothing, nothing is sent.
                if (_model.AllNum <= 0)
                    return;
                m_winProgress = new ProgressWindow((string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageAutoReupload"));
                m_winProgress.ProgressClosed += ProgressClosedEvent;
                // The exit flag is reset before the task starts. ProgressClosedEvent sets it when
                // the progress window is closed, and the loop checks it before each page and each
                // record.
                m_bAutoReuploadExit = false;
                m_winProgress.SetTotal(_model.AllNum);
                Action task = () =>
                {
                    try
                    {
                        int nCurrentPos = 0;
                        // Pages run from last to first. With AllNum 45 and PageCount 3, the
                        // offsets are 40, 20 and 0. The query has no ORDER BY, so the row order
                        // within each page is whatever the component returns.
                        for (int nPage = _model.PageCount; nPage > 0; nPage--)
                        {
                            if (m_bAutoReuploadExit)
                                break;
                            int pageIdx = (nPage - 1) * pageNum;
                            string strSql = string.Format("select * from {0} {1} limit {2},{3}",
                                                "package", _sqlWhere,
                                                pageIdx, pageNum);
                            JObject objParam = new JObject();
                            objParam["QuerySql"] = strSql;

                            // The page query waits up to 6000, longer than the 5000 of the table
                            // query.
                            string strResult = GetData("HistoryQuery", objParam, 6000);
                            QueryResult pData = JsonConvert.DeserializeObject<QueryResult>(strResult);
                            if (null == pData || null == pData.Packages || 0 == pData.Packages.Count)
                            {
                                // A missing or empty page still moves the progress on by a whole
                                // page size. On a short last page this can count past AllNum.
                                nCurrentPos = nCurrentPos + pageNum;
                                m_winProgress.RefreshProgress(nCurrentPos);
                                continue;
                            }

                            foreach (var item in pData.Packages)
                            {
                                if (m_bAutoReuploadExit)
                                    break;

                                //组织主域消息
                                var info = new CodeMasterCli.Pages.MainPage.OnePackageInfo();
                                // Codes stored as "A\r\nB" become "A,B" when _splitSign is ",".
                                info.CodeInfo = item.code.Replace("\r\n", _splitSign);
                                info.WeightInfo = item.weight;
                                info.VolumeInfo = item.volume;
                                info.LengthInfo = item.length;
                                info.WidthInfo = item.width;
                                info.HeightInfo = item.height;
                                info.Guid = item.guid;
                                string output, weight, volume, sort;
                                output = "";
                                weight = "";
                                volume = "";
                                sort = "";
                                // TransformOutputResult fills the four output strings from info by
                                // reference. They start empty so that every ref argument has a
                                // value.
                                SingleInstance<OutputManger>.GetInstance().TransformOutputResult(info,
                                    ref output, ref weight, ref volume, ref sort);
                                COutputMessage data = new COutputMessage(info, weight, output, sort, volume);

                                //组织二级域消息
                                var msg = ConvertToFusionResult(item);

                                //发送
                                SingleInstance<OutputManger>.GetInstance().AutoUploadProcess(msg, data);

                                nCurrentPos++;
                                // The null check matters because CloseProgressWindow can set
                                // m_winProgress to null while this loop is still running.
                                if (null != m_winProgress)
                                {
                                    m_winProgress.RefreshProgress(nCurrentPos);
                                }
                            }

                        }
                    }
                    catch (Exception er)
                    {
                        SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
                    }
                    finally
                    {
                        // The window is closed in every case, so the modal ShowDialog below
                        // returns even after an error.
                        CloseProgressWindow();
                    }
                };

                // The task starts before ShowDialog, which blocks until the finally block above,
                // or the user, closes the window.
                Task t = Task.Run(task);
                DialogHelper.ShowDialog(m_winProgress);
            }
            catch (Exception er)
            {
                this.CloseProgressWindow();
                SingleInstance<Utils.Logger>.GetInstance().log.ErrorFormat("ManualUpload:{0}", er.Message);
            }
        }

        /// <summary>
        /// Closes the re-upload progress window on the UI thread. It can be called from the worker
        /// task and from the UI thread.
        /// </summary>
        private void CloseProgressWindow()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // A second call finds the field already null and does nothing.
                    if (m_winProgress != null)
                    {
                        m_winProgress.Close();
                        m_winProgress = null;
                    }
                }
                catch (System.Exception er)
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
                }
            }));
        }

        //点击翻页控件按钮的回调函数
        private void Page_Changed(Object parameter)
        {
            try
            {
                int nPage;
                // Only page numbers 1 to PageCount are accepted. When the last search found no
                // records, PageCount is 0 and every request is ignored.
                if (parameter == null || !int.TryParse(parameter.ToString(), out nPage)
                    || 1 > nPage || nPage > _model.PageCount)
                {
                    return;
                }

                // A positive page reuses the stored totals and only loads that page's rows.
                QueryData(nPage);
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double click toggles maximised. The window gets an 8-unit border only while
                // maximised.
                if (e.ClickCount == 2)
                {
                    if (WindowState.Maximized == this.WindowState)
                    {
                        this.WindowState = WindowState.Normal;
                        this.BorderThickness = new Thickness(0);
                    }
                    else
                    {
                        this.WindowState = WindowState.Maximized;
                        this.BorderThickness = new Thickness(8);
                    }
                }
            }
            catch (System.Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
            
        }

        //组件数据反馈处理
        public void HandleExportResult(string json)
        {
            //关闭不需要的提示窗口
            CloseMsgWindow();

            // A reply without a "HistoryExportMsg" member is logged at debug level and ignored,
            // with the processing window already closed.
            JObject jsonObjRes = (JObject)JsonConvert.DeserializeObject(json);
            if (null == jsonObjRes || null == jsonObjRes["HistoryExportMsg"])
            {
                SingleInstance<Utils.Logger>.GetInstance().log.DebugFormat(json);
                return;
            }

            HistoryExportMsg stuLists = JsonConvert.DeserializeObject<HistoryExportMsg>(jsonObjRes["HistoryExportMsg"].ToString());
            if (null == stuLists)
            {
                return;
            }

            //弹窗提示结果
            ShowMessage(stuLists.ExportResult ? "historyPageOutputSuccess" : "historyPageOutputFail");
        }

        //初始化历史记录配置
        private void Init(CommonConfig commonConfig, ImageEnableConfig imageConfig, bool showWeight, bool showVolume)
        {
            try
            {
                // The SELECT list and the visible columns come from the same flags, so a hidden
                // column is also left out of the queried data.
                _sqlSelectColumns = InitSqlSelectColumns(showWeight, showVolume, commonConfig.OutSort, commonConfig.OutUploadStatus);

                _model.OutWeight = WEIGHT.Visibility = (showWeight ? Visibility.Visible : Visibility.Collapsed);
                _model.OutVolume = LENGTH.Visibility = WIDTH.Visibility = HEIGHT.Visibility = VOLUME.Visibility
                    = (showVolume ? Visibility.Visible : Visibility.Collapsed);
                // OutSort and OutUploadStatus come from commonConfig, while weight and volume come
                // from the separate constructor flags.
                _model.OutSort = SORT.Visibility = commonConfig.OutSort ? Visibility.Visible : Visibility.Collapsed;
                _model.OutUploadStatus = UPLOADSTATUS.Visibility = commonConfig.OutUploadStatus ? Visibility.Visible : Visibility.Collapsed;
                _model.ShowPackageInfo = commonConfig.ShowPackageInfo;

                WEIGHT.Header = string.Format("{0}({1})",
                    SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageWeight").ToString(),
                    commonConfig.WeightUnit);
                LENGTH.Header = string.Format("{0}({1})",
                    SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageLength").ToString(),
                    commonConfig.VolUnit);
                WIDTH.Header = string.Format("{0}({1})",
                    SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageWidth").ToString(),
                    commonConfig.VolUnit);
                HEIGHT.Header = string.Format("{0}({1})",
                    SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageHeight").ToString(),
                    commonConfig.VolUnit);
                // The volume header shows the length unit cubed, for example "(mm³)" when VolUnit
                // is "mm".
                VOLUME.Header = string.Format("{0}({1}³)",
                    SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageVolume").ToString(),
                    commonConfig.VolUnit);
                LengthLabel1.Content = string.Format("{0}({1})",
                   SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageWeight").ToString(),
                   commonConfig.WeightUnit);
                LengthLabel.Content = string.Format("{0}({1})",
                   SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageSelectLength").ToString(),
                   commonConfig.VolUnit);

                //数值限制
                SetNumericControl();

                //图片保存相关配置
                if (null == imageConfig)
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.Debug("Image Config Is Null.");
                }
                else
                {
                    _model.SaveRawImageEnable = imageConfig.saveOriImgStatus ? Visibility.Visible : Visibility.Collapsed;
                    _model.SaveCutImageEnable = imageConfig.saveCutImgStatus ? Visibility.Visible : Visibility.Collapsed;
                    _model.SaveOverImageEnable = imageConfig.saveOverImgStatus ? Visibility.Visible : Visibility.Collapsed;
                }

                //turnPageControl绑定: the command is set first, since PageChangedCmd raises no change notification
                PageChangedCmd = new Utils.DelegateCommand(Page_Changed);
                controlTurnPage.DataContext = this;

                //初始化列宽
                InitColumnWidth();

                // Checking Oneday raises QuickRadioButton_Checked, which sets today's range and
                // runs the first query.
                OnedayRadioButton.IsChecked = true;
            }
            catch (Exception er)
            {
                // Any failure here is logged, and the window still opens with whatever setup
                // finished before it.
                SingleInstance<Utils.Logger>.GetInstance().log.ErrorFormat("Init History:{0}", er);
            }
        }

        //组织查询历史纪录的SQL语句中的select部分
        private string InitSqlSelectColumns(bool showWeight, bool showVolume, bool showSort, bool showUpload)
        {
            List<string> listSqlSelectColumns = new List<string>();
            listSqlSelectColumns.Add("time");
            listSqlSelectColumns.Add("code");

            if (showWeight)
            {
                listSqlSelectColumns.Add("weight");
            }

            if (showVolume)
            {
                listSqlSelectColumns.Add("length");
                listSqlSelectColumns.Add("width");
                listSqlSelectColumns.Add("height");
                listSqlSelectColumns.Add("volume");
            }

            if (showSort)
            {
                listSqlSelectColumns.Add("sortport");
            }

            if (showUpload)
            {
                listSqlSelectColumns.Add("uploadstatus");
            }

            listSqlSelectColumns.Add("fusionstate");
            listSqlSelectColumns.Add("rawpath");
            listSqlSelectColumns.Add("cutpath");
            listSqlSelectColumns.Add("overpath");

            return string.Join(",", listSqlSelectColumns);
        }

        //重传
        private void AutoReuploadProgress(int currentValue)
        {
            if (null != m_winProgress)
            {
                m_winProgress.RefreshProgressBack(currentValue);
            }
        }

        //初始化列宽
        private void InitColumnWidth()
        {
            try
            {
                IntervalGraid1.Width = ConvertToLength("historyPageIntervalWidth", 10);
                IntervalGraid2.Width = ConvertToLength("historyPageIntervalWidth", 10);
                IntervalGraid3.Width = ConvertToLength("historyPageIntervalWidth", 10);

                //需要计算实际显示的按钮数，不要用算法，改为固定死
                m_nbuttonNum = 3;

                // Same formula as the no-scroll-bar case in sv1_ScrollChanged: 3 buttons of 65
                // give 231.
                foreach (var column in HistoryDataGridRight.Columns)
                {
                    if (column.Header != null && !string.IsNullOrEmpty(column.Header.ToString()) &&
                        (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageOperation") == column.Header.ToString())
                    {
                        column.Width = new DataGridLength((ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24));
                        column.MinWidth = column.MaxWidth = ConvertToLength("historyPageOperationBtnWidth", 65) * m_nbuttonNum + 6 * (m_nbuttonNum - 1) + 24;
                        HistoryDataGrid.MaxWidth = this.Width - 40 - column.Width.Value - 50;
                    }
                }

                // The raw and cut buttons share one width resource, and the panorama button has
                // its own.
                _model.OriginalWidth = _model.CutWidth = ConvertToLength("historyPageOperationBtnWidth", 65);
                _model.PanoramaWidth = ConvertToLength("historyPageOperationLastBtnWidth", 65);
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// Reads a size from the language resources. A missing entry, a non-string value or text
        /// that does not parse all fall back to defaultWidth.
        /// </summary>
        private double ConvertToLength(string resourceName, double defaultWidth)
        {
            try
            {
                string strWidth = (string)SingleInstance<LanguageResources>.GetInstance().GetResource(resourceName);
                // double.Parse uses the current culture, so "65.5" parses differently where the
                // decimal separator is a comma.
                return double.Parse(strWidth);
            }
            catch
            {
                return defaultWidth;
            }
        }

        /// <summary>
        /// Clears the table and loads one page on a new thread. -1 means a new search: the totals
        /// are reset here and recomputed by Query.
        /// </summary>
        private void QueryData(int pageIndex)
        {
            try
            {
                //从按钮过来的重新统计网页数
                if (-1 == pageIndex)
                {
                    // Zeroing the totals first means the pager shows no pages until the count
                    // comes back.
                    _model.AllNum = 0;
                    _model.PageCount = 0;
                    _model.PageIndexCur = 0;
                }
                // The rows are cleared here on the UI thread. The worker only adds new rows
                // through the dispatcher.
                _model.PacketDatas.Clear();
                Thread thread = new Thread(Query);
                thread.Start(pageIndex);

            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        //线程调用
        private void Query(object pageIndex)
        {
            try
            {
                int pageIndexTmp;
                if (pageIndex == null || !int.TryParse(pageIndex.ToString(), out pageIndexTmp))
                {
                    return;
                }

                bool isQueryByBtn = false;
                //计算符合条件的总量
                string strTotalRecordSql = "";
                // Only a new search (-1) sends a count query. For other pages CountSql is empty
                // and dt.Count is not used.
                if (-1 == pageIndexTmp)
                {
                    isQueryByBtn = true;
                    pageIndexTmp = 1;
                    strTotalRecordSql = string.Format("select count({0}) from {1} {2}", "id", "package", _sqlWhere);
                }

                //计算OFFSET值
                int limitOffset = (pageIndexTmp - 1) * pageNum;

                //组织查询语句
                string strResultColumns = string.Format("{0},{1}",
                    _sqlSelectColumns, "other");

                string strQueryDataSql = string.Format("select {0} from {1} {2} order by {3} desc limit {4},{5}",
                    strResultColumns, "package", _sqlWhere,
                    "time", limitOffset, pageNum);

                JObject objParam = new JObject();
                objParam["QuerySql"] = strQueryDataSql;
                objParam["CountSql"] = strTotalRecordSql;

                string strResult = GetData("HistoryQuery", objParam, 5000);
                QueryResult dt = JsonConvert.DeserializeObject<QueryResult>(strResult);

                // An empty or invalid reply leaves the table cleared and the totals unchanged.
                if (null == dt || null == dt.Packages)
                {
                    return;
                }

                //计算总的页数
                int pageCnt = CalcPageCount(dt.Count, pageNum);

                // id is replaced by the running row number: page 3 rows get 41 to 60. It no longer
                // holds the database key.
                foreach (var item in dt.Packages)
                {
                    limitOffset++;
                    item.id = limitOffset.ToString();
                    // showTime is filled here so the UI thread only has to add the items.
                    item.showTime = CommonFunctionUtils.ConvertIntToDateTime(item.time);
                }

                Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                    try
                    {
                        foreach (var item in dt.Packages)
                        {
                            _model.PacketDatas.Add(item);
                        }

                        //刷新页码(第一次、检索时、以及清零时调用该方法刷新页码)
                        if (isQueryByBtn)
                        {
                            _model.AllNum = dt.Count;
                            _model.PageCount = pageCnt;
                            _model.PageIndexCur = pageIndexTmp;
                        }
                        else
                        {
                            _model.PageIndexCur = pageIndexTmp;
                            // An empty page reached by paging shows a "no data" dialog. An empty
                            // new search shows no dialog.
                            if (dt.Packages.Count == 0)
                            {
                                MessageWindow mg = new MessageWindow(SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResourceStr("historyPageHaveNoData"), false);
                                DialogHelper.ShowDialog(mg);
                            }
                        }
                    }
                    catch (System.Exception er)
                    {
                        SingleInstance<Utils.Logger>.GetInstance().log.ErrorFormat("Refresh History Table:{0}", er.Message);
                    }
                }));
            }
            catch (System.Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }


        /// <summary>
        /// Sends a named request with JSON parameters to the component and returns its reply as
        /// text. A null reply becomes "", and callers then test the deserialized result for null.
        /// </summary>
        private string GetData(string functionName, JObject objParam, int timeout)
        {
            IntPtr ptrOut = IntPtr.Zero;
            int retLen = 0;
            // Both request and reply are logged at debug level, including the full SQL.
            string strParam = JsonConvert.SerializeObject(objParam);
            SingleInstance<Utils.Logger>.GetInstance().log.Debug(strParam);
            byte[] byteParam = System.Text.Encoding.UTF8.GetBytes(strParam);
            // timeout is passed through unchanged. ptrOut and retLen are filled by the call and
            // read just below.
            CMComponentSDKUtils.CMGetDstComponentInfo(
                20002, functionName, byteParam, byteParam.Length, ref ptrOut, ref retLen, timeout);
            string strRet = CommonFunctionUtils.ConvertPtrToStr(ptrOut, retLen);
            SingleInstance<Utils.Logger>.GetInstance().log.Debug(strRet);
            return strRet ?? "";
        }

        //显示提示
        private void ShowMessage(string strResource)
        {
            // Shows a localized message on the UI thread, so it may be called from worker threads.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                string strMsg = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResourceStr(strResource);
                // A missing resource is logged, but the dialog still opens, with empty text.
                if (string.IsNullOrEmpty(strMsg))
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.DebugFormat("The message of window is null:{0}", strResource);
                }
                MessageWindow mg = new MessageWindow(string.Format("{0}",strMsg), false);
                DialogHelper.ShowDialog(mg);
            }));
        }

        /// <summary>
        /// Previews the images of one stored path field. Errors are logged and no window opens.
        /// </summary>
        private void OpenImage(string path)
        {
            try
            {
                string[] rawarr = ConvertStr2PathArr(path);
                var pw = new MultiImagePreviewWindow(rawarr, "");
                DialogHelper.Show(pw, this);
            }
            catch (Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        /// <summary>
        /// 图片路径字段转为路径数组: the database keeps several paths of one kind joined by ';'.
        /// Empty entries are dropped; a null or empty field gives an empty array.
        /// </summary>
        public static string[] ConvertStr2PathArr(string paths)
        {
            if (string.IsNullOrEmpty(paths))
            {
                return new string[0];
            }
            // For example "a.jpg;;b.jpg" gives two entries.
            return paths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        //计算符合条件的记录的总页数
        private int CalcPageCount(int allNum, int pageNum)
        {
            int pageCnt = allNum / pageNum;
            if ((allNum % pageNum) > 0)
            {
                pageCnt++;
            }
            return pageCnt;
        }

        //检查开始时间是否小于结束时间
        private bool IsLessThanMax(System.DateTime selectedDateTime)
        {
            DateTime dtEnd = _model.EndTime;

            if (selectedDateTime > dtEnd)
            {
                MessageWindow mg = new MessageWindow((string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageDateWaring"), false);
                DialogHelper.ShowDialog(mg);
                return false;
            }
            return true;
        }

        //检查结束时间是否大于开始时间
        private bool IsMoreThanMin(System.DateTime selectedDateTime)
        {
            DateTime dtStart = _model.StartTime;

            if (selectedDateTime < dtStart)
            {
                MessageWindow mg = new MessageWindow((string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageDateWaring"), false);
                DialogHelper.ShowDialog(mg);
                return false;
            }
            return true;
        }

        //进度窗口关闭事件
        public void ProgressClosedEvent()
        {
            m_bAutoReuploadExit = true;
        }

        //导出线程
        private void Export(object param)
        {
            try
            {
                JObject objParam = param as JObject;
                string strResult = GetData("HistoryExport", objParam, 3000);
                ComponentRetInfo retInfo = JsonConvert.DeserializeObject<ComponentRetInfo>(strResult);
                // If the component rejects the request or does not answer, the processing window
                // is closed so the modal dialog returns.
                if (null == retInfo || !retInfo.IsValid())
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.Debug(strResult);
                    CloseMsgWindow();
                }
            }
            catch (System.Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        //关闭消息窗口
        private void CloseMsgWindow()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    if (_winProcessing != null && !_winProcessing.IsClosed)
                    {
                        _winProcessing.Close();
                        _winProcessing = null;
                    }
                }
                catch (System.Exception er)
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.ErrorFormat("CloseMsgWindow:{0}", er.Message);
                }
            }));
        }

        //取消导出:正在执行时.
        private void CancelExport()
        {
            try
            {
                //取消
                _flagCancelExport = true;

                JObject jObject = new JObject();
                jObject["isCancel"] = true;

                //组织JObject
                JObject jsonObj = new JObject();
                jsonObj["OperationConfig"] = jObject;

                string strParam = GetData("ExportCancel", jsonObj, 3000);
                ComponentRetInfo migrateRes = JsonConvert.DeserializeObject<ComponentRetInfo>(strParam);
                // Success means a result object with errorCode 0. Anything else, including an
                // empty reply, is logged as a warning.
                if (null != migrateRes && null != migrateRes.result 
                    && 0 == migrateRes.result.errorCode)
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.Debug("success.");
                }
                else
                {
                    SingleInstance<Utils.Logger>.GetInstance().log.WarnFormat(string.IsNullOrEmpty(strParam)?"return nothing": strParam);
                }
            }
            catch (System.Exception er)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(er);
            }
        }

        // string转float
        private float ConvertToFloat(string str)
        {
            float ret = 0;
            float.TryParse(str, out ret);
            return ret;
        }

        //转换为融合结果结构体
        private Model.JsonDataStruct.FusionResult ConvertToFusionResult(PacketData packet)
        {
            Model.JsonDataStruct.FusionResult stuLists = new Model.JsonDataStruct.FusionResult();
            stuLists.FusionResultIndex = packet.guid;
            stuLists.FusionState = packet.fusionState;
            stuLists.FusionTime = packet.time;

            //条码
            Model.CodeResultsList codeResultsList = new Model.CodeResultsList();
            codeResultsList.CodeResult = new List<Model.CodeResult>();
            codeResultsList.CodeImg = packet.rawPath;
            codeResultsList.CutoutImg = packet.cutPath;
            codeResultsList.OverImg = packet.overPath;

            // The stored codes are separated by line breaks, as the export reads them.
            string[] arrCode = packet.code.Split(new char[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in arrCode)
            {
                Model.CodeResult codeResult = new Model.CodeResult();
                codeResult.CodeValue = item;
                codeResult.CodeStatus = "OK";      //查询的结果默认为0:"OK",
                codeResultsList.CodeResult.Add(codeResult);
            }

            // All codes and the three image paths go into one CodeResultsList entry.
            stuLists.CodeInfo.CodeResults.Add(codeResultsList);

            //重量
            stuLists.WeightInfo.WeightValue = ConvertToFloat(packet.weight);

            //体积
            stuLists.VolumeInfo.Length = ConvertToFloat(packet.length);
            stuLists.VolumeInfo.Width = ConvertToFloat(packet.width);
            stuLists.VolumeInfo.Height = ConvertToFloat(packet.height);
            stuLists.VolumeInfo.VolumeValue = ConvertToFloat(packet.volume);

            return stuLists;
        }

        //初始化Sql的查询条件
        private void InitSqlWhereCondition()
        {
            // Clearing first means a value left unset here cannot carry over from an earlier
            // search.
            _queryCondition.Clear();

            // Invariant culture, as ConvertToWhereSql checks the bounds with it.
            _queryCondition.MinLength = ConvertLengthToMm(_model.MinLength).ToString(System.Globalization.CultureInfo.InvariantCulture);
            _queryCondition.MaxLength = ConvertLengthToMm(_model.MaxLength).ToString(System.Globalization.CultureInfo.InvariantCulture);
            _queryCondition.MinWeight = ConvertWeightToKg(_model.MinWeight).ToString(System.Globalization.CultureInfo.InvariantCulture);
            _queryCondition.MaxWeight = ConvertWeightToKg(_model.MaxWeight).ToString(System.Globalization.CultureInfo.InvariantCulture);
            _queryCondition.StartTime = ConvertTimeToUnix(_model.StartTime);
            _queryCondition.EndTime = ConvertTimeToUnix(_model.EndTime);
            _queryCondition.Code = _model.Code;
            _queryCondition.Uploadstatus = _model.GetSelectedUploadStatus();

            // Every later query, export and re-upload uses this clause until the next rebuild.
            _sqlWhere = _queryCondition.ConvertToWhereSql();
        }

        private long ConvertTimeToUnix(System.DateTime dt)
        {
            //详细时间转化为时间戳
            long ms_t = (long)(dt.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds * 1000;
            return ms_t;
        }

        private double ConvertWeightToKg(double weight)
        {
            // The entered weight is divided by the configured rate. With a rate of 1000, an input
            // of 2500 becomes 2.5.
            var weight_rate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            return weight / weight_rate;
        }

        //返回mm单位结果
        private double ConvertLengthToMm(double length)
        {
            // With a VolRate of 0.1, an entered 50 becomes 500.
            var vol_rate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            return length / vol_rate;
        }

        //数值限制
        private void SetNumericControl()
        {
            //尺寸
            double d_vol_rate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            _model.MinLength = 0;
            _model.LengthMinValue = 0;
            _model.MaxLength = 10000 * d_vol_rate;
            _model.LengthMaxValue = 10000 * d_vol_rate;
            _model.LengthIncrement = d_vol_rate;
            
            //重量
            double d_weight_rate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            _model.MinWeight = 0;
            _model.WeightMinValue = 0;
            _model.MaxWeight = 1000 * d_weight_rate;
            _model.WeightMaxValue = 1000 * d_weight_rate;
            // The weight step is one thousandth of the rate, so it scales with the unit just as
            // the maximum does.
            _model.WeightIncrement = d_weight_rate / 1000;
        }

    }
}
