/*
 * Enumerations for serial send results (zero success, minus one failure) and for volume and weight
 * units.
 */
namespace SerialOutputPlugin
{
    /// <summary>
    /// Serial Output Info
    /// </summary>
    internal enum SERIAL_OUTPUT
    {
        SERIAL_OK = 0,
        SERIAL_SEND_ERROR = -1
    }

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
}
