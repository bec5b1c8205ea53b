/*
 * Numeric codes 1 to 4 for backup kinds; no member has the value 0.
 */
namespace RBSyncPurge
{
    public enum BackupType
    {
        INCREMENTAL = 1,
        DIFFERENTIAL = 2,
        FULL = 3,
        BACKUP_PATCH = 4
    }
}
