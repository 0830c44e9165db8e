// Stand-in for the SimpleFileBrowser asset package (an in-app file/folder picker). The user's pick
// is read from FileBrowsers.PickedPaths; the dialog answers at once.
using FileBrowsers;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public delegate void OnSuccess(string path);

        public delegate void OnCancel();

        /// <summary>Calls onSuccess with the picked path, or onCancel; true: the dialog was shown.</summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            var picked = PickedPaths.Read();
            if (picked == null) onCancel?.Invoke();
            else onSuccess?.Invoke(picked[0]);
            return true;
        }
    }
}
