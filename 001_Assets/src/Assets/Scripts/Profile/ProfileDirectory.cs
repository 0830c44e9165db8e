using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile {
    public static class ProfileDirectory {
    
        /// <summary>
        /// Each user's database file has this name inside a folder named after the user.
        /// </summary>
        public const string DATABASE_NAME = "TordefenDesktop.db";

        /// <summary>
        /// Returns the dataservice file path while making the path.
        /// This should only be needed in the login/registration flow for now where we are setting the users active profile
        /// 
        /// If this is called when the path has been renamed or removed, this should create it again!
        /// </summary>
        /// <param name="username"></param>
        /// <param name="optionalRoot"></param>
        /// <returns></returns>
        public static string GetDataServicePathAndCreatePath(string username, string optionalRoot = null) {
            string path = GetDataServicePathDirectory(username, optionalRoot);
            CreateDirectoryIfDoesNotExist(path);
            // With the default root this gives persistentDataPath, then the username, then
            // DATABASE_NAME, joined by the platform separator, e.g.
            // root/guest/TordefenDesktop.db.
            return path + Path.DirectorySeparatorChar + DATABASE_NAME;
        }

        /// <summary>
        /// Return the dataservice file path. This does not create a directory if the build path cannot be created.
        /// If you need to create this path, please use the above call, GetDataServicePathAndCreatePath
        /// </summary>
        /// <param name="username"></param>
        /// <param name="optionalRoot"></param>
        /// <returns></returns>
        public static string GetDataServicePath(string username, string optionalRoot = null) {
            string path = GetDataServicePathDirectory(username, optionalRoot);
            return path + Path.DirectorySeparatorChar + DATABASE_NAME;
        }

        public static string GetDataServicePathDirectory(string username, string optionalRoot = null) {
            string root = optionalRoot;
            // Only null picks the default; an empty root is used as given.
            if (optionalRoot == null) {
                root = Application.persistentDataPath;
            }
            return root + Path.DirectorySeparatorChar + username;
        }

        public static void CreateDirectoryIfDoesNotExist(string path) {
            // The check is not atomic, but CreateDirectory also succeeds on an existing folder.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
        }
    }
}
