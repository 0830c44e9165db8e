using Assets.Scripts.Persistence.LocalCache;

namespace Assets.Scripts.Autocomplete.Controller.Mobile
{
    /// <summary>
    /// The suggestions of the mobile details screen.
    /// </summary>
    public class MobileAutoCompleteController : AutoCompleteController
    {
        public MobileAutoCompleteController(ILocalCache localCache) : base(localCache)
        {
        }
    }
}
