using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.DataLink;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.DeviceCommunication.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELRELOR_CONSOLE_SCHEMA.Commands;

namespace Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10
{
    /// <summary>
    /// Runs the TELRELOR console in JSON mode (`TELRELOR_Console -j`) and talks to it one JSON
    /// object a line. Each command gets the next receipt number; replies are kept by receipt until
    /// ExpectResponse collects them. The console's named events are raised as this class's events,
    /// on the main thread when an EventProcessor runs.
    /// </summary>
    public class TELRELORDaemon
    {
        /// <summary>
        /// The environment variable that names the console program; unset, the console is looked
        /// for beside the app.
        /// </summary>
        public const string CONSOLE_PATH_SETTING = "TORDEFEN_TELRELOR_CONSOLE";

        public const string CONSOLE_PROGRAM_NAME = "TELRELOR_Console";

        private readonly object _lock = new object();
        private readonly object _writeLock = new object();
        private readonly Dictionary<int, TaskCompletionSource<JToken>> _pendingReplies = new Dictionary<int, TaskCompletionSource<JToken>>();
        private Process _process;
        private int _lastReceiptNumber;

        public event EventHandler<DiscoveredDevice> DeviceDiscovered;
        public event EventHandler<DiscoveredDevice> DeviceRemoved;
        public event EventHandler<DiscoveredDevice> DeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        /// <summary>
        /// The id of a connected device that has a frame waiting.
        /// </summary>
        public event EventHandler<string> FrameReady;

        /// <summary>
        /// The id of a connected device that went away.
        /// </summary>
        public event EventHandler<string> DeviceDisconnected;

        /// <summary>
        /// The id of a device whose pairing waits for a PIN.
        /// </summary>
        public event EventHandler<string> PinRequested;

        /// <summary>
        /// The console program: the setting's path, else TELRELOR_Console beside the app.
        /// </summary>
        public static string ConsolePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(CONSOLE_PATH_SETTING);
                if (!string.IsNullOrEmpty(path)) return path;
                var name = CONSOLE_PROGRAM_NAME + (Environment.OSVersion.Platform == PlatformID.Win32NT ? ".exe" : "");
                return Path.Combine(AppContext.BaseDirectory, name);
            }
        }

        public bool IsRunning
        {
            get
            {
                lock (_lock) return _process != null && !_process.HasExited;
            }
        }

        /// <summary>
        /// Starts the console unless it runs already.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_process != null && !_process.HasExited) return;

                var info = new ProcessStartInfo(ConsolePath, "-j")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(ConsolePath))
                };
                _process = new Process { StartInfo = info };
                _process.OutputDataReceived += (sender, args) =>
                {
                    if (args.Data != null) OnLine(args.Data);
                };
                _process.ErrorDataReceived += (sender, args) =>
                {
                    if (!string.IsNullOrEmpty(args.Data)) LogManager.Trace("TELRELOR console: " + args.Data, LogManager.LOGLEVEL.ERROR);
                };
                _process.Start();
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                LogManager.Trace("Started the TELRELOR console: " + ConsolePath);
            }
        }

        /// <summary>
        /// Asks the console to quit and ends it if it has not within a second.
        /// </summary>
        public void Stop()
        {
            Process process;
            lock (_lock)
            {
                process = _process;
                _process = null;
            }
            if (process == null) return;
            try
            {
                if (!process.HasExited)
                {
                    lock (_writeLock)
                    {
                        process.StandardInput.WriteLine(JsonConvert.SerializeObject(new Command { CommandName = "quit" }));
                        process.StandardInput.Flush();
                    }
                    if (!process.WaitForExit(1000)) process.Kill();
                }
            }
            catch (Exception e)
            {
                LogManager.Trace("Stopping the TELRELOR console: " + e.Message, LogManager.LOGLEVEL.ERROR);
            }
            process.Dispose();
        }

        /// <summary>
        /// Stamps the command with the next receipt number, writes it to the console (started
        /// first if needed) and returns the receipt that its reply will carry.
        /// When the console cannot be started or written to, the reply is a failure that says why.
        /// </summary>
        public int SendCommand(Command command)
        {
            var reply = new TaskCompletionSource<JToken>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_lock)
            {
                command.ReceiptNumber = ++_lastReceiptNumber;
                _pendingReplies[command.ReceiptNumber] = reply;
            }
            try
            {
                Start();
                Process process;
                lock (_lock) process = _process;
                // Writes have their own lock, so a write held up by a full pipe never keeps the
                // reader from handing out replies.
                lock (_writeLock)
                {
                    process.StandardInput.WriteLine(JsonConvert.SerializeObject(command));
                    process.StandardInput.Flush();
                }
            }
            catch (Exception e)
            {
                LogManager.Trace("TELRELOR console " + ConsolePath + ": " + e.Message, LogManager.LOGLEVEL.ERROR);
                reply.TrySetResult(JObject.FromObject(new
                {
                    Success = false,
                    ErrorCode = ErrorConstants.DEVICE_UNREACHABLE,
                    ErrorMessage = "The TELRELOR console (" + ConsolePath + ") could not be run: " + e.Message
                }));
            }
            return command.ReceiptNumber;
        }

        /// <summary>
        /// Waits up to timeoutMs for the reply to the receipt and reads its payload as T. Without a
        /// reply in time the result fails with CANNOT_READ_TIMEOUT_EXCEEDED.
        /// </summary>
        public async Task<T> ExpectResponse<T>(int timeoutMs, int receipt) where T : IResponseDTO, new()
        {
            TaskCompletionSource<JToken> reply;
            lock (_lock)
            {
                if (!_pendingReplies.TryGetValue(receipt, out reply))
                {
                    return new T { Success = false, ErrorCode = ErrorConstants.UNKNOWN_STATUS, ErrorMessage = "No command was sent with receipt " + receipt };
                }
            }

            var finished = await Task.WhenAny(reply.Task, Task.Delay(timeoutMs));
            lock (_lock)
            {
                _pendingReplies.Remove(receipt);
            }
            if (finished != reply.Task)
            {
                return new T
                {
                    Success = false,
                    ErrorCode = ErrorConstants.CANNOT_READ_TIMEOUT_EXCEEDED,
                    ErrorMessage = "The TELRELOR console did not answer within " + timeoutMs + " ms"
                };
            }
            return reply.Task.Result.ToObject<T>();
        }

        /// <summary>
        /// One line from the console: a reply (ReceiptNumber and Payload), a named event, or an
        /// error without a receipt, which is only logged.
        /// </summary>
        private void OnLine(string line)
        {
            JObject message;
            try
            {
                message = JObject.Parse(line);
            }
            catch (JsonException)
            {
                LogManager.Trace("TELRELOR console: " + line);
                return;
            }

            var eventName = (string)message["EventName"];
            if (eventName != null)
            {
                OnNamedEvent(eventName, message["Payload"]);
                return;
            }

            var receipt = message["ReceiptNumber"];
            if (receipt != null && receipt.Type == JTokenType.Integer)
            {
                TaskCompletionSource<JToken> reply;
                lock (_lock)
                {
                    _pendingReplies.TryGetValue((int)receipt, out reply);
                }
                reply?.TrySetResult(message["Payload"]);
                return;
            }

            LogManager.Trace("TELRELOR console error: " + line, LogManager.LOGLEVEL.ERROR);
        }

        private void OnNamedEvent(string eventName, JToken payload)
        {
            switch (eventName)
            {
                case "devicediscovered":
                    Raise(() => DeviceDiscovered?.Invoke(this, payload.ToObject<DiscoveredDevice>()));
                    break;
                case "deviceremoved":
                    Raise(() => DeviceRemoved?.Invoke(this, payload.ToObject<DiscoveredDevice>()));
                    break;
                case "deviceupdated":
                    Raise(() => DeviceUpdated?.Invoke(this, payload.ToObject<DiscoveredDevice>()));
                    break;
                case "scanfinished":
                    Raise(() => ScanFinished?.Invoke(this, new ScanFinishedEventArgs()));
                    break;
                case "frameready":
                    // Frame readers wait on other threads, so this one is not held for the frame loop.
                    FrameReady?.Invoke(this, (string)payload);
                    break;
                case "devicedisconnected":
                    Raise(() => DeviceDisconnected?.Invoke(this, (string)payload));
                    break;
                case "pinrequest":
                    Raise(() => PinRequested?.Invoke(this, (string)payload));
                    break;
                default:
                    LogManager.Trace("TELRELOR console event not handled: " + eventName);
                    break;
            }
        }

        /// <summary>
        /// Hands the event to the main thread when an EventProcessor runs, else raises it here.
        /// </summary>
        public static void Raise(Action raise)
        {
            if (EventProcessor.instance != null)
            {
                EventProcessor.instance.QueueEvent(raise);
            }
            else
            {
                raise();
            }
        }
    }
}
