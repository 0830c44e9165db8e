/*
 * Builds and parses the UDS read-by-identifier and write-by-identifier requests and replies, and
 * the negative reply. Each constructor sets its properties and lays out DataGram through the base
 * class's Build, putting the 2-byte big-endian identifier right after the service id. Each static
 * Parse first checks the service id and the minimum length with Fits, then returns null when the
 * bytes do not fit that message. The fixed-size kinds (read request, write reply, negative reply)
 * also demand exactly 3 bytes, while the others take every byte after the identifier as their
 * data.
 */
namespace DiveCANNetwork.UDS
{
    /// <summary>
    /// Read data by identifier request: 0x22, the 2-byte identifier (big-endian).
    /// </summary>
    public class ReadDataByIdentifierMessage : UDSMessage
    {
        public const int SERVICE_CODE = 0x22;

        public int DataIdentifier { get; private set; }

        public ReadDataByIdentifierMessage(int dataIdentifier)
        {
            DataIdentifier = dataIdentifier;
            // BigEndian keeps only the low 16 bits of the identifier, so 0x1234 gives the bytes 22
            // 12 34, and any higher bits are dropped.
            DataGram = Build(SERVICE_CODE, BigEndian((uint)dataIdentifier, 2), null);
        }

        public static ReadDataByIdentifierMessage Parse(byte[] data)
        {
            // Exactly 3 bytes, the service id and the identifier; a request with any trailing byte
            // is rejected.
            return Fits(data, SERVICE_CODE, 3) && data.Length == 3 ? new ReadDataByIdentifierMessage((int)ReadBigEndian(data, 1, 2)) : null;
        }
    }

    /// <summary>
    /// Read data by identifier reply: 0x62, the identifier, then the data records.
    /// </summary>
    public class ReadDataByIdentifierResponse : UDSMessage
    {
        public const int SERVICE_CODE = 0x62;
        public const int READ_DATA_BY_IDENTIFIER = SERVICE_CODE;

        public int DataIdentifier { get; private set; }
        public byte[] DataRecords { get; private set; }

        public ReadDataByIdentifierResponse(int dataIdentifier, byte[] dataRecords)
        {
            DataIdentifier = dataIdentifier;
            // A null record becomes an empty array, so the reply is then just the service id and
            // the identifier.
            DataRecords = dataRecords ?? new byte[0];
            DataGram = Build(SERVICE_CODE, BigEndian((uint)dataIdentifier, 2), DataRecords);
        }

        public static ReadDataByIdentifierResponse Parse(byte[] data)
        {
            // Three bytes are enough here: Tail then returns an empty array, so a reply with no
            // records still parses.
            return Fits(data, SERVICE_CODE, 3) ? new ReadDataByIdentifierResponse((int)ReadBigEndian(data, 1, 2), Tail(data, 3)) : null;
        }
    }

    /// <summary>
    /// Write data by identifier request: 0x2E, the identifier, then the data record.
    /// </summary>
    public class WriteDataByIdentifierMessage : UDSMessage
    {
        public const int SERVICE_CODE = 0x2E;

        public int DataIdentifier { get; private set; }
        public byte[] DataRecord { get; private set; }

        public WriteDataByIdentifierMessage(int dataIdentifier, byte[] dataRecord)
        {
            DataIdentifier = dataIdentifier;
            DataRecord = dataRecord ?? new byte[0];
            DataGram = Build(SERVICE_CODE, BigEndian((uint)dataIdentifier, 2), DataRecord);
        }

        public static WriteDataByIdentifierMessage Parse(byte[] data)
        {
            return Fits(data, SERVICE_CODE, 3) ? new WriteDataByIdentifierMessage((int)ReadBigEndian(data, 1, 2), Tail(data, 3)) : null;
        }
    }

    /// <summary>
    /// Write data by identifier reply: 0x6E and the identifier written.
    /// </summary>
    public class WriteDataByIdentifierResponse : UDSMessage
    {
        public const int SERVICE_CODE = 0x6E;
        public const int WRITE_DATA_BY_IDENTIFIER = SERVICE_CODE;

        public int DataIdentifier { get; private set; }

        public WriteDataByIdentifierResponse(int dataIdentifier)
        {
            DataIdentifier = dataIdentifier;
            DataGram = Build(SERVICE_CODE, BigEndian((uint)dataIdentifier, 2), null);
        }

        public static WriteDataByIdentifierResponse Parse(byte[] data)
        {
            // Like the read request, this reply must be exactly 3 bytes long.
            return Fits(data, SERVICE_CODE, 3) && data.Length == 3 ? new WriteDataByIdentifierResponse((int)ReadBigEndian(data, 1, 2)) : null;
        }
    }

    /// <summary>
    /// Negative reply: 0x7F, the refused request's service id, the negative response code.
    /// </summary>
    public class NegativeResponse : UDSMessage
    {
        public const int SERVICE_CODE = 0x7F;
        public const int NEGATIVE_RESPONSE = SERVICE_CODE;

        public int RequestServiceId { get; private set; }
        public int ResponseCode { get; private set; }

        public NegativeResponse(int requestServiceId, int responseCode)
        {
            RequestServiceId = requestServiceId;
            ResponseCode = responseCode;
            // Both values are cut to one byte, so (0x22, 0x31) gives 7F 22 31.
            DataGram = Build(SERVICE_CODE, new byte[] { (byte)requestServiceId, (byte)responseCode }, null);
        }

        public static NegativeResponse Parse(byte[] data)
        {
            // Both fields come back as 0 to 255, read straight from bytes 1 and 2.
            return Fits(data, SERVICE_CODE, 3) && data.Length == 3 ? new NegativeResponse(data[1], data[2]) : null;
        }
    }
}
