/*
 * Runs the TELRELOR console daemon as a child process against the simulated radio, pointing it at
 * a devices file written for this class. Tests type human commands, or JSON lines carrying
 * CommandName and ReceiptNumber when started with -j, then wait for the replies and events it
 * prints. They cover scanning, bonded-device lists, pairing with a PIN, connecting over low energy
 * and classic links, request and reply frames, JSON receipts and errors, and help output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ProjectTests.TELRELOR
{
    /// <summary>
    /// The console daemon as its users run it, typed at in human mode and fed JSON lines with -j,
    /// on the simulated radio with the devices of this test's own file.
    /// </summary>
    public class TelrelorConsoleTests
    {
        /// <summary>
        /// Addresses of the unbonded LE and classic devices listed in the devices file.
        /// </summary>
        private const string LE = "E4A1B2C3D4F5";
        private const string CLASSIC = "1A2B3C4D5E6F";
        /// <summary>
        /// A request frame and the reply the simulated dive computer sends back, as hex. JSON mode
        /// carries the same bytes in base64.
        /// </summary>
        private const string RDBI_FIRMWARE_VERSION = "c0ff80040000228011c0";
        private const string FIRMWARE_VERSION_REPLY = "80FF070000628011563932C0";

        public TelrelorConsoleTests()
        {
            // Columns follow the header line. The classic device has a dive computer's class of
            // device, while the headset's class differs and it is bonded, as is the second LE
            // device. Pairing checks the PINs given here.
            var devices = Path.Combine(ConsoleProcess.TempFolder(), "devices.csv");
            File.WriteAllLines(devices, new[]
            {
                "# address, name, le or classic, class of device, PIN, bonded",
                LE + ",Test LE,le,0,123456,false",
                "C0FFEE123456,Test Bonded LE,le,0,654321,true",
                CLASSIC + ",Test Classic,classic,526084,0000,false",
                "0A0B0C0D0E0F,Test Headset,classic,2360324,0000,true",
            });
            _environment = new Dictionary<string, string> { { "TORDEFEN_BLUETOOTH_DEVICES", devices } };
        }

        /// <summary>Only this class's consoles see its devices file (other tests' programs run meanwhile).</summary>
        private readonly Dictionary<string, string> _environment;

        /// <summary>
        /// Each console gets its own temp folder and this class's environment, which adds the
        /// devices file path.
        /// </summary>
        private ConsoleProcess Start(params string[] args)
        {
            return new ConsoleProcess("004_TELRELORConsole", "TELRELOR_Console", ConsoleProcess.TempFolder(), _environment, args);
        }

        [Fact]
        public void DiscoveryListsScanTypesScansAndBondedDevices()
        {
            using (var console = Start())
            {
                console.Type("scantypes");
                console.WaitFor("3:Dual");
                // Scan type 3 is the dual type that scantypes lists, so all four devices in the
                // file are reported before scanfinished.
                console.Type("scan 3");
                var finishedLine = console.WaitFor("\"EventName\":\"scanfinished\"");
                var finished = console.Lines.IndexOf(finishedLine);
                Assert.Equal(4, console.Lines.Take(finished).Count(line => line.StartsWith("{\"Id\":")));
                // Classic devices report ConnectionType 1.
                Assert.Contains(console.Lines, line => line.Contains("\"Id\":\"" + CLASSIC + "\",\"Name\":\"Test Classic\",\"Bonded\":false,\"Connected\":false,\"ConnectionType\":1"));
                // A scan stops itself once its enumeration completes.
                console.Type("stopscan");
                console.WaitFor("Could not stop scan:");
                console.Type("bondeddevices");
                // bondeddevices prints JSON with a space after each colon, unlike the compact scan
                // lines, and lists only devices marked bonded.
                console.WaitFor("\"Id\": \"C0FFEE123456\"");
                Assert.DoesNotContain(console.Lines, line => line.Contains("\"Id\": \"" + LE + "\""));
            }
        }

        [Fact]
        public void PairingChecksThePinThenUnpairs()
        {
            using (var console = Start())
            {
                // A pin typed ahead of time is used without a prompt.
                console.Type("pin 111111");
                // Connection type 2 is low energy. The early PIN 111111 is used on the first
                // attempt and fails against 123456 in the file. The second attempt has no PIN
                // waiting and asks for one.
                console.Type("pair " + LE + " 2");
                console.WaitFor("Could not pair:");
                console.Type("pair " + LE + " 2");
                console.WaitFor("Use the pin command to complete pairing for device " + LE + ".");
                console.Type("pin 123456");
                console.WaitFor("Paired:{\"Success\":true");
                console.Type("unpair " + LE + " 2");
                console.WaitFor("Unpaired:{\"Success\":true");
            }
        }

        [Fact]
        public void ConnectsLowEnergyAndClassicListsAndDisconnects()
        {
            using (var console = Start())
            {
                console.Type("protocols " + LE + " 2");
                // The LE device offers protocols 2 and 1, and connecting it with type 2 uses
                // protocol 2.
                console.WaitFor("{\"ConnectionProtocols\":[2,1],\"Success\":true");
                console.Type("connect " + LE + " 2");
                console.WaitFor("Connected:{\"DeviceId\":\"" + LE + "\",\"ConnectionType\":2,\"ConnectionProtocol\":2,\"Success\":true");
                // The classic link pairs by itself with 0000, then opens the serial port.
                console.Type("connect " + CLASSIC + " 1");
                console.WaitFor("Connected:{\"DeviceId\":\"" + CLASSIC + "\",\"ConnectionType\":1,\"ConnectionProtocol\":1,\"Success\":true");
                console.Type("devices");
                // Connected devices are listed in the order they were connected.
                console.WaitFor("[{\"ConnectionType\":2,\"DeviceId\":\"" + LE + "\"},{\"ConnectionType\":1,\"DeviceId\":\"" + CLASSIC + "\"}]");
                console.Type("disconnect " + LE);
                console.WaitFor("Disconnected:" + LE);
                console.Type("frames " + LE);
                // After disconnecting, the device is no longer known to frame commands.
                console.WaitFor("Device [" + LE + "] is not in the list of connected devices.");
                // Only the dive computer's class of device is taken as a classic dive computer.
                console.Type("connect 0A0B0C0D0E0F 1");
                console.WaitFor("Could not connect:{\"Success\":false,\"ErrorCode\":3");
            }
        }

        [Theory]
        [InlineData(LE, 2)]
        [InlineData(CLASSIC, 1)]
        public void AFrameSentIsAnsweredByTheDiveComputer(string device, int connectionType)
        {
            using (var console = Start())
            {
                // Each link type gets the same request and the same reply within a 2000 ms
                // timeout. After that, the expected frames count differs by link type. A further
                // read with a 200 ms timeout fails with error code 10 and null data.
                console.Type("connect " + device + " " + connectionType);
                console.WaitFor("Connected:");
                console.Type("sendframe " + device + " " + RDBI_FIRMWARE_VERSION);
                console.WaitFor("Sent:{\"Success\":true");
                console.Type("readframe " + device + " 2000");
                console.WaitFor("read:" + FIRMWARE_VERSION_REPLY);
                console.Type("frames " + device);
                console.WaitFor("Frames ready to read: " + (connectionType == 1 ? 1 : 0));
                console.Type("readframe " + device + " 200");
                console.WaitFor("Could not read:{\"Data\":null,\"Success\":false,\"ErrorCode\":10");
            }
        }

        [Fact]
        public void TwoClassicFramesArrivingInOneReadAreReadOneByOne()
        {
            using (var console = Start())
            {
                console.Type("connect " + CLASSIC + " 1");
                console.WaitFor("Connected:");
                // Both requests go out in one write, so both replies come back in one read.
                console.Type("sendframe " + CLASSIC + " " + RDBI_FIRMWARE_VERSION + RDBI_FIRMWARE_VERSION);
                console.Type("readframe " + CLASSIC + " 2000");
                console.Type("readframe " + CLASSIC + " 2000");
                // nth: 2 waits for the second copy of the reply, so each of the two reads must
                // return one whole frame.
                console.WaitFor("read:" + FIRMWARE_VERSION_REPLY, nth: 2);
            }
        }

        [Fact]
        public void JsonModeAnswersWithReceiptsAndNamedEvents()
        {
            using (var console = Start("-j"))
            {
                // ConnectionType 2 makes this an LE-only scan, so the classic device never
                // appears.
                console.Type("{\"CommandName\":\"scan\",\"ReceiptNumber\":1,\"ConnectionType\":2}");
                console.WaitFor("{\"ReceiptNumber\":1,\"Payload\":{\"InitiatedScanType\":2,\"Success\":true");
                console.WaitFor("{\"EventName\":\"devicediscovered\",\"Payload\":{\"Id\":\"" + LE + "\"");
                console.WaitFor("{\"EventName\":\"scanfinished\"");
                Assert.DoesNotContain(console.Lines, line => line.Contains(CLASSIC));
                console.Type("{\"CommandName\":\"pair\",\"ReceiptNumber\":2,\"DeviceID\":\"" + LE + "\",\"ConnectionType\":2}");
                // Pairing over JSON raises a pinrequest event. The pin command carries no receipt,
                // and the reply under receipt 2 arrives only once the pin is given.
                console.WaitFor("{\"EventName\":\"pinrequest\",\"Payload\":\"" + LE + "\"}");
                console.Type("{\"CommandName\":\"pin\",\"Pin\":\"123456\"}");
                console.WaitFor("{\"ReceiptNumber\":2,\"Payload\":{\"Success\":true");
                console.Type("{\"CommandName\":\"connect\",\"ReceiptNumber\":3,\"DeviceID\":\"" + LE + "\",\"ConnectionType\":2}");
                console.WaitFor("{\"ReceiptNumber\":3,\"Payload\":{\"DeviceId\":\"" + LE + "\",\"ConnectionType\":2");
                // Frames are sent as base64 of the same bytes that human mode takes as hex.
                var frame = Convert.ToBase64String(Convert.FromHexString(RDBI_FIRMWARE_VERSION));
                console.Type("{\"CommandName\":\"sendframe\",\"ReceiptNumber\":4,\"DeviceID\":\"" + LE + "\",\"Data\":\"" + frame + "\"}");
                // A sent frame is announced by a frameready event for the device before it is
                // read.
                console.WaitFor("{\"EventName\":\"frameready\",\"Payload\":\"" + LE + "\"}");
                console.Type("{\"CommandName\":\"readframe\",\"ReceiptNumber\":5,\"DeviceID\":\"" + LE + "\",\"Timeout\":1000}");
                var reply = Convert.ToBase64String(Convert.FromHexString(FIRMWARE_VERSION_REPLY));
                console.WaitFor("{\"ReceiptNumber\":5,\"Payload\":{\"Data\":\"" + reply + "\",\"Success\":true");
                console.Type("{\"CommandName\":\"disconnect\",\"ReceiptNumber\":6,\"DeviceID\":\"" + LE + "\"}");
                console.WaitFor("{\"EventName\":\"devicedisconnected\",\"Payload\":\"" + LE + "\"}");
                console.Type("{\"CommandName\":\"quit\"}");
                Assert.Equal(0, console.WaitForExit());
            }
        }

        [Fact]
        public void JsonModeRejectsMalformedAndUnknownCommands()
        {
            using (var console = Start("-j"))
            {
                console.Type("{\"CommandName\":");
                // Malformed lines get error code 1 and echo the received text, escaped, after the
                // message. An empty line echoes nothing.
                console.WaitFor("{\"ErrorCode\":1,\"ErrorMessage\":\"Malformed Command. Check Syntax: {\\\"CommandName\\\":\"}");
                console.Type("");
                console.WaitFor("{\"ErrorCode\":1,\"ErrorMessage\":\"Malformed Command. Check Syntax: \"}");
                console.Type("{\"CommandName\":\"scan\",\"ReceiptNumber\":1,\"ConnectionType\":\"many\"}");
                // A value of the wrong type counts as malformed too.
                console.WaitFor("Malformed Command. Check Syntax: {\\\"CommandName\\\":\\\"scan\\\"");
                // Names are case-sensitive, and "version" is not offered in JSON mode.
                console.Type("{\"CommandName\":\"Scan\"}");
                console.WaitFor("{\"ErrorCode\":2,\"ErrorMessage\":\"Unknown command: Scan\"}");
                console.Type("{\"CommandName\":\"version\",\"ReceiptNumber\":2}");
                console.WaitFor("{\"ErrorCode\":2,\"ErrorMessage\":\"Unknown command: version\"}");
                // A running scan is stopped on request, which finishes it.
                console.Type("{\"CommandName\":\"scan\",\"ReceiptNumber\":3,\"ConnectionType\":1}");
                console.Type("{\"CommandName\":\"stopscan\",\"ReceiptNumber\":4}");
                // Receipt 4 answers the stop request, and scanfinished follows it.
                console.WaitFor("{\"ReceiptNumber\":4,\"Payload\":{\"Success\":true");
                console.WaitFor("{\"EventName\":\"scanfinished\"");
            }
        }

        [Fact]
        public void HelpVersionAndArgumentHelp()
        {
            using (var console = Start())
            {
                // The banner appears at start-up, before any input.
                console.WaitFor("Tordefen Device Console (API 2). Type help for more information.");
                console.Type("help");
                console.WaitFor("Available Commands: (type help commandName for more info)");
                console.Type("help readframe");
                console.WaitFor("readframe deviceID timeout_ms");
                console.Type("version");
                console.WaitFor("API Version 2");
                console.Type("quit");
                Assert.Equal(0, console.WaitForExit());
            }
            // -h prints the usage line first and exits with 0 without any input.
            using (var console = Start("-h"))
            {
                Assert.Equal(0, console.WaitForExit());
                Assert.Equal("TELRELOR_Console [-h|--help] [-j|--json]", console.Lines[0]);
            }
        }
    }
}
