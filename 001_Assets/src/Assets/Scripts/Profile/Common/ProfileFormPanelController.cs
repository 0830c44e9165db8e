using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common
{
    /// <summary>
    /// What the account forms opened from the profile menu share: the feedback line, the progress
    /// indicator shown while the cloud answers, and the form's keyboard handling.
    /// </summary>
    public abstract class ProfileFormPanelController : MonoBehaviour
    {
        public Text FeedbackTextForUser;
        public CircularProgressIndicator ProgressIndicator;
        public FormSubmissionController FormSubmissionController;

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the form with the feedback line set and its first field selected.
        /// </summary>
        protected void Show(string feedback)
        {
            FeedbackTextForUser.text = feedback;
            gameObject.SetActive(true);
            FormSubmissionController?.Open();
        }

        /// <summary>
        /// A failed cloud call: the inputs are usable again and the feedback line gives the error
        /// code and the message.
        /// </summary>
        protected void ShowError(int errorCode, string reason, string message)
        {
            SetLoadingState(false);
            Debug.LogError(reason);
            FeedbackTextForUser.text = $"\n[Error: {errorCode}] " + message;
        }

        protected void SetLoadingState(bool loadingState)
        {
            ProgressIndicator.gameObject.SetActive(loadingState);
            SetInputsInteractable(!loadingState);
        }

        protected abstract void SetInputsInteractable(bool isInteractable);
    }
}
