/*
 * Holds the I/O library's lifecycle and two ComPortHandle pulses, one for a normal result and one
 * for an abnormal one. SetParams has to run first. On its first success it initialises the
 * library, and on every call it sets the output polarity and creates or updates both handles from
 * a ParamModel. NormalOutput and AbnormalOutput then start a pulse on their port and return 0 or
 * -1. DeInit closes both handles and releases the library. A single lock serialises handle
 * replacement, pulse starts and library init and deinit.
 */
using System;
using PriteNex.Common;

namespace GPIOControlPlugin
{
    public class IOWarnControlUtils
    {
        private const string LogName = "PriteNexGPIOPlugin";

        private bool _isInit;
        //设置可关联对象锁
        private object _outputLock = new object();
        /// <summary>
        /// Both handles stay null until SetParams has succeeded once, and they are replaced only
        /// through SetPortParams by ref.
        /// </summary>
        private ComPortHandle _comPortHandleNormal;
        private ComPortHandle _comPortHandleAbnormal;

        /// <summary>
        /// Returns 0 only when the handle exists and its level write succeeds. Otherwise it returns
        /// -1, which includes every call made before SetParams.
        /// </summary>
        public int NormalOutput()
        {
            int rtnStatus = -1;
            if (_comPortHandleNormal != null)
            {
                lock (this._outputLock)
                {
                    if (_comPortHandleNormal.Output())
                    {
                        rtnStatus = 0;
                    }
                }
            }
            else
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error("ComPortHandleNormal is null.");
            }
            return rtnStatus;
        }

        /// <summary>
        /// Follows the same rules as NormalOutput, applied to the abnormal-result port.
        /// </summary>
        public int AbnormalOutput()
        {
            int rtnStatus = -1;
            if (_comPortHandleAbnormal != null)
            {
                lock (this._outputLock)
                {
                    if (_comPortHandleAbnormal.Output())
                    {
                        rtnStatus = 0;
                    }
                }
            }
            else
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error("ComPortHandleAbnormal is null.");
            }
            return rtnStatus;
        }

        /// <summary>
        /// _isInit is cleared first so the next SetParams runs Init again. Each handle is closed,
        /// which stops its thread and writes its inverted level, while the library is still
        /// initialised; only then is the library released. Returns false only when something
        /// throws.
        /// </summary>
        public bool DeInit()
        {
            try
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Info("close IOWarnControl");
                this._isInit = false;
                if (_comPortHandleNormal != null)
                {
                    _comPortHandleNormal.Close();
                }
                if (_comPortHandleAbnormal != null)
                {
                    _comPortHandleAbnormal.Close();
                }
                lock (this._outputLock)
                {
                    IOControlSDKUtils.MV_IO_WinIO_DeInit_CS();
                }
                return true;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error(e);
                return false;
            }
        }

        /// <summary>
        /// Initialisation happens on the first call and is retried on each later call for as long
        /// as it keeps failing. A GPIOPolarity of 0 passes 1 to the SDK and any other value passes
        /// 2. The output levels are cast from int straight to the SDK enum.
        /// </summary>
        public bool SetParams(ParamModel config)
        {
            try
            {
                if (!this._isInit)
                {
                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Info("init IOWarnControlUtils.");
                    this._isInit = this.Init();
                    if (!this._isInit)
                    {
                        SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error("IOWarnControlUtils init failed.");
                        return false;
                    }
                }

                if (config.GPIOPolarity == 0)
                {
                    IOControlSDKUtils.MV_IO_SetMainGPO_NPN_CS(1);
                }
                else
                {
                    IOControlSDKUtils.MV_IO_SetMainGPO_NPN_CS(2);
                }
                this.SetPortParams(ref _comPortHandleNormal, config.NormalOutputPort, config.NormalOutputEnable, config.NormalOutputTime, (IOControlSDKUtils.MV_GIO_LEVEL)config.NormalOutputLevel);
                this.SetPortParams(ref _comPortHandleAbnormal, config.AbnormalOutputPort, config.AbnormalOutputEnable, config.AbnormalOutputTime, (IOControlSDKUtils.MV_GIO_LEVEL)config.AbnormalOutputLevel);
                return true;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error(e);
                return false;
            }
        }

        /// <summary>
        /// Only GPIOInit's result decides the return value. After it succeeds, the polarity call
        /// and the two writes to port 1 (high, then low) run in that order.
        /// </summary>
        private bool Init()
        {
            if (!this.GPIOInit())
            {
                return false;
            }

            //如果是PWR红外信号，设置为NPN
            IOControlSDKUtils.MV_IO_SetMainGPO_NPN_CS(2);

            //将GPO初始输出状态 设置为低,参考操作手册
            IOControlSDKUtils.MV_IO_SetMainOutputLevel_CS(IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_1, IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_HIGH);
            IOControlSDKUtils.MV_IO_SetMainOutputLevel_CS(IOControlSDKUtils.MV_IO_MAINPORT_NUMBER.MV_MAINIO_PORT_1, IOControlSDKUtils.MV_GIO_LEVEL.MV_GIO_LEVEL_LOW);

            return true;
        }

        /// <summary>
        /// Both stages run under the output lock. If either stage returns a nonzero code, it is
        /// logged in hex and the library is deinitialised before the method returns false.
        /// </summary>
        private bool GPIOInit()
        {
            //初始化动态链接库
            try
            {
                lock (this._outputLock)
                {
                    int ret = IOControlSDKUtils.MV_IO_WinIO_Init_CS();
                    if (ret != 0)
                    {
                        SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                            ErrorFormat("win io init failed [error={0}]", Convert.ToString(ret, 16));
                        IOControlSDKUtils.MV_IO_WinIO_DeInit_CS();
                        return false;
                    }

                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Info("win io init successfully");

                    ret = IOControlSDKUtils.MV_IO_MainIOInit_CS();
                    if (ret != 0)
                    {
                        SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).
                            ErrorFormat("main io init failed [error={0}]", Convert.ToString(ret, 16));
                        IOControlSDKUtils.MV_IO_WinIO_DeInit_CS();
                        return false;
                    }

                    SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Info("main io init successfully");
                }

                return true;
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error(e);

                return false;
            }
        }

        /// <summary>
        /// There are three cases. With no handle yet, one is created. If the port index has
        /// changed, the old handle is closed, which stops its thread and writes the resting level
        /// on the old port, and a new one is created; for example, a normal port changing from 1 to
        /// 3 closes the port 1 handle and opens one on port 3. If the port is the same, ResetParams
        /// updates the handle in place, outside the lock.
        /// </summary>
        private void SetPortParams(ref ComPortHandle portHandle, int portIndex, bool isEnabled, int duration, IOControlSDKUtils.MV_GIO_LEVEL level)
        {
            if (portHandle == null)
            {
                lock (this._outputLock)
                {
                    portHandle = new ComPortHandle(portIndex, isEnabled, duration, level);
                }

            }
            else if (portHandle.PortIndex != portIndex)
            {
                lock (this._outputLock)
                {
                    portHandle.Close();
                    portHandle = new ComPortHandle(portIndex, isEnabled, duration, level);
                }
            }
            else
            {
                portHandle.ResetParams(isEnabled, duration, level);
            }
        }
    }
}
