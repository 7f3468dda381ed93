/*
 * Sends JSON text to a native focus-output module whose calls take no handle, so all FocusOutput
 * instances drive the same loaded module. InitFocus resets and starts it, DoOutput sends one
 * message, and SetTimeInterval passes a setting. Each method catches and logs exceptions,
 * including corrupted-state ones on .NET Framework through the attribute.
 */
using System;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;
using System.Runtime.ExceptionServices;

namespace CodeMasterCli.Model.Output
{
    public class FocusOutput
    {
        [DllImport("OutputModule/FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int FocusOutputInit();
        [DllImport("OutputModule/FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern void FocusOutputDeInit();
        [DllImport("OutputModule/FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int FocusOutputMessage(string strMsg);
        [DllImport("OutputModule/FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int FocusOutputSetTimeInterval(int nTime);

        [HandleProcessCorruptedStateExceptions]
        public int InitFocus()
        {
            try
            {
                // De-initializing first lets InitFocus be called again without a separate
                // DeInitFocus; non-zero native results are logged at debug level and returned as
                // they are.
                FocusOutputDeInit();
                int nRet = FocusOutputInit();
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", nRet);
                }

                return nRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void DeInitFocus()
        {
            try
            {
                FocusOutputDeInit();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public string DoOutput(string strJsonData)
        {
            try
            {
                // A native return of 0 gives "OK", any other code gives "FAILED", and an exception
                // gives an empty string, so callers see three outcomes.
                string strRet = "FAILED";
                if (FocusOutputMessage(strJsonData) == 0)
                {
                    strRet = "OK";
                }

                return strRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return "";
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetTimeInterval(int time)
        {
            try
            {
                // The interval is passed through unchanged; a non-zero native result is logged and
                // returned, and -1 also stands for a caught exception.
                int nRet = FocusOutputSetTimeInterval(time);
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", nRet);
                }

                return nRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }
    }
}
