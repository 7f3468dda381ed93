/*
 * Holds one authorized product: its ID, a 128-byte name kept as raw bytes rather than a string,
 * and feature entries laid out inline.
 */
using System.Runtime.InteropServices;

namespace JaltaTra.Model.MVDEncMonitor
{
    public struct MVD_ENC_PRODUCT_INFO
    {
        public uint nProductID;                         // 已授权产品ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] chProductName;
        /// <summary>
        /// The marshaled layout reserves 32 feature slots whatever this count holds.
        /// </summary>
        public uint nNumOfFeatures;                     // 已授权的产品包含的功能点个数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MVD_ENC_FEATURE_INFO[] stFeatureInfoList;             // 功能点信息
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] nReserved;                       // 预留字段
    }
}
