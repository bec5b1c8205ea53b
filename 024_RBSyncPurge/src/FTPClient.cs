using System;
using System.Data;
using VelreVel;

namespace RBSyncPurge
{
    // Missing from the first commit: RBSyncPurge's side of the backup server, a thin class over VelreVel.TransferLibrary.
    // It logs in as 014 does (frmBackupProgress.RCDProcess.cs): the FTP settings from the catalog's Preferences, decrypted.
    public class FTPClient
    {
        TransferLibrary objTransfer;

        bool Connect()
        {
            if (objTransfer != null && objTransfer.IsFTPConnected())
                return true;
            objTransfer = new TransferLibrary();
            objTransfer.DBType = DBConn.DB_Type;
            objTransfer.MDBPath = DBConn.DB_Path;
            objTransfer.MDBName = DBConn.DB_Name_OLDB;
            objTransfer.SQLServerName = DBConn.DB_Server;
            objTransfer.SQLUserName = DBConn.DB_User;
            objTransfer.SQLPassword = DBConn.DB_Pass;
            objTransfer.ST_LOGFolder = RKey.LOGFolder;
            objTransfer.ST_LogSize = RKey.LOG_SIZE;
            objTransfer.Version = RKey.SVERSION;
            objTransfer.strNpLog = RKey.NPLogs;
            DataTable objFTPDetails = objTransfer.GetFTPDetails();
            if (objFTPDetails == null || objFTPDetails.Rows.Count == 0)
                return false;
            objTransfer.serverURL = objTransfer.DecryptString(objFTPDetails.Rows[0]["ServerURL"].ToString());
            objTransfer.ServerPort = objFTPDetails.Rows[0]["FTPPort"].ToString();
            objTransfer.Username = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPLogin"].ToString());
            objTransfer.Password = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPPassword"].ToString());
            objTransfer.AccountGroup = objTransfer.DecryptString(objFTPDetails.Rows[0]["Authentication"].ToString());
            return objTransfer.ConnectFTP() && objTransfer.IsFTPConnected();
        }

        /// <summary>Removes sStorename from server folder sFolder, or the whole folder (bFolder); with bRename the file is
        /// renamed to sRenamePrefix + sStorename instead. True when the server did it.</summary>
        public bool Sync_FTP(string sFolder, string sStorename, long lSize, bool bFolder, bool bRename, string sRenamePrefix)
        {
            if (!Connect())
                return false;
            if (bFolder)
                return objTransfer.sync_DeleteFolderinServer(sFolder);
            if (bRename)
                return objTransfer.sync_RenameFileinServer(sFolder, sStorename, sRenamePrefix + sStorename);
            return objTransfer.sync_DeleteFileinServer(sFolder, sStorename);
        }
    }
}
