/*
 * Wraps SoftDogDetectDll through P/Invoke. Each public method calls its private import inside
 * try/catch, logs any exception, including corrupted-state ones, and returns -1, IntPtr.Zero or
 * nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Runtime.ExceptionServices;

namespace CodeMasterCli.Utils
{
    public class SoftDogDetectDllUtils
    {
		#region SoftDogDetectDLL
		[DllImport("SoftDogDetectDll.dll", EntryPoint = "CM_Init", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		[HandleProcessCorruptedStateExceptions]
		static private extern int CMInitSDK(int featureId);

		[DllImport("SoftDogDetectDll.dll", EntryPoint = "CM_DeInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		[HandleProcessCorruptedStateExceptions]
		static private extern void CMDeInitSDK();

		[DllImport("SoftDogDetectDll.dll", EntryPoint = "CM_SetValidityCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		[HandleProcessCorruptedStateExceptions]
		static private extern void CMSetValidityCallbackSDK(ValidityCallBack callBack);

		[DllImport("SoftDogDetectDll.dll", EntryPoint = "CM_GetEncTime", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		[HandleProcessCorruptedStateExceptions]
		static private extern int CMGetEncTimeSDK();

		[DllImport("SoftDogDetectDll.dll", EntryPoint = "CM_GetEncVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		[HandleProcessCorruptedStateExceptions]
		static private extern IntPtr CMGetEncVersionSDK();
        #endregion

        #region SoftDogDetectDLL
        /// <summary>
        /// The native int result is returned unchanged. -1 is also what an exception produces, so
        /// callers cannot tell the two apart.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
		public static int CMInit(int featureId)
		{
			try
			{
				return CMInitSDK(featureId);
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static void CMDeInit()
		{
			try
			{
				CMDeInitSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
			}
		}

		/// <summary>
		/// Native code keeps only the function pointer. The caller must hold a reference to
		/// callBack while the DLL may still call it.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public static void CMSetValidityCallback(ValidityCallBack callBack)
		{
			try
			{
				CMSetValidityCallbackSDK(callBack);
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static int CMGetEncTime()
		{
			try
			{
				return CMGetEncTimeSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
				return -1;
			}
		}

		/// <summary>
		/// Returns a raw native pointer with no length. Reading it is left to the caller, and
		/// IntPtr.Zero means the call threw.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public static IntPtr CMGetEncVersion()
		{
			try
			{
				return CMGetEncVersionSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<Logger>.GetInstance().log.Error(ex);
				return IntPtr.Zero;
			}
		}
		#endregion

		/// <summary>
		/// Signature for the callback passed to CMSetValidityCallback, which takes three ints from
		/// native code.
		/// </summary>
		public delegate void ValidityCallBack(int id, int type, int time);
    }
}
