/*
 * Contract for a suggestions list: set a string selection callback, show or hide the list, and
 * replace its entries.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.UI.DiveDetails
{
    public interface ISuggestionsController
    {
        void Initialize(Action<string> onSelectCallback);
        void Show();
        void Hide();
        void UpdateSuggestionList(List<string> suggestions);
    }
}
