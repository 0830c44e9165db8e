/*
 * Loads and saves the dynamic panel canvas layout as bytes in files. On start it restores the
 * layout saved under the current account's data path, or falls back to a bundled default layout
 * from streaming assets. On quit it writes the current layout back to that same path, so the
 * arrangement carries over between runs. File browser panels let the user import or export a
 * layout, and the last chosen path is kept in PlayerPrefs.
 */
using System;
using System.IO;
using Assets.Scripts.Extensions;
using Assets.PygmyMonkey.FileBrowser.Scripts;
using DynamicPanels;
using UnityEngine;

public class DynamicPanelView : MonoBehaviour
{
    public DynamicPanelsCanvas canvas;

    public void Start()
    {
        // This path must match the one written in OnApplicationQuit, since that save is what this
        // load reads back.
        var path = AccountManager.Instance.GetCurrentDataPath() + $"{Path.DirectorySeparatorChar}currentLayout.Layout";
        if (File.Exists(path))
        {
            LoadLayoutFromFile(path);
        }
        else
        {
            LoadTordefenDesktopLayout();
        }
        

    }

    /// <summary>
    /// Load and save share this key: each stores the full path of the chosen file, and the next
    /// panel of either kind opens there, defaulting to the user's Documents folder.
    /// </summary>
    public const string IMPORT_LAST_SAVED_LAYOUT_KEY = "IMPORT_LAST_SAVED_LAYOUT_KEY";
    public void LoadLayoutFromFileBrowser()
    {
        var lastSavedLayoutPath = PlayerPrefs.GetString(IMPORT_LAST_SAVED_LAYOUT_KEY,
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        FileBrowser.OpenFilePanel("Load Layout", lastSavedLayoutPath, new[] { "layout" }, null, (canceled, filePath) =>
        {
            // Cancelling leaves both the stored path and the canvas unchanged.
            if (canceled)
            {
                // no-op
                return;
            }
            
            PlayerPrefs.SetString(IMPORT_LAST_SAVED_LAYOUT_KEY, filePath);
            LoadLayoutFromFile(filePath);
        });
    }

    public void SaveCurrentLayoutWithFileBrowser()
    {
        var lastSavedLayoutPath = PlayerPrefs.GetString(IMPORT_LAST_SAVED_LAYOUT_KEY,
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        // The suggested file name joins a fixed prefix and the current time as formatted by
        // ToFileSafeDate.
        FileBrowser.SaveFilePanel("Save", "Pick a location to save the file", lastSavedLayoutPath,
            "DynamicPanelLayout " + DateTime.Now.ToFileSafeDate(), new[] { "layout" }, "Ok",
            (canceled, destFile) =>
            {
                if (canceled)
                {
                    // no-op
                    return;
                }

                PlayerPrefs.SetString(IMPORT_LAST_SAVED_LAYOUT_KEY, destFile);
                SaveLayoutToFile(destFile);
            });
    }

    public void LoadLayoutFromFile(string filePath)
    {
        // File.ReadAllBytes throws if the file is missing or unreadable, and that exception
        // reaches whoever called this method.
        byte[] bytes = File.ReadAllBytes(filePath);
        PanelSerialization.DeserializeCanvasFromArray(canvas, bytes);
    }

    public void SaveLayoutToFile(string filePath)
    {
        File.WriteAllBytes(filePath, PanelSerialization.SerializeCanvasToArray(canvas));
    }
    
    public void LoadTordefenDesktopLayout()
    {
        var path = Path.Combine(Application.streamingAssetsPath, 
            $"Layouts{Path.DirectorySeparatorChar}TordefenDesktop.Layout");
        LoadLayoutFromFile(path);
    }
    
    public void LoadTordefenCloudLayout()
    {
        var path = Path.Combine(Application.streamingAssetsPath, 
            $"Layouts{Path.DirectorySeparatorChar}TordefenCloud.Layout");
        LoadLayoutFromFile(path);
    }

    public void LoadTordefenTimLayout()
    {
        var path = Path.Combine(Application.streamingAssetsPath,
            $"Layouts{Path.DirectorySeparatorChar}Casey.Layout");
        LoadLayoutFromFile(path);
    }

    public void LoadFullscreenLayout()
    {
        var path = Path.Combine(Application.streamingAssetsPath, 
            $"Layouts{Path.DirectorySeparatorChar}FullScreen.Layout");
        LoadLayoutFromFile(path);
    }

    public void OnApplicationQuit()
    {
        var filePath = AccountManager.Instance.GetCurrentDataPath() + $"{Path.DirectorySeparatorChar}currentLayout.Layout";
        SaveLayoutToFile(filePath);
    }
}
