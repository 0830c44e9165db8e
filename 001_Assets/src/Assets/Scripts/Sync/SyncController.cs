/*
 * Tracks the sync runs in progress, at most one per user name, and hands each one to
 * SyncThreadController. Sync creates a context, makes its completion delegate remove it from the
 * list, and starts it. Stop removes a context and stops its thread. The constructor also
 * initializes UserSyncPersistentState with the thread controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.Sync.SyncV4;
using UnityEngine;

namespace Assets.Scripts.Sync
{
    public class SyncController
    {
        public int ActiveSyncContextCount => _activeSyncProcessContexts.Count;
        private readonly List<SyncProcessContext> _activeSyncProcessContexts = new List<SyncProcessContext>();
        private readonly SyncThreadController _syncThreadController;
        private readonly ILocalCache _localCache;
        private readonly ISyncCloudService _cloudService;

        public SyncController(SyncThreadController syncThreadController, ILocalCache localCache, ISyncCloudService cloudService)
        {
            _syncThreadController = syncThreadController;
            _localCache = localCache;
            _cloudService = cloudService;
            UserSyncPersistentState.Init(_syncThreadController);
        }

        public SyncProcessContext GetUserContext(string userName)
        {
           return _activeSyncProcessContexts.Find(x => x.UserName.Equals(userName) );
        }

        /// <summary>
        /// Returns null without starting anything if the user already has an active run. The
        /// auto-sync timer callback checks GetUserContext first for this reason.
        /// </summary>
        public SyncProcessContext Sync(string userName, ServiceCredentials credentials)
        {
            int existingIndex = _activeSyncProcessContexts.FindIndex(x => x.UserName.Equals(userName));
            if (existingIndex >= 0)
            {
                LogManager.Trace("SyncController.Sync: There is already an active process for " + userName, LogManager.LOGLEVEL.ERROR);
                return null;
            }

            var processContext = new SyncProcessContext(
                userName,
                credentials,
                _localCache,
                _cloudService);

            // Completion removes the context itself, so a finished run frees the user for the next
            // Sync.
            processContext.RunCompleteDelegate = () =>
            {
                _activeSyncProcessContexts.Remove(processContext);
            };

            RunSync(processContext);
            return processContext;
        }

        /// <summary>
        /// Stops the context at the head of the active list, if there is one.
        /// </summary>
        public void Stop(int index)
        {
             if (_activeSyncProcessContexts.Count <= 0)
                return;
            var context = _activeSyncProcessContexts[0];
            Stop(context);
        }

        public void Stop(SyncProcessContext context)
        {
            if (!_activeSyncProcessContexts.Contains(context))
                return;

            _activeSyncProcessContexts.Remove(context);
            _syncThreadController.Stop(context);
        }

        /// <summary>
        /// Adds the context only if it is absent, so running a tracked context again does not list
        /// it twice.
        /// </summary>
        public void RunSync(SyncProcessContext context)
        {
            _syncThreadController.Start(context);
            if (!_activeSyncProcessContexts.Contains(context))
                _activeSyncProcessContexts.Add(context);
        }

    }
}
