// Stand-in for the Windows Runtime's DevicePairingResult and DeviceUnpairingResult.
namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// Lacks the Windows Runtime ProtectionLevelUsed property.
    /// </summary>
    public class DevicePairingResult
    {
        internal DevicePairingResult(DevicePairingResultStatus status)
        {
            Status = status;
        }

        public DevicePairingResultStatus Status { get; }
    }

    public class DeviceUnpairingResult
    {
        internal DeviceUnpairingResult(DeviceUnpairingResultStatus status)
        {
            Status = status;
        }

        public DeviceUnpairingResultStatus Status { get; }
    }
}
