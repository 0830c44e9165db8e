/*
 * Starts a firmware list refresh that reports back through a completion callback or a failure
 * callback.
 */
using System;
using Assets.Scripts.Firmware;

namespace Assets.Scripts.DataManagers
{
    public interface IFirmwareProvider
    {
        void BeginRefreshFirmwareList(Action<RefreshFirmwareResponse> onComplete, Action<RefreshFirmwareResponse> onFail);
    }
}
