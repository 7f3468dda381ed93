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
            _keyList["{enter}"] = "{Enter}";
            _keyList["{space}"] = "{Space}";
            _keyList["{shift}"] = "{Shift}";
            _keyList["{tab}"] = "{Tab}";
            _keyList["{alt}"] = "{Alt}";
        }

        public string FormatDataToJson(string code, float weight)
        {
            try
            {
                Dictionary<string, string> dataLists = new Dictionary<string, string>();

                dataLists["code"] = code;
                // The weight is stored as text, so the JSON holds a string, for example
                // {"code":"A1","weight":"1.5"}, formatted with the current culture.
                dataLists["weight"] = weight.ToString();

                string str = JsonConvert.SerializeObject(dataLists, new JsonSerializerSettings()
                {
                    StringEscapeHandling = StringEscapeHandling.Default
                });

                return str;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);

                return "";
            }
        }

        /// <summary>
        /// Replaces lowercase key tokens with their capitalised form, e.g. "{enter}" becomes
        /// "{Enter}"; matching is case-sensitive, so "{ENTER}" is left as it is.
        /// </summary>
        public string FormatKey(string data)
        {
            try
            {
                foreach (var item in _keyList)
                {
                    data = data.Replace(item.Key, item.Value);
                }

                return data;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);

                // A null input throws inside Replace and ends here, so the caller gets an empty
                // string.
                return "";
            }
        }

        private string FormatDateTime(DateTime dt, string separate)
        {
            // Pads every field except the year to two digits; with separate "-" this gives e.g.
            // "2024-03-07 09:05:01".
            string time = string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", dt.Year, dt.Month.ToString().PadLeft(2, '0'),
                dt.Day.ToString().PadLeft(2, '0'),
                dt.Hour.ToString().PadLeft(2, '0'),
                dt.Minute.ToString().PadLeft(2, '0'),
                dt.Second.ToString().PadLeft(2, '0'),
                separate);

            return time;
        }


        private Dictionary<string, string> _keyList = new Dictionary<string, string>();
    }
}
