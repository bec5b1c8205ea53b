
/*
 * Declares the option enums for purge location and sync method choice.
 */
namespace RBSyncPurge
{
    public enum ePurgeLocation
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        OnlyServer = 1,
        All = 2
    }
    public enum eSyncMethod { BACKUPSETS, DAYS };
    public enum SyncMethod { BACKUPSETS, DAYS };
}
