namespace PriteNexServerWPF
{
    /// <summary>
    /// 整机通信消息定义
    /// </summary>
    public static class ProtocolDefine
    {
        /// <summary>
        /// 消息类型, the values the client reads (001 ComponentMsgTypeEnum)
        /// </summary>
        public enum COMPONENT_TYPE
        {
            /// <summary>
            /// The numbers must match what the client reads. They are not sequential, so do not
            /// renumber them.
            /// </summary>
            CM_GATEWAY_READY = 1007,            //组件已启动(客户端收到后重新下发预览句柄)
            CM_FUSION_RESULT = 5505,            //融合结果
            CM_UPLOAD_STATUS = 5011,            //上传状态
            CM_PLUGIN_ISVALID = 7001,           //网关插件启用状态
            CM_SOFT_TOPMOST = 20002,            //客户端置顶状态
            CM_SWITCH_LANGUAGE = 20003,         //切换语言
        }

        /// <summary>
        /// 客户端调用的方法名
        /// </summary>
        public const string METHOD_START_GATEWAY_CONFIG = "StartGatewayConfig";
        /// <summary>
        /// The client calls these by name, so renaming a value breaks its calls.
        /// </summary>
        public const string METHOD_SET_RENDER_HANDLE = "SetRenderHandle";
        public const string METHOD_OUTPUT_FUSION_RESULT = "OutputFusionResult";
    }
}
