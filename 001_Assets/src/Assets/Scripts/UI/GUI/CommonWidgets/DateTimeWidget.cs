/*
 * Shows a DateTime as text in a Unity Text component, with a configurable prefix in front and
 * formatted with the current time and date format settings. Setting the time through the property
 * or SetDateTime redraws at once, and a settings change redraws with the new formats for as long
 * as the widget is alive.
 */
using System;
using Assets.Scripts.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonWidgets
{
    public class DateTimeWidget : MonoBehaviour
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private string _prefix;

        /// <summary>
        /// Defaults to the UTC time at construction, but nothing is drawn until a set or a settings
        /// change calls UpdateTextToTime.
        /// </summary>
        private DateTime _dateTime = DateTime.UtcNow;

        public DateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; UpdateTextToTime(); }
        }

        public string Prefix
        {
            get { return _prefix; }
            // Setting the prefix does not redraw; the new prefix appears on the next time set or
            // settings change.
            set { _prefix = value; }
        }

        public Text Text
        {
            get { return _text; }
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy.
            Settings.SettingsChanged += UpdateTextToTime;
        }

        private void OnDestroy()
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
            _text.text = _prefix + UnitFormatter.FormatDateTimeString(_dateTime, Settings.TimeFormat,
                Settings.DateFormat);
        }
    }
}
