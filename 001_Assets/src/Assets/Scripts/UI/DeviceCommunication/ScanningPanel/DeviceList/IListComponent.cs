/*
 * Generic list item contract that takes its model and a selection callback of the same type T1.
 */
using System;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList
{
    public interface IListComponent<T1>
    {
		void Initialize(T1 model, Action<T1> onSelected);
    }
}
