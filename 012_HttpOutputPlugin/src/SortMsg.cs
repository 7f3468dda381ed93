/*
 * Three public string fields; Sort starts as "0", the others empty.
 */
using System;

namespace HttpOutputPlugin
{
    public class SortMsg
    {
        public string Guid = "";
        public string BarCode = "";
        public string Sort = "0";
    }
}
