/*
 * Wraps the native position-output functions so that callers get integer codes instead of
 * exceptions. A call returns 0 or -1, and the error message is logged before -1 is returned.
 */
using IPluginProtocol;
using PriteNex.Common;
using System;

namespace PositionOutputPlugin
{
    class PositionOutput
    {
        public int Init(int language)
        {
            try
            {
                // The native return value is not read, so a result of 0 means only that the call
                // returned without throwing.
                PositionOutputDll.PositionOutputInit(language);
                return 0;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] position output init error", ec.Message);
                return -1;
            }
        }

        public int DeInit()
        {
            try
            {
                PositionOutputDll.PositionOutputDeInit();
                return 0;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] position output deinit error", ec.Message);
                return -1;
            }
        }

        public int DoOutput(string msg)
        {
            try
            {
                int ret = PositionOutputDll.PositionOutputMessage(msg);
                // Any nonzero native result collapses to -1, so the native error code does not
                // reach the caller. For example, a native 3 is returned as -1.
                if (ret == 0)
                {
                    return 0;
                }
                
                return -1;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] position output message error", ec.Message);
                return -1;
            }
        }

        public int SetTimeInterval(int time)
        {
            try
            {
                // As with `Init`, the native result is ignored, and only an exception turns into
                // -1.
                PositionOutputDll.PositionOutputSetTimeInterval(time);
                return 0;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] position output set time interval error", ec.Message);
                return -1;
            }
        }
    }
}
