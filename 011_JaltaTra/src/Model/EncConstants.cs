using JaltaTra.Model.ResourcesManger;
using JaltaTra.Utils;

namespace JaltaTra.Model
{
    public static class EncConstants
    {
        /// <summary>
        /// Message for an activation result: the local codes set by MainWindow.ActiveOnLine (-4 bad
        /// product key, -5 no network, -6 licence runtime missing), otherwise a failure with the
        /// native code.
        /// </summary>
        public static string GetError(int nErrorCode)
        {
            string strKey;
            switch (nErrorCode)
            {
                case -4:
                    strKey = "encProductKeyError";
                    break;
                case -5:
                    strKey = "encNetworkError";
                    break;
                case -6:
                    strKey = "encRteNotExist";
                    break;
                default:
                    return string.Format(SingleInstance<LanguageResources>.GetInstance().GetResource("encActivateFailed").ToString(), nErrorCode);
            }
            return SingleInstance<LanguageResources>.GetInstance().GetResource(strKey).ToString();
        }
    }
}
