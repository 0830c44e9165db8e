/*
 * Shows and hides a mobile statistics window by toggling its GameObject, and has the injected
 * statistics controller render the window's content each time it opens.
 */
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.UI.GUI.Mobile;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.GUI;

public class StatsWindowController : MonoBehaviour, IMobileWindow
{
    private DiveLogStatisticsController _diveLogStatisticsController;

    /// <summary>
    /// Must be called before Open, because Open uses the stored controller without a null check.
    /// </summary>
    public void Initialize(DiveLogStatisticsController diveLogStatisticsController)
    {
        _diveLogStatisticsController = diveLogStatisticsController;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Rendering runs on every Open, after the object is activated.
        _diveLogStatisticsController.RenderDiveLogStatisticsWindow();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
