// Stand-in for Windows.Devices.Enumeration.DevicePairingRequestedEventArgs of the Windows Runtime.
namespace Windows.Devices.Enumeration
{
    public class DevicePairingRequestedEventArgs
    {
        internal DevicePairingRequestedEventArgs(DevicePairingKinds pairingKind)
        {
            PairingKind = pairingKind;
        }

        public DevicePairingKinds PairingKind { get; }

        /// <summary>
        /// The PIN to show or confirm; null when the device asks for one.
        /// </summary>
        public string Pin => null;

        internal string AcceptedPin { get; private set; }

        public void Accept()
        {
        }

        public void Accept(string pin)
        {
            AcceptedPin = pin;
        }
    }
}
