/*
 * Renders a date-time as prefixed text using the time format currently chosen in Settings. Setting
 * DateTime or calling SetDateTime stores the value and redraws at once, and any settings change
 * redraws the stored value.
 */
using System;
using Assets.Scripts.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonWidgets
{
    public class TimeWidget : MonoBehaviour
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private string _prefix;

        /// <summary>
        /// Defaults to the UTC time at the moment the component is created; nothing is drawn until
        /// a value is set or the settings change.
        /// </summary>
        private DateTime _dateTime = DateTime.UtcNow;
        public DateTime DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                _dateTime = value;
                UpdateTextToTime();
            }
        }

        public string Prefix
        {
            get { return _prefix; }
            // Changing the prefix does not redraw; the new prefix appears on the next update.
            set { _prefix = value; }
        }

        public Text Text
        {
            get
            {
                return _text;
            }
        }
	    
        void Start()
	    {
            // Re-renders when settings change so a 12/24 hour switch shows at once; the handler is
            // removed in OnDestroy.
            Settings.SettingsChanged += UpdateTextToTime;
	    }

        void OnDestroy()
        {
            Settings.SettingsChanged -= UpdateTextToTime;
        }

        public void SetDateTime(DateTime dateTime)
        {
            _dateTime = dateTime;
            UpdateTextToTime();
        }

        private void UpdateTextToTime()
        {
            _text.text = _prefix + UnitFormatter.FormatTime(_dateTime, Settings.TimeFormat);
        }
    }
}
