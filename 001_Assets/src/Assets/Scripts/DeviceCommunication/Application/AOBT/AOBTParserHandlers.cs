/*
 * Six private AOBTParser methods, for the legacy, location, log, settings, time and WAI handlers,
 * share one body: each passes the raw bytes straight to Common.ParseSimpleAOBTMessage.
 */
using Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers;
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    /// <summary>
    /// The handlers whose messages carry no fields this app reads: each decodes to its handler and
    /// message id.
    /// </summary>
    public partial class AOBTParser
    {
        /// <summary>
        /// Like the five below, it returns whatever ParseSimpleAOBTMessage makes of the bytes,
        /// including how it treats short or empty input.
        /// </summary>
        private static IResponseDTO ParseLegacyMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }

        private static IResponseDTO ParseLocationMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }

        private static IResponseDTO ParseLogMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }

        private static IResponseDTO ParseSettingsMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }

        private static IResponseDTO ParseTimeMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }

        private static IResponseDTO ParseWAIMessage(byte[] rawBytes)
        {
            return Common.ParseSimpleAOBTMessage(rawBytes);
        }
    }
}
