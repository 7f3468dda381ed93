/*
 * P/Invoke declarations for the three entry points of the native output module: initialize with a
 * file name, deinitialize, and send a message. Strings are marshaled as ANSI with the stdcall
 * convention. WindowsOutputMessage returns a raw pointer that WindowsOutput converts into a
 * managed string.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace WindowsOutputPlugin
{
    public class WindowsOutputDll
    {
        [DllImport(@".\Components\PriteNexServer\Plugins\WindowsOutputPlugin\WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int WindowsOutputInit(string strFileName);

        [DllImport(@".\Components\PriteNexServer\Plugins\WindowsOutputPlugin\WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern void WindowsOutputDeInit();

        [DllImport(@".\Components\PriteNexServer\Plugins\WindowsOutputPlugin\WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern IntPtr WindowsOutputMessage(string strData);
    }
}
