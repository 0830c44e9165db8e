/*
 * Serializes firmware update messages to bytes by dispatching on message id through a lookup
 * table, the same scheme as the exec serializer. Multi-byte fields are written big-endian, most
 * significant byte first, by shifting and then casting to byte. A 16-bit value therefore takes two
 * bytes and a 32-bit value four. Most writers cast the message to one concrete type. The apply
 * request and its reply use only the interface header fields, so any message type works for them.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Serializers
{
	using System;
	using System.Collections.Generic;

	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages; 
	using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;

	public static class FirmwareSerializer
	{
		/// <summary>
		/// Keys are firmware message ids 9 to 20; Serialize returns null for any other id.
		/// </summary>
		public static Dictionary<byte, Func<IAOBTMessage, byte[]>> MessageSerializingDictionary = new Dictionary<byte, Func<IAOBTMessage, byte[]>> {
																	{ 9, SerializeQuerySupportedFirmwareTargets },
																	{ 10, SerializeSupportedFirmwareTargets},
																	{ 11, SerializeQueryFirmwareDownloadInformation },
																	{ 12, SerializeFirmwareDownloadInformation },
																	{ 13, SerializePrepForDataDownload },
																	{ 14, SerializePrepForDataDownloadReply },
																	{ 15, SerializeDataBlockPacket },
																	{ 16, SerializeBlockDownloadAck },
																	{ 17, SerializeDataDownloadReset },
																	{ 18, SerializeDataDownloadResetAck},
																	{ 19, SerializeRequestApplyFirmwareUpdate },
																	{ 20, SerializeRequestApplyFirmwareUpdateReply }
																  };

		/// <summary>
		/// The apply request and its reply are the two header bytes only.
		/// </summary>
		private static byte[] SerializeRequestApplyFirmwareUpdate(IAOBTMessage arg)
		{
			return new byte[] { arg.HandlerId, arg.MessageId };
		}

		private static byte[] SerializeRequestApplyFirmwareUpdateReply(IAOBTMessage arg)
		{
			return new byte[] { arg.HandlerId, arg.MessageId };
		}

		private static byte[] SerializeDataDownloadResetAck(IAOBTMessage arg)
		{
			var message = arg as DataDownloadResetAcknowledge;

			// Three bytes: the header followed by the status byte.
			return new byte[] {
        message.HandlerId, message.MessageId,
        message.Status
			};
		}

		private static byte[] SerializeBlockDownloadAck(IAOBTMessage arg)
		{
			var message = arg as BlockDownloadAcknowledge;

			// Fourteen bytes. Offset 2 holds the package id, 3 and 4 the major and minor versions,
			// 5–6 the block size and 7–8 the max packet size. Offsets 9–12 hold the data block
			// offset and 13 the status. Example: a BlockSize of 0x0400 is written as 0x04 then
			// 0x00.
			return new byte[] {
				message.HandlerId, message.MessageId,
				message.FirmwarePackageId, message.DownloadFirmwareMajorVersion,
				message.DownloadFirmwareMinorVersion, (byte)(message.BlockSize >> 8), (byte)(message.BlockSize),
				(byte)(message.MaxPacketSize >> 8), (byte)(message.MaxPacketSize), (byte)(message.DataBlockOffset >> 24),
				(byte)(message.DataBlockOffset >> 16), (byte)(message.DataBlockOffset >> 8), (byte)(message.DataBlockOffset),
				message.Status
			};
		}

		private static byte[] SerializeDataDownloadReset(IAOBTMessage arg)
		{
			var message = arg as DataDownloadResetMessage;

			// Only the two header bytes are written, so any other fields of the reset message are
			// not sent.
			return new byte[] {
				message.HandlerId, message.MessageId
			};
		}
 
		private static byte[] SerializeDataBlockPacket(IAOBTMessage arg)
		{
			var message = arg as DataBlockPacket;
			// The length is variable, two header bytes plus the payload length. The payload bytes
			// follow the header in their original order.
			var byteBlock = new List<byte>(){
				message.HandlerId, message.MessageId
			};
			byteBlock.AddRange(message.Payload);
			return byteBlock.ToArray(); 
		}

		private static byte[] SerializePrepForDataDownloadReply(IAOBTMessage arg)
		{
			var message = arg as PrepForDataDownloadReply;

			// Same fourteen-byte shape as the block acknowledge, except offsets 3–4 hold one
			// 16-bit firmware version instead of separate major and minor bytes.
			return new byte[] {
				message.HandlerId, message.MessageId,
				message.FirmwarePackageId, (byte)(message.DownloadFirmwareVersion >> 8),
				(byte)(message.DownloadFirmwareVersion), (byte)(message.BlockSize >> 8),
				(byte)(message.BlockSize), (byte)(message.MaxPacketSize >> 8), (byte)(message.MaxPacketSize),
				(byte)(message.DataBlockOffset >> 24), (byte)(message.DataBlockOffset >> 16),
				(byte)(message.DataBlockOffset >> 8), (byte)(message.DataBlockOffset),
				message.Status
			};
		}

		private static byte[] SerializePrepForDataDownload(IAOBTMessage arg)
		{
			var message = arg as PrepForDataDownloadMessage;

			// Nine bytes: the header, the package id at 2, a 16-bit version at 3–4 and a 32-bit
			// payload size at 5–8. Example: a size of 70000 (0x00011170) is written as 0x00, 0x01,
			// 0x11, 0x70.
			return new byte[] {
				message.HandlerId, message.MessageId,
				message.FirmwarePackageId, (byte)(message.FirmwareVersion >> 8), (byte)(message.FirmwareVersion),
				(byte)(message.FirmwarePackagePayloadSize >> 24), (byte)(message.FirmwarePackagePayloadSize >> 16),
				(byte)(message.FirmwarePackagePayloadSize >> 8), (byte)(message.FirmwarePackagePayloadSize)
			};
		}

		/// <summary>
		/// Returns null for a null message or for an id outside 9 to 20, so callers must check for
		/// null before sending.
		/// </summary>
		public static byte[] Serialize(IAOBTMessage message)
		{
			if(message == null)
			{
				return null;
			}
			else
			{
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

		private static byte[] SerializeFirmwareDownloadInformation(IAOBTMessage arg)
		{
			var message = arg as FirmwareDownloadInformation;
			// Same fourteen-byte shape as the prep reply, with the next block offset in the 32-bit
			// field at offsets 9–12.
			return new byte[] {
				message.HandlerId, message.MessageId,
				message.FirmwarePackageId, (byte)(message.DownloadingFirmwareVersion >> 8), 
				(byte)(message.DownloadingFirmwareVersion), (byte)(message.BlockSize >> 8), (byte)(message.BlockSize),
				(byte)(message.MaxPacketPayloadSize >> 8),(byte)(message.MaxPacketPayloadSize),(byte)(message.NextBlockOffset >> 24),
				(byte)(message.NextBlockOffset >> 16), (byte)(message.NextBlockOffset >> 8), (byte)(message.NextBlockOffset),
				message.Status}; 

		}

		private static byte[] SerializeQueryFirmwareDownloadInformation(IAOBTMessage arg)
		{
			var message = arg as QueryFirmwareDownloadInfoMessage;
			// Only the two header bytes are written.
			return new byte[] { message.HandlerId, message.MessageId };
		}

		private static byte[] SerializeSupportedFirmwareTargets(IAOBTMessage arg)
		{
			FirmwareTargetsMessage message = arg as FirmwareTargetsMessage;
			// Three bytes of header and count, then three bytes per target. Example: two targets
			// give 9 bytes, with target i at offsets 3 + 3i to 5 + 3i.
			byte[] rawBytes = new byte[3 + ((message.Targets.Count) * 3)];
			rawBytes[0] = message.HandlerId;
			rawBytes[1] = message.MessageId;
			rawBytes[2] = (byte)message.Targets.Count;
			for(int i = 0; i < message.Targets.Count; i++)
			{
				rawBytes[(i * 3) + 3] = message.Targets[i].FirmwareTargetId;
				rawBytes[(i * 3) + 4] = message.Targets[i].FirmwareVersionMajor;
				rawBytes[(i * 3) + 5] = message.Targets[i].FirmwareVersionMinor;
			}
			return rawBytes;
		}

		private static byte[] SerializeQuerySupportedFirmwareTargets(IAOBTMessage arg)
		{
			// Reuses the shared two-byte writer, so the message must be a SimpleAOBTMessage.
			return Common.SerializeSimpleAOBTMessage(arg as SimpleAOBTMessage);
		}
	}
}
