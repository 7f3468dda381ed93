using JaltaTra.Model.MVDEncMonitor;
using System;
using System.Runtime.InteropServices;

namespace JaltaTra.Utils
{
    /// <summary>
    /// The native licence monitor library, which works on the licence runtime (hasplms/hasplmv). It is
    /// not part of this repository and is not rebuilt: without it every call throws
    /// DllNotFoundException, which the callers report as a failure. The DLL name is not in the
    /// sources; "MVDEncMonitor.dll" beside the exe is the name chosen here.
    /// </summary>
    public static class MVDEncMonitor
    {
        private const string MonitorDll = "MVDEncMonitor.dll";

        /// <summary>
        /// Online activation of a product key at the activation server url. keyId is an ANSI string in
        /// unmanaged memory (the soft key to activate) or IntPtr.Zero. 0 means success.
        /// </summary>
        [DllImport(MonitorDll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MVD_OnlineActivition(string productKey, string url, IntPtr reserved, IntPtr keyId);

        /// <summary>
        /// Copies the last native error text into the 512-byte buffer.
        /// </summary>
        [DllImport(MonitorDll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MVD_GetLastErrorMsg(byte[] errorMsg);

        /// <summary>
        /// Applies the text of a .v2c licence file. 0 means success.
        /// </summary>
        [DllImport(MonitorDll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MVD_UpdateLicenseInfo(string licenseInfo);

        /// <summary>
        /// Writes the requested information (c2v, fingerprint...) as NUL-terminated text into infoBuf.
        /// 0x8014000C means the buffer is too small; infoLen then holds the size needed.
        /// </summary>
        [DllImport(MonitorDll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MVD_GetInfo(MVD_ENC_INFO_CMD_TYPE enCmd, MVD_ENC_INFO_SCOPE_TYPE enScope, string keyId, byte[] infoBuf, ref UInt32 infoLen);

        /// <summary>
        /// Fills licenseInfo, unmanaged memory of Marshal.SizeOf(MVD_ENC_LICENSE_INFO) bytes, with the
        /// licence information (keys, products, features) of the scope given in config. 0 means
        /// success.
        /// </summary>
        [DllImport(MonitorDll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MVD_GetLicenseInfo(ref MVD_ENC_INFO_CUSTOM_CONFIG config, IntPtr licenseInfo);

        /// <summary>
        /// 判断网络连接状态
        /// </summary>
        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int description, int reservedValue);
    }
}
