using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IPluginProtocol;
using Newtonsoft.Json;
using PriteNex.Common;
using ProtocolStruct;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// 插件管理: loads the enabled plugins from Plugins\&lt;Name&gt;\&lt;Name&gt;.dll, wires their
    /// callbacks to the gateway, hands every fusion result to them and unloads them at exit.
    /// </summary>
    public class CPluginManger
    {
        private static object _lockPlugins = new object();

        /// <summary>
        /// Loaded plugins by module name, in load (output) order.
        /// </summary>
        private List<KeyValuePair<string, PluginInterface>> _listPlugins = new List<KeyValuePair<string, PluginInterface>>();

        /// <summary>
        /// The loaded plugins that were handed a preview handle, and so hold a status window.
        /// </summary>
        private HashSet<PluginInterface> _renderedPlugins = new HashSet<PluginInterface>();

        /// <summary>
        /// The delegates handed to every plugin; held here for the life of the manager.
        /// </summary>
        private componentMsgCallback _componentMsgCallback;
        private messageCallback _messageCallback;
        private DebugInfoCallback _debugInfoCallback;
        private WindowActivedCallback _activedCallback;
        private Func<string, string> _imageDataFunc;
        private Func<int, string, string, string> _methodFunc;

        /// <summary>
        /// 同步调用其他组件的超时(ms)
        /// </summary>
        private const int _methodTimeout = 3000;

        public CPluginManger()
        {
            _componentMsgCallback = new componentMsgCallback(PostPluginMessage);
            _messageCallback = new messageCallback(PluginMessage);
            _debugInfoCallback = new DebugInfoCallback(SendPluginDebugInfo);
            _activedCallback = new WindowActivedCallback(ActiveConfigWindow);
            _imageDataFunc = new Func<string, string>(GetImageData);
            _methodFunc = new Func<int, string, string, string>(CallComponentMethod);
        }

        /// <summary>
        /// 当前语言, given to each plugin before PluginInit
        /// </summary>
        public LanguageTypeEnum Language { get; private set; } = LanguageTypeEnum.zh_CN;

        /// <summary>
        /// 在客户端展示状态的插件
        /// </summary>
        public string ShowStatusPlugin { get; set; } = string.Empty;

        /// <summary>
        /// 上传状态推送给客户端的插件
        /// </summary>
        public string OutputStatusPlugin { get; private set; } = string.Empty;

        public void SetOutputPlugin(string pluginName)
        {
            OutputStatusPlugin = pluginName ?? string.Empty;
        }

        public void SetShowStatusPlugin(string pluginName)
        {
            ShowStatusPlugin = pluginName ?? string.Empty;
        }

        /// <summary>
        /// 加载插件列表; a plugin that fails is logged and skipped.
        /// </summary>
        public void LoadPlugins(List<string> listPlugins)
        {
            foreach (string name in listPlugins.ToList())
            {
                LoadPlugin(name);
            }
        }

        /// <summary>
        /// 加载插件: 0 ok, PLUGIN_ALREADY_LOAD, -1 when the DLL or its plugin class is missing, or
        /// the code PluginInit returned.
        /// </summary>
        public int LoadPlugin(string pluginName)
        {
            try
            {
                lock (_lockPlugins)
                {
                    if (_listPlugins.Exists(t => t.Key == pluginName))
                    {
                        return (int)PluginMangerError.PLUGIN_ALREADY_LOAD;
                    }
                }

                string dllPath = Path.Combine(SingleInstance<CGatewayConfig>.GetInstance().PluginsPath, pluginName, pluginName + ".dll");
                if (!File.Exists(dllPath))
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[path={0}] plugin not found.", dllPath);
                    return (int)GatewayError.CM_ERROR;
                }

                // The plugin's own dependencies are found beside it; IPluginProtocol is the one
                // already loaded by the gateway, so the interfaces match.
                Assembly assembly = Assembly.LoadFrom(dllPath);
                Type type = assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(PluginInterface).IsAssignableFrom(t));
                if (null == type)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[path={0}] no plugin class.", dllPath);
                    return (int)GatewayError.CM_ERROR;
                }

                PluginInterface plugin = (PluginInterface)Activator.CreateInstance(type);
                SetPluginCallbacks(pluginName, plugin);
                plugin.Language = Language;

                int ret = plugin.PluginInit();
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[plugin={0}][ret={1}] plugin init failed:{2}", pluginName, ret, plugin.GetErrorMessage(ret));
                    return ret;
                }

                ret = plugin.SetPluginConfig(string.Empty);
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[plugin={0}][ret={1}] set plugin config failed.", pluginName, ret);
                }

                lock (_lockPlugins)
                {
                    _listPlugins.Add(new KeyValuePair<string, PluginInterface>(pluginName, plugin));
                }
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).InfoFormat("[plugin={0}][guid={1}] plugin loaded.", pluginName, plugin.m_strGuid);
                return (int)GatewayError.CM_OK;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[plugin={0}] load plugin failed:{1}", pluginName, ex);
                return (int)GatewayError.CM_ERROR;
            }
        }

        /// <summary>
        /// 卸载插件
        /// </summary>
        public int UnLoadPlugin(string pluginName)
        {
            PluginInterface plugin = GetPlugin(pluginName);
            if (null == plugin)
            {
                return (int)GatewayError.CM_ERROR;
            }

            lock (_lockPlugins)
            {
                _listPlugins.RemoveAll(t => t.Key == pluginName);
                _renderedPlugins.Remove(plugin);
            }

            try
            {
                return plugin.PluginDeInit();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                return (int)GatewayError.CM_ERROR;
            }
        }

        /// <summary>
        /// 卸载所有插件
        /// </summary>
        public void UnLoadlugins()
        {
            foreach (string name in GetPluginNames())
            {
                UnLoadPlugin(name);
            }
        }

        /// <summary>
        /// 已加载的插件; null when it is not loaded
        /// </summary>
        public PluginInterface GetPlugin(string pluginName)
        {
            lock (_lockPlugins)
            {
                return _listPlugins.FirstOrDefault(t => t.Key == pluginName).Value;
            }
        }

        public List<string> GetPluginNames()
        {
            lock (_lockPlugins)
            {
                return _listPlugins.Select(t => t.Key).ToList();
            }
        }

        /// <summary>
        /// 设置展示状态插件的预览窗口句柄; -1 when the shown plugin is not loaded
        /// </summary>
        public int SetUpdateHandle(int handle)
        {
            PluginInterface plugin = GetPlugin(ShowStatusPlugin);
            if (null == plugin)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[plugin={0}] show status plugin not loaded.", ShowStatusPlugin);
                return (int)GatewayError.CM_ERROR;
            }

            lock (_lockPlugins)
            {
                _renderedPlugins.Add(plugin);
            }
            return plugin.SetUpdateHandle(handle);
        }

        /// <summary>
        /// 清除所有插件的预览窗口句柄: only the plugins that hold a status window get the handle,
        /// since a plugin creates its window for any handle it is given.
        /// </summary>
        public void ClearAllPluginsRenderHandle(int handle)
        {
            foreach (KeyValuePair<string, PluginInterface> item in GetPluginsSnapshot())
            {
                lock (_lockPlugins)
                {
                    if (!_renderedPlugins.Contains(item.Value))
                    {
                        continue;
                    }
                }
                try
                {
                    item.Value.SetUpdateHandle(handle);
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public void SwitchLanguage(LanguageTypeEnum language)
        {
            Language = language;
            foreach (KeyValuePair<string, PluginInterface> item in GetPluginsSnapshot())
            {
                try
                {
                    item.Value.Language = language;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }
        }

        /// <summary>
        /// 组件消息转发给插件
        /// </summary>
        public void HandleComponentMsg(int nMsgType, string strMsg)
        {
            foreach (KeyValuePair<string, PluginInterface> item in GetPluginsSnapshot())
            {
                try
                {
                    (item.Value as PluginHandleMsgInterface)?.HandleComponentMsg(nMsgType, strMsg);
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }
        }

        /// <summary>
        /// 输出融合结果 (message 5505 and the client's "OutputFusionResult"): every loaded plugin
        /// gets it by its output type. The client's call re-uploads a stored result, so it is bound
        /// to no trigger. 0 ok, -1 when the body is no FusionResult.
        /// </summary>
        public int OutputFusionResult(string strMsg, bool isReUpload = false)
        {
            FusionResult fusionResult = null;
            try
            {
                fusionResult = JsonConvert.DeserializeObject<FusionResult>(strMsg);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[msg={0}] invalid fusion result:{1}", strMsg, ex.Message);
            }
            if (null == fusionResult)
            {
                return (int)GatewayError.CM_ERROR;
            }

            List<KeyValuePair<string, PluginInterface>> plugins = GetPluginsSnapshot();
            FusionResult processed = isReUpload ? null : DoFusionProcess(plugins, fusionResult);
            if (null != processed)
            {
                fusionResult = processed;
                strMsg = JsonConvert.SerializeObject(fusionResult);
            }

            foreach (KeyValuePair<string, PluginInterface> item in plugins)
            {
                OutputToPlugin(item.Key, item.Value, fusionResult.FusionResultIndex, strMsg, true);
            }

            return (int)GatewayError.CM_OK;
        }

        /// <summary>
        /// 融合处理: a plugin that binds car codes gets the trigger of the result and hands back the
        /// car code bound to it; a plugin with its own fusion step may change the result. Returns
        /// the processed result, null when no plugin has these steps.
        /// </summary>
        private FusionResult DoFusionProcess(List<KeyValuePair<string, PluginInterface>> plugins, FusionResult fusionResult)
        {
            bool processed = false;
            foreach (KeyValuePair<string, PluginInterface> item in plugins)
            {
                try
                {
                    PluginInterfaceFusionProcess fusionProcess = item.Value as PluginInterfaceFusionProcess;
                    if (null != fusionProcess)
                    {
                        TriggerInfo trigger = new TriggerInfo { PackageId = fusionResult.PackageId, Time = fusionResult.TriggerStartTime, FusionGuid = fusionResult.FusionResultIndex, CarCode = fusionResult.CarCode };
                        string carCode = fusionProcess.SetTriggerInfo(JsonConvert.SerializeObject(trigger));
                        if (!string.IsNullOrEmpty(carCode))
                        {
                            fusionResult.CarCode = carCode;
                        }
                        processed = true;
                    }

                    PluginInterfaceFusionProcessEx fusionProcessEx = item.Value as PluginInterfaceFusionProcessEx;
                    if (null != fusionProcessEx)
                    {
                        fusionResult = fusionProcessEx.DoFusionProcess(fusionResult) ?? fusionResult;
                        processed = true;
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[plugin={0}] fusion process failed:{1}", item.Key, ex);
                }
            }

            return processed ? fusionResult : null;
        }

        /// <summary>
        /// 重新上传: the stored result goes again to the plugin that asked for it, if it is still
        /// loaded. false when it is not.
        /// </summary>
        public bool ReOutputFusionResult(string pluginName, string guid, string strMsg)
        {
            PluginInterface plugin = GetPlugin(pluginName);
            if (null == plugin)
            {
                return false;
            }

            OutputToPlugin(pluginName, plugin, guid, strMsg, false);
            return true;
        }

        /// <summary>
        /// An async plugin queues the result and answers through its OutputAsyncCallback, so its
        /// entry is stored first; a sync plugin's answer is stored at once.
        /// </summary>
        private void OutputToPlugin(string pluginName, PluginInterface plugin, string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                PluginInterfaceExtend pluginExtend = plugin as PluginInterfaceExtend;
                if (null == pluginExtend)
                {
                    plugin.PluginDoOutput(strMsg);
                    return;
                }

                if (OutputTypeEnum.ASYNC_TYPE == pluginExtend.GetOutputType())
                {
                    SingleInstance<OutputMsgUtils>.GetInstance().AddOutputResult(pluginName, guid, strMsg);
                    pluginExtend.PluginDoOutputAsync(guid, strMsg, refreshStatus);
                }
                else
                {
                    OutputResponseMsgSync response = pluginExtend.PluginDoOutputSync(strMsg, refreshStatus);
                    SingleInstance<OutputMsgUtils>.GetInstance().SaveOutputResult(pluginName, guid, strMsg, response);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[plugin={0}][guid={1}] output failed:{2}", pluginName, guid, ex);
            }
        }

        /// <summary>
        /// Every callback of the plugin contract goes back to the gateway; the async results carry
        /// the plugin's name so their outcome is stored under it.
        /// </summary>
        private void SetPluginCallbacks(string pluginName, PluginInterface plugin)
        {
            plugin.PluginSetCallback(_messageCallback);

            (plugin as PluginInterfaceMsg)?.PluginSetComponentMsgCallback(_componentMsgCallback);

            PluginInterfaceExtend pluginExtend = plugin as PluginInterfaceExtend;
            if (null != pluginExtend)
            {
                pluginExtend.SetOutputAsyncCallback(new OutputAsyncCallback(msg => SingleInstance<OutputMsgUtils>.GetInstance().UpdateOutputResult(pluginName, msg)));
                pluginExtend.SetDebugInfoCallback(_debugInfoCallback);
            }

            (plugin as PluginConfigsInterface)?.SetActivedCallback(_activedCallback);

            PluginHandleMethondInterface pluginMethod = plugin as PluginHandleMethondInterface;
            if (null != pluginMethod)
            {
                pluginMethod.SetImageDataFunc(_imageDataFunc);
                pluginMethod.SetMethondFunc(_methodFunc);
            }
        }

        private List<KeyValuePair<string, PluginInterface>> GetPluginsSnapshot()
        {
            lock (_lockPlugins)
            {
                return _listPlugins.ToList();
            }
        }

        /// <summary>
        /// 插件消息发送至整机通信
        /// </summary>
        private void PostPluginMessage(int nMsgType, string strMsg)
        {
            int ret = CMComponentSDKUtils.CMPostMessageToServer(nMsgType, strMsg);
            if (0 != ret)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("[ret={0}][type={1}] post plugin message failed.", ret, nMsgType);
            }
        }

        /// <summary>
        /// 旧版插件消息, logged only
        /// </summary>
        private void PluginMessage(string strMsg)
        {
            SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("plugin message:{0}", strMsg);
        }

        /// <summary>
        /// 插件调试信息发送至诊断模块
        /// </summary>
        private void SendPluginDebugInfo(DebugInfoTypeEnum infoType, string msg)
        {
            SingleInstance<GatewayServerManager>.GetInstance().SendMsgToDebugInfo(infoType, msg);
        }

        /// <summary>
        /// 插件配置界面被点击时激活网关配置窗口
        /// </summary>
        private void ActiveConfigWindow()
        {
            SingleInstance<GatewayServerManager>.GetInstance().ActiveConfigWindow();
        }

        /// <summary>
        /// 图片路径 -> Base64 data; "" while the file is not there
        /// </summary>
        private string GetImageData(string strPath)
        {
            try
            {
                if (string.IsNullOrEmpty(strPath) || !File.Exists(strPath))
                {
                    return string.Empty;
                }

                return Convert.ToBase64String(File.ReadAllBytes(strPath));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[path={0}] read image failed:{1}", strPath, ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 调用其他组件的方法 (component id, method, body) -> reply; "" on failure
        /// </summary>
        private string CallComponentMethod(int nComponentId, string strMethod, string strBody)
        {
            int nRecvLen = 0;
            IntPtr ptrRecv = IntPtr.Zero;
            string body = strBody ?? string.Empty;
            int ret = CMComponentSDKUtils.CMGetDstComponentInfo(nComponentId, strMethod, body, body.Length, ref ptrRecv, ref nRecvLen, _methodTimeout);
            string reply = CMComponentSDKUtils.ConvertPtrToStr(ptrRecv, nRecvLen);
            if (0 != ret)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}][component={1}][method={2}] {3}", ret, nComponentId, strMethod, reply);
            }

            return reply;
        }
    }
}
