/*
 * Holds the byte values of the AOBT frame. These are the header offsets AOBTParser reads, the
 * handler ids that key both dispatch dictionaries, and the per-handler message ids. They also
 * cover the firmware status codes, firmware targets and byte error codes. ERROR_MESSAGE is checked
 * before handler lookup in both the parser and the serializer.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public class Constants
    {
        /// <summary>
        /// A frame starts [handler id][message id], which is why the parser needs at least two
        /// bytes.
        /// </summary>
        public const byte OFFSET_HANDLER_ID = 0;
        public const byte OFFSET_MESSAGE_ID = 1;
        public const byte SOURCE_ADDRESS = 255;
        /// <summary>
        /// 128 is 0x80, the only message id handled the same under every handler.
        /// </summary>
        public const byte ERROR_MESSAGE = 128;

        /// <summary>
        /// Each id here needs an entry in both dispatch dictionaries; an id missing from them is
        /// rejected as an invalid handler.
        /// </summary>
        public class Handlers
        {
            public const byte HANDLER_LEGACY = 0;
            public const byte HANDLER_WAI = 1;
            public const byte HANDLER_EXEC = 2;
            public const byte HANDLER_FW = 3;
            public const byte HANDLER_LOGS = 4;
            public const byte HANDLER_TIME = 5;
            public const byte HANDLER_LOCATION = 6;
            public const byte HANDLER_SETTINGS = 7;
        }

        /// <summary>
        /// Going by the names, these ids come in query/reply pairs: 1 asks and 2 answers, 3 asks
        /// and 4 answers.
        /// </summary>
        public class ExecMessages
        {
            /*
             * 1 QUERY_MESSAGE_PROTOCOL_VERSION
             * 2 MESSAGE_PROTOCOL_VERSION
             * 3 QUERY_HANDLERS
             * 4 HANDLER_ENUMERATION
             * */

            public const byte QUERY_MESSAGE_PROTOCOL_VERSION = 1;
            public const byte MESSAGE_PROTOCOL_VERSION = 2;
            public const byte QUERY_HANDLERS = 3;
            public const byte HANDLER_ENUMERATION = 4;


        }

        /// <summary>
        /// Ids 9 to 20 (0x09 to 0x14) are contiguous. By name they pair as query or request
        /// followed by reply or acknowledge.
        /// </summary>
        public class FirmwareMessages
        {
            /*
             * 9 HANDLER_FW_QUERY_SUPPORTED_FIRMWARE_TARGETS
             * 10 HANDLER_FW_SUPPORTED_FIRMWARE_TARGETS
             * 11 HANDLER_FW_QUERY_FIRMWARE_DOWNLOAD_INFORMATION
             * 12 HANDLER_FW_FIRMWARE_DOWNLOAD_INFORMATION
             * 13 HANDLER_FW_PREP_FOR_DATA_DOWNLOAD
             * 14 HANDLER_FW_PREP_FOR_DATA_DOWNLOAD_REPLY
             * 15 HANDLER_FW_DATA_BLOCK_PACKET
             * 16 HANDLER_FW_BLOCK_DOWNLOAD_ACKNOWLEDGE
             * 17 HANDLER_FW_DATA_DOWNLOAD_RESET
             * 18 HANDLER_FW_DATA_DOWNLOAD_RESET_ACKNOWLEDGE
             * 19 HANDLER_FW_REQUEST_APPLY_FIRMARE_UPDATE
             * 20 HANDLER_FW_REQUEST_APPLY_FIRMARE_UPDATE_REPLY
             * 
             * */

            /* QUERY_SUPPORTED_FIRMWARE_TARGETS               :::: 0x09
             * SUPPORTED_FIRMWARE_TARGETS                     :::: 0x0A
             * QUERY_FIRMWARE_DOWNLOAD_INFORMATION            :::: 0x0B
             * FIRMWARE_DOWNLOAD_INFORMATION                  :::: 0x0C
             * PREP_FOR_DATA_DOWNLOAD                         :::: 0x0D
             * PREP_FOR_DATA_DOWNLOAD_REPLY                   :::: 0x0E
             * DATA_BLOCK_PACKET                              :::: 0x0F
             * BLOCK_DOWNLOAD_ACKNOWLEDGE                     :::: 0x10
             * DATA_DOWNLOAD_RESET					          :::: 0x11
             * DATA_DOWNLOAD_RESET_ACKNOWLEDGE				  :::: 0x12
             * REQUEST_APPLY_FIRMARE_UPDATE					  :::: 0x13
             * REQUEST_APPLY_FIRMARE_UPDATE_REPLY		      :::: 0x14
             * */

            public const byte QUERY_SUPPORTED_FIRMWARE_TARGETS = 9;
            public const byte SUPPORTED_FIRMWARE_TARGETS = 10;
            public const byte QUERY_FIRMWARE_DOWNLOAD_INFORMATION = 11;
            public const byte FIRMWARE_DOWNLOAD_INFORMATION = 12;
            public const byte PREP_FOR_DATA_DOWNLOAD = 13;
            public const byte PREP_FOR_DATA_DOWNLOAD_REPLY = 14;
            /// <summary>
            /// By name, each DATA_BLOCK_PACKET (15) is answered by a BLOCK_DOWNLOAD_ACKNOWLEDGE
            /// (16).
            /// </summary>
            public const byte DATA_BLOCK_PACKET = 15;
            public const byte BLOCK_DOWNLOAD_ACKNOWLEDGE = 16;
            public const byte DATA_DOWNLOAD_RESET = 17;
            public const byte DATA_DOWNLOAD_RESET_ACKNOWLEDGE = 18;
            public const byte REQUEST_APPLY_FIRMARE_UPDATE = 19;
            public const byte REQUEST_APPLY_FIRMARE_UPDATE_REPLY = 20;

            /// <summary>
            /// Progress values are 0x00, 0x01, 0x02 and 0x04. Every error value lies in 0xF0–0xF5,
            /// so (status &amp; 0xF0) == 0xF0 is true for the errors and false for each progress
            /// value. For example 0x04 &amp; 0xF0 is 0.
            /// </summary>
            public class FirmwareDownloadStatus
            {
                /* NOT_PREPARED
                   * Firmware prep message has not been received by the DCOM: host should send TYPE 13 message
                   * NOT_READY
                   * Firmware binaries have not been completely received by dive computer
                   * READY
                   * Firmware binaries have been completely downloaded without error: all CRCs pass
                   * READY_FOR_INSTALL
                   * ERROR
                   * */
                public const byte NOT_PREPARED = 0x00;
                public const byte NOT_READY = 0x01;
                public const byte READY = 0x02;
                public const byte READY_FOR_INSTALL = 0x04;
                /// <summary>
                /// 0xF0 is 240, within byte range, so the unchecked cast leaves the value
                /// unchanged.
                /// </summary>
                public const byte ERROR = unchecked((byte)0xF0);
                public const byte ERROR_BAD_PACKAGE_CRC = unchecked((byte)0xF1);
                public const byte ERROR_UNKNOWN_TARGET_ID = unchecked((byte)0xF2);
                public const byte ERROR_WRONG_TARGET_ID = unchecked((byte)0xF3);
                public const byte ERROR_BAD_ST_FLASH_CRC = unchecked((byte)0xF4);
                public const byte ERROR_BAD_NRF_FLASH_CRC = unchecked((byte)0xF5);
            }

            /// <summary>
            /// This set and the next two share the values 0x00, 0x01 and 0xF0. A status byte alone
            /// does not say which reply it came from; the message id decides which class applies.
            /// </summary>
            public class PrepForDownloadStatus
            {
                public const byte NOT_READY = 0x00;
                public const byte READY = 0x01;
                public const byte ERROR = unchecked((byte)0xF0);
            }

            public class BlockDownloadAckStatus
            {
                public const byte NOT_READY = 0x00;
                public const byte READY = 0x01;
                public const byte ERROR = unchecked((byte)0xF0);
            }

            public class BlockDownloadResetStatus
            {
                public const byte NOT_READY = 0x00;
                public const byte READY = 0x01;
                public const byte ERROR = unchecked((byte)0xF0);
            }
        }

        /// <summary>
        /// FIRMWARE_TARGET_BOTH_CPUS equals ST_MCU | NRF_MCU (0x01 | 0x02 = 0x03), so the values
        /// combine as bit flags.
        /// </summary>
        public class Targets
        { /* FIRMWARE_TARGET_ST_MCU                          :::: 0x01
		   * FIRMWARE_TARGET_NRF_MCU			                  :::: 0x02
		   * FIRMWARE_TARGET_BOTH_CPUS			              :::: 0x03
		   * */

            public const byte FIRMWARE_TARGET_ST_MCU = 0x01;
            public const byte FIRMWARE_TARGET_NRF_MCU = 0x02;
            public const byte FIRMWARE_TARGET_BOTH_CPUS = 0x03;
        }

        /// <summary>
        /// These are byte-sized codes, separate from the int parse codes of the top-level Errors
        /// class. An unqualified Errors in AOBTParser resolves to the top-level class, so this one
        /// is reached only as Constants.Errors.
        /// </summary>
        public class Errors
        {
            public const byte MESSAGE_NOT_YET_IMPLEMENTED = 0;
            public const byte INVALID_SOURCE_ADDRESS = 1;
            public const byte INVALID_TARGET_ADDRESS = 2;
            public const byte INVALID_MESSAGE_ID = 3;
            public const byte PAYLOAD_TOO_SMALL = 4;
            public const byte UNSPECIFIED_ERROR = 0xFF;
        }

    }
}
