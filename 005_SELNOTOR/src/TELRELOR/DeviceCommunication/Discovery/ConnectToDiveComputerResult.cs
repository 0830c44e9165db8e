/*
 * Carries the outcome of connecting to a dive computer: a success flag, a numeric error code, a
 * message and the resulting data link.
 */
using TELRELOR.DeviceCommunication.DataLink;

namespace TELRELOR.DeviceCommunication.Discovery
{
    public class ConnectToDiveComputerResult
	{
        public const int COULD_NOT_PARSE_ADDRESS = 1;
        public const int UNKNOWN_CONNECTION_TYPE = 2;
        public const int COULD_NOT_CONNECT = 3;

        public bool Success { get; set; }
		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public IDiveComputerDataLink DeviceConnection { get;set;}
	}
}
