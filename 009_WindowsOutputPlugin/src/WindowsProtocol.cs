/*
 * Connects an external output library to a plugin host that loads settings, opens config and
 * status windows, and submits box results as JSON. AutoloadConfig reads or creates an XML settings
 * file and copies its key/value pairs into _bussinessParam. SetParams copies that model into
 * private fields and restarts the library whenever its config path changes. Results go out either
 * directly through PluginDoOutputSync or through PluginDoOutputAsync, which queues them by guid
 * for a worker thread. The worker replays each queued result through the same sync path and
 * reports it via the async callback. _lockAsync guards the queue, _lockWindows serializes every
 * call into the library, and PluginInit must run before output while PluginDeInit stops the
 * worker, saves settings and closes both windows.
 */
using PriteNex.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using IPluginProtocol;
using ProtocolStruct;

namespace WindowsOutputPlugin
{
    public class WindowsProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        /// <summary>
        /// Guards _queneOutput and _queneOrder together, so the dictionary and the order queue are
        /// always changed in the same critical section.
        /// </summary>
        private static object _lockAsync = new object();                      // 异步输出锁
        /// <summary>
        /// Serializes Init, DeInit and DoOutput on _windowsOutput; the restart thread holds it
        /// across DeInit plus Init, so an output waits for the whole restart rather than running
        /// between the two calls.
        /// </summary>
        private static object _lockWindows = new object();                    // windows输出锁

        /// <summary>
        /// Returned by AutoloadConfig; InitConfig writes the default parameters to disk only when
        /// the result is NOT_FIND.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST	= 1,
            NOT_FIND		= 2,
            ERROR			= -1,
        }
        private String m_strConfigXml = ""; //配置文件（程序根目录\\plugins\\cfg\\<模块名>Config.xml）

        public PluginInfo m_cPluginInfo = new PluginInfo();
        /// <summary>
        /// Builds the config path from GetModuleName, so a module "X.dll" uses "X.Config.xml". If
        /// the file exists, it is loaded into m_cPluginInfo and its parameters into
        /// _bussinessParam; otherwise an empty config is saved and m_cPluginInfo keeps its current
        /// values. The description file can then override the names, type and guid, and m_strGuid
        /// is taken last so it reflects that override.
        /// </summary>
        public ConfigFileStatus AutoloadConfig()
        {
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));
            var fileStatus = ConfigFileStatus.ERROR;
            if (File.Exists(m_strConfigXml))//判断文件是否存在
            {
                //数据加载
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                fileStatus = ConfigFileStatus.ALREADY_EXIST;
                // Only the existing-file path fills the model; on NOT_FIND the model keeps its
                // defaults, which InitConfig then writes out.
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else//不存在生成新的配置文件
            {
                m_cPluginConfig = new PluginInfoConfig();
                // Writes the file at once so it exists; InitConfig fills in the parameter list
                // afterwards and saves again.
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                fileStatus = ConfigFileStatus.NOT_FIND;
            }
            //获取描述文件
            string strDes = GetCurrentPath() + ".bin";
            PluginDescriptionConfig pdConfig = new PluginDescriptionConfig();
            int nReadDesRt = pdConfig.LoadPluginDesConfig(GetModuleName(), strDes);
            // The names, type and guid are replaced only when the loader returns 0; any other
            // result keeps the values from the config file or the defaults.
            if (0 == nReadDesRt)
            {
                m_cPluginInfo.PluginName = pdConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = pdConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = pdConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = pdConfig.m_xnConfigSerialNum.InnerText;
            }

            m_strGuid = m_cPluginInfo.PluginGuid;
            return fileStatus;
        }

        /// <summary>
        /// 取的执行路径(不包括.dll 后缀)
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPath()
        {
            string strPath = Assembly.GetExecutingAssembly().Location;
            // Cuts at the last dot, so only the final extension is removed.
            strPath = strPath.Substring(0, strPath.LastIndexOf('.'));
            return strPath;
        }
        /// <summary>
        /// 取的执行路径(包含.dll后缀)
        /// </summary>
        /// <returns></returns>
        private string GetCurrentDllFullPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
        /// <summary>
        /// 取的模块的名称(包含.dll后缀)
        /// </summary>
        /// <returns>模块名称</returns>
        private string GetModuleName()
        {
            string strPath = Assembly.GetExecutingAssembly().Location;
            // Keeps the text after the last backslash up to and including the last dot: for
            // "C:\p\X.dll" the start is 5 and the length is 8 - 4 = 4, giving "X.".
            return strPath.Substring(strPath.LastIndexOf('\\') + 1, strPath.LastIndexOf('.') - strPath.LastIndexOf('\\'));
        }

        /// <summary>
        /// InitConfig, SetParams and SaveConfigs all read the settings through this property.
        /// </summary>
        public ParamModel BussinessParam
        {
            get { return _bussinessParam; }
        }

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns>0，表示成功；非0，表示失败，需要提供失败的原因，以便知道哪里出问题了</returns>
        /// <remarks></remarks>
        public int PluginInit()
        {
            try
            {
                InitConfig();

                // On this first call _windowConfigPath is still null, so SetParams always starts a
                // library restart here.
                SetParams();

                InitThread();

                //国际化
                SingleInstance<LanguageResources>.GetInstance().MergeResource(_language);

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 插件反初始化
        /// </summary>
        /// <returns>0，表示成功；非0，表示失败，需要提供失败的原因，以便知道哪里出问题了</returns>
        /// <remarks></remarks>
        public int PluginDeInit()
        {
            try
            {
                _exit = true;
                m_cPluginInfo.PluginEnable = false;

                //关闭的时候保存参数
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                if (_configWindow != null)
                {
                    // Runs the close on the application dispatcher thread; Invoke blocks until the
                    // window is closed and the field is cleared.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }
                if (_showStatusWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }

                // The worker is joined before the library is de-initialized, so it is no longer
                // calling DoOutput when DeInit runs.
                DeinitThread();

                // Taking the lock makes DeInit wait for any in-flight output or restart thread to
                // finish.
                lock (_lockWindows)
                {
                    _windowsOutput.DeInit();
                }

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 根据插件内部返回的错误类型得到错误信息
        /// </summary>
        /// <param name="nErrorType">错误类别ID</param>
        /// <returns></returns>
        public string GetErrorMessage(int nErrorType)
        {
            string sErrorString = "";
            switch (nErrorType)
            {
                case (int)WINDOWS_OUTPUT_ERROR.WINDOWS_OK:
                    {
                        sErrorString = "Succeed";
                        break;
                    }
                case (int)WINDOWS_OUTPUT_ERROR.WINDOWS_SEND_ERROR:
                    {
                        sErrorString = "Fail";
                        break;
                    }
            }
            return sErrorString;
        }

        /// <summary>
        /// 设置刷新表格的回调窗口
        /// </summary>
        /// <param name="handle">窗口句柄</param>
        /// <returns>0,表示成功；非0,表示失败</returns>
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .DebugFormat("[showStatusWindowHandle={0}]", handle);
                if (_showStatusWindow == null)
                {
                    _showStatusWindow = new ShowStatusWindow(handle, Language);
                    _showStatusWindow.Show();
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] set show status window handle error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 获取插件配置弹框窗口
        /// </summary>
        /// <param name="handle">窗口句柄</param>
        /// <param name="showResult">保存结果</param>
        /// <returns>0,表示成功；非0,表示失败</returns>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                .DebugFormat("[configWindowHandle={0}]", handle);
            var ret = 0;
            try
            {
                // For example, a window opened for handle 100 is closed when handle 200 arrives
                // and is then rebuilt below. _configWindowHandle starts at 0, but on the first
                // call the window is null, so this is skipped.
                if (_configWindowHandle != handle && _configWindow != null)
                {
                    _configWindow.Close();
                    _configWindow = null;
                }

                if (_configWindow == null)
                {
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }

                // Reapplied on every call, so a callback stored by SetActivedCallback before the
                // window existed still reaches it.
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] set config window handle error.", ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// 动态设置属性
        /// </summary>
        /// <param name="strConfig">属性字符串,输入由此插件及软件协商使用</param>
        /// <returns>0,表示成功；非0,表示失败</returns>
        public int SetPluginConfig(string strConfig)
        {
            return SetParams();
        }

        /// <summary>
        /// 设置组件消息回调函数指针,插件通过此通知包络检测完成等
        /// </summary>
        /// <param name="callBackFunc">函数指针</param>
        /// <returns>0,表示成功；非0,表示失败</returns>
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        /// <summary>
        /// 获取插件信息
        /// </summary>
        /// <returns>xml格式字符串</returns>
        public string GetPluginConfig()
        {
            return "";
        }

        /// <summary>
        /// 执行识读结果输出
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        public int PluginDoOutput(string strMsg)
        {
            return 0;
        }
        //插件返回数据(未使用)
        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }


        #region 可拓展接口

        /// <summary>
        /// 获取输出类型
        /// </summary>
        /// <returns>同步/异步</returns>
        public OutputTypeEnum GetOutputType()
        {
            // _outputType is only ever set in its initializer to ASYNC_TYPE, so the host is told
            // to use the async path and InitThread always starts the worker.
            return _outputType;
        }

        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;

        /// <summary>
        /// 将结果输出并返回是否成功
        /// </summary>
        /// <param name="strMsg">打包箱子信息</param>
        /// <returns>成功/失败</returns>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            var responseMsg = new OutputResponseMsgSync();
            try
            {
                var fusionInfo = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                var outputMsg = FormatOutputStr(fusionInfo);  // 格式化结果
                // The delay is spent before the lock is taken, so it does not hold up a library
                // restart. Because the async worker is single, it does delay every queued message
                // behind this one.
                Thread.Sleep(_delayTime);
                lock (_lockWindows)
                {
                    responseMsg.UploadState = _windowsOutput.DoOutput(outputMsg);
                }
                var strOutputState = GetErrorMessage(responseMsg.UploadState);
                var upPriview = new CUpdatePreview();
                upPriview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", strOutputState));
                if ((int)WINDOWS_OUTPUT_ERROR.WINDOWS_OK == responseMsg.UploadState)
                {
                    upPriview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    upPriview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    responseMsg.ReUpload = true;
                    responseMsg.Msg = strOutputState;
                }
                // The status window is refreshed only when the caller asks for it and the window
                // has been created by SetUpdateHandle.
                if (refreshStatus)
                {
                    if (_showStatusWindow != null)
                    {
                        _showStatusWindow.UpdateView(upPriview);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                     .ErrorFormat("[err={0}] synchronous output error.", ex.Message);
                responseMsg.UploadState = (int)WINDOWS_OUTPUT_ERROR.WINDOWS_SEND_ERROR;
            }

            return responseMsg;
        }

        /// <summary>
        /// 异步将结果输出
        /// </summary>
        /// <param name="guid">消息序列号，用于异步回调的原路返回</param>
        /// <param name="strMsg">打包箱子信息</param>
        public void PluginDoOutputAsync(string guid, String strMsg, bool refreshStatus)
        {
            try
            {
                if (_exit)
                {
                    return;
                }
                lock (_lockAsync)
                {
                    if (_queneOutput.ContainsKey(guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                            .InfoFormat("[guid={0}] The guid has existed", guid);
                    }
                    else if (_queneOutput.Count < _maxCountMsg)
                    {
                        var param = new OutputMsgAsyncParams();
                        param.Guid = guid;
                        param.Msg = strMsg;
                        param.RefreshStatus = refreshStatus;
                        _queneOutput.Add(guid, param);
                        // The dictionary holds the payload and the queue holds arrival order; both
                        // are updated under the same lock, so each queued guid has one dictionary
                        // entry.
                        _queneOrder.Enqueue(guid);
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                            .WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }
        }

        // 异步输出消息
        private OutputAsyncCallback _outputAsyncCallback;
        /// <summary>
        /// The callback is invoked on the worker thread, once for each message that is dequeued and
        /// handled.
        /// </summary>
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
        }

        //输出消息线程
        private Thread _asyncOutputThread;
        /// <summary>
        /// Set to true only in PluginDeInit; the worker loop and PluginDoOutputAsync read it
        /// without a lock.
        /// </summary>
        private bool _exit;

        /// <summary>
        /// 检查配置信息是否改变
        /// </summary>
        /// <returns>成功/失败</returns>
        public bool IsConfigsChanged()
        {
            try
            {
                var savedParamModel = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref savedParamModel);

                return IsConfigsChanged(savedParamModel, _bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <returns>成功/失败</returns>
        public bool SaveConfigs()
        {
            try
            {
                SetParams();

                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);

                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] save configs error.", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 设置活动回调
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                _configActivedCallback = func;
                if (_configWindow != null)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .Error(ex);
            }
        }

        /// <summary>
        /// 处理组件消息
        /// </summary>
        /// <param name="nMsgType">消息类型</param>
        /// <param name="strMsg">消息内容</param>
        /// <returns>成功/失败</returns>
        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The editable settings model; the saved values live separately in
        /// m_cPluginInfo.PlguinConfig.PluginParams, and IsConfigsChanged compares the two.
        /// </summary>
        private ParamModel _bussinessParam = new ParamModel();

        /// <summary>
        /// Starts as null, so the first SetParams call always differs and restarts the library,
        /// even for an empty path.
        /// </summary>
        private string _windowConfigPath = null;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = "";
        private string _customNoread = "";
        /// <summary>
        /// 0 joins all codes with _middleDelimiter; any other value wraps the codes with the front
        /// and back delimiters (see FormatOutputStr).
        /// </summary>
        private int _splitType;                                               // 按照组拼接还是按照面拼接

        // 异步输出识读结果队列
        private Dictionary<string, OutputMsgAsyncParams> _queneOutput = new Dictionary<string, OutputMsgAsyncParams>();
        /// <summary>
        /// FIFO of guids that gives the worker its processing order; the payloads themselves are
        /// looked up in _queneOutput.
        /// </summary>
        private Queue<string> _queneOrder = new Queue<string>();
        private DataFormat _dataFormat = new DataFormat();                    // 数据格式化
        private int _volumeUint;                                              // 体积单位
        private int _weightUnit;                                              // 重量单位
        /// <summary>
        /// In milliseconds, passed to Thread.Sleep. A negative value other than -1 makes Sleep
        /// throw, which PluginDoOutputSync reports as a send error.
        /// </summary>
        private int _delayTime;                                               // 收到绑定组件后的延迟时间

        private WindowsOutput _windowsOutput = new WindowsOutput();      // windows输出Dll
        /// <summary>
        /// For each saved key, finds the public property with exactly that name. String properties
        /// are assigned directly, int properties go through int.Parse, and any other type is
        /// logged. Unknown keys are ignored, and a null list leaves the model unchanged. A bad
        /// number such as "abc" for an int throws; the error is logged and rethrown, and the
        /// properties set before it keep their new values.
        /// </summary>
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin == null)
                {
                    return;
                }

                foreach (var param in srcListPlugin)
                {
                    // Scans every public property for each parameter, so the cost grows with the
                    // product of the two counts.
                    foreach (var prop in dstParamModel.GetType().GetProperties())
                    {
                        if (param.ParamKey.Equals(prop.Name))
                        {
                            if (prop.PropertyType == typeof(string))
                            {
                                prop.SetValue(dstParamModel, param.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                                      .DebugFormat("[{0}={1}] Set string", prop.Name, param.ParamValue);
                                break;
                            }
                            else if (prop.PropertyType == typeof(int) || prop.GetType() == typeof(long))
                            {
                                prop.SetValue(dstParamModel, int.Parse(param.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                                      .DebugFormat("[{0}={1}] Set int", prop.Name, param.ParamValue);
                                break;
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                                      .ErrorFormat("[name={0},pType={1}] no match.", prop.Name, prop.PropertyType);
                            }
                            // Stops scanning after the first property whose name matches, whatever
                            // its type.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin").Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Clears the target list, then adds one key/value pair for each public property, using the
        /// property name and its ToString() text. A property whose value is null makes ToString
        /// throw.
        /// </summary>
        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            dstListPlugin.Clear();
            foreach (var prop in srcParamModel.GetType().GetProperties())
            {
                var param = new PluginParam();
                param.ParamKey = prop.Name;
                param.ParamValue = prop.GetValue(srcParamModel).ToString();

                dstListPlugin.Add(param);
            }
        }
        /// <summary>
        /// 初始化配置文件
        /// </summary>
        private void InitConfig()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));
                m_cPluginInfo.PluginEnable = true;
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] init config error.", ex.Message);
            }
        }
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <returns></returns>
        private int SetParams()
        {
            try
            {
                // The library is restarted only when the path changes. It runs on a background
                // thread, so outputs keep waiting on _lockWindows until Init finishes. The first
                // call always restarts, since the field starts null (even an empty path differs).
                if (_windowConfigPath != BussinessParam.WindowConfigPath)
                {
                    _windowConfigPath = BussinessParam.WindowConfigPath;
                    var t = new Thread(RestartWindowsOutput) { IsBackground = true };
                    t.Start();
                }

                // All other settings are copied on every call, so an edit takes effect on the next
                // output without any restart.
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
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] set params error.", ex.Message);
                return -1;
            }
        }
        /// <summary>
        /// 重启DLL
        /// </summary>
        private void RestartWindowsOutput()
        {
            try
            {
                lock (_lockWindows)
                {
                    _windowsOutput.DeInit();
                    _windowsOutput.Init(_windowConfigPath);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] restart windows output error.", ex.Message);
            }
        }
        /// <summary>
        /// 是否配置发生了改变
        /// </summary>
        /// <param name="oldParamModel"></param>
        /// <param name="newParamModel"></param>
        /// <returns></returns>
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            if (!oldParamModel.WindowConfigPath.Equals(newParamModel.WindowConfigPath)) return true;

            if (!oldParamModel.SplitType.Equals(newParamModel.SplitType)) return true;

            if (!oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter)) return true;
            if (!oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter)) return true;
            if (!oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter)) return true;
            if (!oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread)) return true;

            if (!oldParamModel.VolumeUnit.Equals(newParamModel.VolumeUnit)) return true;

            if (!oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit)) return true;

            if (!oldParamModel.DelayTime.Equals(newParamModel.DelayTime)) return true;

            return false;
        }
        /// <summary>
        /// 初始化异步输出线程
        /// </summary>
        private void InitThread()
        {
            try
            {
                if (OutputTypeEnum.ASYNC_TYPE == _outputType)
                {
                    _asyncOutputThread = new Thread(OutputMsgThread);
                    _asyncOutputThread.Start();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance()
                    .log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] create async output thread error.", ex.Message);
            }
        }

        /// <summary>
        /// 反初始化异步输出线程
        /// </summary>
        private void DeinitThread()
        {
            try
            {
                if (_asyncOutputThread != null)
                {
                    _asyncOutputThread.Interrupt();
                    _asyncOutputThread.Abort();
                    _asyncOutputThread.Join();
                    _asyncOutputThread = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance()
                    .log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] free async output thread error.", ex.Message);
            }
        }

        /// <summary>
        /// 异步输出消息线程
        /// </summary>
        /// <param name="param"></param>
        private void OutputMsgThread(object param)
        {
            try
            {
                // Takes the oldest message per pass, then sleeps 20 ms. At most about 50 messages
                // per second are handled even with no delay.
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams task = null;
                        lock (_lockAsync)
                        {
                            string key = "";
                            if (_queneOrder.Count > 0)
                            {
                                key = _queneOrder.Dequeue();
                                task = _queneOutput[key];
                            }

                            if (!string.IsNullOrEmpty(key))
                            {
                                _queneOutput.Remove(key);
                            }
                        }

                        // Called outside _lockAsync, so PluginDoOutputAsync is not blocked while
                        // the delay and the library call run.
                        OutputMsgHandle(task);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance()
                            .log("PriteNexWindowsPlugin")
                            .ErrorFormat("[err={0}] take msg from list error", ex.Message);
                    }

                    Thread.Sleep(20);
                }

                // Messages still waiting at shutdown are discarded without any callback.
                lock (_lockAsync)
                {
                    _queneOutput.Clear();
                    _queneOrder.Clear();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance()
                    .log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }

        /// <summary>
        /// 输出消息
        /// </summary>
        /// <param name="obj"></param>
        private void OutputMsgHandle(object obj)
        {
            try
            {
                var task = obj as OutputMsgAsyncParams;
                if (task == null) return;

                var result = PluginDoOutputSync(task.Msg, task.RefreshStatus);

                if (_outputAsyncCallback != null)
                {
                    var response = new OutputResponseMsgAsync();
                    response.Guid = task.Guid;
                    response.Msg = result.Msg;
                    response.ReUpload = result.ReUpload;
                    response.UploadState = result.UploadState;
                    _outputAsyncCallback(response);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance()
                            .log("PriteNexWindowsPlugin")
                            .ErrorFormat("[err={0}] handle output msg error", ex.Message);
            }
        }

        /// <summary>
        /// 格式化输出字符串
        /// </summary>
        /// <param name="fusionInfo"></param>
        /// <returns></returns>
        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                // 得到二维码列表
                var barcodeStr = "";
                if (fusionInfo.CodeInfo == null)
                {
                    barcodeStr = _splitType == 0 ? _customNoread : string.Format("{0}{1}{2}", _frontDelimiter, _customNoread, _backDelimiter);
                }
                else if (fusionInfo.CodeInfo.GetAllCodeList().Count == 0)
                {
                    barcodeStr = _splitType == 0 ? _customNoread : string.Format("{0}{1}{2}", _frontDelimiter, _customNoread, _backDelimiter);
                }
                else
                {
                    // Split type 0 passes only the middle delimiter; any other value passes only
                    // the front and back ones, and GetAllCodeString decides how they are applied.
                    barcodeStr = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", _middleDelimiter) : 
                        fusionInfo.CodeInfo.GetAllCodeString(_frontDelimiter, _backDelimiter, "");
                }

                // Changes the same object that FormatDataToJson serializes next, so the output
                // carries the converted values.
                UnitTurn(ref fusionInfo);

                return _dataFormat.FormatDataToJson(fusionInfo, barcodeStr);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWindowsPlugin")
                    .ErrorFormat("[err={0}] format output msg error.", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 单位换算
        /// </summary>
        /// <param name="fusionInfo"></param>
        private void UnitTurn(ref FusionResult fusionInfo)
        {
            if ((int)VOLUME_UNIT.VOLUME_CM == _volumeUint)
            {
                fusionInfo.VolumeInfo.Length /= 10; //体积长、宽、高 数据流中默认毫米，用户选择厘米，需要除以10
                fusionInfo.VolumeInfo.Width /= 10;
                fusionInfo.VolumeInfo.Height /= 10;
                fusionInfo.VolumeInfo.VolumeValue /= 1000; //体积 数据流中默认立方毫米，用户选择立方，需要除以1000
            }
            if ((int)WEIGHT_UNIT.WEIGHT_G == _weightUnit)
            {
                fusionInfo.WeightInfo.WeightValue *= 1000;//数据流中默认重量为公斤，用户选择克，需要乘以1000
            }
        }
        private LanguageTypeEnum _language;
        /// <summary>
        /// The setter acts only on a real change: it merges the language resources and updates an
        /// open config window. The status window receives the language only when it is created.
        /// </summary>
        public LanguageTypeEnum Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    SwitchLanguage(value);
                }
            }
        }
        private void SwitchLanguage(LanguageTypeEnum language)
        {
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }

        /// <summary>
        /// Checked in PluginDoOutputAsync against the number of entries in _queneOutput.
        /// </summary>
        private const int _maxCountMsg = 10000;                              // 队列中最多存储的msg数量
        /// <summary>
        /// Set from PluginGuid at the end of AutoloadConfig.
        /// </summary>
        public string m_strGuid
        {
            get;
            set;
        }
        /// <summary>
        /// Stays null until AutoloadConfig runs, which is why PluginDeInit and SaveConfigs check
        /// it.
        /// </summary>
        private PluginInfoConfig m_cPluginConfig = null;
        private ShowStatusWindow _showStatusWindow;
        private ConfigWindow _configWindow;
        /// <summary>
        /// The handle the current config window was created for; SetConfigHandle compares against
        /// it to decide whether to rebuild the window.
        /// </summary>
        private int _configWindowHandle;
        private WindowActivedCallback _configActivedCallback;
        private componentMsgCallback m_fComMsgCallback = null;  // 组件消息回调
    }
}
