/*
 * Loads the OneDrive connection settings for the current backup set from one row of the SetNames
 * table into the shared BackupSetUp_INI_Info fields and the form's ONEDRIVE_ROOTFOLDER_NAME. Most
 * columns are passed through Crypto.StringCheckAndDecrypt, and a database null becomes an empty
 * string. Each value is written to the debug log as it is set.
 */
using System;
using System.Data;
using System.Management;
using System.Windows.Forms;
using RBSysLibNet82;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {

        public void LoadOneDriveParamaters()
        {
            DataTable dt = new DataTable();
            try
            {
                // The set ID is appended directly into the SQL text. Only the first returned row
                // is ever read.
                dt = RBScanningDAL.get_Data("SELECT [ODAccessToken]" +
                ", [OneDriveClientID]" + ", [OneDriveClientSecret]" + ", [OneDriveTenantID]" +
                ", [OneDriveUserID]" + ", [IsOneDriveCorporateAccount]" + ", [OneDriveUserRootFolder]" +
                " FROM [SetNames] WHERE [ID] =  " + BackupSet_Info.SetNameID +
                "", "SetNames");
                // If the query returns null or no rows, nothing is assigned, so every setting
                // keeps whatever value it already had.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // The flag is stored as text and compared case-insensitively with "true".
                        // For example, "True" gives true, while null or "1" gives false.
                        if (((dt.Rows[0]["IsOneDriveCorporateAccount"] != DBNull.Value) ?
                        (string)dt.Rows[0]["IsOneDriveCorporateAccount"] :
                        string.Empty).ToLower() == "true")
                        { BackupSetUp_INI_Info.IsOneDriveCorporateAccount = true; }
                        else
                        { BackupSetUp_INI_Info.IsOneDriveCorporateAccount = false; }
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.IsOneDriveCorporateAccount: " + BackupSetUp_INI_Info.IsOneDriveCorporateAccount.ToString(), LOG3, DEBUG_LOG, "S");
                        BackupSetUp_INI_Info.OneDriveClientID = (dt.Rows[0]["OneDriveClientID"] != DBNull.Value) ? Crypto.StringCheckAndDecrypt((string)dt.Rows[0]["OneDriveClientID"]) : string.Empty;
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.OneDriveClientID: " + BackupSetUp_INI_Info.OneDriveClientID, LOG3, DEBUG_LOG, "S");
                        BackupSetUp_INI_Info.OneDriveClientSecret = (dt.Rows[0]["OneDriveClientSecret"] != DBNull.Value) ? Crypto.StringCheckAndDecrypt((string)dt.Rows[0]["OneDriveClientSecret"]) : string.Empty;
                        // Unlike the other values, the secret and the access token are logged only
                        // as <empty> or <set>.
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.OneDriveClientSecret: " + (string.IsNullOrEmpty(BackupSetUp_INI_Info.OneDriveClientSecret) ? "<empty>" : "<set>"), LOG3, DEBUG_LOG, "S");
                        BackupSetUp_INI_Info.OneDriveTenantID = (dt.Rows[0]["OneDriveTenantID"] != DBNull.Value) ? Crypto.StringCheckAndDecrypt((string)dt.Rows[0]["OneDriveTenantID"]) : string.Empty;
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.OneDriveTenantID: " + BackupSetUp_INI_Info.OneDriveTenantID, LOG3, DEBUG_LOG, "S");
                        BackupSetUp_INI_Info.ONEDRIVE_USER_ID = (dt.Rows[0]["OneDriveUserID"] != DBNull.Value) ? Crypto.StringCheckAndDecrypt((string)dt.Rows[0]["OneDriveUserID"]) : string.Empty;
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.ONEDRIVE_USER_ID: " + BackupSetUp_INI_Info.ONEDRIVE_USER_ID, LOG3, DEBUG_LOG, "S");
                        // The root folder is read only for corporate accounts and is not
                        // decrypted. For other accounts ONEDRIVE_ROOTFOLDER_NAME keeps its earlier
                        // value, which is still logged below.
                        if (BackupSetUp_INI_Info.IsOneDriveCorporateAccount)
                        { ONEDRIVE_ROOTFOLDER_NAME = (dt.Rows[0]["OneDriveUserRootFolder"] != DBNull.Value) ? (string)dt.Rows[0]["OneDriveUserRootFolder"] : string.Empty; }
                        log.WriteLog("LoadOneDriveParamaters() => ONEDRIVE_ROOTFOLDER_NAME: " + ONEDRIVE_ROOTFOLDER_NAME, LOG3, DEBUG_LOG, "S");
                        BackupSetUp_INI_Info.OneDriveAccessToken = (dt.Rows[0]["ODAccessToken"] != DBNull.Value) ? Crypto.StringCheckAndDecrypt((string)dt.Rows[0]["ODAccessToken"]) : string.Empty;
                        log.WriteLog("LoadOneDriveParamaters() => BackupSetUp_INI_Info.OneDriveAccessToken: " + (string.IsNullOrEmpty(BackupSetUp_INI_Info.OneDriveAccessToken) ? "<empty>" : "<set>"), LOG3, DEBUG_LOG, "S");
                    }
                }
            }
            catch (Exception Ex)
            {
                // The exception is logged to the session log and swallowed. Any fields assigned
                // before the failure keep their new values, and the rest keep their old ones.
                log.WriteLog("Excp(LoadOneDriveParamaters()) Ex: " + Ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
    }
}
