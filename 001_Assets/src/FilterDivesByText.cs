/*
 * Pushes the input field's text into the shared SelectionState filter and skips a value equal to
 * the last one pushed. Whenever the component is enabled, it restores the stored filter text into
 * the field.
 */
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FilterDivesByText : MonoBehaviour
{
    public string lastFilter = "";
    public InputField FilterInputField;

    public void OnFilterChanged()
    {
        ChangeFilter();
    }

    public void OnEnable()
    {
        if (SelectionState.Instance.CurrentFilterText != null)
        {
            FilterInputField.text = SelectionState.Instance.CurrentFilterText;
        }
    }

    private void ChangeFilter()
    {
        string currentFilter = FilterInputField.text;
        // Unchanged text returns early, so SetCurrentFilter is not called again.
        if (lastFilter == currentFilter)
        {
            return;
        }

        lastFilter = currentFilter;
        SelectionState.Instance.SetCurrentFilter(currentFilter);
    }
}
