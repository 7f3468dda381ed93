/*
 * Pins the SQL where clause built from a history query, and the way the read codes of a fusion
 * result are collected across cameras.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.DataBase;
using CodeMasterCli.Model.JsonDataStruct;
using Newtonsoft.Json;
using Xunit;

namespace Station.Tests.CodeMasterCli
{
    public class QueryAndCodeTests
    {
        [Fact]
        public void TheHistoryQueryFiltersByTimeCodeAndNumericBounds()
        {
            QueryCondition condition = new QueryCondition();
            condition.Clear();
            condition.StartTime = 100;
            condition.EndTime = 200;
            condition.Code = "a\"b";
            condition.MinWeight = "1.5";
            condition.MaxWeight = "5;drop table package";
            condition.Uploadstatus = "2";

            // The double quote inside the code is doubled within the LIKE pattern, the numeric
            // MinWeight "1.5" appears unchanged, and a MaxWeight that is no plain number is left
            // out of the clause altogether.
            Assert.Equal("where time>=100 and time<=200 and code LIKE \"%a\"\"b%\" escape \"/\" and weight>=1.5 and uploadstatus=2",
                condition.ConvertToWhereSql());
        }

        [Theory]
        [InlineData(";", "A1;B2;A1")]
        [InlineData("", "A1\r\nB2\r\nA1")]
        public void OnlyReadCodesOfEveryCameraAreListed(string split, string joined)
        {
            // Three cameras: the first mixes an OK code, an NG code and an empty value, the second
            // has a null list, and the third repeats A1. Only non-empty OK values are kept, in
            // order and with duplicates.
            FusionResult result = JsonConvert.DeserializeObject<FusionResult>(
                "{\"CodeInfo\":{\"CodeResults\":[" +
                "{\"CodeResult\":[{\"CodeValue\":\"A1\",\"CodeStatus\":\"OK\"},{\"CodeValue\":\"NoRead\",\"CodeStatus\":\"NG\"},{\"CodeValue\":\"\",\"CodeStatus\":\"OK\"}]}," +
                "{\"CodeResult\":null}," +
                "{\"CodeResult\":[{\"CodeValue\":\"B2\",\"CodeStatus\":\"OK\"},{\"CodeValue\":\"A1\",\"CodeStatus\":\"OK\"}]}]}}");

            Assert.Equal(new[] { "A1", "B2", "A1" }, result.CodeInfo.GetAllCodeList());
            // An empty separator joins with CRLF, as the second data row shows.
            Assert.Equal(joined, result.CodeInfo.GetAllCodeString(split));
        }
    }
}
