using System;
using System.Net.Http;
using Assets.Scripts.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets.Scripts.Cloud.CloudServiceSync
{
    /// <summary>
    /// A user's sync status as the cloud keeps it: when their data last changed, and on which
    /// device.
    /// </summary>
    public class SyncStatusDto
    {
        public string IdentityId;
        public string DeviceId;
        public DateTime LastModifiedDateTimeUTC;
    }

    /// <summary>
    /// Reads and announces the signed-in user's sync status (the push channel tells the user's
    /// other devices about each announced change). Callbacks run on the main thread.
    /// </summary>
    public static class SyncStatusService
    {
        public static async void GetUserSyncStatus(ServiceCredentials credentials, Action<SyncStatusDto> onSuccess, Action<int, string> onFailure)
        {
            var reply = await CloudService.Send(HttpMethod.Get, "/sync/status", null, credentials?.Token).ConfigureAwait(false);
            CloudService.OnMainThread(() =>
            {
                if (reply.ErrorCode > 0)
                {
                    onFailure(reply.ErrorCode, reply.FailureMessage);
                    return;
                }
                onSuccess(ToDto(reply.Body));
            });
        }

        public static async void SetUserSyncStatus(ServiceCredentials credentials, string deviceId, DateTime lastModifiedDateTimeUtc, Action<string> onResult)
        {
            var reply = await CloudService.Send(HttpMethod.Post, "/sync/status", new { DeviceId = deviceId, LastModifiedDateTime = lastModifiedDateTimeUtc }, credentials?.Token).ConfigureAwait(false);
            CloudService.OnMainThread(() => onResult(reply.ErrorCode > 0 ? reply.FailureMessage : reply.Body.ToString(Formatting.None)));
        }

        private static SyncStatusDto ToDto(JObject body)
        {
            var lastModified = (DateTime)body["lastModifiedDateTime"];
            return new SyncStatusDto
            {
                IdentityId = (string)body["identityId"],
                DeviceId = (string)body["deviceId"],
                LastModifiedDateTimeUTC = lastModified.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(lastModified, DateTimeKind.Utc) : lastModified.ToUniversalTime()
            };
        }
    }
}
