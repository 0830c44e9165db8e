/*
 * Static helpers that show MaterialUI alerts for profile and sync flows, plus fixed English
 * strings shared with ProfileController. The pending-change prompt keeps a static open flag so
 * only one copy shows at a time, and reports how it closed through static callbacks. The syncing
 * alert is returned to its caller.
 */
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Persistence;
using Assets.Scripts.UI.GUI.LanguageSource;
using MaterialUI;
using System;
using UnityEngine;

namespace Assets.Scripts.Profile
{ 
    public class ProfileDialogues
    {
        // Alert Strings
        public const string OK_STRING = "OK";
        public const string YES_STRING = "YES";
        public const string NO_STRING = "NO";

        public const string IMPORT_DIVES_FROM_GUEST_TITLE = "Import dives from the Guest account?";
        public const string IMPORT_DIVES_FROM_GUEST_DESCRIPTION = "After being imported the Guest account will be cleared.";
        public const string IMPORT_DIVES_FROM_GUEST_COMPLETE_TITLE = "Dive Import Complete";
        /// <summary>
        /// {0} is a format placeholder, e.g. 7 gives "7 dives were added/updated".
        /// </summary>
        public const string IMPORT_DIVES_FROM_GUEST_COMPLETE_DESCRIPTION = "{0} dives were added/updated";
        public const string IMPORT_DIVES_FROM_GUEST_PROGRESS_TITLE = "Importing dives from the Guest account.";

        /// <summary>
        /// The string ends in a space and the formats add another, so code 12 reads "Error code:
        /// 12".
        /// </summary>
        public const string ERROR_CODE_STRING = "Error code: ";

        #region Login Timeout Pop-Up
        public const string LOGIN_TIMEOUT_TITLE = "Login timed out";
        /// <summary>
        /// ProfileController.InvokeLoginProcess also uses this text as the failure reason on a
        /// timeout.
        /// </summary>
        public const string LOGIN_TIMEOUT_DESCRIPTION = "We are having trouble logging you in online. Please check your internet connection and try again.";
        #endregion

        #region Sync Error Pop-Up
        public const string COULD_NOT_SYNC_STRING = "Could not Sync";

        public static void DisplayCouldNotSyncDialogue(SyncFailureReason reason) {
                // For example, UserMessage "Network down" with Code 12 shows "Network down\nError
                // code:  12", with a single OK button and no callback.
                DialogManager.ShowAlert(string.Format("{0}\n{1} {2}", reason.UserMessage, ERROR_CODE_STRING, reason.Code), null, OK_STRING, COULD_NOT_SYNC_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
        }
        public static void DisplayLoginTimoutDialogue(LoginResponse reason) {
            // The body is always the timeout text; only failureCode comes from the response.
            DialogManager.ShowAlert(string.Format("{0}\n{1} {2}", LOGIN_TIMEOUT_DESCRIPTION, ERROR_CODE_STRING, reason.failureCode), null, OK_STRING, LOGIN_TIMEOUT_TITLE, MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
        }
        #endregion

        #region Unable to Quit with Sync in progress Pop-Up
        public static Action displayProceedWithPendingChangeShown;
        /// <summary>
        /// Receives true when the prompt closes through the Sync button and false through the
        /// continue button, plus the continue action.
        /// </summary>
        public static Action<bool, Action> displayQuitWithPendingChangeClosed; // (wantedToContinue)
        /// <summary>
        /// Set while the prompt is open; both button callbacks clear it.
        /// </summary>
        private static bool IsOpenQuitWithPendingChange = false;
        public static void DisplayProceedWithPendingChange(string promptBody, string noSyncContinueButtonName, Action actionToContinueNoMatterWhat)
        {
            // A call made while the prompt is already open is ignored, and its action never runs.
            if (IsOpenQuitWithPendingChange){
                return;
            }
            IsOpenQuitWithPendingChange = true;
            // The Sync button reports true and does not run the continue action.
            DialogAlert pendingChangeAlert = DialogManager.ShowAlert(promptBody, () => {
                                                                displayQuitWithPendingChangeClosed?.Invoke(true, actionToContinueNoMatterWhat);
                                                                IsOpenQuitWithPendingChange = false;
                                                             }, LanguageSourceCommon.Sync, LanguageSourceCommon.SyncApplicationQuitHasPendingLocalChangeTitle, MaterialIconHelper.GetIcon(MaterialIconEnum.INFO),
                                                                                                                              () => {
                                                                                                                                  // The continue button reports false, clears the flag
                                                                                                                                  // and then runs the action.
                                                                                                                                  displayQuitWithPendingChangeClosed?.Invoke(false, actionToContinueNoMatterWhat);
                                                                                                                                  IsOpenQuitWithPendingChange = false;
                                                                                                                                  actionToContinueNoMatterWhat?.Invoke();
                                                                                                                              }, noSyncContinueButtonName);
            pendingChangeAlert.isModal = true;
            // Places the modal alert at its parent's origin.
            pendingChangeAlert.transform.localPosition = Vector3.zero;

            displayProceedWithPendingChangeShown?.Invoke();
        }
        #endregion

        #region Wait while syncing modal
        public static DialogAlert DisplayWaitWhileSyncing()
        {
            // No callback or button label is passed. The modal alert is returned so the caller
            // keeps the reference.
            var syncingModal = DialogManager.ShowAlert(LanguageSourceCommon.AlertBodyActiveSyncing, null, null, LanguageSourceCommon.SyncStatusSyncing);
            syncingModal.isModal = true;
            return syncingModal;
        }
        #endregion
    }
}
