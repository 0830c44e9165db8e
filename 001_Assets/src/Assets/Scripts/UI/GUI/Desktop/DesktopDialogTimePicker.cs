/*
 * Shows a time picker dialog that edits hours and minutes in 12-hour (AM/PM) or 24-hour form and
 * returns the chosen time of day. Initialize builds a DialogTimePickerModel from the given time,
 * then converts it into the format last saved in Settings. After that, the hour and minute
 * buttons, the text fields and the AM/PM/24 buttons change the model and call UpdateView to redraw
 * the fields and highlight the active format. SetFormat converts the stored hour between formats,
 * so the hour value always follows the model's current format. On OK, the model is turned back
 * into 24-hour form, the chosen format is saved, and the time goes to the callback.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using MaterialUI;

namespace Assets.Scripts.UI.GUI.Desktop{
	public class DesktopDialogTimePicker : MaterialDialog
	{

		/// <summary>
		/// Hours holds 1 to 12 in AM/PM formats and 0 to 23 in 24-hour format. It starts as 24-hour
		/// so Initialize can pass a DateTime hour straight in.
		/// </summary>
		public class DialogTimePickerModel
		{
            public int Hours;
            public int Minutes;

            public int format = FORMAT_24;//AM=0 PM=1 24HR=2
		}

		private const int FORMAT_AM = 0;
		private const int FORMAT_PM = 1;
		private const int FORMAT_24 = 2;

		DialogTimePickerModel model;

		[SerializeField]
        private Text m_TextAM;
        public Text textAM
        {
            get{ return m_TextAM; }
        }

        [SerializeField]
        private Text m_TextPM;
        public Text textPM
        {
            get{ return m_TextPM; }
        }

        [SerializeField]
        private Text m_TextFT;
        public Text textFT
        {
            get{ return m_TextFT; }
        }

		[SerializeField]
        private InputField m_InputHours;
        public InputField InputHours
        {
            get{ return m_InputHours; }
        }

		[SerializeField]
        private InputField m_InputMinutes;
        public InputField InputMinutes
        {
            get{ return m_InputMinutes; }
        }

        const int MinMinutes = 0;
        const int MaxMinutes = 59;
        
        /// <summary>
        /// Both hour limits read model.format, so they are only valid once Initialize has created
        /// the model.
        /// </summary>
        private int MinHours
        {
        	get{
                if (model.format == FORMAT_24) return 0;
                else return 1;
        	}
        }

        private int MaxHours
        {
        	get{
                if (model.format == FORMAT_24) return 23;
                else return 12;
        	}
        }

        private Action<DateTime> m_OnAffirmativeClicked;
        public Action<DateTime> onAffirmativeClicked
        {
            get { return m_OnAffirmativeClicked; }
            set { m_OnAffirmativeClicked = value; }
        }

        [SerializeField]
        private MaterialButton m_AffirmativeButton;
        public MaterialButton affirmativeButton
        {
            get { return m_AffirmativeButton; }
            set { m_AffirmativeButton = value; }
        }

        [SerializeField]
        private MaterialButton m_DismissiveButton;
        public MaterialButton dismissiveButton
        {
            get { return m_DismissiveButton; }
            set { m_DismissiveButton = value; }
        }

        [SerializeField]
        private Image m_Header;
        public Image header
        {
            get { return m_Header; }
            set { m_Header = value; }
        }

        public void Awake()
		{
			InputHours.onEndEdit.AddListener(value=>{
                // An empty or too long entry does not parse; Decimal validation alone does
                // not stop that, so the model keeps its previous hour.
                int parsedHours;
                if (int.TryParse(value, out parsedHours)) SetHourValue(parsedHours);
                UpdateView();
                // After the hour is committed, focus moves on to the minutes field.
                InputMinutes.ActivateInputField();
			});
			InputMinutes.onEndEdit.AddListener(value=>{
                int parsedMinutes;
                if (int.TryParse(value, out parsedMinutes)) SetMinuteValue(parsedMinutes);
                UpdateView();
			});
		}

		public void Initialize(DateTime time,
            Action<DateTime> onAffirmativeClicked)
		{
            model = new DialogTimePickerModel()
            {
                Hours = time.Hour,
                Minutes = time.Minute
            };
            this.onAffirmativeClicked = onAffirmativeClicked;
			// The size is read before the parameterless Initialize and written back afterwards, so
			// that call leaves the dialog's size unchanged.
			var thisSize = this.rectTransform.sizeDelta;
			Initialize();
			this.rectTransform.sizeDelta = thisSize;


			// A saved value of 1 restores 24-hour mode. Otherwise the AM or PM half is chosen from
			// the hour, so 15:30 is shown as 03:30 PM.
			if(Settings.DesktopDiveTimePickerFormatSelection == 1)
            {
                SetFormat(model, FORMAT_24);
		    }
			else if(time.Hour >= 12)
			{
				SetFormat(model, FORMAT_PM);	
			}
			else
			{
				SetFormat(model, FORMAT_AM);	
			}

			InputHours.characterValidation = InputField.CharacterValidation.Decimal;
			InputMinutes.characterValidation = InputField.CharacterValidation.Decimal;

			this.UpdateView();
		}



		/// <summary>
		/// Converts from the model's current format to the new one. 24 to AM/PM takes the hour
		/// modulo 12 and shows 0 as 12, so 0 becomes 12 and 15 becomes 3. PM to 24 adds 12 below
		/// 12, so 3 becomes 15 and 12 stays 12. AM to 24 turns 12 into 0. Moving between AM and PM
		/// only changes the format flag, leaving the hour as is.
		/// </summary>
		public static void SetFormat(DialogTimePickerModel model, int newFormat)
		{
			switch (model.format) 
			{
				case FORMAT_24:
					if(newFormat == FORMAT_AM || newFormat == FORMAT_PM)
					{
						model.Hours = model.Hours % 12;
						if(model.Hours == 0) model.Hours = 12;
					}
					break;
				case FORMAT_PM:
					if(newFormat == FORMAT_24)
					{
						if(model.Hours < 12)
						{
							model.Hours += 12;
						}
					}
					break;
				case FORMAT_AM:
					if(newFormat == FORMAT_24)
					{
						if(model.Hours == 12)
						{
							model.Hours = 0;
						}
					}
					break;
				default: break;
			}

			model.format = newFormat;
	    }

	    public void SetColor(Color accentColor){
	    	header.color = accentColor;
	    	m_AffirmativeButton.materialRipple.rippleData.Color = accentColor;
	    	m_DismissiveButton.materialRipple.rippleData.Color = accentColor;
	    }
	  
		public void UpdateView()
	    {
            // The "00" format pads single digits, so 7 hours and 5 minutes show as 07 and 05.
            m_InputHours.text = model.Hours.ToString("00");
            m_InputMinutes.text = model.Minutes.ToString("00");
            setTimeButtonsColors(model.format == FORMAT_AM, 
                    model.format == FORMAT_PM, 
                    model.format == FORMAT_24);
	    }

	    /// <summary>
	    /// The value is a step, for example +1 or -1. A result below the minimum wraps to the
	    /// maximum. In 24-hour mode, 0 - 1 gives -1, which becomes 23. In 12-hour mode, 12 + 1
	    /// gives 1, while 1 - 1 gives 0, which becomes 12.
	    /// </summary>
	    public void OnHourButtonClicked(int value)
		{
			if(model.format == FORMAT_24)
			{
				value = (model.Hours + value) % 24;
			}
			else
			{
				value = (model.Hours + value) % 12;
			}
			if(value < MinHours) value = MaxHours;
			SetHourValue(value);
			UpdateView();
		}

		public void OnMinuteButtonClicked(int value)
		{
			// In C# the remainder keeps the sign, so 0 - 1 gives -1, which wraps to 59. 59 + 1
			// gives 0.
			value = (model.Minutes + value) % 60;
			if(value < 0) value = MaxMinutes;
			SetMinuteValue(value);
			UpdateView();
		}
		/// <summary>
		/// Clamping uses the limits of the current format, so typed values outside the range are
		/// pulled to the nearest limit, for example 30 in 12-hour mode becomes 12.
		/// </summary>
		private void SetHourValue(int value)
		{
			model.Hours = Mathf.Clamp(value, MinHours, MaxHours);
		}
		private void SetMinuteValue(int value)
		{
			model.Minutes = Mathf.Clamp(value, MinMinutes, MaxMinutes);
		}

		public void OnAMClicked()
		{
			SetFormat(model, FORMAT_AM);
			UpdateView();
		}
		public void OnPMClicked()
		{
			SetFormat(model, FORMAT_PM);
			UpdateView();
		}		
		public void OnFullTimeModeClicked()
		{
			SetFormat(model, FORMAT_24);
			UpdateView();
		}

		public void setTimeButtonsColors(bool AM, bool PM, bool FT){
			setColorSelected(textAM, AM);			
			setColorSelected(textPM, PM);			
			setColorSelected(textFT, FT);			
		}

		private void setColorSelected(Text t, bool selected){
			// Only the alpha changes, so the selected format label is fully opaque and the others
			// are half transparent while keeping their colour.
			if(selected) t.color = new UnityEngine.Color(t.color.r, t.color.g, t.color.b, 1.0f);
			else t.color = new UnityEngine.Color(t.color.r, t.color.g, t.color.b, 0.5f);
		}

        public void OnButtonOkClicked()
        {
            // The format in use is saved before conversion as 0 for AM/PM or 1 for 24-hour, and
            // Initialize reads it the next time the dialog opens.
            if (model.format == FORMAT_AM || model.format == FORMAT_PM)
            {
                Settings.DesktopDiveTimePickerFormatSelection = 0;
            }
            else
            {
                Settings.DesktopDiveTimePickerFormatSelection = 1;
            }
			
			// Converting to 24-hour first makes the hour passed on an unambiguous 0 to 23. For
			// example, 3 PM is sent as 15:00 on DateTime.MinValue's date, so only the time of day
			// is meaningful.
			SetFormat(model, FORMAT_24);
			if (onAffirmativeClicked != null)
				onAffirmativeClicked(DateTime.MinValue.AddHours(model.Hours).AddMinutes(model.Minutes)); 
			Hide();
        }
	}
}
