// Stand-in for the mobile input plugin's core (native text fields on phones) and its JSON object,
// whose vendored receiver and plugin interface sit in 001 under the same namespace. Receivers are
// registered under ids; a message for the native side has nowhere to go on a desktop, as in the
// plugin outside a phone, so it is logged.
using Assets.Scripts.UI.GUI.Mobile.UnityMobileInput.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Mobile.UnityMobileInput.Json
{
    public class JsonObject : JObject
    {
    }
}

namespace Assets.Scripts.UI.GUI.Mobile.UnityMobileInput
{
    public static class MobileInput
    {
        private static readonly Dictionary<int, MobileInputReceiver> _receivers = new Dictionary<int, MobileInputReceiver>();
        private static int _lastId;

        public static int Register(MobileInputReceiver receiver)
        {
            _receivers[++_lastId] = receiver;
            return _lastId;
        }

        public static void RemoveReceiver(int id)
        {
            _receivers.Remove(id);
        }

        /// <summary>Sends the receiver's message, tagged with its id, to the native side.</summary>
        public static void Execute(int id, JsonObject data)
        {
            data["id"] = id;
            Debug.Log("Mobile input (no native text fields here): " + data.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
