using System;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList
{
    /// <summary>
    /// A row of the linked (bonded) devices list: the discovered device's fields, when it was last
    /// seen, its firmware id and the transfer running on it (Progress is complete and total).
    /// </summary>
    public class LinkedDeviceModel : DiscoveredDeviceModel
    {
        public string FirmwareInfo { get; set; }
        public DateTime LastSeen { get; set; }
        public bool Connected { get; set; }
        public ProgressStatus ProgressStatus { get; set; }
        public Tuple<float, float> Progress { get; set; }
    }
}
