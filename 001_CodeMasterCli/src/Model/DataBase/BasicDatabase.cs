/*
 * Defines the record model and query helpers for stored package measurements. PacketData holds one
 * record as strings: its weight, length, width, height and volume setters scale incoming numbers
 * by rates from the shared common config and store the result as text, and the getters reformat
 * what was stored. Setting uploadStatus or fusionState also fills the matching display text.
 * QueryCondition turns its filter fields into a WHERE clause, using the table and column names
 * from TablePackage.
 */
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace CodeMasterCli.Model.DataBase
{
    public class PacketData
    {
        public string other { get; set; }

        public string id { get; set; }
        public long time { get; set; }
        public string showTime { get; set; }
        public string code { get; set; }

        /// <summary>
        /// The setter stores the value already scaled by WeightRate, and the getter only re-parses
        /// and re-prints it, so reading back never applies the rate a second time.
        /// </summary>
        private string _weight;
        public string weight
        {
            get
            {
                try
                {
                    double weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
                    double dm = Convert.ToDouble(_weight);
                    _weight = dm.ToString();
                }
                catch (Exception)
                {
                    _weight = "0.0";
                }
                return _weight;
            }
            set
            {
                double weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
                // Unlike the getter this has no catch, so non-numeric input throws to the caller;
                // value 12.5 with a WeightRate of 2 stores 25.
                double dm = Convert.ToDouble(value);
                //兼容旧库直接以cm计数情况
                _weight = (dm * weightRate).ToString();
            }
        }

        private string _length;
        public string length
        {
            get
            {
                try
                {
                    double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    double dm = Convert.ToDouble(_length);
                    _length = dm.ToString();
                }
                catch (Exception)
                {
                    _length = "0.0";
                }
                return _length;
            }
            set
            {
                double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                // Same pattern as weight but with VolRate: value 30 with a VolRate of 0.5 stores
                // 15. Width and height below repeat it unchanged.
                double dm = Convert.ToDouble(value);
                //兼容旧库直接以cm计数情况
                _length = (dm * volRate).ToString();
            }
        }

        private string _width;
        public string width
        {
            get
            {
                try
                {
                    double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    double dm = Convert.ToDouble(_width);
                    _width = dm.ToString();
                }
                catch (Exception)
                {
                    _width = "0.0";
                }
                return _width;
            }
            set
            {
                double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                double dm = Convert.ToDouble(value);
                //兼容旧库直接以cm计数情况
                _width = (dm * volRate).ToString();
            }
        }

        private string _height;
        public string height
        {
            get
            {
                try
                {
                    double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    double dm = Convert.ToDouble(_height);
                    _height = dm.ToString();
                }
                catch (Exception)
                {
                    _height = "0.0";
                }
                return _height;
            }
            set
            {
                double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                double dm = Convert.ToDouble(value);
                //兼容旧库直接以cm计数情况
                _height = (dm * volRate).ToString();
            }
        }

        private string _volume;
        public string volume
        {
            get
            {
                try
                {
                    double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                    double dm = Convert.ToDouble(_volume);
                    // A rate of 1 means the setter stored a truncated integer, so the value is
                    // truncated again. Otherwise it is printed to three decimals and its trailing
                    // zeros are trimmed, so 1.5 gives 1.500 and then 1.5.
                    if (volRate == 1)
                    {
                        //系统单位为cm则标准化展示
                        _volume = ((int)dm).ToString();
                    }
                    else
                    {
                        _volume = dm.ToString("#0.000").TrimEnd(new char[] { '0' });
                    }

                    //不足三位小数保持不变
                    if (_volume.Split(new char[]{'.'}).Length > 1)
                    {
                        // Trimming can leave a bare point: 2 gives 2.000, then 2., whose part
                        // after the point is empty, so the point is cut to leave 2; 0 ends as 0
                        // the same way. Integer results from the rate-1 branch contain no point
                        // and skip this step.
                        if (string.IsNullOrEmpty(_volume.Split(new char[] { '.' })[1]))
                        {
                            _volume = _volume.Substring(0, _volume.Length - 1);
                        }
                    }
                }
                catch (Exception)
                {
                    _volume = "0.0";
                }
                return _volume;
            }
            set
            {
                double volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
                // Volume is scaled by the cube of VolRate: 1000000 with VolRate 0.01 gives about
                // 1, printed 1.000 and trimmed to 1. With VolRate 1 the input is only truncated,
                // so 12.7 stores 12. Non-numeric input throws here, as in the other setters.
                double dm = Convert.ToDouble(value);
                if (volRate == 1)
                {
                    //系统单位为cm则标准化展示
                    _volume =  ((int)dm).ToString();
                }
                else
                {
                    //兼容旧库直接以cm计数情况
                    _volume = (dm * volRate * volRate * volRate).ToString("#0.000").TrimEnd(new char[] { '0' });
                }

                //不足三位小数保持不变
                if (_volume.Split(new char[] { '.' }).Length > 1)
                {
                    if (string.IsNullOrEmpty(_volume.Split(new char[] { '.' })[1]))
                    {
                        _volume = _volume.Substring(0, _volume.Length - 1);
                    }
                }
            }
        }

        public int sortPort { get; set; }
        public string sourtStatus { get; set; }

        private int _uploadStatus;
        public int uploadStatus
        {
            get
            {
                return _uploadStatus;
            }
            set
            {
                _uploadStatus = value;
                // Codes 0, 1 and 2 each select a localized resource string; any other value leaves
                // uploadStatusShow unchanged, which is null if it was never set.
                switch (value)
                {
                    case 0:
                        {
                            uploadStatusShow = SingleInstance<ResourcesManger.LanguageResources>.GetInstance().GetResourceStr("historyPageUnupload");
                            break;
                        }
                    case 1:
                        {
                            uploadStatusShow = SingleInstance<ResourcesManger.LanguageResources>.GetInstance().GetResourceStr("historyPageUnuploadFailed");
                            break;
                        }
                    case 2:
                        {
                            uploadStatusShow = SingleInstance<ResourcesManger.LanguageResources>.GetInstance().GetResourceStr("historyPageUpload");
                            break;
                        }
                }
            }
        }
        public string uploadStatusShow { get; set; }
        public string uploadDescription { get; set; }

        public string rawPath { get; set; }
        public string rawDescription { get; set; }

        public string cutPath { get; set; }
        public string cutDescription { get; set; }

        public string overPath { get; set; }
        public string overDescription { get; set; }

        public string guid { get; set; }

        private string _funsionState;
        public string fusionState
        {
            get
            {
                return _funsionState;
            }
            set
            {
                _funsionState = value;
                // Every assignment recomputes fusionStateShow, so the display text always follows
                // the last raw state stored.
                fusionStateShow = CommonFunctionUtils.TranslateString(value);
            }
        }
        public string fusionStateShow { get; set; }
    }

    public class QueryResult
    {
        public int Count;
        public IList<PacketData> Packages;
    }

    public class QueryCondition
    {
        public long StartTime;
        public long EndTime;
        public string Code;
        public string Uploadstatus;
        public string MinWeight;
        public string MaxWeight;
        public string MinLength;
        public string MaxLength;
        /// <summary>
        /// Both time bounds return to 0 and ConvertToWhereSql still emits them, so a cleared
        /// condition matches only rows whose time is 0 until a range is set.
        /// </summary>
        public void Clear()
        {
            StartTime = 0;
            EndTime = 0;
            Code = "";
            Uploadstatus = "";
            MinWeight = "";
            MaxWeight = "";
            MinLength = "";
            MaxLength = "";
        }
        public string ConvertToWhereSql()
        {
            // The two time bounds always start the list. Each other filter is added only when it
            // is non-empty and, for numeric fields, parseable. StartTime 100, EndTime 200, Code AB
            // and MinWeight 1.5 give: where time>=100 and time<=200 and code LIKE "%AB%" escape
            // "/" and weight>=1.5.
            List<string> fieldList = new List<string> 
            { 
                string.Format("{0}>={1}", TablePackage.FIELD_TIME, StartTime), 
                string.Format("{0}<={1}",TablePackage.FIELD_TIME, EndTime),
                //模糊查询
            };

            if (!string.IsNullOrEmpty(Code))
            {
                // Doubling embedded double quotes keeps the code inside its quoted literal, so a"b
                // becomes "%a""b%".
                fieldList.Add(string.Format("{0} LIKE \"%{1}%\" escape \"/\"", TablePackage.FIELD_CODE, Code.Replace("\"", "\"\"")));
            }

            // Text that passes the check is inserted exactly as typed; text that fails is dropped
            // silently and the rest of the query still runs.
            if (!string.IsNullOrEmpty(MinWeight) && IsNumeric(MinWeight))
            {
                fieldList.Add(string.Format("{0}>={1}", TablePackage.FIELD_WEIGHT, MinWeight));
            }
            if (!string.IsNullOrEmpty(MaxWeight) && IsNumeric(MaxWeight))
            {
                fieldList.Add(string.Format("{0}<={1}", TablePackage.FIELD_WEIGHT, MaxWeight));
            }
            if (!string.IsNullOrEmpty(MinLength) && IsNumeric(MinLength))
            {
                fieldList.Add(string.Format("{0}>={1}", TablePackage.FIELD_LENGTH, MinLength));
            }
            if (!string.IsNullOrEmpty(MaxLength) && IsNumeric(MaxLength))
            {
                fieldList.Add(string.Format("{0}<={1}", TablePackage.FIELD_LENGTH, MaxLength));
            }
            if (!string.IsNullOrEmpty(Uploadstatus) && IsNumeric(Uploadstatus))
            {
                fieldList.Add(string.Format("{0}={1}",TablePackage.FIELD_UPLOADSTATUS,Uploadstatus));
            }

            string str = string.Join(" and ", fieldList);

            return string.IsNullOrEmpty(str) ? "" : string.Format("where {0}", str);
        }

        /// <summary>
        /// NumberStyles.Float with the invariant culture accepts a sign, a '.' decimal point, an
        /// exponent and surrounding whitespace but no thousands separators, so 1e3 passes and 1,000
        /// does not.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }

    /// <summary>
    /// Table and column names used by the SQL that QueryCondition builds.
    /// </summary>
    public class TablePackage
    {
        public const string TABLE_PACKAGE = "package";
        public const string FIELD_ID = "id";
        public const string FIELD_TIME = "time";
        public const string FIELD_CODE = "code";
        public const string FIELD_WEIGHT = "weight";
        public const string FIELD_LENGTH = "length";
        public const string FIELD_WIDTH = "width";
        public const string FIELD_HEIGHT = "height";
        public const string FIELD_VOLUME = "volume";
        public const string FIELD_SORT = "sortport";
        public const string FIELD_UPLOADSTATUS = "uploadstatus";
        public const string FIELD_RAWPATH = "rawpath";
        public const string FIELD_CUTPATH = "cutpath";
        public const string FIELD_OVERPATH = "overpath";
        public const string FIELD_GUID = "guid";
        public const string FIELD_FUSIONSTATE = "fusionstate";
        public const string FIELD_OTHER = "other";
    }
}
