/*
 * Enumerations for the plugin's upload settings: the request method, data format, encryption
 * algorithm and result encoding, parameter or body mode, weight and volume units, and HTTP result
 * codes.
 */
namespace HttpOutputPlugin
{
    #region 枚举类型
    enum UPLOAD_TYPE      /*上传类型*/
    {
        POST,
        GET
    }

    enum DATA_TYPE      /*数据格式类型*/
    {
        JSON,
        TEXT,
        UNLECODE,
        FORM_DATA
    }

    enum ENCRYPT_METHOD   /*加密算法*/
    {
        ENCRYPT_MD5
    }

    enum ENCRYPT_RESULT_ENCODE          /*加密结果编码*/
    {
        ENCODE_BASE64,
        ENCODE_UPPER,
        ENCODE_LOWER,
        NONE
    }

    enum MODEL_SELECT           /*模式选择*/
    {
        PARAMS,
        BODY
    }

    enum WEIGHT_UNIT            /*重量单位*/
    {
        WEIGHT_KG,
        WEIGHT_G
    }

    enum VOLUME_UNIT            /*容量单位*/
    {
        VOLUME_MM,
        VOLUME_CM
    }

    /// <summary>
    /// Success is zero and each failure code is negative, so a result below zero means the request
    /// did not succeed.
    /// </summary>
    enum HTTP_ERROR
    {
        HTTP_SUCCEED = 0,
        HTTP_FAIL = -1,
        HTTP_TIMEOUT = -2
    }
    #endregion
}
