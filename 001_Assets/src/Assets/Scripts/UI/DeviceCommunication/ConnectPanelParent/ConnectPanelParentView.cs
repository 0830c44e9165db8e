using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent
{
    /// <summary>
    /// The connect tab's frame that holds the scanning and connected panels.
    /// </summary>
    public class ConnectPanelParentView : MonoBehaviour
    {
        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
