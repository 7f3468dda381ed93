/*
 * Describes one host's licensing state: the host name and IP as raw fixed byte arrays, the
 * connected dongles, and a pNext pointer that chains nodes. Because the arrays nest, one instance
 * carries 16 × 32 × 32 = 16384 feature entries.
 */
using System;
using System.Runtime.InteropServices;

namespace JaltaTra.Model.MVDEncMonitor
{
    public struct MVD_ENC_LICENSE_INFO
    {
        /// <summary>
        /// Held as IntPtr, so the next node is not marshaled along with this one and must be
        /// converted from the pointer separately.
        /// </summary>
        public IntPtr pNext;                                    // 链表结构，指向下一个节点，多用于批量模式获取
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] chHostname;                                // 计算机名称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] chIpAddress;                               // ip地址
        public uint nNumOfKeys;                             // 已连接的加密狗数量
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public MVD_ENC_KEY_INFO[] chKeyInfoList;                        // 加密狗信息
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] nReserved;                                // 预留字段
    }
}
