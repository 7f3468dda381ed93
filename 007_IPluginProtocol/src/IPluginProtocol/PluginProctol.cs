/*
 * Keeps a plugin's settings in an in-memory XML tree rooted at Config/Plugin/plguinConfig, with
 * one section for typed parameters and three for key/value templates, and converts between that
 * tree and the ProtocolStruct objects. A PluginInfoConfig is built empty, from a file, or from a
 * PluginInfo. Each constructor leaves the section nodes and their child lists in the public
 * fields, which the Load and Get methods then use. Load methods clear a section and rebuild it
 * from objects, while the Get methods and CopyToPluginInfo read it back. DoSaveTofile writes the
 * whole document to a path such as the one GetPluginCfgPath builds, and the remaining classes only
 * carry response and message fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PriteNex.Common;
using log4net;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace IPluginProtocol
{
    /// <summary>
    /// 插件配置参数文档
    /// </summary>
    public class PluginInfoConfig
    {
        /// <summary>
        /// 插件配置文檔
        /// </summary>
        public XmlDocument m_xmlDoc = new XmlDocument();
        /// <summary>
        /// 節點<Config>
        /// </summary>
        public XmlNode m_xnConfig;
        /// <summary>
        /// 節點<Plugin>
        /// </summary>
        public XmlNode m_xnPlugin;
        /// <summary>
        /// 節點<PluginConfig>
        /// </summary>
        public XmlNode m_xnPluginConfig;
        /// <summary>
        /// 節點<params>
        /// </summary>
        public XmlNode m_xnPluginConfigParams;
        /// <summary>
        /// 節點param，<param>
        /// </summary>
        public XmlNodeList m_xnPluginConfigParam;
        /// <summary>
        /// 節點KeyValueConfig
        /// </summary>
        public XmlNode m_xnKeyValueTempleConfigParams;
        /// <summary>
        /// 節點KeyValueTemple
        /// </summary>
        public XmlNodeList m_xnKeyValueTempleConfigParam;
        /// <summary>
        /// 節點HeaderKeyValueConfig
        /// </summary>
        public XmlNode m_xnHeaderKeyValueTempleConfigParams;
        /// <summary>
        /// 節點HeaderKeyValueTemple
        /// </summary>
        public XmlNodeList m_xnHeaderKeyValueTempleConfigParam;
        /// <summary>
        /// 節點ParamsKeyValueConfig
        /// </summary>
        public XmlNode m_xnParamsKeyValueTempleConfigParams;
        /// <summary>
        /// 節點ParamsKeyValueTemple
        /// </summary>
        public XmlNodeList m_xnParamsKeyValueTempleConfigParam;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PluginInfoConfig()
        {
            // The default constructor gives a tree whose four sections are all empty, so every
            // read returns no entries until a Load method fills them.
            InitDefaultParam();
        }

        /// <summary>
        /// 根据指定文件加载插件配置文檔，如果指定文件不存在或文档内容有误，调用InitDefaultParam
        /// </summary>
        /// <param name="strFilePath">文件路径</param>
        public PluginInfoConfig(string strFilePath)
        {
            // Any failure while reading or walking the file, such as a missing path or malformed
            // XML, sends control to the catch, which falls back to the empty default tree.
            try
            {
                // A value of blanks only (a space delimiter) is kept as it was saved.
                m_xmlDoc.PreserveWhitespace = true;
                // PreserveWhitespace only affects parsing when it is set before Load, which is why
                // it comes first.
                m_xmlDoc.Load(strFilePath);
                // Each level is looked up under the previous one through
                // CommonUtils.GetOrCreateNode. The element names here, including the spelling
                // plguinConfig, must match those written by the other constructor and
                // InitDefaultParam for a saved file to load back into the same nodes.
                m_xnConfig = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xmlDoc, "Config");
                m_xnPlugin = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnConfig, "Plugin");
                m_xnPluginConfig = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnPlugin, "plguinConfig");
                m_xnPluginConfigParams = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnPluginConfig, "params");
                // Only direct param children of params are collected; LoadParamsByPluginInfo later
                // replaces this list with the ChildNodes of the section it rebuilds.
                m_xnPluginConfigParam = m_xnPluginConfigParams.SelectNodes("param");
                m_xnKeyValueTempleConfigParams = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnPluginConfig, "KeyValueConfig");
                m_xnKeyValueTempleConfigParam = m_xnKeyValueTempleConfigParams.SelectNodes("KeyValueTemple");
                m_xnHeaderKeyValueTempleConfigParams = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnPluginConfig, "HeaderKeyValueConfig");
                m_xnHeaderKeyValueTempleConfigParam = m_xnHeaderKeyValueTempleConfigParams.SelectNodes("HeaderKeyValueTemple");
                m_xnParamsKeyValueTempleConfigParams = CommonUtils.GetOrCreateNode(m_xmlDoc, m_xnPluginConfig, "ParamsKeyValueConfig");
                m_xnParamsKeyValueTempleConfigParam = m_xnParamsKeyValueTempleConfigParams.SelectNodes("ParamsKeyValueTemple");

            }
            catch (Exception)
            {
                InitDefaultParam();
            }
        }

        /// <summary>
        /// 根据插件信息构造插件配置文檔
        /// </summary>
        public PluginInfoConfig(ProtocolStruct.PluginInfo cPluginInfo)
        {
            try
            {
                // Builds the same tree as InitDefaultParam, except that the params section is
                // filled from cPluginInfo before it is attached.
                m_xnConfig = m_xmlDoc.CreateElement("Config");
                m_xmlDoc.AppendChild(m_xnConfig);

                m_xnPlugin = m_xmlDoc.CreateElement("Plugin");
                m_xnConfig.AppendChild(m_xnPlugin);

                m_xnPluginConfig = m_xmlDoc.CreateElement("plguinConfig");
                m_xnPlugin.AppendChild(m_xnPluginConfig);
                m_xnPluginConfigParams = m_xmlDoc.CreateElement("params");
                // Each PluginParam becomes one param element. Its key, type, min and max become
                // attributes, its choices go into the values attribute, and its current value
                // becomes the element text. LoadParamsByPluginInfo writes the same shape and
                // CopyToPluginInfo reads it back.
                foreach (ProtocolStruct.PluginParam param in cPluginInfo.PlguinConfig.PluginParams)
                {
                    XmlElement ele = m_xmlDoc.CreateElement("param");
                    XmlAttribute key = m_xmlDoc.CreateAttribute("key");
                    key.Value = param.ParamKey;
                    ele.Attributes.Append(key);
                    XmlAttribute type = m_xmlDoc.CreateAttribute("type");
                    type.Value = param.ParamType;
                    ele.Attributes.Append(type);
                    XmlAttribute min = m_xmlDoc.CreateAttribute("min");
                    min.Value = param.ParamMin;
                    ele.Attributes.Append(min);
                    XmlAttribute max = m_xmlDoc.CreateAttribute("max");
                    max.Value = param.ParamMax;
                    ele.Attributes.Append(max);
                    XmlAttribute values = m_xmlDoc.CreateAttribute("values");
                    values.Value = "";

                    // A null ParamValues leaves values as an empty attribute.
                    if (param.ParamValues != null)
                    {
                        // Each choice is followed by a comma, so ["a","b"] builds "a,b,", and the
                        // trailing comma is then dropped to give "a,b".
                        foreach (string value in param.ParamValues)
                        {
                            values.Value += value;
                            values.Value += ",";
                        }
                        // The check keeps Remove from running on an empty string when the list is
                        // empty; a list holding only "" builds "," and ends as "".
                        if (!values.Value.Equals(""))
                        {
                            values.Value = values.Value.Remove(values.Value.Length - 1, 1);
                        }
                    }
                    ele.Attributes.Append(values);
                    // ParamValue is stored as the element text rather than as an attribute, and
                    // CopyToPluginInfo reads it back with InnerText.
                    ele.InnerText = param.ParamValue;
                    m_xnPluginConfigParams.AppendChild(ele);
                }
                // ChildNodes is a live list, so it reflects any param elements added to or removed
                // from the section later.
                m_xnPluginConfigParam = m_xnPluginConfigParams.ChildNodes;
                m_xnPluginConfig.AppendChild(m_xnPluginConfigParams);
                // The three key/value sections start empty here and are filled only by the
                // LoadParams...KeyValueTemple methods.
                m_xnKeyValueTempleConfigParams = m_xmlDoc.CreateElement("KeyValueConfig");
                m_xnKeyValueTempleConfigParam = m_xnKeyValueTempleConfigParams.ChildNodes;
                m_xnHeaderKeyValueTempleConfigParams = m_xmlDoc.CreateElement("HeaderKeyValueConfig");
                m_xnHeaderKeyValueTempleConfigParam = m_xnHeaderKeyValueTempleConfigParams.ChildNodes;
                m_xnParamsKeyValueTempleConfigParams = m_xmlDoc.CreateElement("ParamsKeyValueConfig");
                m_xnParamsKeyValueTempleConfigParam = m_xnParamsKeyValueTempleConfigParams.ChildNodes;
                m_xnPluginConfig.AppendChild(m_xnKeyValueTempleConfigParams);
                m_xnPluginConfig.AppendChild(m_xnHeaderKeyValueTempleConfigParams);
                m_xnPluginConfig.AppendChild(m_xnParamsKeyValueTempleConfigParams);
                m_xnPlugin.AppendChild(m_xnPluginConfig);

            }
            catch (Exception)
            {
                InitDefaultParam();
            }
        }

        /// <summary>
        /// Builds the same four-section tree with no entries. It appends Config directly to
        /// m_xmlDoc, so it relies on the document having no root element yet.
        /// </summary>
        private void InitDefaultParam()
        {
            m_xnConfig = m_xmlDoc.CreateElement("Config");
            m_xmlDoc.AppendChild(m_xnConfig);

            m_xnPlugin = m_xmlDoc.CreateElement("Plugin");
            m_xnConfig.AppendChild(m_xnPlugin);

            m_xnPluginConfig = m_xmlDoc.CreateElement("plguinConfig");
            m_xnPlugin.AppendChild(m_xnPluginConfig);
            m_xnPluginConfigParams = m_xmlDoc.CreateElement("params");
            // The cached lists are taken from ChildNodes, so they stay in step with the sections
            // as the Load methods add children.
            m_xnPluginConfigParam = m_xnPluginConfigParams.ChildNodes;
            m_xnKeyValueTempleConfigParams = m_xmlDoc.CreateElement("KeyValueConfig");
            m_xnKeyValueTempleConfigParam = m_xnKeyValueTempleConfigParams.ChildNodes;
            m_xnHeaderKeyValueTempleConfigParams = m_xmlDoc.CreateElement("HeaderKeyValueConfig");
            m_xnHeaderKeyValueTempleConfigParam = m_xnHeaderKeyValueTempleConfigParams.ChildNodes;
            m_xnParamsKeyValueTempleConfigParams = m_xmlDoc.CreateElement("ParamsKeyValueConfig");
            m_xnParamsKeyValueTempleConfigParam = m_xnParamsKeyValueTempleConfigParams.ChildNodes;
            // The section order under plguinConfig is params, KeyValueConfig,
            // HeaderKeyValueConfig, ParamsKeyValueConfig, the same order the PluginInfo
            // constructor uses.
            m_xnPluginConfig.AppendChild(m_xnPluginConfigParams);
            m_xnPluginConfig.AppendChild(m_xnKeyValueTempleConfigParams);
            m_xnPluginConfig.AppendChild(m_xnHeaderKeyValueTempleConfigParams);
            m_xnPluginConfig.AppendChild(m_xnParamsKeyValueTempleConfigParams);
            m_xnPlugin.AppendChild(m_xnPluginConfig);

        }

        /// <summary>
        /// 复制到PluginInfo类中
        /// </summary>
        public ProtocolStruct.PluginInfo CopyToPluginInfo()
        {
            // Builds a new PluginInfo from the param elements only; the key/value sections are
            // read separately through the Get methods.
            ProtocolStruct.PluginInfo cNewInfo = new ProtocolStruct.PluginInfo();
            // PluginEnable is set to true regardless of what the document holds.
            cNewInfo.PluginEnable = true;
            if (m_xnPluginConfigParam != null)
            {
                foreach (XmlNode node in m_xnPluginConfigParam)
                {
                    ProtocolStruct.PluginParam param = new ProtocolStruct.PluginParam();
                    // Missing attributes come back as empty strings through GetAttrValue, so none
                    // of these fields is set to null.
                    param.ParamKey = GetAttrValue(node, "key");
                    param.ParamType = GetAttrValue(node, "type");
                    param.ParamMin = GetAttrValue(node, "min");
                    param.ParamMax = GetAttrValue(node, "max");
                    string values = GetAttrValue(node, "values");
                    // Split always returns at least one element, so ParamValues is always set.
                    // "a,b" gives ["a","b"], and an empty or missing values attribute gives a list
                    // holding one empty string. A choice that contained a comma when saved comes
                    // back as separate items.
                    string[] splitstring = values.Split(',');
                    if (splitstring.Length > 0)
                    {
                        param.ParamValues = new List<string>();
                        foreach (string strvalue in splitstring)
                        {
                            param.ParamValues.Add(strvalue);
                        }
                    }
                    // InnerText gathers all text under the element, matching the InnerText written
                    // by the builders.
                    param.ParamValue = node.InnerText;
                    cNewInfo.PlguinConfig.PluginParams.Add(param);
                }
            }
            return cNewInfo;
        }

        /// <summary>
        /// Returns the named attribute's value. It returns an empty string when the node is null,
        /// has no attribute collection (as for non-element nodes), or lacks that attribute.
        /// </summary>
        private string GetAttrValue(XmlNode node, string strName)
        {
            if (node != null
                && node.Attributes != null
                && node.Attributes.GetNamedItem(strName) != null)
            {
                return node.Attributes.GetNamedItem(strName).Value;
            }
            return "";
        }

        /// <summary>
        /// 获取插件配置文件保存路径
        /// </summary>
        /// <param name="strFileName">插件配置文件名</param>
        /// <returns>配置文件完整路径</returns>
        public static string GetPluginCfgPath(string strFileName)
        {
            // string.Format turns a null USERPROFILE into an empty string, which gives a path
            // starting with the separator.
            string userpath = System.Environment.GetEnvironmentVariable("USERPROFILE"); //用户文件目录

            string strCfgPath = string.Format("{0}\\CodePlatform\\Configs\\PriteNexServer\\Configs", userpath);
            if (!System.IO.Directory.Exists(strCfgPath))
            {
                try
                {
                    // A failure to create the folder is swallowed, so the path is still returned
                    // and any error shows up only when the file is later read or written.
                    System.IO.Directory.CreateDirectory(strCfgPath);
                }
                catch
                {
                }
            }

            // strFileName is joined under the fixed Configs folder.
            strCfgPath = string.Format("{0}\\{1}", strCfgPath, strFileName);

            // The full file path, not just the folder, is passed to SystemInfo.InitConfigString
            // before it is returned.
            ProtocolStruct.SystemInfo.InitConfigString(strCfgPath);

            return strCfgPath;
        }

        /// <summary>
        /// 保存插件配置文檔
        /// </summary>
        /// <param name="strPath">文件路径</param>
        public void DoSaveTofile(string strPath)
        {
            if (m_xmlDoc != null)
            {
                // Writing is delegated to SystemInfo.SaveConfig, which receives the whole
                // document, including all four sections.
                ProtocolStruct.SystemInfo.SaveConfig(strPath, m_xmlDoc);
            }
        }

        /// <summary>
        /// 加载插件参数配置
        /// </summary>
        /// <param name="cPluginInfo">插件信息</param>
        public void LoadParamsByPluginInfo(ProtocolStruct.PluginInfo cPluginInfo)
        {
            // RemoveAll drops every child of params, and any attributes on it, so afterwards the
            // section holds exactly the parameters in cPluginInfo, in list order.
            m_xnPluginConfigParams.RemoveAll();
            foreach (ProtocolStruct.PluginParam param in cPluginInfo.PlguinConfig.PluginParams)
            {
                XmlElement ele = m_xmlDoc.CreateElement("param");
                XmlAttribute key = m_xmlDoc.CreateAttribute("key");
                key.Value = param.ParamKey;
                ele.Attributes.Append(key);
                XmlAttribute type = m_xmlDoc.CreateAttribute("type");
                type.Value = param.ParamType;
                ele.Attributes.Append(type);
                XmlAttribute min = m_xmlDoc.CreateAttribute("min");
                min.Value = param.ParamMin;
                ele.Attributes.Append(min);
                XmlAttribute max = m_xmlDoc.CreateAttribute("max");
                max.Value = param.ParamMax;
                ele.Attributes.Append(max);
                // Choices are joined with commas as in the PluginInfo constructor, and
                // CopyToPluginInfo splits them again on read.
                XmlAttribute values = m_xmlDoc.CreateAttribute("values");
                values.Value = "";

                if (param.ParamValues != null)
                {
                    foreach (string value in param.ParamValues)
                    {
                        values.Value += value;
                        values.Value += ",";
                    }
                    if (!values.Value.Equals(""))
                    {
                        values.Value = values.Value.Remove(values.Value.Length - 1, 1);
                    }
                }
                ele.Attributes.Append(values);
                ele.InnerText = param.ParamValue;
                m_xnPluginConfigParams.AppendChild(ele);
            }
            // Reassigning to ChildNodes replaces any list taken with SelectNodes at load time, so
            // later reads see the rebuilt section.
            m_xnPluginConfigParam = m_xnPluginConfigParams.ChildNodes;
        }

        /// <summary>
        /// Replaces the KeyValueConfig section with one KeyValueTemple element per item in sp. Each
        /// holds ID, Key, Value and ValueType child elements whose name attribute repeats the
        /// element name. GetKeyValueParamFromXML reads them back by element name.
        /// </summary>
        public void LoadParamsKeyValueTemple(ProtocolStruct.KeyValueTempleManger sp)
        {
            try
            {
                m_xnKeyValueTempleConfigParams.RemoveAll();
                foreach (ProtocolStruct.KeyValueTemple item in sp.ListKeyValueTemple)
                {
                    XmlElement ele = m_xmlDoc.CreateElement("KeyValueTemple");

                    XmlElement keyele = m_xmlDoc.CreateElement("Key");
                    XmlAttribute key = m_xmlDoc.CreateAttribute("name");
                    key.Value = "Key";
                    keyele.InnerText = item.Key;
                    keyele.Attributes.Append(key);

                    XmlElement valueele = m_xmlDoc.CreateElement("Value");
                    XmlAttribute value = m_xmlDoc.CreateAttribute("name");
                    value.Value = "Value";
                    valueele.InnerText = item.Value;
                    valueele.Attributes.Append(value);

                    XmlElement IDele = m_xmlDoc.CreateElement("ID");
                    XmlAttribute id = m_xmlDoc.CreateAttribute("name");
                    id.Value = "ID";
                    IDele.InnerText = item.ID;
                    IDele.Attributes.Append(id);

                    XmlElement valuetypeele = m_xmlDoc.CreateElement("ValueType");
                    XmlAttribute valuetype = m_xmlDoc.CreateAttribute("name");
                    valuetype.Value = "ValueType";
                    valuetypeele.InnerText = item.ValueType;
                    valuetypeele.Attributes.Append(valuetype);

                    // Children are appended in the order ID, Key, Value, ValueType. Readers look
                    // them up by name, so the order only shapes the saved file.
                    ele.AppendChild(IDele);
                    ele.AppendChild(keyele);
                    ele.AppendChild(valueele);
                    ele.AppendChild(valuetypeele);
                    m_xnKeyValueTempleConfigParams.AppendChild(ele);
                }
                // Caching ChildNodes lets GetKeyValueParamFromXML see the rebuilt entries, even
                // when the list was first taken with SelectNodes from a loaded file.
                m_xnKeyValueTempleConfigParam = m_xnKeyValueTempleConfigParams.ChildNodes;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the section may keep only the entries
                // appended before the failure, and the caller is not told.
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }
        }

        /// <summary>
        /// Works like LoadParamsKeyValueTemple for HeaderKeyValueConfig, except that each
        /// HeaderKeyValueTemple stores only ID, Key and Value; an item's ValueType is not written.
        /// </summary>
        public void LoadParamsHeaderKeyValueTemple(ProtocolStruct.KeyValueTempleManger sp)
        {
            try
            {
                m_xnHeaderKeyValueTempleConfigParams.RemoveAll();
                foreach (ProtocolStruct.KeyValueTemple item in sp.ListKeyValueTemple)
                {
                    XmlElement ele = m_xmlDoc.CreateElement("HeaderKeyValueTemple");

                    XmlElement keyele = m_xmlDoc.CreateElement("Key");
                    XmlAttribute key = m_xmlDoc.CreateAttribute("name");
                    key.Value = "Key";
                    keyele.InnerText = item.Key;
                    keyele.Attributes.Append(key);

                    XmlElement valueele = m_xmlDoc.CreateElement("Value");
                    XmlAttribute value = m_xmlDoc.CreateAttribute("name");
                    value.Value = "Value";
                    valueele.InnerText = item.Value;
                    valueele.Attributes.Append(value);

                    XmlElement IDele = m_xmlDoc.CreateElement("ID");
                    XmlAttribute id = m_xmlDoc.CreateAttribute("name");
                    id.Value = "ID";
                    IDele.InnerText = item.ID;
                    IDele.Attributes.Append(id);

                    ele.AppendChild(IDele);
                    ele.AppendChild(keyele);
                    ele.AppendChild(valueele);
                    m_xnHeaderKeyValueTempleConfigParams.AppendChild(ele);
                }
                m_xnHeaderKeyValueTempleConfigParam = m_xnHeaderKeyValueTempleConfigParams.ChildNodes;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }
        }

        /// <summary>
        /// Has the same shape as the header method, writing ParamsKeyValueTemple entries with ID,
        /// Key and Value into ParamsKeyValueConfig.
        /// </summary>
        public void LoadParamsParamsKeyValueTemple(ProtocolStruct.KeyValueTempleManger sp)
        {
            try
            {
                m_xnParamsKeyValueTempleConfigParams.RemoveAll();
                foreach (ProtocolStruct.KeyValueTemple item in sp.ListKeyValueTemple)
                {
                    XmlElement ele = m_xmlDoc.CreateElement("ParamsKeyValueTemple");

                    XmlElement keyele = m_xmlDoc.CreateElement("Key");
                    XmlAttribute key = m_xmlDoc.CreateAttribute("name");
                    key.Value = "Key";
                    keyele.InnerText = item.Key;
                    keyele.Attributes.Append(key);

                    XmlElement valueele = m_xmlDoc.CreateElement("Value");
                    XmlAttribute value = m_xmlDoc.CreateAttribute("name");
                    value.Value = "Value";
                    valueele.InnerText = item.Value;
                    valueele.Attributes.Append(value);

                    XmlElement IDele = m_xmlDoc.CreateElement("ID");
                    XmlAttribute id = m_xmlDoc.CreateAttribute("name");
                    id.Value = "ID";
                    IDele.InnerText = item.ID;
                    IDele.Attributes.Append(id);


                    ele.AppendChild(IDele);
                    ele.AppendChild(keyele);
                    ele.AppendChild(valueele);
                    m_xnParamsKeyValueTempleConfigParams.AppendChild(ele);
                }
                m_xnParamsKeyValueTempleConfigParam = m_xnParamsKeyValueTempleConfigParams.ChildNodes;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }
        }


        /// <summary>
        /// Builds a fresh manager holding one KeyValueTemple per cached KeyValueTemple node; a
        /// missing child element yields an empty string for that field.
        /// </summary>
        public ProtocolStruct.KeyValueTempleManger GetKeyValueParamFromXML()
        {
            ProtocolStruct.KeyValueTempleManger ListKeyVal = new ProtocolStruct.KeyValueTempleManger();

            try
            {
                foreach (XmlNode n in m_xnKeyValueTempleConfigParam)
                {
                    ProtocolStruct.KeyValueTemple kv = new ProtocolStruct.KeyValueTemple();
                    kv.ID = GetXmlNodeStr(n, "ID");
                    kv.Key = GetXmlNodeStr(n, "Key");
                    kv.Value = GetXmlNodeStr(n, "Value");
                    kv.ValueType = GetXmlNodeStr(n, "ValueType");
                    ListKeyVal.ListKeyValueTemple.Add(kv);
                }

            }
            catch (Exception ex)
            {
                // On any exception the error is logged and the entries read so far are returned,
                // so a null cached list gives an empty manager rather than a thrown exception.
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }

            return ListKeyVal;
        }

        /// <summary>
        /// Reads HeaderKeyValueTemple entries. ValueType is not read, because this section never
        /// stores it.
        /// </summary>
        public ProtocolStruct.KeyValueTempleManger GetHeaderKeyValueParamFromXML()
        {
            ProtocolStruct.KeyValueTempleManger ListKeyVal = new ProtocolStruct.KeyValueTempleManger();

            try
            {
                foreach (XmlNode n in m_xnHeaderKeyValueTempleConfigParam)
                {
                    ProtocolStruct.KeyValueTemple kv = new ProtocolStruct.KeyValueTemple();
                    kv.ID = GetXmlNodeStr(n, "ID");
                    kv.Key = GetXmlNodeStr(n, "Key");
                    kv.Value = GetXmlNodeStr(n, "Value");
                    ListKeyVal.ListKeyValueTemple.Add(kv);
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }

            return ListKeyVal;
        }

        /// <summary>
        /// Mirrors the header reader for the ParamsKeyValueTemple entries, likewise without
        /// ValueType.
        /// </summary>
        public ProtocolStruct.KeyValueTempleManger GetParamsKeyValueParamFromXML()
        {
            ProtocolStruct.KeyValueTempleManger ListKeyVal = new ProtocolStruct.KeyValueTempleManger();

            try
            {
                foreach (XmlNode n in m_xnParamsKeyValueTempleConfigParam)
                {
                    ProtocolStruct.KeyValueTemple kv = new ProtocolStruct.KeyValueTemple();
                    kv.ID = GetXmlNodeStr(n, "ID");
                    kv.Key = GetXmlNodeStr(n, "Key");
                    kv.Value = GetXmlNodeStr(n, "Value");
                    ListKeyVal.ListKeyValueTemple.Add(kv);
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexBase").Error(ex);
            }

            return ListKeyVal;
        }

        /// <summary>
        /// 返回指定子节点的文本，子节点不存在时返回空字符串。
        /// </summary>
        /// <param name="tNode">父节点</param>
        /// <param name="subNodeName">子节点名称</param>
        /// <returns>子节点文本</returns>
        private string GetXmlNodeStr(XmlNode tNode, string subNodeName)
        {
            // SelectSingleNode with a plain name matches only a direct child element, and takes
            // the first one if several share the name.
            XmlNode subNode = tNode.SelectSingleNode(subNodeName);
            if (subNode == null) return string.Empty;
            return subNode.InnerText;
        }
    }

    /// <summary>
    /// 同步返回消息
    /// </summary>
    public class OutputResponseMsgSync
    {
        /// <summary>
        /// 将进行重传操作
        /// </summary>
        public bool ReUpload;
        /// <summary>
        /// 上次上传状态码
        /// </summary>
        public int UploadState;
        /// <summary>
        /// 数据类型
        /// </summary>
        public DataTypeEnum DataType;
        /// <summary>
        /// 返回的消息
        /// </summary>
        public string Msg;

        /// <summary>
        /// The constructor sets nothing, so ReUpload starts false, UploadState 0, DataType at its
        /// zero value and Msg null until the caller fills them.
        /// </summary>
        public OutputResponseMsgSync()
        {

        }
    }


    /// <summary>
    /// 异步返回消息
    /// </summary>
    public class OutputResponseMsgAsync
    {
        /// <summary>
        /// Guid
        /// </summary>
        public string Guid;
        /// <summary>
        /// 将进行重传操作
        /// </summary>
        public bool ReUpload;
        /// <summary>
        /// 上次上传状态码
        /// </summary>
        public int UploadState;
        /// <summary>
        /// 数据类型
        /// </summary>
        public DataTypeEnum DataType;
        /// <summary>
        /// 返回的消息
        /// </summary>
        public string Msg;

        /// <summary>
        /// Carries the same fields as OutputResponseMsgSync plus Guid; the empty constructor leaves
        /// Guid and Msg null.
        /// </summary>
        public OutputResponseMsgAsync()
        { }
    }

    /// <summary>
    /// Carries a Guid, a message and a RefreshStatus flag as plain public fields; nothing in this
    /// class checks or fills them.
    /// </summary>
    public class OutputMsgAsyncParams
    {
        /// <summary>
        /// Guid
        /// </summary>
        public string Guid;
        public string Msg;
        public bool RefreshStatus;
        public OutputMsgAsyncParams() { }
    }
}
