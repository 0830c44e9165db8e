using System;
using Assets.Scripts.ManifestParser.Utility;
using IxmeFen;

/// <summary>
/// A dive computer the app knows: the connector's description of the device, plus the name the
/// user gave it.
/// </summary>
[Serializable]
public class DiveComputer : DiveCANDeviceVO
{
    public string FriendlyName;

    /// <summary>
    /// The user's name for the computer, else its serial number.
    /// </summary>
    public string FriendlyNameOrSerialNumber()
    {
        return string.IsNullOrEmpty(FriendlyName) ? SerialNumber : FriendlyName;
    }

    /// <summary>
    /// The user's name for the computer, else its model's name.
    /// </summary>
    public string FriendlyNameOrModelName()
    {
        return string.IsNullOrEmpty(FriendlyName) ? this.ModelName() : FriendlyName;
    }
}
