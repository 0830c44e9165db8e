/*
 * Holds one user's identity and session data in memory, such as the token, identity id and
 * temporary credentials, and derives values from the username. The username is the key for
 * everything else: guest detection, the device id and the PlayerPrefs key under which the last
 * known sync-modified time is kept. The sync time is written and read as invariant-culture text,
 * so the stored form does not depend on the device locale.
 */
using System;
using Amazon.SecurityToken.Model;
using Assets.Scripts.Cloud;
using UnityEngine;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace Assets.Scripts.Profile
{
    public class ProfileModel
    {
        public string Username;
        public bool IsWorkingOnline;
        public bool RequiresLoggingInAgain;
        public string Token;
        public string IdentityId;
        public Credentials TemporaryCredentials;

        /// <summary>
        /// Guest is detected by the literal "guest", the same value as UserProfiles.GUEST_USERNAME.
        /// </summary>
        public bool IsGuest => Username == "guest";

        /// <summary>
        /// Plain concatenation: a device identifier "D1" and username "guest" give "D1guest".
        /// </summary>
        public string DeviceId => Settings.DeviceUniqueIdentifier + Username;
        
        public ServiceCredentials Credentials
        {
            get
            {
                // A new ServiceCredentials object is built on every read from the fields' current
                // values, so a later change to Token is not reflected in a copy taken earlier.
                var credentials = new ServiceCredentials
                {
                    UserName = Username,
                    IdentityId = IdentityId,
                    Token = Token,
                    TemporaryCredentials = TemporaryCredentials
                };
                return credentials;
            }
        }

        public ProfileModel(string userName)
        {
            Username = userName;
            LogManager.Trace($"ProfileModel(): Created Profile Model [{Username}]");
        }

        public DateTime SyncLastKnownModifiedDateTimeAssumeUtc
        {
            get
            {
                var lastKnownDateTimePrefsKey = $"{Username}SyncLastKnownModifiedDateTime";
                // When the key was never written, the 1970-01-1 default string is parsed and
                // returned.
                var lastKnownDateTimeString = PlayerPrefs.GetString(lastKnownDateTimePrefsKey, "1970-01-1 00:00:00");
                var lastKnownDateTimeParsed =
                    DateTime.Parse(lastKnownDateTimeString, System.Globalization.CultureInfo.InvariantCulture);
                return lastKnownDateTimeParsed;
            }
            set
            {
                // Built by concatenation but identical to the getter's interpolated key, so a
                // value written here is what the getter reads back.
                var lastKnownDateTimePrefsKey = Username + "SyncLastKnownModifiedDateTime";
                SetUserLastKnownDateTime(value, lastKnownDateTimePrefsKey);
            }
        }

        private static void SetUserLastKnownDateTime(DateTime dateTime, string preferenceKey)
        {
            // The invariant culture matches the parse in the getter, so a value written on one
            // locale reads back the same on another.
            var dateTimeString = dateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(preferenceKey, dateTimeString);
        }
    }
}
