using FocusOutputPlugin;
using Xunit;

namespace Station.Tests.FocusOutputPlugin
{
    public class FocusOutputTests
    {
        [Fact]
        public void AMissingNativeModuleMakesTheOutputFail()
        {
            // PluginDoOutputSync reports any non-zero result as NG with ReUpload.
            FocusOutput output = new FocusOutput();
            Assert.Equal(-1, output.DoOutput("A1,B2{Enter}"));
        }
    }
}
