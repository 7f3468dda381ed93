using ProtocolStruct;
using System;
using System.Runtime.Serialization.Json;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// The inputs are package trigger info and recognised car-code strings, and GetTriggerInfo
    /// looks up a trigger by its 64-bit package id.
    /// </summary>
    public interface ICarCodeProcessImp
    {
        /// <summary>
        /// 加入封包id
        /// </summary>
        /// <param name="cTriggerInfo">封包Id</param>
        int InputPackageId(TriggerInfo cTriggerInfo);

        /// <summary>
        /// 加入识别结果
        /// </summary>
        /// <param name="strCarCode">识别结果</param>
        int InputCarCode(string strCarCode);

        /// <summary>
        /// 查询封包ID
        /// </summary>
        /// <param name="nPackageId">封包ID</param>
        /// <returns>触发信息</returns>
        TriggerInfo GetTriggerInfo(Int64 nPackageId);
    }
}
