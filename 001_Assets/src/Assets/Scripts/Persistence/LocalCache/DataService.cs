using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache.Extensions;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;
using DiveCANNetwork;
using SQLite4Unity3d;
using UnityEngine;

namespace Assets.Scripts.Persistence.LocalCache
{
    public class DataService : IDataService, ISyncDataService, IProgressProvider
    {
        public const string PRAGMA_TEMP_STORE_STATEMENT = "temp_store";
        public const int PRAGMA_TEMP_STORE_OPTION_ANY = 0;
        public const int PRAGMA_TEMP_STORE_OPTION_DISK = 1;
        public const int PRAGMA_TEMP_STORE_OPTION_MEMORY = 2;
        public static uint CURRENT_DB_VERSION = 7;

        public bool SkipWaitForUpdate = false;

        public event EventHandler<ProgressEvent> Progress;

        readonly TaskRunner _taskRunner = TaskRunner.Instance;

        private readonly SQLiteConnection _connection;
        readonly int SQLITE_LIMIT_VARIABLE_NUMBER = 999;

        private Func<DateTime> UtcNow = () => DateTime.UtcNow;

        public DataService(string pathToDatabase)
        {
            _connection = new SQLiteConnection(pathToDatabase, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite, false);
        }

        public void SetDateTimeCallback(Func<DateTime> dateTimeCallback)
        {
            UtcNow = dateTimeCallback;
        }

        public void UpdateDbToMinVersion()
        {
            if (!System.IO.File.Exists(_connection.DatabasePath))
            {
                Settings.UserVisibleLastTimeSynced = DateTime.MinValue;
            }
            CreateDB_v0();

            if (GetDBVersion() == 0)
            {
                UpgradeDB_v0_v1();
            }
            if (GetDBVersion() == 1)
            {
                UpgradeDB_v1_v2();
            }
            if (GetDBVersion() == 2)
            {
                UpgradeDB_v2_v3();
            }
            if (GetDBVersion() == 3)
            {
                UpgradeDB_v3_v4();
            }
            if (GetDBVersion() == 4)
            {
                UpgradeDB_v4_v5();
            }
            if (GetDBVersion() == 5)
            {
                UpgradeDB_v5_v6();
            }
            if (GetDBVersion() == 6)
            {
                UpgradeDB_v6_v7();
            }
        }
        public void CreateDB()
        {
            UpdateDbToMinVersion();
        }

        public void DropDB()
        {
            Debug.Log("DataService.DropDB");
            _connection.DropTable<dive_details>();
            _connection.DropTable<dive_log_records>();
            _connection.DropTable<dive_logs>();
            _connection.DropTable<DeletedLogs>();

            _connection.DropTable<TELRELOR_TableVersion>();
            _connection.DropTable<SyncV3MetadataDiveLog>();
            _connection.DropTable<SyncV3MetadataDiveDetail>();
            _connection.DropTable<SyncV3MetadataDelete>();
        }

        void CreateDB_v0()
        {
            _connection.CreateTable<dive_details>();
            _connection.CreateTable<dive_log_records>();
            _connection.CreateTable<dive_logs>();
            _connection.CreateTable<DeletedLogs>();
        }

        void UpgradeDB_v0_v1()
        {
            _connection.CreateTable<TELRELOR_TableVersion>();

            _connection.Insert(new TELRELOR_TableVersion()
            {
                DbVersion = 1,
                Updated = 0,
            });
        }

        void UpgradeDB_v1_v2()
        {
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 2,
                Updated = 1
            });
        }

        void UpgradeDB_v2_v3()
        {
            _connection.CreateTable<SyncV3MetadataDiveLog>();
            _connection.CreateTable<SyncV3MetadataDiveDetail>();
            _connection.CreateTable<SyncV3MetadataDelete>();
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 3,
                Updated = 2
            });
        }

        void UpgradeDB_v3_v4()
        {
            CullOrphanedMetadata();
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 4,
                Updated = 3
            });
        }

        void UpgradeDB_v4_v5()
        {
            try
            {
                _connection.Execute("CREATE INDEX dive_log_records_diveLogId ON dive_log_records(diveLogId)");
            }
            catch (Exception exception)
            {
                Debug.LogError("Error thrown inserting index:" + exception.Message);
            }
            try
            {
                _connection.Execute("CREATE INDEX dive_logs_diveLogId ON dive_logs(diveId)");
            }
            catch (Exception exception)
            {
                Debug.LogError("Error thrown inserting index:" + exception.Message);
            }
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 5,
                Updated = 4
            });
        }

        public void SetOption(string key, int value)
        {
            if (key == DataService.PRAGMA_TEMP_STORE_STATEMENT)
            {
                _connection.Execute($"PRAGMA temp_store ={value}");
            }
        }

        void UpgradeDB_v5_v6()
        {
            CullOrphanedMetadata();
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 6,
                Updated = 5
            });
        }

        void UpgradeDB_v6_v7()
        {
            _connection.Insert(new TELRELOR_TableVersion
            {
                DbVersion = 7,
                Updated = 6
            });
        }

        public void CullOrphanedMetadata()
        {
            var orphanedDiveLogSyncV3Metadatas = _connection.Query<SyncV3MetadataDiveLog>("select syncv3metadatadivelog.Id from syncv3metadatadivelog left join dive_logs on SyncV3MetadataDiveLog.Id = dive_logs.diveid where dive_logs.diveid is null");

            _connection.BeginTransaction();
            foreach (var diveLogSyncMetadata in orphanedDiveLogSyncV3Metadatas)
            {
                _connection.Delete<SyncV3MetadataDiveLog>(diveLogSyncMetadata.Id);
            }
            _connection.Commit();

            var orphanedDiveDetailSyncV3Metadatas = _connection.Query<SyncV3MetadataDiveDetail>("select SyncV3MetadataDiveDetail.Id from SyncV3MetadataDiveDetail left join dive_details on SyncV3MetadataDiveDetail.Id = dive_details.DiveId where dive_details.DiveId is null");
            _connection.BeginTransaction();
            foreach (var diveDetailSyncMetadata in orphanedDiveDetailSyncV3Metadatas)
            {
                _connection.Delete<SyncV3MetadataDiveDetail>(diveDetailSyncMetadata.Id);
            }
            _connection.Commit();
        }


        /// <summary>
        /// Writes dive log, detail and delete sync metadata in one transaction.
        /// </summary>
        public void WriteGlobalMetadata(List<SyncV3Metadata> globalLogMetas, List<SyncV3Metadata> globalDetailMetas, List<SyncV3Metadata> globalDeleteMetas)
        {
            _connection.BeginTransaction();

            AddOrUpdateDeleteSyncMetadata(globalDeleteMetas);
            AddOrUpdateDiveLogSyncMetadata(globalLogMetas);
            AddOrUpdateDiveLogDetailsSyncMetadata(globalDetailMetas);

            _connection.Commit();
        }

        public List<DiveLog> GetDiveLogsWithNoRaw()
        {
            var diveLogs = _connection.Table<dive_logs>();
            var diveLogList = new List<DiveLog>();
            foreach (var log in diveLogs)
            {
                var diveLog = PopulateWithDetailsAndRecordsWithNoRaw(log);
                diveLogList.Add(diveLog);
            }
            return diveLogList;
        }

        public List<DiveLog> GetDiveLogsWithRaw()
        {
            var diveLogs = _connection.Table<dive_logs>();
            var diveLogList = new List<DiveLog>();
            foreach (var log in diveLogs)
            {
                var diveLog = PopulateWithDetailsAndRecordsWithRaw(log);
                diveLogList.Add(diveLog);
            }
            return diveLogList;
        }

        private DiveLog PopulateWithDetailsAndRecordsWithRaw(dive_logs log)
        {
            if (log == null)
            {
                return null;
            }
            var diveLog = PopulateWithDetails(log);
            diveLog.DiveLogRecords = new DeferredRecordsCall(log.diveId, _connection);
            return diveLog;
        }

        private DiveLog PopulateWithDetailsAndRecordsWithNoRaw(dive_logs log)
        {
            if (log == null)
            {
                return null;
            }
            var diveLog = PopulateWithDetails(log);
            diveLog.DiveLogRecords = new DeferredRecordsCall(log.diveId, _connection, false);
            return diveLog;
        }

        private DiveLog PopulateWithDetails(dive_logs log)
        {
            if (log == null)
            {
                return null;
            }
            var diveLog = log.ToDiveLog();

            try
            {
                var diveLogDetails = _connection.Query<dive_details>($"select * from {"dive_details"} where diveId={log.diveId}");
                diveLog.DiveLogDetails = diveLogDetails.FirstOrDefault().ToDiveLogDetails(log, log.diveId).InjectWithDiveLogInfo(log);
            }
            catch (SQLiteException)
            {
                //not detail
            }
            if (diveLog.DiveLogDetails == null)
            {
                diveLog.DiveLogDetails = new DiveLogDetails(diveLog.DiveID).InjectWithDiveLogInfo(log);
            }

            if (diveLog.DiveLogDetails.FileName != null)
            {
                diveLog.FileName = diveLog.DiveLogDetails.FileName;
            }


            return diveLog.EnsureDiveTimeIsInSeconds();
        }

        public DiveLog GetDiveLogByIdWithNoRaw(long diveId)
        {
            Debug.Log("Dataservice getbyidnorqw");
            var log = _connection.Table<dive_logs>().FirstOrDefault(x => x.diveId == diveId);
            return PopulateWithDetailsAndRecordsWithNoRaw(log);
        }

        public DiveLog GetDiveLogByIdWithRaw(long diveId)
        {
            var log = _connection.Query<dive_logs>($"select * from {"dive_logs"} where diveId={diveId}").FirstOrDefault();
            return PopulateWithDetailsAndRecordsWithRaw(log);
        }

        public List<DiveLogRecord> GetDiveLogRecordsWithRaw(long diveLogId)
        {
            var diveLogRecords = _connection.Query<dive_log_records>($"select * from {"dive_log_records"} where diveLogId={diveLogId}");

            return diveLogRecords.Select(record => record.ToDiveLogRecord()).ToList();
        }
        
        public List<DiveLogRecord> GetDiveLogRecordsWithNoRaw(long logDiveId)
        {
            var diveLogRecords = _connection.Query<dive_log_records>($"select * from {"dive_log_records"} where diveLogId={logDiveId} and RawBytes is null");
            return diveLogRecords.Select(record => record.ToDiveLogRecord()).ToList();
        }
        
        public IEnumerable<CircuitModeCacheItem> GetCircuitModesByDiveId()
        {
            return _connection.Query<CircuitModeCacheItem>("select distinct diveLogId as DiveId, currentcircuitsetting as CircuitMode, circuitswitchtype as CircuitSwitchType from dive_log_records where RawBytes is NULL");
        }

        IEnumerable<CircuitModeCacheItem> IDataService.GetCircuitModeByDiveId(long diveId)
        {
            return _connection.Query<CircuitModeCacheItem>("select distinct diveLogId as DiveId, currentcircuitsetting as CircuitMode, circuitswitchtype as CircuitSwitchType from dive_log_records " +
                                              $"where diveLogId = {diveId} AND RawBytes is NULL");
        }
        
        public void RemoveDiveLog(List<SyncV3Metadata> metadata)
        {
        }
    
        public void RemoveDiveLog(long diveId, DateTime? asOf = null)
        {
            var deleteTime = asOf ?? UtcNow().RemoveMs();

            _connection.InsertOrReplace(new DeletedLogs
            {
                DiveID = diveId,
                DeletedAsOf = deleteTime,
            });
            
            AddOrUpdateDeleteSyncMetadata(new SyncV3Metadata
            {
                Id=diveId,
                LastModifiedServerTime = deleteTime,
                CreatedDevice = Settings.DeviceUniqueIdentifier,
                CreatedTime = UtcNow(),
                LastModifiedDevice = Settings.DeviceUniqueIdentifier
            });

            if (_connection.Query<dive_logs>($"select * from {"dive_logs"} where diveId={diveId}").Any())
            {
                _connection.Delete<dive_logs>(diveId);
            }

            if (_connection.Query<dive_details>($"select * from {"dive_details"} where diveId={diveId}").Any())
            {
                _connection.Delete<dive_details>(diveId);
            }

            try
            {
                _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", diveId);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception when deleting dive_records: " + exception.StackTrace);
                throw;
            }
        }
        
        public void AddOrUpdateDiveLogAndDetails(DiveLog log)
        {
            AddOrUpdateDiveLogAndDetails(log, UtcNow());
        }

        public void AddOrUpdateDiveLogAndDetails(DiveLog log, DateTime lastModifiedDateTime)
        {
            try
            {
                var logs = log.ToDBLogs();

                _connection.BeginTransaction();
                _connection.InsertOrReplace(logs);
                _connection.Commit();

                try
                {
                    var records = log.ToDBRecords().ToList();
                    
                    _connection.BeginTransaction();
                    _connection.RunInTransaction(() =>
                    {
                        _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", logs.diveId);
                    });
                    _connection.Commit();
                    do{} while (_connection.IsInTransaction);
                    
                    _connection.InsertAll(records);
                }
                catch (Exception exception)
                {
                    Debug.LogError("Exception when adding dive_records: " + exception.StackTrace);
                    throw;
                }

                _connection.Delete<DeletedLogs>(log.DiveID);
                UpdateSyncV3MetadataForLogAndDetails(log.DiveID, default(DateTime).FromUnixTimeStamp(log.DiveLogHeader.Timestamp), lastModifiedDateTime);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception when adding dive_logs: " + exception.Message + exception.StackTrace);
                throw;
            }

            //remember, this might be null
            if (log.DiveLogDetails == null)
            {
                return;
            }

            //This should not be null at this point
            try
            {
                var details = log.ToDBDetails();

                _connection.InsertOrReplace(details);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception when adding dive_details: " + exception.StackTrace);
                throw;
            }
        }

        private void UpdateSyncV3MetadataForLogAndDetails(long logDiveId, DateTime diveLogCreationTime, DateTime lastModifiedServerTime)
        {
            var syncV3MetadataDiveLog = RetrieveOrCreateSyncV3MetadataDiveLog(logDiveId, diveLogCreationTime);
            syncV3MetadataDiveLog.LastModifiedDevice = Settings.DeviceUniqueIdentifier;
            syncV3MetadataDiveLog.LastModifiedServerTime = lastModifiedServerTime;
            _connection.InsertOrReplace(syncV3MetadataDiveLog);

            var syncV3MetadataDiveDetail = RetrieveOrCreateSyncV3MetadataDiveDetail(logDiveId, diveLogCreationTime);
            syncV3MetadataDiveDetail.LastModifiedDevice = Settings.DeviceUniqueIdentifier;
            syncV3MetadataDiveDetail.LastModifiedServerTime = lastModifiedServerTime;
            _connection.InsertOrReplace(syncV3MetadataDiveDetail);
        }


        private SyncV3MetadataDiveLog RetrieveOrCreateSyncV3MetadataDiveLog(long diveID, DateTime CreatedTime)
        {
            var syncV3MetadataDiveLog = _connection.Find<SyncV3MetadataDiveLog>(diveID);
            if (syncV3MetadataDiveLog == null)
            {
                syncV3MetadataDiveLog = new SyncV3MetadataDiveLog
                {
                    Id = diveID,
                    CreatedDevice = Settings.DeviceUniqueIdentifier,
                    CreatedTime = CreatedTime
                };
            }

            return syncV3MetadataDiveLog;
        }

        private SyncV3MetadataDiveDetail RetrieveOrCreateSyncV3MetadataDiveDetail(long diveID, DateTime CreatedTime)
        {
            var syncV3MetadataDiveDetail = _connection.Find<SyncV3MetadataDiveDetail>(diveID);
            if (syncV3MetadataDiveDetail == null)
            {
                syncV3MetadataDiveDetail = new SyncV3MetadataDiveDetail
                {
                    Id = diveID,
                    CreatedDevice = Settings.DeviceUniqueIdentifier,
                    CreatedTime = CreatedTime
                };
            }

            return syncV3MetadataDiveDetail;
        }

        public void AddOrUpdateDiveLog(DiveLog log)
        {
           
            try
            {
                var logs = log.ToDBLogs();
                _connection.InsertOrReplace(logs);

                try
                {
                    var records = log.ToDBRecords().ToList();

                    _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", logs.diveId);

                    _connection.InsertAll(records);
                }
                catch (Exception exception)
                {
                    Debug.LogError("Exception when adding dive_records: " + exception.StackTrace);
                    throw;
                }

                _connection.Delete<DeletedLogs>(log.DiveID);

            }
            catch (Exception exception)
            {
                Debug.LogError("Exception when adding dive_logs: " + exception.Message + exception.StackTrace);
                throw;
            }
        }

        public void AddOrUpdateDiveLogs(IEnumerable<DiveLog> diveLogs, Action onSuccess, Action onFailure)
        {
            _taskRunner.Run(AddOrUpdateDiveLogsTask(diveLogs, onSuccess, onFailure));
        }

        private IEnumerator AddOrUpdateDiveLogsTask(IEnumerable<DiveLog> diveLogs, Action onSuccess, Action onFailure)
        {
            var diveLogList = diveLogs.ToList();
            var timestamp = UtcNow().RemoveMs();

            var count = 0;
            foreach (var diveLog in diveLogs)
            {
                count++;
                var failed = false;
                try
                {
                    AddOrUpdateDiveLogAndDetails(diveLog);
                }
                catch (Exception exception)
                {
                    Debug.LogError("Exception when updating dive logs: " + exception.Message + exception.StackTrace);
                    failed = true;
                }
                if (failed)
                {
                    onFailure();
                    yield break;
                }
                EmitOnProgress(count, diveLogList.Count);
                yield return new WaitForEndOfFrame();
            }
            var end = UtcNow().RemoveMs();
            if (count > 0)
            {
                Debug.Log(
                    $"UpdateDiveLogsTask: total: {TimeSpan.FromTicks(end.Ticks - timestamp.Ticks)}" +
                    $"for {count}  or {TimeSpan.FromTicks((end.Ticks - timestamp.Ticks) / count)}per");
            }

            onSuccess();
        }

        public List<DiveLog> GetDiveLogsByIds(List<long> ids)
        {
            return QueryByIds<dive_logs>("select * from dive_logs where diveId in ({0})", ids)
                .Select(PopulateWithDetailsAndRecordsWithRaw).ToList();
        }

        public List<DiveLogDetails> GetDiveLogDetailsByIds(List<long> ids)
        {
            return QueryByIds<dive_details>("select * from dive_details where DiveId in ({0})", ids)
                .Select(details => details.ToDiveLogDetails(null, details.DiveId)).ToList();
        }

        public List<DeletedLogs> GetDeletesByIds(List<long> ids)
        {
            return QueryByIds<DeletedLogs>("select * from DeletedLogs where DiveID in ({0})", ids);
        }

        /// <summary>
        /// Runs the query once per SQLITE_LIMIT_VARIABLE_NUMBER ids, each id a parameter.
        /// </summary>
        private List<T> QueryByIds<T>(string sql, List<long> ids) where T : new()
        {
            var rows = new List<T>();
            for (var start = 0; start < ids.Count; start += SQLITE_LIMIT_VARIABLE_NUMBER)
            {
                var batch = ids.Skip(start).Take(SQLITE_LIMIT_VARIABLE_NUMBER).Cast<object>().ToArray();
                rows.AddRange(_connection.Query<T>(string.Format(sql, string.Join(",", batch.Select(id => "?"))), batch));
            }

            return rows;
        }

        public IEnumerable<DeletedLogs> GetDeletedLogs()
        {
            IEnumerable<DeletedLogs> deletes = new DeletedLogs[] { };
            try
            {
                deletes = _connection.Table<DeletedLogs>().ToList();
            }
            catch (SQLiteException e)
            {
                Debug.Log("Deleted Logs table does not exist. Creating " + e.Message);
                _connection.CreateTable<DeletedLogs>();
            }
            return deletes;
        }

        void EmitOnProgress(float numerator, float denominator)
        {
          
            if (Progress != null)
                Progress(this, new ProgressEvent { numerator = numerator, denominator = denominator, flavourtext = "DataService" });
        }

        public void Close()
        {
            _connection.Close();
        }

        public int GetDBVersion()
        {
            try
            {
                var verTable = _connection.Table<TELRELOR_TableVersion>();
                var tableVersion = verTable.OrderByDescending(x => x.DbVersion).FirstOrDefault();
                if (tableVersion != null)
                {
                    return tableVersion.DbVersion;
                }
            }
            catch (SQLiteException)
            {
                return 0;
            }
            return 0;
        }

        public DiveLog GetDiveLogByIDWithRaw(long diveId)
        {
            var log = _connection.Table<dive_logs>().FirstOrDefault(x => x.diveId == diveId);
#if UNITY_EDITOR
            Debug.Log("GetDiveLogById");
            Debug.Log(diveId);
#endif

            return PopulateWithDetailsAndRecordsWithRaw(log);
        }

        #region ISyncDataService Methods
        public List<SyncV3Metadata> GetDiveLogSyncMetadataSince(DateTime dateTime)
        {
            try
            {
                return _connection.Table<SyncV3MetadataDiveLog>()
                    .Where(
                        diveLogToServerTimestamp => diveLogToServerTimestamp.LastModifiedServerTime >= dateTime).ToList()
                    .Select(x => x.ToSyncV3Metadata()).ToList();
            }
            catch (SQLiteException e)
            {
                Debug.LogError("SQLite Exception " + e.Message);
                throw;
            }
        }

        public void SetDiveLogs(List<SyncV3Metadata> diveLogSyncMetadatas, List<DiveLog> diveLogs)
        {
#if UNITY_EDITOR
            Debug.Log("Setting Dive Logs");
#endif
            if (diveLogSyncMetadatas.Count != diveLogs.Count)
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as diveLogs");
            }

            if (diveLogSyncMetadatas.Count == 0)
            {
                return;
            }

            if (
                !diveLogSyncMetadatas.Select(x => x.Id).OrderByDescending(l => l).SequenceEqual(
                    diveLogs.Select(x => x.DiveID).OrderByDescending(l => l)))
            {
                throw new ArgumentException("Must have the same syncMetadata ids as diveLogs ids");
            }

            var count = 0;
            var logCount = diveLogs.Count;
            foreach (var diveLog in diveLogs)
            {
                count++;
#if UNITY_EDITOR
                Debug.Log("Writing : " + diveLog.DiveID);
#endif                
                _connection.BeginTransaction();
                try
                {
                    AddOrUpdateDiveLog(diveLog);
                }
                catch
                {
                    _connection.Rollback();
                    throw;
                }
                _connection.Commit();
                OnProgress(count, logCount, "DataService");
            }


            _connection.BeginTransaction();
            foreach (var diveLogSyncMetadata in diveLogSyncMetadatas)
            {
                AddOrUpdateDiveLogSyncMetadata(diveLogSyncMetadata);
            }
            _connection.Commit();
        }
        
        public void AddOrUpdateDiveLogSyncMetadata(List<SyncV3Metadata> syncMetadatas)
        {
            foreach (var syncMetadata in syncMetadatas)
            {
                if (syncMetadata ==  null)
                {
                    continue;
                }
                _connection.InsertOrReplace(SyncV3MetadataDiveLog.FromSyncV3Metadata(syncMetadata));
            }
        }

        public void AddOrUpdateDiveLogSyncMetadata(SyncV3Metadata data)
        {
            if (data == null)
            {
                return;
            }

            _connection.InsertOrReplace(SyncV3MetadataDiveLog.FromSyncV3Metadata(data));
        }

        public SyncV3Metadata GetDiveLogSyncMetadata(long id)
        {
            return
                _connection.Table<SyncV3MetadataDiveLog>().FirstOrDefault(x => x.Id == id)
                    ?.ToSyncV3Metadata();
        }

        public void AddOrUpdateDiveLogDetailsSyncMetadata(List<SyncV3Metadata> syncMetadatas)
        {
            foreach (var syncMetadata in syncMetadatas)
            {
                if (syncMetadata ==  null)
                {
                    continue;
                }
                _connection.InsertOrReplace(SyncV3MetadataDiveDetail.FromSyncV3Metadata(syncMetadata));
            }
        }

        public void AddOrUpdateDiveLogDetailsSyncMetadata(SyncV3Metadata data)
        {
            if (data == null)
            {
                return;
            }

            _connection.InsertOrReplace(SyncV3MetadataDiveDetail.FromSyncV3Metadata(data));
        }

        public SyncV3Metadata GetDiveLogDetailsSyncMetadata(long id)
        {
            return
                _connection.Table<SyncV3MetadataDiveDetail>().FirstOrDefault(x => x.Id == id)
                    ?.ToSyncV3Metadata();
        }

        public List<SyncV3Metadata> GetDiveLogDetailsSyncMetadataSince(DateTime sinceDateTime)
        {
            try
            {
                return _connection.Table<SyncV3MetadataDiveDetail>()
                    .Where(
                        diveLogToServerTimestamp => diveLogToServerTimestamp.LastModifiedServerTime >= sinceDateTime).ToList()
                    .Select(x => x.ToSyncV3Metadata()).ToList();
            }
            catch (SQLiteException e)
            {
                Debug.LogError("SQLite Exception " + e.Message);
                throw;
            }
        }

        public void SetDiveLogDetails(List<SyncV3Metadata> diveDetailsSyncMetadatas, List<DiveLogDetails> diveDetails)
        {
            if (diveDetailsSyncMetadatas.Count != diveDetails.Count)
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as diveLogDetails");
            }

            if (
                !diveDetailsSyncMetadatas.Select(x => x.Id).OrderByDescending(l => l).SequenceEqual(
                    diveDetails.Select(x => x.DiveID).OrderByDescending(l => l)))
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as diveLogDetails");
            }

            var count = 0;
            var logCount = diveDetails.Count;
            foreach (var diveDetail in diveDetails)
            {
               
                _connection.BeginTransaction();
                
                count++;
                //This should not be null at this point
                try
                {
                    var details = diveDetail.ToDBDetails();
                    _connection.InsertOrReplace(details);

                    OnProgress(count, logCount, "CacheUpdate");
                }
                catch (Exception exception)
                {
                    Debug.LogError("Exception when adding dive_details: " + exception.Message + exception.StackTrace);
                    _connection.Rollback();
                    throw;
                }
#if UNITY_EDITOR
                Debug.Log("Saving Dive Details : " + diveDetail.DiveID);
#endif
                _connection.Commit();
                
            }

            _connection.BeginTransaction();
            foreach (var detailsSyncMetadata in diveDetailsSyncMetadatas)
            {
                AddOrUpdateDiveLogDetailsSyncMetadata(detailsSyncMetadata);
            }
            _connection.Commit();
        }

        public void SetDiveLogDetailsBatch(List<SyncV3Metadata> diveDetailsSyncMetadatas, List<DiveLogDetails> diveDetails)
        {
            if (diveDetailsSyncMetadatas.Count != diveDetails.Count)
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as diveLogDetails");
            }

            if (
                !diveDetailsSyncMetadatas.Select(x => x.Id).OrderByDescending(l => l).SequenceEqual(
                    diveDetails.Select(x => x.DiveID).OrderByDescending(l => l)))
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as diveLogDetails");
            }

            var diveDetailsList = diveDetails.Select(x => x.ToDBDetails());


            _connection.BeginTransaction();
            try
            {
                _connection.InsertOrReplaceAll(diveDetailsList);
            }
            catch (Exception exception)
            {
                Debug.LogError(string.Format("Exception when adding dive_details\n{0}", exception));
                throw;
            }
            finally
            {
                _connection.Commit();
            }

            var diveDetailsSyncMetadataList = diveDetailsSyncMetadatas.Where(item => item != null).Select((syncMeta) => SyncV3MetadataDiveDetail.FromSyncV3Metadata(syncMeta)).ToList();

            _connection.BeginTransaction();
            try
            {
                _connection.InsertOrReplaceAll(diveDetailsSyncMetadataList);
            }
            catch (SystemException exception)
            {
                Debug.LogError(string.Format("AddOrUpdateDiveLogDetailsSyncMetadata.Exception\n{0}", exception));
            }
            finally
            {
                _connection.Commit();
            }
        }

        public void AddOrUpdateDeleteSyncMetadata(List<SyncV3Metadata> syncMetadatas)
        {
            foreach (var syncMetadata in syncMetadatas)
            {
                if (syncMetadata ==  null)
                {
                    continue;
                }
                _connection.InsertOrReplace(SyncV3MetadataDelete.FromSyncV3Metadata(syncMetadata));
            }
        }

        public void AddOrUpdateDeleteSyncMetadata(SyncV3Metadata data)
        {
            if (data == null)
            {
                return;
            }

            _connection.InsertOrReplace(SyncV3MetadataDelete.FromSyncV3Metadata(data));
        }

        public SyncV3Metadata GetDeleteSyncMetadata(long id)
        {
            return
                _connection.Table<SyncV3MetadataDelete>().FirstOrDefault(x => x.Id == id)
                    ?.ToSyncV3Metadata();
        }

        public List<SyncV3Metadata> GetDeleteSyncMetadataSince(DateTime sinceDateTime)
        {
            try
            {
                return _connection.Table<SyncV3MetadataDelete>()
                    .Where(
                        diveLogToServerTimestamp => diveLogToServerTimestamp.LastModifiedServerTime >= sinceDateTime).ToList()
                    .Select(x => x.ToSyncV3Metadata()).ToList();
            }
            catch (SQLiteException e)
            {
                Debug.LogError("SQLite Exception " + e.Message);
                throw;
            }
        }

        public void SetDeletes(List<SyncV3Metadata> diveDeletesSyncMetadatas, List<DeletedLogs> diveDeletes)
        {
            if (diveDeletesSyncMetadatas.Count != diveDeletes.Count)
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as deletes");
            }

            if (
                !diveDeletesSyncMetadatas.Select(x => x.Id).OrderByDescending(l => l).SequenceEqual(
                    diveDeletes.Select(x => x.DiveID).OrderByDescending(l => l)))
            {
                throw new ArgumentException("Must have the same number of syncMetadatas as deletes");
            }

#if UNITY_EDITOR
            Debug.Log("Setting Deletes");
#endif
            foreach (var diveDeleteSyncMetadata in diveDeletesSyncMetadatas)
            {
#if UNITY_EDITOR
                Debug.Log("Writing : " + diveDeleteSyncMetadata.Id);
#endif
                AddOrUpdateDeleteSyncMetadata(diveDeleteSyncMetadata);
                _connection.Delete<dive_logs>(diveDeleteSyncMetadata.Id);
                _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", diveDeleteSyncMetadata.Id);
            }
            foreach (var diveDelete in diveDeletes)
            {
                AddOrUpdateDelete(diveDelete);
                _connection.Delete<dive_details>(diveDelete.DiveID);            
            }
        }
        
        public void SetDeletes(List<SyncV3Metadata> diveDeletesSyncMetadatas)
        {
            _connection.BeginTransaction();

            foreach (var diveDeleteSyncMetadata in diveDeletesSyncMetadatas)
            {
                AddOrUpdateDeleteSyncMetadata(diveDeleteSyncMetadata);
                _connection.Delete<dive_logs>(diveDeleteSyncMetadata.Id);
                _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", diveDeleteSyncMetadata.Id);
                _connection.Delete<dive_details>(diveDeleteSyncMetadata.Id);            
            }

            _connection.Commit();
        }
        
        public void SetDelete(long id)
        {
            _connection.Delete<dive_logs>(id);
            _connection.Query<dive_log_records>("delete from dive_log_records where diveLogID =?", id);
            _connection.Delete<dive_details>(id);
        }

        public void AddOrUpdateDiveLogDetails(DiveLogDetails details)
        {
            AddOrUpdateDiveLogDetails(details, UtcNow());
        }

        public void AddOrUpdateDiveLogDetails(DiveLogDetails diveLogDetails, DateTime lastModifierServerDataTime)
        {
            //This should not be null at this point
            try
            {
                UpdateSyncV3MetadataForDetails(diveLogDetails.DiveID, UtcNow(), lastModifierServerDataTime);
                var details = diveLogDetails.ToDBDetails();

                _connection.BeginTransaction();
                _connection.InsertOrReplace(details);
                _connection.Commit();
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception when adding dive_details: " + exception.Message + exception.StackTrace);
                throw;
            }
        }

        private void UpdateSyncV3MetadataForDetails(long logDiveId, DateTime diveLogCreationTime, DateTime lastModifiedServerTime)
        {
            var syncV3MetadataDiveDetail = RetrieveOrCreateSyncV3MetadataDiveDetail(logDiveId, diveLogCreationTime);
            syncV3MetadataDiveDetail.LastModifiedDevice = Settings.DeviceUniqueIdentifier;
            syncV3MetadataDiveDetail.LastModifiedServerTime = lastModifiedServerTime;
            _connection.InsertOrReplace(syncV3MetadataDiveDetail);
        }


        public void AddOrUpdateDelete(DeletedLogs delete)
        {
            _connection.InsertOrReplace(delete);
        }
        #endregion
        
        protected async void OnProgress(int numerator, int denominator, string flavourtext)
        {
            
            var progress = new ProgressEvent{numerator =  numerator, denominator = denominator, flavourtext = flavourtext};
            
            if (!SkipWaitForUpdate)
                await new WaitForUpdate();
            
            if (Progress != null)
                Progress(this, progress);
        }
        private class DeferredRecordsCall : IEnumerable<DiveLogRecord>
        {
            private bool _getRaw = true;
            private long _diveId;
            private SQLiteConnection _connection;

            public DeferredRecordsCall(long diveId, SQLiteConnection connection, bool getRaw = true)
            {
                _diveId = diveId;
                _getRaw = getRaw;
                _connection = connection;
            }

            public IEnumerator<DiveLogRecord> GetEnumerator()
            {
                IEnumerable<dive_log_records> items;
                if (_getRaw)
                {
                    // Includes the rows that carry raw data.
                    items = _connection.Query<dive_log_records>($"select * from {"dive_log_records"} where diveLogId={_diveId} order by id");
                }
                else
                {
                    // Skips the rows that carry raw data.
                    items = _connection.Query<dive_log_records>($"select * from {"dive_log_records"} where diveLogId={_diveId} and RawBytes is null order by id");
                }
                var records = items.Select(record => record.ToDiveLogRecord());

                foreach (var diveLogRecord in records)
                {
                    yield return diveLogRecord;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
