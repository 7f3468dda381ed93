/*
 * Classifies a dongle as a hard-license device or a soft-license device. The soft kinds are split
 * by locked or unlocked and by activated or not, with values running 0 through 5.
 */
namespace JaltaTra.Model.MVDEncMonitor
{
    public enum MVD_ENC_KEY_TYPE
    {
        MVD_KEY_UNDEFINE = 0x0,                              // 加密狗类型未定义
        MVD_KEY_HL = 0x1,                                    // 加密狗为硬授权设备
        MVD_IKEY_SL_ADMIN = 0x2,                             // 加密狗为已锁定未激活的软授权设备
        MVD_IKEY_SL_USER = 0x3,                              // 加密狗为已锁定已激活的软授权设备
        MVD_IKEY_SL_ADMIN_UNLOCK = 0x4,                      // 加密狗为未锁定未激活的软授权设备
        MVD_IKEY_SL_USER_UNLOCK = 0x5,                       // 加密狗为未锁定已激活的软授权设备
    }
}
