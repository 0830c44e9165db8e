using System.IO;
using UnityEngine;

/// <summary>
/// Shows a folder in the system's file manager; for a file, the folder that holds it.
/// </summary>
public static class NativeSystemFolderOpener
{
    public static void OpenSystemFolder(string path)
    {
        var folder = File.Exists(path) ? Path.GetDirectoryName(path) : path;
        Application.OpenURL("file://" + Path.GetFullPath(folder));
    }
}
