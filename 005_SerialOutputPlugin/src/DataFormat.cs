/*
 * Builds the text sent for one fusion result by filling placeholders in a template, and turns
 * hexadecimal tokens into single characters. FormatData swaps each {name} token for a value taken
 * from the result or the clock. FormatBinary is a separate step that replaces each {0xHH} token
 * with the character of that code. If the replacement step throws, either method logs the error
 * and returns an empty string.
 */
using IPluginProtocol;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PriteNex.Common;

namespace SerialOutputPlugin
{
    class DataFormat
    {
        public string FormatData(ProtocolStruct.FusionResult fusionResult, string code, string data)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            keyValuePairs.Clear();
            keyValuePairs["{code}"] = code;
            keyValuePairs["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            keyValuePairs["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            keyValuePairs["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            keyValuePairs["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            keyValuePairs["{height}"] = fusionResult.VolumeInfo.Height.ToString();
            // Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds the fractional seconds
            // to the nearest whole number.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            keyValuePairs["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();
            // Local time as the year, a two-digit month and day, then 24-hour hh:mm:ss; {time1}
            // separates the date parts with "-" and {time2} with "/".
            keyValuePairs["{time1}"] = FormatDateTime(System.DateTime.Now, "-");
            keyValuePairs["{time2}"] = FormatDateTime(System.DateTime.Now, "/");

            try
            {
                // Tokens are plain, case-sensitive text replacements, so a token not in the table,
                // such as {Weight}, stays in the output unchanged; a null template throws here and
                // yields "".
                foreach (var pair in keyValuePairs)
                {
                    data = data.Replace(pair.Key, pair.Value);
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
                Regex reg = new Regex(@"{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection matchCollection = reg.Matches(data);
                for (int i = 0; i < matchCollection.Count; i++)
                {
                    // Skips the "{0x" prefix to take the two hex digits: "{0x0D}" gives "0D",
                    // which is code 13, a carriage return, and every copy of that token in any
                    // letter case is replaced.
                    string num = matchCollection[i].Value.Substring(3, 2);
                    string str2 = char.ConvertFromUtf32(Convert.ToInt32(num, 0x10));
                    data = Regex.Replace(data, matchCollection[i].Value, str2, RegexOptions.IgnoreCase);
                }

                return data;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(ex);
                return "";
            }
        }

        private string FormatDateTime(DateTime dt, string separate)
        {
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", new object[] { dt.Year, dt.Month.ToString().PadLeft(2, '0'), dt.Day.ToString().PadLeft(2, '0'), dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'), separate });
        }

    }
}
