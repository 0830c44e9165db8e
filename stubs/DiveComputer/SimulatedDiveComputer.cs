// Stand-in for a dive computer (a device that cannot be had here): it holds a memory image and
// answers SLIP-framed DiveCAN frames through the project's own SLIP, link and UDS classes, and
// AOBT frames (SimulatedDiveComputerAOBT.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DiveCANNetwork.DiveCAN;
using DiveCANNetwork.SLIP;
using DiveCANNetwork.UDS;

namespace DiveComputerSimulator
{
    /// <summary>
    /// A dive computer alone on its DiveCAN bus: it answers at the gateway address 0x80 and at its
    /// bus id 0x01, replying from the address it was sent to. Memory address N is Memory[N]: the
    /// log area is the whole image (manifest page at 0), firmware goes to FIRMWARE_ADDRESS.
    /// </summary>
    public partial class SimulatedDiveComputer
    {
        public const string IMAGE_VARIABLE = "TORDEFEN_DIVECOMPUTER_IMAGE";
        public const string DEFAULT_IMAGE = "DiveComputerImage.bin";
        public const int GATEWAY_ADDRESS = 0x80;
        public const int BUS_ID = 0x01;
        public const uint FIRMWARE_ADDRESS = 0x10000;
        public const uint FIRMWARE_MAX_SIZE = 0x10000;
        /// <summary>
        /// Counts the whole transfer data message, so blocks carry at most 2 bytes less.
        /// </summary>
        public const uint MAX_BLOCK_LENGTH = 0x102;
        private const byte END = 0xC0;
        private const byte END_OF_COMPRESSED_DATA = 0x00;

        // ISO 14229 negative response codes
        private const int SERVICE_NOT_SUPPORTED = 0x11;
        private const int INCORRECT_FORMAT = 0x13;
        private const int REQUEST_SEQUENCE_ERROR = 0x24;
        private const int REQUEST_OUT_OF_RANGE = 0x31;
        private const int UPLOAD_DOWNLOAD_NOT_ACCEPTED = 0x70;
        private const int TRANSFER_DATA_SUSPENDED = 0x71;
        private const int WRONG_BLOCK_SEQUENCE_COUNTER = 0x73;

        private enum Transfer { None, Upload, Download }

        public byte[] Memory { get; private set; }

        private readonly Dictionary<int, byte[]> _identifiers = new Dictionary<int, byte[]>();
        private readonly List<byte> _received = new List<byte>();
        private Transfer _transfer = Transfer.None;
        private byte[] _transferData;
        private uint _transferAddress;
        private int _transferPos;
        private bool _transferCompressed;
        private int _blockCounter;

        public SimulatedDiveComputer()
        {
            string path = Environment.GetEnvironmentVariable(IMAGE_VARIABLE);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(SimulatedDiveComputer).Assembly.Location), DEFAULT_IMAGE);
            }
            Memory = File.ReadAllBytes(path);
            _identifiers[0x8000] = new byte[] { BUS_ID };
            _identifiers[0x8100 + BUS_ID] = Concat(new byte[] { 0x01 }, Encoding.ASCII.GetBytes("Tordefen Dive Computer"));
            _identifiers[0x8010] = Encoding.ASCII.GetBytes("3A5C19F2");
            _identifiers[0x8011] = Encoding.ASCII.GetBytes("V" + _firmwareVersion);
            _identifiers[0x8012] = new byte[] { 0x00 };
            _identifiers[0x8020] = Concat(new byte[] { 0x01 }, Concat(BigEndian(FIRMWARE_ADDRESS), BigEndian(FIRMWARE_MAX_SIZE)));
            _identifiers[0x8021] = Concat(new byte[] { 0x01 }, Concat(BigEndian(0), BigEndian((uint)Memory.Length)));
            _identifiers[0x8050] = new byte[] { 0x0C, 0x0D };
        }

        /// <summary>
        /// Takes bytes as they arrive over the link; a frame cut short waits in a buffer for the
        /// rest. Returns the SLIP-framed replies to every frame completed (empty when none).
        /// </summary>
        public byte[] Receive(byte[] data)
        {
            _received.AddRange(data);
            List<byte> replies = new List<byte>();
            int end;
            while ((end = FrameEnd()) >= 0)
            {
                byte[] frame = _received.GetRange(0, end + 1).ToArray();
                _received.RemoveRange(0, end + 1);
                byte[] decoded = SLIPUtil.Decode(frame);
                if (IsAOBTFrame(decoded))
                {
                    replies.AddRange(ReceiveAOBT(decoded));
                    continue;
                }
                DiveCANLinkMessage message = DiveCANLinkMessage.Parse(decoded);
                if (message == null || (message.TargetAddress != GATEWAY_ADDRESS && message.TargetAddress != BUS_ID))
                {
                    continue;
                }
                if (message.MessageType == DiveCANLinkMessage.MESSAGE_TYPE_UDS && message.Data.Length > 0)
                {
                    byte[] reply = AnswerUDS(message.Data);
                    replies.AddRange(SLIPUtil.Encode(new DiveCANLinkMessage(message.TargetAddress, message.SourceAddress, DiveCANLinkMessage.MESSAGE_TYPE_UDS, reply).DataGram));
                }
            }
            return replies.ToArray();
        }

        /// <summary>
        /// Index of the END that closes the first frame holding data, or -1 while none is whole.
        /// </summary>
        private int FrameEnd()
        {
            for (int i = 0, seen = 0; i < _received.Count; i++)
            {
                if (_received[i] != END)
                {
                    seen++;
                }
                else if (seen > 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private byte[] AnswerUDS(byte[] request)
        {
            switch (request[0])
            {
                case ReadDataByIdentifierMessage.SERVICE_CODE:
                    ReadDataByIdentifierMessage read = ReadDataByIdentifierMessage.Parse(request);
                    if (read == null)
                    {
                        return Refuse(request, INCORRECT_FORMAT);
                    }
                    byte[] value;
                    return _identifiers.TryGetValue(read.DataIdentifier, out value) ? new ReadDataByIdentifierResponse(read.DataIdentifier, value).DataGram : Refuse(request, REQUEST_OUT_OF_RANGE);
                case WriteDataByIdentifierMessage.SERVICE_CODE:
                    WriteDataByIdentifierMessage write = WriteDataByIdentifierMessage.Parse(request);
                    if (write == null)
                    {
                        return Refuse(request, INCORRECT_FORMAT);
                    }
                    _identifiers[write.DataIdentifier] = write.DataRecord;
                    return new WriteDataByIdentifierResponse(write.DataIdentifier).DataGram;
                case RequestUploadMessage.SERVICE_CODE:
                    return BeginUpload(request, RequestUploadMessage.Parse(request));
                case RequestDownloadMessage.SERVICE_CODE:
                    return BeginDownload(request, RequestDownloadMessage.Parse(request));
                case TransferDataMessage.SERVICE_CODE:
                    return TransferData(request, TransferDataMessage.Parse(request));
                case RequestTransferExitMessage.SERVICE_CODE:
                    return ExitTransfer(request);
                default:
                    return Refuse(request, SERVICE_NOT_SUPPORTED);
            }
        }

        /// <summary>
        /// Data format 0 sends the memory as it is; any other format sends it compressed (see
        /// Compress), ending in END_OF_COMPRESSED_DATA.
        /// </summary>
        private byte[] BeginUpload(byte[] request, RequestUploadMessage upload)
        {
            if (upload == null)
            {
                return Refuse(request, INCORRECT_FORMAT);
            }
            if ((ulong)upload.MemoryAddress + upload.MemorySize > (ulong)Memory.Length)
            {
                return Refuse(request, REQUEST_OUT_OF_RANGE);
            }
            _transferData = new byte[upload.MemorySize];
            Array.Copy(Memory, upload.MemoryAddress, _transferData, 0, _transferData.Length);
            _transferCompressed = upload.DataFormat != 0;
            if (_transferCompressed)
            {
                _transferData = Compress(_transferData);
            }
            StartTransfer(Transfer.Upload, upload.MemoryAddress);
            return new RequestUploadResponse(MAX_BLOCK_LENGTH).DataGram;
        }

        /// <summary>
        /// Accepts a download into the image or the firmware area after it; the image grows to
        /// hold what is written past its end.
        /// </summary>
        private byte[] BeginDownload(byte[] request, RequestDownloadMessage download)
        {
            if (download == null)
            {
                return Refuse(request, INCORRECT_FORMAT);
            }
            if ((ulong)download.MemoryAddress + download.MemorySize > FIRMWARE_ADDRESS + FIRMWARE_MAX_SIZE)
            {
                return Refuse(request, UPLOAD_DOWNLOAD_NOT_ACCEPTED);
            }
            _transferData = new byte[download.MemorySize];
            StartTransfer(Transfer.Download, download.MemoryAddress);
            return new RequestDownloadResponse(MAX_BLOCK_LENGTH).DataGram;
        }

        private void StartTransfer(Transfer transfer, uint address)
        {
            _transfer = transfer;
            _transferAddress = address;
            _transferPos = 0;
            _blockCounter = 1;
        }

        /// <summary>
        /// Block counters run 1..0xFF, then 0x00. An upload block holds at most MAX_BLOCK_LENGTH
        /// less 2 bytes; a compressed one never ends in END_OF_COMPRESSED_DATA unless it is the
        /// last, since the tester stops at a block ending so.
        /// </summary>
        private byte[] TransferData(byte[] request, TransferDataMessage transferData)
        {
            if (transferData == null)
            {
                return Refuse(request, INCORRECT_FORMAT);
            }
            if (_transfer == Transfer.None)
            {
                return Refuse(request, REQUEST_SEQUENCE_ERROR);
            }
            if (transferData.BlockCounter != _blockCounter)
            {
                return Refuse(request, WRONG_BLOCK_SEQUENCE_COUNTER);
            }
            byte[] block = new byte[0];
            if (_transfer == Transfer.Download)
            {
                if (transferData.Data.Length > MAX_BLOCK_LENGTH - 2 || _transferPos + transferData.Data.Length > _transferData.Length)
                {
                    return Refuse(request, TRANSFER_DATA_SUSPENDED);
                }
                transferData.Data.CopyTo(_transferData, _transferPos);
                _transferPos += transferData.Data.Length;
            }
            else
            {
                int length = Math.Min((int)MAX_BLOCK_LENGTH - 2, _transferData.Length - _transferPos);
                while (_transferCompressed && length > 1 && _transferPos + length < _transferData.Length && _transferData[_transferPos + length - 1] == END_OF_COMPRESSED_DATA)
                {
                    length--;
                }
                block = new byte[length];
                Array.Copy(_transferData, _transferPos, block, 0, length);
                _transferPos += length;
            }
            _blockCounter = (_blockCounter + 1) & 0xFF;
            return new TransferDataResponse(transferData.BlockCounter, block).DataGram;
        }

        /// <summary>
        /// After a download the data is written to memory and the reply's parameter 0x00 says
        /// so; a download with bytes still missing is refused.
        /// </summary>
        private byte[] ExitTransfer(byte[] request)
        {
            Transfer transfer = _transfer;
            _transfer = Transfer.None;
            if (transfer == Transfer.Upload)
            {
                return new RequestTransferExitResponse().DataGram;
            }
            if (transfer == Transfer.None || _transferPos != _transferData.Length)
            {
                return Refuse(request, REQUEST_SEQUENCE_ERROR);
            }
            if (_transferAddress + _transferData.Length > Memory.Length)
            {
                byte[] memory = Memory;
                Array.Resize(ref memory, (int)_transferAddress + _transferData.Length);
                Memory = memory;
            }
            _transferData.CopyTo(Memory, (int)_transferAddress);
            return new RequestTransferExitResponse(new byte[] { 0x00 }).DataGram;
        }

        /// <summary>
        /// The compressed format: a run of 1..127 bytes equal to b is the byte (0x80 | length)
        /// then b; anything else is copied as literals, 1..127 at a time, each group after a
        /// byte holding its length. Control bytes are never 0x00; the data ends with a 0x00
        /// control byte, END_OF_COMPRESSED_DATA.
        /// </summary>
        private static byte[] Compress(byte[] data)
        {
            List<byte> compressed = new List<byte>();
            int pos = 0;
            while (pos < data.Length)
            {
                int run = 1;
                while (pos + run < data.Length && run < 127 && data[pos + run] == data[pos])
                {
                    run++;
                }
                if (run > 2)
                {
                    compressed.Add((byte)(0x80 | run));
                    compressed.Add(data[pos]);
                    pos += run;
                    continue;
                }
                int literals = 0;
                while (pos + literals < data.Length && literals < 127 && !(pos + literals + 2 < data.Length && data[pos + literals] == data[pos + literals + 1] && data[pos + literals] == data[pos + literals + 2]))
                {
                    literals++;
                }
                compressed.Add((byte)literals);
                for (int i = 0; i < literals; i++)
                {
                    compressed.Add(data[pos++]);
                }
            }
            compressed.Add(END_OF_COMPRESSED_DATA);
            return compressed.ToArray();
        }

        private static byte[] Refuse(byte[] request, int responseCode)
        {
            return new NegativeResponse(request[0], responseCode).DataGram;
        }

        private static byte[] BigEndian(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] joined = new byte[first.Length + second.Length];
            first.CopyTo(joined, 0);
            second.CopyTo(joined, first.Length);
            return joined;
        }
    }
}
