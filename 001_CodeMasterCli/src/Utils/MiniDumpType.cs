/*
 * Flag values for the DbgHelp MINIDUMP_TYPE options; being [Flags], they combine with bitwise OR,
 * e.g. WithDataSegs | WithHandleData gives 0x5.
 */
using System;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 转储文件类型 (DbgHelp MINIDUMP_TYPE)
    /// </summary>
    [Flags]
    public enum MiniDumpType
    {
        /// <summary>
        /// Zero adds nothing, so HasFlag(Normal) is true for every value.
        /// </summary>
        Normal = 0x00000000,
        WithDataSegs = 0x00000001,
        WithFullMemory = 0x00000002,
        WithHandleData = 0x00000004,
        FilterMemory = 0x00000008,
        ScanMemory = 0x00000010,
        WithUnloadedModules = 0x00000020,
        WithIndirectlyReferencedMemory = 0x00000040,
        FilterModulePaths = 0x00000080,
        WithProcessThreadData = 0x00000100,
        WithPrivateReadWriteMemory = 0x00000200,
        WithoutOptionalData = 0x00000400,
        WithFullMemoryInfo = 0x00000800,
        WithThreadInfo = 0x00001000,
        WithCodeSegs = 0x00002000,
    }
}
