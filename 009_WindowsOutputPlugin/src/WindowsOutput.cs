/*
 * Wraps the native output module behind integer status codes: 0 for success and -1 for failure.
 * Init must be called with the configuration path before DoOutput, and DeInit releases the module.
 * Exceptions from the native calls are logged and turned into -1.
 */
using System;
using PriteNex.Common;
using System.Runtime.InteropServices;

namespace WindowsOutputPlugin
{
    class WindowsOutput
    {
        public int Init(string xmlPath)
        {
            try
            {
                // The native return value is ignored, so only an exception counts as failure here.
                WindowsOutputDll.WindowsOutputInit(xmlPath);
                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(e.Message);
                return -1;
            }
        }

        public int DeInit()
        {
            try
            {
                WindowsOutputDll.WindowsOutputDeInit();
                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(e.Message);
                return -1;
            }
        }

        public int DoOutput(string msg)
        {
            string result = "";
            try
            {
                // The native call returns a pointer to an ANSI string. A null pointer becomes a
                // null string, and the Equals call then throws, which the catch turns into -1.
                result = Marshal.PtrToStringAnsi(WindowsOutputDll.WindowsOutputMessage(msg));
                // Only the exact reply "OK" counts as success. Any other text is logged and
                // returns -1.
                if (!result.Equals("OK"))
                {
                    SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").InfoFormat("[err={0}] windows output error", result);
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(e.Message);
                return -1;
            }
        }
    }
}
