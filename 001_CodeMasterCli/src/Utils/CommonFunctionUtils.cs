/*
 * Static helpers shared across the app. They format and convert times, decode native UTF-8
 * buffers, translate comma lists through LanguageResources, read and write values in an XML
 * configuration tree, and reset the working directory. Most helpers log failures and fall back to
 * a default or the input. ReadParaDouble, ReadParaInt, WritePara and GetOrCreateNode let
 * exceptions through.
 */
using System;
using System.Windows;
using System.Xml;
using HIK.Toolkit.WPF.CustomControls;
using CodeMasterCli.Model.ResourcesManger;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace CodeMasterCli.Utils
{
    public static class CommonFunctionUtils
    {
		/// <summary>
		/// The year is not padded. Month, day and time parts are padded to two digits. With
		/// separate "/", month 3 and day 5 appear as "03/05", followed by a space and "HH:mm:ss".
		/// </summary>
		public static string FormatDateTime(DateTime dt, string separate)
		{
			return String.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}", dt.Year, dt.Month.ToString().PadLeft(2, '0'), dt.Day.ToString().PadLeft(2, '0'),
						dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'), separate);
		}

		/// <summary>
		/// Dt1970 and DateTime.Now are both local times, so their difference is the number of
		/// seconds since the Unix epoch. Convert.ToInt64 rounds the fraction to the nearest whole
		/// second.
		/// </summary>
		public static long GetTimeStamp()
		{
			return Convert.ToInt64((DateTime.Now - Dt1970).TotalSeconds);
		}

		public static String ConvertIntToDateTime(Int64 time)
		{
			try
			{
				// time is in milliseconds, and one millisecond is 10000 ticks. For example, 1500
				// becomes 1.5 s after the epoch in UTC, shown in local time with ".500". If the
				// value is out of range, the error is logged and the raw number is returned as
				// text.
				Int64 tick = new DateTime(1970, 1, 1).Ticks + time * 10000;
				DateTime dt = new DateTime(tick, DateTimeKind.Utc).ToLocalTime();
				return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
			}
			return time.ToString();
		}

		/// <summary>
		/// Copies exactly len bytes from native memory and decodes them as UTF-8. A zero pointer
		/// gives "". len must not be larger than the native buffer.
		/// </summary>
		public static String ConvertPtrToStr(this IntPtr ptr, int len)
		{
			if (ptr == IntPtr.Zero)
			{
				return "";
			}
			byte[] bytes = new byte[len];
			Marshal.Copy(ptr, bytes, 0, len);
			string str = Encoding.UTF8.GetString(bytes);
			if (!String.IsNullOrEmpty(str) && str.Length > len)
				str = str.Substring(0, len);

			return str;
		}

		/// <summary>
		/// Translates each comma-separated key and joins the results with commas, skipping empty
		/// entries. For example, "a,,b" becomes translation(a) + "," + translation(b). Null or
		/// empty input, or any exception, returns the input unchanged.
		/// </summary>
		public static string TranslateString(String str)
		{
			try
			{
				if (!string.IsNullOrEmpty(str))
				{
					string strRes = "";
					foreach (string value in str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						strRes += string.Format("{0},", SingleInstance<LanguageResources>.GetInstance().GetResourceStr(value));
					}
					return strRes.Trim(new char[] { ',' });
				}
			}
			catch (Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
			}
			return str;
		}

        ///读取bool型配置文件信息
        public static bool ReadParaBool(this XmlNode root, String childName, bool defaultValue)
        {
            try
            {
                XmlNode node = root.SelectSingleNode(childName);
                if (node == null || node.InnerText == null)
                {
                    return defaultValue;
                }
                // Only the exact text "1" reads as true. "true", "0" or an empty element all give
                // false. Only a missing node gives defaultValue.
                return node.InnerText.Equals("1");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return defaultValue;
            }
        }

        //读取字符串型配置文件信息
        public static String ReadParaStr(XmlNode root, String childName, String defaultValue)
        {
            try
            {
                XmlNode node = root.SelectSingleNode(childName);
                // An element that exists but is empty returns "", not defaultValue.
                return node == null ? defaultValue : node.InnerText;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return defaultValue;
            }
        }

        //读取double型配置文件信息
        public static double ReadParaDouble(XmlNode root, String childName, double defaultValue)
        {
            // Unlike the bool and string readers, this one has no try/catch. A null root or an
            // invalid XPath in childName throws to the caller.
            XmlNode node = root.SelectSingleNode(childName);
            if (node == null)
            {
                return defaultValue;
            }
            String nodeValue = node.InnerText;
            double result;
            // TryParse uses the current culture. In a culture with a comma as decimal separator,
            // "1.5" fails, and the default is returned after a debug log.
            if (!double.TryParse(nodeValue, out result))
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[nodeName={0},nodeValue={1}]", childName, nodeValue);
                return defaultValue;
            }
            return result;
        }

        //读取Int型配置文件信息
        public static int ReadParaInt(this XmlNode root, String childName, int defaultValue)
        {
            XmlNode node = root.SelectSingleNode(childName);
            if (node == null)
            {
                return defaultValue;
            }
            String nodeValue = node.InnerText;
            int result;
            if (!Int32.TryParse(nodeValue, out result))
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[nodeName={0},nodeValue={1}]", childName, nodeValue);
                return defaultValue;
            }
            return result;
        }

        //修改配置文件信息
        public static void WritePara(XmlDocument doc, XmlNode root, String nodeName, String value)
        {
            XmlNode node = GetOrCreateNode(doc, root, nodeName);
            if (node != null)
            {
                node.InnerText = value;
            }
        }

        ///获取配置文件节点
        public static XmlNode GetOrCreateNode(this XmlDocument doc, XmlNode root, String childName)
        {
            // childName is used both as an XPath and as a new element name. It must be a plain
            // element name, because a path such as "a/b" can be looked up but CreateElement
            // rejects it.
            XmlNode node = root.SelectSingleNode(childName);
            if (node == null)
            {
                node = doc.CreateElement(childName);
                root.AppendChild(node);
            }
            return node;
        }

        //为节点增加属性
        public static void SetAttribute(XmlNode node, String attributeName, String value)
        {
            try
            {
                // Attributes is null for non-element nodes, and then nothing is set.
                if (node.Attributes == null)
                {
                    return;
                }
                XmlNode attribute = node.Attributes.GetNamedItem(attributeName);
                if (attribute == null)
                {
                    XmlDocument doc = node.OwnerDocument;
                    attribute = doc.CreateAttribute(attributeName);
                    node.Attributes.SetNamedItem(attribute);
                }
                attribute.Value = value;
            }
            catch (Exception ex)
            {
                String strMessage = ex.Message;
            }
        }

        //根据环境变量，初始化当前目录
        public static void ResetEnvironment()
        {
            try
            {
                // BaseDirectory ends with a separator, so GetParent gives the base directory
                // itself. The working directory then becomes two levels above it; for example
                // "R\a\b\" gives "R".
                DirectoryInfo rootPath = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory);
                Environment.CurrentDirectory = rootPath.Parent.Parent.FullName;
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Environment:{0}", Environment.CurrentDirectory);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// new DateTime(1970,…) has Unspecified kind, and ToLocalTime treats it as UTC. This field
        /// is therefore the Unix epoch in local time, which GetTimeStamp depends on.
        /// </summary>
        public static DateTime Dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
    }
}
