/*
 * Wires dive-detail input fields to handlers and writes tank pressure and SAC text into them.
 * SetupDiveDetailsInputField attaches a callback to a field's end-of-edit event.
 * OnTankValueChanged reads an edited field, converts the typed pressure into a culture-invariant
 * psi string, stores it on an XML node and passes the dive log details to the local cache. The two
 * Set methods go the other way: they format stored numbers for display through
 * DiveLogDisplayFieldFormatter and write them into an InputFieldData's InputField.
 */
using System.Globalization;
using Assets.Scripts.Utility;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.DiveDetails
{
    public class DiveDetailTankFieldUtil
    {
        /// <summary>
        /// Marks a missing reading: SetTankPressureText converts only pressures above this value,
        /// so 0 is shown as a number and -1 is shown as N/A.
        /// </summary>
        private const int InvalidPressure = -1;

        public static void SetupDiveDetailsInputField(GameObject inputField, System.Action action)
        {
            UnityEngine.UI.InputField input = inputField.GetComponent<UnityEngine.UI.InputField>();

            if (input != null)
            {
                // The string that onEndEdit passes in is ignored, so the action runs every time
                // editing ends, whatever the text is.
                input.onEndEdit.AddListener(delegate (string a) { action.InvokeIfNotNull(); } );
            }
            else
            {
                string notEqualMessage = "SetupDiveDetailsInputField() inputField not set";

                // When the object exists, the generic message is replaced with one that names the
                // object lacking the component.
                if (inputField != null)
                {
                    notEqualMessage = inputField.name + " does not have an InputField component to add event";
                }
                Debug.LogError(notEqualMessage);
            }
        }

        public static void OnTankValueChanged(GameObject tank_inputField, XMLNode targetNode, DiveLog diveLog, Assets.Scripts.Persistence.LocalCache.ILocalCache cache)
        {
            GameObject input_field = tank_inputField;
            XMLNode record_node_to_update = targetNode;

            if (input_field == null)
            {
                LogManager.Trace("DiveDetailsWindowUI.cs - updateRecordValues(input_field, XMLNode) - has no input_field to set", LogManager.LOGLEVEL.WARNING);
                return;
            }

            if (record_node_to_update == null)
            {
                LogManager.Trace("record_node_to_update is null: " + input_field.name, LogManager.LOGLEVEL.ERROR);
                return;
            }

            MaterialInputField inputField = input_field.GetComponent<MaterialInputField>();
            if (inputField == null)
            {
                LogManager.Trace("no InputField is attached to: " + input_field.name, LogManager.LOGLEVEL.WARNING);
                return;
            }

            UnityEngine.UI.Text inputText = inputField.inputText;

            // Nothing to do if values haven't changed.
            if (record_node_to_update.Value == inputText.text)
            {
                // Returning here skips both the timestamp update and the cache write.
                return;
            }
            // treat empty value same as null.
            if (inputText.text == string.Empty)
            {
                record_node_to_update.Value = string.Empty;
            }

            // Reads the text in the current culture and the chosen tank unit, and turns it into an
            // invariant psi string so the stored value does not depend on locale.
            string updatedUserPressureValue = UnitConverter.ConvertUserGasInput_ToCultureInvariantPsiStringForStorage(inputText.text, Settings.TankUnit, CultureInfo.CurrentCulture);

            // Update with whatever the user typed in
            record_node_to_update.Value = updatedUserPressureValue;
            // The node is stamped, and the whole DiveLogDetails object is handed to the cache,
            // only after the new value is in place.
            record_node_to_update.UpdateTimestamp();

            cache.UpdateDiveLogDetails(diveLog.DiveLogDetails);
        }

        public static void SetTankPressureText(int pressure, string stringValue, InputFieldData field, DiveLog diveLog)
        {
            string value = pressure > InvalidPressure ? UnitConverter.ConvertTankUnits(pressure).ToString(CultureInfo.InvariantCulture) : "N/A";

            // The formatter chooses between the raw stringValue and the converted number; that
            // choice is made there, not here.
            value = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(stringValue, value);

            SetText(field, value);
        }

        public static void SetSacRateText(int pressureStart, int pressureEnd, string start, string end, InputFieldData field, DiveLog diveLog)
        {
            string value = DiveLogDisplayFieldFormatter.GetSacRateString(pressureStart, pressureEnd, start, end, diveLog);
            SetText(field, value);
        }

        /// <summary>
        /// Writes to the wrapped InputField, not to InputFieldData's own InputText.
        /// </summary>
        private static void SetText(InputFieldData inputFieldData, string text)
        {
            inputFieldData.InputField.text = text;
        }
    }
}
