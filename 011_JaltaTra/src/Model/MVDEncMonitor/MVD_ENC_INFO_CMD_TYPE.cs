/*
 * Command codes that choose which encryption-dongle information is queried, with explicit values 0
 * through 4: active dongles, a c2v data update, the machine fingerprint or the installed driver
 * version.
 */
namespace JaltaTra.Model.MVDEncMonitor
{
    public enum MVD_ENC_INFO_CMD_TYPE
    {
        MVD_INFO_CMD_UNDEFINE = 0x0,          // 未定义
        MVD_INFO_CMD_ACCESSIBLE_KEYS = 0x1,  // 获取已激活的加密狗信息
        MVD_INFO_CMD_UPDATE_C2V = 0x2,        // 更新c2v数据
        MVD_INFO_CMD_FINGERPRINT = 0x3,    // 机器唯一标识码
        MVD_INFO_CMD_INSTALLED_DRIVER_VERSION = 0x4,  // 获取安装的驱动版本号
    }
}
