/*
 * Answers questions about a dive computer from its hardware type code and software version string:
 * it gives a display model name and runs a set of yes/no feature checks. Each method is a plain
 * lookup over exact, case-sensitive code strings, and each method keeps its own copy of the code
 * lists, so adding a hardware code means editing every switch that should know about it. Of the
 * feature checks, only RequiresKeepAlive goes through ModelName, switching on the name it returns.
 * Two checks cut characters out of SoftwareVersion, so they need it to be at least three
 * characters long.
 */
using UnityEngine;
using IxmeFen;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

namespace Assets.Scripts.ManifestParser.Utility
{
    public static class DiveCANDeviceVOExtensions
    {
        public static string ModelName(this DiveCANDeviceVO device)
        {
            // The null-conditional also covers a null device, so both a null device and an empty
            // code give the generic fallback name without throwing.
            if (string.IsNullOrEmpty(device?.HardwareType))
            {
                return "Shearwater Device";
            }
            return ModelName(device!.HardwareType!);
        }

        /// <summary>
        /// Matches are exact and case-sensitive, so "0c-0c" misses the "0C-0C" case and falls to
        /// the fallback name. A null string also reaches the default branch.
        /// </summary>
        public static string ModelName(this string hardwareType)
        {
#pragma warning disable IDE0072
            switch (hardwareType)
            {
                case "00-00":
                    return "Pursuit";
                case "01-01":
                case "02-02":
                case "xx-xx":
                    return "Predator";
                case "09-09":
                case "0B-0B":
                case "04-04":
                    return "Petrel";
                case "08-08":
                case "08-A5":
                case "08-A0":
                case "78-28":
                case "78-A2":
                case "7B-2C":
                case "05-05":
                    return "Petrel 2";
                case "06-06":
                case "0A-0A":
                    return "NERD";
                case "07-07":
                case "0C-0C":
                case "0C-0D":
                    return "Perdix";
                case "BB-0C":
                case "BB-0D":
                case "0D-0D":
                case "0C-21":
                case "0C-22":
                case "72-2C":
                case "7C-21":
                case "7C-2D":
                case "7C-22":
                    return "Perdix AI";
                case "0E-0D":
                case "0E-0E":
                case "0E-21":
                case "0E-A0":
                case "0E-22":
                case "0E-A2":
                case "7E-2E":
                case "7E-21":
                case "7E-2A":
                case "7E-2D":
                case "7E-22":
                case "7E-A2":
                    return "NERD 2";
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return "Teric";
                case "15-12":
                    return "Peregrine";
                // Any unrecognised code, including empty, gets the same generic name that the
                // device overload uses.
                default:
                    return "Shearwater Device";
            }
#pragma warning restore IDE0072
        }

        public static bool IsAutoUpdateTimeSupported(this DiveCANDeviceVO device)
        {
            // SoftwareVersion.Substring(1, 2) takes the second and third characters, so "V31"
            // yields "31". A version shorter than three characters makes Substring throw, and
            // non-digit characters make the parse fail, which returns false.
            int firmwareVersion = 0;
            if (string.IsNullOrEmpty(device.HardwareType))
            {
                return false;
            }
            else if (!int.TryParse(device.SoftwareVersion.Substring(1, 2), out firmwareVersion))
            {
                return false;
            }

#pragma warning disable IDE0072
            switch (device.HardwareType)
            {
                case "00-00":
                    return false;
                case "01-01":
                case "02-02":
                case "xx-xx":
                    return false;
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return false;
                case "06-06":
                case "0A-0A":
                    // A code of "06-06" with version "V05" parses to 5, and 5 > 4 gives true.
                    return firmwareVersion > 4; //NERD
                case "15-12": // Peregrine
                    return true;
                default:
                    // Unknown codes also land here, so version "V30" gives true and "V29" gives
                    // false.
                    return firmwareVersion > 29;
            }
#pragma warning restore IDE0072
        }

        /// <summary>
        /// Returns true for exactly the seven codes starting 0F, 10 or 1F, and false for everything
        /// else, including empty and unknown codes.
        /// </summary>
        public static bool IsUpdateUTCSupported(this DiveCANDeviceVO device)
        {
            if (string.IsNullOrEmpty(device.HardwareType))
            {
                return false;
            }

#pragma warning disable IDE0072
            switch (device.HardwareType)
            {
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return true;
            }
#pragma warning restore IDE0072

            return false;
        }

        /// <summary>
        /// There is no empty check here. A null HardwareType matches no case and reaches the
        /// default branch, so null, empty and unknown codes all return true.
        /// </summary>
        public static bool IsUpdateStartupImageSupported(this DiveCANDeviceVO device)
        {
#pragma warning disable IDE0072
            // The false list covers every code that ModelName places in its first five groups and
            // in its 0F/10/1F group.
            switch (device.HardwareType)
            {
                case "00-00":
                case "01-01":
                case "02-02":
                case "xx-xx":
                case "04-04":
                case "0B-0B":
                case "09-09":
                case "05-05":
                case "08-08":
                case "08-A5":
                case "08-A0":
                case "78-28":
                case "78-A2":
                case "7B-2C":
                case "06-06":
                case "0A-0A":
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return false;
                default:
                    return true;
            }
#pragma warning restore IDE0072
        }

        /// <summary>
        /// Returns false only for the seven 0F/10/1F codes, so null, empty and unknown codes return
        /// true.
        /// </summary>
        public static bool IsUpdateStartupTextSupported(this DiveCANDeviceVO device)
        {
#pragma warning disable IDE0072
            switch (device.HardwareType)
            {
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return false;
            }
#pragma warning restore IDE0072

            return true;
        }

        /// <summary>
        /// Returns true for exactly the codes that ModelName places in its 0D/0C/7C/BB, 0E/7E and
        /// 0F/10/1F groups. Any other code returns false.
        /// </summary>
        public static bool IsAiEnableSupported(this DiveCANDeviceVO device)
        {
#pragma warning disable IDE0072
            switch (device.HardwareType)
            {
                case "0D-0D":
                case "0C-21":
                case "0C-22":
                case "72-2C":
                case "7C-21":
                case "7C-2D":
                case "7C-22":
                case "BB-0C":
                case "BB-0D":
                case "0E-0D":
                case "0E-0E":
                case "0E-21":
                case "0E-A0":
                case "0E-22":
                case "0E-A2":
                case "7E-2E":
                case "7E-21":
                case "7E-2A":
                case "7E-2D":
                case "7E-22":
                case "7E-A2":
                case "0F-0F":
                case "10-10":
                case "0F-10":
                case "1F-0F":
                case "1F-0A":
                case "1F-10":
                case "1F-1A":
                    return true;
            }
#pragma warning restore IDE0072

            return false;
        }

        public static bool IsTankPressureSupported(this DiveCANDeviceVO device)
        {
            if (string.IsNullOrEmpty(device.HardwareType))
            {
                return false;
            }

#pragma warning disable IDE0072 
            // The codes 78-28, 78-A2 and 7B-2C share a ModelName group with 05-05 but are not
            // listed here, so they fall through and return true.
            switch (device.HardwareType)
            {
                case "00-00":
                case "01-01":
                case "02-02":
                case "xx-xx":
                case "04-04":
                case "0B-0B":
                case "09-09":
                case "05-05":
                case "08-08":
                case "08-A5":
                case "08-A0":
                case "06-06":
                case "0A-0A":
                case "15-12":
                    return false;
            }
#pragma warning restore IDE0072

            // Unknown codes are treated as supporting tank pressure.
            return true;
        }

        public static bool IsSelectiveDiveLogSupported(this DiveCANDeviceVO device)
        {
            int firmwareVersion = 0;
            if (string.IsNullOrEmpty(device.HardwareType))
            {
                return false;
            }

            // Substring runs before the switch, so a version shorter than three characters throws
            // even for codes that would return false.
            var softwareVersion = device.SoftwareVersion.Substring(1, 2);

            Debug.Log("(isSelective?) Firmware [" + firmwareVersion + "][" + softwareVersion + "] - Hardware: " + device.HardwareType);

#pragma warning disable IDE0072
            switch (device.HardwareType)
            {
                case "00-00":
                    return false;
                case "01-01":
                case "02-02":
                case "xx-xx":
                    return false;
                case "04-04":
                case "0B-0B":
                case "09-09":
                    return true;
            }
#pragma warning restore IDE0072

            // Only the 00-00, 01-01, 02-02 and xx-xx codes reach false, so the 04-04 group returns
            // the same value as this fallthrough.
            return true;
        }

        /// <summary>
        /// Returns true if the device needs the keep alive command to keep the connection alive.
        /// </summary>
        public static bool RequiresKeepAlive(this DiveComputer device)
        {
            // \d+ takes the first run of digits anywhere in the string, so "V95.2" yields "95". A
            // string with no digits yields an empty match, which fails to parse.
            var regex = new Regex("\\d+");
            var softwareVersion = regex.Match(device.SoftwareVersion).Value;
            // The digits are parsed as hexadecimal, so "95" becomes 0x95 = 149 and "113" becomes
            // 275.
            var validSoftwareVersion = int.TryParse(softwareVersion, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var firmwareVersion);
            LogManager.Trace("DiveCANDeviceVOExtensions.RequiresKeepAlive: Software Version of device [" + device.SoftwareVersion + "] versionString[" + softwareVersion + "]");
            // The cases compare against the exact name strings that ModelName returns, so renaming
            // a name there silently routes that model to the default branch.
            switch (ModelName(device.HardwareType))
            {
                // Older versions need keep alive
                case "Petrel":
                case "NERD":
                    // A failed parse counts as old firmware and asks for keep alive. For example,
                    // "V99" gives 0x99 = 153, which is not below 113, so the result is false.
                    return !validSoftwareVersion || (firmwareVersion < 113);

                case "Petrel 2":
                case "Perdix":
                    // For example, "V64" parses to 0x64 = 100, which is below 101, so the result
                    // is true.
                    return !validSoftwareVersion || (firmwareVersion < 101);

                // Newest Devices do not need keep alive
                case "Pursuit":
                case "Predator":
                case "Perdix AI":
                case "NERD 2":
                case "Teric":
                case "Peregrine":
                // Unknown codes map to the generic name and land here too, so they never get keep
                // alive.
                default:
                    return false;
            }
        }
    }
}
