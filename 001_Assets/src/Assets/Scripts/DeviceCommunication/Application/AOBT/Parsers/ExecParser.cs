/*
 * Checks a raw message addressed to handler 0x02 and dispatches on its second byte, the message
 * id, to a per-message parser through a lookup table. ParseMessage checks for null (code 1), a
 * length under two (code 2) and the wrong handler byte (code 3), in that order. An id missing from
 * the table gives code 4. Each message parser then checks its own minimum length and returns a
 * typed parse result. Ids 1 and 3 reuse the shared two-byte header parser.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers
{
	using System;
	using System.Collections.Generic;
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;

	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;
	using Assets.Scripts.DeviceCommunication.Helpers;

	public static class ExecParser
	{
		/// <summary>
		/// Keys are message ids from byte 1 of the raw message. The table is public and mutable, so
		/// adding an entry extends dispatch without touching ParseMessage.
		/// </summary>
		public static Dictionary<byte, Func<byte[], IResponseDTO>> MessageParsingDictionary = new Dictionary<byte, Func<byte[], IResponseDTO>> {
																	{ 1, ParseQueryMessageProtocolVersion },
																	{ 2, ParseMessageProtocolVersion},
																	{ 3, ParseQueryHandlers },
																	{ 4, ParseMessageHandlerEnumerationMessage}
																	};

        public static IResponseDTO ParseMessage(byte[] rawBytes)
		{
			if(rawBytes == null)
			{
				return new AOBTParseResult<byte[]>()
				{
					Success = false,
					ErrorCode = 1,
					ErrorMessage = "AOBT Message is null"
				};
			}

			if(rawBytes.Length < 2)
			{
				return new AOBTParseResult<byte[]>()
				{
					Success = false,
					ErrorCode = 2,
					ErrorMessage = "Cannot Parse Message: too short"
				};
			}

			// The length check above must come first, because this line and the lookup below index
			// bytes 0 and 1.
			if(rawBytes[0] != 0x02)
			{
				return new AOBTParseResult<byte[]>()
				{
					Success = false,
					ErrorCode = 3,
					ErrorMessage = "Cannot Parse Message: Invalid handler type"
				};
			}

            if (true == MessageParsingDictionary.ContainsKey(rawBytes[1]))
            {
                // The whole array, header included, is passed on, so each parser reads the handler
                // and message id itself.
                return MessageParsingDictionary[rawBytes[1]](rawBytes);
            }
			else
			{
				return new AOBTParseResult<byte[]>()
				{
					Success = false,
					ErrorCode = 4,
					ErrorMessage = "Cannot Parse Message: Invalid message type"
				};
			}
		}

		private static AOBTParseResult<SimpleAOBTMessage> ParseQueryMessageProtocolVersion(byte[] arg)
		{
			return Common.ParseSimpleAOBTMessage(arg);
		}

		private static AOBTParseResult<MessageProtocolVersionResponse> ParseMessageProtocolVersion(byte[] arg)
		{
			// Needs the two header bytes plus one version byte at index 2.
			if(arg.Length < 3)
			{
				return new AOBTParseResult<MessageProtocolVersionResponse>()
				{
					Success = false,
					ErrorCode = 2,
					ErrorMessage = "Cannot Parse Message: too short"
				};
			}
			return new AOBTParseResult<MessageProtocolVersionResponse>()
			{
				Success = true,
				Message = new MessageProtocolVersionResponse()
				{
					HandlerId = arg[0],
					MessageId = arg[1],
					MessageProtocolVersion = arg[2]
				}
			};
		}

		private static AOBTParseResult<SimpleAOBTMessage> ParseQueryHandlers(byte[] arg)
		{
			return Common.ParseSimpleAOBTMessage(arg);
		}

		/// <summary>
		/// Layout: header, a count byte at index 2, then one two-byte pair (handler id, handler
		/// version) for each counted handler.
		/// </summary>
		private static AOBTParseResult<HandlerEnumerationMessage> ParseMessageHandlerEnumerationMessage(byte[] rawBytes)
		{
			int MESSAGE_BASE_LENGTH = 3;
			if(rawBytes.Length < MESSAGE_BASE_LENGTH)
			{
				return new AOBTParseResult<HandlerEnumerationMessage>()
				{
					Success = false,
					ErrorCode = 2,
					ErrorMessage = "Cannot Parse Message: too short"
				};
			}
			int COUNT_BYTE_INDEX = 2;
			byte count = rawBytes[COUNT_BYTE_INDEX];

			int HANDLER_ID_INDEX = 3;
			int HANDLERS_BYTE_WIDTH = 2;

			// Example: a count of 2 needs 3 + 2 * 2 = 7 bytes, and the largest count of 255 needs
			// 513.
			int messageLength = MESSAGE_BASE_LENGTH + (count * HANDLERS_BYTE_WIDTH);
			if(rawBytes.Length < messageLength)
			{
				return new AOBTParseResult<HandlerEnumerationMessage>()
				{
					Success = false,
					ErrorCode = 2,
					ErrorMessage = "Cannot Parse Message: too short"
				};
			}

			var message = new HandlerEnumerationMessage()
			{
				HandlerId = rawBytes[0],
				MessageId = rawBytes[1],
				Handlers = new List<HandlerDescription>(),
			};

			// With count 2, i takes the values 3 and 5, reading pairs (3,4) and (5,6). A count of
			// 0 yields an empty list, and any bytes past the counted pairs are ignored.
			for(int i = HANDLER_ID_INDEX; i < ( HANDLER_ID_INDEX  + (count * HANDLERS_BYTE_WIDTH)); i += HANDLERS_BYTE_WIDTH)
			{
				message.Handlers.Add(new HandlerDescription()
				{
					HandlerId = rawBytes[i],
					HandlerVersion = rawBytes[i + 1]
				});
			}

			return new AOBTParseResult<HandlerEnumerationMessage>()
			{
				Success = true,
				Message = message
			};
		}
	}
}
