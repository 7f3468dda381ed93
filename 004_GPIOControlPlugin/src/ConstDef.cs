/*
 * Integer codes shared with the native GPIO calls: a result code where 0 means success and -1
 * means failure, polarity (PNP 0, NPN 1), output level (low 0, high 1) and output ports.
 */
namespace GPIOControlPlugin
{
    /// <summary>
    /// GPIO输出结果
    /// </summary>
    public enum GPIO_OUTPUT_ERROR
    {
        GPIO_OK = 0,
        GPIO_ERROR = -1
    }

    /// <summary>
    /// GPIO电平类型
    /// </summary>
    public enum GPIO_POLARITY
    {
        GPIO_POLARITY_PNP,
        GPIO_POLARITY_NPN
    }

    /// <summary>
    /// GPIO电平状态
    /// </summary>
    public enum OUTPUT_LEVEL
    {
        OUTPUT_LEVEL_LOW,
        OUTPUT_LEVEL_HIGH
    }

    /// <summary>
    /// 设置GPIO输出端口信息 1 - 8
    /// </summary>
    public enum GPO_PORT
    {
        /// <summary>
        /// Starts at 1, so each member's value equals its port number.
        /// </summary>
        GPO_PORT_1 = 1,
        GPO_PORT_2,
        GPO_PORT_3,
        GPO_PORT_4,
        GPO_PORT_5,
        GPO_PORT_6,
        GPO_PORT_7,
        GPO_PORT_8
    }
}
