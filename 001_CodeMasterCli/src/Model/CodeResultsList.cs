/*
 * Data types for barcode read results. Each CodeResult carries a value, a status string, an angle
 * and a position. CodeResultsList groups a set of results with image fields and camera identity,
 * and CodeResultsStruct holds several such lists. The three builders of code lists and strings
 * count an entry only when its status is exactly "OK" and its value is non-empty. Status can be
 * rewritten in place by value. Every method logs exceptions instead of throwing and returns what
 * it has gathered or an empty default.
 */
using System;
using System.Collections.Generic;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model
{
    /// <summary>
    /// 条码结果坐标点
    /// </summary>
    public class CodePositionStruct
    {
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;
        public int X3;
        public int Y3;
        public int X4;
        public int Y4;
    }

    /// <summary>
    /// 条码结果
    /// </summary>
    public class CodeResult
    {
        /// <summary>
        /// 条码值
        /// </summary>
        public string CodeValue = "";

        /// <summary>
        /// 区分条码类别
        /// </summary>
        public string CodeStatus = "";

        public int Angle;
        /// <summary>
        /// Left null by default, unlike CodeValue and CodeStatus, which start as empty strings.
        /// </summary>
        public CodePositionStruct CodePosition;
    }

    /// <summary>
    /// 条码结果集
    /// </summary>
    public class CodeResultsList
    {
        /// <summary>
        /// Not initialized, so a fresh instance has a null list; GetCodeList treats null as having
        /// no codes.
        /// </summary>
        public IList<CodeResult> CodeResult;

        /// <summary>
        /// 条码返回图片类型
        /// </summary>
        public int ImgType = 0;

        /// <summary>
        /// Image fields default to empty strings and zero sizes; this class does not read or check
        /// ImgType or OverImgType.
        /// </summary>
        public string CodeImg = "";
        public int ImgHeight;
        public int ImgWidth;

        public string CutoutImg = "";
        public int OverImgType = 0;

        public string OverImg = "";
        public int OverImgHeight;
        public int OverImgWidth;

        /// <summary>
        /// 节点相机序列号信息
        /// </summary>
        public string SerialNumber = "";

        /// <summary>
        /// 相机名称
        /// </summary>
        public string CameraName = "";

        /// <summary>
        /// Returns a new list in input order and keeps duplicates. A status of "ok" or "OK " does
        /// not match, because the comparison is exact. A null element throws; the exception is
        /// logged and the values collected before it are returned.
        /// </summary>
        public IList<string> GetCodeList()
        {
            List<string> lb = new List<string>();
            try
            {
                if (CodeResult != null)
                {
                    string codeValue;
                    foreach (CodeResult value in CodeResult)
                    {
                        codeValue = value.CodeValue;
                        if ("OK" == value.CodeStatus && !string.IsNullOrEmpty(codeValue))
                        {
                            lb.Add(codeValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return lb;
        }
    }

    /// <summary>
    /// 条码结果集
    /// </summary>
    public class CodeResultsStruct
    {
        /// <summary>
        /// Starts as an empty list. GetAllCodeList and GetAllCodeString tolerate it being set to
        /// null; the two status methods do not.
        /// </summary>
        public IList<CodeResultsList> CodeResults = new List<CodeResultsList>();

        /// <summary>
        /// Flattens all lists in order and skips any list whose CodeResult is null. Example: lists
        /// [A with "OK", B with another status] and [C with "OK"] give [A, C].
        /// </summary>
        public IList<string> GetAllCodeList()
        {
            List<string> lb = new List<string>();
            try
            {
                if (CodeResults != null)
                {
                    string codeValue;
                    foreach (CodeResultsList codeResultsList in CodeResults)
                    {
                        if (codeResultsList.CodeResult != null)
                        {
                            foreach (CodeResult value in codeResultsList.CodeResult)
                            {
                                codeValue = value.CodeValue;
                                if ("OK" == value.CodeStatus && !string.IsNullOrEmpty(codeValue))
                                {
                                    lb.Add(codeValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return lb;
        }

        /// <summary>
        /// Builds the same filtered sequence as GetAllCodeList, joined by strSplit. A null or empty
        /// separator falls back to CRLF, so the trailing removal below always has a real separator
        /// to search for.
        /// </summary>
        public string GetAllCodeString(string strSplit = "\r\n")
        {
            string strCodeResult = "";
            try
            {
                if (string.IsNullOrEmpty(strSplit))
                {
                    strSplit = "\r\n";
                }

                if (CodeResults != null)
                {
                    string codeValue;
                    foreach (CodeResultsList codeResultsList in CodeResults)
                    {
                        if (codeResultsList.CodeResult != null)
                        {
                            foreach (CodeResult value in codeResultsList.CodeResult)
                            {
                                codeValue = value.CodeValue;
                                if (!string.IsNullOrEmpty(codeValue) && ("OK" == value.CodeStatus))
                                {
                                    // Each value is followed by the separator, so a non-empty
                                    // result always ends with one.
                                    strCodeResult += codeValue;
                                    strCodeResult += strSplit;
                                }
                            }
                        }
                    }
                }

                if (strCodeResult.Length > 0)
                {
                    // The last separator found is the trailing one just appended. Example: A and B
                    // with "," build "A,B,"; LastIndexOf gives 3, and Remove(3) leaves "A,B".
                    strCodeResult = strCodeResult.Remove(strCodeResult.LastIndexOf(strSplit));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return strCodeResult;
        }

        /// <summary>
        /// Updates every entry whose value equals strCodeValue exactly, so duplicates all change. A
        /// null inner list or entry value throws; the exception is logged and updates already made
        /// stay.
        /// </summary>
        public void SetCodeValueStatus(string strCodeValue, string strStatus)
        {
            try
            {
                foreach (CodeResultsList codeResultsList in CodeResults)
                {
                    foreach (CodeResult codeResult in codeResultsList.CodeResult)
                    {
                        if (codeResult.CodeValue.Equals(strCodeValue))
                        {
                            codeResult.CodeStatus = strStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Returns the status of the first match in list order. It returns "" when nothing matches
        /// or an exception occurs, so an empty result does not tell a missing value from an empty
        /// status.
        /// </summary>
        public string GetCodeValueStatus(string strCodeValue)
        {
            try
            {
                foreach (CodeResultsList codeResultsList in CodeResults)
                {
                    foreach (CodeResult codeResult in codeResultsList.CodeResult)
                    {
                        if (codeResult.CodeValue.Equals(strCodeValue))
                        {
                            return codeResult.CodeStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return "";
        }
    }
}
