using System.Windows;

namespace PriteNexServerWPF
{
    /// <summary>
    /// 网关服务错误码
    /// </summary>
    enum GatewayError
    {
        /// <summary>
        /// Zero means success and negative means failure, which matches the "0 success, non-zero
        /// failure" return rule used by the interfaces here.
        /// </summary>
        CM_OK = 0,                          //操作成功
        CM_ERROR = -1,                      //操作失败
    }

    /// <summary>
    /// 插件管理错误码
    /// </summary>
    enum PluginMangerError
    {
        /// <summary>
        /// Plugin codes start at 21001 so they never collide with the 0 and -1 gateway codes.
        /// </summary>
        PLUGIN_ALREADY_LOAD = 21001,        //插件已经被加载
    }

}
