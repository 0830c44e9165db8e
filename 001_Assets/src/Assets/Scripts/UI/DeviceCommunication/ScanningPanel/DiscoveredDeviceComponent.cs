/*
 * Shows one discovered device as a row in the scanning list and turns a click on it into a connect
 * request. Initialize copies the model's name, id, state and signal strength into the row's
 * serialized UI elements and keeps the model and the click callback. A pointer click and a
 * keyboard submit share one path: the state label changes to "Connecting" and the stored model is
 * passed to the callback. Initialize must run before any click, because OnSubmit reads the model
 * and callback it stores.
 */
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList;
using MaterialUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel
{
	public class DiscoveredDeviceComponent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IListComponent<DiscoveredDeviceModel>
	{
        /// <summary>
        /// Text put in the state label as soon as the row is clicked, before the callback runs.
        /// </summary>
        const string PANEL_FEEDBACK_CONNECTING_STRING = "Connecting";

        #region SERIALIZE_ME
        [SerializeField]
		private Text _mItem;
		#endregion
		public Text DeviceId { get { return _mItem; } set { _mItem = value; } }

		#region SERIALIZE_ME
		[SerializeField]
		private Text m_DiveComputerName;
		#endregion
		public Text diveComputerName { get { return m_DiveComputerName; } set { m_DiveComputerName = value; } }


        #region SERIALIZE_ME
        [Header("Signal Strength Text")]
        [SerializeField]
        public Text SignalStrength;
        #endregion

        #region SERIALIZE_ME
        [Header("1 bar")]
        [SerializeField]
        public ImageData SignalStrength_1_bar;
        #endregion

        #region SERIALIZE_ME
        [Header("2 bars")]
        [SerializeField]
        public ImageData SignalStrength_2_bars;
        #endregion

        #region SERIALIZE_ME
        [Header("3 bars")]
        [SerializeField]
        public ImageData SignalStrength_3_bars;
        #endregion

        #region SERIALIZE_ME
        [Header("4 bars")]
        [SerializeField]
        public ImageData SignalStrength_4_bars;
        #endregion

        #region SERIALIZE_ME
        [Header("Signal Strength Icon Placeholder")]
        [SerializeField]
        public Graphic SignalStrengthIcon;
        #endregion


        #region SERIALIZE_ME
        [SerializeField]
        private Graphic m_ItemIcon;
		#endregion
		public Graphic itemIcon { get { return m_ItemIcon; } set { m_ItemIcon = value; } }

        #region SERIALIZE_ME
        [SerializeField]
        private Text _mDeviceState;
        #endregion
        public Text DeviceState { get { return _mDeviceState; } set { _mDeviceState = value; } }

		#region SERIALIZE_ME
		[SerializeField]
		MaterialRipple m_ItemRipple;
		#endregion
		public MaterialRipple itemRipple { get { return m_ItemRipple; } set { m_ItemRipple = value; } }

		/// <summary>
		/// Casts and caches the transform on first access; if the cast gives null, every later
		/// access casts again.
		/// </summary>
		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
				{
					m_RectTransform = transform as RectTransform;
				}
				return m_RectTransform;
			}
		}
		private RectTransform m_RectTransform;

		public DiscoveredDeviceModel DiscoveredDeviceModel { get; private set; }

		private Action<DiscoveredDeviceModel> _onClickAction;

		public void Initialize(DiscoveredDeviceModel discoveredDeviceModel, Action<DiscoveredDeviceModel> onClickAction)
		{
			DiscoveredDeviceModel = discoveredDeviceModel;
			_onClickAction = onClickAction;

			var DeviceId = this.DeviceId;
			var itemIcon = this.itemIcon;
            var DeviceState = this.DeviceState;

            // Each serialized element is optional and is skipped when it is not assigned in the
            // inspector.
            if (SignalStrength != null)
            {
                SignalStrength.text = string.Format("{0}", discoveredDeviceModel.SignalStrength);
            }

			if(diveComputerName != null)
			{
				diveComputerName.text = discoveredDeviceModel.diveComputerText;
			}
			
            
			if (DeviceId != null)
				DeviceId.text = discoveredDeviceModel.deviceId;

            
			// An empty or null model state falls back to the name that ConnectionType.Stringify
			// gives for the connection type.
			if (DeviceState != null)
				DeviceState.text = string.IsNullOrEmpty(discoveredDeviceModel.DeviceState)
                                        ? ConnectionType.Stringify(discoveredDeviceModel.ConnectionType)
                                            : discoveredDeviceModel.DeviceState;

			if (itemIcon != null)
			{
				// With no image the icon object is destroyed rather than hidden, so a row
				// initialized again later stays without an icon.
				if (discoveredDeviceModel.imageData == null)
					Destroy(itemIcon.gameObject);
				else
					itemIcon.SetImage(discoveredDeviceModel.imageData);
			}


            // Unlike the other elements, SignalStrengthIcon is not null-checked, so it must be
            // assigned in the inspector.
            SignalStrengthIcon.SetImage(SetUpSignalIcon(discoveredDeviceModel.SignalStrength));

        }

        /// <summary>
        /// Chooses bars by strict thresholds: -40 gives 4, -50 and -60 give 3, -85 gives 2, and -90
        /// or lower gives 1; exactly 0 is checked first and gives 1 bar, while any positive value
        /// gives 4.
        /// </summary>
        private ImageData SetUpSignalIcon(int signalStrength)
        {
            if (signalStrength == 0)
            {
                return SignalStrength_1_bar;
            }

            if (signalStrength > -50)
            {
                return SignalStrength_4_bars;
            }

            if (signalStrength > -70)
            {
                return SignalStrength_3_bars;
            }

            if (signalStrength > -90)
            {
                return SignalStrength_2_bars;
            }

            //<-90
            return SignalStrength_1_bar;
        }

        public void OnPointerClick(PointerEventData eventData)
		{
			OnSubmit(eventData);
		}

		/// <summary>
		/// The null-conditional call means that, without a callback, only the label changes.
		/// </summary>
		public void OnSubmit(BaseEventData eventData)
		{
            DeviceState.text = UIStandards.ApplyTitleOnWhiteColour(PANEL_FEEDBACK_CONNECTING_STRING);
            _onClickAction?.Invoke(DiscoveredDeviceModel);
		}
	}
}
