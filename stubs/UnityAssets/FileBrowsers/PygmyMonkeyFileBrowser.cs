// Stand-in for PygmyMonkey's FileBrowser asset package (the system's open/save file and folder
// panels). The user's pick is read from FileBrowsers.PickedPaths; each call answers at once with
// (canceled, path(s)).
using System;
using FileBrowsers;

namespace Assets.PygmyMonkey.FileBrowser.Scripts
{
    public static class FileBrowser
    {
        public static void OpenFilePanel(string title, string startPath, string[] extensions, string buttonName, Action<bool, string> onDone)
        {
            var picked = PickedPaths.Read();
            onDone(picked == null, picked?[0]);
        }

        public static void OpenMultipleFilesPanel(string title, string startPath, string[] extensions, string buttonName, Action<bool, string[]> onDone)
        {
            var picked = PickedPaths.Read();
            onDone(picked == null, picked);
        }

        public static void OpenFolderPanel(string title, string startPath, string buttonName, Action<bool, string> onDone)
        {
            var picked = PickedPaths.Read();
            onDone(picked == null, picked?[0]);
        }

        public static void SaveFilePanel(string title, string message, string startPath, string defaultName, string[] extensions, string buttonName, Action<bool, string> onDone)
        {
            var picked = PickedPaths.Read();
            onDone(picked == null, picked?[0]);
        }
    }
}
