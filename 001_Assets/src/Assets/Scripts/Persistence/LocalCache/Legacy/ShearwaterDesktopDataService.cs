/*
 * Reads every dive from a local SQLite dive-log database and turns each into a DiveLog. For each
 * dive_logs row, the code loads that dive's sample records, takes the dive mode from the earliest
 * record, and fills in the details from dive_info if a row exists, or from dive_details otherwise.
 * If both lookups leave no details, it creates empty details. All queries go through the single
 * connection opened in the constructor, which stays open until Close is called.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.Extensions;
using Assets.Scripts.Persistence.LocalCache.Schema;
using SQLite4Unity3d;
using System;
using Assets.Scripts.UI.Helpers;
using Debug = UnityEngine.Debug;


namespace Assets.Scripts.Persistence.LocalCache.Legacy
{
    public class TordefenDesktopDataService : IProgressProvider
    {

        private readonly SQLiteConnection _connection;
        private readonly TaskRunner _taskRunner = TaskRunner.Instance;
        public TordefenDesktopDataService(string pathToDatabase)
        {
            Debug.Log("Database PATH: " + pathToDatabase);
            // The Create flag means a missing database file is created rather than treated as an
            // error.
            _connection = new SQLiteConnection(pathToDatabase, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
        }

        /// <summary>
        /// Builds the whole list at once, so every dive's queries finish before the method returns.
        /// </summary>
        public IEnumerable<DiveLog> GetSWDDiveLogs()
        {
            var result = _connection.Table<Schema.tordefenDesktop.dive_logs>();
            var list = new List<DiveLog>() ;
            foreach (var shearwaterDesktoplog in result)
            {
                var diveLog = ImportShearwaterDesktopLogDetailsAndRecords(shearwaterDesktoplog);
                list.Add(diveLog);
            }
            return list;
        }

        /// <summary>
        /// The default is 5, circuitMode 1 gives 1, and circuitSwitchType 1 gives 4 even when
        /// circuitMode is 1. For example, (1,0) gives 1, (1,1) gives 4 and (0,0) gives 5.
        /// </summary>
        private static int GetDiveMode(int circuitMode, int circuitSwitchType){
            var diveMode = 5;
            if (circuitMode == 1)
            {
                diveMode = 1;
            }

            // SW up to 3.2 had a bug where CCR sCCR was not logged properly, OC is always a manual switch
            // For SW 3.3 >
            if (circuitSwitchType == 1)
            {
                diveMode = 4;
            }

            return diveMode;
        }

        private DiveLog ImportShearwaterDesktopLogDetailsAndRecords(Schema.tordefenDesktop.dive_logs log)
        {
            if (log == null)
                return null;

            // ToList runs the filtered, time-ordered query first, so the conversion is applied in
            // memory.
            var SWDDivelogRecords = _connection.Table<Schema.dive_log_records>()
                .Where(x => x.diveLogId == log.diveId)
                .OrderBy(x => x.currentTime)
                .ToList()
                .Select(dive_log_records => dive_log_records.ToDiveLogRecordFromTordefenDesktop()).ToList();
            // Because the records are ordered by currentTime, this is the earliest sample, or null
            // when the dive has no records.
            var swdDiveLogRecord = SWDDivelogRecords.FirstOrDefault();

            var DiveLogFromDiveLogsTable = log.ToTordefenDiveLog();
            //We need the Mode from dive records since its not being set from the dive_logs table, it always gets set from the dive_log_records table
            var mode = GetDiveMode(swdDiveLogRecord?.CircuitMode ?? 0, swdDiveLogRecord?.CircuitSwitchType ?? 0);
            DiveLogFromDiveLogsTable.DiveLogHeader.Mode = mode;
            dive_info deviceUploadingStub = null;
            var result = _connection.Table<dive_details>()
                                   .Where(x => x.DiveId == log.diveId);
            
            // A failed dive_info lookup leaves the stub null, so the dive_details branch is used
            // instead.
            try
            {
                deviceUploadingStub = _connection.Table<dive_info>()
                    .FirstOrDefault(x => x.id == log.diveId);
            }
            catch (Exception)
            {
                // Not interested if this fails to retrieve
            }
            if (deviceUploadingStub != null)
            {
                DiveLogFromDiveLogsTable.DiveLogDetails = deviceUploadingStub
                                                          .ToDiveLogDetails(log.diveId)
                                                          .InjectWithDiveLogInfo(log);
                // Dive number and length are overwritten from the header and footer, and Timestamp
                // is set to the current UTC time rather than the dive time.
                DiveLogFromDiveLogsTable.DiveLogDetails.DiveNumber.Value = DiveLogFromDiveLogsTable.DiveLogHeader.DiveNumber.ToString();
                DiveLogFromDiveLogsTable.DiveLogDetails.DiveLengthTime = DiveLogFromDiveLogsTable.DiveLogFooter.DiveTimeInSeconds.ToString();
                DiveLogFromDiveLogsTable.DiveLogDetails.Timestamp = DateTime.UtcNow;
            }
            else
            {
                DiveLogFromDiveLogsTable.DiveLogDetails = result.FirstOrDefault()
                                                            .ToDiveLogDetails((Schema.dive_logs)log, log.diveId)
                                                            .InjectWithDiveLogInfo(log);
            }

            //If DiveLogDetails is null still
            if (DiveLogFromDiveLogsTable.DiveLogDetails == null)
            {
                DiveLogFromDiveLogsTable.DiveLogDetails = new DiveLogDetails(log.diveId).InjectWithDiveLogInfo(log);
            }

            DiveLogFromDiveLogsTable.DiveLogRecords = SWDDivelogRecords;

            // FileName is copied only when it is non-null, so otherwise the value set by
            // ToTordefenDiveLog is kept.
            if (DiveLogFromDiveLogsTable.DiveLogDetails.FileName != null)
            {
                DiveLogFromDiveLogsTable.FileName = DiveLogFromDiveLogsTable.DiveLogDetails.FileName;
            }
            return DiveLogFromDiveLogsTable;
        }

        public void Close()
        {
            _connection.Close();
        }

        public event EventHandler<ProgressEvent> Progress;
    }
}
