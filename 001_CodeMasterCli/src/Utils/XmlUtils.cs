/*
 * Reads and writes parameter values kept as attributes (by default "value") on child elements of a
 * given XML node. Writing goes through GetNode, which creates a missing child element first. Each
 * reader logs exceptions and returns a fallback instead of throwing.
 */
using System;
using System.Xml;

namespace CodeMasterCli.Utils
{
    public class XmlUtils
    {
        /// <summary>
        /// If a matching element already has the attribute, SetAttribute overwrites it.
        /// </summary>
        public static void WritePara(XmlDocument xmlDoc, XmlNode rootNode, string nodeName, string value, string attrName = "value")
        {
            XmlElement xe = GetNode(xmlDoc, rootNode, nodeName);
            if (xe != null)
            {
                xe.SetAttribute(attrName, value);
            }
        }
        public static XmlElement GetNode(XmlDocument xmlDoc, XmlNode rootNode, string nodeName)
        {
            // The node name is evaluated as an XPath expression relative to rootNode, and the
            // first match is used.
            XmlNode node = rootNode.SelectSingleNode(nodeName);
            if (null == node)
            {
                // The element is created with no namespace and appended as the last child of
                // rootNode.
                node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, null);
                rootNode.AppendChild(node);
            }
            // The "as" cast yields null when the match is not an element, such as an attribute
            // node, which is why WritePara checks for null.
            return node as XmlElement;
        }
        public static string ReadParaStr(XmlNode root, string nodeName, string elementName = "value")
        {
            try
            {
                XmlNode node = root.SelectSingleNode(nodeName);
                if (null == node || null == node.Attributes)
                {
                    return "";
                }
                XmlNode paraNode = node.Attributes.GetNamedItem(elementName);
                if (paraNode == null || paraNode.InnerText == null)
                {
                    return "";
                }
                return paraNode.InnerText;
            }
            catch (Exception ex)
            {
                // Errors such as an invalid XPath expression are logged and end in an empty
                // string, the same result as a missing value.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return "";
            }
        }
        public static int ReadParaInt(XmlNode root, string nodeName, string elementName = "value")
        {
            int intPara = 0;
            try
            {
                XmlNode node = root.SelectSingleNode(nodeName);
                if (null == node || null == node.Attributes)
                {
                    // A missing element or attribute gives -1. Text that will not parse gives 0,
                    // because TryParse sets its output to 0 on failure, so "abc" reads as 0.
                    return -1;
                }
                XmlNode paraNode = node.Attributes.GetNamedItem(elementName);
                if (paraNode == null || paraNode.InnerText == null)
                {
                    return -1;
                }
                string paraStr = paraNode.InnerText;
                int.TryParse(paraStr, out intPara);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return intPara;
        }
        public static bool ReadParaBool(XmlNode root, string nodeName, string elementName = "value")
        {
            try
            {
                XmlNode node = root.SelectSingleNode(nodeName);
                if (null == node || null == node.Attributes)
                {
                    return false;
                }
                XmlNode paraNode = node.Attributes.GetNamedItem(elementName);
                if (paraNode == null || paraNode.InnerText == null)
                {
                    return false;
                }
                string paraStr = paraNode.InnerText;
                // "1" or "true" in any letter case gives true. Anything else, for example "yes",
                // gives false.
                return paraStr.Equals("1") || paraStr.ToLower().Equals("true");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }
    }
}
