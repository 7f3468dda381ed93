/*
 * Tests the plugin manager by loading the test assembly itself as an output plugin. The
 * constructor copies the assembly into Plugins\FakeOutputPlugin with a description file, points
 * the shared CGatewayConfig at that folder and opens the outcome store. FakeOutputPlugin logs the
 * calls it receives in Calls and keeps the callbacks the manager hands it, while its static fields
 * let a test choose the output type, the sync upload state and the car code before loading. The
 * manager, the config and the store are singletons, so Dispose unloads all plugins, closes the
 * store and restores the previous plugins path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IPluginProtocol;
using PriteNex.Common;
using PriteNexServerWPF.Model;
using PriteNexServerWPF.Utils;
using Xunit;

namespace Station.Tests.PriteNexServerWPF
{
    /// <summary>
    /// A test-only output plugin: the test assembly itself is copied to
    /// Plugins\FakeOutputPlugin\FakeOutputPlugin.dll and loaded from there by the gateway.
    /// </summary>
    public class FakeOutputPlugin : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg, PluginHandleMethondInterface, PluginInterfaceFusionProcess
    {
        /// <summary>
        /// Each constructor call overwrites it; tests reach the instance the manager created
        /// through it, which works because that instance is of this same type, as the IsType assert
        /// shows.
        /// </summary>
        public static FakeOutputPlugin Last;
        /// <summary>
        /// Static so a test can set them before LoadPlugin creates the instance; they keep their
        /// values across tests, so the test constructor resets them.
        /// </summary>
        public static OutputTypeEnum OutputType = OutputTypeEnum.SYNC_TYPE;
        public static int SyncUploadState;
        /// <summary>
        /// Returned by SetTriggerInfo, so a test decides which car code the trigger is bound to.
        /// </summary>
        public static string BoundCarCode;
        /// <summary>
        /// The message last given to PluginDoOutputSync, parsed by the tests to check the car code
        /// that went out.
        /// </summary>
        public string LastMsg;

        /// <summary>
        /// Entries such as "PluginInit", "Msg=1101" or "Async=guid,flag", in call order; tests
        /// compare the order or search the log.
        /// </summary>
        public List<string> Calls = new List<string>();
        /// <summary>
        /// Set by the manager during loading; the tests check that all of them are set and call
        /// AsyncCallback and ImageFunc directly.
        /// </summary>
        public messageCallback MessageCallback;
        public componentMsgCallback ComponentMsgCallback;
        public OutputAsyncCallback AsyncCallback;
        public DebugInfoCallback DebugCallback;
        public WindowActivedCallback ActivedCallback;
        public Func<string, string> ImageFunc;
        public Func<int, string, string, string> MethodFunc;
        private LanguageTypeEnum _language;

        public FakeOutputPlugin()
        {
            Last = this;
        }

        public string m_strGuid { get; set; }
        public LanguageTypeEnum Language
        {
            get { return _language; }
            // Logging the setter shows that the language reaches the plugin before PluginInit.
            set { _language = value; Calls.Add("Language=" + value); }
        }
        public int PluginInit() { Calls.Add("PluginInit"); return 0; }
        public int PluginDeInit() { Calls.Add("PluginDeInit"); return 0; }
        public string GetErrorMessage(int nErrorType) { return ""; }
        public int SetUpdateHandle(int handle) { Calls.Add("SetUpdateHandle=" + handle); return 0; }
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult) { return 0; }
        public int SetPluginConfig(string strConfig) { Calls.Add("SetPluginConfig"); return 0; }
        public string GetPluginConfig() { return ""; }
        public int PluginDoOutput(string strMsg) { return 0; }
        public int PluginSetCallback(messageCallback callBackFunc) { MessageCallback = callBackFunc; return 0; }
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc) { ComponentMsgCallback = callBackFunc; return 0; }
        public OutputTypeEnum GetOutputType() { return OutputType; }
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            Calls.Add("Sync");
            LastMsg = strMsg;
            // ReUpload is asked for exactly when the state is nonzero, so -1 yields a failed row
            // marked for re-upload.
            return new OutputResponseMsgSync { UploadState = SyncUploadState, ReUpload = SyncUploadState != 0, Msg = "sync" };
        }
        /// <summary>
        /// Logs the guid and refreshStatus: a live output passes True, a re-upload from the store
        /// passes False.
        /// </summary>
        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus) { Calls.Add("Async=" + guid + "," + refreshStatus); }
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc) { AsyncCallback = callbackFunc; }
        public void SetDebugInfoCallback(DebugInfoCallback callback) { DebugCallback = callback; }
        public bool IsConfigsChanged() { return false; }
        public bool SaveConfigs() { return true; }
        public void SetActivedCallback(WindowActivedCallback func) { ActivedCallback = func; }
        public bool HandleComponentMsg(int nMsgType, string strMsg) { Calls.Add("Msg=" + nMsgType); return true; }
        public int SetImageDataFunc(Func<string, string> func) { ImageFunc = func; return 0; }
        public int SetMethondFunc(Func<int, string, string, string> func) { MethodFunc = func; return 0; }
        public int DoCodeFilter(string strCode) { return 0; }
        /// <summary>
        /// Logs only whether the trigger info carries "PackageId":7, then answers with the car code
        /// bound for the test.
        /// </summary>
        public string SetTriggerInfo(string strTriggerInfo) { Calls.Add("Trigger=" + strTriggerInfo.Contains("\"PackageId\":7")); return BoundCarCode; }
        public void SetCarCode(string strCarCode) { }
    }

    [Collection("PriteNexServerWPF")]
    public class PluginMangerTests : IDisposable
    {
        private const string Name = "FakeOutputPlugin";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gwpl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is built and put back in Dispose, since the config singleton is
        /// shared with other test classes.
        /// </summary>
        private readonly string _oldPluginsPath = SingleInstance<CGatewayConfig>.GetInstance().PluginsPath;
        private readonly CPluginManger _manger = SingleInstance<CPluginManger>.GetInstance();
        private readonly OutputMsgUtils _db = SingleInstance<OutputMsgUtils>.GetInstance();
        /// <summary>
        /// Handed to the store's Init; unlike the store tests, re-upload is switched on here.
        /// </summary>
        private readonly GatewayInfo _info = new GatewayInfo { IsReUploadEnable = true, ReUploadInterval = 3600, ReUploadDataKeepTime = 24 };

        public PluginMangerTests()
        {
            string pluginDir = Path.Combine(_dir, "Plugins", Name);
            Directory.CreateDirectory(pluginDir);
            // The copy carries the test assembly under the plugin's file name, so loading it
            // yields FakeOutputPlugin.
            File.Copy(typeof(FakeOutputPlugin).Assembly.Location, Path.Combine(pluginDir, Name + ".dll"));
            File.WriteAllText(Path.Combine(pluginDir, Name + ".bin"), "<PluginDescription><SerialNum>0b6c2f0e-7d43-4c1e-9a55-2f1f4f0c6a10</SerialNum><NameEn>Fake</NameEn></PluginDescription>");
            SingleInstance<CGatewayConfig>.GetInstance().PluginsPath = Path.Combine(_dir, "Plugins");
            Assert.Equal(0, _db.Init(_info, Path.Combine(_dir, "Gateway.db")));
            // Each test starts from a sync plugin that succeeds and has no car code bound.
            FakeOutputPlugin.OutputType = OutputTypeEnum.SYNC_TYPE;
            FakeOutputPlugin.SyncUploadState = 0;
            FakeOutputPlugin.BoundCarCode = "";
        }

        public void Dispose()
        {
            _manger.UnLoadlugins();
            _db.DeInit();
            SingleInstance<CGatewayConfig>.GetInstance().PluginsPath = _oldPluginsPath;
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void APluginIsLoadedFromThePluginsFolderWiredInitialisedAndUnloaded()
        {
            // Set before loading, so the new plugin receives the language as its first logged
            // call.
            _manger.SwitchLanguage(LanguageTypeEnum.en_US);
            Assert.Equal(0, _manger.LoadPlugin(Name));
            FakeOutputPlugin plugin = Assert.IsType<FakeOutputPlugin>(_manger.GetPlugin(Name));

            // The wiring order is language, PluginInit, then SetPluginConfig; the callbacks and
            // functions are handed over without being logged.
            Assert.Equal(new[] { "Language=en_US", "PluginInit", "SetPluginConfig" }, plugin.Calls);
            Assert.NotNull(plugin.MessageCallback);
            Assert.NotNull(plugin.ComponentMsgCallback);
            Assert.NotNull(plugin.AsyncCallback);
            Assert.NotNull(plugin.DebugCallback);
            Assert.NotNull(plugin.ActivedCallback);
            Assert.NotNull(plugin.ImageFunc);
            Assert.NotNull(plugin.MethodFunc);
            // Loading a name that is already loaded returns 21001 and does not initialise the
            // plugin again.
            Assert.Equal(21001, _manger.LoadPlugin(Name));

            _manger.UnLoadlugins();
            Assert.Null(_manger.GetPlugin(Name));
            // After unloading, the manager no longer returns the plugin, and PluginDeInit was the
            // instance's last call.
            Assert.Equal("PluginDeInit", plugin.Calls[plugin.Calls.Count - 1]);
        }

        [Fact]
        public void AMissingPluginIsNotLoaded()
        {
            // A name without a plugin folder returns -1 and leaves the list of loaded names empty.
            Assert.Equal(-1, _manger.LoadPlugin("MissingOutputPlugin"));
            Assert.Empty(_manger.GetPluginNames());
        }

        [Fact]
        public void ASyncPluginsOutcomeIsStoredAtOnce()
        {
            // State -1 makes the fake report failure and ask for re-upload, which the stored row
            // must keep.
            FakeOutputPlugin.SyncUploadState = -1;
            _manger.LoadPlugin(Name);

            // OutputFusionResult returns 0 even though the plugin failed; the outcome is saved
            // under the FusionResultIndex and the plugin's name.
            Assert.Equal(0, _manger.OutputFusionResult("{\"FusionResultIndex\":\"idx-s\"}"));

            Assert.Contains("Sync", FakeOutputPlugin.Last.Calls);
            OutputFusionResultEntity entity = _db.GetOutputResult("idx-s", Name);
            Assert.Equal(-1, entity.UploadState);
            Assert.Equal("sync", entity.Response);
            Assert.True(entity.ReUpload);
        }

        [Fact]
        public void AnAsyncPluginAnswersLaterAndIsSentAgainWhenItAsksForReUpload()
        {
            FakeOutputPlugin.OutputType = OutputTypeEnum.ASYNC_TYPE;
            _manger.LoadPlugin(Name);
            FakeOutputPlugin plugin = FakeOutputPlugin.Last;

            _manger.OutputFusionResult("{\"FusionResultIndex\":\"idx-a\"}");
            // The fusion index travels as the guid and refreshStatus is True; the row waits until
            // the plugin answers.
            Assert.Equal("Async=idx-a,True", plugin.Calls[plugin.Calls.Count - 1]);
            Assert.Equal(OutputMsgUtils.UPLOAD_STATE_WAITING, _db.GetOutputResult("idx-a", Name).UploadState);

            // The plugin answers through the callback the manager gave it, and that updates the
            // stored row.
            plugin.AsyncCallback(new OutputResponseMsgAsync { Guid = "idx-a", UploadState = 3, ReUpload = true, Msg = "timeout" });
            Assert.Equal(3, _db.GetOutputResult("idx-a", Name).UploadState);

            // ReUploadOutputResult returns how many rows it sent again; the resend passes
            // refreshStatus False.
            Assert.Equal(1, _db.ReUploadOutputResult());
            Assert.Equal("Async=idx-a,False", plugin.Calls[plugin.Calls.Count - 1]);
        }

        [Fact]
        public void TheCarCodeBoundToTheTriggerGoesOutWithTheResult()
        {
            FakeOutputPlugin.BoundCarCode = "C42";
            _manger.LoadPlugin(Name);

            // The trigger info goes to the plugin along with the result, and the car code it
            // returns is written into the JSON the plugin receives.
            _manger.OutputFusionResult("{\"FusionResultIndex\":\"idx-c\",\"PackageId\":7}");

            Assert.Contains("Trigger=True", FakeOutputPlugin.Last.Calls);
            Assert.Equal("C42", Newtonsoft.Json.JsonConvert.DeserializeObject<ProtocolStruct.FusionResult>(FakeOutputPlugin.Last.LastMsg).CarCode);

            // The client's re-upload of a stored result takes no car code from the live trigger.
            FakeOutputPlugin.Last.Calls.Clear();
            // The second argument marks a re-upload from the store: SetTriggerInfo is not called
            // and CarCode stays empty.
            _manger.OutputFusionResult("{\"FusionResultIndex\":\"idx-old\",\"PackageId\":7}", true);
            Assert.DoesNotContain(FakeOutputPlugin.Last.Calls, c => c.StartsWith("Trigger="));
            Assert.Equal("", Newtonsoft.Json.JsonConvert.DeserializeObject<ProtocolStruct.FusionResult>(FakeOutputPlugin.Last.LastMsg).CarCode);
        }

        [Fact]
        public void WhenTheStatusMovesOnlyThePluginThatWasShownGetsTheClearingHandle()
        {
            // A second plugin folder without a description file; it still loads, as the cast below
            // relies on.
            string other = Path.Combine(_dir, "Plugins", "FakeOutputPlugin2");
            Directory.CreateDirectory(other);
            File.Copy(typeof(FakeOutputPlugin).Assembly.Location, Path.Combine(other, "FakeOutputPlugin2.dll"));
            _manger.LoadPlugin(Name);
            _manger.LoadPlugin("FakeOutputPlugin2");
            FakeOutputPlugin shown = (FakeOutputPlugin)_manger.GetPlugin(Name);
            FakeOutputPlugin next = (FakeOutputPlugin)_manger.GetPlugin("FakeOutputPlugin2");

            _manger.SetShowStatusPlugin(Name);
            // With a show status plugin chosen, SetUpdateHandle reaches it and returns 0.
            Assert.Equal(0, _manger.SetUpdateHandle(100));
            _manger.SetShowStatusPlugin("FakeOutputPlugin2");
            // The clearing handle reaches the plugin that was last given a handle, even though the
            // show status has already moved to the other plugin.
            _manger.ClearAllPluginsRenderHandle(-1);
            _manger.SetShowStatusPlugin(string.Empty);

            // 100 comes from setting the handle and -1 from clearing it; the newly shown plugin
            // never had a handle, so it is not cleared either.
            Assert.Equal(new[] { "SetUpdateHandle=100", "SetUpdateHandle=-1" }, shown.Calls.FindAll(c => c.StartsWith("SetUpdateHandle")));
            Assert.DoesNotContain(next.Calls, c => c.StartsWith("SetUpdateHandle"));
        }

        [Fact]
        public void ABodyThatIsNoFusionResultReachesNoPluginAndOtherMessagesDo()
        {
            _manger.LoadPlugin(Name);
            FakeOutputPlugin plugin = FakeOutputPlugin.Last;

            // A body that does not parse as a fusion result returns -1 and reaches no plugin,
            // while a component message still reaches the loaded plugin.
            Assert.Equal(-1, _manger.OutputFusionResult("not json"));
            _manger.HandleComponentMsg(1101, "{}");

            Assert.DoesNotContain("Sync", plugin.Calls);
            Assert.Contains("Msg=1101", plugin.Calls);
        }

        [Fact]
        public void TheImageFuncGivesTheFileAsBase64AndNothingForAMissingFile()
        {
            _manger.LoadPlugin(Name);
            string image = Path.Combine(_dir, "over.jpg");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

            // The Base64 text of the bytes 1, 2, 3 is "AQID"; a path that does not exist gives the
            // empty string instead of an exception.
            Assert.Equal("AQID", FakeOutputPlugin.Last.ImageFunc(image));
            Assert.Equal("", FakeOutputPlugin.Last.ImageFunc(image + ".missing"));
        }
    }
}
