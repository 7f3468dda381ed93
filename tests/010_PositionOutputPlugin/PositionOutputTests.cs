/*
 * Checks that the position plug-in's DataFormat rewrites key tokens and writes code and weight as
 * string-valued JSON, and that DoOutput returns -1 without its native module.
 */
using PositionOutputPlugin;
using Xunit;

namespace Station.Tests.PositionOutputPlugin
{
    public class PositionOutputTests
    {
        [Fact]
        public void CodeKeysAndWeightAreSentAsJson()
        {
            DataFormat format = new DataFormat();
            // FormatKey turns {tab} and {enter} into {Tab} and {Enter}, and the weight 1500f is
            // written as "1500".
            Assert.Equal("{\"code\":\"A1{Tab}B2{Enter}\",\"weight\":\"1500\"}", format.FormatDataToJson(format.FormatKey("A1{tab}B2{enter}"), 1500f));
        }

        [Fact]
        public void AMissingNativeModuleIsReportedAsAnError()
        {
            PositionOutput output = new PositionOutput();
            Assert.Equal(-1, output.DoOutput("{\"code\":\"A1\",\"weight\":\"1.5\"}"));
        }
    }
}
