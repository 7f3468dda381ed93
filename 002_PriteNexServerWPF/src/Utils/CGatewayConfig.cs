/*
 * Loads the gateway settings from an XML file into GatewayInfo, writes them back, edits the
 * enabled plugin list and lists the plugins installed under the Plugins folder. GatewayConfigInit
 * must run first, because it stores the path that SaveConfigFile writes to. GatewayInfo is the
 * state that all the methods share. Loading replaces that object, while SetPluginEnable edits it
 * in place and leaves saving to a later SaveConfigFile call. GetPluginDescription reads the
 * enabled list to mark each plugin it finds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using IPluginProtocol;
using PriteNex.Common;
using PriteNexServerWPF.Model;
using ProtocolStruct;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// 网关配置: PriteNexCfg.xml (enabled plugins, status plugins, re-upload settings) and the
    /// descriptions of the plugins found in the Plugins folder.
    /// </summary>
    public class CGatewayConfig
    {
        /// <summary>
        /// log4net logger name of the gateway
        /// </summary>
        public const string LOG_NAME = "PriteNexServer";

        /// <summary>
        /// 模块名, also the folder of the gateway's data (…\Configs\PriteNexServer)
        /// </summary>
        public const string ModuleName = "PriteNexServer";

        /// <summary>
        /// Static, so saves are serialised across every instance of the class, not only within one
        /// instance.
        /// </summary>
        private static object _lockConfig = new object();

        private string _configPath = string.Empty;

        /// <summary>
        /// 网关配置
        /// </summary>
        public GatewayInfo GatewayInfo = new GatewayInfo();

        /// <summary>
        /// 插件目录: Plugins\&lt;Name&gt;\&lt;Name&gt;.dll beside the exe
        /// </summary>
        public string PluginsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");

        /// <summary>
        /// 加载配置文件; a missing or unreadable file leaves the defaults, which are saved when the
        /// file is missing.
        /// </summary>
        public void GatewayConfigInit(string xmlPath)
        {
            // The path is stored first because the missing-file branch below saves through it, and
            // every later SaveConfigFile reuses it.
            _configPath = xmlPath;
            // Values are gathered in a fresh object and only swapped into GatewayInfo at the end.
            GatewayInfo info = new GatewayInfo();
            // 默认值
            info.IsReUploadEnable = false;
            // Defaults are a re-upload every 60 seconds, with data kept for 24 hours.
            info.ReUploadInterval = 60;
            info.ReUploadDataKeepTime = 24;

            // A missing file is written out with the defaults; the plugin list stays empty, so no
            // plugin is enabled.
            if (!File.Exists(xmlPath))
            {
                GatewayInfo = info;
                SaveConfigFile();
                return;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities named in the
                // file.
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                // Nodes absent from the file are created only in this in-memory document, so a
                // file without <Gateway> reads as all defaults and is not rewritten here.
                XmlNode root = CommonUtils.GetOrCreateNode(doc, doc, "Config");
                XmlNode gateway = CommonUtils.GetOrCreateNode(doc, root, "Gateway");

                info.OutputStatusPlugin = GetNodeText(gateway, "OutputStatusPlugin", info.OutputStatusPlugin);
                info.ShowStatusPlugin = GetNodeText(gateway, "ShowStatusPlugin", info.ShowStatusPlugin);
                // The parses throw on bad text, including an empty element. For example,
                // <IsReUploadEnable/> gives "" from GetNodeText, bool.Parse fails, and the catch
                // keeps the two names already read, with defaults for the rest.
                info.IsReUploadEnable = bool.Parse(GetNodeText(gateway, "IsReUploadEnable", info.IsReUploadEnable.ToString()));
                info.ReUploadInterval = int.Parse(GetNodeText(gateway, "ReUploadInterval", info.ReUploadInterval.ToString()));
                info.ReUploadDataKeepTime = int.Parse(GetNodeText(gateway, "ReUploadDataKeepTime", info.ReUploadDataKeepTime.ToString()));
                // Empty and repeated entries are dropped while file order is kept, so
                // <Plugin>A</Plugin><Plugin>A</Plugin><Plugin/> yields [A].
                foreach (XmlNode node in CommonUtils.GetOrCreateNode(doc, gateway, "EnablePlugins").SelectNodes("Plugin"))
                {
                    if (!string.IsNullOrEmpty(node.InnerText) && !info.ListEnablePlugins.Contains(node.InnerText))
                    {
                        info.ListEnablePlugins.Add(node.InnerText);
                    }
                }
                info.IsPluginEnable = info.ListEnablePlugins.Count > 0;
            }
            catch (Exception ex)
            {
                // Only the message is logged; the partly filled info is still applied below.
                SingleInstance<logger>.GetInstance().log(LOG_NAME).ErrorFormat("[path={0}] load config failed:{1}", xmlPath, ex.Message);
            }

            GatewayInfo = info;
        }

        /// <summary>
        /// 保存配置文件, 0 ok, -1 fail
        /// </summary>
        public int SaveConfigFile()
        {
            lock (_lockConfig)
            {
                try
                {
                    // A new document is built on each save, so only the elements written here
                    // reach the file; anything else in the old file is lost.
                    XmlDocument doc = new XmlDocument();
                    XmlNode root = CommonUtils.GetOrCreateNode(doc, doc, "Config");
                    XmlNode gateway = CommonUtils.GetOrCreateNode(doc, root, "Gateway");
                    CommonUtils.GetOrCreateNode(doc, gateway, "OutputStatusPlugin").InnerText = GatewayInfo.OutputStatusPlugin ?? string.Empty;
                    CommonUtils.GetOrCreateNode(doc, gateway, "ShowStatusPlugin").InnerText = GatewayInfo.ShowStatusPlugin ?? string.Empty;
                    CommonUtils.GetOrCreateNode(doc, gateway, "IsReUploadEnable").InnerText = GatewayInfo.IsReUploadEnable.ToString();
                    CommonUtils.GetOrCreateNode(doc, gateway, "ReUploadInterval").InnerText = GatewayInfo.ReUploadInterval.ToString();
                    CommonUtils.GetOrCreateNode(doc, gateway, "ReUploadDataKeepTime").InnerText = GatewayInfo.ReUploadDataKeepTime.ToString();
                    XmlNode plugins = CommonUtils.GetOrCreateNode(doc, gateway, "EnablePlugins");
                    // One Plugin element is written per list entry, in list order, which is the
                    // order the loader restores.
                    foreach (string name in GatewayInfo.ListEnablePlugins)
                    {
                        plugins.AppendChild(doc.CreateElement("Plugin")).InnerText = name;
                    }

                    // The code from SystemInfo.SaveConfig is returned unchanged; any non-zero
                    // value is also logged.
                    int ret = SystemInfo.SaveConfig(_configPath, doc);
                    if (0 != ret)
                    {
                        SingleInstance<logger>.GetInstance().log(LOG_NAME).ErrorFormat("[path={0}] save config failed.", _configPath);
                    }
                    return ret;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(LOG_NAME).Error(ex);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 启用或停用插件. When the status plugins are no longer enabled they move to the first
        /// enabled plugin (or none), so the client always shows and hears from a running plugin.
        /// </summary>
        public void SetPluginEnable(string pluginName, bool enable)
        {
            List<string> list = GatewayInfo.ListEnablePlugins;
            // Enabling a plugin that is already listed changes nothing, and disabling one that is
            // absent leaves the list as it was.
            if (enable && !list.Contains(pluginName))
            {
                list.Add(pluginName);
            }
            else if (!enable)
            {
                list.Remove(pluginName);
            }
            GatewayInfo.IsPluginEnable = list.Count > 0;

            // Example: with the list [A, B] and both status plugins set to A, disabling A leaves
            // [B], so both become B. Disabling B too leaves [], and both become empty. An empty
            // name is never in the list, so enabling A on an empty list makes A both status
            // plugins.
            string first = list.Count > 0 ? list[0] : string.Empty;
            if (!list.Contains(GatewayInfo.ShowStatusPlugin))
            {
                GatewayInfo.ShowStatusPlugin = first;
            }
            if (!list.Contains(GatewayInfo.OutputStatusPlugin))
            {
                GatewayInfo.OutputStatusPlugin = first;
            }
        }

        /// <summary>
        /// 获取插件描述: one entry per Plugins\&lt;Name&gt; folder that holds &lt;Name&gt;.dll and
        /// its &lt;Name&gt;.bin, PluginEnable from the enabled list.
        /// </summary>
        public List<PluginDesc> GetPluginDescription()
        {
            List<PluginDesc> list = new List<PluginDesc>();
            try
            {
                if (!Directory.Exists(PluginsPath))
                {
                    return list;
                }

                string[] dirs = Directory.GetDirectories(PluginsPath);
                // Sorting, ignoring case, makes the result order independent of the file system.
                Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                foreach (string dir in dirs)
                {
                    string name = Path.GetFileName(dir);
                    // A folder Plugins\Foo counts only if it holds Foo.dll; other folders are
                    // skipped without a log entry.
                    if (!File.Exists(Path.Combine(dir, name + ".dll")))
                    {
                        continue;
                    }

                    PluginDescriptionConfig config = new PluginDescriptionConfig();
                    // A non-zero result means Foo.bin could not be loaded, so the plugin is logged
                    // and left out.
                    if (0 != config.LoadPluginDesConfig(name, Path.Combine(dir, name + ".bin")))
                    {
                        SingleInstance<logger>.GetInstance().log(LOG_NAME).WarnFormat("[plugin={0}] description not found.", name);
                        continue;
                    }

                    PluginDesc desc = new PluginDesc();
                    desc.PluginModuleName = name;
                    desc.PluginSerialNum = config.m_xnConfigSerialNum.InnerText;
                    desc.PluginType = config.m_xnConfigPluginType.InnerText;
                    desc.PluginVersion = config.m_xnConfigVersion.InnerText;
                    desc.PluginNameCh = config.m_xnConfigNameCh.InnerText;
                    desc.PluginNameEn = config.m_xnConfigNameEn.InnerText;
                    desc.PluginNameCorean = config.m_xnConfigNameCorean.InnerText;
                    desc.PluginNameTraditional = config.m_xnConfigNameTraditional.InnerText;
                    desc.PluginNameVietnam = config.m_xnConfigNameVietnam.InnerText;
                    desc.PluginDescriptionCh = config.m_xnConfigDescriptionCh.InnerText;
                    desc.PluginDescriptionEn = config.m_xnConfigDescriptionEn.InnerText;
                    desc.PluginDescriptionCorean = config.m_xnConfigDescriptionCorean.InnerText;
                    desc.PluginDescriptionTraditional = config.m_xnConfigDescriptionTraditional.InnerText;
                    desc.PluginDescriptionVietnam = config.m_xnConfigDescriptionVietnam.InnerText;
                    // Taken from the in-memory list, so it reflects SetPluginEnable calls that
                    // have not been saved yet.
                    desc.PluginEnable = GatewayInfo.ListEnablePlugins.Contains(name);
                    list.Add(desc);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the scan, but the plugins gathered before it are still
                // returned.
                SingleInstance<logger>.GetInstance().log(LOG_NAME).Error(ex);
            }

            return list;
        }

        /// <summary>
        /// A missing child gives the default.
        /// </summary>
        private string GetNodeText(XmlNode parent, string name, string defaultValue)
        {
            // The name is an XPath relative to parent, so it matches a direct child and the first
            // match wins. An element that is present but empty gives "", not the default.
            XmlNode node = parent.SelectSingleNode(name);
            return null == node ? defaultValue : node.InnerText;
        }
    }
}
