extern alias CarId;

using System;
using CarId::TcpOutputPluginWithCarId;
using Xunit;

namespace Station.Tests.TcpOutputPluginWithCarId
{
    /// <summary>
    /// ProcessCarIdMsg reports through TcpProtocol, which Mono cannot load (WPF windows), so the frame
    /// parser itself is checked by building only. This is how SetProcessCarIdParam reads the frame's
    /// configured head, tail and function code.
    /// </summary>
    public class ProcessCarIdTests
    {
        [Theory]
        [InlineData("2 ABC 03", "02-00-03")]
        [InlineData("ZZ", "00")]
        public void HexSettingsBecomeFrameBytes(string setting, string bytes)
        {
            Assert.Equal(bytes, BitConverter.ToString(ProcessCarId.HexStringToByteArray(setting)));
        }
    }
}
