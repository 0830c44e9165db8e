// Shared by the two file-browser package stand-ins below (PygmyMonkey's FileBrowser and
// SimpleFileBrowser): in place of a user picking in a file dialog, the paths come from the variable
// TORDEFEN_FILE_BROWSER_PICK (several separated by the system's path separator); unset or empty, the
// user cancels.
using System;
using System.IO;

namespace FileBrowsers
{
    internal static class PickedPaths
    {
        /// <summary>The picked paths, or null when the user cancels.</summary>
        internal static string[] Read()
        {
            var paths = Environment.GetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK");
            return string.IsNullOrEmpty(paths) ? null : paths.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
