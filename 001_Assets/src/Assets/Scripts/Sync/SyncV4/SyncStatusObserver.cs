/*
 * Tracks one sync status for display and publishes each change through the static syncStatusChange
 * event. Sync start, end and failure, a growing local change count for the current profile, a
 * profile switch and cloud announcements all set it; after a sync ends or the profile switches,
 * RaiseSignedInState derives it from the profile, the persisted change count and the announced
 * server time.
 */
using System;
using Assets.Scripts.Profile;
using Sre.AppSyncLite;

namespace Assets.Scripts.Sync.SyncV4
{
    /// <summary>
    /// Sums up the sync state for the status display: raises syncStatusChange when a sync
    /// starts, when local changes wait, when the cloud announced newer data, and for the signed-in
    /// state after a profile switch or a finished sync.
    /// </summary>
    public class SyncStatusObserver
    {
        public enum SyncStatus
        {
            None,
            IsGuest,
            LoggedInOffline,
            LoggedInOnline,
            Syncing,
            LocalPendingChanges,
            RemotePendingChanges
        }

        public static event Action<SyncStatus> syncStatusChange;

        private readonly AppSyncSubscriber _subscriber;
        private ProfileModel _profile;
        /// <summary>
        /// DateTime.MinValue means the cloud has announced nothing this device lacks.
        /// </summary>
        private DateTime _lastKnownServerTime = DateTime.MinValue;

        public SyncStatus Status { get; private set; } = SyncStatus.None;

        public SyncStatusObserver(SyncThreadController syncThreadController, AppSyncSubscriber subscriber)
        {
            _subscriber = subscriber;
            syncThreadController.OnSyncFlowStart += context => Raise(SyncStatus.Syncing);
            syncThreadController.OnSyncFlowSuccess += context =>
            {
                // The announcement is cleared only if this run changed a record at least as new:
                // announced 10:05 with latest change 10:05 clears it, latest 10:00 keeps it.
                if (context.GetLatestModifiedDateTime() >= _lastKnownServerTime)
                {
                    _lastKnownServerTime = DateTime.MinValue;
                }
                RaiseSignedInState();
            };
            // A failed run keeps the announced time, so a waiting remote change is shown again.
            syncThreadController.OnSyncFlowError += context => RaiseSignedInState();
            UserSyncPersistentState.SyncChangeCountChanged += (userName, count) =>
            {
                // A count dropping to zero raises nothing here; the status settles at the next
                // sync end or profile switch.
                if (count > 0 && _profile != null && _profile.Username == userName)
                {
                    Raise(SyncStatus.LocalPendingChanges);
                }
            };
            ProfileController.OnProfileSwitch += (sender, profileSwitchEvent) =>
            {
                _profile = profileSwitchEvent.NewProfileModel;
                _lastKnownServerTime = DateTime.MinValue;
                RaiseSignedInState();
            };
        }

        /// <summary>
        /// The cloud holds changes up to this time that this device has not synced yet.
        /// </summary>
        public void UpdateLastKnownServerTime(DateTime serverTimeUtc)
        {
            _lastKnownServerTime = serverTimeUtc;
            Raise(SyncStatus.RemotePendingChanges);
        }

        /// <summary>
        /// Checks run in order, so local pending changes outrank remote ones, and guest or offline
        /// profiles hide both.
        /// </summary>
        private void RaiseSignedInState()
        {
            if (_profile == null)
            {
                Raise(SyncStatus.None);
            }
            else if (_profile.IsGuest)
            {
                Raise(SyncStatus.IsGuest);
            }
            else if (!_profile.IsWorkingOnline)
            {
                Raise(SyncStatus.LoggedInOffline);
            }
            else if (UserSyncPersistentState.GetSyncChangeCount(_profile.Username) > 0)
            {
                Raise(SyncStatus.LocalPendingChanges);
            }
            else if (_lastKnownServerTime > DateTime.MinValue)
            {
                Raise(SyncStatus.RemotePendingChanges);
            }
            else
            {
                Raise(SyncStatus.LoggedInOnline);
            }
        }

        private void Raise(SyncStatus status)
        {
            Status = status;
            syncStatusChange?.Invoke(status);
        }
    }
}
