/*
 * Holds what one scanning-list row shows for a discovered device: id, name, image, state text,
 * connection type and signal strength, which DiscoveredDeviceComponent.Initialize reads into the
 * row's UI.
 */
using System;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel
{
    public class DiscoveredDeviceModel
	{
        #region SERIALIZE_ME
        [SerializeField]
		private string m_InfoText;

		#endregion
		/// <summary>
		/// The device id is kept in the field named m_InfoText.
		/// </summary>
		public string deviceId { get { return m_InfoText; } set { m_InfoText = value; } }

		#region SERIALIZE_ME
		[SerializeField]
		private string m_DiveComputerNameText;
        #endregion
		public string diveComputerText { get { return m_DiveComputerNameText; } set { m_DiveComputerNameText = value; } }

        #region SERIALIZE_ME
        [SerializeField]
		private ImageData m_ImageData;
        #endregion
		public ImageData imageData { get { return m_ImageData; } set { m_ImageData = value; } }

        #region SERIALIZE_ME
        [SerializeField]
        private string m_DeviceState;
        #endregion
        /// <summary>
        /// Leave empty to make the row show the connection type instead of a state.
        /// </summary>
        public string DeviceState { get { return m_DeviceState; } set { m_DeviceState = value; } }

		#region SERIALIZE_ME
		[SerializeField]
		private int m_ConnectionType;
		#endregion
		public int ConnectionType { get { return m_ConnectionType; } set { m_ConnectionType = value; } }

		/// <summary>
		/// An auto-property with no SerializeField, unlike the fields above; a value of 0 makes the
		/// row show one bar.
		/// </summary>
		public int SignalStrength { get; set; }
        public Action onOptionSelected { get { return m_OnOptionSelected; } set { m_OnOptionSelected = value; } }
        private Action m_OnOptionSelected;
    }
}
