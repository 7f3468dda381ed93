/*
 * Stores every plugin's outcome for each fusion result in a SQLite table, one row per GUID and
 * plugin, and re-sends flagged rows on a background thread. Init creates the table and starts the
 * worker; DeInit stops it and nulls the connection string, after which every database method does
 * nothing. An outcome is saved in one step by SaveOutputResult, or in two: AddOutputResult stores
 * a waiting row that UpdateOutputResult later completes. After either, the output-status plugin's
 * outcome is posted to the client. All access runs under one static lock with a fresh connection
 * per call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using IPluginProtocol;
using Microsoft.Data.Sqlite;
using PriteNex.Common;
using PriteNexServerWPF.Model;

namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// 输出结果数据库 (Gateway.db): every plugin's outcome per fusion result, keyed by
    /// FusionResultIndex and plugin. The status plugin's outcome goes to the client; results a
    /// plugin marks ReUpload are sent again per the re-upload settings and purged after the keep
    /// time.
    /// </summary>
    public class OutputMsgUtils
    {
        /// <summary>
        /// Static, so every instance shares it; it serializes all database access and every read or
        /// change of _connectionString, which is why each method tests that field inside the lock.
        /// </summary>
        private static object _lockDb = new object();

        private GatewayInfo _gatewayInfo = new GatewayInfo();
        /// <summary>
        /// Null before Init, after a failed Init and after DeInit; every database method checks it
        /// under the lock and returns early (empty list, 0, or an unsaved entity) while it is null.
        /// </summary>
        private string _connectionString = null;

        private Thread _threadReUpload = null;
        /// <summary>
        /// Cleared by DeInit; read by the worker loop and between entries of a re-upload pass, so a
        /// pass can stop early.
        /// </summary>
        private bool _isRunning = false;
        /// <summary>
        /// Signalled by DeInit to wake the worker from its interval wait at once instead of after
        /// up to a full interval.
        /// </summary>
        private ManualResetEvent _exitEvent = new ManualResetEvent(false);

        /// <summary>
        /// 异步输出尚未返回时的状态
        /// </summary>
        public const int UPLOAD_STATE_WAITING = -1;

        /// <summary>
        /// 初始化: opens (creates) the database and starts the re-upload worker. 0 ok, -1 fail.
        /// </summary>
        public int Init(GatewayInfo gatewayInfo, string dbPath)
        {
            try
            {
                _gatewayInfo = gatewayInfo;
                // The builder forms the connection string from the path, quoting it where needed,
                // rather than joining text by hand.
                _connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();

                lock (_lockDb)
                {
                    using (SqliteConnection conn = OpenConnection())
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        // The composite primary key allows one row per result and plugin; times
                        // are stored as DateTime ticks (INTEGER) so range filters compare plain
                        // numbers, and ReUploadCount starts at 0.
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS OutputFusionResult ("
                            + "GUID TEXT NOT NULL, PluginName TEXT NOT NULL, FusionResult TEXT, "
                            + "UploadState INTEGER NOT NULL, Response TEXT, ReUpload INTEGER NOT NULL, "
                            + "ReUploadCount INTEGER NOT NULL DEFAULT 0, CreateTime INTEGER NOT NULL, UpdateTime INTEGER NOT NULL, "
                            + "PRIMARY KEY (GUID, PluginName))";
                        cmd.ExecuteNonQuery();
                    }
                }

                // Set before the thread starts; otherwise the while check in ReUploadHandle could
                // see false and exit at once.
                _isRunning = true;
                _exitEvent.Reset();
                _threadReUpload = new Thread(ReUploadHandle);
                // Background, so a worker that is still waiting does not keep the process alive on
                // exit.
                _threadReUpload.IsBackground = true;
                _threadReUpload.Start();
                return 0;
            }
            catch (Exception ex)
            {
                // Nulling the string makes later calls skip the database instead of failing on
                // each one.
                _connectionString = null;
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[path={0}] init database failed:{1}", dbPath, ex);
                return -1;
            }
        }

        /// <summary>
        /// 释放: stops the worker and closes the database file.
        /// </summary>
        public void DeInit()
        {
            try
            {
                _isRunning = false;
                // Setting the event makes the worker's WaitOne return true, so it leaves without
                // another pass.
                _exitEvent.Set();
                if (null != _threadReUpload)
                {
                    // Waits at most 3 s; a pass still sending entries can outlive this, but it
                    // stops at its next _isRunning check, and its database calls then find no
                    // connection string.
                    _threadReUpload.Join(3000);
                    _threadReUpload = null;
                }

                lock (_lockDb)
                {
                    // Done under the lock so a call already using the database finishes first;
                    // ClearAllPools then closes the pooled connections so the file is released.
                    _connectionString = null;
                    SqliteConnection.ClearAllPools();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 异步输出开始: the result is stored as waiting until the plugin answers.
        /// </summary>
        public void AddOutputResult(string pluginName, string guid, string strMsg)
        {
            // ReUpload is stored as false, so a waiting row is not re-sent until
            // UpdateOutputResult records the plugin's answer; no status is posted at this point.
            SaveEntity(pluginName, guid, strMsg, UPLOAD_STATE_WAITING, string.Empty, false);
        }

        /// <summary>
        /// 同步输出结果
        /// </summary>
        public void SaveOutputResult(string pluginName, string guid, string strMsg, OutputResponseMsgSync response)
        {
            // response must not be null. The entity handed on is the one built in memory, so after
            // a repeated save its CreateTime is the current time and its ReUploadCount is 0, not
            // the stored values.
            OutputFusionResultEntity entity = SaveEntity(pluginName, guid, strMsg, response.UploadState, response.Msg, response.ReUpload);
            PostStatusIfNeeded(entity);
        }

        /// <summary>
        /// 异步输出结果 (the plugin's OutputAsyncCallback): updates the entry stored when the
        /// output started; an answer for an unknown entry is only logged.
        /// </summary>
        public void UpdateOutputResult(string pluginName, OutputResponseMsgAsync response)
        {
            try
            {
                // A null answer is dropped without logging.
                if (null == response)
                {
                    return;
                }

                lock (_lockDb)
                {
                    if (null == _connectionString)
                    {
                        return;
                    }

                    using (SqliteConnection conn = OpenConnection())
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        // CreateTime and ReUploadCount keep their stored values; only the outcome
                        // columns and UpdateTime change.
                        cmd.CommandText = "UPDATE OutputFusionResult SET UploadState = $state, Response = $response, ReUpload = $reUpload, UpdateTime = $time "
                            + "WHERE GUID = $guid AND PluginName = $plugin";
                        cmd.Parameters.AddWithValue("$state", response.UploadState);
                        cmd.Parameters.AddWithValue("$response", response.Msg ?? string.Empty);
                        cmd.Parameters.AddWithValue("$reUpload", response.ReUpload ? 1 : 0);
                        cmd.Parameters.AddWithValue("$time", DateTime.Now.Ticks);
                        // A null Guid becomes empty text, matching how SaveEntity stores a null
                        // GUID.
                        cmd.Parameters.AddWithValue("$guid", response.Guid ?? string.Empty);
                        cmd.Parameters.AddWithValue("$plugin", pluginName);
                        // Zero rows means no row exists for this GUID and plugin, either because
                        // none was stored or because it was already purged; nothing is posted
                        // then.
                        if (0 == cmd.ExecuteNonQuery())
                        {
                            SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[plugin={0}][guid={1}] no output to update.", pluginName, response.Guid);
                            return;
                        }
                    }
                }

                // Re-read after the lock is released, so the posted entity carries the stored
                // CreateTime and ReUploadCount and the client call does not hold up database
                // access.
                PostStatusIfNeeded(GetOutputResult(response.Guid, pluginName));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 查询输出结果; null when there is none
        /// </summary>
        public OutputFusionResultEntity GetOutputResult(string guid, string pluginName)
        {
            // The primary key allows at most one matching row, so the first row is the only one.
            List<OutputFusionResultEntity> list = Query("WHERE GUID = $guid AND PluginName = $plugin", cmd =>
            {
                cmd.Parameters.AddWithValue("$guid", guid ?? string.Empty);
                cmd.Parameters.AddWithValue("$plugin", pluginName);
            });
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 待重传列表: entries a plugin marked ReUpload that were created after the given time,
        /// oldest first.
        /// </summary>
        public List<OutputFusionResultEntity> GetReUploadList(DateTime createdAfter)
        {
            // Inclusive bound in ticks; ReUploadOutputResult passes the same cutoff it purged
            // with, so no row it just deleted can be listed.
            return Query("WHERE ReUpload = 1 AND CreateTime >= $time ORDER BY CreateTime", cmd =>
            {
                cmd.Parameters.AddWithValue("$time", createdAfter.Ticks);
            });
        }

        /// <summary>
        /// 删除过期数据: entries created before the given time. Returns the count deleted.
        /// </summary>
        public int DeleteOutputResult(DateTime createdBefore)
        {
            try
            {
                lock (_lockDb)
                {
                    if (null == _connectionString)
                    {
                        return 0;
                    }

                    using (SqliteConnection conn = OpenConnection())
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        // Deletes strictly older rows only; a row created exactly at the cutoff
                        // stays and can still be re-uploaded.
                        cmd.CommandText = "DELETE FROM OutputFusionResult WHERE CreateTime < $time";
                        cmd.Parameters.AddWithValue("$time", createdBefore.Ticks);
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                // 0 also stands for failure, so callers cannot tell an error from an empty purge.
                return 0;
            }
        }

        /// <summary>
        /// 重传一次: purges what is older than the keep time, then, when re-upload is enabled,
        /// sends every due entry again to its plugin. Returns the count sent.
        /// </summary>
        public int ReUploadOutputResult()
        {
            // Example: a keep time of 24 at 10:00 gives a cutoff of 10:00 the previous day; older
            // rows are deleted and newer flagged rows are re-sent.
            DateTime keepFrom = DateTime.Now.AddHours(-_gatewayInfo.ReUploadDataKeepTime);
            int deleted = DeleteOutputResult(keepFrom);
            if (deleted > 0)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).InfoFormat("[count={0}] expired output results deleted.", deleted);
            }

            // The purge above runs even when re-upload is disabled, so stored outcomes still
            // expire.
            if (!_gatewayInfo.IsReUploadEnable)
            {
                return 0;
            }

            int count = 0;
            foreach (OutputFusionResultEntity entity in GetReUploadList(keepFrom))
            {
                // Checked for each entry so that DeInit can cut a long pass short.
                if (!_isRunning)
                {
                    break;
                }

                // Only sends for which the plugin manager returns true are counted.
                if (SingleInstance<CPluginManger>.GetInstance().ReOutputFusionResult(entity.PluginName, entity.GUID, entity.FusionResult))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Stores one outcome; a repeated output of the same result (re-upload, or the client's
        /// manual upload) replaces it and counts the repeat, keeping the first CreateTime.
        /// </summary>
        private OutputFusionResultEntity SaveEntity(string pluginName, string guid, string strMsg, int uploadState, string response, bool reUpload)
        {
            // CreateTime here serves only the returned object; on insert the table gets
            // UpdateTime's ticks for both times, and on conflict the old CreateTime stays.
            OutputFusionResultEntity entity = new OutputFusionResultEntity
            {
                GUID = guid ?? string.Empty,
                PluginName = pluginName,
                FusionResult = strMsg,
                UploadState = uploadState,
                Response = response ?? string.Empty,
                ReUpload = reUpload,
                CreateTime = DateTime.Now,
                UpdateTime = DateTime.Now,
            };

            try
            {
                lock (_lockDb)
                {
                    if (null == _connectionString)
                    {
                        SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[plugin={0}][guid={1}] database not ready, outcome not stored.", pluginName, guid);
                        // The entity is still returned, so callers can post the status even though
                        // nothing was stored.
                        return entity;
                    }

                    using (SqliteConnection conn = OpenConnection())
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        // Upsert: 'excluded' is the row that failed to insert, so the new outcome
                        // replaces the old one, CreateTime stays and ReUploadCount grows by one
                        // for each repeat. A first save stores 0, and two later saves of the same
                        // pair leave 2. ON CONFLICT ... DO UPDATE needs SQLite 3.24 or later.
                        cmd.CommandText = "INSERT INTO OutputFusionResult (GUID, PluginName, FusionResult, UploadState, Response, ReUpload, ReUploadCount, CreateTime, UpdateTime) "
                            + "VALUES ($guid, $plugin, $result, $state, $response, $reUpload, 0, $time, $time) "
                            + "ON CONFLICT (GUID, PluginName) DO UPDATE SET FusionResult = excluded.FusionResult, UploadState = excluded.UploadState, "
                            + "Response = excluded.Response, ReUpload = excluded.ReUpload, ReUploadCount = ReUploadCount + 1, UpdateTime = excluded.UpdateTime";
                        cmd.Parameters.AddWithValue("$guid", entity.GUID);
                        cmd.Parameters.AddWithValue("$plugin", entity.PluginName);
                        // FusionResult may be NULL in the table, but a null message is stored as
                        // empty text.
                        cmd.Parameters.AddWithValue("$result", entity.FusionResult ?? string.Empty);
                        cmd.Parameters.AddWithValue("$state", entity.UploadState);
                        cmd.Parameters.AddWithValue("$response", entity.Response);
                        cmd.Parameters.AddWithValue("$reUpload", entity.ReUpload ? 1 : 0);
                        cmd.Parameters.AddWithValue("$time", entity.UpdateTime.Ticks);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller still gets the entity and may post it.
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return entity;
        }

        /// <summary>
        /// strWhere is appended to the SQL as text, so callers pass fixed clauses and bind every
        /// value through setParameters.
        /// </summary>
        private List<OutputFusionResultEntity> Query(string strWhere, Action<SqliteCommand> setParameters)
        {
            List<OutputFusionResultEntity> list = new List<OutputFusionResultEntity>();
            try
            {
                lock (_lockDb)
                {
                    if (null == _connectionString)
                    {
                        return list;
                    }

                    using (SqliteConnection conn = OpenConnection())
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        // The column order here fixes the ordinals read below, from 0 (GUID) to 8
                        // (UpdateTime).
                        cmd.CommandText = "SELECT GUID, PluginName, FusionResult, UploadState, Response, ReUpload, ReUploadCount, CreateTime, UpdateTime FROM OutputFusionResult " + strWhere;
                        setParameters(cmd);
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // NULL in the two nullable text columns reads back as empty text;
                                // the stored ticks rebuild DateTimes of Unspecified kind from the
                                // local DateTime.Now values they were written from.
                                list.Add(new OutputFusionResultEntity
                                {
                                    GUID = reader.GetString(0),
                                    PluginName = reader.GetString(1),
                                    FusionResult = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                    UploadState = reader.GetInt32(3),
                                    Response = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                                    ReUpload = reader.GetInt32(5) != 0,
                                    ReUploadCount = reader.GetInt32(6),
                                    CreateTime = new DateTime(reader.GetInt64(7)),
                                    UpdateTime = new DateTime(reader.GetInt64(8)),
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The list is still returned, holding any rows read before the error, or none.
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }

            return list;
        }

        /// <summary>
        /// Returns an open connection that the caller must dispose; every caller here does so
        /// inside _lockDb.
        /// </summary>
        private SqliteConnection OpenConnection()
        {
            SqliteConnection conn = new SqliteConnection(_connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Only the status plugin's outcome is reported.
        /// </summary>
        private void PostStatusIfNeeded(OutputFusionResultEntity entity)
        {
            // Also skips the null entity from a failed re-read; the name must match
            // OutputStatusPlugin exactly (ordinal, case-sensitive).
            if (null == entity
                || entity.PluginName != SingleInstance<CPluginManger>.GetInstance().OutputStatusPlugin)
            {
                return;
            }

            PostUploadStatus(entity);
        }

        /// <summary>
        /// 上传状态推送给客户端 (5011). Kept apart so the gateway manager, a WPF class, is reached
        /// only when a status is posted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostUploadStatus(OutputFusionResultEntity entity)
        {
            // NoInlining stops the JIT from merging this call into PostStatusIfNeeded, so
            // GatewayServerManager is resolved only when this method first runs.
            SingleInstance<GatewayServerManager>.GetInstance().PostUploadStatus(entity);
        }

        /// <summary>
        /// Runs ReUploadOutputResult every ReUploadInterval seconds (at least 1) until DeInit.
        /// </summary>
        private void ReUploadHandle()
        {
            while (_isRunning)
            {
                // Re-read on every cycle, so a changed setting applies to the next wait; 0 or a
                // negative value becomes 1 s, and 30 gives 30000 ms. The first pass runs only
                // after one full interval.
                int interval = Math.Max(1, _gatewayInfo.ReUploadInterval);
                // WaitOne returns true only when DeInit signals the event; the _isRunning test
                // catches a flag cleared during the wait.
                if (_exitEvent.WaitOne(interval * 1000) || !_isRunning)
                {
                    break;
                }

                try
                {
                    // Exceptions are logged so that one failing pass does not end the worker.
                    ReUploadOutputResult();
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                }
            }
        }
    }
}
