using Assets.Scripts.UI.DiveDetails;

namespace Assets.Scripts.UI.GUI.Mobile.Details
{
    /// <summary>
    /// What the user did in a popup editor: the field edited, confirm or cancel, and the text.
    /// </summary>
    public class InputFieldUserResult
    {
        public const int ACTION_OK = 0;
        public const int ACTION_CANCEL = 1;

        public InputFieldData FieldData;
        public int UserAction;
        public string Value;
    }
}
