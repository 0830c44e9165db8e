/*
 * Decodes raw messages for handler 0x03 into typed message objects wrapped in AOBTParseResult.
 * ParseMessage validates the buffer and checks that byte 0 is 0x03. It then uses byte 1 as the key
 * into MessageParsingDictionary and hands the whole buffer to the matching parser. Each parser
 * checks its own minimum length, copies the two header bytes and reads multi-byte fields most
 * significant byte first. Failures found by these checks come back as results with Success false
 * and an error code, with 0x02 meaning too short in every parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers
{
    public static class FirmwareParser
    {
        /// <summary>
        /// Maps the message id byte to its parser; ids 0x09 to 0x14 run without gaps. The field is
        /// public and mutable, so adding or replacing entries changes which ids ParseMessage
        /// accepts.
        /// </summary>
        public static Dictionary<byte, Func<byte[], IResponseDTO>> MessageParsingDictionary =
            new Dictionary<byte, Func<byte[], IResponseDTO>>
            {
                {0x09, ParseQuerySupportedFirmwareTargets},
                {0x0A, ParseSupportedFirmwareTargets},
                {0x0B, ParseQueryFirmwareDownloadInformation},
                {0x0C, ParseFirmwareDownloadInformation},
                {0x0D, ParsePrepForDataDownload},
                {0x0E, ParsePrepForDataDownloadReply},
                {0x0F, ParseDataBlockPacket},
                {0x10, ParseBlockDownloadAcknowledge},
                {0x11, ParseDataDownloadReset},
                {0x12, ParseDataDownloadResetAcknowledge},
                {0x13, ParseRequestApplyFirmwareUpdate},
                {0x14, ParseRequestApplyFirmwareUpdateReply}
            };

        /// <summary>
        /// Checks run in order, and the first one that fails decides the result: null gives 0x01,
        /// fewer than two bytes 0x02, byte 0 other than 0x03 gives 0x03, and an unknown byte 1
        /// gives 0x04. Failures use AOBTParseResult&lt;byte[]&gt;, while a success returns whatever
        /// the chosen parser built. Example: {0x03, 0x0A, 0x00} reaches
        /// ParseSupportedFirmwareTargets and yields an empty target list.
        /// </summary>
        public static IResponseDTO ParseMessage(byte[] rawBytes)
        {
            // does it exist?
            if (rawBytes == null)
            {
                return new AOBTParseResult<byte[]>
                {
                    Success = false,
                    ErrorCode = 0x01,
                    ErrorMessage = "AOBT Message is null"
                };
            }

            // Two bytes are the least this method needs, since it reads both index 0 and index 1.
            if (rawBytes.Length < 2)
            {
                return new AOBTParseResult<byte[]>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            // make sure the handler type is appropriate
            if (rawBytes[0] != 0x03)
            {
                return new AOBTParseResult<byte[]>
                {
                    Success = false,
                    ErrorCode = 0x03,
                    ErrorMessage = "Cannot Parse Message: Invalid handler type"
                };
            }

            // make sure we have a valid message type
            if (!MessageParsingDictionary.ContainsKey(rawBytes[1]))
            {
                // With the table as initialized, any id below 0x09 or above 0x14 ends here with
                // code 0x04.
                return new AOBTParseResult<byte[]>
                {
                    Success = false,
                    ErrorCode = 0x04,
                    ErrorMessage = "Cannot Parse Message: Invalid message type"
                };
            }

            // get the parser
            var messageParser = MessageParsingDictionary[rawBytes[1]];

            // parse it
            return messageParser(rawBytes);
        }

        /// <summary>
        /// Needs the header plus byte 2, the status; any bytes past index 2 are ignored.
        /// </summary>
        private static AOBTParseResult<DataDownloadResetAcknowledge> ParseDataDownloadResetAcknowledge(byte[] rawbytes)
        {
            if (rawbytes.Length < 3)
            {
                return new AOBTParseResult<DataDownloadResetAcknowledge>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var resultMessage = new DataDownloadResetAcknowledge
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1],
                Status = rawbytes[2]
            };

            return new AOBTParseResult<DataDownloadResetAcknowledge>
            {
                Success = true,
                Message = resultMessage
            };
            
        }
        /// <summary>
        /// Copies only the header. The length check repeats ParseMessage's and only matters when a
        /// parser is taken from the public dictionary and called directly.
        /// </summary>
        private static AOBTParseResult<DataDownloadResetMessage> ParseDataDownloadReset(byte[] rawbytes)
        {
            if (rawbytes.Length < 2)
            {
                return new AOBTParseResult<DataDownloadResetMessage>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var resultMessage = new DataDownloadResetMessage
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1]
            };

            return new AOBTParseResult<DataDownloadResetMessage>
            {
                Success = true,
                Message = resultMessage
            };
        }

        /// <summary>
        /// Fixed 14-byte layout: [2] package id, [3] and [4] major and minor version, [5..6] block
        /// size, [7..8] maximum packet size, [9..12] block offset, [13] status, each multi-byte
        /// field big-endian; bytes past index 13 are ignored. Example: 0x01 0x00 at [5..6] gives
        /// BlockSize 256.
        /// </summary>
        private static AOBTParseResult<BlockDownloadAcknowledge> ParseBlockDownloadAcknowledge(byte[] rawbytes)
        {
            if (rawbytes.Length < 14)
            {
                return new AOBTParseResult<BlockDownloadAcknowledge>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            // Byte 9 shifted left by 24 can go negative as an int, and under C#'s default
            // unchecked arithmetic the uint cast keeps the bit pattern: 0xFF 0x00 0x00 0x00 gives
            // int -16777216 and then uint 4278190080.
            var resultMessage = new BlockDownloadAcknowledge
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1],
                FirmwarePackageId = rawbytes[2],
                DownloadFirmwareMajorVersion = rawbytes[3],
                DownloadFirmwareMinorVersion = rawbytes[4],
                BlockSize = (ushort)(rawbytes[5] << 8 | rawbytes[6]),
                MaxPacketSize = (ushort)(rawbytes[7] << 8 | rawbytes[8]),
                DataBlockOffset = (uint)(rawbytes[9] << 24 | rawbytes[10] << 16 | rawbytes[11] << 8 | rawbytes[12]),
                Status = rawbytes[13]
            };

            return new AOBTParseResult<BlockDownloadAcknowledge>
            {
                Success = true,
                Message = resultMessage
            };
        }

        /// <summary>
        /// Payload is every byte after index 1, copied into a new list by Skip(2).ToList(); the
        /// three-byte minimum guarantees at least one payload byte. Example: {0x03, 0x0F, 0xAA,
        /// 0xBB} gives payload {0xAA, 0xBB}.
        /// </summary>
        private static AOBTParseResult<DataBlockPacket> ParseDataBlockPacket(byte[] rawbytes)
        {
            if (rawbytes.Length < 3)
            {
                return new AOBTParseResult<DataBlockPacket>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var resultMessage = new DataBlockPacket
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1],
                Payload = rawbytes.Skip(2).ToList()
            };

            return new AOBTParseResult<DataBlockPacket>
            {
                Success = true,
                Message = resultMessage
            };
        }

        /// <summary>
        /// Same 14-byte layout as the block acknowledgement, except that bytes [3..4] form one
        /// big-endian version number instead of two version bytes. Example: 0x02 0x05 gives
        /// DownloadFirmwareVersion 0x0205, which is 517.
        /// </summary>
        private static AOBTParseResult<PrepForDataDownloadReply> ParsePrepForDataDownloadReply(byte[] rawbytes)
        {
            if (rawbytes.Length < 14)
            {
                return new AOBTParseResult<PrepForDataDownloadReply>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var resultMessage = new PrepForDataDownloadReply
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1],
                FirmwarePackageId = rawbytes[2],
                DownloadFirmwareVersion = (ushort)(rawbytes[3] << 8 | rawbytes[4]),
                BlockSize = (ushort)(rawbytes[5] << 8 | rawbytes[6]),
                MaxPacketSize = (ushort)(rawbytes[7] << 8 | rawbytes[8]),
                DataBlockOffset = (uint)(rawbytes[9] << 24 | rawbytes[10] << 16 | rawbytes[11] << 8 | rawbytes[12]),
                Status = rawbytes[13]
            };

            return new AOBTParseResult<PrepForDataDownloadReply>
            {
                Success = true,
                Message = resultMessage
            };
        }
        /// <summary>
        /// Nine bytes: [2] package id, [3..4] big-endian firmware version, [5..8] big-endian
        /// payload size. Example: 0x00 0x00 0x10 0x00 in [5..8] gives a payload size of 4096.
        /// </summary>
        private static AOBTParseResult<PrepForDataDownloadMessage> ParsePrepForDataDownload(byte[] rawbytes)
        {
            if (rawbytes.Length < 9)
            {
                return new AOBTParseResult<PrepForDataDownloadMessage>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var resultMessage = new PrepForDataDownloadMessage
            {
                HandlerId = rawbytes[0],
                MessageId = rawbytes[1],
                FirmwarePackageId = rawbytes[2],
                FirmwareVersion = (ushort)(rawbytes[3] << 8 | rawbytes[4]),
                FirmwarePackagePayloadSize =
                    (uint)(rawbytes[5] << 24 | rawbytes[6] << 16 | rawbytes[7] << 8 | rawbytes[8])
            };

            return new AOBTParseResult<PrepForDataDownloadMessage>
            {
                Success = true,
                Message = resultMessage
            };
        }

        /// <summary>
        /// The apply request and its reply carry only the two header bytes.
        /// </summary>
        private static AOBTParseResult<SimpleAOBTMessage> ParseRequestApplyFirmwareUpdate(byte[] arg)
        {
            return Common.ParseSimpleAOBTMessage(arg);
        }

        /// <summary>
        /// The reply shares the request's parser, so both come back as the same SimpleAOBTMessage
        /// type and can be told apart only by MessageId, 0x13 or 0x14.
        /// </summary>
        private static AOBTParseResult<SimpleAOBTMessage> ParseRequestApplyFirmwareUpdateReply(byte[] arg)
        {
            return Common.ParseSimpleAOBTMessage(arg);
        }

        /// <summary>
        /// Id 0x09 also decodes as a SimpleAOBTMessage, unlike 0x0A, which carries a target list.
        /// </summary>
        private static AOBTParseResult<SimpleAOBTMessage> ParseQuerySupportedFirmwareTargets(byte[] arg)
        {
            return Common.ParseSimpleAOBTMessage(arg);
        }

        /// <summary>
        /// Byte [2] is the target count, followed by that many three-byte descriptions of id, major
        /// version and minor version. Example: a count of 2 needs 3 + 2 * 3 = 9 bytes, read from
        /// indices 3 to 5 and 6 to 8; bytes past the last description are ignored. A count of 255
        /// needs 768 bytes.
        /// </summary>
        private static AOBTParseResult<FirmwareTargetsMessage> ParseSupportedFirmwareTargets(byte[] rawBytes)
        {
            // Checked first so that byte [2], the count, can be read before the full length is
            // worked out.
            if (rawBytes.Length < 3)
            {
                return new AOBTParseResult<FirmwareTargetsMessage>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            const int descriptionStartIndex = 3;
            const int descriptionLength = 3;
            var targetCount = rawBytes[2];


            var msgLength = descriptionStartIndex + targetCount * descriptionLength;

            // Rejects buffers that end inside a description, so the loop never reads past the
            // array.
            if (rawBytes.Length < msgLength)
            {
                return new AOBTParseResult<FirmwareTargetsMessage>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var message = new FirmwareTargetsMessage
            {
                HandlerId = rawBytes[0],
                MessageId = rawBytes[1],
                Targets = new List<FirmwareTargetDescription>()
            };

            // Steps i by three over exactly targetCount descriptions; a count of 0 skips the loop
            // and leaves an empty list.
            for (int i= descriptionStartIndex; i<descriptionStartIndex+(targetCount*descriptionLength); i+= descriptionLength)
            {
                message.Targets.Add(
                    new FirmwareTargetDescription
                    {
                        FirmwareTargetId = rawBytes[i],
                        FirmwareVersionMajor = rawBytes[i+1],
                        FirmwareVersionMinor = rawBytes[i+2]
                    });
            }

            return new AOBTParseResult<FirmwareTargetsMessage>
            {
                Success = true,
                Message = message
            };
        }

        /// <summary>
        /// Header only; any bytes after index 1 are ignored.
        /// </summary>
        private static AOBTParseResult<QueryFirmwareDownloadInfoMessage> ParseQueryFirmwareDownloadInformation(byte[] arg)
        {
            if (arg.Length < 2)
            {
                return new AOBTParseResult<QueryFirmwareDownloadInfoMessage>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }
            var message = new QueryFirmwareDownloadInfoMessage
            {
                HandlerId = arg[0],
                MessageId = arg[1]
            };

            return new AOBTParseResult<QueryFirmwareDownloadInfoMessage>
            {
                Success = true,
                Message = message
            };

        }

        /// <summary>
        /// Same 14-byte big-endian layout as PrepForDataDownloadReply, with [5..6] block size,
        /// [7..8] maximum payload size and [9..12] the next block offset. Example: 0x00 0x00 0x04
        /// 0x00 in [9..12] gives NextBlockOffset 1024.
        /// </summary>
        private static AOBTParseResult<FirmwareDownloadInformation> ParseFirmwareDownloadInformation(byte[] arg)
        {
            if (arg.Length < 14)
            {
                return new AOBTParseResult<FirmwareDownloadInformation>
                {
                    Success = false,
                    ErrorCode = 0x02,
                    ErrorMessage = "Cannot Parse Message: too short"
                };
            }

            var message = new FirmwareDownloadInformation
            {
                HandlerId = arg[0],
                MessageId = arg[1],
                FirmwarePackageId = arg[2],
                DownloadingFirmwareVersion = (ushort)(arg[3]<<8 | arg[4]),
                BlockSize = (ushort)(arg[5] <<8 | arg[6]),
                MaxPacketPayloadSize = (ushort)(arg[7]<<8 | arg[8]),
                NextBlockOffset = (uint)(arg[9]<<24 | arg[10]<<16 | arg[11]<<8 | arg[12]),
                Status = arg[13]
            };

            return new AOBTParseResult<FirmwareDownloadInformation>
            {
                Success = true,
                Message = message
            };

        }
    }
}
