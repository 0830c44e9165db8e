/*
 * Runs a console front end for finding, pairing, connecting to and exchanging raw frames with
 * Bluetooth devices through the Windows 10 discoverer, connector and pairing classes. Main uses
 * the command-line flags to pick one of two modes. In human mode it reads space-separated commands
 * and prints text. In JSON mode it reads one JSON command per line and answers with
 * receipt-numbered responses, while discovery and connection changes go out as named events. Both
 * modes share the static discoverer, the connector, the dictionary of open connections keyed by
 * device id, and a pending-pin field. Pairing relies on a pin callback that polls that field until
 * a later "pin" command fills it, so input must keep being read while a pairing waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Connection;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery;
using TELRELOR_CONSOLE_SCHEMA.NamedEvent;
using SELNOTOR.DeviceCommunication.Connection.Pairing.Windows10;
using SELNOTOR.DeviceCommunication.Connection.Windows10;
using SELNOTOR.DeviceCommunication.Discovery.Windows10;
using Command = TELRELOR_CONSOLE_SCHEMA.Commands.Command;
using CommandError = TELRELOR_CONSOLE_SCHEMA.Commands.CommandError;
using ConnectCommand = TELRELOR_CONSOLE_SCHEMA.Commands.ConnectCommand;
using DisconnectCommand = TELRELOR_CONSOLE_SCHEMA.Commands.DisconnectCommand;
using GetFramesAvailableCommand = TELRELOR_CONSOLE_SCHEMA.Commands.GetFramesAvailableCommand;
using GetProtocolsCommand = TELRELOR_CONSOLE_SCHEMA.Commands.GetProtocolsCommand;
using PairCommand = TELRELOR_CONSOLE_SCHEMA.Commands.PairCommand;
using PinCommand = TELRELOR_CONSOLE_SCHEMA.Commands.PinCommand;
using ReadFrameCommand = TELRELOR_CONSOLE_SCHEMA.Commands.ReadFrameCommand;
using ScanCommand = TELRELOR_CONSOLE_SCHEMA.Commands.ScanCommand;
using SendFrameCommand = TELRELOR_CONSOLE_SCHEMA.Commands.SendFrameCommand;
using UnPairCommand = TELRELOR_CONSOLE_SCHEMA.Commands.UnPairCommand;

namespace TELRELOR_Console
{
	internal class Program
	{
		/// <summary>
		/// Reported by the "version" command in both modes and printed in the human-mode greeting.
		/// </summary>
		private const           int                                                                         API_VERSION = 2;
		/// <summary>
		/// Created once and shared by both modes. Main attaches the event handlers that report scan
		/// results before either input loop starts.
		/// </summary>
		private static readonly Windows10DeviceDiscoverer                                                   _discoverer           = new Windows10DeviceDiscoverer();
		/// <summary>
		/// Assigned in Main with the pin callback that matches the chosen mode, so it is null until
		/// Main has parsed the arguments.
		/// </summary>
		private static          Windows10DeviceConnector                                                    _connector;
		/// <summary>
		/// Set only by the -j/--json flag. DiscovererOnOnDeviceDiscovered reads it because that
		/// handler serves both modes.
		/// </summary>
		private static          bool                                                                        JsonInterfaceEnabled;
		/// <summary>
		/// Handoff slot between a "pin" command and the pin callbacks. Null means no pin is
		/// waiting. A callback takes the value and clears it, so each pin is used at most once.
		/// </summary>
		private static          string                                                                      _userProvidedPin;
		/// <summary>
		/// Open connections keyed by the device id given to connect. An entry is added on a
		/// successful connect and removed by the OnDeviceDisconnected handler, not by the
		/// disconnect command itself. The devices, disconnect, sendframe, readframe and frames
		/// commands only act on ids found here.
		/// </summary>
		private static readonly Dictionary<string, TELRELOR.DeviceCommunication.DataLink.IDiveComputerDataLink> _connectedComputers = new Dictionary<string, TELRELOR.DeviceCommunication.DataLink.IDiveComputerDataLink>();
		/// <summary>
		/// Upper bound for the pin callbacks' polling. At one check per 100 ms, 60 seconds is
		/// roughly 600 checks before they give up and return null.
		/// </summary>
		private static          int                                                                         PAIRING_TIMEOUT_SECONDS = 60;

		private static void Main(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// Flags are lowercased first, so "--JSON" and "-J" are accepted too. Any argument
				// that is not a known flag prints the argument help and exits without starting a
				// loop.
				switch (args[i].ToLowerInvariant())
				{
					case "--help":
					case "-h":
						PrintArgsHelp();
						return;

					case "--json":
					case "-j":
						JsonInterfaceEnabled = true;
						// Continues to the next argument, so a repeated -j is harmless.
						continue;

					default:
						PrintArgsHelp();
						return;
				}
			}

			if (JsonInterfaceEnabled)
			{
				// In JSON mode the connector asks for pins through a "pinrequest" event. All four
				// discoverer events are forwarded as named JSON events.
				_connector = new Windows10DeviceConnector(GetPinFromJsonFunc);
				_discoverer.OnDeviceDiscovered += DiscovererOnOnDeviceDiscovered;
				_discoverer.OnDeviceRemoved    += DiscovererOnOnDeviceRemoved;
				_discoverer.OnDeviceUpdated    += DiscovererOnOnDeviceUpdated;
				_discoverer.OnScanFinished     += DiscovererOnOnScanFinished;
				JsonInterfaceLoop();
			}
			else
			{
				// Human mode wires only the discovered and scan-finished events; device updates
				// and removals are not printed.
				_connector = new Windows10DeviceConnector(GetPinFromHumanFunc);
				PrintHumanPreamble();
				_discoverer.OnDeviceDiscovered += DiscovererOnOnDeviceDiscovered;
				_discoverer.OnScanFinished     += DiscovererOnOnScanFinished;
				HumanInterfaceLoop();
			}
		}

		private static void HumanInterfaceLoop()
		{
			Console.InputEncoding = System.Text.Encoding.UTF8;
			string input = string.Empty;
			// Ends after a line equal to "quit", in any letter case, has been handed to
			// ExecuteCommand, which treats it as a no-op.
			while (string.Equals(input, "quit", StringComparison.OrdinalIgnoreCase) == false)
			{
				input = Console.ReadLine();
				// ExecuteCommand is async void, so this call returns at its first unfinished
				// await. The loop can then read the next line, such as a "pin" command, while a
				// scan, connect or pairing is still running.
				ExecuteCommand(input);
			}
		}

		/// <summary>
		/// Reads one JSON command per line. A line that fails to parse or names an unknown command
		/// yields null and the loop keeps going. Only a parsed command named "quit", or the end of the
		/// input, ends it.
		/// </summary>
		private static void JsonInterfaceLoop()
		{
			Console.InputEncoding = System.Text.Encoding.UTF8;
			Command command;
			do
			{
				string  input   = Console.ReadLine();
				// End of input (ReadLine returning null) ends the loop directly, without a quit
				// command.
				if (input == null) break;
				command = ParseJsonCommand(input);
				if (command != null)
				{
					// Also async void, so a long-running command does not block reading the next
					// line. That is how a "pin" command can reach a pairing that is waiting for
					// one.
					ExecuteJsonCommand(command);
				}
			} while (command == null || string.Equals(command.CommandName, "quit", StringComparison.OrdinalIgnoreCase) == false);
		}

		/// <summary>
		/// Parses in two passes. First the line is read as the base Command to learn CommandName.
		/// Then, for commands with arguments, the same text is deserialized again as the matching
		/// subtype. Commands without arguments are returned as the base object. The name match is
		/// exact and case-sensitive, so only lowercase names get through. Both failure paths print
		/// a CommandError and return null.
		/// </summary>
		private static Command ParseJsonCommand(string input)
		{
			Command command;
			try
			{
				command = JsonConvert.DeserializeObject<Command>(input);
				// DeserializeObject returns null for input such as "null" or empty text. Throwing
				// here sends that case to the same malformed-command error (code 1) as a syntax
				// error.
				if (command == null)
				{
					throw new JsonSerializationException("Empty command");
				}
			}
			catch(Exception e)
			{
				var error = new CommandError
				{
					ErrorCode    = 1,
					ErrorMessage = "Malformed Command. Check Syntax: " + input
				};
				Console.WriteLine(JsonConvert.SerializeObject(error));
				return null;
			}

			// The subtype chosen here is what ExecuteJsonCommand later relies on when it casts
			// with "as" for the same name.
			switch (command.CommandName)
			{
				case "scantypes":
				case "devices":
				case "stopscan":
				case "quit":
				case "bondeddevices":
					return command;
				case "scan":
					command = ParseCommandWithArgs<ScanCommand>(input);
					return command;

				case "connect":
					command = ParseCommandWithArgs<ConnectCommand>(input);
					return command;

				case "sendframe":
					command = ParseCommandWithArgs<SendFrameCommand>(input);
					return command;

				case "readframe":
					command = ParseCommandWithArgs<ReadFrameCommand>(input);
					return command;

				case "disconnect":
					command = ParseCommandWithArgs<DisconnectCommand>(input);
					return command;

				case "pair":
					command = ParseCommandWithArgs<PairCommand>(input);
					return command;

				case "unpair":
					command = ParseCommandWithArgs<UnPairCommand>(input);
					return command;

				case "frames":
					command = ParseCommandWithArgs<GetFramesAvailableCommand>(input);
					return command;

				case "pin":
					command = ParseCommandWithArgs<PinCommand>(input);
					return command;
				case "protocols":
					command = ParseCommandWithArgs<GetProtocolsCommand>(input);
					return command;
				default:
				{
					// Error code 2 marks a well-formed command with an unrecognised name, as
					// distinct from code 1 for text that could not be parsed.
					var error = new CommandError
					{
						ErrorCode    = 2,
						ErrorMessage = "Unknown command: " + command.CommandName
					};
					Console.WriteLine(JsonConvert.SerializeObject(error));
					return null;
				}
			}
		}

		/// <summary>
		/// Re-reads the full input line as the command subtype T so its argument properties are
		/// filled. On a deserialization exception it prints the malformed-command error (code 1)
		/// and returns null, which the JSON loop skips.
		/// </summary>
		private static Command ParseCommandWithArgs<T>(string input) where T : Command
		{
			Command command;
			try
			{
				command = JsonConvert.DeserializeObject<T>(input);
			}
			catch (Exception)
			{
				var error = new CommandError
				{
					ErrorCode    = 1,
					ErrorMessage = "Malformed Command. Check Syntax: " + input
				};
				Console.WriteLine(JsonConvert.SerializeObject(error));
				return null;
			}

			return command;
		}

		/// <summary>
		/// Discovery events are written as NamedEventWithPayload objects carrying an EventName
		/// instead of a receipt number. That lets a JSON client tell unsolicited events apart from
		/// command responses.
		/// </summary>
		private static void DiscovererOnOnScanFinished(object sender, TELRELOR.DeviceCommunication.Discovery.ScanFinishedEventArgs e)
		{
			var eventToEmit = new NamedEventWithPayload<TELRELOR.DeviceCommunication.Discovery.ScanFinishedEventArgs>();
			eventToEmit.EventName = "scanfinished";
			eventToEmit.Payload   = e;
			Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
		}

		private static void DiscovererOnOnDeviceUpdated(object sender, DiscoveredDevice e)
		{
			var eventToEmit = new NamedEventWithPayload<DiscoveredDevice>();
			eventToEmit.EventName = "deviceupdated";
			eventToEmit.Payload   = e;
			Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
		}

		private static void DiscovererOnOnDeviceRemoved(object sender, DiscoveredDevice e)
		{
			var eventToEmit = new NamedEventWithPayload<DiscoveredDevice>();
			eventToEmit.EventName = "deviceremoved";
			eventToEmit.Payload   = e;
			Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
		}

		private static void DiscovererOnOnDeviceDiscovered(object sender, DiscoveredDevice e)
		{
			if (JsonInterfaceEnabled)
			{
				var eventToEmit = new NamedEventWithPayload<DiscoveredDevice>();
				eventToEmit.EventName = "devicediscovered";
				eventToEmit.Payload   = e;
				Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
			}
			else
			{
				// Human mode prints the bare serialized device with no event envelope.
				Console.WriteLine(JsonConvert.SerializeObject(e));
			}
		}

		private static async void ExecuteCommand(string input)
		{
			// Splits on single spaces, so "connect  abc 1" with two spaces gives an empty first
			// argument. args holds everything after the command word, for example "sendframe dev1
			// 34f354" gives command "sendframe" and args ["dev1", "34f354"].
			string   command = input.Split(' ').FirstOrDefault();
			string[] args    = input.Split(' ').Skip(1).ToArray();

			switch (command.ToLowerInvariant())
			{
				case "version":
					Console.WriteLine($"API Version {API_VERSION}");
					break;

				case "scantypes":
					// Each scan type is shown as its number and a readable name, e.g. "1:<name>",
					// one per line.
					var scanTypes = (await _discoverer.GetAvailableScanTypesAsync()).AvailableScanTypes.Select(i => $"{i}:{ScanType.Stringify(i)}");
					Console.WriteLine(string.Join("\n", scanTypes));
					break;

				case "devices":
					// Builds a snapshot of the open connections, listing only the id and
					// connection type of each.
					var devices = _connectedComputers.Select(pair => new ConnectedComputer() {ConnectionType = pair.Value.ConnectionType, DeviceId = pair.Key}).ToArray();
					Console.WriteLine(JsonConvert.SerializeObject(devices));
					break;
				case "bondeddevices":
					var bondedDevicesResult = await _discoverer.GetBondedDevicesAsync();
					Console.WriteLine(JsonConvert.SerializeObject(bondedDevicesResult, Formatting.Indented));
					break;

				case "scan":
					// The scan type must be an integer, since it is passed straight to the
					// discoverer. Discovered devices are printed later by the discoverer event
					// handlers wired in Main.
					if (args.Length < 1 || int.TryParse(args[0], out int scanType ) == false)
					{
						PrintHelp(command);
						break;
					}
					var initiateScanResult = await _discoverer.ScanForDevicesAsync(scanType);
					if (initiateScanResult.Success == false)
					{
						Console.WriteLine("Could not start scan:" + JsonConvert.SerializeObject(initiateScanResult));
					}

					break;

				case "stopscan":
					var stopScanResult = await _discoverer.StopScanForDevicesAsync();
					if (stopScanResult.Success == false)
					{
						Console.WriteLine("Could not stop scan:" + JsonConvert.SerializeObject(stopScanResult));
					}

					break;

				case "protocols":
					// Argument order is deviceID then connectionType, so the type is parsed from
					// args[1].
					if (args.Length < 2 || int.TryParse(args[1], out int connectionType) == false)
					{
						PrintHelp(command);
						break;
					}

					if (connectionType != 1 && connectionType != 2)
					{
						Console.WriteLine("Invalid connection type:" + JsonConvert.SerializeObject(connectionType));
						Console.WriteLine($"Valid connection types are : {1} (Classic) or {2} (BTLE).");
					}
					// The device id and type are passed on to the connector as given.
					Console.WriteLine(JsonConvert.SerializeObject(await _connector.GetAvailableConnectionProtocols(args[0], connectionType)));
					break;

				case "connect":
					if (args.Length < 2 || int.TryParse(args[1], out int connectType) == false)
					{
						PrintHelp(command);
						break;
					}

					// An id already in the dictionary is reported as connected using the stored
					// connection's type and protocol, with no new connection attempt.
					if (_connectedComputers.ContainsKey(args[0]))
					{
						var result = new ConnectionResult()
									 {
										 Success            = true,
										 DeviceId           = args[0],
										 ConnectionType     = _connectedComputers[args[0]].ConnectionType,
										 ConnectionProtocol = _connectedComputers[args[0]].ConnectionProtocol,
									 };
						Console.WriteLine("Already Connected:" + JsonConvert.SerializeObject(result));
						break;
					}
					var connectResult = await _connector.ConnectToDeviceAsync(args[0], connectType);
					if (connectResult.Success)
					{
						// The handlers are attached after storing the connection. On disconnect
						// the entry is removed using the id the event reports.
						_connectedComputers[args[0]]                    =  connectResult.DeviceConnection;
						_connectedComputers[args[0]].OnDeviceDisconnected += (sender, deviceId) =>
																			 {
																				 Console.WriteLine("Disconnected:" + deviceId);
																				 _connectedComputers.Remove(deviceId);
																			 };
						_connectedComputers[args[0]].OnFrameReady += (sender, eventArgs) =>
						{
						};
						var result = new ConnectionResult()
						{
							Success             = connectResult.Success,
							ErrorMessage        = connectResult.ErrorMessage,
							ErrorCode           = connectResult.ErrorCode,
							DeviceId            = args[0],
							ConnectionType      = connectResult.DeviceConnection.ConnectionType,
							ConnectionProtocol  = connectResult.DeviceConnection.ConnectionProtocol
						};
						Console.WriteLine("Connected:" + JsonConvert.SerializeObject(result));
						break;
					}

					Console.WriteLine("Could not connect:" + JsonConvert.SerializeObject(connectResult));
					break;

				case "pair":
					if (args.Length < 2 || int.TryParse(args[1], out int connectType2) == false)
					{
						PrintHelp(command);
						break;
					}

					// Pairing can call GetPinFromHumanFunc, which waits up to the pairing timeout
					// for the user to type a "pin" command.
					var pairResult = await Windows10DevicePairing.PairDeviceAsync(args[0], connectType2, GetPinFromHumanFunc);
					if (pairResult.Success == false)
					{
						Console.WriteLine("Could not pair:" + JsonConvert.SerializeObject(pairResult));
						break;
					}

					Console.WriteLine("Paired:" + JsonConvert.SerializeObject(pairResult));
					break;

				case "pin":
					if (args.Length < 1)
					{
						PrintHelp(command);
						break;
					}

					// Fills the shared slot that a waiting pin callback polls. The outcome of the
					// pairing is printed later by the "pair" command itself.
					_userProvidedPin = args[0];
					Console.WriteLine("Checking Pin. Please wait.");
					break;

				case "unpair":
					if (args.Length < 2 || int.TryParse(args[1], out int connectType3) == false)
					{
						PrintHelp(command);
						break;
					}

					var unpairResult = await Windows10DevicePairing.UnpairAsync(args[0], connectType3);
					if (unpairResult.Success == false)
					{
						Console.WriteLine("Could not unpair:" + JsonConvert.SerializeObject(unpairResult));
						break;
					}

					Console.WriteLine("Unpaired:" + JsonConvert.SerializeObject(unpairResult));
					break;

				case "disconnect":
					if (args.Length < 1)
					{
						PrintHelp(command);
						break;
					}

					if (_connectedComputers.ContainsKey(args[0]) == false)
					{
						Console.WriteLine("Could not disconnect: device [" + args[0] + "] is not in the list of connected devices.");
						break;
					}

					// Success here only means the request was sent ("Disconnect sent"). The
					// dictionary entry is removed when the connection raises OnDeviceDisconnected.
					var disconnectResult = await _connectedComputers[args[0]].Disconnect();
					if (disconnectResult.Success == false)
					{
						Console.WriteLine("Could not disconnect:" + JsonConvert.SerializeObject(disconnectResult));
						break;
					}

					Console.WriteLine("Disconnect sent:" + JsonConvert.SerializeObject(disconnectResult));
					break;

				case "sendframe":
					if (args.Length < 2)
					{
						PrintHelp(command);
						break;
					}

					if (_connectedComputers.ContainsKey(args[0]) == false)
					{
						Console.WriteLine("Could not send: device [" + args[0] + "] is not in the list of connected devices.");
						break;
					}

					//Simple format test
					if (args[1].Length % 2 != 0)
					{
						Console.WriteLine("Frame data is invalid. Data must be hex digit pairs e.g., 34f354");
						break;
					}

					byte[] bytes;
					try
					{
						bytes = StringToByteArray(args[1]);
					}
					catch (FormatException)
					{
						Console.WriteLine("Frame data is invalid. Data must be hex digit pairs e.g., 34f354");
						break;
					}
					var    sendResult = await _connectedComputers[args[0]].SendAsync(bytes);
					if (sendResult.Success == false)
					{
						Console.WriteLine("Could not send:" + JsonConvert.SerializeObject(sendResult));
						break;
					}

					Console.WriteLine("Sent:" + JsonConvert.SerializeObject(sendResult));
					break;

				case "readframe":
					// The timeout is an integer number of milliseconds, per the help text, and is
					// passed to readFrameAsync.
					if (args.Length < 2 || int.TryParse(args[1], out int timeout) == false)
					{
						PrintHelp(command);
						break;
					}

					if (_connectedComputers.ContainsKey(args[0]) == false)
					{
						Console.WriteLine("Could not read: device [" + args[0] + "] is not in the list of connected devices.");
						break;
					}

					var readResult = await _connectedComputers[args[0]].readFrameAsync(timeout);
					if (readResult.Success == false)
					{
						Console.WriteLine("Could not read:" + JsonConvert.SerializeObject(readResult));
						break;
					}

					// Prints the received bytes as uppercase hex pairs with no separator, e.g.
					// bytes 0x0A, 0xFF print as "read:0AFF".
					Console.WriteLine("read:" + string.Join("", readResult.Data.Select(b => b.ToString("X2"))));
					break;

				case "frames":
					if (args.Length < 1)
					{
						PrintHelp(command);
						break;
					}

					if (_connectedComputers.ContainsKey(args[0]) == false)
					{
						Console.WriteLine("Device [" + args[0] + "] is not in the list of connected devices.");
						break;
					}
					// FramesReady counts frames received from the device that have not yet been
					// read.
					Console.WriteLine($"Frames ready to read: {_connectedComputers[args[0]].FramesReady}");
					break;

				case "help":
					// With no argument the empty name falls through PrintHelp to the generic
					// command list.
					PrintHelp(args.Length == 0 ? string.Empty : args[0]);
					break;

				case "quit":
				case "exit":
				{
					break;
				}
				default:
					Console.WriteLine("Command not recognized.");
					PrintHelp(command);
					break;
			}
		}

		/// <summary>
		/// Called by the connector or pairing code when a pin is needed. It prompts only if no pin
		/// is already waiting, then polls _userProvidedPin every 100 ms for up to
		/// PAIRING_TIMEOUT_SECONDS. A pin typed beforehand is picked up at the first check, after
		/// 100 ms. The pin is cleared as it is returned, so each one is used once. On timeout it
		/// prints a message and returns null.
		/// </summary>
		private static string GetPinFromHumanFunc(string bluetoothId)
		{
			if (_userProvidedPin == null)
				Console.WriteLine("Use the pin command to complete pairing for device " + bluetoothId + ".");
			DateTime startTime = DateTime.Now;
			while (DateTime.Now - startTime < TimeSpan.FromSeconds(PAIRING_TIMEOUT_SECONDS))
			{
				// Blocks the calling thread for each 100 ms step instead of awaiting, because the
				// method is synchronous and must return the pin string directly.
				System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(100)).Wait();
				if (_userProvidedPin != null)
				{
					string providedPin = _userProvidedPin;
					_userProvidedPin = null;
					return providedPin;
				}
			}
			Console.WriteLine("Timeout providing pin. Please try pairing again.");
			return null;
		}

		/// <summary>
		/// Runs a parsed command and writes every normal result through EmitJsonResponse, tagged
		/// with the command's receipt number. Argument-bearing commands are cast with "as" to the
		/// subtype that ParseJsonCommand chose for the same lowercase name. For the four
		/// connection-bound commands an unknown device id is answered with a bare error object that
		/// has no receipt wrapper.
		/// </summary>
		private static async void ExecuteJsonCommand(Command command)
		{
			switch (command.CommandName.ToLowerInvariant())
			{
				case "version":
					// Answers with the bare API_VERSION number as the payload.
					EmitJsonResponse(command.ReceiptNumber, API_VERSION);
					break;

				case "scantypes":
					var scanTypes = await _discoverer.GetAvailableScanTypesAsync();
					EmitJsonResponse(command.ReceiptNumber, scanTypes);
					break;

				case "devices":
					var devices = _connectedComputers.Select(pair => new ConnectedComputer() { ConnectionType = pair.Value.ConnectionType, DeviceId = pair.Key }).ToArray();
					EmitJsonResponse(command.ReceiptNumber, devices);
					break;
				case "bondeddevices":
					var bondedDevicesResult = new TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery.GetBondedDevicesResult();
					bondedDevicesResult.Success        = true;
					// The discoverer's bonded-device list is wrapped in a result object with
					// Success set to true, so the JSON client always gets the same response shape.
					bondedDevicesResult.BondedDevices = (await _discoverer.GetBondedDevicesAsync()).ToArray();
					EmitJsonResponse(command.ReceiptNumber, bondedDevicesResult);
					break;

				case "scan":
					var scanCommand = command as ScanCommand;
					// The response only reports whether the scan started. Devices then arrive as
					// devicediscovered, deviceupdated and deviceremoved events, and scanfinished
					// follows at the end.
					var initiateScanResult = await _discoverer.ScanForDevicesAsync(scanCommand.ConnectionType);
					EmitJsonResponse(command.ReceiptNumber, initiateScanResult);
					break;

				case "stopscan":
					var stopScanResult = await _discoverer.StopScanForDevicesAsync();
					EmitJsonResponse(command.ReceiptNumber, stopScanResult);
					break;

				case "connect":
					var connectCommand   = command as ConnectCommand;
					var connectResult    = await _connector.ConnectToDeviceAsync(connectCommand.DeviceID, connectCommand.ConnectionType);
					// The response is built before the success check, so a failed connect still
					// returns the id and error details, with the type and protocol left unset.
					var connectionResult = new ConnectionResult()
					{
						Success            = connectResult.Success,
						ErrorMessage       = connectResult.ErrorMessage,
						ErrorCode          = connectResult.ErrorCode,
						DeviceId           = connectCommand.DeviceID,
					};
					if (connectResult.Success)
					{
						// Stores, or replaces, the connection under the requested id. The
						// disconnect handler emits a devicedisconnected event and removes the
						// entry. The frame handler emits a frameready event carrying the id so the
						// client knows to send readframe.
						_connectedComputers[connectCommand.DeviceID]                    =  connectResult.DeviceConnection;
						_connectedComputers[connectCommand.DeviceID].OnDeviceDisconnected += (sender, deviceId) =>
																							  {
																							      var eventToEmit = new NamedEventWithPayload<string>();
																								  eventToEmit.EventName = "devicedisconnected";
																								  eventToEmit.Payload   = deviceId;
																								  Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
																								  _connectedComputers.Remove(deviceId);
																							  };
						_connectedComputers[connectCommand.DeviceID].OnFrameReady += (sender, eventArgs) =>
						 {
							 var eventToEmit = new NamedEventWithPayload<string>();
							 eventToEmit.EventName = "frameready";
							 eventToEmit.Payload   = connectCommand.DeviceID;
							 Console.WriteLine(JsonConvert.SerializeObject(eventToEmit));
						 };
						connectionResult.ConnectionType     = connectResult.DeviceConnection.ConnectionType;
						connectionResult.ConnectionProtocol = connectResult.DeviceConnection.ConnectionProtocol;
					}
					EmitJsonResponse(command.ReceiptNumber, connectionResult);
					break;

				case "pair":
					var pairCommand = command as PairCommand;
					// The JSON pin callback emits a pinrequest event and waits for a pin command,
					// so the pair response is only emitted after a pin arrives or the wait times
					// out.
					var pairResult  = await Windows10DevicePairing.PairDeviceAsync(pairCommand.DeviceID, pairCommand.ConnectionType, GetPinFromJsonFunc);
					EmitJsonResponse(command.ReceiptNumber, pairResult);
					break;

				case "unpair":
					var unpairCommand = command as UnPairCommand;
					var unpairResult  = await Windows10DevicePairing.UnpairAsync(unpairCommand.DeviceID, unpairCommand.ConnectionType);
					EmitJsonResponse(command.ReceiptNumber, unpairResult);
					break;

				case "protocols":
					var protocolsCommand = command as GetProtocolsCommand;
					var protocolsResult  = await _connector.GetAvailableConnectionProtocols(protocolsCommand.DeviceID,protocolsCommand.ConnectionType);
					EmitJsonResponse(command.ReceiptNumber, protocolsResult);
					break;

				case "disconnect":
				{
					var disconnectCommand = command as DisconnectCommand;
					if (_connectedComputers.ContainsKey(disconnectCommand.DeviceID) == false)
					{
						Console.WriteLine(JsonConvert.SerializeObject(new TELRELOR.DeviceCommunication.Discovery.DisconnectFromDiveComputerResult()
						{
							ErrorMessage = "Device is not in the list of connected dive computers",
							Success = false,
							ErrorCode = -0x1337,
						}));
						break;
					}

					var disconnectResult = await _connectedComputers[disconnectCommand.DeviceID].Disconnect();
					EmitJsonResponse(command.ReceiptNumber, disconnectResult);
				}
					
					break;

				case "sendframe":
				{
					var sendFrameCommand = command as SendFrameCommand;

					if (_connectedComputers.ContainsKey(sendFrameCommand.DeviceID) == false)
					{
						Console.WriteLine(JsonConvert.SerializeObject(new TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkSendResult()
						{
							ErrorMessage = "Device is not in the list of connected dive computers",
							Success = false,
							ErrorCode = -0x1337,
						}));
						break;
					}

					// Data is used as deserialized from the command, without the hex-pair checks
					// that human mode applies.
					var sendResult = await _connectedComputers[sendFrameCommand.DeviceID].SendAsync(sendFrameCommand.Data);
					EmitJsonResponse(command.ReceiptNumber, sendResult);
				}
					
					break;

				case "readframe":
				{
					var readframeCommand = command as ReadFrameCommand;

					if (_connectedComputers.ContainsKey(readframeCommand.DeviceID) == false)
					{
						Console.WriteLine(JsonConvert.SerializeObject(new TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkSendResult()
						{
							ErrorMessage = "Device is not in the list of connected dive computers",
							Success = false,
							ErrorCode = -0x1337,
						}));
						break;
					}

					var readResult = await _connectedComputers[readframeCommand.DeviceID].readFrameAsync(readframeCommand.Timeout);
					EmitJsonResponse(command.ReceiptNumber, readResult);
				}
					
					break;
				case "frames":
				{
					var getFramesAvailable = command as GetFramesAvailableCommand;

					if (_connectedComputers.ContainsKey(getFramesAvailable.DeviceID) == false)
					{
						Console.WriteLine(JsonConvert.SerializeObject(new TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkSendResult()
						{
							ErrorMessage = "Device is not in the list of connected dive computers",
							Success = false,
							ErrorCode = -0x1337,
						}));
						break;
					}

					// The frame count is wrapped in a read result with Success true, so it reaches
					// the client with the same payload shape as other data-link results.
					EmitJsonResponse(command.ReceiptNumber, new TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.DataLink.DataLinkReadResult<int>()
					{
						Success = true,
						Data = _connectedComputers[getFramesAvailable.DeviceID].FramesReady
					});
				}
					break;

				case "pin":
					var pinCommand = command as PinCommand;
					// Fills the slot polled by GetPinFromJsonFunc. No response is emitted for this
					// command.
					_userProvidedPin = pinCommand.Pin;
					break;

				case "quit":
				{
					break;
				}
				default:
					//Unknown command
					var unknownCommandError = new CommandError() {ErrorCode = 2, ErrorMessage = "Unknown command: " + command.CommandName};
					EmitJsonResponse(command.ReceiptNumber, unknownCommandError);
					break;
			}
		}

		/// <summary>
		/// JSON-mode twin of GetPinFromHumanFunc. It emits a "pinrequest" event with the device id
		/// if no pin is waiting, then polls every 100 ms for up to PAIRING_TIMEOUT_SECONDS, taking
		/// and clearing the pin when it appears. It returns null on timeout without printing
		/// anything, so the JSON output carries no extra text.
		/// </summary>
		private static string GetPinFromJsonFunc(string deviceId)
		{
			if (_userProvidedPin == null)
			{
				var namedEvent = new NamedEventWithPayload<string>();
				namedEvent.EventName   = "pinrequest";
				namedEvent.Payload = deviceId;
				Console.WriteLine(JsonConvert.SerializeObject(namedEvent));
			}
			DateTime startTime = DateTime.Now;
			while (DateTime.Now - startTime < TimeSpan.FromSeconds(PAIRING_TIMEOUT_SECONDS))
			{
				System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(100)).Wait();
				if (_userProvidedPin != null)
				{
					string providedPin = _userProvidedPin;
					_userProvidedPin = null;
					return providedPin;
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps a payload with the receipt number of the command that caused it. This lets a
		/// client with several commands in flight match each response to its request, because the
		/// async handlers can finish out of order.
		/// </summary>
		private static void EmitJsonResponse<T>(int receiptNumber, T payload)
		{
			var commandResponse = new TELRELOR_CONSOLE_SCHEMA.Commands.CommandResponseWithPayload<T>();
			commandResponse.ReceiptNumber = receiptNumber;
			commandResponse.Payload       = payload;
			Console.WriteLine(JsonConvert.SerializeObject(commandResponse));
		}

		/// <summary>
		/// Converts hex text to bytes, two characters per byte, using every even index as a start.
		/// For example "34f354" reads indices 0, 2 and 4, giving 0x34, 0xF3 and 0x54. The text must
		/// have even length and contain only hex digits, otherwise Substring or Convert.ToByte
		/// throws.
		/// </summary>
		public static byte[] StringToByteArray(string hex)
		{
			return Enumerable.Range(0, hex.Length)
							 .Where(x => x % 2 == 0)
							 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
							 .ToArray();
		}

		private static void PrintHelp(string command)
		{
			// Lowercases the name so "help Connect" finds the "connect" entry. Unknown or empty
			// names print the full command list instead.
			switch (command.ToLowerInvariant())
			{
				case "scantypes":
					Console.WriteLine("scantypes");
					Console.WriteLine("\tReturns available Bluetooth scan types. No arguments");
					break;
				case "scan":
					Console.WriteLine("scan scanType");
					Console.WriteLine("\tScans for devices using the specified scan type (integer)");
					break;
				case "stopscan":
					Console.WriteLine("stopscan");
					Console.WriteLine("\tStops the scan in progress.");
					break;
				case "protocols":
					Console.WriteLine("protocols deviceID connectionType");
					Console.WriteLine("\tReturns a list of the protocols that are available on this dc.");
					Console.WriteLine($"\tProtocols can be {1} (DiveCAN), {2} (PCHMP) or {0} (Unknown)");
					break;
				case "connect":
					Console.WriteLine("connect deviceID connectionType");
					Console.WriteLine("\tConnects to the specified device.");
					break;
				case "bondeddevices":
					Console.WriteLine("bondeddevices");
					Console.WriteLine("\tReturns all devices that are bonded with this machine");
					break;
				case "devices":
					Console.WriteLine("devices");
					Console.WriteLine("\tPrints the list of currently connected computers.");
					break;
				case "pair":
					Console.WriteLine("pair deviceID connectionType");
					Console.WriteLine("\tpairs the specified device.");
					break;
				case "pin":
					Console.WriteLine("pin pin_number");
					Console.WriteLine("\ttells the pairing system to use the specified pin (once only). Currently supported for BTLE only.");
					break;
				case "unpair":
					Console.WriteLine("unpair deviceID connectionType");
					Console.WriteLine("\tunpairs the specified device.");
					break;
				case "sendframe":
					Console.WriteLine("sendframe deviceID bytes");
					Console.WriteLine("\tsends bytes to the specified device.");
					Console.WriteLine("\tNote that the byte format requires two hex characters per byte.");
					Console.WriteLine("\tBytes will be chunked if needed (but not SLIP encoded) before sending.");
					break;
				case "frames":
					Console.WriteLine("frames deviceID ");
					Console.WriteLine("\treturns the number of frames that the device has sent that have not yet been read.");
					break;
				case "readframe":
					Console.WriteLine("readframe deviceID timeout_ms");
					Console.WriteLine("\treads bytes from the specified device.");
					Console.WriteLine("\tTimeout will occur if the device has not sent bytes before timeout_ms elapses.");
					Console.WriteLine("\tBytes will dechunked if needed, but will not be slip decoded before writing to screen.");
					break;
				case "disconnect":
					Console.WriteLine("disconnect deviceID");
					Console.WriteLine("\tdisconnects from the specified device.");
					break;
				case "help":
					Console.WriteLine("help [command]");
					Console.WriteLine("\tPrints useful help messages");
					break;
				case "quit":
					Console.WriteLine("quit");
					Console.WriteLine("\tQuits the program");
					break;
				default:
					PrintGenericHelp();
					break;
			}
		}

		private static void PrintGenericHelp()
		{
			Console.WriteLine("-=-=-=Help-=-=-=-");
			Console.WriteLine("Available Commands: (type help commandName for more info)");
			Console.WriteLine();
			Console.WriteLine("Discovery");
			Console.WriteLine("\tscantypes");
			Console.WriteLine("\tscan");
			Console.WriteLine("\tstopscan");
			Console.WriteLine("\tbondeddevices");
			Console.WriteLine("Connection");
			Console.WriteLine("\tprotocols");
			Console.WriteLine("\tconnect");
			Console.WriteLine("DataLink");
			Console.WriteLine("\tsendframe");
			Console.WriteLine("\tframes");
			Console.WriteLine("\treadframe");
			Console.WriteLine("\tdisconnect");
			Console.WriteLine("Pairing");
			Console.WriteLine("\tpair");
			Console.WriteLine("\tpin");
			Console.WriteLine("\tunpair");
			Console.WriteLine();
			Console.WriteLine("\tquit");
		}

		private static void PrintArgsHelp()
		{
			// Printed both for -h/--help and for any unrecognised argument, after which Main
			// exits.
			Console.WriteLine("TELRELOR_Console [-h|--help] [-j|--json]");
			Console.WriteLine("\t-h or --help: prints argument help (which you are reading now), then exits");
			Console.WriteLine("\t-j or --json: switches input/output mode from human readable to Json object passing. Used for calling by script/program.");
		}

		private static void PrintHumanPreamble()
		{
			// Shown only in human mode, so JSON output stays limited to responses and events.
			Console.WriteLine($"Tordefen Device Console (API {API_VERSION}). Type help for more information.");
		}
	}
}
