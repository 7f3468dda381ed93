/*
 * Tests the store of plugin output outcomes kept in a database file. Each row is keyed by fusion
 * result index and plugin name, and holds the upload state, the response text, the re-upload flag
 * and count, and the sent result. Init opens the file with the GatewayInfo re-upload settings and
 * returns 0, DeInit closes it, and rows survive a restart. GetReUploadList and DeleteOutputResult
 * pick rows by a time bound.
 */
using System;
using System.IO;
using IPluginProtocol;
using PriteNexServerWPF.Model;
using PriteNexServerWPF.Utils;
using Xunit;

namespace Station.Tests.PriteNexServerWPF
{
    [Collection("PriteNexServerWPF")]
    public class OutputMsgUtilsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gwdb-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One store per test instance: the constructor opens it, and Dispose closes it before
        /// deleting the folder with the database file.
        /// </summary>
        private readonly OutputMsgUtils _db = new OutputMsgUtils();

        public OutputMsgUtilsTests()
        {
            Directory.CreateDirectory(_dir);
            Assert.Equal(0, _db.Init(new GatewayInfo { ReUploadInterval = 3600, ReUploadDataKeepTime = 24 }, Path.Combine(_dir, "Gateway.db")));
        }

        public void Dispose()
        {
            _db.DeInit();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AnAsyncOutcomeIsStoredUpdatedListedForReUploadAndPurged()
        {
            // An async output is stored first in the waiting state, before the plugin has
            // answered.
            _db.AddOutputResult("HttpOutputPlugin", "idx-1", "{\"FusionResultIndex\":\"idx-1\"}");
            Assert.Equal(OutputMsgUtils.UPLOAD_STATE_WAITING, _db.GetOutputResult("idx-1", "HttpOutputPlugin").UploadState);

            // The answer is matched by its Guid, here the fusion index, and overwrites the state,
            // the response and the re-upload flag.
            _db.UpdateOutputResult("HttpOutputPlugin", new OutputResponseMsgAsync { Guid = "idx-1", UploadState = 7, ReUpload = true, Msg = "no answer" });
            OutputFusionResultEntity entity = _db.GetOutputResult("idx-1", "HttpOutputPlugin");
            Assert.Equal(7, entity.UploadState);
            Assert.Equal("no answer", entity.Response);
            Assert.True(entity.ReUpload);

            // The row is listed for a bound an hour back but not for one an hour ahead, so the
            // bound acts as an earliest time.
            OutputFusionResultEntity due = Assert.Single(_db.GetReUploadList(DateTime.Now.AddHours(-1)));
            Assert.Equal("{\"FusionResultIndex\":\"idx-1\"}", due.FusionResult);
            Assert.Empty(_db.GetReUploadList(DateTime.Now.AddHours(1)));

            // The count of removed rows is returned: no row is older than an hour ago, and the one
            // row is older than a second from now.
            Assert.Equal(0, _db.DeleteOutputResult(DateTime.Now.AddHours(-1)));
            Assert.Equal(1, _db.DeleteOutputResult(DateTime.Now.AddSeconds(1)));
            Assert.Null(_db.GetOutputResult("idx-1", "HttpOutputPlugin"));
        }

        [Fact]
        public void ARepeatedOutputReplacesTheOutcomeOfThatPluginOnly()
        {
            // Same index for two plugins; the third call replaces only the UDP row.
            _db.SaveOutputResult("UdpOutputPlugin", "idx-2", "{}", new OutputResponseMsgSync { UploadState = -1, ReUpload = true, Msg = "Fail" });
            _db.SaveOutputResult("TcpOutputPlugin", "idx-2", "{}", new OutputResponseMsgSync { UploadState = 0 });
            _db.SaveOutputResult("UdpOutputPlugin", "idx-2", "{}", new OutputResponseMsgSync { UploadState = 0 });

            OutputFusionResultEntity udp = _db.GetOutputResult("idx-2", "UdpOutputPlugin");
            Assert.Equal(0, udp.UploadState);
            Assert.False(udp.ReUpload);
            // Replacing a row counts one re-upload, 0 to 1, and the new state 0 clears ReUpload;
            // the TCP row, saved once, stays at 0.
            Assert.Equal(1, udp.ReUploadCount);
            Assert.Equal(0, _db.GetOutputResult("idx-2", "TcpOutputPlugin").ReUploadCount);
            // MinValue as the bound admits every row, yet none is listed, since neither has
            // ReUpload set any more.
            Assert.Empty(_db.GetReUploadList(DateTime.MinValue));
        }

        [Fact]
        public void AnAnswerForAnUnknownOutputStoresNothingAndTheStoreSurvivesARestart()
        {
            // An update for an index that was never added creates no row.
            _db.UpdateOutputResult("HttpOutputPlugin", new OutputResponseMsgAsync { Guid = "unknown", UploadState = 0 });
            Assert.Null(_db.GetOutputResult("unknown", "HttpOutputPlugin"));

            _db.SaveOutputResult("UdpOutputPlugin", "idx-3", "{}", new OutputResponseMsgSync { UploadState = 5, ReUpload = true });
            _db.DeInit();
            // While the store is closed a lookup gives null; reopening the same file below brings
            // the row back.
            Assert.Null(_db.GetOutputResult("idx-3", "UdpOutputPlugin"));
            Assert.Equal(0, _db.Init(new GatewayInfo { ReUploadInterval = 3600 }, Path.Combine(_dir, "Gateway.db")));
            Assert.Equal(5, _db.GetOutputResult("idx-3", "UdpOutputPlugin").UploadState);
        }
    }
}
