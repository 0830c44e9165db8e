/*
 * Builds typed messages from raw bytes for the two layouts shared across handlers. One is a
 * two-byte header of handler id then message id. The other is a four-byte handler error that adds
 * the incoming message id and an error code. Each result is wrapped in a parse result holding
 * either the message or an error.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers
{
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;

	public static class Common
	{
		/// <summary>
		/// Callers must pass at least two bytes, since this method does no length check and indexes
		/// bytes 0 and 1 directly. Any bytes after the header are ignored.
		/// </summary>
		public static AOBTParseResult<SimpleAOBTMessage> ParseSimpleAOBTMessage(byte[] rawBytes)
		{
			return new AOBTParseResult<SimpleAOBTMessage>()
			{
				Success = true,
				Message  = new SimpleAOBTMessage()
				{
					HandlerId = rawBytes[0],
					MessageId = rawBytes[1]
				}
			};
		}

		public static AOBTParseResult<HandlerErrorMessage> ParseHandlerError(byte[] rawBytes)
		{
			// Error code 2 is the same "too short" code the exec parsers use. Bytes past the
			// fourth are ignored.
			if(rawBytes.Length < 4)
			{
				return new AOBTParseResult<HandlerErrorMessage>()
				{
					Success = false,
					ErrorCode = 2,
					ErrorMessage = "Cannot Parse Message: too short"
				};
			}
			return new AOBTParseResult<HandlerErrorMessage>()
			{
				Success = true,
				Message = new HandlerErrorMessage()
				{
					HandlerId = rawBytes[0],
					MessageId = rawBytes[1],
					HandlerIncomingMessageId = rawBytes[2],
					ErrorCode = rawBytes[3]
				}
			};
		}
	}
}
