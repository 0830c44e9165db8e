using InTheHand.Net;
using IxmeFen.SelviNor.@event;
using System;
using System.Diagnostics;
using System.IO;

namespace IxmeFen.SelviNor.connection.bluetooth
{
    /// <summary>
    /// Carries messages over the serial port service of a classic Bluetooth device. Bytes go to
    /// the stream as they are, without the low-energy frame headers, and whatever the stream
    /// delivers is raised as it arrives.
    /// </summary>
    public class BluetoothConnection : IDeviceConnection, ILinkStatusDispatcher
    {
        /// <summary>
        /// The serial port profile's service id.
        /// </summary>
        public static readonly Guid SERIAL_PORT_SERVICE = new Guid("00001101-0000-1000-8000-00805F9B34FB");

        // device connection events
        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;
        public event EventHandler<DataReceivedEventArgs> DataReceived;

        // link status events
        public event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;
        public event EventHandler<LinkStatusErrorEventArgs> LinkStatusError;

        // file transfer events
        public event EventHandler<TransferProgressEventArgs> TransferProgress;

        private readonly IBluetoothService _bluetoothService;
        private Stream _stream;
        private StreamWatcher _responseStream;

        public BluetoothConnection(IBluetoothService bluetoothService)
        {
            _bluetoothService = bluetoothService;
        }

        /// <summary>
        /// DiveCAN, as over the low-energy links.
        /// </summary>
        public int DeviceTransportProtocol
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// The device id is the device's address in hexadecimal. A device that is not bonded, out
        /// of range or without the serial port service is reported as 160.
        /// </summary>
        public void Connect(string deviceid)
        {
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("100,Connecting to dive computer..."));
            ulong address;
            try
            {
                address = Convert.ToUInt64(deviceid, 16);
                _bluetoothService.Connect(new BluetoothAddress(address), SERIAL_PORT_SERVICE);
                _stream = _bluetoothService.GetStream();
            }
            catch (Exception e)
            {
                Trace.TraceInformation("[BluetoothConnection] Connect failed: " + e.Message);
                OnLinkStatusError(new LinkStatusErrorEventArgs("160,Connect to dive computer failed."));
                return;
            }
            _responseStream = new StreamWatcher(_stream);
            _responseStream.DataReceived += (sender, e) => OnDataReceived(e);
            _responseStream.Closed += (sender, e) => OnDeviceDisconnected(new EventArgs());
            _responseStream.Start();
            OnLinkStatusInfo(new LinkStatusInfoEventArgs(String.Format("120,Connected to [{0}]", address.ToString("X12"))));
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("106,Dive CAN connection to dive computer."));
            OnDeviceConnected(new EventArgs());
        }

        public void Send(byte[] data)
        {
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }

        /// <summary>
        /// Closing the link ends the stream, and the watcher then raises DeviceDisconnected.
        /// </summary>
        public void Disconnect()
        {
            Trace.TraceInformation("[BluetoothConnection] Bluetooth connection disconnected.");
            _bluetoothService.Disconnect();
        }

        public void UnPair(string deviceid)
        {
            _bluetoothService.RemoveDevice(new BluetoothAddress(Convert.ToUInt64(deviceid, 16)));
        }

        private void OnDeviceConnected(EventArgs e)
        {
            DeviceConnected?.Invoke(this, e);
        }

        private void OnDeviceDisconnected(EventArgs e)
        {
            DeviceDisconnected?.Invoke(this, e);
        }

        private void OnDataReceived(DataReceivedEventArgs e)
        {
            DataReceived?.Invoke(this, e);
        }

        private void OnLinkStatusInfo(LinkStatusInfoEventArgs e)
        {
            LinkStatusInfo?.Invoke(this, e);
        }

        private void OnLinkStatusError(LinkStatusErrorEventArgs e)
        {
            LinkStatusError?.Invoke(this, e);
        }
    }
}
