using System;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.HeaderMenu
{
    /// <summary>
    /// A header dropdown (Layout, Connect, Settings) that HeaderMenu opens and closes: it shows and
    /// hides its own game object, which holds the menu's content, and tells the content's
    /// controller, if one is set.
    /// </summary>
    public class DropdownMenuView : MonoBehaviour, IMenuView
    {
        public Action OnOpen;
        public Action OnClose;

        public void Open()
        {
            gameObject.SetActive(true);
            OnOpen?.Invoke();
        }

        public void Close()
        {
            gameObject.SetActive(false);
            OnClose?.Invoke();
        }

        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }
    }
}
