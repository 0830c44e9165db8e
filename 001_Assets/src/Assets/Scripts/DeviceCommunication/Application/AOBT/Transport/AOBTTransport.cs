/*
 * Sends request messages to a dive computer over a data link and waits for one typed reply to each
 * request. Each public method builds a message, serializes it and passes it to sendMessage, which
 * adds a three-byte header and SLIP-encodes the frame. ExpectResponse then reads one frame, drops
 * its first three bytes, SLIP-decodes and parses the rest, and checks that the parsed type is the
 * one the caller asked for. A static single-permit semaphore, shared by every method, keeps one
 * caller from reading another caller's reply. Send, read, decode and parse failures come back as
 * an unsuccessful AOBTResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers.Exec;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Serializers;
using Assets.Scripts.DeviceCommunication.DataLink;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.Extensions;
using DiveCANNetwork.SLIP;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Transport {
	public class AOBTTransport {
		/// <summary>
		/// One permit, shared by every public method. Each method acquires it before sending and
		/// releases it in a finally block, so a send and its reply read form one exchange.
		/// DataBlockPacket takes the permit once per packet, so other calls can run between its
		/// packets.
		/// </summary>
		private static SemaphoreSlim mutex = new SemaphoreSlim(1);

		private const int STANDARD_TIMEOUT_MS = 2000;
		/// <summary>
		/// Error code put on a SlipDecodeResponse when SLIP decoding returns null.
		/// </summary>
		public const int SLIP_ERROR = 1;


		public static async Task<AOBTResponse<MessageProtocolVersionResponse>> SendQueryProtocolVersion(IDiveComputerDataLink 
			dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var queryProtocolVersion = new SimpleAOBTMessage() {
					HandlerId = HandlerIds.EXEC,
					MessageId = AOBTExecHandlerMessageIds.QueryProtocolVersion
				};
				UnityEngine.Debug.Log("Sending QueryProtocolVersion request!");
				var sendResult =
					await sendMessage(
						Common.SerializeSimpleAOBTMessage(queryProtocolVersion),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<MessageProtocolVersionResponse>().PropagateErrorFrom(sendResult);
				}

				await new UnityEngine.WaitForEndOfFrame();
				UnityEngine.Debug.Log("Successfully sent!");

				// A reply of any type other than MessageProtocolVersionResponse, including a
				// handler error, becomes a failed response inside ExpectResponse.
				return await ExpectResponse<MessageProtocolVersionResponse>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}


		/// <summary>
		/// Sends a message addressed to the EXEC handler but carrying a FIRMWARE-handler message
		/// id. Any reply other than the protocol-version type, such as a handler error, comes back
		/// as a failure from ExpectResponse.
		/// </summary>
		public static async Task<AOBTResponse<MessageProtocolVersionResponse>> DebugMalformedExec(
			IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var malformedExecMessage = new SimpleAOBTMessage() {
					HandlerId = HandlerIds.EXEC,
					MessageId = AOBTFirmwareHanderMessageIds.QueryFirmwareTargets
				};
				UnityEngine.Debug.Log("Sending Malformed Exec request (incorrect message id) request!");
				var sendResult =
					await sendMessage(
						Common.SerializeSimpleAOBTMessage(malformedExecMessage),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<MessageProtocolVersionResponse>().PropagateErrorFrom(sendResult);
				}

				await new UnityEngine.WaitForEndOfFrame();

				return await ExpectResponse<MessageProtocolVersionResponse>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		public static async Task<AOBTResponse<HandlerEnumerationMessage>>
			SendQueryAvailableHandlers(IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var queryAvailableHandlers = new SimpleAOBTMessage() {
					HandlerId = HandlerIds.EXEC,
					MessageId = AOBTExecHandlerMessageIds.QueryHandlers
				};

				var sendResult =
					await sendMessage(
						AOBTSerializer.Serialize(queryAvailableHandlers),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<HandlerEnumerationMessage>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<HandlerEnumerationMessage>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		public static async Task<AOBTResponse<SimpleAOBTMessage>>
			SendApplyFirmwareUpdate(IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var applyFirmwareUpdate = new SimpleAOBTMessage() {
					HandlerId = HandlerIds.FIRMWARE,
					MessageId = AOBTFirmwareHanderMessageIds.ApplyFirmwareUpdate
				};

				var sendResult =
					await sendMessage(
						Common.SerializeSimpleAOBTMessage(applyFirmwareUpdate),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<SimpleAOBTMessage>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<SimpleAOBTMessage>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}


		public static async Task<AOBTResponse<FirmwareTargetsMessage>>
			SendQueryFirmwareTargets(IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var querySupportedFirmwareTargets = new SimpleAOBTMessage() {
					HandlerId = HandlerIds.FIRMWARE,
					MessageId = AOBTFirmwareHanderMessageIds.QueryFirmwareTargets
				};

				var sendResult =
					await sendMessage(
						AOBTSerializer.Serialize(querySupportedFirmwareTargets),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<FirmwareTargetsMessage>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<FirmwareTargetsMessage>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		public static async Task<AOBTResponse<FirmwareDownloadInformation>>
			QueryFirmwareDownloadInformationAsync(IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var queryFirmwareDownloadInfoMessage = new QueryFirmwareDownloadInfoMessage() {
					HandlerId = HandlerIds.FIRMWARE,
					MessageId = AOBTFirmwareHanderMessageIds.QueryFirmwareDownloadInfo
				};

				var sendResult =
					await sendMessage(
						AOBTSerializer.Serialize(queryFirmwareDownloadInfoMessage),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<FirmwareDownloadInformation>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<FirmwareDownloadInformation>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		/// <summary>
		/// The targets byte is sent as FirmwarePackageId and firmwareSize as the declared payload
		/// size of the package.
		/// </summary>
		public static async Task<AOBTResponse<PrepForDataDownloadReply>> PrepForDataDownload(byte targets,
			ushort firmwareVersion, uint firmwareSize, IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var prepForDataDownloadMessage = new PrepForDataDownloadMessage() {
					HandlerId = HandlerIds.FIRMWARE,
					MessageId = AOBTFirmwareHanderMessageIds.PrepForDataDownload,
					FirmwarePackageId = targets,
					FirmwareVersion = firmwareVersion,
					FirmwarePackagePayloadSize = firmwareSize
				};

				var sendResult =
					await sendMessage(
						AOBTSerializer.Serialize(prepForDataDownloadMessage),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<PrepForDataDownloadReply>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<PrepForDataDownloadReply>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		/// <summary>
		/// Splits the block into chunks of at most maxPacketSize bytes and sends each chunk as its
		/// own frame, releasing the semaphore between chunks. Example: 1000 bytes with
		/// maxPacketSize 256 go out as 256, 256, 256 and 232 bytes. Only after the last chunk does
		/// it wait for a BlockDownloadAcknowledge, and that wait allows up to 10 seconds instead of
		/// the standard 2.
		/// </summary>
		public static async Task<AOBTResponse<BlockDownloadAcknowledge>> DataBlockPacket(int maxPacketSize,
			System.Collections.Generic.List<byte> blockpayloadBytes, IDiveComputerDataLink dataLink) {
			LogManager.Trace($"Sending a block of {blockpayloadBytes.Count} bytes.", LogManager.LOGLEVEL.WARNING);
			var bytesSent = 0;
			while (bytesSent < blockpayloadBytes.Count) {
				await mutex.WaitAsync().ConfigureAwait(false);
				try {
					var bytesSentToClient = System.Math.Min(maxPacketSize, blockpayloadBytes.Count - bytesSent);
					LogManager.Trace($"Sending a packet of {bytesSentToClient} bytes.", LogManager.LOGLEVEL.WARNING);
					// Normally only the final chunk of a block is short, so this case is only
					// logged.
					if (bytesSentToClient < maxPacketSize) {
						LogManager.Trace($"Sending a less than full multiple! {bytesSentToClient} bytes.",
							LogManager.LOGLEVEL.WARNING);
					}

					var blockDownloadPacket = new DataBlockPacket {
						HandlerId = HandlerIds.FIRMWARE,
						MessageId = AOBTFirmwareHanderMessageIds.DataBlockPacket,
						Payload = blockpayloadBytes.GetRange(bytesSent, bytesSentToClient)
					};

					var sendResult = await sendMessage(AOBTSerializer.Serialize(blockDownloadPacket), dataLink);
					if (!sendResult.Success) {
						return new AOBTResponse<BlockDownloadAcknowledge>().PropagateErrorFrom(sendResult);
					}

					// Advances by the number of bytes actually put into the packet, which keeps
					// bytesSent equal to the offset of the next GetRange call.
					bytesSent += blockDownloadPacket.Payload.Count;

					if (bytesSent >= blockpayloadBytes.Count) {
						LogManager.Trace($"Done this block. waiting for ack.");
						return await ExpectResponse<BlockDownloadAcknowledge>(dataLink, 10000);
					}
					else {
						// An intermediate packet expects no reply, so any frame already waiting at
						// this point is treated as an error from the device.
						if (bytesSent < blockpayloadBytes.Count && await dataLink.GetFramesAvailable() > 0) {
							LogManager.Trace("I expect an error..");
							var possibleError = await ExpectResponse<HandlerErrorMessage>(dataLink,
								STANDARD_TIMEOUT_MS);
							LogManager.Trace(possibleError.ToJson(Newtonsoft.Json.Formatting.Indented));
							// Waits 2 seconds so that any further frames the device sends can
							// arrive before the drain loop below runs.
							await System.Threading.Tasks.Task.Delay(STANDARD_TIMEOUT_MS);
							// Dump what's left.
							while (await dataLink.GetFramesAvailable() > 0) {
								// Each leftover frame is read and its result discarded, so no
								// stale reply remains for the next exchange.
								await ExpectResponse<BlockDownloadAcknowledge>(dataLink,
									STANDARD_TIMEOUT_MS);
							}

							// If the waiting frame parsed as a HandlerErrorMessage, the device's
							// own code is used. Otherwise the code of the failed read or parse is
							// used.
							var errorCode = possibleError.Response != null
								? possibleError.Response.ErrorCode
								: possibleError.ErrorCode;
							return new AOBTResponse<BlockDownloadAcknowledge>() {
								ErrorCode = errorCode,
								ErrorMessage =
									$"Recieved an error from DC:{errorCode}",
								Success = false
							};
						}
					}
				}
				finally {
					mutex.Release();
				}
			}

			// Reached only when the list is empty on entry. Any loop pass that sends the last
			// bytes returns, so the loop cannot end normally after a send.
			return new AOBTResponse<BlockDownloadAcknowledge>() {
				Success = false,
				ErrorCode = -100,
				ErrorMessage = "We think the transfer is done but it isn't"
			};
		}

		public static async Task<AOBTResponse<DataDownloadResetAcknowledge>> DataDownloadResetAsync(IDiveComputerDataLink dataLink) {
			await mutex.WaitAsync().ConfigureAwait(false);
			try {
				var dataDownloadResetMessage = new DataDownloadResetMessage() {
					HandlerId = HandlerIds.FIRMWARE,
					MessageId = AOBTFirmwareHanderMessageIds.DataDownloadReset
				};

				var sendResult =
					await sendMessage(
						AOBTSerializer.Serialize(dataDownloadResetMessage),
						dataLink
					);
				if (!sendResult.Success) {
					return new AOBTResponse<DataDownloadResetAcknowledge>().PropagateErrorFrom(sendResult);
				}

				return await ExpectResponse<DataDownloadResetAcknowledge>(dataLink, STANDARD_TIMEOUT_MS);
			}
			finally {
				mutex.Release();
			}
		}

		/// <summary>
		/// Reads exactly one frame, waiting at most timeoutMs, then decodes it, parses it and
		/// checks its type. Each stage returns early with that stage's error copied into the
		/// response.
		/// </summary>
		private static async Task<AOBTResponse<T>> ExpectResponse<T>(IDiveComputerDataLink dataLink, int timeoutMs) {
			var readFrameResult = await dataLink.readFrameAsync(timeoutMs);
			if (!readFrameResult.Success) {
				return new AOBTResponse<T>().PropagateErrorFrom(readFrameResult);
			}

			var decodeResult = decodeResponse(readFrameResult.Data);
			if (!decodeResult.Success) {
				return new AOBTResponse<T>().PropagateErrorFrom(decodeResult);
			}

			// Logs the decoded payload as uppercase hex, two digits per byte.
			LogManager.Trace("Decoded  " + string.Join("", decodeResult.Data.Select(x => x.ToString("X2"))));
			var parseResult = AOBTParser.ParseMessage(decodeResult.Data);
			if (!parseResult.Success) {
				return new AOBTResponse<T>().PropagateErrorFrom(parseResult);
			}

			// The parser's result must be exactly AOBTParseResult<T>. A different message type of
			// the right kind does not match here.
			if (parseResult is AOBTParseResult<T> typedParseResult) {
				return new AOBTResponse<T>() {
					Success = true,
					Response = typedParseResult.Message
				};
			}

			// A handler error from the device is turned into a failure for whatever T the caller
			// expected.
			if (parseResult is AOBTParseResult<HandlerErrorMessage>) {
				var errorParseResult = parseResult as AOBTParseResult<HandlerErrorMessage>;
				if (!errorParseResult.Success) {
					return new AOBTResponse<T>() {
						Success = false,
						ErrorMessage = $"Received Error message, but failed to parse it: {errorParseResult.ErrorCode}",
						ErrorCode = errorParseResult.ErrorCode
					};
				}

				// The text holds the device's error code and the handler and message id it
				// answered, in hex. ErrorCode itself is copied from the parse result.
				return new AOBTResponse<T>() {
					Success = false,
					ErrorMessage =
						$"Received Error: {errorParseResult.Message.ErrorCode} in response to handler message {errorParseResult.Message.HandlerId.ToString("X2")}:{errorParseResult.Message.HandlerIncomingMessageId.ToString("X2")}",
					ErrorCode = errorParseResult.ErrorCode
				};
			}

			// Code -1 marks a reply of the wrong type. Example: calling SendQueryFirmwareTargets
			// and receiving a HandlerEnumerationMessage ends here.
			return new AOBTResponse<T>() {
				Success = false,
				ErrorMessage = "Unexpected ResponseType: " + parseResult.GetType().FullName + " but expected " +
							   typeof(T).FullName,
				ErrorCode = -1
			};
		}

		private static async Task<DataLinkSendResult> sendMessage(byte[] dataGram, IDiveComputerDataLink dataLink) {
			// Header bytes 0xFF, 0x01 and the datagram length go in front of the datagram. A
			// 2-byte datagram gives FF 01 02 followed by its two bytes, and the header is
			// SLIP-encoded along with the datagram.
			var frame = new List<byte>(new byte[]{255, 1, (byte)dataGram.Length});
			frame.AddRange(dataGram);
			var encodedFrame = SLIPUtil.Encode(frame.ToArray());
			return await dataLink.SendAsync(encodedFrame);
		}

		/// <summary>
		/// Drops the first three received bytes without decoding them and SLIP-decodes only the
		/// rest.
		/// </summary>
		private static SlipDecodeResponse decodeResponse(byte[] data) {
			UnityEngine.Debug.Log("Recieved AOBT: " + string.Join("", data.Select(b => b.ToString("X2"))));
			var decoded = SLIPUtil.Decode(data.Skip(3).ToArray());
			// A null result from SLIPUtil.Decode is the only decode failure checked here, and it
			// is reported with SLIP_ERROR.
			if (decoded == null) {
				return new SlipDecodeResponse() {
					ErrorCode = AOBTTransport.SLIP_ERROR,
					ErrorMessage = "Slip Decode failed",
					Success = false
				};
			}

			return new SlipDecodeResponse() {
				Success = true,
				Data = decoded
			};
		}
	}
}
