/*
 * Turns outgoing exec messages into byte arrays by looking up the message id in a table of
 * per-message writers. The table covers ids 1 to 4, the same ones the exec parser reads. Serialize
 * returns null for a null message or an unknown id rather than throwing. Each writer casts with
 * `as` to the concrete type it expects. A message of another type becomes null there, and the
 * first field access then throws.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Serializers
{
	using System;
	using System.Collections.Generic;
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;

	public static class ExecSerializer
	{
		public static byte[] Serialize(IAOBTMessage message)
		{
			if(message == null)
			{
				return null;
			}
			else
			{
				// Dispatch uses only the message id, and the handler id is copied into the output
				// as it stands.
				if(true == MessageSerializingDictionary.ContainsKey(message.MessageId))
				{
					return MessageSerializingDictionary[message.MessageId](message);
				}
				else
				{
					return null;
				}
			}
		}

		public static Dictionary<byte, Func<IAOBTMessage, byte[]>> MessageSerializingDictionary = new Dictionary<byte, Func<IAOBTMessage, byte[]>> {
																	{ 1, SerializeQueryMessageProtocolVersion },
																	{ 2, SerializeMessageProtocolVersion},
																	{ 3, SerializeQueryHandlers },
																	{ 4, SerializeMessageHandlerEnumerationMessage} };

		private static byte[] SerializeMessageHandlerEnumerationMessage(IAOBTMessage arg)
		{
			var message = arg as HandlerEnumerationMessage;

			// Example: two handlers give 3 + 2 * 2 = 7 bytes, matching the length the parser
			// requires.
			byte[] rawBytes = new byte[3 + (message.Handlers.Count * 2)];
			rawBytes[0] = message.HandlerId;
			rawBytes[1] = message.MessageId;
			rawBytes[2] = (byte)message.Handlers.Count;
			// Handler i is written at offsets 3 + 2i and 4 + 2i, so the second handler lands at 5
			// and 6.
			for(int i = 0; i < rawBytes[2]; i++)
			{
				rawBytes[(i * 2) + 3] = message.Handlers[i].HandlerId;
				rawBytes[(i * 2) + 4] = message.Handlers[i].HandlerVersion;
			}

			return rawBytes;
		}

		private static byte[] SerializeQueryHandlers(IAOBTMessage arg)
		{
			return Common.SerializeSimpleAOBTMessage(arg as SimpleAOBTMessage);
		}

		private static byte[] SerializeMessageProtocolVersion(IAOBTMessage arg)
		{
			var message = arg as MessageProtocolVersionResponse;

			return new byte[] {
				message.HandlerId, message.MessageId,
				message.MessageProtocolVersion };
		}

		private static byte[] SerializeQueryMessageProtocolVersion(IAOBTMessage arg)
		{
			return Common.SerializeSimpleAOBTMessage(arg as SimpleAOBTMessage);
		}
	}
}
