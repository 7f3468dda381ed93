namespace CodeMasterCli.Model.Filter
{
    /// <summary>
    /// 规则界面选项, stored as the "ui" object of a rule in coderule.json so the rule editor can be
    /// filled again. The field names are the JSON keys.
    /// </summary>
    public class UIControl
    {
        public bool blength;
        public bool bstartwith;
        public bool bendwith;
        public bool binclude;
        public bool bexclude;
        public bool bother;
        public bool buserdefine;

        public int minLen;
        public int maxLen;

        public string startwith;
        public string endwith;

        public string include;
        public int include_start;
        public int include_end;

        public string exclude;
        public int exclude_start;
        public int exclude_end;

        /// <summary>
        /// 0 digits, 1 letters, 2 letters or digits.
        /// </summary>
        public int other;
    }
}
