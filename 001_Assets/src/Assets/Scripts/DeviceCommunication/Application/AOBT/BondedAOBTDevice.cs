/*
 * Plain settable record of a device's id, name, connection state, last-seen time and firmware id,
 * language and version, with no behaviour of its own.
 */
using System;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public class BondedAOBTDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int ConnectionType { get; set; }
        public bool Connected { get; set; }
        public DateTime LastSeen { get; set; }
        public string FWID { get; set; }
        public string FirmwareLanguage { get; set; }
        public string FirmwareVersion { get; set; }
    }
}
