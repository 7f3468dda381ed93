using IPluginProtocol;
using ProtocolStruct;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// ProcessMessage takes the HTTP method as a string, and the four per-method calls each take
    /// only the body, so the method name is what selects among them.
    /// </summary>
    public interface IProcessCommand
    {
        /// <summary>
        /// 处理请求消息
        /// </summary>
        /// <param name="strMethod">请求方法</param>
        /// <param name="strBody">消息主体</param>
        /// <returns>回复消息</returns>
        string ProcessMessage(string strMethod, string strBody);

        /// <summary>
        /// 处理GET请求消息
        /// </summary>
        /// <param name="strBody">消息主体</param>
        /// <returns>回复消息</returns>
        string ProcessGetMessage(string strBody);

        /// <summary>
        /// 处理POST请求消息
        /// </summary>
        /// <param name="strBody">消息主体</param>
        /// <returns>回复消息</returns>
        string ProcessPostMessage(string strBody);

        /// <summary>
        /// 处理PUT请求消息
        /// </summary>
        /// <param name="strBody">消息主体</param>
        /// <returns>回复消息</returns>
        string ProcessPutMessage(string strBody);

        /// <summary>
        /// 处理DELETE请求消息
        /// </summary>
        /// <param name="strBody">消息主体</param>
        /// <returns>回复消息</returns>
        string ProcessDeleteMessage(string strBody);
    }
}
