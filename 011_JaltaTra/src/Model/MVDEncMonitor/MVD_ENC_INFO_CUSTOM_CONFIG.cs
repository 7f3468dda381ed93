/*
 * Describes the scope of an encryption-info query as a fixed-layout struct. It holds a scope kind
 * (4 bytes), 64 value bytes and 32 reserved uints, which comes to 4 + 64 + 128 = 196 bytes.
 */
using System.Runtime.InteropServices;

namespace JaltaTra.Model.MVDEncMonitor
{
    public struct MVD_ENC_INFO_CUSTOM_CONFIG
    {
        public MVD_ENC_INFO_SCOPE_TYPE enScopeType;           // 范围类型，[参考MV_ENC_INFO_SCOPE_TYPE_定义]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] chScopeVal;                 // 范围对应的值，enScopeType为MVD_ENC_INFO_SCOPE_TYPE_SPECIFIED_IP时表示ip，当enScopeType为其他时该字段暂为预留字段
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public uint[] nReserved;                  // 预留字段
    }
}
