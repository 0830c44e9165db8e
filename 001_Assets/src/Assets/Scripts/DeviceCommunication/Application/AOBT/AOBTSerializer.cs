/*
 * Builds the byte form of an IAOBTMessage, mirroring AOBTParser: an id-128 error message goes to
 * Common.SerializeHandlerErrorMessage, others to the serializer for their HandlerId. Unlike the
 * parser, failures return null rather than an error object, so callers must check the result.
 */
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Serializers;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public static partial class AOBTSerializer
    {
        /// <summary>
        /// Uses the same handler keys as the parser's dictionary, so a handler added to one should
        /// be added to the other for round trips.
        /// </summary>
        public static Dictionary<byte, Func<IAOBTMessage, byte[]>> HandlerSerializingDictionary = new Dictionary<byte, Func<IAOBTMessage, byte[]>>
        {
            {Constants.Handlers.HANDLER_EXEC, ExecSerializer.Serialize },
            {Constants.Handlers.HANDLER_FW, FirmwareSerializer.Serialize},
            {Constants.Handlers.HANDLER_LEGACY, SerializeLegacyMessage},
            {Constants.Handlers.HANDLER_LOCATION, SerializeLocationMessage},
            {Constants.Handlers.HANDLER_LOGS, SerializeLogMessage},
            {Constants.Handlers.HANDLER_SETTINGS, SerializeSettingsMessage},
            {Constants.Handlers.HANDLER_TIME, SerializeTimeMessage},
            {Constants.Handlers.HANDLER_WAI, SerializeWAIMessage}
        };

        public static byte[] Serialize(this IAOBTMessage message)
        {
            if (message == null)
            {
                return null;
            }
            // A message with id 128 must be a HandlerErrorMessage instance; the cast throws for
            // any other type.
            if (message.MessageId == Constants.ERROR_MESSAGE)
            {
                return Common.SerializeHandlerErrorMessage(((HandlerErrorMessage)message));
            }
            // An unknown handler id yields null, the same as a null message.
            if (!HandlerSerializingDictionary.ContainsKey(message.HandlerId))
                return null;
            return HandlerSerializingDictionary[message.HandlerId](message);
        }
    }
}
