using Assets.Scripts.DeviceCommunication.Helpers;

namespace Firmware
{
    /// <summary>
    /// A firmware file fetched from the firmware server; FirmwareBytes stays null when Success is
    /// false.
    /// </summary>
    public class FirmwareBytesResponse : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public byte[] FirmwareBytes { get; set; }
    }
}
