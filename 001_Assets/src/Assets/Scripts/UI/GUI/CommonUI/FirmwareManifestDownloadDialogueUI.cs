/*
 * Builds one modal linear progress dialog from MaterialUI's DialogManager for fetching the
 * firmware list. Its title and body come from the constants below, and it is stored in
 * FirmwareUpdateManifestRetrieval so callers can show and hide it.
 */
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.GUI.CommonWidgets;
using Assets.Scripts.UI.GUI.Dives;
using Assets.Scripts.UI.GUI.LanguageSource;
using Firmware;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI
{
    public class FirmwareManifestDownloadDialogueUI
    {
        // Dialogs
        public DialogProgress FirmwareUpdateManifestRetrieval;

        // Title Strings
        public const string FIRMWARE_UPDATE_TITLE_STRING = "Firmware Update";

        // Description Body Strings
        public const string FIRMWARE_RETRIEVE_FIRMWARE_LIST_BODY_STRING = "Retrieving firmware list";
        public DialogProgress _dialog;

        /// <summary>
        /// Keeping the dialog after Hide lets the same instance be shown again. Each call still
        /// creates a fresh dialog and replaces the stored one.
        /// </summary>
        public void InitializeUIDialogues()
        {
            FirmwareUpdateManifestRetrieval = DialogManager.CreateProgressLinear();
            FirmwareUpdateManifestRetrieval.titleSection.SetTitle(FIRMWARE_UPDATE_TITLE_STRING, null);
            FirmwareUpdateManifestRetrieval.bodyText.text = FIRMWARE_RETRIEVE_FIRMWARE_LIST_BODY_STRING;
            FirmwareUpdateManifestRetrieval.destroyOnHide = false;
            FirmwareUpdateManifestRetrieval.isModal = true;
        }
    }
}
