/*
 * Runs a one-time metadata repair per user name, remembered by a PlayerPrefs key made of the fixed
 * prefix plus the user name. Both overloads return at once when the key exists. The
 * ProfileController overload writes the key only on success, so a failed repair runs again on the
 * next call.
 */
using Assets.Scripts.Cloud;
using Assets.Scripts.Profile;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Sync 
{
	public class FixupSync
	{
		const string PLAYERPREFS_PERFORMED_METADATA_REPAIR = "PERFORMED_METADATA_REPAIR_";

        public static void FixupRepairMetadata(ProfileController _profileController, string _userName)
		{
			if (PlayerPrefs.HasKey(PLAYERPREFS_PERFORMED_METADATA_REPAIR + _userName))
				return;

				_profileController.RepairMetadata(()=>
				{
					PlayerPrefs.SetInt(PLAYERPREFS_PERFORMED_METADATA_REPAIR + _userName, 1);
				},
				(code, failMessage) => 
				{
				});
        }

        public static void FixupRepairMetadata(ProfileModel model, object fixupReport = null)
        {
            if (PlayerPrefs.HasKey(PLAYERPREFS_PERFORMED_METADATA_REPAIR + model.Username))
                return;

            CloudService.RepairServerSyncV3Metadata(model.Username, model.IdentityId, model.TemporaryCredentials, model.Token,
                (responseString) =>
                {
                },
                (invokeLambdaFailureResponse) => 
                {
                });
        }
    }
}
