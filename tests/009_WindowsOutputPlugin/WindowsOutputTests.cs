/*
 * Checks the Windows output plug-in: DataFormat flattens a FusionResult into JSON whose values are
 * all strings, and DoOutput returns -1 when its native module is missing.
 */
using Newtonsoft.Json;
using ProtocolStruct;
using WindowsOutputPlugin;
using Xunit;

namespace Station.Tests.WindowsOutputPlugin
{
    public class WindowsOutputTests
    {
        [Fact]
        public void AResultIsSentAsFlatJsonOfStrings()
        {
            // Only the weight and volume fields are set; the whole number 1250 must print as
            // "1250", with no decimal part.
            FusionResult result = JsonConvert.DeserializeObject<FusionResult>(
                "{\"WeightInfo\":{\"WeightValue\":1250},\"VolumeInfo\":{\"Length\":10,\"Width\":5,\"Height\":2,\"VolumeValue\":100}}");
            Assert.Equal("{\"code\":\"A1;B2\",\"weight\":\"1250\",\"length\":\"10\",\"width\":\"5\",\"height\":\"2\",\"volume\":\"100\"}",
                new DataFormat().FormatDataToJson(result, "A1;B2"));
        }

        [Fact]
        public void AMissingNativeModuleMakesTheOutputFail()
        {
            // PluginDoOutputSync reports any non-zero result as NG with ReUpload.
            Assert.Equal(-1, new WindowsOutput().DoOutput("{\"code\":\"A1\"}"));
        }
    }
}
