/*
 * Connects to a Bluetooth LE device through the Windows GATT API and exchanges framed messages
 * with it over one characteristic. ConnectToDevice finds a device, opens its service, turns on
 * notifications and attaches bluetoothClient_OnData, which rebuilds whole messages from
 * notifications and raises DataReceived. Send splits outgoing bytes into frames and passes each to
 * write, which depends on the characteristic that ConnectToDevice stores. Every frame has a 2-byte
 * header: byte 0 is the total frame count and byte 1 is the frame index. Progress is reported as
 * "code,text" strings through LinkStatusInfo.
 */
using IxmeFen.SelviNor.connection.windows8btle;
using IxmeFen.SelviNor.@event;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;

namespace IxmeFen.SelviNor.connection.windows8btle
{
	public class Btle81Connection : IDeviceConnection, ILinkStatusDispatcher
	{
		private GattDeviceService accService;

		private GattCharacteristic accConfig;

		private List<byte> _bt_receiveDataBuffer;

		private List<List<byte>> _bt_receiveDataBuffer_List;

		private List<byte> _bt_receiveDataBuffer2;

		/// <summary>
		/// Static, so every instance shares this reassembly state, and each new instance's
		/// constructor resets it.
		/// </summary>
		private static int numberOfFramesReceived;

		private static int currentFrame;

		private static bool inTransferProgress;

		/// <summary>
		/// Largest frame size, so each frame holds at most 57 payload bytes after the 2-byte
		/// header.
		/// </summary>
		public const int NOTIFY_MTU = 59;

		private byte[] dataToSend;

		private int sendDataIndex;
		private ConnectionState _connectionState;
		private int _checkProtocolCount;
		private int _deviceTransportProtocol;

		private enum ConnectionState
		{
			Disconnected,
			Discovering,
			Connecting,
			ConnectingPrevious,
			Connected,
			CheckDiveCAN
		}

		public event EventHandler DeviceConnected;

		public event EventHandler DeviceDisconnected;

		public event EventHandler<DataReceivedEventArgs> DataReceived;

		public event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;

		public event EventHandler<LinkStatusErrorEventArgs> LinkStatusError;

		public event EventHandler<TransferProgressEventArgs> TransferProgress;

		public Btle81Connection()
		{
			currentFrame = 0;
			numberOfFramesReceived = 0;
			_bt_receiveDataBuffer_List = new List<List<byte>>();
			_bt_receiveDataBuffer2 = new List<byte>();
			inTransferProgress = false;
			sendDataIndex = 0;
			_connectionState = ConnectionState.Disconnected;
			_deviceTransportProtocol = 2;
		}

		/// <summary>
		/// Stores each notification whole and counts them against the total in the newest frame's
		/// header. When the count reaches that total, the frames are ordered by index and their
		/// payloads joined. For example, a 120-byte message arrives as frames 0, 1 and 2 holding
		/// 57, 57 and 6 bytes, and is raised after the third one.
		/// </summary>
		private void bluetoothClient_OnData(GattCharacteristic sender, GattValueChangedEventArgs args)
		{
			byte[] data = args.CharacteristicValue.ToArray();
			if (data == null || data.Length < 2)
			{
				return;
			}
			byte[] bt_header = new byte[2];
			bt_header[0] = data[0];
			bt_header[1] = data[1];
			byte[] value = new byte[data.Length - 2];
			Array.Copy(data, 2, value, 0, data.Length - 2);
			if (!inTransferProgress)
			{
				inTransferProgress = true;
				_bt_receiveDataBuffer_List.Add(new List<byte>(data));
				numberOfFramesReceived++;
			}
			else
			{
				_bt_receiveDataBuffer_List.Add(new List<byte>(data));
				numberOfFramesReceived++;
			}
			// Happens when a header declares fewer frames than are already buffered. A header
			// total of 0 also ends here on the first frame. The partial message is dropped and the
			// state reset.
			if (numberOfFramesReceived > bt_header[0])
			{
				currentFrame = 0;
				numberOfFramesReceived = 0;
				_bt_receiveDataBuffer2 = new List<byte>();
				_bt_receiveDataBuffer_List = new List<List<byte>>();
				inTransferProgress = false;
				return;
			}
			if (numberOfFramesReceived == bt_header[0])
			{
				// Orders frames by the index byte, so frames that arrive out of order still join
				// correctly.
				List<List<byte>> sortedFrames = _bt_receiveDataBuffer_List.OrderBy((List<byte> o) => o[1]).ToList();

				foreach (List<byte> item in sortedFrames)
				{
					List<byte> payload = new List<byte>();
					payload = item.GetRange(2, item.Count - 2);
					_bt_receiveDataBuffer2.AddRange(payload);
				}
				OnDataReceived(new DataReceivedEventArgs(_bt_receiveDataBuffer2.ToArray()));
				currentFrame = 0;
				numberOfFramesReceived = 0;
				_bt_receiveDataBuffer2 = new List<byte>();
				_bt_receiveDataBuffer_List = new List<List<byte>>();
				inTransferProgress = false;
			}
		}

		/// <summary>
		/// Rebuilds a message on the assumption that frames arrive in order. Index 0 starts a new
		/// buffer, and later indices append only if a buffer exists. The buffer is kept after
		/// delivery; only a frame with index 0 replaces it.
		/// </summary>
		public void didUpdateValueForCharacteristic(byte[] data)
		{
			if (data == null || data.Length < 2)
			{
				return;
			}
			byte[] bt_header = new byte[2];
			bt_header[0] = data[0];
			bt_header[1] = data[1];
			byte[] value = new byte[data.Length - 2];
			Array.Copy(data, 2, value, 0, data.Length - 2);
			if (bt_header[1] == 0)
			{
				_bt_receiveDataBuffer = new List<byte>();
				for (int i = 0; i < value.Length; i++)
				{
					_bt_receiveDataBuffer.Add(value[i]);
				}
			}
			else if (_bt_receiveDataBuffer != null)
			{
				foreach (byte item in value)
				{
					_bt_receiveDataBuffer.Add(item);
				}
			}
			// The last frame has index total-1, so with a total of 3 the message goes out after
			// index 2.
			if (bt_header[0] == bt_header[1] + 1)
			{
				dataReceived(_bt_receiveDataBuffer);
			}
		}

		/// <summary>
		/// Skips null or empty input, so listeners never get an empty payload.
		/// </summary>
		public void dataReceived(List<byte> receivedData)
		{
			if (receivedData != null && receivedData.Count > 0)
			{
				byte[] data = receivedData.ToArray();
				OnDataReceived(new DataReceivedEventArgs(data));
			}
		}

		public void dataReceived(byte[] receivedData)
		{
			if (receivedData != null && receivedData.Length != 0)
			{
				OnDataReceived(new DataReceivedEventArgs(receivedData));
			}
		}

		/// <summary>
		/// Needs accConfig, which ConnectToDevice sets. The write is sent without a response.
		/// </summary>
		public async Task<GattCommunicationStatus> write(byte[] data)
		{
			return await accConfig.WriteValueAsync(data.AsBuffer(), GattWriteOption.WriteWithoutResponse);
		}

		/// <summary>
		/// Being async void, callers can't await completion or catch its exceptions.
		/// </summary>
		public async void Send(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			int totalNumberFrames = 1;
			int frameIndex = 0;
			dataToSend = data;
			sendDataIndex = 0;
			if (dataToSend.Length > NOTIFY_MTU - 2)
			{
				// Rounds the frame count up by dividing by 57. For 120 bytes, (120+56)/57 = 3,
				// while messages of 57 bytes or fewer stay at 1.
				totalNumberFrames = (dataToSend.Length + NOTIFY_MTU - 3) / (NOTIFY_MTU - 2);
			}
			while (sendDataIndex < dataToSend.Length)
			{
				// Takes the remaining bytes plus the header, capped at 59. For 120 bytes this
				// gives 59, 59, then 8.
				int notificationSize = dataToSend.Length - sendDataIndex + 2;
				if (notificationSize > NOTIFY_MTU)
				{
					notificationSize = NOTIFY_MTU;
				}
				byte[] bt_data = new byte[notificationSize - 2];
				Array.Copy(dataToSend, sendDataIndex, bt_data, 0, notificationSize - 2);
				byte[] bt_header = new byte[2];
				bt_header[0] = (byte)totalNumberFrames;
				bt_header[1] = (byte)frameIndex;
				frameIndex++;
				byte[] value = new byte[notificationSize];
				bt_header.CopyTo(value, 0);
				bt_data.CopyTo(value, bt_header.Length);
				sendDataIndex += notificationSize - 2;
				// Each frame is awaited before the next one is built, so frames go out in index
				// order.
				await write(value);
			}
		}

		public int DeviceTransportProtocol
		{
			get
			{
				return _deviceTransportProtocol;
			}
		}

		public void Disconnect()
		{
		}

		/// <summary>
		/// Reads deviceid as a hex address. Empty text, zero, or any parse exception falls back to
		/// address 0, which scans by service UUID instead.
		/// </summary>
		public void Connect(string deviceid)
		{
			try
			{
				ulong address = Convert.ToUInt64(deviceid, 16);
				if (deviceid != string.Empty && address != 0L)
				{
					ConnectToDevice(address);
				}
				else
				{
					ConnectToDevice(0uL);
				}
			}
			catch (Exception)
			{
				ConnectToDevice(0uL);
			}
		}

		public async void ConnectToDevice(ulong address)
		{
			_connectionState = ConnectionState.Discovering;
			OnLinkStatusInfo(new LinkStatusInfoEventArgs("110,Scanning for dive computer..."));
			string macAddressHexS = address.ToString("x");
			DeviceInformationCollection deviceInformationCollection = null;
			// With address 0, only devices exposing the service UUID are listed. Otherwise all
			// devices are listed and then filtered by Ids containing the address as lowercase hex,
			// so 0xA1B2 matches "a1b2".
			deviceInformationCollection = ((!(address != 0)) ? (await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(new Guid("FE25C237-0ECE-443C-B0AA-E02033E7029D")))) : (await DeviceInformation.FindAllAsync()));
			IEnumerable<DeviceInformation> enumerable = deviceInformationCollection;
			if (address != 0)
			{
				enumerable = enumerable.Where((DeviceInformation x) => x.Id.Contains(macAddressHexS));
			}
			if (!enumerable.Any())
			{
				OnLinkStatusInfo(new LinkStatusInfoEventArgs("175,Scan found no dive computers."));
				return;
			}
			// The first enabled device whose service opens and whose notification subscription
			// succeeds is used. Failures move on to the next device, and if none works the loop
			// ends with the "no dive computers" message.
			foreach (DeviceInformation item in enumerable)
			{
				if (!item.IsEnabled)
				{
					continue;
				}
				OnLinkStatusInfo(new LinkStatusInfoEventArgs("115,Scan found dive computer."));
				Trace.TraceInformation("[BluetoothConnection] Refresh: " + 0);
				Trace.TraceInformation("[BluetoothConnection] name: {0} Addy {1} ", item.Name, item.Id);
				try
				{
					accService = await GattDeviceService.FromIdAsync(item.Id);
					if (accService == null)
					{
						continue;
					}
					// Takes the first characteristic with this UUID. If there is none, the
					// indexing throws and the catch below reports it as a scan failure.
					accConfig = accService.GetCharacteristics(new Guid("27B7570B-359E-45A3-91BB-CF7E70049BD2"))[0];
					GattCommunicationStatus status = await accConfig.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
					if (status != GattCommunicationStatus.Success)
					{
						OnLinkStatusInfo(new LinkStatusInfoEventArgs("160,Connect to dive computer failed."));
						continue;
					}
					_connectionState = ConnectionState.Connecting;
					OnLinkStatusInfo(new LinkStatusInfoEventArgs("100,Connecting to dive computer..."));
					// The handler is attached only after the descriptor write succeeds, so no
					// notifications are handled before that.
					accConfig.ValueChanged += bluetoothClient_OnData;
					_connectionState = ConnectionState.Connected;
					_deviceTransportProtocol = 2;
					if (address == 0)
					{
						// Takes the address from the device Id, between the first '_' and the
						// following '#'. For example, "X_a1b2#Y" gives "a1b2".
						macAddressHexS = item.Id.Split('_')[1].Split('#')[0];
					}
					OnLinkStatusInfo(new LinkStatusInfoEventArgs(string.Format("120,Connected to [{0}]", macAddressHexS)));
					OnLinkStatusInfo(new LinkStatusInfoEventArgs("106,Dive CAN connection to dive computer."));
					OnDeviceConnected(new EventArgs());
					return;
				}
				catch (Exception)
				{
					OnLinkStatusInfo(new LinkStatusInfoEventArgs("190,Scan for dive computer failed."));
				}
			}
			OnLinkStatusInfo(new LinkStatusInfoEventArgs("175,Scan found no dive computers."));
		}

		/// <summary>
		/// Writes two lowercase hex digits per byte, so {0x0A, 0xFF} becomes "0aff".
		/// </summary>
		public static string ByteArrayToString(byte[] ba)
		{
			StringBuilder stringBuilder = new StringBuilder(ba.Length * 2);
			foreach (byte b in ba)
			{
				stringBuilder.AppendFormat("{0:x2}", b);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// These raisers use null-conditional invocation, so an event with no subscribers does
		/// nothing.
		/// </summary>
		private void OnDeviceConnected(EventArgs e)
		{
			this.DeviceConnected?.Invoke(this, e);
		}

		private void OnDeviceDisconnected(EventArgs e)
		{
			this.DeviceDisconnected?.Invoke(this, e);
		}

		private void OnDataReceived(DataReceivedEventArgs e)
		{
			this.DataReceived?.Invoke(this, e);
		}

		private void OnLinkStatusInfo(LinkStatusInfoEventArgs e)
		{
			this.LinkStatusInfo?.Invoke(this, e);
		}

		private void OnLinkStatusError(LinkStatusErrorEventArgs e)
		{
			this.LinkStatusError?.Invoke(this, e);
		}

		private void OnTransferProgress(TransferProgressEventArgs e)
		{
			this.TransferProgress?.Invoke(this, e);
		}

		public void UnPair(string deviceid)
		{
		}
	}
}
