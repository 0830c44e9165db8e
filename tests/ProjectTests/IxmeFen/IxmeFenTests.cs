/*
 * Runs the connector console program as a child process against the simulated dive computer, types
 * commands into it and waits for its numbered status lines. Transfers are checked against the
 * device memory image file that sits next to the program. Every test disposes its process with
 * using, which ends the session before files written by the program are compared.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ProjectTests.IxmeFen
{
    /// <summary>
    /// The connector as a user runs it, against the simulated dive computer behind the simulated
    /// radio (stubs/Windows' BluetoothDevices.csv).
    /// </summary>
    public class IxmeFenTests
    {
        /// <summary>
        /// Radio address of the simulated low-energy dive computer, passed after -d.
        /// </summary>
        private const string LE_ADDRESS = "E4A1B2C3D4F5";

        private static ConsoleProcess Connect(string folder, params string[] args)
        {
            // Starts the program in the given working folder, where files named in later commands
            // are read and written.
            var connector = new ConsoleProcess("002_IxmeFen", "IxmeFen", folder, args);
            // Blocks until the line reporting the connection arrives, so every test starts on a
            // live link.
            connector.WaitFor("106,Dive CAN connection to dive computer.");
            return connector;
        }

        private static byte[] Memory(int address, int length)
        {
            // The simulated device's memory image; the bytes from address up to address + length
            // are the expected result of an upload.
            var image = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(ConsoleProcess.ProgramPath("002_IxmeFen", "IxmeFen")), "DiveComputerImage.bin"));
            return image.Skip(address).Take(length).ToArray();
        }

        [Fact]
        public void ConnectsByAddressAndListsTheBusDevices()
        {
            // "-d" connects to this address directly instead of scanning.
            using (var connector = Connect(ConsoleProcess.TempFolder(), "-d", LE_ADDRESS))
            {
                Assert.Contains("120,Connected to [" + LE_ADDRESS + "]", connector.Lines);
                connector.Type("devicelist 80");
                // One 405 line per device found, then the 410 count line, then CommandComplete as
                // the end marker.
                Assert.StartsWith("405,1, ", connector.WaitFor("405,"));
                connector.WaitFor("410,1 device(s) found.");
                connector.WaitFor("CommandComplete");
            }
        }

        [Fact]
        public void ListingEndsWithoutALaterTimeout()
        {
            using (var connector = Connect(ConsoleProcess.TempFolder(), "-d", LE_ADDRESS))
            {
                connector.Type("devicelist 80");
                connector.WaitFor("CommandComplete");
                // Past the transport's 10 s limit between device-list replies.
                Thread.Sleep(11000);
                Assert.DoesNotContain(connector.Lines, line => line.StartsWith("[Error"));
                Assert.Single(connector.Lines, "CommandComplete");
            }
        }

        [Fact]
        public void ABondedClassicDeviceIsReachedOverItsSerialPort()
        {
            const string CLASSIC_ADDRESS = "5E6F1A2B3C4D";
            var folder = ConsoleProcess.TempFolder();
            var devices = Path.Combine(folder, "devices.csv");
            // One row for a bonded classic device. The environment variable below makes the
            // program read its device list from this file instead of the default one.
            File.WriteAllText(devices, CLASSIC_ADDRESS + ",Bonded Classic,classic,526084,0000,true\n");
            var environment = new Dictionary<string, string> { { "TORDEFEN_BLUETOOTH_DEVICES", devices } };
            using (var connector = new ConsoleProcess("002_IxmeFen", "IxmeFen", folder, environment, "-d", CLASSIC_ADDRESS))
            {
                connector.WaitFor("120,Connected to [" + CLASSIC_ADDRESS + "]");
                connector.Type("devicelist 80");
                connector.WaitFor("410,1 device(s) found.");
                connector.Type("rdbi 01 8010");
                connector.WaitFor("521,");
                // Address and length are typed in hex: 600 and 300 match the 0x600 and 0x300 slice
                // compared below.
                connector.Type("upload 01 600 300 dive.bin");
                connector.WaitFor("205,Download from dive computer complete.");
            }
            Assert.Equal(Memory(0x600, 0x300), File.ReadAllBytes(Path.Combine(folder, "dive.bin")));
        }

        [Fact]
        public void WithoutAnAddressScansForADiveComputer()
        {
            // Without -d the program scans and reports the dive computer it found.
            using (var connector = Connect(ConsoleProcess.TempFolder()))
            {
                Assert.Contains("115,Scan found dive computer.", connector.Lines);
            }
        }

        [Fact]
        public void UploadsManifestAndLogsIntoFiles()
        {
            var folder = ConsoleProcess.TempFolder();
            using (var connector = Connect(folder, "-d", LE_ADDRESS))
            {
                // A manifest of 1536 bytes from address 0, as the check after the session shows.
                connector.Type("manifest 80 0 manifest.bin");
                connector.WaitFor("205,Download from dive computer complete.");
                // The file name keeps its space: the rest of the line, "dive log.bin", is the
                // name.
                connector.Type("upload 80 600 300 dive log.bin");
                // nth: 2 waits for the second completion line, because the first one is already in
                // the output.
                connector.WaitFor("205,Download from dive computer complete.", nth: 2);
                // Only a non-empty file is checked for the compressed upload.
                connector.Type("uploadcompressed 80 600 300 10 compressed.bin");
                connector.WaitFor("205,Download from dive computer complete.", nth: 3);
            }
            Assert.Equal(Memory(0, 1536), File.ReadAllBytes(Path.Combine(folder, "manifest.bin")));
            Assert.Equal(Memory(0x600, 0x300), File.ReadAllBytes(Path.Combine(folder, "dive log.bin")));
            Assert.NotEmpty(File.ReadAllBytes(Path.Combine(folder, "compressed.bin")));
        }

        [Fact]
        public void DownloadsAFileIntoDeviceMemory()
        {
            var folder = ConsoleProcess.TempFolder();
            // 300 bytes of a wrapping i × 7 pattern, so a shifted or truncated read-back would not
            // match.
            var firmware = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(folder, "firmware.bin"), firmware);
            using (var connector = Connect(folder, "-d", LE_ADDRESS))
            {
                connector.Type("download 80 10000 firmware.bin");
                connector.WaitFor("310,Send to dive computer complete.");
                // 12C is hex for 300, so the read-back covers exactly the bytes written at 10000.
                connector.Type("upload 80 10000 12C back.bin");
                connector.WaitFor("205,Download from dive computer complete.");
            }
            Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(folder, "back.bin")));
        }

        [Fact]
        public void ReadsWritesAndSendsRawRequests()
        {
            using (var connector = Connect(ConsoleProcess.TempFolder(), "-d", LE_ADDRESS))
            {
                connector.Type("wdbi 80 8012 01 02");
                connector.WaitFor("511,WDBI returned successfully.");
                connector.Type("rdbi 80 8012");
                // Reading the identifier back returns the two bytes just written.
                connector.WaitFor("521,01-02");
                connector.Type("uds 80 22 80 12");
                // The positive reply echoes the request with service 0x22 + 0x40 = 0x62, as UDS
                // does, followed by the identifier and its data.
                connector.WaitFor("501,62-80-12-01-02");
                // An unsupported service comes back as a negative response.
                connector.Type("uds 80 99 01");
                connector.WaitFor("[Error #505] UDS message error.");
            }
        }

        [Fact]
        public void AMalformedCommandIsError55ThenComplete()
        {
            using (var connector = Connect(ConsoleProcess.TempFolder(), "-d", LE_ADDRESS))
            {
                // Two spaces make an empty address token.
                connector.Type("rdbi  80 8010");
                // The bad command still ends with CommandComplete, so the session stays usable.
                connector.WaitFor("[Error #55] Command format not recognized.");
                connector.WaitFor("CommandComplete");
                connector.Type("manifest 80");
                // A manifest command without its offset and file is also rejected as error 55.
                connector.WaitFor("[Error #55] Command format not recognized.", nth: 2);
            }
        }
    }
}
