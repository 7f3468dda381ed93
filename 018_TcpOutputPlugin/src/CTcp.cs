/*
 * Declares the internal enums for volume and weight units, TCP role and send result codes.
 */
namespace TcpOutputPlugin
{
	internal enum VOLUME_UNIT
	{
		VOLUME_MM = 0,
		VOLUME_CM = 1
	}

	internal enum WEIGHT_UNIT
	{
		WEIGHT_KG = 0,
		WEIGHT_G = 1
	}

	internal enum TCP_TYPE
	{
		TCP_CLIENT,
		TCP_SERVER
	}

	internal enum TCP_OUTPUT_ERROR
	{
		TCP_OK = 0,
		TCP_SEND_ERROR = -1,
	}
}
