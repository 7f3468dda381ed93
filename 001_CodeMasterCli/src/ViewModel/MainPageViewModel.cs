/*
 * Drives a package-scanning main page: each fusion result passed to SetResultInfo is turned into
 * code, weight and volume text on MainPageModel, updates the read-rate counters, becomes a history
 * row and is handed to the output manager. History rows are first queued in a locked list and
 * moved into the bound ObservableCollection every 500 ms on the WPF dispatcher, so the code that
 * adds rows does not touch the bound collection. A second timer, started by StartCalcEfficiency,
 * turns the successful packages counted in each 30 second window into an hourly rate for a chart.
 * Most model updates are marshalled with Dispatcher.BeginInvoke, and exceptions are logged rather
 * than rethrown.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Model.Configs;
using static CodeMasterCli.Utils.CommonDelegateUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.JsonDataStruct;
using System.Linq;
using CodeMasterCli.Pages.MainPage;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model;
using CodeMasterCli.UserControls;

namespace CodeMasterCli.ViewModel
{
    public class MainPageViewModel
    {
        #region property

        /// <summary>
        /// Callback type for the efficiency chart; CalcEfficiency invokes it on the dispatcher
        /// thread with each new 30 second point.
        /// </summary>
        public delegate void UpdateEfficiency(PointEntity entity);

        /// <summary>
        /// Receives the filtered code list and the model after each DisplayCodeInfo; InitData sets
        /// it to null, so subscribers must attach after InitData runs.
        /// </summary>
        public CodeMasterCli.Utils.CommonDelegateUtils.UpdateInfoEventHandler UpdateCodeEvent;

        #region private property
        /// <summary>
        /// Guards _packageInfoList, which is filled by AddToHistory and drained by UpdatePack.
        /// </summary>
        private static Object _lockPackList = new Object();
        /// <summary>
        /// Shown in the code column when a result has no code; GetCurrentCodeRate compares rows
        /// against it to count unread packages.
        /// </summary>
        public const string _strNoRead = "NoRead";
        /// <summary>
        /// Cap on stored efficiency points; at one point per 30 seconds, 600 points cover five
        /// hours.
        /// </summary>
        private const int _listEfficiencyCount = 600;      //能效图显示时间线
        private FusionMessage _imgDiskMsg = new FusionMessage();
        /// <summary>
        /// Row number of the last added package; incremented before use, so the first row after a
        /// clear is 1.
        /// </summary>
        private int _indexId;  // 包逆序编号
        /// <summary>
        /// Keys 0 to 3 are set to true by the constructor.
        /// </summary>
        public Dictionary<int, bool> CameraCaptureStatus = new Dictionary<int,bool>();// 识读失败图片保存开关
        private MainPageModel _mainModel = new MainPageModel();
        private System.Threading.Timer _timerPackUpdate;
        private CommonConfig _commonConfig;
        private string _gridRowColor = "#26292E";    // 列表偶数行均匀背景色
        private string _gridRowTransparent = "Transparent";    // 列表单数行均匀背景透明色
        /// <summary>
        /// Upper bound for both the pending list and the displayed collection; the oldest row is
        /// dropped once either grows past it.
        /// </summary>
        private int _packageMaxCount = 200;         // 存储包裹最大量
        private ObservableCollection<OnePackageInfo> _packageInfoCollection = new ObservableCollection<OnePackageInfo>();
        /// <summary>
        /// Pending rows, newest first, not yet moved into _packageInfoCollection.
        /// </summary>
        private List<OnePackageInfo> _packageInfoList = new List<OnePackageInfo>();
        /// <summary>
        /// Guards _packCountOfHalfMinite and _listEfficiency together.
        /// </summary>
        private static Object _lockPackCount = new object();
        /// <summary>
        /// Successful packages since the last efficiency tick; reset to zero on every tick.
        /// </summary>
        private int _packCountOfHalfMinite;
        /// <summary>
        /// Weight and volume rates in effect when the shown values were last converted;
        /// UpdatePackValueByUnit divides the new rate by these to rescale existing values.
        /// </summary>
        private double weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
        private double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
        private System.Threading.Timer _timerEfficiency;
        private List<PointEntity> _listEfficiency = new List<PointEntity>();// 能效数据 
        private UpdateEfficiency UpdateEfficiencyHandle;
        /// <summary>
        /// Set by the first SetResultInfo; until then CalcEfficiency records no points, so the
        /// chart does not start with empty windows.
        /// </summary>
        private bool _flagStartScan;
        #endregion
        #endregion
        /// <summary>
        /// 包裹信息列表
        /// </summary>
        public ObservableCollection<OnePackageInfo> PackageInfoCollection
        {
            get { return _packageInfoCollection; }
        }

        /// <summary>
        /// 主界面数据
        /// </summary>
        public MainPageModel MainModel
        {
            get { return _mainModel; }
        }

        /// <summary>
        /// 公用配置
        /// </summary>
        public CommonConfig CommonConfig
        {
            get { return _commonConfig; }
        }

        /// <summary>
        /// Exposes the stored point limit so a chart can size its time axis to match.
        /// </summary>
        public int EfficiencyCount
        {
            get
            {
                return _listEfficiencyCount;
            }
        }

        public MainPageViewModel()
        {
            try
            {
                // Every camera capture switch starts enabled.
                CameraCaptureStatus[0] = true;
                CameraCaptureStatus[1] = true;
                CameraCaptureStatus[2] = true;
                CameraCaptureStatus[3] = true;

                // Starts the 500 ms transfer of pending rows into the bound collection; DeInit
                // stops it.
                _timerPackUpdate = new System.Threading.Timer(UpdatePack, null, 500, 500);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread, so the real work is posted to the dispatcher; it
        /// returns when no dispatcher is available.
        /// </summary>
        private void UpdatePack(object state)
        {
            if (Application.Current.Dispatcher == null)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    lock(_lockPackList)
                    {
                        int i;
                        // Walks the pending list from oldest to newest and inserts each at the
                        // top, so the newest ends up first. Example: pending [C, B, A] over shown
                        // [X] gives C, B, A, X.
                        for(i=_packageInfoList.Count-1;i>=0;i--)
                        {
                            _packageInfoCollection.Insert(0,_packageInfoList[i]);
                            // Trimming after each insert keeps the collection at no more than 200
                            // rows.
                            if(_packageInfoCollection.Count>_packageMaxCount)
                            {
                                _packageInfoCollection.RemoveAt(_packageInfoCollection.Count - 1);
                            }
                        }
                        // Clearing inside the same lock ensures no row added during the transfer
                        // is lost or shown twice.
                        _packageInfoList.Clear();
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the timer and camera switches are set up
        /// before the config is stored.
        /// </summary>
        public MainPageViewModel(CommonConfig commonConfig)
            : this()
        {
            _commonConfig = commonConfig;
        }

        /// <summary>
        /// The finalizer stops the timers if DeInit was never called.
        /// </summary>
        ~MainPageViewModel()
        {
            DeInit();
        }

        public void DeInit()
        {
            try
            {
                if (_timerEfficiency != null)
                {
                    // Change(-1, -1) stops further ticks before disposal; a tick already running
                    // may still finish.
                    _timerEfficiency.Change(-1, -1);
                    _timerEfficiency.Dispose();
                    _timerEfficiency = null;
                }

                if (_timerPackUpdate != null)
                {
                    _timerPackUpdate.Change(-1, -1);
                    _timerPackUpdate.Dispose();
                    _timerPackUpdate = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        public void InitData()
        {
            // Drops all subscribers, then resets the displayed values to zero with kg as the
            // weight unit.
            UpdateCodeEvent = null;

            _mainModel.CodeInfo = "";
            _mainModel.SupplyCode = "";
            _mainModel.SupplyCodeVisible = Visibility.Collapsed;
            _mainModel.RealtimeCodeSize = "0";
            _mainModel.WeightInfo = "0";
            _mainModel.WeightUnit = "kg";
            _mainModel.Length = "0";
            _mainModel.Width = "0";
            _mainModel.Height = "0";
            _mainModel.VolumeInfo = "0";
        }

        /// <summary>
        /// 识别结果展示
        /// </summary>
        /// <param name="fusionResult"></param>
        public void SetResultInfo(FusionResult fusionResult)
        {
            try
            {
                // A result with no code info is handled as an empty list, which counts as a
                // no-read.
                IList<string> lCode = (fusionResult.CodeInfo != null) ? fusionResult.CodeInfo.GetAllCodeList() : new List<string>();

                // The order matters: DisplayCodeInfo reads the displayed collection for the
                // rolling rate before AddToHistoryList queues this package.
                DisplayCodeInfo(lCode, true);
                DisplayWeightInfo(fusionResult.WeightInfo);
                DisplayVolumeInfo(fusionResult.VolumeInfo);

                // Every new row starts with the localized not-uploaded status;
                // UpdatePackUploadStatus changes it later by Guid.
                AddToHistoryList(fusionResult, SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageUnupload").ToString());

                if(_commonConfig.IsToneEnable)
                {
                    // DataState 1 selects the success tone; any other value selects the failed
                    // tone.
                    PlaySound(fusionResult.DataState == 1);
                }

                _flagStartScan = true;

                // Only results with DataState 1 count towards the hourly efficiency, whether or
                // not a code was read.
                if (fusionResult.DataState == 1)
                {
                    lock (_lockPackCount)
                    {
                        _packCountOfHalfMinite++;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Empty and null codes are removed first, so the count shown and the counters reflect real
        /// codes only.
        /// </summary>
        public void DisplayCodeInfo(IList<string> lCode, bool isResult = false)
        {
            List<string> lCodeTemp = FormatCode(lCode);

            if (isResult)
            {
                // With isResult set, the call counts as a finished package: total codes, overall
                // rate and rolling rate are all updated.
                _mainModel.CodeSizeNum += lCodeTemp.Count;
                _mainModel.CodeRateDouble = GetCodeRate(lCodeTemp.Count);
                // The window size is parsed from a language resource. A missing or non-numeric
                // value only leaves the rolling rate as it was; the result is still listed and output.
                int nPackageNum;
                if (int.TryParse(Convert.ToString(SingleInstance<LanguageResources>.GetInstance().GetResource("otherPageCurrentCodeRatePackageNum")), out nPackageNum))
                {
                    // A package counts as read when at least one non-empty code remains.
                    bool isRead = lCodeTemp.Count == 0 ? false : true;
                    _mainModel.CurrentCodeRate = SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageRealTimeRate").ToString() + GetCurrentCodeRate(nPackageNum, isRead) + " ";
                }
            }

            // The counters above are changed on the calling thread; only the realtime count and
            // the event are posted to the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _mainModel.RealtimeCodeSize = lCodeTemp.Count.ToString();
                    if (UpdateCodeEvent != null)
                    {
                        UpdateCodeEvent(lCodeTemp, _mainModel);
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("DisplayCodeInfo:{0}", ex);
                }
            }));
        }

        /// <summary>
        /// Rebuilds the optional columns: it keeps the first two and last two columns, then inserts
        /// enabled ones at index 2. Returns early when no config was given.
        /// </summary>
        public void SetGridViewColums(GridView view, bool showWeight, bool showVolume)
        {
            try
            {
                if (_commonConfig == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Warn("Common config is null.");
                    return;
                }

                // Removes indices from Count-3 down to 2. Example: with 9 columns, indices 6 to 2
                // go and 4 remain.
                for (int i = view.Columns.Count - 3; i >= 2; i--)
                {
                    view.Columns.RemoveAt(i);
                }

                // Each insert is at index 2 and pushes earlier inserts right, so the final order
                // is weight, length, width, height, volume, sort port, upload status, which is the
                // order RefreshColHeader assumes.
                ResetColVisible(view.Columns, 2, SingleInstance<LanguageResources>.GetInstance().GetResourceStr("windowsMangerUploadstatus"), _commonConfig.OutUploadStatus, "UploadStatus");
                ResetColVisible(view.Columns, 2, SingleInstance<LanguageResources>.GetInstance().GetResourceStr("windowsMangerSortPort"), _commonConfig.OutSort, "SortPort");
                ResetColVisible(view.Columns, 2, string.Format("{0}({1}³)", SingleInstance<LanguageResources>.GetInstance().GetResource("windowsMangerVolume").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit), showVolume, "VolumeInfo");
                ResetColVisible(view.Columns, 2, string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListHeight").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit), showVolume, "HeightInfo");
                ResetColVisible(view.Columns, 2, string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListWidth").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit), showVolume, "WidthInfo");
                ResetColVisible(view.Columns, 2, string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListLength").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit), showVolume, "LengthInfo");
                ResetColVisible(view.Columns, 2, string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("windowsMangerWeight").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit), showWeight, "WeightInfo");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 重量信息展示
        /// </summary>
        /// <param name="weightInfo"></param>
        public void DisplayWeightInfo(WeightResult weightInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
                    _mainModel.WeightInfo = (weightInfo.WeightValue * weightRate).ToString("#0.000").TrimEnd(new char[] { '0'}).TrimEnd(new char[] { '.' });
                    _mainModel.WeightColor = weightInfo.DataValid ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Red;
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// 体积信息展示
        /// </summary>
        /// <param name="VolumeResult"></param>
        public void DisplayVolumeInfo(VolumeResult VolumeResult)
        {
            // Length, width and height scale by the rate once and volume by its cube, then
            // CalcVolume divides by 1000. Example: with rate 1, a VolumeValue of 2000 shows "2".
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    _mainModel.Length = (VolumeResult.Length * volRate).ToString();
                    _mainModel.Width = (VolumeResult.Width * volRate).ToString();
                    _mainModel.Height = (VolumeResult.Height * volRate).ToString();
                    _mainModel.VolumeInfo = CalcVolume(VolumeResult.VolumeValue * volRate * volRate * volRate);
                    _mainModel.VolumeColor = VolumeResult.DataValid ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Red;
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// 接收到的投包机消息
        /// </summary>
        /// <param name="fusionMsg"></param>
        public void DisplayMessageInfo(FusionMessage fusionMsg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Type 0 shows the OK icon on green; any other type shows the NG icon on red.
                    if (fusionMsg.Message.Type == 0)
                    {
                        _mainModel.StatusImg = new BitmapImage(new Uri(@"../../Resources/Img/icon_ok.png", System.UriKind.RelativeOrAbsolute));
                        _mainModel.StatusBackColor = new BrushConverter().ConvertFrom("#04AB3D") as Brush;
                    }
                    else
                    {
                        _mainModel.StatusImg = new BitmapImage(new Uri(@"../../Resources/Img/icon_ng.png", System.UriKind.RelativeOrAbsolute));
                        _mainModel.StatusBackColor = new BrushConverter().ConvertFrom("#9E0B0B") as Brush;
                    }
                    _mainModel.StatusMsg = fusionMsg.Message.Msg;

                    // The message is also stored as the window manager's current status.
                    SingleInstance<WindowsManger>.GetInstance().CurrentStatus = fusionMsg;
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Treats each comma-separated part of Msg as a resource key and joins the localized texts
        /// with commas. Example: "a,b" becomes the texts for a and b joined by a comma. Trim
        /// removes only the trailing or leading commas.
        /// </summary>
        public void DisplayMessageInfo(LogInfo logInfo)
        {
            string displayMsg = "";
            string[] msgSplits = logInfo.Msg.Split(new char[] { ',' });
            foreach(string msgTemp in msgSplits)
            {
                displayMsg += string.Format("{0},",SingleInstance<LanguageResources>.GetInstance().GetResourceStr(msgTemp));
            }
            displayMsg = displayMsg.Trim(new char[]{','});
            DisplayRealLog(logInfo.Type, displayMsg);
        }

        /// <summary>
        /// 重置字体样式
        /// </summary>
        /// <param name="block"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontWeight"></param>
        public void ResetTextStyle(TextBlock block, double fontSize, FontWeight fontWeight)
        {
            block.FontSize = fontSize;
            block.FontWeight = fontWeight;
        }

        /// <summary>
        /// Replaces the grid column at colIndex instead of editing it: a star-sized column when the
        /// rate is shown, a zero-width column when it is hidden.
        /// </summary>
        public void UpdateVisible(Grid grid, bool showWeight, bool showVolume, int colIndex, bool showCodeRate)
        {
            try
            {
                _mainModel.WeightVisible = showWeight ? Visibility.Visible : Visibility.Collapsed;

                _mainModel.VolumeVisible = showVolume ? Visibility.Visible : Visibility.Collapsed;

                // The rate is shown only if the caller asks for it and the config allows it; a
                // false request stays false.
                showCodeRate = showCodeRate ? _commonConfig.ShowRecognitionRate : showCodeRate;
                _mainModel.RecognitionRateVisible = showCodeRate ? Visibility.Visible : Visibility.Collapsed;
                grid.ColumnDefinitions.RemoveAt(colIndex);
                if (_mainModel.RecognitionRateVisible == Visibility.Visible)
                {
                    grid.ColumnDefinitions.Insert(colIndex, new ColumnDefinition());
                }
                else
                {
                    ColumnDefinition codeRateColDefinition = new ColumnDefinition();
                    codeRateColDefinition.Width = new GridLength(0);
                    grid.ColumnDefinitions.Insert(colIndex, codeRateColDefinition);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Clears the bound collection directly, unlike the other methods, so it is expected to be
        /// called on the dispatcher thread. It resets row numbering and all counters.
        /// </summary>
        public void ClearPackList()
        {
            try
            {
                _packageInfoCollection.Clear();
                _indexId = 0;
                _mainModel.CodeSizeNum = 0;
                _mainModel.CodeRate = "-";
                // CodeRateDouble starts at 100 rather than 0 after a clear.
                _mainModel.CodeRateDouble = 100;
                _mainModel.NoReadPackage = 0;
                _mainModel.AllPackage = 0;
                _mainModel.EfficiencyMax = 0;
                _mainModel.EfficiencyLatest = 0;

                lock(_lockPackList)
                {
                    _packageInfoList.Clear();
                }

                // Efficiency history and the current window count are cleared under their shared
                // lock, so a concurrent tick sees both reset.
                lock (_lockPackCount)
                {
                    _listEfficiency.Clear();
                    _packCountOfHalfMinite = 0;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Looks in the pending list first, then in the shown rows, and updates only the first row
        /// whose Guid matches; an unknown Guid changes nothing.
        /// </summary>
        public void UpdatePackUploadStatus(string guid, string uploadStatus)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    lock(_lockPackList)
                    {
                        foreach (OnePackageInfo pack in _packageInfoList)
                        {
                            if (pack.Guid.Equals(guid))
                            {
                                pack.UploadStatus = uploadStatus;
                                return;
                            }
                        }

                        foreach (OnePackageInfo pack in _packageInfoCollection)
                        {
                            if (pack.Guid.Equals(guid))
                            {
                                pack.UploadStatus = uploadStatus;
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Rescales shown values after the unit rates change. The factor is new rate divided by the
        /// rate stored at the last conversion, and the stored rates are updated before use so the
        /// next call works from these values. Example: 1 to 1000 gives factor 1000, so weight "1.5"
        /// becomes "1500".
        /// </summary>
        public void UpdatePackValueByUnit()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    double weightConvertRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate / weightRate;
                    double volConvertRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate / volRate;

                    weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
                    volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    _mainModel.WeightInfo = (Convert.ToDouble(_mainModel.WeightInfo) * weightConvertRate).ToString();
                    _mainModel.Length = (Convert.ToDouble(_mainModel.Length) * volConvertRate).ToString();
                    _mainModel.Width = (Convert.ToDouble(_mainModel.Width) * volConvertRate).ToString();
                    _mainModel.Height = (Convert.ToDouble(_mainModel.Height) * volConvertRate).ToString();
                    // Volume is scaled by the cube of the length factor.
                    double showVolume = Convert.ToDouble(_mainModel.VolumeInfo) * volConvertRate * volConvertRate * volConvertRate;
                    // When scaling up, the volume is truncated to an integer. Otherwise it is
                    // formatted to three decimals with trailing zeros removed, and GetVolValue
                    // drops a bare trailing dot. Example: 0.5 gives "0.5" and 2 gives "2".
                    if (volConvertRate > 1)
                    {
                        _mainModel.VolumeInfo = ((int)showVolume).ToString();
                    }
                    else
                    {
                        _mainModel.VolumeInfo = GetVolValue(showVolume.ToString("#0.000").TrimEnd(new char[] { '0' }));
                    }

                    // Pending rows are updated under the lock; the shown rows are only touched on
                    // the dispatcher thread, which this code already runs on.
                    lock (_lockPackList)
                    {
                        foreach (OnePackageInfo pack in _packageInfoList)
                        {
                            UpdatePackWeightAndVol(pack, weightConvertRate, volConvertRate, showVolume);
                        }
                    }

                    foreach (OnePackageInfo pack in _packageInfoCollection)
                    {
                        UpdatePackWeightAndVol(pack, weightConvertRate, volConvertRate, showVolume);
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("UpdatePackUploadStatus:{0}", ex);
                }

            }));
        }

        public void AddCodeInfo(object code)
        {
            try
            {
                // A null code is ignored; anything else is passed on as its ToString text.
                if (code == null)
                {
                    return;
                }

                string codeStr = code.ToString();
                ComponentCoreUtils componentCoreUtils = new ComponentCoreUtils();
                componentCoreUtils.AddCodeInfo(codeStr);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Each call replaces the chart callback, but the 30 second timer is created only once. The
        /// first tick comes 30 seconds after the first call.
        /// </summary>
        public void StartCalcEfficiency(UpdateEfficiency updateEfficiencyHandle)
        {
            UpdateEfficiencyHandle = updateEfficiencyHandle;

            if (_timerEfficiency == null)
            {
                _timerEfficiency = new System.Threading.Timer(CalcEfficiency, null, 30000, 30000);
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while ticks keep adding
        /// points.
        /// </summary>
        public List<PointEntity> GetEfficiencyList()
        {
            List<PointEntity> entitiesTemp = new List<PointEntity>();
            lock (_lockPackCount)
            {
                entitiesTemp.AddRange(_listEfficiency);
            }
            return entitiesTemp;
        }

        public void SetSoftAuthorizationInfo(SoftAuthorizationInfo info)
        {
            try
            {
                // A positive day count fills the remaining-time template with the days; zero or
                // negative shows the expired text. Either way the notice is made visible.
                if(info.Days>0)
                {
                    string strResource = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("SoftwareLastTime");
                    _mainModel.SoftAuthorizationTime = string.Format(strResource, info.Days);
                }
                else
                {
                    _mainModel.SoftAuthorizationTime = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("SoftwareExpired");
                }

                _mainModel.SoftAuthorizationVisible = Visibility.Visible;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #region private function
        /// <summary>
        /// Removes the last character when nothing follows the last dot. Example: "2." becomes "2",
        /// while "2.5" and "0.25" are returned as they are.
        /// </summary>
        private string GetVolValue(string volValue)
        {
            if (volValue.Split(new char[] { '.' }).Length > 1)
            {
                if (string.IsNullOrEmpty(volValue.Split(new char[] { '.' })[1]))
                {
                    return volValue.Substring(0, volValue.Length - 1);
                }
            }
            return volValue;
        }

        /// <summary>
        /// 添加到列表
        /// </summary>
        /// <param name="onePackageInfo"></param>
        /// <param name="dataState"></param>
        private void AddToHistory(OnePackageInfo onePackageInfo, int dataState)
        {
            try
            {
                lock(_lockPackList)
                {
                    _packageInfoList.Insert(0, onePackageInfo);
                    if (_packageInfoList.Count > _packageMaxCount)
                    {
                        _packageInfoList.RemoveAt(_packageInfoList.Count - 1);
                    }
                }
            }
            catch(Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            if (!string.IsNullOrEmpty(onePackageInfo.FunsionState))
            {
                DisplayRealLog(dataState==1 ? (int)LogType.Normal : (int)LogType.Major ,onePackageInfo.FunsionState);
            }
        }

        /// <summary>
        /// Counts the package in the overall totals unless nCodeSize is -1, then returns the
        /// percentage read to two decimals. Example: 10 packages with 2 no-reads give 80. With no
        /// packages the result is 0.
        /// </summary>
        private double GetCodeRate(int nCodeSize)
        {
            try
            {

                if (nCodeSize != -1)
                {
                    if (nCodeSize == 0)
                    {
                        _mainModel.NoReadPackage += 1;
                    }
                    _mainModel.AllPackage += 1;
                }
                // 识读率 = 识读成功包裹数 / 正常包裹总数
                double dataRealTime = (_mainModel.AllPackage == 0) ? 0f : (float)(_mainModel.AllPackage - _mainModel.NoReadPackage) / (float)_mainModel.AllPackage;

                return Math.Round((dataRealTime * 100), 2);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Rolling rate over the current package plus up to nPackageNum-1 newest shown rows; rows
        /// still pending are not included. Example: window 5, current read, 4 shown rows with one
        /// NoRead gives 4/5, shown as "80 %". A window of 1 or less considers only the current
        /// package.
        /// </summary>
        private string GetCurrentCodeRate(int nPackageNum, bool isRead)
        {
            try
            {
                int packageNumTemp = 1;
                int noReadNumTemp = isRead ? 0 : 1;
                for (int i = 0; i < nPackageNum - 1; i++)
                {
                    if (i >= _packageInfoCollection.Count)
                    {
                        break;
                    }
                    packageNumTemp++;
                    // 不读码条码标识
                    if (_packageInfoCollection[i].CodeInfo == _strNoRead)
                    {
                        noReadNumTemp++;
                    }
                }
                double currentRate = (double)(packageNumTemp - noReadNumTemp) / (double)packageNumTemp;
                currentRate = Math.Round(currentRate * 100, 2);
                return currentRate.ToString() + " %";
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                // On error it returns "1" in place of a percentage.
                return "1";
            }
        }

        /// <summary>
        /// Divides the already scaled volume by 1000 and uses the default double formatting.
        /// </summary>
        private string CalcVolume(double volumeValue)
        {
            string vol;
            try
            {
                vol = (volumeValue / 1000).ToString();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                vol = "0";
            }

            return vol;
        }

        /// <summary>
        /// Inserts a column bound to bindStr at the given index only when visible; a hidden column
        /// is simply not added.
        /// </summary>
        private void ResetColVisible(GridViewColumnCollection collection,int index,string header,bool visible,string bindStr)
        {
            if (visible)
            {
                GridViewColumn col = new GridViewColumn();
                col.Header = header;
                col.DisplayMemberBinding = new Binding(bindStr);
                collection.Insert(index, col);
            }
        }

        /// <summary>
        /// Relabels headers in place after a language or unit change, starting at column 2 in the
        /// same order SetGridViewColums inserts them. The flags must match the ones used when the
        /// columns were built, or headers shift onto the wrong columns.
        /// </summary>
        public void RefreshColHeader(GridView view, bool showWeight, bool showVolume)
        {
            try
            {
                int nColIndex = 2;
                if (showWeight)
                {
                    view.Columns[nColIndex].Header = string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("windowsMangerWeight").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit);
                    nColIndex++;
                }
                if (showVolume)
                {
                    view.Columns[nColIndex].Header = string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListLength").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit);
                    nColIndex++;
                    view.Columns[nColIndex].Header = string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListWidth").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit);
                    nColIndex++;
                    view.Columns[nColIndex].Header = string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageListHeight").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit);
                    nColIndex++;
                    view.Columns[nColIndex].Header = string.Format("{0}({1}³)", SingleInstance<LanguageResources>.GetInstance().GetResource("windowsMangerVolume").ToString(), SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit);
                    nColIndex++;
                }
                if (_commonConfig.OutSort)
                {
                    view.Columns[nColIndex].Header = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("windowsMangerSortPort");
                    nColIndex++;
                }
                if (_commonConfig.OutUploadStatus)
                {
                    view.Columns[nColIndex].Header = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("windowsMangerUploadstatus");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Returns a new list with null and empty codes removed; the input is not changed.
        /// </summary>
        private List<string> FormatCode(IList<string> lCode)
        {
            List<string> codeResult = new List<string>();
            foreach (string code in lCode)
            {
                if (!string.IsNullOrEmpty(code))
                {
                    codeResult.Add(code);
                }
            }

            return codeResult;
        }

        private void AddToHistoryList(FusionResult fusionResult, string strUploadStatus="", string strSortPortStatus="")
        {
            try
            {
                // Codes are joined with CRLF so several codes show on separate lines; missing or
                // empty code text becomes NoRead.
                string displayCode = (fusionResult.CodeInfo != null) ? fusionResult.CodeInfo.GetAllCodeString("\r\n") : _strNoRead;

                string strIndex = (++_indexId).ToString();

                // 列表偶数行均匀背景色
                string rowBackground = (_indexId%2 ==0 ) ? _gridRowTransparent : _gridRowColor;

                OnePackageInfo onePackageInfo = new OnePackageInfo(strIndex, string.IsNullOrEmpty(displayCode) ? _strNoRead : displayCode, fusionResult, strUploadStatus, strSortPortStatus, DateTime.Now, rowBackground,null);
                AddToHistory(onePackageInfo, fusionResult.DataState);
                // Output happens after the row is queued, so the row exists when its upload status
                // comes back.
                SingleInstance<OutputManger>.GetInstance().DoOutput(onePackageInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Same as AddToHistoryList, except the caller supplies the row number and code text and
        /// _indexId is not advanced.
        /// </summary>
        private void AddPackageInfo(int index, string code, FusionResult fusionResult, string strUploadStatus, string strSortPortStatus)
        {
            string rowBackground = (index % 2 == 0) ? _gridRowTransparent : _gridRowColor;
            OnePackageInfo onePackageInfo = new OnePackageInfo(index.ToString(), code, fusionResult, strUploadStatus, strSortPortStatus, DateTime.Now, rowBackground, null);

            AddToHistory(onePackageInfo, fusionResult.DataState);
            SingleInstance<OutputManger>.GetInstance().DoOutput(onePackageInfo);
        }

        /// <summary>
        /// Runs on the dispatcher. Normal and any unknown type show the OK icon; Major and Critical
        /// show NG. The text replaces the current status message.
        /// </summary>
        private void DisplayRealLog(int msgType,string msg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    switch (msgType)
                    {
                        case (int)LogType.Normal:
                            {
                                _mainModel.StatusImg = new BitmapImage(new Uri(@"../../Resources/Img/icon_ok.png", System.UriKind.RelativeOrAbsolute));
                                _mainModel.StatusBackColor = new BrushConverter().ConvertFrom("#04AB3D") as Brush;
                            }
                            break;
                        case (int)LogType.Major:
                        case (int)LogType.Critical:
                            {
                                _mainModel.StatusImg = new BitmapImage(new Uri(@"../../Resources/Img/icon_ng.png", System.UriKind.RelativeOrAbsolute));
                                _mainModel.StatusBackColor = new BrushConverter().ConvertFrom("#9E0B0B") as Brush;
                            }
                            break;
                        default:
                            {
                                _mainModel.StatusImg = new BitmapImage(new Uri(@"../../Resources/Img/icon_ok.png", System.UriKind.RelativeOrAbsolute));
                                _mainModel.StatusBackColor = new BrushConverter().ConvertFrom("#04AB3D") as Brush;
                            }
                            break;
                    }
                    _mainModel.StatusMsg = msg;
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("DisplayMessageInfo:{0}", ex);
                }
            }));
        }

        /// <summary>
        /// 进包提示音
        /// </summary>
        /// <param name="isSucess"></param>
        private void PlaySound(bool isSucess)
        {
            try
            {
                string tone = isSucess ? _commonConfig.SuccessTone : _commonConfig.FailedTone;
                PlaySoundUtils.sndPlay(tone);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Timer callback every 30 seconds. The window count is multiplied by 120 (30 s × 120 = one
        /// hour) to give an hourly rate. Example: 5 packages in a window give 600.
        /// </summary>
        private void CalcEfficiency(object state)
        {
            try
            {
                if (!_flagStartScan)
                {
                    return;
                }

                DateTime dtNow = DateTime.Now;
                int nEfficiency;
                string efficiencyTip;
                PointEntity entity = new PointEntity();
                // Only the tick that falls in the first 30 seconds of an hour gets a time label,
                // so about one point per hour is labelled.
                if (dtNow.Minute == 0 && dtNow.Second < 30)
                {
                    entity.IsShowTime = true;
                    entity.Time = string.Format("{0}:00", dtNow.Hour.ToString());
                }
                // Reading and resetting the count in one locked step ensures no package is counted
                // in two windows or lost between them.
                lock (_lockPackCount)
                {
                    nEfficiency = _packCountOfHalfMinite * 120;
                    _packCountOfHalfMinite = 0;
                    efficiencyTip = string.Format("{0}  {1}{2}",
                                                    dtNow.ToString("HH:mm:ss"),
                                                    nEfficiency,
                                                    SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageEfficiencyUnit"));

                    entity.Value = nEfficiency;
                    entity.Tip = efficiencyTip;
                    _listEfficiency.Add(entity);
                    // Beyond 600 points the oldest is dropped, keeping a sliding window.
                    if (_listEfficiency.Count > _listEfficiencyCount)
                    {
                        _listEfficiency.RemoveAt(0);
                    }
                }

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The latest and maximum rates and the chart callback are updated on the
                        // dispatcher thread.
                        _mainModel.EfficiencyLatest = entity.Value;
                        if (_mainModel.EfficiencyMax < entity.Value)
                        {
                            _mainModel.EfficiencyMax = entity.Value;
                        }

                        if (UpdateEfficiencyHandle != null)
                        {
                            UpdateEfficiencyHandle(entity);
                        }
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.Error(ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Applies the same conversion as UpdatePackValueByUnit to one stored row, computing the
        /// volume from the row's own value rather than the displayed one.
        /// </summary>
        private void UpdatePackWeightAndVol(OnePackageInfo pack, double weightConvertRate,double volConvertRate,double showVolume)
        {
            // Weight keeps up to three decimals with trailing zeros and any bare dot trimmed;
            // length, width and height keep default double formatting.
            pack.WeightInfo = (Convert.ToDouble(pack.WeightInfo) * weightConvertRate).ToString("#0.000").TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' });
            showVolume = Convert.ToDouble(pack.VolumeInfo) * volConvertRate * volConvertRate * volConvertRate;
            if (volConvertRate > 1)
            {
                pack.VolumeInfo = ((int)showVolume).ToString();
            }
            else
            {
                pack.VolumeInfo = GetVolValue(showVolume.ToString("#0.000").TrimEnd(new char[] { '0' }));
            }
            pack.LengthInfo = (Convert.ToDouble(pack.LengthInfo) *volConvertRate).ToString();
            pack.WidthInfo = (Convert.ToDouble(pack.WidthInfo) * volConvertRate).ToString();
            pack.HeightInfo = (Convert.ToDouble(pack.HeightInfo) * volConvertRate).ToString();
        }
        #endregion
    }
}
