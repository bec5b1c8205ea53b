/*
 * Re-encrypts stored cloud and OneDrive credentials with Crypto.StringEncrypt_DotNet in two stages
 * recorded in the database, starts or hands off to a companion RBClient executable, runs a
 * registration helper, and prepares a new database's encryption settings. UpdateDotNetEncryption
 * reads Preferences.ENC_CHECK to pick the stage to run. After a stage succeeds it writes the next
 * stage number to the Preferences table and reads it back, so stage 0 can flow straight into stage
 * 1 within one call. Start_RBClient may end this process through Close_RClient.
 * CheckAndEncryptNewDatabase fills ENCRYPT_PW_PLAINTEXT and the static fields of frmRegistration
 * from the cached Global.objdtPreferences row, may ask for a server address, writes back to
 * Preferences and reloads that cache; RandomPassword, backed by SecureRnd, supplies its generated
 * encryption password.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Npgsql;
using Delimon.Win32.IO;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// ENC_CHECK 0 runs the SetNames stage, and 1 runs the Preferences and CloudDrive stage.
        /// With any other value, such as 2 once both stages are done, neither block runs and the
        /// method logs and returns false. A stage that fails returns false and leaves EncCheck
        /// unchanged, so the same stage is tried again on the next call.
        /// </summary>
        private bool UpdateDotNetEncryption()
        {
            bool returnVal = false;

            string identifier = ""; string strSQL = "";

            try
            {
                Logs.WriteLog("EncCheck - Start - " + Preferences.ENC_CHECK, 0);
                // For DB type 1 every string literal in the stage 1 statements becomes N'...',
                // matching the N'...' literals the SetNames stage writes explicitly. For type 0
                // identifier stays empty, so the literals are plain '...'.
                if (Global.intDBType == 1)
                    identifier = "N";
                if (Preferences.ENC_CHECK == 0)
                {
                    Logs.WriteLog("EncCheck(SetNames) : Updating...", 0);
                    // Every SetNames row is visited, but only ID and the five OneDrive columns are
                    // used; objdt is reused further down for the Preferences read-back.
                    strSQL = "Select * FROM [SetNames]";
                    DataTable objdt = objDB.get_Data(strSQL);
                    // An empty or unreadable SetNames table counts as success, so the stage still
                    // moves EncCheck to 1.
                    returnVal = true;
                    if (objdt != null && objdt.Rows.Count > 0)
                    {
                        long lngSetID = 0;

                        string OneDriveClientID = "";
                        string OneDriveClientSecret = "";
                        string OneDriveTenantID = "";
                        string OneDriveUserID = "";
                        string ODAccessToken = "";
                        int i = 0;

                        while (i < objdt.Rows.Count)
                        {
                            try
                            {
                                // returnVal is reset at the start of each row, so after the loop
                                // it holds the outcome of the last row only. Failures on earlier
                                // rows are logged and processing goes on.
                                returnVal = false;
                                lngSetID = 0;
                                try
                                {
                                    // A DBNull ID becomes "0". Convert.ToInt16 throws for values
                                    // outside -32768..32767, and the empty catch then leaves
                                    // lngSetID at the 0 it was reset to.
                                    string strSID = objdt.Rows[i]["ID"] != DBNull.Value ? Convert.ToString(objdt.Rows[i]["ID"]) : "0";
                                    if (!string.IsNullOrEmpty(strSID)) lngSetID = Convert.ToInt16(strSID);
                                }
                                catch { }

                                // Stored values are first decrypted with Crypto.StringDecrypt(...,
                                // true) and later re-encrypted with StringEncrypt_DotNet. A DBNull
                                // column becomes an empty string without a decrypt call, and an
                                // exception while decrypting jumps to the row catch, which marks
                                // the row failed.
                                ODAccessToken = objdt.Rows[i]["ODAccessToken"] != DBNull.Value ? (Crypto.StringDecrypt((string)objdt.Rows[i]["ODAccessToken"], true)) : "";

                                OneDriveClientID = objdt.Rows[i]["OneDriveClientID"] != DBNull.Value ? (Crypto.StringDecrypt((string)objdt.Rows[i]["OneDriveClientID"], true)) : "";
                                OneDriveClientSecret = objdt.Rows[i]["OneDriveClientSecret"] != DBNull.Value ? (Crypto.StringDecrypt((string)objdt.Rows[i]["OneDriveClientSecret"], true)) : "";
                                OneDriveTenantID = objdt.Rows[i]["OneDriveTenantID"] != DBNull.Value ? (Crypto.StringDecrypt((string)objdt.Rows[i]["OneDriveTenantID"], true)) : "";
                                OneDriveUserID = objdt.Rows[i]["OneDriveUserID"] != DBNull.Value ? (Crypto.StringDecrypt((string)objdt.Rows[i]["OneDriveUserID"], true)) : "";

                                // A client ID plus a secret take precedence: the four credential
                                // columns are rewritten and ODAccessToken is left as stored. For
                                // example, with an empty TenantID, the empty string is still
                                // passed through StringEncrypt_DotNet and written. The token-only
                                // branch runs only when the ID or the secret is empty.
                                if (!string.IsNullOrEmpty(OneDriveClientID) && !string.IsNullOrEmpty(OneDriveClientSecret))
                                {
                                    if (Global.intDBType == 0)
                                        strSQL = "UPDATE [SetNames] SET [OneDriveClientID] = '" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveClientID)) + "', [OneDriveClientSecret] = '" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveClientSecret)) + "', [OneDriveTenantID] = '" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveTenantID)) + "', [OneDriveUserID] = '" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveUserID)) + "' WHERE [ID] = " + lngSetID;
                                    else if (Global.intDBType == 1)
                                        strSQL = "UPDATE [SetNames] SET [OneDriveClientID] = N'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveClientID)) + "', [OneDriveClientSecret] = N'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveClientSecret)) + "', [OneDriveTenantID] = N'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveTenantID)) + "', [OneDriveUserID] = N'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(OneDriveUserID)) + "' WHERE [ID] = " + lngSetID;

                                    // The result of update_Data is treated as an affected-row
                                    // count; zero leaves this row marked as failed.
                                    if (objDB.update_Data(strSQL) > 0)
                                    {
                                        returnVal = true;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(ODAccessToken))
                                {
                                    if (Global.intDBType == 0)
                                        strSQL = "UPDATE [SetNames] SET [ODAccessToken] = '" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(ODAccessToken)) + "' WHERE [ID] = " + lngSetID;
                                    else if (Global.intDBType == 1)
                                        strSQL = "UPDATE [SetNames] SET [ODAccessToken] = N'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(ODAccessToken)) + "' WHERE [ID] = " + lngSetID;

                                    Logs.WriteLog("EncCheck(SetNames) : " + strSQL, 0);
                                    if (objDB.update_Data(strSQL) > 0)
                                    {
                                        Logs.WriteLog("EncCheck(SetNames) : Updated.", 0);
                                        returnVal = true;
                                    }
                                }
                                else
                                {
                                    // Rows with no OneDrive data count as success.
                                    Logs.WriteLog("EncCheck(SetNames) : No data to update - SetID: " + lngSetID, 0);
                                    returnVal = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logs.WriteLog("Excp(UpdateDotNetEncryption(RC)) - SetNames - Ex: " + ex.Message, 0);
                                Logs.WriteLog("Unable to encryt(DotNet) for OneDrive SetID - " + lngSetID, 0);
                                returnVal = false;
                            }

                            i++;
                        }
                    }

                    // EncCheck is set to 1 only on success, and it is read back rather than set in
                    // memory, so ENC_CHECK mirrors the database. If the read-back throws,
                    // ENC_CHECK stays 0, the stage 1 block below is skipped in this call and the
                    // method returns true.
                    if (returnVal)
                    {
                        strSQL = "UPDATE [Preferences] SET EncCheck = 1";
                        if (objDB.update_Data(strSQL) > 0)
                        {
                            returnVal = true;
                            try
                            {
                                strSQL = "Select * FROM [Preferences]";
                                objdt = objDB.get_Data(strSQL);
                                if (objdt != null && objdt.Rows.Count > 0)
                                {
                                    string strEncCheck = objdt.Rows[0]["EncCheck"] != DBNull.Value ? Convert.ToString(objdt.Rows[0]["EncCheck"]) : "0";
                                    if (!string.IsNullOrEmpty(strEncCheck)) Preferences.ENC_CHECK = Convert.ToInt16(strEncCheck);
                                }
                            }
                            catch { }
                        }
                        else returnVal = false;
                    }
                    else
                    {
                        // Returning here leaves EncCheck at 0, so the whole SetNames stage runs
                        // again on the next call.
                        Logs.WriteLog("EncCheck(SetNames) : Update failed.", 0);
                        return returnVal;
                    }

                    Logs.WriteLog("EncCheck(S) - " + Preferences.ENC_CHECK, 0);
                }

                // This block runs with ENC_CHECK 1, either left by an earlier call or set just now
                // by stage 0. Its steps run in order: rewrite Preferences, rewrite every
                // CloudDrive row, then set EncCheck to 2. Each failing step returns before the
                // next one starts.
                if (Preferences.ENC_CHECK == 1)
                {
                    try
                    {
                        Logs.WriteLog("EncCheck(Preferences) : Updating...", 0);
                        strSQL = "Select * FROM [Preferences]";
                        DataTable objdt = objDB.get_Data(strSQL);
                        if (objdt != null && objdt.Rows.Count > 0)
                        {
                            // The local names do not match the columns; each holds whatever is
                            // read into it below, for example Bucket holds S3_AccessKey and SEC
                            // holds S3_BucketName.
                            string Bucket = "";
                            string AE = "";
                            string SEC = "";
                            string RB = "";
                            string VAULT = "";
                            string WS_Bucket = "";
                            string WS_AE = "";
                            string WS_SEC = "";
                            string WS_RB = "";
                            string DB_AE = "";
                            string DB_SEC = "";
                            try
                            {
                                returnVal = false;
                                // Only the first Preferences row is read. These values are taken
                                // as stored, with no StringDecrypt call, before they are passed to
                                // StringEncrypt_DotNet.
                                Bucket = objdt.Rows[0]["S3_AccessKey"] != DBNull.Value ? (string)objdt.Rows[0]["S3_AccessKey"] : string.Empty;
                                AE = objdt.Rows[0]["S3_SecretKey"] != DBNull.Value ? (string)objdt.Rows[0]["S3_SecretKey"] : string.Empty;
                                SEC = objdt.Rows[0]["S3_BucketName"] != DBNull.Value ? (string)objdt.Rows[0]["S3_BucketName"] : string.Empty;
                                RB = objdt.Rows[0]["S3_Region"] != DBNull.Value ? (string)objdt.Rows[0]["S3_Region"] : string.Empty;
                                VAULT = objdt.Rows[0]["GD_AccessKey"] != DBNull.Value ? (string)objdt.Rows[0]["GD_AccessKey"] : string.Empty;

                                WS_Bucket = objdt.Rows[0]["WS_AccessKey"] != DBNull.Value ? (string)objdt.Rows[0]["WS_AccessKey"] : string.Empty;
                                WS_AE = objdt.Rows[0]["WS_SecretKey"] != DBNull.Value ? (string)objdt.Rows[0]["WS_SecretKey"] : string.Empty;
                                WS_SEC = objdt.Rows[0]["WS_BucketName"] != DBNull.Value ? (string)objdt.Rows[0]["WS_BucketName"] : string.Empty;
                                WS_RB = objdt.Rows[0]["WS_Region"] != DBNull.Value ? (string)objdt.Rows[0]["WS_Region"] : string.Empty;

                                DB_AE = objdt.Rows[0]["Dropbox_AccessKey"] != DBNull.Value ? (string)objdt.Rows[0]["Dropbox_AccessKey"] : string.Empty;
                                DB_SEC = objdt.Rows[0]["Dropbox_SecretKey"] != DBNull.Value ? (string)objdt.Rows[0]["Dropbox_SecretKey"] : string.Empty;

                                // ServerURL and FTPLogin are read as stored and used unchanged in
                                // the WHERE clause to address the same row.
                                string strServerURL = objdt.Rows[0]["ServerURL"] != DBNull.Value ? (string)objdt.Rows[0]["ServerURL"] : string.Empty;
                                string strFTPLogin = objdt.Rows[0]["FTPLogin"] != DBNull.Value ? (string)objdt.Rows[0]["FTPLogin"] : string.Empty;

                                string strIAS3 = "";
                                // Each provider group is included only when its first column
                                // (S3_AccessKey, GD_AccessKey, WS_AccessKey or Dropbox_AccessKey)
                                // is non-empty. The other columns of a group are encrypted and
                                // written even when they are empty.
                                if (!string.IsNullOrEmpty(Bucket))
                                {
                                    strIAS3 = "[S3_AccessKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(Bucket)) + "', [S3_SecretKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(AE)) + "', [S3_BucketName] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(SEC)) + "', [S3_Region] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(RB)) + "' ";
                                }

                                string strGD = "";
                                if (!string.IsNullOrEmpty(VAULT))
                                {
                                    strGD = "[GD_AccessKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(VAULT)) + "' ";
                                }

                                string strWS = "";
                                if (!string.IsNullOrEmpty(WS_Bucket))
                                {
                                    strWS = "[WS_AccessKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(WS_Bucket)) + "', [WS_SecretKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(WS_AE)) + "', [WS_BucketName] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(WS_SEC)) + "', [WS_Region] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(WS_RB)) + "' ";
                                }

                                string strDB = "";
                                if (!string.IsNullOrEmpty(DB_AE))
                                {
                                    strDB = "[Dropbox_AccessKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(DB_AE)) + "', [Dropbox_SecretKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(DB_SEC)) + "' ";
                                }

                                // Non-empty groups are joined with ", " in the fixed order S3, GD,
                                // WS, Dropbox. For example, with only GD and Dropbox present,
                                // strFinal becomes strGD + ", " + strDB; with none present, no
                                // UPDATE is issued.
                                string strFinal = "";
                                if (!string.IsNullOrEmpty(strIAS3)) strFinal = strIAS3;

                                if (!string.IsNullOrEmpty(strGD))
                                {
                                    if (!string.IsNullOrEmpty(strFinal))
                                        strFinal = strFinal + ", " + strGD;
                                    else
                                        strFinal = strGD;
                                }

                                if (!string.IsNullOrEmpty(strWS))
                                {
                                    if (!string.IsNullOrEmpty(strFinal))
                                        strFinal = strFinal + ", " + strWS;
                                    else
                                        strFinal = strWS;
                                }

                                if (!string.IsNullOrEmpty(strDB))
                                {
                                    if (!string.IsNullOrEmpty(strFinal))
                                        strFinal = strFinal + ", " + strDB;
                                    else
                                        strFinal = strDB;
                                }

                                if (!string.IsNullOrEmpty(strFinal))
                                {
                                    // If no row matches the ServerURL and FTPLogin pair,
                                    // update_Data reports no affected rows and returnVal stays
                                    // false, which stops the stage below.
                                    strSQL = "UPDATE [Preferences] SET " + strFinal + " WHERE [ServerURL] = '" + Common.ReplaceSingleQuote(strServerURL) + "' AND [FTPLogin] = '" + Common.ReplaceSingleQuote(strFTPLogin) + "'";

                                    Logs.WriteLog("EncCheck(Preferences) : " + strSQL, 0);
                                    if (objDB.update_Data(strSQL) > 0)
                                    {
                                        Logs.WriteLog("EncCheck(Preferences) : Updated.", 0);
                                        returnVal = true;
                                    }
                                }
                                else
                                {
                                    // With no credential groups present, the step counts as done.
                                    Logs.WriteLog("EncCheck(Preferences) : No data to update.", 0);
                                    returnVal = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception while building or running the update leaves
                                // returnVal false, which ends the stage at the check below.
                                Logs.WriteLog("Excp(UpdateDotNetEncryption(RC)) - Preferences - Ex: " + ex.Message, 0);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog("Excp(UpdateDotNetEncryption(RC)) - Preferences - Ex: " + ex.Message, 0);
                    }

                    // Returning here keeps EncCheck at 1, so the Preferences and CloudDrive steps
                    // both run again on the next call.
                    if (!returnVal)
                    {
                        Logs.WriteLog("EncCheck(Preferences) : Update failed.", 0);
                        return returnVal;
                    }

                    try
                    {
                        Logs.WriteLog("EncCheck(Cloud) : Updating...", 0);
                        // returnVal is reset so the CloudDrive step must prove its own success.
                        returnVal = false;
                        strSQL = "Select * FROM [CloudDrive]";
                        DataTable objdt = objDB.get_Data(strSQL);

                        if (objdt != null && objdt.Rows.Count > 0)
                        {
                            string Bucket = "";
                            string AE = "";
                            string SEC = "";
                            string RB = "";
                            string DB_RBToken = "";
                            string DB_AccessToken = "";

                            long lngCloudID = 0;
                            int i = 0;

                            while (i < objdt.Rows.Count)
                            {
                                try
                                {
                                    returnVal = false;
                                    // Each CloudDrive row is handled on its own: the six columns
                                    // read here are all rewritten together, and CloudID picks the
                                    // row.
                                    Bucket = objdt.Rows[i]["AccessKey"] != DBNull.Value ? (string)objdt.Rows[i]["AccessKey"] : string.Empty;
                                    AE = objdt.Rows[i]["SecretKey"] != DBNull.Value ? (string)objdt.Rows[i]["SecretKey"] : string.Empty;
                                    SEC = objdt.Rows[i]["BucketName"] != DBNull.Value ? (string)objdt.Rows[i]["BucketName"] : string.Empty;
                                    RB = objdt.Rows[i]["Region"] != DBNull.Value ? (string)objdt.Rows[i]["Region"] : string.Empty;

                                    DB_RBToken = objdt.Rows[i]["Dropbox_RefreshToken"] != DBNull.Value ? (string)objdt.Rows[i]["Dropbox_RefreshToken"] : string.Empty;
                                    DB_AccessToken = objdt.Rows[i]["Dropbox_AccessToken"] != DBNull.Value ? (string)objdt.Rows[i]["Dropbox_AccessToken"] : string.Empty;

                                    try
                                    {
                                        // A DBNull CloudID becomes "0". Convert.ToInt16 throws for
                                        // values outside -32768..32767, and the empty catch
                                        // swallows that.
                                        string strCloudID = objdt.Rows[i]["CloudID"] != DBNull.Value ? Convert.ToString(objdt.Rows[i]["CloudID"]) : "0";
                                        if (!string.IsNullOrEmpty(strCloudID)) lngCloudID = Convert.ToInt16(strCloudID);
                                    }
                                    catch { }

                                    // These lines make sure each value is an empty string rather
                                    // than null before it is encrypted.
                                    if (string.IsNullOrEmpty(Bucket)) Bucket = "";
                                    if (string.IsNullOrEmpty(AE)) AE = "";
                                    if (string.IsNullOrEmpty(SEC)) SEC = "";
                                    if (string.IsNullOrEmpty(RB)) RB = "";
                                    if (string.IsNullOrEmpty(DB_RBToken)) DB_RBToken = "";
                                    if (string.IsNullOrEmpty(DB_AccessToken)) DB_AccessToken = "";

                                    // The row is rewritten unless AccessKey, Dropbox_RefreshToken
                                    // and Dropbox_AccessToken are all empty; SecretKey, BucketName
                                    // or Region alone do not trigger it. For example, a row
                                    // holding only a Dropbox access token is still rewritten, with
                                    // its empty fields encrypted as well.
                                    if (!(string.IsNullOrEmpty(Bucket) && string.IsNullOrEmpty(DB_RBToken)) || !string.IsNullOrEmpty(DB_AccessToken))
                                    {
                                        strSQL = "UPDATE [CloudDrive] SET [AccessKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(Bucket)) + "', [SecretKey] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(AE)) + "', [BucketName] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(SEC)) + "', [Region] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(RB)) + "', [Dropbox_RefreshToken] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(DB_RBToken)) + "', [Dropbox_AccessToken] = " + identifier + "'" + Common.ReplaceSingleQuote(Crypto.StringEncrypt_DotNet(DB_AccessToken)) + "' WHERE [CloudID] = " + lngCloudID;

                                        Logs.WriteLog("EncCheck(Cloud) : " + strSQL, 0);
                                        // Zero affected rows leaves returnVal false for this row.
                                        if (objDB.update_Data(strSQL) > 0)
                                        {
                                            Logs.WriteLog("EncCheck(Cloud) : Updated.", 0);
                                            returnVal = true;
                                        }
                                    }
                                    else
                                    {
                                        // A row with nothing to encrypt counts as success.
                                        Logs.WriteLog("EncCheck(Cloud) : No data to update.", 0);
                                        returnVal = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Unlike the SetNames loop, one failing row returns false at
                                    // once, leaving EncCheck at 1 and the remaining rows
                                    // unprocessed.
                                    Logs.WriteLog("Excp(UpdateDotNetEncryption(RC)) - CloudID - " + lngCloudID + " => Ex: " + ex.Message, 0);
                                    return returnVal;
                                }

                                i++;
                            }
                        }
                        else
                        {
                            // An empty CloudDrive table counts as success, so EncCheck can still
                            // move to 2.
                            Logs.WriteLog("EncCheck(Cloud) : No data to update.", 0);
                            returnVal = true;
                        }
                    }
                    catch(Exception ex)
                    {
                        // returnVal keeps the value it held when the exception was thrown.
                        Logs.WriteLog("Excp(UpdateDotNetEncryption(RC)) - Cloud - Ex: " + ex.Message, 0);
                    }

                    // As in stage 0, EncCheck becomes 2 only on success and is read back into
                    // ENC_CHECK. Once ENC_CHECK is 2, later calls run neither stage.
                    if (returnVal)
                    {
                        strSQL = "UPDATE [Preferences] SET EncCheck = 2";
                        if (objDB.update_Data(strSQL) > 0)
                        {
                            Logs.WriteLog("EncCheck updated successfully.", 0);
                            returnVal = true;

                            try
                            {
                                strSQL = "Select * FROM [Preferences]";
                                DataTable objdt = objDB.get_Data(strSQL);
                                if (objdt != null && objdt.Rows.Count > 0)
                                {
                                    string strEncCheck = objdt.Rows[0]["EncCheck"] != DBNull.Value ? Convert.ToString(objdt.Rows[0]["EncCheck"]) : "0";
                                    if (!string.IsNullOrEmpty(strEncCheck)) Preferences.ENC_CHECK = Convert.ToInt16(strEncCheck);
                                }
                            }
                            catch { }
                        }
                        else returnVal = false;
                    }
                    else
                    {
                        Logs.WriteLog("EncCheck(Cloud) : Update failed.", 0);
                        return returnVal;
                    }
                }
                Logs.WriteLog("EncCheck(Final) - " + Preferences.ENC_CHECK, 0);
            }
            catch (Exception ex)
            {
                // Exceptions outside the per-step handlers land here, and returnVal keeps whatever
                // value it held at that moment.
                Logs.WriteLog("Excp(UpdateDotNetEncryption(RC))-Ex: " + ex.Message, 0);
            }

            Logs.WriteLog("EncCheck - End", 0);
            return returnVal;
        }

        /// <summary>
        /// Launches RBClient.exe from the Global.ClientDB folder only when no process named
        /// rbclient (other than this one) is running. With bCloseRClient set, Close_RClient is called whether or not
        /// RBClient was already running.
        /// </summary>
        private void Start_RBClient(bool bCloseRClient)
        {
            bool bFound = false;

            try
            {
                System.Diagnostics.Process[] lsProcesses;

                // GetProcessesByName already filters by name. The loop also requires a lowercase
                // name match and a different process Id, so this process never counts as a running
                // RBClient.
                lsProcesses = System.Diagnostics.Process.GetProcessesByName("rbclient");

                foreach (System.Diagnostics.Process currentProcess in lsProcesses)
                {
                    if (currentProcess.ProcessName.ToLower() == "rbclient" && currentProcess.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                    {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    Logs.WriteLog("Run RBClient.exe...", 0);

                    // The path is built from Global.ClientDB. When the file is missing the method
                    // returns before Close_RClient, so this client keeps running even when
                    // bCloseRClient is true.
                    string strExe = Common.AppendBS(Global.ClientDB) + "rbClient.exe";
                    if(!File.Exists(strExe))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBClient.exe", 0);
                        return;
                    }

                    string strOut = "";
                    // strOut is empty here; CallReg passes "/reg" in the same position.
                    Common.RunExternalExes(strExe, strOut, "Normal");

                    // With bCloseRClient set, this process ends once RBClient has been launched or
                    // found already running.
                    if(bCloseRClient)
                        Close_RClient();
                }
                else
                {
                    if(bCloseRClient)
                        Close_RClient();
                }
            }
            catch (Exception ex)
            {
                // Failures, including those from process enumeration, are only logged, and the
                // current process keeps running.
                Logs.WriteLog("Excp(Start_RBClient())-Ex: " + ex.Message, 0);
            }
        }

        /// <summary>
        /// Kills this client's own process when it is named exactly rClient; unlike the check in
        /// Start_RBClient, this match is case-sensitive. Unless an exception is thrown, control
        /// does not come back to the caller, because Environment.Exit(0) ends the process with exit
        /// code 0.
        /// </summary>
        private void Close_RClient()
        {
            try
            {
                Logs.WriteLog("Close rClient.exe...", 0);

                System.Diagnostics.Process[] lsProcesses;

                // Only this process is killed: the Id check skips any other process named rClient.
                lsProcesses = System.Diagnostics.Process.GetProcessesByName("rClient");

                foreach (System.Diagnostics.Process currentProcess in lsProcesses)
                {
                    if (currentProcess.ProcessName == "rClient" && currentProcess.Id == System.Diagnostics.Process.GetCurrentProcess().Id)
                    {
                        currentProcess.Kill();
                        break; //Exit the loop, as we've successfully terminated the process
                    }
                }

                lsProcesses = null;

                // ExitThread ends the message loop on the calling thread before the process-wide
                // exit on the next line.
                Application.ExitThread();
                Environment.Exit(0);
                Environment.Exit(Environment.ExitCode);
                Application.Exit();

                Close();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Close_RClient())-Ex: " + ex.Message, 0);
            }
        }

        /// <summary>
        /// Runs rbService.exe with the /reg argument when the file exists. A missing file and any
        /// exception are logged and never passed on to the caller.
        /// </summary>
        private void CallReg()
        {
            try
            {
                string winLoc = "";

                // Takes the first non-empty value among SystemRoot, windir and the Windows special
                // folder.
                winLoc = Environment.GetEnvironmentVariable("SystemRoot");
                if (string.IsNullOrEmpty(winLoc)) winLoc = Environment.GetEnvironmentVariable("windir");
                if (string.IsNullOrEmpty(winLoc)) winLoc = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

                if (!string.IsNullOrEmpty(winLoc))
                {
                    // Only the drive root is kept, so "C:\Windows" becomes "C:\" and the
                    // executable is looked for in a system32 folder directly under that root. A
                    // value shorter than three characters makes Substring throw, and the catch
                    // logs it.
                    winLoc = winLoc.Substring(0,3);
                    winLoc = Common.AppendBS(winLoc) + @"system32\rbService.exe";

                    if (!File.Exists(winLoc))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + winLoc, 0);
                        return;
                    }

                    string strOut = "/reg";
                    Common.RunExternalExes(winLoc, strOut, "Normal");
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("CallReg()" + ex.Message, 0);
            }
        }

        /// <summary>
        /// Returns true when a generated password and an entered address were saved, when bAskIP is
        /// set and an address was entered, or when EncryptPW is not handled as AUTOMATIC or DEMO,
        /// which includes AUTOMATIC while Global.AutoConvert is off. The branches that open a form,
        /// or find no Preferences row, return false.
        /// </summary>
        private bool CheckAndEncryptNewDatabase(bool bASK = false, bool bAskIP = false)
        {
            bool returnVal = false;
            bool ReadyForKey = true;
            string strSQL = "";
            string strURL = "";

            try
            {
                Logs.WriteLog("Calling CheckAndEncryptNewDatabase()", 0);

                // Preferences are loaded when the cache is null or has no rows, before any row-0
                // read below.
                if (Global.objdtPreferences == null)
                {
                    DBModule.LoadPreferences();
                }
                else
                {
                    if (Global.objdtPreferences.Rows.Count == 0)
                        DBModule.LoadPreferences();
                }

                Logs.WriteLog("AskIP - " + bAskIP.ToString(), 0);

                if (!bAskIP)
                {
                    if (Global.objdtPreferences != null && Global.objdtPreferences.Rows.Count > 0)
                    {
                        // Values are read as stored. In the AUTOMATIC path they are passed through
                        // Common.EncryptAndCheck before they are written back.
                        string strEncryptPW = Convert.ToString(Global.objdtPreferences.Rows[0]["EncryptPW"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["EncryptPW"]));

                        string strUser = Convert.ToString(Global.objdtPreferences.Rows[0]["UserLogin"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["UserLogin"]));
                        string strPassword = Convert.ToString(Global.objdtPreferences.Rows[0]["UserPassword"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["UserPassword"]));
                        string strFTPLogin = Convert.ToString(Global.objdtPreferences.Rows[0]["FTPLogin"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["FTPLogin"]));
                        string strFTPPassword = Convert.ToString(Global.objdtPreferences.Rows[0]["FTPPassword"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["FTPPassword"]));
                        string strSetsOnServer = Convert.ToString(Global.objdtPreferences.Rows[0]["SetsOnServer"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["SetsOnServer"]));
                        strURL = Convert.ToString(Global.objdtPreferences.Rows[0]["ServerURL"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["ServerURL"]));
                        string strAuthentication = Convert.ToString(Global.objdtPreferences.Rows[0]["Authentication"] == DBNull.Value ? "" : Convert.ToString(Global.objdtPreferences.Rows[0]["Authentication"]));

                        // These fields are set before any form below is opened.
                        ENCRYPT_PW_PLAINTEXT = strEncryptPW;
                        frmRegistration.USERNAME = strUser;
                        frmRegistration.PASSWORD = strPassword;
                        frmRegistration.BACKUP_SERVER_URL = strURL;
                        frmRegistration.AUTHENTICATION = strAuthentication;

                        // The encryption password is logged only when it is one of the two marker
                        // values; any other value is masked.
                        Logs.WriteLog("EncryptPW - " + (strEncryptPW.ToUpper() == "AUTOMATIC" || strEncryptPW.ToUpper() == "DEMO" ? strEncryptPW : "***"), 0);
                        // The comparisons use ToUpper, so "automatic" or "Demo" also match.
                        if (strEncryptPW.ToUpper() == "AUTOMATIC" && Global.AutoConvert)
                        {
                            // Any empty credential marks the database as not ready for a key. Each
                            // non-empty one is replaced by its EncryptAndCheck form for the UPDATE
                            // statements below.
                            if (string.IsNullOrEmpty(strUser)) ReadyForKey = false;
                            else strUser = Common.EncryptAndCheck(strUser);

                            if (string.IsNullOrEmpty(strPassword)) ReadyForKey = false;
                            else strPassword = Common.EncryptAndCheck(strPassword);

                            if (string.IsNullOrEmpty(strFTPLogin)) ReadyForKey = false;
                            else strFTPLogin = Common.EncryptAndCheck(strFTPLogin);

                            if (string.IsNullOrEmpty(strFTPPassword)) ReadyForKey = false;
                            else strFTPPassword = Common.EncryptAndCheck(strFTPPassword);

                            if (string.IsNullOrEmpty(strAuthentication)) ReadyForKey = false;
                            else strAuthentication = Common.EncryptAndCheck(strAuthentication);

                            Logs.WriteLog("ASK - " + bASK.ToString(), 0);
                            // Without bASK a key is generated: the 8-character mixed-case
                            // plaintext from RandomPassword stays in ENCRYPT_PW_PLAINTEXT, and its
                            // EncryptAndCheck form is what gets stored.
                            if (!bASK)
                            {
                                ENCRYPT_PW_PLAINTEXT = RandomPassword(8);
                                strEncryptPW = Common.EncryptAndCheck(ENCRYPT_PW_PLAINTEXT);

                                // InputBox returns an empty string when cancelled. Cancelling
                                // therefore saves nothing, skips CreateEscrow and leaves returnVal
                                // false, while ENCRYPT_PW_PLAINTEXT still holds the generated
                                // value.
                                strURL = Microsoft.VisualBasic.Interaction.InputBox("Enter your RBS Server's IP address or Domain Name:", "Enter Server IP Address");
                                Logs.WriteLog("ServerURL - " + strURL, 0);

                                if (!string.IsNullOrEmpty(strURL))
                                {
                                    strURL = Common.EncryptAndCheck(strURL);

                                    strSQL = "UPDATE [Preferences] SET  [ServerURL] = '" + Common.ReplaceSingleQuote(strURL) + "',"
                                        + "  [UserLogin] = '" + Common.ReplaceSingleQuote(strUser) + "',"
                                        + "  [UserPassword] = '" + Common.ReplaceSingleQuote(strPassword) + "',"
                                        + "  [FTPLogin] = '" + Common.ReplaceSingleQuote(strFTPLogin) + "',"
                                        + "  [FTPPassword] = '" + Common.ReplaceSingleQuote(strFTPPassword) + "',"
                                        + "  [EncryptPW] = '" + Common.ReplaceSingleQuote(strEncryptPW) + "'";
                                    int result = db_MOD.update_Data(strSQL);

                                    // The cache is reloaded after the write so later readers see
                                    // the encrypted values; CreateEscrow then receives the
                                    // plaintext password.
                                    DBModule.LoadPreferences();

                                    CreateEscrow(ENCRYPT_PW_PLAINTEXT, 1);
                                    returnVal = true;
                                }
                            }
                            else
                            {
                                Logs.WriteLog("ReadyForKey - " + ReadyForKey.ToString(), 0);
                                // With bASK no password is generated; the stored EncryptPW and
                                // ServerURL are written back as read, and the key is left to
                                // frmEncryptionKey.
                                if (!ReadyForKey)
                                {
                                    // With a credential missing, EncryptPW is cleared both in the
                                    // database and in ENCRYPT_PW_PLAINTEXT, and no key form is
                                    // shown.
                                    strEncryptPW = "";
                                    ENCRYPT_PW_PLAINTEXT = "";
                                    strSQL = "UPDATE [Preferences] SET  [ServerURL] = '" + Common.ReplaceSingleQuote(strURL) + "',"
                                        + "  [UserLogin] = '" + Common.ReplaceSingleQuote(strUser) + "',"
                                        + "  [UserPassword] = '" + Common.ReplaceSingleQuote(strPassword) + "',"
                                        + "  [FTPLogin] = '" + Common.ReplaceSingleQuote(strFTPLogin) + "',"
                                        + "  [FTPPassword] = '" + Common.ReplaceSingleQuote(strFTPPassword) + "',"
                                        + "  [EncryptPW] = '" + Common.ReplaceSingleQuote(strEncryptPW) + "'";
                                    int result = db_MOD.update_Data(strSQL);
                                }
                                else
                                {
                                    strSQL = "UPDATE [Preferences] SET  [ServerURL] = '" + Common.ReplaceSingleQuote(strURL) + "',"
                                        + "  [UserLogin] = '" + Common.ReplaceSingleQuote(strUser) + "',"
                                        + "  [UserPassword] = '" + Common.ReplaceSingleQuote(strPassword) + "',"
                                        + "  [FTPLogin] = '" + Common.ReplaceSingleQuote(strFTPLogin) + "',"
                                        + "  [FTPPassword] = '" + Common.ReplaceSingleQuote(strFTPPassword) + "',"
                                        + "  [EncryptPW] = '" + Common.ReplaceSingleQuote(strEncryptPW) + "'";
                                    int result = db_MOD.update_Data(strSQL);

                                    Logs.WriteLog("Calling [frmEncryptionKey]", 0);

                                    // This form is hidden, and ShowDialog blocks until
                                    // frmEncryptionKey closes; returnVal stays false in this
                                    // branch.
                                    Hide();
                                    frmRegistration.WM_Registration = true;
                                    frmEncryptionKey objfrmEncryptionKey = new frmEncryptionKey();
                                    objfrmEncryptionKey.ShowInTaskbar = false;
                                    objfrmEncryptionKey.StartPosition = FormStartPosition.CenterScreen;
                                    objfrmEncryptionKey.ShowDialog();
                                }
                            }

                            // RequestKey is cleared after every AUTOMATIC path, including a
                            // cancelled address prompt.
                            Global.RequestKey = false;
                        }
                        else if (strEncryptPW.ToUpper() == "DEMO")
                        {
                            // In DEMO mode the registration form is shown only when no server
                            // address is stored; returnVal stays false either way.
                            if (string.IsNullOrEmpty(strURL))
                            {
                                Logs.WriteLog("Calling [frmRegistration]", 0);

                                Hide();
                                frmRegistration.WM_Registration = true;
                                frmRegistration objfrmRegistration = new frmRegistration();
                                objfrmRegistration.ShowInTaskbar = false;
                                objfrmRegistration.StartPosition = FormStartPosition.CenterScreen;
                                objfrmRegistration.ShowDialog();
                            }
                        }
                        else
                        {
                            // Any other EncryptPW, and AUTOMATIC while Global.AutoConvert is
                            // false, is taken as already set up.
                            Logs.WriteLog("EncryptPW value may be encrypted", 0);
                            returnVal = true;
                        }
                    }
                }
                else if (bAskIP)
                {
                    // bAskIP replaces only the server address, encrypted with EncryptAndCheck, and
                    // leaves the other Preferences columns as they are.
                    strURL = Microsoft.VisualBasic.Interaction.InputBox("Enter your RBS Server's IP address or Domain Name:", "Enter Server IP Address");
                    Logs.WriteLog("ServerURL - " + strURL, 0);

                    if (!string.IsNullOrEmpty(strURL))
                    {
                        string strServerURL = Common.EncryptAndCheck(strURL);

                        strSQL = "UPDATE [Preferences] SET [ServerURL] = '" + Common.ReplaceSingleQuote(strServerURL) + "'";
                        int result = db_MOD.update_Data(strSQL);

                        returnVal = true;
                        Global.RequestKey = false;
                    }
                    else
                    {
                        // Returning here skips the final LoadPreferences call below.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // returnVal keeps its value so far, and the reload below still runs.
                Logs.WriteLog("CheckAndEncryptNewDatabase()" + ex.Message, 0);
            }

            DBModule.LoadPreferences(); //To get demo record if trail expired so that registration form will popup again.

            return returnVal;
        }

        /// <summary>
        /// Builds btLength characters by scaling each SecureRnd draw from code 48 ('0') upward and
        /// shifting codes past '9' (and, for mixed case, past 'Z') onto letters. On an exception it
        /// logs and returns an empty string.
        /// </summary>
        private string RandomPassword(byte btLength = 10, eCaseType CharacterCase = eCaseType.ecaseMixedcase)
        {
            string RandomPasswordRet = string.Empty;
            string strPassword = string.Empty;
            byte bCount = 0;
            byte btChr = 0;

            try
            {
                for (bCount = 1; bCount <= btLength; bCount++)
                {
                    if (CharacterCase == eCaseType.ecaseLowercase)
                    {
                        //Lowercase
                        btChr = (byte)(SecureRnd() * 36 + 48);
                        // Codes 48 to 57 stay digits and higher codes move up by 39 onto lowercase
                        // letters, so 58 becomes 97 ('a') and 83 becomes 122 ('z').
                        if (btChr > 57) btChr += Convert.ToByte(39);
                    }
                    else if (CharacterCase == eCaseType.ecaseUppercase)
                    {
                        btChr = (byte)(SecureRnd() * 36 + 48);
                        // The same scale, shifted by 7 onto uppercase letters, so 58 becomes 65
                        // ('A') and 83 becomes 90 ('Z').
                        if (btChr > 57) btChr += Convert.ToByte(7);
                    }
                    else
                    {
                        //Mixedcase
                        btChr = (byte)(SecureRnd() * 62 + 48);
                        // The scale of 62 covers digits and both cases. Codes above 57 move by 7
                        // onto 'A' to 'Z', and codes that then pass 90 move a further 6 past the
                        // punctuation before 'a'. For example, 84 becomes 91 and then 97 ('a'),
                        // and 109 becomes 122 ('z').
                        if (btChr > 57) btChr += Convert.ToByte(7);
                        if (btChr > 90) btChr += Convert.ToByte(6);
                    }
                    // The character for each code is appended, so the string grows by one
                    // character per pass.
                    strPassword += Common.Chr(btChr).ToString();
                }
                RandomPasswordRet = strPassword;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(RandomPassword())-Ex: " + ex.Message, 0);
            }

            return RandomPasswordRet;
        }

        /// <summary>
        /// Returns a float in [0, 1) from a cryptographic generator, creating and disposing a new
        /// RandomNumberGenerator on each call.
        /// </summary>
        private static float SecureRnd()
        {
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(buffer);
            // Shifting right by 8 keeps the top 24 bits, 0 to 16777215, which a float holds
            // exactly. Dividing by 2^24 = 16777216 maps them into [0, 1), so the largest result is
            // 16777215/16777216, about 0.99999994.
            return (BitConverter.ToUInt32(buffer, 0) >> 8) / 16777216f;
        }
    }
}
