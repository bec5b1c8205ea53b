/*
 * Drives the Next button of a restore wizard. While bWebRestoreInitialStage is set, a click mostly
 * just switches group boxes and prefills server fields. Otherwise, or when no branch clears
 * bdesKey, it validates input, derives the key and runs one of several restore routines, chosen by
 * bLocalRestore, the Access or SQL radio buttons and Manager.sCommArg. Each routine returns a
 * database path, the text "Error" or null. A path left in strFinalMDB leads to writing the Login
 * section of the INI at Manager.iniConfigDBpath and ResetRControl.ini, clearing restore flags in
 * that database, starting RBRestore.exe, and then closing or restarting.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace garleRix
{
    public partial class frmEncryptionKey : Form
    {
        /// <summary>
        /// Everything runs inside one outer try. Any exception that escapes the inner handlers is
        /// logged under btnNext_Click(), and the click ends with the form in whatever state it had
        /// reached.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // strFinalMDB carries the restore result: a database file path, the marker "Error", or
            // null. Each branch that handles "Error" resets it to null, so the hand-over block
            // further down is skipped even if CloseApp returns.
            string strFinalMDB = null;
            // bdesKey starts true, meaning this click should run the restore. Every branch that
            // only moves the wizard to another screen clears it, and the restore runs only if it
            // is still true after the stage handling below.
            bool bdesKey = true;
            try
            {

                // During the initial stage the click reads the restore-source choice: manual entry
                // or a key file. If neither radio button is checked, nothing here changes and
                // bdesKey stays true, so the click goes straight on to validation.
                if (bWebRestoreInitialStage)
                {
                    //For Web Restore
                    if (rdManualBtn.Checked)
                    {
                        // Manual entry always ends in a screen change. A local restore shows both
                        // the input and restore groups and hides the FTP group. A remote restore
                        // hides the input group and shows the FTP settings to fill in.
                        bdesKey = false;
                        if (bLocalRestore)
                        {
                            grpInput.Visible = true;
                            grpRestore.Visible = true;
                            bsNewDR = true;
                            gbFTP.Visible = false;

                        }
                        else
                        {
                            grpRestore.Visible = true;
                            grpInput.Visible = false;
                            bsNewDR = true;
                            gbFTP.Visible = true;

                            // In DR mode the FTP boxes are prefilled from the client's own
                            // backup.mdb, found through the ClientDB value under the settings key
                            // in the local machine hive. Other modes read ServerConfig.ini beside
                            // the executable instead.
                            if (Manager.sCommArg == "DR")
                            {
                                // OpenBaseKey opens the local
                                // machine's hive.
                                RegistryKey LocMachineHive = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                                // OpenSubKey returns null when the key is absent. The GetValue
                                // call below then throws, the empty catch swallows it, and sFolder
                                // stays empty for the path built next.
                                RegistryKey MainKey = LocMachineHive.OpenSubKey(@"Software\Quantum Tech, Inc.\Remote Backup\Settings");
                                string sFolder = "";
                                try
                                {
                                    sFolder = MainKey.GetValue("ClientDB").ToString();
                                }
                                catch (Exception)
                                {
                                }
                                string strMyAccessPath = Manager.AppendBS(sFolder) + "backup.mdb";

                                // The database is opened only if the file exists; otherwise the
                                // FTP boxes keep their current text.
                                if (System.IO.File.Exists(strMyAccessPath))
                                {
                                    try
                                    {
                                        string strAccessCon = "";
                                        string strQuery = "";
                                        DataTable tblAccessResult = new DataTable();

                                        strAccessCon = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + strMyAccessPath;
                                        strQuery = "Select ServerURL, FTPLogin, FTPPassword, FTPPort, Authentication from Preferences";
                                        using (OleDbConnection Con = new OleDbConnection(strAccessCon))
                                        {
                                            OleDbCommand oCmd = new OleDbCommand(strQuery, Con);
                                            Con.Open();
                                            OleDbDataAdapter oDa = new OleDbDataAdapter();
                                            oDa.SelectCommand = oCmd;
                                            oDa.Fill(tblAccessResult);
                                            Con.Close();
                                            oDa = null;
                                            oCmd = null;
                                            // Only the first row is used. The server URL and
                                            // account group are stored encrypted and pass through
                                            // DecryptString, while the port is copied as stored.
                                            // An empty table leaves the boxes untouched. Any
                                            // failure in the open, query or decryption is logged,
                                            // and boxes set before the failure keep their new
                                            // text.
                                            if (tblAccessResult != null && tblAccessResult.Rows.Count > 0)
                                            {
                                                txtFTPURL.Text = DecryptString(tblAccessResult.Rows[0]["ServerURL"].ToString());
                                                txtFTPPort.Text = tblAccessResult.Rows[0]["FTPPort"].ToString();
                                                txtFTPAccountGroup.Text = DecryptString(tblAccessResult.Rows[0]["Authentication"].ToString());
                                            }
                                        }

                                    }
                                    catch (Exception exp)
                                    {
                                        rbManager.WriteLog("Error in GetPrefrences for Decrypt - " + exp.Message.ToString(), 0);
                                    }
                                }

                                string strPType = "";
                                try
                                {
                                    strPType = MainKey.GetValue("PType").ToString();
                                    rbManager.WriteLog("PType : " + strPType, 0);
                                    // PType "2" offers both SQL Server and Access as the restore
                                    // target; any other value hides the SQL option. Access is
                                    // preselected either way. A missing key or value throws inside
                                    // the try and leaves both radio buttons as they were.
                                    if (strPType == "2")
                                    {
                                        rbSQL.Visible = true;
                                        rbAccess.Visible = true;
                                        rbAccess.Checked = true;
                                    }
                                    else
                                    {
                                        rbSQL.Visible = false;
                                        rbAccess.Visible = true;
                                        rbAccess.Checked = true;
                                    }
                                }
                                catch (Exception)
                                {
                                }


                            }
                            else
                            {
                                string sRsControlIniLoca;
                                sRsControlIniLoca = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini");
                                // Outside DR mode the server address and port come from the Server
                                // section of ServerConfig.ini. They are kept in strFTPURL and
                                // strFTPPort, and only non-empty values overwrite the text boxes,
                                // so a blank entry keeps what is already shown.
                                if (File.Exists(sRsControlIniLoca))
                                {
                                    strFTPURL = ReadString("Server", "Server", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                                    strFTPPort = ReadString("Server", "Port", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                                    if (strFTPURL != "")
                                    {
                                        txtFTPURL.Text = strFTPURL;
                                    }
                                    if (strFTPPort != "")
                                    {
                                        txtFTPPort.Text = strFTPPort;
                                    }
                                }
                            }


                        }

                        // Both manual-entry paths end the initial stage here and enable Back. The
                        // next click therefore skips the stage handling and, with bsNewDR now
                        // true, heads for validation and restore.
                        grpWebInput.Visible = false;
                        bWebRestoreInitialStage = false;
                        btnBack.Visible = true;
                    }
                    else if (rdBtnKeyFile.Checked)
                    {
                        // An empty key file location stops the click with a message. The return
                        // leaves every flag unchanged, so the user stays on the same screen.
                        if (txtWebKeyLocation.Text == null || txtWebKeyLocation.Text == "")
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg76", "Please select a valid key file location"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                            return;
                        }
                        // With a key file, a local restore switches to the input and restore
                        // groups and hides FTP. A remote restore switches screens only while
                        // bsNewDR is false. Once bsNewDR is set, bdesKey stays true and the click
                        // proceeds to the restore with the initial-stage flag still set.
                        if (bLocalRestore)
                        {
                            bLocalStep1 = true;
                            bdesKey = false;
                            grpInput.Visible = true;
                            grpRestore.Visible = true;
                            grpWebInput.Visible = false;
                            grpProgress.Visible = false;
                            btnBack.Visible = true;
                            bWebRestoreInitialStage = false;
                            gbFTP.Visible = false;
                            bsNewDR = true;
                        }
                        else if (!bsNewDR)
                        {
                            bsNewDR = true;
                            bLocalStep1 = true;
                            bdesKey = false;
                            grpRestore.Visible = true;
                            grpInput.Visible = false;
                            grpWebInput.Visible = false;
                            grpProgress.Visible = false;
                            btnBack.Visible = true;
                            bWebRestoreInitialStage = false;
                        }
                    }
                }
                else if (!bsNewDR)
                {
                    // Outside the initial stage, a click with bsNewDR false only opens the restore
                    // group and sets bsNewDR. Any later click keeps bdesKey set and runs the
                    // restore.
                    bsNewDR = true;
                    bLocalStep1 = true;
                    bdesKey = false;
                    grpRestore.Visible = true;
                    grpInput.Visible = false;
                    grpWebInput.Visible = false;
                    grpProgress.Visible = false;
                    btnBack.Visible = true;
                    bWebRestoreInitialStage = false;
                    gbFTP.Visible = false;
                }

                // OverrideDR.INI in the executable's folder is read only on clicks that switch
                // screens, never on a click that runs the restore.
                if (!bdesKey)
                {
                    string Dir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                    Dir = rbManager.AppendBS(Dir) + "OverrideDR.INI";

                    if (File.Exists(Dir))
                    {

                        ReadOverrideDR(Dir);

                    }
                }
                if (bdesKey)
                {
                    // ValidateInput gates everything below except the TaskSch.ini step at the end,
                    // which runs in DR mode whether or not validation passed.
                    if (ValidateInput())
                    {
                        try
                        {
                            string sDrive = "";
                            try
                            {
                                // The config database folder becomes a Temp folder on the drive of
                                // the temp location: "D:\RBWork" gives "D:" and then "D:\Temp",
                                // which is created if missing. A location shorter than two
                                // characters makes Substring throw. sDrive then stays empty, the
                                // Exists check fails, and Manager.iniConfigDBLoca keeps its
                                // previous value.
                                sDrive = frmMyServer.txtTempLocation.Text.Trim().Substring(0, 2);
                                sDrive = sDrive + "\\Temp";
                                if (!Directory.Exists(sDrive))
                                {
                                    Directory.CreateDirectory(sDrive);
                                }
                            }
                            catch (Exception)
                            {

                            }
                            if (Directory.Exists(sDrive))
                            {
                                Manager.iniConfigDBLoca = rbManager.AppendBS(sDrive);
                            }

                        }
                        catch (Exception)
                        {
                        }


                        //To validate DR FTP settings, DB settings in grpInput section
                        if (ValidateFieldforDR() && SQLValidation())
                        {
                            // Both checks must pass before any restore starts. The chosen database
                            // settings go into the shared Manager fields first. For Access only
                            // the type is set here, and the path is filled in from the restore
                            // result.
                            if (rbSQL.Checked)
                            {
                                Manager.DBType = (int)Manager.rbDBType.SQLServer;
                                Manager.DBServer = cmbListofInstances.Text.Trim();
                                Manager.DBName = txtSQLDatabase.Text.Trim();
                                Manager.DBUser = txtSQLUsername.Text.Trim();
                                Manager.DBPass = txtSQLPassword.Text.Trim();
                                Manager.DBPath = txtSQLDataFilePath.Text.Trim();
                            }
                            else
                            {
                                Manager.DBType = (int)Manager.rbDBType.MSAccess;
                            }

                            // bStarted records that a restore has begun. From here only the
                            // progress group stays visible, and Next and Back are hidden.
                            bStarted = true;

                            grpInput.Visible = false;
                            grpRestore.Visible = false;
                            grpWebInput.Visible = false;
                            grpProgress.Visible = true;
                            btnNext.Visible = false;
                            btnBack.Visible = false;

                            // The log name is "RestoreLog.log_" followed by month, day, year,
                            // hour, minute and second, then ".log". The "00" format pads to at
                            // least two digits, so month 4 becomes "04" while a four-digit year
                            // stays four digits.
                            string sLogFilename = "RestoreLog.log_" + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Year.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00") + ".log";
                            // The log path, file and level are set before the first WriteLog call
                            // of the restore.
                            Manager.LogPath = getRestoreLogPath();
                            Manager.LogFile = Path.Combine(Manager.LogPath, sLogFilename);
                            Manager.LogLevel = 3;
                            rbManager.WriteLog("WELCOME", 0);
                            this.Cursor = Cursors.WaitCursor;
                            try
                            {
                                string sKey = "";
                                bool bUseFile = false;
                                // txtEncryptionKey is used when it has text; otherwise txtKey is
                                // used. In hex format the text is converted by ConvertKeytoText
                                // and bUseFile is true. If the conversion throws, the raw text is
                                // used and bUseFile is false. Without hex format the raw text is
                                // used, with bUseFile true.
                                if (rbHexFormat.Checked)
                                {
                                    try
                                    {
                                        if (txtEncryptionKey.Text != "")
                                            sKey = rbManager.ConvertKeytoText(txtEncryptionKey.Text);
                                        else
                                            sKey = rbManager.ConvertKeytoText(txtKey.Text);
                                        bUseFile = true;
                                    }
                                    catch (Exception)
                                    {
                                        if (txtEncryptionKey.Text != "")
                                            sKey = txtEncryptionKey.Text;
                                        else
                                            sKey = txtKey.Text;
                                        bUseFile = false;
                                    }
                                }
                                else
                                {
                                    if (txtEncryptionKey.Text != "")
                                        sKey = txtEncryptionKey.Text;
                                    else
                                        sKey = txtKey.Text;
                                    bUseFile = true;
                                }


                                // With DR logging on, each key box is logged only as empty or
                                // "****", never with its contents. The local flag and the override
                                // encryption method and root are logged alongside.
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("Next => bLocalRestore - " + bLocalRestore, 0);
                                    rbManager.WriteLog("Next => txtKey - " + (string.IsNullOrEmpty(txtKey.Text) ? "" : "****"), 0);
                                    rbManager.WriteLog("Next => txtEKey - " + (string.IsNullOrEmpty(txtEKey.Text) ? "" : "****"), 0);
                                    rbManager.WriteLog("Next => txtEncryptionKey - " + (string.IsNullOrEmpty(txtEncryptionKey.Text) ? "" : "****"), 0);
                                    rbManager.WriteLog("Next => txtEnKey - " + (string.IsNullOrEmpty(txtEnKey.Text) ? "" : "****"), 0);
                                    rbManager.WriteLog("Next => EncMethod - " + rbManager.iOverrideEncMethod, 0);
                                    rbManager.WriteLog("Next => ORoot - " + rbManager.strOverrideRoot, 0);
                                }
                                if (bLocalRestore)
                                {
                                    // A local restore derives the key again, this time from
                                    // rbAscii instead of rbHexFormat, and that result replaces the
                                    // one computed above. Not ASCII means convert, with the same
                                    // fallback to the raw text and bUseFile false.
                                    if (!(rbAscii.Checked))
                                    {
                                        try
                                        {
                                            if (txtEncryptionKey.Text != "")
                                                sKey = rbManager.ConvertKeytoText(txtEncryptionKey.Text);
                                            else
                                                sKey = rbManager.ConvertKeytoText(txtKey.Text);
                                            bUseFile = true;
                                        }
                                        catch (Exception)
                                        {
                                            if (txtEncryptionKey.Text != "")
                                                sKey = txtEncryptionKey.Text;
                                            else
                                                sKey = txtKey.Text;
                                            bUseFile = false;
                                        }
                                    }
                                    else
                                    {
                                        if (txtEncryptionKey.Text != "")
                                            sKey = txtEncryptionKey.Text;
                                        else
                                            sKey = txtKey.Text;
                                        bUseFile = true;
                                    }
                                    if (rbSQL.Checked)
                                    {
                                        // For SQL Server the override encryption method is passed
                                        // only when it is positive. Zero or a negative value
                                        // passes 0, so 3 stays 3 and -1 becomes 0.
                                        if (rbManager.iOverrideEncMethod > 0)
                                            strFinalMDB = DoServerDisaster_SQL(frmMyServer.txtTempLocation.Text, txtRoot.Text, sKey, bUseFile, rbManager.iOverrideEncMethod, gFTPTimeout.ToString(), gbForcePassive, cmbListofInstances.Text, txtSQLDatabase.Text, txtSQLUsername.Text, txtSQLPassword.Text, txtSQLDataFilePath.Text, txtEncryptionKey.Text);
                                        else
                                            strFinalMDB = DoServerDisaster_SQL(frmMyServer.txtTempLocation.Text, txtRoot.Text, sKey, bUseFile, 0, gFTPTimeout.ToString(), gbForcePassive, cmbListofInstances.Text, txtSQLDatabase.Text, txtSQLUsername.Text, txtSQLPassword.Text, txtSQLDataFilePath.Text, txtEncryptionKey.Text);

                                        // On the "Error" result the message points the user to
                                        // rbbackup.bak in the temp location for a manual restore,
                                        // then the application closes.
                                        if (strFinalMDB == "Error")
                                        {
                                            strFinalMDB = null;

                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg122", "Unable to restore database.") + Environment.NewLine + getcultureText(rbManager.langfile, "DR", "sMsg123", "Please try a manual restore using the database file") + " 'rbbackup.bak'" + getcultureText(rbManager.langfile, "DR", "sMsg124", "from the temp location") + " (" + frmMyServer.txtTempLocation.Text + ")", getcultureText(rbManager.langfile, "DR", "lblHeader", "Disaster Recovery"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            CloseApp();
                                        }
                                    }
                                    else
                                    {
                                        // The Access local restore forces log level 3 and
                                        // developer logging before the call and always passes 0 as
                                        // the encryption method. A non-error result becomes
                                        // Manager.DBPath.
                                        Manager.LogLevel = 3;
                                        Manager.DevLog = "TRUE";
                                        strFinalMDB = DoServerDisaster_Access(frmMyServer.txtTempLocation.Text, txtRoot.Text, sKey, bUseFile, 0, gFTPTimeout.ToString(), gbForcePassive, txtEncryptionKey.Text);
                                        if (strFinalMDB == "Error")
                                        {
                                            strFinalMDB = null;

                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg77", "Restore Failed!"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                            CloseApp();
                                        }
                                        else
                                        {
                                            Manager.DBPath = strFinalMDB;
                                        }
                                    }
                                }
                                else
                                {
                                    // Remote restores in the DR, empty, Web, Disk and Ser modes go
                                    // through DoDisaster_Access or DoDisaster_SQL with the FTP
                                    // details from the form. Any other mode falls through to
                                    // DoServerDisaster, which takes no form values.
                                    if (Manager.sCommArg == "DR" || Manager.sCommArg == "" || Manager.sCommArg == "Web" || Manager.sCommArg == "Disk" || Manager.sCommArg == "Ser")
                                    {
                                        // The ClientDB folder is looked up again. It locates
                                        // rbClient.exe and, for Access, the place to copy the
                                        // recovered backup.mdb. A missing key or value leaves the
                                        // folder empty.
                                        RegistryKey LocMachineHive = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                                        RegistryKey MainKey = LocMachineHive.OpenSubKey(@"Software\Quantum Tech, Inc.\Remote Backup\Settings");
                                        string sFolder = "";
                                        try
                                        {
                                            sFolder = MainKey.GetValue("ClientDB").ToString();
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        string sABRExe = Manager.AppendBS(sFolder) + "rbClient.exe";

                                        if (rbAccess.Checked)
                                        {
                                            strFinalMDB = DoDisaster_Access(frmMyServer.txtTempLocation.Text, txtFTPUser.Text, sKey, bUseFile, 0, gFTPTimeout.ToString(), gbForcePassive, txtFTPURL.Text, txtFTPPort.Text, txtFTPUser.Text, txtFTPPassword.Text, txtFTPAccountGroup.Text, txtKey.Text);

                                            // In the empty and Web modes an Access result only
                                            // becomes Manager.DBPath and flows on to the common
                                            // hand-over below. In DR, Disk and Ser modes the
                                            // result is handled here and strFinalMDB is then
                                            // cleared, so the common hand-over does not run for
                                            // them.
                                            if (Manager.sCommArg == "" || Manager.sCommArg == "Web")
                                            {
                                                if (strFinalMDB == "Error")
                                                {
                                                    strFinalMDB = null;

                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg77", "Restore Failed!"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    CloseApp();
                                                }
                                                else
                                                {
                                                    Manager.DBPath = strFinalMDB;
                                                }
                                            }
                                            else
                                            {
                                                if (strFinalMDB == "Error")
                                                {
                                                    strFinalMDB = null;

                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg78", "Recovery Failed!"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    CloseApp();
                                                }
                                                else
                                                {
                                                    Manager.DBPath = strFinalMDB;
                                                }
                                                if (strFinalMDB != null)
                                                {
                                                    if (File.Exists(strFinalMDB))
                                                    {
                                                        // The recovered file overwrites backup.mdb in the
                                                        // ClientDB folder. Disk and Ser then start
                                                        // RBRestore.exe from the parent of the startup
                                                        // folder. DR instead flags TaskSch.ini and starts
                                                        // rbClient.exe when it exists.
                                                        File.Copy(strFinalMDB, Manager.AppendBS(sFolder) + @"backup.mdb", true);

                                                        if (Manager.sCommArg == "Web" || Manager.sCommArg == "Disk" || Manager.sCommArg == "Ser")
                                                        {
                                                            rbManager.WriteLog("Process.Start()18...", 0);
                                                            string strAppPath = Application.StartupPath;
                                                            // LastIndexOf('\\') trims the last folder: a startup
                                                            // path of C:\App\Bin yields C:\App, and
                                                            // RBRestore.exe is expected there.
                                                            strAppPath = strAppPath.Substring(0, strAppPath.LastIndexOf('\\'));
                                                            strAppPath = rbManager.AppendBS(strAppPath) + "RBRestore.exe";
                                                            try
                                                            {
                                                                // If the start fails with exactly the message "The
                                                                // system cannot find the file specified", the same
                                                                // start is tried once more; any other exception is
                                                                // dropped. A failure of the retry escapes to the
                                                                // catch around the restore, which logs it.
                                                                System.Diagnostics.Process.Start(strAppPath, Manager.iniConfigDBpath);
                                                                CloseApp();
                                                            }
                                                            catch (Exception exc)
                                                            {
                                                                if (exc.Message.ToString() == "The system cannot find the file specified")
                                                                {
                                                                    System.Diagnostics.Process.Start(strAppPath, Manager.iniConfigDBpath);
                                                                    CloseApp();
                                                                }
                                                            }
                                                            rbManager.WriteLog("Process.End()19...", 0);
                                                        }
                                                        else
                                                        {
                                                            if (File.Exists(sABRExe))
                                                            {
                                                                // TaskSch.ini in gLogFolder is deleted first, then
                                                                // Status True is written under Schedlue before
                                                                // rbClient.exe is started.
                                                                string sPath = Manager.AppendBS(gLogFolder) + "TaskSch.ini";

                                                                if (File.Exists(sPath))
                                                                {
                                                                    File.Delete(sPath);
                                                                }
                                                                IniFile PrefIni = new IniFile(sPath);
                                                                PrefIni.IniWriteValue("Schedlue", "Status", "True");

                                                                System.Diagnostics.Process.Start(sABRExe);
                                                                CloseApp();
                                                            }
                                                        }

                                                    }
                                                    strFinalMDB = null;

                                                }
                                            }
                                        }
                                        else
                                        {
                                            // In the empty, Web, Disk and Ser modes only the
                                            // "Error" result is handled here, and a path continues
                                            // to the common hand-over. In DR mode any non-null
                                            // result starts rbClient.exe when present and then
                                            // clears strFinalMDB. An "Error" result first shows a
                                            // message naming support and calls CloseApp.
                                            strFinalMDB = DoDisaster_SQL(frmMyServer.txtTempLocation.Text, txtFTPUser.Text, sKey, bUseFile, 0, gFTPTimeout.ToString(), gbForcePassive, txtFTPURL.Text, txtFTPPort.Text, txtFTPUser.Text, txtFTPPassword.Text, txtFTPAccountGroup.Text, cmbListofInstances.Text, txtSQLDatabase.Text, txtSQLUsername.Text, txtSQLPassword.Text, txtSQLDataFilePath.Text, txtKey.Text);

                                            if (Manager.sCommArg == "" || Manager.sCommArg == "Web" || Manager.sCommArg == "Disk" || Manager.sCommArg == "Ser")
                                            {
                                                if (strFinalMDB == "Error")
                                                {
                                                    strFinalMDB = null;

                                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg122", "Unable to restore database.") + Environment.NewLine + getcultureText(rbManager.langfile, "DR", "sMsg123", "Please try a manual restore using the database file") + " 'rbbackup.bak'" + getcultureText(rbManager.langfile, "DR", "sMsg124", "from the temp location") + " (" + frmMyServer.txtTempLocation.Text + ")", getcultureText(rbManager.langfile, "DR", "lblHeader", "Disaster Recovery"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    CloseApp();
                                                }
                                            }
                                            else
                                            {
                                                if (strFinalMDB != null)
                                                {
                                                    if (strFinalMDB == "Error")
                                                    {
                                                        strFinalMDB = null;
                                                        if (Manager.sCommArg == "DR")
                                                        {
                                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg125", "Unable to restore database. Please contact support!"), getcultureText(rbManager.langfile, "DR", "lblHeader", "Disaster Recovery"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg77", "Restore Failed!"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                        CloseApp();
                                                    }
                                                    if (File.Exists(sABRExe))
                                                    {
                                                        string sPath = Manager.AppendBS(gLogFolder) + "TaskSch.ini";

                                                        if (File.Exists(sPath))
                                                        {
                                                            File.Delete(sPath);
                                                        }
                                                        IniFile PrefIni = new IniFile(sPath);
                                                        PrefIni.IniWriteValue("Schedlue", "Status", "True");

                                                        System.Diagnostics.Process.Start(sABRExe);
                                                        CloseApp();
                                                    }
                                                    strFinalMDB = null;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // DoServerDisaster runs for any launch mode not in the
                                        // list above.
                                        strFinalMDB = DoServerDisaster();
                                    }
                                }
                            }

                            catch (Exception exp)
                            {
                                // Exceptions from key setup or the restore routines are logged
                                // here. strFinalMDB keeps whatever it held, so a path assigned
                                // before the failure still goes on to the hand-over.
                                rbManager.WriteLog("btnNext_Click()- " + exp.Message.ToString(), 0);
                            }
                            // bCancelled is checked only once the restore call has returned.
                            if (bCancelled)
                                CloseApp();
                            // The hand-over runs only when a path is left in strFinalMDB. It first
                            // removes rbDecrypt.ini from the base directory and ignores any
                            // failure doing so.
                            if (strFinalMDB != null)
                            {

                                try
                                {
                                    string strDecFilePath = null;
                                    strDecFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbDecrypt.ini");
                                    if (File.Exists(strDecFilePath))
                                    {
                                        File.Delete(strDecFilePath);
                                    }
                                }
                                catch (Exception)
                                {

                                }
                                // Outside DR mode the config INI is rebuilt: the old file is
                                // deleted, then the Login section is written with the database
                                // type and connection details.
                                if (Manager.sCommArg != "DR")
                                {
                                    if (File.Exists(Manager.iniConfigDBpath))
                                    {
                                        File.Delete(Manager.iniConfigDBpath);
                                    }

                                    rbRestore oRest = new rbRestore();

                                    IniFile FDPIni;
                                    if (Manager.sCommArg == "Disk")
                                    {
                                        //do nothing
                                    }
                                    else
                                    {
                                        if (Manager.sCommArg == "Ser")
                                        {

                                        }
                                        else if (Manager.sCommArg == "Web")
                                        {

                                        }
                                        else
                                        {
                                            // With no recognised argument and the "INS" installer
                                            // trigger, RBRestore.exe is started before the
                                            // configuration file below is written. It receives
                                            // only the file path. Otherwise it is started later.
                                            if (sInstallerTrigger.ToUpper() == "INS")
                                            {
                                                rbManager.WriteLog("Process.Start()20...", 0);
                                                string appPaths = Application.StartupPath;
                                                appPaths = appPaths.Substring(0, appPaths.LastIndexOf('\\'));
                                                appPaths = rbManager.AppendBS(appPaths) + "RBRestore.exe";
                                                try
                                                {
                                                    System.Diagnostics.Process.Start(appPaths, Manager.iniConfigDBpath);
                                                }
                                                catch (Exception exc)
                                                {
                                                    if (exc.Message.ToString() == "The system cannot find the file specified")
                                                    {
                                                        System.Diagnostics.Process.Start(appPaths, Manager.iniConfigDBpath);
                                                    }
                                                }
                                                rbManager.WriteLog("Process.End()21...", 0);
                                            }
                                        }
                                    }

                                    // FDPIni writes to the path whose file was just deleted.
                                    FDPIni = new IniFile(Manager.iniConfigDBpath);
                                    oRest = null;

                                    // For Access, DBType 0 with empty server fields is written.
                                    // Any backup.mdb already in Manager.iniConfigDBLoca is
                                    // deleted, and the recovered file is copied there.
                                    if (rbAccess.Checked)
                                    {
                                        FDPIni.IniWriteValue("Login", "DBType", "0");
                                        FDPIni.IniWriteValue("Login", "DBServer", "");
                                        FDPIni.IniWriteValue("Login", "DBName", "");
                                        FDPIni.IniWriteValue("Login", "DBUser", "");
                                        FDPIni.IniWriteValue("Login", "DBPass", "");

                                        try
                                        {
                                            if (File.Exists(Manager.AppendBS(Manager.iniConfigDBLoca) + "backup.mdb"))
                                            {
                                                rbManager.WriteLog("Deleting the existing backup.mdb in the path " + Manager.iniConfigDBLoca, 0);
                                                File.Delete(Manager.AppendBS(Manager.iniConfigDBLoca) + "backup.mdb");
                                            }
                                        }
                                        catch { }
                                        try
                                        {
                                            // The delete above must run first, because File.Copy
                                            // without the overwrite flag throws when the target
                                            // exists. A failed delete is ignored, and the copy
                                            // then throws and is logged.
                                            if (File.Exists(strFinalMDB))
                                            {
                                                rbManager.WriteLog("Copying the file backup.mdb from " + strFinalMDB + " to " + Manager.iniConfigDBLoca, 0);
                                                File.Copy(strFinalMDB, Manager.AppendBS(Manager.iniConfigDBLoca) + "backup.mdb");
                                                // strFinalMDB is switched to the copy only after a
                                                // successful copy and a one-second pause. If the
                                                // copy fails, DBPath and the later steps keep the
                                                // original location.
                                                System.Threading.Thread.Sleep(1000);
                                                strFinalMDB = Manager.AppendBS(Manager.iniConfigDBLoca) + "backup.mdb";
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            rbManager.WriteLog("Error in copying database. Ex : " + ex.Message, 0);
                                        }

                                        FDPIni.IniWriteValue("Login", "DBPath", strFinalMDB);

                                        if (File.Exists(strFinalMDB))
                                        {
                                            rbManager.WriteLog("backup.mdb is exist in the path " + strFinalMDB, 0);
                                        }
                                        else
                                            rbManager.WriteLog("backup.mdb is not exist in the path " + strFinalMDB, 0);
                                    }
                                    else
                                    {
                                        // For SQL Server, DBType 1 is written with the instance,
                                        // database, user and password as typed, and DBPath holds
                                        // the restore result.
                                        FDPIni.IniWriteValue("Login", "DBType", "1");
                                        FDPIni.IniWriteValue("Login", "DBPath", strFinalMDB);
                                        FDPIni.IniWriteValue("Login", "DBServer", cmbListofInstances.Text);
                                        FDPIni.IniWriteValue("Login", "DBName", txtSQLDatabase.Text);
                                        FDPIni.IniWriteValue("Login", "DBUser", txtSQLUsername.Text);
                                        FDPIni.IniWriteValue("Login", "DBPass", txtSQLPassword.Text);
                                    }

                                    string sConIni = "";

                                    // BatchSize is written as 200000 only when the INI has no
                                    // value for it, so an existing setting is kept.
                                    sConIni = FDPIni.IniReadValue("Login", "BatchSize");

                                    if (string.IsNullOrEmpty(sConIni))
                                    {
                                        FDPIni.IniWriteValue("Login", "BatchSize", "200000");
                                    }

                                    if (rbAccess.Checked)
                                    {
                                        rbManager.WriteLog("Process.Start()21...", 0);
                                        string appPaths = strFinalMDB;
                                        // appPaths is the database path lowercased with
                                        // "backup.mdb" removed, leaving its folder:
                                        // c:\rb\temp\backup.mdb gives c:\rb\temp\. It and the
                                        // other values here reach the log only when bsDRLog is
                                        // set.
                                        appPaths = strFinalMDB.ToLower().Replace("backup.mdb", "");

                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("Temppath : " + rbManager.AppendBS(txtTemp.Text.Trim()), 0);
                                            rbManager.WriteLog("strFinalMDB : " + strFinalMDB, 0);
                                            rbManager.WriteLog("sFinalMDBPath : " + appPaths, 0);
                                        }

                                        // The try holds only STEP log lines. On a file-not-found
                                        // message the catch builds the RBRecovery.exe path next to
                                        // the executable and logs it.
                                        try
                                        {
                                            if (Manager.bsDRLog)
                                            {
                                                rbManager.WriteLog("STEP 1", 0);
                                            }
                                            if (Manager.bsDRLog)
                                            {
                                                rbManager.WriteLog("STEP 2", 0);
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            if (Manager.bsDRLog)
                                            {
                                                rbManager.WriteLog("STEP 3", 0);
                                            }
                                            if (exc.Message.ToString() == "The system cannot find the file specified")
                                            {
                                                if (Manager.bsDRLog)
                                                {
                                                    rbManager.WriteLog("STEP 4", 0);
                                                }
                                                string sRecoveryPath = Path.GetDirectoryName(Application.ExecutablePath);
                                                sRecoveryPath = rbManager.AppendBS(sRecoveryPath) + "RBRecovery.exe";
                                                if (Manager.bsDRLog)
                                                {
                                                    rbManager.WriteLog("appPaths : " + sRecoveryPath, 0);
                                                }
                                                if (Manager.bsDRLog)
                                                {
                                                    rbManager.WriteLog("STEP 5", 0);
                                                }
                                            }
                                        }
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("STEP 6", 0);
                                        }
                                        rbManager.WriteLog("Process.End()23...", 0);
                                    }

                                }

                                // Any running RBRecovery process is ended and the form hidden
                                // before the reset settings are written. This part runs in DR mode
                                // too, writing into the existing config INI without deleting it
                                // first.
                                FindKillProcess("RBRecovery");
                                this.Hide();
                                Manager.DBPath = strFinalMDB;
                                IniFile ResetIni = new IniFile(Manager.iniConfigDBpath);

                                // RType records the launch mode. Disk, Web and Ser are written as
                                // they are, with Restart False. Every other mode, DR included, is
                                // written as Server with Restart True.
                                if (Manager.sCommArg == "Disk")
                                {
                                    ResetIni.IniWriteValue("Login", "RType", "Disk");
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else if (Manager.sCommArg == "Web")
                                {
                                    ResetIni.IniWriteValue("Login", "RType", "Web");
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else if (Manager.sCommArg == "Ser")
                                {
                                    ResetIni.IniWriteValue("Login", "RType", "Ser");
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else
                                {
                                    ResetIni.IniWriteValue("Login", "RType", "Server");
                                    ResetIni.IniWriteValue("Login", "Restart", "True");
                                }

                                // IsLocal is written as True or False from bLocalRestore, and Root
                                // is written only for a local restore. The log file name is built
                                // again from the current time and stored with the restore log
                                // level and developer-log setting.
                                ResetIni.IniWriteValue("Login", "IsLocal", bLocalRestore.ToString());
                                if (bLocalRestore)
                                {
                                    ResetIni.IniWriteValue("Login", "Root", txtRoot.Text);
                                }
                                ResetIni.IniWriteValue("Login", "TempLoca", frmMyServer.txtTempLocation.Text);
                                sLogFilename = "RestoreLog.log_" + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Year.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00") + ".log";
                                Manager.LogPath = getRestoreLogPath();
                                Manager.LogFile = Path.Combine(Manager.LogPath, sLogFilename);
                                ResetIni.IniWriteValue("Login", "LogFile", Manager.LogFile);
                                ResetIni.IniWriteValue("Login", "LogLevel", Manager.RestoreLogLevel.ToString());
                                ResetIni.IniWriteValue("Login", "DevLog", Manager.RestoreDevLog.ToString());

                                rbManager.WriteLog("ConfigDBpath - " + Manager.iniConfigDBpath, 0);


                                #region Restart ConfigControl and full restore

                                //write restart to reset config file for ConfigCtrl

                                try
                                {
                                    // ResetRControl.ini beside the executable is deleted and then
                                    // rewritten with Restart True, the config INI path under
                                    // ConfingDBini, and RestoreALL from the question below. A
                                    // failed delete is ignored.
                                    if (File.Exists(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini"))
                                    {
                                        File.Delete(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
                                    }
                                }
                                catch (Exception) { }
                                IniFile ResetTempIni = new IniFile(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");

                                ResetTempIni.IniWriteValue("Login", "Restart", "True");
                                ResetTempIni.IniWriteValue("Login", "ConfingDBini", Manager.iniConfigDBpath.ToString());

                                string strMessage = "";



                                strMessage = "Click “Yes” to restore all files or complete backup set.\n\nClick “No” to restore selected files.";


                                // Yes writes RestoreALL True, for the whole backup set; No writes
                                // False, meaning selected files.
                                if (MessageBox.Show(strMessage, "Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                                {
                                    ResetTempIni.IniWriteValue("Login", "RestoreALL", "True");
                                }
                                else
                                {
                                    ResetTempIni.IniWriteValue("Login", "RestoreALL", "False");
                                }


                                // Restart is written again with the same mapping as above, so the
                                // final value is False for Disk, Ser and Web and True for every
                                // other mode.
                                if (Manager.sCommArg == "Disk")
                                {
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else if (Manager.sCommArg == "Ser")
                                {
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else if (Manager.sCommArg == "Web")
                                {
                                    ResetIni.IniWriteValue("Login", "Restart", "False");
                                }
                                else
                                {
                                    ResetIni.IniWriteValue("Login", "Restart", "True");
                                }
                                #endregion


                                #region Reset hte Update flag
                                // The recovered database has its restore state cleared. The
                                // connection is set up from the Access path or the SQL fields,
                                // then every Catalog row gets Restore 0 and every SetNames row
                                // gets RStatus 0. A connection failure is only logged, and the
                                // updates are still attempted.
                                rbRestore oRestore = new rbRestore();
                                if (rbAccess.Checked)
                                {
                                    try
                                    {
                                        oRestore._DBPath = strFinalMDB;
                                        Manager.DBPath = strFinalMDB;
                                        Manager.DBType = (int)Manager.rbDBType.MSAccess;
                                        oRestore.InitiateConnection();
                                    }
                                    catch (Exception exp)
                                    {
                                        rbManager.WriteLog("Excp(btnNext-Access) - " + exp.Message.ToString(), 0);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // The SQL branch copies the form values into Manager
                                        // without trimming and leaves DBPath unchanged.
                                        Manager.DBServer = cmbListofInstances.Text;
                                        Manager.DBType = (int)Manager.rbDBType.SQLServer;
                                        Manager.DBUser = txtSQLUsername.Text;
                                        Manager.DBPass = txtSQLPassword.Text;
                                        Manager.DBName = txtSQLDatabase.Text;
                                        oRestore.InitiateConnection();
                                    }
                                    catch (Exception exp)
                                    {
                                        rbManager.WriteLog("Excp(btnNext-SQL) - " + exp.Message.ToString(), 0);
                                    }
                                }
                                string sSql = "Update [Catalog] Set [Restore] = 0";
                                oRestore.Update_Data(sSql);

                                //added for run history delete
                                sSql = "Update [SetNames] Set [RStatus] = 0";
                                oRestore.Update_Data(sSql);
                                oRestore = null;
                                #endregion

                                // Without the INS installer trigger, RBRestore.exe is started here
                                // with the config INI path, after all INI files are written. With
                                // INS it was started earlier, and only when the mode was none of
                                // DR, Disk, Ser or Web. The same single retry on a file-not-found
                                // message applies, and a failing retry reaches the outer catch.
                                if (sInstallerTrigger.ToUpper() != "INS")
                                {
                                    rbManager.WriteLog("Process.Start()24...", 0);
                                    string appPaths = Application.StartupPath;
                                    appPaths = appPaths.Substring(0, appPaths.LastIndexOf(Path.DirectorySeparatorChar));
                                    appPaths = rbManager.AppendBS(appPaths) + "RBRestore.exe";
                                    try
                                    {
                                        System.Diagnostics.Process.Start(appPaths, Manager.iniConfigDBpath);
                                    }
                                    catch (Exception exc)
                                    {
                                        if (exc.Message.ToString() == "The system cannot find the file specified")
                                        {
                                            System.Diagnostics.Process.Start(appPaths, Manager.iniConfigDBpath);
                                        }
                                    }
                                    rbManager.WriteLog("Process.End()25...", 0);
                                }
                                // A frmInstaller.ini in the base directory causes it to be deleted
                                // and the application to close. Otherwise Disk, Ser and Web close,
                                // and any other mode restarts.
                                if (File.Exists(Manager.AppendBS(AppDomain.CurrentDomain.BaseDirectory.ToString()) + "frmInstaller.ini"))
                                {
                                    rbManager.WriteLog("Delete frmInstaller.ini", 0);
                                    File.Delete(Manager.AppendBS(AppDomain.CurrentDomain.BaseDirectory.ToString()) + "frmInstaller.ini");
                                    CloseApp();
                                }
                                else
                                {
                                    if (Manager.sCommArg == "Disk")
                                    {
                                        CloseApp();
                                    }
                                    else if (Manager.sCommArg == "Ser")
                                    {
                                        CloseApp();
                                    }
                                    else if (Manager.sCommArg == "Web")
                                    {
                                        CloseApp();
                                    }
                                    else
                                    {

                                        // With no recognised launch argument the application
                                        // restarts instead of closing.
                                        Application.Restart();
                                    }
                                }

                            }
                        }
                    }

                    // In DR mode TaskSch.ini in gLogFolder is recreated with Status True under
                    // Schedlue. This runs after any click that went for the restore, including one
                    // where ValidateInput failed, but not after a click that only switched
                    // screens.
                    if (Manager.sCommArg == "DR")
                    {

                        string ConfigIni = Manager.AppendBS(gLogFolder) + "TaskSch.ini";

                        if (File.Exists(ConfigIni))
                        {
                            File.Delete(ConfigIni);
                        }
                        IniFile SchIni = new IniFile(ConfigIni);
                        SchIni.IniWriteValue("Schedlue", "Status", "True");
                    }
                }

            }
            catch (Exception exp)
            {
                // Exceptions that no inner handler catches, such as a failed retry of a process
                // start in the hand-over, are logged here and end the click.
                rbManager.WriteLog("btnNext_Click() - " + exp.Message.ToString(), 0);
            }
        }
    }
}
