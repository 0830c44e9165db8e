/*
 * Turns sync status events into toast messages. Init subscribes SyncStatusChange to the static
 * SyncStatusObserver event, and OnDestroy removes it. Events for syncing, local pending changes or
 * remote pending changes show the matching LanguageSourceCommon text on the assigned ToastStatus.
 * The other known statuses show nothing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.GUI.CommonWidgets;
using Assets.Scripts.UI.GUI.Dives;
using Assets.Scripts.UI.GUI.LanguageSource;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI
{
    public class ToastStatusController : MonoBehaviour
    {
        [SerializeField] 
        private ToastStatus _toastStatus;

        private List<ToastStatus> _toastObjects;

        /// <summary>
        /// The passed controller is not used; this only subscribes to the static status event, and
        /// calling it twice still leaves a single subscription.
        /// </summary>
        public void Init(SyncThreadController syncThreadController)
        {
            SyncStatusObserver.syncStatusChange -= SyncStatusChange;
            SyncStatusObserver.syncStatusChange += SyncStatusChange;
        }

        private void OnDestroy()
        {
            SyncStatusObserver.syncStatusChange -= SyncStatusChange;
        }

        /// <summary>
        /// Any status outside the listed cases throws ArgumentOutOfRangeException from inside the
        /// event handler, so a new enum member needs its own case here.
        /// </summary>
        private void SyncStatusChange(SyncStatusObserver.SyncStatus status)
        {
            var toast = "";
            switch (status)
            {
                case SyncStatusObserver.SyncStatus.Syncing:
                    toast = LanguageSourceCommon.SyncStatusSyncing;
                    break;
                case SyncStatusObserver.SyncStatus.LocalPendingChanges:
                    toast = LanguageSourceCommon.SyncStatusLocalPending;
                    break;
                case SyncStatusObserver.SyncStatus.RemotePendingChanges:
                    toast = LanguageSourceCommon.SyncStatusRemotePending;
                    break;

                case SyncStatusObserver.SyncStatus.None:
                case SyncStatusObserver.SyncStatus.IsGuest:
                case SyncStatusObserver.SyncStatus.LoggedInOffline:
                case SyncStatusObserver.SyncStatus.LoggedInOnline:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }

            // Statuses that fell through with an empty string end here without touching the toast.
            if (string.IsNullOrEmpty(toast))
                return;

            // A duration above 0 is what makes Show animate; if a toast is already animating, only
            // its text changes.
            _toastStatus.Show(text: toast, duration: 2.0f);
        }

        public void Show(string text, string tag)
        {
            
        }

        public void Hide(string tag)
        {
            
        }

    }
}
