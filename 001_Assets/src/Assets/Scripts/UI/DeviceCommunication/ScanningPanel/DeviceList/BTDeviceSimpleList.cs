using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList
{
    /// <summary>
    /// A list of Bluetooth devices, one row (a copy of the row prefab) per device id. A click on a
    /// row makes it the current selection and hands its model to the list's callback.
    /// </summary>
    public class BTDeviceSimpleList : MonoBehaviour
    {
        [SerializeField]
        private DiscoveredDeviceComponent itemPrefab;

        [SerializeField]
        private RectTransform itemContainer;

        private readonly Dictionary<string, DiscoveredDeviceComponent> _items = new Dictionary<string, DiscoveredDeviceComponent>();

        private Action<DiscoveredDeviceModel> _onItemSelected;

        public DiscoveredDeviceComponent currentSelectedItem { get; private set; }

        /// <summary>
        /// The rows by device id.
        /// </summary>
        public IReadOnlyDictionary<string, DiscoveredDeviceComponent> Items
        {
            get { return _items; }
        }

        public void Initialize(IEnumerable<DiscoveredDeviceModel> items, Action<DiscoveredDeviceModel> onItemSelected)
        {
            _onItemSelected = onItemSelected;
            Clear();
            foreach (var item in items) AddItemToList(item);
        }

        public void Clear()
        {
            foreach (var item in _items.Values) Destroy(item.gameObject);
            _items.Clear();
            currentSelectedItem = null;
        }

        /// <summary>
        /// A device already listed has its row shown again with the new model.
        /// </summary>
        public void AddItemToList(DiscoveredDeviceModel device)
        {
            if (!_items.TryGetValue(device.deviceId, out var item))
            {
                item = Instantiate(itemPrefab);
                item.transform.SetParent(itemContainer, false);
                item.gameObject.SetActive(true);
                _items[device.deviceId] = item;
            }
            item.Initialize(device, selected => OnItemSelected(item, selected));
        }

        public void UpdateItem(DiscoveredDeviceModel device)
        {
            AddItemToList(device);
        }

        public void Remove(DiscoveredDeviceModel device)
        {
            if (!_items.TryGetValue(device.deviceId, out var item)) return;
            if (item == currentSelectedItem) currentSelectedItem = null;
            Destroy(item.gameObject);
            _items.Remove(device.deviceId);
        }

        private void OnItemSelected(DiscoveredDeviceComponent item, DiscoveredDeviceModel device)
        {
            currentSelectedItem = item;
            _onItemSelected?.Invoke(device);
        }
    }
}
