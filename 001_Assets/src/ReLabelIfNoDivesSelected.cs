/*
 * Replaces a Text's content with DisabledText while no dives are selected, and restores the text
 * it had at Start once any dive is selected.
 */
using System.Linq;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Text))]
public class ReLabelIfNoDivesSelected : MonoBehaviour
{
    private readonly SelectionState _selectionState = SelectionState.Instance;
    public string DisabledText;

    private Text _text = null;
    private string _enabledText;

    void Start()
    {
        _text = GetComponent<Text>();
        _enabledText = _text.text;

        _selectionState.OnDivesSelected += OnDivesSelected;
        // Applies the current selection at once, so the label is correct before the first
        // selection event.
        OnDivesSelected(_selectionState.SelectedDives.ToList());
    }

    void OnDestroy()
    {
        _selectionState.OnDivesSelected -= OnDivesSelected;
    }

    private void OnDivesSelected(List<long> list)
    {
        var isEnabled = list.Any();
        _text.text = isEnabled ? _enabledText : DisabledText;
    }
}
