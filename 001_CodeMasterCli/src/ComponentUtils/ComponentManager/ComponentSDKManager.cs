/*
 * Gives static get and set wrappers for named settings of several components. Each wrapper passes
 * a fixed component id and method name to CMGetDstComponentInfo through GetConfig or SetConfig.
 * The ids used here are 20002 and 20005 for common settings, 43001 for PlcPackage and 20008 for
 * DASClient. Replies are copied out of the native buffer, decoded as UTF-8 and returned to the
 * caller unparsed. A nonzero return code or an exception is logged and becomes string.Empty, which
 * callers cannot tell apart from an empty reply.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CodeMasterCli.ComponentUtils.ComponentManager
{
    /// <summary>
    /// 客户端SDK接口，通过它设置和获取各个组件参数
    /// </summary>
    public class ComponentSDKManager
    {
        #region 公用参数设置

        /// <summary>
        /// 获取操作历史最大保存时间
        /// </summary>
        /// <returns></returns>
        public static string GetMaxSaveTime()
        {
            return GetConfig(20002, "GetMaxSaveTime");
        }

        /// <summary>
        /// 设置操作历史最大保存时间
        /// </summary>
        /// <returns></returns>
        public static string SetMaxSaveTime(string strConfig)
        {
            return SetConfig(20002, "SetMaxSaveTime", strConfig);
        }

        /// <summary>
        /// 获取已启用组件校验类别码列表
        /// </summary>
        /// <returns></returns>
        public static string GetComponentList()
        {
            return GetConfig(20005, "GetComponentList");
        }

        #endregion

        #region PlcPackage

        /// <summary>
        /// 获取PlcPackage模块使能状态
        /// </summary>
        /// <returns></returns>
        public static string GetModuleEnableStatus()
        {
            return GetConfig(43001, "GetModuleEnableStatus");
        }

        /// <summary>
        /// 设置PlcPackage模块使能状态
        /// </summary>
        /// <returns></returns>
        public static string SetModuleEnableStatus(string strConfig)
        {
            return SetConfig(43001, "SetModuleEnableStatus", strConfig);
        }

        /// <summary>
        /// 获取回传PLC数据使能状态
        /// </summary>
        /// <returns></returns>
        public static string GetProtocolParam()
        {
            return GetConfig(43001, "GetProtocolParam");
        }

        /// <summary>
        /// 设置回传PLC数据使能状态
        /// </summary>
        /// <returns></returns>
        public static string SetProtocolParam(string strConfig)
        {
            return SetConfig(43001, "SetProtocolParam", strConfig);
        }

        #endregion

        #region DASClient

        /// <summary>
        /// Returns component 20008's reply text as is; the setter below sends its argument to the
        /// same component as UTF-8.
        /// </summary>
        public static string GetDASServerClientParam()
        {
            return GetConfig(20008, "GetDASServerClientParam");
        }

        public static string SetDASServerClientParam(string strConfig)
        {
            return SetConfig(20008, "SetDASServerClientParam", strConfig);
        }

        #endregion

        #region Interface

        /// <summary>
        /// Read path: sends an empty request and returns the reply as text. timeOut defaults to
        /// 1000 and is passed on unchanged.
        /// </summary>
        private static string GetConfig(int componentId, string methodName, int timeOut = 1000)
        {
            try
            {
                int unRetLength = 0;
                // A one-byte array is passed, but its declared length is 0, so no payload is sent
                // while the array argument stays non-null.
                byte[] requestBytes = new byte[1];
                IntPtr pRetPoint = IntPtr.Zero;
                int nRet = CMComponentSDKUtils.CMGetDstComponentInfo(componentId, methodName,
                    requestBytes, 0, ref pRetPoint, ref unRetLength, timeOut);
                //接口返回
                if (nRet == 0)
                {
                    // unRetLength bytes are copied from the native pointer into managed memory
                    // before decoding. A reply length of 0 gives an empty array and so an empty
                    // string.
                    byte[] replyBytes = new byte[unRetLength];
                    System.Runtime.InteropServices.Marshal.Copy(pRetPoint, replyBytes, 0, unRetLength);
                    return System.Text.Encoding.UTF8.GetString(replyBytes);
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(string.Format("[ret={0},ComponentId={1},MethodName={2}]", nRet, componentId, methodName));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(string.Format("[ComponentId={0},MethodName={1}] {2}", componentId, methodName, ex.Message));
            }

            // Reached after a nonzero return code or a caught exception.
            return string.Empty;
        }

        /// <summary>
        /// Write path: encodes strConfig as UTF-8 and returns the component's reply text, or
        /// string.Empty on failure.
        /// </summary>
        private static string SetConfig(int componentId, string methodName, string strConfig, int timeOut = 1000)
        {
            try
            {
                int unRetLength = 0;
                int unConfigLength = 0;
                IntPtr pRetPoint = IntPtr.Zero;
                byte[] requestBytes;
                // Null or empty input sends a one-byte array with length 0, the same empty request
                // GetConfig uses.
                if(string.IsNullOrEmpty(strConfig))
                {
                    requestBytes= new byte[1];
                }
                else
                {
                    requestBytes= System.Text.Encoding.UTF8.GetBytes(strConfig);
                    // The length is the UTF-8 byte count, not the character count: "é" is one
                    // character but two bytes.
                    unConfigLength = requestBytes.Length;
                }
                int nRet = CMComponentSDKUtils.CMGetDstComponentInfo(componentId, methodName, requestBytes, unConfigLength, ref pRetPoint, ref unRetLength, timeOut);
                //接口返回
                if (nRet == 0)
                {
                    byte[] replyBytes = new byte[unRetLength];
                    System.Runtime.InteropServices.Marshal.Copy(pRetPoint, replyBytes, 0, unRetLength);
                    return System.Text.Encoding.UTF8.GetString(replyBytes);
                }
                else
                {
                    // The full parameter text goes into the Debug log along with the code, id and
                    // method name.
                    SingleInstance<Logger>.GetInstance().log.Debug(string.Format("[ret={0},ComponentId={1},MethodName={2},Parameter={3}]", nRet, componentId, methodName ,strConfig));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(string.Format("[ComponentId={0},MethodName={1},Parameter={2}] {3}", componentId, methodName, strConfig, ex.Message));
            }

            return string.Empty;
        }

        #endregion
    }
}
