/*
 * Gives shared access to log4net loggers through one instance: log returns the logger with the
 * given name, falling back to one named after this class if none comes back.
 */
using log4net;
using System;
using PriteNex.Common;

namespace IPluginProtocol
{
    public class logger : SingleInstance<logger>
    {
        public ILog log(string name)
        {
            ILog log = LogManager.GetLogger(name);
            if (log == null)
            {
                log = LogManager.GetLogger(this.GetType());
            }

            return log;
        }

        public ILog GetlLogger(string name)
        {
            return LogManager.GetLogger(name);
        }
    }
}
