using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.HeaderMenu
{
    /// <summary>
    /// A header dropdown (Layout, Connect, Settings) that HeaderMenu opens and closes: it shows and
    /// hides its own game object, which holds the menu's buttons.
    /// </summary>
    public class DropdownMenuView : MonoBehaviour, IMenuView
    {
        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }
    }
}
