/*
 * Acts as the shared coordinator between the main window's pages and the background component
 * services. It picks a config folder under the user profile and loads the configuration files,
 * builds and swaps the main page for the current solution, and receives string message bodies from
 * the component layer through its public callback methods. Those callbacks parse the body and
 * forward it to the registered main page (m_pMain), the page view model or the module status list,
 * moving UI changes onto the WPF dispatcher. _lockCamera guards the per-type camera lists,
 * _lockComponent guards the component dictionary and _objSolution guards the solution-loaded flag.
 * Init must run before anything touches the module status list, and SetMainWindow must run before
 * any page switch; the mini and normal switches also expect a view model created by ReloadMainPage
 * with clearDataFlag set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CodeMasterCli.Model.Configs;
using System.IO;
using System.Windows.Threading;
using CodeMasterCli.Pages.MainPage;
using CodeMasterCli.Windows;
using CodeMasterCli.ViewModel;
using System.Linq;
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Pages;
using Newtonsoft.Json;
using CodeMasterCli.Model.Show;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;
using CodeMasterCli.Pages.MenuPage;
using CodeMasterCli.Model.CoreBusiness;

namespace CodeMasterCli.Model.WindowsModule
{
    public class WindowsManger : SingleInstance<WindowsManger>
    {
        #region field

        /// <summary>
        /// Static and never changed in this class; SwitchLanguage takes the language as an argument
        /// and leaves this field as it is.
        /// </summary>
        public static int Language = 0;
        /// <summary>
        /// Creates the module status list that InitModuleStatus, UpdateCameraStatus and
        /// UpdateWeightStatus write into. Those paths dereference _moduleStatusEntity, so this must
        /// run before any of them.
        /// </summary>
        public void Init()
        {
            _moduleStatusEntity = new ModuleStatusShowList();
        }
        public static string SoftVertion = "";
        public static bool IsUseSoftEncrypt = false;
        public static bool IsSoftEncrypt;
        public static string SoftEncryptVersion = "";
        /// <summary>
        /// Loopback UDP destination port used by SwitchLanguage. Because it is a mutable static,
        /// whatever value is assigned before a language switch is the one used.
        /// </summary>
        public static int DebugCmdUdpPort = 9072;
        public static bool NeedConfirm = true;
        public static bool NeedCloseWatchDog = true;
        public static bool IsCalibrationMode = false;

        /// <summary>
        /// Name of the pipe that SwitchLanguage sends the language JSON to, through the shared
        /// NamedPipeUtils instance.
        /// </summary>
        public new const string PipeName = "CM2WatchDogPipe";
        CodeMasterMenuPage _menuPage;
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        public System.Windows.Forms.NotifyIcon NotifyIcon
        {
            get { return _notifyIcon; }
            set { _notifyIcon = value; }
        }
        /// <summary>
        /// switch UI page according to the current solution
        /// </summary>
        public MainWindow m_wMain;

        /// <summary>
        /// Components keyed by their id and filled from registration messages. Entries are
        /// overwritten by id and never removed in this class, and the methods below hold
        /// _lockComponent while reading or writing it.
        /// </summary>
        Dictionary<int, CodeMasterCli.Model.CoreBusiness.ComponentModel> _dicComponentInfo = new Dictionary<int, CodeMasterCli.Model.CoreBusiness.ComponentModel>();
        public Dictionary<int, CodeMasterCli.Model.CoreBusiness.ComponentModel> DicComponentInfo
        {
            get
            {
                lock (_lockComponent)
                    return _dicComponentInfo;
            }
        }
        /// <summary>
        /// Image-save flags. InitModuleAndConfig fills them once while the value is still null, and
        /// UpdateImageSaveStatus overwrites them field by field, creating the object itself if a
        /// push arrives first.
        /// </summary>
        public ImageEnableConfig ImageConfig = null;

        CodeMasterCli.Model.JsonDataStruct.FusionMessage m_fCurrentStatus = new CodeMasterCli.Model.JsonDataStruct.FusionMessage();

        public CodeMasterCli.Model.JsonDataStruct.FusionMessage CurrentStatus
        {
            get { return m_fCurrentStatus; }
            set { m_fCurrentStatus = value; }
        }
        // code page window state
        WindowState _windowState = WindowState.Maximized;
        ComponentMsgUtils _msgUtils = new ComponentMsgUtils();
        ComponentCoreUtils _coreUtils = new ComponentCoreUtils();

        public ComponentCoreUtils CoreUtils
        {
            get { return _coreUtils; }
        }

        /// <summary>
        /// Holds the last Frame built by SetMiniMainPage or ReloadMainPage. It is static, so every
        /// instance shares it.
        /// </summary>
        static Frame m_fFrame = null;
        /// <summary>
        /// The page that registered itself through SetCurrentMainPage. Most callbacks skip their
        /// page work while this is null.
        /// </summary>
        MainPageInterface m_pMain;
        MainPageViewModel _viewModel;
        private string _configPath;
        /// <summary>
        /// File names relative to the Configs subfolder that InitSysConfig and InitOthersConfig
        /// build from _configPath.
        /// </summary>
        private string _commonConfigPath = "CommonParasConfig.xml";
        private string _outputConfigPath = "OutputConfig.xml";
        private string _rollWeightConfigPath = "RollWeightConfig.xml";
        private string _tcpFilterConfigPath = "TcpFilterConfig.xml";
        private string _othersConfigPath = "OthersConfig.xml";
        /// <summary>
        /// These config objects are created empty here and filled only by InitSysConfig or
        /// InitOthersConfig. CommonConfig is also handed to each new MainPageViewModel.
        /// </summary>
        public CommonConfig CommonConfig = new CommonConfig();
        public OutputConfig OutputConfig = new OutputConfig();
        public OthersConfig OthersConfig = new OthersConfig();
        public TcpFilterConfig FilterConfig = new TcpFilterConfig();
        /// <summary>
        /// Receives the decoded codes from SetResultInfo as history and is shut down in DeInit.
        /// </summary>
        public TcpFilterServerManager TcpFilterManager = new TcpFilterServerManager();
        public RollWeightParas RollWeightConfig = new RollWeightParas();
        /// <summary>
        /// The Update*SDKVersion callbacks copy parsed values into these same instances and never
        /// replace them.
        /// </summary>
        public SDKVersionIndustrial SDKVersionIndustrial = new SDKVersionIndustrial();
        public SDKVersionSmart SDKVersionSmart = new SDKVersionSmart();
        public SDKVersionVolume SDKVersionVolume = new SDKVersionVolume();
        /// <summary>
        /// Camera lists keyed by camera type constant. Each list object is created once and then
        /// cleared and refilled in place, so any reference taken to it sees later updates. Guarded
        /// by _lockCamera.
        /// </summary>
        private Dictionary<int, List<CameraInfo>> _cameraInfoDic = new Dictionary<int, List<CameraInfo>>();

        /// <summary>
        /// Raised from UpdateWeight with the module status when the line-scan cleaning module
        /// reports. Handlers run on the thread that called UpdateWeight, which is the dispatcher
        /// thread for UpdateWeightStatus.
        /// </summary>
        public event LineScanCleaningStatusChanged LineScanCleaningStatusChangedEvent;
        private ModuleStatusShowList _moduleStatusEntity;

        public ModuleStatusShowList ModuleStatusEntity
        {
            get
            {
                return _moduleStatusEntity;
            }
        }

        /// <summary>
        /// Static lock that guards _cameraInfoDic and its lists, and also the module-status camera
        /// collections while they are rebuilt or updated.
        /// </summary>
        static object _lockCamera = new object();

        ComponentGatewayUtils _gatewayUtils = new ComponentGatewayUtils();
        /// <summary>
        /// The last gateway plugin state pushed through UpdateGatewayPluginVisible. Page rebuilds
        /// reapply it through UpdateGatewayInfo.
        /// </summary>
        private bool _isGatewayEnabled = false;
        public bool IsGatewayEnabled
        {
            get { return _isGatewayEnabled; }
        }

        #endregion

        #region Func
        /// <summary>
        /// Picks the config root under USERPROFILE. The first folder is used if it already exists;
        /// otherwise the second folder is used and created when missing. Both paths end in a
        /// backslash, so later code appends "Configs" directly. Errors are only logged.
        /// </summary>
        public WindowsManger()
        {
            try
            {
                string profile = Environment.GetEnvironmentVariable("USERPROFILE");
                _configPath = string.Format("{0}\\CodeMaster\\Configs\\CMCodeMasterClient\\", profile);
                if (!Directory.Exists(_configPath))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("Apply new path:CodePlatform");
                    _configPath = string.Format("{0}\\CodePlatform\\Configs\\CMCodeMasterClient\\", profile);
                    if (!Directory.Exists(_configPath))
                    {
                        Directory.CreateDirectory(_configPath);
                    }
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("Apply old path:CodeMaster");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// Builds the menu page with this manager and places it in the window's menu frame.
        /// ReloadMainPage later reads that frame's content to choose between the mini and normal
        /// layouts.
        /// </summary>
        public void SetMainWindow(MainWindow wMain)
        {
            SingleInstance<Logger>.GetInstance().log.Info("Set Main Windows");
            m_wMain = wMain;
            _menuPage = new CodeMasterMenuPage(this.m_wMain, this);
            m_wMain.fMenuPage.Content = _menuPage;
        }

        /// <summary>
        /// Forces the compact page whatever the solution's previewModel: width 1186, with height
        /// pinned to the 418 minimum. It calls _viewModel.InitData, so a view model must already
        /// exist, and it then reapplies the stored gateway state through UpdateGatewayInfo.
        /// </summary>
        public void SetMiniMainPage()
        {
            m_wMain.Width = 1186;
            m_wMain.MinHeight = 418;
            m_wMain.Height = m_wMain.MinHeight;
            _viewModel.InitData();
            var pPage = new MiniMainPage(_viewModel,_coreUtils.SolutionCur);
            m_fFrame = new Frame() { Content = pPage };
            updateFrameStatus(m_fFrame);
            UpdateGatewayInfo(_isGatewayEnabled);
        }

        /// <summary>
        /// Restores the window state last saved by ChangeWindowState (Maximized until then) and
        /// sets 1336 by 768. It then rebuilds through ReloadMainPage without clearing, so the
        /// existing view model and its data are kept. ReloadMainPage still chooses the page from
        /// the menu page's size flag.
        /// </summary>
        public void SetNormalMainPage()
        {
            m_wMain.WindowState = _windowState;
            m_wMain.Width = 1336;
            m_wMain.MinHeight = 768;
            m_wMain.Height = m_wMain.MinHeight;
            _viewModel.InitData();
            ReloadMainPage(_coreUtils.SolutionCur);
        }
        /// <summary>
        /// Selects the solution through the core utils. Only on success does it rebuild the page
        /// with a fresh view model, because clearDataFlag is true.
        /// </summary>
        public bool SetSolution(string solutionName)
        {
            if(_coreUtils.SetSolution(solutionName))
            {
                ReloadMainPage(_coreUtils.SolutionCur,true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Makes the same selection as SetSolution but leaves the page and the view model
        /// untouched.
        /// </summary>
        public bool SetSolutionId(string solutionName)
        {
            return _coreUtils.SetSolution(solutionName);
        }
        /// <summary>
        /// Builds a new Frame for the given solution and installs it in the main frame. With
        /// clearDataFlag set, the old view model is shut down and replaced by one built from
        /// CommonConfig; otherwise the current one is reused. A null solution is only logged.
        /// </summary>
        public void ReloadMainPage(Solution solution, bool clearDataFlag = false)
        {
            try
            {
                if (solution != null)
                {
                    m_fFrame = new Frame();
                    if (clearDataFlag)
                    {
                        if (_viewModel != null)
                        {
                            _viewModel.DeInit();
                        }
                        _viewModel = new MainPageViewModel(CommonConfig);
                    }

                    // The mini layout follows the menu page's own size flag. Any other menu
                    // content, or none at all, counts as the normal layout.
                    bool isMiniSize = false;
                    if (m_wMain.fMenuPage != null)
                    {
                        //WindowSize == mini --> true
                        //WindowSize == maxi --> false
                        isMiniSize = (m_wMain.fMenuPage.Content is CodeMasterMenuPage) ? (m_wMain.fMenuPage.Content as CodeMasterMenuPage).GetWindowSizeType() : false;
                    }
                    if (isMiniSize)
                    {
                        
                        m_fFrame.Content = new MiniMainPage(_viewModel, solution);
                    }
                    else
                    {
                        // previewModel picks the page: "0" gives the normal page, "1" the DWS page
                        // and "2" the package-track page. Any other value leaves the new frame
                        // empty, yet that empty frame still replaces the current one below.
                        switch (solution.previewModel)
                        {
                            case "0":
                            {
                                m_fFrame.Content = new NormalMainPage(_viewModel, solution.showWeight, solution.showVolume, solution.showCodeRate);
                                break;
                            }
                            case "1":
                            {
                                m_fFrame.Content = new DWSMainPage(_viewModel, solution.showWeight, solution.showVolume, solution.showCodeRate);
                                break;
                            }
                            case "2":
                            {
                                m_fFrame.Content = new PackageTrackMainPage(_viewModel, solution.showWeight, solution.showVolume, solution.showCodeRate);
                                break;
                            }
                            default:
                            {
                                break;
                            }
                        }
                    }
                    
                    updateFrameStatus(m_fFrame);
                    UpdateGatewayInfo(_isGatewayEnabled);
                    // memory optimize
                    GC.Collect();
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Error("Current solution is null.");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Swaps the window's main frame content and forces a layout pass immediately.
        /// </summary>
        private void updateFrameStatus(Frame frame)
        {
            m_wMain.fMainPage.Content = frame;
            m_wMain.fMainPage.UpdateLayout();
        }
        public void SetCurrentMainPage(MainPageInterface pPage)
        {
            SingleInstance<Logger>.GetInstance().log.Debug("Set Main Page.");
            m_pMain = pPage;
        }

        public void UpdateMainPageView()
        {
            if (m_pMain != null)
            {
                m_pMain.UpdateMainPageDisplay();
            }
        }

        public MainPageInterface GetCurrentMainPage()
        {
            return m_pMain;
        }

        public void ChangeWindowState(WindowState state)
        {
            _windowState = state;
        }

        /// <summary>
        /// Guards only _isSolutionInited, which InitSolution, IsSolutionInited and
        /// ComponentRegistChanged read or write.
        /// </summary>
        static object _objSolution = new object();
        bool _isSolutionInited = false;
        
        /// <summary>
        /// Raw body of the latest non-empty registration message, kept exactly as received.
        /// </summary>
        string _componentRegistChangedMsg = string.Empty;
        public string ComponentRegistChangedMsg { get { return _componentRegistChangedMsg; } }

        /// <summary>
        /// Loads the solution list through the core utils. Only on success does it set the flag
        /// that stops ComponentRegistChanged from retrying. A failure or an exception returns false
        /// and leaves the flag unchanged.
        /// </summary>
        public bool InitSolution()
        {
            try
            {
                bool initSuccess = _coreUtils.GetSolutionList();
                if (initSuccess)
                {
                    lock (_objSolution)
                    {
                        _isSolutionInited = initSuccess;
                        SingleInstance<Logger>.GetInstance().log.Info("Init Sol success.");
                    }
                }
                return initSuccess;
            }
            catch(Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }

        public bool IsSolutionInited()
        {
            bool isInit = false;
            lock (_objSolution)
            {
                isInit = _isSolutionInited;
            }
            return isInit;
        }

        public void StartListenMsg()
        {
            _msgUtils.Init();
        }

        /// <summary>
        /// Tears down in this order: message listener, view model, menu page, then the TCP filter
        /// manager. A throw in any step skips the remaining steps and is only logged.
        /// </summary>
        public void DeInit()
        {
            try
            {
                _msgUtils.DeInit();
                if (_viewModel != null)
                {
                    _viewModel.DeInit();
                }
                if(_menuPage != null)
                {
                    _menuPage.DeInit();
                }
                TcpFilterManager.DeInit();
            }
            catch(Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public Solution GetSolution()
        {
            return _coreUtils.SolutionCur;
        }
        public List<Solution> GetSolutionList()
        {
            return _coreUtils.SolutionList;
        }

        public void CheckLogin()
        {
            _coreUtils.CheckLogin();
        }
        
        /// <summary>
        /// Returns a new list holding the cached CameraInfo objects for the type, so callers can
        /// iterate it outside the lock while updates refill the cache. The items themselves are
        /// shared, not copied. An unknown type gives an empty list.
        /// </summary>
        public List<CameraInfo> GetCameraList(int cameraType)
        {
            List<CameraInfo> resList = new List<CameraInfo>();
            List<CameraInfo> curList = null;
            lock (_lockCamera)
            {
                if (_cameraInfoDic.TryGetValue(cameraType,out curList) && curList != null)
                {
                    resList.AddRange(curList);
                }
            }
            return resList;
        }

        /// <summary>
        /// Forwards to the view model and does nothing until one exists.
        /// </summary>
        public void RefreshUploadStatus(string guid,string uploadStatus)
        {
            if (_viewModel != null)
            {
                _viewModel.UpdatePackUploadStatus(guid, uploadStatus);
            }
        }

        // do module request aync
        public void InitModuleAndConfig()
        {
            // Module status is requested first. The static IsExit flag then stops further blocking
            // requests during shutdown. The image config is fetched only while it is null, so a
            // value already pushed by UpdateImageSaveStatus is kept.
            InitModuleStatus();
            if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
            {
                return;
            }
            
            if (ImageConfig == null)
            {
                ImageConfig = _coreUtils.GetImageSaveEnable();
            }
        }

        //set preview handle to mediaPlay
        public void SetPreviewHandle(int handle)
        {
            // Handles of zero or less are ignored. Valid handles are passed to the gateway utils
            // on a thread-pool task after a 30 ms pause, so the caller returns at once.
            if (handle<=0)
            {
                return;
            }

            Task.Run(()=>
            {
                Thread.Sleep(30);
                _gatewayUtils.SetPreviewHandle(handle);
            });
        }
        // get system para from file configure
        public void InitSysConfig()
        {
            try
            {
                // _configPath ends in a backslash, so this names the Configs subfolder of the
                // chosen root.
                string configPath = _configPath + "Configs";
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                // CommonConfig and RollWeightConfig receive whatever SolutionNameCur holds at call
                // time, so this call belongs after a solution has been selected.
                CommonConfig.Init(configPath + "\\" + _commonConfigPath, _coreUtils.SolutionNameCur);
                OutputConfig.Init(configPath + "\\" + _outputConfigPath);
                RollWeightConfig.Init(configPath + "\\" + _rollWeightConfigPath, _coreUtils.SolutionNameCur);
                FilterConfig.Init(configPath + "\\" + _tcpFilterConfigPath);
            }
            catch(Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Uses the same folder as InitSysConfig but has no try/catch, so IO errors reach the
        /// caller. The others config is not tied to a solution.
        /// </summary>
        public void InitOthersConfig()
        {
            string configPath = _configPath + "Configs";
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            OthersConfig.Init(configPath + "\\" + _othersConfigPath);
        }       

        /// <summary>
        /// Wraps the message as JSON with a fixed module name, a millisecond timestamp and the
        /// type, then hands the UTF-8 bytes to the debug-info SDK. A non-zero return code is logged
        /// with its value, and exceptions are only logged.
        /// </summary>
        public void SendMsgToDebugInfo(DebugInfoTypeEnum infoType, string msg)
        {
            try
            {
                DebugInfo info = new DebugInfo();
                info.ModuleName = "CMCodePlatform";
                info.Msg = msg;
                info.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                info.Type = infoType;
                string sendMsg = JsonConvert.SerializeObject(info);
                byte[] msgByte = Encoding.UTF8.GetBytes(sendMsg);
                // 调用SDK接口,主动上报KPI
                int nRet = CMDebugInfoSDKUtils.CMDebugInfoSendData(msgByte, msgByte.Length);
                if (0 != nRet)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[errorCode={0}] Send msg failed.", nRet);
                }
                    
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        // handle msg 
        #region callback
        public void SwitchLanguage(int language,bool refreshMainPage)
        {
            // Optionally refreshes the current page's texts, then announces the language to three
            // receivers in turn: the server post, a UDP datagram to loopback on DebugCmdUdpPort
            // from an OS-chosen local port, and the named pipe with a 3000 timeout. For language
            // 1, the first two get {"SwitchLanguage":1} and the pipe gets {"Language":1}. All
            // three share one try, so a failure in an earlier channel skips the later ones.
            try
            {
                if (refreshMainPage)
                {
                    if (m_pMain != null)
                    {
                        m_pMain.SwitchLanguage();
                    }
                }

                JObject json = new JObject();
                json["SwitchLanguage"] = language;
                string sWatch = JsonConvert.SerializeObject(json);
                CMComponentSDKUtils.CMPostMessageToServer(20003, sWatch, sWatch.Length);

                //notify component to switch language
                IPEndPoint osdEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), DebugCmdUdpPort);
                byte[] osdbuff = Encoding.Default.GetBytes(sWatch);
                UdpClient osdUdpClient = new UdpClient(0);
                osdUdpClient.Send(osdbuff, osdbuff.Length, osdEndPoint);
                osdUdpClient.Close();

                //notify cameraAdaptor to switch language
                JObject json2 = new JObject();
                json2["Language"] = language;
                SingleInstance<NamedPipeUtils>.GetInstance().SendCmdToPipeServer(PipeName, JsonConvert.SerializeObject(json2), 3000);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Parses and shows weight only while a main page is registered and a view model exists.
        /// With no page registered, the body is not even parsed.
        /// </summary>
        public void SetWeightInfo(string strBody)
        {
            try
            {
                if (m_pMain != null)
                {
                    var weightResult = JsonConvert.DeserializeObject<CodeMasterCli.Model.JsonDataStruct.WeightResult>(strBody);
                    if (_viewModel != null)
                    {
                        _viewModel.DisplayWeightInfo(weightResult);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Uses the same gating as SetWeightInfo, for volume results.
        /// </summary>
        public void SetVolumeInfo(string strBody)
        {
            try
            {
                //add this code for get volume data by volume sdk
                if (m_pMain != null)
                {
                    var volumeResult = JsonConvert.DeserializeObject<CodeMasterCli.Model.JsonDataStruct.VolumeResult>(strBody);
                    if (_viewModel != null)
                    {
                        _viewModel.DisplayVolumeInfo(volumeResult);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        //chenck code result 
        public void SetResultInfo(string strBody)
        {
            // The result goes to the page when one is registered, and its codes are always added
            // to the TCP filter history. A null result or a null CodeInfo throws at the history
            // step and is only logged, though the page may already have received it.
            try
            {
                CodeMasterCli.Model.JsonDataStruct.FusionResult oResult = JsonConvert.DeserializeObject<CodeMasterCli.Model.JsonDataStruct.FusionResult>(strBody);
                if (m_pMain != null)
                {
                    m_pMain.SetResultInfo(oResult);
                }
                if (TcpFilterManager != null)
                {
                    TcpFilterManager.AddCodeToHistory(oResult.CodeInfo.GetAllCodeList());
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        // supplement request
        public void SupplyCode(string strBody)
        {
            // Only the "SuppleCodeReq" command triggers the page's supply action. Missing or
            // unknown commands are logged at debug level. A body that is valid JSON but not an
            // object fails the JObject cast and ends in the catch.
            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(strBody);
                if (jobj == null || jobj["Command"] == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(strBody);
                    return;
                }
                switch (jobj["Command"].ToString())
                {
                    case "SuppleCodeReq":
                        {
                            // supplement supplyCode button
                            if (m_pMain != null)
                            {
                                m_pMain.SupplyCode();
                            }
                            break;
                        }
                    default:
                        {
                            SingleInstance<Logger>.GetInstance().log.Debug(strBody);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// 处理执行状态
        /// </summary>
        /// <param name="strBody"></param>
        public void SetUploadStatus(string strBody)
        {
            // Maps the numeric status to a localized string: 1 uses the historyPageUnuploadFailed
            // resource and 2 uses historyPageUpload. Any other value logs a warning and updates
            // nothing. The row is located by FusionResultIndex, the same key RefreshUploadStatus
            // takes as guid.
            try
            { 
                CodeMasterCli.Model.ComponentMsg.UploadStatusMsg uploadStatusMsg = JsonConvert.DeserializeObject<CodeMasterCli.Model.ComponentMsg.UploadStatusMsg>(strBody);
                if(uploadStatusMsg == null || _viewModel == null)
                {
                    return;
                }
                string status = "";
                switch(uploadStatusMsg.UploadStatus)
                {
                    case 1:
                        {
                            status = (string)CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("historyPageUnuploadFailed");
                            break;
                        }
                    case 2:
                        {
                            status = (string)CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("historyPageUpload");
                            break;
                        }
                    default:
                        {
                            SingleInstance<Logger>.GetInstance().log.WarnFormat("[uploadStatus={0}] UnSupport.", uploadStatusMsg.UploadStatus);
                            return;
                        }
                }
                _viewModel.UpdatePackUploadStatus(uploadStatusMsg.FusionResultIndex, status);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 处理日志信息
        /// </summary>
        /// <param name="strBody"></param>
        public void SetLogRealTime(string strBody)
        {
            // Parses the body only when a view model exists to display the entry.
            try
            {
                if (_viewModel != null)
                {
                    CodeMasterCli.Model.ComponentMsg.LogInfo logInfo = JsonConvert.DeserializeObject<CodeMasterCli.Model.ComponentMsg.LogInfo>(strBody);
                    _viewModel.DisplayMessageInfo(logInfo);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void UpdateCameraStatus(string strBody)
        {
            try
            {
                CodeMasterCli.Model.ComponentMsg.CameraStatusInfo cameraStatus = JsonConvert.DeserializeObject<CodeMasterCli.Model.ComponentMsg.CameraStatusInfo>(strBody);
                if (cameraStatus == null)
                {
                    return;
                }
                // The status panel is updated asynchronously on the dispatcher. The inner catch is
                // needed because exceptions inside a BeginInvoke callback never reach the outer
                // one.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        UpdateCamera(_moduleStatusEntity, cameraStatus);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.Error(ex);
                    }
                }));
                // The camera cache is refreshed synchronously under _lockCamera. For example, a
                // "code" message carrying 3 cameras that replaces a cached list of 2 sets
                // sizeChanged, so the page rebinds its window handles. Replacing 2 with 2 does not
                // set it, even if the cameras differ. Unknown types leave the cache alone.
                bool sizeChanged = false;
                lock (_lockCamera)
                {
                    switch (cameraStatus.CameraType)
                    {
                        case "code":
                            {
                                UpdateCameraList(CameraTypeEnum.CameraCode, cameraStatus.CameraStatus, ref sizeChanged);
                                break;
                            }
                        case "overView":
                            {
                                UpdateCameraList(CameraTypeEnum.CameraPano, cameraStatus.CameraStatus, ref sizeChanged);
                                break;
                            }
                        case "3d":
                            {
                                UpdateCameraList(CameraTypeEnum.CameraVol, cameraStatus.CameraStatus, ref sizeChanged);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                #region reindex
                if (sizeChanged && m_pMain != null)
                {
                    m_pMain.SetWndHandle();
                }
                #endregion
                // The raw body is passed unparsed to the page for camera width and height, whether
                // or not the cache changed.
                if (m_pMain != null)
                {
                    m_pMain.UpdateCameraWidthHeight(strBody);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void UpdateWeightStatus(string strBody)
        {
            try
            {
                // Panel changes go through BeginInvoke, so UpdateWeight and any
                // LineScanCleaningStatusChangedEvent handlers run on the UI thread after this
                // method returns.
                CodeMasterCli.Model.ComponentMsg.WeightModuleUpdateMsg weightInfo = JsonConvert.DeserializeObject<CodeMasterCli.Model.ComponentMsg.WeightModuleUpdateMsg>(strBody);
                if (weightInfo != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateWeight(_moduleStatusEntity, weightInfo.ModuleName, weightInfo.ModuleStatus);
                    }));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Asks the page to rebind its window handles. With no page registered, the call throws and
        /// is only logged, so InitModuleStatus carries on afterwards.
        /// </summary>
        public void UpdateConfig()
        {
            try
            {
                
                m_pMain.SetWndHandle();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);  
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateConfig, for the page's camera offset list.
        /// </summary>
        public void UpdateCameraOffsetList()
        {
            //add code to update visual cameras zos list
            try
            {
                m_pMain.UpdateCameraOffsetList();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Creates ImageConfig if nothing was fetched yet, then copies the three save flags into
        /// the existing object, so anyone holding a reference to it sees the change.
        /// </summary>
        public void UpdateImageSaveStatus(string strBody)
        {
            try
            {
                ImageSaveEnableMsg entity = JsonConvert.DeserializeObject<ImageSaveEnableMsg>(strBody);
                if (entity == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Warn("entity is null.");
                    return;
                }
                if (ImageConfig == null)
                {
                    ImageConfig = new ImageEnableConfig();
                }
                ImageConfig.saveCutImgStatus = entity.SaveCutImgStatus;
                ImageConfig.saveOriImgStatus = entity.SaveOriImgStatus;
                ImageConfig.saveOverImgStatus = entity.SaveOverImgStatus;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Looks up the first open HistoryWindow on the UI thread and hands it the raw body; if
        /// none is open, the result is dropped. The inner catch is needed because exceptions inside
        /// a BeginInvoke callback would not reach the outer one.
        /// </summary>
        public void ShowHistoryExportResult(string strBody)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window is HistoryWindow)
                            {
                                ((HistoryWindow)window).HandleExportResult(strBody);
                                break;
                            }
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
        #region SDKVersion
        /// <summary>
        /// Copies the fields into the existing SDKVersionIndustrial instance instead of replacing
        /// it, so holders of that object see the new values. A null parse changes nothing.
        /// </summary>
        public void UpdateIndustrialSDKVersion(string strBody)
        {
            try
            {
                SDKVersionIndustrial entity = JsonConvert.DeserializeObject<SDKVersionIndustrial>(strBody);
                if (entity != null)
                {
                    SDKVersionIndustrial.SDKVersion = entity.SDKVersion;
                    SDKVersionIndustrial.BcrAlgorithmVersion = entity.BcrAlgorithmVersion;
                    SDKVersionIndustrial.DcrAlgorithmVersion = entity.DcrAlgorithmVersion;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Copies only SDKVersion into the existing instance; a null parse changes nothing.
        /// </summary>
        public void UpdateSmartSDKVersion(string strBody)
        {
            try
            {
                SDKVersionSmart entity = JsonConvert.DeserializeObject<SDKVersionSmart>(strBody);
                if (entity != null)
                {
                    SDKVersionSmart.SDKVersion = entity.SDKVersion;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Copies the two algorithm versions and the SDK version into the existing instance; a null
        /// parse changes nothing.
        /// </summary>
        public void UpdateVolumeSDKVersion(string strBody)
        {
            try
            {
                SDKVersionVolume entity = JsonConvert.DeserializeObject<SDKVersionVolume>(strBody);
                if (entity != null)
                {
                    SDKVersionVolume.BinocularAlgorithmVersion = entity.BinocularAlgorithmVersion;
                    SDKVersionVolume.LineLaserAlgorithmVersion = entity.LineLaserAlgorithmVersion;
                    SDKVersionVolume.SDKVersion = entity.SDKVersion;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        #endregion
        /// <summary>
        /// Passes the raw body straight to the page without parsing it.
        /// </summary>
        public void UpdateImagePath(string strBody)
        {
            try
            {
                if (m_pMain != null)
                {
                    m_pMain.UpdateHistoryImage(strBody);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// Stores the flag before touching the UI, so later page rebuilds reapply it. Unlike most
        /// callbacks, this waits with Invoke until the page has been updated. A missing key leaves
        /// everything unchanged; a non-boolean value throws in the cast and is logged.
        /// </summary>
        public void UpdateGatewayPluginVisible(string strBody)
        {
            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(strBody);
                if (jobj != null && jobj["GatewayPluginStatus"] != null)
                {
                    bool flag = (bool)jobj["GatewayPluginStatus"];
                    _isGatewayEnabled = flag;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        UpdateGatewayInfo(flag);
                    }));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Only "ProcessStart" has an effect: it starts fusion on the page with an empty argument.
        /// Every other body is logged at debug level.
        /// </summary>
        public void ProcessCmdHandle(string strBody)
        {
            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(strBody);
                if (jobj == null || jobj["ProcessCmd"]==null)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(strBody);
                    return;
                }
                switch (jobj["ProcessCmd"].ToString())
                {
                    case "ProcessStart":
                        {
                            if (m_pMain != null)
                            {
                                m_pMain.SetStartFusion("");
                            }
                            break;
                        }
                    default:
                        {
                            SingleInstance<Logger>.GetInstance().log.Debug(strBody);
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// The body is parsed first, so a malformed body skips the page call. Otherwise the page
        /// sets its image handle.
        /// </summary>
        public void ComponentStarted(string strBody)
        {
            try
            {
                var resultModel = JsonConvert.DeserializeObject<CodeMasterCli.Model.ComponentMsg.ComponentMsg>(strBody);

                if (m_pMain != null)
                {
                    m_pMain.SetImageHandle();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        // CMCodeListModel result
        private void DoProcessComponentResult(CodeMasterCli.Model.CoreBusiness.ComponentListModelResult result)
        {
            // Ignores a result that is missing any level of the result.ComponentList chain.
            // ReFrushComponentStatus re-enters the same lock on the same thread, which Monitor
            // allows.
            lock (_lockComponent)
            {
                if (result != null && result.result != null && result.result.ComponentList != null)
                {

                    ReFrushComponentStatus(result.result.ComponentList);
                }
            }
        }

        /// <summary>
        /// Merges by id: incoming components replace stored ones with the same id, bringing their
        /// own needStart value, and all other entries stay. Then every stored component whose id
        /// matches a solution component value gets needStart set; this method only ever sets it to
        /// true. For example, solution values "3" and "7" mark ids 3 and 7. A non-integer value
        /// makes Convert.ToInt32 throw, and ComponentRegistChanged logs it.
        /// </summary>
        private void ReFrushComponentStatus(List<CodeMasterCli.Model.CoreBusiness.ComponentModel> components)
        {
            lock (_lockComponent)
            {
                components.ForEach(e =>
                {
                    _dicComponentInfo[e.id] = e;
                });

                // if you want to code master,used components list by your current solution
                if (SingleInstance<WindowsManger>.GetInstance().GetSolution() != null && SingleInstance<WindowsManger>.GetInstance().GetSolution().components != null)
                {
                    foreach (CodeMasterCli.Model.CoreBusiness.ComponentModel component in _dicComponentInfo.Values)
                    {
                        if (SingleInstance<WindowsManger>.GetInstance().GetSolution().components.Find(e =>
                        {
                            return component.id == Convert.ToInt32(e.value);
                        }) != null)
                        {
                            component.needStart = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects, under the lock, the components the solution needs (needStart) that are not yet
        /// enabled, and returns them in a new list.
        /// </summary>
        public List<CodeMasterCli.Model.CoreBusiness.ComponentModel> GetNoStartComponent()
        {
            List<CodeMasterCli.Model.CoreBusiness.ComponentModel> components = new List<CodeMasterCli.Model.CoreBusiness.ComponentModel>();
            lock (_lockComponent)
            {
                foreach (CodeMasterCli.Model.CoreBusiness.ComponentModel component in _dicComponentInfo.Values)
                {
                    if (component.needStart && !component.enable)
                    { components.Add(component); }
                }
            }
            return components;
        }

        /// <summary>
        /// Counts the enabled entries across the whole dictionary, whether or not the solution
        /// needs them.
        /// </summary>
        public int GetEnableComponentCout()
        {
            int count = 0;
            lock (_lockComponent)
            {
                foreach (KeyValuePair<int, CodeMasterCli.Model.CoreBusiness.ComponentModel> component in _dicComponentInfo)
                {
                    if (component.Value.enable)
                        count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Counts only entries flagged needStart, not every stored component. With 5 stored entries
        /// of which 3 are needed, it returns 3.
        /// </summary>
        public int GetTotalComponentCout()
        {
            int count = 0;
            lock (_lockComponent)
            {
                foreach (KeyValuePair<int, CodeMasterCli.Model.CoreBusiness.ComponentModel> component in _dicComponentInfo)
                {
                    if (component.Value.needStart)
                        count++;
                }
            }

            return count;
        }
        /// <summary>
        /// Static lock for _dicComponentInfo, declared here but used by the members above.
        /// </summary>
        static object _lockComponent = new object();
        /// <summary>
        /// Empty bodies are ignored. The raw body is kept for ComponentRegistChangedMsg and merged
        /// into the component dictionary. While the solutions have not loaded yet, each message
        /// retries InitSolution; once it succeeds, later messages only merge.
        /// </summary>
        public void ComponentRegistChanged(string strBody)
        {
            try
            {
                if(string.IsNullOrEmpty(strBody))
                {
                    return;
                }
                _componentRegistChangedMsg = strBody;
                var componentListModelResult = JsonConvert.DeserializeObject<CodeMasterCli.Model.CoreBusiness.ComponentListModelResult>(strBody);
                DoProcessComponentResult(componentListModelResult);
                lock (_objSolution)
                {
                    if(_isSolutionInited)
                    {
                        return;
                    }
                }
                InitSolution();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Logs the raw body, then shows the info on the UI thread only when it carries a non-empty
        /// Msg and a view model exists.
        /// </summary>
        public void SoftAuthorizationExpires(string strBody)
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Debug(strBody);
                SoftAuthorizationInfo info = JsonConvert.DeserializeObject<SoftAuthorizationInfo>(strBody);
                if (info != null && !string.IsNullOrEmpty(info.Msg) && _viewModel != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.SetSoftAuthorizationInfo(info);
                    }));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #endregion
        #endregion

        #region tool

        /// <summary>
        /// Fetches one camera type from the core utils and replaces the cached list contents under
        /// _lockCamera. Shutdown or a null list stops here. An empty list still updates the cache
        /// but leaves the status panel as it was. The panel rebuild runs later on the dispatcher
        /// and iterates the cached list object, so it takes the lock again, because
        /// UpdateCameraList may refill that same list in the meantime.
        /// </summary>
        void GetCameraModuleStatus(int cameraType, ModuleStatusShow cameraStatusEntity)
        {
            try
            {
                List<CameraInfo> cameraList = _coreUtils.GetCameraList(cameraType);
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit || cameraList == null)
                {
                    return;
                }
                List<CameraInfo> curList = null;
                lock (_lockCamera)
                {
                    if (!_cameraInfoDic.TryGetValue(cameraType,out curList) || curList == null)
                    {
                        curList = new List<CameraInfo>();
                        _cameraInfoDic.Add(cameraType, curList);
                    }
                    curList.Clear();
                    curList.AddRange(cameraList);
                }
                if (curList.Count == 0)
                {
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        CameraStatusShow shcm;
                        lock (_lockCamera)
                        {
                            cameraStatusEntity.CameraCollection.Clear();
                            foreach (var info in curList)
                            {
                                shcm = new CameraStatusShow();
                                shcm.CameraName = info.cameraName;
                                shcm.SerialNumber = info.cameraSerial;
                                // A camera counts as online only when its status string is exactly
                                // "OK".
                                shcm.IsOnline = info.cameraStatus.Equals("OK");
                                shcm.CameraType = cameraType;
                                cameraStatusEntity.CameraCollection.Add(shcm);
                            }
                            //update view
                            cameraStatusEntity.UpdateCameraStatus();
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("GetCameraModuleStatus:{0}", ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// Applies each reported module entry through UpdateWeight; a null info does nothing.
        /// </summary>
        void GetWeightModuleStatus(ModuleStatusShowList moduleStatusList, ModuleStatusInfo weightInfo)
        {
            try
            {
                if (weightInfo != null)
                {
                    foreach (ModuleStatusEntity entity in weightInfo.ModuleStatus)
                    {
                        UpdateWeight(moduleStatusList, entity.moduleName, entity.moduleStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// The caller must hold _lockCamera. Creates the list for a type not seen before, then
        /// clears and refills it with field-by-field copies of the status entries; a null input
        /// list leaves it empty. sizeChanged is only ever set to true, and only when the count
        /// differs from before.
        /// </summary>
        void UpdateCameraList(int cameraType,List<CameraStatusEntity> list, ref bool sizeChanged)
        {
            //based on cameraType update camera
            //all codeCamera
            List<CameraInfo> curList = null;
            if (!_cameraInfoDic.TryGetValue(cameraType, out curList))
            {
                curList = new List<CameraInfo>();
                _cameraInfoDic.Add(cameraType, curList);
            }
            int before = curList.Count;
            curList.Clear();
            if (list != null)
            {
                CameraInfo info;
                foreach (var camera in list)
                {
                    info = new CameraInfo();
                    info.cameraModel = camera.CameraModel;
                    info.cameraName = camera.CameraName;
                    info.cameraSerial = camera.CameraSerial;
                    info.cameraStatus = camera.CameraStatus;
                    info.cameraVersion = camera.CameraVersion;
                    info.cameraType = camera.CameraType;
                    info.cameraWidth = camera.CameraWidth;
                    info.cameraHeight = camera.CameraHeight;
                    info.channelNum = camera.ChannelNum;
                    curList.Add(info);
                }
            }
            if(before != curList.Count)
            {
                sizeChanged = true;
            }
        }

        /// <summary>
        /// Runs on the dispatcher from UpdateCameraStatus. It takes _lockCamera because
        /// GetCameraModuleStatus rebuilds the same collections under that lock. Unknown types log a
        /// warning.
        /// </summary>
        void UpdateCamera(ModuleStatusShowList moduleStatusEntity,CameraStatusInfo cameraStatus)
        {
            lock (_lockCamera)
            {
                switch (cameraStatus.CameraType)
                {
                        case "code":
                            moduleStatusEntity.CodeCameraStatus.UpdateCameraStatus(cameraStatus.CameraStatus, CameraTypeEnum.CameraCode);
                            break;
                        case "overView":
                            moduleStatusEntity.PanoCameraStatus.UpdateCameraStatus(cameraStatus.CameraStatus, CameraTypeEnum.CameraPano);
                            break;
                        case "3d":
                            moduleStatusEntity.VolCameraStatus.UpdateCameraStatus(cameraStatus.CameraStatus, CameraTypeEnum.CameraVol);
                            break;
                        default:
                            {
                                SingleInstance<Logger>.GetInstance().log.WarnFormat("[cameraType={0}] Unsupported.", cameraStatus.CameraType);
                                break;
                            }
                    }
            }
        }

        /// <summary>
        /// Routes a status by exact module name. Three names update their panel entries, the
        /// line-scan cleaning name raises LineScanCleaningStatusChangedEvent when it has handlers,
        /// and any other name logs a warning. Weight, line-clean and DWS single status all go
        /// through here.
        /// </summary>
        void UpdateWeight(ModuleStatusShowList moduleList, string moduleName, int moduleStatus)
        {
            try
            {
                switch (moduleName)
                {
                    case "CMWeightModule":
                        {
                            moduleList.WeightStatus.UpdateWeightStatus(moduleStatus);
                            break;
                        }
                    case "CMPlcWeightModule":
                        {
                            moduleList.PLCWeightStatus.UpdateWeightStatus(moduleStatus);
                            break;
                        }
                    case "CMDwsSingleModule":
                        {
                            moduleList.PLCStatus.UpdateWeightStatus(moduleStatus);
                            break;
                        }
                    case "CMLineScanCleaningModule":
                        {
                            if (LineScanCleaningStatusChangedEvent != null)
                            {
                                LineScanCleaningStatusChangedEvent(moduleStatus);
                            }
                            break;
                        }
                    default:
                        {
                            SingleInstance<Logger>.GetInstance().log.WarnFormat("[moduleName={0}] The module is not exist.", moduleName);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Runs in a fixed order: code, overview and 3D cameras, then window-handle rebinding,
        /// weight modules, line-clean status and DWS single status. IsExit is checked after each
        /// blocking request, so a shutdown stops the sequence early.
        /// </summary>
        void InitModuleStatus()
        {
            try
            {
                // get camera module status
                GetCameraModuleStatus(CameraTypeEnum.CameraCode, _moduleStatusEntity.CodeCameraStatus);
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }
                GetCameraModuleStatus(CameraTypeEnum.CameraPano, _moduleStatusEntity.PanoCameraStatus);
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }
                GetCameraModuleStatus(CameraTypeEnum.CameraVol, _moduleStatusEntity.VolCameraStatus);
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }
                UpdateConfig();
                // get weight module status
                ModuleStatusInfo weightInfo = _coreUtils.GetWeightModuleStatus();
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }
                GetWeightModuleStatus(_moduleStatusEntity, weightInfo);

                //get line clean status
                ModuleStatusEntity lineCleanStatus = _coreUtils.GetLineCleanModuleStatus();
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }
                if (lineCleanStatus != null)
                {
                    UpdateWeight(_moduleStatusEntity, lineCleanStatus.moduleName, lineCleanStatus.moduleStatus);
                }
                if (CodeMasterCli.ComponentUtils.ComponentCoreUtils.IsExit)
                {
                    return;
                }

                ComponentDwsSingleUtils dwsSingleUtils = new ComponentDwsSingleUtils();
                ModuleStatusEntity plcSingle = dwsSingleUtils.GetDwsSingleStatus();
                if (plcSingle != null)
                {
                    UpdateWeight(_moduleStatusEntity, plcSingle.moduleName, plcSingle.moduleStatus);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// Shows or hides the gateway area on the current page. When enabling, it also passes the
        /// page's preview handle on, which SetPreviewHandle ignores if it is not positive. With no
        /// page registered, it only logs a warning.
        /// </summary>
        void UpdateGatewayInfo(bool flag)
        {
            try
            {
                if (m_pMain != null)
                {
                    m_pMain.UpdateGatewayVisible(flag);
                    if (flag)
                    {
                        int handle = m_pMain.GetPreviewHandle();
                        SetPreviewHandle(handle);
                    }
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Warn("main page is null.");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        /// <summary>
        /// Checks whether the bytes form complete UTF-8 multi-byte sequences by counting how many
        /// continuation bytes each lead byte announces. It returns false for pure ASCII or an empty
        /// array, for a stray continuation byte and for a sequence cut off at the end. It returns
        /// true only when some byte has its high bit set and every sequence is complete. The array
        /// is only read.
        /// </summary>
        public bool IsTextUTF8(ref byte[] inputStream)
        {
            int encodingBytesCount = 0;

            bool allTextsAreASCIIChars = true;

            for (int i = 0; i < inputStream.Length; i++)
            {
                byte current = inputStream[i];

                if ((current & 0x80) == 0x80)
                    allTextsAreASCIIChars = false;
                // First byte
                if (encodingBytesCount == 0)
                {
                    if ((current & 0x80) != 0)
                    {
                        // How many times it should be shifted left to determine the number of encoding bytes
                        // 0x80: 10000000
                        // 0xC0: 11000000
                        if ((current & 0xC0) == 0xC0)
                        {
                            // The compound shift keeps the value a byte, so high bits fall off.
                            // For example, 0xE4 (11100100) starts the count at 1, shifting by 2
                            // leaves 0x90 whose top bit adds one, and then 0x20 ends the loop, so
                            // 2 continuation bytes are expected. 0xC3 becomes 0x0C after the
                            // shift, so only 1 is expected.
                            encodingBytesCount = 1;
                            current <<= 2;

                            // Count of the encoding bytes in a multibyte encoded char   
                            while ((current & 0x80) == 0x80)
                            {
                                current <<= 1;
                                encodingBytesCount++;
                            }
                        }
                        else
                        {
                            // A byte of the form 10xxxxxx where a lead byte is expected cannot
                            // start a sequence.
                            return false;
                        }
                    }
                }
                // Subsequent bytes
                else
                {
                    // Each expected continuation byte must start with the bits 10; anything else
                    // ends the check with false.
                    if ((current & 0xC0) == 0x80)
                    {
                        encodingBytesCount--;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // A sequence still waiting for continuation bytes when the input ends is incomplete.
            if (encodingBytesCount != 0)
                return false;

            // Pure ASCII would also decode as UTF-8, but it returns false here, so true means
            // UTF-8 with at least one non-ASCII character.
            return !allTextsAreASCIIChars;
        }

        #endregion
    }
}
