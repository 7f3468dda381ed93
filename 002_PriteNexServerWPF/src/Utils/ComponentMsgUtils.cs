/*
 * Connects the gateway to the component SDK's bus and passes what arrives on to the plugin manager
 * and the gateway server manager. Init registers three callbacks with the SDK and starts the
 * worker. DeInit clears the flag that the callbacks and the worker loop check, empties the queue
 * and waits for the worker. Each message body is copied out of native memory and decoded, as UTF-8
 * when IsTextUTF8 accepts the bytes and with Encoding.Default otherwise, before it is queued.
 * Fusion results, topmost state and language changes have their own handlers; every other message
 * type goes to the plugins.
 */
using IPluginProtocol;
using Newtonsoft.Json;
using PriteNex.Common;
using PriteNexServerWPF.Model;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// Bus client of the gateway (after 001 ComponentMsgUtils). Native message callbacks are
    /// copied into a queue on the SDK's thread and handled one at a time, in arrival order, by a
    /// single worker thread; method calls are answered on the SDK's thread.
    /// </summary>
    public class ComponentMsgUtils
    {
        /// <summary>
        /// Once the queue holds more than this many entries, a new message is logged and dropped
        /// rather than queued.
        /// </summary>
        private const int _queueMaxLen = 100000;

        /// <summary>
        /// Shared between the SDK's callback thread, which fills it, and the worker thread, which
        /// empties it; every access in this class is inside lock (_lockMsg).
        /// </summary>
        private Queue<CallBackParamsInfoMsg> _queueMsg = new Queue<CallBackParamsInfoMsg>();

        /// <summary>
        /// Public and static, so one lock object is shared by every instance of this class and is
        /// reachable from outside it.
        /// </summary>
        public static object _lockMsg = new object();

        /// <summary>
        /// MessageCallback, HandleMsgInfo and the worker loop all check this flag. Init sets it and
        /// DeInit clears it, which makes them drop new work and stop.
        /// </summary>
        private bool _isRunning = true;

        /// <summary>
        /// The delegates are kept in fields so they stay reachable while this object lives. Passing
        /// a delegate to native code does not keep it alive on its own, and the SDK may call these
        /// at any time after CMSetCallback.
        /// </summary>
        private CMComponentSDKUtils.CMComponentSDKMessageCallback MsgCallbackEvent;
        private CMComponentSDKUtils.CMComponentSDKMethodCallback MethodCallbackEvent;
        private CMComponentSDKUtils.CMComponentSDKEventCallback EventCallbackEvent;

        /// <summary>
        /// The only consumer thread; it is null before Init and again after DeInit.
        /// </summary>
        private Thread _threadHandleMsg;

        public ComponentMsgUtils()
        {
            MsgCallbackEvent = new CMComponentSDKUtils.CMComponentSDKMessageCallback(MessageCallback);
            MethodCallbackEvent = new CMComponentSDKUtils.CMComponentSDKMethodCallback(MethodCallback);
            EventCallbackEvent = new CMComponentSDKUtils.CMComponentSDKEventCallback(EventCallback);
        }

        public void Init()
        {
            try
            {
                // Set before the callbacks are registered, because MessageCallback discards
                // everything while the flag is false.
                _isRunning = true;

                // new IntPtr() equals IntPtr.Zero, so no user data is registered with the
                // callbacks.
                CMComponentSDKUtils.CMSetCallback(MsgCallbackEvent, MethodCallbackEvent, EventCallbackEvent, new IntPtr());

                // A foreground thread, so it keeps the process running until DeInit ends its loop.
                _threadHandleMsg = new Thread(QueueMsgHandle);
                _threadHandleMsg.Start();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        public void DeInit()
        {
            try
            {
                // Clearing the flag first makes new callbacks return early and lets the worker
                // leave its loop once the current message is done.
                _isRunning = false;

                // Messages still queued are thrown away, not handled.
                lock (_lockMsg)
                {
                    _queueMsg.Clear();
                }

                if (_threadHandleMsg != null)
                {
                    // Waits for the loop to see the flag. Interrupt breaks its 10 ms sleep; that
                    // exception is caught in the loop, which then exits.
                    if (!_threadHandleMsg.Join(1000))
                    {
                        _threadHandleMsg.Interrupt();
                    }
                    // DeInit does not wait again after Interrupt, so the old thread may still be
                    // finishing when DeInit returns.
                    _threadHandleMsg = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// Runs on the SDK's thread. The bytes at ptrMsg are copied into a managed array at once,
        /// so only the decoded string reaches the queue, never the pointer.
        /// </summary>
        private void MessageCallback(int nMsgType, int nSrcId, int nDstId, int nSeq, IntPtr ptrMsg, int nLen, IntPtr user)
        {
            try
            {
                if (!_isRunning)
                {
                    return;
                }
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("[nMsgType:{0}]", nMsgType);

                String strMsg = "";

                // A zero length or a null pointer leaves the body as an empty string, but the
                // entry is still queued, so the worker still sees the message type.
                if (nLen > 0 && ptrMsg != IntPtr.Zero)
                {
                    byte[] buffer = new byte[nLen];
                    Marshal.Copy(ptrMsg, buffer, 0, nLen);

                    // Bytes such as C3 A9 pass IsTextUTF8 and are decoded as UTF-8. A buffer with
                    // a broken multibyte sequence fails the check and is decoded with
                    // Encoding.Default instead.
                    strMsg = IsTextUTF8(buffer) ? Encoding.UTF8.GetString(buffer) : Encoding.Default.GetString(buffer);
                }
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("[nSrcId={1}] receive {0}", strMsg, nSrcId);

                // nLen is the raw byte count and can differ from strMsg.Length once multibyte
                // characters are decoded; user is passed through unchanged.
                CallBackParamsInfoMsg entity = new CallBackParamsInfoMsg(nMsgType, nSrcId, nDstId, nSeq, strMsg, nLen, user);

                lock (_lockMsg)
                {
                    // With a cap of 100000, this check lets the queue reach 100001 entries. Any
                    // message after that is logged and lost, not retried.
                    if (_queueMsg.Count > _queueMaxLen)
                    {
                        SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("Abandon:count of message is more than {0}.", _queueMaxLen);
                    }
                    else
                    {
                        _queueMsg.Enqueue(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

        }

        /// <summary>
        /// Runs on the SDK's thread: the call is handled and its ResponseResult sent back to the
        /// caller before returning. An unknown method is answered with errorCode -1.
        /// </summary>
        private void MethodCallback(String strMethod, int nSrcId, int nDstId, int nSeq, String strMsg, int nLen, IntPtr user)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("[method={0}][nSrcId={1}] {2}", strMethod, nSrcId, strMsg);

                ResponseResult response;
                // Each case builds the ResponseResult that is serialised below. OutputFusionResult
                // gets true here, so a stored result skips the plugins' fusion processing and is
                // only output again.
                switch (strMethod)
                {
                    case ProtocolDefine.METHOD_START_GATEWAY_CONFIG:
                        response = SingleInstance<GatewayServerManager>.GetInstance().ShowConfig();
                        break;
                    case ProtocolDefine.METHOD_SET_RENDER_HANDLE:
                        response = SingleInstance<GatewayServerManager>.GetInstance().SetStatusWindowHandle(strMsg);
                        break;
                    case ProtocolDefine.METHOD_OUTPUT_FUSION_RESULT:
                        response = new ResponseResult();
                        response.result.errorCode = SingleInstance<CPluginManger>.GetInstance().OutputFusionResult(strMsg, true);
                        break;
                    default:
                        SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[method={0}] Unsupported method.", strMethod);
                        response = new ResponseResult();
                        response.result.errorCode = -1;
                        break;
                }

                string strResponse = JsonConvert.SerializeObject(response);
                // The caller's nSrcId and nSeq are sent back with the serialised response. A
                // failed send is only logged, and an exception thrown by a handler leaves the call
                // unanswered.
                int ret = CMComponentSDKUtils.CMResponseMethod(nSrcId, nSeq, strResponse);
                if (0 != ret)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[ret={0}][method={1}] response failed.", ret, strMethod);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// A lost connection to the bus ends the gateway, as it does the client; the component
        /// service starts it again.
        /// </summary>
        private void EventCallback(int nEventType, String strMsg, int nLen, IntPtr user)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[nEventType={0}] {1}", nEventType, strMsg);

                //判断丢失连接且不为询问状态
                if (nEventType != -2130705918)
                {
                    // This callback runs on the SDK's thread, so shutdown is posted to the WPF
                    // dispatcher rather than called here. With no Application object, nothing
                    // happens.
                    if (System.Windows.Application.Current == null)
                    {
                        return;
                    }

                    // BeginInvoke returns at once, so the SDK's callback is not held up while the
                    // application shuts down.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        System.Windows.Application.Current.Shutdown();
                    }));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

        }

        /// <summary>
        /// Polls instead of waiting on a signal. An empty queue costs a 10 ms sleep, so a newly
        /// queued message can wait about that long before it is handled.
        /// </summary>
        private void QueueMsgHandle()
        {
            while (_isRunning)
            {
                try
                {
                    CallBackParamsInfoMsg entity = null;
                    // Only the dequeue is locked. HandleMsgInfo runs outside the lock, so
                    // MessageCallback can keep queuing while a message is handled.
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
                catch (ThreadInterruptedException)
                {
                    // An interrupt from DeInit ends the loop at once; any other exception is
                    // logged and the loop moves on to the next message.
                    break;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }
        }

        private void HandleMsgInfo(CallBackParamsInfoMsg entity)
        {
            try
            {
                // Checked again because DeInit may clear the flag after this entry was dequeued;
                // such an entry is dropped.
                if (!_isRunning)
                {
                    return;
                }
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("handle msg:{0}", entity.Msg);

                switch (entity.MsgType)
                {
                    //融合结果
                    case (int)ProtocolDefine.COMPONENT_TYPE.CM_FUSION_RESULT:
                        // Called without the re-upload flag, so plugins with fusion steps can
                        // change the result before every plugin outputs it.
                        SingleInstance<CPluginManger>.GetInstance().OutputFusionResult(entity.Msg);
                        break;
                    //客户端置顶状态
                    case (int)ProtocolDefine.COMPONENT_TYPE.CM_SOFT_TOPMOST:
                        SingleInstance<GatewayServerManager>.GetInstance().SetSoftTopMostStatus(entity.Msg);
                        break;
                    //切换语言
                    case (int)ProtocolDefine.COMPONENT_TYPE.CM_SWITCH_LANGUAGE:
                        SingleInstance<GatewayServerManager>.GetInstance().SwitchLanguage(entity.Msg);
                        break;
                    // Everything else is the plugins' business.
                    default:
                        SingleInstance<CPluginManger>.GetInstance().HandleComponentMsg(entity.MsgType, entity.Msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// Returns true only when every multibyte sequence is complete and at least one byte is
        /// non-ASCII. Pure ASCII input and an empty array both return false; the ANSI decoding
        /// then gives the same text.
        /// </summary>
        private static bool IsTextUTF8(byte[] inputStream)
        {
            // Number of continuation bytes still expected for the current character; it is 0
            // between characters.
            int encodingBytesCount = 0;
            // Stays true only while no byte with the high bit set has been seen.
            bool allTextsAreASCIIChars = true;

            for (int i = 0; i < inputStream.Length; i++)
            {
                byte current = inputStream[i];

                if ((current & 0x80) == 0x80)
                    allTextsAreASCIIChars = false;
                // First byte
                if (encodingBytesCount == 0)
                {
                    // Between characters, a byte below 0x80 is plain ASCII and is accepted as is;
                    // a high byte here must be a lead byte.
                    if ((current & 0x80) != 0)
                    {
                        // 0xC0: 11000000, the lead byte of a multibyte sequence
                        if ((current & 0xC0) == 0xC0)
                        {
                            encodingBytesCount = 1;
                            // The compound shift keeps current a byte, so the high bits fall off.
                            // Shifting by 2 drops the lead's first two 1 bits, and each further 1
                            // bit adds one expected continuation byte. For example, 0xE4
                            // (11100100) becomes 0x90, and the loop counts one more 1, so two
                            // continuation bytes are expected. 0xC3 becomes 0x0C, so only one is
                            // expected.
                            current <<= 2;

                            // Count of the encoding bytes in a multibyte encoded char
                            while ((current & 0x80) == 0x80)
                            {
                                current <<= 1;
                                encodingBytesCount++;
                            }
                        }
                        else
                        {
                            // A continuation byte (10xxxxxx) in the place of a lead byte means the
                            // data is not UTF-8.
                            return false;
                        }
                    }
                }
                // Subsequent bytes
                else
                {
                    // Each continuation byte must match 10xxxxxx.
                    if ((current & 0xC0) == 0x80)
                    {
                        encodingBytesCount--;
                    }
                    else
                    {
                        // Any byte other than 10xxxxxx before the sequence is complete rejects the
                        // whole buffer.
                        return false;
                    }
                }
            }

            // A sequence cut off by the end of the buffer, such as a lone 0xE4, leaves the counter
            // above 0 and fails the check.
            if (encodingBytesCount != 0)
            {
                return false;
            }

            return !allTextsAreASCIIChars;
        }
    }
}
