using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Desktop;
using UnityEngine.UI;

namespace Assets.Scripts.Autocomplete.View.Common
{
    public static class AutoCompleteInputComponentFactory
    {
        /// <summary>
        /// Gives the input field a suggestion list fed by the model; its edits are saved through
        /// the model.
        /// </summary>
        public static DesktopAutoCompleteComponent AddDesktopAutoCompleteComponent(this InputField inputField,
            DesktopAutoCompleteComponentModel model)
        {
            var component = inputField.gameObject.AddComponent<DesktopAutoCompleteComponent>();
            component.Initialize(inputField, model);
            return component;
        }
    }
}
