/*
 * Sends JSON requests over one shared HTTP client to the server address read from a setting, and
 * turns each answer into a Reply whose ErrorCode is 0 on success or above zero on failure. Each of
 * the three kinds (logs, details, deletes) goes through the same metadata, get and set routes; the
 * Task forms do the work and the callback forms wrap them through Answer, which hands the outcome
 * over on the main thread. The per-dive calls build on the same helpers, and PutAsync first
 * fetches a fresh sync token before writing. State is shared across calls: the instance keeps the
 * credentials given to the credentials overload of GetDiveLogSyncMetadataSinceAsync, and their
 * token is the bearer for every later instance call, so that overload must run first or requests
 * go out without an Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Persistence.LocalCache.Schema;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.UI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace Assets.Scripts.Cloud
{
    /// <summary>
    /// The app's client of the cloud's sync API. The server comes from a setting: the
    /// TORDEFEN_CLOUD_URL environment variable, else the PlayerPrefs key cloudServerAddress; with
    /// neither set every call fails as if the server could not be contacted. Calls are made with
    /// the session of the credentials handed to GetDiveLogSyncMetadataSinceAsync, which starts
    /// each sync pass. Failures carry the HTTP status, or SERVER_CANNOT_BE_CONTACTED_ERROR_CODE.
    /// Callback forms answer on the main thread (through EventProcessor).
    /// </summary>
    public class CloudService : ICloudService
    {
        public const string SERVER_ADDRESS_VARIABLE = "TORDEFEN_CLOUD_URL";
        public const string PLAYERPREFS_SERVER_ADDRESS = "cloudServerAddress";
        /// <summary>
        /// Every check here treats any value above zero as failure. HTTP status codes have three
        /// digits, so 10 never collides with a code the server returns.
        /// </summary>
        public const int SERVER_CANNOT_BE_CONTACTED_ERROR_CODE = 10;

        /// <summary>
        /// Each kind is placed into the route, so LOGS gives "/sync/logs/metadata",
        /// "/sync/logs/get" and "/sync/logs/set".
        /// </summary>
        private const string LOGS = "logs";
        private const string DETAILS = "details";
        private const string DELETES = "deletes";

        /// <summary>
        /// The shape of the /version answer, filled from the reply body by GetCurrentCloudVersion.
        /// </summary>
        public class VersionResponse
        {
            public string Version;
        }

        /// <summary>
        /// One answer of the server: ErrorCode 0 and the body, or the failure.
        /// </summary>
        public class Reply
        {
            /// <summary>
            /// Body is null on every failure path of Send, so read it only after ErrorCode is
            /// checked.
            /// </summary>
            public int ErrorCode;
            public string FailureMessage;
            public JObject Body;
        }

        /// <summary>
        /// Raised from NotifyProgress after awaits that use ConfigureAwait(false), and not passed
        /// through OnMainThread, so handlers may run on a worker thread.
        /// </summary>
        public event EventHandler<ProgressEvent> Progress;

        /// <summary>
        /// One client is shared by all instances and static calls. When the 60-second timeout runs
        /// out, it surfaces as a TaskCanceledException, which Send turns into the
        /// cannot-be-contacted code.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// The sessions signed in on this device, by identity id (LambdAuthLogin adds them).
        /// </summary>
        private static readonly Dictionary<string, ServiceCredentials> _sessions = new Dictionary<string, ServiceCredentials>();

        /// <summary>
        /// Null until the credentials overload of GetDiveLogSyncMetadataSinceAsync stores a
        /// session, and replaced on each such call.
        /// </summary>
        private ServiceCredentials _credentials;

        public static string ServerAddress
        {
            get
            {
                var address = Environment.GetEnvironmentVariable(SERVER_ADDRESS_VARIABLE);
                // The environment variable wins whenever it is non-empty. The empty-string default
                // is what makes Send report that no server is set.
                return string.IsNullOrEmpty(address) ? PlayerPrefs.GetString(PLAYERPREFS_SERVER_ADDRESS, string.Empty) : address;
            }
        }

        public static void RememberSession(ServiceCredentials credentials)
        {
            lock (_sessions)
            {
                // The indexer replaces any earlier session for the same identity id instead of
                // throwing on duplicates. The lock matches the read in RepairServerSyncV3Metadata.
                _sessions[credentials.IdentityId] = credentials;
            }
        }

        /// <summary>
        /// Sends one request (a JSON body when given) to the server named by the setting.
        /// </summary>
        public static async Task<Reply> Send(HttpMethod method, string path, object body, string token)
        {
            // Read on every request, so a changed setting applies from the next call on.
            var address = ServerAddress;
            if (string.IsNullOrEmpty(address))
            {
                return new Reply { ErrorCode = SERVER_CANNOT_BE_CONTACTED_ERROR_CODE, FailureMessage = "No cloud server is set (" + SERVER_ADDRESS_VARIABLE + ")." };
            }
            try
            {
                // Trimming avoids a doubled slash: an address ending in "/" plus "/version" still
                // yields a single "/" before version.
                var request = new HttpRequestMessage(method, address.TrimEnd('/') + path);
                if (body != null)
                {
                    // Anonymous bodies serialize with their C# property names, for example
                    // {"Since":...} or {"Ids":[...]}.
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                if (!string.IsNullOrEmpty(token))
                {
                    // With no token the header is left off, and the request goes out
                    // unauthenticated.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    // The body is read before the status check, so a failure carries the server's
                    // own error text as FailureMessage.
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        return new Reply { ErrorCode = (int)response.StatusCode, FailureMessage = text };
                    }
                    // Only text that starts with "{" is parsed as an object. Anything else, such
                    // as plain text, an array or an empty body, is wrapped as {"text": ...}, so
                    // Body is never null on success.
                    return new Reply { Body = text.StartsWith("{") ? JObject.Parse(text) : new JObject { ["text"] = text } };
                }
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is TaskCanceledException)
            {
                // Only network failures and timeouts are caught here; any other exception
                // propagates to whoever awaits Send.
                return new Reply { ErrorCode = SERVER_CANNOT_BE_CONTACTED_ERROR_CODE, FailureMessage = exception.Message };
            }
        }

        /// <summary>
        /// Runs an action on the main thread, as the callers of the callback forms expect.
        /// </summary>
        public static void OnMainThread(Action action)
        {
            // Without an EventProcessor instance the action runs at once on the calling thread,
            // which after ConfigureAwait(false) may be a pool thread.
            if (EventProcessor.instance != null)
            {
                EventProcessor.instance.QueueEvent(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// This is async void, so an exception from the task or from a callback never reaches the
        /// caller of the public method. errorCode is called twice, once to pick the branch and once
        /// to pass the code on.
        /// </summary>
        private static async void Answer<T>(Task<T> task, Func<T, int> errorCode, Func<T, string> failureMessage, Action<T> onSuccess, Action<int, string> onFailure)
        {
            var result = await task.ConfigureAwait(false);
            OnMainThread(() =>
            {
                if (errorCode(result) > 0)
                {
                    onFailure(errorCode(result), failureMessage(result));
                }
                else
                {
                    onSuccess(result);
                }
            });
        }

        /// <summary>
        /// Null before credentials are set, which makes Send leave out the Authorization header.
        /// </summary>
        private string Token => _credentials?.Token;

        private void NotifyProgress(float numerator, float denominator, string flavourtext)
        {
            Progress?.Invoke(this, new ProgressEvent { numerator = numerator, denominator = denominator, flavourtext = flavourtext });
        }

        #region Sync API, Task forms

        private async Task<GetSyncV3MetadataResult> GetMetadataAsync(string kind, DateTime sinceDateTime)
        {
            // A successful reply is expected to carry "token" and "metadata".
            var reply = await Send(HttpMethod.Post, $"/sync/{kind}/metadata", new { Since = sinceDateTime }, Token).ConfigureAwait(false);
            if (reply.ErrorCode > 0)
            {
                // An empty list rather than null, so callers can loop over the metadata even on
                // failure.
                return new GetSyncV3MetadataResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, SyncV3Metadata = new List<SyncV3Metadata>() };
            }
            return new GetSyncV3MetadataResult
            {
                Token = (string)reply.Body["token"],
                SyncV3Metadata = reply.Body["metadata"].ToObject<List<SyncV3Metadata>>()
            };
        }

        private async Task<(Reply reply, List<T> items, List<string> unprocessedIds)> GetByIdsAsync<T>(string kind, List<long> ids)
        {
            // The ids travel as strings, for example 42 becomes "42".
            var reply = await Send(HttpMethod.Post, $"/sync/{kind}/get", new { Ids = ids.Select(id => id.ToString()).ToList() }, Token).ConfigureAwait(false);
            if (reply.ErrorCode > 0)
            {
                return (reply, new List<T>(), new List<string>());
            }
            var items = reply.Body["items"].ToObject<List<T>>();
            // Math.Max keeps the denominator at least 1. Asking for 5 ids and getting 3 reports
            // 3/5, and an empty request reports 0/1.
            NotifyProgress(items.Count, Math.Max(ids.Count, 1), "CloudSyncable:Receive:");
            return (reply, items, reply.Body["unprocessedIds"].ToObject<List<string>>());
        }

        private async Task<(Reply reply, DateTime serverTime, List<string> unprocessedIds)> SetAsync(string kind, string syncToken, List<SyncV3Metadata> syncMetadatas, object items)
        {
            var reply = await Send(HttpMethod.Post, $"/sync/{kind}/set", new { SyncToken = syncToken, Metadata = syncMetadatas, Items = items }, Token).ConfigureAwait(false);
            if (reply.ErrorCode > 0)
            {
                return (reply, DateTime.MinValue, new List<string>());
            }
            // A successful set always reports full progress, such as 4/4, or 0/1 when nothing was
            // sent.
            NotifyProgress(syncMetadatas.Count, Math.Max(syncMetadatas.Count, 1), "CloudSyncable:Send:");
            return (reply, (DateTime)reply.Body["serverTime"], reply.Body["unprocessedIds"].ToObject<List<string>>());
        }

        public Task<GetSyncV3MetadataResult> GetDiveLogSyncMetadataSinceAsync(ServiceCredentials credentials, DateTime lastTimeServerSynced)
        {
            // Stores the session on this instance; every later instance call, including the
            // overloads without credentials, authenticates with its token.
            _credentials = credentials;
            return GetMetadataAsync(LOGS, lastTimeServerSynced);
        }

        /// <summary>
        /// Uses whatever session the credentials overload stored last.
        /// </summary>
        public Task<GetSyncV3MetadataResult> GetDiveLogSyncMetadataSinceAsync(DateTime sinceDateTime)
        {
            return GetMetadataAsync(LOGS, sinceDateTime);
        }

        public Task<GetSyncV3MetadataResult> GetDiveLogDetailsSyncMetadataSinceAsync(DateTime sinceDateTime)
        {
            return GetMetadataAsync(DETAILS, sinceDateTime);
        }

        public Task<GetSyncV3MetadataResult> GetDeleteSyncMetadataSinceAsync(DateTime sinceDateTime)
        {
            return GetMetadataAsync(DELETES, sinceDateTime);
        }

        public async Task<GetDiveLogsByIdsResult> GetDiveLogsByIdsAsync(List<long> ids)
        {
            var (reply, items, unprocessedIds) = await GetByIdsAsync<DiveLog>(LOGS, ids).ConfigureAwait(false);
            return new GetDiveLogsByIdsResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, DiveLogs = items, UnprocessedIds = unprocessedIds };
        }

        public async Task<GetDiveLogDetailsByIdsResult> GetDiveLogDetailsByIdsAsync(List<long> ids)
        {
            var (reply, items, unprocessedIds) = await GetByIdsAsync<DiveLogDetails>(DETAILS, ids).ConfigureAwait(false);
            return new GetDiveLogDetailsByIdsResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, DiveLogDetails = items, UnprocessedIds = unprocessedIds };
        }

        public async Task<GetDeletesByIdsResult> GetDeletesByIdsAsync(List<long> ids)
        {
            var (reply, items, unprocessedIds) = await GetByIdsAsync<DeletedLogs>(DELETES, ids).ConfigureAwait(false);
            // The server's unprocessed ids are dropped here, so callers of the deletes get only
            // the returned items.
            return new GetDeletesByIdsResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, Deletes = items };
        }

        public async Task<SetDiveLogsResult> SetDiveLogsAsync(string syncToken, List<SyncV3Metadata> syncMetadatas, List<DiveLog> diveLogs)
        {
            var (reply, serverTime, unprocessedIds) = await SetAsync(LOGS, syncToken, syncMetadatas, diveLogs).ConfigureAwait(false);
            return new SetDiveLogsResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, ServerTime = serverTime, UnprocessedIds = unprocessedIds };
        }

        public async Task<SetDiveLogDetailsResult> SetDiveLogDetailsAsync(string syncToken, List<SyncV3Metadata> syncMetadatas, List<DiveLogDetails> details)
        {
            var (reply, serverTime, unprocessedIds) = await SetAsync(DETAILS, syncToken, syncMetadatas, details).ConfigureAwait(false);
            return new SetDiveLogDetailsResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, ServerTime = serverTime, UnprocessedIds = unprocessedIds };
        }

        public async Task<SetDeletesResult> SetDeletesAsync(string syncToken, List<SyncV3Metadata> syncMetadatas, List<DeletedLogs> deletes)
        {
            var (reply, serverTime, unprocessedIds) = await SetAsync(DELETES, syncToken, syncMetadatas, deletes).ConfigureAwait(false);
            return new SetDeletesResult { ErrorCode = reply.ErrorCode, FailureMessage = reply.FailureMessage, ServerTime = serverTime, UnprocessedIds = unprocessedIds };
        }

        #endregion

        #region Sync API, callback forms

        public void GetDiveLogSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDiveLogSyncMetadataSinceAsync(sinceDateTime), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.Token, r.SyncV3Metadata), onFailure);
        }

        public void GetDiveLogsByIds(List<long> diveLogIds, Action<List<DiveLog>, List<string>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDiveLogsByIdsAsync(diveLogIds), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.DiveLogs, r.UnprocessedIds), onFailure);
        }

        public void SetDiveLogs(string syncToken, List<SyncV3Metadata> diveLogSyncMetadatas, List<DiveLog> diveLogs, Action<DateTime, List<string>> onSuccess, Action<int, string> onFailure)
        {
            Answer(SetDiveLogsAsync(syncToken, diveLogSyncMetadatas, diveLogs), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.ServerTime, r.UnprocessedIds), onFailure);
        }

        public void GetDiveLogDetailsSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDiveLogDetailsSyncMetadataSinceAsync(sinceDateTime), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.Token, r.SyncV3Metadata), onFailure);
        }

        public void GetDiveLogDetailsByIds(List<long> diveLogDetailsIds, Action<List<DiveLogDetails>, List<string>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDiveLogDetailsByIdsAsync(diveLogDetailsIds), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.DiveLogDetails, r.UnprocessedIds), onFailure);
        }

        public void SetDiveLogDetails(string syncToken, List<SyncV3Metadata> diveLogDetailsSyncMetadatas, List<DiveLogDetails> diveLogDetails, Action<DateTime, List<string>> onSuccess, Action<int, string> onFailure)
        {
            Answer(SetDiveLogDetailsAsync(syncToken, diveLogDetailsSyncMetadatas, diveLogDetails), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.ServerTime, r.UnprocessedIds), onFailure);
        }

        public void GetDeleteSyncMetadataSince(DateTime sinceDateTime, Action<string, List<SyncV3Metadata>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDeleteSyncMetadataSinceAsync(sinceDateTime), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.Token, r.SyncV3Metadata), onFailure);
        }

        public void GetDeletesByIds(List<long> ids, Action<List<DeletedLogs>> onSuccess, Action<int, string> onFailure)
        {
            Answer(GetDeletesByIdsAsync(ids), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.Deletes), onFailure);
        }

        public void SetDeletes(string syncToken, List<SyncV3Metadata> deleteSyncMetadatas, List<DeletedLogs> deletes, Action<DateTime, List<string>> onSuccess, Action<int, string> onFailure)
        {
            Answer(SetDeletesAsync(syncToken, deleteSyncMetadatas, deletes), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(r.ServerTime, r.UnprocessedIds), onFailure);
        }

        #endregion

        #region Per-dive calls

        private static SyncV3Metadata NewMetadata(long id, DateTime now)
        {
            // Created and modified are stamped with the same time and this device's id, so every
            // item written through PutAsync looks newly created here.
            return new SyncV3Metadata { Id = id, LastModifiedServerTime = now, CreatedTime = now, LastModifiedDevice = Settings.DeviceUniqueIdentifier, CreatedDevice = Settings.DeviceUniqueIdentifier };
        }

        /// <summary>
        /// Writes items of one kind under the kind's current sync token, each with new metadata.
        /// </summary>
        private async Task<Reply> PutAsync(string kind, List<long> ids, object items)
        {
            // Only the Token of this answer is used; the returned metadata list is ignored.
            var metadata = await GetMetadataAsync(kind, DateTime.MaxValue).ConfigureAwait(false);
            if (metadata.ErrorCode > 0)
            {
                return new Reply { ErrorCode = metadata.ErrorCode, FailureMessage = metadata.FailureMessage };
            }
            var now = DateTime.UtcNow;
            // serverTime and unprocessedIds are discarded. Success is judged on reply.ErrorCode
            // alone, so ids the server leaves unprocessed still count as written.
            var (reply, serverTime, unprocessedIds) = await SetAsync(kind, metadata.Token, ids.Select(id => NewMetadata(id, now)).ToList(), items).ConfigureAwait(false);
            return reply;
        }

        public async void PutDiveLogs(IEnumerable<DiveLog> diveLogs, Action<long> onSuccess, Action<long> onFailure)
        {
            var logs = diveLogs.ToList();
            var reply = await PutAsync(LOGS, logs.Select(log => log.DiveID).ToList(), logs).ConfigureAwait(false);
            // All or nothing: every log gets the same callback, so one failed request reports each
            // DiveID to onFailure.
            OnMainThread(() => logs.ForEach(log => (reply.ErrorCode > 0 ? onFailure : onSuccess)(log.DiveID)));
        }

        public async void GetDiveLogs(IEnumerable<long> diveLogIDs, Action<DiveLog> onSuccess, Action<long> onFailure)
        {
            var ids = diveLogIDs.ToList();
            var result = await GetDiveLogsByIdsAsync(ids).ConfigureAwait(false);
            OnMainThread(() =>
            {
                result.DiveLogs.ForEach(onSuccess);
                // An id with no returned log goes to onFailure. Asking for 1, 2 and 3 and getting
                // logs 1 and 3 calls onSuccess twice and then onFailure(2). A failed request
                // returns no logs, so every id fails.
                ids.Where(id => result.DiveLogs.All(log => log.DiveID != id)).ToList().ForEach(onFailure);
            });
        }

        public void GetDiveLogSummaries(DateTime since, Action<GetDiveLogSummariesResponse.Data> onSuccess, Action onFailure)
        {
            // Authenticates with the stored session, and drops the sync token and the failure
            // details.
            Answer(GetDiveLogSyncMetadataSinceAsync(since), r => r.ErrorCode, r => r.FailureMessage,
                r => onSuccess(new GetDiveLogSummariesResponse.Data { Summaries = r.SyncV3Metadata }), (code, message) => onFailure());
        }

        public void GetDiveDetails(List<string> diveIDs, Action<List<DiveLogDetails>> onSuccess, Action onFailure)
        {
            // long.Parse runs before any request is sent, so a non-numeric id throws a
            // FormatException on the caller's thread.
            Answer(GetDiveLogDetailsByIdsAsync(diveIDs.Select(long.Parse).ToList()), r => r.ErrorCode, r => r.FailureMessage,
                r => onSuccess(r.DiveLogDetails), (code, message) => onFailure());
        }

        public void PutDiveDetails(IEnumerable<DiveLog> diveLogs, Action onSuccess, Action onFailure)
        {
            // Logs without details are skipped. With none left, PutAsync still fetches a token and
            // sends an empty set.
            var details = diveLogs.Select(log => log.DiveLogDetails).Where(detail => detail != null).ToList();
            Answer(PutAsync(DETAILS, details.Select(detail => detail.DiveID).ToList(), details), r => r.ErrorCode, r => r.FailureMessage,
                r => onSuccess(), (code, message) => onFailure());
        }

        public void DeleteDiveLogs(IEnumerable<long> diveLogIDs, Action onSuccess, Action onFailure)
        {
            var ids = diveLogIDs.ToList();
            // DateTime.UtcNow is read once per id, so the times within one batch can differ
            // slightly.
            var deletes = ids.Select(id => new DeletedLogs { DiveID = id, DeletedAsOf = DateTime.UtcNow }).ToList();
            Answer(PutAsync(DELETES, ids, deletes), r => r.ErrorCode, r => r.FailureMessage, r => onSuccess(), (code, message) => onFailure());
        }

        public void GetCurrentCloudVersion(Action<VersionResponse> onSuccess, Action<CloudServiceFailureResponse> onFailure)
        {
            // The version is taken from the reply body by ToObject. A plain-text answer becomes
            // {"text": ...} and leaves Version null.
            Answer(Send(HttpMethod.Get, "/version", null, Token), r => r.ErrorCode, r => r.FailureMessage,
                r => onSuccess(r.Body.ToObject<VersionResponse>()),
                (code, message) => onFailure(new CloudServiceFailureResponse { ErrorCode = code, Reason = message }));
        }

        #endregion

        #region Metadata repair

        /// <summary>
        /// Repairs the signed-in identity's metadata on the server: metadata whose item is gone
        /// is dropped and items without metadata get it. onSuccess gets the server's answer.
        /// </summary>
        public void RepairServerSyncV3Metadata(string identityId, Action<string> onSuccess, Action<string> onFailure)
        {
            ServiceCredentials session = null;
            lock (_sessions)
            {
                // A null identity id skips the lookup, so it fails like an unknown id, with no
                // request sent.
                if (identityId != null) _sessions.TryGetValue(identityId, out session);
            }
            if (session == null)
            {
                OnMainThread(() => onFailure("Not signed in online"));
                return;
            }
            // Of the stored session, only Token and IdentityId end up in the request.
            RepairServerSyncV3Metadata(session.UserName, session.IdentityId, session.TemporaryCredentials, session.Token, onSuccess, onFailure);
        }

        /// <summary>
        /// Static, so a caller holding a token can repair without an instance or a remembered
        /// session.
        /// </summary>
        public static void RepairServerSyncV3Metadata(string userName, string identityId, Credentials temporaryCredentials, string token, Action<string> onSuccess, Action<string> onFailure)
        {
            // The failure text joins the status and the server's message, for example "404 "
            // followed by the body text.
            Answer(Send(HttpMethod.Post, "/sync/repair", new { IdentityId = identityId }, token), r => r.ErrorCode, r => r.FailureMessage,
                r => onSuccess(r.Body.ToString(Formatting.None)), (code, message) => onFailure(code + " " + message));
        }

        #endregion
    }
}
