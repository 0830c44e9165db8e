using System;
using System.IO;
using Assets.Scripts.Profile;
using UnityEngine;

/// <summary>
/// Where the current user's files live: the profile folder that ProfileDirectory names for the
/// active user, and the folders of the older desktop app that imports start from.
/// </summary>
public class AccountManager
{
    private static AccountManager _instance;

    public static AccountManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AccountManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// The active user's folder (the one that holds their database), created if missing. The user
    /// is the one UserProfiles.SetActiveProfile stored under "savedEmail", read lower-cased as
    /// UserProfiles.GetLastActiveUser does; no stored user means the guest.
    /// </summary>
    public string GetCurrentDataPath()
    {
        var username = PlayerPrefs.GetString("savedEmail", string.Empty).ToLower();
        if (string.IsNullOrEmpty(username))
        {
            username = "guest";
        }

        var path = ProfileDirectory.GetDataServicePathDirectory(username);
        ProfileDirectory.CreateDirectoryIfDoesNotExist(path);
        return path;
    }

    /// <summary>
    /// The older desktop app's data folder (holding dive_book_1.db), ending in a separator.
    /// </summary>
    public string GetLegacyTordefenDesktopDirectory()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tordefen Desktop") +
               Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// The folder where the older desktop app kept its dive log files, ending in a separator.
    /// </summary>
    public string GetLegacyTordefenDesktopSwlogdataDirectory()
    {
        return GetLegacyTordefenDesktopDirectory() + "swlogdata" + Path.DirectorySeparatorChar;
    }
}
