/*
 * Named plugin contract that receives JsonObject payloads through separate data and error
 * handlers.
 */
using Assets.Scripts.UI.GUI.Mobile.UnityMobileInput.Json;
using System;

namespace Assets.Scripts.UI.GUI.Mobile.UnityMobileInput
{
    public interface IPlugin
    {
        String Name { get; }

        void OnData(JsonObject data);
        void OnError(JsonObject data);
    }
}
