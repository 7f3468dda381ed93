/*
 * Holds one encryption dongle: its ID bytes, its type and its authorized products. Each array sits
 * inline in the struct at the fixed length set by SizeConst, so the nested product and feature
 * arrays make this struct large.
 */
using System.Runtime.InteropServices;

namespace JaltaTra.Model.MVDEncMonitor
{
    public struct MVD_ENC_KEY_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] chKeyID;                     // 加密狗id
        public MVD_ENC_KEY_TYPE enKeyType;            // 加密狗类型，参考MV_ENC_KEY_TYPE_定义
        /// <summary>
        /// In the marshaled layout, chProductInfoList keeps 32 slots whatever this count holds.
        /// </summary>
        public uint nNumOfProducts;                 // 加密狗中已授权产品个数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MVD_ENC_PRODUCT_INFO[] chProductInfoList;     // 已授权产品列表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] nReserved;                   // 预留字段
    }
}
