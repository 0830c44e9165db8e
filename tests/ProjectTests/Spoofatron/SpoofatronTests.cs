/*
 * Runs the Spoofatron program as a child process and talks to it through standard input and
 * output. It replays a log named after the -d argument and records a new one when a capturemode
 * file is present in its folder. When no log exists, it exits with code 1.
 */
using System.IO;
using Xunit;

namespace ProjectTests.Spoofatron
{
    public class SpoofatronTests
    {
        [Fact]
        public void ReplayPrintsTheStartLinesThenAnswersCommandsFromTheLog()
        {
            var folder = ConsoleProcess.TempFolder();
            // Going by the waits below, the first line is printed at start-up with ¶ between
            // output lines. The second line pairs a command, before §, with the lines that answer
            // it.
            File.WriteAllLines(Path.Combine(folder, "dc42.txt"), new[]
            {
                "100,Connecting¶120,Connected to [dc42]",
                "devicelist 80§405,80,1,2¶410,1 device(s) found."
            });
            using (var spoof = new ConsoleProcess("003_Spoofatron", "Spoofatron", folder, "-d", "dc42"))
            {
                spoof.WaitFor("120,Connected to [dc42]");
                spoof.Type("devicelist 80");
                spoof.WaitFor("410,1 device(s) found.");
                // Characters outside the kept set are dropped before the look-up.
                spoof.Type("rdbi 80 8010!");
                spoof.WaitFor("[Error #55] Spoofatron doesn't know that command... [rdbi 80 8010]");
            }
        }

        [Fact]
        public void CaptureRecordsTheConnectorUntil9020ThenReplayAnswersFromTheLog()
        {
            var folder = ConsoleProcess.TempFolder();
            // An empty capturemode file is enough to start capture. The 9020 request ends it by
            // killing the connector.
            File.WriteAllText(Path.Combine(folder, "capturemode"), "");
            using (var spoof = new ConsoleProcess("003_Spoofatron", "Spoofatron", folder, "-d", "E4A1B2C3D4F5"))
            {
                spoof.WaitFor("106,Dive CAN connection to dive computer.");
                spoof.Type("rdbi 80 8011");
                spoof.WaitFor("CommandComplete");
                spoof.Type("rdbi 80 9020");
                spoof.WaitFor("Connector Killed.");
            }
            // With the file removed, the second run replays what the first recorded: 8011 is
            // answered, while 8010, never captured, is unknown.
            File.Delete(Path.Combine(folder, "capturemode"));
            using (var spoof = new ConsoleProcess("003_Spoofatron", "Spoofatron", folder, "-d", "E4A1B2C3D4F5"))
            {
                spoof.WaitFor("120,Connected to [E4A1B2C3D4F5]");
                spoof.Type("rdbi 80 8011");
                spoof.WaitFor("521,");
                spoof.Type("rdbi 80 8010");
                spoof.WaitFor("[Error #55] Spoofatron doesn't know that command... [rdbi 80 8010]");
            }
        }

        [Fact]
        public void ReplayWithoutALogSaysSoAndExitsWithOne()
        {
            using (var spoof = new ConsoleProcess("003_Spoofatron", "Spoofatron", ConsoleProcess.TempFolder()))
            {
                // With no -d argument and no log in the folder, the first output line is the error
                // and the exit code is 1.
                Assert.Equal(1, spoof.WaitForExit());
                Assert.Contains("[Error #55] No spooflog.txt file found.", spoof.Lines[0]);
            }
        }
    }
}
