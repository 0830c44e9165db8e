/*
 * Manages which user profile is active and how it logs in, refreshes its session, logs out and
 * calls the login backend. Login paths end in SuccessfullyInvokedLogin or SwitchUserOffline, and
 * both lead to SwitchProfileToActive. That method stores the profile, clears selection state,
 * reopens the per-user database when the user changes and raises the static OnProfileSwitch event.
 * Initialize must run first, since the instance methods use the services it stores. Results return
 * through onSuccess and onFailure callbacks with numeric codes, while tokens and migration flags
 * persist in PlayerPrefs under per-username keys.
 */
using System;
using System.Collections.Generic;
using Amazon.SecurityToken.Model;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using Newtonsoft.Json;
using Assets.Scripts.Cloud;
using System.Linq;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Utility;
using System.Security;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.LanguageSource;
using Assets.Scripts.Sync;
using Assets.Scripts.Sync.SyncV4;

namespace Assets.Scripts.Profile {
    public class ProfileController {
        public const string EXCEPTION_PARSING_RESULT_RESPONSE = "Exception in result parse";
        public const string NO_COMMUNICATION_WITH_SERVER_RESPONSE = "Server could not be contacted.";

        /// <summary>
        /// PlayerPrefs key for the last active username; the V0 to V1 upgrade reads it and
        /// lowercases it.
        /// </summary>
        public const string PLAYERPREFS_LAST_ACTIVE_USERNAME = "savedEmail";

        /// <summary>
        /// The prefix plus a lowercase username forms each user's token key, e.g.
        /// "savedAuthToken_diver".
        /// </summary>
        public const string PLAYERPREFS_SAVED_TOKEN_PREFIX_STRING = "savedAuthToken_";
        /// <summary>
        /// Prefix of the per-user password-hash keys that the V0 to V1 upgrade deletes for each
        /// local profile.
        /// </summary>
        public const string PLAYER_SAVED_PASSWORD_HASH = "savedpasswordHash_";

        public const string PLAYERPREFS_DECLINED_GUEST_MERGE = "declinedGuestMerge";
        /// <summary>
        /// A missing key reads as 0, which is below CURRENT_USER_PROFILE_DATA_VERSION, so an
        /// install without it runs the upgrade.
        /// </summary>
        private const string PLAYERPREFS_USER_PROFILE_DATA_VERSION = "userProfileDataVersion";
        private const int CURRENT_USER_PROFILE_DATA_VERSION = 1;

        /// <summary>
        /// These collaborators are assigned in Initialize and stay null until it runs.
        /// </summary>
        private CloudService _cloudService;
        private LambdAuthLogin _lambdAuthLogin;
        private ILocalCache _localCache;
        private IProfileView _profileView;
        private UserProfiles _userProfiles;
        private SelectionState _selectionState;
        private SyncController _syncController;
        private SyncThreadController _syncThreadController;

        /// <summary>
        /// Raised only by InvokeLoginProcess when the backend answers; a timeout raises neither.
        /// </summary>
        public Action OnLoginOnlineSuccess;
        public Action OnLoginOnlineFail;

        /// <summary>
        /// Static, so listeners subscribe without an instance; CallOnProfileSwitchAsync invokes
        /// each subscriber separately.
        /// </summary>
        public static event EventHandler<ProfileSwitchEvent> OnProfileSwitch;
        /// <summary>
        /// PreviousProfileModel is null when a switch comes from startup, reload or GoOnline.
        /// SyncInProgressFlag is set only by SwitchProfileToActive, so session-refresh events leave
        /// it false.
        /// </summary>
        public class ProfileSwitchEvent {
            public ProfileModel PreviousProfileModel;
            public ProfileModel NewProfileModel;
            public bool SuggestImportFromGuest;
            public bool SyncInProgressFlag;
        }
        /// <summary>
        /// Invoked from SuccessfullyInvokedLogin after onSuccess, once the token has been saved.
        /// </summary>
        public Action<ProfileModel> OnProfileLoggedInOnline;

        /// <summary>
        /// Skip SyncConflict if user exit without reseting Guest
        /// as user made no changes to new guest account
        /// so we are assuming user no longer want to import guest
        /// </summary>
        public static bool DeclinedGuestMerge {
            get {
                // The setter stores bool.ToString(), which is "True" or "False", so only "True"
                // reads as declined. A missing key defaults to "False".
                return PlayerPrefs.GetString(PLAYERPREFS_DECLINED_GUEST_MERGE, "False") == "True";
            }
            private set {
                PlayerPrefs.SetString(PLAYERPREFS_DECLINED_GUEST_MERGE, value.ToString());
            }
        }

        /// <summary>
        /// Stores the collaborators, hooks the session-refresh events, initializes the view and
        /// then checks the profile data version. Because the events are static, each call adds
        /// another pair of handlers.
        /// </summary>
        public void Initialize(CloudService cloudService, LambdAuthLogin lambdAuthLogin, ILocalCache localCache, IProfileView profileView, UserProfiles userProfiles, SelectionState selectionState, SyncController syncController, SyncThreadController syncThreadController) {
            _cloudService = cloudService;
            _lambdAuthLogin = lambdAuthLogin;
            _localCache = localCache;
            _profileView = profileView;
            _userProfiles = userProfiles;
            _selectionState = selectionState;
            _syncController = syncController;
            _syncThreadController = syncThreadController;

            LambdAuthLogin.OnSessionRefreshSucceeded += OnSessionRefreshSucceeded;
            LambdAuthLogin.OnSessionRefreshFailed += OnSessionRefreshFailed;

            _profileView.Initialize(this, _userProfiles, _syncThreadController);

            CheckUserProfileDataVersion(_userProfiles);
        }

        /// <summary>
        /// Runs the upgrade only when the stored version is below
        /// CURRENT_USER_PROFILE_DATA_VERSION, so it happens once per install.
        /// </summary>
        private static void CheckUserProfileDataVersion(UserProfiles userProfiles) {
            if (PlayerPrefs.GetInt(PLAYERPREFS_USER_PROFILE_DATA_VERSION, 0) < CURRENT_USER_PROFILE_DATA_VERSION) {
                UpgradeProfileModelFromV0ToV1(userProfiles);
            }
        }

        private static void UpgradeProfileModelFromV0ToV1(UserProfiles userProfiles) {
            // Removes each local profile's saved password hash.
            foreach (string username in userProfiles.LocalProfiles.Keys) {
                PlayerPrefs.DeleteKey(PLAYER_SAVED_PASSWORD_HASH + username);
            }
            // Moves the single legacy token onto the per-user key. For example, a last username
            // "Diver" copies "savedAuthToken" into "savedAuthToken_diver".
            string lastUsername = PlayerPrefs.GetString(PLAYERPREFS_LAST_ACTIVE_USERNAME, string.Empty).ToLower();
            string savedAuthToken = PlayerPrefs.GetString("savedAuthToken", string.Empty);
            // Empty and guest usernames are skipped. The token is copied even when it is empty.
            if (!string.IsNullOrEmpty(lastUsername) && lastUsername != "guest") {
                PlayerPrefs.SetString(PLAYERPREFS_SAVED_TOKEN_PREFIX_STRING + lastUsername, savedAuthToken);
            }
            // Stamping the version here stops the upgrade from running again on later starts.
            PlayerPrefs.SetInt(PLAYERPREFS_USER_PROFILE_DATA_VERSION, CURRENT_USER_PROFILE_DATA_VERSION);
        }

        /// <summary>
        /// Marks the last active profile as needing a fresh login and as offline. It then raises a
        /// switch with the same profile as both previous and new, so listeners refresh without a
        /// profile change. The profile is not written back through AddOrUpdateProfile.
        /// </summary>
        private void OnSessionRefreshFailed(LoginResponse loginResponse) {
            string lastActiveEmail = _userProfiles.LastActiveEmail;
            
            ProfileModel existingProfileModel = _userProfiles.GetLocalProfile(lastActiveEmail);

            existingProfileModel.RequiresLoggingInAgain = true;
            existingProfileModel.IsWorkingOnline = false;

            CallOnProfileSwitch(new ProfileSwitchEvent {
                NewProfileModel = existingProfileModel,
                PreviousProfileModel = existingProfileModel,
                SuggestImportFromGuest = false
            });
        }
        
        /// <summary>
        /// Looks up the profile by the username in the response and creates one if it is absent. It
        /// marks the profile online with the new credentials and token, stores it and announces a
        /// same-profile switch.
        /// </summary>
        private void OnSessionRefreshSucceeded(LoginResponse loginResponse) {
            string username = loginResponse.username;
            ProfileModel existingProfileModel = _userProfiles.GetLocalProfile(username);
            if (existingProfileModel == null) {
                existingProfileModel = ProfileModelFactory.CreateProfile(loginResponse.username, loginResponse.token);
            }

            existingProfileModel.RequiresLoggingInAgain = false;
            existingProfileModel.IsWorkingOnline = true;
            existingProfileModel.TemporaryCredentials = loginResponse.TemporaryCredentials;
            existingProfileModel.Token = loginResponse.token;

            _userProfiles.AddOrUpdateProfile(existingProfileModel);

            CallOnProfileSwitch(new ProfileSwitchEvent {
                NewProfileModel = existingProfileModel,
                PreviousProfileModel = existingProfileModel,
                SuggestImportFromGuest = false
            });
        }
        
        /// <summary>
        /// Timeout in seconds that InvokeLoginProcess passes to the login timeout timer.
        /// </summary>
        public double LOGIN_TIMEOUT_SECONDS = 15;

        public void DetermineActiveUser(Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            ProfileModel lastProfile = _userProfiles.GetLastActiveUser();

            // A guest has no online session, so it is only reactivated.
            if (lastProfile.IsGuest) {
                SwitchProfileToActive(null, lastProfile, onSuccess, onFailure);
                return;
            }

            // The user becomes active offline first. If the refresh below succeeds,
            // SuccessfullyInvokedLogin switches again, so onSuccess can run twice: once offline
            // and once online.
            SwitchUserOffline(null, lastProfile, onSuccess, onFailure);

            //Attempt Online refresh token
            _lambdAuthLogin.InvokeLogin(lastProfile.Username, null, lastProfile.Token, lastProfile.DeviceId,
                delegate (string newToken, Credentials newCredenials, string newIdentityId) {
                    SuccessfullyInvokedLogin(lastProfile, newToken, newCredenials, newIdentityId, onSuccess, onFailure);
                }, delegate (LoginResponse response) {
                    onFailure(response.failureCode, response.reason);
                });
        }

        /// <summary>
        /// Accepts only profiles already in the local store; otherwise it fails with code 7. It
        /// clears both status flags before activating.
        /// </summary>
        private void SwitchUserOffline(ProfileModel previousProfile, ProfileModel profileModel, Action<ProfileModel> onSuccess, Action<int, string> onFailure) {

            // For example, an offline ProfileLogin with an unknown email builds a new model that
            // was never stored, so this lookup returns null and code 7 is reported.
            ProfileModel existingLocalProfileModel = _userProfiles.GetLocalProfile(profileModel.Username);
            if (existingLocalProfileModel == null) {
                onFailure(7, "Switch User Failed: " + profileModel.Username + " does not exist on local profile");
                return;
            }

            profileModel.RequiresLoggingInAgain = false;
            profileModel.IsWorkingOnline = false;

            SwitchProfileToActive(previousProfile, profileModel, onSuccess, onFailure);
        }

        /// <summary>
        /// Logs in again as the last active user, with a newly entered password.
        /// </summary>
        public void ProfileLoginExpiredCredentials(string password, bool loginOnline, Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            ProfileModel lastProfile = _userProfiles.GetLastActiveUser();
            ProfileLogin(lastProfile.Username, password, loginOnline, onSuccess, onFailure);
        }

        public void ProfileLogin(string email, string password, bool loginOnline, Action<ProfileModel> onSuccess, Action<int, string> onFailure) {

            // RegisterProfile and the V0 to V1 upgrade also lowercase usernames, so lookups and
            // PlayerPrefs keys stay consistent.
            email = email.ToLower();

            ProfileModel loginProfileModel = _userProfiles.GetLocalProfile(email);
            if (loginProfileModel == null) {
                loginProfileModel = ProfileModelFactory.CreateProfile(email, null);
            }

            // A guest profile cannot log in. It fails with code 6 before any network call.
            if (loginProfileModel.IsGuest) {
                onFailure(6, "Failed to login with guest!");
                return;
            }

            LogManager.Trace("ProfileController.Login: Try Login User[" + loginProfileModel.Username + "]");

            // Sends the password with no token. This path also has no timeout timer.
            if (loginOnline) {
                //Login handles Networking
                _lambdAuthLogin.InvokeLogin(loginProfileModel.Username, password, null, loginProfileModel.DeviceId,
                    delegate (string newToken, Credentials newCredsenials, string newIdentityId) {
                        SuccessfullyInvokedLogin(loginProfileModel, newToken, newCredsenials, newIdentityId, onSuccess, onFailure);
                    }, delegate (LoginResponse response) {
                        onFailure(response.failureCode, response.reason); 
                    });
            }
            else {
                // The current active user becomes the previous profile, so logging in again as
                // that same user keeps its open database.
                ProfileModel lastProfileModel = _userProfiles.GetLastActiveUser();
                SwitchUserOffline(lastProfileModel, loginProfileModel, onSuccess, onFailure);
            }
        }

        /// <summary>
        /// Copies the new token, temporary credentials and identity id onto the profile and marks
        /// it online before switching to it.
        /// </summary>
        private void SuccessfullyInvokedLogin(ProfileModel loggedInProfileModel, string newToken, Amazon.SecurityToken.Model.Credentials newCredentials, string newIdentityId, Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            loggedInProfileModel.Token = newToken;
            loggedInProfileModel.TemporaryCredentials = newCredentials;
            loggedInProfileModel.IdentityId = newIdentityId;
            loggedInProfileModel.RequiresLoggingInAgain = false;
            loggedInProfileModel.IsWorkingOnline = true;

            // The previous profile is the current active user, so a guest to cloud login can
            // trigger a merge suggestion.
            SwitchProfileToActive(_userProfiles.GetLastActiveUser(), loggedInProfileModel, delegate (ProfileModel profileModel) {

                // The last logged-in profile and the token are saved only after the switch
                // succeeds. A code 8 failure leaves both unchanged.
                _userProfiles.SetLastLoggedInProfile(loggedInProfileModel);

                PlayerPrefs.SetString(PLAYERPREFS_SAVED_TOKEN_PREFIX_STRING + loggedInProfileModel.Username, newToken);
                
                onSuccess(profileModel);
                OnProfileLoggedInOnline(loggedInProfileModel);

                // Metadata repair runs after all success callbacks have returned.
                ProfileLoggedInOnline(loggedInProfileModel);

            }, onFailure);
        }

        private void ProfileLoggedInOnline(ProfileModel profile) {
            FixupSync.FixupRepairMetadata(profile);

            LogManager.Trace("Fixup is here, not the right place, this should be moved online");
        }

        /// <summary>
        /// Activates a profile in a fixed order: check the database path, store and activate the
        /// profile, clear selections, swap the database, raise the event, then call onSuccess.
        /// </summary>
        private void SwitchProfileToActive(ProfileModel previousProfile, ProfileModel profileModel, Action<ProfileModel> onSuccess, Action<int, string> onFailure)
        {

            //Make sure you can create the dive path
            string path = ProfileDirectory.GetDataServicePathAndCreatePath(profileModel.Username);

            //This is the case when logging off the Cloud account and the filesystem has been wiped during that process
            if (string.IsNullOrEmpty(path)) {
                // Fails before any state changes, so the active profile stays as it was.
                onFailure(8, "Unable to switch to profile: " + profileModel.Username + " path does not exist"); 
                return;
            }

            // The profile is stored and made active before the database swap and the event, so
            // listeners see it as current.
            _userProfiles.AddOrUpdateProfile(profileModel);
            _userProfiles.SetActiveProfile(profileModel);

            // Drops the selections and filter kept from the previously shown profile.
            _selectionState.ClearSelectedDives();
            _selectionState.ClearCurrentFilter();
            // The current data service is kept only for the same username. A null previous
            // profile, as in ProfileReload, always reopens it.
            if (previousProfile == null || previousProfile.Username != profileModel.Username)
            {
                /// tracking update code for db version
                var dbUpgrader = new DataService(path);
                // The schema is upgraded through a separate DataService before a fresh one is
                // handed to the local cache.
                dbUpgrader.UpdateDbToMinVersion();

                /// re-set the path even if it doesn't exist
                _localCache.UseThisDataService(new DataService(path));

            }
            CallOnProfileSwitch(new ProfileSwitchEvent {
                PreviousProfileModel = previousProfile,
                NewProfileModel = profileModel,
                SuggestImportFromGuest = IsMergeRequired(previousProfile, profileModel),
                SyncInProgressFlag = PlayerPrefs.GetInt("SYNC_IN_PROGRESS_" + profileModel.Username, 0) == 1

    });

            //Do This last. Varioius things may have been holding on to the prevoius user state
            LogManager.Trace("Switching profile to " + _userProfiles.GetLastActiveUser().Username, LogManager.LOGLEVEL.WARNING);
            // CallOnProfileSwitch returns at its first await, so this callback can run before the
            // listeners have received the event.
            onSuccess(profileModel);

        }

        /// <summary>
        /// This function differs in that we are switching between users.
        /// </summary>
        /// <param name="profileSwitchEvent"></param>
        private async void CallOnProfileSwitch(ProfileSwitchEvent profileSwitchEvent) {
            await CallOnProfileSwitchAsync(profileSwitchEvent);
        }

        private async System.Threading.Tasks.Task CallOnProfileSwitchAsync(ProfileSwitchEvent profileSwitchEvent) {

            // With no subscribers the method returns at once and skips the frame wait.
            if (OnProfileSwitch == null) {
                return;
            }

            // Run into an issue where some AccountSettingsPanel values not initialized immediately
            // so we need to manually signal until listeners have actually initialized
            await IEnumeratorAwaitExtensions.GetAwaiter(new WaitForEndOfFrame());
            // Each handler is invoked on its own. An exception is logged by message only, and the
            // remaining handlers still run.
            foreach (Delegate del in OnProfileSwitch.GetInvocationList()) {
                try {
                    del.DynamicInvoke(this, profileSwitchEvent);
                }
                catch (Exception e) {
                    Debug.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// Suggests a merge only when moving from the guest to a non-guest profile, the user has
        /// not declined, and the guest database holds at least one dive log. For example, guest to
        /// cloud with dives returns true, while cloud to guest returns false.
        /// </summary>
        private static bool IsMergeRequired(ProfileModel previousProfile, ProfileModel newProfileModel) {
            if (previousProfile == null) return false;
            if (!previousProfile.IsGuest || newProfileModel.IsGuest) return false;
            if (DeclinedGuestMerge) return false;
            // Opens the guest database by path on each call.
            DataService guestDataService = new DataService(ProfileDirectory.GetDataServicePath("guest"));

            //Only prompt the user if there is valid data that exists there
            return guestDataService.GetDiveLogsWithNoRaw().Any();
        }

        /// <summary>
        /// Reports -1 when there is no internet and when the backend call fails. It reports 3 for a
        /// parse exception, 4 for a null parse result, and otherwise the code the server returns.
        /// </summary>
        public void RegisterProfile(string email, string password, Action onSuccess, Action<int, string> onFailure) {

            if (!InternetVerifier.IsInternetOn()) {
                onFailure(-1, "No Internet");
                return;
            }

            // The email is lowercased here; the password is sent unchanged.
            _lambdAuthLogin.InvokeRegister(email.ToLower(), password,
                delegate (string responseString) {
                    RegistrationResponse registrationResponse = null;
                    try {
                        registrationResponse = JsonConvert.DeserializeObject<RegistrationResponse>(responseString);
                    }
                    catch (Exception exception) {
                        onFailure(3, "Exception in result parse. " + exception.Message);
                        Debug.LogError(exception);
                    }

                    if (registrationResponse == null) {
                        onFailure(4, "Json parse result is null for " + email);
                        return;
                    }

                    if (registrationResponse.created) {
                        onSuccess();
                    }
                    else {
                        onFailure(registrationResponse.failureCode, registrationResponse.reason);
                    }
                }, delegate (string responseString) {
                    onFailure(-1, "RegisterProfile lambda Failed. Response: " + responseString);
                });
        }

        /// <summary>
        /// The null previous profile forces the database to reopen and sets the merge suggestion to
        /// false. Both callbacks are optional.
        /// </summary>
        public void ProfileReload(Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            ProfileModel lastProfileModel = _userProfiles.GetLastActiveUser();
            SwitchProfileToActive(null, lastProfileModel, delegate (ProfileModel profileModel) {
                if (onSuccess != null) {
                    onSuccess(profileModel);
                }
            }, delegate (int code, string reason) {
                if (onFailure != null) {
                    onFailure(code, reason);
                }
            });
        }

        /// <summary>
        /// Clears the current user's temporary credentials, saves it as last logged in and then
        /// switches to the guest profile. The Token field is left set.
        /// </summary>
        public void ProfileLogout(Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            ProfileModel cloudProfile = _userProfiles.GetLastActiveUser();
            cloudProfile.TemporaryCredentials = null; //clear credentials
            _userProfiles.SetLastLoggedInProfile(cloudProfile);

            SwitchProfileToActive(_userProfiles.GetLastActiveUser(), _userProfiles.GetGuestProfile(), profileModel => {
                // The declined-merge flag is reset only after the switch succeeds, so a later
                // guest to cloud login can prompt again.
                SetUserDeclinedGuestMerge("false");
                onSuccess(profileModel);
            }, onFailure);
        }

        /// <summary>
        /// The codes match ForgotPasswordResponse: -1 for no internet or a backend failure, 3 for a
        /// parse exception, 4 for a null parse result and 0 when sent is false.
        /// </summary>
        public void ForgotPassword(string email, Action onSuccess, Action<int, string> onFailure) {
            //Internet precheck
            if (!InternetVerifier.IsInternetOn()) {
                onFailure(-1, "No Internet");
                return;
            }

            // Unlike RegisterProfile, the email is passed without lowercasing.
            _lambdAuthLogin.InvokeRecover(email,
                delegate (string responseString) {
                    ForgotPasswordResponse forgotPasswordResponse = null;
                    try {
                        forgotPasswordResponse = JsonConvert.DeserializeObject<ForgotPasswordResponse>(responseString);
                    }
                    catch (Exception exception) {
                        onFailure(3, "Exception in result parse. " + exception.Message);
                        Debug.LogError(exception);
                    }

                    if (forgotPasswordResponse == null) {
                        onFailure(4, "Json parse result is null for " + email);
                        return;
                    }

                    if (forgotPasswordResponse.sent) {
                        onSuccess();
                    }
                    else {
                        onFailure(0, "Failed for other reason. responseString: " + responseString);
                    }
                }, delegate (string responseString) {
                    onFailure(-1, "RegisterProfile lambda Failed. Response: " + responseString);
                });
        }

        /// <summary>
        /// Syncs the guest database into the current user's data. On success it reloads the current
        /// dives, clears the guest data and reports the number of items changed plus deleted.
        /// </summary>
        public void ImportLocalDivesFromGuest(ProfileModel profileModel, Action<int> onSuccess, Action<int, string, string> onFailure, Action<float, float> onProgress) {

            DataService guestDataService = new DataService(ProfileDirectory.GetDataServicePath("guest"));
            TordefenCloudDataServiceSyncable guestCache = new TordefenCloudDataServiceSyncable(guestDataService);

            // The destination is the current user's syncable; the guest cache is the source passed
            // to Sync.
            var syncable = LocalCacheToSyncableAdaptor.SyncableInstance.GetSyncable();
            syncable.Progress += delegate (object sender, Assets.Scripts.UI.Helpers.ProgressEvent progressEvent) {
                onProgress(progressEvent.numerator, progressEvent.denominator);
            };

            syncable.Sync(guestCache, delegate (IEnumerable<long> changedItems, IEnumerable<long> deletedItems) {
                _localCache.ReloadDivesForCurrentUser();
                guestCache.Clear();
                // For example, 5 changed and 2 deleted items report 7.
                onSuccess(changedItems.Count() + deletedItems.Count());
            }, delegate (SyncFailureReason reason) {
                // Passes the sync failure's code, developer message and user message unchanged.
                onFailure(reason.Code, reason.DeveloperMessage, reason.UserMessage);
            });
        }

        /// <summary>
        /// Only the exact lowercase "true" sets the flag; "True" stores false.
        /// </summary>
        public void SetUserDeclinedGuestMerge(string value) {
            DeclinedGuestMerge = value.Equals("true");
        }

        /// <summary>
        /// Its codes differ from ForgotPassword: 4 for a parse exception, 5 for a null result, 10
        /// for a backend failure, and otherwise the server's code.
        /// </summary>
        public void SendVerification(string email, Action onSuccess, Action<int, string> onFailure) {
            _lambdAuthLogin.InvokeSendVerification(email,
                delegate (string responseString) {
                    SendVerificationEmailResponse sendVerificationEmailResponse = null;
                    try {
                        sendVerificationEmailResponse = JsonConvert.DeserializeObject<SendVerificationEmailResponse>(responseString);
                    }
                    catch (Exception exception) {
                        onFailure(4, "Exception in result parse. " + exception.Message);
                        Debug.LogError(exception);
                    }


                    if (sendVerificationEmailResponse == null) {
                        onFailure(5, "Json parse result is null for " + email);
                        return;
                    }
                    if (sendVerificationEmailResponse.sent) {
                        onSuccess();
                    }
                    else {
                        onFailure(sendVerificationEmailResponse.failureCode, sendVerificationEmailResponse.reason);
                    }
                }, delegate (string responseString) {
                    onFailure(10, "RegisterProfile lambda Failed. Response: " + responseString);
                });
        }

        /// <summary>
        /// Repairs server metadata for the last active user's identity id. onSuccess runs before
        /// the local dives are reloaded, and both callbacks are optional.
        /// </summary>
        public void RepairMetadata(Action onSuccess, Action<int, string> onFailure) {
            _cloudService.RepairServerSyncV3Metadata(_userProfiles.GetLastActiveUser().IdentityId,
                delegate (string responseString) {
                    if (onSuccess != null) onSuccess();
                    _localCache.ReloadDivesForCurrentUser();
                },
                delegate (string invokeLambdaFailureResponse) {
                    if (onFailure != null) onFailure(10, "RepairMetadata lambda Failed. Response: " + invokeLambdaFailureResponse);
                });
        }

        public void PerformSync() {
            ProfileModel lastProfile = _userProfiles.GetLastActiveUser();
            // Syncs using the last active user's username and credentials.
            _syncController.Sync(lastProfile.Username, lastProfile.Credentials);
        }

        /// <summary>
        /// Used if user mistakenly clicks non-Cloud login mode, but already had a saved Cloud profile
        /// </summary>
        /// <param name="onSuccess"></param>
        /// <param name="onFailure"></param>
        public void GoOnline(Action<ProfileModel> onSuccess, Action<int, string> onFailure) {
            ProfileModel lastProfile = _userProfiles.GetLastActiveUser();

            //Not logged-in with cloud, so nothing to do
            if (lastProfile.IsGuest) {
                SwitchProfileToActive(null, lastProfile, onSuccess, onFailure);
                return;
            }

            // Goes through InvokeLoginProcess, so the timeout timer and the OnLoginOnline events
            // apply.
            InvokeLoginProcess(lastProfile, null, lastProfile.Token,
                delegate (string newToken, Credentials newCredentials, string newIdentityId) 
                {
                    SuccessfullyInvokedLogin(lastProfile, newToken, newCredentials, newIdentityId, onSuccess, onFailure);
                },
                delegate (LoginResponse response) 
                {
                    // On a login failure or timeout, the profile is flagged to log in again and
                    // reactivated. The method then reports success, not failure; IsWorkingOnline
                    // is left as it was.
                    lastProfile.RequiresLoggingInAgain = true; //Explicitly Require user account to log back in.
                    SwitchProfileToActive(null, lastProfile, delegate (ProfileModel profileModel) 
                    {
                        onSuccess?.Invoke(profileModel);
                    }, onFailure);
                });
        }

        /// <summary>
        /// Wraps InvokeLoginProcess's login call with a timeout. It raises OnLoginOnlineSuccess or
        /// OnLoginOnlineFail only when the backend replies.
        /// </summary>
        private void InvokeLoginProcess(ProfileModel user, string password, string token, Action<string, Credentials, string> onSuccess, Action<LoginResponse> onFailure)
        {
            // The timer starts before the request so that it covers the whole call. When it
            // expires, the reason becomes the timeout text.
            _lambdAuthLogin.StartLoginTimeoutTimer(user.Username, LOGIN_TIMEOUT_SECONDS,
                delegate (LoginResponse response) {
                    response.reason = ProfileDialogues.LOGIN_TIMEOUT_DESCRIPTION;
                    onFailure(response);
                });

            //Login handles Netwoking
            _lambdAuthLogin.InvokeLogin(user.Username, password, token, user.DeviceId,
                delegate (string newToken, Credentials newCredenials, string newIdentityId) {
                    // Both outcomes cancel the timer before calling back.
                    _lambdAuthLogin.CancelLoginTimeoutTimer();
                    OnLoginOnlineSuccess?.Invoke();
                    onSuccess(newToken, newCredenials, newIdentityId);
                }, 
                delegate (LoginResponse response) {
                    _lambdAuthLogin.CancelLoginTimeoutTimer();
                    OnLoginOnlineFail?.Invoke();
                    onFailure(response);
                });
        }
    }
}
