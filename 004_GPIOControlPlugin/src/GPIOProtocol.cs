/*
 * Turns result messages into GPIO pulses for the host. PluginDoOutputSync parses a FusionResult
 * JSON and, if the matching channel is enabled, fires the normal output when DataState is 1 and
 * the abnormal output otherwise, through IOWarnControlUtils. PluginInit sets things up in order:
 * it configures log4net, loads or creates the XML parameter file and copies it into
 * _bussinessParam, starts the worker thread, then pushes the settings to the device.
 * PluginDoOutputAsync only queues requests under _lockAsync; the worker takes one item per 20 ms
 * pass, runs it through PluginDoOutputSync and reports the result through the async callback.
 * SaveConfigs writes _bussinessParam back to the file, and PluginDeInit sets _exit, closes the
 * device, saves, closes the windows and stops the thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using IPluginProtocol;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using log4net;
using System.IO;
using System.Reflection;
using log4net.Config;
using ProtocolStruct;
using PriteNex.Common;
using System.Windows.Threading;
using System.Windows;

namespace GPIOControlPlugin
{
    /// <summary>
    /// gpio接口类型
    /// </summary>
    public class GPIOProtocol : PluginInterface, PluginInterfaceExtend,
        PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        /// <summary>
        /// 最大排队数量
        /// </summary>
        private const int _maxCountMsg = 10000;

        #region 加载配置文件
        /// <summary>
        /// Full path of the XML parameter file; AutoloadConfig sets it, and InitConfig, SaveConfigs
        /// and PluginDeInit write back to the same path.
        /// </summary>
        string m_strConfigXml = "";
        /// <summary>
        /// Key-value view of the plugin settings; its PlguinConfig.PluginParams list is read into
        /// _bussinessParam by PluginParams2ParamModel, rebuilt from it by ParamModel2PluginParams,
        /// and is what gets saved to the file.
        /// </summary>
        public PluginInfo m_cPluginInfo = new PluginInfo();
        // 插件配置文件
        private PluginInfoConfig m_cPluginConfig;

        /// <summary>
        /// 加载配置文件结果
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,      //存在配置文件
            NOT_FIND = 2,           //不存在配置文件
            ERROR = -1,             //加载配置文件出错
        }

        /// <summary>
        /// Set at the end of AutoloadConfig from PluginGuid, whether that value came from the
        /// description file or from the loaded config.
        /// </summary>
        public string m_strGuid
        {
            get;set;
        }
        private LanguageTypeEnum _language;
        public LanguageTypeEnum Language
        {
            get
            {
                return _language;
            }
            set
            {
                // Only a real change triggers SwitchLanguage; PluginInit merges the resources for
                // _language on its own, so the initial value is applied even if this setter is
                // never called.
                if (_language != value)
                {
                    _language = value;
                    SwitchLanguage(value);
                }

            }
        }


        /// <summary>
        /// 自动加载配置信息
        /// </summary>
        /// <returns>加载情况，-1-出现异常，1-存在配置文件，2-不存在配置文件</returns>
        public ConfigFileStatus AutoloadConfig()
        {
            // 设置参数存储文件加载
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));
            // 加载配置文件
            ConfigFileStatus nResult = ConfigFileStatus.ERROR;
            // 加载文件
            if (File.Exists(m_strConfigXml))
            {
                // 加载参数配置
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                // 获取key-value形式数据结构参数
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                nResult = ConfigFileStatus.ALREADY_EXIST;
                // Fills _bussinessParam by matching stored keys to property names; a value that
                // fails to parse throws out of this method to InitConfig, which leaves the
                // properties parsed so far set and skips the descriptor step and m_strGuid
                // assignment below.
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                // 不存在配置文件，创建新文件
                m_cPluginConfig = new PluginInfoConfig();
                // Writes a file with no parameters yet; returning NOT_FIND makes InitConfig fill
                // in the defaults from _bussinessParam and save again.
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);

                nResult = ConfigFileStatus.NOT_FIND;
            }

            // 读取插件描述文件
            string strBinPath = GetCurrentPath() + ".bin";
            // The descriptor sits beside the assembly with .bin in place of the extension, e.g.
            // dir\Foo.dll gives dir\Foo.bin.
            PluginDescriptionConfig cPluginDesConfig = new PluginDescriptionConfig();
            int nRetBin = cPluginDesConfig.LoadPluginDesConfig(GetModuleName(), strBinPath);
            // On any nonzero result the names, type and guid keep whatever the config file or the
            // defaults gave them.
            if (nRetBin == 0)
            {
                m_cPluginInfo.PluginName = cPluginDesConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = cPluginDesConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = cPluginDesConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = cPluginDesConfig.m_xnConfigSerialNum.InnerText;
            }
            m_strGuid = m_cPluginInfo.PluginGuid;
            return nResult;
        }


        /// <summary>
        /// 获取插件所在路径
        /// </summary>
        private string GetCurrentPath()
        {
            string strPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Cuts at the last '.', dropping the extension and its dot: dir\Foo.dll becomes
            // dir\Foo.
            return strPath.Substring(0, strPath.LastIndexOf('.'));   // 获取后缀，得到插件所在路径
        }


        /// <summary>
        /// 获取当前插件全路径
        /// </summary>
        private string GetCurrentDllFullPath()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }


        /// <summary>
        /// 获取插件名
        /// </summary>
        private string GetModuleName()
        {
            string strPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Start is one past the last backslash and length is lastDot minus lastBackslash,
            // which keeps the dot: for dir\Foo.dll, start 4 and length 7-3=4 give "Foo.", so the
            // config file is named Foo.Config.xml.
            return strPath.Substring(strPath.LastIndexOf('\\') + 1, strPath.LastIndexOf('.') - strPath.LastIndexOf('\\'));
        }
        #endregion

        #region 参数使用变量定义
        // 业务参数
        private ParamModel _bussinessParam = new ParamModel();
        public ParamModel BussinessParam
        {
            get
            {
                return _bussinessParam;
            }
        }

        // gpio控制相关变量
        public IOWarnControlUtils _iOWarnControlUtils = new IOWarnControlUtils();

        #endregion


        /// <summary>
        /// 锁
        /// </summary>
        private static object _lockAsync = new object();
        /// <summary>
        /// 向外发送消息队列
        /// </summary>
        private List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>();
        /// <summary>
        /// 推送消息方式
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;
        /// <summary>
        /// 组件消息回调
        /// </summary>
        private componentMsgCallback m_fComMsgCallback;
        /// <summary>
        /// 异步输出结果回调
        /// </summary>
        private OutputAsyncCallback _outputAsyncCallback;
        /// <summary>
        /// 异步输出线程
        /// </summary>
        private Thread _asyncOutputThread;
        /// <summary>
        /// 退出标志
        /// </summary>
        private bool _exit;
        /// <summary>
        /// 状态显示窗口
        /// </summary>
        private ShowStatusWindow _showStatusWindow;
        /// <summary>
        /// 配置窗口
        /// </summary>
        private ConfigWindow _configWindow;
        /// <summary>
        /// 配置窗口句柄
        /// </summary>
        private int _configWindowHandle;
        /// <summary>
        /// 配置窗口激活回调
        /// </summary>
        private WindowActivedCallback _configActivedCallback;
        /// <summary>
        /// 调试信息回调
        /// </summary>
        private DebugInfoCallback _debugInfoCallback;


        /// <summary>
        /// 初始化
        /// </summary>
        public Int32 PluginInit()
        {
            // Order matters here: InitConfig must fill _bussinessParam from the file before
            // SetIOControlConfig pushes those values to the device.
            try
            {
                // 初始化配置文件
                InitConfig();

                // 接口输出方式为异步，开启线程，处理接口输出队列中消息（调用异步输出接口）
                InitThread();

                // 语言加载
                SingleInstance<LanguageResources>.GetInstance().MergeResource(_language);

                // A device setup failure is only reported through the debug callback; PluginInit
                // still returns 0.
                if(!SetIOControlConfig())
                {
                    SendDebugInfo(DebugInfoTypeEnum.Error, "Init IOControl failed.");
                }
                return 0;
            }
            catch (Exception ex)
            {
                // InitConfig and InitThread catch their own errors, so this mostly sees failures
                // from the language merge or the debug callback.
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] plugin init error.", ex.Message));
                return  -1;
            }
        }

        public bool SetIOControlConfig()
        {
            // Copies every setting into the device helper, which reopens the device and sets both
            // configured ports; false means the open or the port setup failed or threw.
            return _iOWarnControlUtils.SetParams(this.BussinessParam);
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public Int32 PluginDeInit()
        {
            try
            {
                // Set first, so PluginDoOutputAsync starts dropping requests and the worker loop
                // stops at its next check.
                _exit = true;

                // Written into m_cPluginInfo before the save below, so the stored file records the
                // plugin as disabled.
                m_cPluginInfo.PluginEnable = false;

                _iOWarnControlUtils.DeInit();

                // 保存配置
                if (m_cPluginConfig != null)
                {
                    // Saves m_cPluginInfo as it stands; its parameter list only changes in
                    // SaveConfigs and InitConfig, so edits to _bussinessParam that never went
                    // through SaveConfigs are not written here.
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                // 关闭配置窗口
                if(_configWindow != null)
                {
                    // WPF windows must be closed on the thread that owns them, so the close runs
                    // synchronously through the application dispatcher; an exception here skips
                    // the remaining steps, including DeinitThread, and returns -1.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }

                // 关闭显示状态窗口
                if(_showStatusWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }

                // 反初始化线程
                DeinitThread();

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] plugin deinit error.", ex.Message));
                return -1;
            }
        }


        /// <summary>
        /// 错误码转换为实际错误消息
        /// </summary>
        /// <param name="nErrorType">错误类型说明</param>
        public string GetErrorMessage(int nErrorType)
        {
            string strErrorMessage = "";
            // Only 0 and -1 have text; any other code yields an empty string, which then becomes
            // the preview's uploadResponse.
            switch (nErrorType)
            {
                case 0:
                    strErrorMessage = "Succeed";
                    break;
                case -1:
                    strErrorMessage = "Fail";
                    break;
                default:
                    break;
            }

            return strErrorMessage;
        }

        /// <summary>
        /// 设置状态显示窗口参数信息
        /// </summary>
        /// <param name="handle">状态显示窗口句柄，可以在此句柄下创建新窗口，WPF则是依附在该句柄窗口上</param>
        /// <returns>0 succeed, -1 failed</returns>
        public Int32 SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);
                // 窗口不存在时，创建新窗口
                if(this._showStatusWindow == null)
                {
                    // The first call creates and shows the window for this host handle; later
                    // calls only pass the new handle to UpdateWindowState.
                    this._showStatusWindow = new ShowStatusWindow(handle);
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
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] set show status window handle error.", ex.Message));
                return -1;
            }
        }



        /// <summary>
        /// 设置配置界面参数信息 
        /// </summary>
        /// <param name="handle">配置窗口句柄，可以在此句柄下创建新窗口，WPF则是依附在该句柄窗口上</param>
        /// <param name="showResult">返回保存结果</param>
        /// <returns>0 succeed, -1 failed</returns>
        public Int32 SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat("[configWindowHandle={0}]", handle);
            try
            {
                // 当窗口句柄发送变化，则重新创建窗口
                if (_configWindowHandle != handle && _configWindow != null)
                {
                    // A different host handle means the old window is not reused; it is closed
                    // here and rebuilt below.
                    _configWindow.Close();
                    _configWindow = null;
                }
                if (this._configWindow == null)
                {
                    // Reloads _bussinessParam from the last saved parameter list before each new
                    // window, so edits that were never saved are discarded and the window starts
                    // from stored values.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }
                // Applied on every call because SetActivedCallback may have stored the callback
                // before this window existed.
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] set config window handle error.", ex.Message));
            }
            // Returns 0 even when an exception was caught above; failures show only in the log.
            return 0;
        }


        /// <summary>
        /// 设置插件配置信息
        /// </summary>
        /// <param name="strConfig">配置信息</param>
        /// <returns>0 succeed, -1 failed</returns>
        public Int32 SetPluginConfig(string strConfig)
        {
            // strConfig is not read; the call just reapplies the current BussinessParam to the
            // device through SetParams.
            return SetParams();
        }


        /// <summary>
        /// 设置公司内部的组件的消息回调
        /// </summary>
        /// <param name="callBackFunc">消息回调函数</param>
        public Int32 PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            this.m_fComMsgCallback = callBackFunc;
            return 0;
        }


        /// <summary>
        /// 获取配置参数
        /// </summary>
        public string GetPluginConfig()
        {
            return "";
        }


        /// <summary>
        /// 输出信息（推送信息）
        /// </summary>
        /// <param name="strMsg">国际标准json格式在PluginInterface.cs中定义（内部通讯专用协议）</param>
        /// <returns>返回设置是否成功  0 success, -1 failed</returns>
        public Int32 PluginDoOutput(string strMsg)
        {
            return 0;
        }


        /// <summary>
        /// 设置回调函数
        /// </summary>
        public Int32 PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }


        /// <summary>
        /// 获取输出方式，直接供cmgataway调用
        /// </summary>
        public OutputTypeEnum GetOutputType()
        {
            // _outputType is never assigned elsewhere in this class, so this returns ASYNC_TYPE.
            return this._outputType;
        }


        /// <summary>
        /// 插件通过同步方式输出数据
        /// </summary>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync response = new OutputResponseMsgSync();
            try
            {
                // The message must deserialize to a FusionResult; malformed JSON or a null result
                // throws and the catch below turns it into UploadState -1.
                FusionResult result = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                int nRes = 0;
                // DataState 1 selects the normal output; any other value, including 0 or
                // negatives, selects the abnormal one.
                if(result.DataState == 1)
                {
                    // When the selected channel is disabled, nRes stays 0, so the result is
                    // reported as Succeed and OK without any device call.
                    if(BussinessParam.NormalOutputEnable)
                    {
                        // NormalOutput also checks its own enable flag, copied at the last
                        // SetParams; if BussinessParam changed since then the two can differ and
                        // it returns -1.
                        nRes = _iOWarnControlUtils.NormalOutput();
                    }
                }
                else
                {
                    if(BussinessParam.AbnormalOutputEnable)
                    {
                        nRes = _iOWarnControlUtils.AbnormalOutput();
                    }
                }
                // For example nRes 0 gives Succeed and uploadStatus OK, while -1 gives Fail and
                // NG.
                response.UploadState = nRes;
                response.Msg = GetErrorMessage(response.UploadState);

                // 状态刷新数据赋值
                CUpdatePreview cPreview = new CUpdatePreview();
                cPreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam(
                    "uploadResponse", response.Msg));
                if (response.UploadState == 0)
                {
                    cPreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam(
                    "uploadStatus", "OK"));
                }
                else
                {
                    cPreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam(
                   "uploadStatus", "NG"));
                }

                //回调函数，供pritenex调用后显示PreView数据
                if (refreshStatus && _showStatusWindow != null)
                {
                    // Only drawn when the caller asks for it and SetUpdateHandle has created the
                    // status window.
                    _showStatusWindow.UpdateView(cPreview);
                }
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] synchronous output error.", ex.Message));
                // Msg is not assigned on this path and the status window is not refreshed.
                response.UploadState = -1;
            }           

            return response;
        }


        /// <summary>
        /// 插件异步输出数据
        /// </summary>
        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // After PluginDeInit sets _exit, requests are dropped without a log entry.
                if (_exit)
                {
                    return;
                }
                // Same lock as the worker thread's dequeue, so adding and removing entries never
                // interleave.
                lock (_lockAsync)
                {
                    // 若已经存在当前guid
                    if (_listOutput.Exists(t => t.Key == guid))
                    {
                        // A guid still waiting in the queue is ignored; once the worker has
                        // removed it, the same guid can be queued again.
                        SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }
                    // The queue holds at most _maxCountMsg (10000) entries; the 10001st pending
                    // request is logged and discarded, with no async callback.
                    if (_listOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams omParam = new OutputMsgAsyncParams();
                        omParam.Guid = guid;
                        omParam.Msg = strMsg;
                        omParam.RefreshStatus = refreshStatus;
                        _listOutput.Add(new KeyValuePair<string, OutputMsgAsyncParams>(guid, omParam));
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                        return;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] asynchronous output error.", ex.Message));
            }
        }


        /// <summary>
        /// 设置插件输出异步结果回调函数
        /// </summary>
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }


        /// <summary>
        /// 设置调试信息回调函数
        /// </summary>
        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
            this._debugInfoCallback = callback;
        }


        /// <summary>
        /// 发送调试信息
        /// </summary>
        public void SendDebugInfo(DebugInfoTypeEnum infoType, string msg)
        {
            // Without a registered callback the message is dropped.
            if (_debugInfoCallback != null)
            {
                _debugInfoCallback(infoType, msg);
            }
        }


        /// <summary>
        /// 检查配置是否发生变化
        /// </summary>
        public bool IsConfigsChanged()
        {
            try
            {
                ParamModel paramModelFromFile = new ParamModel();
                // Rebuilds a ParamModel from the stored parameter list so it can be compared with
                // the live _bussinessParam.
                PluginParams2ParamModel(this.m_cPluginInfo.PlguinConfig.PluginParams, ref paramModelFromFile);

                return IsConfigsChanged(paramModelFromFile, _bussinessParam);
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
                // A stored value that fails to parse is reported as no change.
                return false;
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        public bool SaveConfigs()
        {
            try
            {
                // Pushes the new settings to the device first; its result is ignored, so a device
                // failure does not stop the save and the method still returns true.
                SetParams();

                // Replaces the stored list with one entry per ParamModel property, so the save
                // reflects every field of BussinessParam.
                ParamModel2PluginParams(this.BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);

                // 保存配置
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                return true;
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] save configs error.", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// 配置窗口（用于调试优先窗口）
        /// </summary>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                // Kept so that a config window created later in SetConfigHandle gets it too.
                _configActivedCallback = func;
                if (_configWindow != null)
                    _configWindow.SetActivedCallback(func);
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
            }
        }


        /// <summary>
        /// 插件业务处理函数
        /// </summary>
        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            return true;
        }


        /// <summary>
        /// 将插件配置参数映射到ParamModel
        /// </summary>
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                // A null list leaves dstParamModel untouched.
                if (srcListPlugin == null)
                {
                    return;
                }
                foreach (var item in srcListPlugin)
                {
                    foreach (var pInfo in dstParamModel.GetType().GetProperties())
                    {
                        // Keys must equal property names exactly, case included; keys with no
                        // matching property are skipped without a log entry.
                        if(item.ParamKey.Equals(pInfo.Name))
                        {
                            if (pInfo.PropertyType == typeof(string))
                            {
                                pInfo.SetValue(dstParamModel, item.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                                    "[{0}={1}] Set string", pInfo.Name, item.ParamValue);
                            }
                            else if (pInfo.PropertyType == typeof(Int32) || pInfo.GetType() == typeof(Int64))
                            {
                                // int.Parse throws FormatException or OverflowException on bad
                                // text; the catch below logs and rethrows, so properties set
                                // earlier in the loop keep their new values.
                                pInfo.SetValue(dstParamModel, int.Parse(item.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                                    "[{0}={1}] Set int", pInfo.Name, item.ParamValue);
                            }
                            else if (pInfo.PropertyType == typeof(bool))
                            {
                                // bool.Parse accepts True or False in any letter case, which
                                // matches the text ParamModel2PluginParams writes with ToString.
                                pInfo.SetValue(dstParamModel, bool.Parse(item.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                                    "[{0}={1}] Set bool", pInfo.Name, item.ParamValue);
                            }
                            else
                            {
                                // Properties of any other type are logged and left unchanged.
                                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat(
                                    "[name={0},pType={1}] no match.", pInfo.Name, pInfo.PropertyType);
                            }
                            // Stops at the first property with this name.
                            break;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
                // Rethrown so callers such as AutoloadConfig and IsConfigsChanged see the failure.
                throw;
            }
        }


        /// <summary>
        /// 将ParamModel映射到插件配置参数
        /// </summary>
        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            // Clearing first means stored keys that are not ParamModel properties are removed on
            // the next save.
            dstListPlugin.Clear();
            foreach (var pInfo in srcParamModel.GetType().GetProperties())
            {
                PluginParam pluginParam = new PluginParam();
                pluginParam.ParamKey = pInfo.Name;
                // bool values are written as True or False and int values as digits, which the
                // parser above reads back; a null property value throws here.
                pluginParam.ParamValue = pInfo.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(pluginParam);
            }
        }

        /// <summary>
        /// 初始化配置信息
        /// </summary>
        private void InitConfig()
        {
            // log4net is configured from log4net.config in the assembly's own folder before
            // anything else logs.
            try
            {
                // 加载log4net配置文件
                XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));

                // Only lasts when no config file exists: if one is found, AutoloadConfig replaces
                // m_cPluginInfo with the stored copy, including its enable flag.
                m_cPluginInfo.PluginEnable = true;

                // 自动加载本地配置文件，若不存在则创建新文件
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    // For a new file the default ParamModel values become the stored parameters,
                    // so the file is complete after the first run.
                    ParamModel2PluginParams(this.BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so PluginInit carries on with whatever
                // _bussinessParam holds, possibly its defaults.
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] init config error.", ex.Message));
            }

        }

        /// <summary>
        /// 设置插件参数
        /// </summary>
        private int SetParams()
        {
            try
            {
                // A device failure is reported through the debug callback but still returns 0; -1
                // comes only from an exception here, such as one thrown by that callback.
                if(!SetIOControlConfig())
                {
                    SendDebugInfo(DebugInfoTypeEnum.Error, "Init IOControl failed.");
                }
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] set params error.", ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// 检查配置是否发生变化
        /// </summary>
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            // Compares nine fields one by one and stops at the first difference; AlbumIP is not
            // among them, so an edit to the IP alone reports no change.
            if (!oldParamModel.GPIOPolarity.Equals(newParamModel.GPIOPolarity))
                return true;
            if (!oldParamModel.NormalOutputEnable.Equals(newParamModel.NormalOutputEnable))
                return true;
            if (!oldParamModel.NormalOutputLevel.Equals(newParamModel.NormalOutputLevel))
                return true;
            if (!oldParamModel.NormalOutputPort.Equals(newParamModel.NormalOutputPort))
                return true;
            if (!oldParamModel.NormalOutputTime.Equals(newParamModel.NormalOutputTime))
                return true;
            if (!oldParamModel.AbnormalOutputEnable.Equals(newParamModel.AbnormalOutputEnable))
                return true;
            if (!oldParamModel.AbnormalOutputLevel.Equals(newParamModel.AbnormalOutputLevel))
                return true;
            if (!oldParamModel.AbnormalOutputPort.Equals(newParamModel.AbnormalOutputPort))
                return true;
            if (!oldParamModel.AbnormalOutputTime.Equals(newParamModel.AbnormalOutputTime))
                return true;

            return false;
        }

        /// <summary>
        /// 初始化线程
        /// </summary>
        private void InitThread()
        {
            try
            {
                // A thread is started only for asynchronous output. _outputType never changes from
                // ASYNC_TYPE in this class.
                if (OutputTypeEnum.ASYNC_TYPE == this._outputType)
                {
                    // new Thread creates a foreground thread by default, so it keeps the process
                    // alive until the loop ends or DeinitThread stops it.
                    _asyncOutputThread = new Thread(OutputMsgThread);
                    _asyncOutputThread.Start();
                }
            }
            catch(Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(
                    string.Format("[err={0}] create async output thread error.", ex.Message));
            }
        }

        /// <summary>
        /// 反初始化线程
        /// </summary>
        private void DeinitThread()
        {
            try
            {
                if (_asyncOutputThread != null)
                {
                    // Interrupt wakes the worker from Thread.Sleep, Abort raises
                    // ThreadAbortException in it, and Join blocks until it has finished.
                    _asyncOutputThread.Interrupt();
                    _asyncOutputThread.Abort();
                    _asyncOutputThread.Join();
                    _asyncOutputThread = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(
                    string.Format("[err={0}] free async output thread error.", ex.Message));
            }
        }

        /// <summary>
        /// 输出消息线程
        /// </summary>
        private void OutputMsgThread(object param)
        {
            try
            {
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams omParams = null;
                        // Only the dequeue is under the lock; the device call happens outside it,
                        // so PluginDoOutputAsync is not blocked meanwhile.
                        lock (_lockAsync)
                        {
                            if (_listOutput.Count > 0)
                            {
                                // First in, first out: the oldest request is taken from index 0.
                                var pair = _listOutput[0];
                                _listOutput.RemoveAt(0);
                                // An entry with an empty or null guid is removed without being
                                // processed.
                                if (!String.IsNullOrEmpty(pair.Key))
                                {
                                    omParams = pair.Value;
                                }
                            }
                        }
                        // 处理消息
                        OutputMsgHandle(omParams);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] take msg from list error", ex.Message));
                    }
                    // Pauses 20 ms after each pass, whether or not a message was handled, so at
                    // most about 50 messages a second are processed; Sleep is outside the inner
                    // try, so an interrupt from DeinitThread leaves the loop through the outer
                    // catch.
                    Thread.Sleep(20);
                }
                // 退出时清空队列
                lock (_lockAsync)
                {
                    // Requests still queued at exit are dropped without any async callback.
                    _listOutput.Clear();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] output msg thread error.", ex.Message));
            }
        }

        /// <summary>
        /// 输出消息处理
        /// </summary>
        private void OutputMsgHandle(object obj)
        {
            try
            {
                OutputMsgAsyncParams omParams = obj as OutputMsgAsyncParams;
                // Null arrives whenever the queue was empty on this pass.
                if (omParams == null)
                {
                    return;
                }
                // 调用输出接口
                OutputResponseMsgSync res = PluginDoOutputSync(omParams.Msg, omParams.RefreshStatus);

                // 返回异步结果
                if (_outputAsyncCallback != null)
                {
                    // Copies the synchronous result and tags it with the request guid so the host
                    // can match it; PluginDoOutputSync never sets ReUpload, so it keeps the
                    // response object's default.
                    OutputResponseMsgAsync asyncMsg = new OutputResponseMsgAsync();
                    asyncMsg.Guid = omParams.Guid;
                    asyncMsg.Msg = res.Msg;
                    asyncMsg.ReUpload = res.ReUpload;
                    asyncMsg.UploadState = res.UploadState;
                    _outputAsyncCallback(asyncMsg);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(string.Format("[err={0}] handle output msg error", ex.Message));
            }
        }


        private void SwitchLanguage(LanguageTypeEnum language)
        {
            // Merges the resources globally first, then updates the config window only if one is
            // open.
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }


    }
}
