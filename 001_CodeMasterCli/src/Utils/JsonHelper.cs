/*
 * A thin singleton over Newtonsoft.Json with default settings. One method serializes, one
 * deserializes into a given type, and one checks whether a reply object reports errorCode 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 序列化工具类
    /// 依赖dll：Newtonsoft.Json
    /// </summary>
    public class JsonHelper : SingleInstance<JsonHelper>
    {
        /// <summary>
        /// 将对象序列化为JSON格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string SerializeObject<T>(T data)
        {
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// 反序列化JSON到给定的匿名对象.
        /// </summary>
        /// <typeparam name="T">匿名对象类型</typeparam>
        /// <param name="pObj">json字符串</param>
        public T DeserializeObject<T>(string pObj)
        {
            if (string.IsNullOrEmpty(pObj))
            {
                // Null or empty text gives default(T): null for classes and zero for numeric value
                // types.
                return default(T);
            }
            else
            {
                return (T)JsonConvert.DeserializeObject(pObj, typeof(T));
            }
        }

        public bool DeserializeResultData(string result)
        {
            if (JsonConvert.DeserializeObject(result) != null)
            {
                JObject data = (JObject)JsonConvert.DeserializeObject(result);
                // The text is parsed twice. The result is true only for a top-level object whose
                // result.errorCode exists and equals 0 as a number, e.g.
                // {"result":{"errorCode":0}}. A non-object top level such as 5 fails the JObject
                // cast and throws.
                if (data != null && data["result"] != null && data["result"]["errorCode"] != null && (float)data["result"]["errorCode"] == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
