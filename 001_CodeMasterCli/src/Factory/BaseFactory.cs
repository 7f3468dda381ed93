using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 组件公共工厂
    /// </summary>
    public class BaseFactory 
    {
        /// <summary>
        /// 获取组件Get和Set方法列表
        /// </summary>
        /// <param name="GetConfigList"></param>
        /// <param name="SetConfigList"></param>
        public virtual void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList) { }

        /// <summary>
        /// 获取相机Get和Set方法列表
        /// </summary>
        /// <param name="GetCameraConfigList"></param>
        /// <param name="SetCameraConfigList"></param>
        public virtual void GetCameraConfigList(List<Func<string, string>> GetCameraConfigList, List<Func<string, string>> SetCameraConfigList) { }

        /// <summary>
        /// 获取Get和Set相机算法的方法列表
        /// </summary>
        /// <param name="GetAlgorithmConfigList"></param>
        /// <param name="SetAlgorithmConfigList"></param>
        public virtual void GetAlgorithmConfigList(List<Func<string, string>> GetAlgorithmConfigList, List<Func<string, string>> SetAlgorithmConfigList) { }
    }
}
