/*
 * Pairs and unpairs Bluetooth Classic or Low Energy devices by hex address through the Windows
 * device-enumeration pairing API, reporting each outcome as a PairingResult. Both public methods
 * parse the address, pick the device type from connectionType (1 Classic, 2 LE) and return a
 * failed result with ErrorCode 1 on every error. Pairing goes through PairDevice, which attaches
 * the caller's PairingRequested handler and then requests encrypted, authenticated pairing.
 * Classic devices get a fixed PIN, while LE devices get their PIN from the supplied callback.
 * Unpairing is retried until the device reports it is unpaired or the attempts run out.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Connection;

namespace SELNOTOR.DeviceCommunication.Connection.Pairing.Windows10
{
    public static class Windows10DevicePairing
    {
        /// <summary>
        ///  Pairs a device with specified address (BT Classic) or (BTLE) the 
        ///  address is obtained through a device scan. Address will be in the 
        ///  form of a 12 digit string, hex characteres.
        /// </summary>
        public static async Task<PairingResult> PairDeviceAsync(string addressString,
                                                    int connectionType,
                                                    Func<string, string> getBTLEPinFunc)
        {
            // getbtlepin: is method the user needs to provide to get the pin to pair BTLEs.

            ulong address;

            // The address is read as plain hex digits with no prefix, so "001A2B3C4D5E" becomes
            // 0x1A2B3C4D5E; empty or non-hex text fails here before any Bluetooth lookup.
            if (!UInt64.TryParse(addressString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out address))
            {
                return new PairingResult()
                {
                    Success = false,
                    ErrorMessage = "Could not parse address [" + addressString + "]",
                    ErrorCode = 1
                };
            }

            switch (connectionType)
            {
                case 1: // Bluetooth Classic
                    {
                        var device = await BluetoothDevice.FromBluetoothAddressAsync(address);

                        if (device == null)
                        {
                            return new PairingResult()
                            {
                                Success = false,
                                ErrorCode = 1,
                                ErrorMessage = "Could not find device [" + addressString + "]"
                            };
                        }

                        // Classic pairing offers only the ProvidePin kind, so the handler below
                        // always answers with a PIN.
                        var result = await PairDevice(device.DeviceInformation, DevicePairingKinds.ProvidePin,
                        (pairing, eventArgs) =>
                        {
                            // Every Classic request is answered with the same four-zero PIN; the
                            // user is never asked.
                            eventArgs.Accept("0000");
                        });

                        // A device that was already paired counts as success too, so calling this
                        // twice is harmless; a null result means PairDevice caught an exception.
                        if (result != null && (result.Status == DevicePairingResultStatus.Paired ||
                            result.Status == DevicePairingResultStatus.AlreadyPaired))
                        {
                            return new PairingResult()
                            {
                                Success = true
                            };
                        }
                        else
                        {
                            // When result is null the status part of the message is empty, giving
                            // "settings()".
                            return new PairingResult()
                            {
                                Success = false,
                                ErrorCode = 1,
                                ErrorMessage = String.Format("Could not pair the device. Try pairing from settings({0})", result?.Status.ToString())
                            };
                        }
                    }
                case 2: // Bluetooth Low Energy
                    {
                        var device = await BluetoothLEDevice.FromBluetoothAddressAsync(address);

                        if (device == null)
                        {
                            return new PairingResult()
                            {
                                Success = false,
                                ErrorCode = 1,
                                ErrorMessage = "Could not find device [" + addressString + "]"
                            };
                        }

                        // LE pairing accepts both PIN confirmation and PIN entry; the handler
                        // still switches on the kind Windows actually requests.
                        var result = await PairDevice(device.DeviceInformation, DevicePairingKinds.ConfirmPinMatch | DevicePairingKinds.ProvidePin,
                            async (pairing, eventArgs) =>
                            {
                                // The handler is an async lambda, and each branch either accepts
                                // the request or only logs it.
                                switch (eventArgs.PairingKind)
                                {
                                    case DevicePairingKinds.DisplayPin:
                                        {
                                            Console.WriteLine("Display pin... not supported");
                                            // Accepts without any PIN being shown to the user.
                                            eventArgs.Accept();
                                        }
                                        break;
                                    case DevicePairingKinds.ConfirmPinMatch:
                                        {
                                            Console.WriteLine("Confirm Pin Match.");
                                            // The PIN is only printed to the console; it is
                                            // accepted without checking that it matches the
                                            // device.
                                            Console.WriteLine(eventArgs.Pin);
                                            eventArgs.Accept();
                                        }
                                        break;
                                    case DevicePairingKinds.ProvidePin:
                                        {
                                            Console.WriteLine("Provide Pin.");

                                            // The callback gets the address as uppercase hex
                                            // without leading zeros, e.g. 0x001A2B3C4D5E gives
                                            // "1A2B3C4D5E", which can differ from the caller's
                                            // addressString.
                                            string pin = getBTLEPinFunc(address.ToString("X"));
                                            eventArgs.Accept(pin);
                                        }
                                        break;
                                    case DevicePairingKinds.ConfirmOnly:
                                        {
                                            Console.WriteLine("Confirm Only.");

                                            eventArgs.Accept();
                                        }
                                        break;
                                    default:
                                        {
                                            // No Accept call is made here, so the request is left
                                            // unanswered.
                                            Console.WriteLine(String.Format("Unknown pairing kind: {0}. Pairing cannot continue.", eventArgs.PairingKind));
                                        }
                                        break;
                                }
                            }
                        );

                        // Same success rule as the Classic branch, but this failure message leaves
                        // out the pairing status.
                        if (result != null && (result.Status == DevicePairingResultStatus.Paired ||
                            result.Status == DevicePairingResultStatus.AlreadyPaired))
                        {
                            return new PairingResult()
                            {
                                Success = true
                            };
                        }
                        else
                        {
                            return new PairingResult()
                            {
                                Success = false,
                                ErrorCode = 1,
                                ErrorMessage = String.Format("Could not pair the device. Try pairing from settings.")
                            };
                        }
                    }
                default:
                    {
                        return new PairingResult()
                        {
                            Success = false,
                            ErrorCode = 1,
                            ErrorMessage = "Unknown connection type. Cannot pair."
                        };
                    }
            }
        }


        /// <summary>
        /// Looks up the device in the same way as PairDeviceAsync, returns success early if it is
        /// not paired, and otherwise calls UnpairAsync until the status is Unpaired.
        /// </summary>
        public static async Task<PairingResult> UnpairAsync(string addressString, int connectionType)
        {
            ulong address;
            DeviceInformation deviceInfo;

            if (!UInt64.TryParse(addressString, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out address))
            {
                return new PairingResult()
                {
                    Success = false,
                    ErrorMessage = "Could not parse address [" + addressString + "]",
                    ErrorCode = 1
                };
            }

            switch (connectionType)
            {
                case 1: // Bluetooth Classic
                    {
                        var device = await BluetoothDevice.FromBluetoothAddressAsync(address);
                        // A device that cannot be found leaves deviceInfo null, which is handled
                        // after the switch for both connection types.
                        deviceInfo = device?.DeviceInformation;
                    }
                    break;
                case 2: // Bluetooth Low Energy
                    {
                        var device = await BluetoothLEDevice.FromBluetoothAddressAsync(address);
                        deviceInfo = device?.DeviceInformation;
                    }
                    break;
                default:
                    return new PairingResult()
                    {
                        Success = false,
                        ErrorCode = 1,
                        ErrorMessage = "Unsupported connection type. Cannot pair."
                    };
            }

            // This one check covers a missing device for both Classic and LE.
            if (deviceInfo == null)
            {
                return new PairingResult()
                {
                    Success = false,
                    ErrorCode = 1,
                    ErrorMessage = "Could not find device [" + addressString + "]"
                };
            }

            // Unpairing a device that is not paired is treated as success, so repeated calls are
            // idempotent.
            if (!deviceInfo.Pairing.IsPaired)
            {
                return new PairingResult()
                {
                    Success = true
                };
            }

            // Allows up to 5 retries after the first attempt, so at most 6 UnpairAsync calls with
            // 2-second pauses, about 10 seconds of waiting in total.
            uint retries = 0;
            DeviceUnpairingResult result = null;

            result = await deviceInfo.Pairing.UnpairAsync();

            // The loop stops as soon as one attempt reports Unpaired; any other status is retried
            // until the limit is reached.
            while (result.Status != DeviceUnpairingResultStatus.Unpaired && retries < 5)
            {
                retries++;
                await Task.Delay(2000);
                result = await deviceInfo.Pairing.UnpairAsync();
            }

            // Only the last attempt's status decides the outcome, and that status goes into the
            // error message on failure.
            if (result.Status == DeviceUnpairingResultStatus.Unpaired)
            {
                return new PairingResult()
                {
                    Success = true
                };
            }

            return new PairingResult()
            {
                Success = false,
                ErrorCode = 1,
                ErrorMessage = String.Format("Could not unpair:{0}", result.Status)
            };
        }

        /// <summary>
        /// Used by PairDeviceAsync for both device types; returns the Windows pairing result, or
        /// null if pairing throws.
        /// </summary>
        private static async Task<DevicePairingResult> PairDevice(DeviceInformation device, DevicePairingKinds acceptedpairingKinds, Windows.Foundation.TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> onPairRequestHandler)
        {
            var customPairing = device.Pairing.Custom;

            // The handler must be attached before PairAsync starts, because PairingRequested is
            // raised while that call is running.
            customPairing.PairingRequested += onPairRequestHandler;

            try
            {
                // Requests pairing with encryption and authentication, limited to the pairing
                // kinds the caller lists.
                var pairingResult = await device.Pairing.Custom.PairAsync(acceptedpairingKinds, DevicePairingProtectionLevel.EncryptionAndAuthentication);

                return pairingResult;
            } catch (Exception exc)
            {
                // Any exception becomes a null result, which callers report as a failure to pair.
                return null;
            }
        }
    }
}
