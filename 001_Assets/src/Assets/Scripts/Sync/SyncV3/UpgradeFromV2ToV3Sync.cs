/*
 * Moves an older database to sync version 3 by writing SyncV3Metadata for each deleted log and
 * each dive log the data service returns. The user is asked first; accepting runs the work on a
 * background task behind a progress dialog. Both the success path and the failure path call
 * HideLoadingBar, which closes that dialog. The dialog is kept in a static field shared by these
 * methods.
 */
using System;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Extensions;
using MaterialUI;

namespace Assets.Scripts.Sync.SyncV3
{
    public class UpgradeFromV2ToV3Sync
    {

        public static void GenerateV3SyncMetadataIfNeeded(IDataService dataService) {
            // Only versions below 3 other than 0 bring up the prompt: version 0 and anything at or
            // above 3 return at once. For example, 2 shows the alert and 3 does nothing.
            if (dataService.GetDBVersion() == 0 || dataService.GetDBVersion() >= 3) {
                return;
            }
            
            DialogManager.ShowAlert("We need to update your database to the latest version. This can take a minute or so. ", () => { OnAffirmativeButtonClicked(dataService); },
                "Ok", "Update to latest",MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
        }

        /// <summary>
        /// async void means an exception thrown in the task is not returned to any caller, so it is
        /// caught here, the progress dialog is closed and an alert is shown.
        /// </summary>
        static async void OnAffirmativeButtonClicked(IDataService dataservice) {
            // Stored in the static field so that HideLoadingBar can reach it later.
            loadingDialogProgress = DialogManager.ShowProgressLinear("Upgrading your database to the latest version. This should only take a minute.",
                "Please wait", MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, HideLoadingBar);

            int numerator = 0;
            var createdDevice = Settings.DeviceUniqueIdentifier;
            try {
            // The database work runs on a thread-pool thread; ConfigureAwait(true) brings the rest
            // of this method back to the calling context before the dialogs are touched.
            await System.Threading.Tasks.Task.Run(async () =>
            {

                dataservice.UpdateDbToMinVersion();
                
                foreach (var deletedLog in dataservice.GetDeletedLogs()) {
                    // A delete's metadata uses DeletedAsOf as both its created and its modified
                    // time, and this device for both device fields.
                    dataservice.AddOrUpdateDeleteSyncMetadata(new SyncV3Metadata {
                        Id = deletedLog.DiveID,
                        LastModifiedServerTime = deletedLog.DeletedAsOf,
                        CreatedDevice = createdDevice,
                        CreatedTime = deletedLog.DeletedAsOf,
                        LastModifiedDevice = createdDevice
                    });
                    numerator++;
                }
                
                foreach (var dive in dataservice.GetDiveLogsWithRaw()) {
                    // Each dive gets two identical entries, one for the log and one for its
                    // details, created at the header's Unix timestamp and modified at
                    // LastModified().
                    dataservice.AddOrUpdateDiveLogSyncMetadata(new SyncV3Metadata {
                        Id = dive.DiveID,
                        LastModifiedServerTime = dive.LastModified(),
                        CreatedDevice = createdDevice,
                        CreatedTime = default(DateTime).FromUnixTimeStamp(dive.DiveLogHeader.Timestamp),
                        LastModifiedDevice = createdDevice
                    });

                    dataservice.AddOrUpdateDiveLogDetailsSyncMetadata(new SyncV3Metadata {
                        Id = dive.DiveID,
                        LastModifiedServerTime = dive.LastModified(),
                        CreatedDevice = createdDevice,
                        CreatedTime = default(DateTime).FromUnixTimeStamp(dive.DiveLogHeader.Timestamp),
                        LastModifiedDevice = createdDevice
                    });
                    numerator++;
                }

            }).ConfigureAwait(true);
            } catch (Exception) {
                HideLoadingBar();
                DialogManager.ShowAlert("The database update could not be completed. Please try again later.", () => { },
                    "Ok", "Update failed", MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
                return;
            }
            HideLoadingBar();
        }

        private static MaterialUI.DialogProgress loadingDialogProgress;
        private static void HideLoadingBar() {

            // There is nothing to hide when no dialog was shown or it is already inactive.
            if (loadingDialogProgress == null || !loadingDialogProgress.isActiveAndEnabled) {
                return;
            }

            loadingDialogProgress.progressIndicator.SetProgress(0);
            loadingDialogProgress.progressIndicator.StartIndeterminate();
            loadingDialogProgress.Hide();

        }
    }
}
