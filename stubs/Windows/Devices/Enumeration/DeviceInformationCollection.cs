// Stand-in for Windows.Devices.Enumeration.DeviceInformationCollection of the Windows Runtime.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list)
        {
        }
    }
}
