/*
 * Covers the plug-in contract types. PluginInfoConfig saves plug-in parameters and three key-value
 * template lists to an XML file and reads them back, a corrupt config falls back to an empty
 * parameter list, and PluginDescriptionConfig reads a description file. FusionDataFormatTests
 * build a FusionResult holding one camera's codes, a weight and a length, then check how codes are
 * filtered and joined and how the template and token methods turn templates into text and bytes.
 * Temp files are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IPluginProtocol;
using ProtocolStruct;
using Xunit;

namespace Station.Tests.IPluginProtocol
{
    public class PluginConfigTests
    {
        /// <summary>
        /// Builds a one-row template list whose Key tells the three lists apart after the round
        /// trip.
        /// </summary>
        private static KeyValueTempleManger Templates(string key)
        {
            KeyValueTempleManger templates = new KeyValueTempleManger();
            templates.ListKeyValueTemple.Add(new KeyValueTemple { ID = "1", Key = key, Value = "{code}", ValueType = "string" });
            return templates;
        }

        [Fact]
        public void ParamsAndTheThreeTemplateListsRoundTripThroughTheConfigFile()
        {
            PluginInfo info = new PluginInfo();
            // Every field is filled, including the ParamValues list, so each one can be checked
            // after reloading.
            info.PlguinConfig.PluginParams.Add(new PluginParam { ParamKey = "Port", ParamType = "int", ParamMin = "1", ParamMax = "65535", ParamValues = new List<string> { "a", "b" }, ParamValue = "9000" });
            // A single-space value checks that whitespace survives the save and load instead of
            // being trimmed.
            info.PlguinConfig.PluginParams.Add(new PluginParam { ParamKey = "MiddleDelimiter", ParamType = "string", ParamValue = " " });
            // A GUID file name keeps the path unique; the file does not exist until DoSaveTofile
            // writes it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".Config.xml");
            try
            {
                PluginInfoConfig config = new PluginInfoConfig();
                config.LoadParamsByPluginInfo(info);
                config.LoadParamsKeyValueTemple(Templates("body"));
                config.LoadParamsHeaderKeyValueTemple(Templates("header"));
                config.LoadParamsParamsKeyValueTemple(Templates("query"));
                config.DoSaveTofile(path);

                // The path constructor loads the saved file, so every read below comes from disk
                // and not from the config that wrote it.
                PluginInfoConfig read = new PluginInfoConfig(path);
                PluginParam param = read.CopyToPluginInfo().PlguinConfig.PluginParams[0];
                Assert.Equal(new[] { "Port", "int", "1", "65535", "9000" }, new[] { param.ParamKey, param.ParamType, param.ParamMin, param.ParamMax, param.ParamValue });
                Assert.Equal(new[] { "a", "b" }, param.ParamValues);
                Assert.Equal(" ", read.CopyToPluginInfo().PlguinConfig.PluginParams[1].ParamValue);
                KeyValueTemple body = read.GetKeyValueParamFromXML().ListKeyValueTemple[0];
                Assert.Equal(new[] { "1", "body", "{code}", "string" }, new[] { body.ID, body.Key, body.Value, body.ValueType });
                Assert.Equal("header", read.GetHeaderKeyValueParamFromXML().ListKeyValueTemple[0].Key);
                Assert.Equal("query", read.GetParamsKeyValueParamFromXML().ListKeyValueTemple[0].Key);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ACorruptConfigFileFallsBackToTheEmptyLayout()
        {
            string path = Path.GetTempFileName();
            // The unclosed elements make the XML unparsable.
            File.WriteAllText(path, "<Config><Plugin>");
            try
            {
                // The constructor must not throw, and the parameter list must come back empty.
                Assert.Empty(new PluginInfoConfig(path).CopyToPluginInfo().PlguinConfig.PluginParams);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PluginDescriptionIsReadFromTheBinFileAndAMissingFileFails()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<PluginDescription><SerialNum>G-1</SerialNum><NameEn>Udp</NameEn><PluginVersion>1.0</PluginVersion></PluginDescription>");
            try
            {
                PluginDescriptionConfig desc = new PluginDescriptionConfig();
                // 0 means loaded; the description elements are then exposed as fields whose
                // InnerText holds each element's text.
                Assert.Equal(0, desc.LoadPluginDesConfig("Udp", path));
                Assert.Equal("G-1", desc.m_xnConfigSerialNum.InnerText);
                Assert.Equal("Udp", desc.m_xnConfigNameEn.InnerText);
                Assert.Equal(-1, new PluginDescriptionConfig().LoadPluginDesConfig("Udp", path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class FusionDataFormatTests
    {
        private static FusionResult Result(params string[] codes)
        {
            FusionResult result = new FusionResult();
            List<CodeResult> list = new List<CodeResult>();
            foreach (string code in codes)
            {
                // Any code named "BAD" is marked NG and every other code OK, so the tests can mix
                // good and failed reads.
                list.Add(new CodeResult { CodeValue = code, CodeStatus = code == "BAD" ? "NG" : "OK" });
            }
            // All codes go into a single CodeResultsList for one camera.
            result.CodeInfo.CodeResults = new List<CodeResultsList> { new CodeResultsList { CodeResult = list, CameraName = "Cam1" } };
            result.WeightInfo.WeightValue = 1.5f;
            result.VolumeInfo.Length = 30;
            return result;
        }

        [Fact]
        public void OnlyCodesReadOkAreJoined()
        {
            // The padded " A " and the NG "BAD" check that codes are trimmed and NG codes dropped:
            // joined with "," the result is "A,B", and joined with "" it is "AB".
            CodeResultsStruct codes = Result(" A ", "BAD", "B").CodeInfo;
            Assert.Equal("A,B", codes.GetAllCodeString(","));
            Assert.Equal("AB", codes.GetAllCodeString(""));
            Assert.Equal(new[] { "A", "B" }, codes.GetAllCodeList());
        }

        [Fact]
        public void TemplateIsFilledWithTheResultAndBinaryTokens()
        {
            FusionDataFormat format = new FusionDataFormat();
            // Known tokens are filled: 1.5f prints as "1.5" and Length 30 as "30". The unknown
            // token {unknown} stays as written, and FormatBinary turns {0x0D} into a carriage
            // return.
            string data = format.FormatData(Result("A"), "A", "{code};{weight};{length};{unknown}{0x0D}", "", "", "NoRead");
            Assert.Equal("A;1.5;30;{unknown}\r", format.FormatBinary(data));
            // FormatBinary2Byte accepts both "0x" and "0X" and returns raw bytes: 0x02, 'A', 0x03.
            Assert.Equal(new byte[] { 0x02, (byte)'A', 0x03 }, format.FormatBinary2Byte("{0x02}A{0X03}"));
        }

        [Fact]
        public void CodeTemplateNumbersTheCodesAndFillsMissingOnesWithNoRead()
        {
            // The code template numbers the codes of "A|B", split on "|": {code1} is A, {code2} is
            // B, and {code3} has no code so it takes "NR". The filled text then replaces {code} in
            // "<{code}>".
            string data = new FusionDataFormat().FormatData(Result("A", "B"), "A|B", "<{code}>", "|", "{code2}-{code1}-{code3}", "NR");
            Assert.Equal("<B-A-NR>", data);
        }

        [Fact]
        public void KeyTokensAreWrittenAsTheKeySimulatorTakesThem()
        {
            // Tokens are matched regardless of case and rewritten as {Enter} and {Tab}.
            Assert.Equal("A{Enter}{Tab}", new FusionDataFormat().FormatKey("A{enter}{TAB}"));
        }
    }
}
