/*
 * Drives automatic syncing for the current profile. It counts local cache changes, schedules a
 * sync after a delay, polls the server's sync status on a timer, and listens on an AppSync socket
 * for change notices from other devices. These paths end in TriggerAutoSyncTimer or the timer
 * callback, which asks SyncController to sync the last active user. SyncThreadController events
 * close the loop: a sync start stops both timers and parks the pending-change count, an error puts
 * it back, and a success restarts polling and publishes the new modified time. Quit prompts can
 * hold their continuation until a sync succeeds.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using Assets.Scripts;
using Assets.Scripts.Cloud.CloudServiceSync;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts.UI.GUI.LanguageSource;
using Assets.Scripts.Utility;
using Assets.Scripts.Utility.Time;
using MaterialUI;
using Newtonsoft.Json.Linq;
using Sre.AppSyncLite;
using UnityEngine;
using Utils = Sre.AppSyncLite.Utils;

namespace Assets.Scripts.Sync
{
    public class AutoSyncWatchDog
    {
        private readonly SyncController _syncController;
        private readonly UserProfiles _userProfiles;
        private readonly AutoSyncTimer _autoSyncTimer;
        private readonly AutoSyncPollTimer _autoSyncPollTimer;
        private readonly ProfileController _profileController;
        private readonly SyncThreadController _syncThreadController;
        private readonly SyncStatusObserver _syncStatusObserver;
        /// <summary>
        /// Delay given to the timer for the first sync after an online login, or after the user
        /// answers the guest-merge question with true.
        /// </summary>
        private readonly float _syncStartDelayOnLogin;

        /// <summary>
        /// Set only by the profile switch handler and null until the first switch; the cache and
        /// poll handlers check for null.
        /// </summary>
        private ProfileModel _currentProfileModel;
        /// <summary>
        /// Pending-change count captured when a sync starts and added back if that sync fails.
        /// </summary>
        private int _syncChangeCountAtStart;
        private AutoAppSync _autoAppSync;

        /// <summary>
        /// Subscribes to profile, sync-flow, settings and cache events and opens the AppSync
        /// client. The poll interval is read from settings only here, while the local change delay
        /// is read again on each trigger.
        /// </summary>
        public AutoSyncWatchDog(ProfileController profileController, SyncController syncController, SyncThreadController syncThreadController, UserProfiles userProfiles, ILocalCache localCache, float syncStartDelayOnLogin = 3000f)
        {
            _syncController = syncController;
            _userProfiles = userProfiles;
            _syncStartDelayOnLogin = syncStartDelayOnLogin;
            _profileController = profileController;

            _syncThreadController = syncThreadController;
            localCache.Invalidated += OnInvalidatedDiveList;

            profileController.OnProfileLoggedInOnline += ProfileLoggedInOnline;
            profileController.OnLoginOnlineFail += OnLoginOnlineFail;
            ProfileController.OnProfileSwitch += ProfileControllerOnOnProfileSwitch;

            syncThreadController.OnSyncFlowStart += OnSyncFlowStart;
            syncThreadController.OnSyncFlowSuccess += OnSyncFlowSuccessUpdate;
            syncThreadController.OnSyncFlowError += OnSyncFlowError;
            // The timer is built with the local change delay, the one TriggerAutoSyncTimer also
            // restarts it with; a start without a delay reuses it.
            _autoSyncTimer = new AutoSyncTimer(AutoSyncTimeElapsedCallback, //On timer elapsed, go do my thing 
                SettingsSelectionDisplayInformation.AutoSyncLocalChangeDelayData.TimeMsFromIndex(Settings.AutoSyncLocalChangeDelayIndex));
            _autoSyncPollTimer = new AutoSyncPollTimer(SettingsSelectionDisplayInformation.AutoSyncPollFrequencyData.TimeMsFromIndex(Settings.AutoSyncPollFrequencyIndex), PollTimerElapsedCallback);

            Settings.SettingsChanged += OnSettingChange;

            _autoAppSync = new AutoAppSync();
            _autoAppSync.InitAppSync(); //setting proper URL and header
            _autoAppSync.Subscriber.onData += OnAutoAppSyncData;
            _autoAppSync.Subscriber.onConnectionAcknowledge += OnAutoAppSyncConnectionAcknowledge;
            _syncStatusObserver = new SyncStatusObserver(syncThreadController, _autoAppSync.Subscriber);

            SetupQuitAndLogoutResponseAndDisplay();
        }

        /// <summary>
        /// Wires the quit-with-pending-changes flow. When the user picks sync-and-continue, the
        /// continuation is parked in _promptSyncContinueAction, a wait alert is shown and a sync
        /// starts at once. A successful sync runs the continuation; a sync error drops it.
        /// </summary>
        private void SetupQuitAndLogoutResponseAndDisplay()
        {
            Application.wantsToQuit += ApplicationOnWantsToQuit;
            ProfileDialogues.displayProceedWithPendingChangeShown += () =>
            {
                // Keeps a timed sync from starting while the pending-change prompt is open.
                _autoSyncTimer.Enabled = false;
            };

            // Shared by the closures below; they hold the continuation and the wait alert of the
            // latest sync-and-continue choice.
            Action doMeOnContinueHackAction = () => { };
            DialogAlert alert = null;
            _syncThreadController.OnSyncFlowError += (ctx) =>
            {
                // Acts only while a continuation is pending. It is cleared without running, so the
                // quit does not go ahead after a failed sync.
                if (_promptSyncContinueAction == null) return;
                _promptSyncContinueAction = null;
                alert.Hide();
            };

            ProfileDialogues.displayQuitWithPendingChangeClosed += (syncAndContinue, actionToContinueNoMatterWhat) =>
            {
                // Declining the sync runs the continuation straight away.
                if (!syncAndContinue)
                {
                    actionToContinueNoMatterWhat.Invoke();
                    return;
                }
                doMeOnContinueHackAction = actionToContinueNoMatterWhat;
                alert = ProfileDialogues.DisplayWaitWhileSyncing();
                _promptSyncContinueAction = () =>
                {
                    doMeOnContinueHackAction?.Invoke();
                    if (alert != null) alert.Hide();
                    _promptSyncContinueAction = null;
                };
                // Skips the delay timer and queues the sync at once.
                AutoSyncTimeElapsedCallback();
            };
        }

        /// <summary>
        /// Once set it stays set and later quit requests pass through. It is set before the prompt
        /// is shown, so a second quit request made while the prompt is open also goes through.
        /// </summary>
        private bool _userHasConfirmedQuit = false;
        /// <summary>
        /// Non-null only while a sync-and-continue choice waits for its sync; it is cleared when it
        /// runs or when the sync errors.
        /// </summary>
        private Action _promptSyncContinueAction = null;

        /// <summary>
        /// Returning false cancels the quit. The quit is held only when auto sync is on, the
        /// current user has pending changes and the prompt has not been shown yet. The prompt's
        /// exit button calls Application.Quit, which comes back here and now returns true.
        /// </summary>
        private bool ApplicationOnWantsToQuit()
        {
            var pendingChangeCount = UserSyncPersistentState.GetSyncChangeCount(_currentProfileModel.Username);
            bool quit = 
                !Settings.IsAutoSyncEnabled || 
                pendingChangeCount <= 0 || 
                _userHasConfirmedQuit;
            if (quit)
                return true;

            _userHasConfirmedQuit = true;
            ProfileDialogues.DisplayProceedWithPendingChange(
                LanguageSourceCommon.PromptQuitBody,
                LanguageSourceCommon.Exit,
                () => {
                    _userHasConfirmedQuit = true;
                    Application.Quit();
                });

            return false;
        }

        /// <summary>
        /// Last auto-sync enabled value acted on, so OnSettingChange reacts only when that one
        /// setting flips. ProfileLoggedInOnline resets it at login.
        /// </summary>
        private bool lastObservedAutoSyncEnabledValue = false;
        /// <summary>
        /// True from a profile switch that suggests a guest import until the user's merge answer or
        /// the next online login. While it is set, login does not start syncing.
        /// </summary>
        private bool _isInImportFromGuestState;

        private void OnSettingChange()
        {
            if (lastObservedAutoSyncEnabledValue == Settings.IsAutoSyncEnabled)
                return;

            if (!Settings.IsAutoSyncEnabled)
            {
                _autoSyncPollTimer.Stop();
                _autoSyncTimer.Stop();
                _autoAppSync.AppSyncUnsubscribe();
            }
            else
            {
                // A guest returns before the observed value is stored, so the next settings change
                // runs the enable path again.
                if (_currentProfileModel.IsGuest)
                    return;                
                _autoSyncPollTimer.Start();
                if (UserSyncPersistentState.GetSyncChangeCount(_currentProfileModel.Username) > 0)
                    TriggerAutoSyncTimer();
                // A socket that is not open gets a handshake, and the acknowledgement then
                // subscribes; an open socket only needs the subscription.
                if (_autoAppSync.Subscriber.SocketState != WebSocketState.Open)
                {
                    _autoAppSync.AppSyncStartHandShake(_currentProfileModel.Credentials);
                }
                else if (_autoAppSync.IsSubscribed == false)
                {
                    _autoAppSync.AppSyncSubscribe(_currentProfileModel.Credentials);
                }
            }

            lastObservedAutoSyncEnabledValue = Settings.IsAutoSyncEnabled;
        }

        /// <summary>
        /// Turns a local cache change into one more pending change and a scheduled sync. Changes
        /// from remote sources, whole-cache invalidations and an empty Id list are not counted; a
        /// null Id list is counted.
        /// </summary>
        private void OnInvalidatedDiveList(object sender, InvalidateEvent<long> invalidateEvent)
        {
            if (_currentProfileModel == null ||
                _currentProfileModel.IsGuest || 
                invalidateEvent.ChangeSource == InvalidateEvent<long>.ChangeSources.Remote)
                return;
            if (invalidateEvent.InvalidateAll)
                return;
            if (invalidateEvent.Ids != null && !invalidateEvent.Ids.Any())
                return;
            UserSyncPersistentState.IncrementSyncChangeCount(_currentProfileModel.Username);
            TriggerAutoSyncTimer();
        }

        private void OnSyncFlowStart(SyncProcessContext context)
        {
            // Both timers stop so neither can schedule another sync while this one runs.
            _autoSyncPollTimer.Stop();
            _autoSyncTimer.Stop();
            // The count is cleared when a sync starts, so edits made during the sync count toward
            // the next one. A failed sync puts the cleared count back.
            _syncChangeCountAtStart = UserSyncPersistentState.GetSyncChangeCount(_currentProfileModel.Username);
            UserSyncPersistentState.SetSyncChangeCount(_currentProfileModel.Username, 0);
        }

        private void OnSyncFlowError(SyncProcessContext context)
        {
            // Adds the parked count to edits made during the sync. For example, 3 pending at start
            // and 2 edits during a failed sync leave 5.
            UserSyncPersistentState.SetSyncChangeCount(_currentProfileModel.Username,
                UserSyncPersistentState.GetSyncChangeCount(_currentProfileModel.Username) + _syncChangeCountAtStart);
        }

        /// <summary>
        /// One-shot handler for the guest-merge answer. It clears the import state, starts the
        /// login-delay sync when state is true, and unsubscribes itself.
        /// </summary>
        private void OnProfileControllerSetUserDeclinedGuestMerge(bool state)
        {
            _isInImportFromGuestState = false;
            if (state)
                _autoSyncTimer.StartAutoSyncTimer(_syncStartDelayOnLogin);
            ProfileDialogMessages.OnSetUserDeclinedGuestMerge -= OnProfileControllerSetUserDeclinedGuestMerge;
        }

        /// <summary>
        /// Switches the watched profile and enables the timer only for a profile working online. A
        /// suggested guest import for an online non-guest user defers the first sync to the merge
        /// answer. The previous AppSync subscription is always dropped; for a guest, both timers,
        /// the first active sync and the socket are also stopped.
        /// </summary>
        private void ProfileControllerOnOnProfileSwitch(object sender, ProfileController.ProfileSwitchEvent profileSwitchEvent)
        {
            _currentProfileModel = profileSwitchEvent.NewProfileModel;
            _autoSyncTimer.Enabled = profileSwitchEvent.NewProfileModel.IsWorkingOnline;
            if (profileSwitchEvent.SuggestImportFromGuest && !_currentProfileModel.IsGuest && _currentProfileModel.IsWorkingOnline)
            {
                _isInImportFromGuestState = true;
                ProfileDialogMessages.OnSetUserDeclinedGuestMerge += OnProfileControllerSetUserDeclinedGuestMerge;
            }

            _autoAppSync.AppSyncUnsubscribe();
            if (_currentProfileModel.IsGuest)
            {
                _autoSyncTimer.Stop();
                _syncController.Stop(0);
                _autoSyncPollTimer.Stop();
                _autoAppSync.AppSyncCloseConnection();
                LogManager.Trace("AutoSynWatchDog.ProfileControllerOnOnProfileSwitch: Guest Stop");
            }
        }

        private void OnLoginOnlineFail()
        {
            _autoSyncTimer.Enabled = false;
        }

        /// <summary>
        /// Runs after the profile switch, so the handshake uses the credentials of
        /// _currentProfileModel. Storing the enabled value here makes OnSettingChange compare
        /// against the state at login. A pending guest import skips the start, and the flag is then
        /// cleared.
        /// </summary>
        private async void ProfileLoggedInOnline(ProfileModel profile)
        {
            // Give chance for other ProfileLoggedInOnline() to run.
            await new WaitForEndOfFrame();
            _autoSyncTimer.Enabled = profile.IsWorkingOnline;
            lastObservedAutoSyncEnabledValue = Settings.IsAutoSyncEnabled;
            if (!_isInImportFromGuestState && Settings.IsAutoSyncEnabled)
            {
                _autoSyncTimer.StartAutoSyncTimer(_syncStartDelayOnLogin);
                _autoAppSync.AppSyncStartHandShake(_currentProfileModel.Credentials);
            }
            _isInImportFromGuestState = false;
            LogManager.Trace($"AutoSyncWatchDog.ProfileLoggedInOnline: profile.UserName[{profile.Username}], WorkOnline[{profile.IsWorkingOnline}]");
        }

        /// <summary>
        /// Queues the sync on EventProcessor for the last active user, not for
        /// _currentProfileModel. If that user already has an active sync, the timer is restarted
        /// instead, because SyncController.Sync would refuse a second run and return null.
        /// </summary>
        private void AutoSyncTimeElapsedCallback()
        {
            EventProcessor.instance.QueueEvent(() => 
            {
                LogManager.Trace("AutoSynWatchDog.AutoSyncTimeElapsedCallback");
                ProfileModel profile = _userProfiles.GetLastActiveUser();
                if (_syncController.GetUserContext(profile.Username) != null)
                {
                    //just in case
                    _autoSyncTimer.StartAutoSyncTimer();
                    return;
                }
                _syncController.Sync(profile.Username, profile.Credentials);
            });
        }

        /// <summary>
        /// Schedules a sync after the local change delay, read from settings on each call so a
        /// changed setting applies at once. Polling stops because a sync is already due, and a
        /// successful sync restarts it.
        /// </summary>
        public void TriggerAutoSyncTimer()
        {
            if (!Settings.IsAutoSyncEnabled)
                return;
            LogManager.Trace("AutoSyncWatchDog.TriggerAutoSync");
            int delay = SettingsSelectionDisplayInformation.AutoSyncLocalChangeDelayData.TimeMsFromIndex(Settings.AutoSyncLocalChangeDelayIndex);
            _autoSyncTimer.StartAutoSyncTimer(delay);
            _autoSyncPollTimer.Stop();
        }

        private void OnSyncFlowSuccessUpdate(SyncProcessContext context)
        {
            // Polling resumes after every successful sync.
            _autoSyncPollTimer.Start();
            var syncLastModifiedTime = context.GetLatestModifiedDateTime();
            // A context with no modified time does not update the stored time, but still runs the
            // pending continue action.
            if (syncLastModifiedTime <= DateTime.MinValue.ToUniversalTime())
            {
                _promptSyncContinueAction?.Invoke();
                return;
            }
            // Stored before the continuation runs; OnAutoAppSyncData and OnSyncStatusReceived
            // compare incoming times against it. It is then sent through AppSync with this
            // device's id, and notices that carry this device's id are ignored in
            // OnAutoAppSyncData.
            _currentProfileModel.SyncLastKnownModifiedDateTimeAssumeUtc = syncLastModifiedTime;
            _promptSyncContinueAction?.Invoke();
            _autoAppSync.AppSyncLastTimeUpdate(_currentProfileModel.IdentityId, _currentProfileModel.DeviceId, _currentProfileModel.Credentials, syncLastModifiedTime, (resultJson) =>
            {
            });
        }

        #region Auto App Sync

        /// <summary>
        /// Poll tick; the timer result and the exception are not used. A missing, guest or offline
        /// profile skips the request. Otherwise the server's reply lands in OnSyncStatusReceived or
        /// OnSyncStatusFailed, which restart polling unless a sync is scheduled.
        /// </summary>
        private void PollTimerElapsedCallback(PendingTaskTimer.TimerResult result, Exception e)
        {
            EventProcessor.instance.QueueEvent(() =>
            {
                if (_currentProfileModel == null || _currentProfileModel.IsGuest || !_currentProfileModel.IsWorkingOnline)
                    return;
                SyncStatusService.GetUserSyncStatus(_currentProfileModel.Credentials, OnSyncStatusReceived, OnSyncStatusFailed);
            });
        }

        /// <summary>
        /// Handles a pushed sync-status notice. It reads DeviceId and
        /// payload.data.onUpdateUserSyncStatus.LastModifiedDateTime from the JSON, then drops a
        /// notice from this device, an unparsable time, or a time not later than the stored one.
        /// For example, with 10:00Z stored, a notice at 10:05Z schedules a sync and one at 09:59Z
        /// is ignored.
        /// </summary>
        private void OnAutoAppSyncData(string json)
        {            
            EventProcessor.instance.QueueEvent(() =>
            {
                string deviceId = Utils.GetValueFromJson(json, "DeviceId");

                string newModifiedDateTimeString = (string)JObject.Parse(json)["payload"]["data"]["onUpdateUserSyncStatus"]["LastModifiedDateTime"];

                if (deviceId.Equals(_currentProfileModel.DeviceId))
                {
                    LogManager.Trace("AutoSyncWatchDog.OnAutoAppSyncData: Update came from the same device. Ignore");
                    return;
                }
                
                DateTime newModifiedDateTime;
                // Times without an offset are read as UTC.
                if (!DateTime.TryParse(newModifiedDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out newModifiedDateTime))
                {
                    LogManager.Trace($"AutoSyncWatchDog.OnAutoAppSyncData: Unable to Part date Time [{newModifiedDateTimeString}]",LogManager.LOGLEVEL.ERROR);
                    return;
                }
                if (newModifiedDateTime.ToUniversalTime() <= _currentProfileModel.SyncLastKnownModifiedDateTimeAssumeUtc)
                {
                    LogManager.Trace($"AutoSyncWatchDog.OnAutoAppSyncData: the change DateTime[{newModifiedDateTime}] is less than [{_currentProfileModel.SyncLastKnownModifiedDateTimeAssumeUtc}]");
                    return;
                }

                // The stored profile time is not changed here; it moves forward when the sync
                // succeeds.
                _syncStatusObserver.UpdateLastKnownServerTime(newModifiedDateTime.ToUniversalTime());
                TriggerAutoSyncTimer();
            });
        }

        /// <summary>
        /// The server has acknowledged the handshake, so the subscription can now be made; the code
        /// that starts a handshake relies on this step to subscribe.
        /// </summary>
        private void OnAutoAppSyncConnectionAcknowledge(string json)
        {
            EventProcessor.instance.QueueEvent(()=>
            {
                LogManager.Trace("AutoSyncWatchDog.OnAutoAppSyncConnectionAcknowledge");
                _autoAppSync.AppSyncSubscribe(_currentProfileModel.Credentials);
            });
        }
        public void Dispose()
        {
            _autoAppSync.Dispose();
        }
        #endregion

		/// <summary>
		/// When the app regains focus, an online non-guest profile reconnects the socket unless it
		/// is already open or connecting, which avoids a second handshake.
		/// </summary>
		public void HasFocus(bool hasFocus)
		{
            if (!hasFocus)
                return;    

            if (_currentProfileModel.IsGuest)
                return;
            if (!_currentProfileModel.IsWorkingOnline)
                return;
            if (_autoAppSync.Subscriber.SocketState == WebSocketState.Open || _autoAppSync.Subscriber.SocketState == WebSocketState.Connecting)
                return;
            _autoAppSync.AppSyncStartHandShake(_currentProfileModel.Credentials);
		}

		/// <summary>
		/// If the server time is later than the stored time, a sync is scheduled; otherwise polling
		/// resumes. The stored time then becomes the later of the two: with local 10:00 and server
		/// 10:05, 10:05 is stored while the sync is pending.
		/// </summary>
		void OnSyncStatusReceived(SyncStatusDto syncStatus)
		{
			var serverModified = syncStatus.LastModifiedDateTimeUTC;
			var localModified = _currentProfileModel.SyncLastKnownModifiedDateTimeAssumeUtc;
				if (serverModified > localModified)
				{
                    TriggerAutoSyncTimer();
				}
                else{
                    _autoSyncPollTimer.Start();
                }

				var maxModified = DateTimeUtility.Max(localModified, serverModified);
				_currentProfileModel.SyncLastKnownModifiedDateTimeAssumeUtc = maxModified;
		}

		void OnSyncStatusFailed(int code, string msg)
		{
            // Any failure code resumes polling.
            _autoSyncPollTimer.Start();
		}
	}
}
