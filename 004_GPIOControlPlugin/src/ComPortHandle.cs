/*
 * Drives one main I/O output port as a timed pulse. Output writes the configured level and records
 * an end time. A background thread, started by the constructor, polls every 100 ms and calls
 * StopOutput once that time has passed; StopOutput writes the opposite level. The end time is the
 * state both threads share, and a lock guards it, so a new Output during a pulse only moves the
 * deadline later. ResetParams and Close both finish by writing the inverted level, and Close stops
 * the polling thread first.
 */
using System;
using System.Threading;
using PriteNex.Common;

namespace GPIOControlPlugin
{
    public class ComPortHandle
    {
        private const string LogName = "PriteNexGPIOPlugin";

        public int PortIndex
        {
            get
            {
                return this._portIndex;
            }
        }
        //端口号
        private int _portIndex;

        //端口输出使能
        private bool _isEnabled;

        //端口输出持续时长
        private int _duration;

        //端口输出高电平（默认）、低电平
        private IOControlSDKUtils.MV_GIO_LEVEL _outputLevel;

        //端口输出后，延时结束输出
        private Thread _endOutputThread;
        //设置状态位
        private bool _exit;

        //端口输出结束时间戳
        private long _endTime;

        /// <summary>
        /// Held by Output while it writes the level and sets the deadline, and by the polling
        /// thread while it compares and clears it, so a pulse start and its timed end cannot
        /// interleave.
        /// </summary>
        private readonly object _endTimeLock = new object();

        /// <summary>
        /// The enable flag is used here only to choose the log line. The polling thread starts
        /// right away, and it stays idle because _endTime is 0 until the first Output.
        /// </summary>
        public ComPortHandle(int portIndex, bool isEnabled, int duration, IOControlSDKUtils.MV_GIO_LEVEL outputLevel)
        {
            this._portIndex = portIndex;
            this._isEnabled = isEnabled;
            this._duration = duration;
            this._outputLevel = outputLevel;
            if (isEnabled)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
             InfoFormat("[portIndex={0}] port enable.", portIndex);
            }
            else
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
               InfoFormat("[portIndex={0}] port disable.", portIndex);
            }

            this._endOutputThread = new Thread(EndOutputThread);
            this._endOutputThread.Start();
        }

        /// <summary>
        /// Disabling a port that was enabled ends its output at once, while enabling it only logs.
        /// In every case the new values are stored and StopOutput then writes the inverse of the
        /// new level. _endTime is left as it is, so a pending deadline still fires and writes the
        /// inverse again.
        /// </summary>
        public void ResetParams(bool isEnabled, int duration, IOControlSDKUtils.MV_GIO_LEVEL outputLevel)
        {
            if (_isEnabled && !isEnabled)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                 InfoFormat("[portIndex={0}] set port status disable.", _portIndex);
                this.StopOutput();
            }
            else if (!_isEnabled)
            {
                if (isEnabled)
                {
                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                     InfoFormat("[portIndex={0}] set port status enable.", _portIndex);
                }
            }
            _isEnabled = isEnabled;

            if (duration != _duration || outputLevel != _outputLevel)
            {
                _duration = duration;
                _outputLevel = outputLevel;
            }
            this.StopOutput();
        }

        /// <summary>
        /// The level write and the deadline are set under one lock. Example: a duration of 2000 at
        /// timestamp 1,000,000 gives an end of 1,002,000, and the poller ends the pulse within
        /// about 100 ms after that. The deadline is set even when the write fails, and the method
        /// returns the write's result.
        /// </summary>
        public bool Output()
        {
            SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                  DebugFormat("[portIndex={0}] output start", _portIndex);

            bool ret;
            lock (this._endTimeLock)
            {
                ret = this.ResetIOStatus(this._portIndex, this._outputLevel);
                this._endTime = this.GetTimeStamp() + (long)this._duration;
            }
            return ret;
        }

        //IO输出，电平翻转，延时结束
        public bool StopOutput()
        {
            SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
              DebugFormat("[portIndex={0}] output end", _portIndex);

            IOControlSDKUtils.MV_GIO_LEVEL invertedLevel = this._outputLevel;
            switch (invertedLevel)
            {
                case IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_LOW:
                    invertedLevel = IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_HIGH;
                    break;

                case IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_HIGH:
                    invertedLevel = IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_LOW;
                    break;
            }
            return this.ResetIOStatus(this._portIndex, invertedLevel);
        }

        /// <summary>
        /// _exit ends the loop. Interrupt and Abort wake the thread from its sleep, and Join waits
        /// for it to finish. Only after that is the inverted level written, so the poller cannot
        /// write at the same moment.
        /// </summary>
        public void Close()
        {
            this._exit = true;
            if (this._endOutputThread != null)
            {
                this._endOutputThread.Interrupt();
                this._endOutputThread.Abort();
                this._endOutputThread.Join();
                this._endOutputThread = null;
            }
            SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
            InfoFormat("[portIndex={0}] close port.", _portIndex);
            this.StopOutput();
        }

        /// <summary>
        /// A nonzero SDK code is logged in hex and returns false. Exceptions are logged and also
        /// return false, so callers only ever get a bool from here.
        /// </summary>
        private bool ResetIOStatus(int nPortNum, IOControlSDKUtils.MV_GIO_LEVEL level)
        {
            try
            {
                int portNo = this.PortNumberTurn(nPortNum);
                int ret = IOControlSDKUtils.MV_IO_SetMainOutputLevel_CS((IOControlSDKUtils.MV_IO_MAINPORT_NUMBER)portNo, level);
                if (ret != 0)
                {
                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                     ErrorFormat("[port={0}, level={1}, error={2}] set port enable failed.", nPortNum, level, Convert.ToString(ret, 16));
                    return false;
                }
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                 DebugFormat("[port={0}, level={1}] set port enable success.", nPortNum, level);
                return true;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error(e);
                return false;
            }
        }

        /// <summary>
        /// Indexes 1 to 8 map to the matching SDK port. Any other index logs a warning and falls
        /// back to port 1, so index 9 drives port 1.
        /// </summary>
        private int PortNumberTurn(int nPortIndex)
        {
            switch (nPortIndex)
            {
                case 1:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_1;
                case 2:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_2;
                case 3:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_3;
                case 4:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_4;
                case 5:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_5;
                case 6:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_6;
                case 7:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_7;
                case 8:
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_8;
                default:
                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                     WarnFormat("[port={0}] unsurport port.", nPortIndex);
                    return (int)IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_1;
            }
        }

        /// <summary>
        /// An end time of 0 means no pulse is pending. Resetting it to 0 after StopOutput ends each
        /// pulse exactly once. The sleep sits outside the lock so Output never waits up to 100 ms.
        /// Exceptions, including the ones Close raises to wake the thread, are logged and end the
        /// loop.
        /// </summary>
        private void EndOutputThread()
        {
            try
            {
                while (!this._exit)
                {
                    lock (this._endTimeLock)
                    {
                        if ((long)0 != this._endTime && this.GetTimeStamp() >= this._endTime)
                        {
                            this.StopOutput();
                            this._endTime = (long)0;
                        }
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error("end output thread error:" + ex.Message);
            }
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC: the tick difference is in 100 ns units, and
        /// dividing by TicksPerMillisecond (10,000) gives ms.
        /// </summary>
        private long GetTimeStamp()
        {
            return (DateTime.Now.ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks) / TimeSpan.TicksPerMillisecond;
        }
    }
}
