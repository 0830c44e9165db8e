/*
 * Watches screen orientation from a coroutine that Awake starts, checking every
 * CHECK_DELAY_SECONDS. When the orientation differs from the last one seen, each Action in the
 * static OnOrientationChange list is queued on EventProcessor. Every check also re-enables all
 * four autorotation directions. Polling stops once OnDestroy clears the shared static flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI;
using UnityEngine;

public class MobileDeviceRotationManager : MonoBehaviour
{
    public static List<Action> OnOrientationChange = new List<Action>();
    /// <summary>
    /// Read on every loop pass, so a new value applies from the next wait.
    /// </summary>
    public static float CHECK_DELAY_SECONDS = 0.5f;

    public bool EditorRedraw;
    /// <summary>
    /// Static and set back to true in Awake, so destroying any instance ends polling until a new
    /// instance wakes.
    /// </summary>
    private static bool _isAlive = true;
    
    protected void Awake()
    {
	    _isAlive = true;
	    StartCoroutine(CheckForChange());
	}

    void OnApplicationPause(bool pause)
    {
        // Only resuming re-enables autorotation; pausing changes nothing.
        if (pause == true)
            return;
        
        const bool ALLOW = true;
        Screen.autorotateToPortrait = ALLOW;
        Screen.autorotateToPortraitUpsideDown = ALLOW;
        Screen.autorotateToLandscapeLeft = ALLOW;
        Screen.autorotateToLandscapeRight = ALLOW;
    }

    IEnumerator CheckForChange()
    {
        // The baseline is taken once, so the starting orientation raises no events.
        var lastScreenOrientation = Screen.orientation;

        while (_isAlive)
        {
            // This re-applies the autorotation flags on every check.
            OnApplicationPause(false);
            
            if (lastScreenOrientation != Screen.orientation)
            {
                lastScreenOrientation = Screen.orientation;
                ExecuteOrientationEvents();
            }

            yield return new WaitForSeconds(CHECK_DELAY_SECONDS);
        }
    }

    private void ExecuteOrientationEvents()
    {
        if (OnOrientationChange == null)
            return;

        foreach (var eventItem in OnOrientationChange)
        {
            //Execute events on main thread
            EventProcessor.instance.QueueEvent(eventItem);
        }
    }

    void OnDestroy()
    {
        _isAlive = false;
    }
}
