using log4net;
using Newtonsoft.Json;

namespace HttpOutputPlugin
{
    /// <summary>
    /// Levels rise with detail, from 0 for errors to 2 for image data.
    /// </summary>
    public enum LOG_TYPE
    {
        LOG_LOW = 0X00,          //调用接口异常、创建线程和内存释放等异常
        LOG_MIDDLE = 0X01,       //上下车信息、语音合成内容和文件输入输出等信息
        LOG_HIGH = 0X02,         //图片信息，比如图片宽，高等
        // Type of the 1101 tip message (LogInfo): 0 correct, 2 error.
        INFO = 0X00,
        ERROR = 0X02
    }




}
