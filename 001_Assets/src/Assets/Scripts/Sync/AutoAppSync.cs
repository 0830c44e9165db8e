using System;
using Assets.Scripts.Cloud;
using Assets.Scripts.Cloud.CloudServiceSync;
using Newtonsoft.Json.Linq;
using Sre.AppSyncLite;

namespace Assets.Scripts.Sync
{
    /// <summary>
    /// The push channel of the cloud (the /push WebSocket of the server CloudService.ServerAddress
    /// names): a handshake opens it, a subscription with the user's token asks for their
    /// onUpdateUserSyncStatus messages, and AppSyncLastTimeUpdate announces this device's sync to
    /// the user's other devices. Subscriber raises what arrives, on a worker thread.
    /// </summary>
    public class AutoAppSync : IDisposable
    {
        public const string SUBSCRIPTION_ID = "onUpdateUserSyncStatus";

        public AppSyncSubscriber Subscriber { get; private set; }
        public bool IsSubscribed { get; private set; }

        private Uri _pushUri;

        public void InitAppSync()
        {
            Subscriber = new AppSyncSubscriber();
            Subscriber.onClosed += reason => IsSubscribed = false;
        }

        public void AppSyncStartHandShake(ServiceCredentials credentials)
        {
            var address = CloudService.ServerAddress;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }
            var builder = new UriBuilder(address.TrimEnd('/') + "/push");
            builder.Scheme = builder.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            _pushUri = builder.Uri;
            IsSubscribed = false;
            Subscriber.Connect(_pushUri);
        }

        public void AppSyncSubscribe(ServiceCredentials credentials)
        {
            if (credentials?.Token == null)
            {
                return;
            }
            IsSubscribed = true;
            Subscriber.Subscribe(SUBSCRIPTION_ID, new JObject { ["token"] = credentials.Token, ["identityId"] = credentials.IdentityId });
        }

        public void AppSyncUnsubscribe()
        {
            if (!IsSubscribed)
            {
                return;
            }
            IsSubscribed = false;
            Subscriber.Unsubscribe(SUBSCRIPTION_ID);
        }

        public void AppSyncCloseConnection()
        {
            IsSubscribed = false;
            Subscriber.Close();
        }

        /// <summary>
        /// Tells the cloud this device synced changes up to lastModifiedDateTime; onResult gets the
        /// cloud's answer or the failure.
        /// </summary>
        public void AppSyncLastTimeUpdate(string identityId, string deviceId, ServiceCredentials credentials, DateTime lastModifiedDateTime, Action<string> onResult)
        {
            SyncStatusService.SetUserSyncStatus(credentials, deviceId, lastModifiedDateTime, onResult);
        }

        public void Dispose()
        {
            AppSyncCloseConnection();
        }
    }
}
