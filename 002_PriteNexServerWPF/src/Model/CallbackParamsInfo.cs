/*
 * Holds the parameters of the SDK's message callback as settable properties: message type, source
 * and destination ids, sequence number, message text, length and the user pointer passed through.
 */
using System;

namespace PriteNexServerWPF.Model
{
    public class CallBackParamsInfoMsg
    {
        public int MsgType { get; set; }
        public int SrcId { get; set; }
        public int DstId { get; set; }
        public int Seq { get; set; }
        public string Msg { get; set; }
        public int Len { get; set; }

        public IntPtr User { get; set; }

        public CallBackParamsInfoMsg(int nMsgType, int nSrcId, int nDstId, int nSeq, string strMsg, int nLen, IntPtr user)
        {
            MsgType = nMsgType;
            SrcId = nSrcId;
            DstId = nDstId;
            Seq = nSeq;
            Msg = strMsg;
            Len = nLen;
            User = user;
        }
    }
}
