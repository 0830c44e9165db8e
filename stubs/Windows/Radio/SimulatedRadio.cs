// Stand-in for the machine's Bluetooth radio: the devices in range, read from a data file
// (BluetoothDevices.csv beside the program, or the file TORDEFEN_BLUETOOTH_DEVICES names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Windows.Radio
{
    internal static class SimulatedRadio
    {
        public const string DEVICES_FILE_SETTING = "TORDEFEN_BLUETOOTH_DEVICES";

        /// <summary>
        /// Milliseconds a scan listens before it reports each device and before it completes.
        /// </summary>
        public const int SCAN_INTERVAL_MS = 300;

        private static readonly Lazy<List<SimulatedDevice>> _devices = new Lazy<List<SimulatedDevice>>(Load);

        public static IReadOnlyList<SimulatedDevice> Devices => _devices.Value;

        public static SimulatedDevice FindByAddress(ulong address)
        {
            return Devices.FirstOrDefault(device => device.Address == address);
        }

        public static SimulatedDevice FindById(string id)
        {
            return Devices.FirstOrDefault(device => device.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// One device a line: address (hex), name, "le" or "classic", class of device, PIN, bonded.
        /// Blank lines and lines starting with # are skipped.
        /// </summary>
        private static List<SimulatedDevice> Load()
        {
            var path = Environment.GetEnvironmentVariable(DEVICES_FILE_SETTING);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "BluetoothDevices.csv");
            return File.ReadAllLines(path)
                       .Where(line => line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                       .Select(line => line.Split(',').Select(field => field.Trim()).ToArray())
                       .Select(fields => new SimulatedDevice
                       {
                           Address = ulong.Parse(fields[0], NumberStyles.HexNumber),
                           Name = fields[1],
                           IsLowEnergy = fields[2].Equals("le", StringComparison.OrdinalIgnoreCase),
                           ClassOfDevice = uint.Parse(fields[3]),
                           Pin = fields[4],
                           Bonded = bool.Parse(fields[5]),
                       })
                       .ToList();
        }
    }
}
