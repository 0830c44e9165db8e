/*
 * Formats the text the sync-status labels show. DateTime.MinValue is the marker for "never
 * synced", and the settings-based property keeps that marker intact while converting real times to
 * local time.
 */
using System;

namespace Assets.Scripts.Profile
{
    public static class ProfileUiHelper
    {
        public const string SYNC_FAILED_TEXT = "Sync Failed. Last Successful Sync:";
        public const string LAST_TIME_SYNCED_TEXT = "Last Time Synced:";
        public const string NEVER_SYNCED_TEXT = "Never synced on this device.";
        
        public static string FormatLastSyncedString(DateTime dateTime)
        {
            // MinValue yields "Never synced on this device."; any other time yields "Last Time
            // Synced: " followed by that time.
            return dateTime == DateTime.MinValue ? NEVER_SYNCED_TEXT : $"{LAST_TIME_SYNCED_TEXT} {dateTime}";
        }

        public static string FormatSyncFailedString(DateTime dateTime, int errorCode)
        {
            return $"{SYNC_FAILED_TEXT} {dateTime} (error {errorCode})";
        }

        public static string FormattedSettingsUserVisibleLastTimeSynced
        {
            get
            {
                DateTime lastSynced = Settings.UserVisibleLastTimeSynced;
                // MinValue is passed through unconverted. Converting it could move it above
                // MinValue in time zones ahead of UTC, and then the never-synced text would not be
                // chosen.
                return FormatLastSyncedString(lastSynced == DateTime.MinValue ? lastSynced : lastSynced.ToLocalTime());
            }
        }
    }
}
