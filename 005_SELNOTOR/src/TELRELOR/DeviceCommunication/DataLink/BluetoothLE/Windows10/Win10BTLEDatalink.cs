/*
 * Carries bytes to and from a device through one GATT characteristic. Outgoing data is split by
 * BluetoothLeChunker to fit the session's maximum PDU size and written chunk by chunk without
 * response. Incoming notifications reach OnBtleValueChanged, which feeds them to a
 * BluetoothLEChunkedReceiveBuffer until it reports Complete, then queues the assembled frame under
 * _btFrameBufferLock and raises OnFrameReady. readFrameAsync polls that queue and removes frames
 * in arrival order, and Disconnect drops the characteristic reference and disposes the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using TELRELOR.DeviceCommunication.DataLink;
using SELNOTOR.DeviceCommunication.DataLink.BluetoothLE.Helpers.BluetoothLEChunking;
using TELRELOR.DeviceCommunication.Discovery;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink;

namespace TELRELOR.DeviceCommunication.DataLink.BluetoothLE.Windows10
{
    public class Win10BTLEDatalink : IDiveComputerDataLink
    {
        /// <summary>
        /// Error code for a send whose chunking produced no chunks, alongside codes 2, 3, 4 and 9
        /// returned elsewhere in SendAsync.
        /// </summary>
        public const int CHUNK_FAIL = 0x0D;
        public const int TASK_DELAY_MS = 100;
        public const int HEADER_BYTES = 2;

        private BluetoothLEDevice _bluetoothLEDevice;
        private GattCharacteristic _shearwaterCharacteristic;
        private readonly object _btFrameBufferLock;
        private List<byte[]> _btFrameBuffer;
        /// <summary>
        /// Collects notification chunks for the frame in progress; it is swapped for a new instance
        /// each time a frame completes.
        /// </summary>
        private BluetoothLEChunkedReceiveBuffer _bluetoothLeChunkedReceiveBuffer;

        public event EventHandler<string> OnDeviceDisconnected;

        public Win10BTLEDatalink(BluetoothLEDevice bluetoothLEDevice, GattCharacteristic gattCharacteristic, int connectionProtocol)
        {
            _btFrameBufferLock = new object();
            _btFrameBuffer = new List<byte[]>();
            _bluetoothLeChunkedReceiveBuffer = new BluetoothLEChunkedReceiveBuffer();

            _bluetoothLEDevice = bluetoothLEDevice;
            _shearwaterCharacteristic = gattCharacteristic;
            // Stored as given and exposed unchanged, unlike ConnectionType, which is fixed at 2.
            ConnectionProtocol = connectionProtocol;

            // Subscribing here means notifications arriving before any read are still assembled
            // and queued.
            _shearwaterCharacteristic.ValueChanged += OnBtleValueChanged;

            _bluetoothLEDevice.ConnectionStatusChanged += (sender, args) =>
            {
                if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                    OnDeviceDisconnected?.Invoke(this, sender.BluetoothAddress.ToString("X"));
            };
        }

        public async Task<DataLinkSendResult> SendAsync(byte[] bytes)
        {
            // Code 9 when there is no device; no chunking or write is attempted.
            if (_bluetoothLEDevice == null)
                return new DataLinkSendResult
                {
                    Success = false,
                    ErrorCode = 0x09,
                    ErrorMessage = "Device is disconnected. Cannot send data"
                };

            List<byte[]> chunks = null;

            // Chunk size is bounded by the MaxPduSize of the characteristic's GATT session, so a
            // larger payload becomes several writes.
            chunks = BluetoothLeChunker.ChunkData(bytes,
                _shearwaterCharacteristic.Service.Session.MaxPduSize);

            if (chunks == null || chunks.Count == 0)
                return new DataLinkSendResult
                {
                    Success = false,
                    ErrorMessage = "[DataLink] Data Not Chunked",
                    ErrorCode = CHUNK_FAIL
                };

            foreach (var chunk in chunks)
            {
                // With WriteWithoutResponse the device sends no acknowledgement for each chunk.
                var writeStatus = await _shearwaterCharacteristic.WriteValueAsync(chunk.AsBuffer(), GattWriteOption.WriteWithoutResponse);
                // The first failing chunk ends the send; chunks written before it are not taken
                // back, so the device may already hold part of the message.
                switch (writeStatus)
                {
                    case GattCommunicationStatus.Success:
                        continue;
                    case GattCommunicationStatus.Unreachable:
                        return new DataLinkSendResult
                        {
                            Success = false,
                            ErrorMessage = "[DataLink] Device is unreachable",
                            ErrorCode = 2
                        };
                    case GattCommunicationStatus.ProtocolError:
                        return new DataLinkSendResult
                        {
                            Success = false,
                            ErrorMessage = "[DataLink] Protocol Error",
                            ErrorCode = 4
                        };
                    case GattCommunicationStatus.AccessDenied:
                        return new DataLinkSendResult
                        {
                            Success = false,
                            ErrorMessage = "[DataLink] Access Denied",
                            ErrorCode = 3
                        };
                    // Any other status throws instead of returning a result.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return new DataLinkSendResult {Success = true};
        }

        public async Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs)
        {
            DateTime start = DateTime.Now;

            while (DateTime.Now - start < TimeSpan.FromMilliseconds(timeoutMs))
            {
                lock (_btFrameBufferLock)
                {
                    // Frames leave the list as they are read, so index 0 is always the oldest
                    // unread frame.
                    if (_btFrameBuffer.Count > 0)
                    {
                        var packet = _btFrameBuffer[0];
                        _btFrameBuffer.RemoveAt(0);
                        return new DataLinkReadResult<byte[]> {Success = true, Data = packet};
                    }

                    // Checked only when the queue is empty, so queued frames are still handed out
                    // after the link drops.
                    if (_bluetoothLEDevice.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                    {
                        return new DataLinkReadResult<byte[]>
                        {
                            ErrorMessage = "Dive Computer Disconnected",
                            Success = false,
                            ErrorCode = 11
                        };
                    }
                }

                await Task.Delay(TASK_DELAY_MS);
            }

            // Reached after timeoutMs passes without a frame; a zero or negative timeoutMs comes
            // here immediately.
            return new DataLinkReadResult<byte[]>
            {
                ErrorMessage = "Timeout exceeded",
                Success = false,
                ErrorCode = 10
            };
        }

        private async void OnBtleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            _bluetoothLeChunkedReceiveBuffer.OnData(args.CharacteristicValue.ToArray());

            // Partial frames stay in the receive buffer until a later notification completes them.
            if (!_bluetoothLeChunkedReceiveBuffer.Complete) return;

            lock (_btFrameBufferLock)
            {
                // Data is taken and the buffer replaced inside the lock, so the next notification
                // starts a fresh frame.
                _btFrameBuffer.Add(_bluetoothLeChunkedReceiveBuffer.Data);
                _bluetoothLeChunkedReceiveBuffer = new BluetoothLEChunkedReceiveBuffer();
            }

            // Raised outside the lock, once per completed frame.
            OnFrameReady?.Invoke(this, EventArgs.Empty);
        }

        public async Task<DisconnectFromDiveComputerResult> Disconnect()
        {
            // The characteristic reference is cleared before the status check, so it is dropped
            // even when code 12 is returned.
            _shearwaterCharacteristic = null;
            if (_bluetoothLEDevice.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                return new DisconnectFromDiveComputerResult
                {
                    Success = false,
                    ErrorMessage = "Computer Already Disconnected",
                    ErrorCode = 12
                };
            }

            _bluetoothLEDevice.Dispose();
            return new DisconnectFromDiveComputerResult() {Success = true};
        }
        public int ConnectionType => 2;
        public int ConnectionProtocol { get; }
        /// <summary>
        /// Counts only unread frames, since readFrameAsync removes each frame it returns.
        /// </summary>
        public int FramesReady => _btFrameBuffer.Count;
        public event EventHandler OnFrameReady;
    }
}
