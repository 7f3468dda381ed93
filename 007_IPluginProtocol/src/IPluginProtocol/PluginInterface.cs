using System;

namespace IPluginProtocol
{
    /// <summary>
    /// 旧版消息回调(未使用)
    /// </summary>
    public delegate void messageCallback(string strMsg);
    /// <summary>
    /// 组件消息回调: the gateway posts it to the message bus.
    /// </summary>
    public delegate void componentMsgCallback(int nMsgType, string strMsg);
    /// <summary>
    /// 异步输出结果回调
    /// </summary>
    public delegate void OutputAsyncCallback(OutputResponseMsgAsync msg);
    /// <summary>
    /// 调试信息回调
    /// </summary>
    public delegate void DebugInfoCallback(DebugInfoTypeEnum infoType, string msg);
    /// <summary>
    /// 配置窗口激活回调
    /// </summary>
    public delegate void WindowActivedCallback();
    /// <summary>
    /// 保存结果提示回调
    /// </summary>
    public delegate void ShowSaveResultDialogCallback(bool isSuccess);

    /// <summary>
    /// 插件基础接口
    /// </summary>
    public interface PluginInterface
    {
        /// <summary>
        /// 插件GUID (SerialNum of the plug-in's .bin description)
        /// </summary>
        string m_strGuid { get; set; }
        LanguageTypeEnum Language { get; set; }
        /// <summary>
        /// 0 ok, -1 fail
        /// </summary>
        int PluginInit();
        int PluginDeInit();
        string GetErrorMessage(int nErrorType);
        /// <summary>
        /// 状态窗口嵌入到句柄 handle
        /// </summary>
        int SetUpdateHandle(int handle);
        /// <summary>
        /// 配置窗口嵌入到句柄 handle
        /// </summary>
        int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult);
        int SetPluginConfig(string strConfig);
        string GetPluginConfig();
        int PluginDoOutput(string strMsg);
        int PluginSetCallback(messageCallback callBackFunc);
    }

    public interface PluginInterfaceMsg
    {
        int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc);
    }

    public interface PluginInterfaceExtend
    {
        OutputTypeEnum GetOutputType();
        /// <summary>
        /// 同步输出, strMsg is the FusionResult JSON
        /// </summary>
        OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus);
        /// <summary>
        /// 异步输出, the result comes back through the OutputAsyncCallback
        /// </summary>
        void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus);
        void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc);
        void SetDebugInfoCallback(DebugInfoCallback callback);
    }

    public interface PluginConfigsInterface
    {
        bool IsConfigsChanged();
        bool SaveConfigs();
        void SetActivedCallback(WindowActivedCallback func);
    }

    public interface PluginHandleMsgInterface
    {
        bool HandleComponentMsg(int nMsgType, string strMsg);
    }

    public interface PluginInterfaceFusionProcess
    {
        int DoCodeFilter(string strCode);
        /// <summary>
        /// 设置触发信息, returns the car code bound to the trigger
        /// </summary>
        string SetTriggerInfo(string strTriggerInfo);
        void SetCarCode(string strCarCode);
    }

    public interface PluginInterfaceFusionProcessEx
    {
        ProtocolStruct.FusionResult DoFusionProcess(ProtocolStruct.FusionResult fusionResult);
    }

    public interface PluginHandleMethondInterface
    {
        /// <summary>
        /// 图片路径 -> 图片数据
        /// </summary>
        int SetImageDataFunc(Func<string, string> func);
        /// <summary>
        /// (component id, method, body) -> reply
        /// </summary>
        int SetMethondFunc(Func<int, string, string, string> func);
    }

    public enum LanguageTypeEnum
    {
        zh_CN = 0,
        en_US = 1,
        corean = 2,
        traditional = 3,
        vietnam = 4,
    }

    public enum OutputTypeEnum
    {
        SYNC_TYPE = 0,
        ASYNC_TYPE = 1,
    }

    /// <summary>
    /// 调试信息类型, sent as a number in the DebugInfo JSON
    /// </summary>
    public enum DebugInfoTypeEnum
    {
        Normal = 0,
        Warn = 1,
        Error = 2,
        Exception = 3,
        Operation = 4,
    }

    public enum DataTypeEnum
    {
        STRING = 0,
        MSG_TYPE_PLUGIN = 1,
    }

    public enum PluginHandleResult
    {
        SUCCESS = 0,
        FAIL = -1,
        TIMEOUT = -2,
    }

    public enum FilterReturnResult
    {
        FRR_FILTER_POS = 0,
    }

    public static class CONFIG_ERROR
    {
        public const int CONFIG_OK = 0;
    }
}
