/*
 * Connects to a dive computer over Bluetooth LE through an injected Windows 10 BLE helper, reports
 * progress as numbered link-status messages, and exchanges data in frames whose first two bytes
 * are the total frame count and the frame index. Connect parses a hex address and calls
 * StartWindows10BLE, which hooks the helper's events and starts setup; the helper's OnSubscribe
 * then leads to OnWindows10Connected, which attaches the receive handler and raises
 * DeviceConnected. Incoming frames are collected in shared counters and lists until the announced
 * count arrives, then sorted, stripped of headers and raised as one DataReceived payload. Send
 * cuts outgoing data into frames of at most NOTIFY_MTU bytes and writes them one by one, and
 * Disconnect raises DeviceDisconnected and then ends the process.
 */
using Microsoft.Win32;
using IxmeFen.SelviNor.@event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;

namespace IxmeFen.SelviNor.connection.windows10btle
{

    public class Btle10Connection : IDeviceConnection, ILinkStatusDispatcher
    {
        private enum ConnectionState
        {
            Disconnected,
            Discovering,
            Connecting,
            ConnectingPrevious,
            Connected,
            CheckDiveCAN,
        }

        // device connection events
        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;
        public event EventHandler<DataReceivedEventArgs> DataReceived;

        // link status events
        public event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;
        public event EventHandler<LinkStatusErrorEventArgs> LinkStatusError;

        // file transfer events
        public event EventHandler<TransferProgressEventArgs> TransferProgress;

        /// <summary>
        /// Connect adds the delegate this event holds at that moment to the helper's
        /// ConnectAsClassicInstead event, so only handlers attached before Connect is called are
        /// forwarded.
        /// </summary>
        public event EventHandler<string> ConnectoToClassicInstead;

        private GattDeviceService accService;
        /// <summary>
        /// Target of write(), which Send uses when the registry does not report Windows 10.
        /// </summary>
        private GattCharacteristic accConfig;

        

        /// <summary>
        /// Set to Discovering when scanning starts, then to Connecting and Connected once the
        /// helper reports a subscription.
        /// </summary>
        private Btle10Connection.ConnectionState _connectionState;

        List<byte> _bt_receiveDataBuffer;
        /// <summary>
        /// Each received frame is stored whole, header included, until the count announced in byte
        /// 0 is reached.
        /// </summary>
        List<List<byte>> _bt_receiveDataBuffer_List;
        /// <summary>
        /// Concatenated payloads of the sorted frames, raised as one message.
        /// </summary>
        List<byte> _bt_receiveDataBuffer2;
        /// <summary>
        /// These three fields are static, so every instance shares them, and Setup in any new
        /// instance resets them.
        /// </summary>
        static int numberOfFramesReceived;
        static int currentFrame;
        static bool inTransferProgress;

        private byte[] dataToSend;
        private int sendDataIndex;
        /// <summary>
        /// Frame size in bytes including the two-byte header, so one frame carries at most 57
        /// payload bytes.
        /// </summary>
        public const int NOTIFY_MTU = 59;


        private int _checkProtocolCount;
        /// <summary>
        /// Set to 2 by Setup and again on connect, and exposed through DeviceTransportProtocol.
        /// </summary>
        private int _deviceTransportProtocol;

        private StreamWatcher responseStream;

        public BLEWindows10Console.IWindows10BLE _windows10Bluetooth;

        public Btle10Connection()
        {
            // Builds its own helper with an empty result collection.
            Setup(new BLEWindows10Console.Windows10BLE() { ResultCollection = new System.Collections.ObjectModel.ObservableCollection<DeviceEnumeration.DeviceInformationDisplay>() });
        }

        public Btle10Connection(BLEWindows10Console.IWindows10BLE windows10Bluetooth)
        {
            Setup(windows10Bluetooth);
        }

        private void Setup(BLEWindows10Console.IWindows10BLE windows10Bluetooth)
        {
            currentFrame = 0;
            numberOfFramesReceived = 0;
            _bt_receiveDataBuffer2 = new List<byte>();
            _bt_receiveDataBuffer_List = new List<List<byte>>();
            inTransferProgress = false;
            sendDataIndex = 0;

            _connectionState = Btle10Connection.ConnectionState.Disconnected;
            _deviceTransportProtocol = 2;

            _windows10Bluetooth = windows10Bluetooth;
        }


        public void GetOperatingSystem()
        {
            Console.WriteLine("OSVersion: {0}", System.Environment.OSVersion);

        }

        /// <summary>
        /// Each call adds another set of handlers to the helper, so calling it twice makes each
        /// helper event run its handler twice.
        /// </summary>
        public void StartWindows10BLE(ulong address)
        {
            _connectionState = ConnectionState.Discovering;
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("110,Scanning for dive computer..."));


            _windows10Bluetooth.OnSubscribe += (sender, arg) => { OnWindows10Connected(arg.address); };
            // The helper's disconnect goes to Disconnect, which exits the process.
            _windows10Bluetooth.OnDisconnect += (sender, e) => { Disconnect(); };
            _windows10Bluetooth.OnError += (sender, e) => { ScanningFailed(e, address); };
            _windows10Bluetooth.SetupBluetooth(address);
           


        }

        private void ScanningFailed(LinkStatusErrorEventArgs e, ulong address)
        {
            OnLinkStatusError(e);

        }


        /// <summary>
        /// The state moves to Connecting and then Connected with no wait between, and the status
        /// messages are raised in this order.
        /// </summary>
        public void OnWindows10Connected(ulong address)
        {
            _windows10Bluetooth.ValueChanged += bluetoothClient_OnData;

            OnLinkStatusInfo(new LinkStatusInfoEventArgs("115,Scan found dive computer."));
            _connectionState = ConnectionState.Connecting;

            OnLinkStatusInfo(new LinkStatusInfoEventArgs("100,Connecting to dive computer..."));

            _connectionState = ConnectionState.Connected;

            // X12 prints the address as 12 uppercase hex digits, e.g. 0x1A2B3C4D5E6F gives
            // "1A2B3C4D5E6F".
            OnLinkStatusInfo(new LinkStatusInfoEventArgs(String.Format("120,Connected to [{0}]", address.ToString("X12"))));
            OnLinkStatusInfo(new LinkStatusInfoEventArgs(string.Format("106,Dive CAN connection to dive computer.")));
            _deviceTransportProtocol = 2;
            OnDeviceConnected(new EventArgs());
        }
        

        private bool isWindows10()
        {
            // True only when the ProductName value under this key starts with "Windows 10"; Send
            // reads it again for every frame.
            var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            var productName = (string)key.GetValue("ProductName");
            return productName.StartsWith("Windows 10");
        }

        private void bluetoothClient_OnData(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            byte[] data = args.CharacteristicValue.ToArray();
            // Frames shorter than the two header bytes are dropped without touching the receive
            // state.
            if ((data == null) || (data.Length < 2))
            {
                System.Diagnostics.Trace.TraceInformation("[BluetoothConnection] Received empty packet.");
                return;
            }

            // The total used by the checks below comes from this frame's byte 0, so each arriving
            // frame's own header decides completion or discard.
            byte[] bt_header = new byte[2];
            bt_header[0] = data[0];
            bt_header[1] = data[1];

            byte[] value = new byte[data.Length - 2];
            Array.Copy(data, 2, value, 0, data.Length - 2);


            // Both branches store and count the frame; only the first also marks a transfer as
            // started.
            if (!inTransferProgress)
            {
                inTransferProgress = true;
                _bt_receiveDataBuffer_List.Add(new List<byte>(data));
                numberOfFramesReceived++;
            }
            else//in progress
            {
                _bt_receiveDataBuffer_List.Add(new List<byte>(data));
                numberOfFramesReceived++;
            }

            // Example: two frames announcing 3 are stored, then a frame announcing 1 arrives; the
            // count 3 exceeds 1, so all three are dropped and the state reset.
            if (numberOfFramesReceived > bt_header[0])
            {
                System.Diagnostics.Trace.TraceInformation("[BluetoothConnection] Frame count exceeds announced total, discarding partial message.");
                currentFrame = 0;
                numberOfFramesReceived = 0;
                _bt_receiveDataBuffer2 = new List<byte>();
                _bt_receiveDataBuffer_List = new List<List<byte>>();
                inTransferProgress = false;
                return;
            }

            // Reached when, for example, the third frame of a message announcing 3 frames is
            // counted.
            if ((numberOfFramesReceived == bt_header[0]))
            {
                //Sort datalist first.
                List<List<byte>> sortedFrames = _bt_receiveDataBuffer_List.OrderBy(o => o[1]).ToList();

                // Frames are ordered by their index byte, stable for equal indices, and each loses
                // its two header bytes; frames with 57, 57 and 6 payload bytes give a 120-byte
                // message.
                for (int i = 0; i < sortedFrames.Count; i++)
                {
                    List<byte> frame = sortedFrames[i];
                    List<byte> payload = new List<byte>();
                    payload = frame.GetRange(2, frame.Count - 2);
                    _bt_receiveDataBuffer2.AddRange(payload);
                }

                System.Diagnostics.Trace.TraceInformation("[BluetoothConnection] Received data of length " + _bt_receiveDataBuffer2.Count);
                OnDataReceived(new DataReceivedEventArgs(_bt_receiveDataBuffer2.ToArray<byte>()));
                // Receive state is cleared only after DataReceived handlers return, so the next
                // message starts from empty lists.
                currentFrame = 0;
                numberOfFramesReceived = 0;
                _bt_receiveDataBuffer2 = new List<byte>();
                _bt_receiveDataBuffer_List = new List<List<byte>>();
                inTransferProgress = false;
            }



        }

        public async Task<GattCommunicationStatus> write(byte[] data)
        {
            // Writes without waiting for a response and returns the status reported by the
            // characteristic.
            GattCommunicationStatus status = await accConfig.WriteValueAsync(data.AsBuffer(),GattWriteOption.WriteWithoutResponse);
            return status;
        }

        /// <summary>
        /// Being async void, callers cannot await completion; null or empty data sends nothing.
        /// </summary>
        public async void Send(byte[] data)
        {
            if ((data != null) && (data.Length > 0))
            {

                int totalNumberFrames = 1;
                int frameIndex = 0;
                dataToSend = data;
                sendDataIndex = 0;
                

                // Data of 57 bytes or fewer fits in a single frame, so the count stays 1.
                if (dataToSend.Length > 57)
                {
                    // For example, 120 bytes gives (120 + 56)/57 = 3 frames, carrying 57, 57 and 6
                    // payload bytes.
                    totalNumberFrames = (dataToSend.Length + 56) / 57;
                }

                while (sendDataIndex < dataToSend.Length)
                {



                    // Remaining bytes plus the header, capped at 59; for 120 bytes the frames are
                    // 59, 59 and 8 bytes long.
                    int notificationSize = dataToSend.Length - sendDataIndex + 2;
                    if (notificationSize > NOTIFY_MTU)
                        notificationSize = NOTIFY_MTU;
                    byte[] bt_data = new byte[notificationSize - 2];
             
                    Array.Copy(dataToSend, sendDataIndex, bt_data, 0, notificationSize-2);

                    byte[] bt_header = new byte[2];
                    // Count and index are cast to byte, keeping only their low 8 bits.
                    bt_header[0] = (byte)totalNumberFrames;
                    bt_header[1] = (byte)frameIndex;
                    frameIndex++;
                    byte[] value = new byte[notificationSize];
                    bt_header.CopyTo(value, 0);
                    bt_data.CopyTo(value, bt_header.Length);


                    sendDataIndex += notificationSize - 2;
                    // Each write is awaited before the next frame is built, so frames go out in
                    // index order.
                    if (isWindows10())
                    {
                        //Regular windows 10
                        await _windows10Bluetooth.Write(value);
                    }
                    else
                    {
                        await write(value);

                    }

                }



            }
        }

        public int DeviceTransportProtocol
        {
            get
            {
                return _deviceTransportProtocol;
            }
        }

        public void Disconnect()
        {

            // DeviceDisconnected handlers run synchronously before Environment.Exit ends the whole
            // process with code 0.
            System.Diagnostics.Trace.TraceInformation("[BluetoothConnection] Bluetooth connection disconnected.");
            OnDeviceDisconnected(new EventArgs());
            System.Environment.Exit(0);
        }

        public void Connect(string deviceid)
        {
            _windows10Bluetooth.ConnectAsClassicInstead += ConnectoToClassicInstead;
            try
            {
                // The id is read as hex; if parsing or the first start throws, StartWindows10BLE
                // is called again with address 0.
                ulong address = Convert.ToUInt64(deviceid, 16);
                StartWindows10BLE(address);

            }
            catch (Exception)
            {
                StartWindows10BLE(0);
            }

        }

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static String ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }

        

        private void OnDeviceConnected(EventArgs e)
        {
            // With no subscribers the null-conditional call does nothing; the other raise helpers
            // below work the same way.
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

        private void OnTransferProgress(TransferProgressEventArgs e)
        {
            TransferProgress?.Invoke(this, e);
        }

        /// <summary>
        /// An empty id selects every device exposing the GATT service with this fixed UUID,
        /// otherwise only devices matching the parsed address, and each is passed to
        /// UnpairIfNeeded.
        /// </summary>
        public async void UnPair(string deviceid)
        {
            System.Console.WriteLine("[Bluetooth] Searching for devices to unpair.");

            try
            {
                if(deviceid != string.Empty)
                {
                    ulong deviceAddress = Convert.ToUInt64(deviceid, 16);

                    DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(BluetoothDevice.GetDeviceSelectorFromBluetoothAddress(deviceAddress));

                    foreach (var item in devices)
                    {
                        System.Console.WriteLine("[Bluetooth] Unpairing: " + item.Id);
                        await BLEWindows10Console.Windows10BLE.UnpairIfNeeded(item);
                    }
                }
                else
                {
                    DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(new Guid("FE25C237-0ECE-443C-B0AA-E02033E7029D")));
                    foreach (var item in devices)
                    {
                        System.Console.WriteLine("[Bluetooth] Unpairing: " + item.Id);
                        await BLEWindows10Console.Windows10BLE.UnpairIfNeeded(item);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the search or unpairing ends here with this parse message, and
                // the final message is printed either way.
                System.Console.WriteLine("[Bluetooth] Parsing bluetooth address failed. Please check input.");

            }
            System.Console.WriteLine("[Bluetooth] Finished Unpairing. Please close the program.");

        }

    }
}
