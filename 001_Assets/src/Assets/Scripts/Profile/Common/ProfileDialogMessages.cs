/*
 * Static helpers that show MaterialUI dialogs around callback-based profile operations: repairing
 * sync metadata, warning about a failed last sync, offering to go online, and importing dives from
 * a guest account. Each confirm action follows the same pattern. It opens a progress dialog, calls
 * the supplied operation with success and error callbacks, hides the progress dialog in whichever
 * callback fires, then shows a result alert. Error alerts prefix the numeric code to the text
 * shown to the user. The only public static field is OnSetUserDeclinedGuestMerge, which is raised
 * when the user declines a guest import.
 */
using System;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.Profile.Common {
	public class ProfileDialogMessages {
		
		#region Repair Metadata
		private const string REPAIR_METADATA_TITLE_STRING = "Repair Sync Metadata?";
		private const string REPAIR_METADATA_BODY_STRING = "Do you want to repair your sync metadata? " +
		                                                   "\nThis should only be used if you are having trouble syncing your dives.";
		private const string REPAIR_METADATA_CONFIRM_STRING = "Repair";
		private const string CANCEL_STRING = "Cancel";
		private const string REPAIR_METADATA_COMPLETE_STRING = "Repair complete. Please sync again. " +
		                                                       "\n\nIf you are still having trouble please contact techsupport@vendor.example.";
		private const string REPAIR_METADATA_RESULT_TITLE_STRING = "Repair Metadata";
		private const string REPAIR_METADATA_CONNECTION_ERROR_STRING = "Unable to contact server. " +
		                                                               "\nPlease check your internet connection and try again";
		private const string REPAIR_METADATA_ERROR_DEFAULT_STRING = "There was a problem repairing sync metadata. " +
		                                                            "\nPlease contact techsupport@vendor.example.";
		private const string REPAIR_METADATA_PROGRESS_BODY_STRING = "Repairing sync metadata. Please wait.";
		private const string REPAIR_METADATA_PROGRESS_TITLE_STRING = "Repairing";
		private const int REPAIR_METADATA_NO_CONNECTION_ERROR_CODE = 10;

		/// <summary>
		/// The action receives a success callback and an error callback that takes a code and a
		/// reason. Nothing runs unless the user confirms.
		/// </summary>
		public static void ShowRepairMetadataDialog(Action<Action, Action<int, string>> repairMissingMetadataAction) {
			DialogManager.ShowAlert(REPAIR_METADATA_BODY_STRING,
				() => {
					DialogProgress progressDialog = DialogManager.ShowProgressLinear(
						REPAIR_METADATA_PROGRESS_BODY_STRING,
						REPAIR_METADATA_PROGRESS_TITLE_STRING,
						MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY));

					repairMissingMetadataAction(
						() => {
							progressDialog.Hide();
							DialogManager.ShowAlert(REPAIR_METADATA_COMPLETE_STRING,
								REPAIR_METADATA_RESULT_TITLE_STRING,
								MaterialIconHelper.GetIcon(MaterialIconEnum.CHECK));
						}, (errorCode, reason) => {
							progressDialog.Hide();
							Debug.LogError(reason);
							var errorString = $"\n[Error: {errorCode}] ";
							// Code 10 gets the connection text and every other code gets the
							// default text. For example, code 3 gives '[Error: 3] ' followed by
							// the default repair message.
							if (errorCode == REPAIR_METADATA_NO_CONNECTION_ERROR_CODE) {
								errorString += REPAIR_METADATA_CONNECTION_ERROR_STRING;
							} else {
								errorString += REPAIR_METADATA_ERROR_DEFAULT_STRING;
							}

							DialogManager.ShowAlert(errorString,
								REPAIR_METADATA_RESULT_TITLE_STRING,
								MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
						});

				},
				REPAIR_METADATA_CONFIRM_STRING,
				REPAIR_METADATA_TITLE_STRING,
				null, null, CANCEL_STRING);
		}
		#endregion

		#region Sync in Progress
		private static string SYNCING_IN_PROGRESS_ERROR_TITLE_STRING = "Error on Last Sync - Please sync again";
		private static string SYNCING_IN_PROGRESS_ERROR_BODY_STRING = "I'm sorry, but there was an error on your " +
		                                                              "last sync operation and your data might be corrupted. " +
																	  "\n\nPlease try syncing again. " +
		                                                              "\n\n If the error persists, contact techsupport@vendor.example";
		private static string SYNCING_IN_PROGRESS_ERROR_CONFIRM_STRING = "Ok";

		/// <summary>
		/// Shows a fixed alert whose OK button does nothing.
		/// </summary>
		public static void DisplaySyncOnProgressError(ProfileController.ProfileSwitchEvent profileUpdateEvent) {
			DialogManager.ShowAlert(SYNCING_IN_PROGRESS_ERROR_BODY_STRING,
				() => { },
				SYNCING_IN_PROGRESS_ERROR_CONFIRM_STRING,
				SYNCING_IN_PROGRESS_ERROR_TITLE_STRING,
				MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));

		}
		#endregion

		#region Offline Mode Sync
		private const string SUGGEST_GOING_ONLINE_BODY_STRING =
			"I'm sorry, but this feature is only available online. Would you like to go online?";
		private const string SUGGEST_GOING_ONLINE_CONFIRM_STRING = "Go Online";
		private const string SUGGEST_GOING_ONLINE_TITLE_STRING = "Feature not available offline";
		private const string REQUIRES_LOGGING_IN_AGAIN_STRING = 
			"I'm sorry, your session has expired. Please sign in again.";
		private const string REQUIRES_LOGGING_IN_AGAIN_BUTTON = "Ok";
		private const string REQUIRES_LOGGING_IN_AGAIN_TITLE_STRING = "Session Expired";
		private const string GO_ONLINE_ERROR_STRING =
			"[Error code: {0}] I'm sorry, but there was an error signing you again. " +
			"\nPlease try again";
		private const string GO_ONLINE_ERROR_BUTTON = "Ok";
		private const string GO_ONLINE_ERROR_TITLE_STRING = "Error on Sign In";
		private const string GO_ONLINE_SUCCESS_STRING =
			"You have logged in successfully. Please try performing your action again.";
		private const string GO_ONLINE_SUCCESS_BUTTON = "Ok";
		private const string GO_ONLINE_SUCCESS_TITLE_STRING = "Logged in Successfully";
		private const string CONNECTING_TO_SERVER_STRING = "Connecting to Server";

		/// <summary>
		/// The action receives a success callback with the resulting profile and an error callback
		/// with a code and a reason. It runs only after the user chooses Go Online.
		/// </summary>
		public static void ShowSuggestGoOnlineDialog(Action<Action<ProfileModel>, Action<int, string>> onGoOnlineAction) {
			
			DialogManager.ShowAlert(SUGGEST_GOING_ONLINE_BODY_STRING,
				() => {
					DialogProgress loadingDialog = DialogManager.ShowProgressLinear(CONNECTING_TO_SERVER_STRING);
					onGoOnlineAction(profileModel => {
						loadingDialog?.Hide();
						// A successful call can still return a profile flagged
						// RequiresLoggingInAgain. That case is reported as an expired session
						// rather than a success.
						if (profileModel.RequiresLoggingInAgain) {
							loadingDialog?.Hide();
							DialogManager.ShowAlert(REQUIRES_LOGGING_IN_AGAIN_STRING,
								() => { },
								REQUIRES_LOGGING_IN_AGAIN_BUTTON,
								REQUIRES_LOGGING_IN_AGAIN_TITLE_STRING,
								MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
						} else {
							DialogManager.ShowAlert(GO_ONLINE_SUCCESS_STRING,
								() => { },
								GO_ONLINE_SUCCESS_BUTTON,
								GO_ONLINE_SUCCESS_TITLE_STRING,
								MaterialIconHelper.GetIcon(MaterialIconEnum.CHECK));
						}
					}, (errorCode, reason) => {
						loadingDialog?.Hide();
						DialogManager.ShowAlert(
							string.Format(GO_ONLINE_ERROR_STRING, errorCode),
							() => { },
							GO_ONLINE_ERROR_BUTTON,
							GO_ONLINE_ERROR_TITLE_STRING,
							MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
					});
				}, SUGGEST_GOING_ONLINE_CONFIRM_STRING, SUGGEST_GOING_ONLINE_TITLE_STRING,
				null, null, CANCEL_STRING);
		}
		#endregion

		#region Dives from Guest
		/// <summary>
		/// Raised after the user declines a guest import, with ProfileController.DeclinedGuestMerge
		/// as its argument. It stays null unless something subscribes.
		/// </summary>
		public static Action<bool> OnSetUserDeclinedGuestMerge;
		/// <summary>
		/// YES imports guest dives into profileSwitchEvent.NewProfileModel with a progress bar. NO
		/// records the refusal and notifies subscribers.
		/// </summary>
		public static void DisplayImportDivesFromGuestDialog(ProfileController _profileController, ProfileController.ProfileSwitchEvent profileSwitchEvent)
		{
			DialogManager.ShowAlert("After being imported the Guest account will be cleared.", () => {
				DialogProgress progress = DialogManager.ShowProgressLinear("Importing dives from the Guest account.");
			    _profileController.ImportLocalDivesFromGuest(profileSwitchEvent.NewProfileModel, 
				    itemsModified => {
					    progress.Hide();
					    DialogManager.ShowAlert($"{itemsModified} dives were added/updated", () => { }, "OK", 
						    "Dive Import Complete", MaterialIconHelper.GetIcon(MaterialIconEnum.DONE));
				   }, (code, developerMessage, userMessage) => {
					   progress.Hide();
					   Debug.LogError(developerMessage);
					   DialogManager.ShowAlert($"[Error code: {code}] {userMessage}", () => { }, "OK", 
						   "Dive Import Complete", MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
				   }, (i, total) => {
					   // Progress updates are skipped when total is 0, so there is no division by
					   // zero.
					   if (total != 0)
						   progress.progressIndicator.SetProgress(i / total);
				   });
		    }, "YES", "Import dives from the Guest account?", MaterialIconHelper.GetIcon(MaterialIconEnum.IMPORT_EXPORT), () => {
				// The refusal is recorded before the event fires, so listeners run after
				// SetUserDeclinedGuestMerge has been called.
				_profileController.SetUserDeclinedGuestMerge("true");
			    OnSetUserDeclinedGuestMerge?.Invoke(ProfileController.DeclinedGuestMerge);
		    }, "NO");
		}
		#endregion

	}
}
