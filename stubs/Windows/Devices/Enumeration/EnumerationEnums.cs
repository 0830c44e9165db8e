// Stand-in for the Windows Runtime's enumeration and pairing enumerations (Windows.Devices.Enumeration).
using System;

namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// Lacks the Windows Runtime's Stopping (3) and Aborted (5).
    /// </summary>
    public enum DeviceWatcherStatus
    {
        Created = 0,
        Started = 1,
        EnumerationCompleted = 2,
        Stopped = 4,
    }

    public enum DeviceInformationKind
    {
        Unknown = 0,
        AssociationEndpoint = 5,
    }

    [Flags]
    public enum DevicePairingKinds
    {
        None = 0,
        ConfirmOnly = 1,
        DisplayPin = 2,
        ProvidePin = 4,
        ConfirmPinMatch = 8,
    }

    public enum DevicePairingProtectionLevel
    {
        EncryptionAndAuthentication = 3,
    }

    public enum DevicePairingResultStatus
    {
        Paired = 0,
        AlreadyPaired = 3,
        AuthenticationFailure = 9,
    }

    public enum DeviceUnpairingResultStatus
    {
        Unpaired = 0,
        AlreadyUnpaired = 1,
    }
}
