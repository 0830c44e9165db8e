/*
 * Scrolls a dropdown's ScrollRect so an item selected without a pointer stays in view, with a
 * margin of 0.3 item heights. It works in content-local y, turns the normalized scroll position
 * into visible top and bottom edges, and sets a new normalized position only when the item crosses
 * one of them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public class DropdownItemNavigationHelper : MonoBehaviour, IUpdateSelectedHandler, IEventSystemHandler
    {
        private const float SCROLL_MARGIN = 0.3f;

        public ScrollRect ScrollRect;
        
        public void OnUpdateSelected(BaseEventData eventData)
        {
            // Pointer-driven updates are ignored, so hovering does not move the list.
            if (eventData is PointerEventData)
            {
                return;
            }
            if (ScrollRect == null)
            {
                // Found lazily three parents up from the item and then cached; without one the
                // helper does nothing.
                ScrollRect scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
                if (scrollRect == null)
                {
                    return;
                }
                ScrollRect = scrollRect;   
            }
            float height = ScrollRect.content.rect.height;
            float viewportHeight = ScrollRect.viewport.rect.height;
            float y = eventData.selectedObject.transform.localPosition.y;
            float itemTop = y + eventData.selectedObject.GetComponent<RectTransform>().rect.height / 2f;
            float itemBottom = y - eventData.selectedObject.GetComponent<RectTransform>().rect.height / 2f;
            // The visible bottom and top edges in content-local y, worked out
            // from the normalized scroll position.
            float visibleBottom = (height - viewportHeight) * ScrollRect.normalizedPosition.y - height;
            float visibleTop = visibleBottom + viewportHeight;
            float targetEdge;
            if (itemTop > visibleTop)
            {
                targetEdge = itemTop - viewportHeight + eventData.selectedObject.GetComponent<RectTransform>().rect.height * SCROLL_MARGIN;
            }
            else
            {
                if (!(itemBottom < visibleBottom))
                {
                    return;
                }
                targetEdge = itemBottom - eventData.selectedObject.GetComponent<RectTransform>().rect.height * SCROLL_MARGIN;
            }
            // Example: content 1000, viewport 200 and position 1 give visible edges -200 and 0; an
            // item centred at -250 and 40 tall has its bottom at -270, below -200, so the target
            // edge is -282 and the new position (-282 + 1000) / 800 is about 0.90, clamped to
            // 0..1.
            float normalizedY = (targetEdge + height) / (height - viewportHeight);
            ScrollRect.normalizedPosition = new Vector2(0f, Mathf.Clamp01(normalizedY));
        }
    }
}
