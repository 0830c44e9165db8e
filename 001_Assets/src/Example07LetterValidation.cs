using UnityEngine;
using MaterialUI;
using System.Text.RegularExpressions;

public class Example07LetterValidation : MonoBehaviour, ITextValidator
{
    private MaterialInputField m_MaterialInputField;

    // Sets the reference to the input field that uses this validator
    public void Init(MaterialInputField materialInputField)
    {
        m_MaterialInputField = materialInputField;
    }

    public bool IsTextValid()
    {
        // The input is not valid if it isn't made up entirely of letters
        Regex regex = new Regex("[^a-zA-Z ]");
        if (regex.IsMatch(m_MaterialInputField.inputField.text))
        {
            m_MaterialInputField.validationText.text = "Must only contain letters";
            return false;
        }
        else
        {
            return true;
        }
    }
}
