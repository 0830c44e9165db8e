/*
 * Lists four progress states: uploading, downloading, disabled and no change.
 */
using Assets.Scripts.Persistence;
using Assets.Scripts.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList
{
    public enum ProgressStatus
    {
        UPLOADING,
        DOWNLOADING,
        DISABLED,
        NO_CHANGE
    }
}
