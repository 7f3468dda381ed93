/*
 * Asks component 43001 for its module status through the GetModuleStatus call and maps the reply's
 * "result" member onto a ModuleStatusEntity. A nonzero return code, an empty reply, a reply
 * without "result", or any exception all end in null, so callers must read null as "status
 * unavailable".
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CodeMasterCli.ComponentUtils
{
    /// <summary>
    /// DWS单路接入模块
    /// </summary>
    public class ComponentDwsSingleUtils
    {
        /// <summary>
        /// 获取DWS单路算法状态
        /// </summary>
        /// <returns>算法状态</returns>
        public ModuleStatusEntity GetDwsSingleStatus()
        {
            try
            {
                int unRetLength = 0;
                IntPtr pRetPoint = IntPtr.Zero;
                // Sends an empty request of length 0 with a 1000 timeout; pRetPoint and
                // unRetLength receive the reply buffer and its size.
                int nRet = CMComponentSDKUtils.CMGetDstComponentInfo(43001, "GetModuleStatus", "", 0,
                    ref pRetPoint, ref unRetLength, 1000);
                //接口返回
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", nRet);
                    return null;
                }

                //解析返回字符串
                string returnStr = CommonFunctionUtils.ConvertPtrToStr(pRetPoint, unRetLength);
                if (string.IsNullOrEmpty(returnStr))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return null;
                }

                //解析json数据
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(returnStr);
                // Only the "result" member is mapped, so {"result":{...}} yields the inner object.
                // Valid JSON that is not an object makes the cast above throw, and the catch turns
                // that into null.
                if (jsonResult != null && jsonResult["result"] != null)
                {
                    return JsonConvert.DeserializeObject<ModuleStatusEntity>(jsonResult["result"].ToString());
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return null;
        }
    }
}
