// Stand-in for TouchSocket's WSDataFrame (TouchSocket.Http.WebSockets): one received message, made from websocket-sharp's MessageEventArgs.
using System;
using System.Text;
using WebSocketSharp;

namespace TouchSocket.Http.WebSockets
{
    public class WSDataFrame
    {
        private readonly byte[] _payload;

        private WSDataFrame(WSDataType opcode, byte[] payload)
        {
            Opcode = opcode;
            _payload = payload ?? new byte[0];
        }

        public WSDataType Opcode { get; }

        /// <summary>
        /// websocket-sharp joins the fragments before handing a message on, so every frame is the final one.
        /// </summary>
        public bool FIN => true;

        public int PayloadLength => _payload.Length;

        public string ToText()
        {
            return Encoding.UTF8.GetString(_payload);
        }

        internal static WSDataFrame From(MessageEventArgs e)
        {
            WSDataType opcode = e.IsText ? WSDataType.Text : e.IsBinary ? WSDataType.Binary : WSDataType.Ping;
            return new WSDataFrame(opcode, e.RawData);
        }
    }

    public class WSDataFrameEventArgs : EventArgs
    {
        internal WSDataFrameEventArgs(WSDataFrame dataFrame)
        {
            DataFrame = dataFrame;
        }

        public WSDataFrame DataFrame { get; }
    }

    public delegate void WSDataFrameEventHandler<TClient>(TClient client, WSDataFrame dataFrame);
}
