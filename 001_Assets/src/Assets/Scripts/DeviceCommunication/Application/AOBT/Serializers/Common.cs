/*
 * Writes the shared message layouts back to bytes in the same field order the parsers read them.
 * That order is handler id and message id, then, for a handler error, the incoming message id and
 * the error code.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Serializers
{
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;

	public static class Common
	{
		public static byte[] SerializeSimpleAOBTMessage(SimpleAOBTMessage aobtMessage)
		{
			return new byte[] { aobtMessage.HandlerId, aobtMessage.MessageId };
		}

		public static byte[] SerializeHandlerErrorMessage(HandlerErrorMessage aobtMessage)
		{
			return new byte[] { aobtMessage.HandlerId, aobtMessage.MessageId, aobtMessage.HandlerIncomingMessageId,
			  aobtMessage.ErrorCode };
		}
	}
}
