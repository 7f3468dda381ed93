/// <summary>
/// Holds numeric TCP and socket error codes and maps them to the protocol's string error names,
/// logging each incoming code first; codes 10048 to 10049, 10060 to 10061 and 20000 to 20004 are
/// matched by range, and any other code becomes tcp_other.
/// </summary>
public class CTcpErrorCode
{
	public static long TCP_SEVER_ERROR = 20001L;

	public static long TCP_CLIENTR_ERROR = 20002L;

	public static long TCP_CLIENT_DISCONNECT = 20003L;

	public static long TCP_SEVER_DISCONNECT = 20004L;

	public static long TCP_OTHER = -1L;

	public static long TCP_OK = 0L;

	public static long WSAETIMEDOUT = 10060L;

	public static long WSAECONNREFUSED = 10061L;

	public static long WSAEADDRINUSE = 10048L;

	public static long WSAEADDRNOTAVAIL = 10049L;

	public static long TCP_SEVER_NOCLIENT = 20000L;

	/// <summary>
	/// 十三五项目关于需要按照指定南向协议返回错误编码
	/// </summary>
	/// <param name="WSACode">系统返回的错误编码</param>
	/// <returns>指定南向协议返回的错误编码</returns>
	public static string ConvertWSA2View(long WSACode)
	{
		IPluginProtocol.logger instance = PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance();
		log4net.ILog log = instance.log("PriteNexWeightPlugin1");
		// Every code is logged at error level before mapping, including TCP_OK.
		log.ErrorFormat("[code={0}] WSA code.", WSACode.ToString());
		string result = "";
		long num = WSACode;
		if (num <= WSAEADDRNOTAVAIL && num >= WSAEADDRINUSE)
		{
			// 10049 gives offset 1 and tcp_sever_iperror, while 10048 falls to the default.
			switch (num - WSAEADDRINUSE)
			{
			case 1:
				result = "tcp_sever_iperror";
				break;
			default:
				result = "tcp_sever_sorterror";
				break;
			}
		}
		else if (num <= WSAECONNREFUSED && num >= WSAETIMEDOUT)
		{
			result = "tcp_client_error";
		}
		else if (num <= 20004 && num >= TCP_SEVER_NOCLIENT)
		{
			// Offsets from 20000: 20003 maps to tcp_client_error and 20004 to
			// tcp_sever_disconnect, while 20001 and 20002 fall through to tcp_other.
			switch (num - TCP_SEVER_NOCLIENT)
			{
			case 3:
				result = "tcp_client_error";
				break;
			case 0:
				result = "tcp_sever_noclient";
				break;
			case 4:
				result = "tcp_sever_disconnect";
				break;
			default:
				result = "tcp_other";
				break;
			}
		}
		else
		{
			result = "tcp_other";
		}
		return result;
	}
}
