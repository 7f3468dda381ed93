/*
 * Acts as an output plugin. It turns fusion results, received as JSON, into byte packets built
 * from a data template and sends them over TCP, either to a PLC link or to a separate output link.
 * It also takes car-id messages arriving on the PLC link, or over UDP, and binds them to video
 * triggers. Settings are read from an XML file beside the DLL into a ParamModel by reflection;
 * SaveConfigs checks them, applies them and rebuilds connections. Asynchronous output is queued
 * under a lock and drained by one worker thread that reuses the synchronous send path. PluginInit
 * must run before any output, and PluginDeInit stops the worker and the links and writes the
 * settings back.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using ProtocolStruct;
using IPluginProtocol;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;
using PriteNex.Common;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ZalraFen.TcpPlugin.CTcpDefine;

namespace TcpOutputPluginWithCarId
{
    /// <summary>
    /// Besides the host plugin interfaces, it implements ITcpOutPutOwner, so each TcpOutPutManager
    /// it creates with this as owner can call back with received bytes and connection status
    /// changes.
    /// </summary>
    public class TcpProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg, PluginInterfaceFusionProcess, PluginInterfaceFusionProcessEx, ITcpOutPutOwner
    {
        #region 成员变量
        /// <summary>
        /// Returned by AutoloadConfig; NOT_FIND makes InitConfig write the default parameter set
        /// into the new file.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,
            NOT_FIND = 2,
            ERROR = -1,
        }

        /// <summary>
        /// Full path of the settings XML, set in AutoloadConfig; PluginDeInit, InitConfig and
        /// SaveConfigs write back to this path.
        /// </summary>
        private string m_strConfigXml = "";
        private LanguageTypeEnum _language = LanguageTypeEnum.zh_CN;
        public PluginInfo m_cPluginInfo = new PluginInfo();
        /// <summary>
        /// Stays null until AutoloadConfig runs, which is why every save is guarded by a null
        /// check.
        /// </summary>
        private PluginInfoConfig m_cPluginConfig = null;
        private componentMsgCallback m_fComMsgCallback = null;
        private OutputAsyncCallback _outputAsyncCallback = null;
        /// <summary>
        /// Set only by PluginDeInit. It ends the worker loop in OutputMsgThread and makes
        /// PluginDoOutputAsync drop new messages.
        /// </summary>
        private bool _exit = false;
        /// <summary>
        /// Pending async messages keyed by guid, with _queneOrder keeping their arrival order. Both
        /// are changed only under _lockAsync, and every guid in the queue has an entry here until
        /// the worker dequeues it and removes it.
        /// </summary>
        private Dictionary<string, OutputMsgAsyncParams> _queneOutput = new Dictionary<string, OutputMsgAsyncParams>();
        private Queue<string> _queneOrder = new Queue<string>();
        /// <summary>
        /// Static, so the one lock object is shared by every TcpProtocol instance in the process.
        /// </summary>
        private static object _lockAsync = new object();
        private Thread m_ThreadAsyUpload = null;
        private DebugInfoCallback m_cbDebugClientMsg = null;
        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        /// <summary>
        /// Host handle the current config window was made for; a call with a different handle
        /// closes that window and builds a new one.
        /// </summary>
        private int _configWindowHandle = 0;
        private WindowActivedCallback _configActivedCallback = null;
        /// <summary>
        /// Fixed at ASYNC_TYPE here, so InitThread starts the worker thread and the host reads this
        /// type from GetOutputType.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;
        /// <summary>
        /// Link tagged PLC. It is created with the object, receives the car-id messages and carries
        /// the heartbeat; results are sent on it when DefferentPlc is off.
        /// </summary>
        private TcpOutPutManager m_cTcpOutPutManager = new TcpOutPutManager();
        /// <summary>
        /// Second link tagged SERVER. It exists only while DefferentPlc is on: it is made in
        /// PluginInit or SaveConfigs and is closed and set back to null by SaveConfigs when the
        /// option is turned off.
        /// </summary>
        private TcpOutPutManager m_cTcpOutPutManagerOutput = null;
        /// <summary>
        /// Working parameter set. The config window is given this plugin, and SaveConfigs checks,
        /// applies and persists whatever this object holds at that moment.
        /// </summary>
        private ParamModel _bussinessParam = new ParamModel();//插件配置参数
        /// <summary>
        /// Used instead of both TCP links when TcpType is 2.
        /// </summary>
        private UdpOutput _udpOutput = new UdpOutput();
        /// <summary>
        /// Heartbeat timer. It is created only in the TCP modes, so it stays null in UDP mode.
        /// </summary>
        private Timer _heartTimer = null;

        #region 配置参数
        //数据格式化参数
        private string _dataTemplate = "";//数据模板
        /// <summary>
        /// The formatting fields in this region are filled only by SetParams, which runs from
        /// SaveConfigs and SetPluginConfig; until then they keep these initial values.
        /// </summary>
        private int _splitType = 0;//条码拆分方式，0：不拆分，1：前后缀
        private string _frontDelimiter = "";//前缀分隔符
        private string _backDelimiter = "";//后缀分隔符
        private string _middleDelimiter = "";//码间分隔符
        private string _customNoread = "";//条码输出异常字符
        /// <summary>
        /// With 1, UnitTurn divides length, width and height by 10 and the volume by 1000 before
        /// the template is filled.
        /// </summary>
        private int _volumeUint = 0;//体积单位，0：cm,1dm
        /// <summary>
        /// With 1, UnitTurn multiplies the weight by 1000 before the template is filled.
        /// </summary>
        private int _weightUnit = 0;//重量单位，0：T，1：KG
        /// <summary>
        /// Milliseconds slept in PluginDoOutputSync before every send.
        /// </summary>
        private int _delayTime = 0;

        /// <summary>
        /// Shared formatter used for the data template, for the binary wildcards in delimiters and
        /// for turning the final text into bytes, both for packets and for the heartbeat.
        /// </summary>
        private FusionDataFormat _dataFormat = new FusionDataFormat();
        #endregion    
        #endregion

        #region 属性
        /// <summary>
        /// Set at the end of AutoloadConfig from the plugin info, after the description file has
        /// had its chance to replace the guid.
        /// </summary>
        public string m_strGuid
        {
            get => _m_strGuid;
            set => _m_strGuid = value;
        }
        public const int PidMaxWaitTimesMsg = 11020;
        /// <summary>
        /// Cap on pending async messages: with 10000 entries already waiting, the next
        /// PluginDoOutputAsync call logs a warning and drops its message.
        /// </summary>
        private const int _maxCountMsg = 10000;
        private string _m_strGuid;
        #endregion

        /// <summary>
        /// The setter acts only when the value changes, and then reloads the language resources and
        /// relabels an open config window through SwitchLanguage.
        /// </summary>
        public LanguageTypeEnum Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    SwitchLanguage(value);
                }
            }
        }

        #region 初始化配置
        //加载配置文件
        public ConfigFileStatus AutoloadConfig()
        {
            // The file name comes from the DLL's own name: for a DLL at
            // C:\p\TcpOutputPluginWithCarId.dll, GetModuleName gives TcpOutputPluginWithCarId and
            // the file is TcpOutputPluginWithCarIdConfig.xml, resolved through GetPluginCfgPath.
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));
            ConfigFileStatus ret = ConfigFileStatus.ERROR;
            // When the file exists, the plugin info is replaced by a copy of its contents and the
            // stored parameters are parsed into _bussinessParam; a parse failure rethrows out of
            // this method.
            if (File.Exists(m_strConfigXml))
            {
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                ret = ConfigFileStatus.ALREADY_EXIST;
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                // When the file is missing, an empty config is written at once, and InitConfig
                // then fills in the defaults and saves a second time.
                m_cPluginConfig = new PluginInfoConfig();

                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                ret = ConfigFileStatus.NOT_FIND;
            }
            //从配置文件中获取GUID
            string strPluginDesConfigXmlFilePath = GetCurrentPath() + ".bin";
            // The description file sits beside the DLL with the extension replaced by .bin
            // (C:\p\X.dll gives C:\p\X.bin). LoadPluginDesConfig returning 0 means success, and
            // only then do the names, type and guid from it replace those taken from the XML.
            PluginDescriptionConfig objPluginDesConfig = new PluginDescriptionConfig();
            if (objPluginDesConfig.LoadPluginDesConfig(GetModuleName(), strPluginDesConfigXmlFilePath) == 0)
            {
                m_cPluginInfo.PluginName = objPluginDesConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = objPluginDesConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = objPluginDesConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = objPluginDesConfig.m_xnConfigSerialNum.InnerText;
            }
            // Read after the description step, so the guid from the .bin file wins whenever that
            // file loaded.
            m_strGuid = m_cPluginInfo.PluginGuid;
            return ret;
        }

        /// <summary>
        /// Full DLL path with its extension cut at the last dot, e.g. C:\p\X.dll gives C:\p\X.
        /// </summary>
        private string GetCurrentPath()
        {
            string currentDllFullPath = Assembly.GetExecutingAssembly().Location;
            currentDllFullPath = currentDllFullPath.Substring(0, currentDllFullPath.LastIndexOf('.'));
            return currentDllFullPath;
        }

        private string GetCurrentDllFullPath()
        {
            string currentDllFullPath = Assembly.GetExecutingAssembly().Location;

            return currentDllFullPath;
        }
        /// <summary>
        /// Takes the text between the last backslash and the last dot of the DLL path, e.g.
        /// C:\p\X.dll gives X; the path is expected to use backslashes.
        /// </summary>
        private string GetModuleName()
        {
            string currentDllFullPath = Assembly.GetExecutingAssembly().Location;
            return currentDllFullPath.Substring(currentDllFullPath.LastIndexOf('\\') + 1, currentDllFullPath.LastIndexOf('.') - currentDllFullPath.LastIndexOf('\\') - 1);
        }

        /// <summary>
        /// Hands out the same object, not a copy, so changes made through it are seen by
        /// SaveConfigs, IsConfigsChanged and the car-id processor.
        /// </summary>
        public ParamModel BussinessParam
        {
            get
            {
                return _bussinessParam;
            }
        }
        #endregion
        #region 初始化和释放
        //插件初始化
        public int PluginInit()
        {
            try
            {
                // Must run first so that BussinessParam holds the stored values before the car-id
                // processor and the transport read them.
                InitConfig();
                InitThread();
                // Resources for the current language are merged here because the Language setter
                // does nothing when the value is unchanged.
                SingleInstance<LanguageResources>.GetInstance().MergeResource(Language);
                // The car-id processor gets the parameters and this plugin as owner; SaveConfigs
                // later passes null as the owner.
                SingleInstance<ProcessCarId>.GetInstance().SetProcessCarIdParam(BussinessParam, this);
                // TcpType 2 selects UDP; any other value opens the TCP links.
                if (BussinessParam.TcpType != 2)
                {
                    // Tagged PLC, which is the tag TCPRecvData checks before passing received
                    // bytes on as car-id messages.
                    m_cTcpOutPutManager.TCPInit(BussinessParam.TcpType, BussinessParam.Port, BussinessParam.IP, this,TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC);
                    m_cTcpOutPutManager.TCPSetEventCallback(); //设置接收数据回调           
                    // TcpType 1 listens as a server; the other TCP mode connects as a client.
                    if (BussinessParam.TcpType == 1)
                    {
                        m_cTcpOutPutManager.TCPBinding();
                    }
                    else
                    {
                        m_cTcpOutPutManager.SetReconnect();
                    }
                    // With DefferentPlc on, results go to this second link instead of the PLC
                    // link, chosen in PluginDoOutputSync.
                    if (BussinessParam.DefferentPlc)
                    {
                        m_cTcpOutPutManagerOutput = new TcpOutPutManager();
                        m_cTcpOutPutManagerOutput.TCPInit(BussinessParam.OutputTcpType, BussinessParam.OutputPort, BussinessParam.OutputIP, this, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_SERVER);
                        m_cTcpOutPutManagerOutput.TCPSetEventCallback(); //设置接收数据回调           
                        if (BussinessParam.OutputTcpType == 1)
                        {
                            m_cTcpOutPutManagerOutput.TCPBinding();
                        }
                        else
                        {
                            m_cTcpOutPutManagerOutput.SetReconnect();
                        }
                    }
                    //外部连接是父级命名管道，消息窗口句柄可能还未产生
                    Task.Run(() =>
                    {
                        // Runs on a pool thread after 3 seconds; if no status window exists by
                        // then, the output-status row is not toggled here, though SaveConfigs
                        // toggles it again on each save.
                        Thread.Sleep(3000);
                        if (_showStatusWindow != null)
                            _showStatusWindow.SetOutputStatusShowEnable(BussinessParam.DefferentPlc);
                    });
                    // First tick after 1 s; the period is HeartInterval ms, but values under 200
                    // give 2000, e.g. 100 gives 2000 while 500 stays 500.
                    _heartTimer = new Timer(SentHeart, null, 1000, BussinessParam.HeartInterval < 200 ? 2000 : BussinessParam.HeartInterval);
                }
                else
                {
                    // SetIPAndPort starts the receive loop itself.
                    _udpOutput.SetIPAndPort(BussinessParam.IP, BussinessParam.Port);
                }
                // Starts with the default car code, which MatchCarCode treats as no car id
                // received.
                _strCarCode = BussinessParam.DefaultCarCode;

                return 0;
            }
            catch (Exception ex)
            {
                // Any exception skips the remaining steps, is logged and gives -1 to the host.
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return -1;
            }
        }

        //插件释放
        public int PluginDeInit()
        {
            try
            {
                // Set first, so the producer rejects new messages and the worker leaves its loop
                // before the links go down.
                _exit = true;
                m_cPluginInfo.PluginEnable = false;
                // Both TCP links and the UDP receiver are shut down whatever the mode, since any
                // of them may have been started by an earlier mode.
                m_cTcpOutPutManager.TCPDeInit();
                _udpOutput.DeInit();
                if (m_cTcpOutPutManagerOutput != null)
                {
                    m_cTcpOutPutManagerOutput.TCPDeInit();
                }
                if (null != m_cPluginConfig)
                {
                    // The plugin info, with PluginEnable now false, is copied into the config
                    // object and written back to the XML file.
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                if (null != _configWindow)
                {
                    // WPF windows belong to the UI thread, so they are closed through the
                    // dispatcher; Invoke blocks until the close has run.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }

                if (null != _showStatusWindow)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }
                // Last step: aborts and joins the worker thread and disposes the heartbeat timer.
                DeinitThread();
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Maps 0 to "Succeed" and -1 to "Fail"; any other code gives an empty string.
        /// </summary>
        public string GetErrorMessage(int nErrorType)
        {
            string strMsg = "";
            switch (nErrorType)
            {
                case 0:
                    strMsg = "Succeed";
                    break;
                case -1:
                    strMsg = "Fail";
                    break;
            }

            return strMsg;
        }

        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);
                // On the first call the status window is created for the host handle and shows the
                // last WSACode of each link; later calls only move the existing window to the new
                // handle.
                if (null == _showStatusWindow)
                {
                    _showStatusWindow = new ShowStatusWindow(handle);
                    _showStatusWindow.Show();
                    UpdateTCPStatus(m_cTcpOutPutManager.WSACode, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC);
                    if (m_cTcpOutPutManagerOutput != null)
                        UpdateTCPStatus(m_cTcpOutPutManagerOutput.WSACode, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_SERVER);
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }
                // A link that reports itself connected is shown as OK (code 0) even when the
                // WSACode shown above was nonzero.
                if (m_cTcpOutPutManager.m_bIsConnect)
                {
                    UpdateTCPStatus(0, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC);
                }
                if (m_cTcpOutPutManagerOutput != null && m_cTcpOutPutManagerOutput.m_bIsConnect)
                {
                    UpdateTCPStatus(0, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_SERVER);
                }
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] set show status window handle error.", ex.Message);
                return -1;
            }
        }
        #endregion
        #region 配置参数        
        /// <summary>
        /// Returns 0 in every case; errors are only logged.
        /// </summary>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").DebugFormat("[configWindowHandle={0}]", handle);
            int nRet = 0;
            try
            {
                // A new host handle closes the window made for the old one, so the code below
                // builds a fresh window.
                if (_configWindowHandle != handle)
                {
                    if (null != _configWindow)
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    }
                }
                if (null == _configWindow)
                {
                    // A fresh window reloads _bussinessParam from the stored plugin params, so
                    // edits that were never saved are dropped.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }
                // Applied again on every show, so a callback given through SetActivedCallback
                // before the window existed still reaches it.
                _configWindow.SetActivedCallback(_configActivedCallback);               
                _configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] set config window handle error.", ex.Message);
            }
            return nRet;
        }

        public int SetPluginConfig(string strConfig)
        {
            // strConfig is not read; the call only refreshes the formatting fields from
            // BussinessParam.
            return SetParams();
        }
        #endregion


        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            // Stored for MsgCallBack, which does nothing while this is null.
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        public string GetPluginConfig()
        {
            // Returns an empty string; the settings live in the XML file handled by AutoloadConfig
            // and SaveConfigs.
            return "";
        }

        public int PluginDoOutput(string strMsg)
        {
            // Returns 0 without sending; output goes through PluginDoOutputSync and
            // PluginDoOutputAsync.
            return 0;
        }

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }

        public OutputTypeEnum GetOutputType()
        {
            return _outputType;
        }

        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            // Parses the JSON fusion result, builds the packet, sends it on one TCP link and
            // reports the result; any exception gives UploadState -1.
            OutputResponseMsgSync outputResponseMsg = new OutputResponseMsgSync();
            try
            {
                // UDP mode returns the response as constructed, with nothing sent.
                if (BussinessParam.TcpType == 2)
                {
                    return outputResponseMsg;
                }
                FusionResult fusionInfo = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                // With car-id output type 1, a numeric car code becomes two hex byte tokens, high
                // byte first: 259 gives {0x01}{0x03}, and values above 65535 keep only their low
                // 16 bits, so 65536 gives {0x00}{0x00}. A code that is not a number is left as it
                // is.
                if(SingleInstance<ProcessCarId>.GetInstance().OutputType == 1)
                {
                    int carId = 0;
                    if (int.TryParse(fusionInfo.CarCode, out carId))
                    {
                        //高字节
                        byte h = (byte)((carId >> 8) & 0xff);
                        //低字节
                        byte l = (byte)(carId & 0xff);
                        //{0x01}{0x03}
                        fusionInfo.CarCode = "{0x" + h.ToString("X2") + "}{0x" + l.ToString("X2") + "}";
                    }
                }
                // Sleeps on the calling thread; in async mode that is the worker, so each queued
                // message waits this long.
                Thread.Sleep(_delayTime);
                // FormatOutputByte rethrows on failure, which ends here in the catch with
                // UploadState -1 and nothing sent.
                byte[] packData = FormatOutputByte(fusionInfo);
                // The debug line shows the packet both as UTF-8 text and as dash-separated hex
                // bytes.
                SendDebugInfoToClient(string.Format("[tcp send] ascii={0}  hex={1}", Encoding.UTF8.GetString(packData), BitConverter.ToString(packData)), DebugInfoTypeEnum.Normal);
                
                long ret = -1;
                // With DefferentPlc on but no output link, ret stays -1 and the send is reported
                // as failed.
                if (BussinessParam.DefferentPlc)
                {
                    if (m_cTcpOutPutManagerOutput != null)
                    {
                        ret = m_cTcpOutPutManagerOutput.TCPSendMsg(packData, packData.Length);
                    }
                }
                else
                {
                    ret = m_cTcpOutPutManager.TCPSendMsg(packData, packData.Length);
                }
                string strRet = "";
                strRet = GetError(ret);
                // The link's raw return code becomes UploadState; any nonzero code marks NG, asks
                // for re-upload and carries GetError's text.
                outputResponseMsg.UploadState = (int)ret;

                CUpdatePreview information = new CUpdatePreview();

                information.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", strRet));
                if (0 == outputResponseMsg.UploadState)
                {
                    information.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    information.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    outputResponseMsg.ReUpload = true;
                    outputResponseMsg.Msg = strRet;
                }
                // The status window is updated only when the caller asks for it and the window
                // exists.
                if (refreshStatus && null != _showStatusWindow)
                    _showStatusWindow.UpdateView(information);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] synchronous output error.", ex.Message);
                outputResponseMsg.UploadState = -1;
            }
            return outputResponseMsg;
        }
        /// <summary>
        /// 格式化小车号
        /// 小车号输出时是hex值加上{}  填入的值比原值多一个字节
        /// 占位符是[][]   占3个字节
        /// 根据情况使用 {0x00}{0x00}
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] FormatOutputCarId(string data)
        {
            try
            {
                // Only car-id output type 1 turns hex tokens into raw bytes; other types encode
                // the text with Encoding.Default.
                if (SingleInstance<ProcessCarId>.GetInstance().OutputType == 1)
                {
                    // Square brackets are turned into braces, so [0x01][0x03] is handled like
                    // {0x01}{0x03}.
                    data = data.Replace('[', '{');
                    data = data.Replace(']', '}');

                    Regex reg = new Regex("{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                    MatchCollection result = reg.Matches(data);
                    byte[] carId = null;

                    string part = string.Empty;
                    for (int i = 0; i < result.Count; i++)
                    {
                        // Takes the two hex digits after "{0x" from each match and joins them with
                        // spaces, e.g. {0x01}{0x03} gives "01 03".
                        part += result[i].Value.Substring(3,2) + " ";
                    }
                    carId = ProcessCarId.HexStringToByteArray(part.TrimEnd(' '));
                    // Splitting on braces gives text-before, the hex tokens and text-after, e.g.
                    // "AB{0x01}{0x03}CD" gives ["AB","0x01","0x03","CD"]. The text around the
                    // tokens is taken from the first and last match, as either side may be empty.
                    string[] temp = data.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                    //有2个以上替换符才有必要重新组合
                    if (temp.Count() > 2 && result.Count > 0)
                    {
                        // The result is the text before the first token, then the car-id bytes,
                        // then the text after the last token: "AB{0x01}{0x03}CD" gives
                        // 'A','B',0x01,0x03,'C','D'. Any text between tokens is not kept.
                        List<Byte> all = new List<byte>();
                        Match last = result[result.Count - 1];
                        all.AddRange(Encoding.Default.GetBytes(data.Substring(0, result[0].Index)));
                        all.AddRange(carId);
                        all.AddRange(Encoding.Default.GetBytes(data.Substring(last.Index + last.Length)));
                        return all.ToArray();
                    }
                    else
                    {
                        // With two pieces or fewer the text is encoded as characters:
                        // "{0x01}{0x03}" alone splits into ["0x01","0x03"], so it is sent as its
                        // characters, not as two bytes.
                        return Encoding.Default.GetBytes(data);
                    }

                }
                else
                {
                    return Encoding.Default.GetBytes(data);
                }
                
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
                // Encodes data as it stands at the failure, which may already have its brackets
                // turned into braces.
                return Encoding.Default.GetBytes(data);
            }
        }

        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // After PluginDeInit, messages are dropped without a log line.
                if (_exit)
                {
                    return;
                }
                lock (_lockAsync)
                {
                    // A guid still waiting in the queue is not queued twice; once the worker has
                    // taken it, the same guid can be queued again.
                    if (_queneOutput.ContainsKey(guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }
                    // The cap counts only messages still waiting, not ones being sent.
                    if (_queneOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams outputParam = new OutputMsgAsyncParams();
                        outputParam.Guid = guid;
                        outputParam.Msg = strMsg;
                        outputParam.RefreshStatus = refreshStatus;
                        _queneOutput.Add(guid, outputParam);
                        _queneOrder.Enqueue(guid);
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }
        }

        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
            m_cbDebugClientMsg = callback;
            // The UDP receiver gets the same callback, so its debug output reaches the same
            // client.
            _udpOutput.SetDebugInfoCallback(callback);
        }

        public void SendDebugInfoToClient(string strMsg, DebugInfoTypeEnum infoType = DebugInfoTypeEnum.Normal)
        {
            if (m_cbDebugClientMsg != null)
            {
                m_cbDebugClientMsg(infoType, strMsg);
            }
        }

        public void MsgCallBack(int nMsgId, string strMsg)
        {
            if (m_fComMsgCallback != null)
            {
                m_fComMsgCallback(nMsgId, strMsg);
            }
        }

        /// <summary>
        /// Parses the stored plugin params into a fresh model and compares it with the working
        /// model; a parse failure is logged and reported as unchanged.
        /// </summary>
        public bool IsConfigsChanged()
        {
            try
            {
                ParamModel cfgParams = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref cfgParams);
                // The overload compares the two models by their JSON text, so any property whose
                // value differs counts as a change.
                return IsConfigsChanged(cfgParams, _bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
                return false;
            }
        }

        public bool SaveConfigs()
        {
            try
            {
                // The edits are validated first; only valid values refresh the working fields
                // and are written into the plugin params, so a failed check applies and saves
                // nothing.
                if(!CheckBussinessParamEff())
                {
                    return false;                   
                }
                // Copies the formatting fields from the checked parameters so that later packets
                // use them.
                SetParams();
                // Rebuilds the stored key/value list from every ParamModel property, ready for the
                // file write below.
                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                // The car-id processor takes the new parameters; the owner passed here is null.
                SingleInstance<ProcessCarId>.GetInstance().SetProcessCarIdParam(BussinessParam, null);
                long ret = 0;
                if (BussinessParam.TcpType != 2)
                {
                    // The PLC link is rebuilt only if its type, port or IP changed, or if it last
                    // reported a nonzero WSACode; otherwise the live connection is kept.
                    bool isChanged = m_cTcpOutPutManager.TCPParamIsChanged(BussinessParam.TcpType, BussinessParam.Port, BussinessParam.IP);
                    //获取tcp工作状态
                    if (isChanged || 0 != m_cTcpOutPutManager.WSACode)
                    {
                        SendDebugInfoToClient("TCP ERROR CODE" + m_cTcpOutPutManager.WSACode.ToString(), DebugInfoTypeEnum.Normal);
                        m_cTcpOutPutManager.TCPDeInit();
                        m_cTcpOutPutManager.TCPInit(BussinessParam.TcpType, BussinessParam.Port, BussinessParam.IP, this,TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC);
                        m_cTcpOutPutManager.TCPSetEventCallback(); //设置接收数据回调
                        if (BussinessParam.TcpType == 1)
                        {
                            ret = m_cTcpOutPutManager.TCPBinding();
                        }
                        else
                        {
                            ret = m_cTcpOutPutManager.SetReconnect();
                        }
                    }
                    // With DefferentPlc on, the output link is rebuilt under the same rule, or
                    // created if it does not exist yet; with it off, an existing output link is
                    // closed and dropped.
                    if (BussinessParam.DefferentPlc)
                    {
                        if (m_cTcpOutPutManagerOutput != null)
                        {
                            isChanged = m_cTcpOutPutManagerOutput.TCPParamIsChanged(BussinessParam.OutputTcpType, BussinessParam.OutputPort, BussinessParam.OutputIP);
                            // The output link's error code is sent to the debug client on every
                            // save, whether or not the link is rebuilt.
                            SendDebugInfoToClient("TCP ERROR CODE" + m_cTcpOutPutManagerOutput.WSACode.ToString(), DebugInfoTypeEnum.Normal);
                            if (isChanged || 0 != m_cTcpOutPutManagerOutput.WSACode)
                            {
                                m_cTcpOutPutManagerOutput.TCPDeInit();
                                m_cTcpOutPutManagerOutput.TCPInit(BussinessParam.OutputTcpType, BussinessParam.OutputPort, BussinessParam.OutputIP, this, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_SERVER);
                                m_cTcpOutPutManagerOutput.TCPSetEventCallback(); //设置接收数据回调
                                if (BussinessParam.OutputTcpType == 1)
                                {
                                    ret = m_cTcpOutPutManagerOutput.TCPBinding();
                                }
                                else
                                {
                                    ret = m_cTcpOutPutManagerOutput.SetReconnect();
                                }
                            }
                        }
                        else
                        {
                            m_cTcpOutPutManagerOutput = new TcpOutPutManager();
                            m_cTcpOutPutManagerOutput.TCPInit(BussinessParam.OutputTcpType, BussinessParam.OutputPort, BussinessParam.OutputIP, this, TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_SERVER);
                            m_cTcpOutPutManagerOutput.TCPSetEventCallback(); //设置接收数据回调
                            if (BussinessParam.OutputTcpType == 1)
                            {
                                ret = m_cTcpOutPutManagerOutput.TCPBinding();
                            }
                            else
                            {
                                ret = m_cTcpOutPutManagerOutput.SetReconnect();
                            }
                        }
                    }
                    else
                    {
                        //已经释放掉状态线程
                        if (m_cTcpOutPutManagerOutput != null)
                        {
                            m_cTcpOutPutManagerOutput.TCPDeInit();
                            m_cTcpOutPutManagerOutput = null;
                        }
                    }
                }
                else
                {
                    // UDP mode only reapplies the receiver's IP and port.
                    _udpOutput.SetIPAndPort(BussinessParam.IP, BussinessParam.Port);
                    SendDebugInfoToClient(string.Format("udp init.{0}  {1}", BussinessParam.IP, BussinessParam.Port), DebugInfoTypeEnum.Normal);
                }

                if (_showStatusWindow != null)
                {
                    // Shows or hides the output-link status row to match the new DefferentPlc
                    // setting.
                    _showStatusWindow.SetOutputStatusShowEnable(BussinessParam.DefferentPlc);
                }

                if (null != m_cPluginConfig)
                {
                    // The plugin info, now holding the new parameters, is written to the XML file.
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                if (null != _heartTimer)
                {
                    // Restarts the heartbeat after 1 s with HeartInterval as the period; in UDP
                    // mode the timer is null and nothing changes.
                    _heartTimer.Change(1000,BussinessParam.HeartInterval);
                }
                // Any car code held from before the save is replaced by the new default.
                _strCarCode = BussinessParam.DefaultCarCode;

                // ret holds the code of the last bind or reconnect call made during this save, or
                // 0 when no link was rebuilt.
                return ret == (long)0? true: false;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] save configs error.", ex.Message);
                return false;
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                // Kept so that a config window created later gets it in SetConfigHandle.
                _configActivedCallback = func;
                if (null != _configWindow)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
            }
        }

        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            // Accepts every component message without acting on it.
            return true;
        }
        #region 私有函数

        /// <summary>
        /// For each stored key, looks for the ParamModel property of the same name and converts the
        /// text by the property's type; keys with no matching property are skipped.
        /// </summary>
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin == null)
                {
                    return;
                }
                foreach (PluginParam cTmpPlugin in srcListPlugin)
                {
                    foreach (PropertyInfo cpParamModel in dstParamModel.GetType().GetProperties())
                    {
                        if (cTmpPlugin.ParamKey.Equals(cpParamModel.Name))
                        {
                            if (cpParamModel.PropertyType == typeof(string))
                            {
                                // String properties take the stored text as it is.
                                cpParamModel.SetValue(dstParamModel, cTmpPlugin.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").DebugFormat("[{0}={1}] Set string", cpParamModel.Name, cTmpPlugin.ParamValue);
                            }
                            else if ((cpParamModel.PropertyType == typeof(Int32)) || cpParamModel.GetType() == typeof(Int64))
                            {
                                // int.Parse turns "8080" into 8080; text such as "abc" throws,
                                // which is logged and rethrown below.
                                cpParamModel.SetValue(dstParamModel, int.Parse(cTmpPlugin.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").DebugFormat("[{0}={1}] Set int", cpParamModel.Name, cTmpPlugin.ParamValue);
                            }
                            else if (cpParamModel.PropertyType == typeof(bool))
                            {
                                // bool.Parse accepts "True" or "False" in any letter case; other
                                // text throws.
                                cpParamModel.SetValue(dstParamModel, bool.Parse(cTmpPlugin.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").DebugFormat("[{0}={1}] Set bool", cpParamModel.Name, cTmpPlugin.ParamValue);
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[name={0},pType={1}] no match.", cpParamModel.Name, cpParamModel.PropertyType);
                            }
                            // Stops at the first property whose name matches.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                // Rethrown, so AutoloadConfig and SetConfigHandle fail with it and
                // IsConfigsChanged turns it into false.
                throw;
            }
        }

        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            // The list is cleared and refilled with one entry per public property, values written
            // with ToString; a property holding null makes ToString throw.
            dstListPlugin.Clear();
            foreach (PropertyInfo cpParamModelInfo in srcParamModel.GetType().GetProperties())
            {
                PluginParam cTmpPlugin = new PluginParam();
                cTmpPlugin.ParamKey = cpParamModelInfo.Name;
                cTmpPlugin.ParamValue = cpParamModelInfo.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(cTmpPlugin);
            }
        }
        #endregion
        #region 私有函数


        private void InitConfig()
        {
            try
            {
                //参数初始化
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));
            }
            catch (Exception ex1)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("1 [err={0}] init config error.", ex1);
            }
            try
            {
                // When the config file exists, AutoloadConfig replaces m_cPluginInfo with the copy
                // read from it, so this flag is then taken from that copy.
                m_cPluginInfo.PluginEnable = true;
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())//配置文件不存在
                {
                    // A new file gets the defaults of a fresh ParamModel, so the saved XML lists
                    // every parameter.
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Info("PluginInit Success");
            }
            catch (Exception ex2)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("2 [err={0}] init config error.", ex2);
            }
        }

        private int SetParams()
        {
            try
            {
                // Copies from BussinessParam into the fields the packet formatter reads; returns
                // 0, or -1 if a read throws.
                _dataTemplate = BussinessParam.DataTemplate;
                _splitType = BussinessParam.SplitType;
                _frontDelimiter = BussinessParam.FrontDelimiter;
                _backDelimiter = BussinessParam.BackDelimiter;
                _middleDelimiter = BussinessParam.MiddleDelimiter;
                _customNoread = BussinessParam.CustomNoread;
                _volumeUint = BussinessParam.VolumeUnit;
                _weightUnit = BussinessParam.WeightUnit;
                _delayTime = BussinessParam.DelayTime;
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] set params error.", ex.Message);
                return -1;
            }
        }

        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            // Both models serialise the same type with the same property order, so equal values
            // give equal strings.
            string oldParams = JsonConvert.SerializeObject(oldParamModel);
            string newParams = JsonConvert.SerializeObject(newParamModel);
            if (!oldParams.Equals(newParams))
            {
                return true;
            }
            return false;
        }
        private void InitThread()
        {
            // Starts the worker only in async mode; an existing worker is aborted and joined
            // before a new one is started, so at most one runs at a time.
            if (OutputTypeEnum.ASYNC_TYPE == _outputType)
            {
                if (null == m_ThreadAsyUpload)
                {
                    m_ThreadAsyUpload = new Thread(new ParameterizedThreadStart(OutputMsgThread));
                    m_ThreadAsyUpload.Start();
                }
                else
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                    m_ThreadAsyUpload = new Thread(new ParameterizedThreadStart(OutputMsgThread));
                    m_ThreadAsyUpload.Start();
                }
            }
        }

        private void DeinitThread()
        {
            try
            {
                // The worker is aborted and joined, then the timer is disposed; the timer field
                // keeps its disposed instance.
                if (m_ThreadAsyUpload != null)
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                }
                if (null != _heartTimer)
                {                   
                    _heartTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] DeinitThread error.", ex.Message);
            }
        }

        private void OutputMsgThread(object param)
        {
            try
            {
                // Takes at most one message per pass and then sleeps 20 ms, so the queue drains at
                // no more than about 50 messages per second, less the send time and _delayTime.
                while (!_exit)
                {
                    #region
                    try
                    {
                        OutputMsgAsyncParams outputParam = null;
                        // The dequeue and the removal from the dictionary happen under the lock,
                        // while the send below runs outside it, so producers are not blocked
                        // during a send.
                        lock (_lockAsync)
                        {
                            string key = "";
                            if (_queneOrder.Count > 0)
                            {
                                key = _queneOrder.Dequeue();
                                outputParam = _queneOutput[key];
                            }
                            if (!string.IsNullOrEmpty(key))
                            {
                                _queneOutput.Remove(key);
                            }
                        }
                        // outputParam is null when the queue was empty, and the handler then
                        // returns at once.
                        OutputMsgHandle(outputParam);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
                    }
                    #endregion
                    // Exceptions from one message are logged inside the loop, so a failing message
                    // does not stop the worker.
                    Thread.Sleep(20);
                }
                // Messages still waiting when the loop ends are dropped, with no callback.
                lock (_lockAsync)
                {
                    _queneOutput.Clear();
                    _queneOrder.Clear();
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }


        private void OutputMsgHandle(object obj)
        {
            try
            {
                // Runs the synchronous send and copies its result into an async response under the
                // message's guid for the host callback.
                OutputMsgAsyncParams outputParam = obj as OutputMsgAsyncParams;
                if (null == outputParam)
                {
                    return;
                }
                OutputResponseMsgSync outputResult = PluginDoOutputSync(outputParam.Msg, outputParam.RefreshStatus);
                if (null != _outputAsyncCallback)
                {
                    OutputResponseMsgAsync outputResultAsync = new OutputResponseMsgAsync();
                    outputResultAsync.Guid = outputParam.Guid;
                    outputResultAsync.Msg = outputResult.Msg;
                    outputResultAsync.ReUpload = outputResult.ReUpload;
                    outputResultAsync.UploadState = outputResult.UploadState;
                    _outputAsyncCallback(outputResultAsync);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
            }
        }

        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                // Builds the same text as FormatOutputByte, with binary wildcards expanded once
                // more, and returns a string; on error it returns an empty string.
                string strCodeInfo = "";
                if (null == fusionInfo.CodeInfo)
                {
                    strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                }
                else
                {
                    if (null == fusionInfo.CodeInfo)
                    {//未识别
                        strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                    }
                    else
                    {
                        if (0 == fusionInfo.CodeInfo.GetAllCodeList().Count)
                        {
                            strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                        }
                        else
                        {
                            strCodeInfo = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", FormatBinaryWildcard(_middleDelimiter)) : fusionInfo.CodeInfo.GetAllCodeString(FormatBinaryWildcard(_frontDelimiter), FormatBinaryWildcard(_backDelimiter), "");
                        }
                    }
                }
                UnitTurn(ref fusionInfo);

                return FormatBinaryWildcard(FormatDataWildcard(fusionInfo, strCodeInfo, _dataTemplate));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                return "";
            }

        }

        private byte[] FormatOutputByte(FusionResult fusionInfo)
        {
            try
            {
                // The code part: with no code info or an empty code list, the no-read text is
                // used, wrapped in the front and back delimiters when _splitType is not 0; with
                // codes, _splitType 0 joins them with the middle delimiter, otherwise each code is
                // wrapped in the front and back delimiters.
                string strCodeInfo = "";
                if (null == fusionInfo.CodeInfo)
                {
                    strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                }
                else
                {
                    if (null == fusionInfo.CodeInfo)
                    {//未识别
                        strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                    }
                    else
                    {
                        if (0 == fusionInfo.CodeInfo.GetAllCodeList().Count)
                        {
                            strCodeInfo = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                        }
                        else
                        {
                            strCodeInfo = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", FormatBinaryWildcard(_middleDelimiter)) : fusionInfo.CodeInfo.GetAllCodeString(FormatBinaryWildcard(_frontDelimiter), FormatBinaryWildcard(_backDelimiter), "");
                        }
                    }
                }
                // Changes the units on the passed object itself, before the template reads those
                // values.
                UnitTurn(ref fusionInfo);

                string strTemp = FormatDataWildcard(fusionInfo, strCodeInfo, _dataTemplate);
                // The filled template goes through FormatBinary2Byte, which turns the binary
                // wildcards into raw bytes for the packet.
                return _dataFormat.FormatBinary2Byte(strTemp);

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                // Nothing is sent: the caller reports the failure.
                throw;
            }

        }
        //数据模板处理
        private string FormatDataWildcard(FusionResult fusionResult, string code, string strInfo)
        {
            try
            {
                // The code string and the template are passed separately, with the middle
                // delimiter, code template and no-read text read straight from BussinessParam; on
                // error this returns an empty string.
                return _dataFormat.FormatData(fusionResult, code, strInfo, BussinessParam.MiddleDelimiter, BussinessParam.CodeTemplate, BussinessParam.CustomNoread);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}] format data wildcard error.", ex.Message);
                return "";
            }
        }

        private string FormatBinaryWildcard(string strInfo)
        {
            return _dataFormat.FormatBinary(strInfo);
        }

        private void UnitTurn(ref FusionResult fusionInfo)
        {
            // E.g. a length of 1234 becomes 123.4 and a volume of 5000 becomes 5; a null
            // VolumeInfo throws, and FormatOutputByte rethrows that.
            if (1 == _volumeUint)
            {
                fusionInfo.VolumeInfo.Length /= 10.0;//mm转cm
                fusionInfo.VolumeInfo.Width /= 10.0;//mm转cm
                fusionInfo.VolumeInfo.Height /= 10.0;//mm转cm
                fusionInfo.VolumeInfo.VolumeValue /= 1000.0;//cm3转dm3
            }
            if (1 == _weightUnit)
            {
                // E.g. a weight of 1.5 becomes 1500.
                fusionInfo.WeightInfo.WeightValue *= 1000.0f;
            }
        }

        private void SwitchLanguage(LanguageTypeEnum language)
        {
            // Merges the resources of the new language and relabels the config window if it is
            // open.
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if(_configWindow!=null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }


        // A TCP link (TcpOutPutManager) hands its reads and its state here. Car ids come from the PLC
        // link only, as from the UDP receiver.
        void ITcpOutPutOwner.TCPRecvData(TcpOutPutManager manager, byte[] data, int length)
        {
            // Every read is echoed to the debug client as dash-separated hex bytes.
            SendDebugInfoToClient(string.Format("[Tcp msg:{0}]", BitConverter.ToString(data)), DebugInfoTypeEnum.Normal);
            if ((TCP_CONNECT_OBJECT_TYPE)manager.ObjType == TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC)
            {
                SingleInstance<ProcessCarId>.GetInstance().ProcessCarIdMsg(data);
            }
        }

        void ITcpOutPutOwner.TCPStatusChanged(TcpOutPutManager manager, long code)
        {
            // The link's object type decides which status row is updated.
            UpdateTCPStatus(code, (TCP_CONNECT_OBJECT_TYPE)manager.ObjType);
        }

        public void UpdateTCPStatus(long nFlag, TCP_CONNECT_OBJECT_TYPE ObjType)
        {
            CUpdatePreview infoUpdatePreview = new CUpdatePreview();
            // The PLC link fills the "activeStatus" row and the output link fills
            // "activeStatusOutput".
            string strKey = ObjType == TCP_CONNECT_OBJECT_TYPE.TCP_CONNECT_OBJECT_PLC ? "activeStatus" : "activeStatusOutput";
            if (0 == nFlag)
                infoUpdatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam(strKey, "OK"));
            else
            {
                // A nonzero code is mapped to a text key and looked up in the language resources,
                // so the view shows NG followed by the reason in brackets.
                string strReson = (string)SingleInstance<LanguageResources>.GetInstance().GetResource(CTcpErrorCode.ConvertWSA2View(nFlag));
                //根据返回的错误信息界面显示对应的错误消息字符串

                infoUpdatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam(strKey, string.Format("NG({0})", strReson)));
            }
            // With no status window the built update is dropped.
            if (null != _showStatusWindow)
                _showStatusWindow.UpdateView(infoUpdatePreview);
        }
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="nRet">传入错误码</param>
        /// <returns></returns>
        private string GetError(long nRet)
        {
            string strResult = "";

            // Code 0 gives "Succeed", the not-found-handle code gives its own text and any other
            // nonzero code gives "fail", each failure also logged.
            if (nRet != (long)0)
            {
                if (nRet == TcpDLLOutPut.TCPMANAGER_NO_FIND_HANDLE)
                {
                    strResult = "can not find tcp actual object";
                    SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error("can not find handle");
                }
                else
                {
                    strResult = "fail";
                    SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error("TCPSendMsg Error");
                }
                nRet = -1;
            }
            else
            {
                strResult = "Succeed";
            }

            return strResult;
        }
        #endregion

        public void SetOutputTcpStatus(bool bShow)
        {
            // Does nothing until the status window exists.
            if (_showStatusWindow != null)
            {
                _showStatusWindow.SetOutputStatusShowEnable(bShow);
            }
        }

        public int DoCodeFilter(string strCode)
        {
            // Accepts every code.
            return 0;
        }
        #region 小车号
        /// <summary>
        /// Local-time epoch; GetTimeStamp counts milliseconds from it, and only the differences
        /// between two stamps are used.
        /// </summary>
        public static DateTime Dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        /// <summary>
        /// Latest car code, read and written only under m_lockCarId; the default car code means no
        /// car id is waiting.
        /// </summary>
        protected string _strCarCode = "";
        /// <summary>
        /// Stamp of the last SetCarCode; 0 before the first one.
        /// </summary>
        private long m_lGetCarIdTime = 0;
        private static readonly object m_lockCarId = new object();
        /// <summary>
        /// Set by SetCarCode so that a MatchCarCode waiting for a car id wakes before its timeout.
        /// </summary>
        private AutoResetEvent m_cCarIdEvent = new AutoResetEvent(false);
        /// <summary>
        /// 视频识别的时刻
        /// </summary>
        /// <param name="strTriggerInfo"></param>
        /// <returns></returns>
        public string SetTriggerInfo(string strTriggerInfo)
        {
            //这时表明视频触发开始,视频结果出来是主动调用进来的
            SendDebugInfoToClient(strTriggerInfo, DebugInfoTypeEnum.Normal);
            //只能保证匹配到
            return MatchCarCode();
        }
        private string MatchCarCode()
         {
            // With BeforeTriggerTime 500, a car id that arrived 300 ms before the trigger is used
            // at once, while one that arrived 800 ms before is discarded and the call waits up to
            // AfterTriggerTime for a new one.
            string strCarCode = "";
            //将结果赋值
            strCarCode = BussinessParam.DefaultCarCode;
            lock (m_lockCarId)
            {
                // Before any car id has arrived the stamp is 0, so the difference is large and the
                // default is kept.
                if (GetTimeStamp() - m_lGetCarIdTime > BussinessParam.BeforeTriggerTime)
                {
                    _strCarCode = BussinessParam.DefaultCarCode;
                    SendDebugInfoToClient(string.Format("recv carcode too early.[before time={0}]", BussinessParam.BeforeTriggerTime), DebugInfoTypeEnum.Normal);
                }
                strCarCode = _strCarCode;
            }
            if (strCarCode == BussinessParam.DefaultCarCode)
            {
                SendDebugInfoToClient(string.Format("wait carcode.[after time={0}]", BussinessParam.AfterTriggerTime), DebugInfoTypeEnum.Normal);
                // A Set that lands between the first lock and this Reset is cleared, so the wait
                // runs its full timeout, but the read below still returns the code it stored.
                m_cCarIdEvent.Reset();
                // Returns when SetCarCode signals or after AfterTriggerTime ms; either way the
                // value is read again below.
                m_cCarIdEvent.WaitOne(BussinessParam.AfterTriggerTime);
            }
            lock (m_lockCarId)
            {
                //使用后立马清除 以免干扰下次
                strCarCode = _strCarCode;
                SendDebugInfoToClient(string.Format("binding carcode.[carcode={0}]", strCarCode), DebugInfoTypeEnum.Normal);
                // Each car id is used once: after it is read, the slot goes back to the default.
                _strCarCode = BussinessParam.DefaultCarCode;
            }

            return strCarCode;
        }
        public void SetCarCode(string strCarCode)
        {
            // The code, its stamp and the signal are updated together under the lock, so
            // MatchCarCode never sees a code with an old stamp.
            lock (m_lockCarId)
            {
                this._strCarCode = strCarCode;
                m_lGetCarIdTime = GetTimeStamp();
                m_cCarIdEvent.Set();
            }
        }
        public static long GetTimeStamp()
        {
            // Milliseconds since the local 1970 epoch.
            return Convert.ToInt64((DateTime.Now - Dt1970).TotalMilliseconds);
        }

        /// <summary>
        /// 流程10
        /// </summary>
        /// <param name="fusionResult"></param>
        /// <returns></returns>
        public ProtocolStruct.FusionResult DoFusionProcess(ProtocolStruct.FusionResult fusionResult)
        {
            // Any exception in the scan is logged, and the fusionResult passed in is returned.
            try
            {
                if (fusionResult.CodeInfo != null && fusionResult.CodeInfo.CodeResults != null)
                {
                    string strTemp;
                    foreach (var item in fusionResult.CodeInfo.CodeResults)
                    {
                        if (item.CodeResult != null)
                        {
                            foreach (var code in item.CodeResult)
                            {
                                strTemp = code.CodeValue.Trim();
                                // An empty trimmed value or a status other than "OK" picks the
                                // configured no-read text.
                                if (strTemp == "" || "OK" != code.CodeStatus)
                                {
                                    strTemp = BussinessParam.CustomNoread;//自定义失败文本
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }
            return fusionResult;
        }
        #endregion

        
        private void SentHeart(object state)
        {
            // The heartbeat goes only to the PLC connection; each {0xHH} becomes that raw byte.
            if (BussinessParam.HeartEnable)
            {
                // HeartEnable is checked on every tick, so turning it off stops the sending
                // without stopping the timer; the send result is not checked.
                var data = _dataFormat.FormatBinary2Byte(BussinessParam.HeartData);

                m_cTcpOutPutManager.TCPSendMsg(data, data.Length);
            }
        }

        private bool CheckBussinessParamEff()
        {
            try
            {
                // Each failed check sends its reason to the debug client as an error and returns
                // false, so SaveConfigs stops before applying anything. Start and end codes are
                // rejected only when their text is exactly "00".
                if (BussinessParam.CarIdMsgStart == "00" || BussinessParam.CarIdMsgEnd == "00")
                {
                    SendDebugInfoToClient("报文起始或结束符不能为0x00!", DebugInfoTypeEnum.Error);
                    return false;
                }
                // With the heartbeat enabled, its content may not be null or empty.
                if (BussinessParam.HeartEnable && string.IsNullOrEmpty(BussinessParam.HeartData))
                {
                    SendDebugInfoToClient("心跳开启时心跳内容不能为空!", DebugInfoTypeEnum.Error);
                    return false;
                }
                // The 2 is the start and end byte: function code length 2 plus car-id length 4
                // plus 2 gives 8, so a CarMsgLength of 7 is rejected and 8 is accepted.
                if((BussinessParam.FuctionCodeLength + BussinessParam.CarIdLength + 2 > BussinessParam.CarMsgLength)&&BussinessParam.FuctionCodeEnable)
                {
                    SendDebugInfoToClient("功能码启用时 小车号长度+功能码长度+起始结束符长度 > 报文总长度!", DebugInfoTypeEnum.Error);
                    return false;
                }
                //功能码是否开启   开启时 功能码长度+功能码位置<报文总长度
                if(BussinessParam.FuctionCodeEnable&&(BussinessParam.FuctionCodeLength+ BussinessParam.FuctionCodeLocal+2> BussinessParam.CarMsgLength))
                {
                    SendDebugInfoToClient("功能码启用时 功能码长度 + 功能码位置 > 报文总长度!", DebugInfoTypeEnum.Error);
                    return false;
                }
                //计算方式  小车号长度+小车号位置   该和  <后处理返回字符串
                if(BussinessParam.CarIdLocal+ BussinessParam.CarIdLength>BussinessParam.CarMsgLength)
                {
                    SendDebugInfoToClient("小车号长度 + 小车号位置 > 报文总长度!", DebugInfoTypeEnum.Error);
                    return false;
                }


                return true;
            }
            catch(Exception ex)
            {
                // A check that throws counts as invalid, and its message goes both to the debug
                // client and to the log.
                SendDebugInfoToClient(string.Format("校验参数有效性出错[{0}]", ex.Message), DebugInfoTypeEnum.Error);
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
                return false;
            }
        }
    }
}
