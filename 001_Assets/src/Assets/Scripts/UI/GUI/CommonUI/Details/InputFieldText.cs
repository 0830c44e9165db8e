/*
 * Serializable grouping of an input field with its text, hint and validation labels.
 */
using System;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI.Details
{
    [Serializable]
    public struct InputFieldText
    {
        public InputField InputField;
        public Text Text;
        public Text HintText;
        public Text ValidationText;
    }
}
