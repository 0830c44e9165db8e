/*
 * Rebuilds the profile set from disk at startup. Each subfolder of the app's persistent data path,
 * apart from the "Unity" folder, is treated as a username. It is paired with the auth token saved
 * in PlayerPrefs under "savedAuthToken_" plus that name. CreateProfile is also the general
 * constructor used for new profiles, and the token is optional.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Profile
{
    public class ProfileModelFactory
    {
        private const string UNITY_FOLDER = "Unity";

        public static Dictionary<string, ProfileModel> CreateExistingProfiles()
        {
            var profiles = new Dictionary<string, ProfileModel>();
            var existingRootFolders = GetExistingFoldersInDirectory(Application.persistentDataPath);
            
            foreach (var rootFolder in existingRootFolders)
            {
                // The "Unity" folder is skipped, so no profile is ever created for it.
                if (rootFolder.Equals(UNITY_FOLDER))
                {
                    continue;
                }
                
                // The key uses the same prefix as
                // UserProfiles.PLAYERPREFS_SAVED_TOKEN_PREFIX_STRING. When no token is stored,
                // null is returned and the profile has no token.
                var token = PlayerPrefs.GetString("savedAuthToken_" + rootFolder, null);
                var profileModel = CreateProfile(rootFolder, token);
                // Folder names within one directory are distinct, so Add does not meet a duplicate
                // key here.
                profiles.Add(rootFolder, profileModel);
            }

            return profiles;
        }

        public static ProfileModel CreateProfile(string username, string token = null)
        {
            var profileModel = new ProfileModel(username)
            {
                Token = token
            };

            return profileModel;
        }

        private static List<string> GetExistingFoldersInDirectory(string root)
        {
            var folderList = new List<string>();

            var di = new DirectoryInfo(root);
            var directories = di.GetDirectories();

            if (directories.Length == 0)
            {
                return folderList;
            }
            
            // Only the folder names are kept, not full paths, so a folder "alice" yields the key
            // "alice".
            folderList.AddRange(directories.Select(info => info.Name));

            return folderList;
        }
    }
}
