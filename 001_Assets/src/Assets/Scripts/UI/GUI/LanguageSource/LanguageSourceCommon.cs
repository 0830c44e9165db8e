/*
 * Holds English UI texts as compile-time constants. A const value is copied into the code that
 * uses it when that code is compiled, so callers in another assembly keep the old text until they
 * are rebuilt.
 */
namespace Assets.Scripts.UI.GUI.LanguageSource
{
    /// <summary>
    /// Texts shared by several screens (sync status, the quit prompt, dialog buttons).
    /// </summary>
    public static class LanguageSourceCommon
    {
        public const string Confirm = "Confirm";
        public const string Cancel = "Cancel";
        public const string Exit = "Exit";
        public const string Sync = "Sync";
        public const string SyncStatusSyncing = "Syncing...";
        public const string SyncStatusLocalPending = "Changes waiting to sync";
        public const string SyncStatusRemotePending = "New changes in the cloud";
        public const string SyncApplicationQuitHasPendingLocalChangeTitle = "Changes not synced yet";
        /// <summary>
        /// This body is a yes-or-no question, so the dialog that shows it offers buttons to answer
        /// it.
        /// </summary>
        public const string PromptQuitBody = "Some of your changes have not been synced to the cloud yet. Sync them before you exit?";
        public const string AlertBodyActiveSyncing = "Please wait while your dives are synced.";
    }
}
