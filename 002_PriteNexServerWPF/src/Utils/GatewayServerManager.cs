/*
 * Runs the gateway component's lifetime and answers the server's requests. Init brings up message
 * handling, the communication SDK, the configuration under the user profile, the plugins, the
 * output database and diagnostics, and then tells the server it is ready. DeInit tears these down
 * in largely reverse order and closes every window. Request handlers parse JSON bodies, act on the
 * plugin manager, the configuration or the config window, and report the outcome through a
 * ResponseResult errorCode. Work on WPF windows goes through the application dispatcher's
 * synchronous Invoke, so a caller on a worker thread blocks until the UI thread finishes. Most
 * methods log exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PriteNex.Common;
using System.Diagnostics;
using PriteNexServerWPF.Model;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows;
using PriteNexServerWPF.View;
using System.IO;
using IPluginProtocol;
using ProtocolStruct;
using System.Windows.Forms;
using System.Windows.Threading;
using System.ComponentModel;

namespace PriteNexServerWPF.Utils
{
    public class GatewayServerManager : SingleInstance<GatewayServerManager>
    {
        /// <summary>
        /// Created with the manager. Init calls its Init and DeInitComponentSDK calls its DeInit,
        /// so whatever instance the MsgUtils setter leaves here is the one that gets shut down.
        /// </summary>
        private ComponentMsgUtils _msgUtils = new ComponentMsgUtils();
        /// <summary>
        /// Set to true at the start of DeInit and not reset anywhere in this class. It is public
        /// and static so other code can tell that shutdown has begun.
        /// </summary>
        public static bool IsExit = false;

        /// <summary>
        /// 用来记录网关配置界面置顶状态
        /// </summary>
        private bool _isSoftTopMost = false;

        /// <summary>
        /// 网关配置提示窗口
        /// </summary>
        private ConfigWindow _configWin = null;

        /// <summary>
        /// 通信业务类实例
        /// </summary>
        public ComponentMsgUtils MsgUtils
        {
            get { return _msgUtils; }
            set { _msgUtils = value; }
        }

        /// <summary>
        /// 设置界面实例
        /// </summary>
        public ConfigWindow ConfigWin
        {
            // ShowConfig creates the window only while this is null, so assigning null makes the
            // next ShowConfig build a fresh window.
            get { return _configWin; }
            set { _configWin = value; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // An exception at any step skips every later step, including the CM_GATEWAY_READY
            // message, and is only logged below.
            try
            {
                DateTime start = DateTime.Now;
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Warn("start init.");

                // 初始化通信业务
                _msgUtils.Init();

                // 初始化融合结果字段
                InitFusionResult();

                // 初始化通信sdk
                if (!InitComponentSDK())
                {
                    // A failed SDK start is only logged, and initialisation carries on with the
                    // configuration and the plugins.
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error("init component failed.");
                }

                // 获取数据保存目录
                string userProfile = Environment.GetEnvironmentVariable("USERPROFILE");
                // Returns the per-module folder with a trailing backslash; the Configs and
                // DataBase folders are created beneath it.
                string dataPath = GetDataPath(userProfile);

                // 配置文件路径
                string configPath = $"{dataPath}\\Configs";
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }
                // The configuration must be loaded here because every following step reads
                // GatewayInfo from it: the plugin list, the output and show-status plugins, and
                // the database settings.
                SingleInstance<CGatewayConfig>.GetInstance().GatewayConfigInit($"{configPath}\\PriteNexCfg.xml");

                // 加载已启用的子项插件
                SingleInstance<CPluginManger>.GetInstance().LoadPlugins(
                    SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo.ListEnablePlugins);

                // 设置配置状态插件
                SingleInstance<CPluginManger>.GetInstance().SetOutputPlugin(
                    SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo.OutputStatusPlugin);
                // Both status plugins are chosen after LoadPlugins, from the names stored in the
                // configuration just loaded.
                SingleInstance<CPluginManger>.GetInstance().SetShowStatusPlugin(
                    SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo.ShowStatusPlugin);

                // 初始化数据库
                string dbPath = $"{dataPath}\\DataBase";
                if (!Directory.Exists(dbPath))
                {
                    Directory.CreateDirectory(dbPath);
                }
                // The database is given the loaded GatewayInfo, so this call depends on
                // GatewayConfigInit having run first.
                SingleInstance<OutputMsgUtils>.GetInstance().Init(
                    SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo,
                    $"{dbPath}\\Gateway.db");

                // 输出网关配置状态
                PostIsPluginEnable();

                // 初始化诊断模块
                InitDebugInfoSDK();

                // 发送已初始化完毕完成消息
                CMComponentSDKUtils.CMPostMessageToServer((int)ProtocolDefine.COMPONENT_TYPE.CM_GATEWAY_READY, string.Empty);

                DateTime end = DateTime.Now;
                // The elapsed time covers every step from the first log line through the ready
                // message.
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Warn($"[cost={(end - start).TotalMilliseconds}ms] end init.");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        public void DeInit()
        {
            // Each SDK helper below catches its own exceptions, but the database and plugin
            // teardown calls are not wrapped here. An exception from either of them reaches the
            // caller and skips the steps after it.
            DateTime start = DateTime.Now;
            SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Warn($"start deinit.");

            // Set before anything is released, so code that checks IsExit sees that shutdown is in
            // progress while teardown runs.
            IsExit = true;

            // 反注册诊断模块
            DeInitDebugInfoSDK();

            // 反初始化整机通信
            DeInitComponentSDK();

            // 释放网关数据库
            SingleInstance<OutputMsgUtils>.GetInstance().DeInit();

            // 卸载子项插件
            SingleInstance<CPluginManger>.GetInstance().UnLoadlugins();

            // 关闭所有窗口
            CloseAllWindow();

            DateTime end = DateTime.Now;
            SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Debug($"[cost={(end - start).TotalMilliseconds}ms] end deinit.");
        }

        /// <summary>
        /// 显示或隐藏网关配置界面
        /// </summary>
        public ResponseResult ShowConfig()
        {
            // Dispatcher.Invoke is synchronous, so pushResult is filled in on the UI thread before
            // it is returned.
            ResponseResult pushResult = new ResponseResult();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // The window is created once and reused. It is made topmost while Show is
                    // called so that it comes in front of other windows, then set back to the
                    // remembered soft-topmost state, so it stays pinned only if
                    // SetSoftTopMostStatus asked for that.
                    if (null == _configWin)
                    {
                        _configWin = new ConfigWindow();
                    }

                    // 设置置顶状态
                    _configWin.Topmost = true;

                    // 显示设置窗口
                    _configWin.Show();

                    // 还原置顶状态
                    _configWin.Topmost = _isSoftTopMost;

                    // The code from RefreshConfig becomes the reply; any exception while creating,
                    // showing or refreshing the window gives -1.
                    pushResult.result.errorCode = _configWin.RefreshConfig();
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                    pushResult.result.errorCode = -1;
                }
            }));

            return pushResult;
        }

        /// <summary>
        /// 设置展示状态插件实时预览窗口句柄
        /// </summary>
        /// <param name="strBody"></param>
        /// <returns></returns>
        public ResponseResult SetStatusWindowHandle(string strBody)
        {
            ResponseResult tResult = new ResponseResult();
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("strBody:{0}", strBody);

                int handle = 0;
                // For a body of {"previewHandle":"123"} or {"previewHandle":123} the token text is
                // "123", so handle becomes 123. A missing key or non-integer text gives -1. A body
                // that is not a JSON object fails the cast, and that exception is logged below.
                JObject rootJObject = (JObject)JsonConvert.DeserializeObject(strBody);
                if (null == rootJObject
                    || null == rootJObject["previewHandle"]
                    || !int.TryParse(rootJObject["previewHandle"].ToString(), out handle))
                {
                    tResult.result.errorCode = -1;
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The plugin manager receives the handle on the UI thread, and its return
                        // value becomes errorCode.
                        tResult.result.errorCode = SingleInstance<CPluginManger>.GetInstance().SetUpdateHandle(handle);
                    }));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return tResult;
        }

        /// <summary>
        /// 获取插件列表
        /// </summary>
        /// <returns></returns>
        public ResponseResult GetPluginsList()
        {
            // Builds a semicolon-separated list of the enabled plugins' names in the current
            // language, with the show-status plugin moved to the front. For example, with enabled
            // A, B and C, where B is the show-status plugin, the string grows from "A;" to "B;A;"
            // to "B;A;C;" and is trimmed to "B;A;C".
            ResponseResult pushResult = new ResponseResult();
            string plugins = "";
            try
            {
                List<PluginDesc> pluginsDesc = SingleInstance<CGatewayConfig>.GetInstance().GetPluginDescription();
                foreach (PluginDesc plugin in pluginsDesc)
                {
                    if (plugin.PluginEnable)
                    {
                        // The current language is read again for each plugin, so a switch made
                        // during the loop can mix languages in one list.
                        LanguageTypeEnum curLang = SingleInstance<LanguageResources>.GetInstance().CurrentLanguage;
                        string curLangName = GetPluginNameByLanguage(plugin, curLang);
                        if (plugin.PluginModuleName == SingleInstance<CPluginManger>.GetInstance().ShowStatusPlugin)
                        {
                            plugins = curLangName + ";" + plugins;
                        }
                        else
                        {
                            plugins += curLangName + ";";
                        }
                    }
                }
                // Zero is reported even when no plugin is enabled; errorMsg is then not assigned.
                pushResult.result.errorCode = 0;
                if (!string.IsNullOrEmpty(plugins))
                {
                    // Removes the trailing separator left by the last plugin that was appended.
                    pushResult.result.errorMsg = plugins.TrimEnd(new char[] { ';' });
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return pushResult;
        }

        /// <summary>
        /// 选择展示子项插件
        /// </summary>
        /// <param name="strBody"></param>
        public ResponseResult SetShowStatusPlugin(string strBody)
        {
            ResponseResult pushResult = new ResponseResult();
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("strBody:{0}", strBody);

                JObject rootJObject = (JObject)JsonConvert.DeserializeObject(strBody);
                // Both keys must be present, but previewHandle is parsed with int.Parse, so
                // non-integer text throws and is only logged, with errorCode not set to 0.
                if (null == rootJObject 
                    || null == rootJObject["pluginName"] 
                    || null == rootJObject["previewHandle"])
                {
                    pushResult.result.errorCode = -1;
                }
                else
                {
                    string curLangName = rootJObject["pluginName"].ToString();
                    int previewHandle = int.Parse(rootJObject["previewHandle"].ToString());

                    // 预览窗口句柄无效时清除所有插件渲染句柄
                    if (0 > previewHandle)
                    {
                        // A negative handle first clears every plugin's render handle, passing the
                        // negative value on. The named plugin is still selected afterwards.
                        SingleInstance<CPluginManger>.GetInstance().ClearAllPluginsRenderHandle(previewHandle);
                    }

                    // An empty name stops after the handle step, and no plugin is selected.
                    if (!string.IsNullOrEmpty(curLangName))
                    {
                        List<PluginDesc> pluginsDesc = SingleInstance<CGatewayConfig>.GetInstance().GetPluginDescription();
                        foreach (PluginDesc plugin in pluginsDesc)
                        {
                            LanguageTypeEnum curLang = SingleInstance<LanguageResources>.GetInstance().CurrentLanguage;
                            // The match is made on the name in the current language, the same form
                            // GetPluginsList returns. The first match wins, and PluginEnable is
                            // not checked here.
                            if (GetPluginNameByLanguage(plugin, curLang) == curLangName)
                            {
                                // 选择展示子项插件
                                SingleInstance<CPluginManger>.GetInstance().ShowStatusPlugin = plugin.PluginModuleName;
                                // The plugin manager and the stored configuration are both
                                // updated, and the file is saved, so the choice also takes effect
                                // after a restart.
                                SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo.ShowStatusPlugin = plugin.PluginModuleName;
                                SingleInstance<CGatewayConfig>.GetInstance().SaveConfigFile();

                                pushResult.result.errorCode = 0;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return pushResult;
        }

        /// <summary>
        /// Picks the description field for the given language. Any language other than the five
        /// listed returns an empty string, which matches no name in the lookups above.
        /// </summary>
        public string GetPluginNameByLanguage(PluginDesc plugin, LanguageTypeEnum curLang)
        {
            string curLangName = string.Empty;
            try
            {
                switch (curLang)
                {
                    case LanguageTypeEnum.zh_CN:
                        curLangName = plugin.PluginNameCh;
                        break;
                    case LanguageTypeEnum.en_US:
                        curLangName = plugin.PluginNameEn;
                        break;
                    case LanguageTypeEnum.corean:
                        curLangName = plugin.PluginNameCorean;
                        break;
                    case LanguageTypeEnum.traditional:
                        curLangName = plugin.PluginNameTraditional;
                        break;
                    case LanguageTypeEnum.vietnam:
                        curLangName = plugin.PluginNameVietnam;
                        break;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return curLangName;
        }

        /// <summary>
        /// 发送网关配置状态消息
        /// </summary>
        public void PostIsPluginEnable()
        {
            try
            {
                JObject tObject = new JObject();
                // Sends {"GatewayPluginStatus":true} when the configuration has at least one
                // enabled plugin, and false when the list is empty.
                tObject["GatewayPluginStatus"] = SingleInstance<CGatewayConfig>.GetInstance().GatewayInfo.ListEnablePlugins.Count > 0;
                string jsonStr = JsonConvert.SerializeObject(tObject);

                CMComponentSDKUtils.CMPostMessageToServer((int)ProtocolDefine.COMPONENT_TYPE.CM_PLUGIN_ISVALID, jsonStr);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 上传状态发生变化
        /// </summary>
        /// <param name="entity"></param>
        public void PostUploadStatus(OutputFusionResultEntity entity)
        {
            try
            {
                UploadStatusMsg msgBody = new UploadStatusMsg();
                msgBody.FusionResultIndex = entity.GUID;
                // UploadState is the plugin's code: 0 (success) maps to 2 (uploaded), any other value to 1 (failed).
                msgBody.UploadStatus = (0 == entity.UploadState ? 2 : 1);
                msgBody.UploadDescription = entity.Response;

                string jsonStr = JsonConvert.SerializeObject(msgBody);
                // A non-zero return is only logged at debug level; the status is not resent.
                int ret = CMComponentSDKUtils.CMPostMessageToServer((int)ProtocolDefine.COMPONENT_TYPE.CM_UPLOAD_STATUS, jsonStr);
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("[ret={1}] Send upload status failed:{0}", jsonStr, ret);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 设置网关配置窗口软件置顶状态
        /// </summary>
        /// <param name="strBody"></param>
        public void SetSoftTopMostStatus(string strBody)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("strBody:{0}", strBody);

                // 解析消息体
                JObject rootJObject = (JObject)JsonConvert.DeserializeObject(strBody);
                bool isTopMost;
                // The value may be a JSON boolean, whose token text is "True", or a string such as
                // "true"; bool.TryParse accepts either case. An absent or unparsable value returns
                // without any change.
                if (null == rootJObject
                    || null == rootJObject["IsTopMost"]
                    || !bool.TryParse(rootJObject["IsTopMost"].ToString(), out isTopMost))
                {
                    return;
                }

                // 记录当前软件置顶状态
                _isSoftTopMost = isTopMost;

                // The state is saved before this check, so if the window does not exist yet,
                // ShowConfig applies the saved state when it first shows the window.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (null != _configWin)
                    {
                        // 变更网关配置窗口置顶状态
                        _configWin.Topmost = isTopMost;

                        // 刷新网关配置窗口置顶按钮状态
                        _configWin.ResetTopMostStatus(isTopMost);
                    }
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 激活网关配置窗口,使其处于最上层 
        /// </summary>
        public void ActiveConfigWindow()
        {
            // Does nothing until ShowConfig has created the window.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (null != _configWin)
                    {
                        _configWin.Activate();
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }));
        }

        /// <summary>
        /// 发送提示消息至诊断模块
        /// </summary>
        /// <param name="infoType"></param>
        /// <param name="msg"></param>
        public void SendMsgToDebugInfo(DebugInfoTypeEnum infoType, string msg)
        {
            try
            {
                DebugInfo debuginfo = new DebugInfo();
                debuginfo.ModuleName = CGatewayConfig.ModuleName;
                debuginfo.Msg = msg;
                // The timestamp is local time to the millisecond, for example in the form
                // 2000-01-31 13:45:07.123.
                debuginfo.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                debuginfo.Type = infoType;
                string jsonStr = JsonConvert.SerializeObject(debuginfo);
                //UTF8格式编码
                byte[] data = Encoding.UTF8.GetBytes(jsonStr);

                // The UTF-8 byte count is passed on, which can differ from the string length when
                // the message contains non-ASCII text.
                CMDebugInfoSDKUtils.CMDebugInfoSendData(data, data.Length);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="strBody"></param>
        public void SwitchLanguage(string strBody)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("strBody:{0}", strBody);

                JObject rootJObject = JsonConvert.DeserializeObject<JObject>(strBody);
                if (null == rootJObject
                    || null == rootJObject["SwitchLanguage"])
                {
                    return;
                }
                
                // The window and the plugin manager below are given CurrentLanguage as it stands
                // after this merge, so they follow whatever MergeResource sets.
                SingleInstance<LanguageResources>.GetInstance().MergeResource(
                    rootJObject["SwitchLanguage"].ToString());

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (null != _configWin)
                    {
                        _configWin.SwitchPluginDescLanguage(
                            SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
                    }

                    // The plugin manager is switched even when no config window exists.
                    SingleInstance<CPluginManger>.GetInstance().SwitchLanguage(
                        SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 注册整机通信SDK
        /// </summary>
        /// <returns></returns>
        private bool InitComponentSDK()
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Info("Regist Component Begin.");

                int ret = CMComponentSDKUtils.CMComponentInit();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error("Init Component Failed!");
                    return false;
                }

                // The loop tries registration at most ten times, back to back with no delay, and
                // stops at the first call that returns 0. If every call fails, ret keeps the last
                // failure code.
                int i = 10;
                ret = -1;
                while (i-- > 0 && ret != 0)
                {
                    ret = CMComponentSDKUtils.CMComponentRegister();
                }

                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error("Regist Component Failed!");
                    return false;
                }

                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Info("Regist Component End.");

                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 反注册整机通信SDK相关
        /// </summary>
        private void DeInitComponentSDK()
        {
            try
            {
                // The message worker stops first, so no message is handled once the component is
                // unregistered.
                _msgUtils.DeInit();

                // Unregistering happens before the SDK is de-initialised, which is the reverse of
                // the init-then-register order in InitComponentSDK. A failure at either step is
                // logged and the next step still runs.
                int ret = CMComponentSDKUtils.CMComponentUnRegister();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}] UnRegist Component Failed!", ret);
                }

                ret = CMComponentSDKUtils.CMComponentDeInit();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}] DeInit Component Failed!", ret);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 关闭所有窗口
        /// </summary>
        private void CloseAllWindow()
        {
            // Closing happens on the UI thread. An exception from one window stops the remaining
            // closes, and only its message is logged.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    foreach (Window win in System.Windows.Application.Current.Windows)
                    {
                        win.Close();
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("CloseAllWindow:{0}", ex.Message);
                }
            }));
        }

        /// <summary>
        /// 初始化诊断模块SDK
        /// </summary>
        private void InitDebugInfoSDK()
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Info("Init DebugInfoSDK.");

                // A non-zero code is only logged, so SendMsgToDebugInfo may still be called after
                // a failed start.
                int ret = CMDebugInfoSDKUtils.CMDebugInfoInit();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}] Init DebugInfoSDK Failed!", ret);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 注销诊断模块SDK
        /// </summary>
        private void DeInitDebugInfoSDK()
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Info("DeInit DebugInfoSDK.");

                int ret = CMDebugInfoSDKUtils.CMDebugInfoDeInit();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}] DeInit DebugInfoSDK Failed!", ret);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 获取配置相关数据指定路径
        /// </summary>
        /// <param name="userProfile"></param>
        /// <returns></returns>
        private string GetDataPath(string userProfile)
        {
            // 旧目录存在则使用旧目录，否则使用新目录（不存在时自动创建）
            string dataPath = $"{userProfile}\\CodeMaster\\Configs\\{CGatewayConfig.ModuleName}\\";
            // The older folder is used whenever it already exists. Otherwise the newer folder is
            // used and created if it is missing. The returned path always ends with a backslash.
            if (!Directory.Exists(dataPath))
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Debug("Apply new path:CodePlatform");
                dataPath = $"{userProfile}\\CodePlatform\\Configs\\{CGatewayConfig.ModuleName}\\";
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }
            }
            else
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Debug("Apply old path:CodeMaster");
            }

            return dataPath;
        }

        /// <summary>
        /// 初始化FusionResult字段
        /// </summary>
        private void InitFusionResult()
        {
            // Builds a FusionResult in which every nested object is non-null: one CodeResultsList
            // holding one CodeResult with a position, plus the volume and weight parts. It then
            // runs the object through a Json.NET serialize and deserialize round trip.
            FusionResult fusionResult= new FusionResult();
            fusionResult.CodeInfo = new CodeResultsStruct();
            fusionResult.CodeInfo.CodeResults = new List<CodeResultsList>();
            CodeResultsList codeResSt = new CodeResultsList();
            codeResSt.CodeResult = new List<CodeResult>();
            CodeResult codeRes = new CodeResult();
            codeRes.CodePosition = new CodePositionStruct();
            codeResSt.CodeResult.Add(codeRes);
            fusionResult.CodeInfo.CodeResults.Add(codeResSt);
            fusionResult.VolumeInfo = new VolumeResult();
            fusionResult.WeightInfo = new WeightResult();
            string jsonStr = JsonConvert.SerializeObject(fusionResult);
            fusionResult = JsonConvert.DeserializeObject<FusionResult>(jsonStr);
        }

        /// <summary>
        /// 执行操作并捕获异常
        /// </summary>
        /// <param name="action"></param>
        public void DoWithTryCatch(Action action)
        {
            // Any exception from the action, including the NullReferenceException raised when
            // action is null, is logged and not rethrown.
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(e);
            }
        }
    }
}
