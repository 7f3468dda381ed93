/*
 * Sends requests to component 10003 through CMGetDstComponentInfo: it starts that component's
 * configuration, passes a preview handle and forwards fusion results. Before a fusion result is
 * forwarded, RebuildFusionResult rescales weight and dimensions by the rates in WindowsManger's
 * CommonConfig. It also splits multi-line barcode values into separate entries, changing the
 * caller's object in place. Each public method catches and logs its own exceptions, so none
 * reaches the caller; SetPreviewHandle reports them as false.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using CodeResult = CodeMasterCli.Model.CodeResult;

namespace CodeMasterCli.ComponentUtils
{
    /// <summary>
    /// Gateway对象
    /// </summary>
    public class ComponentGatewayUtils
    {
        /// <summary>
        /// Gateway启动配置
        /// </summary>
        public void StartGatewayConfig()
        {
            try
            {
                //调用Gateway组件
                int unRetLength = 0;
                IntPtr pRetPoint = IntPtr.Zero;
                // No payload is sent. The reply buffer is read only on failure, to put its text
                // into the error log.
                int nRet = CMComponentSDKUtils.CMGetDstComponentInfo(10003, "StartGatewayConfig",
                    "", 0, ref pRetPoint, ref unRetLength, 1000);
                //接口返回
                if (nRet < 0)
                {
                    // Reached only for negative codes; a zero or positive code passes without any
                    // log entry.
                    string info = CommonFunctionUtils.ConvertPtrToStr(pRetPoint, unRetLength);
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={1}] {0}", info, nRet);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 设置预览句柄
        /// </summary>
        /// <param name="previewHandle"></param>
        /// <returns></returns>
        public bool SetPreviewHandle(int previewHandle)
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("SetPreviewHandle:{0}",previewHandle);
                //调用Gateway组件
                int unRetLength = 0;
                IntPtr pRetPoint = IntPtr.Zero;
                // The request body is a single-field object, e.g. handle 1234 becomes
                // {"previewHandle":1234}.
                JObject jsonmsg = new JObject();
                jsonmsg["previewHandle"] = previewHandle;
                string stringifyJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonmsg);
                int nRet = CMComponentSDKUtils.CMGetDstComponentInfo(10003, "SetRenderHandle",
                    stringifyJson, stringifyJson.Length, ref pRetPoint, ref unRetLength, 1000);
                //接口返回
                if (nRet == 0)
                {
                    String str = CommonFunctionUtils.ConvertPtrToStr(pRetPoint, unRetLength);
                    ComponentRetInfo retInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ComponentRetInfo>(str);
                    // Success needs a zero return code and a reply that parses to a
                    // ComponentRetInfo whose IsValid is true. A reply that parses but is not valid
                    // is logged at Debug level and gives false.
                    if (retInfo != null && retInfo.IsValid())
                    {
                        return true;
                    }
                    else
                    {
                        SingleInstance<Logger>.GetInstance().log.Debug(str);
                        return false;
                    }
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] SetRenderHandle failed.", nRet);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including reply text that is not JSON, is logged and reported as
                // false instead of being thrown.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }

        }

        /// <summary>
        /// 网关特殊处理重量以及体积，以及多条码分割
        /// </summary>
        /// <param name="result"></param>
        private void RebuildFusionResult(FusionResult result)
        {
            //重量
            result.WeightInfo.WeightValue = result.WeightInfo.WeightValue / SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            //尺寸
            result.VolumeInfo.Length = result.VolumeInfo.Length / SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            // Weight is divided by WeightRate and each edge by VolRate, overwriting the values in
            // place, so running this twice on one result scales them twice.
            result.VolumeInfo.Width = result.VolumeInfo.Width / SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            result.VolumeInfo.Height = result.VolumeInfo.Height / SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            // Volume is divided by the cube of the edge rate to match the edges. With VolRate 10,
            // edges 300, 200 and 100 become 30, 20 and 10, and volume 6000000 becomes 6000000 /
            // 1000 = 6000.
            result.VolumeInfo.VolumeValue = result.VolumeInfo.VolumeValue / Math.Pow(SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate, 3);

            //一个条码中以\r\n分隔的多个条码拆分为多条
            if (result != null && result.CodeInfo != null && result.CodeInfo.CodeResults != null)
            {
                // Each CodeResults entry gets a freshly built list. An entry whose inner list was
                // null ends up with an empty list after the assignment below.
                for (int i = 0; i < result.CodeInfo.CodeResults.Count; i++)
                {
                    List<CodeResult> lstResult = new List<CodeResult>();
                    if (result.CodeInfo.CodeResults[i].CodeResult != null)
                    {
                        for (int j = 0; j < result.CodeInfo.CodeResults[i].CodeResult.Count; j++)
                        {
                            // Splits on the literal CR LF pair: "A\r\nB" gives "A" and "B", and a
                            // value without CR LF gives one unchanged entry. A trailing "A\r\n"
                            // also gives an extra empty "" entry.
                            string[] strNewCode = Regex.Split(result.CodeInfo.CodeResults[i].CodeResult[j].CodeValue, "\r\n", RegexOptions.IgnoreCase);
                            foreach (string strValue in strNewCode)
                            {
                                // Each part is its own copy of the original entry.
                                CodeResult newCodeResult = new CodeResult();
                                newCodeResult.CodeStatus = result.CodeInfo.CodeResults[i].CodeResult[j].CodeStatus;
                                newCodeResult.Angle = result.CodeInfo.CodeResults[i].CodeResult[j].Angle;
                                newCodeResult.CodePosition = result.CodeInfo.CodeResults[i].CodeResult[j].CodePosition;
                                newCodeResult.CodeValue = strValue;
                                lstResult.Add(newCodeResult);
                            }
                        }
                    }

                    // The list is swapped only after the inner loops finish, so the loops read
                    // only the original entries. The split parts keep the original order.
                    result.CodeInfo.CodeResults[i].CodeResult = lstResult;
                }
            }
        }

        /// <summary>
        /// 接收算法发送的融合结果
        /// </summary>
        public void OutputFusionResult(FusionResult result)
        {
            // Rescaling and splitting happen before serialization and alter the caller's object,
            // so the caller sees the converted values afterwards.
            try
            {
                //修改返回结果中的体积及重量
                RebuildFusionResult(result);
                //调用Gateway组件
                int unRetLength = 0;
                IntPtr pRetPoint = IntPtr.Zero;
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                // The JSON is sent as UTF-8 bytes, with the byte count as its length. The timeout
                // is 3000, longer than the 1000 used by the other calls here.
                byte[] sendBytes = Encoding.UTF8.GetBytes(str);
                CMComponentSDKUtils.CMGetDstComponentInfo(10003, "OutputFusionResult",
                    sendBytes, sendBytes.Length, ref pRetPoint, ref unRetLength, 3000);

                // The outcome is judged from the reply text only. An invalid reply is logged at
                // Debug level and is not reported to the caller.
                String retStr = CommonFunctionUtils.ConvertPtrToStr(pRetPoint, unRetLength);
                ComponentRetInfo retInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ComponentRetInfo>(retStr);
                if (!retInfo.IsValid())
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(retStr);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
