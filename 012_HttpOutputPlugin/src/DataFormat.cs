/*
 * Fills text templates for output. FormatData replaces fixed brace placeholders with a code, the
 * measured weight and volume figures and the current time. FormatBinary turns {0xNN} tokens into
 * single characters. Both log any exception and return an empty string instead of throwing.
 */
using PriteNex.Common;
using IPluginProtocol;
using log4net;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProtocolStruct;

namespace HttpOutputPlugin
{
    internal class DataFormat
    {

        /// <summary>
        /// Each placeholder is replaced everywhere by plain, case-sensitive string replacement. For
        /// example, the template "{code} {time1}" with code "A1" becomes "A1 " followed by the
        /// local time as yyyy-MM-dd HH:mm:ss. A null fusionResult throws before the try and reaches
        /// the caller.
        /// </summary>
        public string FormatData(FusionResult fusionResult, string code, string data)
        {
            Dictionary<string, string> mapTable = new Dictionary<string, string>();
            mapTable.Clear();
            mapTable["{code}"] = code;
            mapTable["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            mapTable["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            mapTable["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            mapTable["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            mapTable["{height}"] = fusionResult.VolumeInfo.Height.ToString();
            // Gives whole seconds since the Unix epoch in UTC, rounded from the fractional
            // TotalSeconds; time1 and time2 use local time instead.
            mapTable["{timestamp}"] = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
            mapTable["{time1}"] = FormatDateTime(DateTime.Now,"-");
            mapTable["{time2}"] = FormatDateTime(DateTime.Now,"/");
            try
            {
                foreach (var item in mapTable)
                {
                    data = data.Replace(item.Key, item.Value);
                }
                return data;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(ex);
                return "";
            }
        }

        public string FormatBinary(string data)
        {
            try
            {
                Regex regex = new Regex("{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(data);

                for (int i = 0; i < matches.Count; i++)
                {
                    // Skips the three-character "{0x" prefix and takes the two hex digits, so
                    // "{0x41}" yields 65 and the character "A".
                    string  findStr = matches[i].Value.Substring(3, 2);
                    string replaceStr = Char.ConvertFromUtf32(Convert.ToInt32(findStr, 16));
                    // Replaces every occurrence of this token at once, so a later match of the
                    // same token finds nothing left to change.
                    data = Regex.Replace(data, matches[i].Value, replaceStr,RegexOptions.IgnoreCase);
                }
                return data;

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(ex);
                return "";
            }
        }

        /// <summary>
        /// The year is not padded, and the other parts are padded to two digits on a 24-hour clock;
        /// the separator "/" gives yyyy/MM/dd HH:mm:ss.
        /// </summary>
        private string FormatDateTime(DateTime dt,string separate)
        {
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", dt.Year, dt.Month.ToString().PadLeft(2, '0'), dt.Day.ToString().PadLeft(2, '0'), dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'),separate);
        }
    }
}
