using Assets.Scripts.Persistence.LocalCache;

namespace Assets.Scripts.Autocomplete.Controller.Desktop
{
    /// <summary>
    /// The suggestions of the desktop detail panels' autocomplete fields.
    /// </summary>
    public class DesktopAutoCompleteController : AutoCompleteController
    {
        public DesktopAutoCompleteController(ILocalCache localCache) : base(localCache)
        {
        }
    }
}
