/*
 * Scrolls a ScrollRect vertically so a given child sits near the top of the view, keeping the
 * horizontal offset. Awake caches the ScrollRect. ScrollTo computes the content position that
 * would bring the child to the scroll rect's origin and adds the configured snap offset. It moves
 * the content only when the child is not already close to that target.
 */
using System;
using System.Dynamic;
using Assets.Scripts.UI.DiveDetails.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonWidgets
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewToPosition : MonoBehaviour
    {
        ScrollRect _scrollRect;
        
        void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            if (_scrollRect != null)
                return;
            Debug.LogError("No found InputField for " + name +" MobileInput");
            throw new MissingComponentException();

        }

        public void ScrollTo(RectTransform rectTransform)
        {
            // Forces a layout pass so the positions read below reflect the current frame.
            Canvas.ForceUpdateCanvases();

            var xPos = _scrollRect.content.anchoredPosition.x;

            Vector2 viewportLocalPosition = _scrollRect.viewport.rect.position;
            Vector2 minPosition =  _scrollRect.transform.InverseTransformPoint(viewportLocalPosition);

            Vector2 contentPosition = _scrollRect.transform.InverseTransformPoint(_scrollRect.content.position);
            Vector2 childPosition = _scrollRect.transform.InverseTransformPoint(rectTransform.position);
            // All points are in the scroll rect's local space; subtracting the child's position
            // from the content's gives the content position that brings the child to that origin.
            Vector2 newContentPosition = contentPosition - childPosition;
            
            newContentPosition.x = xPos;
            newContentPosition.y += DiveDetailsConfig.MobileSnapToFieldOffset;

            // Example: if minHeight were 400, the child sat at y 395 and the threshold were 10,
            // the gap of 5 is under the threshold and nothing moves.
            float minHeight = Math.Abs(minPosition.y);
            // This flag is true when the child is already within the minimum
            // distance of the viewport top, in which case no scroll happens.
            bool alreadyNearTarget = Math.Abs(childPosition.y - minHeight) < DiveDetailsConfig.MobileSnapToMinimumDifferenceToMove;
            
            if (alreadyNearTarget)
                return;
            
            _scrollRect.content.anchoredPosition = newContentPosition;
        }

        


    }
}
