/*
 * Message envelope naming the sending plugin and carrying a typed payload, plus a response whose
 * Result, holding an error code and message, is created up front.
 */
namespace ProtocolStruct
{
    public class PluginMessageBody
    {
        public string PluginGuid;
        public PluginMessage PluginMessage;
    }

    public class PluginMessage
    {
        public string MessageType;
        public object Message;
    }

    public class ResponseResult
    {
        public Result result = new Result();
    }

    public class Result
    {
        public int errorCode;
        public string errorMsg = "";
    }
}
