/*
 * Runs the end of a backup session, with Send_Catalog as the entry point. Send_Catalog first makes
 * a copy of the catalog database. For a file catalog that is a full or patch backup; for a SQL
 * Server catalog it is a BACKUP DATABASE to a temp file. It then compresses and encrypts the copy,
 * makes sure objTransfer has a server connection, and uploads it through Transfer_File, recording
 * sizes in the registry. Afterwards it sends a log archive, the escrow file and the session info
 * file through the same Transfer_File, which mirrors, uploads and then verifies each file by size.
 * The methods share the form's fields: gen_Name_Temp, gen_Name_Server, sPatchKey, the bSC_DB_*
 * progress flags and objTransfer.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Works in four stages: backup, compress, encrypt, upload. It sets bSC_DB_Backup,
        /// bSC_DB_Comp, bSC_DB_Enc and bSC_DB_Trans as each stage gets through, so callers can see
        /// how far it went. A failure at one stage is logged and the later stages are skipped. Any
        /// exception inside the try is logged by the catch, and control still falls through to the
        /// log, escrow and session info sends at the end.
        /// </summary>
        private void Send_Catalog()
        {
            try
            {
                log.WriteLog("DB=> Send_Catalog() Start", LOG3, SESSION_LOG, "S");

                // The same pattern is used for every status message here: any culture other than
                // "English US" reads the text from the culture ini under section "frmZalroVel",
                // and the English literal is passed as the default when the key is missing.
                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt17", "Saving Catalog") + "(" + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup18", "Backup in progress") + "...)");
                }
                else
                {
                    UpdateToolStripStatus("Saving Catalog(Backup in progress...)");
                }

                // Called before BackupSet_Info.Next_Extension and the DBConn fields are read
                // below.
                get_Registry_Values();

                if (String.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                {
                    BackupSet_Info.Next_Extension = "006";  // prescribed for 1 extension(defalut) + Two Internal Usage ext(003,004) + 1Demo ext(005)
                }

                log.WriteLog("DB=> Next_Extension => " + BackupSet_Info.Next_Extension, LOG3, SESSION_LOG, "S");

                log.WriteLog("DB=> SC 1 => " + DBConn.DB_Type, LOG3, SESSION_LOG, "S");

                // DB_Type 0 is the file catalog, found at DB_Path plus DB_Name_OLDB. Any other
                // non-1 type does no backup here, but it still reaches the naming and upload steps
                // below with the mdf server name.
                if (DBConn.DB_Type == 0)
                {
                    string Catalog_File = AppendBS(DBConn.DB_Path) + DBConn.DB_Name_OLDB;

                    log.WriteLog("DB=> SC 2 => " + Catalog_File, LOG3, SESSION_LOG, "S");

                    if (Delimon.Win32.IO.File.Exists(Catalog_File))
                    {
                        var fullBasePath = new Delimon.Win32.IO.FileInfo(Catalog_File);

                        if (String.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                        {
                            log.WriteLog("Extension value is empty", LOG0, SESSION_LOG, "SC");
                        }
                        // The suffix is left off here because it depends on sPatchKey and is added
                        // after the backup. Example: Next_Extension "006" and SetNameID "12" give
                        // "006@backup!mdb{12}".
                        gen_Name_Temp = BackupSet_Info.Next_Extension + "@backup!mdb{" + BackupSet_Info.SetNameID + "}";

                        log.WriteLog("gen_Name - " + gen_Name_Temp, LOG3, SESSION_LOG, "SC");

                        log.WriteLog("DB=> SC 3 => " + gen_Name_Temp, LOG3, SESSION_LOG, "S");
                        log.WriteLog("DB=> SC 4 => " + RKey.EncryptionChange, LOG3, SESSION_LOG, "S");

                        // When EncryptionChange is set, the patch path is not tried and a full
                        // backup of the catalog file is made.
                        if (RKey.EncryptionChange)
                        {
                            Do_Full_Backup(fullBasePath.FullName, gen_Name_Temp);
                        }
                        else
                        {
                            log.WriteLog("DB=> SC 5 => ", LOG3, SESSION_LOG, "S");

                            // The patch base is the most recently written "*(B).rbb" file in
                            // DRATEREL_TEMPPATH whose name contains "!mdb". First() throws
                            // InvalidOperationException when no such file exists; the outer catch
                            // then logs it, and the compress and upload steps are skipped.
                            if (send_Patch_File())
                            {
                                var Q = new DirectoryInfo(DRATEREL_TEMPPATH).GetFiles("*(B).rbb").Where(ss => ss.ToString().Contains("!mdb")).OrderByDescending(ff => ff.LastWriteTime).First();

                                // A failed patch falls back to a full backup under the same
                                // gen_Name_Temp, so a catalog copy is still produced.
                                if (!Do_Patch_Backup(Catalog_File, gen_Name_Temp, Q.FullName))
                                {
                                    log.WriteLog("Patch file creation failed so sending base file.", LOG0, SESSION_LOG, "S");

                                    Do_Full_Backup(fullBasePath.FullName, gen_Name_Temp);
                                }
                            }
                            else
                            {
                                log.WriteLog("DB=> SC 6 => ", LOG3, SESSION_LOG, "S");
                                Do_Full_Backup(fullBasePath.FullName, gen_Name_Temp);
                            }
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> SC 7 => Database not found => " + Catalog_File, LOG3, SESSION_LOG, "S");
                    }

                    bSC_DB_Backup = true;
                }
                else if (DBConn.DB_Type == 1)
                {
                    // SQL Server DB

                    if (String.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                    {
                        log.WriteLog("Extension value is empty", LOG0, SESSION_LOG, "S");
                    }

                    // SQL catalogs are only sent as base backups, so the "(B).rbb" suffix is added
                    // at once. Example: "006" and SetNameID "12" give "006@backup!mdf{12}(B).rbb".
                    gen_Name_Temp = BackupSet_Info.Next_Extension + "@backup!mdf{" + BackupSet_Info.SetNameID + "}(B).rbb";
                    log.WriteLog("gen_Name - " + gen_Name_Temp, LOG3, SESSION_LOG, "S");

                    string strNetBackupFile = AppendBS(DRATEREL_TEMPPATH) + gen_Name_Temp;

                    // DBStatus stays 0 when connecting or the BACKUP command throws; the check
                    // after the try uses this to tell that the backup failed.
                    int DBStatus = 0;
                    try
                    {
                        log.WriteLog("DB=> SC 8 => " + strNetBackupFile, LOG3, SESSION_LOG, "S");

                        // Integrated security is the default, and it is replaced by a SQL login
                        // only when both DB_User and DB_Pass are non-empty. Conn_Timeout is
                        // appended right after the database name, so it has to carry its own
                        // leading ";" to be read as a separate keyword.
                        DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI;database=" + DBConn.DB_Name_SQL + DBConn.Conn_Timeout;

                        if (!string.IsNullOrEmpty(DBConn.DB_User) && !string.IsNullOrEmpty(DBConn.DB_Pass))
                        {
                            DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";database=" + DBConn.DB_Name_SQL + ";uid=" + DBConn.DB_User + ";pwd=" + DBConn.DB_Pass + ";Trusted_Connection=False" + DBConn.Conn_Timeout;
                        }

                        using (SqlConnection conn = new SqlConnection(DBConn.ConnectionString))
                        {
                            conn.Open();

                            // The database name in the statement is the configured DB_Name_SQL.
                            sQuery = "BACKUP DATABASE [" + DBConn.DB_Name_SQL.Replace("]", "]]") + "] TO DISK = @BackupFile";

                            // Doubling "]" keeps the bracketed name a single identifier, for
                            // example "a]b" becomes "[a]]b]". The disk path goes in as the
                            // @BackupFile parameter, not as spliced text.
                            using (SqlCommand cmd = new SqlCommand(sQuery, conn))
                            {
                                // A timeout of 0 lets the backup run as long as it needs instead
                                // of failing after the default command timeout.
                                cmd.CommandTimeout = 0;
                                cmd.Parameters.AddWithValue("@BackupFile", strNetBackupFile);

                                try
                                {
                                    // For a statement like BACKUP, which affects no rows,
                                    // ExecuteNonQuery returns -1. That is non-zero, so a completed
                                    // backup passes the DBStatus != 0 check below.
                                    DBStatus = cmd.ExecuteNonQuery();
                                    log.WriteLog("DB=> iStatus => " + DBStatus, LOG3, SESSION_LOG, "S");
                                    bSC_DB_Backup = true;
                                }
                                catch (Exception Ex)
                                {
                                    log.WriteLog("DB=> SC 9 => " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                            }
                        }

                    }
                    catch (Exception Ex)
                    {
                        log.WriteLog("DB=> SC 10 => " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                        log.WriteLog("Excp(process_DB()) - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "SC");
                    }

                    // Each wait below happens at most once and is not a retry loop. The code goes
                    // on to naming and compression after at most two seconds, whether or not the
                    // file is ready.
                    if (DBStatus != 0)
                    {
                        // Waits one second if the backup file has not appeared (a server on
                        // another machine writes it on its own disk).
                        if (!File.Exists(strNetBackupFile))
                        {
                            log.WriteLog("DB=> SC 11 => Performing SQL DB Backup => " + strNetBackupFile, LOG3, SESSION_LOG, "S");
                            Thread.Sleep(1000);
                        }

                        if (FileInUse(strNetBackupFile))
                        {
                            log.WriteLog("DB=> SC 12 => Database file in use => " + strNetBackupFile, LOG3, SESSION_LOG, "S");
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> SC 13 => Database backup failed => " + strNetBackupFile, LOG3, SESSION_LOG, "S");
                    }
                }
                // Example with sPatchKey "B", extension "006" and SetNameID "12": the local name
                // becomes "006@backup!mdb{12}(B).rbb" and the server name "backup!mdb{12}(B).006".
                // Any sPatchKey other than "B" gives "(P).rbp" locally and "(<key>)" in the server
                // name.
                if (DBConn.DB_Type == 0)
                {
                    if (sPatchKey == "B")
                    {
                        gen_Name_Temp = gen_Name_Temp + "(B).rbb";
                    }
                    else
                    {
                        gen_Name_Temp = gen_Name_Temp + "(P).rbp";
                    }
                    gen_Name_Server = "backup!mdb{" + BackupSet_Info.SetNameID + "}(" + sPatchKey + ")." + BackupSet_Info.Next_Extension;
                }
                else
                {
                    // For the SQL catalog, the server name puts the extension last. Example:
                    // "backup!mdf{12}(B).006".
                    gen_Name_Server = "backup!mdf{" + BackupSet_Info.SetNameID + "}(B)." + BackupSet_Info.Next_Extension;
                }

                log.WriteLog("DB=> SC 14 => " + gen_Name_Server, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> SC 15 => " + NGSendCatalog_Progress, LOG3, SESSION_LOG, "S");

                // NGSendCatalog_Progress is a guard. The compress, encrypt and upload stages run
                // only while it is empty, and it is set to "In progress..." right away and not
                // reset here. A second call therefore makes the backup again but does not upload
                // it.
                if (String.IsNullOrEmpty(NGSendCatalog_Progress))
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

                    log.WriteLog("Compressing Catalog - " + gen_Name_Server, LOG3, SESSION_LOG, "S");

                    log.WriteLog("DB=> SC 16 => Compressing Catalog => " + gen_Name_Server, LOG3, SESSION_LOG, "S");

                    // Compress_File takes the server name and the local temp name. Encryption then
                    // works from the server name in Preferences.TempPath, using the configured
                    // password and method, and returns the encrypted file's path, or an empty
                    // string on failure.
                    if (Compress_File(gen_Name_Server, gen_Name_Temp))
                    {
                        bSC_DB_Comp = true;
                        log.WriteLog("Encrypting Catalog - " + gen_Name_Server, LOG3, SESSION_LOG, "S");
                        if (RKey.strCulture != "English US")
                        {
                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt19", "Encrypting Catalog") + "...");
                        }
                        else
                        {
                            UpdateToolStripStatus("Encrypting Catalog...");
                        }

                        log.WriteLog("DB=> SC 17 => Encrypting Catalog => " + gen_Name_Server, LOG3, SESSION_LOG, "S");

                        sEncryptedFilepath = objTransfer.BCEncrypt(gen_Name_Server, Preferences.TempPath, Preferences.EncryptPW, (int)Preferences.EncryptMethod);
                        if (!string.IsNullOrEmpty(sEncryptedFilepath))
                        {
                            // Waits two seconds before checking that the encrypted file exists on
                            // disk.
                            Thread.Sleep(2000);
                            log.WriteLog("DB=> SC 18 => " + sEncryptedFilepath, LOG3, SESSION_LOG, "S");
                            if (File.Exists(sEncryptedFilepath))
                            {
                                bSC_DB_Enc = true;
                                // Gets a connection in up to two tries when objTransfer exists:
                                // first ConnectHSFTP on the current object, then, if still not
                                // connected, a new object from ServerTransfer_For_SendDB and
                                // another connect. IsRestore is set before each connect.
                                if (objTransfer != null)
                                {
                                    log.WriteLog("DB=> ST_ServerStatus => " + objTransfer.ST_ServerStatus, LOG3, SESSION_LOG, "S");
                                    if (!objTransfer.IsFTPConnected())
                                    {
                                        objTransfer.IsRestore = true;
                                        log.WriteLog("DB=> SC 19 =>  FTPConnected - false", LOG3, SESSION_LOG, "S");
                                        objTransfer.ConnectHSFTP();
                                    }

                                    if (!objTransfer.IsFTPConnected())
                                    {
                                        ServerTransfer_For_SendDB();
                                        objTransfer.IsRestore = true;
                                        objTransfer.ConnectHSFTP();
                                    }

                                    log.WriteLog("DB=> ST_ServerStatus => " + objTransfer.ST_ServerStatus, LOG3, SESSION_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("DB=> SC 20 => Transfer_File Start", LOG3, SESSION_LOG, "S");
                                    ServerTransfer_For_SendDB();
                                    objTransfer.IsRestore = true;
                                    if (!objTransfer.IsFTPConnected())
                                    {
                                        objTransfer.ConnectHSFTP();
                                    }

                                    log.WriteLog("DB=> ST_ServerStatus => " + objTransfer.ST_ServerStatus, LOG3, SESSION_LOG, "S");
                                }

                                // The connection state is only logged; Transfer_File is tried
                                // whether or not the connection came up.
                                if (objTransfer.IsFTPConnected())
                                {
                                    log.WriteLog("DB=> FTPConnected - True", LOG3, SESSION_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("DB=> FTPConnected - false", LOG3, SESSION_LOG, "S");
                                }

                                log.WriteLog("DB=> ST_ServerStatus => " + objTransfer.ST_ServerStatus, LOG3, SESSION_LOG, "S");

                                // After a verified upload, the encrypted file's size is recorded.
                                // A base upload stores the server name under MDBFullPatch and the
                                // size under MDBBaseCompSize; a patch upload stores only
                                // MDBLastPatchSize. If reading the size throws, "0" is written.
                                if (Transfer_File(sEncryptedFilepath, gen_Name_Server, "Catalog"))
                                {
                                    bSC_DB_Trans = true;
                                    Int64 lngFilesize = 0;
                                    try
                                    {
                                        lngFilesize = new System.IO.FileInfo(sEncryptedFilepath).Length;
                                        log.WriteLog("DB=> SC 21 => lngFilesize => " + lngFilesize, LOG3, SESSION_LOG, "S");
                                    }
                                    catch
                                    {
                                    }
                                    log.WriteLog("Updating registry values...", LOG0, SESSION_LOG, "SC");
                                    log.WriteLog("MDBFullPatch - " + gen_Name_Server, LOG0, SESSION_LOG, "SC");
                                    log.WriteLog("lngFilesize  - " + lngFilesize, LOG0, SESSION_LOG, "SC");

                                    if (sPatchKey == "B")
                                    {
                                        SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBFullPatch", gen_Name_Server);
                                        SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBBaseCompSize", lngFilesize.ToString());
                                    }
                                    else
                                    {
                                        SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBLastPatchSize", lngFilesize.ToString());
                                    }
                                }
                                else
                                {
                                    log.WriteLog("DB=> Transfer_File => FAILED", LOG3, SESSION_LOG, "S");
                                }
                            }
                            else
                            {
                                log.WriteLog("DB=> File not exists => " + sEncryptedFilepath, LOG3, SESSION_LOG, "S");
                            }
                        }
                        else
                        {
                            log.WriteLog("DB=> Unable to Encrypt Catalog file => " + gen_Name_Temp, LOG3, SESSION_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("DB=> Unable to Compact Catalog file => " + gen_Name_Temp, LOG3, SESSION_LOG, "S");
                    }
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("DB=> Excp(Send_Catalog) => " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                log.WriteLog("Excp(Send_Catalog) - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            // These run outside the try, so logs, escrow and session info are sent even when the
            // catalog stages failed or threw. Each send has its own exception handling.
            log.WriteLog("DB=> Send_Logs() Start", LOG3, SESSION_LOG, "S");
            Send_Logs();
            log.WriteLog("DB=> Send_Escrow() Start", LOG3, SESSION_LOG, "S");
            Send_Escrow();
            log.WriteLog("DB=> Send_SessionInfo() Start", LOG3, SESSION_LOG, "S");
            // SessionInfoUpdate is called immediately before Send_SessionInfo uploads
            // "%session$info.ini".
            SessionInfoUpdate();
            Send_SessionInfo();
            log.WriteLog("DB=> Send_SessionInfo() Start", LOG3, SESSION_LOG, "S");
            try
            {
                // BCComplete.ini in the client folder is removed last. A failed delete is ignored,
                // and the method still returns normally.
                string sBackupCompleteIni = AppendBS(gsClientPath) + "BCComplete.ini";
                if (File.Exists(sBackupCompleteIni))
                {
                    File.Delete(sBackupCompleteIni);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// send "Logs.zip"
        /// </summary>
        private void Send_Logs()

        {
            // The archive name depends on configure.ini in DB_Path: with [Commands] SendReport=1
            // it is "SupportPkg_<FtpUserName>_<yyyyMMdd>_<HHmm>.zip", otherwise "logs.zip". An
            // empty FtpUserName leaves a double underscore, as in "SupportPkg__<date>_<time>.zip".
            string gen_Log_Name = "";
            string gen_Log_Name_Temp = "";
            string userName = "";
            bool IsfileAvailable = false;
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
                if (!String.IsNullOrEmpty(Preferences.FtpUserName))
                {
                    userName = Preferences.FtpUserName;
                }

                string strDateStamp = "";
                strDateStamp = System.DateTime.Now.ToString("yyyyMMdd") + "_" + System.DateTime.Now.ToString("HHmm");
                if (INI_GetValue(AppendBS(DBConn.DB_Path) + "configure.ini", "Commands", "SendReport") == "1")
                {
                    IsfileAvailable = true;
                }
                if (IsfileAvailable)
                {
                    gen_Log_Name_Temp = "SupportPkg_" + userName + "_" + strDateStamp + ".zip";
                }
                else
                {
                    gen_Log_Name_Temp = "logs.zip";
                }

                // A leftover archive of the same name is deleted first, so the existence check
                // after Create_Archive only sees a file written in this run.
                if (File.Exists(AppendBS(DBConn.DB_Path) + gen_Log_Name_Temp))
                {
                    File.Delete(AppendBS(DBConn.DB_Path) + gen_Log_Name_Temp);
                }

                // If the archive cannot be built, nothing is transferred and the method returns
                // early.
                if (!Create_Archive(gen_Log_Name_Temp))
                {
                    log.WriteLog("Unable to zip logs files.", LOG0, SESSION_LOG, "SC");
                    return;
                }

                gen_Log_Name = AppendBS(DBConn.DB_Path) + gen_Log_Name_Temp;

                if (File.Exists(gen_Log_Name))
                {
                    // The local archive is deleted only after a verified transfer. A failed one
                    // leaves it in DB_Path until the next run removes it before re-archiving.
                    if ((Transfer_File(gen_Log_Name, gen_Log_Name_Temp, "Logs.zip")))
                    {
                        if (File.Exists(AppendBS(DBConn.DB_Path) + gen_Log_Name_Temp))
                        {
                            File.Delete(AppendBS(DBConn.DB_Path) + gen_Log_Name_Temp);
                        }
                    }
                }
                else
                {
                    log.WriteLog("File not exists(SL) - " + gen_Log_Name, LOG0, SESSION_LOG, "SC");
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(Send_Logs) - " + Ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }

        /// <summary>
        /// Send "%session$information.ini"
        /// </summary>
        private void Send_SessionInfo()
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

                // The file is passed on without its own existence check. If it is missing,
                // Transfer_File logs that, uses size 0 and still tries the upload. The bool result
                // is ignored here.
                string SIPath = AppendBS(DBConn.DB_Path) + "%session$info.ini";

                // The process name "%session$info" makes Transfer_File skip the local, cloud and
                // copy-to-disk mirrors. It is still uploaded into the Next_Extension subfolder and
                // passed to Send_GCloud_Locations.
                Transfer_File(SIPath, "%session$info.ini", "%session$info");

            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(Send_Logs) - " + Ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }

        /// <summary>
        /// Send "escrow.x***"
        /// </summary>
        private void Send_Escrow()
        {
            string EscrowVersion = "";
            string gen_Name_Temp = "escrow.dat";
            string gen_Name_Server = "escrow.x";
            bool IsfileAvailable = false;
            try
            {
                log.WriteLog("Calling Send_Escrow(NG)...", LOG3, SESSION_LOG, "SC");
                try
                {
                    // Refreshes RKey.gSoftwareVersion from the registry, with the default shown
                    // used when the value is missing. An empty result or an exception leaves the
                    // current value in place.
                    sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_VERSION, "client", "11.15.002");
                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        RKey.gSoftwareVersion = Convert.ToString(sTemp);
                    }
                }
                catch
                {
                }
                // The escrow file is sent when any of three cases holds, checked in order:
                // get_Escrow_Version returns "01", escrow.dat exists in DB_Path, or the software
                // version differs from Preferences.gClientDBVersion.
                EscrowVersion = get_Escrow_Version();

                if (EscrowVersion == "01")
                {
                    log.WriteLog("No Escrow files found in server.", LOG0, SESSION_LOG, "SC");
                    IsfileAvailable = true;
                }
                else if (File.Exists(AppendBS(DBConn.DB_Path) + gen_Name_Temp))
                {
                    log.WriteLog(gen_Name_Temp + " file exist in client folder.", LOG0, SESSION_LOG, "SC");
                    IsfileAvailable = true;
                }
                else if (RKey.gSoftwareVersion != Preferences.gClientDBVersion)
                {
                    log.WriteLog("Software version mismatch.", LOG0, SESSION_LOG, "SC");
                    IsfileAvailable = true;
                }
                // The server name is "escrow.x" plus the version suffix, for example "escrow.x01".
                gen_Name_Server = gen_Name_Server + EscrowVersion;

                if (IsfileAvailable)
                {
                    log.WriteLog("Sending escrow file - " + gen_Name_Server, LOG0, SESSION_LOG, "SC");

                    if (!File.Exists(AppendBS(DBConn.DB_Path) + gen_Name_Temp))
                    {
                        log.WriteLog("Escrow file not exists, so creating file...", LOG0, SESSION_LOG, "SC");
                        if (!File.Exists(AppendBS(DBConn.DB_Path) + gen_Name_Temp))
                        {
                            log.WriteLog("Unable to create Escrow file", LOG0, SESSION_LOG, "SC");
                        }
                    }

                    // Only an existing escrow.dat is uploaded. Because the process name is
                    // "Escrow", it goes to an empty subfolder with no mirrors, and the local file
                    // is deleted once the transfer is verified.
                    if (File.Exists(AppendBS(DBConn.DB_Path) + gen_Name_Temp))
                    {
                        if (RKey.strCulture != "English US")
                        {
                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt25", "Saving Escrow Files") + "...");
                        }
                        else
                        {
                            UpdateToolStripStatus("Saving Escrow Files...");
                        }
                        if (Transfer_File(AppendBS(DBConn.DB_Path) + gen_Name_Temp, gen_Name_Server, "Escrow"))
                        {
                            if (File.Exists(AppendBS(DBConn.DB_Path) + gen_Name_Temp))
                            {
                                File.Delete(AppendBS(DBConn.DB_Path) + gen_Name_Temp);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(Send_Escrow) - " + Ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }

        /// <summary>
        /// Returns true only when both the upload and the size check on the server succeed. Missing
        /// files, failed steps and exceptions are logged and give false.
        /// </summary>
        private bool Transfer_File(string sFile, string sDestname, string sProcess)
        {
            bool bSent = false;
            try
            {
                log.WriteLog("DB=> sFile => " + sFile, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sDestname => " + sDestname, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sProcess => " + sProcess, LOG3, SESSION_LOG, "S");

                log.WriteLog("Calling Transfer_File()... => " + sProcess, LOG3, SESSION_LOG, "S");

                // The size is measured once, before any upload. It is passed to the upload and
                // also used as the expected size when verifying, so a missing file is handled as
                // size 0.
                Int64 lngFilesize = 0;
                try
                {
                    if (!File.Exists(sFile))
                    {
                        log.WriteLog("File not exists => " + sFile, LOG3, SESSION_LOG, "S");
                    }
                    else
                    {
                        lngFilesize = new FileInfo(sFile).Length;
                    }
                    log.WriteLog("DB=> lngFilesize => " + lngFilesize, LOG3, SESSION_LOG, "S");
                }
                catch
                {
                }

                // objTransfer is created on demand. The later calls assume
                // ServerTransfer_For_SendDB has assigned it.
                if (objTransfer == null)
                {
                    ServerTransfer_For_SendDB();
                }

                if (RKey.strCulture != "English US")
                {
                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt21", "Transferring") + " " + sProcess + "...");
                }
                else
                {
                    UpdateToolStripStatus("Transferring " + sProcess + "...");
                }

                log.WriteLog("Calling TC_TransferFiletoServer()... => : " + sFile, LOG3, SESSION_LOG, "S");

                // Files go into a server subfolder named after the current Next_Extension, except
                // "Escrow", which uses an empty subfolder. Mirror copies are skipped for both
                // "Escrow" and "%session$info"; only "Escrow" also skips Send_GCloud_Locations.
                string subfolder = BackupSet_Info.Next_Extension;
                if (sProcess == "Escrow")
                {
                    subfolder = "";
                }
                else
                {
                    if (sProcess != "%session$info")
                    {
                        log.WriteLog("DB=> Send_Other_Locations Start => " + subfolder, LOG3, SESSION_LOG, "S");
                        // Each mirror needs both the session flag (IsLocalBackup, IsCloudBackup,
                        // IsC2D) and the matching schedule flag. A file is copied to every
                        // location where both are set.
                        if (IsLocalBackup && Sch_Prop.bLocalMirror)
                        {
                            Send_Other_Locations(sLocalPath, subfolder, sFile);
                        }
                        if (IsCloudBackup && Sch_Prop.bCloudService)
                        {
                            Send_Other_Locations(sCloudPath, subfolder, sFile);
                        }
                        if (IsC2D && Sch_Prop.bCopy2Disk)
                        {
                            Send_Other_Locations(sC2DPath, subfolder, sFile);
                        }
                    }
                    // CloudBackupLocation is read one character per position: position 0 or 3 sets
                    // AmazonS3, 1 GoogleDrive, 2 OneDrive and 4 Dropbox. For example, "01001" sets
                    // GoogleDrive and Dropbox. Flags are only ever set to true here. A value
                    // shorter than five characters throws into the outer catch, and the method
                    // returns false without uploading.
                    if (!string.IsNullOrEmpty(Sch_Prop.CloudBackupLocation))
                    {
                        if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1" || Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                        {
                            Sch_Prop.AmazonS3 = true;
                        }
                        if (Sch_Prop.CloudBackupLocation.Substring(1, 1) == "1")
                        {
                            Sch_Prop.GoogleDrive = true;
                        }
                        if (Sch_Prop.CloudBackupLocation.Substring(2, 1) == "1")
                        {
                            Sch_Prop.OneDrive = true;
                        }
                        if (Sch_Prop.CloudBackupLocation.Substring(4, 1) == "1")
                        {
                            Sch_Prop.Dropbox = true;
                        }
                    }
                    Send_GCloud_Locations(sFile, subfolder, sFile, sProcess);
                }
                log.WriteLog("DB=> ST_ServerStatus => " + objTransfer.ST_ServerStatus, LOG3, SESSION_LOG, "S");

                log.WriteLog("DB=> TC_TransferFiletoServer_SendDB Start => " + subfolder, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sFile     => " + sFile, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Subfolder => " + subfolder, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Destfile  => " + sDestname, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Throttle  => " + objTransfer.Throttle, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Timeout   => " + objTransfer.Timeout, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Origfile  => " + sFile, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Prepsize  => " + lngFilesize, LOG3, SESSION_LOG, "S");

                // IsRestore is set before every upload, whichever connection path came before.
                objTransfer.IsRestore = true;
                // a resumed session replaces what the cancelled run's end sent into the session folder under the same name,
                // which the upload (Restart) would otherwise only add the tail to
                if (IsResumeLast && subfolder != "") objTransfer.TC_DeleteFileinServer(subfolder, sDestname);

                // The upload uses the throttle and timeout already held on objTransfer. The source
                // path is passed twice, as both the file to send and the original file.
                if (objTransfer.TC_TransferFiletoServer_SendDB(
                            sFile, subfolder, sDestname, objTransfer.Throttle, objTransfer.Timeout, sFile, lngFilesize))
                {
                    if (RKey.strCulture != "English US")
                    {
                        UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt22", "Verifying") + " " + sProcess + "...");
                    }
                    else
                    {
                        UpdateToolStripStatus("Verifying " + sProcess + "...");
                    }

                    log.WriteLog("DB=> TC_VerifyFileinServer Start", LOG3, SESSION_LOG, "S");
                    // Verification looks up the same subfolder and destination name and compares
                    // against the size measured before the upload.
                    if (objTransfer.TC_VerifyFileinServer(subfolder, sDestname, lngFilesize))
                    {
                        log.WriteLog("DB=> " + sProcess + " Sent successfully.", LOG3, SESSION_LOG, "S");
                        log.WriteLog(sProcess + " Sent successfully.", LOG0, SESSION_LOG, "S");
                        if (RKey.strCulture != "English US")
                        {
                            UpdateToolStripStatus(sProcess + " " + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt23", "Sent successfully."));
                        }
                        else
                        {
                            UpdateToolStripStatus(sProcess + " Sent successfully.");
                        }
                        bSent = true;
                    }
                    else
                    {
                        log.WriteLog("DB=> Verifying " + sProcess + " failed - " + sDestname, LOG0, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("DB=> Transferring " + sProcess + " failed - " + sDestname, LOG0, SESSION_LOG, "S");
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("DB=> Excp(Transfer_File) - " + Ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
            return bSent;
        }
    }
}
