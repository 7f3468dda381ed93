/*
 * Finds a child of an XML node by XPath name and, when none exists, creates and appends an empty
 * element with that name.
 */
using System.Xml;

namespace IPluginProtocol
{
    public static class CommonUtils
    {
        ///获取配置文件节点
        public static XmlNode GetOrCreateNode(XmlDocument doc, XmlNode root, string childName)
        {
            XmlNode node = root.SelectSingleNode(childName);
            if (node == null)
            {
                node = doc.CreateElement(childName);
                root.AppendChild(node);
            }
            return node;
        }
    }
}
