/*
 * Adds and removes cameras on a component, and assigns a preview window handle to one camera, by
 * calling ComponentSDKManager with JSON strings. Adding and deleting both go through
 * OperateCamera. It serializes an AddCameraModel, passes it to the given SDK function, and treats
 * the reply as successful only if it deserializes to a SetResult with errorCode 0. A failure logs
 * a message with the component's camera type and the raw reply, and returns false.
 * InitVideoContent builds a full camera list in which only the chosen camera carries a non-zero
 * preview handle.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using CodeMasterCli.Model.CameraConfig;
using CodeMasterCli.Windows;

namespace CodeMasterCli.Utils
{
    public class CameraHandler : SingleInstance<CameraHandler>
    {
        /// <summary>
        /// 删除指定摄像盒
        /// </summary>
        /// <param name="cameraSerial"></param>
        /// <returns></returns>
        public bool DelCamera(string cameraSerial, int componentId)
        {
            // Deletion sends the serial with empty strings for name, model, version and type, so
            // the same JSON shape serves both operations.
            return OperateCamera(cameraSerial, string.Empty, string.Empty, string.Empty, componentId, ComponentSDKManager.DelCamera, false, string.Empty);
        }

        /// <summary>
        /// 新增摄像盒设置
        /// </summary>
        /// <param name="cameraSerial"></param>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        public bool AddCamera(string cameraSerial, string cameraName, string cameraModel, string cameraVersion, int componentId, string cameraType)
        {
            return OperateCamera(cameraSerial, cameraName, cameraModel, cameraVersion, componentId, ComponentSDKManager.AddCamera, true, cameraType);
        }

        /// <summary>
        /// 新增、删除摄像盒功能统一处理
        /// </summary>
        /// <param name="cameraSerial"></param>
        /// <param name="cameraName"></param>
        /// <param name="func"></param>
        /// <param name="isAddCamera">新增时true,删除时false</param>
        /// <returns></returns>
        public bool OperateCamera(string cameraSerial, string cameraName, string cameraModel, string cameraVersion, int componentId, Func<int, string, string> func, bool isAddCamera,string strCameraType)
        {
            //构造调用SDK参数
            var addCameraModel = new AddCameraModel
            {
                cameraSerial = cameraSerial,
                cameraName = cameraName,
                cameraModel = cameraModel,
                cameraVersion = cameraVersion,
                cameraType = strCameraType,
            };

            string jsonCameraModel = JsonConvert.SerializeObject(addCameraModel);

            //调用CMWeightSDK相关SDK操作摄像头
            string jsonStr = func(componentId, jsonCameraModel);

            //转换操作摄像头返回值
            var resultModel = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<SetResult>(jsonStr);

            // A null or unparseable reply, or one without a result object, counts as failure just
            // like a non-zero errorCode.
            if (resultModel != null && resultModel.result != null && resultModel.result.errorCode == 0)
            {
                return true;
            }

            //操作失败，返回提示信息
            
            string cameraType = string.Empty;
            string strTip =string.Empty ;

            // Looked up only on failure, for the log text.
            cameraType = SingleInstance<ComponentResourcesContext>.GetInstance().GetCameraTypeEnName(componentId);

            if (isAddCamera)
            { 
                strTip = string.Format("Camera Type Is {0}，Camera Serial Is {1}，Camera Name Is {2} Add Fail，Return Result Is {3}",
                                                                         cameraType, cameraSerial, cameraName, jsonStr);
            }
            else
            {
                strTip = string.Format("Camera Type Is {0}，Camera Serial Is {1}，Camera Name Is {2} Delete Fail，Return Result Is {3}",
                                                                                                  cameraType, cameraSerial, cameraName, jsonStr);
            }

            SingleInstance<Logger>.GetInstance().log.Error(strTip);
            return false;
        }

        /// <summary>
        /// 摄像机渲染窗口上墙
        /// </summary>
        public void InitVideoContent(int componentId, string cameraSerial, string cameraName, int previewHandle, CameraModelResult cameraModelResult)
        {
            try
            {
                var cameraListHandle = new CameraRenderModel();

                List<CameraHandle> cameraHandleList = new List<CameraHandle>();

                foreach (var cameraModel in cameraModelResult.result.CameraList)
                {
                    if (cameraModel.cameraSerial != cameraSerial)
                    {
                        var cameraHandle = new CameraHandle();
                        cameraHandle.cameraSerial = cameraModel.cameraSerial;
                        cameraHandle.cameraName = cameraModel.cameraName;
                        cameraHandle.previewHandle = 0;
                        cameraHandleList.Add(cameraHandle);
                    }
                }
                {
                    var cameraHandle = new CameraHandle();
                    cameraHandle.cameraSerial = cameraSerial;
                    cameraHandle.cameraName = cameraName;
                    cameraHandle.previewHandle = previewHandle;

                    cameraHandleList.Add(cameraHandle);

                    cameraListHandle.CameraList = cameraHandleList;

                    string jsonStr = SingleInstance<JsonHelper>.GetInstance().SerializeObject(cameraListHandle);

                    ComponentSDKManager.SetCameraRenderHandle(componentId, jsonStr);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }
    }
}
