/*
 * Builds a catalog backup file and hands it, with log, session-info and escrow files, to cloud
 * transfer through Transfer_File_Cloud. Send_Catalog_Cloud drives the flow. It reads patch
 * settings from the registry and writes a full copy, a patch against the newest base file, or a
 * SQL Server backup into DRATEREL_TEMPPATH. It then compresses, encrypts and transfers the result,
 * and sends logs and session info afterwards. Do_Full_Backup and Do_Patch_Backup set the shared
 * sPatchKey field, which later picks the file suffix, so for file databases one of them must run
 * before the names are built.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;
namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Runs the whole catalog step and then always calls Send_Logs_Cloud and
        /// Send_SessionInfo_Cloud, because those calls sit outside the try block. A failure
        /// anywhere in the catalog step is only logged, so it never stops the log and session
        /// uploads.
        /// </summary>
        private void Send_Catalog_Cloud()
        {
            
            try
            {
                log.WriteLog("DB=> Send_Catalog() Start", LOG3, SESSION_LOG, "S");
                
                // Any culture other than "English US" reads the status text from the culture INI
                // file, with the English text as the fallback when the key is missing; every
                // status update in this file follows the same pattern.
                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt17", "Saving Catalog") + "(" + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup18", "Backup in progress") + "...)");
                }
                else
                {
                    UpdateToolStripStatus("Saving Catalog(Backup in progress...)");
                }
                // Must run before the branch below, because it loads RKey.EncryptionChange and the
                // patch threshold values that the full-or-patch decision uses.
                get_Registry_Values();

                // Fallback so the temp and server file names never start with an empty extension;
                // the emptiness checks further down can therefore only log when this default is
                // itself empty.
                if (string.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                    BackupSet_Info.Next_Extension = "006";
                log.WriteLog("DB=> Next_Extension => " + BackupSet_Info.Next_Extension , LOG3, SESSION_LOG, "S");

                log.WriteLog("DB=> SC 1 => " + DBConn.DB_Type , LOG3, SESSION_LOG, "S");
                // DB_Type 0 is a database file that is copied or patched from disk; DB_Type 1 is a
                // SQL Server database backed up through a BACKUP DATABASE command; any other value
                // makes no backup file but still reaches the naming and upload code below.
                if (DBConn.DB_Type == 0)
                {
                    string sDBfile = AppendBS(DBConn.DB_Path) + DBConn.DB_Name_OLDB;

                    log.WriteLog("DB=> SC 2 => " + sDBfile , LOG3, SESSION_LOG, "S");
                    if (Delimon.Win32.IO.File.Exists(sDBfile))
                    {
                        Delimon.Win32.IO.FileInfo dbFI = new Delimon.Win32.IO.FileInfo(sDBfile);

                        if (string.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                            log.WriteLog("Extension value is empty" , LOG0, SESSION_LOG, "SC");

                        // Builds the base name without a suffix, for example "006@backup!mdb{7}"
                        // for extension "006" and set ID 7. Do_Full_Backup or Do_Patch_Backup add
                        // "(B).rbb" or "(P).rbp" to their own copy of this string, and the same
                        // suffix is added again to this field further down.
                        gen_Name_Temp = BackupSet_Info.Next_Extension + "@backup!mdb{" + BackupSet_Info.SetNameID + "}";

                        log.WriteLog("gen_Name - " + gen_Name_Temp, LOG3, SESSION_LOG, "SC");
                        log.WriteLog("DB=> SC 3 => " + gen_Name_Temp, LOG3, SESSION_LOG, "S");

                        log.WriteLog("DB=> SC 4 => " + RKey.EncryptionChange, LOG3, SESSION_LOG, "S");

                        // When RKey.EncryptionChange is set, a full copy is forced and no patch is
                        // tried.
                        if (RKey.EncryptionChange)
                        {
                            Do_Full_Backup(dbFI.FullName, gen_Name_Temp);
                        }
                        else
                        {
                            log.WriteLog("DB=> SC 5 => " , LOG3, SESSION_LOG, "S");
                            // send_Patch_File returns true only when a patch is worth making. A
                            // failed patch, or a refusal from send_Patch_File, both fall back to a
                            // full base copy.
                            if (send_Patch_File())
                            {
                                DirectoryInfo hdDirectoryInWhichToSearch = new DirectoryInfo(DRATEREL_TEMPPATH);
                                // Picks the most recently written "*(B).rbb" file whose name
                                // contains "!mdb" as the patch base. First() throws if there is
                                // none; the outer catch then logs it and the compress, encrypt and
                                // upload steps are skipped.
                                FileInfo lst1 = (from ss in hdDirectoryInWhichToSearch.GetFiles("*(B).rbb") where ss.ToString().Contains("!mdb") orderby ss.LastWriteTime descending select ss).First();

                                if (!Do_Patch_Backup(sDBfile, gen_Name_Temp, lst1.FullName))
                                {
                                    log.WriteLog("Patch file creation failed so sending base file." , LOG0, SESSION_LOG, "S");
                                    Do_Full_Backup(dbFI.FullName, gen_Name_Temp);
                                }
                            }
                            else
                            {
                                log.WriteLog("DB=> SC 6 => ", LOG3, SESSION_LOG, "S");
                                Do_Full_Backup(dbFI.FullName, gen_Name_Temp);
                            }
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> SC 7 => Database not found => " + sDBfile, LOG3, SESSION_LOG, "S");
                    }
                }
                else if (DBConn.DB_Type == 1)
                {
                    if (string.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                        log.WriteLog("Extension value is empty", LOG0, SESSION_LOG, "S");

                    // SQL backups are always full, so the "(B).rbb" suffix is fixed here, and
                    // sPatchKey plays no part in this branch.
                    gen_Name_Temp = BackupSet_Info.Next_Extension + "@backup!mdf{" + BackupSet_Info.SetNameID + "}(B).rbb";

                    log.WriteLog("gen_Name - " + gen_Name_Temp, LOG3, SESSION_LOG, "S");

                    string sDBfile = AppendBS(DRATEREL_TEMPPATH) + gen_Name_Temp;

                    int iStatus = 0;

                    try
                    {
                        log.WriteLog("DB=> SC 8 => " + sDBfile, LOG3, SESSION_LOG, "S");

                        // Uses Windows integrated security by default. It switches to a SQL login
                        // only when both user and password are non-empty. Conn_Timeout is appended
                        // straight after the database name, so it has to carry its own leading
                        // separator.
                        DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI;database=" + DBConn.DB_Name_SQL + DBConn.Conn_Timeout;
                        if (!string.IsNullOrEmpty(DBConn.DB_User) && !string.IsNullOrEmpty(DBConn.DB_Pass))
                            DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";database=" + DBConn.DB_Name_SQL + ";uid=" + DBConn.DB_User + ";pwd=" + DBConn.DB_Pass + ";Trusted_Connection=False" + DBConn.Conn_Timeout;
                        using (SqlConnection objConn = new SqlConnection(DBConn.ConnectionString))
                        {
                            objConn.Open();

                            // The database name goes inside square brackets with each "]" doubled,
                            // so a name such as "a]b" becomes "[a]]b]" and stays one identifier.
                            // The disk path is passed as a parameter instead of being joined into
                            // the SQL text.
                            sQuery = "BACKUP DATABASE [" + DBConn.DB_Name_SQL.Replace("]", "]]") + "] TO DISK = @DiskPath";
                            using (SqlCommand objCmd = new SqlCommand(sQuery, objConn))
                            {
                                // A CommandTimeout of 0 lets the backup run with no time limit,
                                // because large databases can take longer than the default
                                // timeout.
                                objCmd.CommandTimeout = 0;
                                objCmd.Parameters.AddWithValue("@DiskPath", sDBfile);
                                try
                                {
                                    // ExecuteNonQuery returns -1 for statements that are not
                                    // INSERT, UPDATE or DELETE, so a finished BACKUP leaves
                                    // iStatus non-zero. iStatus stays 0 only when the connection
                                    // or the command threw.
                                    iStatus = objCmd.ExecuteNonQuery();

                                    log.WriteLog("DB=> iStatus => " + iStatus, LOG3, SESSION_LOG, "S");
                                }
                                catch (Exception objEx)
                                {
                                    log.WriteLog("DB=> SC 9 => " + objEx.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("DB=> SC 10 => " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                        log.WriteLog("Excp(process_DB()) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "SC");
                    }

                    // Non-zero means the command returned. The short waits give the backup file
                    // time to appear or be released before compression.
                    if (iStatus != 0)
                    {
                        if (!File.Exists(sDBfile))
                        {
                            log.WriteLog("DB=> SC 11 => Performing SQL DB Backup => " + sDBfile, LOG3, SESSION_LOG, "S");
                            Thread.Sleep(1000);
                        }
                        if (FileInUse(sDBfile))
                        {
                            log.WriteLog("DB=> SC 12 => Database file in use => " + sDBfile, LOG3, SESSION_LOG, "S");
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> SC 13 => Database backup failed => " + sDBfile, LOG3, SESSION_LOG, "S");
                    }
                }

                // For file databases the suffix depends on which backup ran: "B" gives "(B).rbb"
                // and "P" gives "(P).rbp". The server name moves the extension to the end, for
                // example "backup!mdb{7}(P).006" for extension "006" and set ID 7.
                if (DBConn.DB_Type == 0)
                {
                    if (sPatchKey == "B")
                        gen_Name_Temp = gen_Name_Temp + "(B).rbb";
                    else
                        gen_Name_Temp = gen_Name_Temp + "(P).rbp";

                    gen_Name_Server = "backup!mdb{" + BackupSet_Info.SetNameID + "}(" + sPatchKey + ")." + BackupSet_Info.Next_Extension;
                }
                else
                {
                    // SQL backups always use the base form, for example "backup!mdf{7}(B).006".
                    gen_Name_Server = "backup!mdf{" + BackupSet_Info.SetNameID + "}(B)." + BackupSet_Info.Next_Extension;
                }

                log.WriteLog("DB=> SC 14 => " + gen_Name_Server, LOG3, SESSION_LOG, "S");

                log.WriteLog("DB=> SC 15 => " + NGSendCatalog_Progress, LOG3, SESSION_LOG,"S");

                // NGSendCatalog_Progress acts as a once-only guard. The first call sets it, so a
                // later call in the same session skips compression, encryption and upload while
                // still making the backup file above.
                if (string.IsNullOrEmpty(NGSendCatalog_Progress))
                {
                    NGSendCatalog_Progress = "In progress...";

                    if (RKey.strCulture != "English US")
                    {
                        UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt18", "Compressing Catalog") + "...");
                    }
                    else
                    {
                        UpdateToolStripStatus("Compressing Catalog...");

                    }
                    log.WriteLog("Compressing Catalog - " + gen_Name_Server, LOG3, SESSION_LOG,"S");
                    log.WriteLog("DB=> SC 16 => Compressing Catalog => " + gen_Name_Server, LOG3, SESSION_LOG,"S");

                    // Compression is followed by encryption, and encryption by transfer; each step
                    // runs only after the one before it succeeds, and a failure is only logged.
                    if (Compress_File(gen_Name_Server, gen_Name_Temp))
                    {
                        log.WriteLog("Encrypting Catalog - " + gen_Name_Server, LOG3, SESSION_LOG,"S");
                        if (RKey.strCulture != "English US")
                        {
                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt19", "Encrypting Catalog") + "...");
                        }
                        else
                        {
                            UpdateToolStripStatus("Encrypting Catalog...");

                        }

                        log.WriteLog("DB=> SC 17 => Encrypting Catalog => " + gen_Name_Server, LOG3, SESSION_LOG,"S");

                        // BCEncrypt returns the path of the encrypted file; an empty result counts
                        // as failure. The path is kept in the sEncryptedFilepath field so the
                        // cleanup after the try block can find it.
                        sEncryptedFilepath = objTransfer.BCEncrypt(gen_Name_Server, Preferences.TempPath, Preferences.EncryptPW, Preferences.EncryptMethod);

                        if (!string.IsNullOrEmpty(sEncryptedFilepath))
                        {
                            // Two-second pause before the encrypted file is checked and sent,
                            // giving it time to appear on disk.
                            Thread.Sleep(2000);
                            log.WriteLog("DB=> SC 18 => " + sEncryptedFilepath, LOG3, SESSION_LOG,"S");
                            if (File.Exists(sEncryptedFilepath))
                            {
                                if (Transfer_File_Cloud(sEncryptedFilepath, gen_Name_Server, "Catalog"))
                                {
                                    // The encrypted copy is deleted only after Transfer_File_Cloud
                                    // reports success.
                                    if (File.Exists(sEncryptedFilepath))
                                        File.Delete(sEncryptedFilepath);
                                }
                            }
                            else
                            {
                                log.WriteLog("DB=> File not exists => " + sEncryptedFilepath, LOG3, SESSION_LOG,"S");
                            }
                        }
                        else
                        {
                            log.WriteLog("DB=> Unable to Encrypt Catalog file => " + gen_Name_Temp, LOG3, SESSION_LOG,"S");
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> Unable to Compact Catalog file => " + gen_Name_Temp, LOG3, SESSION_LOG, "S");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("DB=> Excp(Send_Catalog) => " + ex.Message.ToString(), LOG3, SESSION_LOG,"S");
                log.WriteLog("Excp(Send_Catalog) - " + ex.Message.ToString(), LOG3, SESSION_LOG,"S");
            }

            // The cleanup below runs even after an exception, so an encrypted catalog left by a
            // failed transfer is removed. A path that is empty or no longer exists is skipped.
            Thread.Sleep(1000);
            if (!string.IsNullOrEmpty(sEncryptedFilepath))
            {
                if (File.Exists(sEncryptedFilepath))
                    File.Delete(sEncryptedFilepath);
            }
            log.WriteLog("DB=> Send_Logs() Start", LOG3, SESSION_LOG, "S");
            Send_Logs_Cloud();

            log.WriteLog("DB=> Send_SessionInfo() Start", LOG3, SESSION_LOG, "S");
            Send_SessionInfo_Cloud();



        }
        
        /// <summary>
        /// Returns true only when CloudBackupLocation is non-empty and nothing threw. The file size
        /// is read only for the log, and a missing file is logged but does not stop the hand-off to
        /// Send_GCloud_Locations.
        /// </summary>
        private bool Transfer_File_Cloud(string sFile, string sDestname, string sProcess)
        {
            bool bRet = false;
            try
            {

                log.WriteLog("DB=> sFile => " + sFile, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sDestname => " + sDestname, LOG3, SESSION_LOG, "S");

                log.WriteLog("DB=> sProcess => " + sProcess, LOG3, SESSION_LOG, "S");

                log.WriteLog("Calling Transfer_File()... => " + sProcess, LOG3, SESSION_LOG, "S");

                long lngFilesize = 0;
                try
                {

                    if (!File.Exists(sFile))
                        log.WriteLog("File not exists => " + sFile, LOG3, SESSION_LOG, "S");
                    else
                        lngFilesize = new FileInfo(sFile).Length;
                    log.WriteLog("DB=> lngFilesize => " + lngFilesize, LOG3, SESSION_LOG, "S");
                }
                catch { }

                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt21", "Transferring") + " " + sProcess + "...");
                }
                else
                {
                    UpdateToolStripStatus("Transferring " + sProcess + "...");
                }


                // Every upload except escrow passes the backup set's next extension along; escrow
                // passes an empty string instead.
                string sNext = BackupSet_Info.Next_Extension;

                if (sProcess == "Escrow")
                {
                    sNext = "";
                }
                // CloudBackupLocation is read as one flag character per position. A "1" at index 0
                // or 3 sets AmazonS3, index 1 sets GoogleDrive, index 2 sets OneDrive and index 4
                // sets Dropbox; for example "01001" sets GoogleDrive and Dropbox. A string shorter
                // than five characters makes Substring throw, and the method then returns false.
                // Flags are only ever set to true here, never cleared.
                if(!string.IsNullOrEmpty(Sch_Prop.CloudBackupLocation))
                {
                    if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1" || Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                        Sch_Prop.AmazonS3 = true;
                    if (Sch_Prop.CloudBackupLocation.Substring(1, 1) == "1")
                        Sch_Prop.GoogleDrive = true;
                    if (Sch_Prop.CloudBackupLocation.Substring(2, 1) == "1")
                        Sch_Prop.OneDrive = true;
                    if (Sch_Prop.CloudBackupLocation.Substring(4, 1) == "1")
                        Sch_Prop.Dropbox = true;


                    Send_GCloud_Locations(sFile, sNext, sFile, sProcess);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("DB=> Excp(Transfer_File) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
            return bRet;
        }
       
        
        
        private void Send_Logs_Cloud()
        {
            // sNext here holds a timestamp used in the support package name; it is not the backup
            // extension used elsewhere.
            string sNext = "", sLogFile = "", sUserName = "";
            bool bSupportPkgFlag = false;
            try
            {
                log.WriteLog("Calling Send_Logs(NG)...", LOG3, SESSION_LOG, "SC");
                
                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt20", "Saving Log Files") + "...");
                }
                else
                {
                    UpdateToolStripStatus("Saving Log Files...");
                }
                

                if (!string.IsNullOrEmpty(Preferences.FtpUserName))
                    sUserName = Preferences.FtpUserName;

                // Timestamp in "yyyyMMdd_HHmm" form: eight date digits, an underscore and four
                // time digits, so support packages made in different minutes get different names.
                sNext = DateTime.Now.ToString("yyyyMMdd") + "_" + DateTime.Now.ToString("HHmm");

                // Only a SendReport value of exactly "1" in configure.ini, under the Commands
                // section, switches from the plain "logs.zip" name to a per-user support package
                // name.
                if (INI_GetValue(AppendBS(DBConn.DB_Path) + "configure.ini", "Commands", "SendReport") == "1")
                    bSupportPkgFlag = true;

                if (bSupportPkgFlag)
                {
                    sLogFile = "SupportPkg_" + sUserName + "_" + sNext + ".zip";
                }
                else
                {
                    sLogFile = "logs.zip";
                }

                // An archive left in DB_Path from an earlier run is deleted first, so
                // Create_Archive builds it anew.
                if (File.Exists(AppendBS(DBConn.DB_Path) + sLogFile))
                {
                    log.WriteLog("DELE(SLC) : " + AppendBS(DBConn.DB_Path) + sLogFile, LOG3, SESSION_LOG, "SC");
                    File.Delete(AppendBS(DBConn.DB_Path) + sLogFile);
                }

                if (!Create_Archive(sLogFile))
                {
                    log.WriteLog("Unable to zip logs files." , LOG0, SESSION_LOG, "SC");
                }
                else
                {
                    string sPath = AppendBS(DBConn.DB_Path) + sLogFile;
                    if (File.Exists(sPath))
                    {
                        // The local archive is deleted only after a successful transfer; if the
                        // transfer fails it stays in DB_Path until the next run deletes it at the
                        // start.
                        if (Transfer_File_Cloud(sPath, sLogFile, "Logs.zip") && File.Exists(sPath))
                        {
                            log.WriteLog("DELE(SLC) : " + sPath , LOG3, SESSION_LOG, "SC");
                            File.Delete(sPath);
                        }
                    }
                    else
                    {
                        log.WriteLog("File not exists(SL) - " + sPath, LOG0, SESSION_LOG, "SC");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Send_Logs) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }
        /// <summary>
        /// Sends "%session$info.ini" from DB_Path without checking that it exists first;
        /// Transfer_File_Cloud logs a missing file and still hands it over. The transfer result is
        /// ignored.
        /// </summary>
        private void Send_SessionInfo_Cloud()
        {
            try
            {
                log.WriteLog("Calling Send_SessionInfo(NG)...", LOG3, SESSION_LOG, "SC");
                
                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt24", "Sending") + " %session$info.ini...");
                }
                else
                {
                    UpdateToolStripStatus("Sending %session$info.ini...");
                }
                string sPath = AppendBS(DBConn.DB_Path) + "%session$info.ini";

                Transfer_File_Cloud(sPath, "%session$info.ini", "%session$info");
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Send_Logs) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }

        }
        /// <summary>
        /// Sends the local "escrow.dat" under the name "escrow.x" plus sNext. The upload runs when
        /// the file exists, or when the client software version in the registry differs from
        /// Preferences.gClientDBVersion.
        /// </summary>
        private void Send_Escrow_Cloud()
        {
            string sNext = "";
            string sFile = "escrow.dat";
            string sFilename = "escrow.x";
            bool bSend = false;
            
            try
            {
                log.WriteLog("Calling Send_Escrow(NG)...", LOG3, SESSION_LOG, "SC");

                try
                {
                    // Reads the client version from the registry with a built-in fallback. Any
                    // failure is swallowed, and RKey.gSoftwareVersion then keeps its earlier value
                    // for the comparison below.
                    sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_VERSION, "client", "11.15.002");
                    if (!string.IsNullOrEmpty(sTemp))
                        RKey.gSoftwareVersion = Convert.ToString(sTemp);
                }
                catch { }
                if (sNext == "01")
                {
                    log.WriteLog("No Escrow files found in server." , LOG0, SESSION_LOG, "SC");
                    bSend = true;
                }
                else if (File.Exists(AppendBS(DBConn.DB_Path) + sFile))
                {
                    log.WriteLog(sFile + " file exist in client folder." , LOG0, SESSION_LOG, "SC");
                    bSend = true;
                }
                else if (RKey.gSoftwareVersion != Preferences.gClientDBVersion)
                {
                    log.WriteLog("Software version mismatch.", LOG0, SESSION_LOG, "SC");
                    bSend = true;
                }

                sFilename = sFilename + sNext;

                if (bSend)
                {
                    log.WriteLog("Sending escrow file - " + sFilename, LOG0, SESSION_LOG, "SC");
                    if (!File.Exists(AppendBS(DBConn.DB_Path) + sFile))
                    {
                        log.WriteLog("Escrow file not exists, so creating file...", LOG0, SESSION_LOG, "SC");

                        

                        if (!File.Exists(AppendBS(DBConn.DB_Path) + sFile))
                            log.WriteLog("Unable to create Escrow file" , LOG0, SESSION_LOG, "SC");
                    }

                    if (File.Exists(AppendBS(DBConn.DB_Path) + sFile))
                    {
                        if (RKey.strCulture != "English US")
                        {
                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt25", "Saving Escrow Files") + "...");
                        }
                        else
                        {
                            UpdateToolStripStatus("Saving Escrow Files...");
                        }
                        
                        // The "Escrow" process name makes Transfer_File_Cloud pass an empty
                        // extension. The local escrow.dat is deleted only after a successful
                        // transfer, so a failed send is tried again on the next call.
                        if (Transfer_File_Cloud(AppendBS(DBConn.DB_Path) + sFile, sFilename, "Escrow"))
                        {
                            if (File.Exists(AppendBS(DBConn.DB_Path) + sFile))
                                File.Delete(AppendBS(DBConn.DB_Path) + sFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Send_Escrow) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }
        
        /// <summary>
        /// Loads the patch-related registry settings into RKey fields. Keys are read in order
        /// inside one try block, so a value that fails to convert stops the later keys from being
        /// read, and those fields keep their previous values.
        /// </summary>
        private void get_Registry_Values()
        {
			log.WriteLog("Calling get_Registry_Values()...", LOG0, SESSION_LOG, "");
            try
            {
                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBFullPatch", "");
                if (!string.IsNullOrEmpty(sTemp)) RKey.MDBFullPatch = sTemp;

                // Convert.ToInt16 throws for text that is not a number or lies outside -32768 to
                // 32767; the default "100" is used when the key is absent.
                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBPatchThreshold", "100");
                if (!string.IsNullOrEmpty(sTemp))
                    RKey.MDBPatchThreshold = Convert.ToInt16(sTemp); else RKey.MDBPatchThreshold = 0;

                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBLastPatchSize", "0");
                if (!string.IsNullOrEmpty(sTemp))
                    RKey.MDBLastPatchSize = Convert.ToInt32(sTemp); else RKey.MDBLastPatchSize = 0;

                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBBaseCompSize", "0");
                if (!string.IsNullOrEmpty(sTemp))
                    RKey.MDBBaseCompSize = Convert.ToInt32(sTemp); else RKey.MDBBaseCompSize = 0;

                // Only the text "true", in any letter case, sets EncryptionChange; the default "0"
                // and any other value clear it.
                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "EncryptionChange", "0");
                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower() == "true")
                        RKey.EncryptionChange = true;
                    else
                        RKey.EncryptionChange = false;
                }
                else
                    RKey.EncryptionChange = false;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Registry_Values()) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "");
            }
		}



        /// <summary>
        /// Decides whether a patch is worth making and returns false on every path except one. That
        /// path needs MDBFullPatch to be set, EncryptionChange to be off, the base file to exist in
        /// DRATEREL_TEMPPATH, and the base to be larger than the threshold share of the last patch
        /// size.
        /// </summary>
        private bool send_Patch_File()
        {
            bool bRet = false;
            string sPatchFile;
            long lngPerSize = 0, lngLastBaseSize = 0;
            try
            {
                log.WriteLog("Calling send_Patch_File(NG)...", LOG3, SESSION_LOG, "SC");
                if (!string.IsNullOrEmpty(RKey.MDBFullPatch))
                {
                    if (!RKey.EncryptionChange)
                    {
                        sPatchFile = AppendBS(DRATEREL_TEMPPATH) + RKey.MDBFullPatch;
                        if (File.Exists(sPatchFile))
                        {
                            lngLastBaseSize = new FileInfo(sPatchFile).Length;
                            // The threshold is a percentage of the last patch size, for example
                            // 100 × 5,000,000 / 100 = 5,000,000 bytes. With a 20,000,000-byte base
                            // file, 5,000,000 < 20,000,000 gives true. The cast to long comes
                            // before the multiplication, so a value such as 100 × 30,000,000 does
                            // not overflow int.
                            lngPerSize = (long)RKey.MDBPatchThreshold * RKey.MDBLastPatchSize / 100;
                        log.WriteLog("lngPerSize - " + lngPerSize, LOG3, SESSION_LOG, "SC");
                        log.WriteLog("lngLastBaseSize - " + lngLastBaseSize, LOG3, SESSION_LOG, "SC");
                            if (lngPerSize < lngLastBaseSize)
                            {
                                bRet = true;
                            }
                            else
                                bRet = false;
                        }
                        else
                        {
                            log.WriteLog("Base file not exists - " + sPatchFile, LOG3, SESSION_LOG, "SC");
                        }
                    }
                    else
                    {
                        log.WriteLog("EncryptionChange - " + RKey.EncryptionChange, LOG3, SESSION_LOG, "SC");
                    }
                }
                else
                {
                    log.WriteLog("MDBFullPatch value is empty." , LOG3, SESSION_LOG, "SC");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(send_Patch_File) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "SC");
            }

            return bRet;
        }
        /// <summary>
        /// Copies the source database to "&lt;name&gt;(B).rbb" in DRATEREL_TEMPPATH through
        /// FileCopyThread and blocks until the copy is finished. sPatchKey is set to "B" first, so
        /// the caller builds the "(B)" names even if the copy fails afterwards. The suffix is added
        /// only to this method's own copy of BasePatchName.
        /// </summary>
        private void Do_Full_Backup(string sSourceFile, string BasePatchName)
        {
            int iPhase = 0;
            try
            {
                sPatchKey = "B";
                BasePatchName = BasePatchName + "(B).rbb";

                log.WriteLog("Calling Do_Full_Backup() - " + sSourceFile, LOG3, SESSION_LOG, "SC");
                
                try
                {
                    // Failure to create the temp folder is swallowed; the Exists check below then
                    // skips the copy entirely.
                    if (!Directory.Exists(DRATEREL_TEMPPATH))
                        Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }
                catch { }
                if (Directory.Exists(DRATEREL_TEMPPATH))
                {
                    iPhase = 1;
                    log.WriteLog("DFB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                    FileCopyThread(sSourceFile, AppendBS(DRATEREL_TEMPPATH) + BasePatchName);
                    // Polls ThreadStatus once a second and updates the display until the copy
                    // thread reports "BBCompleted". A "VSS file" status sets bIsVSSFile and leaves
                    // the loop early. No other status ends the loop.
                    do
                    {
                        iPhase = 2;
                        log.WriteLog("DFB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                        if (ThreadStatus == "VSS file")
                        {
                            bIsVSSFile = true;
                            break;
                        }
                        ShowStatus();
                        System.Threading.Thread.Sleep(1000);
                    } while (ThreadStatus != "BBCompleted");

                    iPhase = 3;
                    log.WriteLog("DFB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                    // Waits without a time limit until the copied file appears, checking once a
                    // second, because the size is read from it next.
                    while (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + BasePatchName))
                    {
                        log.WriteLog("Copying base(wait)..." + AppendBS(DRATEREL_TEMPPATH) + BasePatchName, LOG3, SESSION_LOG, "SC");
                        System.Threading.Thread.Sleep(1000);
                    }
                    iPhase = 4;
                    log.WriteLog("DFB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                    // The copied size is stored on objBitBkup; a zero size is only logged, not
                    // treated as a failure.
                    objBitBkup.FileSize = new Delimon.Win32.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + BasePatchName).Length;

                    if (objBitBkup.FileSize == 0)
                        log.WriteLog("Base file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + BasePatchName, LOG0, BACKUP_LOG, "SC");

                    iPhase = 5;
                    log.WriteLog("DFB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                    if (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + BasePatchName))
                        log.WriteLog("Base file not exists - " + AppendBS(DRATEREL_TEMPPATH) + BasePatchName, LOG0, BACKUP_LOG, "SC");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Do_Full_Backup) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
        /// <summary>
        /// Builds "&lt;name&gt;(P).rbp" in DRATEREL_TEMPPATH as a patch between BasePatchName and
        /// the current source file. It returns true only if the patch file exists and is non-empty
        /// afterwards. sPatchKey becomes "P" even on failure; the caller then runs Do_Full_Backup,
        /// which sets it back to "B".
        /// </summary>
        private bool Do_Patch_Backup(string sSourceFile, string PatchName, string BasePatchName)
        {
            int iPhase = 0;
            bool bRet = false;
            try
            {
                log.WriteLog("Calling Do_Patch_Backup() - " + sSourceFile, LOG3, SESSION_LOG, "SC");
                sPatchKey = "P";
                PatchName = PatchName + "(P).rbp";

                log.WriteLog("DPB - Phase - " + iPhase + "; PatchName - " + PatchName, LOG3, DEBUG_LOG, "SC");

                try
                {
                    if (!Directory.Exists(DRATEREL_TEMPPATH))
                        Directory.CreateDirectory(DRATEREL_TEMPPATH);
                }
                catch { }
                if (Directory.Exists(DRATEREL_TEMPPATH))
                {
                    iPhase = 1;
                    log.WriteLog("DPB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                    // setPatchParameters(0) runs before PwgGeneratePatch so the patch settings are
                    // in place when generation starts.
                    setPatchParameters(0);
                    try
                    {
                        int i = 0;

                        log.WriteLog("Patch creation - START", LOG3, SESSION_LOG, "SC");
                        iPhase = 2;
                        log.WriteLog("DPB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                        
                        // Argument order is base file, then new source file, then output patch
                        // path.
                        PwgGeneratePatch(BasePatchName, sSourceFile, AppendBS(DRATEREL_TEMPPATH) + PatchName);
                        iPhase = 3;
                        log.WriteLog("DPB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                        Thread.Sleep(2000);
                        
                        // The first status read comes after a two-second pause so the generator
                        // has time to start.
                        mStat = PwgGetRunningStatus();
						
						// Polls PwgGetRunningStatus every two seconds until it reaches 65535 or
						// more. It then keeps looping until the patch file is no longer in use, so
						// the caller never reads a half-written patch. Neither wait has a time
						// limit.
						while (i == 0)
                        {
                            log.WriteLog("Creating patch(wait)..." + AppendBS(DRATEREL_TEMPPATH) + PatchName, LOG3, SESSION_LOG, "SC");
							if (mStat >= 65535)
                            {
                                iPhase = 5;
                                log.WriteLog("DPB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                                if (!FileInUse(AppendBS(DRATEREL_TEMPPATH) + PatchName))
                                    i = 1;
                            }
                            else
                            {
                                Thread.Sleep(2000);
                                mStat = PwgGetRunningStatus();
                                iPhase = 4;
                                log.WriteLog("DPB - Phase - " + iPhase, LOG3, DEBUG_LOG, "SC");
                            }
						}
                        Thread.Sleep(2000);
                        log.WriteLog("Patch creation - END", LOG3, SESSION_LOG, "SC");
                        if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + PatchName))
                        {
                            // An empty patch file counts as failure, so the caller falls back to a
                            // full copy instead of uploading it.
                            if (new FileInfo(AppendBS(DRATEREL_TEMPPATH) + PatchName).Length == 0)
                                log.WriteLog("Patch file size is zero - " + AppendBS(DRATEREL_TEMPPATH) + PatchName, LOG3, SESSION_LOG, "SC");
                            else
                            {
                                bRet = true;
                                log.WriteLog("Patch file created successfully", LOG3, DEBUG_LOG, "SC");
                            }
                        }
                        else
                        {
                            log.WriteLog("Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) + PatchName, LOG0, BACKUP_LOG, "SC");
                        }
                    }
					catch (Exception ex)
					{
                        log.WriteLog("Excp(Do_Patch_Backup) - Phase - " + iPhase + " :: " + ex.Message.ToString(), LOG3, SESSION_LOG, "SC");
					}
				}
				else
                {
                    // Reached only when the temp folder could neither be found nor created; bRet
                    // stays false, so the caller makes a full copy.
                    log.WriteLog("File not exists - " + AppendBS(DRATEREL_TEMPPATH) + PatchName, LOG0, BACKUP_LOG, "SC");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Do_Patch_Backup) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }

            return bRet;
        }
	}
}
