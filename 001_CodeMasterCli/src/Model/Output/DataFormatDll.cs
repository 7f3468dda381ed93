/*
 * Formats data through a native module held by an integer handle. DataFormat creates the handle on
 * construction and sets a template and keys on it. It then passes source strings to GetDataResult
 * on the same handle, so state carries between calls. DataFormatDll binds the exports and wraps
 * each call so exceptions are logged and mapped to -1 or IntPtr.Zero.
 */
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;
using System;
using System.Runtime.ExceptionServices;

namespace CodeMasterCli.Model.Output
{
    public class DataFormat
    {//数据格式化和数据过滤
        /// <summary>
        /// -1 means there is no native module, either before creation or after a failed create.
        /// </summary>
        int m_hFormatHandle = -1;
        public DataFormat()
        {
            SingleInstance<Logger>.GetInstance().log.DebugFormat("DataFormat Directory:{0}", System.Environment.CurrentDirectory);
            // DataFormatCreate is the first native call, so a missing DLL surfaces here as a
            // logged exception and a -1 handle.
            m_hFormatHandle = DataFormatDll.DataFormatCreate();

        }
        ~DataFormat()
        {
            DataFormatDll.DataFormatDelete(m_hFormatHandle);
        }

        public int SetDataTemplate(string strTemplate)
        {
            int nRet = 0;
            // Without a handle, both setters return 0 and make no native call; otherwise they
            // return the native code, or -1 from a caught exception.
            if (m_hFormatHandle != -1)
            {
                nRet = DataFormatDll.DataFormatSetTemplate(m_hFormatHandle, strTemplate);
            }
            return nRet;
        }
        public int SetDataKeys(string strKeys)
        {
            int nRet = 0;
            if (m_hFormatHandle != -1)
            {
                nRet = DataFormatDll.DataFormatSetKeys(m_hFormatHandle, strKeys);
            }
            return nRet;
        }

        public string GetDataResult(string strSrc)
        {
            string strRet = "";
            if (m_hFormatHandle != -1)
            {
                // The native reply is read as ANSI; a zero pointer, as returned after a caught
                // exception, yields null rather than the empty default.
                strRet = Marshal.PtrToStringAnsi(DataFormatDll.DataFormatGetData(m_hFormatHandle, strSrc));
            }
            return strRet;
        }

    }
    /// <summary>
    /// The declarations use ANSI strings and stdcall. The public wrappers carry
    /// HandleProcessCorruptedStateExceptions so native access violations can reach their catch
    /// blocks on .NET Framework, where they are logged.
    /// </summary>
    public class DataFormatDll
    {
        //创建模块，返回句柄
        [DllImport("DataFormat.dll", EntryPoint = "DataFormatCreate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int DataFormatCreateSDK();
        //删除模块
        [DllImport("DataFormat.dll", EntryPoint = "DataFormatDelete", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int DataFormatDeleteSDK(int nHandle);
        //设置数据格式化模板
        [DllImport("DataFormat.dll", EntryPoint = "DataFormatSetTemplate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int DataFormatSetTemplateSDK(int nHandle, string strTemplate);
        //设置数据格式化关键字
        [DllImport("DataFormat.dll", EntryPoint = "DataFormatSetKeys", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int DataFormatSetKeysSDK(int nHandle, string strTemplate);
        //获取数据格式化结果
        [DllImport("DataFormat.dll", EntryPoint = "DataFormatGetData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr DataFormatGetDataSDK(int nHandle, string strSrc);

        /// <summary>
        /// Returns -1 on any caught exception, the same value DataFormat uses for having no handle.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static int DataFormatCreate()
        {
            try
            {
                return DataFormatCreateSDK();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int DataFormatDelete(int nHandle)
        {
            try
            {
                return DataFormatDeleteSDK(nHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int DataFormatSetTemplate(int nHandle, string strTemplate)
        {
            try
            {
                return DataFormatSetTemplateSDK(nHandle, strTemplate);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int DataFormatSetKeys(int nHandle, string strTemplate)
        {
            try
            {
                return DataFormatSetKeysSDK(nHandle, strTemplate);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// Returning IntPtr.Zero on failure lets Marshal.PtrToStringAnsi produce null for the
        /// caller.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static IntPtr DataFormatGetData(int nHandle, string strSrc)
        {
            try
            {
                return DataFormatGetDataSDK(nHandle, strSrc);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return IntPtr.Zero;
            }
        }

    }
}
