/*
 * Lists which command names each dive computer family supports, with the families named in the
 * section comments, and also keeps one full list of all the names. Each list is a static readonly
 * List<string> built once, no later than the first access to a field, and every reader shares it.
 * The names are plain strings, and string equality is case-sensitive, so a name must match
 * exactly. Three names appear in every device list: GetSerialNumberAsync,
 * SendGracefulDisconnectAsync and SendFirmwareUpdateAsync. The other names vary by family; for
 * example, the Petrel1 NO PNF list drops the selective PNF log.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application
{
    /// <summary>
    /// The struct serves only as a holder for static fields, so an instance carries no data and the
    /// lists are reached through the type name. readonly stops the fields from being reassigned but
    /// does not stop the lists from changing: an Add or Remove through any reference changes the
    /// set for every caller for the life of the process. The lists range from 5 names for Predator
    /// to 15 for Perdix AI and NERD 2.0, which hold the same names in the same order. Perdix is
    /// that list without SendEnableAiAsync, and both Petrel2 and NERD 1 build on the Petrel1 list:
    /// Petrel2 adds SendSpeedBoostAsync, and NERD 1 matches it exactly.
    /// </summary>
    public struct SupportedCommandsByDC
    {
        //Predator
        public static readonly List<string> PredatorSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetPredatorLogsAsync",
            "SendGracefulDisconnectAsync",
            "SendUpdateStartupTextAsync",
            "SendFirmwareUpdateAsync"
        };

        //Perdix
        public static readonly List<string> PerdixSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendRevertStartupImageAsync",
            "SendStartupImageAsync",
            "SendSpeedBoostAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Perdix AI
        public static readonly List<string> PerdixAISupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendRevertStartupImageAsync",
            "SendStartupImageAsync",
            "SendSpeedBoostAsync",
            "SendEnableAiAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Petrel1
        public static readonly List<string> PetrelSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Petrel1 NO PNF
        public static readonly List<string> PetrelNoPNFSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //NERD 1
        public static readonly List<string> NERDSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //NERD 2.0
        public static readonly List<string> NERD2SupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendRevertStartupImageAsync",
            "SendStartupImageAsync",
            "SendSpeedBoostAsync",
            "SendEnableAiAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Petrel2
        public static readonly List<string> Petrel2SupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendSpeedBoostAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Teric
        public static readonly List<string> TericSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetManifestAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendSpeedBoostAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        //Peregrine
        public static readonly List<string> PeregrineSupportedCommandsList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendRevertStartupImageAsync",
            "SendStartupImageAsync",
            "SendSpeedBoostAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };

        /// <summary>
        /// This list is the union of every device list above. Each of its 15 names appears in at
        /// least one family list, and every family list uses only names found here, so a new name
        /// added to a family list must also be added here to keep that true. Its order matches the
        /// Perdix AI and NERD 2.0 lists exactly. SendEnableAiAsync appears in only those two family
        /// lists. GetPredatorLogsAsync is absent from Teric and Peregrine, and
        /// GetSelectivePredatorLogAsync is absent from those two and from Predator.
        /// </summary>
        public static readonly List<string> FullCommandList = new List<string>()
        {
            "GetSerialNumberAsync",
            "GetFWIDCodeAsync",
            "SendGracefulDisconnectAsync",
            "GetPredatorLogsAsync",
            "SendUpdateStartupTextAsync",
            "GetManifestAsync",
            "GetSelectivePredatorLogAsync",
            "GetSelectivePNFLogAsync",
            "GetSelectiveDiagnosticLogAsync",
            "SendRevertStartupImageAsync",
            "SendStartupImageAsync",
            "SendSpeedBoostAsync",
            "SendEnableAiAsync",
            "SendSetTimeAsync",
            "SendFirmwareUpdateAsync"
        };
    }
}
