/*
 * A static relay that lets parts of the client pass camera status text and component UI
 * notifications to each other without holding references. The four camera channels are public
 * Action fields, so any code can assign them with = (dropping earlier handlers) or invoke them
 * directly. The other four are events, which outside code can only add to or remove from. Each On
 * method checks for subscribers, then runs all of them synchronously on the caller's thread in the
 * order they were added.
 */
using System;

namespace CodeMasterCli.Utils
{
    public static class DelegateHelper
    {
        /// <summary>接收工业相机上的设备状态信息</summary>
        public static Action<string> ReceiveIndustrialCameraStatusInfoEvent;
        /// <summary>接收智能相机上的设备状态信息</summary>
        public static Action<string> ReceiveSmartCameraStatusInfoEvent;
        /// <summary>接收体积测量相机上的设备状态信息</summary>
        public static Action<string> ReceiveVolumeCameraStatusInfoEvent;
        /// <summary>接收全景相机上的设备状态信息</summary>
        public static Action<string> ReceivePanoramicCameraStatusInfoEvent;
        /// <summary>显示组件界面</summary>
        public static event Action ReceiveShowComponentInfoEvent;

        /// <summary>关闭组件界面</summary>
        public static event Action ReceiveCloseComponentInfoEvent;

        /// <summary>组件列表变化</summary>
        public static event Action ReceiveComponentListChangeEvent;

        /// <summary>客户端界面置顶状态发生变化</summary>
        public static event Action<string> ReceiveTopMostChangeEvent;

        /// <summary>
        /// With no subscriber the status text is silently dropped. An exception thrown by a handler
        /// propagates to the caller and stops any handlers added after it.
        /// </summary>
        public static void OnReceiveIndustrialCameraStatusInfo(string cameraStatusInfo)
        {
            if (ReceiveIndustrialCameraStatusInfoEvent != null)
            {
                ReceiveIndustrialCameraStatusInfoEvent(cameraStatusInfo);
            }
        }

        public static void OnReceiveSmartCameraStatusInfo(string cameraStatusInfo)
        {
            if (ReceiveSmartCameraStatusInfoEvent != null)
            {
                ReceiveSmartCameraStatusInfoEvent(cameraStatusInfo);
            }
        }

        public static void OnReceiveVolumeCameraStatusInfo(string cameraStatusInfo)
        {
            if (ReceiveVolumeCameraStatusInfoEvent != null)
            {
                ReceiveVolumeCameraStatusInfoEvent(cameraStatusInfo);
            }
        }

        public static void OnReceivePanoramicCameraStatusInfo(string cameraStatusInfo)
        {
            if (ReceivePanoramicCameraStatusInfoEvent != null)
            {
                ReceivePanoramicCameraStatusInfoEvent(cameraStatusInfo);
            }
        }

        public static void OnReceiveShowComponentInfo()
        {
            if (ReceiveShowComponentInfoEvent != null)
            {
                ReceiveShowComponentInfoEvent();
            }
        }

        public static void OnReceiveCloseComponentInfo()
        {
            if (ReceiveCloseComponentInfoEvent != null)
            {
                ReceiveCloseComponentInfoEvent();
            }
        }

        public static void OnReceiveComponentListChange()
        {
            if (ReceiveComponentListChangeEvent != null)
            {
                ReceiveComponentListChangeEvent();
            }
        }

        /// <summary>
        /// The top-most state arrives as a string and is passed through unparsed.
        /// </summary>
        public static void OnReceiveTopMostChange(string strClientTopMost)
        {
            if (ReceiveTopMostChangeEvent != null)
            {
                ReceiveTopMostChangeEvent(strClientTopMost);
            }
        }
    }
}
