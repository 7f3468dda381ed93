namespace WebSocketOutputPlugin
{
    /// <summary>
    /// Return and status codes. The EU_NETWORK_* values equal WS_OUTPUT_ERROR_ID, because
    /// UpdateWebSocketStatus and GetError are given the server's WS_OUTPUT_ERROR_ID codes.
    /// </summary>
    public enum ErrorCode
    {
        EU_COMMOM_REEOR_CODE_RETURN_SUCCESS = 0,
        EU_COMMOM_REEOR_CODE_RETURN_FAIL = -1,

        EU_NETWORK_SEND_SUCCESS = 0,//发送成功
        EU_NETWORK_SEND_FAILED = 1,//发送错误
        EU_NETWORK_NORESPONSE = 2,//无响应
        EU_NETWORK_PROCESS_ERROR = 3,//响应处理错误
        EU_NETWORK_CONN_FAILED = 4,//无连接
        EU_NETWORK_START_SERVER_FAILED = 5,//服务开启失败
        EU_NETWORK_NO_CLIENT_CONNECT = 6,//无客户端
        EU_NETWORK_START_SERVER_SUCCESS = 7,//服务开启成功
    }
}
