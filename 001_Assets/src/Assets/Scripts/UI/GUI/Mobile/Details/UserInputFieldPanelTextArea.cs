using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile.Details
{
    /// <summary>
    /// The popup editor for notes: several lines, Return starts a new line.
    /// </summary>
    public class UserInputFieldPanelTextArea : UserInputFieldPanel
    {
        protected override void PrepareInputField(InputField inputField)
        {
            inputField.lineType = InputField.LineType.MultiLineNewline;
        }
    }
}
