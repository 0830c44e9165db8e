/*
 * Runs text commands against devices on a DiveCAN bus. SendCommand parses a command line, sets the
 * transport state and sends a first UDS request, wrapped in a DiveCAN link message, SLIP-encoded
 * and written to the connection. Replies arrive through DataReceived, are SLIP-decoded and parsed,
 * and are routed by _transportState to a handler for that command, which either sends the next
 * request or ends the command. Reading memory from a device (upload, compressed upload, manifest)
 * and writing a file to it (download) follow a request, transfer-data blocks, transfer-exit
 * sequence with a rolling block counter, while device listing walks a fixed chain of
 * read-by-identifier queries for each device found. Results go out as "code,text" strings on
 * LinkStatusInfo and LinkStatusError, progress goes out on TransferProgress and the end of a
 * command on CommandComplete. Only one command is tracked at a time, because all progress lives in
 * shared fields that each begin method resets.
 */
using DiveCANNetwork;
using DiveCANNetwork.DiveCAN;
using DiveCANNetwork.SLIP;
using DiveCANNetwork.UDS;
using IxmeFen.SelviNor.connection;
using IxmeFen.SelviNor.@event;
using Assets.Scripts.Utility;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Timers;

namespace IxmeFen
{
    /// <summary>
    /// A connection must be assigned through deviceConnection before commands are sent. The list,
    /// upload and manifest begin methods do nothing without one, and every sender calls its Send
    /// directly.
    /// </summary>
    public class DiveCANTransport : IDeviceTransport, ILinkStatusDispatcher
    {
        /// <summary>
        /// Command words are matched against the first token of SendCommand's line, which is
        /// lowercased before the switch, so "DeviceList" and "devicelist" both match.
        /// </summary>
        public const string DEVICE_LIST_CMD = "devicelist";
        public const string UPLOAD_CMD = "upload";
        public const string UPLOAD_COMPRESSED_CMD = "uploadcompressed";
        public const string MANIFEST_CMD = "manifest";
        public const string DOWNLOAD_CMD = "download";

        public const string RDBI_CMD = "rdbi";
        public const string WDBI_CMD = "wdbi";
        public const string UDS_CMD = "uds";

        /// <summary>
        /// Placeholders are put into each device entry when the bus device list arrives. They give
        /// the 405 summary text for hardware type and language when those queries are skipped after
        /// a negative reply.
        /// </summary>
        public const string MISSING_HARDWARE_TYPE = "xx-xx";
        public const string MISSING_LANGUAGE = "xx";//0x7878

        /// <summary>
        /// Source address put on every request this class sends. GATEWAY_CAN_ID is the value a
        /// target of 0x81 is rewritten to in sendDCLinkMessage.
        /// </summary>
        public const int CLIENT_CAN_ID = 0xFF;
        public const int GATEWAY_CAN_ID = 0x80;

        /// <summary>
        /// Capacity of the receive accumulator. A chunk that would push the held bytes past it
        /// makes everything held, plus that chunk, be thrown away.
        /// </summary>
        public const int RECEIVE_DATA_BUFFER_LENGTH = 2048;
        /// <summary>
        /// Fixed byte count requested and saved by the manifest command, which takes no size
        /// argument.
        /// </summary>
        public const int MANIFEST_SIZE = 1536;

        /// <summary>
        /// Format byte passed on in RequestUploadMessage. Only DATA_FORMAT_DEFAULT is tested in
        /// this class, and any other value makes the read a compressed transfer.
        /// </summary>
        public const byte DATA_FORMAT_COMPRESSED_V1 = 0x10;
        public const byte DATA_FORMAT_COMPRESSED_V2 = 0x20;
        public const byte DATA_FORMAT_DEFAULT = 0x00;

        /// <summary>
        /// In a compressed read, a received block whose last byte equals this value ends the
        /// transfer before the buffer is full.
        /// </summary>
        public const byte END_OF_COMPRESSED_DATA = 0x00;

        /// <summary>
        /// Only the device list command arms the timeout that uses this value, and each reply
        /// during the listing restarts it.
        /// </summary>
        public const int ONCOMPLETE_TIMEOUT_MS = 10000;

        /// <summary>
        /// Raised after the last info or error event of a command, whether it succeeded, failed or
        /// timed out. Listeners read the outcome from the status strings raised before it.
        /// </summary>
        public event EventHandler CommandComplete;
        public event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;
        public event EventHandler<LinkStatusErrorEventArgs> LinkStatusError;
        public event EventHandler<TransferProgressEventArgs> TransferProgress;

        public IDeviceConnection deviceConnection
        {
            // The property is write-only. The setter moves the DataReceived subscription from the
            // previous connection to the new one, so replies reach this handler once. Assigning
            // null unsubscribes from the current connection but leaves the field pointing at it.
            set
            {
                if (_deviceConnection != null)
                {
                    _deviceConnection.DataReceived -= deviceConnection_DataReceived;
                }
                if (value != null)
                {
                    _deviceConnection = value;
                    _deviceConnection.DataReceived += deviceConnection_DataReceived;
                }
            }
        }

        /// <summary>
        /// Selects which handler receives incoming UDS replies. Each begin or send method sets it
        /// before its first request.
        /// </summary>
        private TransportState _transportState = TransportState.DeviceList;
        /// <summary>
        /// Current step of the device list walk. nextDeviceList advances it and picks the
        /// identifier to read next.
        /// </summary>
        private DeviceListState _deviceListState; 
        /// <summary>
        /// Stage of a memory read (upload, compressed upload or manifest). Reply handlers on the
        /// read path refuse a reply that does not fit the current stage.
        /// </summary>
        private TransferState _transferState;
        private IDeviceConnection _deviceConnection;
        /// <summary>
        /// Count of bytes held in _receiveDataBuffer that have not yet decoded into a frame.
        /// </summary>
        private int _receiveDataBufferPos = 0;
        private byte[] _receiveDataBuffer = new byte[RECEIVE_DATA_BUFFER_LENGTH];
        /// <summary>
        /// For reads, this is the destination array, sized to the requested length and written to
        /// disk whole. For downloads, it holds the file contents being sent. _transferDataPos
        /// counts the bytes received or sent so far.
        /// </summary>
        private byte[] _transferData;
        private int _transferDataPos;
        /// <summary>
        /// Counter of the last TransferData request sent. It is incremented before each send and
        /// wraps from 0xFF to 0.
        /// </summary>
        private int _transferBlockCounter;
        /// <summary>
        /// On reads, this is the device's stated maximum block length, used to refuse larger
        /// blocks. On downloads, it is the stated maximum minus two, used as the payload size per
        /// block.
        /// </summary>
        private uint _transferMaxBlockLength;
        private string _transferFilePath;
        /// <summary>
        /// Devices found on the bus, filled in one query at a time. _deviceListPos indexes the
        /// device being queried.
        /// </summary>
        private DiveCANDeviceVO[] _deviceList;
        private int _deviceListPos;
        /// <summary>
        /// Address that the bus query and the per-device info queries go to, taken from the list
        /// command's target.
        /// </summary>
        private int _deviceListGatewayAddress;
        /// <summary>
        /// A new instance replaces this one on each start.
        /// </summary>
        private Timer _onCompleteTimer;

        /// <summary>
        /// Parses one space-separated line: the command word, a hex target address, then
        /// command-specific hex fields and, for file commands, a path that takes all remaining
        /// tokens. A parse failure, a wrong token count or an unknown word lands in the catch,
        /// which reports 55 and completes at once. Exceptions thrown inside the begin methods, such
        /// as an unreadable file for download, are reported the same way.
        /// </summary>
        public void SendCommand(string commandLine)
        {
            // Splitting on single spaces keeps empty tokens. A doubled space between fields
            // therefore makes a parse fail, while doubled spaces inside a trailing path are
            // rejoined exactly by string.Join.
            string[] commandSplit = commandLine.Split(' ');
            try
            {
                if (commandSplit.Length >= 2)
                {
                    // The address is hex with no 0x prefix, so "80" gives 128 and "0x80" throws.
                    int targetAddress = int.Parse(commandSplit[1], System.Globalization.NumberStyles.AllowHexSpecifier);
                    String commandstring = commandSplit[0].ToLower();
                    switch (commandstring)
                    {
                        case DEVICE_LIST_CMD:
                            // The form is exactly "devicelist <addr>", where the address is the
                            // gateway to query.
                            if (commandSplit.Length == 2)
                            {
                                beginDeviceList(targetAddress);
                                break;
                            }
                            else
                            {
                                throw new Exception("Device List command missing parameters");
                            }
                        case UPLOAD_CMD:
                            if (commandSplit.Length >= 5)
                            {
                                uint memAddress = uint.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                uint memSize = uint.Parse(commandSplit[3], System.Globalization.NumberStyles.AllowHexSpecifier);
                                // Example: "upload 5 1000 200 logs/dive 1.bin" gives target 0x5,
                                // memory address 0x1000, size 0x200 (512 bytes) and path
                                // "logs/dive 1.bin".
                                string filePath = string.Join(" ", commandSplit, 4, commandSplit.Length - 4);
                                beginUploadTransfer(targetAddress, memAddress, memSize, filePath, DATA_FORMAT_DEFAULT);
                                break;
                            }
                            else
                            {
                                throw new Exception("Upload command missing parameters");
                            }
                        case UPLOAD_COMPRESSED_CMD:
                            // Same as upload, with a hex format byte before the path, for example
                            // "uploadcompressed 5 1000 200 10 out.bin".
                            if (commandSplit.Length >= 6)
                            {
                                uint memAddress = uint.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                uint memSize = uint.Parse(commandSplit[3], System.Globalization.NumberStyles.AllowHexSpecifier);
                                byte dataFormat = byte.Parse(commandSplit[4], System.Globalization.NumberStyles.AllowHexSpecifier);
                                string filePath = string.Join(" ", commandSplit, 5, commandSplit.Length - 5);
                                beginUploadTransfer(targetAddress, memAddress, memSize, filePath, dataFormat);
                                break;
                            }
                            else
                            {
                                throw new Exception("Upload (compressed) command missing parameters");
                            }
                        case MANIFEST_CMD:
                            // The form is "manifest <addr> <memAddr> <path>". The size is always
                            // MANIFEST_SIZE.
                            if (commandSplit.Length >= 4)
                            {
                                uint memAddress = uint.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                string filePath = string.Join(" ", commandSplit, 3, commandSplit.Length - 3);
                                beginManifestTransfer(targetAddress, memAddress, filePath);
                                break;
                            }
                            else
                            {
                                throw new Exception("Manifest command missing parameters");
                            }
                        case DOWNLOAD_CMD:
                            // The form is "download <addr> <memAddr> <path>". The whole file is
                            // read before the request is sent.
                            if (commandSplit.Length >= 4)
                            {
                                uint memAddress = uint.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                string filePath = string.Join(" ", commandSplit, 3, commandSplit.Length - 3);
                                beginDownloadTransfer(targetAddress, memAddress, filePath);
                                break;
                            }
                            else
                            {
                                throw new Exception("Download command missing parameters");
                            }
                        case RDBI_CMD:
                            // The form is exactly "rdbi <addr> <id>". For example, "rdbi 5 8010"
                            // reads identifier 0x8010 from device 5.
                            if (commandSplit.Length == 3)
                            {
                                int rdbidid = int.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                sendReadDataByIdentifier(targetAddress, rdbidid);
                                break;
                            }
                            else
                            {
                                throw new Exception("RDBI command missing parameters");
                            }
                        case WDBI_CMD:
                            if (commandSplit.Length >= 4)
                            {
                                int wdbidid = int.Parse(commandSplit[2], System.Globalization.NumberStyles.AllowHexSpecifier);
                                // Each token after the identifier is one hex byte, so "wdbi 5 8010
                                // 01 FF" writes {0x01, 0xFF}. A token above FF makes byte.Parse
                                // throw.
                                byte[] dataOut = new byte[commandSplit.Length - 3];
                                for (int i = 0; i < dataOut.Length; i++)
                                {
                                    dataOut[i] = byte.Parse(commandSplit[i + 3], System.Globalization.NumberStyles.HexNumber);
                                }
                                sendWriteDataByIdentifier(targetAddress, wdbidid, dataOut);
                                break;
                            }
                            else
                            {
                                throw new Exception("WDBI command missing parameters");
                            }
                        case UDS_CMD:
                            if (commandSplit.Length >= 4)
                            {
                                // After the address come the raw request bytes, at least two of
                                // them by the length check above. They are sent unchanged as the
                                // UDS payload.
                                byte[] dataOut = new byte[commandSplit.Length - 2];
                                for (int i = 0; i < dataOut.Length; i++)
                                {
                                    dataOut[i] = byte.Parse(commandSplit[i + 2], System.Globalization.NumberStyles.HexNumber);
                                }
                                sendRawUDSData(targetAddress, dataOut);
                                break;
                            }
                            else
                            {
                                throw new Exception("UDS command missing parameters");
                            }
                        default:
                            throw new Exception("Unknown command");
                    }
                }
                else
                {
                    throw new Exception("Command missing parameters");
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("[DiveCANTransport] SendCommand Error: " + e.Message);
                OnLinkStatusError(new LinkStatusErrorEventArgs("55,Command format not recognized."));
                OnCommandComplete(new EventArgs());
            }
        }

        /// <summary>
        /// Arms a one-shot timeout (AutoReset is false) that reports 50 and completes the command
        /// unless a reply stops or restarts it first. With no SynchronizingObject set,
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this report can run apart
        /// from the receive handler.
        /// </summary>
        private void StartOnCompleteTimer()
        {
            _onCompleteTimer = new Timer();
            _onCompleteTimer.AutoReset = false;
            _onCompleteTimer.Elapsed += delegate
            {
                OnLinkStatusError(new LinkStatusErrorEventArgs("50,Wait for dive computer response timed out."));
                OnCommandComplete(new EventArgs());
            };
            _onCompleteTimer.Interval = ONCOMPLETE_TIMEOUT_MS;
            _onCompleteTimer.Start();

        }

        /// <summary>
        /// Stops only the current instance. Callers that need a fresh timeout then call
        /// StartOnCompleteTimer, which builds a new one.
        /// </summary>
        private void StopOnCompleteTimer()
        {
            if (_onCompleteTimer != null && _onCompleteTimer.Enabled)
            {
                _onCompleteTimer.Stop();
            }
        }

        /// <summary>
        /// Sends the bytes untouched. rawUDSData_OnData reports the single reply that comes back.
        /// </summary>
        private void sendRawUDSData(int targetAddress, byte[] data)
        {
            _transportState = TransportState.RawUDSData;
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("500,UDS message sent."));
            sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, data);
        }

        /// <summary>
        /// Builds an RDBI request for the identifier. The reply's data records are reported as a
        /// 521 hex string.
        /// </summary>
        private void sendReadDataByIdentifier(int targetAddress, int DiveCANDataIdentifier)
        {
            _transportState = TransportState.ReadDataByIdentifier;
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("520,RDBI message sent."));
            ReadDataByIdentifierMessage readDetaByIdentifierMessage = new ReadDataByIdentifierMessage(DiveCANDataIdentifier);
            sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, readDetaByIdentifierMessage.DataGram);
        }

        /// <summary>
        /// Sends a WDBI request with the caller's bytes. The reply only tells success (511) or
        /// failure (515).
        /// </summary>
        private void sendWriteDataByIdentifier(int targetAddress, int DiveCANDataIdentifier, byte[] data)
        {
            _transportState = TransportState.WriteDataByIdentifier;
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("510,WDBI message sent."));
            WriteDataByIdentifierMessage writeDataByIdentifierMessage = new WriteDataByIdentifierMessage(DiveCANDataIdentifier, data);
            sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, writeDataByIdentifierMessage.DataGram);
        }

        /// <summary>
        /// Starts writing a file to the device: the whole file is read into _transferData, then the
        /// device is asked to accept that many bytes at memAddress. No timer is armed, so this
        /// command ends only through a reply.
        /// </summary>
        private void beginDownloadTransfer(int targetAddress, uint memAddress, string filePath)
        {
            // setup transfer data byte array
            //read file into buffer
            _transportState = TransportState.DownloadTransfer;
            _transferState = TransferState.RequestTransfer;
            _transferData = File.ReadAllBytes(filePath);
            _transferDataPos = 0;
            OnLinkStatusInfo(new LinkStatusInfoEventArgs("305,Sending to dive computer..."));

            //start request download transfer sequence
            RequestDownloadMessage requestDownloadMessage = new RequestDownloadMessage(DATA_FORMAT_DEFAULT, memAddress, (uint)_transferData.Length);
            sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, requestDownloadMessage.DataGram);
        }

        /// <summary>
        /// Reads the fixed-size manifest block into a new buffer. Replies go through
        /// uploadTransfer_OnData, which writes the file at transfer exit. With no connection set,
        /// this returns without raising any event.
        /// </summary>
        private void beginManifestTransfer(int targetAddress, uint memAddress, string filePath)
        {
            if (_deviceConnection != null)
            {
                _transportState = TransportState.ManifestTransfer;
                _transferState = TransferState.RequestTransfer;
                _transferFilePath = filePath;
                _transferData = new byte[MANIFEST_SIZE];
                _transferDataPos = 0;
                OnLinkStatusInfo(new LinkStatusInfoEventArgs("200,Downloading from dive computer..."));
                RequestUploadMessage requestUploadMessage = new RequestUploadMessage(DATA_FORMAT_DEFAULT, memAddress, MANIFEST_SIZE);
                sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, requestUploadMessage.DataGram);
            }
        }

        /// <summary>
        /// Starts reading memSize bytes from memAddress on the device into a new buffer of that
        /// size. The buffer is saved to filePath only after the device answers the exit request.
        /// With no connection set, this returns without raising any event.
        /// </summary>
        private void beginUploadTransfer(int targetAddress, uint memAddress, uint memSize, string filePath, byte dataFormat)
        {
            if (_deviceConnection != null)
            {
                // Any format byte other than the default selects UploadCompressedTransfer, which
                // only changes how the end of the transfer is detected.
                _transportState = dataFormat == DATA_FORMAT_DEFAULT ? TransportState.UploadTransfer : TransportState.UploadCompressedTransfer;
                _transferState = TransferState.RequestTransfer;
                _transferFilePath = filePath;
                _transferData = new byte[memSize];
                _transferDataPos = 0;
                OnLinkStatusInfo(new LinkStatusInfoEventArgs("200,Downloading from dive computer..."));
                RequestUploadMessage requestUploadMessage = new RequestUploadMessage((int)dataFormat, memAddress, memSize);
                sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, requestUploadMessage.DataGram);
            }
        }

        /// <summary>
        /// Resets the list walk and reads identifier 0x8000 from the gateway; each byte of the
        /// reply is one bus device id. The current timer is stopped before a new one starts, so a
        /// timer from an earlier listing does not also fire.
        /// </summary>
        private void beginDeviceList(int targetAddress)
        {
            if (_deviceConnection != null)
            {
                StopOnCompleteTimer();
                StartOnCompleteTimer();
                _transportState = TransportState.DeviceList;
                _deviceListState = DeviceListState.QueryBusDevices;
                _deviceList = null;
                _deviceListPos = 0;
                _deviceListGatewayAddress = targetAddress;
                OnLinkStatusInfo(new LinkStatusInfoEventArgs("400,Listing Dive CAN devices..."));
                ReadDataByIdentifierMessage readBusDevicesMessage = new ReadDataByIdentifierMessage(0x8000);
                sendDCLinkMessage(CLIENT_CAN_ID, _deviceListGatewayAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, readBusDevicesMessage.DataGram);
            }
        }

        /// <summary>
        /// Common send path. It wraps the data in a DiveCAN link message, rewrites the length bytes
        /// through datagramHack, SLIP-encodes the result and writes it to the connection.
        /// </summary>
        private void sendDCLinkMessage(int sourceAddress, int targetAddress, int messageType, byte[] data)
        {
            // A target of 0x81 is sent as GATEWAY_CAN_ID (0x80). Every other address passes
            // through unchanged.
            if (targetAddress == 0x81)
                targetAddress = GATEWAY_CAN_ID;
            DiveCANLinkMessage linkMessage = new DiveCANLinkMessage(sourceAddress, targetAddress, messageType, data);
            byte[] message = SLIPUtil.Encode(datagramHack(linkMessage));
            _deviceConnection.Send(message);
        }

        /// <summary>
        /// Returns a copy of the link datagram with byte 2 (low) and byte 3 (high) set to
        /// Data.Length + 1. Example: 300 data bytes give 301, so byte 3 is 1 and byte 2 is 45 (301
        /// - 256). The message's own DataGram array is left as it was built.
        /// </summary>
        private byte[] datagramHack(DiveCANLinkMessage message)
        {
            byte[] dataGram = new byte[message.DataGram.Length];
            message.DataGram.CopyTo(dataGram, 0);
            int length = message.Data.Length + 1;
            int lengthHigh = length / 256;
            dataGram[3] = (byte)lengthHigh;
            int lengthLow = length - lengthHigh * 256;
            dataGram[2] = (byte)lengthLow;
            return dataGram;
        }

        /// <summary>
        /// Answers a device reply with a UDS negative response for requestServiceId. The read path
        /// uses it to refuse a TransferData block just before it ends the command.
        /// </summary>
        private void sendNegativeResponse(int sourceAddress, int targetAddress, int requestServiceId, int NegativeResponseCode)
        {
            Trace.TraceInformation("[DiveCANTransport] Sent UDS Transfer Data Negative Response");
            NegativeResponse negativeResponse = new NegativeResponse(requestServiceId, NegativeResponseCode);
            sendDCLinkMessage(sourceAddress, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, negativeResponse.DataGram);
        }

        /// <summary>
        /// Collects incoming chunks until the held bytes decode as one SLIP frame. It then parses a
        /// link message and routes UDS replies by _transportState.
        /// </summary>
        private void deviceConnection_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // add new data to receive buffer
            if (_receiveDataBufferPos + e.Data.Length > _receiveDataBuffer.Length)
            {
                // A chunk that would overflow is not kept. The held bytes and this chunk are both
                // dropped, and collection starts again from empty.
                Trace.TraceInformation("[DiveCANTransport] Error: Receive buffer length reached, dumping.");
                _receiveDataBuffer = new byte[RECEIVE_DATA_BUFFER_LENGTH];
                _receiveDataBufferPos = 0;
                return;
            }

            Array.Copy(e.Data, 0, _receiveDataBuffer, _receiveDataBufferPos, e.Data.Length);
            _receiveDataBufferPos += e.Data.Length;

            // check if message is complete by trying to see if SLIP message decodes
            byte[] slipDecodedBuffer = SLIPUtil.Decode(_receiveDataBuffer);
            // Decode runs over the whole 2048-byte buffer, including the unused zero bytes after
            // the data. A null result leaves the bytes held, so the next chunk can complete the
            // frame.
            if (slipDecodedBuffer == null)
            {
                Trace.TraceInformation("[DiveCANTransport] Error: SLIP Packet Error");
                return;
            }
            else
            {
                // After a successful decode the buffer is replaced outright, so any bytes received
                // past that frame in the same chunks are not kept.
                _receiveDataBuffer = new byte[RECEIVE_DATA_BUFFER_LENGTH];
                _receiveDataBufferPos = 0;
            }

            // get DiveCAN link message from SLIP decoded buffer
            DiveCANLinkMessage receivedDCLink = DiveCANLinkMessage.Parse(slipDecodedBuffer);
            // Replies with no data stop here. That lets every handler read Data[0] without its own
            // length check.
            if (receivedDCLink == null || receivedDCLink.Data == null || receivedDCLink.Data.Length == 0)
            {
                Trace.TraceInformation("[DiveCANTransport] Error: DC Link Message Error");
                return;
            }
            Trace.TraceInformation("[DiveCANTransport] DC Link Message Received (Source Address: {0}, Target Address: {1}, Data Length {2}, Message Type: {3})", receivedDCLink.SourceAddress, receivedDCLink.TargetAddress, receivedDCLink.Data.Length, receivedDCLink.MessageType);

            // Routing depends only on the last command started, not on the reply's source address.
            if (receivedDCLink.MessageType == DiveCANLinkMessage.MESSAGE_TYPE_UDS)
            {
                switch (_transportState)
                {
                    case TransportState.RawUDSData:
                        rawUDSData_OnData(receivedDCLink);
                        break;
                    case TransportState.WriteDataByIdentifier:
                        writeDataByIdentifier_OnData(receivedDCLink);
                        break;
                    case TransportState.ReadDataByIdentifier:
                        readDataByIdentifier_OnData(receivedDCLink);
                        break;
                    case TransportState.DownloadTransfer:
                        downloadTransfer_OnData(receivedDCLink);
                        break;
                    case TransportState.UploadTransfer:
                    case TransportState.UploadCompressedTransfer:
                    case TransportState.ManifestTransfer:
                        uploadTransfer_OnData(receivedDCLink);
                        break;
                    case TransportState.DeviceList:
                        deviceList_OnData(receivedDCLink);
                        break;
                    default:
                        Trace.TraceInformation("[DiveCANTransport] Error: Unknown transfer state. I don't know what to do with this.");
                        break;
                }
            }
            else
            {
                Trace.TraceInformation("[DiveCANTransport] Error: DC Link Message format not UDS");
            }
        }

        /// <summary>
        /// If the first byte equals NEGATIVE_RESPONSE, 505 is reported. Any other reply is reported
        /// as 501 followed by its bytes in dashed hex, for example "501,62-80-10". Either way, one
        /// reply ends the command.
        /// </summary>
        private void rawUDSData_OnData(DiveCANLinkMessage receivedDCLink)
        {
            if (receivedDCLink.Data[0] == NegativeResponse.NEGATIVE_RESPONSE)
            {
                NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                if (negativeResponse == null)
                {
                    Trace.TraceInformation("[DiveCANTransport] Error: NegativeResponseMessage format incorrect.");
                }
                else
                {
                    Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                }
                OnLinkStatusError(new LinkStatusErrorEventArgs(string.Format("505,UDS message error.", BitConverter.ToString(receivedDCLink.Data))));
            }
            else
            {
                OnLinkStatusInfo(new LinkStatusInfoEventArgs(string.Format("501,{0}", BitConverter.ToString(receivedDCLink.Data))));
            }
            OnCommandComplete(new EventArgs());
        }

        private void writeDataByIdentifier_OnData(DiveCANLinkMessage receivedDCLink)
        {
            // Byte 0 of the reply is the UDS service id. The WDBI response id counts as success, a
            // negative response and any other id count as failure, and every branch ends the
            // command.
            int serviceId = receivedDCLink.Data[0];
            switch (serviceId)
            {
                case WriteDataByIdentifierResponse.WRITE_DATA_BY_IDENTIFIER:
                    WriteDataByIdentifierResponse writeDataByKeyResponse = WriteDataByIdentifierResponse.Parse(receivedDCLink.Data);
                    if (writeDataByKeyResponse != null)
                    {
                        OnLinkStatusInfo(new LinkStatusInfoEventArgs("511,WDBI returned successfully."));
                        break;
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: Write Data By Identifier Response format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("515,WDBI message error."));
                        break;
                    }
                case NegativeResponse.NEGATIVE_RESPONSE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                    if (negativeResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: NegativeResponseMessage format incorrect.");
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                    }
                    // A negative reply raises both a 516 info event and a 515 error event, so
                    // listeners on either event see it.
                    OnLinkStatusInfo(new LinkStatusInfoEventArgs("516,WDBI returned a negative response."));
                    OnLinkStatusError(new LinkStatusErrorEventArgs("515,WDBI message error."));
                    break;
                default:
                    OnLinkStatusError(new LinkStatusErrorEventArgs("515,WDBI message error."));
                    break;
            }
            OnCommandComplete(new EventArgs());
        }

        private void readDataByIdentifier_OnData(DiveCANLinkMessage receivedDCLink)
        {
            // On success the data records are reported as dashed hex after 521. A parse failure, a
            // negative reply or any other service id gives 525. Every branch ends the command.
            int serviceId = receivedDCLink.Data[0];
            switch (serviceId)
            {
                case ReadDataByIdentifierResponse.READ_DATA_BY_IDENTIFIER:
                    ReadDataByIdentifierResponse readDataByIdentifierResponse = ReadDataByIdentifierResponse.Parse(receivedDCLink.Data);
                    if (readDataByIdentifierResponse != null)
                    {
                        OnLinkStatusInfo(new LinkStatusInfoEventArgs(string.Format("521,{0}", BitConverter.ToString(readDataByIdentifierResponse.DataRecords))));
                        break;
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: Read Data By Identifier Response format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("525,RDBI message error."));
                        break;
                    }
                case NegativeResponse.NEGATIVE_RESPONSE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                    if (negativeResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: NegativeResponseMessage format incorrect.");
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                    }
                    OnLinkStatusError(new LinkStatusErrorEventArgs("525,RDBI message error."));
                    break;
                default:
                    OnLinkStatusError(new LinkStatusErrorEventArgs("525,RDBI message error."));
                    break;
            }
            OnCommandComplete(new EventArgs());
        }

        /// <summary>
        /// Reply handler for upload, compressed upload and manifest. The RequestUpload reply sets
        /// the block size and asks for block 1. Each TransferData reply is checked and stored, and
        /// then either the next block or RequestTransferExit is requested. The exit reply writes
        /// the file. Failures report 255 (265 for the file write) and complete the command.
        /// </summary>
        private void uploadTransfer_OnData(DiveCANLinkMessage receivedDCLink)
        {
            int serviceId = receivedDCLink.Data[0];
            switch (serviceId)
            {
                case NegativeResponse.NEGATIVE_RESPONSE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                    if (negativeResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] NegativeResponseMessage format incorrect.");
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                    }
                    OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                    OnCommandComplete(new EventArgs());
                    break;
                case RequestUploadResponse.REQUEST_UPLOAD:
                    RequestUploadResponse requestUploadResponse = RequestUploadResponse.Parse(receivedDCLink.Data);
                    if (requestUploadResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] RequestUploadResponseMessage format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                        OnCommandComplete(new EventArgs());
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Request Upload Response (Max Block Length: {0})", requestUploadResponse.MaxBlockLength);
                        // This reply is accepted only while the request stage is current. A repeat
                        // after blocks have started ends the command.
                        if (_transferState != TransferState.RequestTransfer)
                        {
                            OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                            OnCommandComplete(new EventArgs());
                        }
                        else
                        {
                            // A progress event with position and total both 0 marks the start. On
                            // the read path the first argument is -1, while the download path uses
                            // 1.
                            OnTransferProgress(new TransferProgressEventArgs(-1, 0, 0));
                            _transferState = TransferState.TransferData;
                            _transferMaxBlockLength = requestUploadResponse.MaxBlockLength;
                            _transferBlockCounter = 0;
                            // The counter is 0 here and is incremented before sending, so the
                            // first block requested is number 1.
                            nextUploadTransferData(CLIENT_CAN_ID, receivedDCLink.SourceAddress);
                        }
                    }
                    break;
                case TransferDataResponse.TRANSFER_DATA:
                    TransferDataResponse transferDataResponse = TransferDataResponse.Parse(receivedDCLink.Data);
                    // A reply that fails to parse, has a null body or carries a block longer than
                    // the agreed maximum is refused with negative code 0x24 sent to the replying
                    // device.
                    if (transferDataResponse == null || transferDataResponse.Data == null || transferDataResponse.Data.Length > _transferMaxBlockLength)
                    {
                        if (transferDataResponse == null)
                        {
                            Console.Write("uploadTransfer_OnData transferDataResponse == null");
                        }
                        if (transferDataResponse != null && transferDataResponse.Data == null)
                        {
                            Console.Write("uploadTransfer_OnData transferDataResponse.Data == null");
                        }
                        if (transferDataResponse != null && transferDataResponse.Data != null && transferDataResponse.Data.Length > _transferMaxBlockLength)
                        {
                            Console.Write("uploadTransfer_OnData transferDataResponse.Data.Length > _transferMaxBlockLength");
                        }
                        sendNegativeResponse(CLIENT_CAN_ID, receivedDCLink.SourceAddress, TransferDataResponse.TRANSFER_DATA, 0x24);
                        OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                        OnCommandComplete(new EventArgs());
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Transfer Data Response (Block Counter: {0}, Data Length: {1})", transferDataResponse.BlockCounter, transferDataResponse.Data.Length);
                        // A TransferData reply that arrives before the RequestUpload reply, or
                        // after exit was requested, is refused the same way.
                        if (_transferState != TransferState.TransferData)
                        {
                            sendNegativeResponse(CLIENT_CAN_ID, receivedDCLink.SourceAddress, TransferDataResponse.TRANSFER_DATA, 0x24);
                            OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                            OnCommandComplete(new EventArgs());
                        }
                        else
                        {
                            // This check runs before the block counter check, so a block that
                            // would overrun the buffer is refused with 0x71 even if its counter is
                            // right. Example: buffer 512, position 448, block of 128 gives 576,
                            // which is more than 512.
                            if (_transferDataPos + transferDataResponse.Data.Length > _transferData.Length)
                            {
                                sendNegativeResponse(CLIENT_CAN_ID, receivedDCLink.SourceAddress, TransferDataResponse.TRANSFER_DATA, 0x71);
                                OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                                OnCommandComplete(new EventArgs());
                            }
                            else
                            {
                                // The device must echo the counter of the block just requested,
                                // and after 0xFF the expected counter is 0. A mismatch sends 0x73.
                                if (transferDataResponse.BlockCounter != _transferBlockCounter)
                                {
                                    sendNegativeResponse(CLIENT_CAN_ID, receivedDCLink.SourceAddress, TransferDataResponse.TRANSFER_DATA, 0x73);
                                    OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                                    OnCommandComplete(new EventArgs());
                                }
                                else
                                {
                                    
                                    Array.Copy(transferDataResponse.Data, 0, _transferData, _transferDataPos, transferDataResponse.Data.Length);
                                    _transferDataPos += transferDataResponse.Data.Length;

                                    Trace.TraceInformation("checks passed.");

                                    // Example: a 512-byte buffer read in 128-byte blocks reports
                                    // 128/512, 256/512, 384/512 and 512/512.
                                    OnTransferProgress(new TransferProgressEventArgs(-1, _transferDataPos, _transferData.Length));
                                    
                                    // The transfer ends when the buffer is full or, in compressed
                                    // reads only, when a non-empty block ends in
                                    // END_OF_COMPRESSED_DATA. In the compressed case the file
                                    // still gets the whole buffer, with zeros after the received
                                    // bytes. An empty block neither ends nor fails a read; it only
                                    // asks for the next counter.
                                    if (_transferDataPos == _transferData.Length || (_transportState == TransportState.UploadCompressedTransfer && transferDataResponse.Data.Length > 0 && transferDataResponse.Data[transferDataResponse.Data.Length - 1] == END_OF_COMPRESSED_DATA))
                                    {
                                        // end transfer
                                        RequestTransferExitMessage requestTransferExitMessage = new RequestTransferExitMessage(null);
                                        // The stage is set before sending, so the exit reply can
                                        // be matched in the case below.
                                        _transferState = TransferState.RequestTransferExit;
                                        Trace.TraceInformation("[DiveCANTransport] Sent UDS Request Transfer Exit");
                                        sendDCLinkMessage(CLIENT_CAN_ID, receivedDCLink.SourceAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, requestTransferExitMessage.DataGram);
                                    }
                                    else
                                    {
                                        nextUploadTransferData(CLIENT_CAN_ID, receivedDCLink.SourceAddress);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case RequestTransferExitResponse.REQUEST_TRANSFER_EXIT:
                    RequestTransferExitResponse requestTransferExitResponse = RequestTransferExitResponse.Parse(receivedDCLink.Data);
                    if (requestTransferExitResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] RequestTransferExitResponseMessage format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Request Transfer Exit Response");
                        // An exit reply is acted on only when exit was requested. Otherwise
                        // nothing is written.
                        if (_transferState != TransferState.RequestTransferExit)
                        {
                            OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                        }
                        else
                        {
                            try
                            {
                                String directoryName = Path.GetDirectoryName(_transferFilePath);
                                // GetDirectoryName returns an empty string for a bare file name,
                                // meaning the current directory, which needs no creation.
                                if (directoryName != "" && !Directory.Exists(directoryName))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(_transferFilePath));
                                }
                                // Writes all of _transferData, however far _transferDataPos got.
                                File.WriteAllBytes(_transferFilePath, _transferData);
                                OnLinkStatusInfo(new LinkStatusInfoEventArgs("205,Download from dive computer complete."));
                            }
                            catch (Exception e)
                            {
                                Trace.TraceInformation("[DiveCANTransport] Write log error: {0}", e.Message);
                                OnLinkStatusError(new LinkStatusErrorEventArgs("265,Write download data to file failed."));
                            }
                        }
                    }
                    // Reached for every exit reply, so the command ends whether or not the file
                    // was written.
                    OnCommandComplete(new EventArgs());
                    break;
                default:
                    // Any other service id on the read path ends the command as a failure.
                    OnLinkStatusError(new LinkStatusErrorEventArgs("255,Download from dive computer failed."));
                    OnCommandComplete(new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Asks the device for the next block. The counter advances first, with 0xFF wrapping to 0,
        /// so counters run 1 to 255, then 0, 1 and onward. The request carries no payload. The
        /// counter left here is the one the next TransferData reply must carry.
        /// </summary>
        private void nextUploadTransferData(int sourceAddress, int targetAddress)
        {
            if (_transferBlockCounter == 0xFF)
            {
                _transferBlockCounter = 0;
            }
            else
            {
                _transferBlockCounter++;
            }
            TransferDataMessage transferDataMessage = new TransferDataMessage(_transferBlockCounter, null);
            Trace.TraceInformation("[DiveCANTransport] Sent UDS Transfer Data, counter " + _transferBlockCounter);
            Trace.TraceInformation("Dump of message:");
            // Builds a trace line of the request bytes in decimal, separated by spaces.
            String tracestring = "";
            foreach (var v in transferDataMessage.DataGram)
            {
                tracestring = tracestring + " " + v;
            }
            Trace.TraceInformation(tracestring);
            sendDCLinkMessage(sourceAddress, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, transferDataMessage.DataGram);
        }

        /// <summary>
        /// Reply handler for sending a file to the device. It checks neither _transferState nor the
        /// echoed block counter; each TransferData reply simply sends the next block. A reply whose
        /// service id matches none of the cases below raises no event.
        /// </summary>
        private void downloadTransfer_OnData(DiveCANLinkMessage receivedDCLink)
        {
            int serviceId = receivedDCLink.Data[0];
            switch (serviceId)
            {
                case NegativeResponse.NEGATIVE_RESPONSE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                    if (negativeResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: NegativeResponseMessage format incorrect.");
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                    }
                    OnLinkStatusError(new LinkStatusErrorEventArgs("350,Send to dive computer failed."));
                    OnCommandComplete(new EventArgs());
                    break;
                case RequestDownloadResponse.REQUEST_DOWNLOAD:
                    Trace.TraceInformation(string.Format("[DiveCANTransport] receivedDCLink.Data: " + BitConverter.ToString(receivedDCLink.Data)));
                    RequestDownloadResponse requestDownloadResponse = RequestDownloadResponse.Parse(receivedDCLink.Data);
                    if (requestDownloadResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: RequestDownloadResponseMessage format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("350,Send to dive computer failed."));
                        OnCommandComplete(new EventArgs());
                        break;
                    }
                    Trace.TraceInformation("[DiveCANTransport] Received UDS Request Download Response (Max Block Length: {0})", requestDownloadResponse.MaxBlockLength);
                    OnTransferProgress(new TransferProgressEventArgs(1, 0, 0));
                    // The payload per block is the device's maximum minus two. Example: a maximum
                    // of 258 gives 256-byte blocks. A 600-byte file then goes as 256, 256 and 88
                    // bytes with counters 1, 2 and 3, and the fourth call sends
                    // RequestTransferExit.
                    _transferMaxBlockLength = requestDownloadResponse.MaxBlockLength-2;
                    _transferBlockCounter = 0;
                    nextDownloadTransferData(CLIENT_CAN_ID, receivedDCLink.SourceAddress);
                    break;
                case TransferDataResponse.TRANSFER_DATA:
                    TransferDataResponse transferDataResponse = TransferDataResponse.Parse(receivedDCLink.Data);
                    if (transferDataResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: TransferDataResponseMessage format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("350,Send to dive computer failed."));
                        OnCommandComplete(new EventArgs());
                        break;
                    }
                    Trace.TraceInformation("[DiveCANTransport] Received UDS Transfer Data Response (Block Counter: {0})", transferDataResponse.BlockCounter);
                    // Reports the bytes sent before this reply's follow-up block, for example
                    // 256/600 after block 1 is acknowledged.
                    OnTransferProgress(new TransferProgressEventArgs(1, _transferDataPos, _transferData.Length));
                    nextDownloadTransferData(CLIENT_CAN_ID, receivedDCLink.SourceAddress);
                    break;
                case RequestTransferExitResponse.REQUEST_TRANSFER_EXIT:
                    RequestTransferExitResponse requestTransferExitResponse = RequestTransferExitResponse.Parse(receivedDCLink.Data);
                    Trace.TraceInformation("[DiveCANTransport] Received UDS Request Transfer Exit Response");
                    if (requestTransferExitResponse != null && requestTransferExitResponse.ParamRecords != null && requestTransferExitResponse.ParamRecords.Length != 0)
                    {
                        // The first parameter byte of the exit reply selects the result: 0 gives
                        // 310, 1 gives 365 (CRC), 2 gives 375 (version) and anything else gives
                        // 350. A null or empty parameter list also gives 350.
                        switch (requestTransferExitResponse.ParamRecords[0])
                        {
                            case 0x00:
                                OnLinkStatusInfo(new LinkStatusInfoEventArgs("310,Send to dive computer complete."));
                                break;
                            case 0x01:
                                OnLinkStatusError(new LinkStatusErrorEventArgs("365,Send data failed CRC check."));
                                break;
                            case 0x02:
                                OnLinkStatusError(new LinkStatusErrorEventArgs("375,Send data version rejected by dive computer."));
                                break;
                            default:
                                OnLinkStatusError(new LinkStatusErrorEventArgs("350,Send to dive computer failed."));
                                break;
                        }
                    }
                    else
                    {
                        OnLinkStatusError(new LinkStatusErrorEventArgs("350,Send to dive computer failed."));
                    }
                    OnCommandComplete(new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Sends the next slice of the file or, when no bytes are left, the exit request. The
        /// counter advances on every call, including the one that sends exit. An empty file goes
        /// straight to exit on the first call.
        /// </summary>
        private void nextDownloadTransferData(int sourceAddress, int targetAddress)
        {
            if (_transferBlockCounter == 0xFF)
            {
                _transferBlockCounter = 0;
            }
            else
            {
                _transferBlockCounter++;
            }
            uint transferDataLength = _transferMaxBlockLength; 
            // The last block is the remainder. For example, 600 bytes in 256-byte blocks leaves 88
            // bytes at position 512.
            if (_transferData.Length - _transferDataPos < _transferMaxBlockLength)
            {
                transferDataLength = (uint)(_transferData.Length - _transferDataPos);
            }
            if (transferDataLength > 0)
            {
                byte[] transferData = new byte[transferDataLength];
                Array.Copy(_transferData, _transferDataPos, transferData, 0, transferData.Length);
                _transferDataPos += transferData.Length;
                TransferDataMessage transferDataMessage = new TransferDataMessage(_transferBlockCounter, transferData);
                Trace.TraceInformation("[DiveCANTransport] Sent UDS Transfer Data");
                sendDCLinkMessage(sourceAddress, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, transferDataMessage.DataGram);
            }
            else
            {
                RequestTransferExitMessage requestTransferExitMessage = new RequestTransferExitMessage(null);
                Trace.TraceInformation("[DiveCANTransport] Sent UDS Request Transfer Exit");
                sendDCLinkMessage(sourceAddress, targetAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, requestTransferExitMessage.DataGram);
            }
        }

        /// <summary>
        /// Stores each RDBI reply in the entry for the current device according to
        /// _deviceListState, then nextDeviceList sends the next query. A reply that fails
        /// hasRequiredDeviceListRecords ends the whole listing with 425.
        /// </summary>
        private void deviceList_OnData(DiveCANLinkMessage receivedDCLink)
        {
            int serviceId = receivedDCLink.Data[0];
            switch (serviceId)
            {
                case ReadDataByIdentifierResponse.READ_DATA_BY_IDENTIFIER:
                    ReadDataByIdentifierResponse readDataByIdentifierResponse = ReadDataByIdentifierResponse.Parse(receivedDCLink.Data);
                    if (readDataByIdentifierResponse != null && hasRequiredDeviceListRecords(readDataByIdentifierResponse))
                    {
                        switch (_deviceListState)
                        {
                            case DeviceListState.QueryBusDevices:
                                // Each byte of the 0x8000 reply is one device id; for example,
                                // records 05 06 give two entries with Id 5 and Id 6. An empty
                                // reply has already been refused by hasRequiredDeviceListRecords,
                                // so the list always has at least one entry here.
                                _deviceList = new DiveCANDeviceVO[readDataByIdentifierResponse.DataRecords.Length];
                                for (int i = 0; i < _deviceList.Length; i++)
                                {
                                    _deviceList[i] = new DiveCANDeviceVO();
                                    _deviceList[i].Id = readDataByIdentifierResponse.DataRecords[i];
                                    _deviceList[i].HardwareType = MISSING_HARDWARE_TYPE;
                                    _deviceList[i].FirmwareLanguage = MISSING_LANGUAGE;
                                }
                                break;
                            case DeviceListState.QueryDeviceInfo:
                                // Reply to 0x8100 + id, read from the gateway. Byte 0 is the
                                // manufacturer id and the remaining bytes are ASCII description
                                // text.
                                _deviceList[_deviceListPos].ManufacturerId = readDataByIdentifierResponse.DataRecords[0];
                                if (readDataByIdentifierResponse.DataRecords.Length > 1)
                                {
                                    _deviceList[_deviceListPos].Description = Encoding.ASCII.GetString(readDataByIdentifierResponse.DataRecords, 1, readDataByIdentifierResponse.DataRecords.Length - 1);
                                }
                                break;
                            case DeviceListState.SerialNumber:
                                _deviceList[_deviceListPos].SerialNumber = Encoding.ASCII.GetString(readDataByIdentifierResponse.DataRecords);
                                break;
                            case DeviceListState.SoftwareVersion:
                                _deviceList[_deviceListPos].SoftwareVersion = Encoding.ASCII.GetString(readDataByIdentifierResponse.DataRecords);
                                break;
                            case DeviceListState.LogUploadSupported:
                                // A non-zero byte 0 means supported. Bytes 1-4 are a big-endian
                                // address and bytes 5-8 a big-endian size; reversing them before
                                // BitConverter gives that order on a little-endian machine.
                                // Example: 01 00 01 20 00 00 00 10 00 gives address 0x12000 and
                                // size 0x1000. The size is read only when exactly 9 bytes arrive.
                                _deviceList[_deviceListPos].LogUploadSupported = readDataByIdentifierResponse.DataRecords[0] != 0;
                                if (readDataByIdentifierResponse.DataRecords.Length >= 5)
                                {
                                    // log addres is not always present.
                                    byte[] addrBytes = new byte[4];
                                    Array.Copy(readDataByIdentifierResponse.DataRecords, 1, addrBytes, 0, addrBytes.Length);
                                    Array.Reverse(addrBytes);
                                    _deviceList[_deviceListPos].LogMemAddress = BitConverter.ToUInt32(addrBytes, 0);

                                }

                                if (readDataByIdentifierResponse.DataRecords.Length == 9) // size is not always present.
                                {
                                    byte[] sizeBytes = new byte[4];
                                    Array.Copy(readDataByIdentifierResponse.DataRecords, 5, sizeBytes, 0, sizeBytes.Length);
                                    Array.Reverse(sizeBytes);
                                    _deviceList[_deviceListPos].LogMemSize= BitConverter.ToUInt32(sizeBytes, 0);

                                }                                

                                break;
                            case DeviceListState.HardwareType:
                                Trace.TraceInformation("Got a hardwaretype message:" + BitConverter.ToString(readDataByIdentifierResponse.DataRecords));
                                // Stored as dashed hex, for example "01-0A". An empty reply gives
                                // an empty string, which replaces the placeholder.
                                _deviceList[_deviceListPos].HardwareType = BitConverter.ToString(readDataByIdentifierResponse.DataRecords);
                                break;
                            case DeviceListState.FirmwareLanguage:
                                // PaddingUtil brings the records to four bytes, which are read as
                                // a UInt32 in machine byte order. The decimal text is passed
                                // through AddZerosToString with 2 before it is stored.
                                byte[] paddedBytes = PaddingUtil.PadBytes(readDataByIdentifierResponse.DataRecords, 4);
                                String decimalLanguageString = PaddingUtil.AddZerosToString(BitConverter.ToUInt32(paddedBytes, 0).ToString(), 2);
                                Trace.TraceInformation("Got a FirmwareLanguage message:" + decimalLanguageString);
                                _deviceList[_deviceListPos].FirmwareLanguage = decimalLanguageString;
                                break;
                            case DeviceListState.FirmwareDownloadSupported:
                                // Same layout as the log upload reply, filling the firmware flag,
                                // memory address and maximum size instead.
                                _deviceList[_deviceListPos].FirmwareDownloadSupported = readDataByIdentifierResponse.DataRecords[0] != 0;
                                if (readDataByIdentifierResponse.DataRecords.Length >= 5)
                                {
                                    byte[] addrBytes = new byte[4];
                                    Array.Copy(readDataByIdentifierResponse.DataRecords, 1, addrBytes, 0, addrBytes.Length);
                                    Array.Reverse(addrBytes);
                                    _deviceList[_deviceListPos].FirmwareMemAddress = BitConverter.ToUInt32(addrBytes, 0);

                                }

                                if (readDataByIdentifierResponse.DataRecords.Length == 9) // size is not always present.
                                {
                                    byte[] sizeBytes = new byte[4];
                                    Array.Copy(readDataByIdentifierResponse.DataRecords, 5, sizeBytes, 0, sizeBytes.Length);
                                    Array.Reverse(sizeBytes);
                                    _deviceList[_deviceListPos].FirmwareMemMaxSize= BitConverter.ToUInt32(sizeBytes, 0);

                                }
                                break;
                        }
                        // Called after every accepted reply, including the first one, which filled
                        // _deviceList.
                        nextDeviceList();
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: Read Data By Identifier Response format incorrect.");
                        OnLinkStatusError(new LinkStatusErrorEventArgs("425,Could not retrive device list."));
                        OnCommandComplete(new EventArgs());
                    }
                    break;
                case NegativeResponse.NEGATIVE_RESPONSE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(receivedDCLink.Data);
                    if (negativeResponse == null)
                    {
                        Trace.TraceInformation("[DiveCANTransport] Error: NegativeResponseMessage format incorrect.");
                    }
                    else
                    {
                        Trace.TraceInformation("[DiveCANTransport] Received UDS Negative Response (Request Service ID: {0}, Negative Response Code: {1})", negativeResponse.RequestServiceId.ToString("X"), negativeResponse.ResponseCode.ToString("X"));
                        // Only the hardware type and language queries are skipped on a parsed
                        // negative reply, and the entry keeps its placeholder. A negative reply at
                        // any other step after the bus query sends nothing further, so the listing
                        // then ends through the timeout with 50.
                        if (_deviceListState == DeviceListState.HardwareType || _deviceListState == DeviceListState.FirmwareLanguage)
                        {
                            // negative response is likely because older dive computer, skip this query
                            nextDeviceList();
                        }
                    }
                    // A negative reply to the bus query itself leaves no device list to walk.
                    if (_deviceListState == DeviceListState.QueryBusDevices)
                    {
                        OnLinkStatusError(new LinkStatusErrorEventArgs("425,Could not retrive device list."));
                        OnCommandComplete(new EventArgs());
                        
                    }
                    
                    break;
                default:
                    // Any other service id stops the listing.
                    OnLinkStatusError(new LinkStatusErrorEventArgs("425,Could not retrive device list."));
                    OnCommandComplete(new EventArgs());
                    break;
            }

            // Restarting after each reply makes the 10-second limit apply to the gap between
            // replies, not to the whole listing. A reply that ended the command has stopped the
            // timer, and it stays stopped.
            if (_onCompleteTimer != null && _onCompleteTimer.Enabled)
            {
                StopOnCompleteTimer();
                StartOnCompleteTimer();
            }
        }

        /// <summary>
        /// Serial number, software version, hardware type and language accept empty records,
        /// because their parsing does not index into them. The other steps read DataRecords[0], so
        /// they need at least one byte.
        /// </summary>
        private bool hasRequiredDeviceListRecords(ReadDataByIdentifierResponse response)
        {
            if (response.DataRecords == null)
            {
                return false;
            }
            switch (_deviceListState)
            {
                case DeviceListState.SerialNumber:
                case DeviceListState.SoftwareVersion:
                case DeviceListState.HardwareType:
                case DeviceListState.FirmwareLanguage:
                    return true;
                default:
                    return response.DataRecords.Length > 0;
            }
        }

        /// <summary>
        /// Advances the walk and sends the next RDBI. For each device the order is: info, serial
        /// number, software version, log upload, hardware type, language, firmware download. After
        /// the last step a 405 line is raised for that device, and the walk moves to the next
        /// device's info query; after the last device it reports 410 and completes instead.
        /// Example: two devices take 1 bus query plus 2 × 7 device queries, then "410,2 device(s)
        /// found.".
        /// </summary>
        private void nextDeviceList()
        {
            switch (_deviceListState)
            {
                case DeviceListState.QueryBusDevices:
                    _deviceListState = DeviceListState.QueryDeviceInfo;
                    break;
                case DeviceListState.QueryDeviceInfo:
                    _deviceListState = DeviceListState.SerialNumber;
                    break;
                case DeviceListState.SerialNumber:
                    _deviceListState = DeviceListState.SoftwareVersion;
                    break;
                case DeviceListState.SoftwareVersion:
                    _deviceListState = DeviceListState.LogUploadSupported;
                    break;
                case DeviceListState.LogUploadSupported:
                    _deviceListState = DeviceListState.HardwareType;
                    break;
                case DeviceListState.HardwareType:
                    _deviceListState = DeviceListState.FirmwareLanguage;
                    break;
                case DeviceListState.FirmwareLanguage:
                    _deviceListState = DeviceListState.FirmwareDownloadSupported;
                    break;
                case DeviceListState.FirmwareDownloadSupported:
                    _deviceListState = DeviceListState.QueryDeviceInfo;
                    DiveCANDeviceVO _curDevice = _deviceList[_deviceListPos];
                    // The fields are: id in hex, serial number, manufacturer id in hex with the
                    // description, software version, then DF= with the flag, firmware address and
                    // size in hex, UL= with the flag, log address and size in hex, and the HT= and
                    // LANG= strings. An address or size the device did not send stays 0.
                    LinkStatusInfoEventArgs e = new LinkStatusInfoEventArgs(string.Format("405,{0}, {1}, {2} {3}, {4}, DF={5} {6} {7}, UL={8} {9} {10} HT={11} LANG={12}", new object[] { _curDevice.Id.ToString("X"), _curDevice.SerialNumber, _curDevice.ManufacturerId.ToString("X"), _curDevice.Description, _curDevice.SoftwareVersion, _curDevice.FirmwareDownloadSupported ? "1" : "0", _curDevice.FirmwareMemAddress.ToString("X"), _curDevice.FirmwareMemMaxSize.ToString("X"), _curDevice.LogUploadSupported ? "1" : "0", _curDevice.LogMemAddress.ToString("X"), _curDevice.LogMemSize.ToString("X"), _curDevice.HardwareType, _curDevice.FirmwareLanguage }));
                    OnLinkStatusInfo(e);
                    if (_deviceListPos == _deviceList.Length - 1)
                    {
                        OnLinkStatusInfo(new LinkStatusInfoEventArgs(string.Format("410,{0} device(s) found.", _deviceList.Length)));
                        OnCommandComplete(new EventArgs());
                        return;
                    }
                    else
                    {
                        this._deviceListPos++;
                        break;
                    }
            }
            ReadDataByIdentifierMessage readDataByIdentifierMessage = null;
            // Per-device queries go to the device's own id. The info query below is sent to the
            // gateway instead.
            int addr = _deviceList[_deviceListPos].Id;
            switch (_deviceListState)
            {
                case DeviceListState.QueryDeviceInfo:
                    addr = _deviceListGatewayAddress;
                    // Example: device id 5 is described by identifier 0x8105, read from the
                    // gateway.
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8100 + _deviceList[_deviceListPos].Id);
                    break;
                case DeviceListState.SerialNumber:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8010);
                    break;
                case DeviceListState.SoftwareVersion:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8011);
                    break;
                case DeviceListState.LogUploadSupported:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8021);
                    break;
                case DeviceListState.HardwareType:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8050);
                    break;
                case DeviceListState.FirmwareLanguage:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8012);
                    break;
                case DeviceListState.FirmwareDownloadSupported:
                    readDataByIdentifierMessage = new ReadDataByIdentifierMessage(0x8020);
                    break;
            }
            if (readDataByIdentifierMessage == null)
            {
                OnLinkStatusError(new LinkStatusErrorEventArgs("425,Could not retrive device list."));
                OnCommandComplete(new EventArgs());
                return;
            }
            this.sendDCLinkMessage(CLIENT_CAN_ID, addr, DiveCANLinkMessage.MESSAGE_TYPE_UDS, readDataByIdentifierMessage.DataGram);
        }

        private void OnCommandComplete(EventArgs e)
        {
            // Stops any running timeout first, so that a completion caused by a reply is not
            // followed by a timeout report for the same command.
            StopOnCompleteTimer();
            // Events are raised synchronously, so handlers run inside the reply or timeout
            // processing that triggered them.
            if (CommandComplete != null)
            {
                CommandComplete(this, e);
            }
        }

        private void OnLinkStatusInfo(LinkStatusInfoEventArgs e)
        {
            if (LinkStatusInfo != null)
            {
                LinkStatusInfo(this, e);
            }
        }

        private void OnLinkStatusError(LinkStatusErrorEventArgs e)
        {
            if (LinkStatusError != null)
            {
                LinkStatusError(this, e);
            }
        }

        private void OnTransferProgress(TransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                TransferProgress(this, e);
            }
        }

        /// <summary>
        /// Kind of the current command. The three read commands share one reply handler and differ
        /// only in the compressed end check.
        /// </summary>
        enum TransportState
        {
            DeviceList = 0,
            DownloadTransfer,
            UploadTransfer,
            UploadCompressedTransfer,
            ManifestTransfer,
            ReadDataByIdentifier,
            WriteDataByIdentifier,
            RawUDSData
        }
        /// <summary>
        /// Used only on the read path, to check that replies come in the order request, blocks,
        /// exit.
        /// </summary>
        enum TransferState
        {
            RequestTransfer = 0,
            TransferData = 1,
            RequestTransferExit = 2
        }

        /// <summary>
        /// Declaration order is not the query order. nextDeviceList sets the actual order, with
        /// LogUploadSupported queried before HardwareType, FirmwareLanguage and
        /// FirmwareDownloadSupported.
        /// </summary>
        enum DeviceListState
        {
            QueryBusDevices = 0,
            QueryDeviceInfo,
            SerialNumber,
            SoftwareVersion,
            FirmwareDownloadSupported,
            LogUploadSupported,
            HardwareType,
            FirmwareLanguage,       
        }
    }
}
