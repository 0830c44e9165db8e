/*
 * Names the display states of an autocomplete suggestion view.
 */
namespace Assets.Scripts.Autocomplete.View.Common
{
    public enum SuggestionViewState
    {
        deselected,
        selected,
        mouseOver
    }
}
