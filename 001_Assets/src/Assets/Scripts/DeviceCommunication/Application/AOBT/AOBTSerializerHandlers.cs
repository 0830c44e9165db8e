/*
 * Six private AOBTSerializer methods, for the legacy, location, log, settings, time and WAI
 * handlers, share one body, and each returns SerializeHeader's output for the message.
 */
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    /// <summary>
    /// The handlers whose messages carry no fields this app writes: each encodes as its handler and
    /// message id.
    /// </summary>
    public static partial class AOBTSerializer
    {
        /// <summary>
        /// Any message passed in is written as its header alone, whatever other properties it
        /// carries.
        /// </summary>
        private static byte[] SerializeLegacyMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        private static byte[] SerializeLocationMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        private static byte[] SerializeLogMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        private static byte[] SerializeSettingsMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        private static byte[] SerializeTimeMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        private static byte[] SerializeWAIMessage(IAOBTMessage message)
        {
            return SerializeHeader(message);
        }

        /// <summary>
        /// Always exactly two bytes, handler id then message id; a message with HandlerId 5 and
        /// MessageId 1 encodes as { 5, 1 }.
        /// </summary>
        private static byte[] SerializeHeader(IAOBTMessage message)
        {
            return new byte[] { message.HandlerId, message.MessageId };
        }
    }
}
