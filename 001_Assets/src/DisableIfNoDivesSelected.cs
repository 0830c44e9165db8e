/*
 * Greys out and disables a button and its text whenever the shared selection holds no dives, and
 * restores the text's original color once any dive is selected.
 */
using System.Linq;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Text))]
public class DisableIfNoDivesSelected : MonoBehaviour
{
    private readonly SelectionState _selectionState = SelectionState.Instance;
    public Color DisabledColor = Color.black; // default color

    private Button _button;
    private Text _text;
    private Color _enabledColor;
    
    void Start()
    {
        _button = GetComponent<Button>();
        _text = GetComponent<Text>();
        // The color set in the editor is captured here as the enabled color, so it must be read
        // before the first OnDivesSelected call overwrites it.
        _enabledColor = _text.color;

        _selectionState.OnDivesSelected += OnDivesSelected;
        OnDivesSelected(_selectionState.SelectedDives.ToList());
    }

    void OnDestroy()
    {
        _selectionState.OnDivesSelected -= OnDivesSelected;
    }

    private void OnDivesSelected(System.Collections.Generic.List<long> list)
    {
        var isEnabled = list.Any();
        _button.interactable = isEnabled;
        _text.color = isEnabled ? _enabledColor : DisabledColor;
    }
}
