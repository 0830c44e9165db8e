using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI
{
    /// <summary>
    /// A group of UI parts shown enabled or greyed out together: selectables stop taking input and
    /// graphics take the disabled colour, and get their own colours back when enabled again.
    /// </summary>
    public class UiComponentVisualStateContainer : MonoBehaviour
    {
        [SerializeField] private List<Selectable> _selectables;
        [SerializeField] private List<Graphic> _graphics;
        [SerializeField] private Color _disableColour;

        private readonly Dictionary<Graphic, Color> _baseColours = new Dictionary<Graphic, Color>();

        public void SetEnable(bool enable)
        {
            foreach (var selectable in _selectables)
            {
                selectable.interactable = enable;
            }

            foreach (var graphic in _graphics)
            {
                if (!_baseColours.ContainsKey(graphic))
                {
                    _baseColours[graphic] = graphic.color;
                }
                graphic.color = enable ? _baseColours[graphic] : _disableColour;
            }
        }
    }
}
