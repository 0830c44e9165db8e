using System.Collections.Generic;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.Firmware
{
    /// <summary>
    /// The firmware list the firmware server offers; empty when Success is false, as the AOBT
    /// panel reads it unchecked.
    /// </summary>
    public class RefreshFirmwareResponse : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public List<FirmwareInformation> FirmwareInformationList { get; set; }
    }
}
