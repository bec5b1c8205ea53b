/*
 * Restores a disaster-recovery backup catalog in two variants: the SQL variant ends by restoring a
 * database through objMan, and the Access variant ends with the path of an .mdb file. Both first
 * find the latest backup folder and catalog file. The folder comes from
 * GetServerLatestFolderfromINI, whose result is kept in rbManager.strOverrideRoot, or else from
 * sRootFolder. Both then decrypt and decompress that catalog in the temp folder. When isPatch
 * reports a patch, they also decrypt and decompress the base catalog and combine the two. Each
 * failure is logged, shown to the user and turned into the string "Error", and progress is
 * reported through IncrementProgress on the way.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.Odbc;

namespace garleRix
{
    public partial class frmEncryptionKey : Form
    {
        #region Disaster mode SQL Backup catalog
        /// <summary>
        /// Returns "Error" after any failure, including a caught exception, and otherwise a path
        /// string. The data itself goes into the database named by DBServer and DBDatabase, and
        /// sDataFil is passed through to both restore calls. cmbMethodIndex picks the decryption
        /// method: 0 tries each method in turn, 1 means method 0, and any other value is used as
        /// is. Message boxes and a status window are shown from inside the method.
        /// </summary>
        public string DoServerDisaster_SQL(string sTemPath, string sRootFolder, string sEncrypKey, bool chkTextKey, int cmbMethodIndex, string FTPTimeout, bool bForcePassie, string DBServer, string DBDatabase, string DBUser, string DBPass, string sDataFil,string strOrgKey)
        {
            // strCompFile first holds the backup folder found below and later becomes the result.
            // Every failure branch overwrites it with "Error", so it is the single value the
            // method hands back.
            string strCompFile = null;
            string strBaseCompFile = null;
            string strLatestMDFFileName = null;
            string strTempPath = "";
            string strDecryptedFile = null;
            bool bPatch = false;
            string strDecompressedFile = null;
            int index = 0;
            string strBaseDecryptedFile = null;
            string strBaseDecompressedFile = null;
            bool bRet = false;
            bool bRes = false;
            int intMethodIndex = 0;
            // The progress calls below pass rising values from 10 up to 100 against this maximum.
            ProgressMax = 100;
            // Created before the try so that both the patch branch and the full-catalog branch can
            // show it around their restore calls.
            frmStatus frmMyStatus = new frmStatus();
            try
            {
                strTempPath = sTemPath;
                // Puts the shared server form's method combo back on entry 0. If the trial loop
                // below finds a working method, it moves the combo to that method's entry.
                frmMyServer.cmbMethod.SelectedIndex = 0;
                bool bUseTrying = false;               
                // An empty override root means no folder has been chosen yet. The lookup's result
                // is stored back into rbManager, so later calls that see a non-empty root skip
                // this lookup. strCompFile is still null at this point, and that null is what the
                // lookup receives as its last argument.
                if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot == "")
                {
                    strCompFile = GetServerLatestFolderfromINI(ref strLatestMDFFileName, strCompFile);
                    rbManager.strOverrideRoot = strCompFile;
                }
                // Checked a second time because the lookup above can leave the root empty. In that
                // case GetLatestFolderSQL works from sRootFolder alone; otherwise the override
                // root is passed to GetLatestFolderSQLNew. Both take strLatestMDFFileName by ref,
                // and its value afterwards is the catalog file decrypted below.
                if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot == "")
                {
                    strCompFile = GetLatestFolderSQL(sRootFolder, ref strLatestMDFFileName);
                }
                else
                {
                    
                    strCompFile = rbManager.strOverrideRoot;
                    strCompFile = GetLatestFolderSQLNew(sRootFolder, ref strLatestMDFFileName,strCompFile);
                }


                IncrementProgress(10);

                
                // A null folder means nothing was found. Control then goes to the final else
                // branch, which also sets bLocalFailureStep2.
                if (strCompFile != null)
                {
                    rbManager.WriteLog("Calling DoServerDisaster_SQL()..." + strTempPath, 0);
                    rbManager.WriteLog("Retreving catalog file from " + Path.Combine(sRootFolder, strLatestMDFFileName), 0);
                    rbManager.WriteLog("strTempPath - " + strTempPath, 0);
                    rbManager.WriteLog("strLatestFolder - " + strCompFile, 0);
                    rbManager.WriteLog("Step 1 - " + bCancelled.ToString(), 0);
                    // For a patch, the base catalog's name is read from %session$info.ini inside
                    // the found folder. If ReadBaseInfo yields null, sUnZipFile takes its place
                    // further down.
                    if (isPatch(strLatestMDFFileName))
                    {
                        rbManager.WriteLog("Step 3 - Latest MDF : " + strLatestMDFFileName, 0);
                        bPatch = true;
                        strBaseCompFile = ReadBaseInfo(Path.Combine(strCompFile, "%session$info.ini"));
                        rbManager.WriteLog("Base MDF" + strBaseCompFile, 0);
                    }
                    // The temp folder is created on demand. Every intermediate file goes there
                    // under a fixed name, so files left by an earlier run share those names.
                    if (!(Directory.Exists(strTempPath))) Directory.CreateDirectory(strTempPath);
                    IncrementProgress(20);
                    strDecryptedFile = Path.Combine(strTempPath, "dec1backup.mdf");
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Step 4 - Decrypted File : " + strDecryptedFile, 0);
                    }
                    // From here on, index1 holds a DecryptFile method number, not a combo
                    // position. It is reused when the base catalog is decrypted, so both files use
                    // the same method.
                    int index1 = frmMyServer.cmbMethod.SelectedIndex;
                    rbManager.WriteLog("Decrypting Patch Catalog...", 0);
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg93", "Decrypting Patch Catalog..."));
                    index = cmbMethodIndex;
                    rbManager.WriteLog("Step 5 - " + index.ToString(), 0);
                    // Entry 0 means try every method. Entry 1 and method 0 are the same, so entry
                    // i maps to method 0 when i is 1 and to i otherwise. With four combo entries
                    // the loop tries methods 0, 2 and 3 in that order and stops at the first
                    // success.
                    if (index == 0)
                    {
                        for (int i = 1; i < frmMyServer.cmbMethod.Items.Count; i++)
                        {
                            if (i == 1) intMethodIndex = 0; else intMethodIndex = i;

                            // Trial attempts pass true as the sixth argument; the single-method
                            // call further down passes false.
                            bRes = rbManager.DecryptFile(strLatestMDFFileName, strDecryptedFile, sEncrypKey, intMethodIndex, chkTextKey, true,strOrgKey);
                            if (bRes)
                            {
                                rbManager.WriteLog("Patch Decryption successful", 0);
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg94", "Patch Decryption successful..."));
                                // The combo now shows the entry whose method worked, while index1
                                // keeps the matching method number for the base catalog.
                                frmMyServer.cmbMethod.SelectedIndex = i;
                                index1 = intMethodIndex;
                                break;
                            }
                        }
                        // Set even when every attempt failed. No single-method attempt follows, so
                        // bRes keeps the last attempt's false. If the combo has one entry or none,
                        // the loop body never runs and bRes stays false, which ends in the
                        // decryption error below.
                        bUseTrying = true;
                    }
                    else if (index == 1)
                    {
                        // Entry 1 maps to method 0, matching the loop's mapping. Entries 2 and up
                        // pass through unchanged; for example, entry 3 gives method 3.
                        index1 = 0;
                    }
                    else
                    {
                        index1 = index;
                    }
                    if (!bUseTrying)
                    {
                        bRes = rbManager.DecryptFile(strLatestMDFFileName, strDecryptedFile, sEncrypKey, index1, chkTextKey, false, strOrgKey);
                        if (bRes)
                        {
                            rbManager.WriteLog("Patch Decryption successful.", 0);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg94", "Patch Decryption successful..."));
                        }
                    }

                    rbManager.WriteLog("Step 6 - " + bRes.ToString(), 0);

                    // Decryption gates everything below. A false bRes goes straight to the
                    // key-and-method error at the end of this block.
                    if (bRes == true)
                    {
                        
                        strDecompressedFile = Path.Combine(strTempPath, "rbbackup.baksql");
                        IncrementProgress(30);
                        rbManager.WriteLog("Decompressing Patch Catalog...", 0);
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg95", "Decompressing Patch Catalog..."));
                        // The last argument is false for the latest catalog and true for the base
                        // catalog below.
                        bRet = DecompressFileDR(strDecryptedFile, strDecompressedFile, sEncrypKey, chkTextKey, false);

                        rbManager.WriteLog("Step 7 - " + bRet.ToString(), 0);

                        if (bRet)
                        {
                            IncrementProgress(40);
                            rbManager.WriteLog("Patch Decompression successful.", 0);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg96", "Patch Decompression successful."));
                            if (bPatch)
                            {
                                // Renames the file DecompressFileDR actually wrote, whose path it
                                // keeps in strDecompFile, rather than the requested target. The
                                // patch therefore has its own name before the base is decompressed
                                // into the same temp folder. strDecompressedFile takes the path
                                // that File_Rename returns.
                                strDecompressedFile = File_Rename(strDecompFile, Path.Combine(strTempPath, "rbbackup-patch.rbsql"));

                                if (Manager.bsDRLog)
                                { rbManager.WriteLog("strPatchDecompressedFile : " + strDecompressedFile, 0); }

                                IncrementProgress(50);

                                // Path.Combine returns its second part unchanged when that part is
                                // rooted. An absolute base path is therefore kept as it is, while
                                // a bare file name is looked up in sRootFolder.
                                if (strBaseCompFile == null) strBaseCompFile = sUnZipFile;
                                strBaseCompFile = Path.Combine(sRootFolder, strBaseCompFile);
                                if (File.Exists(strBaseCompFile))
                                {
                                    rbManager.WriteLog("Decrypting Base Catalog...", 0);
                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg81", "Decrypting Base Catalog..."));

                                    strBaseDecryptedFile = Path.Combine(strTempPath, "dec2backup.mdf");
                                    // The base catalog is decrypted only with the method that
                                    // worked for the latest catalog (index1), with no retry over
                                    // other methods. A mismatch here produces the base decryption
                                    // error.
                                    if (rbManager.DecryptFile(strBaseCompFile, strBaseDecryptedFile, sEncrypKey, index1, chkTextKey, false, strOrgKey))
                                    {
                                        rbManager.WriteLog("Decrypting base file successful.", 0);
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg97", "Decrypting base file successful."));
                                        strBaseDecompressedFile = Path.Combine(strTempPath, "rbbackup.baksql");
                                        rbManager.WriteLog("Decompressing Base Catalog...", 0);
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg82", "Decompressing Base Catalog..."));
                                        // true marks this call as the base catalog. Its requested
                                        // target is the same rbbackup.baksql name the patch was
                                        // first asked for.
                                        bRet = DecompressFileDR(strBaseDecryptedFile, strBaseDecompressedFile, sEncrypKey, chkTextKey, true);
                                        if (bRet)
                                        {
                                            IncrementProgress(60);
                                            rbManager.WriteLog("Decompressing base file successful.", 0);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg98", "Decompressing base file successful."));
                                            // The base gets its own .rbsql name, so the restore
                                            // receives two distinctly named files.
                                            strBaseDecompressedFile = File_Rename(strBaseDecompressedFile, Path.Combine(strTempPath, "rbbackup-base.rbsql"));

                                            if (Manager.bsDRLog)
                                            { rbManager.WriteLog("strBaseDecompressedFile : " + strBaseDecompressedFile, 0); }

                                            string sFFile = Path.Combine(strTempPath, "rbbackup.baksql");
                                            // Removes any leftover rbbackup.baksql, so only the
                                            // two renamed files remain for the restore.
                                            if (File.Exists(sFFile)) File.Delete(sFFile);
                                            rbManager.WriteLog("Applying base and patch file...", 0);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg99", "Applying base and patch file."));
                                            string sServer = DBServer;
                                            string sDatabase = DBDatabase;
                                            string sUser = DBUser;
                                            string sPass = DBPass;

                                            // Show, Refresh and DoEvents let the status window
                                            // paint before the restore call blocks the message
                                            // loop.
                                            frmMyStatus.Show();
                                            this.Refresh();
                                            Application.DoEvents();
                                            // Both files go to RestoreDatabase. If it returns
                                            // false, RestoreDatabaseBase is tried with the same
                                            // arguments. If that fallback succeeds, a warning says
                                            // the patch could not be applied while the result
                                            // still counts as success.
                                            bRet = objMan.RestoreDatabase(strBaseDecompressedFile, strDecompressedFile, sServer, sDatabase, sUser, sPass, sDataFil);
                                            if (bRet == false)
                                            {
                                                bRet = objMan.RestoreDatabaseBase(strBaseDecompressedFile, strDecompressedFile, sServer, sDatabase, sUser, sPass, sDataFil);
                                                if (bRet == true)
                                                {
                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg62", "Unable to apply Patch Catalog."), getcultureText(rbManager.langfile, "DR", "sMsg63", "The Database restored successfully with Base catalog!"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                }
                                            }
                                            frmMyStatus.Hide();
                                            if (bRet == true)
                                            {
                                                IncrementProgress(95);
                                                // A successful run returns this fixed temp path. Any
                                                // result other than "Error" signals success.
                                                strCompFile = Path.Combine(strTempPath, "rbbackup.baksql");
                                                // The registry is written only in this mode, and
                                                // only after a successful restore.
                                                if (Manager.sCommArg == "DR")
                                                {
                                                    WriteRegistry();
                                                }
                                            }
                                            else
                                            {
                                                // Reached when both restore calls return false.
                                                strCompFile = "Error";
                                                rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again.", 0);
                                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg100", "Error in integrating catalog file, delete files in your temp path and try again."));
                                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                ShowDisplay(true);
                                            }
                                        }
                                        else
                                        {
                                            strCompFile = "Error";
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                            rbManager.WriteLog("Error in decompressing base catalog file, delete files in your temp path and try again", 0);
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            ShowDisplay(true);
                                        }
                                    }
                                    else
                                    {
                                        strCompFile = "Error";
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                        rbManager.WriteLog("Error in decrypting base catalog file, Please enter the correct Encryption Key and Method", 0);
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    strCompFile = "Error";
                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"));
                                    rbManager.WriteLog("Base Catalog File not found", 0);

                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ShowDisplay(true);
                                }
                            }
                            else
                            {
                                // A full catalog needs no merge. It is restored alone, with an
                                // empty string in place of the patch file. DecompressFileDR leaves
                                // it under its name in the zip and keeps that path in strDecompFile.
                                strCompFile = strDecompFile;
                                // The full-catalog path skips the base steps, so progress jumps
                                // straight to 70.
                                IncrementProgress(70);

                                string sServer = DBServer;
                                string sDatabase = DBDatabase;
                                string sUser = DBUser;
                                string sPass = DBPass;

                                frmMyStatus.Show();
                                this.Refresh();
                                Application.DoEvents();

                                // Uses the same fallback as the patch branch: RestoreDatabaseBase
                                // is tried on failure, and its success shows the same patch
                                // warning text.
                                bRet = objMan.RestoreDatabase(strCompFile, "", sServer, sDatabase, sUser, sPass, sDataFil);
                                if (bRet == false)
                                {
                                    bRet = objMan.RestoreDatabaseBase(strCompFile, "", sServer, sDatabase, sUser, sPass, sDataFil);
                                    if (bRet == true)
                                    {
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg62", "Unable to apply Patch Catalog."), getcultureText(rbManager.langfile, "DR", "sMsg63", "The Database restored successfully with Base catalog!"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                                frmMyStatus.Hide();
                                if (bRet == true)
                                {
                                    IncrementProgress(95);
                                    strCompFile = Path.Combine(strTempPath, "rbbackup.baksql");
                                    if (Manager.sCommArg == "DR")
                                    {
                                        WriteRegistry();
                                    }
                                }
                                else
                                {
                                    // Unlike the other failures, this one shows no message box and
                                    // does not call ShowDisplay. Only the status text and the log
                                    // report it.
                                    strCompFile = "Error";
                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg100", "Error in integrating catalog file, delete files in your temp path and try again."));
                                    rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again..", 0);
                                }

                            }
                        }
                        else
                        {
                            strCompFile = "Error";
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again."));
                            rbManager.WriteLog("Error in decompressing catalog file, delete files in your temp path and try again", 0);
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ShowDisplay(true);
                        }
                    }
                    else
                    {
                        strCompFile = "Error";
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method."));
                        rbManager.WriteLog("Error in decrypting catalog file, Please enter the correct Encryption Key and Method", 0);
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowDisplay(true);
                    }

                }
                else
                {
                    // Besides the message, this failure sets bLocalFailureStep2 on the form, and
                    // that state lasts beyond this call. ShowDisplay is not called here.
                    strCompFile = "Error";
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg65", "Unable to get latest folder"), getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    rbManager.WriteLog("Unable to get latest folder", 0);
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg103", "Unable to get latest folder."));
                    bLocalFailureStep2 = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the file, decryption or restore calls ends as "Error" after a
                // message box and a log entry. Progress still reaches 100 below.
                strCompFile = "Error";
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                rbManager.WriteLog("Error in DoServerDisaster_SQL(): " + ex.Message.ToString(), 0);
            }

            // Keeps the rule that the method never returns null: a null result becomes "Error".
            if (strCompFile == null)
            {
                strCompFile = "Error";
            }
            IncrementProgress(100);
            return strCompFile;

        }
        #endregion

        #region Disaster Access
        /// <summary>
        /// Runs the same find, decrypt and decompress steps as the SQL version, but ends with an
        /// .mdb file instead of a database restore. A full catalog is returned as decompressed,
        /// while a patch is merged into its base by ApplyDraterel. Returns the file path or
        /// "Error", never null; exceptions are caught and shown here.
        /// </summary>
        public string DoServerDisaster_Access(string sTemPath, string sRootFolder, string sEncrypKey, bool chkTextKey, int cmbMethodIndex, string FTPTimeout, bool bForcePassie,string strOrgKey)
        {
            // Uses the same locals as the SQL variant, but no status window, because nothing is
            // restored into a database here.
            string strCompFile = null;
            string strBaseCompFile = null;
            string strLatestMDFFileName = null;
            string strTempPath = "";
            string strDecryptedFile = null;
            bool bPatch = false;
            string strDecompressedFile = null;
            int index = 0;
            string strBaseDecryptedFile = null;
            string strBaseDecompressedFile = null;
            bool bRet = false;
            bool bRes = false;
            int intMethodIndex = 0;
            ProgressMax = 100;
            try
            {
                strTempPath = sTemPath;
                // Resets the same combo as the SQL variant does. Here that reset also decides the
                // method choice read a few steps below.
                frmMyServer.cmbMethod.SelectedIndex = 0;
                bool bUseTrying = false;
                
                // Shares rbManager.strOverrideRoot with the SQL variant, so a root found by either
                // method is reused by the other.
                if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot=="")
                {
                    strCompFile = GetServerLatestFolderfromINI(ref strLatestMDFFileName, strCompFile);
                    rbManager.strOverrideRoot = strCompFile;
                }
                if (rbManager.strOverrideRoot == null || rbManager.strOverrideRoot == "")
                {
                    // These are the Access counterparts of the SQL folder lookups;
                    // strLatestMDFFileName is again filled by ref.
                    strCompFile = GetLatestFolder_Access(sRootFolder, ref strLatestMDFFileName);
                }
                else
                {
                    strCompFile = rbManager.strOverrideRoot;                    
                    strCompFile = GetLatestFolder_AccessNew(sRootFolder, ref strLatestMDFFileName,strCompFile);
                }
                
                IncrementProgress(10);

                if (strCompFile != null)
                {
                    rbManager.WriteLog("Calling DoServerDisaster_Access()..." + strTempPath, 0);
                    rbManager.WriteLog("Retreving catalog file from " + Path.Combine(sRootFolder, strLatestMDFFileName), 0);
                    rbManager.WriteLog("strTempPath - " + strTempPath, 0);
                    rbManager.WriteLog("strLatestFolder - " + strCompFile, 0);
                    rbManager.WriteLog("Step 1 - " + bCancelled.ToString(), 0);
                    if (isPatch(strLatestMDFFileName))
                    {
                        rbManager.WriteLog("Step 3 - Latest MDB : " + strLatestMDFFileName, 0);
                        bPatch = true;
                        strBaseCompFile = ReadBaseInfo(Path.Combine(strCompFile, "%session$info.ini"));
                        rbManager.WriteLog("Base MDB" + strBaseCompFile, 0);
                        // Unlike the SQL variant, the 20 step is reported only for a patch.
                        IncrementProgress(20);
                    }
                    if (!(Directory.Exists(strTempPath))) Directory.CreateDirectory(strTempPath);
                    // The same flow as the SQL variant, with .mdb names in the temp folder.
                    strDecryptedFile = Path.Combine(strTempPath, "dec1backup.mdb");
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Step 4 - Decrypted File" + strDecryptedFile, 0);
                    }

                    // The method choice is read from the combo box's current entry, not from
                    // cmbMethodIndex, and index follows that value.
                    int index1 = frmMyServer.cmbMethod.SelectedIndex;
                    rbManager.WriteLog("Decrypting Patch Catalog...", 0);
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg93", "Decrypting Patch Catalog..."));
                    rbManager.WriteLog("Step 5 - " + index1.ToString(), 0);
                    index = index1;
                    if (index == 0)
                    {
                        // Uses the same mapping as the SQL loop: entry 1 tries method 0, and entry
                        // i tries method i from entry 2 on.
                        for (int i = 1; i < frmMyServer.cmbMethod.Items.Count; i++)
                        {
                            if (i == 1) intMethodIndex = 0; else intMethodIndex = i;

                            bRes = rbManager.DecryptFile(strLatestMDFFileName, strDecryptedFile, sEncrypKey, intMethodIndex, chkTextKey, true,strOrgKey);
                            if (bRes)
                            {
                                rbManager.WriteLog("Patch Decryption successful", 0);
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg94", "Patch Decryption successful..."));
                                frmMyServer.cmbMethod.SelectedIndex = i;
                                index1 = intMethodIndex;
                                break;
                            }
                        }
                        // As in the SQL variant, this blocks the single-method attempt even when
                        // no trial succeeded. bRes then stays false.
                        bUseTrying = true;
                    }
                    else if (index == 1)
                    {
                        index1 = 0;
                    }
                    else
                    {
                        index1 = index;
                    }
                    if (!bUseTrying)
                    {
                        bRes = rbManager.DecryptFile(strLatestMDFFileName, strDecryptedFile, sEncrypKey, index1, chkTextKey, false,strOrgKey);
                        if (bRes)
                        {
                            rbManager.WriteLog("Patch Decryption successful.", 0);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg94", "Patch Decryption successful..."));
                        }
                    }
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Step 6 - Decryption : " + bRes.ToString(), 0);
                    }

                    if (bRes == true)
                    {
                        IncrementProgress(30);
                        // The latest catalog is decompressed to backup.mdb. The base uses the same
                        // name below, and so does the final result.
                        strDecompressedFile = Path.Combine(strTempPath, "backup.mdb");
                        rbManager.WriteLog("Decompressing Patch Catalog...", 0);
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg95", "Decompressing Patch Catalog..."));
                        
                        bRet = DecompressFileDR(strDecryptedFile, strDecompressedFile, sEncrypKey, chkTextKey, false);
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Step 7 - Decompress : " + bRet.ToString(), 0);
                        }

                        if (bRet)
                        {
                            IncrementProgress(50);
                            rbManager.WriteLog("Patch Decompression successful.", 0);
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg96", "Patch Decompression successful."));
                            if (bPatch)
                            {
                                // Renamed before the base is decompressed, because the base goes
                                // to the same backup.mdb and would otherwise overwrite the patch.
                                // Unlike the SQL variant, the requested path is renamed here, not
                                // strDecompFile.
                                strDecompressedFile = File_Rename(strDecompressedFile, Path.Combine(strTempPath, "backup-patch.mdb"));
                                // A null name from ReadBaseInfo falls back to sUnZipFile. A rooted
                                // base path survives Path.Combine unchanged.
                                if (strBaseCompFile == null) strBaseCompFile = sUnZipFile;
                                strBaseCompFile = Path.Combine(sRootFolder, strBaseCompFile);
                                if (File.Exists(strBaseCompFile))
                                {
                                    rbManager.WriteLog("Decrypting Base Catalog...", 0);
                                    strBaseDecryptedFile = Path.Combine(strTempPath, "dec2backup.mdb");
                                    // The base is decrypted with the method number found for the
                                    // latest catalog, without trying others.
                                    if (rbManager.DecryptFile(strBaseCompFile, strBaseDecryptedFile, sEncrypKey, index1, chkTextKey, false,strOrgKey))
                                    {
                                       
                                        IncrementProgress(60);
                                        rbManager.WriteLog("Decrypting base file successful.", 0);
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg97", "Decrypting base file successful."));
                                        strBaseDecompressedFile = Path.Combine(strTempPath, "backup.mdb");
                                        rbManager.WriteLog("Decompressing Base Catalog...", 0);
                                        bRet = DecompressFileDR(strBaseDecryptedFile, strBaseDecompressedFile, sEncrypKey, chkTextKey, true);
                                        if (bRet)
                                        {
                                            IncrementProgress(70);
                                            rbManager.WriteLog("Decompressing base file successful.", 0);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg98", "Decompressing base file successful."));
                                            // Freeing backup.mdb by renaming the base leaves that
                                            // name available for the merged output.
                                            strBaseDecompressedFile = File_Rename(strBaseDecompressedFile, Path.Combine(strTempPath, "backup-base.mdb"));
                                            string sFFile = Path.Combine(strTempPath, "backup.mdb");
                                            // Removes any file left at backup.mdb, so nothing from
                                            // the decompress steps remains at the path handed to
                                            // ApplyDraterel.
                                            if (File.Exists(sFFile)) File.Delete(sFFile);
                                            rbManager.WriteLog("Applying base and patch file...", 0);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg99", "Applying base and patch file."));
                                            // ApplyDraterel receives the base, the patch and
                                            // sFFile. On success the method returns that same
                                            // backup.mdb path.
                                            bRet = ApplyDraterel(strBaseDecompressedFile, strDecompressedFile, sFFile);
                                            if (bRet == true)
                                            {
                                                IncrementProgress(90);
                                                strCompFile = Path.Combine(strTempPath, "backup.mdb");
                                            }
                                            else
                                            {
                                                strCompFile = "Error";
                                                rbManager.WriteLog("Error in integrating catalog file, delete files in your temp path and try again..", 0);
                                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                ShowDisplay(true);
                                            }
                                        }
                                        else
                                        {
                                            strCompFile = "Error";
                                            rbManager.WriteLog("Error in decompressing base catalog file, delete files in your temp path and try again", 0);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            ShowDisplay(true);
                                        }
                                    }
                                    else
                                    {
                                        strCompFile = "Error";
                                        rbManager.WriteLog("Error in decrypting base catalog file, Please enter the correct Encryption Key and Method", 0);
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    strCompFile = "Error";
                                    rbManager.WriteLog("Base Catalog File not found", 0);
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ShowDisplay(true);
                                }
                            }
                            else
                            {
                                // A full catalog needs no merge, so the decompressed backup.mdb
                                // itself is the result.
                                IncrementProgress(90);
                                strCompFile = strDecompressedFile;
                            }
                        }
                        else
                        {
                            strCompFile = "Error";
                            rbManager.WriteLog("Error in decompressing catalog file, delete files in your temp path and try again", 0);
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ShowDisplay(true);
                        }
                    }
                    else
                    {
                        strCompFile = "Error";
                        rbManager.WriteLog("Error in decrypting catalog file, Please enter the correct Encryption Key and Method", 0);
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowDisplay(true);
                    }

                }
                else
                {
                    strCompFile = "Error";
                    rbManager.WriteLog("Unable to get latest folder", 0);
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg103", "Unable to get latest folder."));
                    // Sets the same form flag as the SQL variant. This branch also calls
                    // ShowDisplay, which the SQL one does not.
                    bLocalFailureStep2 = true;
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg65", "Unable to get latest folder"), getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ShowDisplay(true);
                }
            }
            catch (Exception ex)
            {
                // Unlike the SQL variant's catch, this one also calls ShowDisplay.
                strCompFile = "Error";
                rbManager.WriteLog("Error in DoServerDisaster_Access(): " + ex.Message.ToString(), 0);
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ShowDisplay(true);
            }
            // Progress reaches 100 before the null check, which here comes last; the result is
            // still never null.
            IncrementProgress(100);
            if (strCompFile == null)
            {
                strCompFile = "Error";
            }
            return strCompFile;

        }
        #endregion
    }
}
