/*
 * Carries bytes to and from a device over an already-open stream socket. The constructor wraps the
 * socket in a reader and writer, then starts readLoop in the background. readLoop keeps reading
 * while the device reports Connected and cuts the byte stream into frames at each SLIP_END byte.
 * Finished frames go into a list guarded by _btFrameBufferLock, and OnFrameReady fires once per
 * frame. readFrameAsync polls that list on the caller's side, SendAsync writes bytes as given
 * without framing, and Disconnect disposes the reader, writer, socket and device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using TELRELOR.DeviceCommunication.DataLink;
using TELRELOR.DeviceCommunication.Discovery;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink;

namespace TELRELOR.DeviceCommunication.DataLink.BluetoothClassic.Windows10
{
    /// <summary>
    /// Classic RFCOMM-style link over a stream socket: a background loop collects bytes and queues
    /// a frame at each SLIP_END byte.
    /// </summary>
    public class Win10BTClassicDatalink : IDiveComputerDataLink
    {
        /// <summary>
        /// Polling interval for readFrameAsync, so a 1000 ms wait checks the queue about 10 times.
        /// </summary>
        public const int TASK_DELAY_MS = 100;
        public const byte SLIP_END = 0xC0;
        /// <summary>
        /// Error code SendAsync returns for any exception while writing.
        /// </summary>
        private const int SLIP_ERROR = 1;

        private StreamSocket _socket;
        private BluetoothDevice _btDevice;
        private DataReader _reader;
        private DataWriter _writer;
        private readonly object _btFrameBufferLock;
        private List<byte[]> _btFrameBuffer;
        /// <summary>
        /// Bytes received since the last SLIP_END; only readLoop appends to it, so it can hold a
        /// partial frame between reads.
        /// </summary>
        private List<byte> _btFrameBufferChunk;
        /// <summary>
        /// Position of the next frame readFrameAsync hands out; frames stay in _btFrameBuffer and
        /// this index moves past them.
        /// </summary>
        private int _consumeIndex;

        public event EventHandler<string> OnDeviceDisconnected;

        public Win10BTClassicDatalink(BluetoothDevice btDevice, StreamSocket socket)
        {
            _btFrameBufferLock = new object();
            _btFrameBuffer = new List<byte[]>();
            _btFrameBufferChunk = new List<byte>();

            _btDevice = btDevice;
            _socket = socket;

            // Partial lets LoadAsync complete as soon as any bytes arrive instead of waiting for
            // the full requested count.
            _reader = new DataReader(_socket.InputStream) {InputStreamOptions = InputStreamOptions.Partial};
            _writer = new DataWriter(_socket.OutputStream);

            // Not awaited; the loop ends by itself once the device stops reporting Connected.
            Task.Run(async () => { await readLoop(); });

            _btDevice.ConnectionStatusChanged += (sender, args) =>
            {
                Debug.WriteLine($"Connection Status changed! {_btDevice.ConnectionStatus} ");
                if (_btDevice.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                    OnDeviceDisconnected?.Invoke(this, _btDevice.BluetoothAddress.ToString("X"));
            };
        }

        public async Task<DataLinkSendResult> SendAsync(byte[] bytes)
        {
            try
            {
                _writer.WriteBytes(bytes);
                // WriteBytes only stages the bytes in the writer; StoreAsync pushes them to the
                // socket, and a failure there is reported as SLIP_ERROR.
                await _writer.StoreAsync();
            }
            catch (Exception ex)
            {
                return new DataLinkSendResult
                {
                    Success = false,
                    ErrorMessage = $"Exception sending: {ex}",
                    ErrorCode = SLIP_ERROR
                };
            }

            return new DataLinkSendResult {Success = true};
        }

        public async Task readLoop()
        {
            Exception ex = null;
            while (_btDevice.ConnectionStatus == BluetoothConnectionStatus.Connected)
            {
                uint _BufferSize = 0x100;
                var _BytesList = new List<byte>();
                try
                {
                    // Reads at most 0x100 bytes per pass; after an exception _BytesList stays
                    // empty and the loop retries while the device is still connected.
                    await _reader.LoadAsync(_BufferSize);
                    var readBuffer = _reader.ReadBuffer(_reader.UnconsumedBufferLength);

                    
                    byte[] data = readBuffer.ToArray();

                    _BytesList.AddRange(data);
                }
                catch (Exception err)
                {
                    ex = err;
                }
                
                // A frame is closed at each SLIP_END byte, so one read may close several frames
                // and leave the start of the next one in the chunk.
                foreach (var b in _BytesList)
                {
                    _btFrameBufferChunk.Add(b);
                    if (b != SLIP_END)
                        continue;
                    lock (_btFrameBufferLock)
                    {
                        // The stored frame keeps its trailing SLIP_END: bytes 01 02 C0 03 store
                        // [01 02 C0] and leave [03] in the chunk.
                        _btFrameBuffer.Add(_btFrameBufferChunk.ToArray());
                        _btFrameBufferChunk = new List<byte>();
                    }

                    OnFrameReady?.Invoke(this, EventArgs.Empty);
                }
            }
            

            Debug.WriteLine("Stopping read loop because we aren't connected anymore!");
        }

        public async Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs)
        {
            DateTime start = DateTime.Now;

            while (DateTime.Now - start < TimeSpan.FromMilliseconds(timeoutMs))
            {
                lock (_btFrameBufferLock)
                {
                    // Frames are never removed, so there is an unread frame only when the count
                    // exceeds _consumeIndex.
                    if (_btFrameBuffer.Count > _consumeIndex)
                    {
                        byte[] packet = _btFrameBuffer[_consumeIndex];
                        _consumeIndex++;
                        return new DataLinkReadResult<byte[]> {Success = true, Data = packet};
                    }

                    // Queued frames are returned before a disconnect is reported, so data read
                    // before the link dropped can still be drained.
                    if (_btDevice.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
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

            // A zero or negative timeoutMs skips the loop and reaches this code 10 result at once.
            return new DataLinkReadResult<byte[]>
            {
                ErrorMessage = "Timeout exceeded",
                Success = false,
                ErrorCode = 10
            };
        }
        public async Task<DisconnectFromDiveComputerResult> Disconnect()
        {
            // Code 12 is returned without disposing anything.
            if (_btDevice.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                return new DisconnectFromDiveComputerResult
                {
                    Success = false,
                    ErrorMessage = "Computer Already Disconnected",
                    ErrorCode = 12
                };
            }

            _reader?.Dispose();
            _writer?.Dispose();
            _socket?.Dispose();
            _btDevice.Dispose();
            return new DisconnectFromDiveComputerResult() {Success = true};
        }

        public int ConnectionType => 1;
        public int ConnectionProtocol => 1;
        /// <summary>
        /// Counts every frame stored since construction, consumed ones included, because
        /// readFrameAsync advances _consumeIndex instead of removing frames.
        /// </summary>
        public int FramesReady => _btFrameBuffer.Count;
        public event EventHandler OnFrameReady;
    }
}
