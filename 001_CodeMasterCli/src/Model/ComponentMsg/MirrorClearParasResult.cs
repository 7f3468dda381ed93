/*
 * Nested shape for a cleaning setting: result holds RegularCleaningConfig, which holds an enable
 * flag and a time, each a value with a type tag. Every level is created by its field initializer,
 * so a new instance has no null links.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class MirrorClearParasResult
    {
        public MirrorClearParas result = new MirrorClearParas();
    }

    public class MirrorClearParas
    {
        public RegularCleaningConfigClass RegularCleaningConfig = new RegularCleaningConfigClass();

    }

    public class RegularCleaningConfigClass
    {
        public BoolType cleaningEnable = new BoolType();
        public StringType cleaningTime = new StringType();
    }

    public class BoolType
    {
        public bool value;
        public string type;
    }

    public class StringType
    {
        public string value;
        public string type;
        public int min;
        public int max;
    }
}
