/*
 * Keeps the sync button's icon and status line in step with the sync thread's events. Init
 * subscribes once to the start, progress, success and error events. While a sync runs, the line
 * shows progress and the button is disabled. Success records the current UTC time as the last
 * user-visible sync. Failure shows that last time with the status code, plus a dialog when a
 * reason is given.
 */
using System;
using Assets.Scripts.Profile;
using Assets.Scripts.UI.Helpers;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Sync.SyncV4
{
    /// <summary>
    /// The sync button's icon and the line under it: the sync's progress while it runs, then the
    /// last successful sync (kept as Settings.UserVisibleLastTimeSynced), or the failure with its
    /// status, whose reason a dialog shows.
    /// </summary>
    public class SyncStatusViewController : MonoBehaviour
    {
        public Text LastTimeSyncText;
        public Button SyncButton;
        public VectorImage SyncIcon;

        /// <summary>
        /// Set from outside, so a change shows only on the next call to UpdateIconButtonStatus.
        /// </summary>
        public bool IsButtonEnabled;
        public bool IsWorkingOnline;

        /// <summary>
        /// True from the start event until success or error. Progress events that arrive outside
        /// this window leave the text alone.
        /// </summary>
        private bool _isSyncing;

        public void Init(SyncThreadController syncThreadController)
        {
            syncThreadController.OnSyncFlowStart += context =>
            {
                _isSyncing = true;
                SetLastTimeSyncText(SyncDisplayInformation.SYNCING_IN_PROGRESS_TEXT);
                UpdateIconButtonStatus();
            };
            syncThreadController.OnCloudAndDataServiceProgress += progressEvent =>
            {
                if (_isSyncing)
                {
                    SetLastTimeSyncText(SyncDisplayInformation.InterpretProgressTextToFlavourText(progressEvent));
                }
            };
            syncThreadController.OnSyncFlowSuccess += context =>
            {
                _isSyncing = false;
                // The time is stored in UTC and converted to local time only for display, as the
                // error branch does.
                Settings.UserVisibleLastTimeSynced = DateTime.UtcNow;
                SetLastTimeSyncText(ProfileUiHelper.FormattedSettingsUserVisibleLastTimeSynced);
                UpdateIconButtonStatus();
            };
            syncThreadController.OnSyncFlowError += context =>
            {
                _isSyncing = false;
                SetLastTimeSyncText(ProfileUiHelper.FormatSyncFailedString(Settings.UserVisibleLastTimeSynced.ToLocalTime(), context.SyncV3Result.StatusCode));
                UpdateIconButtonStatus();
                // A failure without a reason changes only the text line and opens no dialog.
                if (context.SyncV3Result.SyncFailReason != null)
                {
                    ProfileDialogues.DisplayCouldNotSyncDialogue(context.SyncV3Result.SyncFailReason);
                }
            };
        }

        public void SetLastTimeSyncText(string text)
        {
            LastTimeSyncText.text = text;
        }

        public void UpdateIconButtonStatus()
        {
            // Both the caller's flag and the absence of a running sync are needed, so the button
            // stays disabled during a sync even when enabled.
            SyncButton.interactable = IsButtonEnabled && !_isSyncing;
            SyncIcon.SetImage(MaterialIconHelper.GetIcon(IsWorkingOnline ? MaterialIconEnum.cloud : MaterialIconEnum.cloud_off));
        }
    }
}
