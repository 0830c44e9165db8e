/*
 * Base for components that exchange JSON data through MobileInput: Start registers the instance
 * and keeps the returned id, Execute passes data under that id, and OnDestroy removes the
 * registration. A subclass that overrides Start or OnDestroy must call the base method, or the id
 * is never registered or released.
 */
using Assets.Scripts.UI.GUI.Mobile.UnityMobileInput.Json;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Mobile.UnityMobileInput
{
    public abstract class MobileInputReceiver : MonoBehaviour
    {
        private int _id;

        public abstract void Send(JsonObject data);

        public abstract void Hide();

        protected virtual void Start()
        {
            this._id = MobileInput.Register(this);
        }

        protected virtual void OnDestroy()
        {
            MobileInput.RemoveReceiver(this._id);
        }

        protected void Execute(JsonObject data)
        {
            MobileInput.Execute(this._id, data);
        }
    }
}
