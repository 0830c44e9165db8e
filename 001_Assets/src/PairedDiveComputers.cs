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

    private string _loadedKey;
    private List<DiveComputer> _diveComputers = new List<DiveComputer>();

    private static string Key
    {
        get { return AccountManager.Instance.GetCurrentDataPath() + PAIRED_DIVE_COMPUTERS_KEY; }
    }

    /// <summary>
    /// The active profile's paired computers.
    /// </summary>
    public IEnumerable<DiveComputer> List()
    {
        var key = Key;
        if (_loadedKey != key)
        {
            _loadedKey = key;
            var json = PlayerPrefs.GetString(key, string.Empty);
            _diveComputers = string.IsNullOrEmpty(json)
                ? new List<DiveComputer>()
                : JsonConvert.DeserializeObject<List<DiveComputer>>(json);
        }

        return _diveComputers.ToList();
    }

    /// <summary>
    /// Pairs the computer with the active profile; one already paired with the same serial number
    /// is replaced.
    /// </summary>
    public void Add(DiveComputer diveComputer)
    {
        var list = List().Where(x => x.SerialNumber != diveComputer.SerialNumber).ToList();
        list.Add(diveComputer);
        _diveComputers = list;
        PlayerPrefs.SetString(_loadedKey, JsonConvert.SerializeObject(list));
        PlayerPrefs.Save();
        OnListChanged?.Invoke(this, EventArgs.Empty);
    }
}
