/*
 * Hands out a log4net logger named after the Logger type, so every entry shares one logger name.
 */
using log4net;

namespace JaltaTra.Utils
{
    /// <summary>
    /// 参考该类中的记录日志示例方式编写类。该类实现了SingleInstance类，保证程序运行期间只有一个实例。
    /// </summary>
    public class Logger : SingleInstance<Logger>
    {
        //记录日志
        public ILog log
        {
            get { return LogManager.GetLogger(GetType()); }
        }
    }
}
