using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Assets.Scripts.Cloud;
using Assets.Scripts.Firmware;
using Firmware;
using Newtonsoft.Json;

namespace Assets.Scripts.DataManagers
{
    /// <summary>
    /// Reads the firmware server: the firmware list of a dive computer model (its FWID code, e.g.
    /// "0C-0D") and the firmware files it names. The server is the cloud's (CloudService
    /// .ServerAddress); list requests go to ADDRESS/firmware/list?hardwareType=FWID and return a
    /// JSON array of FirmwareInformation.
    /// </summary>
    public static class FirmwareHelper
    {
        public const int NO_SERVER_SET = 1;
        public const int REQUEST_FAILED = 2;
        public const int BAD_LIST = 3;

        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// No list is cached, so every call asks the server, forceRefresh or not.
        /// </summary>
        public static async Task<RefreshFirmwareResponse> GetFirmwareListForDiveComputer(string firmwareIdCode, bool forceRefresh)
        {
            string server = CloudService.ServerAddress;
            if (string.IsNullOrEmpty(server))
            {
                return new RefreshFirmwareResponse { Success = false, ErrorCode = NO_SERVER_SET, ErrorMessage = "No cloud server is set", FirmwareInformationList = new List<FirmwareInformation>() };
            }
            string url = server.TrimEnd('/') + "/firmware/list?hardwareType=" + Uri.EscapeDataString(firmwareIdCode ?? "");
            try
            {
                string json = await _client.GetStringAsync(url).ConfigureAwait(false);
                var list = JsonConvert.DeserializeObject<List<FirmwareInformation>>(json);
                if (list == null)
                {
                    return new RefreshFirmwareResponse { Success = false, ErrorCode = BAD_LIST, ErrorMessage = "Empty firmware list reply", FirmwareInformationList = new List<FirmwareInformation>() };
                }
                return new RefreshFirmwareResponse { Success = true, FirmwareInformationList = list };
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                return new RefreshFirmwareResponse { Success = false, ErrorCode = REQUEST_FAILED, ErrorMessage = e.Message, FirmwareInformationList = new List<FirmwareInformation>() };
            }
        }

        public static async Task<FirmwareBytesResponse> GetFirmwareBytes(string firmwareUri)
        {
            try
            {
                byte[] bytes = await _client.GetByteArrayAsync(firmwareUri).ConfigureAwait(false);
                return new FirmwareBytesResponse { Success = true, FirmwareBytes = bytes };
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                return new FirmwareBytesResponse { Success = false, ErrorCode = REQUEST_FAILED, ErrorMessage = e.Message };
            }
        }
    }
}
