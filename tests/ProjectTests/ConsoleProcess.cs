/*
 * Starts a built console program with all three standard streams redirected, gathers every output
 * and error line into one shared list, and lets a test type input and block until a given line
 * appears. The output handlers append to the list under its lock and pulse it, which wakes
 * WaitFor; Lines hands out copies, so callers never see the list change under them. Dispose kills
 * the whole process tree if the program is still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ProjectTests
{
    /// <summary>
    /// Runs one of the console programs from its build folder, types lines into it and reads what
    /// it prints, as a user at the terminal would.
    /// </summary>
    public sealed class ConsoleProcess : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// Holds stdout and stderr lines in arrival order; every access locks it, and it is also
        /// the monitor that WaitFor waits on.
        /// </summary>
        private readonly List<string> _lines = new List<string>();

        public ConsoleProcess(string project, string program, string workingDirectory, params string[] args)
            : this(project, program, workingDirectory, new Dictionary<string, string>(), args)
        {
        }

        /// <summary>Also sets variables for this process only (others may change the test's own).</summary>
        public ConsoleProcess(string project, string program, string workingDirectory, IDictionary<string, string> environment, params string[] args)
        {
            // UseShellExecute must be false for .NET to allow the streams to be redirected.
            var info = new ProcessStartInfo(ProgramPath(project, program))
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // ArgumentList passes each argument as it is, so values with spaces need no quoting.
            foreach (var arg in args) info.ArgumentList.Add(arg);
            // The settings other tests set for the app meanwhile are not this program's.
            foreach (var key in info.Environment.Keys.Where(key => key.StartsWith("TORDEFEN_")).ToList()) info.Environment.Remove(key);
            // Applied after the TORDEFEN_ removal, so a caller's own TORDEFEN_ values still reach
            // the program.
            foreach (var variable in environment) info.Environment[variable.Key] = variable.Value;
            _process = new Process { StartInfo = info };
            // A null Data marks the end of the stream and is skipped; PulseAll wakes any WaitFor
            // blocked on the list.
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add(e.Data); Monitor.PulseAll(_lines); } };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add("[stderr] " + e.Data); Monitor.PulseAll(_lines); } };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>The path of a program built beside this test assembly's configuration.</summary>
        public static string ProgramPath(string project, string program)
        {
            var testBin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var configuration = testBin.Parent.Name;
            // From <root>/tests/ProjectTests/bin/Debug/<framework>, five parents up is <root>, so
            // the result is for example <root>/stubs/Cloud/bin/Debug/<framework>/TordefenCloud.
            var root = testBin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, project, "bin", configuration, testBin.Name, program);
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tordefen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public List<string> Lines { get { lock (_lines) return new List<string>(_lines); } }

        public void Type(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        /// <summary>Waits until the nth printed line containing the text; returns that line.</summary>
        public string WaitFor(string text, int timeoutMs = 20000, int nth = 1)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (_lines)
            {
                // seen survives each wait, so lines already checked are not counted again; nth
                // drops on every match, so nth 2 returns the second matching line.
                var seen = 0;
                while (true)
                {
                    for (; seen < _lines.Count; seen++)
                        if (_lines[seen].Contains(text) && --nth == 0) return _lines[seen];
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException("No line with '" + text + "' in:\n" + string.Join("\n", _lines));
                    // Wait releases the lock so the output handlers can add lines, and it returns
                    // on a pulse or when the time left runs out.
                    Monitor.Wait(_lines, left);
                }
            }
        }

        public int WaitForExit(int timeoutMs = 20000)
        {
            if (!_process.WaitForExit(timeoutMs)) throw new TimeoutException("still running:\n" + string.Join("\n", Lines));
            // The untimed wait also lets the asynchronous output reads finish, so Lines then holds
            // the program's last lines.
            _process.WaitForExit();
            return _process.ExitCode;
        }

        public void Dispose()
        {
            // Kill(true) also ends the program's child processes.
            if (!_process.HasExited) _process.Kill(true);
            _process.Dispose();
        }
    }
}
