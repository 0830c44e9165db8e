/*
 * Animates two RectTransforms toward targets. Expand restarts a one-second run that moves
 * expandingObject's anchorMin toward a target while HidingObject slides toward the position set by
 * Shrink. When the run ends, FinishedResizeAction fires once.
 */
using System;
using UnityEngine.Events;
using UnityEngine;


public class ExpandController : MonoBehaviour
{
    public bool isExpanded = false;

    public RectTransform expandingObject;
    public RectTransform HidingObject;
    float duration = 1.0f;
    float t = 1.0f;

    private Vector2 targetHidingVector2;
    private Vector2 targetVector2;
    
    public Action FinishedResizeAction;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void Expand(RectTransform anchorMinTarget)
    {
        t = 0.0f;
        targetVector2 = anchorMinTarget.anchorMin;
        isExpanded = false;
    }

    public void Shrink(RectTransform anchorPositionTarget)
    {
        // This only sets the target; HidingObject moves only while an Expand run is in progress.
        targetHidingVector2 = anchorPositionTarget.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {

        if (expandingObject == null || HidingObject == null)
            return;

        if (t < 1.0f)
        {
            // Each frame, Lerp starts from the current value with a growing t, so the motion eases
            // out; for example, t 0.5 covers half the remaining distance.
            expandingObject.anchorMin = Vector2.Lerp(expandingObject.anchorMin, targetVector2, t);
            HidingObject.anchoredPosition = Vector2.Lerp(HidingObject.anchoredPosition, targetHidingVector2, t);

            t += Time.deltaTime / duration;
        } 
        else if(isExpanded == false)
        {
            FinishedResizeAction?.Invoke();
            isExpanded = true;
        }
    }
}
