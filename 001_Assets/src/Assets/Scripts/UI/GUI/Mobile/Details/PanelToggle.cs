using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile.Details
{
    /// <summary>
    /// A collapsible section of the dive details screen: its header shows a title and a short
    /// summary (e.g. the maximum depth), and a tap on it opens or closes the content.
    /// </summary>
    public class PanelToggle : MonoBehaviour
    {
        public Button ToggleButton;
        public Text TitleText;
        public Text SummaryText;
        public GameObject Content;

        private bool _isInitialized;

        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Wires the header once; later calls do nothing.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            ToggleButton.onClick.AddListener(Toggle);
        }

        public void Toggle()
        {
            Content.SetActive(!Content.activeSelf);
        }

        public void SetTitles(string title, string summary = "")
        {
            TitleText.text = title;
            SummaryText.text = summary ?? "";
        }
    }
}
