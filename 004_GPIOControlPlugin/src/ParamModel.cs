/*
 * Holds the output settings that IOWarnControlUtils.SetParams reads: polarity, plus port, time,
 * enable and level for the normal and the abnormal result. Each setter stores the value and raises
 * a change notification with the property's name, even when the value is unchanged. The defaults
 * put the normal output on port 1 and the abnormal one on port 2, both enabled, with 2000 ms
 * pulses, level 1 and polarity 1.
 */
using IPluginProtocol;

namespace GPIOControlPlugin
{
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// In SetParams, 0 sends argument 1 to the SDK polarity call and any other value sends 2.
        /// </summary>
        public int GPIOPolarity
        {
            get { return _gpioPolarity; }
            set
            {
                _gpioPolarity = value;
                RaisePropertyChanged("GPIOPolarity");
            }
        }
        /// <summary>
        /// Valid indexes are 1 to 8. ComPortHandle drives port 1 for any other value.
        /// </summary>
        public int NormalOutputPort
        {
            get { return _normalOutputPort; }
            set
            {
                _normalOutputPort = value;
                RaisePropertyChanged("NormalOutputPort");
            }
        }

        /// <summary>
        /// Pulse length in milliseconds. The end is found by polling every 100 ms, so a value of
        /// 2000 ends the pulse after about 2000 to 2100 ms.
        /// </summary>
        public int NormalOutputTime
        {
            get { return _normalOutputTime; }
            set
            {
                _normalOutputTime = value;
                RaisePropertyChanged("NormalOutputTime");
            }
        }

        public bool NormalOutputEnable
        {
            get { return _normalOutputEnable; }
            set
            {
                _normalOutputEnable = value;
                RaisePropertyChanged("NormalOutputEnable");
            }
        }

        /// <summary>
        /// Cast directly to the SDK level enum. The pulse writes this level, and its end writes the
        /// inverse.
        /// </summary>
        public int NormalOutputLevel
        {
            get { return _normalOutputLevel; }
            set
            {
                _normalOutputLevel = value;
                RaisePropertyChanged("NormalOutputLevel");
            }
        }

        public int AbnormalOutputPort
        {
            get { return _abnormalOutputPort; }
            set
            {
                _abnormalOutputPort = value;
                RaisePropertyChanged("AbnormalOutputPort");
            }
        }

        public int AbnormalOutputTime
        {
            get { return _abnormalOutputTime; }
            set
            {
                _abnormalOutputTime = value;
                RaisePropertyChanged("AbnormalOutputTime");
            }
        }

        public bool AbnormalOutputEnable
        {
            get { return _abnormalOutputEnable; }
            set
            {
                _abnormalOutputEnable = value;
                RaisePropertyChanged("AbnormalOutputEnable");
            }
        }

        public int AbnormalOutputLevel
        {
            get { return _abnormalOutputLevel; }
            set
            {
                _abnormalOutputLevel = value;
                RaisePropertyChanged("AbnormalOutputLevel");
            }
        }

        //GPIO输出极性
        private int _gpioPolarity = 1;

        //正常识别输出端口
        private int _normalOutputPort = 1;

        //正常识别输出持续时间
        private int _normalOutputTime = 2000;

        //正常识别输出高低电平开关
        private bool _normalOutputEnable = true;

        /// <summary>
        /// Integer form of the level enum written during a normal-result pulse.
        /// </summary>
        private int _normalOutputLevel = 1;

        //异常识别输出端口
        private int _abnormalOutputPort = 2;

        //异常识别输出持续时间
        private int _abnormalOutputTime = 2000;

        //异常识别输出高低电平开关
        private bool _abnormalOutputEnable = true;

        /// <summary>
        /// Integer form of the level enum written during an abnormal-result pulse.
        /// </summary>
        private int _abnormalOutputLevel = 1;
    }
}
