/*
 * Bridges device discovery to a Java DeviceDiscoverer object through Unity's Android interop. Scan
 * types, stop scan and bonded devices are synchronous calls into Java, and their results are
 * copied into C# result objects. A scan instead gives the Java side a proxy callback object. When
 * Java invokes that object's methods, it raises C# events, which the adaptor re-raises as its own
 * DeviceDiscovered, DeviceUpdated and ScanFinished. The Java object lives in a static field that
 * the constructor sets, so every call goes through the object created by the most recent
 * construction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Helpers;
using Newtonsoft.Json;
using TELRELOR_CONSOLE_SCHEMA;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Discovery.Android
{
    public class AndroidDiscovererAdaptor : IDeviceDiscoverer
    {
        /// <summary>
        /// Implements the Java callback interface named in the base constructor. Unity routes each
        /// Java call to the public method of the same name, so OnDeviceDiscovered, OnDeviceUpdated
        /// and OnScanFinished must keep their names and parameter shapes.
        /// </summary>
        private class ScanForDevicesCallback : AndroidJavaProxy
        {
            public event EventHandler<DiscoveredDevice> OnDeviceDiscoveredEvent;
            public event EventHandler<DiscoveredDevice> OnDeviceUpdatedEvent;
            public event EventHandler<ScanFinishedEventArgs> OnScanFinishedEvent;

            public ScanForDevicesCallback() : base("com.tordefen.telrelor.discovery.IScanForDevicesCallback")
            {
            }

            public void OnDeviceDiscovered(AndroidJavaObject discoveredDevice)
            {
                OnDeviceDiscoveredEvent?.Invoke(this, discoveredDevice.ToCSharpDto<DiscoveredDevice>());
            }

            private DiscoveredDevice packageAsDiscoveredDevice(AndroidJavaObject discoveredDevice)
            {
                return new DiscoveredDevice()
                {
                    Bonded = discoveredDevice.Get<bool>("Bonded"),
                    Connected = discoveredDevice.Get<bool>("Connected"),
                    ConnectionType = discoveredDevice.Get<int>("ConnectionType"),
                    Id = discoveredDevice.Get<string>("Id"),
                    Name = discoveredDevice.Get<string>("Name"),
                    SignalStrength = discoveredDevice.Get<int>("SignalStrength")
                };
            }


            public void OnDeviceUpdated(AndroidJavaObject updatedDevice)
            {            
                OnDeviceUpdatedEvent?.Invoke(this, updatedDevice.ToCSharpDto<DiscoveredDevice>());
            }

            public void OnScanFinished()
            {
                OnScanFinishedEvent?.Invoke(this, new ScanFinishedEventArgs());
            }
        }

        public event EventHandler<DiscoveredDevice> DeviceDiscovered;
        public event EventHandler<DiscoveredDevice> DeviceRemoved;
        public event EventHandler<DiscoveredDevice> DeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        /// <summary>
        /// Static, so every instance shares it, and each constructor call replaces it with a fresh
        /// Java object.
        /// </summary>
        private static AndroidJavaObject _nativeDeviceDiscoverer;
        /// <summary>
        /// Replaced on every scan, so only the most recent callback proxy is referenced from here.
        /// </summary>
        ScanForDevicesCallback scanForDevicesCallback;

        private static AndroidDiscovererAdaptor _instance;

        /// <summary>
        /// Created lazily on first read; the public constructor can still make further, separate
        /// instances.
        /// </summary>
        public static AndroidDiscovererAdaptor Instance
        {   get
            {
                if (_instance == null)
                {
                    _instance = new AndroidDiscovererAdaptor();
                }

                return _instance;
            }
        }

        public AndroidDiscovererAdaptor()
        {
            _nativeDeviceDiscoverer = new AndroidJavaObject("com.tordefen.telrelor.discovery.DeviceDiscoverer");
        }

        /// <summary>
        /// Contains no await, so it runs synchronously on the calling thread and hands back an
        /// already completed task. The Java int array becomes a List, and Success is always true.
        /// </summary>
        public async Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync()
        {
            var result = _nativeDeviceDiscoverer.Call<int[]>("GetAvailableScanTypes");

            return new RequestAvailableScanTypesResult()
            {
                Success = true,
                AvailableScanTypes = result.ToList()
            };
        }

        public async Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType)
        {
            Debug.Log($"ScanForDevicesAsync!");
            // A new proxy with fresh forwarding handlers is made for each scan. The sender that
            // subscribers receive is this proxy, not the adaptor.
            scanForDevicesCallback = new ScanForDevicesCallback();

            scanForDevicesCallback.OnScanFinishedEvent += new EventHandler<ScanFinishedEventArgs>((sender, args) =>
            {
                ScanFinished?.Invoke(sender, args);
            });

            scanForDevicesCallback.OnDeviceDiscoveredEvent += new EventHandler<DiscoveredDevice>((sender, device) =>
            {
                DeviceDiscovered?.Invoke(sender, device);
            });

            scanForDevicesCallback.OnDeviceUpdatedEvent += new EventHandler<DiscoveredDevice>((sender, device) =>
            {
                DeviceUpdated?.Invoke(sender, device);
            });

            try
            {
                // The Java return value is discarded. Success is reported as soon as the call
                // returns, before any device has been reported through the callback.
                _nativeDeviceDiscoverer.Call<AndroidJavaObject>("ScanForDevices", preferredScanType,
                    scanForDevicesCallback);
                return new ScanForDevicesResult()
                {
                    Success = true
                };
            }
            catch (Exception e)
            {
                // The exception is logged as JSON and rethrown with its stack intact. Because the
                // method is async, callers see it as a faulted task rather than a direct throw.
                Debug.Log($"Got an exception!: {JsonConvert.SerializeObject(e)}");
                throw;
            }
        }

        public async Task<StopScanForDevicesResult> StopScanForDevicesAsync()
        {
            var response =
                _nativeDeviceDiscoverer.Call<AndroidJavaObject>(
                    "StopScanForDevices");
            return response.ToCSharpDto<StopScanForDevicesResult>();
        }

        public async Task<GetBondedDevicesResult> GetBondedDevicesAsync()
        {
            var response =
                _nativeDeviceDiscoverer.Call<AndroidJavaObject>(
                    "GetBondedDevices");

            // Fields are read from the Java result by name, so they must match the Java class's
            // field names exactly. Each bonded device is converted the same way a scan result is.
            var arr = response.Get<AndroidJavaObject[]>("BondedDevices");

            return new GetBondedDevicesResult()
            {
                Success = response.Get<bool>("Success"),
                ErrorCode = response.Get<int>("ErrorCode"),
                ErrorMessage = response.Get<string>("ErrorMessage"),
                BondedDevices = arr.Select(
                    androidJavaObject => androidJavaObject.ToCSharpDto<DiscoveredDevice>()
                ).ToArray()
            };
        }
    }
}
