/*
 * Log kinds with implicit values 0, 1 and 2, the same as RBSyncPurge's int log constants.
 */
namespace RBSyncPurge
{
    public enum LOG_TYPE
    {
        SESSION_LOG,
        BACKUP_LOG,
        DEBUG_LOG
    }
}
