namespace RBSyncPurge
{
    // Missing from the first commit: the catalog type (DBConn.DB_Type: 0 Access, 1 SQL Server) and Catalog.Status
    // values, under the four names RBSyncPurge's files use for them.
    public static class Constants
    {
        public const int MsAccess = 0;
        public const int SQLServer = 1;
    }

    public enum eSQLType
    {
        eAccess = 0,
        eSQLServer = 1
    }

    public static class RBVars
    {
        public enum RBDB_TYPE
        {
            RBACCESS = 0,
            RBSQL = 1
        }
    }

    // 2 = uploaded to the server (028 TransferLibrary sets Status 2 when a file is transferred).
    public enum enCatalogStatus
    {
        Uploaded = 2
    }
}
