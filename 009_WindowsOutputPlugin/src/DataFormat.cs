/*
 * Turns one fusion result and its code into a flat JSON object of six string fields: code, weight,
 * length, width, height and volume. The numbers are stringified with ToString, which uses the
 * current culture. Any exception, such as a null nested info object, is logged and produces an
 * empty string instead of being thrown.
 */
using ProtocolStruct;
using System;
using System.Collections.Generic;
using PriteNex.Common;
using Newtonsoft.Json;

namespace WindowsOutputPlugin
{
    class DataFormat
    {
        public string FormatDataToJson(ProtocolStruct.FusionResult fusionInfo, string code)
        {
            try
            {
                // A string-to-string dictionary serializes every value as a JSON string, so the
                // weight comes out as "1.5" rather than 1.5.
                Dictionary<string, string> contentDic = new Dictionary<string, string>();
                contentDic["code"] = code;
                contentDic["weight"] = fusionInfo.WeightInfo.WeightValue.ToString();
                contentDic["length"] = fusionInfo.VolumeInfo.Length.ToString();
                contentDic["width"] = fusionInfo.VolumeInfo.Width.ToString();
                contentDic["height"] = fusionInfo.VolumeInfo.Height.ToString();
                contentDic["volume"] = fusionInfo.VolumeInfo.VolumeValue.ToString();
                return JsonConvert.SerializeObject(contentDic, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.Default });
            }
            catch(Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(e);
                return "";
            }
        }
    }
}
