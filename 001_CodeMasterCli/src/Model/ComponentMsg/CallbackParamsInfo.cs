/*
 * Plain carriers for SDK callback arguments and for camera status data. Each constructor copies
 * its parameters into properties one for one, with no checks. MessageCallback builds one
 * CallBackParamsInfoMsg per native message, and HandleMsgInfo reads its MsgType, SrcId and Msg.
 */
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Model.ComponentMsg
{
    public class CallBackParamsInfoMsg
    {
        public int MsgType { get; set; }
        public int SrcId { get; set; }
        public int DstId { get; set; }
        public int Seq { get; set; }
        public string Msg { get; set; }
        /// <summary>
        /// Byte count the SDK reported for the payload, not the character count of Msg.
        /// </summary>
        public int Len { get; set; }

        /// <summary>
        /// Stored unchanged from the callback and never dereferenced here.
        /// </summary>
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

    /// <summary>
    /// Same shape as CallBackParamsInfoMsg, but keyed by a method name string instead of an integer
    /// message type.
    /// </summary>
    public class CallBackParamsInfoMethod
    {
        public string Method { get; set; }
        public int SrcId { get; set; }
        public int DstId { get; set; }
        public int Seq { get; set; }
        public string Msg { get; set; }
        public int Len { get; set; }

        public IntPtr User { get; set; }

        public CallBackParamsInfoMethod(string strMethod, int nSrcId, int nDstId, int nSeq, string strMsg, int nLen, IntPtr user)
        {
            Method = strMethod;
            SrcId = nSrcId;
            DstId = nDstId;
            Seq = nSeq;
            Msg = strMsg;
            Len = nLen;
            User = user;
        }
    }

    /// <summary>
    /// Holds only the event type and payload; events carry no source, destination or sequence
    /// number.
    /// </summary>
    public class CallBackParamsInfoEvent
    {
        public int EventType { get; set; }

        public string Msg { get; set; }
        public int Len { get; set; }

        public IntPtr User { get; set; }

        public CallBackParamsInfoEvent(int nEventType, string strMsg, int nLen, IntPtr user)
        {
            EventType = nEventType;
            Msg = strMsg;
            Len = nLen;
            User = user;
        }
    }


    public class CameraStatusInfo
    {
        /// <summary>
        /// These two members are public fields, unlike the properties on CameraStatusEntity.
        /// </summary>
        public String CameraType;
        public List<CameraStatusEntity> CameraStatus;
    }

    public class CameraStatusEntity
    {
        public String CameraSerial { get; set; }
        public String CameraName { get; set; }
        public String CameraModel { get; set; }
        public String CameraVersion { get; set; }
        public String CameraType { get; set; }
        public String CameraStatus { get; set; }

        public int CameraWidth { get; set; }
        public int CameraHeight { get; set; }
        /// <summary>
        /// A field, not a property, with 1 as its value when nothing assigns it.
        /// </summary>
        public int ChannelNum = 1;
    }
}
