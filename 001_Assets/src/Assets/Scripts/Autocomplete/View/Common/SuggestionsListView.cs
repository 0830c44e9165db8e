using System;
using System.Collections.Generic;
using Assets.Scripts.UI.DiveDetails;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Autocomplete.View.Common
{
    /// <summary>
    /// The suggestion list of an autocomplete field (under a desktop field, in the mobile popup
    /// editor): one button a suggestion; a click hands its text to the select callback.
    /// </summary>
    public class SuggestionsListView : MonoBehaviour, ISuggestionsController
    {
        private static readonly Color DeselectedColour = Color.white;
        private static readonly Color SelectedColour = new Color(0.9f, 0.9f, 0.9f, 1f);

        private readonly List<GameObject> _rows = new List<GameObject>();
        private Action<string> _onSelectCallback;

        public List<string> Suggestions { get; } = new List<string>();

        /// <summary>
        /// A hidden list on a new child of the parent.
        /// </summary>
        public static SuggestionsListView Create(Transform parent, Action<string> onSelectCallback)
        {
            var suggestionsObject = new GameObject("Suggestions");
            suggestionsObject.transform.SetParent(parent, false);
            var suggestionsView = suggestionsObject.AddComponent<SuggestionsListView>();
            suggestionsView.Initialize(onSelectCallback);
            suggestionsView.Hide();
            return suggestionsView;
        }

        public void Initialize(Action<string> onSelectCallback)
        {
            _onSelectCallback = onSelectCallback;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Lists the suggestions, or hides the list when there are none.
        /// </summary>
        public void ShowSuggestions(List<string> suggestions)
        {
            if (suggestions.Count == 0)
            {
                Hide();
                return;
            }

            UpdateSuggestionList(suggestions);
            Show();
        }

        /// <summary>
        /// The first suggestion is shown selected.
        /// </summary>
        public void UpdateSuggestionList(List<string> suggestions)
        {
            foreach (var row in _rows)
            {
                Destroy(row);
            }

            _rows.Clear();
            Suggestions.Clear();
            Suggestions.AddRange(suggestions);

            for (var i = 0; i < suggestions.Count; i++)
            {
                var suggestion = suggestions[i];
                var row = new GameObject(suggestion);
                row.transform.SetParent(transform, false);
                var background = row.AddComponent<Image>();
                background.color = ColourOf(i == 0 ? SuggestionViewState.selected : SuggestionViewState.deselected);
                var button = row.AddComponent<Button>();
                button.onClick.AddListener(() => _onSelectCallback(suggestion));

                var label = new GameObject("Text");
                label.transform.SetParent(row.transform, false);
                label.AddComponent<Text>().text = suggestion;
                _rows.Add(row);
            }
        }

        private static Color ColourOf(SuggestionViewState state)
        {
            return state == SuggestionViewState.deselected ? DeselectedColour : SelectedColour;
        }
    }
}
