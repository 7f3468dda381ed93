/*
 * Holds the HTTP URL and timeout that the config window binds to. Each setter raises a
 * property-change notification so bound controls refresh, and the defaults match HttpOutput's own
 * defaults.
 */
namespace StandardHttpOutputPlugin
{
    public class ParamModel : IPluginProtocol.ModelBase
    {
        /// <summary>
        /// http服务器地址
        /// </summary>
        private string httpUrl = "http://127.0.0.1:8080";

        /// <summary>
        /// 超时时长
        /// </summary>
        private int _nTimeout = 1000;

        public string HttpUrl
        {
            get { return httpUrl; }
            set
            {
                httpUrl = value;
                this.RaisePropertyChanged("HttpUrl");
            }
        }

        public int TimeOut
        {
            get { return _nTimeout; }
            set
            {
                _nTimeout = value;
                this.RaisePropertyChanged("TimeOut");
            }
        }
    }
}
