/*
 * Holds a target IP string, a port number and a message byte array.
 */
namespace TcpOutputPluginWithCarId
{
   public class MsgParam
    {
        public string strIP;
        public int nPort;
        public byte[] arrayMsg;
        

    }
}
