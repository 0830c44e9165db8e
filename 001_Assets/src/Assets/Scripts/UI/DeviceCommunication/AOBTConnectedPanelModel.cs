/*
 * Holds the values the connected-device panel shows for one dive computer; the controller fills it
 * from computer info, connection type, progress and the firmware list.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.DeviceCommunication
{
    public class AOBTConnectedPanelModel
    {
        public bool EnableAiEnabled { get; set; }

        public string DiveComputerName { get; set; }

        public string FWID { get; set; }

        public string ConnectionMode { get; set; }

        public int FirmwareVersion { get; set; }

        public string FirmwareLanguage { get; set; }

        public string FirmwareReleaseNotesURL { get; set; }

        /// <summary>
        /// Built from the firmware list's languages for the selector.
        /// </summary>
        public List<string> FirmwareLanguageOptions { get; set; }

        public FirmwareProgress FirmwareProgress { get; set; }
        public DivesProgress DivesProgress { get; set; }

        public string ManualURL { get; set; }
    }
}
