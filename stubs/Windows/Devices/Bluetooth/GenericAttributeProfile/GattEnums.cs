// Stand-in for the Windows Runtime's GATT enumerations (Windows.Devices.Bluetooth.GenericAttributeProfile).
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success = 0,
        Unreachable = 1,
        ProtocolError = 2,
        AccessDenied = 3,
    }

    /// <summary>
    /// Indicate (2) of the Windows Runtime enum is absent in this stub.
    /// </summary>
    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None = 0,
        Notify = 1,
    }

    public enum GattWriteOption
    {
        WriteWithResponse = 0,
        WriteWithoutResponse = 1,
    }
}
