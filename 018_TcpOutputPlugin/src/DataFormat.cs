/*
 * Builds output text from a template. FormatData swaps named placeholders for values taken from a
 * FusionResult, the code and the current time. FormatBinary turns {0xNN} tokens into single
 * characters. Either method logs and returns an empty string when it fails.
 */
using PriteNex.Common;
using IPluginProtocol;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TcpOutputPlugin
{
    class DataFormat
    {
        public string FormatData(FusionResult fusionResult, string code, string data)
        {
            // Placeholders are matched literally and case-sensitively, and braced text that is not
            // one of these keys is left as it is. For example, with code A1 the template
            // "{code}/{carcode}" becomes "A1/" followed by the car code.
            Dictionary<string, string> contents = new Dictionary<string, string>();
            contents.Clear();
            contents["{code}"] = code;
            contents["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            contents["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            contents["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            contents["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            contents["{height}"] = fusionResult.VolumeInfo.Height.ToString();
            // Whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional
            // part to the nearest value instead of truncating it.
            TimeSpan ts = System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            contents["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();
            // Local time is read separately for each key, so the two strings can differ if a
            // second boundary passes between the two reads.
            contents["{time1}"] = FormatDateTime(System.DateTime.Now, "-");
            contents["{time2}"] = FormatDateTime(System.DateTime.Now, "/");
            contents["{carcode}"] = fusionResult.CarCode;
            try
            {
                // A null template throws inside this loop and is caught, which gives an empty
                // result.
                foreach(KeyValuePair<string, string> stringPair in contents)
                {
                    data = data.Replace(stringPair.Key, stringPair.Value);
                }
            }
            catch (Exception exception)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(exception);
                data = "";
                return data;
            }
            
            return data;
        }

        public string FormatBinary(string data)
        {
            try
            {
                Regex rgex = new Regex(@"{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection matches = rgex.Matches(data);

                for (int i = 0; i < matches.Count; i++)
                {

                    // For the token "{0x41}", characters 3 and 4 are "41". These parse as hex 65,
                    // which becomes the one-character string "A"; every occurrence of the token is
                    // then replaced, ignoring case.
                    string output = matches[i].Value.Substring(3, 2);
                    string output1 = Char.ConvertFromUtf32(Convert.ToInt32(output, 16));

                    //替换出来
                    data = Regex.Replace(data, matches[i].Value, output1, RegexOptions.IgnoreCase);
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
        /// Produces year, month and day joined by the separator, then a space and
        /// hours:minutes:seconds in 24-hour form. Every part except the year is zero-padded to two
        /// digits, so month 3 becomes 03.
        /// </summary>
        private string FormatDateTime(DateTime dt, string separate)
        {
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", 
                dt.Year, 
                dt.Month.ToString().PadLeft(2, '0'),
                dt.Day.ToString().PadLeft(2, '0'), 
                dt.Hour.ToString().PadLeft(2, '0'), 
                dt.Minute.ToString().PadLeft(2, '0'), 
                dt.Second.ToString().PadLeft(2, '0'),
                separate);
        }
    }
}
