/*
 * Sends request text to a configured HTTP endpoint by POST and maps the outcome to a small result
 * code. SetHttpParam copies the URL and timeout from a ParamModel into fields that HttpPost reads
 * on each call. IsConfigsChanged compares a model against those fields, so a caller can tell
 * whether new settings differ. DoOutput forwards to HttpPost.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace StandardHttpOutputPlugin
{
    public class HttpResponse
    {
        /// <summary>
        /// Network and parse failures become -1, a reply whose code is anything other than 0
        /// becomes -2, and only a JSON body with code 0 keeps 0.
        /// </summary>
        public int code = -1;//0 成功  -1 网络异常 -2 回调协议内容异常
        public string msg;
    }
    public class HttpOutput
    {
        public HttpOutput()
        { 
        }
        private string m_strUrl = "http://127.0.0.1:8080";
        /// <summary>
        /// Used as HttpWebRequest.Timeout, so it is in milliseconds; 1000 means one second.
        /// </summary>
        private int m_nTimeOut = 1000;
        /// <summary>
        /// 设置http参数
        /// </summary>
        /// <param name="model"></param>
        public int SetHttpParam(ParamModel model)
        {
            m_strUrl = model.HttpUrl;
            m_nTimeOut = model.TimeOut;

            return 0;
        }   

        public HttpResponse HttpPost(string strReqMsg, string strContentType = "application/json", Dictionary<string,string> headers = null)
        {
            HttpResponse response = null;
            HttpWebResponse httpWebResponse = null;
            try
            {
                var webRequest = (HttpWebRequest)HttpWebRequest.Create(m_strUrl);
                // Each header goes through Headers.Add, so a name that HttpWebRequest reserves for
                // a property, such as Content-Type, throws and ends in the catch as code -1.
                if (headers!=null && headers.Count!=0)
                {
                    foreach(KeyValuePair<string,string> kv in headers)
                    {
                        webRequest.Headers.Add(kv.Key, kv.Value);
                    }
                }

                webRequest.Method = "POST";
                webRequest.ContentType = strContentType;
                var encoding = Encoding.UTF8;
                var buffer = encoding.GetBytes(strReqMsg);

                webRequest.Timeout = m_nTimeOut;
                var stream = webRequest.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                // GetResponse throws a WebException for timeouts and for non-success HTTP
                // statuses, so those cases also end as code -1.
                httpWebResponse = (HttpWebResponse)webRequest.GetResponse();

                var responseStream = httpWebResponse.GetResponseStream();
                var sr = new StreamReader(responseStream, encoding);
                var responseString = sr.ReadToEnd();
                if (!String.IsNullOrEmpty(responseString))
                {
                    // Example: {"code":0,"msg":"ok"} keeps code 0, {"code":5} becomes -2, and a
                    // body that is not JSON throws and becomes -1.
                    response = JsonConvert.DeserializeObject<HttpResponse>(responseString);
                    //反馈非0情况均为数据不合规范
                    if (response.code != 0)
                    {
                        response.code = -2;
                    }
                }

                // Covers an empty body and a body that deserializes to null, both reported as -2.
                if (response == null)
                {
                    response = new HttpResponse();
                    response.code = -2;
                }

                stream.Close();
                stream.Dispose();
                sr.Close();
                sr.Dispose();
                responseStream.Close();
                responseStream.Dispose();
                webRequest.Abort();
            }
            catch(Exception e)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(e);
                response = new HttpResponse();
                response.code = -1;
            }
            if (httpWebResponse!=null)
            {
                httpWebResponse.Close();
                httpWebResponse.Dispose();
            }

            return response;
        }

        public HttpResponse DoOutput(string strReqMsg,ref string strResMsg, string strContentType = "application/json", Dictionary<string, string> headers = null)
        {
            return this.HttpPost(strReqMsg, strContentType, headers);
        }

        /// <summary>
        /// 判断配置是否修改
        /// </summary>
        /// <returns>修改：true 未修改：false</returns>
        public bool IsConfigsChanged(ParamModel model)
        {
            string strUrl = model.HttpUrl;
            // Example: with the stored URL unchanged, a stored timeout of 1000 against a model
            // value of 2000 returns true.
            if (!strUrl.Equals(m_strUrl) || !model.TimeOut.Equals(m_nTimeOut))
            {
                return true;
            }

            return false;
        }
    }
}
