/*
 * Fills text output templates. FormatData replaces fixed placeholders with the code, the
 * measurement values and the current time, and FormatBinary turns hex-byte tokens into single
 * characters. When an exception occurs during replacement, both methods log it and return an empty
 * string.
 */
using PriteNex.Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UdpOutputPlugin
{
    class DataFormat
    {
        public string FormatData(ProtocolStruct.FusionResult fusionResult, string code, string data)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Clear();
            values["{code}"] = code;
            // The values are read from fusionResult before the try block, so an exception there
            // reaches the caller instead of producing an empty string.
            values["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            values["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            values["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            values["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            values["{height}"] = fusionResult.VolumeInfo.Height.ToString();

            //时间戳
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Whole Unix seconds in UTC, rounded by Convert.ToInt64, while time1 and time2 use
            // local time.
            values["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();
            values["{time1}"] = FormatDateTime(DateTime.Now, "-");
            values["{time2}"] = FormatDateTime(DateTime.Now, "/");

            try
            {
                // A plain, case-sensitive replacement of every occurrence; placeholders absent
                // from the template are simply skipped, and a null template ends in the catch.
                foreach (var v in values)
                {
                    data = data.Replace(v.Key, v.Value);
                }

                return data;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexUdpPlugin").Error(e);
                return "";
            }
        }

        public string FormatBinary(string data)
        {
            try
            {
                // Matches tokens such as {0x0A}; Substring(3, 2) takes the two hex digits after
                // the brace and 0x, so {0x0A} becomes the character with code 10.
                Regex regex = new Regex("{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(data);
                for (int i = 0; i < mc.Count; i++)
                {
                    string a = mc[i].Value.Substring(3, 2);
                    string c = char.ConvertFromUtf32(Convert.ToInt32(a, 16));
                    // Replaces every occurrence of that token at once, so when the same token
                    // comes up again later in the match list nothing is left to change.
                    data = Regex.Replace(data, mc[i].Value, c, RegexOptions.IgnoreCase);
                }
                return data;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexUdpPlugin").Error(e);
                return "";
            }
        }

        private string FormatDateTime(DateTime dt, string separate)
        {
            // Gives year, month and day joined by the separator, then a space and
            // hours:minutes:seconds on a 24-hour clock, with every part after the year padded to
            // two digits.
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", dt.Year,
                    dt.Month.ToString().PadLeft(2, '0'),
                    dt.Day.ToString().PadLeft(2, '0'),
                    dt.Hour.ToString().PadLeft(2, '0'),
                    dt.Minute.ToString().PadLeft(2, '0'),
                    dt.Second.ToString().PadLeft(2, '0'),
                    separate);
        }
    }
}
