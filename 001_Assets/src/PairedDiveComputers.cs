using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The dive computers the active profile has paired with. They are kept in PlayerPrefs under the
/// profile's data folder, as the per-user settings are, so a profile switch shows that user's list.
/// </summary>
public class PairedDiveComputers
{
    private const string PAIRED_DIVE_COMPUTERS_KEY = "PairedDiveComputers";

    public static readonly PairedDiveComputers instance = new PairedDiveComputers();

    /// <summary>
    /// Raised when a computer is paired or renamed.
    /// </summary>
    public event EventHandler OnListChanged;

    private static string Key
    {
        get { return AccountManager.Instance.GetCurrentDataPath() + PAIRED_DIVE_COMPUTERS_KEY; }
    }

    /// <summary>
    /// The active profile's paired computers.
    /// </summary>
    public IEnumerable<DiveComputer> List()
    {
        var json = PlayerPrefs.GetString(Key, string.Empty);
        return string.IsNullOrEmpty(json)
            ? new List<DiveComputer>()
            : JsonConvert.DeserializeObject<List<DiveComputer>>(json);
    }

    /// <summary>
    /// Pairs the computer with the active profile; one already paired with the same serial number
    /// is replaced.
    /// </summary>
    public void Add(DiveComputer diveComputer)
    {
        var list = List().Where(x => x.SerialNumber != diveComputer.SerialNumber).ToList();
        list.Add(diveComputer);
        PlayerPrefs.SetString(Key, JsonConvert.SerializeObject(list));
        PlayerPrefs.Save();
        OnListChanged?.Invoke(this, EventArgs.Empty);
    }
}
