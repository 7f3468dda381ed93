namespace HttpOutputPlugin
{
    /// <summary>
    /// The settings only this build has, beside the ones of 012's ParamModel.cs: URL-encoding of the
    /// query and the Authorization header.
    /// </summary>
    public partial class ParamModel
    {
        private bool _urlEncodeEnable = false;
        private bool _authorizationEnable = false;
        private string _userName = "";
        private string _password = "";

        public bool URLEncodeEnable {
            get { return _urlEncodeEnable; }
            set { _urlEncodeEnable = value; RaisePropertyChanged("URLEncodeEnable"); }
        }
        public bool AuthorizationEnable {
            get { return _authorizationEnable; }
            set { _authorizationEnable = value; RaisePropertyChanged("AuthorizationEnable"); }
        }
        public string UserName {
            get { return _userName; }
            set { _userName = value; RaisePropertyChanged("UserName"); }
        }
        public string Password {
            get { return _password; }
            set { _password = value; RaisePropertyChanged("Password"); }
        }
    }
}
