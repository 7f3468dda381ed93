using System.Collections.Generic;
using ProtocolStruct;

namespace PriteNexServerWPF.Model
{
    /// <summary>
    /// 网关配置 (PriteNexCfg.xml). The re-upload settings come from the base class:
    /// ReUploadInterval is in seconds, ReUploadDataKeepTime in hours.
    /// </summary>
    public class GatewayInfo : GatewayConfig
    {
        /// <summary>
        /// 上传状态推送给客户端的插件(模块名)
        /// </summary>
        public string OutputStatusPlugin = string.Empty;

        /// <summary>
        /// 在客户端展示状态的插件(模块名)
        /// </summary>
        public string ShowStatusPlugin = string.Empty;

        /// <summary>
        /// 已启用的插件(模块名), in output order
        /// </summary>
        public List<string> ListEnablePlugins = new List<string>();
    }
}
