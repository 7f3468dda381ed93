namespace JaltaTra.Model
{
    /// <summary>
    /// The caller's JSON start parameter, e.g. {"ProcessPath":"C:\\CodeMaster\\Client.exe","Language":"1"}.
    /// </summary>
    public class CExternalParameter
    {
        /// <summary>
        /// Program started again after a successful activation.
        /// </summary>
        public string ProcessPath { get; set; }

        /// <summary>
        /// LanguageTypeEnum value as a number (0 zh_CN, 1 en_US, 2 corean, 3 traditional, 4 vietnam).
        /// </summary>
        public string Language { get; set; }
    }
}
