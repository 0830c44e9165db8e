/*
 * Contract for a profile view that receives its controller, user profiles and sync thread
 * controller through Initialize.
 */
using Assets.Scripts.Sync.SyncV4;

namespace Assets.Scripts.Profile
{
    public interface IProfileView
    {
        void Initialize(ProfileController profileController, UserProfiles userProfiles, SyncThreadController syncThreadController);
    }
}
