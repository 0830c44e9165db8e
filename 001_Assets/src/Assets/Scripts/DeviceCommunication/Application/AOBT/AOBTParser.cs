/*
 * Turns a raw AOBT frame into a response object by reading byte 0 as the handler id and byte 1 as
 * the message id. ParseMessage reports null and too-short frames as an AOBTParseResult<byte[]>
 * with Success false. It sends error replies to Common.ParseHandlerError. Every other frame goes
 * whole to the handler's parse function in HandlerParsingDictionary.
 */
using Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers;
using Assets.Scripts.DeviceCommunication.Helpers;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public partial class AOBTParser
    {
        /// <summary>
        /// Keys are the eight Handlers constants 0–7. A duplicate key here would throw when the
        /// type initializes. Because the field is public and static, changing its entries changes
        /// routing for every later frame.
        /// </summary>
        public static Dictionary<byte, Func<byte[], IResponseDTO>> HandlerParsingDictionary = new Dictionary<byte, Func<byte[], IResponseDTO>>
        {
            {Constants.Handlers.HANDLER_EXEC, ExecParser.ParseMessage },
            {Constants.Handlers.HANDLER_FW, FirmwareParser.ParseMessage},
            {Constants.Handlers.HANDLER_LEGACY, ParseLegacyMessage},
            {Constants.Handlers.HANDLER_LOCATION, ParseLocationMessage},
            {Constants.Handlers.HANDLER_LOGS, ParseLogMessage},
            {Constants.Handlers.HANDLER_SETTINGS, ParseSettingsMessage},
            {Constants.Handlers.HANDLER_TIME, ParseTimeMessage},
            {Constants.Handlers.HANDLER_WAI, ParseWAIMessage}
        };

        public static IResponseDTO ParseMessage(byte[] rawBytes)
        {
            // Must run before the Length check, which would throw on null.
            if (rawBytes == null)
            {
                return (new AOBTParseResult<byte[]>() { Success = false, ErrorCode = Errors.CANNOT_PARSE_NULL_MESSAGE, ErrorMessage = "AOBT Message is null" });
            }

            else if (rawBytes.Length < 2)
            { // must be at least 2 bytes
                // Guarantees both offsets 0 and 1 can be read, so a one-byte frame fails here
                // instead of throwing below.
                return (new AOBTParseResult<byte[]>() { Success = false, ErrorCode = Errors.CANNOT_PARSE_MESSAGE_TOO_SHORT, ErrorMessage = "Cannot Parse Message: too short" });
            }
            // A handler error reply (message id 128) parses the same under every handler.
            if (rawBytes[Constants.OFFSET_MESSAGE_ID] == Constants.ERROR_MESSAGE)
            {
                return Common.ParseHandlerError(rawBytes);
            }
            // The error-reply check runs first, so {0x09, 0x80} reaches ParseHandlerError even
            // though 9 has no entry. {0x09, 0x01} ends here with CANNOT_PARSE_INVALID_HANDLER.
            if (!HandlerParsingDictionary.ContainsKey(rawBytes[Constants.OFFSET_HANDLER_ID]))
            {
                return (new AOBTParseResult<byte[]>() { Success = false, ErrorCode = Errors.CANNOT_PARSE_INVALID_HANDLER, ErrorMessage = "Cannot Parse Message: Invalid handler type" });
            }
            else
            {
                return HandlerParsingDictionary[rawBytes[Constants.OFFSET_HANDLER_ID]](rawBytes);
            }
        }

        
    }
}
