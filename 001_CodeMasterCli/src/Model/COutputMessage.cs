/*
 * Holds one package record with the four output strings built from it, so they can be queued and
 * sent later without rebuilding: formatted text, JSON, and their split-sign variants.
 */
using CodeMasterCli.Pages;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model
{
    public class COutputMessage
    {
        public Pages.MainPage.OnePackageInfo m_cOnePackageInfo;
        public string m_strData;
        public string m_strJsonData;
        public string strSplitOutput;
        public string strSplitJsonData;

        public COutputMessage(Pages.MainPage.OnePackageInfo onePackageInfo, string data, string jsonData, string splitData, string splitJsonData)
        {
            m_cOnePackageInfo = onePackageInfo;
            m_strData = data;
            m_strJsonData = jsonData;
            strSplitOutput = splitData;
            strSplitJsonData = splitJsonData;
        }
    }
}
