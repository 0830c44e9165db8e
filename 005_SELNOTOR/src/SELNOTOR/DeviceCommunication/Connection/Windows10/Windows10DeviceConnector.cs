/*
 * Opens a link to a dive computer over Bluetooth Classic or Bluetooth LE on Windows and wraps it
 * in a datalink object. Failures come back as result objects carrying a Success flag, an error
 * code and a message, and most exceptions are caught and folded into those results.
 * ConnectToDeviceAsync dispatches on the connection type. Type 1 takes the RFCOMM serial path,
 * which pairs the device when no service is visible and retries the socket connect once. Type 2
 * takes the LE path, which may hand a matching Classic device back to the RFCOMM path, then lists
 * GATT services and picks one of two known service UUIDs. GetAvailableConnectionProtocols inspects
 * the same services without connecting and reports which protocol numbers the device offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELRELOR.DeviceCommunication.Connection;
using TELRELOR.DeviceCommunication.Discovery;
using Newtonsoft.Json;
using TELRELOR.DeviceCommunication.DataLink.BluetoothClassic.Windows10;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Rfcomm;
using Windows.Networking.Sockets;
using System.Globalization;
using TELRELOR.DeviceCommunication.DataLink.BluetoothLE.Windows10;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using SELNOTOR.DeviceCommunication.Connection.Pairing.Windows10;

namespace SELNOTOR.DeviceCommunication.Connection.Windows10
{
    public class Windows10DeviceConnector : IDeviceConnector
    {
        /// <summary>
        /// Raw class-of-device value compared against BluetoothDevice.ClassOfDevice.RawValue. An
        /// exact match is required both to proceed on the Classic path and to divert an LE request
        /// to the Classic path.
        /// </summary>
        public const int BT_CLASSIC_CLASS_OF_DEVICE = 526084;
        /// <summary>
        /// Supplied once at construction and held for the connector's lifetime. It is passed down
        /// through ConnectBTLEAsync to ConnectToPCHMPService rather than being invoked here.
        /// </summary>
        private Func<string, string> _getBTLEPinFunc;

        public Windows10DeviceConnector(Func<string, string> getBTLEPinFunc)
        {
            _getBTLEPinFunc = getBTLEPinFunc;
        }

        /// <summary>
        /// Type 1 selects Bluetooth Classic and type 2 selects Bluetooth LE. Any other value
        /// returns error code 2 without touching the radio. A type 2 request can still end on the
        /// Classic path when the address matches a Classic device with the expected class.
        /// </summary>
        public async Task<ConnectToDiveComputerResult> ConnectToDeviceAsync(string address, int connectionType)
        {
            switch (connectionType)
            {
                case 1: return await ConnectBTClassicAsync(address);
                case 2: return await ConnectBTLEAsync(address, _getBTLEPinFunc);
                default: return new ConnectToDiveComputerResult
                {
                    Success = false,
                    ErrorCode = 2,
                    ErrorMessage = string.Format("Cannot connect to dive computer: unknown connection type [{0}]", connectionType),
                };
            }
        }

        /// <summary>
        /// Starts the Classic path with a retry budget of 1, so the socket connect is attempted at
        /// most twice in total.
        /// </summary>
        private async Task<ConnectToDiveComputerResult> ConnectBTClassicAsync(String address)
        {
            return await ConnectBTClassicWithRetriesAsync(address, 1);
        }

        /// <summary>
        /// Each step that fails returns a result rather than throwing. The error codes are 1 for
        /// parse, socket or service failures, 3 for a missing or non-matching device, and a pairing
        /// failure's own code when pairing is rejected. On success the result holds a datalink over
        /// the connected socket.
        /// </summary>
        private async Task<ConnectToDiveComputerResult> ConnectBTClassicWithRetriesAsync(string addressString, int retries)
        {
            ConnectToDiveComputerResult result;
            // The address string is read as bare hexadecimal, so "00803F1A2B3C" becomes
            // 0x00803F1A2B3C. A "0x" prefix or any non-hex character fails the parse and returns
            // code 1.
            if (!UInt64.TryParse(addressString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out ulong address))
            {
                result = new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Could not parse address [" + addressString + "]",
                    ErrorCode = 1,
                };
                return result;
            }
            var btDevice = await BluetoothDevice.FromBluetoothAddressAsync(address);
            if (null != btDevice)
            {
                // Only devices whose raw class value equals the constant continue. A null device
                // or any other class falls through to the code 3 result at the end of the method.
                if (btDevice.ClassOfDevice.RawValue == BT_CLASSIC_CLASS_OF_DEVICE)
                {
                    try
                    {
                        // The query looks for RFCOMM services with the serial port id, and
                        // FirstOrDefault takes the first one or null when the list is empty.
                        var rfcommServices = await btDevice.GetRfcommServicesForIdAsync(RfcommServiceId.SerialPort);
                        var rfcommServiceDevice = rfcommServices.Services.FirstOrDefault();

                        // An empty service list is treated as an unpaired device. Pairing is
                        // attempted with a callback that returns a fixed PIN whatever id it is
                        // given.
                        if (null == rfcommServiceDevice)
                        {
                            var pairingResult = await Windows10DevicePairing.PairDeviceAsync(addressString, 1, (string btId) => "0000");
                            if (pairingResult.Success)
                            {
                                // After a successful pairing the services are queried again. If
                                // they are still empty, rfcommServiceDevice stays null and the
                                // code 1 "Could not connect to RFcomm Service" result is returned
                                // below.
                                rfcommServices = await btDevice.GetRfcommServicesForIdAsync(RfcommServiceId.SerialPort);
                                rfcommServiceDevice = rfcommServices.Services.FirstOrDefault();
                            }
                            else
                            {
                                // A failed pairing passes its own error code and message straight
                                // through to the caller.
                                return new ConnectToDiveComputerResult()
                                {
                                    Success = false,
                                    ErrorCode = pairingResult.ErrorCode,
                                    ErrorMessage = pairingResult.ErrorMessage,
                                };
                            }
                        }
                        if (null != rfcommServiceDevice)
                        {
                            var streamSocket = new StreamSocket();
                            // The loop body runs only once. A successful connect breaks out, and
                            // the catch always returns, either through the recursive retry or with
                            // a failure.
                            while (true)
                            {
                                try
                                {
                                    // The socket uses the host name and service name taken from
                                    // the RFCOMM service record. PlainSocket means no socket-level
                                    // encryption is requested.
                                    await streamSocket.ConnectAsync(
                                        rfcommServiceDevice.ConnectionHostName,
                                        rfcommServiceDevice.ConnectionServiceName,
                                        SocketProtectionLevel.PlainSocket);
                                    break;
                                }
                                catch (Exception e)
                                {
                                    // A retry waits 200 ms and then re-runs the whole method with
                                    // one fewer retry. That repeats the address parse, device
                                    // lookup, service query and socket creation. With the initial
                                    // budget of 1, the order is: attempt, wait, attempt with
                                    // budget 0, then the failure result below.
                                    if (retries > 0)
                                    {
                                        await Task.Delay(TimeSpan.FromMilliseconds(200));
                                        return await ConnectBTClassicWithRetriesAsync(addressString, retries - 1);
                                    }

                                    // The exception is serialized to JSON and appended to the
                                    // message, with code 1.
                                    return new ConnectToDiveComputerResult()
                                    {
                                        Success = false,
                                        ErrorMessage = "Connect to socket failed: " + JsonConvert.SerializeObject(e),
                                        ErrorCode = 1,
                                    };
                                }
                            }

                            // On success the datalink receives both the device and the connected
                            // socket, and the caller reaches them through DeviceConnection.
                            return new ConnectToDiveComputerResult()
                            {
                                Success = true,
                                DeviceConnection = new Win10BTClassicDatalink(btDevice, streamSocket),
                            };
                        }
                        else
                        {
                            return new ConnectToDiveComputerResult()
                            {
                                Success = false,
                                ErrorMessage = "Could not connect to RFcomm Service ",
                                ErrorCode = 1,
                            };
                        }
                    }
                    catch (Exception e)
                    {
                        // This catches exceptions from the service query, the pairing call or the
                        // socket setup that were not already turned into a result, and reports
                        // them with code 1.
                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorMessage = "Could not get services from device: " + JsonConvert.SerializeObject(e),
                            ErrorCode = 1,
                        };
                    }
                }
            }
            // This is reached when the device lookup returned null or its class value did not
            // match the constant.
            return new ConnectToDiveComputerResult()
            {
                Success = false,
                ErrorMessage = "Could not connect to bluetooth classic device",
                ErrorCode = 3,
            };
        }

        /// <summary>
        /// The address is parsed as hexadecimal first, returning code 1 on failure. Type 1 queries
        /// RFCOMM services, and every other value, including unknown ones, queries GATT services.
        /// Unlike ConnectToDeviceAsync, there is no unknown-type error here.
        /// </summary>
        public async Task<QueryConnectionProtocolResult> GetAvailableConnectionProtocols(string addressString, int connectionType)
        {
            if (!ulong.TryParse(addressString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out ulong address))
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = false,
                    ErrorMessage = "Could not parse address [" + addressString + "]",
                    ErrorCode = 1,
                };
            }
            if (connectionType == 1)
            {
                return await QueryBTClassicProtocol(address);
            }
            else
            {
                return await QueryBTLEProtocol(address);
            }
        }

        /// <summary>
        /// Lists the device's GATT services and maps non-success statuses to codes: Unreachable 2,
        /// AccessDenied 3, ProtocolError 4, and any other status 8. A null device gives code 3.
        /// </summary>
        private static async Task<QueryConnectionProtocolResult> QueryBTLEProtocol(ulong address)
        {
            var bluetoothLeDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(address);
            if (bluetoothLeDevice == null)
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = false,
                    ErrorMessage = "Could not connect to device",
                    ErrorCode = 3,
                };
            }
            // Uncached forces a fresh read of services from the device instead of a list Windows
            // may have cached from an earlier connection.
            var serviceResult = await bluetoothLeDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached);
            switch (serviceResult.Status)
            {
                case GattCommunicationStatus.Unreachable:
                    return new QueryConnectionProtocolResult()
                    {
                        Success = false,
                        ErrorCode = 2,
                        ErrorMessage = "Device is Unreachable. Try turning bluetooth off and on on the DC.",
                    };
                case GattCommunicationStatus.AccessDenied:
                    return new QueryConnectionProtocolResult()
                    {
                        Success = false,
                        ErrorCode = 3,
                        ErrorMessage = "Access to the bluetooth device is denied.",
                    };
                case GattCommunicationStatus.ProtocolError:
                    return new QueryConnectionProtocolResult()
                    {
                        Success = false,
                        ErrorCode = 4,
                        ErrorMessage = "Protocol error getting services.",
                    };
                case GattCommunicationStatus.Success:
                    var result = new QueryConnectionProtocolResult
                    {
                        Success = true,
                        ConnectionProtocols = new List<int>()
                    };
                    var services = serviceResult.Services;
                    // Each known service UUID adds its protocol number: the 9313B260 service adds
                    // 2 and the FE25C237 service adds 1. A device with both yields [2, 1]. A
                    // device with neither still succeeds, with an empty list.
                    if (services.Any(service => service.Uuid == Guid.Parse("9313B260-84D8-45D1-8CCB-BBB3B185AA28")))
                    {
                        result.ConnectionProtocols.Add(2);
                    }
                    if (services.Any(service => service.Uuid == Guid.Parse("FE25C237-0ECE-443C-B0AA-E02033E7029D")))
                    {
                        result.ConnectionProtocols.Add(1);
                    }
                    return result;
                default:
                    return new QueryConnectionProtocolResult()
                    {
                        Success = false,
                        ErrorMessage = string.Format("Unknown serviceResult.Status: {0}", serviceResult.Status),
                        ErrorCode = 8,
                    };
            }
        }

        /// <summary>
        /// Reports protocol 1 when the first serial RFCOMM service has the expected UUID. It
        /// reports [0] when there is no such service and an empty list for any other UUID. Only a
        /// missing device or a query error is a failure, both with code 3.
        /// </summary>
        private static async Task<QueryConnectionProtocolResult> QueryBTClassicProtocol(ulong address)
        {
            var btDevice = await BluetoothDevice.FromBluetoothAddressAsync(address);
            if (btDevice == null)
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = false,
                    ErrorMessage = "Could not connect to device",
                    ErrorCode = 3,
                };
            }

            var serviceResult = await btDevice.GetRfcommServicesForIdAsync(RfcommServiceId.SerialPort);

            // A non-success BluetoothError from the RFCOMM query is reported by name with code 3.
            if (serviceResult.Error != BluetoothError.Success)
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = false,
                    ErrorMessage = String.Format("Error Retrieving service: {0}", serviceResult.Error),
                    ErrorCode = 3,
                };
            }
            var service = serviceResult.Services.FirstOrDefault();
            // No serial service at all is still a success, reported as the single protocol number
            // 0 and distinct from the empty list returned below.
            if (null == service)
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = true,
                    ConnectionProtocols = new List<int>() { 0 },
                };
            }
            // Only the first service returned is examined. Its id is compared against a fixed UUID
            // string.
            if (service.ServiceId.Uuid == Guid.Parse("00001101-0000-1000-8000-00805F9B34FB"))
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = true,
                    ConnectionProtocols = new List<int>() { 1 },
                };
            }
            else
            {
                return new QueryConnectionProtocolResult()
                {
                    Success = true,
                    ConnectionProtocols = new List<int>(),
                };
            }
        }

        /// <summary>
        /// The outer try turns any exception not handled below into code 3, with the full exception
        /// text in the message. The method proceeds in order: parse the address, probe for a
        /// Classic device, look up the LE device, list services, then connect to the chosen
        /// service.
        /// </summary>
        private async Task<ConnectToDiveComputerResult> ConnectBTLEAsync(String addressString, Func<string, string> getPinFunc)
        {
            try
            {

                ConnectToDiveComputerResult result;
                // Same hexadecimal parse as the Classic path, with code 1 on failure.
                if (!UInt64.TryParse(addressString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out ulong address))
                {
                    result = new ConnectToDiveComputerResult()
                    {
                        Success = false,
                        ErrorMessage = "Could not parse address [" + addressString + "]",
                        ErrorCode = 1,
                    };
                    return result;
                }

                // The address is first probed as a Classic device. If it resolves and has the
                // expected class value, the whole request is handed to the Classic path using the
                // original address string. Any exception from the probe is swallowed so the LE
                // attempt still goes ahead.
                try
                {
                    var btDevice = await BluetoothDevice.FromBluetoothAddressAsync(address);
                    if (null != btDevice)
                    {
                        if (btDevice.ClassOfDevice.RawValue == BT_CLASSIC_CLASS_OF_DEVICE)
                        {
                            return await ConnectBTClassicAsync(addressString);
                        }
                    }
                }
                catch (Exception)
                {
                    // Probably just not BTC, ok.
                }

                // A null LE device returns code 3 without querying services.
                var bluetoothLeDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(address);
                if (bluetoothLeDevice == null)
                {
                    return new ConnectToDiveComputerResult()
                    {
                        Success = false,
                        ErrorMessage = "Could not connect to bluetooth le device",
                        ErrorCode = 3,
                    };
                }

                // Services are read uncached, and the status is mapped to the same codes as in
                // QueryBTLEProtocol: 2, 3, 4, and 8 for unknown statuses.
                var serviceResult = await bluetoothLeDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached);
                switch (serviceResult.Status)
                {
                    case GattCommunicationStatus.Unreachable:
                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorCode = 2,
                            ErrorMessage = "Device is Unreachable. Try turning bluetooth off and on on the DC.",
                        };
                    case GattCommunicationStatus.AccessDenied:
                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorCode = 3,
                            ErrorMessage = "Access to the bluetooth device is denied.",
                        };
                    case GattCommunicationStatus.ProtocolError:
                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorCode = 4,
                            ErrorMessage = "Protocol error getting services.",
                        };
                    case GattCommunicationStatus.Success:

                        var pchmpProtocolFound = serviceResult.Services.Any(service => service.Uuid == Guid.Parse("9313B260-84D8-45D1-8CCB-BBB3B185AA28"));
                        var legacyProtocolFound = serviceResult.Services.Any(service => service.Uuid == Guid.Parse("FE25C237-0ECE-443C-B0AA-E02033E7029D"));
                        // When both services are present, the 9313B260 service is preferred. The
                        // FE25C237 service is used only when the first is absent, and with neither
                        // present the result is code 5.
                        if (pchmpProtocolFound)
                        {
                            return await ConnectToPCHMPService(bluetoothLeDevice, serviceResult.Services, getPinFunc);
                        }
                        else if (legacyProtocolFound)
                        {
                            return await ConnectToLegacyService(bluetoothLeDevice, serviceResult.Services);
                        }

                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorMessage = "Tidewell Service not found. Is this device really a Tidewell?",
                            ErrorCode = 5,
                        };
                    default:
                        return new ConnectToDiveComputerResult()
                        {
                            Success = false,
                            ErrorMessage = string.Format("Unknown serviceResult.Status: {0}", serviceResult.Status),
                            ErrorCode = 8,
                        };
                }
            }
            catch (Exception e)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Exception connecting to BTLE: " + e,
                    ErrorCode = 3,
                };
            }
        }

        /// <summary>
        /// Finds the FE25C237 service and its 27B7570B characteristic, enables notifications on
        /// that characteristic, and wraps it in a datalink tagged with protocol 1. Failures return
        /// code 5 for a missing service and 6 for a characteristic lookup problem. A rejected
        /// descriptor write returns 7, and a failed second write returns 14.
        /// </summary>
        private async Task<ConnectToDiveComputerResult> ConnectToLegacyService(BluetoothLEDevice bluetoothLeDevice, IReadOnlyList<GattDeviceService> services)
        {
            var shearwaterService = services.FirstOrDefault(deviceService =>
                deviceService.Uuid == Guid.Parse("FE25C237-0ECE-443C-B0AA-E02033E7029D"));
            if (null == shearwaterService)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Tidewell Service not found. Is this device really a Tidewell?",
                    ErrorCode = 5,
                };
            }

            GattCharacteristic shearwaterCharacteristics;
            try
            {
                // The characteristic is requested by UUID with the cache bypassed. A non-success
                // status returns code 6, with the whole result serialized to JSON into the
                // message.
                var characteristicsResult = await shearwaterService.GetCharacteristicsForUuidAsync(
                    Guid.Parse("27B7570B-359E-45A3-91BB-CF7E70049BD2"), BluetoothCacheMode.Uncached);
                if (characteristicsResult.Status != GattCommunicationStatus.Success)
                {
                    return new ConnectToDiveComputerResult()
                    {
                        Success = false,
                        ErrorMessage = "Could not get characteristic: " +
                                       JsonConvert.SerializeObject(characteristicsResult),
                        ErrorCode = 6,
                    };
                }

                // The returned characteristics are filtered again by the same UUID. An empty list
                // leaves null, which is reported as code 6 below.
                shearwaterCharacteristics =
                    characteristicsResult.Characteristics.FirstOrDefault(characteristic =>
                        characteristic.Uuid == Guid.Parse("27B7570B-359E-45A3-91BB-CF7E70049BD2"));
            }
            catch (Exception e)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = String.Format("Exception getting characteristic: {0}\n {1}", e, bluetoothLeDevice.BluetoothAddress),
                    ErrorCode = 6,
                };
            }

            if (null == shearwaterCharacteristics)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Tidewell Characteristic not found. :(",
                    ErrorCode = 6,
                };
            }

            GattCommunicationStatus status;
            try
            {
                // Writing Notify to the client characteristic configuration descriptor asks the
                // device to push value changes. An exception gives code 6 and a non-success status
                // gives code 7.
                status = await shearwaterCharacteristics.WriteClientCharacteristicConfigurationDescriptorAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.Notify);
            }
            catch (Exception e)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = string.Format("Exception writing notification: {0}", e),
                    ErrorCode = 6,
                };
            }
            if (status != GattCommunicationStatus.Success)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Notify Descriptor failed",
                    ErrorCode = 7,
                };
            }
            // The same Notify value is written again through the variant that returns a full
            // result. A non-success status here is reported with code 14 and the status name.
            var writeNotificationResult = await shearwaterCharacteristics.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
            if (writeNotificationResult.Status != GattCommunicationStatus.Success)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = String.Format("Could not set notification: {0}", writeNotificationResult.Status),
                    ErrorCode = 14,
                };
            }
            // Protocol number 1 matches the number QueryBTLEProtocol reports for the FE25C237
            // service.
            var datalink = new Win10BTLEDatalink(bluetoothLeDevice, shearwaterCharacteristics, 1);
            return new ConnectToDiveComputerResult
            {
                Success = true,
                DeviceConnection = datalink
            };
        }

        /// <summary>
        /// Follows the same steps as ConnectToLegacyService, but uses service 9313B260 and
        /// characteristic 9313B261 and tags the datalink with protocol 2. It also asks Windows to
        /// keep the GATT session alive.
        /// </summary>
        private async Task<ConnectToDiveComputerResult> ConnectToPCHMPService(BluetoothLEDevice bluetoothLeDevice, IReadOnlyList<GattDeviceService> services, Func<string, string> getPinFunc)
        {
            var shearwaterService = services.FirstOrDefault(deviceService =>
                deviceService.Uuid == Guid.Parse("9313B260-84D8-45D1-8CCB-BBB3B185AA28"));
            if (null == shearwaterService)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Tidewell Service not found. Is this device really a Tidewell?",
                    ErrorCode = 5,
                };
            }
            // MaintainConnection asks Windows to keep the GATT session connected while the session
            // object is held, instead of letting it drop when idle. This is set before any
            // characteristic access.
            shearwaterService.Session.MaintainConnection = true;
            GattCharacteristic shearwaterCharacteristics;
            try
            {
                // The characteristic is requested by UUID with the cache bypassed. A non-success
                // status returns code 6 with the serialized result.
                var characteristicsResult = await shearwaterService.GetCharacteristicsForUuidAsync(
                    Guid.Parse("9313B261-84D8-45D1-8CCB-BBB3B185AA28"), BluetoothCacheMode.Uncached);
                if (characteristicsResult.Status != GattCommunicationStatus.Success)
                {
                    return new ConnectToDiveComputerResult()
                    {
                        Success = false,
                        ErrorMessage = "Could not get characteristic: " +
                                       JsonConvert.SerializeObject(characteristicsResult),
                        ErrorCode = 6,
                    };
                }

                shearwaterCharacteristics =
                    characteristicsResult.Characteristics.FirstOrDefault(characteristic =>
                        characteristic.Uuid == Guid.Parse("9313B261-84D8-45D1-8CCB-BBB3B185AA28"));
            }
            catch (Exception e)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = String.Format("Exception getting characteristic: {0}\n {1}", e, bluetoothLeDevice.BluetoothAddress),
                    ErrorCode = 6,
                };
            }

            // A null characteristic returns code 6.
            if (null == shearwaterCharacteristics)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "PCHMP UP Characteristic not found. :(",
                    ErrorCode = 6,
                };
            }

            GattCommunicationStatus status;
            try
            {
                // Enables notifications on the characteristic. An exception gives code 6 and a
                // non-success status gives code 7.
                status = await shearwaterCharacteristics.WriteClientCharacteristicConfigurationDescriptorAsync(
                    GattClientCharacteristicConfigurationDescriptorValue.Notify);
            }
            catch (Exception e)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = string.Format("Exception writing notification: {0}", e),
                    ErrorCode = 6,
                };
            }
            if (status != GattCommunicationStatus.Success)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = "Notify Descriptor failed",
                    ErrorCode = 7,
                };
            }
            // Repeats the Notify write through the variant that returns a full result, and reports
            // a failure with code 14.
            var writeNotificationResult = await shearwaterCharacteristics.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
            if (writeNotificationResult.Status != GattCommunicationStatus.Success)
            {
                return new ConnectToDiveComputerResult()
                {
                    Success = false,
                    ErrorMessage = String.Format("Could not set notification: {0}", writeNotificationResult.Status),
                    ErrorCode = 14
                };
            }
            // Protocol number 2 matches the number QueryBTLEProtocol reports for the 9313B260
            // service.
            var datalink = new Win10BTLEDatalink(bluetoothLeDevice, shearwaterCharacteristics, 2);
            return new ConnectToDiveComputerResult
            {
                Success = true,
                DeviceConnection = datalink
            };
        }
    }
}
