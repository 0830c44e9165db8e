/*
 * Wraps a Java device connector object so C# code can drive Bluetooth classic and LE links through
 * JNI. A lazily created singleton builds the Java object once and keeps it in a static field.
 * Every method calls into that field by Java method name and passes its arguments straight
 * through. Methods with results map the returned Java object to a C# result type with ToCSharpDto,
 * while the others return nothing. Each method attaches the calling thread to the Java VM before
 * its JNI call.
 */
using Assets.Scripts.DeviceCommunication.Discovery;
using System.Threading.Tasks;
using UnityEngine;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DeviceCommunication.DataLink;

namespace Assets.Scripts.DeviceCommunication.Connection.Android
{
    public class NativeConnectorWrapper
    {
        /// <summary>
        /// Selector values accepted by SetConnectionPriorityAsync; each one picks a single Java
        /// method to call.
        /// </summary>
        public const int CONNECTION_PRIORITY_BALANCED = 0;
        public const int CONNECTION_PRIORITY_HIGH = 1;
        public const int CONNECTION_PRIORITY_LOW_POWER = 2;
        private static NativeConnectorWrapper _instance;
        /// <summary>
        /// Static and shared by all callers. It stays null if the Java class could not be created,
        /// since the constructor stores whatever GetDeviceConnector returns.
        /// </summary>
        private static AndroidJavaObject _connector;

        public static NativeConnectorWrapper Instance
        {
            get
            {
                // Creates the instance, and with it the Java connector, on first access only;
                // later reads return the same object.
                if(_instance == null)
                {
                    _instance = new NativeConnectorWrapper();
                }
                return _instance;
            }
        }

        private NativeConnectorWrapper()
        {
            _connector = GetDeviceConnector();
        }

        private AndroidJavaObject GetDeviceConnector()
        {
            try
            {
                // Throws if the Java class cannot be loaded or constructed; the catch logs the
                // exception and falls through to return null.
                return new AndroidJavaObject("com.shearwater.telrelor.connection.DeviceConnector");
            }
            catch(System.Exception ex)
            {
                LogManager.Trace("Exception when instantiating connector. " + ex.ToString(), LogManager.LOGLEVEL.ERROR);
            }
            return null;
        }

        public async Task<DisconnectFromDiveComputerResult> DisconnectFromLeDevice(string address)
        {
            // JNI calls need the current thread attached to the Java VM. These methods are async
            // but contain no await, so each Java call runs synchronously on whichever thread
            // invokes the method.
            AndroidJNI.AttachCurrentThread();
            return _connector.Call<AndroidJavaObject>("DisconnectFromLeDevice", address).ToCSharpDto<DisconnectFromDiveComputerResult>();
        }

        public async Task<DisconnectFromDiveComputerResult> DisconnectFromClassicDeviceAsync(string address)
        {
            AndroidJNI.AttachCurrentThread();
            return _connector.Call<AndroidJavaObject>("DisconnectFromClassicDevice", address).ToCSharpDto<DisconnectFromDiveComputerResult>();
        }

        public async Task<ConnectToDiveComputerResult> ConnectBTClassicAsync(string address)
        {
            AndroidJNI.AttachCurrentThread();
            return _connector.Call<AndroidJavaObject>("ConnectBTClassic", address).ToCSharpDto<ConnectToDiveComputerResult>();
        }

        public async Task<ConnectToDiveComputerResult> ConnectBTLEAsync(string address, BluetoothGattCallback callback)
        {
            AndroidJNI.AttachCurrentThread();
            return _connector.Call<AndroidJavaObject>("ConnectBTLE", address, callback).ToCSharpDto<ConnectToDiveComputerResult>();
        }

        public async Task discoverServicesAsync(string address)
        {
            AndroidJNI.AttachCurrentThread();
            _connector.Call("discoverServices", address);
        }

        public async Task subscribeToCharacteristicAsync(string bluetoothAddress, string service, string characteristic)
        {
            AndroidJNI.AttachCurrentThread();
            _connector.Call("subscribeToCharacteristic", bluetoothAddress, service, characteristic);
        }

        public async Task writeCharacteristicAsync(string bluetoothAddress, string service, string characteristic, byte[] data)
        {
            AndroidJNI.AttachCurrentThread();
            _connector.Call("writeCharacteristic", bluetoothAddress, service, characteristic, data);
        }

        public async Task<byte[]> readCharacteristicAsync(string bluetoothAddress, string service, string characteristic)
        {
            AndroidJNI.AttachCurrentThread();
            // AndroidJavaObject.Call converts the Java byte array it gets back into a C# byte[].
            return _connector.Call<byte[]>("readCharacteristic", bluetoothAddress, service, characteristic);
        }

        public async Task ChangeLeMtuAsync(string bluetoothAddress, int newMtu)
        {
            AndroidJNI.AttachCurrentThread();
            _connector.Call("ChangeLeMtu", bluetoothAddress, newMtu);
        }

        public async Task ScanForServicesAsync(string address)
        {
            AndroidJNI.AttachCurrentThread();
            _connector.Call("ScanForServices", address);
        }

        public async Task<DataLinkReadResult<byte[]>> readRFComm(string address)
        {
            AndroidJNI.AttachCurrentThread();
            // Task.FromResult wraps a value the blocking Java call has already produced, so the
            // await completes at once without yielding.
            AndroidJavaObject aj = await Task.FromResult<AndroidJavaObject>(_connector.Call<AndroidJavaObject>("readRFComm", address));
            return aj.ToCSharpDto<DataLinkReadResult<byte[]>>();
        }

        public async Task<DataLinkSendResult> sendRFComm(string address, byte[] bytes)
        {
            AndroidJNI.AttachCurrentThread();
            // Follows the same pattern as readRFComm: the send blocks until the Java side returns
            // its result object, which is then mapped to DataLinkSendResult.
            AndroidJavaObject aj = await Task.FromResult<AndroidJavaObject>(_connector.Call<AndroidJavaObject>("sendRFComm", address, bytes));
            return aj.ToCSharpDto<DataLinkSendResult>();
        }

        public async Task<bool> SetConnectionPriorityAsync(string address, int connectionPriority)
        {
            AndroidJNI.AttachCurrentThread();
            bool success = false;

            // Maps the C# selector to a Java method name, so a value of 1 calls
            // SetConnectionPriorityHigh. Any value other than 0, 1 or 2 calls nothing and returns
            // false.
            switch (connectionPriority)
            {
                case CONNECTION_PRIORITY_BALANCED:
                    success = _connector.Call<bool>("SetConnectionPriorityBalanced", address);
                    break;
                case CONNECTION_PRIORITY_HIGH:
                    success = _connector.Call<bool>("SetConnectionPriorityHigh", address);
                    break;
                case CONNECTION_PRIORITY_LOW_POWER:
                    success = _connector.Call<bool>("SetConnectionPriorityLow", address);
                    break;
            }

            return success;
        }
    }
}
