/*
 * Maps Windows Sockets error numbers and the plugin's own connection codes to the string keys held
 * in CTcpError. ConvertWSA2View logs each code it receives, then tests it against CTcpErrorCode's
 * static fields in a fixed order and returns the first matching key, falling back to the tcp_other
 * key.
 */
using PriteNex.Common;
using IPluginProtocol;



//错误码类型

//
// 函数:  ConvertWSA2View
//
// 用途: 平台状态码转换成对外显示码
//
// 参数: 
//   WSACode: 平台WSACode
//
// 返回值: 对外显示错误码
//



public class CTcpErrorCode
{
    /// <summary>
    /// Plugin-defined codes sit at 20000 and above, apart from the socket error numbers
    /// 10048-10061, so both kinds can pass through the same long parameter.
    /// </summary>
    public static long TCP_SEVER_ERROR = 20001;
    public static long TCP_CLIENTR_ERROR = 20002;
    public static long TCP_CLIENT_DISCONNECT = 20003;
    public static long TCP_SEVER_DISCONNECT = 20004;
    public static long TCP_OTHER = -1;

    public static long TCP_OK = 0;

    /// <summary>
    /// These four are the standard Windows Sockets numbers for timed out, connection refused,
    /// address in use and address not available.
    /// </summary>
    public static long WSAETIMEDOUT = 10060;
    public static long WSAECONNREFUSED = 10061;
    public static long WSAEADDRINUSE = 10048;
    public static long WSAEADDRNOTAVAIL = 10049;
    public static long TCP_SEVER_NOCLIENT = 20000;


    /**
    
    WSAEADDRINUSE
    通常每个套接字地址 (协议、网络地址或端口) 只允许使用一次。此错误通常表示试图把一个套接字绑定到一个已在使用的地址。对于需要独占地址的程序，请用SO_BROADCAST或者SO_REUSEADDR。
    对应windows错误定义：Address already in use.
    WSAEADDRNOTAVAIL
    在程序中请求了一个远地主机上不存在的地址。检查地址和端口、确保端口号在正确的范围内并已知、确保功能之间不存在不匹配的情况。
    对应windows错误定义：Cannot assign requested address.
    WSAETIMEDOUT
    如果发送 connect() 调用时双方没有能够在一定的时间范围内成功地进行连接，或者已经建立的连接因为对方没有确认而中断则发生此错误。可尝试再次连接。
    对应windows错误定义：Operation timed out.
    WSAECONNREFUSED
    如果远地主机拒绝进行连接则发生此错误，检查进程是否在远地主机上运行。
    对应windows错误定义：Connection refused.
    
    **/

    public static string ConvertWSA2View(long WSACode)
    {
        // Every call is logged at error level, so the raw number is kept even when the returned
        // key is the generic tcp_other.
        SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[code={0}] WSA code.", WSACode.ToString());
        string Temp = "";
        // Timeout and refusal share one key with 20003 further down; for example 10061 and 20003
        // both return tcp_client_error.
        if (WSACode == CTcpErrorCode.WSAETIMEDOUT || WSACode == CTcpErrorCode.WSAECONNREFUSED)
        {
            Temp = CTcpError.TCP_CLIENT_ERROR;
        }
        else if (WSACode == CTcpErrorCode.WSAEADDRINUSE)
        {
            Temp = CTcpError.TCP_SEVER_SORTERROR;
        }
        else if (WSACode == CTcpErrorCode.WSAEADDRNOTAVAIL)
        {
            Temp = CTcpError.TCP_SEVER_IPERROR;
        }
        else if (WSACode == CTcpErrorCode.TCP_CLIENT_DISCONNECT)
        {
            Temp = CTcpError.TCP_CLIENT_ERROR;
        }
        else if (WSACode == CTcpErrorCode.TCP_SEVER_NOCLIENT)
        {
            Temp = CTcpError.TCP_SEVER_NOCLIENT;
        }
        else if (WSACode == CTcpErrorCode.TCP_SEVER_DISCONNECT)
        {
            Temp = CTcpError.TCP_SEVER_DISCONNECT;
        }
        else
        {
            // Codes without a branch land here, including 20001, 20002, 0 and -1, so passing
            // TCP_OK also yields tcp_other.
            Temp = CTcpError.TCP_OTHER;
        }
        return Temp;
    }

}

/// <summary>
/// Language resource keys of the connection states that ConvertWSA2View returns.
/// </summary>
public static class CTcpError
{
    public const string TCP_CLIENT_ERROR = "tcp_client_error";
    public const string TCP_SEVER_SORTERROR = "tcp_sever_sorterror";
    public const string TCP_SEVER_IPERROR = "tcp_sever_iperror";
    public const string TCP_SEVER_NOCLIENT = "tcp_sever_noclient";
    public const string TCP_SEVER_DISCONNECT = "tcp_sever_disconnect";
    public const string TCP_OTHER = "tcp_other";
}
