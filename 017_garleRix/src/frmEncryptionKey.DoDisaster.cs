using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;

using Dart.PowerTCP.Ftp;

using RBSysLibNet82;
#pragma warning disable 618

namespace garleRix
{
    /// <summary>
    /// Summary description for frmSetup.
    /// </summary>
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
#if false // repeats of fields declared (with their initial values) in frmEncryptionKey.cs, ProgressMax in frmEncryptionKey.ProgressAndPatch.cs: those build
        #region Windows Form Designer generated code
        private System.Windows.Forms.TextBox txtTemp;
        private System.Windows.Forms.TextBox txtEncryptionKey;
        private System.Windows.Forms.TextBox txtRoot;
        private System.Windows.Forms.CheckBox chkText;
        private System.Windows.Forms.CheckBox chkAscii;
        private System.Windows.Forms.TextBox txtKey;
        private string sLoginError;
        private string sUnZipFile;
        private bool bCancelled;
        private string sFTPDirectory;

        // 12.0 #L020 - RMM/Web Restore DR - Device Registered As DR Check
        // if current stage is Initial Stage
        private bool bWebRestoreInitialStage;

        // 12.0 #L045 - Log the reason as seen by the agent during failures.
        private bool bLocalFailureStep2;

        // 12.0 #L089 - Server Param Form.
        private ServerParam frmMyServer;

        /// <summary>
        /// 16.0.7PrivateCloudNewSambaAuth
        /// </summary>
        private bool bsNewSambaDR;

        /// <summary>
        /// 16.0.7PrivateCloudNewSambaAuth
        /// </summary>
        public int ProgressMax { get; set; }

        /// <summary>
        /// 16.0.7PrivateCloudNewSambaAuth
        /// </summary>
        private int SambaRetryCNT;
        #endregion
#endif

        #region DoDisaster - R
        /// <summary>
        /// This function downloads the catalog, decrypts and decompresses it, if it already 
        /// exists locally, in the Temp path provided in the setup.
        /// </summary>
        public string DoDisaster()
        {
            // Returns the path of the ready catalog in the temp folder, or null on any failure.
            // Every failure path has already told the user and restored the display, so callers
            // only need the null check.
            string strReturn = null;
            string strPath = null;
            string strBasedonRev = null;
            string strLatestMDB = null;
            string strTempPath = txtTemp.Text;
            string strOutMDB = null;
            bool bPatch = false;
            string strOutMDB2 = null;
            int iEncType = 0;
            string strOutMDB3 = null;				//PATCH3	DOUBLE - BASED						
            string strOutMDB4 = null;
            bool rtn = false;
            bool bDecKey = false;
            int rtnType = 0;

            try
            {
                // The temp folder always comes from the server settings form, so the initial value
                // taken from txtTemp is never used.
                strTempPath = frmMyServer.txtTempLocation.Text;
                // strLatestMDB comes back as a full file path inside the root folder. strPath is
                // null when the folder is missing, empty, has no catalog, or the scan was
                // cancelled.
                strPath = GetLatestFolder(txtRoot.Text, ref strLatestMDB);

                rbManager.WriteLog("Calling DoDisaster()..." + strTempPath, 0);
                rbManager.WriteLog("Retreving catalog file from " + Path.Combine(txtRoot.Text, strLatestMDB ?? string.Empty), 0);
                rbManager.WriteLog("strTempPath - " + strTempPath, 0);
                rbManager.WriteLog("strLatestFolder - " + strPath, 0);
                rbManager.WriteLog("Step 1 - " + bCancelled.ToString(), 0);

                // Cancellation is checked between stages rather than inside the decrypt and
                // decompress calls, so a running step always finishes before the app closes.
                if (bCancelled) CloseApp();
                rbManager.WriteLog("Step 2 - " + strPath, 0);

                // A null folder means GetLatestFolder has already shown its own message, so only
                // the failure flag is set here.
                if (strPath != null)
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg79", "Decrypting Catalog..."));

                    // An incremental catalog holds only changes. It must be merged onto its base
                    // catalog, whose name is read from the session file next to it.
                    if (isPatch(strLatestMDB))
                    {
                        rbManager.WriteLog("Step 3 - " + strLatestMDB, 0);
                        bPatch = true;
                        // When the session file gives no name, the base falls back to sUnZipFile
                        // further down.
                        strBasedonRev = ReadBaseInfo(Path.Combine(strPath, "%session$info.ini"));
                        ProgressMax = 100;	//PATCH3
                        SetProgressValue(0);
                    }

                    // The decrypt and decompress outputs are written into this folder, so it must
                    // exist before the first of them runs.
                    if (!Directory.Exists(strTempPath))
                        Directory.CreateDirectory(strTempPath);

                    strOutMDB = Path.Combine(strTempPath, "dec1backup.mdb");
                    rbManager.WriteLog("Step 4 - " + strOutMDB, 0);

                    // Index 0 means "try every method". Index 1 maps to type 0. Any higher index
                    // is passed on as the type itself.
                    int iSelEncryption = frmMyServer.cmbMethod.SelectedIndex;
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg79", "Decrypting Catalog..."));
                    rbManager.WriteLog("Step 5 - " + iSelEncryption.ToString(), 0);
                    if (iSelEncryption == 0)
                    {
                        // The loop skips index 0, which is the "try all" entry, and stops at the
                        // first method that works. With four items it tries types 0, 2 and 3 in
                        // that order.
                        for (int i = 1; i < frmMyServer.cmbMethod.Items.Count; i++)
                        {
                            if (i == 1)
                                iEncType = 0;
                            else
                                iEncType = i;

                            rtn = Manager.DecryptFile(strLatestMDB, strOutMDB, txtEncryptionKey.Text, iEncType, chkText.Checked, true);

                            if (rtn == true)
                            {
                                // The method that worked is selected in the combo box, so a retry
                                // or a later run uses it directly. It is also kept in rtnType,
                                // because the base catalog must be decrypted with the same method.
                                frmMyServer.cmbMethod.SelectedIndex = i;
                                rtnType = iEncType;
                                break;
                            }
                        }

                        // bDecKey is set even when no method worked. rtn then holds the result of
                        // the last attempt, and the single decrypt below is skipped.
                        bDecKey = true;
                    }
                    else
                    {
                        if (iSelEncryption == 1)
                            rtnType = 0;	// 10.0 #h032 - Automatically find the Encryption Format
                        else
                            rtnType = iSelEncryption;
                    }


                    // The single decrypt runs only when the user picked a specific method, so the
                    // file is never decrypted twice.
                    if (bDecKey == false)
                    {
                        rtn = Manager.DecryptFile(strLatestMDB, strOutMDB, txtEncryptionKey.Text, rtnType, chkText.Checked, false);
                    }

                    rbManager.WriteLog("Step 6 - " + rtn.ToString(), 0);
                    if (rtn)
                    {
                        if (bCancelled) CloseApp();
                        IncrementProgress(100);
                        // The decompressed catalog always goes to backup.mdb. For a plain full
                        // catalog this is the final result.
                        strOutMDB2 = Path.Combine(strTempPath, "backup.mdb");
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg80", "Decompressing Catalog..."));
                        rtn = DecompressFile(strOutMDB, strOutMDB2, txtEncryptionKey.Text, chkText.Checked, false);

                        if (bCancelled) CloseApp();
                        rbManager.WriteLog("Step 7 - " + rtn.ToString(), 0);

                        if (rtn)
                        {
                            IncrementProgress(100);

                            if (bPatch)
                            {
                                // The patch is moved out of backup.mdb because the base catalog is
                                // decompressed into that same file name next.
                                strOutMDB2 = File_Rename(strOutMDB2, Path.Combine(strTempPath, "backup-patch.mdb"));

                                if (strBasedonRev == null)
                                    strBasedonRev = sUnZipFile;

                                // 12.4 #h005 - Catalog Path need not be application directory.
                                strBasedonRev = Path.Combine(txtRoot.Text, strBasedonRev);

                                if (File.Exists(strBasedonRev))
                                {
                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg81", "Decrypting Base Catalog..."));
                                    strOutMDB3 = Path.Combine(strTempPath, "dec2backup.mdb");

                                    // The base is decrypted with rtnType, the method that opened
                                    // the patch, not with the combo box selection as it stood
                                    // before.
                                    if (Manager.DecryptFile(strBasedonRev, strOutMDB3, txtEncryptionKey.Text, rtnType, chkText.Checked, false))
                                    {
                                        if (bCancelled) CloseApp();
                                        IncrementProgress(100);

                                        // PATCH3 ----------------------------------------- START
                                        strOutMDB4 = Path.Combine(strTempPath, "backup.mdb");
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg82", "Decompressing Base Catalog..."));
                                        // The last argument is true only for the base catalog and
                                        // false for the patch or a full catalog. The two
                                        // decompress calls differ only in this flag.
                                        rtn = DecompressFile(strOutMDB3, strOutMDB4, txtEncryptionKey.Text, chkText.Checked, true);

                                        if (bCancelled) CloseApp();
                                        if (rtn)
                                        {
                                            IncrementProgress(100);
                                            // The base catalog is renamed, and any backup.mdb left
                                            // behind is deleted, so ApplyDraterel writes its
                                            // merged result into a fresh backup.mdb.
                                            strOutMDB4 = File_Rename(strOutMDB4, Path.Combine(strTempPath, "backup-base.mdb"));
                                            string strMDB = Path.Combine(strTempPath, "backup.mdb");
                                            if (File.Exists(strMDB))
                                                File.Delete(strMDB);
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg86", "Applying DrateRel..."));
                                            // Argument order: base catalog, then patch, then
                                            // output. Swapping the first two would merge the wrong
                                            // way round.
                                            rtn = ApplyDraterel(strOutMDB4, strOutMDB2, strMDB);

                                            if (bCancelled) CloseApp();
                                            if (rtn)
                                            {
                                                IncrementProgress(100);
                                                strReturn = Path.Combine(strTempPath, "backup.mdb");
                                            }
                                            else
                                            {
                                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                ShowDisplay(true);
                                            }
                                        }
                                        else
                                        {
                                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            ShowDisplay(true);
                                        }
                                        // PATCH3 ----------------------------------------- END
                                    }
                                    else
                                    {
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    rbManager.WriteLog("Base catalog file doesn't exists", 0);
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ShowDisplay(true);
                                }
                            }
                            else
                                strReturn = strOutMDB2;
                        }
                        else
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ShowDisplay(true);
                        }
                    }
                    else
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowDisplay(true);
                    }
                }
                else
                {
                    rbManager.WriteLog("Step 8 - " + strPath, 0);
                    // This flag records that the local step failed to find a catalog, so the
                    // failure reason can be reported.
                    bLocalFailureStep2 = true;
                    ShowDisplay(true);
                }
            }
            catch (Exception eBug)
            {
                // The same text resource is used for the body, with a trailing message, and for
                // the title. Trim and removing the colon turn "Error: " into a plain title.
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + eBug.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ShowDisplay(true);
            }

            return strReturn;
        }
        #endregion

        #region DoServerDisaster - R
        /// <summary>
        /// This function downloads the catalog, decrypts and decompresses it, if it doesn't 
        /// exist locally, from the Remote Server, and stores it in the Temp path provided in the setup.
        /// </summary>
        public string DoServerDisaster()
        {
            // This is the remote counterpart of DoDisaster. It downloads the newest catalog, and
            // for an incremental catalog also its session file and base catalog, into the temp
            // folder, then runs the same decrypt, decompress and merge chain. It returns the final
            // catalog path, or null on failure.
            string strReturn = null;
            string strFilePath = null;
            string strBasedonRev = null;
            string strLatestMDB = null;
            string strTempPath = txtTemp.Text;
            string strOutMDB = null;
            bool bPatch = false;
            string strOutMDB2 = null;
            int iEncType = 0;
            string strOutMDB3 = null;		//PATCH3	DOUBLE - BASED						
            string strOutMDB4 = null;
            string strFTPDir = null;		//PATCH3
            string strFTPFile = null;		//PATCH3
            string[] arrFTPDir;				//PATCH3
            bool rtn = false;
            bool bIsPatch = false;
            bool bDecKey = false;
            bool bDecrypted = false;
            int rtnType = 0;
            bool bLogin = false;

            // As in DoDisaster, the temp folder from the server settings form replaces txtTemp.
            strTempPath = frmMyServer.txtTempLocation.Text;

            try
            {
                rbManager.WriteLog("Calling DoServerDisaster()...", 0); //PATCH3

                // rtn reports whether a connection was made. bLogin reports whether this machine
                // was authorized. The two failures get different messages below.
                rtn = DoLogin(true, ref bLogin);
                rbManager.WriteLog("rtn - " + rtn.ToString(), 0); //PATCH3
                if (rtn == true)
                {
                    if (bLogin == true)
                    {
                        rbManager.WriteLog("strLatestMDB - " + strLatestMDB, 0); //PATCH3

                        // strLatestMDB comes back as a bare file name on the server, and the
                        // return value is the server folder that holds it.
                        strFilePath = GetServerLatestFolder(ref strLatestMDB);

                        if (bCancelled) CloseApp();
                        rbManager.WriteLog("strLatestFolder - " + strFilePath, 0); //PATCH3

                        if (strFilePath != null)
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg83", "Downloading Latest Catalog..."));
                            ProgressMax = 100;
                            // The catalog is saved in the temp folder under its own file name.
                            // From here on, strLatestMDB points to that local copy.
                            rtn = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, Path.GetFileName(strLatestMDB)), strLatestMDB, strFilePath);
                            rbManager.WriteLog("rtn - " + rtn.ToString(), 0); //PATCH3
                            if (rtn == true)
                            {
                                // The step sizes 45, 20 and 100 are rough shares of a 100-step bar
                                // for download, session file and base download.
                                IncrementProgress(45);
                                strLatestMDB = Path.Combine(frmMyServer.txtTempLocation.Text, Path.GetFileName(strLatestMDB));

                                if (isPatch(strLatestMDB))
                                {
                                    bPatch = true;
                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg84", "Downloading Session File..."));
                                    // The session file is only needed to learn the base catalog
                                    // name. It is deleted as soon as it has been read, so a stale
                                    // copy cannot be read on a later run.
                                    rtn = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"), "%session$info.ini", strFilePath);
                                    IncrementProgress(20);

                                    if (rtn == true)
                                    {
                                        strBasedonRev = ReadBaseInfo(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));
                                        if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
                                            File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));

                                        // The base entry is stored as "folder/file". For example,
                                        // "rev12/backup!mdb3.rev12" downloads file
                                        // backup!mdb3.rev12 from folder rev12.
                                        arrFTPDir = (strBasedonRev ?? string.Empty).Split('/');
                                        if (arrFTPDir.Length > 1)
                                        {
                                            strFTPDir = arrFTPDir[0];
                                            strFTPFile = arrFTPDir[1];
                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg85", "Downloading Base Catalog..."));
                                        rtn = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, Path.GetFileName(strFTPFile)), strFTPFile, strFTPDir);
                                        IncrementProgress(100);

                                        // bIsPatch records only that the base download worked. A
                                        // missing base is caught later by the File.Exists check.
                                        if (rtn == true)
                                            bIsPatch = true;

                                        // strBasedonRev now points to the local copy of the base,
                                        // so the File.Exists check below looks in the temp folder.
                                        strBasedonRev = Path.Combine(frmMyServer.txtTempLocation.Text, Path.GetFileName(strFTPFile));
                                        }
                                    }
                                }
                                // The bar is reset because the decrypt stage counts its own
                                // progress from zero.
                                SetProgressValue(0);

                                strOutMDB = Path.Combine(strTempPath, "dec1backup.mdb");

                                int iSelEncryption = frmMyServer.cmbMethod.SelectedIndex;
                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg79", "Decrypting Catalog..."));
                                // The rules for choosing the method are the same as in DoDisaster,
                                // but this path uses the key from txtKey and the ASCII option from
                                // chkAscii.
                                if (iSelEncryption == 0)
                                {
                                    for (int i = 1; i < frmMyServer.cmbMethod.Items.Count; i++)
                                    {
                                        if (i == 1)
                                            iEncType = 0;
                                        else
                                            iEncType = i;

                                        bDecrypted = Manager.DecryptFile(strLatestMDB, strOutMDB, txtKey.Text, iEncType, chkAscii.Checked, true);

                                        if (bDecrypted == true)
                                        {
                                            frmMyServer.cmbMethod.SelectedIndex = i;
                                            rtnType = iEncType;
                                            break;
                                        }
                                    }

                                    bDecKey = true;
                                }
                                else
                                {
                                    if (iSelEncryption == 1)
                                        rtnType = 0;	// 10.0 #h032 - Automatically find the Encryption Format
                                    else
                                        rtnType = iSelEncryption;
                                }

                                if (bDecKey == false)
                                {
                                    bDecrypted = Manager.DecryptFile(strLatestMDB, strOutMDB, txtKey.Text, rtnType, chkAscii.Checked, false);
                                }

                                if (bDecrypted)
                                {
                                    // The downloaded encrypted file is removed once it has been
                                    // decrypted. This differs from the local path, where the
                                    // source is the user's own root folder and is left alone.
                                    if (File.Exists(strLatestMDB))
                                        File.Delete(strLatestMDB);

                                    if (bCancelled) CloseApp();
                                    IncrementProgress(50);
                                    strOutMDB2 = Path.Combine(strTempPath, "backup.mdb");

                                    // Any backup.mdb from an earlier run is removed first, so the
                                    // decompress output cannot mix with old data.
                                    if (File.Exists(strOutMDB2))
                                        File.Delete(strOutMDB2);

                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg80", "Decompressing Catalog..."));
                                    rtn = DecompressFile(strOutMDB, strOutMDB2, txtKey.Text, chkAscii.Checked, false);
                                    if (bCancelled) CloseApp();
                                    if (rtn)
                                    {
                                        IncrementProgress(100);
                                        if (bPatch)
                                        {
                                            SetProgressValue(0);
                                            strOutMDB2 = File_Rename(strOutMDB2, Path.Combine(strTempPath, "backup-patch.mdb"));

                                            if (strBasedonRev == null)
                                                strBasedonRev = sUnZipFile;

                                            if (File.Exists(strBasedonRev))
                                            {
                                                // 12.0 #L082 - Because only decryption is different.
                                                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg81", "Decrypting Base Catalog..."));
                                                strOutMDB3 = Path.Combine(strTempPath, "dec2backup.mdb");

                                                if (Manager.DecryptFile(strBasedonRev, strOutMDB3, txtKey.Text, rtnType, chkAscii.Checked, false))
                                                {
                                                    // The downloaded encrypted base is deleted once it
                                                    // has been decrypted. After this point,
                                                    // strBasedonRev no longer exists on disk.
                                                    if (File.Exists(strBasedonRev))
                                                        File.Delete(strBasedonRev);

                                                    if (bCancelled) CloseApp();
                                                    IncrementProgress(40);

                                                    //PATCH3 ----------------------------------------- START
                                                    strOutMDB4 = Path.Combine(strTempPath, "backup.mdb");
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg82", "Decompressing Base Catalog..."));

                                                    // backup.mdb must be free again: the patch was
                                                    // renamed away above, and any other leftover is
                                                    // cleared before the base is written there.
                                                    if (File.Exists(strOutMDB4))
                                                        File.Delete(strOutMDB4);

                                                    rtn = DecompressFile(strOutMDB3, strOutMDB4, txtKey.Text, chkAscii.Checked, true);

                                                    if (bCancelled) CloseApp();
                                                    if (rtn)
                                                    {
                                                        IncrementProgress(30);
                                                        strOutMDB4 = File_Rename(strOutMDB4, Path.Combine(strTempPath, "backup-base.mdb"));
                                                        string strMDB = Path.Combine(strTempPath, "backup.mdb");
                                                        if (File.Exists(strMDB))
                                                            File.Delete(strMDB);
                                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg86", "Applying DrateRel..."));
                                                        // Argument order: base catalog, then patch, then
                                                        // output. The merged catalog lands in backup.mdb.
                                                        rtn = ApplyDraterel(strOutMDB4, strOutMDB2, strMDB);

                                                        if (bCancelled) CloseApp();
                                                        if (rtn)
                                                        {
                                                            IncrementProgress(100);
                                                            strReturn = Path.Combine(strTempPath, "backup.mdb");
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg31", "Error in integrating catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg32", "DrateRel"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            ShowDisplay(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg101", "Error in decompressing base catalog file, delete files in your temp path and try again."));
                                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg33", "Error in decompressing base catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        ShowDisplay(true);
                                                    }
                                                    //PATCH3 ----------------------------------------- END
                                                }
                                                else
                                                {
                                                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg102", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method."));
                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg35", "Error in decrypting base catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    ShowDisplay(true);
                                                }
                                            }
                                            else
                                            {
                                                rbManager.WriteLog("Base catalog file doesn't exists", 0);
                                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg37", "Base Catalog File not found"), getcultureText(rbManager.langfile, "DR", "sMsg38", "File Not Found"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                ShowDisplay(true);
                                            }
                                        }
                                        else
                                            strReturn = strOutMDB2;
                                    }
                                    else
                                    {
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg39", "Error in decompressing catalog file, delete files in your temp path and try again"), getcultureText(rbManager.langfile, "DR", "sMsg34", "Decompression"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        ShowDisplay(true);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg40", "Error in decrypting catalog file, Please enter the correct Encryption Key and Method"), getcultureText(rbManager.langfile, "DR", "sMsg36", "Decryption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ShowDisplay(true);
                                }
                            }
                            else ShowDisplay(true);
                        }
                        else ShowDisplay(true);
                    }
                    else
                    {
                        // An empty sLoginError means the server refused without giving a reason,
                        // so a generic "not authorized" text is shown instead.
                        if (string.IsNullOrEmpty(sLoginError))
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg41", "The server is not authrorized to run the Restore Agent, Please contact your provider."), getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                            MessageBox.Show(sLoginError, getcultureText(rbManager.langfile, "DR", "sMsg42", "Not Authorized"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg87", "Logging out..."));
                        // The session is logged out, because the connection succeeded even though
                        // this machine is not allowed to restore.
                        Logout();
                        ShowDisplay(true);
                    }
                }
                else
                {
                    // 12.0 #L020 - RMM/Web restore DR - registered DR check.
                    if (bWebRestoreInitialStage)
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg43", "Connection to Server could not be Established, Please try a different key file."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg45", "Connection to Server could not be Established, Please check the Server Address and Port by clicking on the Advanced button."), getcultureText(rbManager.langfile, "DR", "sMsg44", "No Connection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    ShowDisplay(true);
                }
            }
            catch (Exception eBug)
            {
                // Exceptions here are logged, shown to the user, and the display is restored, so
                // the caller receives null after a prompt.
                rbManager.WriteLog("Error in DoServerDisaster() - " + eBug.Message.ToString(), 0);
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + eBug.Message, getcultureText(rbManager.langfile, "DR", "sMsg1", "Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ShowDisplay(true);
            }

            return strReturn;
        }
        #endregion

        #region GetServerLatestFolder - R
        /// <summary>
        /// This function scans the Remote FTP server and gets the folder conataining the latest 
        /// catalog and the name of the catalog.
        /// </summary>
        /// <param name="strLatestMDB">Reference of the variable that will contain the name of the latest catalog
        /// on the Remote FTP server.</param>
        /// <returns>The path on the Remote FTP Server that contains the latest catalog.</returns>
        private string GetServerLatestFolder(ref string strLatestMDB)
        {
            // The return value is the name of the server folder holding the newest catalog, with
            // the file name passed back through strLatestMDB. It is null when nothing was found,
            // the listing failed, or the user cancelled.
            Listing entries = null;
            Listing lstEntries = null;

            DateTime ftTime = DateTime.MinValue;
            DateTime ftDate = DateTime.MinValue;
            string strPath = null;

            string[] strArrayTime;
            string strDate = null;
            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg88", "Searching for latest catalog on Server(frmEK)..."));
            try
            {
                if (Manager.sCommArg == "DR")
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }
                else
                {
                    setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg89", "Identifying Catalog to Restore ..."));
                }

                // The FTP listing is tried first. A null result means that method did not work, so
                // the newer Samba listing is used instead, starting with a reset retry counter.
                entries = DoFTPListing("*");
                if (entries == null)
                {
                    SambaRetryCNT = 0;	//16.0.7PrivateCloudNewSambaAuth
                    entries = DoFTPListing_New("*.*");	//PATCH - Samba Server
                }

                if (entries.Count > 0)
                {
                    if (Manager.sCommArg == "DR")
                    {
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                    }
                    else
                    {
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg90", "CATALOG: Find Latest Catalog"));
                    }

                    // There is one progress step for each top-level entry.
                    ProgressMax = entries.Count;


                    //Loop through the host's directories
                    foreach (ListEntry lent in entries)
                    {
                        if (Manager.sCommArg == "DR")
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg121", "RECOVER") + ": " + getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lent.Name.ToString() + "/");
                        }
                        else
                        {
                            setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg91", "Checking Folder: /") + lent.Name.ToString() + "/");
                        }

                        //16.0.7PrivateCloudNewSambaAuth - START
                        if (bsNewSambaDR)
                        {
                            // In the new Samba mode, the top-level folders are listed as entries
                            // of type file, so the type check is reversed from the FTP branch.
                            if (lent.Type == EntryType.file)
                            {
                                // In this mode the pattern is "backup!mdb*.*", without requiring
                                // the folder name as the extension.
                                lstEntries = DoFTPListing_New(Manager.AppendFS(sFTPDirectory, lent.Name) + "backup!mdb*.*");
                                if (lstEntries != null)
                                {
                                    //Loop through the MDB's in the directory
                                    foreach (ListEntry lstEnt in lstEntries)
                                    {
                                        // An empty timestamp counts as the oldest possible time.
                                        // Because ties go to the later entry, such a catalog is
                                        // still chosen when nothing newer exists.
                                        if (lstEnt.TimeStamp == "")
                                            ftTime = DateTime.MinValue;
                                        else
                                        {
                                            try
                                            {
                                                // A timestamp with a colon is in listing style, with
                                                // a time but no year. The current year (the previous
                                                // one if that would lie ahead) is put in before the
                                                // time, so "Mar 14 09:15" becomes "Mar 14 <year> 09:15".
                                                if (lstEnt.TimeStamp.IndexOf(":") > 0)
                                                {
                                                    strArrayTime = lstEnt.TimeStamp.Split(' ');
                                                    if (strArrayTime.Length >= 3)
                                                    {
                                                        strDate = strArrayTime[0] + " " + strArrayTime[1] + " " + DateTime.Now.Year.ToString() + " " + strArrayTime[2];
                                                        if (Convert.ToDateTime(strDate) > DateTime.Now.AddDays(1))
                                                            strDate = strArrayTime[0] + " " + strArrayTime[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + strArrayTime[2];
                                                    }
                                                    else
                                                        strDate = "Jan 01 1990 12:00";
                                                }
                                                else
                                                    strDate = lstEnt.TimeStamp;

                                                ftTime = Convert.ToDateTime(strDate);
                                            }
                                            catch (Exception)
                                            {
                                                // An unparseable timestamp counts as the oldest time
                                                // rather than aborting the scan.
                                                ftTime = DateTime.MinValue;
                                            }
                                        }

                                        // The test is >= so that, among equal times, the last one
                                        // listed wins. Because ftDate starts at MinValue, the
                                        // first catalog seen is always taken.
                                        if (ftTime >= ftDate)
                                        {
                                            ftDate = ftTime;
                                            strPath = lent.Name;
                                            strLatestMDB = lstEnt.Name;
                                        }

                                        if (bCancelled) return null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lent.Type == EntryType.directory)
                            {
                                // In the FTP branch, catalogs are files named "backup!mdb*" whose
                                // extension equals the folder name. For example, folder rev12
                                // holds backup!mdb1.rev12.
                                lstEntries = DoFTPListing(Manager.AppendFS(sFTPDirectory, lent.Name) + "backup!mdb*." + lent.Name);
                                if (lstEntries != null)
                                {
                                    //Loop through the MDB's in the directory
                                    foreach (ListEntry lstEnt in lstEntries)
                                    {
                                        if (lstEnt.TimeStamp == "")
                                            ftTime = DateTime.MinValue;
                                        else
                                        {
                                            try
                                            {
                                                if (lstEnt.TimeStamp.IndexOf(":") > 0)
                                                {
                                                    strArrayTime = lstEnt.TimeStamp.Split(' ');
                                                    if (strArrayTime.Length >= 3)
                                                    {
                                                        strDate = strArrayTime[0] + " " + strArrayTime[1] + " " + DateTime.Now.Year.ToString() + " " + strArrayTime[2];
                                                        if (Convert.ToDateTime(strDate) > DateTime.Now.AddDays(1))
                                                            strDate = strArrayTime[0] + " " + strArrayTime[1] + " " + (DateTime.Now.Year - 1).ToString() + " " + strArrayTime[2];
                                                    }
                                                    else
                                                        strDate = "Jan 01 1990 12:00";
                                                }
                                                else
                                                    strDate = lstEnt.TimeStamp;

                                                ftTime = Convert.ToDateTime(strDate);
                                            }
                                            catch (Exception)
                                            {
                                                ftTime = DateTime.MinValue;
                                            }
                                        }

                                        if (ftTime >= ftDate)
                                        {
                                            ftDate = ftTime;
                                            strPath = lent.Name;
                                            strLatestMDB = lstEnt.Name;
                                        }

                                        if (bCancelled) return null;
                                    }
                                }
                            }
                        }
                        //16.0.7PrivateCloudNewSambaAuth - END

                        IncrementProgress(1);
                        // Cancelling returns null, which the caller treats the same as "no catalog
                        // found".
                        if (bCancelled) return null;
                    }
                }
            }
            catch (Exception) { }

            if (strPath == null)
            {
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg47", "No Catalog found on the Server"), getcultureText(rbManager.langfile, "DR", "sMsg48", "Catalog Error").Trim().Replace(":", ""), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return strPath;
        }
        #endregion

        #region GetLatestFolder - R
        /// <summary>
        /// This function scans the User's local Root Folder and gets the folder conataining the latest 
        /// catalog and the name of the catalog.
        /// </summary>
        /// <param name="strPath">User's local root folder.</param>
        /// <param name="strLatestMDB">Reference of the variable that will contain the name of the latest catalog
        /// on the User's local root folder.</param>
        /// <returns>The User's local path that contains the latest catalog.</returns>
        private string GetLatestFolder(string strPath, ref string strLatestMDB)
        {
            // Only the direct subfolders of the root are scanned, one level deep, and each is
            // searched for "backup!mdb*.<folder name>". The newest file by last write time wins.
            System.IO.DirectoryInfo dr;
            System.IO.DirectoryInfo[] drDirs;
            System.IO.FileInfo[] drFiles;

            DateTime ftTime = System.DateTime.MinValue;
            string strRetPath = null;

            try
            {
                dr = new System.IO.DirectoryInfo(strPath);
                if (dr.Exists)
                {
                    drDirs = dr.GetDirectories();
                    if (drDirs.Length > 0)
                    {
                        setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg92", "Scanning Root Folder..."));
                        // The maximum is fixed at 100 while one step is added per folder, so a
                        // root with more than 100 folders can go past it.
                        ProgressMax = 100;

                        foreach (DirectoryInfo drDir in drDirs)
                        {
                            drFiles = drDir.GetFiles("backup!mdb*." + drDir.Name, SearchOption.TopDirectoryOnly);

                            foreach (FileInfo drFile in drFiles)
                            {
                                // The test is strictly greater, so among equal times the first
                                // file found wins. This differs from the server scan, where the
                                // last one wins.
                                if (drFile.LastWriteTime > ftTime)
                                {
                                    ftTime = drFile.LastWriteTime;
                                    strRetPath = drDir.FullName;
                                    strLatestMDB = drFile.FullName;
                                }
                            }

                            // Cancelling returns null before the "no catalog" message, so the user
                            // sees no error after cancelling.
                            if (bCancelled) return null;
                            IncrementProgress(1);
                        }

                        if (strRetPath == null)
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg49", "Selected Folder doesn't have any Catalog File, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg50", "User Root Folder"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg51", "User Root Folder doesn't have any data in it, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg50", "User Root Folder"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg52", "User Root Folder doesn't exist, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg50", "User Root Folder"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception eBug)
            {
                // An access error on any subfolder aborts the whole scan. The best match found
                // before it is still returned after this message.
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg53", "Error in retrieving latest folder, Error:") + " " + eBug.Message);
            }

            return strRetPath;
        }
        #endregion
    }
}
