/*
 * Configuration shapes for the gateway: GatewayConfig holds the server address, notify URL,
 * re-upload settings and a list of PluginInfo entries, each with its own PlguinConfig of
 * parameters.
 */
using System;
using System.Collections.Generic;
using IPluginProtocol;

namespace ProtocolStruct
{
    /// <summary>
    /// ParamMin and ParamMax are strings like ParamValue; ParamValues is null until assigned,
    /// unlike the lists the constructors in this file create.
    /// </summary>
    public class PluginParam
    {
        public string ParamKey { get; set; }
        public string ParamValue { get; set; }
        public List<string> ParamValues { get; set; }
        public string ParamType { get; set; }
        public string ParamMin { get; set; }
        public string ParamMax { get; set; }
    }

   public class PlguinConfig
   {
       public List<PluginParam> PluginParams;

       public PlguinConfig()
       {
           PluginParams = new List<PluginParam>();
       }
   }

    public class PluginInfo
    {
        public PlguinConfig PlguinConfig;

        /// <summary>
        /// A new entry starts enabled with an empty parameter list.
        /// </summary>
        public PluginInfo()
        {
            PlguinConfig = new PlguinConfig();
            PluginEnable = true;
        }

        public string PluginGuid { get; set; }
        public string PluginName { get; set; }
        public string PluginNameEn { get; set; }
        public string PluginType { get; set; }
        public bool PluginEnable { get; set; }
    }

    public class GatewayConfig
    {
        public List<PluginInfo> PluginInfos;
        public bool IsPluginEnable;
        public bool IsReUploadEnable;
        public int ReUploadInterval;
        public int ReUploadDataKeepTime;//重新上传数据保留时间

        /// <summary>
        /// Only PluginInfos is created here; the flags start false and the numbers start at zero.
        /// </summary>
        public GatewayConfig()
        {
            PluginInfos = new List<PluginInfo>();
        }

        public String GatewServerIp { get; set; }
        public int GatewayServerPort { get; set; }
        public string NotifyUrl { get; set; }
    }
}
