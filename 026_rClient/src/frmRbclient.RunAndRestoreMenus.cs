/*
 * Handles the main form's menus and toolbar buttons for restore, delete, backup runs, Copy to
 * Disk, manual sync, diagnostics, database conversion, the key printout and auto-select file
 * types. Most handlers do not do the work themselves. They either write a token into
 * BackupSetUp.ini and start a separate program from the Global.ClientDB folder, or they write a
 * request into the NGRunBackup section of the INI at NGBackuprunINIPath and then minimize the
 * form. State is shared through Global fields, the REMOTE_BACKUP_SETTINGS registry key and the
 * localized strings read from inifile. Most handlers catch exceptions and only log them, so a
 * failure ends the handler without a message to the user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Delimon.Win32.IO;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using RBSysLibNet82;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// Runs a selective restore in two steps. It first writes a fresh token and clears the
        /// SwitchDelete flag, then reads SwitchRestore from the registry to choose between
        /// RBRestore.exe, PrineRel.exe or the in-process CalbeZo window. Restore All follows the
        /// same steps, and Delete uses the same token setup.
        /// </summary>
        private void mnuSelectiveRestore_Click(object sender, EventArgs e)
        {
            try
            {
                // Mode is assigned before GenerateToken is called. The restore, Restore All and
                // delete handlers all use the same mode, 2.
                Token.Mode = 2;
                string strToken = Token.GenerateToken();
                // The token goes under NGClient/Token in BackupSetUp.ini inside ClientDB. The path
                // is built with Common.AppendBS, like every path in this file. The INIFile
                // reference is dropped right after the write.
                INIFile BS = new INIFile(Common.AppendBS(Global.ClientDB) + "BackupSetUp.ini");
                BS.IniWriteValue("NGClient", "Token", strToken);
                BS = null;

                // Restore handlers write "False" here and mnuDelete_Click writes "True", so this
                // value records which kind of action was requested last.
                rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "SwitchDelete", "False");

                try
                {
                    // The registry default is "0". An empty result also maps to 0. A non-numeric
                    // value such as "abc" makes Convert.ToInt32 throw, and the empty catch then
                    // leaves Global.SwitchRestore at whatever value it already held, so the
                    // dispatch below uses that older value.
                    string res = rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "SwitchRestore", "0");
                    if (string.IsNullOrEmpty(res)) Global.SwitchRestore = 0;
                    else Global.SwitchRestore = Convert.ToInt32(res);
                }
                catch { }

                // Logs the mode actually used, which can be the older value kept when parsing
                // failed.
                Logs.WriteLog("Global.SwitchRestore : " + Global.SwitchRestore.ToString(), 0, 0);

                // Values 0 and anything outside 0 to 2 both run RBRestore.exe. 2 runs
                // PrineRel.exe, and 1 opens the in-process restore control.
                if (Global.SwitchRestore == 0) //call old RBRestore.exe
                {
                    Logs.WriteLog("calling RBRestore.exe for SelectiveRestore...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "RBRestore.exe";
                    // The existence check uses Delimon.Win32.IO.File, not System.IO.File.
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBRestore.exe", 0, 0);
                        // A missing program is only logged. The user gets no message, and the
                        // token written above stays in BackupSetUp.ini.
                        return;
                    }
                    else
                    {
                        string strParameter = "";
                        // Selective restore starts RBRestore.exe with an empty argument string,
                        // while Restore All passes "RA" to the same program.
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }

                }
                else if (Global.SwitchRestore == 2) //call PrineRel.exe
                {
                    Logs.WriteLog("calling PrineRel.exe for SelectiveRestore...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "PrineRel.exe";
                    // Same existence check as the RBRestore branch, but for PrineRel.exe in
                    // ClientDB.
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "PrineRel.exe", 0, 0);
                        return;
                    }
                    else
                    {
                        // "SR" selects the selective mode in PrineRel; Restore All passes
                        // "RA".
                        string strParameter = "\"SR\"";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }
                }
                else if (Global.SwitchRestore == 1) //RestoreControl
                {
                    // Before the window opens, the Status key in the ExeProgress section of the
                    // INI at strRBExeProcessINI is set to an empty string. The delete override
                    // path does the same before it opens its own window.
                    INIFile INIProcess = new INIFile(strRBExeProcessINI);
                    INIProcess.IniWriteValue("ExeProgress", "Status", "");
                    CalbeZo.calbeZo dlg = new CalbeZo.calbeZo();
                    // Show is non-modal, so the handler returns at once while the CalbeZo window
                    // stays open.
                    dlg.Show();
                }
                else //call Old RBRestore.exe if SwitchRestore is none of the above
                {
                    // Any SwitchRestore value other than 0, 1 or 2, for example 5 or -1, ends up
                    // here and behaves exactly like the 0 branch.
                    Logs.WriteLog("calling RBRestore.exe for SelectiveRestore...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "RBRestore.exe";
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBRestore.exe", 0, 0);
                        return;
                    }
                    else
                    {

                        string strParameter = "";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the token write, the registry write or the launch ends up here
                // and is only logged.
                Logs.WriteLog("Excp(mnuSelectRestore_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Restores everything. The steps are the same as mnuSelectiveRestore_Click: token into
        /// BackupSetUp.ini, SwitchDelete set to False, then dispatch on SwitchRestore. The only
        /// difference is that both external programs get the quoted argument "RA".
        /// </summary>
        private void mnuRestoreAll_Click(object sender, EventArgs e)
        {
            try
            {
                Token.Mode = 2;
                string strToken = Token.GenerateToken();
                // Same token file and key as the selective restore, so whichever restore ran last
                // leaves its token there.
                INIFile BS = new INIFile(Common.AppendBS(Global.ClientDB) + "BackupSetUp.ini");
                BS.IniWriteValue("NGClient", "Token", strToken);
                BS = null;

                // Same registry flag as the selective restore; only mnuDelete_Click sets it to
                // "True".
                rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "SwitchDelete", "False");

                try
                {
                    // Same parsing rule as the selective restore: empty becomes 0, and unparsable
                    // text keeps the previous Global.SwitchRestore.
                    string res = rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "SwitchRestore", "0");
                    if (string.IsNullOrEmpty(res)) Global.SwitchRestore = 0;
                    else Global.SwitchRestore = Convert.ToInt32(res);
                }
                catch { }

                Logs.WriteLog("Global.SwitchRestore : " + Global.SwitchRestore.ToString(), 0, 0);

                // Dispatch: 0 and any value outside 0 to 2 run RBRestore.exe, 2 runs PrineRel.exe
                // and 1 opens the CalbeZo window.
                if (Global.SwitchRestore == 0) //call old RBRestore.exe
                {
                    Logs.WriteLog("calling RBRestore.exe for RestoreAll...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "RBRestore.exe";
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBRestore.exe", 0, 0);
                        return;
                    }
                    else
                    {
                        // The argument is passed with its quotes as part of the parameter string
                        // handed to Common.RunExternalExes.
                        string strParameter = "\"RA\"";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }

                }
                else if (Global.SwitchRestore == 2) //call PrineRel.exe
                {
                    Logs.WriteLog("calling PrineRel.exe for RestoreAll...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "PrineRel.exe";
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "PrineRel.exe", 0, 0);
                        return;
                    }
                    else
                    {
                        // PrineRel.exe gets the same "RA" argument as RBRestore.exe in this
                        // handler.
                        string strParameter = "\"RA\"";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }
                }
                else if (Global.SwitchRestore == 1) //RestoreControl
                {
                    // Same reset of ExeProgress/Status as the selective restore before the window
                    // is shown non-modally. No argument tells the window that this is a Restore
                    // All.
                    INIFile INIProcess = new INIFile(strRBExeProcessINI);
                    INIProcess.IniWriteValue("ExeProgress", "Status", "");
                    CalbeZo.calbeZo dlg = new CalbeZo.calbeZo();
                    dlg.Show();
                }
                else //call Old RBRestore.exe if SwitchRestore is none of the above
                {
                    // Fallback for values that are none of 0, 1 or 2; it is the same as the 0
                    // branch, including the "RA" argument.
                    Logs.WriteLog("calling RBRestore.exe for RestoreAll...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "RBRestore.exe";
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBRestore.exe", 0, 0);
                        return;
                    }
                    else
                    {

                        string strParameter = "\"RA\"";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSelectRestore_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Starts a delete. It reads OverrideDeleteExe from BackupSetUp.ini through the same
        /// INIFile instance that then stores the new token. Only the text "true", in any letter
        /// case, opens the in-process rbDeleteControl window. A missing, empty or other value runs
        /// RBDelete.exe. SwitchDelete is set to "True" before either path.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            string strOverrideDeleteExe = "";
            bool bIfOverrideDeleteExe = false;
            try
            {
                Token.Mode = 2;
                string strToken = Token.GenerateToken();
                INIFile BS = new INIFile(Common.AppendBS(Global.ClientDB) + "BackupSetUp.ini");
                // The value is read before the token is written. Both operations use the same
                // INIFile, which is released afterwards.
                strOverrideDeleteExe = BS.IniReadValue("NGClient", "OverrideDeleteExe");
                if (!string.IsNullOrEmpty(strOverrideDeleteExe))
                {
                    // ToLower makes the check case-insensitive, so "True" and "TRUE" both enable
                    // the override. A value such as "yes" does not.
                    if (strOverrideDeleteExe.ToLower() == "true")
                    {
                        bIfOverrideDeleteExe = true;
                    }
                }
                BS.IniWriteValue("NGClient", "Token", strToken);
                BS = null;


                // This "True" is the counterpart of the "False" written by both restore handlers.
                rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "SwitchDelete", "True");
                if (bIfOverrideDeleteExe)
                {
                    // Like the restore control branch, it empties ExeProgress/Status in the INI at
                    // strRBExeProcessINI before showing the window non-modally.
                    INIFile INIProcess = new INIFile(strRBExeProcessINI);
                    INIProcess.IniWriteValue("ExeProgress", "Status", "");
                    RBDeleteControl.rbDeleteControl dlg = new RBDeleteControl.rbDeleteControl();
                    dlg.Show();
                }
                else //Call RBDelete.exe
                {
                    Logs.WriteLog("calling RBDelete.exe for Delete...", 0, 0);
                    string strFileName = Common.AppendBS(Global.ClientDB) + "RBDelete.exe";
                    // A missing RBDelete.exe is only logged. SwitchDelete stays "True" and the new
                    // token stays in BackupSetUp.ini.
                    if (!Delimon.Win32.IO.File.Exists(strFileName))
                    {
                        Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "RBDelete.exe", 0, 0);
                        return;
                    }
                    else
                    {
                        string strParameter = "";
                        Common.RunExternalExes(strFileName, strParameter, "Normal");
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuDelete_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }


        /// <summary>
        /// Restore and Maximize on the top menu both call Win_Default_Location, so Maximize never
        /// sets WindowState to Maximized here.
        /// </summary>
        private void mnuTopRestore_Click(object sender, EventArgs e)
        {
            this.Win_Default_Location();
        }

        private void mnuTopMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void mnuTopMaximize_Click(object sender, EventArgs e)
        {
            this.Win_Default_Location();
        }

        /// <summary>
        /// Closes the main form after a Yes/No confirmation. CreateRecoveryDSK.ini is passed to
        /// Kill before the question is asked, so that step happens even when the user answers No.
        /// </summary>
        private void mnuTopClose_Click(object sender, EventArgs e)
        {
            if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "CreateRecoveryDSK.ini"))
            {
                Kill(Common.AppendBS(Global.ClientDB), "CreateRecoveryDSK.ini", false);
            }

            // The prompt text comes from the Mainform section of the language INI, with the
            // English text as the default when the key is missing.
            string strMSG65 = inifile.IniReadValue("Mainform", "strMSG65", "Are you sure you want to close the client?");
            DialogResult r = System.Windows.Forms.MessageBox.Show(strMSG65, Global.ProductName,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (r == DialogResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Left and right clicks on the icon both open mnuTop at the cursor position. The middle
        /// button and other buttons do nothing.
        /// </summary>
        private void pictureBoxIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.mnuTop.Show(Cursor.Position);
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.mnuTop.Show(Cursor.Position);
            }

        }

        /// <summary>
        /// Opens the preferences dialog. When LockMasterOverride is false, frmLogon must run first.
        /// Its success is judged only by whether it left a non-empty Global.mLoggedInPW, so closing
        /// the logon without a password skips preferences. Both paths show their forms modally.
        /// </summary>
        private void ToolStripbtnPreferences_Click(object sender, EventArgs e)
        {
            if (Global.LockMasterOverride == false)
            {
                frmLogon frm = new frmLogon();
                frm.ShowInTaskbar = false;
                frm.ShowDialog();
                if (!string.IsNullOrEmpty(Global.mLoggedInPW))
                {
                    // The main form is hidden only on this logon path, not on the override path.
                    // Nothing in this handler shows it again.
                    this.Hide();
                    frmpreferences preFrm = new frmpreferences();
                    preFrm.ShowInTaskbar = false;
                    preFrm.ShowDialog();
                }
            }
            else
            {
                frmpreferences preFrm = new frmpreferences();
                preFrm.ShowInTaskbar = false;
                preFrm.ShowDialog();
            }

            // The stored password is cleared after either path, so the next click asks for logon
            // again unless the override is set.
            Global.mLoggedInPW = string.Empty;
        }

        /// <summary>
        /// The toolbar button reuses the menu handler and passes its own sender and event args
        /// through unchanged.
        /// </summary>
        private void ToolStripbtnEditAutoselect_Click(object sender, EventArgs e)
        {
            mnuGlobalFilter_Click(sender, e);
        }

        /// <summary>
        /// Cancels an interrupted backup after an OK/Cancel prompt. Choosing OK clears the set's
        /// temporary data in this order: the set's TempDB databases, the .rbx files in the temp and
        /// cache folders, and the session INI. It then cancels the resume in the database and
        /// resets the resume flag. Last, it deletes the subfolders under Split in the temp folder.
        /// </summary>
        private void mnuCancelLast_Click(object sender, EventArgs e)
        {
            string strMsg = "";
            string strCaption = "";

            // The name of the subfolder of ClientDB that holds the per-set databases handled
            // below.
            string strMDB = "TempDB";

            try
            {
                // The message joins five localized strings with blank lines between them. Each
                // string has an English default for when its key is missing.
                strMsg = inifile.IniReadValue("MainForm", "strMSG4", "Cancel Backup") + ": " +
                    inifile.IniReadValue("MainForm", "strMSG38", " will quit the current backup and purge temporary files.") + Environment.NewLine +
                    Environment.NewLine +
                    inifile.IniReadValue("MainForm", "strMSG39", "If you wish to send the remaining files,") + Environment.NewLine +
                    inifile.IniReadValue("MainForm", "strMSG40", "cancel this and select Resume.") + Environment.NewLine +
                    Environment.NewLine +
                    inifile.IniReadValue("MainForm", "strMSG41", "Otherwise select OK to proceed");
                // The caption reuses the strMSG4 text with a question mark added.
                strCaption = inifile.IniReadValue("MainForm", "strMSG4", "Cancel Backup") + "?";

                if (System.Windows.Forms.MessageBox.Show(strMsg, strCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Kill receives the TempDB subfolder and a pattern built from the set ID. For
                    // example, StartupSetID 3 gives the pattern "3_*.mdb", which leaves files of
                    // other sets untouched.
                    Kill(Common.AppendBS(Global.ClientDB) + Common.AppendBS(strMDB), Global.StartupSetID + "_*.mdb", false);
                    // The same .rbx pattern is passed for the temp folder and, next, for the cache
                    // folder.
                    Kill(Common.AppendBS(mstrTempFolder), "*.rbx", false);

                    Kill(Common.AppendBS(mstrCacheFolder), "*.rbx", false);

                    // The session INI named by RBFILE_SessionINI in ClientDB is handed to Kill as
                    // well.
                    Kill(Common.AppendBS(Global.ClientDB), RBFILE_SessionINI, false);

                    // The database-side cancel and ResumeFlag(false) run only after all the file
                    // calls above have returned without an exception.
                    DBModule.CancelResumeBackup(Global.StartupSetID);
                    ResumeFlag(false);

                    try
                    {
                        // Only subdirectories of Split are removed, each one recursively. Files
                        // that sit directly in Split are kept. Any error here, such as a locked
                        // folder, is ignored, and the handler still counts as done.
                        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(Common.AppendBS(mstrTempFolder) + Common.AppendBS("Split"));
                        if (dir.Exists)
                        {
                            foreach (System.IO.DirectoryInfo subDir in dir.GetDirectories())
                                subDir.Delete(true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }


            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuCancelLast_Click ()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Requests a normal backup of the startup set without running it here. It disables the run
        /// menus, writes SetID, SetName, BTYPE "N" and C2D "False" to the NGRunBackup section at
        /// NGBackuprunINIPath, waits, then minimizes the form.
        /// </summary>
        private void mnuRunNow_Click(object sender, EventArgs e)
        {
            try
            {
                RunMenuEnabled(false);
                INIFile INIProcess = new INIFile(NGBackuprunINIPath);
                INIProcess.IniWriteValue("NGRunBackup", "SetID", Global.StartupSetID.ToString());
                INIProcess.IniWriteValue("NGRunBackup", "SetName", Global.StartupSetName.ToString());
                INIProcess.IniWriteValue("NGRunBackup", "BTYPE", "N");
                INIProcess.IniWriteValue("NGRunBackup", "C2D", "False");
                // Thread.Sleep blocks the UI thread for 5000 ms. The DoEvents calls before and
                // after it let pending window messages run, so the disabled menus repaint before
                // the pause and queued input is handled after it.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(5000);
                System.Windows.Forms.Application.DoEvents();
                this.WindowState = FormWindowState.Minimized;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuRunNow_Click ()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Requests a resume of the last backup. The steps match Run Now except that BTYPE is "R"
        /// and C2D is not written, so the C2D value left by an earlier request stays in the INI.
        /// </summary>
        private void mnuResumeLast_Click(object sender, EventArgs e)
        {
            try
            {
                RunMenuEnabled(false);
                INIFile INIProcess = new INIFile(NGBackuprunINIPath);
                INIProcess.IniWriteValue("NGRunBackup", "SetID", Global.StartupSetID.ToString());
                INIProcess.IniWriteValue("NGRunBackup", "SetName", Global.StartupSetName.ToString());
                // "R" here versus "N" in mnuRunNow_Click and mnuLocal_Click is the only request
                // field that tells a resume apart from a new backup.
                INIProcess.IniWriteValue("NGRunBackup", "BTYPE", "R");
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(5000);
                System.Windows.Forms.Application.DoEvents();
                this.WindowState = FormWindowState.Minimized;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuRunNow_Click ()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Picks the Copy to Disk folder and then requests a backup to it. nResult tracks the
        /// choice: 0 means no saved path yet, 2 means the saved path was rejected, and 1 means a
        /// folder is confirmed. The result is saved and the backup requested only when the loop
        /// ends with 1.
        /// </summary>
        private void mnuLocal_Click(object sender, EventArgs e)
        {
            try
            {
                string strMsg = "";
                String sFolder = "";
                Int32 nResult = 0;

                // This text is the start of every confirmation message built below.
                strMsg = inifile.IniReadValue("MainForm", "strMSG43", "The path you have chosen for the Copy to Disk backup is") + ":" + System.Environment.NewLine + System.Environment.NewLine;

                // With a saved C2DPath, the user confirms it first. Yes gives 1, so the loop below
                // ends at once and the saved path is reused. No gives 2, which forces a new folder
                // choice.
                if (!String.IsNullOrEmpty(Global.C2DPath))
                {
                    sFolder = Global.C2DPath;
                    strMsg = strMsg + Global.C2DPath + System.Environment.NewLine + System.Environment.NewLine;
                    strMsg = strMsg + inifile.IniReadValue("MainForm", "strMSG44", "Click Yes to Confirm, No to change.");
                    if (System.Windows.Forms.MessageBox.Show(strMsg, inifile.IniReadValue("MainForm", "strMSG45", "Copy to Disk"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        nResult = 1;
                    }
                    else { nResult = 2; }
                }

                // Repeats the folder choice until a folder is confirmed, the browser is cancelled
                // or an invalid folder is chosen.
                for (; ; )
                {
                    if (nResult == 1) { break; }

                    // Clearing sFolder makes a cancelled dialog look like an empty choice.
                    sFolder = "";

                    using (FolderBrowserDialog fbDialog = new FolderBrowserDialog())
                    {
                        DialogResult result = fbDialog.ShowDialog();
                        fbDialog.ShowNewFolderButton = true;
                        // A cancelled dialog or a blank path leaves sFolder empty.
                        if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbDialog.SelectedPath))
                            sFolder = fbDialog.SelectedPath;
                    }

                    // Cancelling the folder dialog ends the handler without saving anything, also
                    // when the saved path was rejected.
                    if (String.IsNullOrEmpty(sFolder)) { return; }

                    // The cache, temp, ClientDB and application startup folders cannot be Copy to
                    // Disk targets. AppendBS is applied to both sides, so "C:\Data" and "C:\Data\"
                    // count as the same folder.
                    if (Common.AppendBS(sFolder) == Common.AppendBS(mstrCacheFolder) ||
                        Common.AppendBS(sFolder) == Common.AppendBS(mstrTempFolder) ||
                        Common.AppendBS(sFolder) == Common.AppendBS(Global.ClientDB) ||
                        Common.AppendBS(sFolder) == Common.AppendBS(System.Windows.Forms.Application.StartupPath))
                    {
                        string strMSG46 = inifile.IniReadValue("MainForm", "strMSG46", "The folder or drive you have selected");
                        string strMSG47 = inifile.IniReadValue("MainForm", "strMSG47", "for Copy to Disk is invalid, please choose another");
                        strMsg = strMSG46 + "(" + sFolder + ")" + strMSG47;
                        System.Windows.Forms.MessageBox.Show(strMsg, inifile.IniReadValue("MainForm", "strMSG48", "Choose Copy to Disk Folder"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // break leaves nResult at 0 or 2, so after the warning nothing is saved
                        // and no backup is requested. The user has to pick the menu again.
                        break;
                    }

                    // A first-time choice (0) is confirmed in a dialog, and No goes back to the
                    // folder browser. After a rejected saved path (2), the new folder is accepted
                    // without another question.
                    if (nResult == 0)
                    {
                        // strMsg still holds the earlier text, and the new folder is added after
                        // it.
                        strMsg = strMsg + sFolder + System.Environment.NewLine + System.Environment.NewLine;
                        strMsg = strMsg + inifile.IniReadValue("MainForm", "strMSG44", "Click Yes to Confirm, No to change.");
                        if (System.Windows.Forms.MessageBox.Show(strMsg, inifile.IniReadValue("MainForm", "strMSG45", "Copy to Disk"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            nResult = 1;
                            break;
                        }
                    }
                    else { nResult = 1; break; }

                }

                // A confirmed folder is saved in three places: Global.C2DPath, the C2DPath
                // registry value and CopyToDiskPath in C2D.ini in ClientDB. The same backup
                // request as Run Now is then written, with C2D set to "True".
                if (nResult == 1)
                {
                    Global.C2DPath = sFolder;
                    rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", Global.C2DPath);
                    string fileC2D = Common.AppendBS(Global.ClientDB) + "C2D.ini";
                    INIFile INIC2D = new INIFile(fileC2D);
                    INIC2D.IniWriteValue("C2DPATH", "CopyToDiskPath", sFolder);

                    // This inner try only logs failures of the request. The folder has already
                    // been saved by then.
                    try
                    {
                        RunMenuEnabled(false);
                        INIFile INIProcess = new INIFile(NGBackuprunINIPath);
                        INIProcess.IniWriteValue("NGRunBackup", "SetID", Global.StartupSetID.ToString());
                        INIProcess.IniWriteValue("NGRunBackup", "SetName", Global.StartupSetName.ToString());
                        INIProcess.IniWriteValue("NGRunBackup", "BTYPE", "N");
                        INIProcess.IniWriteValue("NGRunBackup", "C2D", "True");
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(5000);
                        System.Windows.Forms.Application.DoEvents();
                        this.WindowState = FormWindowState.Minimized;
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog("Excp(mnuLocal_Click ()) - Ex : " + ex.Message.ToString(), 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuLocal_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Shows the diagnostics logon only when SendDiagnostics is not running and its program
        /// exists. If it is found running by either check, KillrbClient is called. When that
        /// returns true, the logon is shown without checking that SendDiagnostics.exe exists. When
        /// it returns false, nothing more happens.
        /// </summary>
        private void mnuSendDiagnostics_Click(object sender, EventArgs e)
        {
            bool bIsRunning = false;

            try
            {
                if (IsProcessOpen("SendDiagnostics"))
                {
                    bIsRunning = true;
                }
                else if (IsExeOpen("SendDiagnostics"))
                {
                    bIsRunning = true;
                }

                if (bIsRunning)
                {
                    if (KillrbClient("SendDiagnostics"))
                    {
                        bIsRunning = false;
                    }
                }
                else
                {
                    // This check runs only when no instance was found. A missing program is
                    // logged, and the flag is set so that the logon form is skipped.
                    if (!System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "SendDiagnostics.exe"))
                    {
                        Logs.WriteLog("SendDiagnostics.exe is not exist in application path.", 0, 0);
                        bIsRunning = true;
                    }
                }

                if (!bIsRunning)
                {
                    frmSendDiagLogon frm = new frmSendDiagLogon();
                    frm.ShowInTaskbar = false;
                    frm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSendDiagnostics_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Starts RBDBConvert.exe and then ends the client. It follows the same running, kill and
        /// missing-file checks as the diagnostics handler. After those, LoadSQLInstances must
        /// return true, otherwise frmmessageBox is shown and nothing starts. Once the converter has
        /// started, KillrbClient is called with "rbclient" and this form closes.
        /// </summary>
        private void mnuConvertDB_Click(object sender, EventArgs e)
        {
            bool bIsRunning = false;

            try
            {
                if (IsProcessOpen("RBDBConvert"))
                {
                    bIsRunning = true;
                }
                else if (IsExeOpen("RBDBConvert"))
                {
                    bIsRunning = true;
                }

                if (bIsRunning)
                {
                    if (KillrbClient("RBDBConvert"))
                    {
                        bIsRunning = false;
                    }
                }
                else
                {
                    if (!System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "RBDBConvert.exe"))
                    {
                        Logs.WriteLog("RBDBConvert.exe is not exist in application path.", 0, 0);
                        bIsRunning = true;
                    }
                }

                if (!bIsRunning)
                {
                    Process prc = new Process();
                    // On Windows versions with major number 6 or higher the process is started
                    // with the "runas" verb. Earlier versions start it without a verb.
                    if (System.Environment.OSVersion.Version.Major >= 6)
                        prc.StartInfo.Verb = "runas";

                    // This check happens after the Process object is created but before it is
                    // started, so a failure here starts nothing.
                    if (!LoadSQLInstances())
                    {
                        frmmessageBox frm = new frmmessageBox();
                        frm.ShowDialog();
                        return;
                    }

                    prc.StartInfo.FileName = Common.AppendBS(Global.ClientDB) + "RBDBConvert.exe";
                    prc.StartInfo.ErrorDialog = true;
                    prc.Start();
                    prc = null;

                    // This call and the Close that follows run only after Start has returned. If
                    // Start throws, the catch logs it and the client stays open.
                    KillrbClient("rbclient");

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuConvertDB_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Fills PrintFormInformation and shows frmPrintform modally. The encryption label comes
        /// from Preferences.EncryptMethod, except when RetailVersion is 1, where it is always AES
        /// 128-bit. A method value of 1, or any value not listed, leaves the label empty, and the
        /// form then shows "N/A". Each text field falls back to "N/A" when empty.
        /// </summary>
        private void mnuChangeKey_Click(object sender, EventArgs e)
        {
            string strEncryptionMethod = "";

            if (Global.RetailVersion == 1)
            {
                    strEncryptionMethod = "AES [128-bit]";
            }
            else
            {
                // The comparisons use ToString, so they match on the text of the value, for
                // example 5 becomes "5".
                if (Preferences.EncryptMethod.ToString() == "0")
                {
                    strEncryptionMethod = "DES [8.2 Compatible]";
                }
                else if (Preferences.EncryptMethod.ToString() == "2")
                {
                    strEncryptionMethod = "DES [8.3 Standard]";
                }
                else if (Preferences.EncryptMethod.ToString() == "3")
                {
                    strEncryptionMethod = "TDES [Triple-DES]";
                }
                else if (Preferences.EncryptMethod.ToString() == "4")
                {
                    strEncryptionMethod = "Blowfish [Variable-Key]";
                }
                else if (Preferences.EncryptMethod.ToString() == "5")
                {
                    strEncryptionMethod = "AES [128-bit]";
                }
                else if (Preferences.EncryptMethod.ToString() == "6")
                {
                    strEncryptionMethod = "AES [192-bit]";
                }
                else if (Preferences.EncryptMethod.ToString() == "7")
                {
                    strEncryptionMethod = "AES 256-bit [Most Secure but slowest]";
                }
            }
            // The label is also kept in Global.strEncryptionMethod, where it stays empty when no
            // case matched.
            Global.strEncryptionMethod = strEncryptionMethod;
            PrintFormInformation.UserName = !string.IsNullOrEmpty(Preferences.FTPLogin) ? Preferences.FTPLogin : "N/A";
            PrintFormInformation.Password = !string.IsNullOrEmpty(Preferences.FTPPassword) ? Preferences.FTPPassword : "N/A";
            PrintFormInformation.EncryptionKeyAscii = !string.IsNullOrEmpty(Preferences.EncryptPW) ? Preferences.EncryptPW : "N/A";
            // The hex form is taken from EncryptPW directly, without the "N/A" fallback used for
            // the ASCII form.
            PrintFormInformation.EncryptionKeyHex = RKey.String2Hex(Preferences.EncryptPW);
            PrintFormInformation.AccountGroup = !string.IsNullOrEmpty(Preferences.Authentication) ? Preferences.Authentication : "N/A";
            PrintFormInformation.EncryptionMethod = !string.IsNullOrEmpty(strEncryptionMethod) ? strEncryptionMethod : "N/A";

            try
            {
                // The date and the time are joined by ten spaces, for example month/day/year, then
                // hours:minutes:seconds with AM or PM. If formatting throws, the default DateTime
                // text is used.
                PrintFormInformation.DateAndTime = DateTime.Now.ToString("MM/dd/yyyy") +
                   "          " + DateTime.Now.ToString("hh:mm:ss tt");
            }
            catch (Exception)
            {
                PrintFormInformation.DateAndTime = DateTime.Now.ToString();
            }

            frmPrintform frm = new frmPrintform();
            frm.ShowInTaskbar = false;
            frm.ShowDialog();

            // Cleared after the print form closes, as in the preferences handler.
            Global.mLoggedInPW = string.Empty;
        }

        private void cmbbackupset_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts MSync\RBManualSync.exe with the quoted argument "0". If
        /// DBModule.CheckSplitDataExist reports split data, it shows ManualSyncMsg with a single OK
        /// button instead, logs the refusal when OK is returned, and starts nothing. Sync 1 and 2
        /// differ only in the argument.
        /// </summary>
        private void mnuRunSynch0_Click(object sender, EventArgs e)
        {
            if (DBModule.CheckSplitDataExist())
            {
                dlgManualSync = System.Windows.Forms.MessageBox.Show(ManualSyncMsg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (dlgManualSync == DialogResult.OK)
                {
                    Logs.WriteLog("Cannot Run RBManualSync, Chunk files exist in database.", 0, 0);
                }
            }
            else
            {
                // The program is looked up in the MSync subfolder of ClientDB, not in ClientDB
                // itself.
                string strFileName = Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe";
                if (!Delimon.Win32.IO.File.Exists(strFileName))
                {
                    Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe", 0, 0);
                    return;
                }
                else
                {
                    string strParam = "\"0\"";
                    Common.RunExternalExes(strFileName, strParam, "Normal");
                }
            }
        }

        /// <summary>
        /// Same checks as mnuRunSynch0_Click; the argument passed is "1".
        /// </summary>
        private void mnuRunSynch1_Click(object sender, EventArgs e)
        {
            if (DBModule.CheckSplitDataExist())
            {
                dlgManualSync = System.Windows.Forms.MessageBox.Show(ManualSyncMsg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (dlgManualSync == DialogResult.OK)
                {
                    Logs.WriteLog("Cannot Run RBManualSync, Chunk files exist in database.", 0, 0);
                }
            }
            else
            {
                string strFileName = Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe";
                if (!Delimon.Win32.IO.File.Exists(strFileName))
                {
                    Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe", 0, 0);
                    return;
                }
                else
                {
                    string strParam = "\"1\"";
                    Common.RunExternalExes(strFileName, strParam, "Normal");
                }

            }
        }

        /// <summary>
        /// Same checks as mnuRunSynch0_Click; the argument passed is "2".
        /// </summary>
        private void mnuRunSynch2_Click(object sender, EventArgs e)
        {
            if (DBModule.CheckSplitDataExist())
            {
                dlgManualSync = System.Windows.Forms.MessageBox.Show(ManualSyncMsg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (dlgManualSync == DialogResult.OK)
                {
                    Logs.WriteLog("Cannot Run RBManualSync, Chunk files exist in database.", 0, 0);
                }
            }
            else
            {
                string strFileName = Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe";
                if (!Delimon.Win32.IO.File.Exists(strFileName))
                {
                    Logs.WriteLog("Cannot Run. File not exists: " + Common.AppendBS(Global.ClientDB) + "MSync\\RBManualSync.exe", 0, 0);
                    return;
                }
                else
                {
                    string strParam = "\"2\"";
                    Common.RunExternalExes(strFileName, strParam, "Normal");
                }

            }
        }

        /// <summary>
        /// The three auto-select menu items differ only in the value they pass to
        /// ChangeListAutoSelect: this one passes 2, Exl passes 1 and Clr passes 0.
        /// </summary>
        private void mnuSelectASInc_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeListAutoSelect(2);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSelectASInc_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        private void mnuSelectASExl_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeListAutoSelect(1);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSelectASExl_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        private void mnuSelectASClr_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeListAutoSelect(0);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSelectASClr_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Deletes the user type whose key is stored in the menu item's Tag, then refreshes the
        /// file view. The finally block resets the status bar to the localized "Ready" text whether
        /// or not the delete threw. A null Tag makes ToString throw, and the catch only logs it.
        /// </summary>
        private void mnuASUserDel_Click(object sender, EventArgs e)
        {
            try
            {
                CBUSet.DeleteUserType((mnuASUserDel.Tag).ToString());
                filevw.RefreshView();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuASUserDel_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            }
        }

        /// <summary>
        /// Opens dlgAddTypes in edit or add mode. The mode depends only on whether the first four
        /// characters of the menu text are "Edit". In edit mode the name is looked up from the Tag
        /// and its extension, and the extension list is read back by that name. In add mode the
        /// name starts empty and the extension comes from the Tag.
        /// </summary>
        private void mnuASUser_Click(object sender, EventArgs e)
        {
            // Reset before the try block, so an exception during the lookup still leaves the flag
            // false for the next use of the dialog.
            dlgAddTypes.bEditMode = false;
            try
            {
                if ((Common.Left(mnuASUser.Text, 4)) == "Edit")
                {
                    dlgAddTypes.bEditMode = true;
                    dlgAddTypes.txtFileName.Text = CBUSet.UserTypeName("USER_TYPE", (mnuASUser.Tag).ToString(), Common.FileExtOnly((mnuASUser.Tag).ToString()), 1);
                    dlgAddTypes.txtExtension.Text = CBUSet.UserTypeData(dlgAddTypes.txtFileName.Text.ToString());
                }
                else
                {
                    dlgAddTypes.txtFileName.Text = "";
                    dlgAddTypes.txtExtension.Text = Common.FileExtOnly((mnuASUser.Tag).ToString());
                }

                // The file view is refreshed after the modal dialog closes, whether the user saved
                // or cancelled.
                dlgAddTypes.ShowDialog();
                filevw.RefreshView();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuASUser_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            }
        }

        /// <summary>
        /// When the folder tree initializes, it sets up the overlays, turns off node renaming and
        /// selects the first node. Any error is only logged.
        /// </summary>
        private void folderView1_Initialize(object sender, LogicNP.FolderViewControl.InitializeEventArgs e)
        {
            try
            {
                SetupOverlays_Folder();
                folderView1.AllowNodeRenaming = false;
                folderView1.SelectedNode = folderView1.GetFirstNode();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_Initialize(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }

        }

        private void folderView1_CustomContextMenuItemSelect(object sender, FolderViewCustomContextMenuItemSelectEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_CustomContextMenuItemSelect(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
    }
}
