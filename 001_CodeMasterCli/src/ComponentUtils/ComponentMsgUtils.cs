/*
 * Connects a native component SDK to the application. Callbacks registered in Init turn each
 * native message into a CallBackParamsInfoMsg and add it to a queue. A dedicated worker thread
 * drains the queue and routes each message by type to the WindowsManger singleton and
 * DelegateHelper. The SDK thread and the worker share only _queueMsg, guarded by _lockMsg, and the
 * _isRunning flag, so a callback returns right after enqueuing and never waits for handling. Event
 * callbacks skip the queue and act on the WPF dispatcher directly.
 */
using CodeMasterCli.Model.ComponentMsg;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Windows;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Model.Output;
using System.Management;
using System.Data;

namespace CodeMasterCli.ComponentUtils
{
    public class ComponentMsgUtils
    {
        /// <summary>
        /// Upper bound on queued messages; the overflow check in MessageCallback compares against
        /// it.
        /// </summary>
        private const int _queueMaxLen = 100000;

        /// <summary>
        /// Per-instance FIFO that MessageCallback fills on the SDK's thread and QueueMsgHandle
        /// empties; every access goes through _lockMsg.
        /// </summary>
        private Queue<CallBackParamsInfoMsg> _queueMsg = new Queue<CallBackParamsInfoMsg>();

        /// <summary>
        /// Static, so every instance of this class shares one lock even though each instance has
        /// its own queue.
        /// </summary>
        public static object _lockMsg = new object();
        private static object _lockCameraStatusobj = new object();

        /// <summary>
        /// Only DeInit clears this, and nothing sets it back, so calling Init again after DeInit
        /// starts a worker that exits at once.
        /// </summary>
        private bool _isRunning = true;

        /// <summary>
        /// The delegates are held in fields so they stay reachable as long as this object lives; a
        /// delegate handed to native code and referenced only from a local could be
        /// garbage-collected while the SDK still calls it.
        /// </summary>
        private CMComponentSDKUtils.CMComponentSDKMessageCallback MsgCallbackEvent;
        private CMComponentSDKUtils.CMComponentSDKMethodCallback MethodCallbackEvent;
        private CMComponentSDKUtils.CMComponentSDKEventCallback EventCallbackEvent;

        private Thread _threadHandleMsg;

        public ComponentMsgUtils()
        {
            MsgCallbackEvent = new CMComponentSDKUtils.CMComponentSDKMessageCallback(MessageCallback);
            MethodCallbackEvent = new CMComponentSDKUtils.CMComponentSDKMethodCallback(MethodCallback);
            EventCallbackEvent = new CMComponentSDKUtils.CMComponentSDKEventCallback(EventCallback);
        }

        /// <summary>
        /// Registers the callbacks with a zero user pointer before starting the worker. If
        /// registration throws, the error is logged and no worker starts. Messages that arrive
        /// before the thread starts wait in the queue.
        /// </summary>
        public void Init()
        {
            try
            {
                CMComponentSDKUtils.CMSetCallback(MsgCallbackEvent, MethodCallbackEvent, EventCallbackEvent, new IntPtr());

                // IsBackground is left false, so this thread keeps the process alive until its
                // loop ends.
                _threadHandleMsg = new Thread(QueueMsgHandle);
                _threadHandleMsg.Start();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Clears the flag first, so callbacks stop enqueuing and the worker loop ends, then drops
        /// pending messages. Before Init the thread steps are skipped because _threadHandleMsg is
        /// still null.
        /// </summary>
        public void DeInit()
        {
            try
            {
                _isRunning = false;

                lock (_lockMsg)
                {
                    _queueMsg.Clear();
                }

                if (_threadHandleMsg != null)
                {
                    // Join waits at most 15 ms, and the Interrupt and Abort calls below run
                    // whether or not the worker has finished.
                    _threadHandleMsg.Join(15);
                    _threadHandleMsg.Interrupt();
                    _threadHandleMsg.Abort();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Runs on the SDK's calling thread. A zero length or a null pointer gives an empty string,
        /// and that message is still queued.
        /// </summary>
        private void MessageCallback(int nMsgType, int nSrcId, int nDstId, int nSeq, IntPtr ptrMsg, int nLen, IntPtr user)
        {
            try
            {
                if (!_isRunning)
                {
                    return;
                }
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[nMsgType:{0}]", nMsgType);

                String strMsg = "";

                if (nLen > 0 && ptrMsg != IntPtr.Zero)
                {
                    byte[] buffer = new byte[nLen];
                    // The payload is copied into a managed array during the call, so the queued
                    // entry keeps no reference to ptrMsg.
                    Marshal.Copy(ptrMsg, buffer, 0, nLen);

                    // Bytes that IsTextUTF8 accepts are decoded as UTF-8; anything else falls back
                    // to Encoding.Default, the system ANSI code page on .NET Framework.
                    strMsg = SingleInstance<WindowsManger>.GetInstance().IsTextUTF8(ref buffer) ? Encoding.UTF8.GetString(buffer) : Encoding.Default.GetString(buffer);
                }
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[nSrcId={1}] receive {0}", strMsg, nSrcId);

                // nLen stays a byte count, which can differ from strMsg.Length: one CJK character
                // takes three UTF-8 bytes but is one char.
                CallBackParamsInfoMsg entity = new CallBackParamsInfoMsg(nMsgType, nSrcId, nDstId, nSeq, strMsg, nLen, user);

                lock (_lockMsg)
                {
                    // The comparison is strict, so at Count 100000 a message is still enqueued,
                    // giving 100001 entries. The next message sees 100001 > 100000 and is logged
                    // and dropped until the worker dequeues.
                    if (_queueMsg.Count > _queueMaxLen)
                    {
                        SingleInstance<Logger>.GetInstance().log.WarnFormat("Abandon:count of message is more than {0}.", _queueMaxLen);
                    }
                    else
                    {
                        _queueMsg.Enqueue(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        private void MethodCallback(String strMethod, int nSrcId, int nDstId, int nSeq, String strMsg, int nLen, IntPtr user)
        {
        }

        /// <summary>
        /// Handles SDK events on the SDK thread without queuing them. Any event type other than the
        /// single constant compared below clears both WindowsManger flags. It then closes every
        /// window except StartWindow.
        /// </summary>
        private void EventCallback(int nEventType, String strMsg, int nLen, IntPtr user)
        {
            try
            {
                //判断丢失连接且不为询问状态
                if (nEventType != -2130705918)
                {
                    WindowsManger.NeedConfirm = false;
                    WindowsManger.NeedCloseWatchDog = false;
                    // Without an Application there is no dispatcher to marshal to, so the flags
                    // are still cleared but no window is closed.
                    if (Application.Current == null)
                    {
                        return;
                    }


                    // BeginInvoke queues the closing on the UI thread and returns at once, so WPF
                    // windows are never touched from the SDK thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (Window window in System.Windows.Application.Current.Windows)
                        {
                            if (!(window is StartWindow))
                            {
                                window.Close();
                            }
                        }
                    }));


                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// Takes at most one entry per pass while holding the lock, then handles it after releasing
        /// the lock, so a slow handler never blocks MessageCallback. An empty queue costs a 10 ms
        /// sleep. Exceptions, including an interrupt during that sleep, are logged, and the loop
        /// goes back to checking _isRunning.
        /// </summary>
        private void QueueMsgHandle()
        {
            while (_isRunning)
            {
                try
                {
                    CallBackParamsInfoMsg entity = null;
                    lock (_lockMsg)
                    {
                        if (_queueMsg.Count > 0)
                        {
                            entity = _queueMsg.Dequeue();
                        }
                    }

                    if (entity != null)
                    {
                        HandleMsgInfo(entity);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Compares MsgType with the ComponentMsgTypeEnum constants; most cases pass the raw text
        /// to one WindowsManger method. An entry still pending when DeInit runs is skipped by the
        /// flag check. Declared constants without a case, such as SetImageRender, reach default and
        /// are only logged.
        /// </summary>
        private void HandleMsgInfo(CallBackParamsInfoMsg entity)
        {
            try
            {
                if (!_isRunning)
                {
                    return;
                }
                SingleInstance<Logger>.GetInstance().log.DebugFormat("handle msg:{0}", entity.Msg);

                switch (entity.MsgType)
                {
                    //开启日志消息 
                    case ComponentMsgTypeEnum.LogRealTime:
                        SingleInstance<WindowsManger>.GetInstance().SetLogRealTime(entity.Msg);
                        break;
                    //重量内容
                    case ComponentMsgTypeEnum.WeightInfo:
                        SingleInstance<WindowsManger>.GetInstance().SetWeightInfo(entity.Msg);
                        break;
                    //体积内容
                    case ComponentMsgTypeEnum.VolumeInfo:
                        SingleInstance<WindowsManger>.GetInstance().SetVolumeInfo(entity.Msg);
                        break;
                    //融合结果
                    case ComponentMsgTypeEnum.FusionResult:
                        SingleInstance<WindowsManger>.GetInstance().SetResultInfo(entity.Msg);
                        break;
                    //扫码枪补码
                    case ComponentMsgTypeEnum.SupplyCode:
                        SingleInstance<WindowsManger>.GetInstance().SupplyCode(entity.Msg);
                        break;
                    // Updates WindowsManger first, then notifies listeners chosen by SrcId: the
                    // volume-measure camera, the panoramic industrial camera, or, for any other
                    // source, both the industrial and smart camera handlers. The static lock keeps
                    // instances from interleaving these steps.
                    case ComponentMsgTypeEnum.CameraStatus:
                        lock (_lockCameraStatusobj)
                        {
                            SingleInstance<Logger>.GetInstance().log.InfoFormat("[Info={0}] Handle Camera Info", entity.Msg);
                            SingleInstance<WindowsManger>.GetInstance().UpdateCameraStatus(entity.Msg);
                            if (entity.SrcId == ModuleIdEnum.ModuleVolMeasureCamera)
                            {
                                DelegateHelper.OnReceiveVolumeCameraStatusInfo(entity.Msg);
                            }
                            else if (entity.SrcId == ModuleIdEnum.ModulePanoramicIndustrialCamera)
                            {
                                DelegateHelper.OnReceivePanoramicCameraStatusInfo(entity.Msg);
                            }
                            else
                            {
                                DelegateHelper.OnReceiveIndustrialCameraStatusInfo(entity.Msg);
                                DelegateHelper.OnReceiveSmartCameraStatusInfo(entity.Msg);
                            }
                        }
                        break;
                    //重量模块连接状态
                    case ComponentMsgTypeEnum.WeightModuleStatus:
                        SingleInstance<WindowsManger>.GetInstance().UpdateWeightStatus(entity.Msg);
                        break;
                    // 21001 is also the value of ConfigWindowClose, so messages sent under that
                    // name land here; the message text is not passed on.
                    case ComponentMsgTypeEnum.CloseModuleConfig:
                        SingleInstance<WindowsManger>.GetInstance().UpdateConfig();
                        break;
                    //图片算法端采集状态
                    case ComponentMsgTypeEnum.UploadStatus:
                        SingleInstance<WindowsManger>.GetInstance().SetUploadStatus(entity.Msg);
                        break;
                    //图片保存状态
                    case ComponentMsgTypeEnum.ImageSaveStatus:
                        SingleInstance<WindowsManger>.GetInstance().UpdateImageSaveStatus(entity.Msg);
                        break;
                    //标定文件导入成功
                    case ComponentMsgTypeEnum.ImportCalibrationFileSuc:
                        SingleInstance<WindowsManger>.GetInstance().UpdateCameraOffsetList();
                        break;
                    //历史导出结果
                    case ComponentMsgTypeEnum.HistoryExportResult:
                        SingleInstance<WindowsManger>.GetInstance().ShowHistoryExportResult(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.IndustrialSDKVersion:
                        SingleInstance<WindowsManger>.GetInstance().UpdateIndustrialSDKVersion(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.SmartSDKVersion:
                        SingleInstance<WindowsManger>.GetInstance().UpdateSmartSDKVersion(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.VolumeSDKVersion:
                        SingleInstance<WindowsManger>.GetInstance().UpdateVolumeSDKVersion(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.SaveImageResult:
                        SingleInstance<WindowsManger>.GetInstance().UpdateImagePath(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.GatewayPluginStatus:
                        SingleInstance<WindowsManger>.GetInstance().UpdateGatewayPluginVisible(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.ProcessCmd:
                        SingleInstance<WindowsManger>.GetInstance().ProcessCmdHandle(entity.Msg);
                        break;
                    case ComponentMsgTypeEnum.ComponentStarted:
                        SingleInstance<WindowsManger>.GetInstance().ComponentStarted(entity.Msg);
                        break;
                    // WindowsManger is updated before the component-list event is raised.
                    case ComponentMsgTypeEnum.ComponentRegistChanged:
                        SingleInstance<WindowsManger>.GetInstance().ComponentRegistChanged(entity.Msg);
                        DelegateHelper.OnReceiveComponentListChange();
                        break;
                    case ComponentMsgTypeEnum.SoftAuthorizationInfo:
                        SingleInstance<WindowsManger>.GetInstance().SoftAuthorizationExpires(entity.Msg);
                        break;
                    default:
                        SingleInstance<Logger>.GetInstance().log.WarnFormat("[MsgType={0}] Unsupported message:{1}", entity.MsgType, entity.Msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
