/*
 * Result of a decode step returned through the shared response interface, holding a success flag,
 * an error code and message, and the decoded bytes.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Transport
{
	using Assets.Scripts.DeviceCommunication.Helpers;
	public class SlipDecodeResponse : IResponseDTO
	{
		public bool Success { get; set; }
		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public byte[] Data { get; set; }
	}
}
