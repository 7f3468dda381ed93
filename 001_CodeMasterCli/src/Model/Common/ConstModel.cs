/*
 * Shared constants: a status literal, feature-enable key names, key names and type tags for
 * configuration descriptors, control sizing, and scene keys. Because each is const, its value is
 * copied into every referencing assembly at build time, so changing one requires rebuilding those
 * callers.
 */
using System;

namespace CodeMasterCli.Model.Common
{
    public class ConstModel
    {
        public const string CameraStatusOK = "OK";
        public const string weightModuleEnable = "weightModuleEnable";
        public const string FixedWeightEnable = "fixedWeightEnable";

        public const string plcWeightEnable = "enableStatus";

        #region config key
        /// <summary>
        /// Key names looked up inside a configuration descriptor; the literal strings, not the
        /// constant names, are what must match the data.
        /// </summary>
        public const string typeKey = "type";
        public const string valueKey = "value";
        public const string valuesKey = "values";
        public const string leftValueKey = "leftValue";
        public const string rightValueKey = "rightValue";
        public const string minKey = "min";
        public const string maxKey = "max";
        public const string inStringKey = "inString";
        public const string iDentifierKey = "iDentifier";

        #endregion

        #region config type

        /// <summary>
        /// Values that can appear under typeKey, each a fixed lowercase or camelCase literal such
        /// as intRange.
        /// </summary>
        public const string enumType = "enum";
        public const string boolType = "bool";
        public const string intType = "int";
        public const string floatType = "float";
        public const string doubleType = "double";
        public const string stringType = "string";
        public const string intRangeType = "intRange";
        public const string floatRangeType = "floatRange";
        public const string checkboxType = "checkbox";
        public const string ipType = "ip";
        public const string checkboxButtonType = "checkboxButton";
        public const string filePathType = "filePath";
        #endregion

        #region controls rows

        /// <summary>
        /// Fixed sizes in whole units shared by code that lays out control rows.
        /// </summary>
        public const Int32 controlWidth = 182;
        public const Int32 controlHeight = 32;
        public const Int32 rowHeight = 44;

        #endregion

        #region 贯穿车辆场景中的 key

        /// <summary>
        /// The literal is what gets matched, so it must stay as written even though it differs from
        /// the constant name.
        /// </summary>
        public const string MainCamera = "mianCamera";
        public const string startTriggerTime = "startTriggerTime";
        public const string endTriggerTime = "endTriggerTime";
        #endregion
    }
}
