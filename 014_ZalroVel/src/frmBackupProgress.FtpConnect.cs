/*
 * Fills a shared transfer object, objTransfer, from form fields, static settings and a cached FTP
 * details table, then opens the FTP connection that the backup progress form uses.
 * ConnectFTPforBatch and ConnectServerFTP apply almost the same settings. The second one also
 * tries a semicolon-separated list of host entries and returns whether any of them connected; the
 * first returns nothing. Both create objTransfer and fetch objFTPDetails only when they are
 * missing, so whichever method runs first fills them for the others. RCDProcess_LoadEvent reuses
 * that object to write a session INI file and send it once a connection succeeds.
 */
namespace ZalroVel
{
    using System;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.IO;

    public partial class frmBackupProgress : Form
    {
        #region Functions

        /// <summary>
        /// Configures objTransfer and connects once to the server given in the first row of
        /// objFTPDetails. On the first successful connect it creates the backup set's remote
        /// directory. Success or failure is not reported to the caller; only IsDirExist and the log
        /// reflect the outcome.
        /// </summary>
        private void ConnectFTPforBatch()
        {
            log.WriteLog("Calling ConnectFTPforBatch()...", LOG3, SESSION_LOG, "T");
            try
            {
                // For any culture other than "English US", the label text is built from
                // ini_Culture entries. The English phrases passed in are the defaults used when an
                // entry is missing.
                if (RBCommon.RKey.strCulture != "English US")
                {
                    this.lblProgress.Text = this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RBCommon.RKey.ProductName.ToString().Trim() + " " + this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...";
                    this.UpdateToolStripStatus(this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RBCommon.RKey.ProductName.ToString().Trim() + " " + this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...");
                }
                else
                {
                    this.UpdateToolStripStatus("Connecting to " + RBCommon.RKey.ProductName.ToString().Trim() + " Server...");
                    this.lblProgress.Text = "Connecting to " + RBCommon.RKey.ProductName.ToString().Trim() + " Server...";
                }
                // The transfer object is created only when absent, so settings and connection
                // state carry over between calls and between the methods that share it.
                if (null == this.objTransfer)
                {
                    log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                    this.objTransfer = new VelreVel.TransferLibrary();
                }
                // Slashes are removed from the extension to form the subfolder name, so "/ABC/"
                // gives "ABC". When Next_Extension is null, SubFolder keeps its previous value.
                if (null != BackupSet_Info.Next_Extension)
                {
                    this.objTransfer.SubFolder = BackupSet_Info.Next_Extension.Replace("/", "");
                }
                this.objTransfer.CatalogTemp = false;
                this.objTransfer.MDBPath = AppendBS(gsClientPath);
                this.objTransfer.MDBName = "backup.mdb";
                this.objTransfer.DBType = DBConn.DB_Type;
                // SQL Server credentials are copied only when DB_Type is 1. For other types the
                // SQL properties keep whatever they held before.
                if (DBConn.DB_Type == 1)
                {
                    this.objTransfer.SQLServerName = this.gsSQLServerName;
                    this.objTransfer.SQLDBName = this.gsSQLDBName;
                    this.objTransfer.SQLUserName = this.gsSQLUserName;
                    this.objTransfer.SQLPassword = this.gsSQLPassword;
                }
                // The FTP details table is fetched once and cached in objFTPDetails. Later calls
                // reuse it, so changes at the source are not seen while the cached table is still
                // set.
                if (this.objFTPDetails == null)
                {
                    this.objFTPDetails = this.objTransfer.GetFTPDetails();
                }
                // Only row 0 is used. The URL, login, password and authentication columns are
                // passed through DecryptString, while the port is copied as stored. If the table
                // is null or empty, objTransfer keeps its earlier server and credential values and
                // the connect still goes ahead.
                if (((this.objFTPDetails != null) && (this.objFTPDetails.Rows.Count > 0)))
                {
                    this.objTransfer.serverURL = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["ServerURL"].ToString());
                    this.objTransfer.ServerPort = this.objFTPDetails.Rows[0]["FTPPort"].ToString();
                    this.objTransfer.Username = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPLogin"].ToString());
                    this.objTransfer.Password = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPPassword"].ToString());
                    this.objTransfer.AccountGroup = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["Authentication"].ToString());
                    // gsTemPath becomes the table's TempPath run through AppendBS with "Cache\"
                    // added. This is separate from TempPathLocation below, which is built from
                    // Preferences.TempPath.
                    this.gsTemPath = AppendBS(this.objFTPDetails.Rows[0]["TempPath"].ToString()) + "Cache\\";
                }
                // Convert.ToInt32 throws on text that is not a number. That exception goes to the
                // outer catch, so no connection is attempted.
                this.objTransfer.LogLevel = Convert.ToInt32(this.gsLevel);
                this.objTransfer.TempPathLocation = AppendBS(Preferences.TempPath) + "Cache\\";
                this.objTransfer.SR_TemPath = AppendBS(Preferences.TempPath) + "Cache\\";
                this.objTransfer.Timeout = Convert.ToInt32(this.sTimeout);
                // The throttle is capped at 8388608, and a value that cannot be converted falls
                // back to the same cap. For example, "9000000" becomes 8388608, "500000" stays
                // 500000, and "abc" becomes 8388608.
                try
                {
                    if (Convert.ToInt32(this.sThrottle) > 8388608)
                    {
                        this.objTransfer.Throttle = 8388608;
                    }
                    else
                    {
                        this.objTransfer.Throttle = Convert.ToInt32(this.sThrottle);
                    }
                }
                catch (Exception e)
                {
                    this.objTransfer.Throttle = 8388608;
                }
                this.objTransfer.bUsePassive = this.UsePassive;
                // Both static connection strings get the same DBConn.ConnectionString, whatever
                // the database type.
                frmBackupProgress.sConnString_AccessDB = DBConn.ConnectionString; 
                frmBackupProgress.sConnString_SQLDB = DBConn.ConnectionString; 
                this.objTransfer.ST_LoginRcdID = Convert.ToString(this.sLoginRcdID);
                this.objTransfer.ST_AltSerialNo = Convert.ToString(this.sAltSerialNo);
                this.objTransfer.ST_LOGFolder = RKey.LOGFolder;
                this.objTransfer.FTPFileRetry = intFTPFileRetry;
                this.objTransfer.ST_EnableTrace = bTraceLog;
                this.objTransfer.bOverrideTransfer = bOverrideTransfer;
                this.objTransfer.FTPFileRetryAfter = intFTPFileRetryTimeout;
                this.objTransfer.ST_IntegrityMaxRetry = intIntegrityMaxRetry;
                this.objTransfer.sCulturePath = this.strCultureLoc;
                this.objTransfer.sCulture = RBCommon.RKey.strCulture;
                // ST_FileExt is the string "1" when bNewExt is set and an empty string otherwise.
                if (frmBackupProgress.bNewExt)
                {
                    this.objTransfer.ST_FileExt = "1";
                }
                else
                {
                    this.objTransfer.ST_FileExt = "";
                }
                this.objTransfer.ST_DRATEREL_TEMPPATH = frmBackupProgress.DRATEREL_TEMPPATH;
                // BackupLogPath is overwritten only when a log path is set; otherwise the object
                // keeps its previous value.
                if (!string.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH))
                {
                    this.objTransfer.BackupLogPath = LogWriter.BACKUP_LOG_PATH;
                }
                this.objTransfer.ST_ProductName = RBCommon.RKey.ProductName.ToString().Trim();
                this.objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                this.objTransfer.bTransferwithOldClient = DBConn.IsTransferwithOldClient;
                // The swTransDB writer is passed on only when strNpLog is exactly "DB" or
                // "DB-Scan". The comparison is case-sensitive.
                if (this.strNpLog == "DB" || this.strNpLog == "DB-Scan")
                {
                    this.objTransfer.swTransDB = this.swTransDB;
                }
                this.objTransfer.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                this.objTransfer.ST_LogSize = RBCommon.RKey.LOG_SIZE;
                // bOverrideHS is true only when sOverrideHS, trimmed and lower-cased, equals
                // "true". So " TRUE " gives true, while "yes", "1" or an empty or null value give
                // false.
                if (string.IsNullOrEmpty(this.sOverrideHS))
                {
                    this.objTransfer.bOverrideHS = false;
                }
                else if (this.sOverrideHS.ToLower().Trim() == "true")
                {
                    this.objTransfer.bOverrideHS = true;
                }
                else
                {
                    this.objTransfer.bOverrideHS = false;
                }
                // ST_DrateRel is set only for backup type 4. Every other type clears it.
                if (BackupSet_Info.BackupType == 4)//advance mode : bit by bit retypee
                {
                    this.objTransfer.ST_DrateRel = true;
                }
                else
                {
                    this.objTransfer.ST_DrateRel = false;
                }

                // ST_ArchieveBit is set only when FileSelection is 0.
                if (Sch_Prop.FileSelection == 0) // archieve bit
                {
                    this.objTransfer.ST_ArchieveBit = true;
                }
                else
                {
                    this.objTransfer.ST_ArchieveBit = false;
                }
                this.objTransfer.ST_PatchMode = Sch_Prop.PatchMode;
                // The progress timer stays stopped across the connect and directory creation. It
                // is restarted below on the normal path and in the catch block.
                this.tmr_Progress.Enabled = false;
                // The directory is created only while IsDirExist is false and an extension is set.
                // A failed connect or failed DoMakeDirectory leaves IsDirExist false, so a later
                // call tries again.
                if (this.objTransfer.ConnectFTP() && !this.IsDirExist)
                {
                    if (!string.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                    {
                        if (this.objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension))
                        {
                            IsDirExist = true;
                        }
                    }
                }
                this.tmr_Progress.Enabled = true;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The timer is restarted so progress
                // polling continues even though configuration or connecting failed part way.
                log.WriteLog("Error in ConnectFTPforBatch(). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                this.tmr_Progress.Enabled = true;
            }
        }

        /// <summary>
        /// Configures objTransfer like ConnectFTPforBatch, and also sets strNpLog and Version. It
        /// then tries each host entry in turn and returns true only when one of them connects. It
        /// returns false at once when no FTP details row is available. bTransTmr is cleared on
        /// entry and set to true again on every return path, including the exception path.
        /// </summary>
        private bool ConnectServerFTP()
        {
            log.WriteLog("Calling ConnectServerFTP()...", LOG2, SESSION_LOG, "T");
            this.bTransTmr = false;
            try
            {
                if (RBCommon.RKey.strCulture != "English US")
                {
                    this.lblProgress.Text = this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RBCommon.RKey.ProductName.ToString().Trim() + " " + this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...";
                    this.UpdateToolStripStatus(this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RBCommon.RKey.ProductName.ToString().Trim() + " " + this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...");
                }
                else
                {
                    this.UpdateToolStripStatus("Connecting to " + RBCommon.RKey.ProductName.ToString().Trim() + " Server...");
                    this.lblProgress.Text = "Connecting to " + RBCommon.RKey.ProductName.ToString().Trim() + " Server...";
                }
                if (null == this.objTransfer)
                {
                    log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                    this.objTransfer = new VelreVel.TransferLibrary();
                }
                if (null != BackupSet_Info.Next_Extension)
                {
                    this.objTransfer.SubFolder = BackupSet_Info.Next_Extension.Replace("/", "");
                }
                this.objTransfer.DBType = DBConn.DB_Type;
                this.objTransfer.CatalogTemp = false;
                this.objTransfer.MDBPath = AppendBS(gsClientPath);
                this.objTransfer.MDBName = "backup.mdb";
                this.objTransfer.DBType = DBConn.DB_Type;
                if (DBConn.DB_Type == 1)
                {
                    this.objTransfer.SQLServerName = this.gsSQLServerName;
                    this.objTransfer.SQLDBName = this.gsSQLDBName;
                    this.objTransfer.SQLUserName = this.gsSQLUserName;
                    this.objTransfer.SQLPassword = this.gsSQLPassword;
                }
                if (this.objFTPDetails == null)
                {
                    this.objFTPDetails = this.objTransfer.GetFTPDetails();
                }
                // These locals hold the decrypted server URL and the stored port. The URL becomes
                // the start of the candidate list, and the port is the fallback for entries
                // without an explicit port.
                string sServerURL = "";
                string sServerPort = "";
                bool bTransferFile = false;
                // Unlike the batch method, this one refuses to connect without a details row. The
                // empty or null case logs, restarts the timer, sets bTransTmr and returns false
                // before anything else is configured.
                if (((this.objFTPDetails != null) && (this.objFTPDetails.Rows.Count > 0)))
                {
                    log.WriteLog("ConnectServerFTP() -- objFTPDetails.Rows.Count : " + this.objFTPDetails.Rows.Count.ToString(), LOG3, SESSION_LOG, "T");
                    this.objTransfer.serverURL = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["ServerURL"].ToString());
                    sServerURL = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["ServerURL"].ToString());
                    this.objTransfer.ServerPort = this.objFTPDetails.Rows[0]["FTPPort"].ToString();
                    sServerPort = this.objFTPDetails.Rows[0]["FTPPort"].ToString();
                    this.objTransfer.Username = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPLogin"].ToString());
                    this.objTransfer.Password = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPPassword"].ToString());
                    this.objTransfer.AccountGroup = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["Authentication"].ToString());
                    this.gsTemPath = AppendBS(this.objFTPDetails.Rows[0]["TempPath"].ToString()) + "Cache\\";
                }
                else
                {
                    log.WriteLog("ConnectServerFTP() -- objFTPDetails.Rows.Count : 0", LOG3, SESSION_LOG, "T");
                    this.tmr_Progress.Enabled = true;
                    this.bTransTmr = true;
                    return false;
                }
                this.objTransfer.LogLevel = Convert.ToInt32(this.gsLevel);
                this.objTransfer.TempPathLocation = AppendBS(Preferences.TempPath) + "Cache\\";
                this.objTransfer.SR_TemPath = AppendBS(Preferences.TempPath) + "Cache\\";
                    this.objTransfer.Timeout = Convert.ToInt32(this.sTimeout);
                    try
                    {
                        if (Convert.ToInt32(this.sThrottle) > 8388608)
                        {
                            this.objTransfer.Throttle = 8388608;
                        }
                        else
                        {
                            this.objTransfer.Throttle = Convert.ToInt32(this.sThrottle);
                        }
                    }
                    catch (Exception e)
                    {
                        this.objTransfer.Throttle = 8388608;
                    }
                    this.objTransfer.bUsePassive = this.UsePassive;

                frmBackupProgress.sConnString_AccessDB = DBConn.ConnectionString; 
                frmBackupProgress.sConnString_SQLDB = DBConn.ConnectionString; 
                this.objTransfer.ST_LoginRcdID = Convert.ToString(this.sLoginRcdID);
                this.objTransfer.ST_AltSerialNo = Convert.ToString(this.sAltSerialNo);
                this.objTransfer.ST_LOGFolder = RKey.LOGFolder;
                this.objTransfer.FTPFileRetry = intFTPFileRetry;
                this.objTransfer.ST_EnableTrace = bTraceLog;
                this.objTransfer.bOverrideTransfer = bOverrideTransfer;
                this.objTransfer.FTPFileRetryAfter = intFTPFileRetryTimeout;
                this.objTransfer.ST_IntegrityMaxRetry = intIntegrityMaxRetry;
                this.objTransfer.sCulturePath = this.strCultureLoc;
                this.objTransfer.sCulture = RBCommon.RKey.strCulture;
                if (frmBackupProgress.bNewExt)
                {
                    this.objTransfer.ST_FileExt = "1";
                }
                else
                {
                    this.objTransfer.ST_FileExt = "";
                }
                this.objTransfer.ST_DRATEREL_TEMPPATH = frmBackupProgress.DRATEREL_TEMPPATH;
                if (!string.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH))
                {
                    this.objTransfer.BackupLogPath = LogWriter.BACKUP_LOG_PATH;
                }
                this.objTransfer.ST_ProductName = RBCommon.RKey.ProductName.ToString().Trim();
                this.objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                this.objTransfer.bTransferwithOldClient = DBConn.IsTransferwithOldClient;
                if (this.strNpLog == "DB" || this.strNpLog == "DB-Scan")
                {
                    this.objTransfer.swTransDB = this.swTransDB;
                }
                this.objTransfer.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                this.objTransfer.ST_LogSize = RBCommon.RKey.LOG_SIZE;
                // These two settings are passed here but not in ConnectFTPforBatch.
                this.objTransfer.strNpLog = this.strNpLog;
                this.objTransfer.Version = RBCommon.RKey.SVERSION;

                if (string.IsNullOrEmpty(this.sOverrideHS))
                {
                    this.objTransfer.bOverrideHS = false;
                }
                else if (this.sOverrideHS.ToLower().Trim() == "true")
                {
                    this.objTransfer.bOverrideHS = true;
                }
                else
                {
                    this.objTransfer.bOverrideHS = false;
                }

                log.WriteLog("ConnectServerFTP() -- objTransfer.bOverrideHS : " + this.objTransfer.bOverrideHS.ToString(), LOG3, SESSION_LOG, "T");
                if (BackupSet_Info.BackupType == 4)//advance mode : bit by bit retypee
                {
                    this.objTransfer.ST_DrateRel = true;
                }
                else
                {
                    this.objTransfer.ST_DrateRel = false;
                }

                if (Sch_Prop.FileSelection == 0) // archieve bit
                {
                    this.objTransfer.ST_ArchieveBit = true;
                }
                else
                {
                    this.objTransfer.ST_ArchieveBit = false;
                }
                this.objTransfer.ST_PatchMode = Sch_Prop.PatchMode;

                // The timer is stopped before the candidate loop. Every branch below turns it back
                // on.
                this.tmr_Progress.Enabled = false;
                bTransferFile = false;
                // sHotsite is a complete host:port entry with a leading semicolon. sDDNS is a
                // domain suffix appended to a per-serial host name.
                string sHotsite = ";hotsite1.standby-hosts.example:2774";
                string sDDNS = ".ddns.dyn-hosts.example";
                // Unless bOverrideHS is set, two fallback entries are appended to the configured
                // URL. For a configured URL "srvA" and serial "123", the list becomes "srvA", then
                // "hotsite-123" followed by sDDNS with no port, then the entry in sHotsite, which
                // has its own port.
                if (!this.objTransfer.bOverrideHS)
                {
                    sServerURL = sServerURL + ";hotsite-" + sAltSerialNo + sDDNS + sHotsite;
                }
                log.WriteLog("ConnectServerFTP() -- sServerURL : " + sServerURL.ToString(), LOG3, SESSION_LOG, "T");
                log.WriteLog("ConnectServerFTP() -- sServerPort : " + sServerPort.ToString(), LOG3, SESSION_LOG, "T");
                // The configured URL may itself hold several semicolon-separated entries. All of
                // them are tried in order, before the appended fallbacks.
                string[] sURLList = sServerURL.Split(';');

                if (sURLList != null && sURLList.Length > 0)
                {
                    // The loop stops at the first successful connect. bTransferFile is
                    // overwritten on each pass, so the returned value reflects the last entry
                    // tried.
                    foreach (string strURL in sURLList)
                    {
                        log.WriteLog("ConnectServerFTP() -- strURL : " + strURL.ToString(), LOG3, SESSION_LOG, "T");
                        // Each entry is split on ':'. "hostB:2121" gives host hostB and port 2121,
                        // and "hostC" gives hostC with sServerPort. When there are more than two
                        // parts, only the first two are used.
                        string[] sFinalURL = strURL.Split(':');
                        if (sFinalURL != null)
                        {
                            if (sFinalURL.Length >= 2)
                            {
                                log.WriteLog("ConnectServerFTP() -- sFinalURL.Length : " + sFinalURL.Length.ToString(), LOG3, SESSION_LOG, "T");
                                log.WriteLog("ConnectServerFTP() -- ServerURL : " + sFinalURL[0].ToString(), LOG3, SESSION_LOG, "T");
                                log.WriteLog("ConnectServerFTP() -- ServerPort : " + sFinalURL[1].ToString(), LOG3, SESSION_LOG, "T");
                                this.objTransfer.serverURL = sFinalURL[0].ToString();
                                this.objTransfer.ServerPort = sFinalURL[1].ToString();
                            }
                            else
                            {
                                log.WriteLog("ConnectServerFTP() -- sFinalURL.Length. : " + sFinalURL.Length.ToString(), LOG3, SESSION_LOG, "T");
                                log.WriteLog("ConnectServerFTP() -- ServerURL : " + sFinalURL[0].ToString(), LOG3, SESSION_LOG, "T");
                                log.WriteLog("ConnectServerFTP() -- ServerPort : " + sServerPort.ToString(), LOG3, SESSION_LOG, "T");
                                this.objTransfer.serverURL = sFinalURL[0].ToString();
                                this.objTransfer.ServerPort = sServerPort.ToString();
                            }
                        }
                        // An empty host, as produced by a doubled or trailing semicolon, is
                        // counted as a failure and the loop moves on to the next entry.
                        if (sFinalURL[0].ToString() != "")
                        {
                            // On the first successful connect, the remote directory is created if
                            // it does not yet exist. RCDProcess runs only when that directory was
                            // created during this call, and the loop then stops.
                            if (this.objTransfer.ConnectFTP())
                            {
                                if (!this.IsDirExist)
                                {
                                    if (!string.IsNullOrEmpty(BackupSet_Info.Next_Extension))
                                    {
                                        if (this.objTransfer.DoMakeDirectory(BackupSet_Info.Next_Extension))
                                        {
                                            IsDirExist = true;
                                            RCDProcess();
                                        }
                                    }
                                }
                                this.tmr_Progress.Enabled = true;
                                this.bTransTmr = true;
                                bTransferFile = true;
                                break;
                            }
                            else
                            {
                                // A failed connect restarts the timer and moves on to the next
                                // candidate. If every candidate fails, the method returns false.
                                this.tmr_Progress.Enabled = true;
                                this.bTransTmr = true;
                                bTransferFile = false;
                            }
                        }
                        else
                        {
                            this.tmr_Progress.Enabled = true;
                            this.bTransTmr = true;
                            bTransferFile = false;
                        }
                    }
                }
                else
                {
                    this.tmr_Progress.Enabled = true;
                    this.bTransTmr = true;
                    bTransferFile = false;
                }

                // After the loop, serverURL and ServerPort are reset from row 0. A row is
                // guaranteed here because the empty case returned earlier. As a result,
                // objTransfer afterwards holds the configured server, not the candidate that
                // connected.
                this.objTransfer.serverURL = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["ServerURL"].ToString());
                this.objTransfer.ServerPort = this.objFTPDetails.Rows[0]["FTPPort"].ToString();
                log.WriteLog("ConnectServerFTP() -- objTransfer.serverURL : " + this.objTransfer.serverURL.ToString(), LOG3, SESSION_LOG, "T");
                log.WriteLog("ConnectServerFTP() -- objTransfer.ServerPort : " + this.objTransfer.ServerPort.ToString(), LOG3, SESSION_LOG, "T");
                return bTransferFile;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a false result, with the timer and
                // bTransTmr restored just as on a normal failure.
                log.WriteLog("Excp(ConnectServerFTP()). Ex --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                this.tmr_Progress.Enabled = true;
                this.bTransTmr = true;
                return false;
            }
        }

        /// <summary>
        /// Acts only when the session INI file exists under gsClientPath. It sets the connection
        /// credentials and log level, connects, writes the current backup set's session values into
        /// that file and sends it. Other objTransfer settings are left as earlier calls configured
        /// them.
        /// </summary>
        private void RCDProcess_LoadEvent()
        {
            log.WriteLog("Calling RCDProcess_LoadEvent()...", LOG3, SESSION_LOG, "");
            try
            {
                if (File.Exists(AppendBS(gsClientPath) + "%session$info.ini"))
                {
                    if (null == this.objTransfer)
                    {
                        log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                        this.objTransfer = new VelreVel.TransferLibrary();
                    }
                    if (this.objFTPDetails == null)
                    {
                        this.objFTPDetails = this.objTransfer.GetFTPDetails();
                    }
                    // When no details row is present, the connect uses whatever server and
                    // credentials objTransfer already holds.
                    if (((this.objFTPDetails != null) && (this.objFTPDetails.Rows.Count > 0)))
                    {
                        this.objTransfer.serverURL = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["ServerURL"].ToString());
                        this.objTransfer.ServerPort = this.objFTPDetails.Rows[0]["FTPPort"].ToString();
                        this.objTransfer.Username = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPLogin"].ToString());
                        this.objTransfer.Password = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["FTPPassword"].ToString());
                        this.objTransfer.AccountGroup = this.objTransfer.DecryptString(this.objFTPDetails.Rows[0]["Authentication"].ToString());
                        this.gsTemPath = AppendBS(this.objFTPDetails.Rows[0]["TempPath"].ToString()) + "Cache\\";
                    }
                    this.objTransfer.LogLevel = Convert.ToInt32(this.gsLevel);
                    this.tmr_Progress.Enabled = false;
                    if (this.objTransfer.ConnectFTP())
                    {
                        // The file is updated only after a successful connect. If Next_Extension
                        // is null, the Replace call throws, the catch block logs it and restarts
                        // the timer, and the file is not sent.
                        INIFile ini_session = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                        ini_session.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                        ini_session.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                        ini_session.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension.Replace("/", ""));
                        ini_session.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                        ini_session.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());

                        // isSendSessionInfo is only ever set to true here. A failed send leaves it
                        // at its earlier value.
                        if (this.objTransfer.SendSessionInfo(AppendBS(gsClientPath) + "%session$info.ini", "%session$info.ini"))
                        {
                            this.isSendSessionInfo = true;
                        }
                    }
                    this.tmr_Progress.Enabled = true;
                }
                else
                {
                    // A missing session file is only logged. No connection is made in that case.
                    log.WriteLog("%session$info.ini is not exist in application directory.", LOG0, SESSION_LOG, "");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, and the timer is restarted so the form's
                // progress polling resumes.
                log.WriteLog("Error in RCDProcess_LoadEvent(). Err --- " + e.Message.ToString(), LOG0, SESSION_LOG, "");
                this.tmr_Progress.Enabled = true;
            }
        }
        #endregion

    }
}
