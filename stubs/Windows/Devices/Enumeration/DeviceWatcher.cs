// Stand-in for Windows.Devices.Enumeration.DeviceWatcher: a scan of the simulated radio. It
// reports each matching device after SCAN_INTERVAL_MS, then completes its enumeration. The devices
// in range never change, so Removed and Updated are not raised.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Radio;

namespace Windows.Devices.Enumeration
{
    public class DeviceWatcher
    {
        private readonly string _aqsFilter;
        private readonly IEnumerable<string> _additionalProperties;
        private readonly object _statusLock = new object();

        internal DeviceWatcher(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            _aqsFilter = aqsFilter;
            _additionalProperties = additionalProperties;
        }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        public DeviceWatcherStatus Status { get; private set; }

        /// <summary>
        /// No status check here, while the Windows Runtime throws when Start is called on a watcher
        /// that is already started.
        /// </summary>
        public void Start()
        {
            Status = DeviceWatcherStatus.Started;
            var found = DeviceInformation.Find(_aqsFilter, _additionalProperties).ToList();
            Task.Run(async () =>
            {
                foreach (var device in found)
                {
                    await Task.Delay(SimulatedRadio.SCAN_INTERVAL_MS);
                    lock (_statusLock)
                    {
                        if (Status != DeviceWatcherStatus.Started) return;
                        Added?.Invoke(this, device);
                    }
                }
                await Task.Delay(SimulatedRadio.SCAN_INTERVAL_MS);
                lock (_statusLock)
                {
                    if (Status != DeviceWatcherStatus.Started) return;
                    Status = DeviceWatcherStatus.EnumerationCompleted;
                }
                EnumerationCompleted?.Invoke(this, null);
            });
        }

        public void Stop()
        {
            lock (_statusLock)
            {
                // Goes straight to Stopped and raises Stopped on the calling thread, where the
                // Windows Runtime passes through Stopping and raises Stopped later.
                Status = DeviceWatcherStatus.Stopped;
            }
            Stopped?.Invoke(this, null);
        }
    }
}
