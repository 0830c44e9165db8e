using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions on the main thread: any thread may queue one, and the next Update runs everything
/// queued so far, in queue order.
/// </summary>
public class EventProcessor : MonoBehaviour
{
    /// <summary>
    /// The latest awakened processor.
    /// </summary>
    public static EventProcessor instance;

    private readonly object _queueLock = new object();
    private List<Action> _queuedEvents = new List<Action>();

    private void Awake()
    {
        instance = this;
    }

    public void QueueEvent(Action action)
    {
        lock (_queueLock)
        {
            _queuedEvents.Add(action);
        }
    }

    private void Update()
    {
        List<Action> executing;
        lock (_queueLock)
        {
            executing = _queuedEvents;
            _queuedEvents = new List<Action>();
        }
        foreach (var action in executing)
        {
            action();
        }
    }
}
