using PriteNex.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace IPluginProtocol
{
    /// <summary>
    /// 融合结果格式化: fills a plug-in's data template with the values of one fusion result.
    /// Placeholders: {code} {weight} {volume} {length} {width} {height} {timestamp} {time1} {time2}
    /// {guid} {carid} {overimage}, and {code1}…{codeN} for the single codes.
    /// </summary>
    public class FusionDataFormat
    {
        private Func<string, string> _funcImage;

        /// <summary>
        /// 图片数据获取: turns the overview image path into the text {overimage} stands for.
        /// </summary>
        public void SetImageDataFunc(Func<string, string> func)
        {
            _funcImage = func;
        }

        /// <summary>
        /// code is the joined code text. middleDelimiter splits it into {code1}…{codeN}; a numbered
        /// code that was not read gives customNoread. A non-empty codeTemplate, filled with the same
        /// values, is what {code} stands for in the data template.
        /// </summary>
        public string FormatData(ProtocolStruct.FusionResult fusionResult, string code, string dataTemplate, string middleDelimiter, string codeTemplate, string customNoread)
        {
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                string[] codes = string.IsNullOrEmpty(middleDelimiter) ? new string[] { code } : code.Split(new string[] { FormatBinary(middleDelimiter) }, StringSplitOptions.None);
                for (int i = 0; i < codes.Length; i++)
                {
                    values["{code" + (i + 1) + "}"] = codes[i];
                }
                if (!string.IsNullOrEmpty(codeTemplate))
                {
                    code = Replace(codeTemplate, values, customNoread);
                }
                values["{code}"] = code;
                values["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
                values["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
                values["{length}"] = fusionResult.VolumeInfo.Length.ToString();
                values["{width}"] = fusionResult.VolumeInfo.Width.ToString();
                values["{height}"] = fusionResult.VolumeInfo.Height.ToString();
                TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                values["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();
                values["{time1}"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                values["{time2}"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                values["{guid}"] = fusionResult.FusionResultIndex;
                values["{carid}"] = fusionResult.CarCode;
                if (_funcImage != null && dataTemplate.Contains("{overimage}"))
                {
                    values["{overimage}"] = _funcImage(fusionResult.OverImageInfo.OverImg);
                }
                return Replace(dataTemplate, values, customNoread);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(e);
                return "";
            }
        }

        /// <summary>
        /// Each placeholder is replaced once, left to right, so a value holding a placeholder stays as it is.
        /// </summary>
        private static string Replace(string template, Dictionary<string, string> values, string customNoread)
        {
            return Regex.Replace(template, @"\{[A-Za-z]+[0-9]*\}", m =>
            {
                string value;
                if (values.TryGetValue(m.Value, out value))
                {
                    return value ?? "";
                }
                return Regex.IsMatch(m.Value, @"^\{code[0-9]+\}$") ? customNoread ?? "" : m.Value;
            });
        }

        /// <summary>
        /// Turns tokens such as "{0x0D}" into the character with that hex code. Matching ignores case.
        /// </summary>
        public string FormatBinary(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data ?? "";
            }
            return Regex.Replace(data, "{0x([0-9a-f]{2})}", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString(), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Like FormatBinary, but each "{0xHH}" token becomes the byte 0xHH and the text between
        /// tokens is encoded in the system code page.
        /// </summary>
        public byte[] FormatBinary2Byte(string data)
        {
            List<byte> bytes = new List<byte>();
            int last = 0;
            foreach (Match m in Regex.Matches(data ?? "", "{0x([0-9a-f]{2})}", RegexOptions.IgnoreCase))
            {
                bytes.AddRange(Encoding.Default.GetBytes(data.Substring(last, m.Index - last)));
                bytes.Add(Convert.ToByte(m.Groups[1].Value, 16));
                last = m.Index + m.Length;
            }
            bytes.AddRange(Encoding.Default.GetBytes((data ?? "").Substring(last)));
            return bytes.ToArray();
        }

        /// <summary>
        /// Writes the key tokens in the form the key simulator takes, e.g. "{enter}" as "{Enter}".
        /// </summary>
        public string FormatKey(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return "";
            }
            string[] keys = { "{Enter}", "{Space}", "{Shift}", "{Tab}", "{Alt}" };
            foreach (string key in keys)
            {
                data = Regex.Replace(data, Regex.Escape(key), key, RegexOptions.IgnoreCase);
            }
            return data;
        }
    }
}
