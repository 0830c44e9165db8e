/*
 * Drives the mobile panel for a logged-in user, adding sync controls to the go-online, log-out and
 * Advanced buttons. Initialize wires the fixed buttons, subscribes to the sync controller's
 * success and error events and builds the sync action. Open then binds the two sync buttons and
 * the Advanced button according to whether the profile works online. A sync run goes from a sync
 * button through _syncAction and OnSyncStart to the injected delegate, and it ends when the
 * controller raises its success or error event. Both a sync run and a go-online request disable
 * the go-online and log-out buttons until they finish.
 */
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync.SyncV4;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Mobile
{
    public class MobileLoggedInProfilePanelController : MonoBehaviour
    {
        private const string NO_INTERNET_STRING = "NO INTERNET";

        public Text UsernameText;
        public Button SyncButtonCloud;
        public Button SyncButtonText;
        public Button GoOnlineButton;
        public Button LogOutButton;
        public Button AdvancedButton;
        public CircularProgressIndicator ProgressIndicator;

        private System.Action<System.Action, System.Action<int, string>> _repairMissingMetadataAction;
        private System.Action<System.Action<ProfileModel>, System.Action<int, string>> _goOnlineAction;
        private System.Action _syncAction;
        /// <summary>
        /// Held so the success and error handlers can be subscribed. The same controller is also
        /// given to the status view.
        /// </summary>
        private SyncThreadController _syncThreadController;
        /// <summary>
        /// Assigned in the Inspector. It shows the sync status text and is given the button-enabled
        /// and online flags.
        /// </summary>
        [SerializeField] private SyncStatusViewController _syncStatusViewController;

        public void Initialize(
            System.Action onLogOutButtonClicked,
            System.Action<System.Action<ProfileModel>, System.Action<int, string>> goOnlineAction,
            System.Action performSyncAction,
            System.Action<System.Action, System.Action<int, string>> repairMissingMetadataAction,
            SyncThreadController syncThreadController)
        {
            GoOnlineButton.onClick.AddListener(() =>
            {
                SetLoadingState(true);
                goOnlineAction.Invoke(
                    (profileModel) => { SetLoadingState(false); },
                    (errorCode, errorMessage) => { SetLoadingState(false); });
            });

            LogOutButton.onClick.AddListener(() => { onLogOutButtonClicked(); });

            _syncThreadController = syncThreadController;
            _syncThreadController.OnSyncFlowSuccess += OnSyncSuccess;
            _syncThreadController.OnSyncFlowError += OnSyncFail;

            _syncStatusViewController.Init(_syncThreadController);

            // Wraps the injected delegate so each sync first sets the status text to
            // "Initializing...". OnSyncStart then sets it to "Syncing..." and disables the buttons
            // before the delegate runs.
            _syncAction = () =>
            {
                _syncStatusViewController.SetLastTimeSyncText("Initializing...");
                OnSyncStart(performSyncAction);
            };

            _repairMissingMetadataAction = repairMissingMetadataAction;
            _goOnlineAction = goOnlineAction;

            // Both flags are set to true here without looking at any profile. Open decides what
            // the sync buttons actually do.
            _syncStatusViewController.IsButtonEnabled = true;
            _syncStatusViewController.IsWorkingOnline = true;

            SetSyncLoadingState(false);
            SetLoadingState(false);
        }

        /// <summary>
        /// Buttons are disabled before the delegate runs and are enabled again only by
        /// OnSyncSuccess or OnSyncFail. A sync that raises neither event leaves them disabled.
        /// </summary>
        private void OnSyncStart(System.Action performSyncAction)
        {
            SetSyncLoadingState(true);
            _syncStatusViewController.SetLastTimeSyncText("Syncing...");
            performSyncAction();
        }

        private void OnSyncSuccess(SyncProcessContext context)
        {
            SetSyncLoadingState(false);
        }

        private void OnSyncFail(SyncProcessContext context)
        {
            SetSyncLoadingState(false);
        }

        private void SetInteractable(bool isInteractable)
        {
            GoOnlineButton.interactable = isInteractable;
            LogOutButton.interactable = isInteractable;
        }

        /// <summary>
        /// Unlike SetLoadingState, this leaves the progress indicator alone. During a sync the
        /// buttons are disabled while the status view carries the progress text.
        /// </summary>
        private void SetSyncLoadingState(bool isLoading)
        {
            SetInteractable(!isLoading);
        }

        private void SetLoadingState(bool isLoading)
        {
            SetInteractable(!isLoading);
            ProgressIndicator.gameObject.SetActive(isLoading);
        }

        public void Open(ProfileModel profileModel)
        {
            gameObject.SetActive(true);

            UsernameText.text = profileModel.Username;
            // The status line is reset to the stored last-sync text each time the panel opens,
            // replacing any earlier in-progress text.
            _syncStatusViewController.SetLastTimeSyncText(ProfileUiHelper.FormattedSettingsUserVisibleLastTimeSynced);

            GoOnlineButton.gameObject.SetActive(!profileModel.IsWorkingOnline);
            // All three rebindable buttons are cleared first so repeated Open calls don't stack
            // listeners. When the profile is offline, every one of them leads to the
            // suggest-go-online dialog instead of syncing.
            AdvancedButton.onClick.RemoveAllListeners();
            SyncButtonCloud.onClick.RemoveAllListeners();
            SyncButtonText.onClick.RemoveAllListeners();

            if (profileModel.IsWorkingOnline)
            {
                AdvancedButton.onClick.AddListener(() => ProfileDialogMessages.ShowRepairMetadataDialog(_repairMissingMetadataAction));
                SyncButtonCloud.onClick.AddListener(() => _syncAction());
                SyncButtonText.onClick.AddListener(() => _syncAction());
            }
            else
            {
                AdvancedButton.onClick.AddListener(() => ProfileDialogMessages.ShowSuggestGoOnlineDialog(_goOnlineAction));
                SyncButtonCloud.onClick.AddListener(() => ProfileDialogMessages.ShowSuggestGoOnlineDialog(_goOnlineAction));
                SyncButtonText.onClick.AddListener(() => ProfileDialogMessages.ShowSuggestGoOnlineDialog(_goOnlineAction));
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
