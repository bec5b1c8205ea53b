/*
 * Recovers a catalog database from an FTP server. DoDisaster_Access logs in through DoLogin_DR,
 * finds the latest catalog folder, downloads the catalog into the temp path, then decrypts and
 * decompresses it. For a patch catalog it also fetches the base catalog named in the session info
 * file and merges both with ApplyDraterel. It returns the resulting .mdb path or the string
 * "Error". DoLogin_DR and DoLogin_DR_Old run the same connect loop over server strings from
 * CurrentServer. State passes between steps through form fields such as ftpClient, strFTPPort,
 * sFTPError and strDecompFile, so the FTP settings are stored before the login runs.
 */
namespace garleRix
{
    using Dart.PowerTCP.Ftp;
    using Microsoft.Experimental.IO;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;
    using System.Windows.Forms;
    using Xceed.FileSystem;
    using Xceed.Zip;

    public partial class frmEncryptionKey : Form
    {
        /// <summary>
        /// Static, so one value is shared by every instance of the form. Here it is only read.
        /// After a folder lookup, a true value makes the code call
        /// GetServerLatestFolderForAccessNew again with both the file name and the folder emptied.
        /// </summary>
        private static bool NO_CATALOG_FOUND;

        /// <summary>
        /// Runs the whole recovery and returns a local file path or "Error", never null. All
        /// outputs land in sTemPath: dec1backup.mdb for the decrypted catalog and backup.mdb for
        /// the decompressed or merged result. A patch also produces backup-patch.mdb,
        /// dec2backup.mdb and backup-base.mdb there. The decrypt method comes from the method combo
        /// box or from rbManager.iOverrideEncMethod. The key values sEncrypKey, chkTextKey and
        /// strOrgKey are handed on to every decrypt and decompress call.
        /// </summary>
        public string DoDisaster_Access(string sTemPath, string sRootFolder, string sEncrypKey, bool chkTextKey, int cmbMethodIndex, string FTPTimeout, bool bForcePassie, string FTPUrl, string Port, string Username, string Password, string AccGroup, string strOrgKey)
        {
            // bDecryptionSuccess stays false unless a DecryptFile call for the downloaded catalog
            // reports success. Every later step is gated on it.
            bool bDecryptionSuccess = false;
            bool bBaseDecrypted;
            string strLatestFolder = null;
            string strReturn = null;
            string sFileName = null;
            string sSearchFile = "";
            string sMdbFile = null;
            bool bPatch = false;
            string strBaseDecompData = null;
            int iIndex = 0;
            string strDecryptedFile = null;
            string strBaseDecryptedFile = null;
            string sBackupMDB = null;
            string strBaseFolder = null;
            string strBaseFile = null;
            bool bBaseDownloaded = false;
            bool bAutoDetect = false;
            bool bOKToRun = false;
            frmEncryptionKey key = new frmEncryptionKey();
            // ProgressMax is set to 100 to match the progress values passed later, which step from
            // 10 up to 100 at the very end.
            this.ProgressMax = 100;
            int iFolderRetry = 0;
            // Download targets are built from txtTempLocation.Text, not from sTemPath, so the text
            // box must hold the temp path before any DlFile call. Output names built from
            // sSearchFile point at the same folder.
            this.frmMyServer.txtTempLocation.Text = sTemPath;
            sSearchFile = this.frmMyServer.txtTempLocation.Text;
            try
            {
                sSearchFile = sTemPath;
                // Resetting the method combo to index 0 means the decrypt step later starts in
                // auto-detect mode and tries each method in turn. The exception is a positive
                // rbManager.iOverrideEncMethod, which takes its place.
                this.frmMyServer.cmbMethod.SelectedIndex = 0;
                rbManager.WriteLog("Calling DoDisaster_Access()...", 0);
                // A new Ftp client replaces any earlier one. DoLogin_DR checks
                // this.ftpClient.Connected first, so it sees this fresh client.
                this.ftpClient = new Ftp();
                // The server settings go into form fields before the login. DoLogin_DR takes
                // strFTPPort as the port whenever the server string carries none.
                this.strFTPURL = FTPUrl;
                this.strFTPPort = Port;
                this.sUsername = Username;
                this.sPassword = Password;
                this.sAccount = AccGroup;
                // When Manager.sCommArg is "DR", status lines are prefixed with the localized
                // "RECOVER: " label. Otherwise the same message is shown without it.
                if (Manager.sCommArg == "DR")
                {
                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg104", "Contacting Server ..."));
                }
                else
                {
                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg104", "Contacting Server ..."));
                }
                // FTPTimeout.ToString is only reached with DR logging on. A null FTPTimeout then
                // throws and lands in the outer catch, which returns "Error".
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("DoDisaster_Access() => FTPTimeout : " + FTPTimeout.ToString(), 0);
                    rbManager.WriteLog("DoDisaster_Access() => bForcePassie : " + bForcePassie.ToString(), 0);
                }
                // First login attempt. bOKToRun is passed by ref down to ConnectToServer inside
                // DoLogin_DR. Because bPrompt is true, each DoLogin_DR call makes one connect
                // attempt and returns on its first failure.
                bool bFlagServerConnection = this.DoLogin_DR(true, ref bOKToRun, FTPTimeout, bForcePassie);
                // Four more attempts follow, for five in all. Each comes after a 3000 ms sleep
                // wrapped in DoEvents, so window messages are processed around the pause. Worked
                // case: if every attempt fails, DoLogin_DR's own 3-second wait before each connect
                // adds 5 × 3 s to the 4 × 3 s here. At least 27 s therefore pass in sleeps before
                // the connection error appears.
                if (!bFlagServerConnection)
                {
                    Application.DoEvents();
                    Thread.Sleep(0xbb8);
                    Application.DoEvents();
                    bFlagServerConnection = this.DoLogin_DR(true, ref bOKToRun, FTPTimeout, bForcePassie);
                    if (!bFlagServerConnection)
                    {
                        Application.DoEvents();
                        Thread.Sleep(0xbb8);
                        Application.DoEvents();
                        bFlagServerConnection = this.DoLogin_DR(true, ref bOKToRun, FTPTimeout, bForcePassie);
                        if (!bFlagServerConnection)
                        {
                            Application.DoEvents();
                            Thread.Sleep(0xbb8);
                            Application.DoEvents();
                            bFlagServerConnection = this.DoLogin_DR(true, ref bOKToRun, FTPTimeout, bForcePassie);
                            if (!bFlagServerConnection)
                            {
                                Application.DoEvents();
                                Thread.Sleep(0xbb8);
                                Application.DoEvents();
                                bFlagServerConnection = this.DoLogin_DR(true, ref bOKToRun, FTPTimeout, bForcePassie);
                            }
                        }
                    }
                }
                this.IncrementProgress(10);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login - " + bFlagServerConnection.ToString(), 0);
                }
                // Three outcomes follow. With no connection, the connection-failed message is
                // shown. With a connection but bOKToRun false, the not-authorized message is shown
                // and the session is logged out. Only when both are true does the code go on to
                // the catalog search.
                if (bFlagServerConnection)
                {
                    if (bOKToRun)
                    {
                        // With no override root set, the folder read by
                        // GetServerLatestFolderfromINI becomes the override, so the loop below
                        // first tries it through the override branch. If that lookup returns null
                        // or empty, the override stays empty and the default search runs instead.
                        if ((rbManager.strOverrideRoot == null) || (rbManager.strOverrideRoot == ""))
                        {
                            // GetServerLatestFolderfromINI may also fill sFileName through ref.
                            // The override stored in rbManager.strOverrideRoot outlives this call.
                            strLatestFolder = this.GetServerLatestFolderfromINI(ref sFileName, strLatestFolder);
                            rbManager.strOverrideRoot = strLatestFolder;
                        }
                        // This loop runs at most twice. If the override root yields nothing, the
                        // override is cleared and the default search is tried once. iFolderRetry stops a
                        // third pass.
                        while (true)
                        {
                            // Default search: GetServerLatestFolderForAccess picks the folder and
                            // sets sFileName through ref.
                            if ((rbManager.strOverrideRoot == null) || (rbManager.strOverrideRoot == ""))
                            {
                                Application.DoEvents();
                                strLatestFolder = this.GetServerLatestFolderForAccess(ref sFileName);
                                // The lookup gives null when the server holds no catalog.
                                if (string.IsNullOrEmpty(strLatestFolder?.Trim()))
                                {
                                    rbManager.WriteLog("strLatestFolder(1) - " + strLatestFolder, 0);
                                    if (NO_CATALOG_FOUND)
                                    {
                                        sFileName = "";
                                        strLatestFolder = "";
                                        // The retry passes empty strings, so this lookup starts
                                        // without any file or folder hint.
                                        strLatestFolder = this.GetServerLatestFolderForAccessNew(ref sFileName, strLatestFolder);
                                    }
                                }
                            }
                            else
                            {
                                Application.DoEvents();
                                // Override branch: both the folder and the file name start as the
                                // override root and are passed to
                                // GetServerLatestFolderForAccessNew. That call returns the folder
                                // and sets sFileName through ref.
                                strLatestFolder = rbManager.strOverrideRoot;
                                sFileName = rbManager.strOverrideRoot;
                                strLatestFolder = this.GetServerLatestFolderForAccessNew(ref sFileName, strLatestFolder);
                                if (NO_CATALOG_FOUND)
                                {
                                    sFileName = "";
                                    strLatestFolder = "";
                                    strLatestFolder = this.GetServerLatestFolderForAccessNew(ref sFileName, strLatestFolder);
                                }
                            }
                            // Any non-empty folder ends the loop at once, whichever branch
                            // produced it.
                            if (!string.IsNullOrEmpty(strLatestFolder))
                            {
                                break;
                            }
                            if (iFolderRetry != 0)
                            {
                                break;
                            }
                            rbManager.strOverrideRoot = "";
                            iFolderRetry++;
                        }
                        this.IncrementProgress(20);
                        // Only a null folder takes the "Unable to get latest folder" branch. An
                        // empty string from the loop still goes on to the download step.
                        if (strLatestFolder != null)
                        {
                            // These log lines record the remote file, the temp path, the folder
                            // and bCancelled before the download. bCancelled is only logged here.
                            rbManager.WriteLog("strLatestMDB - " + sFileName, 0);
                            rbManager.WriteLog("Calling DoDisaster_Access()..." + sSearchFile, 0);
                            rbManager.WriteLog("strTempPath - " + sSearchFile, 0);
                            rbManager.WriteLog("strLatestFolder - " + strLatestFolder, 0);
                            rbManager.WriteLog("Step 1 - " + this.bCancelled.ToString(), 0);
                            rbManager.WriteLog("Downloading Latest Catalog", 0);
                            // DlFile's first argument is the local target, made of the temp folder
                            // plus the file's bare name. The second and third arguments are the
                            // server file and folder. From here on bFlagServerConnection is reused
                            // as the success flag of each step, not only of the connection.
                            bFlagServerConnection = this.DlFile(Path.Combine(this.frmMyServer.txtTempLocation.Text, Path.GetFileName(sFileName)), sFileName, strLatestFolder);
                            rbManager.WriteLog("Downloading Latest Catalog - rtn - " + bFlagServerConnection.ToString(), 0);
                            if (Manager.sCommArg == "DR")
                            {
                                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg105", "Decompress/Decrypt Catalog"));
                            }
                            else
                            {
                                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg105", "Decompress/Decrypt Catalog"));
                            }
                            // A failed catalog download sets no return value. strReturn stays null
                            // and becomes "Error" at the end of the method, with no message box
                            // shown.
                            if (bFlagServerConnection)
                            {
                                this.IncrementProgress(30);
                                // From here sFileName is the local path of the downloaded catalog.
                                // isPatch inspects this copy, and the decrypt step reads it.
                                sFileName = Path.Combine(this.frmMyServer.txtTempLocation.Text, Path.GetFileName(sFileName));
                                rbManager.WriteLog("Step 3 - Latest MDB : " + sFileName, 0);
                                if (this.isPatch(sFileName))
                                {
                                    // bPatch marks a patch catalog. The branch after decompression
                                    // uses it to fetch and merge the base catalog.
                                    bPatch = true;
                                    if (Manager.sCommArg == "DR")
                                    {
                                        this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg106", "Retrieving Patch Catalog Information..."));
                                    }
                                    else
                                    {
                                        this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg106", "Retrieving Patch Catalog Information..."));
                                    }
                                    rbManager.WriteLog("Downloading Session File...", 0);
                                    // The session file sits in the same server folder as the
                                    // catalog and is saved in the temp folder under its own name.
                                    bFlagServerConnection = this.DlFile(Path.Combine(this.frmMyServer.txtTempLocation.Text, "%session$info.ini"), "%session$info.ini", strLatestFolder);
                                    rbManager.WriteLog("Downloading Session Info - rtn - " + bFlagServerConnection.ToString(), 0);
                                    // If the session file cannot be downloaded, sMdbFile stays
                                    // null. After decompression the base catalog path then falls
                                    // back to the sUnZipFile field.
                                    if (bFlagServerConnection)
                                    {
                                        rbManager.WriteLog("Calling ReadBaseInfo()...", 0);
                                        // ReadBaseInfo reads the base catalog location out of the
                                        // local session file. The local copy is deleted right
                                        // after, so only sMdbFile carries its content on.
                                        sMdbFile = this.ReadBaseInfo(Path.Combine(this.frmMyServer.txtTempLocation.Text, "%session$info.ini"));
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("strBaseMDB : " + sMdbFile.ToString(), 0);
                                        }
                                        if (File.Exists(Path.Combine(this.frmMyServer.txtTempLocation.Text, "%session$info.ini")))
                                            File.Delete(Path.Combine(this.frmMyServer.txtTempLocation.Text, "%session$info.ini"));
                                        // ReadBaseInfo is expected to return "folder/file", for
                                        // example "F1/base.mdb", giving strBaseFolder = "F1" and strBaseFile =
                                        // "base.mdb". With no slash, Split yields one element and
                                        // strArray[1] throws.
                                        string[] strArray = sMdbFile.Split('/');
                                        if (strArray.Length > 0)
                                        {
                                            strBaseFolder = strArray[0];
                                            strBaseFile = strArray[1];
                                        }
                                        rbManager.WriteLog("Downloading Base Catalog...", 0);
                                        // bBaseDownloaded records whether the base download succeeded. The
                                        // later File.Exists check on sMdbFile is what actually
                                        // gates use of the base catalog.
                                        bFlagServerConnection = this.DlFile(Path.Combine(this.frmMyServer.txtTempLocation.Text, Path.GetFileName(strBaseFile)), strBaseFile, strBaseFolder);
                                        if (bFlagServerConnection)
                                        {
                                            bBaseDownloaded = true;
                                        }
                                        // sMdbFile now names where the base catalog should be
                                        // locally. It is set whether or not the download worked.
                                        sMdbFile = Path.Combine(this.frmMyServer.txtTempLocation.Text, Path.GetFileName(strBaseFile));
                                    }
                                }
                                // dec1backup.mdb in the temp folder receives the decrypted
                                // catalog, and decompression then reads it.
                                sBackupMDB = Path.Combine(sSearchFile, "dec1backup.mdb");
                                this.IncrementProgress(40);
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("Step 4 - Decrypted File" + sBackupMDB, 0);
                                }
                                // The combo index maps to a decrypt method: 0 means auto-detect, 1
                                // means method 0, and any index n of 2 or more means method n. A
                                // positive rbManager.iOverrideEncMethod replaces the combo value.
                                // If Convert.ToInt16 throws, for example on a value above 32767,
                                // the empty catch keeps the combo value.
                                int selectedIndex = this.frmMyServer.cmbMethod.SelectedIndex;
                                try
                                {
                                    if (rbManager.iOverrideEncMethod > 0)
                                        selectedIndex = Convert.ToInt16(rbManager.iOverrideEncMethod);
                                }
                                catch
                                {
                                }
                                rbManager.WriteLog("Decrypting Catalog...", 0);
                                rbManager.WriteLog("Step 5 - " + selectedIndex.ToString(), 0);
                                if (selectedIndex == 0)
                                {
                                    // Auto-detect tries combo entries 1 to Count − 1, mapping
                                    // entry 1 to method 0 and entry j to method j. Example with
                                    // four entries: methods 0, 2 and 3 are tried in that order,
                                    // and the first that decrypts wins. The combo then moves to
                                    // that entry, and cmbMethodIndex keeps the method, which the
                                    // base catalog decryption later reuses.
                                    for (int j = 1; j < this.frmMyServer.cmbMethod.Items.Count; j++)
                                    {
                                        if (j == 1)
                                        {
                                            iIndex = 0;
                                        }
                                        else
                                        {
                                            iIndex = j;
                                        }
                                        bDecryptionSuccess = rbManager.DecryptFile(sFileName, sBackupMDB, sEncrypKey, iIndex, chkTextKey, true, strOrgKey);
                                        if (bDecryptionSuccess)
                                        {
                                            rbManager.WriteLog("Decryption successful", 0);
                                            this.frmMyServer.cmbMethod.SelectedIndex = j;
                                            cmbMethodIndex = iIndex;
                                            break;
                                        }
                                    }
                                    // bAutoDetect skips the single-method decrypt below, even when no
                                    // method in the loop succeeded. In that case bDecryptionSuccess stays false
                                    // and the error branch handles it.
                                    bAutoDetect = true;
                                }
                                else if (selectedIndex == 1)
                                {
                                    // Combo entry 1 stands for method 0, the same mapping the
                                    // auto-detect loop uses.
                                    cmbMethodIndex = 0;
                                }
                                else
                                {
                                    cmbMethodIndex = selectedIndex;
                                }
                                if (!bAutoDetect)
                                {
                                    bDecryptionSuccess = rbManager.DecryptFile(sFileName, sBackupMDB, sEncrypKey, cmbMethodIndex, chkTextKey, false, strOrgKey);
                                    // This line is logged whatever the result. bDecryptionSuccess is what
                                    // decides success.
                                    rbManager.WriteLog("Decryption successful.", 0);
                                }
                                this.IncrementProgress(50);
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("Step 6 - Decryption : " + bDecryptionSuccess.ToString(), 0);
                                }
                                // After a good decrypt, the encrypted download is removed. Any
                                // backup.mdb left in the temp folder is also deleted, so
                                // decompression has a free target.
                                if (bDecryptionSuccess)
                                {
                                    if (File.Exists(sFileName))
                                        File.Delete(sFileName);
                                    strDecryptedFile = Path.Combine(sSearchFile, "backup.mdb");
                                    if (File.Exists(strDecryptedFile))
                                        File.Delete(strDecryptedFile);
                                    rbManager.WriteLog("Decompressing Catalog...", 0);
                                    if (Manager.bsDRLog)
                                    {
                                        rbManager.WriteLog("Patch : strDecryptedFile : " + sBackupMDB.ToString(), 0);
                                    }
                                    // DecompressFileDR turns dec1backup.mdb into backup.mdb. Its
                                    // last argument is false for this catalog and true for the
                                    // base catalog below.
                                    bFlagServerConnection = this.DecompressFileDR(sBackupMDB, strDecryptedFile, sEncrypKey, chkTextKey, false);
                                    this.IncrementProgress(60);
                                    if (bFlagServerConnection)
                                    {
                                        // A catalog that is not a patch is finished here. A patch
                                        // still needs the base catalog and a merge.
                                        if (bPatch)
                                        {
                                            // The patch output is taken from the strDecompFile
                                            // field rather than from strDecryptedFile, then
                                            // renamed to backup-patch.mdb. File_Rename's result
                                            // replaces strDecryptedFile.
                                            strDecryptedFile = this.File_Rename(this.strDecompFile, Path.Combine(sSearchFile, "backup-patch.mdb"));
                                            if (Manager.bsDRLog)
                                            {
                                                rbManager.WriteLog("Patch : strDecompressedFile : " + strDecryptedFile.ToString(), 0);
                                                rbManager.WriteLog("Patch : strDecompFile : " + this.strDecompFile.ToString(), 0);
                                            }
                                            // sMdbFile can only be null here when the session file
                                            // download failed, since the base-info branch always
                                            // assigns it a path. In that case the sUnZipFile field
                                            // serves as the base catalog path.
                                            if (sMdbFile == null)
                                            {
                                                sMdbFile = this.sUnZipFile;
                                            }
                                            // The status line names the patch file only when the
                                            // rename gave a non-empty path.
                                            if (!string.IsNullOrEmpty(strDecryptedFile))
                                            {
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg107", "Patch Catalog: ") + strDecryptedFile);
                                                }
                                                else
                                                {
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg107", "Patch Catalog: ") + strDecryptedFile);
                                                }
                                            }
                                            // The base catalog is used only if a file exists at
                                            // sMdbFile. Otherwise the patch cannot be merged and
                                            // no result path is set.
                                            if (File.Exists(sMdbFile))
                                            {
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg108", "Retrieving Base Catalog Information..."));
                                                }
                                                else
                                                {
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg108", "Retrieving Base Catalog Information..."));
                                                }
                                                rbManager.WriteLog("Decrypting Base Catalog...", 0);
                                                strBaseDecryptedFile = Path.Combine(sSearchFile, "dec2backup.mdb");
                                                // The base catalog is decrypted with the same key
                                                // and the method found for the patch catalog; there
                                                // is no auto-detect for it. The output is
                                                // dec2backup.mdb in the temp folder.
                                                bBaseDecrypted = rbManager.DecryptFile(sMdbFile, strBaseDecryptedFile, sEncrypKey, cmbMethodIndex, chkTextKey, false, strOrgKey);
                                                if (bBaseDecrypted)
                                                {
                                                    // The encrypted base copy is removed only after it
                                                    // decrypted.
                                                    if (File.Exists(sMdbFile))
                                                        File.Delete(sMdbFile);
                                                    rbManager.WriteLog("Decrypting base file successful.", 0);
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg97", "Decrypting base file successful."));
                                                    strBaseDecompData = Path.Combine(sSearchFile, "backup.mdb");
                                                    rbManager.WriteLog("Decompressing Base Catalog...", 0);
                                                    // The target is cleared first so the decompressor
                                                    // writes to a free path.
                                                    if (File.Exists(strBaseDecompData))
                                                        File.Delete(strBaseDecompData);
                                                    bFlagServerConnection = this.DecompressFileDR(strBaseDecryptedFile, strBaseDecompData, sEncrypKey, chkTextKey, true);
                                                    this.IncrementProgress(70);
                                                    if (bFlagServerConnection)
                                                    {
                                                        // The base output is renamed to backup-base.mdb,
                                                        // which leaves backup.mdb free as the merge target
                                                        // strMergedFile.
                                                        strBaseDecompData = this.File_Rename(strBaseDecompData, Path.Combine(sSearchFile, "backup-base.mdb"));
                                                        string strMergedFile = Path.Combine(sSearchFile, "backup.mdb");
                                                        if (File.Exists(strMergedFile))
                                                            File.Delete(strMergedFile);
                                                        rbManager.WriteLog("Applying DrateRel...", 0);
                                                        if (Manager.sCommArg == "DR")
                                                        {
                                                            this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg109", "Base Catalog: ") + strBaseDecompData);
                                                        }
                                                        else
                                                        {
                                                            this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg109", "Base Catalog: ") + strBaseDecompData);
                                                        }
                                                        if (Manager.bsDRLog)
                                                        {
                                                            rbManager.WriteLog("strBaseDecompressedFile : " + strBaseDecompData.ToString(), 0);
                                                            rbManager.WriteLog("strDecompressedFile : " + strDecryptedFile.ToString(), 0);
                                                        }
                                                        // ApplyDraterel merges the renamed base catalog with
                                                        // the patch catalog into strMergedFile. On success,
                                                        // that path is what the method returns.
                                                        bFlagServerConnection = this.ApplyDraterel(strBaseDecompData, strDecryptedFile, strMergedFile);
                                                        if (bFlagServerConnection)
                                                        {
                                                            if (Manager.sCommArg == "DR")
                                                            {
                                                                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg110", "RECOVERY COMPLETED SUCCESSFULLY"));
                                                            }
                                                            else
                                                            {
                                                                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg111", "COMPLETED SUCCESSFULLY"));
                                                            }
                                                            this.IncrementProgress(90);
                                                            strReturn = strMergedFile;
                                                        }
                                                        else
                                                        {
                                                            // A failed merge returns "Error", and the message
                                                            // asks for the temp files to be cleared before a
                                                            // retry.
                                                            strReturn = "Error";
                                                            this.ShowDisplay(true);
                                                            rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again", 0);
                                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Base decompression failed. "Error" is returned,
                                                        // and both the status line and a message box ask for
                                                        // the temp files to be cleared.
                                                        strReturn = "Error";
                                                        this.ShowDisplay(true);
                                                        rbManager.WriteLog("Error in decompressing base catalog file, delete files in your temp path and try again", 0);
                                                        this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                    }
                                                }
                                                else
                                                {
                                                    // Base decryption failed with the method that worked
                                                    // for the patch catalog, so the message asks for the
                                                    // correct key and method.
                                                    strReturn = "Error";
                                                    this.ShowDisplay(true);
                                                    rbManager.WriteLog("Error in decrypting base catalog file, Please enter the correct Encryption Key and Method", 0);
                                                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                }
                                            }
                                            else
                                            {
                                                // In this path strReturn stays null and is turned into
                                                // "Error" at the end of the method.
                                                rbManager.WriteLog("Base catalog file doesn't exists", 0);
                                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                this.ShowDisplay(true);
                                            }
                                        }
                                        else
                                        {
                                            // For a plain catalog, the result is backup.mdb in the
                                            // temp folder.
                                            this.IncrementProgress(90);
                                            strReturn = strDecryptedFile;
                                        }
                                    }
                                    else
                                    {
                                        // Catalog decompression failed. "Error" is returned, and
                                        // the message asks for the temp files to be cleared.
                                        strReturn = "Error";
                                        rbManager.WriteLog("Error in decompressing catalog file, delete files in your temp path and try again", 0);
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        this.ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    // Reached when the single chosen method failed, or when
                                    // auto-detect found no method that decrypts the catalog.
                                    strReturn = "Error";
                                    rbManager.WriteLog("Error in decrypting catalog file, Please enter the correct Encryption Key and Method", 0);
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    this.ShowDisplay(true);
                                }
                            }
                        }
                        else
                        {
                            strReturn = "Error";
                            this.ShowDisplay(true);
                            rbManager.WriteLog("Unable to get latest folder", 0);
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg65", "Unable to get latest folder."), getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg103", "Unable to get latest folder."));
                        }
                    }
                    else
                    {
                        // The login worked but bOKToRun is false. A login error text in
                        // sLoginError, when present, is shown instead of the default message. The
                        // connection is then closed through Logout.
                        strReturn = "Error";
                        this.ShowDisplay(true);
                        rbManager.WriteLog("The server is not authrorized to run the Restore Agent, Please contact your provider.", 0);
                        if (string.IsNullOrEmpty(this.sLoginError))
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg41", "The server is not authrorized to run the Restore Agent, Please contact your provider."), getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        else
                            MessageBox.Show(this.sLoginError, getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        rbManager.WriteLog("Logging out...", 0);
                        this.Logout();
                    }
                }
                else
                {
                    // bWebRestoreInitialStage only picks the wording: early on it suggests a
                    // different key file, otherwise it suggests checking the server address and
                    // port.
                    if (this.bWebRestoreInitialStage)
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg43", "Connection to Server could not be Established, Please try a different key file."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg45", "Connection to Server could not be Established, Please check the Server Address and Port by clicking on the Advanced button."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    strReturn = "Error";
                    this.ShowDisplay(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception in the steps above ends here with "Error", for example a base info
                // string without a '/' or a null value passed to a helper.
                strReturn = "Error";
                rbManager.WriteLog("Error in DoDisaster_Access() - " + exception.Message.ToString(), 0);
                // The message puts the localized "Error: " text before the exception text. The
                // caption reuses the same key, trimmed and with the colon removed.
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + exception.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.ShowDisplay(true);
            }
            // Progress is driven to 100 on every path, success or failure, before the null check
            // turns a missing result into "Error".
            this.IncrementProgress(100);
            if (strReturn == null)
            {
                strReturn = "Error";
            }
            return strReturn;
        }

        /// <summary>
        /// Connects through the same server loop as DoLogin_DR, with three differences: it sets
        /// ftpClient.Timeout to 300, it connects without the 3-second pause, and it does not first
        /// check whether ftpClient is already connected. It returns true only after a successful
        /// ConnectToServer, which also fills bOKToRun through ref.
        /// </summary>
        public bool DoLogin_DR_Old(bool bPrompt, ref bool bOKToRun, string FTPTimeout, bool bForcePassie)
        {
            string[] strArray;
            string strURL = null;
            string strPort = null;
            string strCurrentServer = null;
            bool bLoggedIn = false;
            try
            {
                // miFailsafeIX is reset to 0 before the loop. Passive mode follows the form field
                // gbForcePassive.
                this.miFailsafeIX = 0;
                if (this.gbForcePassive)
                    this.ftpClient.Passive = true;
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("DoLogin_DR(). gFTPTimeout --> " + this.gFTPTimeout.ToString(), 0);
                }
                // The timeout is fixed at 300 here; gFTPTimeout only appears in the log line
                // above.
                this.ftpClient.Timeout = 300;
                rbManager.WriteLog("Connecting to server...", 0);
                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg117", "Connecting to server..."));
                // CurrentServer(false) gives the first server string to try, either a bare host or
                // host and port joined by a colon.
                string strServerCheck = this.CurrentServer(false);
                Application.DoEvents();
                // iAttempt counts passes of the loop and appears only in the log.
                int iAttempt = 0;
                while (!bLoggedIn)
                {
                    iAttempt++;
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("DoLogin_DR() => while", 0);
                        rbManager.WriteLog("DoLogin_DR() => inti : " + iAttempt.ToString(), 0);
                    }
                    // Worked example: "srv:2121" splits into host "srv" and port "2121". A bare
                    // "srv", or a null or empty string, keeps the whole value as the host and
                    // takes strFTPPort as the port. A colon at index 0 fails the IndexOf check, so
                    // ":21" is used whole as the host.
                    if ((strServerCheck != null) && (strServerCheck != ""))
                    {
                        if (strServerCheck.IndexOf(":") <= 0)
                        {
                            strURL = strServerCheck;
                            strPort = this.strFTPPort;
                        }
                        else
                        {
                            strArray = strServerCheck.Split(':');
                            if (strArray.Length > 0)
                            {
                                strURL = strArray.GetValue(0).ToString();
                                strPort = strArray.GetValue(1).ToString();
                            }
                        }
                    }
                    else
                    {
                        strURL = strServerCheck;
                        strPort = this.strFTPPort;
                    }
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Connecting to server..." + strURL, 0);
                        rbManager.WriteLog("Connecting to Server, Address: " + strURL + " ,Port: " + strPort, 0);
                    }
                    Application.DoEvents();
                    // Convert.ToInt32 throws on a port that is not a number. The outer catch logs
                    // it, and the method returns false.
                    bLoggedIn = this.ConnectToServer(strURL, Convert.ToInt32(strPort), ref bOKToRun);
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Connected to server, Result: " + bLoggedIn.ToString(), 0);
                    }
                    if (!bLoggedIn)
                    {
                        // On failure, CurrentServer(true) is asked for another server string; null
                        // means there is none to move to.
                        strCurrentServer = this.CurrentServer(true);
                        // A reply starting with 530, the FTP code for a refused login, stops the
                        // loop at once without trying another server.
                        if (this.sFTPError.Substring(0, 3) == "530")
                        {
                            if (bPrompt)
                                rbManager.WriteLog("Connection Failed", 0);
                            else
                                rbManager.WriteLog(this.sFTPError, 0);
                            break;
                        }
                        // With another server available, bPrompt true stops after this first
                        // failure, while bPrompt false loops again with the new server string.
                        if (strCurrentServer != null)
                        {
                            string sNextServerMsg = "Failed to establish connection to the server, Error: " + this.sFTPError + "\n";
                            sNextServerMsg = sNextServerMsg + "Would you like to connect to the next configured server? \n\n";
                            sNextServerMsg = sNextServerMsg + "Select Yes to connect to the next configured server, \n";
                            sNextServerMsg = sNextServerMsg + "Select No to try the connection again to the current server\n";
                            sNextServerMsg = sNextServerMsg + "Select Cancel to stop connecting to the server";
                            if (bPrompt)
                            {
                                rbManager.WriteLog("Connection Failed", 0);
                                break;
                            }
                            rbManager.WriteLog(this.sFTPError, 0);
                            strServerCheck = strCurrentServer;
                            continue;
                        }
                        string sRetryMsg = "Failed to establish connection to the server, Error: " + this.sFTPError + "\n";
                        sRetryMsg = sRetryMsg + "Would you like to try the connection again? \n";
                        // With no other server, bPrompt false retries the same server string.
                        // Without prompting, the loop ends only on success, a 530 reply or an
                        // exception.
                        if (!bPrompt)
                        {
                            rbManager.WriteLog(this.sFTPError, 0);
                            continue;
                        }
                        rbManager.WriteLog("Connection Failed", 0);
                    }
                    // Reached after a success or after any prompted failure, so with bPrompt true
                    // the loop makes one connect attempt.
                    break;
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed. The method then reports failure unless the
                // connect had already succeeded before the throw.
                rbManager.WriteLog("DoLogin() - " + exception.Message.ToString(), 0);
            }
            if (bLoggedIn)
            {
                rbManager.WriteLog("Connected to server", 0);
                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg118", "Connected to server"));
                return bLoggedIn;
            }
            rbManager.WriteLog("Failed to connect to server", 0);
            this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg119", "Failed to connect to server"));
            return bLoggedIn;
        }

        /// <summary>
        /// Called by DoDisaster_Access for each login attempt. If ftpClient is already connected,
        /// it returns true at once without calling ConnectToServer, so bOKToRun keeps whatever
        /// value the caller passed in. Otherwise it runs the server loop: take a server string,
        /// wait 3 s, connect, and on failure move to another server or retry, as bPrompt decides.
        /// </summary>
        public bool DoLogin_DR(bool bPrompt, ref bool bOKToRun, string FTPTimeout, bool bForcePassie)
        {
            bool bLoggedIn = false;
            try
            {
                if (this.ftpClient.Connected)
                {
                    bLoggedIn = true;
                }
                else
                {
                    // ftpClient.Timeout is not set here, so the client keeps whatever timeout it
                    // already has.
                    this.miFailsafeIX = 0;
                    if (this.gbForcePassive)
                    {
                        this.ftpClient.Passive = true;
                    }
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("DoLogin_DR(). gFTPTimeout --> " + this.gFTPTimeout.ToString(), 0);
                    }
                    rbManager.WriteLog("Connecting to server...", 0);
                    this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg117", "Connecting to server..."));
                    string strServerCheck = this.CurrentServer(false);
                    string strURL = null;
                    string strPort = null;
                    while (!bLoggedIn)
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("ConnectHSFTP() --> While Begin()", 0);
                        }
                        // Same split as in DoLogin_DR_Old: a colon after index 0 separates host
                        // and port, otherwise the whole string is the host and strFTPPort is the
                        // port.
                        if ((strServerCheck != null) && (strServerCheck != ""))
                        {
                            if (strServerCheck.IndexOf(":") > 0)
                            {
                                string[] strArray = strServerCheck.Split(':');
                                if (strArray.Length > 0)
                                {
                                    strURL = strArray.GetValue(0).ToString();
                                    strPort = strArray.GetValue(1).ToString();
                                }
                            }
                            else
                            {
                                strURL = strServerCheck;
                                strPort = this.strFTPPort;
                            }
                        }
                        else
                        {
                            strURL = strServerCheck;
                            strPort = this.strFTPPort;
                        }
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Connecting to server..." + strURL, 0);
                            rbManager.WriteLog("Connecting to Server, Address: " + strURL + " ,Port: " + strPort, 0);
                        }
                        // Pauses 3 s before every connect, the first one included, as three 1000
                        // ms sleeps that stop once iSeconds reaches 3. No DoEvents runs during
                        // these sleeps, only once afterwards.
                        bool bWaiting = true;
                        int iSeconds = 0;
                        while (bWaiting)
                        {
                            Thread.Sleep(0x3e8);
                            iSeconds++;
                            if (iSeconds >= 3)
                            {
                                bWaiting = false;
                            }
                            if (!bWaiting)
                            {
                                break;
                            }
                        }
                        Application.DoEvents();
                        // DoEvents processes queued window messages just before the blocking
                        // connect. A non-numeric port throws in Convert.ToInt32 and ends in the
                        // catch below.
                        bLoggedIn = this.ConnectToServer(strURL, Convert.ToInt32(strPort), ref bOKToRun);
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Connected to server, Result: " + bLoggedIn.ToString(), 0);
                        }
                        if (!bLoggedIn)
                        {
                            // Failure handling matches DoLogin_DR_Old. A 530 reply stops the loop.
                            // Another server is used only when bPrompt is false. With no other
                            // server, bPrompt false retries the same one.
                            string strCurrentServer = this.CurrentServer(true);
                            if (this.sFTPError.Substring(0, 3) == "530")
                            {
                                if (bPrompt)
                                    rbManager.WriteLog("Connection Failed", 0);
                                else
                                    rbManager.WriteLog(this.sFTPError, 0);
                                break;
                            }
                            if (strCurrentServer != null)
                            {
                                string sNextServerMsg = "Failed to establish connection to the server, Error: " + this.sFTPError + "\n";
                                sNextServerMsg = sNextServerMsg + "Would you like to connect to the next configured server? \n\n";
                                sNextServerMsg = sNextServerMsg + "Select Yes to connect to the next configured server, \n";
                                sNextServerMsg = sNextServerMsg + "Select No to try the connection again to the current server\n";
                                sNextServerMsg = sNextServerMsg + "Select Cancel to stop connecting to the server";
                                if (bPrompt)
                                {
                                    rbManager.WriteLog("Connection Failed", 0);
                                    break;
                                }
                                rbManager.WriteLog(this.sFTPError, 0);
                                strServerCheck = strCurrentServer;
                                continue;
                            }
                            string sRetryMsg = "Failed to establish connection to the server, Error: " + this.sFTPError + "\n";
                            sRetryMsg = sRetryMsg + "Would you like to try the connection again? \n";
                            if (!bPrompt)
                            {
                                rbManager.WriteLog(this.sFTPError, 0);
                                continue;
                            }
                            rbManager.WriteLog("Connection Failed", 0);
                        }
                        // With bPrompt true every failed connect reaches this break, so one call
                        // makes one attempt, and the repeated tries come from the caller's
                        // retries.
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                rbManager.WriteLog("DoLogin() - " + exception.Message.ToString(), 0);
            }
            // The status line shows connected or failed, and bLoggedIn is returned in both cases.
            if (bLoggedIn)
            {
                rbManager.WriteLog("Connected to server", 0);
                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg118", "Connected to server"));
            }
            else
            {
                rbManager.WriteLog("Failed to connect to server", 0);
                this.setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg119", "Failed to connect to server"));
            }
            return bLoggedIn;
        }
    }
}
