/*
 * Carries a message text, a numeric code, a type number and an extra message string.
 */
using System;

namespace HttpOutputPlugin
{
    public class LogInfo
    {
        public string Msg { get; set; }
        public int MsgCode { get; set; }
        public int Type { get; set; }

        public string ExMsg { get; set; }
    }
}
