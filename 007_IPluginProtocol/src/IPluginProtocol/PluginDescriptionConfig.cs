/*
 * Loads a plugin's description XML and keeps a handle to each expected element under a
 * PluginDescription root: serial number, type, names and descriptions in several languages, and
 * version. LoadPluginDesConfig must run before the node fields are read, since until then they are
 * null. It returns 0 on success and -1 when any step throws, after logging the exception.
 */
using System;
using System.Xml.Serialization;
using ProtocolStruct;
using PriteNex.Common;

namespace IPluginProtocol
{
    /// <summary>
    /// 插件描述
    /// </summary>
    public class PluginDescriptionConfig
    {
        public string m_strPluginName;

        /// <summary>
        /// Root element of the loaded document; every other node field is looked up beneath it.
        /// </summary>
        public System.Xml.XmlNode m_xnConfigRoot;

        public System.Xml.XmlNode m_xnConfigSerialNum;
        public System.Xml.XmlNode m_xnConfigPluginType;
        public System.Xml.XmlNode m_xnConfigNameCh;
        public System.Xml.XmlNode m_xnConfigNameEn;
        public System.Xml.XmlNode m_xnConfigNameCorean;
        public System.Xml.XmlNode m_xnConfigNameTraditional;
        public System.Xml.XmlNode m_xnConfigNameVietnam;
        public System.Xml.XmlNode m_xnConfigDescriptionCh;
        public System.Xml.XmlNode m_xnConfigDescriptionEn;
        public System.Xml.XmlNode m_xnConfigDescriptionCorean;
        public System.Xml.XmlNode m_xnConfigDescriptionTraditional;
        public System.Xml.XmlNode m_xnConfigDescriptionVietnam;
        public System.Xml.XmlNode m_xnConfigVersion;

        /// <summary>
        /// One document per instance, created with the object; a second LoadPluginDesConfig call
        /// loads into this same XmlDocument, replacing its content, and the node fields are
        /// reassigned from the new content.
        /// </summary>
        public System.Xml.XmlDocument m_xmlDoc = new System.Xml.XmlDocument();

        public int LoadPluginDesConfig(string strModuleName, string strPath)
        {
            int iRet = 0;
            try
            {
                // The module name is stored before loading, so it is kept even when the load later
                // fails.
                m_strPluginName = strModuleName;

                // A null XmlResolver stops the document from fetching external resources, such as
                // DTDs or external entities, while it loads.
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(strPath);

                // The root is looked up directly under the document, and each field below is
                // looked up under this root, so the root must be assigned first.
                m_xnConfigRoot = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xmlDoc, "PluginDescription");

                m_xnConfigSerialNum = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "SerialNum");
                m_xnConfigPluginType = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "PluginType");
                m_xnConfigNameCh = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "NameCh");
                m_xnConfigNameEn = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "NameEn");
                m_xnConfigNameCorean = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "NameCorean");
                m_xnConfigNameTraditional = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "NameTraditional");
                m_xnConfigNameVietnam = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "NameVietnam");
                m_xnConfigDescriptionCh = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "DescriptionCh");
                m_xnConfigDescriptionEn = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "DescriptionEn");
                m_xnConfigDescriptionCorean = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "DescriptionCorean");
                m_xnConfigDescriptionTraditional = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "DescriptionTraditional");
                m_xnConfigDescriptionVietnam = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "DescriptionVietnam");
                m_xnConfigVersion = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfigRoot, "PluginVersion");
            }
            catch (Exception ex)
            {
                // Any failure lands here, whether from reading the file, parsing the XML or a node
                // lookup; fields assigned before the failure keep their new values and the rest
                // keep whatever they held before.
                logger.GetInstance().log("PriteNexBase").Error(ex);

                iRet = -1;
            }

            // 0 means every node field was assigned; -1 means the load stopped partway.
            return iRet;
        }
    }
}
