using System;
using System.Collections.Generic;

namespace Assets.Scripts.Autocomplete.Model
{
    /// <summary>
    /// What an autocomplete input field needs: its suggestions for the typed text, and the action
    /// that saves its value.
    /// </summary>
    public class DesktopAutoCompleteComponentModel
    {
        public string FieldId;
        public Func<string, List<string>> GetSuggestions;
        public Action<string> OnValueEdited;
    }
}
