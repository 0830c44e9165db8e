// Stand-in for a dive computer (a device that cannot be had here): its AOBT side, the exec handler
// (protocol version, handler enumeration) and the firmware handler (targets, download information,
// reset, prep, data blocks with acknowledgements, apply), with handler error replies.
using System;
using System.Collections.Generic;
using System.Text;
using DiveCANNetwork.SLIP;

namespace DiveComputerSimulator
{
    /// <summary>
    /// An AOBT frame is SLIP-framed bytes: source address, target address, one length byte, then
    /// the message (handler id, message id, fields big-endian). Replies go back the same way, from
    /// the bus id to the sender.
    /// </summary>
    public partial class SimulatedDiveComputer
    {
        private const byte HANDLER_EXEC = 2;
        private const byte HANDLER_FIRMWARE = 3;
        private const byte ERROR_MESSAGE = 128;
        private const byte PROTOCOL_VERSION = 1;
        private const byte HANDLER_VERSION = 1;

        // Handler error codes
        private const byte MESSAGE_NOT_YET_IMPLEMENTED = 0;
        private const byte INVALID_MESSAGE_ID = 3;
        private const byte PAYLOAD_TOO_SMALL = 4;
        private const byte UNSPECIFIED_ERROR = 0xFF;

        // Firmware download status
        private const byte NOT_PREPARED = 0x00;
        private const byte NOT_READY = 0x01;
        private const byte READY = 0x02;
        private const byte PREP_READY = 0x01;
        private const byte PREP_ERROR = 0xF0;
        private const byte RESET_READY = 0x01;
        private const byte FIRMWARE_TARGET_ST_MCU = 0x01;

        /// <summary>
        /// A firmware is sent in blocks of this many bytes (the last may be shorter), each block in
        /// packets of at most MAX_PACKET_PAYLOAD bytes; the device acknowledges each whole block.
        /// </summary>
        public const ushort FIRMWARE_BLOCK_SIZE = 1024;
        public const ushort MAX_PACKET_PAYLOAD = 200;
        public const uint FIRMWARE_PACKAGE_MAX_SIZE = 0x100000;

        private int _firmwareVersion = 92;
        private byte _downloadStatus = NOT_PREPARED;
        private byte _downloadPackageId;
        private ushort _downloadVersion;
        private byte[] _download;
        private uint _downloadOffset;
        private readonly List<byte> _block = new List<byte>();

        /// <summary>
        /// The firmware bytes received over AOBT so far (the whole package once the status is
        /// ready to install), or null before a download is prepared.
        /// </summary>
        public byte[] ReceivedFirmware
        {
            get { return _download; }
        }

        /// <summary>
        /// The firmware last applied over AOBT, or null.
        /// </summary>
        public byte[] InstalledFirmware { get; private set; }

        /// <summary>
        /// The next this many firmware blocks arrive damaged: the device drops each and
        /// acknowledges it with its offset unchanged, as for a block that fails its check.
        /// </summary>
        public int DamagedBlocks { get; set; }

        /// <summary>
        /// DiveCAN link frames have a two-byte length after the addresses, AOBT frames a one-byte
        /// length of what follows it; no frame fits both.
        /// </summary>
        private static bool IsAOBTFrame(byte[] frame)
        {
            return frame != null && frame.Length >= 3 && frame[2] == frame.Length - 3;
        }

        private byte[] ReceiveAOBT(byte[] frame)
        {
            if (frame[1] != BUS_ID || frame.Length < 4)
            {
                return new byte[0];
            }
            byte[] message = new byte[frame.Length - 3];
            Array.Copy(frame, 3, message, 0, message.Length);
            byte[] reply;
            if (message.Length < 2)
            {
                reply = HandlerError(message[0], 0, PAYLOAD_TOO_SMALL);
            }
            else if (message[0] == HANDLER_EXEC)
            {
                reply = AnswerExec(message);
            }
            else if (message[0] == HANDLER_FIRMWARE)
            {
                reply = AnswerFirmware(message);
            }
            else
            {
                reply = HandlerError(message[0], message[1], MESSAGE_NOT_YET_IMPLEMENTED);
            }
            if (reply == null)
            {
                return new byte[0];
            }
            byte[] replyFrame = new byte[reply.Length + 3];
            replyFrame[0] = frame[1];
            replyFrame[1] = frame[0];
            replyFrame[2] = (byte)reply.Length;
            reply.CopyTo(replyFrame, 3);
            return SLIPUtil.Encode(replyFrame);
        }

        private static byte[] HandlerError(byte handler, byte incomingMessageId, byte errorCode)
        {
            return new byte[] { handler, ERROR_MESSAGE, incomingMessageId, errorCode };
        }

        private byte[] AnswerExec(byte[] message)
        {
            switch (message[1])
            {
                case 1:
                    return new byte[] { HANDLER_EXEC, 2, PROTOCOL_VERSION };
                case 3:
                    return new byte[] { HANDLER_EXEC, 4, 2, HANDLER_EXEC, HANDLER_VERSION, HANDLER_FIRMWARE, HANDLER_VERSION };
                default:
                    return HandlerError(HANDLER_EXEC, message[1], INVALID_MESSAGE_ID);
            }
        }

        /// <summary>
        /// Status runs not prepared (after a reset) → not ready (prepared, receiving) → ready (every
        /// byte received); applying installs the firmware and starts over.
        /// </summary>
        private byte[] AnswerFirmware(byte[] message)
        {
            switch (message[1])
            {
                case 9:
                    return new byte[] { HANDLER_FIRMWARE, 10, 1, FIRMWARE_TARGET_ST_MCU, (byte)_firmwareVersion, 0 };
                case 11:
                    return DownloadReply(12, _downloadStatus);
                case 13:
                    return Prepare(message);
                case 15:
                    return ReceivePacket(message);
                case 17:
                    ResetDownload();
                    return new byte[] { HANDLER_FIRMWARE, 18, RESET_READY };
                case 19:
                    if (_downloadStatus != READY)
                    {
                        return HandlerError(HANDLER_FIRMWARE, message[1], UNSPECIFIED_ERROR);
                    }
                    InstalledFirmware = _download;
                    _firmwareVersion = _downloadVersion;
                    _identifiers[0x8011] = Encoding.ASCII.GetBytes("V" + _firmwareVersion);
                    ResetDownload();
                    return new byte[] { HANDLER_FIRMWARE, 20 };
                default:
                    return HandlerError(HANDLER_FIRMWARE, message[1], INVALID_MESSAGE_ID);
            }
        }

        /// <summary>
        /// Package id, version (2 bytes) and payload size (4 bytes) follow the header.
        /// </summary>
        private byte[] Prepare(byte[] message)
        {
            if (message.Length < 9)
            {
                return HandlerError(HANDLER_FIRMWARE, message[1], PAYLOAD_TOO_SMALL);
            }
            uint size = (uint)(message[5] << 24 | message[6] << 16 | message[7] << 8 | message[8]);
            if (size == 0 || size > FIRMWARE_PACKAGE_MAX_SIZE)
            {
                return DownloadReply(14, PREP_ERROR);
            }
            ResetDownload();
            _downloadPackageId = message[2];
            _downloadVersion = (ushort)(message[3] << 8 | message[4]);
            _download = new byte[size];
            _downloadStatus = NOT_READY;
            return DownloadReply(14, PREP_READY);
        }

        /// <summary>
        /// Packets gather into the current block; a packet over MAX_PACKET_PAYLOAD, past the
        /// block or outside a prepared download gets a handler error and the block starts over.
        /// </summary>
        private byte[] ReceivePacket(byte[] message)
        {
            int blockLength = _download == null ? 0 : (int)Math.Min(FIRMWARE_BLOCK_SIZE, _download.Length - _downloadOffset);
            int payload = message.Length - 2;
            if (_downloadStatus != NOT_READY || payload > MAX_PACKET_PAYLOAD || _block.Count + payload > blockLength)
            {
                _block.Clear();
                return HandlerError(HANDLER_FIRMWARE, message[1], UNSPECIFIED_ERROR);
            }
            for (int i = 2; i < message.Length; i++)
            {
                _block.Add(message[i]);
            }
            if (_block.Count < blockLength)
            {
                return null;
            }
            if (DamagedBlocks > 0)
            {
                DamagedBlocks--;
            }
            else
            {
                _block.CopyTo(_download, (int)_downloadOffset);
                _downloadOffset += (uint)_block.Count;
                if (_downloadOffset == _download.Length)
                {
                    _downloadStatus = READY;
                }
            }
            _block.Clear();
            return DownloadReply(16, _downloadStatus);
        }

        private void ResetDownload()
        {
            _downloadStatus = NOT_PREPARED;
            _downloadPackageId = 0;
            _downloadVersion = 0;
            _download = null;
            _downloadOffset = 0;
            _block.Clear();
        }

        /// <summary>
        /// The 14-byte layout shared by the download information, prep reply and block
        /// acknowledgement: package id, version, block size, maximum packet payload, next block
        /// offset, status.
        /// </summary>
        private byte[] DownloadReply(byte messageId, byte status)
        {
            return new byte[]
            {
                HANDLER_FIRMWARE, messageId, _downloadPackageId,
                (byte)(_downloadVersion >> 8), (byte)_downloadVersion,
                FIRMWARE_BLOCK_SIZE >> 8, FIRMWARE_BLOCK_SIZE & 0xFF,
                MAX_PACKET_PAYLOAD >> 8, MAX_PACKET_PAYLOAD & 0xFF,
                (byte)(_downloadOffset >> 24), (byte)(_downloadOffset >> 16), (byte)(_downloadOffset >> 8), (byte)_downloadOffset,
                status
            };
        }
    }
}
