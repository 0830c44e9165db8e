// Stand-in for a remote Bluetooth device in range of the simulated radio: its address, name, link
// type, class of device, PIN and bonding, its connection state and the dive computer behind it.
using System;
using DiveComputerSimulator;
using Windows.Devices.Bluetooth;

namespace Windows.Radio
{
    internal class SimulatedDevice
    {
        public const string LE_PROTOCOL_ID = "bb7bb05e-5972-42b5-94fc-76eaa7084d49";
        public const string CLASSIC_PROTOCOL_ID = "e0cbf06c-cd8b-4647-bb8a-263b43f0f974";

        private readonly Lazy<SimulatedDiveComputer> _diveComputer = new Lazy<SimulatedDiveComputer>(() => new SimulatedDiveComputer());
        private RfcommLink _rfcommLink;

        public ulong Address { get; set; }
        public string Name { get; set; }
        public bool IsLowEnergy { get; set; }
        public uint ClassOfDevice { get; set; }
        public string Pin { get; set; }
        public bool Bonded { get; set; }
        public BluetoothConnectionStatus ConnectionStatus { get; private set; }

        /// <summary>
        /// Raised after ConnectionStatus changes; every API object of this device re-raises it.
        /// </summary>
        public event Action StatusChanged;

        public string Id => (IsLowEnergy ? "BluetoothLE" : "Bluetooth") + "#Dev_" + Address.ToString("x12");

        public Guid ProtocolId => Guid.Parse(IsLowEnergy ? LE_PROTOCOL_ID : CLASSIC_PROTOCOL_ID);

        /// <summary>
        /// Hands bytes from the link to the dive computer and returns its whole replies.
        /// </summary>
        public byte[] Exchange(byte[] data)
        {
            lock (_diveComputer)
            {
                return _diveComputer.Value.Receive(data);
            }
        }

        /// <summary>
        /// Opens the serial stream of a classic device; a stream opened before is closed.
        /// </summary>
        public RfcommLink OpenRfcomm()
        {
            _rfcommLink?.Close();
            _rfcommLink = new RfcommLink(this);
            SetStatus(BluetoothConnectionStatus.Connected);
            return _rfcommLink;
        }

        public void SetStatus(BluetoothConnectionStatus status)
        {
            if (status == BluetoothConnectionStatus.Disconnected)
            {
                _rfcommLink?.Close();
                _rfcommLink = null;
            }
            if (ConnectionStatus == status) return;
            ConnectionStatus = status;
            StatusChanged?.Invoke();
        }

        /// <summary>
        /// The value of one AQS property of this device, in the form selectors compare.
        /// </summary>
        public string AqsValue(string property)
        {
            switch (property)
            {
                case "System.Devices.Aep.ProtocolId": return ProtocolId.ToString("B");
                case "System.Devices.Aep.IsConnected": return Aqs.Boolean(ConnectionStatus == BluetoothConnectionStatus.Connected);
                case "System.Devices.Aep.IsPaired": return Aqs.Boolean(Bonded);
                case "System.DeviceInterface.Bluetooth.DeviceAddress": return Address.ToString("x12");
                default: return null;
            }
        }
    }
}
