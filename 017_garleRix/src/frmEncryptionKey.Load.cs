/*
 * Prepares the restore environment when the encryption-key form loads, and a helper reads a SQL
 * Server instance's version text. Loading clears and creates working folders and reads the first
 * command-line argument to choose the window title and the bLocalRestore flag. It also points
 * Manager at a ConfigDB.ini in the Temp folder of the Windows drive. Culture and log settings then
 * come from the machine registry in DR mode, or from ConfigDB.ini otherwise; related backup
 * processes are stopped and RBRecovery.exe is launched. Manager.sCommArg is then settled to Web,
 * Disk, Ser or DR. When a configured database answers, control may pass to RBRestore.exe and this
 * app closes; otherwise the form is laid out for Web or Disk restore, with state kept in Manager
 * and rbManager static fields.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Threading;
using garleRix;

using Microsoft.Win32;
using System.Drawing.Drawing2D;
using Dart.PowerTCP.Ftp;
using System.Net.Mail;

namespace garleRix
{
	public partial class frmEncryptionKey : Form
	{
        private void frmEncryptionKey_Load(object sender, EventArgs e)
        {

            // Called first, before any folder or setting is touched, with the process name
            // "garleRix".
            KillOtherProcess("garleRix");



            // Will hold the drive of the Windows folder, such as "C:" from "C:\Windows"; it stays
            // empty if windir cannot be read, and the branches below then fall back to C:\Temp.
            string GenDocsDrv = "";
            ControlStyle();
            // The log folder is created up front so that later writes to it during loading have
            // somewhere to go.
            string logFolder = frmEncryptionKey.LogPath;
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            //app temp folder
            string tempLoca = ("C:\\Temp\\DR\\");
            // If windir is unset, GetEnvironmentVariable returns null and Substring throws; the
            // empty catch keeps the C:\Temp\DR\ default and leaves GenDocsDrv empty.
            try
            {
                // Substring(0, 2) keeps the drive letter and colon, so a windir of "D:\Windows"
                // gives "D:" and a temp location of "D:\Temp\DR\".
                GenDocsDrv = Environment.GetEnvironmentVariable("windir").Substring(0, 2);
                tempLoca = (Environment.GetEnvironmentVariable("windir").Substring(0, 2)) + ("\\Temp\\DR\\");

            }
            catch (Exception eex)
            {
            }
            try
            {
                // A ResetRControl.ini left by an earlier run is removed, so a restart request
                // written by the INS or Web branches further down is not picked up again; failures
                // are ignored.
                if (System.IO.File.Exists(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini"))
                {
                    System.IO.File.Delete(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
                }
            }
            catch (Exception eex)
            {

            }
            try
            {
                // The DR temp folder is emptied on each start: an existing folder is deleted with
                // all contents and recreated. Errors such as a locked file are swallowed and leave
                // the folder as it was.
                if (!Directory.Exists(tempLoca))
                {
                    Directory.CreateDirectory(tempLoca);
                }
                else
                {
                    Directory.Delete(tempLoca,true);
                    Directory.CreateDirectory(tempLoca);
                }
            }
            catch
            {
            }
            try
            {
                // C:\Temp is ensured separately because the ConfigDB.ini fallback paths below
                // point there when the Windows drive is unknown.
                if (!Directory.Exists("C:\\Temp"))
                {
                    Directory.CreateDirectory("C:\\Temp");
                }
            }
            catch
            {
            }

            // Element 0 is the executable itself, so only element 1 is taken as the mode argument
            // and any further arguments are ignored.
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                Manager.sCommArg = args[1];
                // sInstallerTrigger keeps the raw argument even after sCommArg is cleared; "INS"
                // in any letter case later forces Disk mode unless ServerConfig.ini exists.
                sInstallerTrigger = Manager.sCommArg.ToString();
                if (sInstallerTrigger.ToUpper() == "INS")
                {
                    Manager.sCommArg = "";
                }
                // Case-sensitive mode choice: "DR" is disaster recovery, "Client" and "Delete" are
                // non-local restores, and any other value is taken as a root path for local
                // restore and copied into txtRoot. A cleared INS argument falls into that last
                // branch with an empty root.
                if (Manager.sCommArg == "DR")
                {
                    bLocalRestore = false;
                    this.Text = getcultureText(rbManager.langfile, "DR","lblHeader", "Disaster Recovery");
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    btnClose.Visible = false;
                    btnMinimize.Visible = false;
                    lblHeader.Text = this.Text;
                }
                else if (Manager.sCommArg == "Client")
                {
                    bLocalRestore = false;
                    this.Text = "Restore";
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    lbtnHelp.Visible = false;
                    lblHeader.Text = this.Text;
                }
                else if (Manager.sCommArg == "Delete")
                {
                    bLocalRestore = false;
                    this.Text = "Web Restore";
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    lbtnHelp.Visible = false;
                    lblHeader.Text = this.Text;
                }
                else
                {
                    bLocalRestore = true;
                    this.Text = "Restore";
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    lbtnHelp.Visible = true;
                    lblHeader.Text = this.Text;
                    txtRoot.Text = Manager.sCommArg;
                    // ConfigDB.ini lives in the Temp folder of the Windows drive, for example
                    // under D:\Temp when windir is on D:, with C:\Temp used when no drive was
                    // found.
                    if (!string.IsNullOrEmpty(GenDocsDrv))
                    {
                        Manager.iniConfigDBpath = rbManager.AppendBS(GenDocsDrv + "\\Temp") + "ConfigDB.ini";
                        Manager.iniConfigDBLoca = rbManager.AppendBS(GenDocsDrv + "\\Temp");
                    }
                    else
                    {
                        Manager.iniConfigDBpath = rbManager.AppendBS("C:\\Temp") + "ConfigDB.ini";
                        Manager.iniConfigDBLoca = rbManager.AppendBS("C:\\Temp");
                    }
                }
            }
            else
            {
                // With no argument at all, ConfigDB.ini is located exactly as in the local-restore
                // branch.
                if (!string.IsNullOrEmpty(GenDocsDrv))
                {
                    Manager.iniConfigDBpath = rbManager.AppendBS(GenDocsDrv + "\\Temp") + "ConfigDB.ini";
                    Manager.iniConfigDBLoca = rbManager.AppendBS(GenDocsDrv + "\\Temp");
                }
                else
                {
                    Manager.iniConfigDBpath = rbManager.AppendBS("C:\\Temp") + "ConfigDB.ini";
                    Manager.iniConfigDBLoca = rbManager.AppendBS("C:\\Temp");
                }
            }
            Manager.ApplicPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            // A RestoreTemp.log in the application folder is deleted on every start.
            if (File.Exists(rbManager.AppendBS(AppDomain.CurrentDomain.BaseDirectory.ToString()) + "RestoreTemp.log")) File.Delete(rbManager.AppendBS(AppDomain.CurrentDomain.BaseDirectory.ToString()) + "RestoreTemp.log");
            // DR mode reads its log folder and culture from the machine registry; every other mode
            // takes its log folder from getRestoreLogPath and its restart state from ConfigDB.ini.
            if (Manager.sCommArg == "DR")
            {
                // If the settings subkey is missing, OpenSubKey returns null and each GetValue
                // below throws into its own catch, leaving gLogFolder and the culture settings as
                // they were.
                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey sk1 = rk.OpenSubKey("Software\\Quantum Tech, Inc.\\Remote Backup\\Settings");
                try
                {
                    gLogFolder = sk1.GetValue("LogFolder").ToString();
                }
                catch (Exception Ex0)
                {
                }
                try
                {
                    // A culture other than "English US" is looked up as a file named after the
                    // culture, such as French.ini, in the Culture folder under the ClientDB path;
                    // bLoadCustom becomes true only when that file exists. For "English US"
                    // bLoadCustom is left unchanged.
                    rbManager.gCulture = sk1.GetValue("Culture").ToString();
                    if (rbManager.gCulture != null && rbManager.gCulture != "English US")
                    {
                        string TempLanguage;
                        string clientPath = sk1.GetValue("ClientDB").ToString();
                        TempLanguage = rbManager.AppendBS(clientPath) + rbManager.AppendBS("Culture") + rbManager.gCulture + ".ini";
                        if (System.IO.File.Exists(TempLanguage))
                        {
                            rbManager.langfile = TempLanguage;
                            if (rbManager.langfile != null && System.IO.File.Exists(rbManager.langfile))
                                rbManager.bLoadCustom = true;
                            else
                                rbManager.bLoadCustom = false;
                        }
                        else
                            rbManager.bLoadCustom = false;
                    }
                }
                catch (Exception exx3)
                {
                    rbManager.bLoadCustom = false;
                }
                // With no LogFolder value, the ClientDB folder doubles as the log folder.
                if (String.IsNullOrEmpty(gLogFolder))
                {
                    try
                    {
                        gLogFolder = sk1.GetValue("ClientDB").ToString();
                    }
                    catch (Exception Ex0)
                    {
                    }
                }
                // The Disaster.log of a previous DR session is removed so this session starts a
                // fresh one.
                if (File.Exists(rbManager.AppendBS(gLogFolder) + "Disaster.log")) File.Delete(rbManager.AppendBS(gLogFolder) + "Disaster.log");
            }
            else
            {
                rbManager.bLoadCustom = false;
                // The restore log folder is handed to rbManager before the WriteLog calls below,
                // so those lines land in that folder.
                gLogFolder = getRestoreLogPath();
                rbManager.LogFolderPath = gLogFolder;
                IniFile myIni = new IniFile(Manager.iniConfigDBpath);
                // Stays "False" when ConfigDB.ini is missing, which leads to the old Disaster.log
                // being deleted.
                string sRestart = "False";
                if (!string.IsNullOrEmpty(Manager.iniConfigDBpath))
                {
                    if (File.Exists(Manager.iniConfigDBpath))
                    {
                        sRestart = myIni.IniReadValue("Login", "Restart");
                    }
                }
                rbManager.WriteLog("frmEncryptionKey_Load() --> sRestart : " + sRestart, 0);
                // A Restart of "false" means a fresh session, so Disaster.log is cleared; any
                // other value keeps the log and may restore the Access database file.
                if (sRestart.ToLower() == "false")
                {
                    if (File.Exists(rbManager.AppendBS(gLogFolder) + "Disaster.log")) File.Delete(rbManager.AppendBS(gLogFolder) + "Disaster.log");
                }
                else
                {
                    string DBPath = "";
                    string DBType = "";
                    string TempLoca = "";
                    DBType = myIni.IniReadValue("Login", "DBType");
                    DBPath = myIni.IniReadValue("Login", "DBPath");
                    TempLoca = myIni.IniReadValue("Login", "TempLoca");
                    rbManager.WriteLog("frmEncryptionKey_Load() --> sdbType : " + DBType, 0);
                    rbManager.WriteLog("frmEncryptionKey_Load() --> sdbPat : " + DBPath, 0);
                    rbManager.WriteLog("frmEncryptionKey_Load() --> sTempLoca : " + TempLoca, 0);
                    // DBType "0" is the Access case: when the database file at DBPath is missing,
                    // backup.mdb from TempLoca is copied over it, and the backup copy is deleted
                    // only after the new file is seen to exist.
                    if (DBType == "0")
                    {
                        if (!File.Exists(DBPath))
                        {
                            if (!string.IsNullOrEmpty(TempLoca) || !string.IsNullOrEmpty(DBPath))
                            {
                                rbManager.WriteLog("frmEncryptionKey_Load() copying backup.mdb", 0);
                                File.Copy(Manager.AppendBS(TempLoca) + "backup.mdb", DBPath, true);
                                if (File.Exists(DBPath))
                                {
                                    if (File.Exists(Manager.AppendBS(TempLoca) + "backup.mdb"))
                                    {
                                        File.Delete(Manager.AppendBS(TempLoca) + "backup.mdb");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs after langfile and bLoadCustom have been settled by the branches above.
            Loadculture();
            // Set again because the DR branch assigned only gLogFolder and never
            // rbManager.LogFolderPath.
            rbManager.LogFolderPath = gLogFolder;
            rbManager.WriteLog("Calling frmEncryptionKey_Load()...", 0);
            rbManager.WriteLog("args.Length : " + args.Length.ToString(), 0);
            rbManager.WriteLog("Manager.sCommArg : " + Manager.sCommArg, 0);
            rbManager.WriteLog("sInstallerTrigger: " + sInstallerTrigger.ToUpper(), 0);
            // Form defaults: Access selected, SQL group hidden and disabled, Windows
            // authentication with username and password fields disabled, and RBBACKUP as the
            // database name.
            rbAccess.Checked = true;
            gbSQL.Visible = rbSQL.Checked;
            gbSQL.Enabled = rbSQL.Checked;
            rbUseWindowsAuthendication.Checked = true;
            txtSQLUsername.Enabled = false;
            txtSQLPassword.Enabled = false;
            txtSQLDatabase.Text = "RBBACKUP";

            GetInstances();
            #region Hide password
            // The plain key boxes are shown and their alternate boxes hidden.
            txtKey.Visible = true;
            txtEKey.Visible = false;
            txtEncryptionKey.Visible = true;
            txtEnKey.Visible = false;
            #endregion
            #region ReadKey
            // Recover.ini next to the executable names a key file; when that file exists its path
            // is shown, the key-file option is checked, and ReadKeyFile receives the path with
            // "recovery.dat" removed, so "D:\Keys\recovery.dat" passes "D:\Keys\".
            string sThisApp = Path.GetDirectoryName(Application.ExecutablePath);
            string sThisConfig = rbManager.AppendBS(sThisApp) + "Recover.ini";
            if (File.Exists(sThisConfig))
            {

                IniFile MyIni = new IniFile(sThisConfig);
                string fileName = MyIni.IniReadValue("Login", "sFileName");
                string keyFilePath = fileName;
                fileName = fileName.Replace("recovery.dat", "");
                if (File.Exists(keyFilePath))
                {
                    txtWebKeyLocation.Text = keyFilePath;
                    rdBtnKeyFile.Checked = true;
                    ReadKeyFile(fileName);
                }
            }
			#endregion ReadKey
			#region Debug
            string Destination2 = rbManager.AppendBS(sThisApp) + "DRLog.ini";
            if (File.Exists(Destination2))
            {
               Manager.bsDRLog = true;
            }
            Manager.bsDRLog = true;
			#endregion
			#region Kill rbackup.exe & rbClient
			// Every running rbackup process is killed; an exception ends the loop for that name
			// and is logged, and the rbClient loop below still runs.
			try
            {
                foreach (Process process in Process.GetProcessesByName("rbackup"))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                rbManager.WriteLog("Error in kill rbackup.exe. Err : " + ex.Message.ToString(), 0);
            }
            try
            {
                foreach (Process process in Process.GetProcessesByName("rbClient"))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                rbManager.WriteLog("Error in kill rbClient.exe. Err : " + ex.Message.ToString(), 0);
            }
            #endregion kill
            rbManager.WriteLog("Process.Start()1...", 0);
            // RBRecovery.exe is started with the argument "REGIS"; if the bare name cannot be
            // found, matched on the exact English exception message, it is retried with the full
            // path next to this executable.
            try
            {
                Process.Start("RBRecovery.exe","REGIS");
            }
            catch(Exception ex12)
            {
                if (ex12.Message.ToString() == "The system cannot find the file specified")
                {
                    string pathBlat112 = Path.GetDirectoryName(Application.ExecutablePath);
                    pathBlat112 = rbManager.AppendBS(pathBlat112) + "RBRecovery.exe";
                    Process.Start(pathBlat112, "REGIS");
                }
            }

            rbManager.WriteLog("Process.End()2...", 0);
            string sTemp3 = null;
            // The final mode is settled here: ServerConfig.ini in the base folder forces Web (not
            // local), an INS trigger forces Disk, and any mode other than DR becomes Ser; Disk and
            // Ser are local restores.
            sTemp3 = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini");
            if (File.Exists(sTemp3))
            {
                bLocalRestore = false;
                Manager.sCommArg = "Web";
            }
            else
            {
                if (sInstallerTrigger.ToUpper() == "INS")
                {
                    bLocalRestore = true;
                    Manager.sCommArg = "Disk";
                }
                else
                {
                    if (Manager.sCommArg != "DR")
                    {
                        bLocalRestore = true;
                        Manager.sCommArg = "Ser";
                    }
                    if (Manager.sCommArg == "")
                    {
                        bLocalRestore = true;
                        Manager.sCommArg = "Ser";
                    }
                }
            }
            // DR restores are never local; every other mode goes through the config database check
            // and form layout below.
            if (Manager.sCommArg == "DR")
            {
                bLocalRestore = false;
            }
            else
            {
                #region config db
                // When ConfigDB.ini exists, its Login section fills Manager's database settings;
                // DBType "1" selects SQL Server and any other value, empty included, MS Access.
                if (!string.IsNullOrEmpty(Manager.iniConfigDBpath))
                {
                    if (File.Exists(Manager.iniConfigDBpath))
                    {
                        Manager.bSIsConfigDB = true;
                        IniFile myIni = new IniFile(Manager.iniConfigDBpath);
                        Manager.DBServer = myIni.IniReadValue("Login", "DBServer");
                        Manager.DBName = myIni.IniReadValue("Login", "DBName");
                        Manager.DBUser = myIni.IniReadValue("Login", "DBUser");
                        Manager.DBPass = myIni.IniReadValue("Login", "DBPass");
                        string sDBType = myIni.IniReadValue("Login", "DBType");
                        Manager.DBPath = myIni.IniReadValue("Login", "DBPath");
                        string sRestart = "False";

                        sRestart = myIni.IniReadValue("Login", "Restart");
                        if (sDBType == "1")
                            Manager.DBType = (int)Manager.rbDBType.SQLServer;
                        else
                            Manager.DBType = (int)Manager.rbDBType.MSAccess;
                        // The stored options are used only when CheckDBConnection succeeds; on
                        // failure a pending Restart flag is reset to False so the next start is
                        // not treated as a restart.
                        if (CheckDBConnection())
                        {
                            string sTemp = "False";
                            sTemp = myIni.IniReadValue("Login", "IsLocal");
                            // IsLocal of "true" in any case, or an empty value, means a local
                            // restore; any other text means remote.
                            if (sTemp.ToLower() == "true")
                                bLocalRestore = true;
                            else if (string.IsNullOrEmpty(sTemp))
                                bLocalRestore = true;
                            else bLocalRestore = false;

                            string sTempLoca = "";
                            sTempLoca = myIni.IniReadValue("Login", "TempLoca");
                            if (!string.IsNullOrEmpty(sTempLoca))
                            {
                                frmMyServer.txtTempLocation.Text = sTempLoca;
                            }
                            string sTempLogFile = "";
                            sTempLogFile = myIni.IniReadValue("Login", "LogFile");
                            if (!string.IsNullOrEmpty(sTempLogFile))
                            {
                                Manager.LogFile = sTempLogFile;
                            }
                            string sTempLL = "";
                            sTempLL = myIni.IniReadValue("Login", "LogLevel");
                            if (!string.IsNullOrEmpty(sTempLL))
                            {
                                // LogLevel is parsed with Convert.ToInt32, so the ini value must
                                // be integer text.
                                Manager.LogLevel = System.Convert.ToInt32(sTempLL);
                            }
                            string sTempDL = "";
                            sTempDL = myIni.IniReadValue("Login", "DevLog");
                            if (!string.IsNullOrEmpty(sTempDL))
                            {
                                Manager.DevLog = sTempDL;
                            }
                            // A set Restart flag resumes without asking: the flag is cleared in
                            // the ini first so the next launch does not restart again, then
                            // RBRestore.exe is started with the ConfigDB.ini path and this app
                            // closes.
                            if (sRestart.ToLower() == "true")
                            {
                                if (bLocalRestore)
                                {
                                    string sTempRoot = "";
                                    sTempRoot = myIni.IniReadValue("Login", "Root");
                                    if (!string.IsNullOrEmpty(sTempRoot))
                                    {
                                        txtRoot.Text = sTempRoot;
                                    }
                                }
                                myIni.IniWriteValue("Login", "Restart", "False");
                                string sDBPath = Manager.DBPath;
                                this.Hide();
                                Manager.DBPath = sDBPath;
                                string pathBlat = Application.StartupPath;
                                // Cutting at the last backslash moves up one folder, so a startup
                                // path of "C:\App\Bin" gives RBRestore.exe in "C:\App".
                                pathBlat = pathBlat.Substring(0, pathBlat.LastIndexOf('\\'));
                                pathBlat = rbManager.AppendBS(pathBlat) + "RBRestore.exe";
                                rbManager.WriteLog("Process.Start()3...", 0);
                                try
                                {
                                    Process.Start(pathBlat, Manager.iniConfigDBpath);
                                }
                                catch (Exception ex12)
                                {
                                    if (ex12.Message.ToString() == "The system cannot find the file specified")
                                    {
                                        Process.Start(pathBlat, Manager.iniConfigDBpath);
                                    }
                                }
                                rbManager.WriteLog("Process.End()4...", 0);
                                CloseApp();
                            }
                            else
                            {
                                // Without a pending restart the user is asked whether to resume
                                // with the existing database; Yes hands over to the restore, No
                                // keeps this form open.
                                if (MessageBox.Show(getcultureText(rbManager.langfile, "DR","sMsg2", "You have an existing DB file, Do you want to load the file?"), getcultureText(rbManager.langfile, "DR","sMsg3", "Resume Database"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    if (bLocalRestore)
                                    {
                                        string sTempRoot = "";
                                        sTempRoot = myIni.IniReadValue("Login", "Root");
                                        if (!string.IsNullOrEmpty(sTempRoot))
                                        {
                                            txtRoot.Text = sTempRoot;
                                        }
                                    }
                                    string sDBPath = Manager.DBPath;
                                    this.Hide();
                                    Manager.DBPath = sDBPath;
                                    string pathBlat = Application.StartupPath;
                                    pathBlat = pathBlat.Substring(0, pathBlat.LastIndexOf('\\'));
                                    pathBlat = rbManager.AppendBS(pathBlat) + "RBRestore.exe";
                                    rbManager.WriteLog("Process.Start()5...", 0);
                                    try
                                    {
                                        try
                                        {
                                            if (System.IO.File.Exists(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini"))
                                            {
                                                System.IO.File.Delete(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
                                            }
                                        }
                                        catch (Exception adf)
                                        {

                                        }
                                        // INS and Web modes do not launch RBRestore.exe here; they
                                        // write ResetRControl.ini with Restart=True, the
                                        // ConfigDB.ini path and RestoreALL from the user's choice
                                        // between a full restore and selected files. All other
                                        // modes start RBRestore.exe, and every path then closes
                                        // via CloseApp.
                                        if (sInstallerTrigger.ToUpper() == "INS")
                                        {
                                            IniFile myIni1 = new IniFile(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
                                            myIni1.IniWriteValue("Login", "Restart", "True");
                                            myIni1.IniWriteValue("Login", "ConfingDBini", Manager.iniConfigDBpath.ToString());
                                            string askthis1 = "";
                                            askthis1 = "Click “Yes” to restore all files or complete backup set.\n\nClick “No” to restore selected files.";
                                            if (MessageBox.Show(askthis1, "Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                                            {
                                                myIni1.IniWriteValue("Login", "RestoreALL", "True");
                                            }
                                            else
                                            {
                                                myIni1.IniWriteValue("Login", "RestoreALL", "False");
                                            }
                                        }
                                        else if (Manager.sCommArg == "Web")
                                        {
                                            IniFile myIni2 = new IniFile(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
                                            myIni2.IniWriteValue("Login", "Restart", "True");
                                            myIni2.IniWriteValue("Login", "ConfingDBini", Manager.iniConfigDBpath.ToString());
                                            string askthis2 = "";
                                            askthis2 = "Click “Yes” to restore all files or complete backup set.\n\nClick “No” to restore selected files.";
                                            if (MessageBox.Show(askthis2, "Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                                            {
                                                myIni2.IniWriteValue("Login", "RestoreALL", "True");
                                            }
                                            else
                                            {
                                                myIni2.IniWriteValue("Login", "RestoreALL", "False");
                                            }
                                        }
                                        else
                                        {
                                            Process.Start(pathBlat, Manager.iniConfigDBpath);
                                        }
                                    }
                                    catch (Exception ex12)
                                    {
                                        if (ex12.Message.ToString() == "The system cannot find the file specified")
                                        {
                                            Process.Start(pathBlat, Manager.iniConfigDBpath);
                                        }
                                    }
                                    rbManager.WriteLog("Process.End()6...", 0);
                                    CloseApp();
                                }
                                else
                                {
                                    // After a No, the local flag is recomputed from whether
                                    // ServerConfig.ini exists.
                                    sTemp3 = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini");
                                    if (File.Exists(sTemp3))
                                    {
                                        bLocalRestore = false;
                                    }
                                    else
                                    {
                                        bLocalRestore = true;
                                    }
                                    if (bLocalRestore)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (sRestart.ToLower() == "true")
                            {
                                myIni.IniWriteValue("Login", "Restart", "False");
                            }
                        }

                    }
                }
                #endregion 
                // Final layout for Web mode; the FTP server and port from the Server section of
                // ServerConfig.ini fill their boxes only when non-empty. Ser mode keeps the layout
                // set earlier.
                if (Manager.sCommArg == "Web")
                {
                    bLocalRestore = false;
                    this.Text = "Web Restore";
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    lbtnHelp.Visible = true;
                    lblHeader.Text = this.Text;
                    sTemp3 = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini");
                    if (File.Exists(sTemp3))
                    {

                        strFTPURL = ((string)(this.ReadString("Server", "Server", System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"))));
                        strFTPPort = ((string)(this.ReadString("Server", "Port", System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"))));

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
                else if (Manager.sCommArg == "Disk")
                {
                    bLocalRestore = true;
                    this.Text = "Disk Restore";
                    grpInput.Visible = false;
                    gbFTP.Visible = true;
                    lbtnHelp.Visible = true;
                    lblHeader.Text = this.Text;
                }
            }
        }
        /// <summary>
        /// Connects to master on the given instance with Windows authentication and returns one
        /// line shaped like "SQL Server &lt;version&gt; - &lt;level&gt; (&lt;edition&gt;)"; a
        /// failure in connecting or reading yields an empty string.
        /// </summary>
        public string GetSQLVersionDetails(string sqlInstanceName)
        {
            DataTable dtDestL = new DataTable();
            DataSet dsDestL = new DataSet();
            string sqlStrSP = "";
            String sqlStrZ = "";
            string SQLConn = "";
            try
            {
                sqlStrZ = "SELECT 'SQL Server ' + CAST(SERVERPROPERTY('productversion') AS VARCHAR) + ' - ' + CAST(SERVERPROPERTY('productlevel') AS VARCHAR)" +
                           " + ' (' + CAST(SERVERPROPERTY('edition') AS VARCHAR) + ')' AS SQLServerVersion";
                // The 60-second timeout covers only opening the connection; the query itself has
                // no limit, as CommandTimeout is set to 0 below.
                SQLConn = "Server=" + sqlInstanceName + ";Integrated security=SSPI;database=master;Connection Timeout=60" ?? "";
                SqlConnection XmyConn1 = new SqlConnection();
                XmyConn1.ConnectionString = SQLConn;
                XmyConn1.Open();
                SqlCommand objCmd1 = new SqlCommand(sqlStrZ, XmyConn1);
                objCmd1.CommandTimeout = 0;

                // Each stage has its own catch, so a failed fill leaves the data set empty and
                // later stages simply find no rows.
                try
                {
                    SqlDataAdapter daDest12 = new SqlDataAdapter(objCmd1);
                    daDest12.Fill(dsDestL, "Sql_Table");
                }
                catch (Exception exx)
                {
                    sqlStrSP = "";
                }
                try
                {
                    // When the fill produced no table, dtDestL stays the empty table created at
                    // the top and the result remains "".
                    if (dsDestL != null && dsDestL.Tables != null)
                    {
                        if (dsDestL.Tables.Count > 0)
                        {
                            dtDestL = dsDestL.Tables[0];
                        }
                    }
                }
                catch (Exception exx)
                {
                    sqlStrSP = "";
                }

                try
                {
                    if (dtDestL != null)
                    {
                        if (dtDestL.Rows.Count > 0)
                        {
                            // Only the first row's SQLServerVersion column is read; a database
                            // null becomes an empty string.
                            sqlStrSP = Convert.ToString(dtDestL.Rows[0]["SQLServerVersion"] == DBNull.Value ? "" : Convert.ToString(dtDestL.Rows[0]["SQLServerVersion"]));
                        }
                    }
                }
                catch (Exception exx)
                {
                    sqlStrSP = "";
                }
            }
            catch (Exception eex)
            {
                sqlStrSP = "";
            }
            return sqlStrSP;
        }
    }
}
