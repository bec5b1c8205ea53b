/*
 * Loads and records error-handling rows for the current backup set, connects to OneDrive, and
 * downloads one OneDrive file for local processing. Error rows are read into
 * lstErrorHandling_Info, or inserted one at a time, using BackupSet_Info.SetNameID; the insert
 * works against either an OleDb or a SQL Server connection depending on DBConn.DB_Type. The
 * connect routine has two branches: a corporate account is validated with client credentials and
 * sets ONEDRIVE_CONNECTED, while a personal account creates OneDriveApi and sends the embedded
 * browser to a sign-out page. The download routine does nothing unless ONEDRIVE_CONNECTED is
 * already true, retries a failed download up to two times, renames the saved file to its OneDrive
 * item ID and then calls Process_OD_Data. It also resets the shared ONEDRIVE_FILE_ID and
 * ONEDRIVE_FILE_IN_PROGRESS fields.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Security.Principal;
using System.Diagnostics;
using Delimon.Win32.IO;
using System.Runtime.Serialization.Formatters.Binary;

using System.Threading.Tasks;
using System.Resources;
using File = Delimon.Win32.IO.File;
using Directory = Delimon.Win32.IO.Directory;
using Path = Delimon.Win32.IO.Path;
using System.Net.Sockets;
using System.Data;
using System.Data.OleDb;

using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;


using VelreVel;

using RBSysLibNet82;
using RBExch2010;
using VelreVel;

using rbCompress;
using BelraRix;
using System.Security.Cryptography;
using System.Management;
using System.Security.Policy;

using RBSyncPurge;
using rbsBMR;
using System.Security.Cryptography.X509Certificates;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {

        #region get ErrorHandling_Info

        /// <summary>
        /// Replaces lstErrorHandling_Info with the stored error rows for BackupSet_Info.SetNameID,
        /// in the row order the query returns. Any failure is logged rather than thrown, so after
        /// an error the list may be empty or only partly filled.
        /// </summary>
        public void get_ErrorHandling_Info()
        {
            // Created here so the disposal step further down always has an object. It is
            // overwritten by the query result, which may be null.
            DataTable DT_Data = new DataTable();
            try
            {
                log.WriteLog(@"calling get_ErrorHandling_Info()..." + BackupSet_Info.SetNameID, LOG0, SESSION_LOG, "");
                // The numeric set ID is joined straight into the WHERE text. The second argument
                // names the table that get_Data returns.
                DT_Data = RBScanningDAL.get_Data("SELECT * FROM ErrorHandling WHERE SetNameID = " + BackupSet_Info.SetNameID, "ErrorHandling");

                // Cleared only after the query has returned, so if the query throws, the list
                // keeps its previous contents.
                lstErrorHandling_Info.Clear();
                if (DT_Data != null)
                {
                    if (DT_Data.Rows.Count > 0)
                    {

                        // These locals are reused for every row. SetNameID is set once from the
                        // backup set because the query filters on that value.
                        long ID = 0;
                        DateTime DateStamp = DateTime.UtcNow;
                        long SetNameID = BackupSet_Info.SetNameID;
                        string ErrorMsg = "";
                        string ErrorCode = "";
                        int Status = 0;

                        for (int iRowIndex = 0; iRowIndex < DT_Data.Rows.Count; iRowIndex++)
                        {
                            ID = Convert.ToInt64(DT_Data.Rows[iRowIndex]["ID"]);
                            DateStamp = Convert.ToDateTime(DT_Data.Rows[iRowIndex]["DateStamp"]);
                            ErrorMsg = Convert.ToString(DT_Data.Rows[iRowIndex]["ErrorMsg"]);
                            ErrorCode = Convert.ToString(DT_Data.Rows[iRowIndex]["ErrorCode"]);
                            // Status is read through Convert.ToInt16, so a stored value outside
                            // the Int16 range (above 32767) throws an OverflowException. The outer
                            // catch logs it, and the rows added before it stay in the list.
                            Status = Convert.ToInt16(DT_Data.Rows[iRowIndex]["Status"]);
                            // Each row becomes one ErrorHandling_Info. For example, three matching
                            // rows produce three entries, in the same order.
                            lstErrorHandling_Info.Add(new ErrorHandling_Info(ID, DateStamp, SetNameID, ErrorMsg, ErrorCode, Status));
                        }
                    }
                    log.WriteLog(@"calling get_ErrorHandling_Info()..." + BackupSet_Info.SetNameID, LOG0, SESSION_LOG, "");
                }


                // Disposal has its own try block so a failure here cannot reach the outer error
                // log. If get_Data returned null, this call throws and the empty catch absorbs it.
                try
                {
                    DT_Data.Dispose();
                }
                catch { }
            }
            catch (Exception ex1)
            {
                log.WriteLog("Error(get_ErrorHandling_Info) - " + ex1.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            // Drops the reference on every path, including after an exception.
            DT_Data = null;
        }

        #endregion


        #region add ErrorHandling

        /// <summary>
        /// Inserts one error row for the current backup set, stamped with the current UTC time and
        /// a fixed Status of 1. It returns ExecuteNonQuery's affected-row count, so 1 means the
        /// insert succeeded and 0 means it failed. Errors are written to BACKUP_LOG, not thrown.
        /// </summary>
        private int add_ErrorHandling(string _errorMsg, string _errorCode)
        {
            // Stays 0 unless ExecuteNonQuery finishes, so callers can treat 0 as "not recorded".
            int iAnswer = 0;
            try
            {
                // One parameterised statement serves both providers. OleDb binds parameters by
                // position rather than by name, so the AddWithValue calls below must stay in the
                // same order as this VALUES list.
                string SQLQ = @"INSERT INTO [ErrorHandling](SetNameID, [DateStamp], [ErrorMsg], [ErrorCode], [Status]) "
                            + " VALUES (@SetNameID, @DateStamp, @ErrorMsg, @ErrorCode, @Status)";

                log.WriteLog(@"Calling add_ErrorHandling()...", LOG3, SESSION_LOG, "S");

                // A DB_Type of 0 selects the OleDb provider. Any other value is treated as SQL
                // Server.
                if (DBConn.DB_Type == 0)
                {
                    using (OleDbConnection conn = new OleDbConnection(DBConn.ConnectionString))
                    {
                        // Open sits outside the inner try, so a connection failure goes to the
                        // outer catch. The using block still disposes the connection.
                        conn.Open();
                        try
                        {
                            using (OleDbCommand command = new OleDbCommand(SQLQ, conn))
                            {
                                // Added in the same order as the column list: SetNameID,
                                // DateStamp, ErrorMsg, ErrorCode, Status. The positional OleDb
                                // binding depends on this order.
                                command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                command.Parameters.AddWithValue("@DateStamp", DateTime.UtcNow);
                                command.Parameters.AddWithValue("@ErrorMsg", _errorMsg);
                                command.Parameters.AddWithValue("@ErrorCode", _errorCode);
                                // Every new row is written with Status 1. get_ErrorHandling_Info
                                // reads the value back through the Status column.
                                command.Parameters.AddWithValue("@Status", 1);
                                iAnswer = command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception exp)
                        {
                            log.WriteLog("Error(add_ErrorHandling) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                }
                else
                {
                    // The SQL Server branch mirrors the OleDb one. Named parameters bind here, but
                    // the order is kept the same so the two branches stay interchangeable.
                    using (SqlConnection conn = new SqlConnection(DBConn.ConnectionString))
                    {
                        conn.Open();
                        try
                        {
                            using (SqlCommand command = new SqlCommand(SQLQ, conn))
                            {
                                command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                command.Parameters.AddWithValue("@DateStamp", DateTime.UtcNow);
                                command.Parameters.AddWithValue("@ErrorMsg", _errorMsg);
                                command.Parameters.AddWithValue("@ErrorCode", _errorCode);
                                command.Parameters.AddWithValue("@Status", 1);
                                iAnswer = command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception exp)
                        {
                            log.WriteLog("Error(add_ErrorHandling) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                }

            }
            catch (Exception ex1)
            {
                log.WriteLog("Error(add_ErrorHandling) - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            // The affected-row count, or 0 after any logged failure.
            return iAnswer;
        }

        #endregion



        /// <summary>
        /// Sets up a OneDrive session in one of two ways, chosen by IsOneDriveCorporateAccount.
        /// Only the corporate branch sets ONEDRIVE_CONNECTED, and only after Validate_Account
        /// succeeds. The personal branch loads a refresh token and points wbBrowser at the sign-out
        /// URI supplied by the Graph API wrapper.
        /// </summary>
        private void ConnectToOneDrive_OLD()
        {
            // NewStatusMessage is the progress text for this form. It is changed to "Connected"
            // only on corporate success.
            NewStatusMessage = "Connecting to OneDrive";
            if (BackupSetUp_INI_Info.IsOneDriveCorporateAccount)
            {
                log.WriteLog("=> OneDrive => Connecting to OneDrive...", LOG0, DEBUG_LOG, "S");
                // The API object is created once and then reused. Its credentials and settings are
                // copied from the INI info on every call, so changes to the setup file take
                // effect.
                if (ObjOneDriveCorporateApi == null)
                {
                    ObjOneDriveCorporateApi = new OneDriveCorporateApi();
                }
                ObjOneDriveCorporateApi.ClientID = BackupSetUp_INI_Info.OneDriveClientID;
                ObjOneDriveCorporateApi.ClientSecret = BackupSetUp_INI_Info.OneDriveClientSecret;
                ObjOneDriveCorporateApi.TenantID = BackupSetUp_INI_Info.OneDriveTenantID;

                ObjOneDriveCorporateApi.DEBUG_LOG_PATH = LogWriter.SCAN_LOG_PATH;
                ObjOneDriveCorporateApi.ONEDRIVE_USER_ID = BackupSetUp_INI_Info.ONEDRIVE_USER_ID;
                // The chunk size is passed on in MB, as the INI field name states.
                ObjOneDriveCorporateApi.OneDriveDownloadChunckSize = BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB;


                // A failed validation leaves ONEDRIVE_CONNECTED unchanged, so a true value from an
                // earlier success still lets downloads run.
                if (ObjOneDriveCorporateApi.Validate_Account())
                {
                    NewStatusMessage = "Connected to OneDrive";
                    log.WriteLog("=> OneDrive => Connected to OneDrive(TC)", LOG0, DEBUG_LOG, "S");
                    ONEDRIVE_CONNECTED = true;
                }
                else
                {
                    log.WriteLog("=> OneDrive => connection to OneDrive failed.", LOG0, DEBUG_LOG, "S");
                }
            }
            else
            {
                log.WriteLog("=>OD=> Connecting to OneDrive...", LOG0, DEBUG_LOG, "S");
                try
                {
                    // A default literal that is kept only when the setup INI file is missing or
                    // cannot be read.
                    RefreshToken = "<ONEDRIVE_REFRESH_TOKEN>";
                    try
                    {
                        // Joins the INI folder and file name. AppendBS adds the folder separator,
                        // for example "C:\Setup" plus "Backup.ini" gives "C:\Setup\Backup.ini".
                        string strINIFilePath = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;
                        log.WriteLog(@"=> BkupSetUpINI - " + strINIFilePath, LOG0, DEBUG_LOG, "S");
                        if (System.IO.File.Exists(strINIFilePath))
                        {
                            INIFile IniFile = new INIFile(strINIFilePath);

                            // Reads the RefTokenOD key from the NGClient section. When the key is
                            // absent, the third argument is returned in its place and replaces the
                            // default set above.
                            RefreshToken = IniFile.IniReadValue("NGClient", "RefTokenOD", "");
                        }
                    }
                    catch
                    {
                    }

                    // Shows the token in the form and makes the embedded browser visible so the
                    // sign-in page can be seen.
                    txtRefreshToken.Text = RefreshToken;
                    wbBrowser.Visible = true;
                    // Records only whether a token is present, never its value.
                    log.WriteLog(@"=>OD=> RefreshToken - " + (string.IsNullOrEmpty(RefreshToken) ? "(empty)" : "(set)"), LOG0, DEBUG_LOG, "S");
                }
                catch (Exception ex1)
                {
                    log.WriteLog("=>OD=>Error(RefreshToken) - " + ex1.Message.ToString(), LOG3, DEBUG_LOG, "S");
                }

                try
                {
                    log.WriteLog("=>OD=> OD step 1", LOG0, DEBUG_LOG, "S");

                    // A new Graph API wrapper is created on each connect. The download routine's
                    // personal branch uses this same OneDriveApi field, so this step must run
                    // before any personal-account download.
                    OneDriveApi = new OneDriveGraphApi(ONEDRIVE_APPLICATION_ID, null);


                    OneDriveApi.DEBUG_LOG_PATH = LogWriter.SCAN_LOG_PATH;

                    log.WriteLog("=>OD=>=>OD=>=> OD step 3", LOG0, DEBUG_LOG, "S");

                    // The browser goes to the URI returned by GetSignOutUri, not to a login URI.
                    Uri uriLogin = OneDriveApi.GetSignOutUri();
                    log.WriteLog("=>OD=> OD step 4", LOG0, DEBUG_LOG, "S");

                    wbBrowser.Navigate(uriLogin);
                    log.WriteLog("=>OD=> OD step 5", LOG0, DEBUG_LOG, "S");


                }
                catch (Exception ex1)
                {
                    log.WriteLog("=>OD=>Excp(ConnectToOneDrive) - " + ex1.Message.ToString(), LOG0, DEBUG_LOG, "S");
                    // Only the inner exception's stack trace is logged, because the outer message
                    // was already written above.
                    if (ex1.InnerException != null)
                    {
                        log.WriteLog("=>OD=>Excp(ConnectToOneDrive) - " + ex1.InnerException.StackTrace, LOG0, DEBUG_LOG, "S");
                    }
                }
            }
        }


        /// <summary>
        /// Downloads one OneDrive file into objODFile.OneDriveDestpath, renames it to "&lt;item
        /// ID&gt;&lt;extension&gt;", updates objODFile.Stage, and calls Process_OD_Data after a
        /// verified rename. A failed download is retried while iRETRY_COUNT is below 2. Failures,
        /// including exceptions, are logged to the audit log and counted in Counter.Scan_ExcpCount.
        /// A null file returns true straight away. Otherwise the result is bStatus, which is set
        /// only by the personal-account DownloadItem calls.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> DownloadFileFromOneDrive(OneDrive_Files objODFile)
        {
            bool bStatus = false;
            // Counts retries, not attempts. Failures at counts 0 and 1 both continue, and a
            // failure at count 2 ends the loop, so a file gets at most three attempts.
            int iRETRY_COUNT = 0;

            // A null entry counts as success. This return also skips the reset of
            // ONEDRIVE_FILE_IN_PROGRESS at the end of the method.
            if (objODFile == null)
            {
                return true;
            }

            log.WriteLog("=>OD=> DownloadFileFromOneDrive() - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

            // Marks the start before the loop. The later retry checks compare Stage against
            // OneDriveDowanload_Completed, and only a verified rename sets that value.
            objODFile.Stage = (int)ClientStage.OneDriveDowanload_Started;
            // Each pass is one download attempt. Every path inside ends with break or continue,
            // apart from the ONEDRIVE_CONNECTED == false case, which drops to the final break.
            while (true)
            {

                try
                {


                    try
                    {
                        // ServicePointManager.SecurityProtocol is a process-wide setting, so this
                        // enables TLS 1.0, 1.1 and 1.2 for every later web request. Any error from
                        // the assignment is ignored.
                        ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    }
                    catch (Exception)
                    {
                    }

                    log.WriteLog("=>OD=> DffOD-1", LOG0, DEBUG_LOG, "S");

                    // Called on every attempt, so a dropped connection is checked again before
                    // each retry. An exception from it is handled by the outer catch like any
                    // other failed attempt.
                    CheckInternetConnection();
                    log.WriteLog("=>OD=> DffOD-1.1", LOG0, DEBUG_LOG, "S");

                    log.WriteLog("=>OD=> DffOD-2", LOG0, DEBUG_LOG, "S");
                    // The shared file ID is cleared at the start of each attempt. In the corporate
                    // branch the ID is then read back from the API object after a successful
                    // download.
                    ONEDRIVE_FILE_ID = "";
                    NewStatusMessage = "Downloading file from OneDrive...";

                    log.WriteLog(@"=>OD=> DownloadFileFromOneDrive - " + objODFile.Filepath + @"; [" + objODFile.Stage + @"]", LOG0, DEBUG_LOG, "S");

                    log.WriteLog("=>OD=> DffOD-1 - " + ONEDRIVE_CONNECTED.ToString(), LOG0, DEBUG_LOG, "S");

                    // When not connected, no branch runs and the loop ends at the final break. In
                    // that case Stage stays at OneDriveDowanload_Started, bStatus stays false, and
                    // nothing is written to the audit log.
                    if (ONEDRIVE_CONNECTED)
                    {
                        log.WriteLog("=>OD=> DffOD-2 - " + BackupSetUp_INI_Info.IsOneDriveCorporateAccount.ToString(), LOG0, DEBUG_LOG, "S");

                        if (BackupSetUp_INI_Info.IsOneDriveCorporateAccount == true)
                        {

                            // Created here as well so a download can run even if the connect
                            // routine's corporate branch never built the object. The settings
                            // copied below match the ones the connect routine copies, plus the
                            // write-override flag.
                            if (ObjOneDriveCorporateApi == null)
                            {
                                ObjOneDriveCorporateApi = new OneDriveCorporateApi();
                            }

                            log.WriteLog("=>OD=> DffOD-3 - ", LOG0, DEBUG_LOG, "S");

                            ObjOneDriveCorporateApi.ClientID = BackupSetUp_INI_Info.OneDriveClientID;
                            ObjOneDriveCorporateApi.ClientSecret = BackupSetUp_INI_Info.OneDriveClientSecret;
                            ObjOneDriveCorporateApi.TenantID = BackupSetUp_INI_Info.OneDriveTenantID;

                            ObjOneDriveCorporateApi.DEBUG_LOG_PATH = LogWriter.SCAN_LOG_PATH;
                            ObjOneDriveCorporateApi.ONEDRIVE_USER_ID = BackupSetUp_INI_Info.ONEDRIVE_USER_ID;
                            ObjOneDriveCorporateApi.OneDriveDownloadChunckSize = BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB;
                            ObjOneDriveCorporateApi.ONEDRIVE_WRITE_FILE_OVERRIDE = BackupSetUp_INI_Info.ONEDRIVE_WRITE_FILE_OVERRIDE;

                            log.WriteLog("=> OneDrive => Filepath   - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                            // Turns Windows separators into URL-style slashes. The double
                            // backslash is replaced first, so "A\\B" becomes "A/B" rather than
                            // "A//B". For example, "Docs\Sub" becomes "Docs/Sub".
                            objODFile.Folderpath = objODFile.Folderpath.Replace(@"\\", "/").Replace(@"\", "/");

                            // A folder path equal to the file name (for example, both "notes.txt")
                            // means the file sits at the drive root, so the folder is cleared.
                            if (objODFile.Folderpath.Trim() == objODFile.Filename.Trim())
                            {
                                objODFile.Folderpath = @"";
                            }

                            log.WriteLog("=> OneDrive => Folderpath - " + objODFile.Folderpath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("=> OneDrive => Destpath   - " + objODFile.OneDriveDestpath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("=> OneDrive => Filename   - " + objODFile.Filename, LOG0, DEBUG_LOG, "S");

                            // Makes sure the parent folder of OneDriveDestpath exists before
                            // anything is written under it.
                            check_Directory_Exist(Delimon.Win32.IO.Path.GetDirectoryName(objODFile.OneDriveDestpath));

                            log.WriteLog(@"=> OneDrive => OneDriveDownloadChunckSize   - " + ObjOneDriveCorporateApi.OneDriveDownloadChunckSize + " MB." , LOG0, DEBUG_LOG, "S");

                            log.WriteLog("=> OneDrive => OneDriveFolderPath   - " + objODFile.Folderpath, LOG0, DEBUG_LOG, "S");

                            // OneDriveDestpath is treated as a folder at this point. AppendBS
                            // joins it to the file name, for example "C:\Temp\OD" and "report.pdf"
                            // give "C:\Temp\OD\report.pdf".
                            string sDestpath = AppendBS(objODFile.OneDriveDestpath) + objODFile.Filename;
                            // A copy left from an earlier run is deleted so that the File.Exists
                            // check after the download only finds a freshly written file.
                            if (File.Exists(sDestpath))
                            {
                                File.Delete(sDestpath);
                            }

                            // The corporate download returns its own flag, ff, so bStatus is not
                            // changed in this branch.
                            bool ff = await ObjOneDriveCorporateApi.DownloadItemAndSaveAs(objODFile.Folderpath, objODFile.Filename, objODFile.FileSize, sDestpath);

                            if (ff == true)
                            {
                                if (File.Exists(sDestpath))
                                {
                                    // The item ID is read from the API object, which holds the ID
                                    // of the file it just downloaded.
                                    objODFile.OneDriveFileID = ObjOneDriveCorporateApi.ONEDRIVE_FILE_ID;

                                    string sExt = Path.GetExtension(sDestpath);
                                    // The local name becomes the OneDrive item ID plus the
                                    // original extension. For example, report.pdf with ID "ABC123"
                                    // becomes "C:\Temp\OD\ABC123.pdf".
                                    string sNewPath = AppendBS(objODFile.OneDriveDestpath) + objODFile.OneDriveFileID + sExt;
                                    // Any earlier file with the target name is deleted first so
                                    // the move below does not collide with it.
                                    if (File.Exists(sNewPath))
                                    {
                                        File.Delete(sNewPath);
                                    }
                                    File.Move(sDestpath, sNewPath);

                                    // The move is checked before success is recorded. A missing
                                    // file ends the loop without a retry and without an audit
                                    // entry.
                                    if (File.Exists(sNewPath))
                                    {
                                        // From here on, OneDriveDestpath holds the full path of
                                        // the renamed file instead of the folder, and Stage
                                        // reaches OneDriveDowanload_Completed.
                                        objODFile.OneDriveDestpath = sNewPath;
                                        objODFile.Stage = (int)ClientStage.OneDriveDowanload_Completed;
                                        log.WriteLog("=> OneDrive => DOWNLOADED - " + sNewPath, LOG0, DEBUG_LOG, "S");


                                        // Called only after the renamed file has been confirmed on
                                        // disk, and before the loop ends.
                                        Process_OD_Data();

                                        break;
                                    }
                                    else
                                    {
                                        log.WriteLog("=> OneDrive => File not exist - " + sNewPath, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                }
                                else
                                {
                                    log.WriteLog("=> OneDrive => File not exist - " + sDestpath, LOG0, DEBUG_LOG, "S");
                                    break;
                                }
                            }
                            else
                            {
                                // A failure with two retries already used is final. It is recorded
                                // in the audit log as NG_CRITICAL, Scan_ExcpCount is increased,
                                // and Stage becomes OneDriveDowanload_Failed.
                                if (iRETRY_COUNT == 2)
                                {
                                    // If Stage is already at or past OneDriveDowanload_Completed,
                                    // the failure is only logged as an exit, with no audit entry
                                    // and no count change.
                                    if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                    {
                                        Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                                        Counter.Scan_ExcpCount++;
                                        objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                                        log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filepath, LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("=> OneDrive => DOWNLOAD FAILED - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                    else
                                    {
                                        log.WriteLog("=> OneDrive => EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                }
                                else
                                {
                                    // With fewer than two retries used, the counter goes up and
                                    // the loop starts the whole attempt again, including the TLS
                                    // setup and the connectivity check.
                                    if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                    {
                                        iRETRY_COUNT = iRETRY_COUNT + 1;
                                        log.WriteLog("=> OneDrive => RETRY(DOWNLOAD) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                                        continue;

                                    }
                                    else
                                    {
                                        log.WriteLog("=> OneDrive => EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            log.WriteLog("=>OD=> Filepath   - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                            // The personal Graph branch normalises the folder path and clears it
                            // for root files in the same way as the corporate branch.
                            objODFile.Folderpath = objODFile.Folderpath.Replace(@"\\", "/").Replace(@"\", "/");

                            if (objODFile.Folderpath.Trim() == objODFile.Filename.Trim())
                            {
                                objODFile.Folderpath = @"";
                            }

                            log.WriteLog("=>OD=> Folderpath - " + objODFile.Folderpath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("=>OD=> Destpath   - " + objODFile.OneDriveDestpath, LOG0, DEBUG_LOG, "S");
                            log.WriteLog("=>OD=> Filename   - " + objODFile.Filename, LOG0, DEBUG_LOG, "S");

                            check_Directory_Exist(Delimon.Win32.IO.Path.GetDirectoryName(objODFile.OneDriveDestpath));

                            // Setting the API's properties is wrapped in try blocks that ignore
                            // failures, so the download goes ahead with whatever values the object
                            // already has.
                            try
                            {
                                OneDriveApi.OneDriveDownloadChunckSize = BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB;
                            }
                            catch
                            {
                            }

                            log.WriteLog(@"=>OD=> OneDriveDownloadChunckSize   - " + OneDriveApi.OneDriveDownloadChunckSize + " MB.", LOG0, DEBUG_LOG, "S");

                            try
                            {
                                OneDriveApi.OneDriveFolderPath = objODFile.Folderpath;
                            }
                            catch
                            {
                            }

                            log.WriteLog("=>OD=> OneDriveFolderPath   - " + OneDriveApi.OneDriveFolderPath, LOG0, DEBUG_LOG, "S");

                            // The INI write-override flag is passed to the Graph wrapper before
                            // the download, as in the corporate branch.
                            OneDriveApi.ONEDRIVE_WRITE_FILE_OVERRIDE = BackupSetUp_INI_Info.ONEDRIVE_WRITE_FILE_OVERRIDE;

                            string sDestpath = AppendBS(objODFile.OneDriveDestpath) + objODFile.Filename;
                            if (File.Exists(sDestpath))
                            {
                                File.Delete(sDestpath);
                            }
                            // Files in a subfolder are found by looking up the folder and then the
                            // item inside it. A root file, with its folder cleared above, is found
                            // by name with GetItem.
                            if (!string.IsNullOrEmpty(objODFile.Folderpath))
                            {
                                // The folder is fetched through GetFolderOrCreate, so the lookup
                                // may also create it on the OneDrive side before the file is
                                // searched for.
                                OneDriveItem objOneDriveFolder = await OneDriveApi.GetFolderOrCreate(objODFile.Folderpath);
                                // A null result means the file is missing from that folder. That
                                // case is handled below as a final failure with no retry.
                                OneDriveItem objOneDriveFile = await OneDriveApi.GetItemInFolder(objOneDriveFolder, objODFile.Filename);
                                if (objOneDriveFile != null)
                                {
                                    objODFile.OneDriveFileID = objOneDriveFile.Id;
                                    // DownloadItem receives the destination folder. The check
                                    // after it expects the file at that folder plus the original
                                    // file name, which is sDestpath.
                                    bStatus = await OneDriveApi.DownloadItem(objOneDriveFile, objODFile.OneDriveDestpath);

                                    if (bStatus)
                                    {

                                        if (File.Exists(sDestpath))
                                        {

                                            string sExt = Path.GetExtension(sDestpath);
                                            string sNewPath = AppendBS(objODFile.OneDriveDestpath) + objODFile.OneDriveFileID + sExt;
                                            if (File.Exists(sNewPath))
                                            {
                                                File.Delete(sNewPath);
                                            }
                                            // The rename and verification steps repeat the
                                            // corporate branch: a leftover target is deleted, the
                                            // file is moved to "<ID><ext>", and the new path is
                                            // checked.
                                            File.Move(sDestpath, sNewPath);

                                            if (File.Exists(sNewPath))
                                            {
                                                objODFile.OneDriveDestpath = sNewPath;
                                                objODFile.Stage = (int)ClientStage.OneDriveDowanload_Completed;
                                                log.WriteLog("=>OD=> DOWNLOADED - " + sNewPath, LOG0, DEBUG_LOG, "S");


                                                // Process_OD_Data runs only after the item-ID rename
                                                // has been confirmed, as in the other branches.
                                                Process_OD_Data();

                                                break;
                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> File not exist - " + sNewPath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("=>OD=> File not exist - " + sDestpath, LOG0, DEBUG_LOG, "S");
                                            break;
                                        }
                                    }
                                    else
                                    {

                                        // The retry rules are the same as in the corporate branch:
                                        // retries at counts 0 and 1, and a recorded failure once
                                        // the count reaches 2.
                                        if (iRETRY_COUNT == 2)
                                        {
                                            if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                            {
                                                Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                                                Counter.Scan_ExcpCount++;
                                                objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                                                log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filepath, LOG0, BACKUP_LOG, "S");
                                                log.WriteLog("=>OD=> DOWNLOAD FAILED - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                            {
                                                iRETRY_COUNT = iRETRY_COUNT + 1;
                                                log.WriteLog("=>OD=> RETRY(DOWNLOAD) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                                                continue;

                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // A file missing from its folder fails at once without using
                                    // any retries, because retrying the same lookup would find the
                                    // same folder contents.
                                    if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                    {
                                        Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                                        Counter.Scan_ExcpCount++;
                                        objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                                        log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filepath, LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("=>OD=> Unable to find in OneDrive - " + objODFile.Folderpath + " => " + objODFile.Filename, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                    else
                                    {
                                        log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                log.WriteLog("objODFile.Filename(1) : " + objODFile.Filename, LOG0, DEBUG_LOG, "S");
                                // Root lookup by file name alone. If it returns null there is no
                                // else branch here, and control moves to the check after this
                                // block.
                                OneDriveItem objOneDriveFile = await OneDriveApi.GetItem(objODFile.Filename);
                                log.WriteLog("objODFile.Filename(2) : " + objODFile.Filename, LOG0, DEBUG_LOG, "S");
                                if (objOneDriveFile != null)
                                {
                                    log.WriteLog("objODFile.Filename(3) : " + objODFile.Filename, LOG0, DEBUG_LOG, "S");
                                    objODFile.OneDriveFileID = objOneDriveFile.Id;
                                    bStatus = await OneDriveApi.DownloadItem(objOneDriveFile, objODFile.OneDriveDestpath);

                                    if (bStatus)
                                    {
                                        if (File.Exists(sDestpath))
                                        {

                                            string sExt = Path.GetExtension(sDestpath);
                                            string sNewPath = AppendBS(objODFile.OneDriveDestpath) + objODFile.OneDriveFileID + sExt;
                                            if (File.Exists(sNewPath))
                                            {
                                                File.Delete(sNewPath);
                                            }
                                            File.Move(sDestpath, sNewPath);

                                            if (File.Exists(sNewPath))
                                            {
                                                objODFile.OneDriveDestpath = sNewPath;
                                                objODFile.Stage = (int)ClientStage.OneDriveDowanload_Completed;
                                                log.WriteLog("=>OD=> DOWNLOADED - " + sNewPath, LOG0, DEBUG_LOG, "S");


                                                Process_OD_Data();

                                                break;
                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> File not exist - " + sNewPath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("=>OD=> File not exist - " + sDestpath, LOG0, DEBUG_LOG, "S");
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (iRETRY_COUNT == 2)
                                        {
                                            if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                            {
                                                // On the root path the exception counter is
                                                // increased before the audit entry is written. The
                                                // end state matches the other branches.
                                                Counter.Scan_ExcpCount++;
                                                Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                                                objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                                                log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filepath, LOG0, BACKUP_LOG, "S");
                                                log.WriteLog("=>OD=> DOWNLOAD FAILED - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                                            {
                                                iRETRY_COUNT = iRETRY_COUNT + 1;
                                                log.WriteLog("=>OD=> RETRY(DOWNLOAD) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                                                continue;

                                            }
                                            else
                                            {
                                                log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                            // Reached only when the root-level GetItem returned null, because
                            // every other path above has already left the loop. A file not found
                            // at the root is recorded as a final failure with no retry.
                            if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                            {
                                Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                                Counter.Scan_ExcpCount++;
                                objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                                log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filename, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("=>OD> Unable to find in OneDrive - " + objODFile.Filename, LOG0, DEBUG_LOG, "S");
                                break;
                            }
                            else
                            {
                                log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // Exceptions from any step, such as the connectivity check, API calls or file
                    // moves, count as failed attempts and follow the same retry limit as a false
                    // download result.
                    log.WriteLog("=>OD => Excp(DownloadFileFromOneDrive) - " + ex1.Message.ToString(), LOG0, DEBUG_LOG, "S");

                    // With two retries used, the exception is final and recorded in the same way
                    // as a failed download. Otherwise the loop retries while Stage is below
                    // OneDriveDowanload_Completed.
                    if (iRETRY_COUNT == 2)
                    {
                        if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                        {
                            Counter.Scan_ExcpCount++;
                            Append_BackupAuditLog(objODFile.Filepath, "Error in downloading file from OneDrive", (int)ResultCodes.NG_CRITICAL, 0);
                            objODFile.Stage = (int)ClientStage.OneDriveDowanload_Failed;
                            log.WriteLog("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + objODFile.Filepath, LOG0, BACKUP_LOG, "S");
                            log.WriteLog("=>OD => Excp(DownloadFileFromOneDrive) - " + ex1.Message.ToString(), LOG0, DEBUG_LOG, "S");
                            break;
                        }
                        else
                        {
                            log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                            break;
                        }
                    }
                    else
                    {
                        if (objODFile.Stage < (int)ClientStage.OneDriveDowanload_Completed)
                        {
                            iRETRY_COUNT = iRETRY_COUNT + 1;
                            log.WriteLog("=>OD=> RETRY(DOWNLOAD) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");

                            continue;

                        }
                        else
                        {
                            log.WriteLog("=>OD=> EXIT(DOWNLOAD) - (File may be already downlaoded) - " + objODFile.Filepath, LOG0, DEBUG_LOG, "S");
                            break;
                        }
                    }
                }
                // Only reached when ONEDRIVE_CONNECTED was false, because every other path inside
                // the try block or the catch has already used break or continue.
                break;
            }

            // Cleared on every exit from the loop, whether the download succeeded or failed, so
            // the next file can start. The early return for a null file skips this line.
            ONEDRIVE_FILE_IN_PROGRESS = false;

            // For a personal account this is the last DownloadItem result. For a corporate
            // account, or when not connected, it stays false even after a successful download, so
            // success should be judged from objODFile.Stage.
            return bStatus;

        }

    }
}
