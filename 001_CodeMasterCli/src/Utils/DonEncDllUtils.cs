/*
 * Wraps a native lock library through P/Invoke and turns each native return code into a bool,
 * logging failures. GetLicense and GetBurnParam each record in the shared static CurDogType which
 * kind of lock answered, EXTERNAL or INTERNAL. DoCheckDogState and GetAbilityEx only query and
 * leave that field alone. Every public method answers false on any caught exception, including
 * native faults.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 加密锁工具类
    /// </summary>
    public class DonEncDllUtils
    {
        /// <summary>
        /// Stays DEFAULT until GetLicense or GetBurnParam succeeds. Later failures do not reset it,
        /// and whichever of the two succeeds last sets its value.
        /// </summary>
        public static DogType CurDogType = DogType.DEFAULT;

        [DllImport("DonEncDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CM_GetLicense([MarshalAs(UnmanagedType.LPStr)]string dongleName);
        [DllImport("DonEncDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CM_GetAbility(byte pLicenseBuf, uint nInBufLen, Byte[] pAbilityBuf, uint nOutBufLen);
        [DllImport("DonEncDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CM_GetAbilityEx(Byte[] pAbilityBuf, uint nOutBufLen);
        [DllImport("DonEncDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CM_CheckRunStat(ref Int32 pnRunStat);
        [DllImport("DonEncDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CM_GetBurnParam();

        /// <summary>
        /// 获取License
        /// </summary>
        /// <param name="dongleName"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static bool GetLicense(String dongleName)
        {
            try
            {
                //获取License最大尝试2次
                Int32 ret = CM_GetLicense(dongleName);

                // A non-zero code triggers exactly one retry. Only a second failure is logged and
                // returned as false.
                if (0 != ret)
                {
                    ret = CM_GetLicense(dongleName);
                    if (0 != ret)
                    {
                        Logger.GetInstance().log.ErrorFormat("[ret={0}]", ret);
                        return false;
                    }
                }

                CurDogType = DogType.EXTERNAL;
                return true;
            }
            catch (Exception exception)
            {
                Logger.GetInstance().log.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// This attribute lets the catch below receive corrupted-state exceptions, such as access
        /// violations raised inside the native library. Without it, those would bypass the catch
        /// and end the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static bool DoCheckDogState()
        {
            try
            {
                int curState = 0;
                int state = CM_CheckRunStat(ref curState);
                // Both conditions must hold: the call returns 0 and reports a positive run state.
                // A zero or negative state fails even when the call itself succeeded.
                if (state == 0 && curState > 0)
                {
                    return true;
                }
                else
                {
                    Logger.GetInstance().log.ErrorFormat("[ret={0},state={1}]", state, curState);
                    return false;
                }
            }
            catch (Exception exception)
            {
                Logger.GetInstance().log.Error(exception);
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static bool GetBurnParam()
        {
            try
            {
                //获取CM_GetBurnParam
                Int32 ret = CM_GetBurnParam();
                if (ret == 0)
                {
                    CurDogType = DogType.INTERNAL;
                    return true;
                }
                else
                {
                    Logger.GetInstance().log.ErrorFormat("[ret={0}]", ret);
                    return false;
                }
            }
            catch (Exception exception)
            {
                Logger.GetInstance().log.Error(exception);
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static bool GetAbilityEx()
        {
            try
            {
                const Int32 cIntSize = 22;
                Byte[] iAbilityOutBuf = new Byte[cIntSize];
                int ret = CM_GetAbilityEx(iAbilityOutBuf, (UInt32)iAbilityOutBuf.Length);
                if (ret == 0)
                {
                    int local = iAbilityOutBuf[0];
                    int sIPerm = iAbilityOutBuf[2];

                    // Only bytes 0 and 2 are read, and success needs both to equal 1. A zero
                    // return code with any other values falls through to false without a log
                    // entry.
                    if (1 == local && 1 == sIPerm)
                    {
                        return true;
                    }
                }
                else
                {
                    Logger.GetInstance().log.ErrorFormat("[ret={0}]", ret);
                }
            }
            catch (Exception exception)
            {
                Logger.GetInstance().log.Error(exception);
            }

            return false;
        }

        /// <summary>
        /// 加密锁类型（嵌入式&外置式）
        /// </summary>
        public enum DogType
        {
            /// <summary>
            /// The underlying values are 0, 1 and 2, in declaration order.
            /// </summary>
            DEFAULT = 0,
            INTERNAL,
            EXTERNAL,
        }
    }
}
