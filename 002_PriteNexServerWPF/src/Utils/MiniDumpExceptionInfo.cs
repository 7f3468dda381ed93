/*
 * Sequential, 4-byte-packed layout fixes field order and alignment, so native code can read these
 * exception fields directly.
 */
using System;
using System.Runtime.InteropServices;

namespace PriteNexServerWPF.Utils
{
    //异常信息获取结构体 
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MiniDumpExceptionInfo
    {
        public int ThreadId;
        public IntPtr ExceptionPointers;
        public bool ClientPointers;
    }
}
