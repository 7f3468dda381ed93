using System;
using System.Runtime.InteropServices;
using JaltaTra.Model.MVDEncMonitor;
using Xunit;

namespace Station.Tests.JaltaTra
{
    public class LicenceMonitorTests
    {
        // Sizes of the C structs the licence monitor fills (sequential, 4-byte fields and enums,
        // fixed arrays). A changed field or SizeConst would make the native side write past them.
        [Theory]
        [InlineData(typeof(MVD_ENC_FEATURE_INFO), 216)]
        [InlineData(typeof(MVD_ENC_PRODUCT_INFO), 7112)]
        [InlineData(typeof(MVD_ENC_KEY_INFO), 227688)]
        [InlineData(typeof(MVD_ENC_INFO_CUSTOM_CONFIG), 196)]
        public void NativeStructsKeepTheirLayout(Type type, int size)
        {
            Assert.Equal(size, Marshal.SizeOf(type));
        }

        [Fact]
        public void LicenseInfoKeepsItsLayoutWithThePointerSize()
        {
            // pNext, hostname[32], ip[32], nNumOfKeys, then 16 key infos and 16 reserved values.
            Assert.Equal(IntPtr.Size + 68, (int)Marshal.OffsetOf(typeof(MVD_ENC_LICENSE_INFO), "chKeyInfoList"));
            Assert.Equal(IntPtr.Size == 8 ? 3643152 : 3643144, Marshal.SizeOf(typeof(MVD_ENC_LICENSE_INFO)));
        }

        [Fact]
        public void WithoutTheLicenceMonitorNoKeyIsReported()
        {
            MVDEncMonitorUtil util = new MVDEncMonitorUtil();

            Assert.Equal(-1, util.GetKeyInfo());
            Assert.Equal("", util.GetAdminKey());
        }
    }
}
