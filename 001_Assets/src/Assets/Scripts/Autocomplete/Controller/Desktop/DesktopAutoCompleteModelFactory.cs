using System;
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI;
using Assets.Scripts.UI.ViewState;

namespace Assets.Scripts.Autocomplete.Controller.Desktop
{
    public static class DesktopAutoCompleteModelFactory
    {
        /// <summary>
        /// A field whose suggestions come from autoCompleteController and whose edits go into the
        /// node picked by getXmlNodeAction of the selected dive.
        /// </summary>
        public static DesktopAutoCompleteComponentModel BuildAutoCompleteComponentModel(string fieldId,
            Func<DiveLog, XMLNode> getXmlNodeAction, ILocalCache localCache, SelectionState selectionState,
            DesktopAutoCompleteController autoCompleteController)
        {
            return new DesktopAutoCompleteComponentModel
            {
                FieldId = fieldId,
                GetSuggestions = typedText => autoCompleteController.GetSuggestions(fieldId, typedText),
                OnValueEdited = DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, getXmlNodeAction)
            };
        }
    }
}
