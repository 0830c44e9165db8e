// Stand-in for Windows.Devices.Bluetooth.GenericAttributeProfile.GattValueChangedEventArgs.
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    /// <summary>
    /// Lacks the Windows Runtime Timestamp property.
    /// </summary>
    public class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer characteristicValue)
        {
            CharacteristicValue = characteristicValue;
        }

        public IBuffer CharacteristicValue { get; }
    }
}
