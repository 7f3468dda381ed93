/*
 * Wraps request and response calls to other components made through
 * CMComponentSDKUtils.CMGetDstComponentInfo, which addresses a component by number (20005, 45001
 * or 45002) and a method name. Each request method builds a JSON payload, makes the call, turns
 * the returned pointer and length into a string, and parses it. Command results are judged by
 * ComponentRetInfo.IsValid(); query results are read from a "result" object or from the whole
 * reply. The instance keeps a cached solution list and current solution guarded by a static lock,
 * plus login and password flags that CheckLogin and SetPassword update. GetSolutionList should run
 * before SetSolution so the chosen solution can be found in the cache. The request methods catch
 * exceptions, log them and return false, null or an empty default instead.
 */
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ComponentMsg.Calibration;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using static CodeMasterCli.Utils.CMComponentSDKUtils;

namespace CodeMasterCli.ComponentUtils
{
    /// <summary>
    /// 服务端Component交互接口
    /// </summary>
    public class ComponentCoreUtils
    {
        /// <summary>
        /// 是否退出
        /// </summary>
        public static bool IsExit = false;
        #region Param
        private List<ComponentInfo> _componentList = new List<ComponentInfo>();
        /// <summary>
        /// Cache filled only by GetSolutionList, which clears and refills it in one locked step;
        /// readers get copies through SolutionList, and SetSolution searches it by name.
        /// </summary>
        private List<Solution> _solutionList = new List<Solution>();
        /// <summary>
        /// Current solution, taken from the cache by name in GetSolutionList (currentSolName) or
        /// SetSolution; it becomes null whenever that name is not in the cached list.
        /// </summary>
        private Solution _solutionCur = null;
        private bool _isLogin = false;
        /// <summary>
        /// Set true by CheckLogin when the empty-password check fails and set false by SetPassword
        /// after an empty password is accepted; the public property can also overwrite it.
        /// </summary>
        private bool _haveSetPassword = false;
        /// <summary>
        /// Static, so a single lock object is shared by every instance of this class, even though
        /// each instance has its own _solutionList.
        /// </summary>
        private static object _objSol = new object();
        public List<Solution> SolutionList 
        {
            get
            {
                // Returns a new list built under the lock, so callers can iterate it while
                // GetSolutionList clears and refills the cache; adding or removing items in the
                // copy leaves the cache unchanged, but the Solution objects themselves are the
                // same references.
                List<Solution> ret = new List<Solution>();
                lock (_objSol)
                {
                    ret.AddRange(_solutionList);
                }
                return ret;
            }
        }
        public Solution SolutionCur 
        { 
            get 
            {
                // Read without taking _objSol, unlike SolutionList.
                return _solutionCur;
            }
        }
        public string SolutionNameCur
        {
            get
            {
                // Gives an empty string rather than null when no current solution is set, so
                // callers can display or compare it directly.
                if (_solutionCur != null)
                {
                    return _solutionCur.name;
                }
                return "";
            }
        }
        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLogin { get => _isLogin; set => _isLogin = value; }
        /// <summary>
        /// 是否设置过密码
        /// </summary>
        public bool HaveSetPassword { get => _haveSetPassword; set => _haveSetPassword = value; }
        #endregion Param
        #region Login
        /// <summary>
        /// 检查登录状态
        /// </summary>
        public void CheckLogin()
        {
            try
            {
                // Probes with an empty password: if the component accepts it, the device counts as
                // logged in without a prompt.
                _isLogin = this.CheckPassword("");
                if (!_isLogin)
                {
                    // A rejected empty password is read as a password being set. CheckPassword
                    // also returns false when nothing comes back, so a failed call sets this flag
                    // to true as well. Nothing in this method sets the flag back to false.
                    _haveSetPassword = true;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        #endregion Login
        #region Solution
        /// <summary>
        /// Asks component 20005 to switch to the named solution and, on success, points
        /// _solutionCur at the cached entry with that name. Returns true only when the reply parses
        /// and IsValid() holds.
        /// </summary>
        public bool SetSolution(string solutionName)
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                JObject reqJ = new JObject();
                reqJ["name"] = solutionName;
                // The request body is {"name": solutionName}; its length argument is the string's
                // character count.
                string sendData = JsonConvert.SerializeObject(reqJ);
                // Success is judged from the returned text alone; the integer result of this call
                // is not read.
                CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                    "SetSolution",
                    sendData,
                    sendData.Length,
                    ref info, ref recvLen,1000*3);
                // Reads recvLen characters' worth of reply from the pointer filled in by the call.
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Error("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                // A reply that parses but fails IsValid() is logged in full and the method falls
                // through to return false.
                if (msg.IsValid())
                {
                    Solution sol = null;
                    lock (_objSol)
                    {
                        // Exact, case-sensitive name match. If GetSolutionList has not filled the
                        // cache, or the name is missing from it, sol is null and _solutionCur
                        // becomes null while the method still returns true.
                        sol = _solutionList.Find(tmp => tmp.name.Equals(solutionName));
                    }
                    _solutionCur = sol;
                    return true;
                }
                else
                {
                    // The format arguments are reversed by index, so the solution name prints
                    // first and the raw reply second.
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[SolutionName={1}] {0}", recv, solutionName);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[SolutionName={1}] {0}", ex.Message, solutionName);
            }
            return false;
        }

        /// <summary>
        /// 获取方案列表
        /// </summary>
        /// <returns></returns>
        public bool GetSolutionList()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Queries component 20005 with an empty payload and length 0; a nonzero integer
                // result ends the method with false before any reply is read.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                    "GetSolutionList",
                    "",
                    0,
                    ref info, ref recvLen,1000);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    return false;
                }
                string recv = info.ConvertPtrToStr(recvLen);
                // The full reply is logged at Info level before it is checked for emptiness.
                SingleInstance<Logger>.GetInstance().log.Info(recv);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] return nothing", ret);
                    return false;
                }
                // A top-level JSON value that is not an object makes this cast throw; the catch
                // below logs it and the method returns false.
                JObject json = (JObject)JsonConvert.DeserializeObject(recv);
                if (json != null && json["result"] != null)
                {
                    // The "result" node is turned back into text and parsed as SolutionInfos,
                    // which must carry SolutionConfig.SolutionList and currentSolName.
                    SolutionInfos model = JsonConvert.DeserializeObject<SolutionInfos>(json["result"].ToString());
                    if (model != null && model.SolutionConfig != null && model.SolutionConfig.SolutionList != null)
                    {
                        lock (_objSol)
                        {
                            // Clearing and refilling happen under the same lock that SolutionList
                            // takes, so a reader never sees a half-filled list.
                            _solutionList.Clear();
                            _solutionList.AddRange(model.SolutionConfig.SolutionList);
                            // Picks the current solution by name from the freshly loaded list.
                            // Example: list [A, B] with currentSolName "B" selects B; with "C" the
                            // current solution becomes null.
                            _solutionCur = _solutionList.Find(tmp => tmp.name.Equals(model.SolutionConfig.currentSolName));
                        }
                        SingleInstance<Logger>.GetInstance().log.InfoFormat("Current Solution:{0}", model.SolutionConfig.currentSolName);
                        return true;
                    }
                    else
                    {
                        // When the reply lacks SolutionConfig or its list, the cache and current
                        // solution are left as they were and the method returns false.
                        SingleInstance<Logger>.GetInstance().log.Debug(recv);
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion Solution
        #region Password
        /// <summary>
        /// 核对设备密码
        /// </summary>
        /// <returns>true:核对成功 false:核对失败</returns>
        public bool CheckPassword(string password)
        {
            // Sends {"passwd": password} to component 20005. Returns true only when a non-empty
            // reply parses and IsValid() holds, so an empty reply, a rejected password and an
            // exception all give false and cannot be told apart by the caller.
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                JObject reqJ = new JObject();
                reqJ["passwd"] = password;
                string sendData = JsonConvert.SerializeObject(reqJ);
                CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "CheckPasswd",
                                                          sendData,
                                                          sendData.Length,
                                                          ref info, ref recvLen,1000);
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 设置设备密码
        /// </summary>
        /// <param name="password">新密码</param>
        /// <returns>true:重置成功 false:重置失败</returns>
        public bool SetPassword(string password)
        {
            // Sends {"passwd": password} to component 20005 to set a new password; an empty reply
            // or a reply failing IsValid() gives false.
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                JObject reqJ = new JObject();
                reqJ["passwd"] = password;
                string sendData = JsonConvert.SerializeObject(reqJ);
                CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "SetPasswd",
                                                          sendData,
                                                          sendData.Length,
                                                          ref info, ref recvLen,1000*2);
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    // Only clearing the password (empty string) changes the local flag, resetting
                    // it to false; setting a non-empty password leaves _haveSetPassword as it was.
                    if (string.IsNullOrEmpty(password))
                    {
                        _haveSetPassword = false;
                    }
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion Password
        #region DevConfig
        /// <summary>
        /// 获取相机列表
        /// </summary>
        /// <param name="cameraType">相机类型 0-密封面测量相机 1-线阵测量相机</param>
        /// <returns>相机列表</returns>
        public List<CameraInfo> GetCameraList(int cameraType)
        {
            // Sends {"cameraType": n} to component 20005 and returns a new list copied from the
            // reply's result.CameraList, or null when every attempt fails.
            try
            {
                JObject reqJ = new JObject();
                reqJ["cameraType"] = cameraType;
                string sendData = JsonConvert.SerializeObject(reqJ);
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Up to 10 attempts, and only a nonzero integer result is retried, after a 500 ms
                // sleep. Example: if the call fails every time, all 10 attempts run with 10 sleeps
                // (about 5 s of waiting) and null is returned.
                int retryCount = 10;
                // Setting the static IsExit stops further attempts, and the method then returns
                // null.
                while (!IsExit && retryCount > 0)
                {
                    retryCount--;
                    int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                              "GetCameraList",
                                                              sendData,
                                                              sendData.Length,
                                                              ref info, ref recvLen, 1000 * 2);
                    if (ret != 0)
                    {
                        SingleInstance<Logger>.GetInstance().log.DebugFormat("[cameraType={1},ret={0}]", ret, cameraType);
                        System.Threading.Thread.Sleep(500);
                        continue;
                    }
                    string recv = info.ConvertPtrToStr(recvLen);
                    // An empty or incomplete reply is not retried: break leaves the loop at once
                    // and the method returns null.
                    if (string.IsNullOrEmpty(recv))
                    {
                        SingleInstance<Logger>.GetInstance().log.DebugFormat("[cameraType={0}] return nothing", cameraType);
                        break;
                    }
                    JObject json = (JObject)JsonConvert.DeserializeObject(recv);
                    if (json == null || json["result"] == null)
                    {
                        break;
                    }
                    CameraInfoList msg = JsonConvert.DeserializeObject<CameraInfoList>(json["result"].ToString());
                    if (msg == null || msg.CameraList == null)
                    {
                        break;
                    }
                    // Returns a new list instead of msg.CameraList itself.
                    List<CameraInfo> cameraList = new List<CameraInfo>();
                    cameraList.AddRange(msg.CameraList);
                    return cameraList;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[cameraType={1}] {0}", ex.ToString(), cameraType);
            }
            return null;
        }
        #endregion DevConfig
        #region VisionCheck
        /// <summary>
        /// 获取校准数据
        /// </summary>
        /// <returns>校准数据</returns>
        public List<CameraOffset> GetCalibrationConfig()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Queries component 45001 with no payload; every failure path returns a new empty
                // list rather than null.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(45001, // 业务服务方法
                                                          "GetCalibrationConfig",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000*2);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    return new List<CameraOffset>();
                }
                string recv = info.ConvertPtrToStr(recvLen);
                SingleInstance<Logger>.GetInstance().log.Debug(recv);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("return nothing");
                    return new List<CameraOffset>();
                }
                // The reply is parsed as a whole into CalibrationResult, with the data under
                // result.CalibrationConfig.cameraOffsetList.
                CalibrationResult msg = JsonConvert.DeserializeObject<CalibrationResult>(recv);
                if (msg != null && msg.result != null && msg.result.CalibrationConfig != null)
                {
                    // The list from the parsed reply is returned as it is, without copying.
                    return msg.result.CalibrationConfig.cameraOffsetList;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return new List<CameraOffset>();
        }
        /// <summary>	
        /// 设置校准数据
        /// </summary>
        /// <param name="cameraOffsetList">校准数据</param>
        /// <returns>成功/失败</returns>
        public bool SetCalibrationConfig(List<CameraOffset> cameraOffsetList)
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // The request wraps the list as CalibrationConfig.cameraOffsetList inside a
                // ResultInfo, the same property path that GetCalibrationConfig reads under result.
                Model.ComponentMsg.Calibration.ResultInfo reqJ = new Model.ComponentMsg.Calibration.ResultInfo();
                CalibrationConfig cal = new CalibrationConfig();
                cal.cameraOffsetList = cameraOffsetList;
                reqJ.CalibrationConfig = cal;
                string reqData = JsonConvert.SerializeObject(reqJ);
                CMComponentSDKUtils.CMGetDstComponentInfo(45001, // 业务服务方法
                                                          "SetCalibrationConfig",
                                                          reqData,
                                                          reqData.Length,
                                                          ref info, ref recvLen, 1000 * 2);
                // Success is judged only from the reply text; the call's integer result is not
                // read.
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion VisionCheck
        #region RegularCleaningParam
        /// <summary>
        /// 设置定时清理参数
        /// </summary>
        /// <param name="cMirrorClearParas">定时清理参数</param>
        /// <returns>成功/失败</returns>
        public bool SetRegularCleaningParam(MirrorClearParas cMirrorClearParas)
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // The parameters object is serialized as it is, with no wrapper, and sent to
                // component 45002.
                string reqData = JsonConvert.SerializeObject(cMirrorClearParas);
                CMComponentSDKUtils.CMGetDstComponentInfo(45002, // 业务服务方法
                                                          "SetRegularCleaningParam",
                                                          reqData,
                                                          reqData.Length,
                                                          ref info, ref recvLen, 1000 * 2);
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// 手动开启清洗
        /// </summary>
        /// <returns>成功/失败</returns>
        public bool SetManualCleaning()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // No payload: an empty string with length 0, so the method name alone carries the
                // command to component 45002.
                string reqData = "";
                CMComponentSDKUtils.CMGetDstComponentInfo(45002, // 业务服务方法
                                                          "SetManualCleaning",
                                                          reqData,
                                                          reqData.Length,
                                                          ref info, ref recvLen, 1000 * 2);
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// 手动开启加热
        /// </summary>
        /// <returns>成功/失败</returns>
        public bool SetManualHeating()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Same empty-payload command shape as SetManualCleaning, sent to component 45002
                // under the name SetManualHeating.
                string reqData = "";
                CMComponentSDKUtils.CMGetDstComponentInfo(45002, // 业务服务方法
                                                          "SetManualHeating",
                                                          reqData,
                                                          reqData.Length,
                                                          ref info, ref recvLen, 1000 * 2);
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// 获取定时清理参数
        /// </summary>
        /// <returns>定时清理参数</returns>
        public MirrorClearParas GetRegularCleaningParam()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Reads from component 20005, while SetRegularCleaningParam writes to component
                // 45002.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "GetRegularCleaningParam",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000*2);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    // Failure paths return a default-constructed MirrorClearParas, never null, so
                    // callers cannot tell a failed read from default settings.
                    return new MirrorClearParas();
                }
                string recv = info.ConvertPtrToStr(recvLen);
                SingleInstance<Logger>.GetInstance().log.Debug(recv);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("return nothing");
                    return new MirrorClearParas();
                }
                // The reply is parsed as MirrorClearParasResult, and its result field carries the
                // parameters.
                MirrorClearParasResult msg = JsonConvert.DeserializeObject<MirrorClearParasResult>(recv);
                if (msg != null && msg.result != null)
                {
                    return msg.result;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return new MirrorClearParas();
        }
        #endregion RegularCleaningParam
        #region Render
        /// <summary>
        /// 设置渲染窗口句柄
        /// </summary>
        /// <param name="handleList"></param>
        /// <returns></returns>
        public bool SetRenderHandle(CameraHandleList handleList, int id = 20005)
        {
            // Declared outside the try so the catch can log the raw reply when parsing it throws.
            string recv = string.Empty;
            try
            {
                // An empty camera list counts as success without any call. A null handleList or
                // CameraList throws here, is caught, and gives false.
                if (handleList.CameraList.Count == 0)
                {
                    return true;
                }
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                string reqData = JsonConvert.SerializeObject(handleList);
                SingleInstance<Logger>.GetInstance().log.Debug(reqData);
                // The target component defaults to 20005 but can be chosen by the caller through
                // id.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(id, // 业务服务方法
                                                              "SetRenderHandle",
                                                              reqData,
                                                              reqData.Length,
                                                              ref info, ref recvLen,1000*2);
                // The request is logged with the target id after the call, whatever the call
                // returned.
                SingleInstance<Logger>.GetInstance().log.InfoFormat("[id={0}] {1}",id.ToString(), reqData);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}]", ret);
                    return false;
                }
                recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                // A reply that is not valid JSON for ComponentRetInfo throws here, and the catch
                // logs the exception and the raw reply.
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                if (!string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("json={0}", recv);
                }
            }
            return false;
        }

        /// <summary>
        /// 设置线扫渲染窗口句柄
        /// </summary>
        /// <param name="virCameraHandle">设备句柄</param>
        /// <returns>成功标志</returns>
        public bool SetVirCameraRenderHandle(int virCameraHandle)
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                JObject reqj = new JObject();
                // The handle is sent as a JSON number: {"handle": n}.
                reqj["handle"] = virCameraHandle;
                string reqData = JsonConvert.SerializeObject(reqj);
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[virCameraHandle={0}]", virCameraHandle);
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "SetVirCameraRenderHandle",
                                                          reqData,
                                                          reqData.Length,
                                                          ref info, ref recvLen,1000*2);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    return false;
                }
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                ComponentRetInfo msg = JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                if (msg.IsValid())
                {
                    return true;
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(recv);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion Render
        #region CodeInfo
        /// <summary>
        ///  添用户编码
        /// </summary>
        /// <param name="code">用户编码</param>
        /// <returns>成功标志 true表示成功 false表示失败</returns>
        public bool AddCodeInfo(string code)
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                JObject reqj = new JObject();
                reqj["codeValue"] = code;
                string reqData = JsonConvert.SerializeObject(reqj);
                // The payload is sent as UTF-8 bytes, and the length passed is the byte count,
                // which can exceed the character count; for example, a code of two CJK characters
                // takes 6 bytes.
                byte[] data = Encoding.UTF8.GetBytes(reqData);
                CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "AddCodeInfo",
                                                          data,
                                                          data.Length,
                                                          ref info, ref recvLen,1000);

                // ConvertPtrToRet does the string conversion and parsing in one step; a null
                // result means an empty reply.
                ComponentRetInfo msg = ConvertPtrToRet(info, recvLen);
                if (msg == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                return msg.IsValid();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion CodeInfo
        #region Weight
        /// <summary>
        /// 获取称重模块状态信息
        /// </summary>
        /// <returns>称重模块状态信息</returns>
        public ModuleStatusInfo GetWeightModuleStatus()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Every failure path returns null, so callers must check for null before reading
                // status fields.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "GetWeightModuleStatus",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    return null;
                }
                string recv = info.ConvertPtrToStr(recvLen);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return null;
                }
                JObject json = (JObject)JsonConvert.DeserializeObject(recv);
                if (json != null && json["result"] != null)
                {
                    // Only the "result" node is parsed into ModuleStatusInfo; a reply without it
                    // falls through to null.
                    return JsonConvert.DeserializeObject<ModuleStatusInfo>(json["result"].ToString());
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }
        #endregion Weight
        #region Model
        public ModuleStatusEntity GetLineCleanModuleStatus()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // The method name sent is GetLineScanModuleStatus, on component 45002.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(45002, // 业务服务方法
                                                          "GetLineScanModuleStatus",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                    return null;
                }
                string recv = info.ConvertPtrToStr(recvLen);
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0},recv={1}]",ret,recv);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return null;
                }
                // Unlike GetWeightModuleStatus, the whole reply is parsed into ModuleStatusEntity
                // instead of a "result" node.
                return JsonConvert.DeserializeObject<ModuleStatusEntity>(recv);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }
        #endregion Model
        #region DwsConfig
        /// <summary>
        /// 开始配置
        /// </summary>
        public void StartDwsSysConfig()
        {
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // No payload is sent and no reply is read; the call only triggers the action on
                // component 20005.
                int ret = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "StartDwsSysConfig",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000);
                // Only a negative result is logged. A positive nonzero result passes silently, and
                // since the method is void, callers see no failure at all.
                if (ret < 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// 获取软件信息
        /// </summary>
        /// <returns></returns>
        public SoftwareInfoEntity GetSoftwareInfo()
        {
            // Stays null unless a "result" node is found and parsed, so null covers a failed call,
            // an empty reply, a missing result and an exception.
            SoftwareInfoEntity ret = null;
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                int retCode = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "GetSoftwareInfo",
                                                          "",
                                                          0,
                                                          ref info, ref recvLen,1000);
                if (retCode != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", retCode);
                    return ret;
                }
                string recv = info.ConvertPtrToStr(recvLen);
                SingleInstance<Logger>.GetInstance().log.Debug(recv);
                if (string.IsNullOrEmpty(recv))
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return ret;
                }
                JObject json = (JObject)JsonConvert.DeserializeObject(recv);
                if (json != null && json["result"] != null)
                {
                    ret = JsonConvert.DeserializeObject<SoftwareInfoEntity>(json["result"].ToString());
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return ret;
        }
        /// <summary>
        /// 设置软件信息
        /// </summary>
        /// <returns></returns>
        public bool SetSoftwareInfo(SoftwareInfoEntity info)
        {
            try
            {
                int recvLen = 0;
                IntPtr infoPtr = IntPtr.Zero;
                // The entity is serialized as it is and logged before sending.
                string sendStr = JsonConvert.SerializeObject(info);
                SingleInstance<Logger>.GetInstance().log.Debug(sendStr);
                // Sent as UTF-8 bytes with the byte count as length, so non-ASCII text is measured
                // correctly.
                byte[] byteArr = Encoding.UTF8.GetBytes(sendStr);
                // 调用外部接口
                int retCode = CMComponentSDKUtils.CMGetDstComponentInfo(20005, // 业务服务方法
                                                          "SetSoftwareInfo",
                                                          byteArr,
                                                          byteArr.Length,
                                                          ref infoPtr, ref recvLen,1000);
                if (retCode != 0)
                {
                    // A nonzero integer result is logged as an error and ends the method with
                    // false before any reply is read.
                    SingleInstance<Logger>.GetInstance().log.Error(retCode);
                    return false;
                }
                ComponentRetInfo msg = ConvertPtrToRet(infoPtr, recvLen);
                if (msg == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                    return false;
                }
                return msg.IsValid();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return false;
        }
        #endregion DwsConfig

        #region ImageSave
        /// <summary>
        /// 获取保存图片配置（面阵、线阵拼接图）
        /// </summary>
        /// <returns></returns>
        public ImageEnableConfig GetImageSaveEnable()
        {
            ImageEnableConfig ret = null;
            try
            {
                int recvLen = 0;
                IntPtr info = IntPtr.Zero;
                // Up to 10 attempts while IsExit is false and no config has been parsed yet.
                int retCount = 10;
                while (!IsExit && retCount > 0 && ret == null)
                {
                    retCount--;
                    int retCode = CMComponentSDKUtils.CMGetDstComponentInfo(20005
                                                              , "GetImageSaveEnable"
                                                              , ""
                                                              , 0
                                                              , ref info, ref recvLen,1000);
                    // A failed call or an empty reply sleeps 500 ms before the next attempt.
                    // Example: three failures and then a good reply take three sleeps (1.5 s) and
                    // return the parsed config.
                    if (retCode != 0)
                    {
                        SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", retCode);
                        System.Threading.Thread.Sleep(500);
                        continue;
                    }
                    string recv = info.ConvertPtrToStr(recvLen);
                    if (string.IsNullOrEmpty(recv))
                    {
                        SingleInstance<Logger>.GetInstance().log.Info("return nothing");
                        System.Threading.Thread.Sleep(500);
                        continue;
                    }
                    JObject json = (JObject)JsonConvert.DeserializeObject(recv);
                    // A reply without a "result" node leaves ret null, so the loop tries again
                    // without sleeping and uses up one more attempt.
                    if (json != null && json["result"] != null)
                    {
                        ret = JsonConvert.DeserializeObject<ImageEnableConfig>(json["result"].ToString());
                    }
                }    
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            // When every attempt fails, IsExit is set, or an exception occurs, a default
            // ImageEnableConfig is returned, so callers never receive null.
            if (ret == null)
            {
                ret = new ImageEnableConfig();
            }
            return ret;
        }
        #endregion ImageSave

        #region Tools
        /// <summary>
        /// 转换外部返回数据
        /// </summary>
        /// <param name="ptr">内存地址</param>
        /// <param name="length">数据长度</param>
        /// <returns></returns>
        private ComponentRetInfo ConvertPtrToRet(IntPtr ptr, int length)
        {
            // Returns null for an empty reply. A parse error is not caught here; it reaches the
            // calling method's catch, which logs it and returns false.
            ComponentRetInfo ret = null;
            string json = ptr.ConvertPtrToStr(length);
            if (!string.IsNullOrEmpty(json))
            {
                ret = JsonConvert.DeserializeObject<ComponentRetInfo>(json);
            }
            return ret;
        }
        #endregion Tools
    }
}
