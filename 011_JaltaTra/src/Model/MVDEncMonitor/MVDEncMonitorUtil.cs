using JaltaTra.Utils;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace JaltaTra.Model.MVDEncMonitor
{
    // 以下枚举对应原始C代码，必须一一对应
    /// <summary>
    /// 加密信息类型
    /// </summary>
    public enum AUTH_INFO_OCCASION
    {
        /// <summary>
        /// The values must match the native definitions in order and number, because they cross
        /// into native code.
        /// </summary>
        AUTH_OCCASION_UNDEFINE = 0,
        AUTH_KEY_LIST,             // 查询指定指纹下所有授权硬件加密锁设备信息
        AUTH_KEY_JUDGY,            // 判断指定的硬件加密锁设备是否与指定的硬件指纹匹配
        AUTH_COLLECT_OLD_KEY,      // 指定硬件狗时采集
        AUTH_COLLECT_NEW_KEY       // 不指定硬件狗时采集

    };

    /// <summary>
    /// 客户信息结构体
    /// </summary>
    public struct MVD_ENC_CUSTOMER_INFO
    {
        /// <summary>
        /// Field order and the fixed sizes of the arrays set the native layout. Changing either one
        /// shifts every later field.
        /// </summary>
        public uint nProductID;
        /// <summary>
        /// Each ByValArray must hold exactly SizeConst elements when passed to native code. A
        /// shorter or null array breaks marshalling.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] chFirstName;              // 客户姓名简称
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] chLastName;               // 客户姓名简称
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] chPhoneNum;               // 客户电话
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chEmail;                  // 客户邮箱
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] chAddress;                // 客户地址
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] chDescription;
        /// <summary>
        /// Sixteen 32-bit values reserved by the native layout.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] nReserved;
    };

    /// <summary>
    /// 功能特性许可类型
    /// </summary>
    public enum MVD_ENC_FEATURE_LICENSE_TYPE
    {
        /// <summary>
        /// These values are read from native code, so their numbering must stay as it is.
        /// </summary>
        MVD_FEATURE_LICENSE_UNDEFINE = 0,
        MVD_FEATURE_LICENSE_PERPETUAL,          // 永久许可
        MVD_FEATURE_LICENSE_EXECUTIONS,         // 执行次数许可
        MVD_FEATURE_LICENSE_EXPIRATION,         // 到期许可
        MVD_FEATURE_LICENSE_PERIOD
    };

    /// <summary>
    /// 功能结构体
    /// </summary>
    public struct MVD_ENC_FEATURE_INFO
    {
        public uint nFeatureID;                 // 功能ID
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chFeatureName;            // 功能名称
        /// <summary>
        /// These flags are 32-bit ints rather than bool, to keep the native field width.
        /// </summary>
        public int bUsable;                     // 是否可用， 1：可用 0：禁用
        public int bExpired;                    // 是否过期，1：表示功能特性已经过期

        public int bDisabled;
        public MVD_ENC_FEATURE_LICENSE_TYPE enLicenseType;   // 功能对应的许可证类型
        public uint nAvailableCount;            // 许可证可用的执行次数

        /// <summary>
        /// Sixteen reserved 32-bit values that complete the native structure size.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(
            System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] nReserved;
    };

    /// <summary>
    /// Reads the licence keys of this computer through the native licence monitor
    /// (Utils.MVDEncMonitor). Nothing here decides whether a licence is valid: it only passes on
    /// what the monitor reports.
    /// </summary>
    public class MVDEncMonitorUtil
    {
        /// <summary>
        /// Licence information of the local host, valid only when _bHasLicenseInfo is true.
        /// </summary>
        private MVD_ENC_LICENSE_INFO _stLicenseInfo;
        private bool _bHasLicenseInfo = false;

        /// <summary>
        /// Reads the keys, products and features of the local host. Returns 0 on success, the native
        /// code on failure, or -1 when the monitor cannot be called (e.g. its DLL is missing).
        /// </summary>
        public int GetKeyInfo()
        {
            int nRet = -1;
            _bHasLicenseInfo = false;
            // The structure is several MB, so it is read from unmanaged memory rather than marshalled
            // on the stack.
            IntPtr pLicenseInfo = IntPtr.Zero;
            try
            {
                MVD_ENC_INFO_CUSTOM_CONFIG stConfig = new MVD_ENC_INFO_CUSTOM_CONFIG();
                stConfig.enScopeType = MVD_ENC_INFO_SCOPE_TYPE.MVD_INFO_SCOPE_LOCALHOST;
                stConfig.chScopeVal = new byte[64];
                stConfig.nReserved = new uint[32];
                pLicenseInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MVD_ENC_LICENSE_INFO)));
                nRet = Utils.MVDEncMonitor.MVD_GetLicenseInfo(ref stConfig, pLicenseInfo);
                if (0 == nRet)
                {
                    _stLicenseInfo = (MVD_ENC_LICENSE_INFO)Marshal.PtrToStructure(pLicenseInfo, typeof(MVD_ENC_LICENSE_INFO));
                    _bHasLicenseInfo = true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] get key info failed", nRet);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            finally
            {
                if (pLicenseInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pLicenseInfo);
                }
            }
            return nRet;
        }

        /// <summary>
        /// ID of the first soft key on this host that is not activated yet (MVD_IKEY_SL_ADMIN or
        /// MVD_IKEY_SL_ADMIN_UNLOCK), read by the last GetKeyInfo. "" when there is none.
        /// </summary>
        public string GetAdminKey()
        {
            if (!_bHasLicenseInfo || _stLicenseInfo.chKeyInfoList == null)
            {
                return "";
            }

            uint nNumOfKeys = Math.Min(_stLicenseInfo.nNumOfKeys, (uint)_stLicenseInfo.chKeyInfoList.Length);
            for (int i = 0; i < nNumOfKeys; i++)
            {
                MVD_ENC_KEY_INFO stKeyInfo = _stLicenseInfo.chKeyInfoList[i];
                if (stKeyInfo.enKeyType == MVD_ENC_KEY_TYPE.MVD_IKEY_SL_ADMIN || stKeyInfo.enKeyType == MVD_ENC_KEY_TYPE.MVD_IKEY_SL_ADMIN_UNLOCK)
                {
                    // The ID is NUL-terminated inside its 32 bytes.
                    int nLen = Array.IndexOf(stKeyInfo.chKeyID, (byte)0);
                    return Encoding.ASCII.GetString(stKeyInfo.chKeyID, 0, nLen < 0 ? stKeyInfo.chKeyID.Length : nLen);
                }
            }
            return "";
        }
    }
}
