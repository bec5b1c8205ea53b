/*
 * File selection codes with explicit values; ARCHIVE_BIT is 0 even though it is listed second.
 */
namespace RBSyncPurge
{
    public enum FileSelection
    {
        MODIFIED_DATETIME = 1,
        ARCHIVE_BIT = 0,
        FAST_PICK = 2
    }
}
