using PluginUserControl.UserControls;
using Xunit;

namespace Station.Tests.PluginUserControl
{
    public class DataFormatTests
    {
        // The preview as TemplateExControl.DataPreview runs it: sample codes joined by split type,
        // filled into the template by FusionDataFormat; numbered codes past the sample give the no-read text.
        [Theory]
        [InlineData(0, "6901234567892;SF1234567890|SF1234567890|NR{0x0D}")]
        [InlineData(1, "<6901234567892><SF1234567890>|NR|NR{0x0D}")]
        public void Preview_JoinsSampleCodesBySplitType(int splitType, string expected)
        {
            DataFormat format = new DataFormat();
            format.SetCodeParas(splitType, "<", ">", ";", "NR");
            format.FormatToList();
            format.SetCodeTemplate("");

            string data = format.FormatData("{code}|{code2}|{code3}{0x0D}");

            Assert.Equal(expected, data);
            Assert.EndsWith("7C 4E 52 0D", format.String2Binary(data));
        }
    }
}
