using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace HttpOutputPlugin
{
    /// <summary>
    /// Sends the requests HttpProtocol builds over managed HTTP (HttpWebRequest). Each call returns
    /// the reply text, or null when the request failed, timed out or the server answered with an
    /// error status.
    /// </summary>
    internal class HttpOutPutManager
    {
        /// <summary>
        /// owner is the plug-in that sends through this manager; the replies go back to it as return
        /// values, errors go to the log.
        /// </summary>
        public HttpOutPutManager(HttpProtocol owner)
        {
        }

        /// <summary>
        /// POSTs strBody (UTF-8) followed by the raw parts in requestBody (the file parts of a
        /// form-data body). mediaType becomes the Content-Type; with isAuthorization the
        /// Authorization header carries "Basic " + auth. nTimeOut is in milliseconds.
        /// </summary>
        public string HttpPostMsg(string strUrl, string strBody, string mediaType, string auth, bool isAuthorization, int nTimeOut, Dictionary<string, string> lsHeader, List<byte[]> requestBody)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                webRequest.Method = "POST";
                webRequest.Timeout = nTimeOut;
                webRequest.ReadWriteTimeout = nTimeOut;
                if (!string.IsNullOrEmpty(mediaType))
                {
                    webRequest.ContentType = mediaType;
                }
                foreach (KeyValuePair<string, string> kv in lsHeader)
                {
                    // The restricted headers may only be set through their properties; Content-Length
                    // is set from the body below.
                    string value = kv.Value;
                    switch (kv.Key.ToLowerInvariant())
                    {
                        case "content-type": webRequest.ContentType = value; break;
                        case "accept": webRequest.Accept = value; break;
                        case "user-agent": webRequest.UserAgent = value; break;
                        case "referer": webRequest.Referer = value; break;
                        case "host": webRequest.Host = value; break;
                        case "date": webRequest.Date = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                        case "if-modified-since": webRequest.IfModifiedSince = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                        case "content-length": break;
                        case "connection":
                            webRequest.KeepAlive = !value.Equals("close", StringComparison.OrdinalIgnoreCase);
                            if (webRequest.KeepAlive && !value.Equals("keep-alive", StringComparison.OrdinalIgnoreCase)) webRequest.Connection = value;
                            break;
                        case "expect":
                            if (value.Equals("100-continue", StringComparison.OrdinalIgnoreCase)) webRequest.ServicePoint.Expect100Continue = true; else webRequest.Expect = value;
                            break;
                        case "transfer-encoding":
                            webRequest.SendChunked = true;
                            if (!value.Equals("chunked", StringComparison.OrdinalIgnoreCase)) webRequest.TransferEncoding = value;
                            break;
                        case "range": // "bytes=0-499", "bytes=500-" or "bytes=-500"
                            string[] range = value.Split('=', '-');
                            if (range[2] == "") webRequest.AddRange(range[0], long.Parse(range[1]));
                            else if (range[1] == "") webRequest.AddRange(range[0], -long.Parse(range[2]));
                            else webRequest.AddRange(range[0], long.Parse(range[1]), long.Parse(range[2]));
                            break;
                        default: webRequest.Headers.Add(kv.Key, value); break;
                    }
                }
                if (isAuthorization)
                {
                    webRequest.Headers.Add(HttpRequestHeader.Authorization, "Basic " + auth);
                }

                MemoryStream body = new MemoryStream();
                byte[] text = Encoding.UTF8.GetBytes(strBody);
                body.Write(text, 0, text.Length);
                foreach (byte[] part in requestBody)
                {
                    body.Write(part, 0, part.Length);
                }
                webRequest.ContentLength = body.Length;
                using (Stream stream = webRequest.GetRequestStream())
                {
                    body.WriteTo(stream);
                }
                return ReadResponse(webRequest);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[url={0}] http post error:{1}", strUrl, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// GETs strUrl (the query is already in it); no body and no headers are sent.
        /// </summary>
        public string HttpGetMsg(string strUrl, int nTimeOut)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                webRequest.Method = "GET";
                webRequest.Timeout = nTimeOut;
                webRequest.ReadWriteTimeout = nTimeOut;
                return ReadResponse(webRequest);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[url={0}] http get error:{1}", strUrl, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The reply body as UTF-8 text. A status outside 2xx throws a WebException in GetResponse.
        /// </summary>
        private string ReadResponse(HttpWebRequest webRequest)
        {
            using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
