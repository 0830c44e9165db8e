/*
 * Keeps the in-memory map of local profiles keyed by username and records in PlayerPrefs which
 * user was last active and which last signed in. Initialize must run first: it loads profiles from
 * disk and guarantees a guest entry, which is the fallback for both "last" lookups. Those lookups
 * lowercase the saved name before searching the map. Both also overwrite LastActiveEmail with the
 * name they read, so that property reflects whichever lookup ran last. The setters only store the
 * username; they do not add the profile to the map.
 */
using System.Collections.Generic;
using UnityEngine;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace Assets.Scripts.Profile
{
    public class UserProfiles
    {
        public const string GUEST_USERNAME = "guest";
        
        /// <summary>
        /// PlayerPrefs keys; changing them makes previously saved selections and tokens
        /// unreachable.
        /// </summary>
        public const string PLAYERPREFS_LAST_ACTIVE_USERNAME = "savedEmail";
        public const string PLAYERPREFS_LAST_SIGNED_IN_USERNAME = "LastSignedInEmail";
        public const string PLAYERPREFS_SAVED_TOKEN_PREFIX_STRING = "savedAuthToken_";

        public Dictionary<string, ProfileModel> LocalProfiles { get; set; }
        
        private string _lastActiveEmail;
        public string LastActiveEmail => _lastActiveEmail;

        public void Initialize()
        {
            LocalProfiles = ProfileModelFactory.CreateExistingProfiles();
            // A guest folder on disk already supplies the guest profile, so the guest profile is
            // added only when it is missing.
            if (LocalProfiles.ContainsKey(GUEST_USERNAME)) return;
            
            var guestProfile = ProfileModelFactory.CreateProfile(GUEST_USERNAME);
            LocalProfiles.Add(guestProfile.Username, guestProfile);
        }

        public void AddOrUpdateProfile(ProfileModel profileModel)
        {
            // Add-or-replace by username: a later model with the same username replaces the
            // earlier one.
            if (!LocalProfiles.ContainsKey(profileModel.Username))
            {
                LocalProfiles.Add(profileModel.Username, profileModel);
            }
            else
            {
                LocalProfiles[profileModel.Username] = profileModel;
            }
        }

        public ProfileModel GetGuestProfile()
        {
            return LocalProfiles[GUEST_USERNAME];
        }

        public ProfileModel GetLastActiveUser()
        {
            _lastActiveEmail = PlayerPrefs.GetString(PLAYERPREFS_LAST_ACTIVE_USERNAME, string.Empty).ToLower();
            return LocalProfiles.ContainsKey(_lastActiveEmail) ? LocalProfiles[_lastActiveEmail] : GetGuestProfile();
        }

        public ProfileModel GetLastSignedInUser()
        {
            _lastActiveEmail = PlayerPrefs.GetString(PLAYERPREFS_LAST_SIGNED_IN_USERNAME, string.Empty).ToLower();
            // LastActiveEmail is overwritten with the last signed-in name here, even though this
            // reads a different key.
            return LocalProfiles != null && LocalProfiles.ContainsKey(_lastActiveEmail) ? LocalProfiles[_lastActiveEmail] : GetGuestProfile();
        }

        public ProfileModel GetLocalProfile(string email)
        {
            // Unlike the "last user" lookups, a missing name gives null rather than the guest
            // profile, and the name is not lowercased.
            return LocalProfiles.ContainsKey(email) ? LocalProfiles[email] : null;
        }

        public void SetActiveProfile(ProfileModel profileModel)
        {
            PlayerPrefs.SetString(PLAYERPREFS_LAST_ACTIVE_USERNAME,profileModel.Username);
        }
        
        public void SetLastLoggedInProfile(ProfileModel loggedUser)
        {
            PlayerPrefs.SetString(PLAYERPREFS_LAST_SIGNED_IN_USERNAME,loggedUser.Username);
        }
    }
}
