/*
 * Declares an empty class that holds no fields, methods or state.
 */
using CodeMasterCli.Model.CoreBusiness;
using CodeMasterCli.Model.ResourcesManger;

namespace CodeMasterCli.Utils
{
    class CPermissionManage
    {
    }
}
