/*
 * Holds camera component ids in two lists. A fixed list of five ids is filled in the constructor
 * and backs IsCameraComponentId. A separate settable list is assigned and read by other code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CodeMasterCli.Utils
{
    public class ConfigHelper : SingleInstance<ConfigHelper>
    {
        /// <summary>
        /// Stays null until assigned, and ComponentSDKManager.GetCameraList calls Contains on it,
        /// so it must be set first.
        /// </summary>
        private List<int> cameraComponentIdList;

        public List<int> CameraComponentIdList
        {
            get { return cameraComponentIdList; }
            set { cameraComponentIdList = value; }
        }
        private List<int> allCameraComponentIdList = new List<int>();

        public ConfigHelper()
        {
            allCameraComponentIdList.Add(40001);
            allCameraComponentIdList.Add(40002);
            allCameraComponentIdList.Add(41001);
            allCameraComponentIdList.Add(44001);
            allCameraComponentIdList.Add(44002);
        }

        /// <summary>
        /// Checks only the fixed five-id list, not CameraComponentIdList.
        /// </summary>
        public bool IsCameraComponentId(int componentId)
        {
            return allCameraComponentIdList.Contains(componentId);
        }
    }
}
