namespace DiveCANNetwork.UDS
{
    /// <summary>
    /// Request download (0x34) and request upload (0x35): the data format, the address-and-length
    /// format byte (high nibble the size's length, low nibble the address's; 0x44 when sent), then
    /// address and size, big-endian. A data format other than 0 asks for compressed data.
    /// </summary>
    public abstract class MemoryRequestMessage : UDSMessage
    {
        private const byte ADDRESS_AND_LENGTH_FORMAT = 0x44;

        public int DataFormat { get; private set; }
        public uint MemoryAddress { get; private set; }
        public uint MemorySize { get; private set; }

        protected MemoryRequestMessage(int serviceId, int dataFormat, uint memoryAddress, uint memorySize)
        {
            DataFormat = dataFormat;
            MemoryAddress = memoryAddress;
            MemorySize = memorySize;
            byte[] addressAndSize = new byte[8];
            BigEndian(memoryAddress, 4).CopyTo(addressAndSize, 0);
            BigEndian(memorySize, 4).CopyTo(addressAndSize, 4);
            DataGram = Build(serviceId, new byte[] { (byte)dataFormat, ADDRESS_AND_LENGTH_FORMAT }, addressAndSize);
        }

        /// <summary>
        /// Reads format, address and size as {format, address, size}, or null on a bad layout.
        /// </summary>
        protected static uint[] ParseFields(byte[] data, int serviceId)
        {
            if (!Fits(data, serviceId, 3))
            {
                return null;
            }
            int sizeLength = data[2] >> 4;
            int addressLength = data[2] & 0x0F;
            if (sizeLength < 1 || sizeLength > 4 || addressLength < 1 || addressLength > 4 || data.Length != 3 + addressLength + sizeLength)
            {
                return null;
            }
            return new uint[] { data[1], ReadBigEndian(data, 3, addressLength), ReadBigEndian(data, 3 + addressLength, sizeLength) };
        }
    }

    public class RequestDownloadMessage : MemoryRequestMessage
    {
        public const int SERVICE_CODE = 0x34;

        public RequestDownloadMessage(int dataFormat, uint memoryAddress, uint memorySize) : base(SERVICE_CODE, dataFormat, memoryAddress, memorySize)
        {
        }

        public static RequestDownloadMessage Parse(byte[] data)
        {
            uint[] fields = ParseFields(data, SERVICE_CODE);
            return fields == null ? null : new RequestDownloadMessage((int)fields[0], fields[1], fields[2]);
        }
    }

    public class RequestUploadMessage : MemoryRequestMessage
    {
        public const int SERVICE_CODE = 0x35;

        public RequestUploadMessage(int dataFormat, uint memoryAddress, uint memorySize) : base(SERVICE_CODE, dataFormat, memoryAddress, memorySize)
        {
        }

        public static RequestUploadMessage Parse(byte[] data)
        {
            uint[] fields = ParseFields(data, SERVICE_CODE);
            return fields == null ? null : new RequestUploadMessage((int)fields[0], fields[1], fields[2]);
        }
    }

    /// <summary>
    /// Reply to request download (0x74) or upload (0x75): the length format byte (high nibble the
    /// number of bytes that follow; 0x20 when sent), then the maximum block length, big-endian.
    /// The maximum counts the whole transfer data message, service id and block counter included.
    /// </summary>
    public abstract class MemoryRequestResponse : UDSMessage
    {
        public uint MaxBlockLength { get; private set; }

        protected MemoryRequestResponse(int serviceId, uint maxBlockLength)
        {
            MaxBlockLength = maxBlockLength;
            DataGram = Build(serviceId, new byte[] { 0x20 }, BigEndian(maxBlockLength, 2));
        }

        /// <summary>
        /// Returns the maximum block length, or -1 on a bad layout.
        /// </summary>
        protected static long ParseMaxBlockLength(byte[] data, int serviceId)
        {
            if (!Fits(data, serviceId, 3))
            {
                return -1;
            }
            int length = data[1] >> 4;
            return length < 1 || length > 4 || data.Length != 2 + length ? -1 : ReadBigEndian(data, 2, length);
        }
    }

    public class RequestDownloadResponse : MemoryRequestResponse
    {
        public const int SERVICE_CODE = 0x74;
        public const int REQUEST_DOWNLOAD = SERVICE_CODE;

        public RequestDownloadResponse(uint maxBlockLength) : base(SERVICE_CODE, maxBlockLength)
        {
        }

        public static RequestDownloadResponse Parse(byte[] data)
        {
            long maxBlockLength = ParseMaxBlockLength(data, SERVICE_CODE);
            return maxBlockLength < 0 ? null : new RequestDownloadResponse((uint)maxBlockLength);
        }
    }

    public class RequestUploadResponse : MemoryRequestResponse
    {
        public const int SERVICE_CODE = 0x75;
        public const int REQUEST_UPLOAD = SERVICE_CODE;

        public RequestUploadResponse(uint maxBlockLength) : base(SERVICE_CODE, maxBlockLength)
        {
        }

        public static RequestUploadResponse Parse(byte[] data)
        {
            long maxBlockLength = ParseMaxBlockLength(data, SERVICE_CODE);
            return maxBlockLength < 0 ? null : new RequestUploadResponse((uint)maxBlockLength);
        }
    }

    /// <summary>
    /// Transfer data (request 0x36, reply 0x76): the block counter, then the block. An upload's
    /// requests and a download's replies carry no block.
    /// </summary>
    public abstract class TransferBlockMessage : UDSMessage
    {
        public int BlockCounter { get; private set; }
        public byte[] Data { get; private set; }

        protected TransferBlockMessage(int serviceId, int blockCounter, byte[] data)
        {
            BlockCounter = blockCounter;
            Data = data ?? new byte[0];
            DataGram = Build(serviceId, new byte[] { (byte)blockCounter }, Data);
        }
    }

    public class TransferDataMessage : TransferBlockMessage
    {
        public const int SERVICE_CODE = 0x36;

        public TransferDataMessage(int blockCounter, byte[] data = null) : base(SERVICE_CODE, blockCounter, data)
        {
        }

        public static TransferDataMessage Parse(byte[] data)
        {
            return Fits(data, SERVICE_CODE, 2) ? new TransferDataMessage(data[1], Tail(data, 2)) : null;
        }
    }

    public class TransferDataResponse : TransferBlockMessage
    {
        public const int SERVICE_CODE = 0x76;
        public const int TRANSFER_DATA = SERVICE_CODE;

        public TransferDataResponse(int blockCounter, byte[] data = null) : base(SERVICE_CODE, blockCounter, data)
        {
        }

        public static TransferDataResponse Parse(byte[] data)
        {
            return Fits(data, SERVICE_CODE, 2) ? new TransferDataResponse(data[1], Tail(data, 2)) : null;
        }
    }

    /// <summary>
    /// Request transfer exit (request 0x37, reply 0x77): optional parameter records. After a
    /// download the reply's first is the outcome: 0 complete, 1 CRC failure, 2 version rejected.
    /// </summary>
    public abstract class TransferExitMessage : UDSMessage
    {
        public byte[] ParamRecords { get; private set; }

        protected TransferExitMessage(int serviceId, byte[] paramRecords)
        {
            ParamRecords = paramRecords ?? new byte[0];
            DataGram = Build(serviceId, null, ParamRecords);
        }
    }

    public class RequestTransferExitMessage : TransferExitMessage
    {
        public const int SERVICE_CODE = 0x37;

        public RequestTransferExitMessage(byte[] paramRecords = null) : base(SERVICE_CODE, paramRecords)
        {
        }

        public static RequestTransferExitMessage Parse(byte[] data)
        {
            return Fits(data, SERVICE_CODE, 1) ? new RequestTransferExitMessage(Tail(data, 1)) : null;
        }
    }

    public class RequestTransferExitResponse : TransferExitMessage
    {
        public const int SERVICE_CODE = 0x77;
        public const int REQUEST_TRANSFER_EXIT = SERVICE_CODE;

        public RequestTransferExitResponse(byte[] paramRecords = null) : base(SERVICE_CODE, paramRecords)
        {
        }

        public static RequestTransferExitResponse Parse(byte[] data)
        {
            return Fits(data, SERVICE_CODE, 1) ? new RequestTransferExitResponse(Tail(data, 1)) : null;
        }
    }
}
