/*
 * Codes for the two database kinds: 0 for Access and 1 for SQL.
 */
namespace RBSyncPurge
{
    public enum DBType
    {
        MS_Access = 0,
        MS_SQL = 1
    }
}
