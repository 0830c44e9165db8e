using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.DiveCAN.Transport;
using Assets.Scripts.DeviceCommunication.DataLink;
using DiveCANNetwork.UDS;
using Assets.Scripts.ManifestParser.Utility;

namespace Assets.Scripts.DeviceCommunication.Helpers.Communicators
{
    /// <summary>
    /// The legacy (DiveCAN/UDS) communicator of a dive computer on one data link: reads by
    /// identifier and memory uploads and downloads through DiveCANTransport. The identifiers are
    /// those the connector reads (0x8010 serial, 0x8011 software version, 0x8012 language, 0x8020
    /// firmware area, 0x8021 log area, 0x8050 hardware type); commands whose identifiers the code
    /// does not give answer COMMAND_NOT_SUPPORTED.
    /// </summary>
    public class BluetoothCommunicator : IDiveComputerCommunicator
    {
        /// <summary>
        /// Requests go to the bus gateway, where a dive computer alone on its bus answers.
        /// </summary>
        public const int DIVE_COMPUTER_ADDRESS = 0x80;

        public const int SERIAL_NUMBER_ID = 0x8010;
        public const int SOFTWARE_VERSION_ID = 0x8011;
        public const int FIRMWARE_LANGUAGE_ID = 0x8012;
        public const int FIRMWARE_AREA_ID = 0x8020;
        public const int LOG_AREA_ID = 0x8021;
        public const int HARDWARE_TYPE_ID = 0x8050;

        /// <summary>
        /// A manifest page: 48 records of 32 bytes at the start of the log area.
        /// </summary>
        public const int MANIFEST_RECORDS_PER_PAGE = 48;
        public const int MANIFEST_RECORD_SIZE = 32;

        /// <summary>
        /// Error codes of this communicator's own refusals; a device refusal carries the ISO 14229
        /// response code instead.
        /// </summary>
        public const int COMMAND_NOT_SUPPORTED = 800;

        private static readonly Dictionary<string, List<string>> _commandsByModel = new Dictionary<string, List<string>>
        {
            { "Predator", SupportedCommandsByDC.PredatorSupportedCommandsList },
            { "Perdix", SupportedCommandsByDC.PerdixSupportedCommandsList },
            { "Perdix AI", SupportedCommandsByDC.PerdixAISupportedCommandsList },
            { "Petrel", SupportedCommandsByDC.PetrelSupportedCommandsList },
            { "Petrel 2", SupportedCommandsByDC.Petrel2SupportedCommandsList },
            { "NERD", SupportedCommandsByDC.NERDSupportedCommandsList },
            { "NERD 2", SupportedCommandsByDC.NERD2SupportedCommandsList },
            { "Teric", SupportedCommandsByDC.TericSupportedCommandsList },
            { "Peregrine", SupportedCommandsByDC.PeregrineSupportedCommandsList }
        };

        private readonly IDiveComputerDataLink _dataLink;
        private string _firmwareIdCode;
        private int _manifestPage;

        /// <summary>
        /// The transport reads whichever frame comes next, so a request waits for the one before it
        /// to have its reply (the automatic sync and the scanning panel ask at the same time).
        /// </summary>
        private readonly SemaphoreSlim _oneRequestAtATime = new SemaphoreSlim(1);

        public event EventHandler<DisconnectResult> OnDisconnected;
        public event EventHandler<TransferProgressEventArgs> OnProgress;

        public BluetoothCommunicator(IDiveComputerDataLink dataLink)
        {
            _dataLink = dataLink;
            _dataLink.OnDeviceDisconnected += (sender, deviceId) => OnDisconnected?.Invoke(this, new DisconnectResult());
        }

        /// <summary>
        /// Until the hardware type has been read (GetFWIDCodeAsync) every command of any model
        /// counts; then the model's list from SupportedCommandsByDC, the full list for a model it
        /// does not name.
        /// </summary>
        public bool SupportsCommand(string nameOfCommand)
        {
            List<string> commands;
            if (_firmwareIdCode == null || !_commandsByModel.TryGetValue(DiveCANDeviceVOExtensions.ModelName(_firmwareIdCode), out commands))
            {
                commands = SupportedCommandsByDC.FullCommandList;
            }
            return commands.Contains(nameOfCommand);
        }

        public async Task<DiveComputerResponse<string>> GetSerialNumberAsync()
        {
            var read = await ReadAsync(SERIAL_NUMBER_ID);
            return Convert(read, response => Encoding.ASCII.GetString(response.DataRecords));
        }

        /// <summary>
        /// The two hardware type bytes as "0C-0D".
        /// </summary>
        public async Task<DiveComputerResponse<string>> GetFWIDCodeAsync()
        {
            var read = await ReadAsync(HARDWARE_TYPE_ID);
            var response = Convert(read, r => r.DataRecords.Length < 2 ? null : $"{r.DataRecords[0]:X2}-{r.DataRecords[1]:X2}");
            if (response.Success)
            {
                _firmwareIdCode = response.Data;
            }
            return response;
        }

        public async Task<DiveComputerResponse<string>> GetModelNameAsync()
        {
            var response = await GetFWIDCodeAsync();
            return new DiveComputerResponse<string> { Success = response.Success, ErrorCode = response.ErrorCode, ErrorMessage = response.ErrorMessage, Data = response.Success ? DiveCANDeviceVOExtensions.ModelName(response.Data) : null };
        }

        /// <summary>
        /// The software version "V92" reads as 0x92, so it shows as "92" in hex; one without digits
        /// as -1.
        /// </summary>
        public async Task<DiveComputerResponse<int>> GetCurrentFirmwareVersionAsync()
        {
            var read = await ReadAsync(SOFTWARE_VERSION_ID);
            return Convert(read, r =>
            {
                string digits = new string(Encoding.ASCII.GetString(r.DataRecords).Skip(1).Where(Uri.IsHexDigit).ToArray());
                return digits.Length == 0 ? -1 : System.Convert.ToInt32(digits, 16);
            });
        }

        public async Task<DiveComputerResponse<int>> GetCurrentFirmwareLanguageAsync()
        {
            var read = await ReadAsync(FIRMWARE_LANGUAGE_ID);
            return Convert(read, r => r.DataRecords.Length == 0 ? -1 : (int)r.DataRecords[0]);
        }

        /// <summary>
        /// Each call reads the next manifest page while the last one was full, else the first page
        /// again, so a caller reading until a page has fewer than 48 records gets every page once.
        /// </summary>
        public async Task<DiveComputerResponse<byte[]>> GetManifestAsync()
        {
            var area = await ReadAreaAsync(LOG_AREA_ID);
            if (!area.Success)
            {
                return new DiveComputerResponse<byte[]>().PropagateErrorFrom(area);
            }
            uint pageSize = MANIFEST_RECORDS_PER_PAGE * MANIFEST_RECORD_SIZE;
            var page = await UploadAsync(area.Data.Item1 + (uint)_manifestPage * pageSize, pageSize, DiveCANTransport.DATA_FORMAT_DEFAULT);
            if (page.Success)
            {
                int records = Enumerable.Range(0, MANIFEST_RECORDS_PER_PAGE).Count(i => page.Data[i * MANIFEST_RECORD_SIZE] != 0x00 && page.Data[i * MANIFEST_RECORD_SIZE] != 0xFF);
                _manifestPage = records == MANIFEST_RECORDS_PER_PAGE ? _manifestPage + 1 : 0;
            }
            return page;
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectivePredatorLogAsync(uint address, uint size)
        {
            return UploadAsync(address, size, DiveCANTransport.DATA_FORMAT_DEFAULT);
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectivePNFLogAsync(uint address, uint size)
        {
            return UploadAsync(address, size, DiveCANTransport.DATA_FORMAT_DEFAULT);
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectiveDiagnosticLogAsync(uint address, uint size)
        {
            return UploadAsync(address, size, DiveCANTransport.DATA_FORMAT_DEFAULT);
        }

        /// <summary>
        /// The whole log area; compressed, the bytes come as the device packs them.
        /// </summary>
        public async Task<DiveComputerResponse<byte[]>> GetPredatorLogsAsync(bool compressed = true)
        {
            var area = await ReadAreaAsync(LOG_AREA_ID);
            if (!area.Success)
            {
                return new DiveComputerResponse<byte[]>().PropagateErrorFrom(area);
            }
            return await UploadAsync(area.Data.Item1, area.Data.Item2, compressed ? DiveCANTransport.DATA_FORMAT_COMPRESSED : DiveCANTransport.DATA_FORMAT_DEFAULT);
        }

        /// <summary>
        /// Writes the firmware into the device's firmware area (identifier 0x8020).
        /// </summary>
        public async Task<DiveComputerResponse<bool>> SendFirmwareUpdateAsync(byte[] firmwareBytes)
        {
            var area = await ReadAreaAsync(FIRMWARE_AREA_ID);
            if (!area.Success)
            {
                return new DiveComputerResponse<bool>().PropagateErrorFrom(area);
            }
            var download = await OneAtATime(() => DiveCANTransport.DownloadAsync(DIVE_COMPUTER_ADDRESS, DiveCANTransport.DATA_FORMAT_DEFAULT, area.Data.Item1, firmwareBytes, _dataLink, RaiseProgress));
            return Convert(download, done => done);
        }

        /// <summary>
        /// Ends the link; the device sees the disconnect.
        /// </summary>
        public async Task<DiveComputerResponse<bool>> SendGracefulDisconnectAsync()
        {
            var result = await _dataLink.Disconnect();
            return new DiveComputerResponse<bool> { Success = result.Success, ErrorCode = result.ErrorCode, ErrorMessage = result.ErrorMessage, Data = result.Success };
        }

        public Task<DiveComputerResponse<bool>> GetMultiLanguageFirmwareSupportedAsync()
        {
            return NotSupported(nameof(GetMultiLanguageFirmwareSupportedAsync));
        }

        public Task<DiveComputerResponse<bool>> SendUpdateStartupTextAsync(string line1, string line2)
        {
            return NotSupported(nameof(SendUpdateStartupTextAsync));
        }

        public Task<DiveComputerResponse<bool>> SendRevertStartupImageAsync()
        {
            return NotSupported(nameof(SendRevertStartupImageAsync));
        }

        public Task<DiveComputerResponse<bool>> SendStartupImageAsync(byte[] imageBytes)
        {
            return NotSupported(nameof(SendStartupImageAsync));
        }

        public Task<DiveComputerResponse<bool>> SendSpeedBoostAsync()
        {
            return NotSupported(nameof(SendSpeedBoostAsync));
        }

        public Task<DiveComputerResponse<bool>> SendSetTimeAsync(DateTime dateTime)
        {
            return NotSupported(nameof(SendSetTimeAsync));
        }

        public Task<DiveComputerResponse<bool>> SendEnableAiAsync()
        {
            return NotSupported(nameof(SendEnableAiAsync));
        }

        private static Task<DiveComputerResponse<bool>> NotSupported(string command)
        {
            return Task.FromResult(new DiveComputerResponse<bool>
            {
                Success = false,
                ErrorCode = COMMAND_NOT_SUPPORTED,
                ErrorMessage = $"{command}: the device's identifier for this is not known"
            });
        }

        private void RaiseProgress(object sender, TransferProgressEventArgs args)
        {
            OnProgress?.Invoke(this, args);
        }

        private Task<DiveCANResponse<ReadDataByIdentifierResponse>> ReadAsync(int identifier)
        {
            return OneAtATime(() => DiveCANTransport.SendRDBIAsync(DIVE_COMPUTER_ADDRESS, identifier, _dataLink));
        }

        private async Task<T> OneAtATime<T>(Func<Task<T>> request)
        {
            await _oneRequestAtATime.WaitAsync();
            try
            {
                return await request();
            }
            finally
            {
                _oneRequestAtATime.Release();
            }
        }

        /// <summary>
        /// A memory area identifier holds a supported flag, the start address and the size (both
        /// 4 bytes, big-endian); an area flagged unsupported (or cut short) answers
        /// COMMAND_NOT_SUPPORTED.
        /// </summary>
        private async Task<DiveComputerResponse<Tuple<uint, uint>>> ReadAreaAsync(int identifier)
        {
            var read = await ReadAsync(identifier);
            var area = Convert(read, r => r.DataRecords.Length < 9 || r.DataRecords[0] == 0 ? null : Tuple.Create(ReadUInt(r.DataRecords, 1), ReadUInt(r.DataRecords, 5)));
            if (area.Success && area.Data == null)
            {
                return new DiveComputerResponse<Tuple<uint, uint>> { Success = false, ErrorCode = COMMAND_NOT_SUPPORTED, ErrorMessage = $"Memory area {identifier:X4} is not supported" };
            }
            return area;
        }

        /// <summary>
        /// The transport hands back a buffer longer than the data: an uncompressed upload is cut
        /// to the size asked for.
        /// </summary>
        private async Task<DiveComputerResponse<byte[]>> UploadAsync(uint address, uint size, int dataFormat)
        {
            var upload = await OneAtATime(() => DiveCANTransport.UploadAsync(DIVE_COMPUTER_ADDRESS, dataFormat, address, size, _dataLink, RaiseProgress));
            return Convert(upload, bytes => dataFormat == DiveCANTransport.DATA_FORMAT_DEFAULT ? bytes.Take((int)size).ToArray() : bytes);
        }

        private static uint ReadUInt(byte[] bytes, int offset)
        {
            return (uint)(bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
        }

        /// <summary>
        /// A link or parse failure passes on; a device refusal fails with its response code.
        /// </summary>
        private static DiveComputerResponse<TOut> Convert<TIn, TOut>(DiveCANResponse<TIn> response, Func<TIn, TOut> value)
        {
            if (!response.Success)
            {
                return new DiveComputerResponse<TOut>().PropagateErrorFrom(response);
            }
            if (response.NegativeResponse != null)
            {
                return new DiveComputerResponse<TOut>
                {
                    Success = false,
                    ErrorCode = response.NegativeResponse.ResponseCode,
                    ErrorMessage = $"The device refused the request: 0x{response.NegativeResponse.ResponseCode:X2}"
                };
            }
            return new DiveComputerResponse<TOut> { Success = true, Data = value(response.Response) };
        }
    }
}
