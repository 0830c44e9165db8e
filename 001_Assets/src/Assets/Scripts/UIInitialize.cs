/*
 * Builds and returns a profile view from the local cache, the user profiles, the selection state,
 * the statistics and profile controllers, and a MonoBehaviour passed in as the coroutine runner.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.DiveLogStatistics.Common;
using UnityEngine;

namespace Assets.Scripts
{
    public interface UIInitialize
    {
        IProfileView Initialize(
            ILocalCache localCache, 
            UserProfiles userProfiles, 
            SelectionState selectionState, 
            DiveLogStatisticsController statsController,
            ProfileController profileController,
            MonoBehaviour coroutineRunner);
    }
}
