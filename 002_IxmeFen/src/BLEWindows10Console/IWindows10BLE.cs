using IxmeFen;
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;

namespace BLEWindows10Console
{
    /// <summary>
    /// The Windows 10 low energy link to a dive computer: finds it, subscribes to its notify
    /// characteristic and writes frames to it.
    /// </summary>
    public interface IWindows10BLE
    {
        /// <summary>
        /// Raised once notifications from the dive computer are subscribed.
        /// </summary>
        event EventHandler<SubscribeEventArgs> OnSubscribe;
        event EventHandler OnDisconnect;
        event EventHandler<LinkStatusErrorEventArgs> OnError;
        event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Raised with the device id when the address belongs to a classic device.
        /// </summary>
        event EventHandler<string> ConnectAsClassicInstead;

        /// <summary>
        /// Address 0 takes the first device that offers the dive computer service.
        /// </summary>
        void SetupBluetooth(ulong address);

        Task Write(byte[] data);
    }

    public class SubscribeEventArgs : EventArgs
    {
        public ulong address;

        public SubscribeEventArgs(ulong address)
        {
            this.address = address;
        }
    }
}
