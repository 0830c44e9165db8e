using UnityEngine;
using MaterialUI;

public class Example07LengthValidation : MonoBehaviour, ITextValidator
{
    private MaterialInputField m_MaterialInputField;

    // Sets the reference to the input field that uses this validator
    public void Init(MaterialInputField materialInputField)
    {
        m_MaterialInputField = materialInputField;
    }

    /// <summary>
    /// Init must run first or the field reference is null; 10 characters pass, 11 fail.
    /// </summary>
    public bool IsTextValid()
    {
        // The input is not valid if the text is above 10 characters
        if (m_MaterialInputField.inputField.text.Length <= 10)
        {
            return true;
        }
        else
        {
            // The message is only written on failure.
            m_MaterialInputField.validationText.text = "Must be at most 10 characters";
            return false;
        }
    }
}
