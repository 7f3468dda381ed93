/*
 * Holds the state of one monitored process as properties for a status bar or log, and implements
 * INotifyPropertyChanged. Most setters store the value and then raise PropertyChanged with the
 * property's name, so bound views refresh. processId, processFile and the auto-properties change
 * without notifying. No setter compares old and new values, so assigning an equal value still
 * notifies.
 */
using System;
using System.ComponentModel;

namespace ElmeVia
{
    //进程状态类,该类包含了被监控的进程的状态(可供状态栏显示或log记录)
    public class CMProcessStatus : INotifyPropertyChanged
    {
        #region "Variables"
        /// <summary>
        /// Starting with an empty delegate lets every setter invoke PropertyChanged without a null
        /// check, even before anything subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private string _background;
        private int _processStartCount;
        private string _processName;
        private long _processId;
        public string processFile = "";
        private string _processStatus;
        private float _processMemory;
        private float _processCpu;
        #endregion "Variables"

        #region "Property"
        public string BackGround
        {
            get { return _background; }
            set
            {
                _background = value;
                // The name string must match the property name exactly, including the capital G,
                // or listeners matching on that name will ignore the change.
                PropertyChanged(this, new PropertyChangedEventArgs("BackGround"));
            }
        }
        //进程的启动次数计数
        public int processStartCount
        {
            get { return _processStartCount; }
            set
            {
                _processStartCount = value;
                PropertyChanged(this, new PropertyChangedEventArgs("processStartCount"));
            }
        }
        //进程的名称
        public string processName
        {
            get { return _processName; }
            set
            {
                _processName = value;
                PropertyChanged(this, new PropertyChangedEventArgs("processName"));
            }
        }
        //进程的ID
        public long processId
        {
            get { return _processId; }
            // Unlike the neighbouring setters, this one raises no PropertyChanged, so a view bound
            // to processId will not refresh when it changes.
            set { _processId = value; }
        }
        //进程的状态
        public string processStatus
        {
            get { return _processStatus; }
            set
            {
                _processStatus = value;
                PropertyChanged(this, new PropertyChangedEventArgs("processStatus"));
            }
        }
        //进程的内存状态
        public float processMemory
        {
            get { return _processMemory; }
            set
            {
                _processMemory = value;
                PropertyChanged(this, new PropertyChangedEventArgs("processMemory"));
            }
        }
        //进程启动时的内存基线值
        public float processMemoryStart { get; set; }
        //进程的cpu时间
        public TimeSpan processCostTime { get; set; }
        //进程的效验时间
        public long processRecordTime { get; set; }
        //进程是否存在(内存清空的情况下为false)
        public bool processExistStatus { get; set; }
        //进程的cpu占用率
        public float processCpu
        {
            get { return _processCpu; }
            set
            {
                _processCpu = value;
                // The event is raised after the field is assigned, so a handler that reads
                // processCpu sees the new value.
                PropertyChanged(this, new PropertyChangedEventArgs("processCpu"));
            }
        }

        #endregion
    }
}
