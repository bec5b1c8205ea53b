/*
 * Restores a SQL Server database from a catalog kept on an FTP server. It logs in, finds the
 * newest backup folder, downloads the catalog from it, decrypts and decompresses it, and passes
 * the result to objMan for the restore. When the catalog is a patch, it fetches the base catalog
 * named in the session info file, decrypts it with the same method, and restores base and patch
 * together. If that combined restore fails, it falls back to the base alone. Progress, status text
 * and log lines are updated through form members shared with the rest of the partial class. The
 * method returns the restored catalog's path on success and "Error" on any failure.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using System.Security;


namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
        /// <summary>
        /// Execute the restore
        /// </summary>
        /// <param name="sTemPath"></param>
        /// <param name="sRootFolder"></param>
        /// <param name="sEncrypKey"></param>
        /// <param name="chkTextKey"></param>
        /// <param name="cmbMethodIndex"></param>
        /// <param name="FTPTimeout"></param>
        /// <param name="bForcePassie"></param>
        /// <param name="FTPUrl"></param>
        /// <param name="Port"></param>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <param name="AccGroup"></param>
        /// <param name="DBServer"></param>
        /// <param name="DBDatabase"></param>
        /// <param name="DBUser"></param>
        /// <param name="DBPass"></param>
        /// <param name="SQLdataFile"></param>
        /// <param name="strOrgKey"></param>
        /// <returns></returns>
        public string DoDisaster_SQL(string sTemPath, string sRootFolder, string sEncrypKey, bool chkTextKey, int cmbMethodIndex, string FTPTimeout, bool bForcePassie, string FTPUrl, string Port, string Username, string Password, string AccGroup, string DBServer, string DBDatabase, string DBUser, string DBPass, string SQLdataFile, string strOrgKey)
        {
            // Working paths and flags for the whole restore. Several names are reassigned as the
            // catalog moves from downloaded file to decrypted file to decompressed file, so check
            // which stage a variable holds before reusing it.
            string strMDFFolder =null;
            string strDefBaseMDFFile = null;
            string strDefBaseMDFPath = null;
            string strTemp = "";
            string strDecryptedFile = null;
            bool bPatch=false;
            string strDecompData = null;
            int iOtherMethod=0;
            string strBaseDecryptedFile = null;
            string strBaseDecompData = null;
            string strBaseMDF = null;
            bool bRet = false;
            bool bLogin = false;
            string strLatestMDF = null;
            // Filled by DoLogin_DR through its ref argument. After a successful login, false sends
            // control to the "not authorized" branch instead of the restore.
            bool bChkCustomKey = false;
            bool bDecryptionSuccess = false;
            int iEncType = 0;
            bool bAutoDetect = false;
            

            // Stays null on any path that sets no result, such as a failed catalog download. The
            // check at the end turns null into "Error", so callers never receive null.
            string strReturn = null;
            // A second, separate instance of this form. In this method it is used only in the
            // base-decryption failure branch, where its ShowDisplay is called before this form's
            // own.
            frmEncryptionKey closeForm = new frmEncryptionKey();
            // The progress calls below step through 10, 20, 30 and on to 95, and the method always
            // finishes with 100, which matches this maximum.
            ProgressMax = 100;
            // The status form is shown only around the blocking restore calls and hidden again
            // once they return.
            frmStatus frmSt = new frmStatus();

            // Counts folder lookups that came back empty. Because the loop breaks once this is
            // non-zero, the folder search runs at most two passes.
            int iFolderRetry = 0;

            // Downloads build their local paths from this text box, while intermediate files such
            // as dec1backup.mdf are built from strTemp. Both hold the same folder at this point.
            frmMyServer.txtTempLocation.Text = sTemPath;
            strTemp = frmMyServer.txtTempLocation.Text;
            
            try
            {
                strTemp = sTemPath;
                // Index 0 is the entry that the decryption step below treats as auto-detection. A
                // non-zero rbManager.iOverrideEncMethod can replace the value before it is used.
                frmMyServer.cmbMethod.SelectedIndex = 0;
                rbManager.WriteLog("Calling DoDisaster_SQL()...", 0);

                // A fresh FTP client is created for every call. The login below takes only the
                // timeout and passive flag as arguments, so within this method the address, port,
                // credentials and account reach it only through the fields set here.
                ftpClient = new Dart.PowerTCP.Ftp.Ftp();
                strFTPURL = FTPUrl;
                strFTPPort = Port;
                sUsername = Username;
                sPassword = Password;
                sAccount= AccGroup;

                // In DR mode, status messages get the localized "RECOVER: " prefix. Each
                // getcultureText call passes a section, a key and an English default text.
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121","RECOVER") +": " + getcultureText(rbManager.langfile, "DR", "sMsg104", "Contacting Server ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg104", "Contacting Server ..."));
                }

                // Login is tried up to five times, with a 3-second pause between attempts.
                // DoEvents before and after each Sleep lets the window repaint, although the Sleep
                // itself blocks the UI thread. If every attempt fails, that is four pauses, or 12
                // seconds of sleeping on top of the five attempts.
                bLogin = DoLogin_DR(true, ref bChkCustomKey, FTPTimeout, bForcePassie);
                if (bLogin == false)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(3000);
                    System.Windows.Forms.Application.DoEvents();
                    bLogin = DoLogin_DR(true, ref bChkCustomKey, FTPTimeout, bForcePassie);
                    if (bLogin == false)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(3000);
                        System.Windows.Forms.Application.DoEvents();
                        bLogin = DoLogin_DR(true, ref bChkCustomKey, FTPTimeout, bForcePassie);

                        if (bLogin == false)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(3000);
                            System.Windows.Forms.Application.DoEvents();
                            bLogin = DoLogin_DR(true, ref bChkCustomKey, FTPTimeout, bForcePassie);

                            if (bLogin == false)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(3000);
                                System.Windows.Forms.Application.DoEvents();
                                bLogin = DoLogin_DR(true, ref bChkCustomKey, FTPTimeout, bForcePassie);

                            }
                        }
                    }
                }
                // This progress step is reached whether or not the login succeeded.
                IncrementProgress(10);

                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login - " + bLogin.ToString(), 0);
                }

                // There are three outcomes: login failed, logged in but not authorized
                // (bChkCustomKey false), or logged in and authorized, which runs the full restore.
                if (bLogin == true)
                {
                    if (bChkCustomKey == true)
                    {
                        // With no override root set, the folder read through
                        // GetServerLatestFolderfromINI is stored as the override. The loop below
                        // then starts in its GetServerLatestFolderDRNew branch.
                        if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot == "")
                        {
                            strMDFFolder = GetServerLatestFolderfromINI(ref strLatestMDF, strMDFFolder);
                            rbManager.strOverrideRoot = strMDFFolder;
                        }
                        // Trace: suppose the override is "F" and GetServerLatestFolderDRNew
                        // returns empty. iFolderRetry is still 0, so the override is cleared and
                        // the count becomes 1. The second pass calls GetServerLatestFolderDR and
                        // breaks whatever it returns. Both lookups also fill strLatestMDF through
                        // ref.
                        while (true)
                        {
                            if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot == "")
                            {
                                strMDFFolder = GetServerLatestFolderDR(ref strLatestMDF);
                            }
                            else
                            {

                                strMDFFolder = rbManager.strOverrideRoot;
                                strMDFFolder = GetServerLatestFolderDRNew( ref strLatestMDF, strMDFFolder);
                            }
                            if (!string.IsNullOrEmpty(strMDFFolder))
                            {
                                break;
                            }
                            else if (iFolderRetry != 0)
                            {
                                break;
                            }
                            else
                            {
                                // Clearing the override sends the next pass to
                                // GetServerLatestFolderDR. The cleared value stays in rbManager
                                // after this call returns.
                                rbManager.strOverrideRoot = "";
                                iFolderRetry++;
                            }
                        }

                        IncrementProgress(20);
                        // Only a null folder reaches the "Unable to get latest folder" branch. The
                        // loop above already checks for both null and empty.
                        if (strMDFFolder != null)
                        {
                            rbManager.WriteLog("strLatestMDF - " + strLatestMDF, 0);
                            rbManager.WriteLog("Calling DoDisaster_SQL()..." + strTemp, 0);
                            rbManager.WriteLog("strTempPath - " + strTemp, 0);
                            rbManager.WriteLog("strLatestFolder - " + strMDFFolder, 0);
                            rbManager.WriteLog("Step 1 - " + bCancelled.ToString(), 0);

                            rbManager.WriteLog("Downloading Latest Catalog", 0);
                            // DlFile takes the local target path, the remote file name and the
                            // server folder. If it returns false, no branch below sets strReturn,
                            // so the method ends with "Error" and only log lines record why.
                            bRet = DlFile(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, strLatestMDF), strLatestMDF, strMDFFolder);
                            rbManager.WriteLog("Downloading Latest Catalog - rtn - " + bRet.ToString(), 0);

                            if (Manager.sCommArg == "DR")
                            {
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg105", "Decompress/Decrypt Catalog"));
                            }
                            else
                            {
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg105", "Decompress/Decrypt Catalog"));
                            }

                            if (bRet == true)
                            {
                                IncrementProgress(30);
                                // From here on, strLatestMDF holds the full local path that
                                // isPatch and DecryptFile read, not the remote name.
                                strLatestMDF = System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, strLatestMDF);

                                rbManager.WriteLog("Step 3 - Latest MDF : " + strLatestMDF, 0);

                                // A patch catalog needs a base catalog. Its location comes from
                                // the session info file in the same server folder.
                                if (isPatch(strLatestMDF) == true)
                                {
                                    bPatch = true;
                                    if (Manager.sCommArg == "DR")
                                    {
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg106", "Retrieving Patch Catalog Information..."));
                                    }
                                    else
                                    {
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg106", "Retrieving Patch Catalog Information..."));
                                    }

                                    rbManager.WriteLog("Downloading Session File...", 0);
                                    bRet = DlFile(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"), "%session$info.ini", strMDFFolder);
                                    rbManager.WriteLog("Downloading Session Info - rtn - " + bRet.ToString(), 0);

                                    if (bRet == true)
                                    {
                                        rbManager.WriteLog("Calling ReadBaseInfo()...", 0);

                                        // ReadBaseInfo returns a "part0/part1" string. The file is
                                        // removed from the temp folder once it has been read.
                                        strBaseMDF = ReadBaseInfo(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));

                                        rbManager.WriteLog("strBaseMDF : " + strBaseMDF.ToString(), 0);

                                        if (System.IO.File.Exists(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
                                            System.IO.File.Delete(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));

                                        // Example: "A/B" gives strDefBaseMDFFile "A" and
                                        // strDefBaseMDFPath "B". The download then saves remote
                                        // file B from folder A to the temp folder as B.
                                        string[] sDecompData = strBaseMDF.Split('/');
                                        if (sDecompData.Length > 0)
                                        {
                                            strDefBaseMDFFile = sDecompData[0];
                                            strDefBaseMDFPath = sDecompData[1];
                                        }
                                        rbManager.WriteLog("Downloading Patch Catalog...", 0);
                                        bRet = DlFile(System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, strDefBaseMDFPath), strDefBaseMDFPath, strDefBaseMDFFile);
                                        // bPatch was already set when the catalog was found to be
                                        // a patch. strBaseMDF below points at the temp path even
                                        // if this download failed, and the File.Exists check
                                        // further down decides whether a base is present.
                                        if (bRet == true)
                                            bPatch = true;

                                        strBaseMDF = System.IO.Path.Combine(frmMyServer.txtTempLocation.Text, strDefBaseMDFPath);
                                    }
                                }

                                // Decrypted output of the latest catalog, written to the temp
                                // folder under a fixed name.
                                strDecryptedFile = System.IO.Path.Combine(strTemp, "dec1backup.mdf");
                                IncrementProgress(40);
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("Step 4 - Decrypted File" + strDecryptedFile, 0);
                                }
                                iEncType = frmMyServer.cmbMethod.SelectedIndex;

                                try
                                {
                                    // A non-zero override method from rbManager replaces the combo
                                    // box choice. Any exception while reading it is swallowed,
                                    // which leaves the combo box choice in place.
                                    if (rbManager.iOverrideEncMethod != 0)
                                        iEncType = rbManager.iOverrideEncMethod;
                                }
                                catch
                                {

                                }

                                rbManager.WriteLog("Decrypting Catalog...", 0);
                                rbManager.WriteLog("Step 5 - " + iEncType.ToString(), 0);

                                // Auto-detection maps combo index 1 to method 0 and every later
                                // index to itself. Example: with 4 entries, methods 0, 2 and 3 are
                                // tried in that order. The first success wins, and its combo index
                                // and method are recorded for decrypting the base catalog later.
                                if (iEncType == 0)
                                {
                                    for (int i = 1; i < frmMyServer.cmbMethod.Items.Count; i++)
                                    {
                                        if (i == 1)
                                        {
                                            iOtherMethod = 0;
                                        }
                                        else
                                        {
                                            iOtherMethod = i;
                                        }

                                        bDecryptionSuccess = rbManager.DecryptFile(strLatestMDF, strDecryptedFile, sEncrypKey, iOtherMethod, chkTextKey, true, strOrgKey);
                                        if (bDecryptionSuccess)
                                        {
                                            rbManager.WriteLog("Decryption successful", 0);
                                            frmMyServer.cmbMethod.SelectedIndex = i;
                                            cmbMethodIndex = iOtherMethod;
                                            break;
                                        }
                                    }
                                    // This is set even when every method failed. In that case the
                                    // single explicit attempt below is skipped, and
                                    // bDecryptionSuccess stays false, which leads to the
                                    // decryption error branch.
                                    bAutoDetect = true;
                                }
                                else if (iEncType == 1)
                                    cmbMethodIndex = 0;
                                else
                                    cmbMethodIndex = iEncType;

                                // For an explicitly chosen method, combo index 1 maps to method 0
                                // and any other index is used as is. This call passes false where
                                // the probing loop passes true.
                                if (bAutoDetect == false)
                                {
                                    bDecryptionSuccess = rbManager.DecryptFile(strLatestMDF, strDecryptedFile, sEncrypKey, cmbMethodIndex, chkTextKey, false, strOrgKey);

                                    rbManager.WriteLog("Decryption successful.", 0);
                                }
                                IncrementProgress(50);
                                rbManager.WriteLog("Step 6 - " + bDecryptionSuccess.ToString(), 0);
                                // Once decryption succeeds, the encrypted download is no longer
                                // needed and is deleted. Any earlier rbbackup.baksql is cleared
                                // before decompressing into it.
                                if (bDecryptionSuccess == true)
                                {

                                    if (System.IO.File.Exists(strLatestMDF))
                                        System.IO.File.Delete(strLatestMDF);

                                    strDecompData = System.IO.Path.Combine(strTemp, "rbbackup.baksql");

                                    if (System.IO.File.Exists(strDecompData))
                                        System.IO.File.Delete(strDecompData);

                                    rbManager.WriteLog("Decompressing Catalog...", 0);
                                    if (Manager.bsDRLog)
                                    {
                                        rbManager.WriteLog("Patch : strDecryptedFile : " + strDecryptedFile.ToString(), 0);
                                    }

                                    // The catalog is decompressed with false as the last argument.
                                    // The base catalog below uses true.
                                    bRet = DecompressFileDR(strDecryptedFile, strDecompData, sEncrypKey, chkTextKey, false);

                                    IncrementProgress(60);

                                    if (bRet == true)
                                    {
                                        if (bPatch == true)
                                        {
                                            // The patch output is renamed to rbbackup-patch.rbsql,
                                            // starting from the path DecompressFileDR left in
                                            // strDecompFile, and the renamed path becomes the
                                            // patch argument of the restore.
                                            strDecompData = File_Rename(strDecompFile, System.IO.Path.Combine(strTemp, "rbbackup-patch.rbsql"));

                                            if (Manager.bsDRLog)
                                            {
                                                rbManager.WriteLog("Patch DecompressedFile : " + strDecompData, 0);
                                                rbManager.WriteLog("Patch --> strDecompFile : " + strDecompFile, 0);
                                            }

                                            // strBaseMDF is still null when the catalog is a patch
                                            // but the session info download failed. In that case
                                            // the path in sUnZipFile is used as the base instead.
                                            if (strBaseMDF == null)
                                                strBaseMDF = sUnZipFile;



                                            // The patch name is shown only when the rename
                                            // returned a non-empty path.
                                            if (string.IsNullOrEmpty(strDecompData) == false)
                                            {
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg107", "Patch Catalog: ") + strDecompData);
                                                }
                                                else
                                                {
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg107", "Patch Catalog: ") + strDecompData);
                                                }
                                            }

                                            // A missing base file, for example after a failed base
                                            // download, goes to the "Base Catalog File not found"
                                            // branch.
                                            if (System.IO.File.Exists(strBaseMDF) == true)
                                            {
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg108", "Retrieving Base Catalog Information..."));
                                                }
                                                else
                                                {
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg108", "Retrieving Base Catalog Information..."));
                                                }

                                                rbManager.WriteLog("Decrypting Base Catalog...", 0);

                                                // The base is decrypted to its own file,
                                                // dec2backup.mdf, so the first decrypted catalog is
                                                // not overwritten. The method index is the one
                                                // chosen or detected for the latest catalog.
                                                strBaseDecryptedFile = System.IO.Path.Combine(strTemp, "dec2backup.mdf");

                                                if (rbManager.DecryptFile(strBaseMDF, strBaseDecryptedFile, sEncrypKey, cmbMethodIndex, chkTextKey, false, strOrgKey) == true)
                                                {
                                                    // The encrypted base is deleted once decrypted. Its
                                                    // decompressed output reuses the name
                                                    // rbbackup.baksql, so any file there is cleared
                                                    // first.
                                                    if (System.IO.File.Exists(strBaseMDF)) System.IO.File.Delete(strBaseMDF);

                                                    rbManager.WriteLog("Decrypting base file successful.", 0);
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg97", "Decrypting base file successful."));
                                                    strBaseDecompData = System.IO.Path.Combine(strTemp, "rbbackup.baksql");
                                                    rbManager.WriteLog("Decompressing Base Catalog...", 0);

                                                    if (System.IO.File.Exists(strBaseDecompData))
                                                        System.IO.File.Delete(strBaseDecompData);

                                                    // The base catalog is decompressed with true as the
                                                    // last argument, unlike the patch.
                                                    bRet = DecompressFileDR(strBaseDecryptedFile, strBaseDecompData, sEncrypKey, chkTextKey, true);

                                                    IncrementProgress(70);

                                                    if (bRet == true)
                                                    {
                                                        // The base output is renamed to rbbackup-base.rbsql.
                                                        // This path is both the base argument of the restore
                                                        // and the success return value.
                                                        strBaseDecompData = File_Rename(strBaseDecompData, System.IO.Path.Combine(strTemp, "rbbackup-base.rbsql"));

                                                        if (Manager.bsDRLog)
                                                        {
                                                            rbManager.WriteLog("strBaseDecompressedFile" + strBaseDecompData, 0);
                                                        }

                                                        if (Manager.sCommArg == "DR")
                                                        {
                                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg109", "Base Catalog: ") + strBaseDecompData);
                                                        }
                                                        else
                                                        {
                                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg109", "Base Catalog: ") + strBaseDecompData);
                                                        }

                                                        // strTemp now holds a file path, not the temp
                                                        // folder. It is used only to delete a leftover
                                                        // rbbackup.baksql.
                                                        strTemp = System.IO.Path.Combine(strTemp, "rbbackup.baksql");

                                                        if (System.IO.File.Exists(strTemp)) System.IO.File.Delete(strTemp);

                                                        if (bRet == true)
                                                        {
                                                            string strDBServer = DBServer;
                                                            string strDBDatabase = DBDatabase;
                                                            string strDBUser = DBUser;
                                                            string strDBPass = DBPass;
                                                            bool strRes = false;

                                                            // The status form is shown and messages are pumped
                                                            // so it paints before RestoreDatabase blocks the UI
                                                            // thread.
                                                            frmSt.Show();
                                                            this.Refresh();
                                                            Application.DoEvents();
                                                            // The first attempt restores base and patch
                                                            // together. If it fails, RestoreDatabaseBase retries
                                                            // with the same arguments. When that fallback
                                                            // succeeds, a warning says the patch was not
                                                            // applied: sMsg62 is the body and sMsg63 is the
                                                            // caption.
                                                            strRes = objMan.RestoreDatabase(strBaseDecompData, strDecompData, strDBServer, strDBDatabase, strDBUser, strDBPass, SQLdataFile);

                                                            if (strRes == false)
                                                            {
                                                                strRes = objMan.RestoreDatabaseBase(strBaseDecompData, strDecompData, strDBServer, strDBDatabase, strDBUser, strDBPass, SQLdataFile);

                                                                if (strRes == true)
                                                                {
                                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg62", "Unable to apply Patch Catalog."), getcultureText(rbManager.langfile, "DR", "sMsg63", "The Database restored successfully with Base catalog!"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                                                }

                                                            }
                                                            frmSt.Hide();
                                                            // On success, the status text depends on DR mode,
                                                            // the return value is the base catalog path, and
                                                            // WriteRegistry is called only in DR mode.
                                                            if (strRes == true)
                                                            {
                                                                if (Manager.sCommArg == "DR")
                                                                {
                                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg110", "RECOVERY COMPLETED SUCCESSFULLY"));
                                                                }
                                                                else
                                                                {
                                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg111", "COMPLETED SUCCESSFULLY"));
                                                                }

                                                                IncrementProgress(95);
                                                                strReturn = strBaseDecompData;

                                                                if (Manager.sCommArg == "DR")
                                                                {
                                                                    WriteRegistry();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Both restore attempts failed. The user is told to
                                                                // clear the temp folder and retry, and the display
                                                                // is shown again.
                                                                strReturn = "Error";
                                                                rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again...", 0);
                                                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg100", "Error in integrating catalog file, delete files in your temp path and try again."));
                                                                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                this.ShowDisplay(true);

                                                            }
                                                        }
                                                        else
                                                        {
                                                            strReturn = "Error";
                                                            rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again....", 0);
                                                            System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            this.ShowDisplay(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strReturn = "Error";
                                                        rbManager.WriteLog("Error in decompressing base catalog file, delete files in your temp path and try again", 0);
                                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                                        System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        this.ShowDisplay(true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The base catalog could not be decrypted with the
                                                    // method used for the latest catalog. The user is
                                                    // asked to re-enter the key and method.
                                                    closeForm.ShowDisplay(true);
                                                    strReturn = "Error";
                                                    rbManager.WriteLog("Error in decrypting base catalog file, Please enter the correct Encryption Key and Method", 0);
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                                    System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    this.ShowDisplay(true);
                                                }
                                            }
                                            else
                                            {
                                                // No base file is at the expected path, so nothing
                                                // is restored.
                                                strReturn = "Error";
                                                rbManager.WriteLog("Base catalog file doesn't exists", 0);
                                                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                this.ShowDisplay(true);
                                            }
                                        }
                                        else
                                        {
                                            // This branch handles a catalog that is not a patch.
                                            // It is restored alone, with an empty string in place
                                            // of the patch path. DecompressFileDR leaves it under
                                            // its name in the zip and keeps that path in strDecompFile.
                                            strDecompData = strDecompFile;
                                            // A catalog that is not a patch restores alone.
                                            // Progress jumps straight to 70 because the
                                            // base-catalog steps are skipped.
                                            string DBserver = DBServer;
                                            string DBdatabase = DBDatabase;
                                            string DBuser = DBUser;
                                            string DBpass = DBPass;

                                            IncrementProgress(70);
                                            bool strRes = false;


                                            frmSt.Show();
                                            this.Refresh();
                                            Application.DoEvents();
                                            // An empty string stands in for the patch path. The
                                            // fallback below passes the same arguments to
                                            // RestoreDatabaseBase.
                                            strRes = objMan.RestoreDatabase(strDecompData, "", DBserver, DBdatabase, DBuser, DBpass, SQLdataFile);

                                            if (strRes == false)
                                            {
                                                // will try base catalog alone and log a pop up message about the present catalog
                                                strRes = objMan.RestoreDatabaseBase(strDecompData, "", DBserver, DBdatabase, DBuser, DBpass, SQLdataFile);

                                                if (strRes == true)

                                                {
                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg62", "Unable to apply Patch Catalog."), getcultureText(rbManager.langfile, "DR", "sMsg63", "The Database restored successfully with Base catalog!"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                                }

                                            }
                                            frmSt.Hide();
                                            if (strRes == true)
                                            {
                                                // Returns the decompressed catalog path.
                                                // WriteRegistry runs only in DR mode.
                                                strReturn = strDecompData;
                                                IncrementProgress(95);
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    WriteRegistry();
                                                }
                                            }
                                            else
                                            {
                                                // Failure is reported in lblReason rather than a
                                                // message box. The text points the user to
                                                // rbbackup.bak in the temp folder shown in the text
                                                // box for a manual restore.
                                                lblReason.Visible = true;
                                                strReturn = "Error";
                                                {
                                                    rbManager.WriteLog("Unable to restore database.", 0);

                                                    lblReason.Text = getcultureText(rbManager.langfile, "DR", "sMsg122", "Unable to restore database.") + Environment.NewLine + getcultureText(rbManager.langfile, "DR", "sMsg122", "Please try a manual restore using the database file") + " 'rbbackup.bak' " + getcultureText(rbManager.langfile, "DR", "sMsg124", "from the temp location") + " (" + frmMyServer.txtTempLocation.Text + ")";
                                                }
                                                this.ShowDisplay(true);

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Decompression of the latest catalog failed after it had
                                        // been decrypted.
                                        strReturn = "Error";
                                        rbManager.WriteLog("Error in decompressing catalog file, delete files in your temp path and try again", 0);

                                        System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        this.ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    // Reached when the explicit method fails, or when
                                    // auto-detection tried every method without success.
                                    strReturn = "Error";
                                    rbManager.WriteLog("Error in decrypting catalog file, Please enter the correct Encryption Key and Method", 0);
                                    System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    this.ShowDisplay(true);
                                }
                            }

                        }
                        else
                        {
                            // No usable folder was found after both lookup passes. Unlike the
                            // other error branches, this one does not call ShowDisplay.
                            strReturn = "Error";
                            rbManager.WriteLog("Unable to get latest folder", 0);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg103", "Unable to get latest folder."));
                            System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg65", "Unable to get latest folder."), getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":",""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg103", "Unable to get latest folder."));
                        }
                    }
                    else
                    {
                        // The session is logged in but not authorized. A server-supplied
                        // sLoginError replaces the default text when present, and Logout closes
                        // the session that the login opened.
                        strReturn = "Error";

                        if (string.IsNullOrEmpty(sLoginError))
                            System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg41", "The server is not authrorized to run the Restore Agent, Please contact your provider."), getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            System.Windows.Forms.MessageBox.Show(sLoginError, getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Error);


                        rbManager.WriteLog("The server is not authrorized to run the Restore Agent, Please contact your provider.", 0);
                        rbManager.WriteLog("Logging out...", 0);
                        Logout();
                    }
                }
                else
                {
                    // All five login attempts failed. The advice depends on
                    // bWebRestoreInitialStage: try a different key file, or check the server
                    // address and port.
                    strReturn = "Error";

                    if (bWebRestoreInitialStage == true)
                    {
                        System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg43", "Connection to Server could not be Established, Please try a different key file."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg45", "Connection to Server could not be Established, Please check the Server Address and Port by clicking on the Advanced button."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.ShowDisplay(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the steps above ends here. Its message is logged and
                // shown, and the method returns "Error".
                strReturn = "Error";
                rbManager.WriteLog("Error in DoDisaster_SQL() - " + ex.Message.ToString(), 0);

                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":",""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.ShowDisplay(true);
            }
            // Progress is set to 100 on every path, including errors and exceptions, before
            // returning.
            IncrementProgress(100);
            // Guarantees a non-null return value. Any path that set no result, such as a failed
            // catalog download, reports "Error".
            if (strReturn == null)
            {
                strReturn = "Error";
            }
            return strReturn;
        }
 }
}
