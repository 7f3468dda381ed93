/*
 * Tests the gateway configuration. GatewayConfigInit creates the file with defaults when it is
 * absent and loads it otherwise, and SaveConfigFile writes GatewayInfo back. SetPluginEnable keeps
 * the status plugins among the enabled ones, and GetPluginDescription lists the plugin folders
 * under PluginsPath. Each test owns a fresh temp folder made in the constructor and removed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriteNexServerWPF.Utils;
using ProtocolStruct;
using Xunit;

namespace Station.Tests.PriteNexServerWPF
{
    /// <summary>
    /// Classes in the same xUnit collection run one after another, not in parallel; the plugin
    /// manager tests share this collection and change shared singletons.
    /// </summary>
    [Collection("PriteNexServerWPF")]
    public class GatewayConfigTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, so tests never read each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gw-" + Guid.NewGuid().ToString("N"));

        public GatewayConfigTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ConfigIsCreatedWithDefaultsThenSavedAndReadBack()
        {
            string path = Path.Combine(_dir, "Configs", "PriteNexCfg.xml");
            CGatewayConfig config = new CGatewayConfig();
            // Neither the Configs folder nor the file exists yet; Init creates the file with an
            // empty plugin list and re-upload off.
            config.GatewayConfigInit(path);
            Assert.True(File.Exists(path));
            Assert.Empty(config.GatewayInfo.ListEnablePlugins);
            Assert.False(config.GatewayInfo.IsReUploadEnable);

            config.GatewayInfo.ListEnablePlugins.AddRange(new[] { "UdpOutputPlugin", "HttpOutputPlugin" });
            config.GatewayInfo.OutputStatusPlugin = "HttpOutputPlugin";
            config.GatewayInfo.ShowStatusPlugin = "UdpOutputPlugin";
            config.GatewayInfo.IsReUploadEnable = true;
            config.GatewayInfo.ReUploadInterval = 30;
            config.GatewayInfo.ReUploadDataKeepTime = 48;
            // SaveConfigFile reports success as 0.
            Assert.Equal(0, config.SaveConfigFile());

            CGatewayConfig read = new CGatewayConfig();
            read.GatewayConfigInit(path);
            Assert.Equal(new[] { "UdpOutputPlugin", "HttpOutputPlugin" }, read.GatewayInfo.ListEnablePlugins);
            Assert.Equal("HttpOutputPlugin", read.GatewayInfo.OutputStatusPlugin);
            Assert.Equal("UdpOutputPlugin", read.GatewayInfo.ShowStatusPlugin);
            Assert.True(read.GatewayInfo.IsReUploadEnable);
            Assert.Equal(30, read.GatewayInfo.ReUploadInterval);
            Assert.Equal(48, read.GatewayInfo.ReUploadDataKeepTime);
            // Never set directly: it follows from the enabled plugin list not being empty.
            Assert.True(read.GatewayInfo.IsPluginEnable);
        }

        [Fact]
        public void DisablingAStatusPluginMovesTheStatusToTheFirstEnabledOne()
        {
            CGatewayConfig config = new CGatewayConfig();
            config.GatewayConfigInit(Path.Combine(_dir, "PriteNexCfg.xml"));
            // Enabling the first plugin also makes it the show status plugin, since none was set
            // before.
            config.SetPluginEnable("A", true);
            Assert.Equal("A", config.GatewayInfo.ShowStatusPlugin);
            config.SetPluginEnable("B", true);
            config.GatewayInfo.OutputStatusPlugin = "B";

            // Disabling B, the output status plugin, moves the output status to A, the first
            // plugin left in the list.
            config.SetPluginEnable("B", false);
            Assert.Equal(new[] { "A" }, config.GatewayInfo.ListEnablePlugins);
            Assert.Equal("A", config.GatewayInfo.OutputStatusPlugin);
            Assert.Equal("A", config.GatewayInfo.ShowStatusPlugin);

            config.SetPluginEnable("A", false);
            // With no plugin left, the status plugin becomes the empty string and IsPluginEnable
            // turns false.
            Assert.Equal("", config.GatewayInfo.OutputStatusPlugin);
            Assert.False(config.GatewayInfo.IsPluginEnable);
        }

        [Fact]
        public void OnlyPluginFoldersWithTheirDllAndDescriptionAreListed()
        {
            string plugins = Path.Combine(_dir, "Plugins");
            // Three folders: one with a dll and a description, one with a dll only, and one empty;
            // only the first is expected in the list.
            WritePlugin(plugins, "UdpOutputPlugin", true);
            WritePlugin(plugins, "NoDescription", false);
            Directory.CreateDirectory(Path.Combine(plugins, "Empty"));

            CGatewayConfig config = new CGatewayConfig();
            config.GatewayConfigInit(Path.Combine(_dir, "PriteNexCfg.xml"));
            config.PluginsPath = plugins;
            // Listing the name as enabled in the config is what makes PluginEnable true on the
            // description below.
            config.GatewayInfo.ListEnablePlugins.Add("UdpOutputPlugin");

            List<PluginDesc> list = config.GetPluginDescription();
            PluginDesc desc = Assert.Single(list);
            Assert.Equal("UdpOutputPlugin", desc.PluginModuleName);
            // NameEn from the .bin xml becomes PluginNameEn, and SerialNum becomes
            // PluginSerialNum.
            Assert.Equal("UDP output", desc.PluginNameEn);
            Assert.Equal("11111111-2222-3333-4444-555555555555", desc.PluginSerialNum);
            Assert.True(desc.PluginEnable);
        }

        internal static void WritePlugin(string plugins, string name, bool withDescription)
        {
            string dir = Path.Combine(plugins, name);
            Directory.CreateDirectory(dir);
            // An empty file is enough: the listing only needs the .dll to exist, as the first test
            // shows.
            File.WriteAllText(Path.Combine(dir, name + ".dll"), "");
            if (withDescription)
            {
                // The description is xml in a .bin file named after the folder.
                File.WriteAllText(Path.Combine(dir, name + ".bin"),
                    "<PluginDescription><SerialNum>11111111-2222-3333-4444-555555555555</SerialNum><PluginType>Output</PluginType>"
                    + "<NameCh>UDP output</NameCh><NameEn>UDP output</NameEn><PluginVersion>1.0</PluginVersion></PluginDescription>");
            }
        }
    }
}
