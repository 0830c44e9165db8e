/*
 * A Selectable that forwards each update-selected event, which the EventSystem sends while the
 * object is selected, to an optional callback; nothing happens when the callback is null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public class SelectableCallbackComponent : Selectable, IUpdateSelectedHandler
    {
        public Action<BaseEventData> OnUpdateSelectedActionCallback;


        public void OnUpdateSelected(BaseEventData eventData)
        {
            OnUpdateSelectedActionCallback?.Invoke(eventData);
        }

    }
}
