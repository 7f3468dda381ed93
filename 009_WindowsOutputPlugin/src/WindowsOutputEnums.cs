/*
 * Numeric codes that select volume and weight units, plus the success and failure codes for
 * output.
 */
namespace WindowsOutputPlugin
{
    enum VOLUME_UNIT
    {
        VOLUME_MM = 0,
        VOLUME_CM = 1,
    }

    enum WEIGHT_UNIT
    {
        WEIGHT_KG = 0,
        WEIGHT_G = 1,
    }

    enum WINDOWS_OUTPUT_ERROR
    {
        WINDOWS_OK = 0,
        WINDOWS_SEND_ERROR = -1,
    }

}
