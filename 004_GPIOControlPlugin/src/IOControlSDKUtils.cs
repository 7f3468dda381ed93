using System;
using System.Runtime.InteropServices;

namespace GPIOControlPlugin
{
    /// <summary>
    /// Entry points of the native main-board IO library (IOControlSDK.dll, not rebuilt). Every
    /// call returns 0 on success and a native error code otherwise; the *_CS names are the C#
    /// bindings of the MV_IO_* exports.
    /// </summary>
    public class IOControlSDKUtils
    {
        private const string IOControlSDKDll = "IOControlSDK.dll";

        /// <summary>
        /// GPIO电平: LOW 0, HIGH 1, the integer levels stored in ParamModel.
        /// </summary>
        public enum MV_GIO_LEVEL
        {
            MV_GIO_LEVEL_LOW = 0,
            MV_GIO_LEVEL_HIGH = 1
        }

        /// <summary>
        /// 主板IO输出端口, counted from 0 by the library (config ports 1 - 8 are mapped by ComPortHandle).
        /// </summary>
        public enum MV_IO_MAINPORT_NUMBER
        {
            MV_MAINIO_PORT_1 = 0,
            MV_MAINIO_PORT_2,
            MV_MAINIO_PORT_3,
            MV_MAINIO_PORT_4,
            MV_MAINIO_PORT_5,
            MV_MAINIO_PORT_6,
            MV_MAINIO_PORT_7,
            MV_MAINIO_PORT_8
        }

        //初始化IO驱动
        [DllImport(IOControlSDKDll, EntryPoint = "MV_IO_WinIO_Init", CallingConvention = CallingConvention.StdCall)]
        public static extern int MV_IO_WinIO_Init_CS();

        //释放IO驱动
        [DllImport(IOControlSDKDll, EntryPoint = "MV_IO_WinIO_DeInit", CallingConvention = CallingConvention.StdCall)]
        public static extern int MV_IO_WinIO_DeInit_CS();

        //初始化主板IO
        [DllImport(IOControlSDKDll, EntryPoint = "MV_IO_MainIOInit", CallingConvention = CallingConvention.StdCall)]
        public static extern int MV_IO_MainIOInit_CS();

        //设置GPO输出极性, 1 PNP, 2 NPN
        [DllImport(IOControlSDKDll, EntryPoint = "MV_IO_SetMainGPO_NPN", CallingConvention = CallingConvention.StdCall)]
        public static extern int MV_IO_SetMainGPO_NPN_CS(int nType);

        //设置主板端口输出电平
        [DllImport(IOControlSDKDll, EntryPoint = "MV_IO_SetMainOutputLevel", CallingConvention = CallingConvention.StdCall)]
        public static extern int MV_IO_SetMainOutputLevel_CS(MV_IO_MAINPORT_NUMBER enPort, MV_GIO_LEVEL enLevel);
    }
}
