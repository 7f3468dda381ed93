/*
 * Drives timed GPIO output pulses through the native functions imported here, all sharing the
 * single handle in _hIODevice. SetParams copies the settings, opens the device with the configured
 * AlbumIP (closing and retrying once if the first open fails), then sets both configured ports
 * through InitializeIOControl. NormalOutput and AbnormalOutput each write their configured level
 * to their port and start a one-shot System.Threading.Timer that writes the opposite level after
 * their configured time, so each call produces one pulse. DeInit closes the device; output calls
 * use whatever handle the field holds at the time.
 */
using IPluginProtocol;
using log4net;
using PriteNex.Common;
using System;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;
using ProtocolStruct;

namespace GPIOControlPlugin
{
    /// <summary>
    /// One instance holds a single native device handle plus settings for two channels, normal and
    /// abnormal; nothing here synchronizes the timer callbacks with the callers.
    /// </summary>
    public class IOWarnControlUtils
    {
        #region 引用dll相关接口

        //打开IO设备
		[DllImport(@"HIKHAL.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern int GD_OpenIODevice(ref IntPtr hIODevice, string pSerial);
        //获取album编码器数量
        [DllImport(@"HIKHAL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GD_GetEncoderCount(IntPtr hIODevice);
        //关闭album
        [DllImport(@"HIKHAL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GD_CloseIODevice(IntPtr hIODevice);
        //设置AlbumGPO序列
        [DllImport(@"HIKHAL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GD_SetGPOOutputWithDelay(
            IntPtr hIODevice,
            int nPolarity,
            int nLevel,
            int nPort,
            int nTimeDelay);
        //设置AlbumGPO输出
        [DllImport(@"HIKHAL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GD_GPOOutput(
            IntPtr hIODevice,
            int nPolarity,
            int nLevel,
            int nPort);
        #endregion

        public bool SetParams(ParamModel paramModel)
        {
            try
            {
                // Polarity is not stored in a field; it is only used for the initial port setup
                // below.
                int nPolarity = paramModel.GPIOPolarity;
                _normalOutputEnable = paramModel.NormalOutputEnable;
                _normalOutputLevel = paramModel.NormalOutputLevel;
                _normalOutputPort = paramModel.NormalOutputPort;
                _normalOutputTime = paramModel.NormalOutputTime;
                _abnormalOutputEnable = paramModel.AbnormalOutputEnable;
                _abnormalOutputLevel = paramModel.AbnormalOutputLevel;
                _abnormalOutputPort = paramModel.AbnormalOutputPort;
                _abnormalOutputTime = paramModel.AbnormalOutputTime;

                // The configured AlbumIP is passed to the open call as its serial argument.
                _albumIp = paramModel.AlbumIP;

                // The device is opened before the output levels are set, so
                // InitializeIOControl runs on the opened handle.
                if ((int)GPIO_OUTPUT_ERROR.GPIO_OK != GD_OpenIODevice(ref _hIODevice, _albumIp))
                {
                    // 关闭旧连接
                    if ((int)GPIO_OUTPUT_ERROR.GPIO_OK == GD_GetEncoderCount(_hIODevice))
                    {
                        // The old handle is closed only if GD_GetEncoderCount on it returns 0; a
                        // second open is then tried once.
                        int closeRet = GD_CloseIODevice(_hIODevice);
                        SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat("[err={0}] Close album connect.", closeRet);
                    }
                
                    if ((int)GPIO_OUTPUT_ERROR.GPIO_OK != GD_OpenIODevice(ref _hIODevice, _albumIp))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[ip={0}] Please Check IP, Set album IP failed.", _albumIp);
                        // After two failed opens the ports are left untouched and the caller gets
                        // false.
                        return false;
                    }
                } 

                int nInitializeRet = InitializeIOControl(nPolarity, _normalOutputPort, _abnormalOutputPort);
                if (nInitializeRet != (int)GPIO_OUTPUT_ERROR.GPIO_OK)
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[err={0}] IOControl Set Params Failed.", nInitializeRet);
                    return false;
                }
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat("IOControl Set Params Succeed!");

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including DllNotFoundException when the native library cannot be
                // loaded, becomes false.
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[err={0}] Set Params Failed.", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 初始化IOControl
        /// </summary>
        private int InitializeIOControl(int nLevel, int nNormalPort, int nAbnormalPort)
        {
            // 设置MainWindow IO为 pnp/NPN方式，防止发生IO电平跳变
            if ((int)GPIO_OUTPUT_ERROR.GPIO_OK != GD_SetGPOOutputWithDelay(_hIODevice, nLevel, (int)GPIO_POLARITY.GPIO_POLARITY_PNP,
                GetPort(nNormalPort), 0))
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[]Initialize IOControl failed!");
                // Returns before the abnormal port is touched.
                return -1;
            }
            // Argument order is handle, polarity, level, port, delay: the configured polarity goes
            // into the polarity position and the PNP member's value, 0, into the level position,
            // so both ports start at level 0 with no delay.
            if ((int)GPIO_OUTPUT_ERROR.GPIO_OK != GD_SetGPOOutputWithDelay(_hIODevice, nLevel, (int)GPIO_POLARITY.GPIO_POLARITY_PNP,
                GetPort(nAbnormalPort), 0))
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[]Initialize IOControl failed!");
                return -1;
            }
            return (int)GPIO_OUTPUT_ERROR.GPIO_OK;
        }

        public int NormalOutput()
        {
            if(!_normalOutputEnable)
            {
                return -1;
            }

            // 设置输出电平
            GD_SetGPOOutputWithDelay(_hIODevice, (int)GPIO_POLARITY.GPIO_POLARITY_PNP, _normalOutputLevel,
                GetPort(_normalOutputPort), 0);
            // The return code of the set call is not checked; once enabled, this method returns 0
            // whatever the device did.
            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                "[normalOutputLvl={0}, normalOutputPort={1}]", _normalOutputLevel, _normalOutputPort);
            // 颠倒电平
            int nResetLevel = ((int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH == _normalOutputLevel ?
                (int)OUTPUT_LEVEL.OUTPUT_LEVEL_LOW :
                (int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH);

            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                "[After Change NormalOutputLvl={0}]", nResetLevel);
            // 开启定时器，到时后颠倒电平
            if (_normalOutputTimer != null) _normalOutputTimer.Dispose();
            // One-shot timer: the due time is _normalOutputTime milliseconds and the period is
            // infinite, so the pulse lasts about that long; a new trigger disposes the pending
            // timer first, so with 100 ms and triggers at 0 and 60 ms only one reset runs, near
            // 160 ms.
            _normalOutputTimer = new System.Threading.Timer(delegate
            {
                // 电平取反
                GD_GPOOutput(_hIODevice, (int)GPIO_POLARITY.GPIO_POLARITY_PNP, nResetLevel, GetPort(_normalOutputPort));
                // 关闭定时器
                _normalOutputTimer.Dispose();
            }, this, _normalOutputTime, System.Threading.Timeout.Infinite);
            return 0;
        }

        public int AbnormalOutput()
        {
            // Mirrors NormalOutput for the abnormal port, level and time, returning -1 when
            // disabled.
            if (!_abnormalOutputEnable)
            {
                return -1;
            }
            // 设置输出电平
            GD_SetGPOOutputWithDelay(_hIODevice, (int)GPIO_POLARITY.GPIO_POLARITY_PNP, _abnormalOutputLevel,
                GetPort(_abnormalOutputPort), 0);
            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                "[AbnormalOutputLevel={0}, AbnormalOutputPort={1}]", _abnormalOutputLevel, _abnormalOutputPort);

            // 颠倒电平
            int nResetLevel = ((int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH == _abnormalOutputLevel ?
                (int)OUTPUT_LEVEL.OUTPUT_LEVEL_LOW :
                (int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH);
            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat(
                "[After Change AbnormalOutputLvl={0}]", nResetLevel);

            // 开启定时器
            if (_abnormalOutputTimer != null) _abnormalOutputTimer.Dispose();
            // Same one-shot reset as the normal channel but with its own timer, so normal and
            // abnormal pulses do not cancel each other.
            _abnormalOutputTimer = new System.Threading.Timer(delegate
            {
                // 电平取反
                GD_GPOOutput(_hIODevice, (int)GPIO_POLARITY.GPIO_POLARITY_PNP, nResetLevel, GetPort(_abnormalOutputPort));
                // 关闭定时器
                _abnormalOutputTimer.Dispose();
            }, this, _abnormalOutputTime, System.Threading.Timeout.Infinite);

            return 0;
            
        }

        /// <summary>
        /// 获取端口
        /// </summary>
        private int GetPort(int nPort)
        {
            // Port numbers go to the library unchanged; no range check is made here.
            return nPort;
        }

        public void DeInit()
        {
            // Closes only when GD_GetEncoderCount on the handle returns 0; _hIODevice is not
            // cleared afterwards.
            if ((int)GPIO_OUTPUT_ERROR.GPIO_OK == GD_GetEncoderCount(_hIODevice))
            {
                int closeRet = GD_CloseIODevice(_hIODevice);
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").DebugFormat("[err={0}] Close album connect.", closeRet);
            }
        }

        /// <summary>
        /// album设备句柄
        /// </summary>
        IntPtr _hIODevice = new IntPtr();
        // Album
        string _albumIp = "";

        /// <summary>
        /// 正常输出使能
        /// </summary>
        bool _normalOutputEnable = true;
        /// <summary>
        /// 正常输出电平状态
        /// </summary>
        int _normalOutputLevel = (int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH;
        /// <summary>
        /// 正常输出端口
        /// </summary>
        int _normalOutputPort = 1;
        /// <summary>
        /// 正常输出时间
        /// </summary>
        int _normalOutputTime = 100;

        /// <summary>
        /// 异常输出使能
        /// </summary>
        bool _abnormalOutputEnable = true;
        /// <summary>
        /// 异常输出电平状态
        /// </summary>
        int _abnormalOutputLevel = (int)OUTPUT_LEVEL.OUTPUT_LEVEL_HIGH;
        /// <summary>
        /// 异常输出端口
        /// </summary>
        int _abnormalOutputPort = 2;
        /// <summary>
        /// 异常输出时间
        /// </summary>
        int _abnormalOutputTime = 100;

        /// <summary>
        /// 正常输出定时器
        /// </summary>
        System.Threading.Timer _normalOutputTimer;
        /// <summary>
        /// 异常输出定时器
        /// </summary>
        System.Threading.Timer _abnormalOutputTimer;

    }
}
