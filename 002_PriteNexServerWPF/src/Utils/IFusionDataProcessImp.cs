using IPluginProtocol;
using ProtocolStruct;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// The intended order is SetPlugins, then InputData, then ProcessData, then OutputData;
    /// InputData and ProcessData return 0 on success and non-zero on failure.
    /// </summary>
    public interface IFusionDataProcessImp
    {
        /// <summary>
        /// 输入融合数据
        /// </summary>
        /// <param name="cInfo">融合数据</param>
        /// <returns>0：成功，非0：失败</returns>
        int InputData(FusionResult cInfo);

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <returns>0：成功，非0：失败</returns>
        int ProcessData();

        /// <summary>
        /// 输出融合数据
        /// </summary>
        FusionResult OutputData();

        /// <summary>
        /// 设置需要回调的插件
        /// </summary>
        /// <param name="lPlugins">插件列表</param>
        void SetPlugins(List<PluginInterface> lPlugins);

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="nMsgType">消息类型</param>
        /// <param name="strMsg">消息内容</param>
        void HandleMsg(int nMsgType, string strMsg);
    }
}
