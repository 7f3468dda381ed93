/*
 * Lists the scopes a query can target: local host, remote host, a specified IP, a dongle type or a
 * product. As an int-backed enum, it takes four bytes inside MVD_ENC_INFO_CUSTOM_CONFIG.
 */
namespace JaltaTra.Model.MVDEncMonitor
{
    public enum MVD_ENC_INFO_SCOPE_TYPE
    {
        MVD_INFO_SCOPE_UNDEFINE = 0x0,                            // 范围未定义

        MVD_INFO_SCOPE_LOCALHOST = 0x1,                           // 范围为本地

        MVD_INFO_SCOPE_REMOTEHOST = 0x2,                          // 范围为远端

        MVD_INFO_SCOPE_SPECIFIED_IP = 0x3,                        // 范围为指定ip

        MVD_INFO_SCOPE_SPECIFIED_KEYID = 0x4,                     // 范围为指定加密狗类型

        MVD_INFO_SCOPE_SPECIFIED_PRODUCT = 0x5,                   // 范围为指定产品类型
    }
}
