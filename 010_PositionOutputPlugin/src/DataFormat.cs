/*
 * Turns scan results into output text: it builds a JSON object from a code and a weight, and
 * rewrites lowercase key tokens into the capitalized form. The token map is filled once in the
 * constructor and used by every `FormatKey` call. Both public methods log any exception and return
 * an empty string.
 */
using IPluginProtocol;
using PriteNex.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PositionOutputPlugin
{
    class DataFormat
    {
        public DataFormat()
        {
            _keyMap["{enter}"] = "{Enter}";
            _keyMap["{space}"] = "{Space}";
            _keyMap["{shift}"] = "{Shift}";
            _keyMap["{tab}"] = "{Tab}";
            _keyMap["{alt}"] = "{Alt}";
        }

        public string FormatDataToJson(string code, float weight)
        {
            try
            {
                Dictionary<string, string> dataFields = new Dictionary<string, string>();

                dataFields["code"] = code;
                // `float.ToString()` follows the current culture, so 1.5 may become "1.5" or
                // "1,5". The weight is always stored as a JSON string, e.g.
                // {"code":"A1","weight":"1.5"}.
                dataFields["weight"] = weight.ToString();

                return JsonConvert.SerializeObject(dataFields, new JsonSerializerSettings()
                {
                    StringEscapeHandling = StringEscapeHandling.Default
                });
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);

                return "";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "ab{enter}" becomes "ab{Enter}", while "{ENTER}"
        /// is left unchanged. No replacement produces another key, so the order of replacement does
        /// not change the result.
        /// </summary>
        public string FormatKey(string data)
        {
            try
            {
                foreach (var item in _keyMap)
                {
                    data = data.Replace(item.Key, item.Value);
                }

                return data;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);

                return "";
            }
        }

        private string FormatDateTime(DateTime dt, string separate)
        {
            // Index 6 is the separator between date parts. For example, 2024-03-05 07:08:09 with
            // "-" gives "2024-03-05 07:08:09".
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", dt.Year, dt.Month.ToString().PadLeft(2, '0'),
                dt.Day.ToString().PadLeft(2, '0'),
                dt.Hour.ToString().PadLeft(2, '0'),
                dt.Minute.ToString().PadLeft(2, '0'),
                dt.Second.ToString().PadLeft(2, '0'),
                separate);
        }


        private Dictionary<string, string> _keyMap = new Dictionary<string, string>();
    }
}
