/*
 * Turns component-list JSON text into a list of ComponentModel by deserializing it through
 * JsonHelper into ComponentListModelResult and unwrapping its result.
 */
using CodeMasterCli.Model.CoreBusiness;
using System.Collections.Generic;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// Json数据解析类
    /// </summary>
    public class JsonDataAnalysis : SingleInstance<JsonDataAnalysis>
    {
        /// <summary>
        /// 获取组件列表
        /// </summary>
        /// <param name="strComponentList"></param>
        /// <returns></returns>
        public List<ComponentModel> GetComponentList(string strComponentList)
        {
            ComponentListModelResult objectResult = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<ComponentListModelResult>(strComponentList);

            // Null or empty input, a JSON null, or a reply without result all give null. Malformed
            // JSON is not caught and throws to the caller.
            if (objectResult != null && objectResult.result != null)
            {
                return objectResult.result.ComponentList;
            }

            return null;
        }
    }
}
