/*
 * Integer error codes for the dive computer data link. The values are not unique. Seven constants
 * share 1, and the trailing notes tie several of them to Bluetooth LE, Bluetooth Classic or IrDA.
 * The two characteristic errors share 6. A bare code therefore does not reveal which constant
 * produced it.
 */
namespace Assets.Scripts.DeviceCommunication.DataLink
{
    public static class ErrorConstants
    {
        public const int UNKNOWN_CONNECTION_TYPE = 1;
        public const int COULD_NOT_PAIR = 1;

        public const int DEVICE_UNREACHABLE = 2;

        public const int ACCESS_DENIED = 3;


        public const int PROTOCOL_ERROR = 4;
        public const int SEND_TO_DISCONNECTED_DEVICE = 9;
        public const int CANNOT_READ_TIMEOUT_EXCEEDED = 10;
        public const int CANNOT_READ_DIVE_COMPUTER_DISCONNECTED = 11;
        public const int ERROR_DISCONNECT_ALREADY_DISCONNECTED = 12;
        public const int SERVICE_NOT_FOUND = 5;
        public const int CHARACTERISTIC_NOT_FOUND = 6;
        public const int CHARACTERISTIC_EXCEPTION = 6;
        public const int NOTIFY_DESCRIPTOR_FAILED = 7;
        public const int UNKNOWN_STATUS = 8;
        public const int COULD_NOT_SET_NOTIFICATION = 14;
        public const int COULD_NOT_GET_SERVICES = 1; // Bluetooth_LE
        public const int COULD_NOT_CONNECT_RFCOMM = 1; // Bluetooth_Classic
        public const int COULD_NOT_CONNECT_SOCKET = 1; // IrDA
        public const int ERROR_SENDING = 1; // Used in IrDA
        public const int ALREADY_PAIRED = 1; //used in blueooth classic
    }
}
