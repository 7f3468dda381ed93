using System.Text;
using Xunit;

namespace Station.Tests.SerialOutputPlugin
{
    public class SerialOutputTests
    {
        // No serial port can be opened here: this checks the error path the plug-in's output rests on.
        [Fact]
        public void APortThatDoesNotExistGivesTheErrorCodeNotACrash()
        {
            global::SerialOutputPlugin.SerialOutput serialOutput = new global::SerialOutputPlugin.SerialOutput();
            try
            {
                // As SerialProtocol.InitConfig / SaveConfigs open it: -1 is shown as NG and blocks the save.
                Assert.Equal(-1, serialOutput.Init("COM250", 9600));
                // As PluginDoOutputSync sends: -1 is "Fail", NG and ReUpload.
                Assert.Equal(-1, serialOutput.SendData(Encoding.Default.GetBytes("A1,B2\r\n")));
            }
            finally
            {
                serialOutput.DeInit();
            }
        }
    }
}
