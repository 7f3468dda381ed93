using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;
using Newtonsoft.Json;

namespace CodeMasterCli.Model.Output
{
    public class TorteRio
    {
        private UdpClient m_cUdpClient;
        private IPEndPoint m_ipDst;

        /// <summary>
        /// Pins a byte array of the struct's marshalled size and lets Marshal.StructureToPtr write
        /// the struct into it. For WelriTo with Pack = 1 that is 4 + 256 + 12 + 4 = 276 bytes.
        /// </summary>
        protected byte[] Struct2Bytes<T>(T obj)
        {
            int rawsize = Marshal.SizeOf(obj);
            byte[] rawdatas = new byte[rawsize];
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            try
            {
                IntPtr buffer = handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(obj, buffer, true);
            }
            finally
            {
                handle.Free();
            }
            return rawdatas;
        }


        /// <summary>
        /// Reads a struct of type T from the start of the byte array, using its marshalled layout.
        /// </summary>
        protected T Bytes2Struct<T>(byte[] bytes)
        {
            IntPtr buffer = Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0);
            return (T)Marshal.PtrToStructure(buffer, typeof(T));
        }

        public TorteRio()
        {
            // Port 0 lets the system choose the local port.
            m_cUdpClient = new System.Net.Sockets.UdpClient(0);
            SetDstIpAndPort("127.0.0.1", 39980);
        }

        public int SetDstIpAndPort(string strIp, int nPort)
        {
            try
            {
                m_ipDst = new IPEndPoint(System.Net.IPAddress.Parse(strIp), nPort);
                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return -1;
            }
        }

        /// <summary>
        /// Three packed floats, 12 bytes, in the order length, width, height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Bcd_Vol
        {
            //长
            public float fLength;
            //宽
            public float fWidth;
            //高
            public float fHeight;
        };

        //条码信息
        //(为了0拷贝，体积和重量放到后面的原始数据中)
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ElneDex
        {
            //条码类型
            public int nBcdType;
            //条码
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szBarcode;
            //原图
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szOriImagePath;
            //水平事业图
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szSecImagePath;
        };

        /// <summary>
        /// This is the record layout sent on the wire: type at offset 0, barcode bytes at 4 to 259,
        /// volume at 260 to 271 and weight at 272 to 275.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WelriTo
        {
            //条码类型
            public int nBcdType;
            //条码
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szBarcode;
            //体积
            public Bcd_Vol stVolInfo;
            //重量
            public float fWeight;
        };

        public string DRARELORDllBarcodeOutput(string strJsonData)
        {
            FusionJsonResult _fusionModel = JsonConvert.DeserializeObject<FusionJsonResult>(strJsonData);
            string barcode=_fusionModel.code;
            string weight=_fusionModel.weight;
 
            TorteRio.WelriTo stPackageInfo = new TorteRio.WelriTo();
            stPackageInfo.nBcdType = 1;
            // The array must have exactly 256 elements, because ByValArray marshalling rejects an
            // array shorter than SizeConst. Unused bytes stay zero after a shorter barcode.
            stPackageInfo.szBarcode = new byte[256];
            // A barcode whose encoded length exceeds 256 bytes makes the copy loop throw, and this
            // method does not catch it.
            byte[] strBarcode = System.Text.Encoding.Default.GetBytes(_fusionModel.code);
            for (int i = 0; i < strBarcode.Length; i++)
            {
                stPackageInfo.szBarcode[i] = strBarcode[i];
            }
            // Convert.ToSingle turns a null field into 0, while non-numeric text throws.
            stPackageInfo.fWeight = Convert.ToSingle(_fusionModel.weight);
            stPackageInfo.stVolInfo.fHeight = Convert.ToSingle(_fusionModel.height);
            stPackageInfo.stVolInfo.fWidth = Convert.ToSingle(_fusionModel.width);
            stPackageInfo.stVolInfo.fLength = Convert.ToSingle(_fusionModel.length);

            byte[] data = Struct2Bytes(stPackageInfo);
            m_cUdpClient.Send(data, data.Length, m_ipDst);

            // Returns "OK" whenever no exception occurs, since a UDP send gives no delivery
            // confirmation.
            return "OK";
        }

        public int DRARELORDllImageOutput(string strJsonData)
        {
            return 0;
        }

        public void DeInit()
        {
            m_cUdpClient.Close();
        }

    }
}
