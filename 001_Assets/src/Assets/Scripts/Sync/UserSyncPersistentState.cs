using System;
using Assets.Scripts.Sync.SyncV4;
using UnityEngine;

namespace Assets.Scripts.Sync
{
    /// <summary>
    /// Per-user sync state that outlives the app: how many local changes wait for a sync
    /// (SYNC_CHANGE_COUNT_&lt;user&gt;), and whether a sync started and never finished
    /// (SYNC_IN_PROGRESS_&lt;user&gt;, 1 from a sync's start until it succeeds), which the profile
    /// switch reports.
    /// </summary>
    public static class UserSyncPersistentState
    {
        public const string PLAYERPREFS_SYNC_CHANGE_COUNT_PREFIX = "SYNC_CHANGE_COUNT_";
        public const string PLAYERPREFS_SYNC_IN_PROGRESS_PREFIX = "SYNC_IN_PROGRESS_";

        /// <summary>
        /// Raised with the user and the new count whenever the count changes.
        /// </summary>
        public static event Action<string, int> SyncChangeCountChanged;

        private static SyncThreadController _syncThreadController;

        public static void Init(SyncThreadController syncThreadController)
        {
            if (_syncThreadController != null)
            {
                _syncThreadController.OnSyncFlowStart -= OnSyncFlowStart;
                _syncThreadController.OnSyncFlowSuccess -= OnSyncFlowSuccess;
            }
            _syncThreadController = syncThreadController;
            _syncThreadController.OnSyncFlowStart += OnSyncFlowStart;
            _syncThreadController.OnSyncFlowSuccess += OnSyncFlowSuccess;
        }

        private static void OnSyncFlowStart(SyncProcessContext context)
        {
            PlayerPrefs.SetInt(PLAYERPREFS_SYNC_IN_PROGRESS_PREFIX + context.UserName, 1);
        }

        private static void OnSyncFlowSuccess(SyncProcessContext context)
        {
            PlayerPrefs.SetInt(PLAYERPREFS_SYNC_IN_PROGRESS_PREFIX + context.UserName, 0);
        }

        public static int GetSyncChangeCount(string userName)
        {
            return PlayerPrefs.GetInt(PLAYERPREFS_SYNC_CHANGE_COUNT_PREFIX + userName, 0);
        }

        public static void SetSyncChangeCount(string userName, int count)
        {
            PlayerPrefs.SetInt(PLAYERPREFS_SYNC_CHANGE_COUNT_PREFIX + userName, count);
            SyncChangeCountChanged?.Invoke(userName, count);
        }

        public static void IncrementSyncChangeCount(string userName)
        {
            SetSyncChangeCount(userName, GetSyncChangeCount(userName) + 1);
        }
    }
}
