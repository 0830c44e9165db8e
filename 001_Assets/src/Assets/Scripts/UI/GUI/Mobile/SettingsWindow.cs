/*
 * A window that can be shown and hidden, whose back button returns to another window. Initialize
 * must run before Open or Close: it stores the return window, hooks the back button, and uses this
 * object when no separate target object is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class SettingsWindow : MonoBehaviour, IMobileWindow
    {
        public Button BackButton;

        private IMobileWindow _backButtonTargetWindow;

        [SerializeField]
        private GameObject _targetGameObject;

        public void Initialize(IMobileWindow backButtonTargetWindow)
        {
            _backButtonTargetWindow = backButtonTargetWindow;
            BackButton.onClick.AddListener(BackButtonClicked);
            if (_targetGameObject == null)
            {
                _targetGameObject = gameObject;
            }
        }

        public void Open()
        {
            _targetGameObject.SetActive(true);
        }

        public void Close()
        {
            _targetGameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the return window before closing this one.
        /// </summary>
        private void BackButtonClicked()
        {
            _backButtonTargetWindow.Open();
            Close();
        }
    }
}
