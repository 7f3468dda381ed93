/*
 * Declares a delegate type for handlers that take a list of code strings together with a main page
 * model.
 */
using CodeMasterCli.Model.WindowsModule;
using System.Collections.Generic;

namespace CodeMasterCli.Utils
{
    public class CommonDelegateUtils
    {
        public delegate void UpdateInfoEventHandler(List<string> codeList, MainPageModel model);
    }

}
