/*
 * Purge scope codes 1 and 2; the enum's default value, 0, matches neither.
 */
namespace RBSyncPurge
{
    public enum PurgeLocation
    {
        OnlyServer = 1,
        All = 2
    }
}
