// The pieces of frmRbclient that no file holds: its constructor and Load (joining the start-up pieces in the order
// the code implies), the fields and helpers its pieces use, and the handlers its InitializeComponent wires.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    /// <summary>Log levels of the BMR tree messages (Logs.WriteLog writes a level up to Settings LOG_LEVEL).</summary>
    public enum Log { Error = 0, Info = 1 }

    public enum LogType { FILE = 0, RevAutoUpdateMsg = 1 }

    /// <summary>The file selection of the current set, as its schedule saves it (0 archive bit, 1 file by file, 2 fast pick:
    /// files modified since a date, 3 MDT - open); 0 while the set has no schedule.</summary>
    public class BackupAudit
    {
        public int FileSelection => DBModule.Query("SELECT [FileSelection] FROM [Schedule] WHERE [SetNameID] = @p0", Global.StartupSetID).Rows
            .Cast<System.Data.DataRow>().Select(r => r[0] == DBNull.Value ? 0 : Convert.ToInt32(r[0])).FirstOrDefault();
    }

    public partial class frmRbclient
    {
        // window messages and hit tests of the borderless window (the designer file uses them as sizes)
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTBOTTOMRIGHT = 17;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const string rcaption_file = "rcap.ini";
        private readonly string RBExeProcessINI = "RBExeProcess.ini";
        private const string RBFILE_SessionINI = "Session.ini";

        private DBModule objDB = new DBModule();
        private DBModule db_MOD = new DBModule();
        private RKey r_KEY = new RKey();
        private INIFile ini_File;
        private RBSysLibNet82.cCryptoSys rb_SYSLIBNET82 = new RBSysLibNet82.cCryptoSys();
        private rbInstances.Instances sqlinstances = new rbInstances.Instances();
        private BackupAudit BackupAudit = new BackupAudit();
        private frmModDate frmModDate = new frmModDate();
        private dlgAddTypes dlgAddTypes = new dlgAddTypes();
        private DialogResult dlgManualSync;
        private frmPrintform frm_Printform = new frmPrintform();
        private System.Timers.Timer tmrErrHandling;

        private int mFocus;
        private bool FastpickWarned;
        private bool b_AutoSelect;
        private bool bTreeNodeCheck;
        private int intFailedCount;
        private List<string> lstTotalFiles = new List<string>();
        private string strSExchExc = "";
        private TreeNode m_OldSelectNode;
        private string[] DiskInfo;
        private string[] DriveSplit1;
        private string[] DriveSplit2;
        private string tempPhysicalDriveValue = "";
        private string firstPhysicalDriveValue = "";
        private string ManualSyncMsg = "Chunk files of a backup are still in the catalog. Run a backup to finish them first.";

        // work folders of the plug-ins, under the temporary path of the Preferences
        private string mstrTempFolder = "";
        private string mstrCacheFolder = "";
        private string mstrSysTempFolder = "";
        private string mstrSecSysTempFolder = "";
        private string mstrADTempFolder = "";
        private string mstrSecADTempFolder = "";
        private string mstrADDBTempFolder = "";
        private string mstrSQLTempFolder = "";
        private string mstrPSQLTempFolder = "";
        private string mstrMySQLTempFolder = "";
        private string mstrExchangeDBTempFolder = "";
        private string mstrSPointTempFolder = "";
        private string mstrSPointTemp2Folder = "";

        // the run request that rbService.exe reads, and the progress file of the helper programs
        private string NGBackuprunINIPath => Common.AppendBS(Global.ClientDB) + "NGBackuprun.ini";
        private string strRBExeProcessINI => Common.AppendBS(Global.ClientDB) + RBExeProcessINI;

        private bool isTopPanelDragged;
        private Point offset;
        private Rectangle restoreBounds;

        public frmRbclient()
        {
            // the folder tree and file list raise their first events when the window's handles are made, before
            // Load: the settings and the language file are read first
            Common.ReadAllRegistry();
            inifile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            ini_File = inifile;
            InitializeComponent();
            // the tree shows its selected folder in the file list (the link the code detaches and attaches again
            // around plug-in nodes)
            folderView1.FileView = filevw;
            // Log Details lists the set's backup logs again as it opens, as the set's load does (a session may have ended since)
            mnuView.DropDownOpening += (s, e) => LoadBackupLogMenus(Global.StartupSetID);
        }

        /// <summary>
        /// Start: settings, catalog and its tables, the registration gate, stored credentials moved to the
        /// current scheme, the window's look, plug-ins, the current backup set, locks and threats.
        /// </summary>
        private void frmRbclient_Load(object sender, EventArgs e)
        {
            try
            {
                Logs.WriteLog("rbClient start", 0, 0);

                createtable();
                AddColumnsFor_PSQL_And_MySQL();
                CheckAndEncryptNewDatabase();
                // the registration or key form ran (this window was hidden for it): the client starts again
                // with the new registration
                if (frmRegistration.WM_Registration)
                {
                    Start_RBClient(true);
                    return;
                }
                UpdateDotNetEncryption();

                SetTempFolders();
                PreWork();
                ControlStyle();
                LoadImages_New();
                // the menu's items stand their images above their texts (taller than the designer drew them): the
                // window opens tall enough for every item, the menu strip being anchored to its top and bottom
                Height += Math.Max(0, menuStripVertical.GetPreferredSize(Size.Empty).Height - menuStripVertical.Height);
                ChangeCulture();
                SetCaption();
                CallReg();

                LoadPlugins();
                // the set LoadBackupSet last loaded (Settings BackupSet) opens again: StartupSet falls back to the first one
                int.TryParse(rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "BackupSet", "0"), out Global.StartupSetID);
                Global.StartupSetID = DBModule.StartupSet(Global.StartupSetID);
                LoadBackupSet(Global.StartupSetID);
                LockOptions();

                get_ErrorHandling_Info();
                tmrErrHandling = new System.Timers.Timer(2000);
                tmrErrHandling.Elapsed += tmrErrHandling_Elapsed;
                tmrErrHandling.Start();
                tmrMain.Start();
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in frmRbclient_Load(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>The scheduled task's "run &lt;set&gt;": the Run Now request for that set, with no window.</summary>
        public bool RunSet(string sSetName)
        {
            System.Data.DataTable dt = null;
            DBModule.EnumcboBackupSets(ref dt, 0, true);
            System.Data.DataRow row = dt?.Rows.Cast<System.Data.DataRow>().FirstOrDefault(r => string.Equals(Convert.ToString(r["SetName"]).Trim(), sSetName.Trim(), StringComparison.OrdinalIgnoreCase));
            if (row == null)
            {
                Logs.WriteLog("run: no backup set named " + sSetName, 0, 0);
                return false;
            }
            Global.StartupSetID = Convert.ToInt32(row["SetID"]);
            Global.StartupSetName = Convert.ToString(row["SetName"]);
            mnuRunNow_Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Image.FromFile of the window's images: Mono gives GDI+ the path as it is, and a path with backslashes
        /// fails there ("OutOfMemory").</summary>
        private static Image ImageFromFile(string sPath) => Image.FromFile(sPath.Replace('\\', Path.DirectorySeparatorChar));

        private void SetTempFolders()
        {
            string temp = string.IsNullOrEmpty(Preferences.TempPath) ? Common.AppendBS(Global.ClientDB) + "Temp" : Preferences.TempPath;
            mstrTempFolder = temp;
            mstrCacheFolder = Common.AppendBS(temp) + "Cache";
            mstrSysTempFolder = Common.AppendBS(temp) + "SystemState";
            mstrSecSysTempFolder = Common.AppendBS(temp) + "SystemState2";
            mstrADTempFolder = Common.AppendBS(temp) + "ActiveDirectory";
            mstrSecADTempFolder = Common.AppendBS(temp) + "ActiveDirectory2";
            mstrADDBTempFolder = Common.AppendBS(temp) + "ADDB";
            mstrSQLTempFolder = Common.AppendBS(temp) + "SQL";
            mstrPSQLTempFolder = Common.AppendBS(temp) + "PSQL";
            mstrMySQLTempFolder = Common.AppendBS(temp) + "MySQL";
            mstrExchangeDBTempFolder = Common.AppendBS(temp) + "ExchangeDB";
            mstrSPointTempFolder = Common.AppendBS(temp) + "SharePoint";
            mstrSPointTemp2Folder = Common.AppendBS(temp) + "SharePoint2";
            mstrExchTempFolder = Common.AppendBS(temp) + "Exchange";
            Global.ExchTempFolder = mstrExchTempFolder;
        }

        public void ShowStatusBarMessage(string sMessage)
        {
            tlstrpStatusMessage.Text = sMessage;
            statusStripBottom.Refresh();
        }

        private void RunMenuEnabled(bool bEnabled)
        {
            mnuRunNow.Enabled = bEnabled && CBUSet.mRunAllowed;
            mnuResumeLast.Enabled = bEnabled && Global.NeedsResume;
            mnuLocal.Enabled = bEnabled;
            mnuCancelLast.Enabled = bEnabled;
        }

        private void SyncMenuEnabled(bool bEnabled)
        {
            mnuSynch.Enabled = bEnabled;
            mnuRunSynch0.Enabled = bEnabled;
            mnuRunSynch1.Enabled = bEnabled;
        }

        /// <summary>Resume Last is offered only while the set has an unfinished backup.</summary>
        private void ResumeFlag(bool bOn)
        {
            mnuResumeLast.Enabled = bOn;
            Global.NeedsResume = bOn;
        }

        /// <summary>Deletes the files of a folder that match a pattern (bRecursive: in its subfolders too).</summary>
        private void Kill(string sFolder, string sPattern, bool bRecursive)
        {
            try
            {
                if (!Directory.Exists(sFolder)) return;
                foreach (string f in Directory.GetFiles(sFolder, sPattern, bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                    File.Delete(f);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in Kill(): " + ex.Message, 0, 0);
            }
        }

        private bool IsProcessOpen(string sName) => Process.GetProcessesByName(sName).Length > 0;

        private bool IsExeOpen(string sName) => Process.GetProcesses().Any(p => { try { return string.Equals(p.ProcessName, sName, StringComparison.OrdinalIgnoreCase); } catch { return false; } });

        /// <summary>Ends the processes of that name; true when one was running.</summary>
        private bool KillrbClient(string sName)
        {
            bool bFound = false;
            foreach (Process p in Process.GetProcessesByName(sName))
            {
                if (p.Id == Process.GetCurrentProcess().Id) continue;
                p.Kill();
                bFound = true;
            }
            return bFound;
        }

        /// <summary>The key names of every section of an INI file.</summary>
        private string[] ReadAllKeys(string sIniFile)
        {
            if (!File.Exists(sIniFile)) return new string[0];
            return File.ReadAllLines(sIniFile).Select(l => l.Trim()).Where(l => l.Contains("=") && !l.StartsWith("[") && !l.StartsWith(";")).Select(l => l.Substring(0, l.IndexOf('=')).Trim()).ToArray();
        }

        /// <summary>The entries of VMInstances.ini [Instances] ("name@&#&@vmx path" lines that rbVMBackup.exe I writes), whole as a section read gives them.</summary>
        private string[] ReadAllVMs(string sIniFile)
        {
            if (!File.Exists(sIniFile)) return null;
            bool inSection = false;
            List<string> vms = new List<string>();
            foreach (string line in File.ReadAllLines(sIniFile).Select(l => l.Trim()))
            {
                if (line.StartsWith("[")) { inSection = line.Equals("[Instances]", StringComparison.OrdinalIgnoreCase); continue; }
                if (inSection && line != "") vms.Add(line);
            }
            return vms.ToArray();
        }

        /// <summary>The files under a folder modified on or after the date's day (bRecursive or not: every level).</summary>
        private List<string> DirSearch(string sFolder, DateTime dtFrom, bool bTopOnly)
        {
            List<string> files = new List<string>();
            try
            {
                foreach (string f in Directory.GetFiles(sFolder, "*", bTopOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories))
                    if (File.GetLastWriteTime(f) >= dtFrom.Date) files.Add(f);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in DirSearch(): " + ex.Message, 0, 0);
            }
            return files;
        }

        private void FilesLabel(string sText)
        {
            ShowStatusBarMessage(sText);
        }

        /// <summary>Include (2), exclude (1) or clear (0) the selected file types under AutoSelect.</summary>
        private void ChangeListAutoSelect(int iStatus)
        {
            foreach (LogicNP.FileViewControl.ListItem item in filevw.SelectedItems)
            {
                CBUSet.ChangeStatus("USER_TYPE", item.Path, Common.FileExtOnly(item.Path), 1, iStatus, 0, true);
                Global.IsDirty = true;
            }
            if (folderView1.SelectedNode != null) SetFileListStatus(folderView1.SelectedNode, -1, false);
        }

        /// <summary>The include, exclude and include-permissions marks of the folder tree.</summary>
        private void SetupOverlays_Folder()
        {
            string images = Common.AppendBS(Application.StartupPath) + "images\\";
            Global.lngFtreeSmallInclude = folderView1.AddCustomOverlayIcon(new Icon(images + "includefiles.ico"));
            Global.lngFtreeSmallExclude = folderView1.AddCustomOverlayIcon(new Icon(images + "excludefiles.ico"));
            Global.lngFtreeSmallInclPermissions = folderView1.AddCustomOverlayIcon(new Icon(images + "permission.ico"));
        }

        /// <summary>The same marks for the file list.</summary>
        private void SetupOverlays_File()
        {
            string images = Common.AppendBS(Application.StartupPath) + "images\\";
            Global.lngFlistSmallInclude = filevw.AddCustomOverlayIcon(new Icon(images + "includefiles.ico"));
            Global.lngFlistSmallExclude = filevw.AddCustomOverlayIcon(new Icon(images + "excludefiles.ico"));
            Global.lngFlistSmallInclPermissions = filevw.AddCustomOverlayIcon(new Icon(images + "permission.ico"));
        }

        /// <summary>Clear All: every item of the set is cleared (the caller saves).</summary>
        private void ClearAllSettings()
        {
            foreach (CBUSetItem item in Global.lstCBUSetItem)
                item.Status = 0;
            Global.IsDirty = true;
            if (folderView1.GetFirstNode() != null)
            {
                SetFoldersRecursive(folderView1.GetFirstNode(), -1, false, false);
                SetFolderHighlights(folderView1.GetFirstNode());
            }
            if (folderView1.SelectedNode != null) SetFileListStatus(folderView1.SelectedNode, -1, false);
        }

        /// <summary>Back to the size and place the window had before it was maximised.</summary>
        private void Win_Default_Location()
        {
            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            if (!restoreBounds.IsEmpty) Bounds = restoreBounds;
            lbtnMaximize.Visible = true;
            lbtnMaxmize2.Visible = false;
        }

        private void WindowMaximize()
        {
            restoreBounds = Bounds;
            Bounds = Screen.FromControl(this).WorkingArea;
            lbtnMaximize.Visible = false;
            lbtnMaxmize2.Visible = true;
        }

        /// <summary>The Exchange 2010 mailbox item of the set (the later of the two earlier versions).</summary>
        public void ManualRefreshMailBox2010(string sExt, string strExchPath, string strMailBox)
        {
            ManualRefreshMailBox2010_OLD1(sExt, strExchPath, strMailBox);
        }

        /// <summary>SQL Server catalog: drops a view so that it can be built again.</summary>
        private void UpdateExistingView(string sSchema, string sViewName)
        {
            if (Global.intDBType != (int)enumDBType.enumSQLServer) return;
            objDB.update_Data("IF EXISTS (SELECT * FROM sys.views WHERE name = '" + Common.ReplaceSingleQuote(sViewName) + "') DROP VIEW [" + sViewName + "]");
        }

        /// <summary>SQL Server catalog: the FullCatalog view (the catalog with its set names) that restore reads.</summary>
        private void Update_View_FullCatalog_SQL()
        {
            objDB.update_Data("CREATE VIEW [FullCatalog] AS SELECT [Catalog].*, [Catalog].[Filename] AS OrigName, SetNames.Name AS SetName FROM SetNames INNER JOIN [Catalog] ON SetNames.ID = [Catalog].SetNameID");
        }

        /// <summary>kernel32 CopyFile: non-zero when the file was copied.</summary>
        private static long CopyFile(string sSource, string sTarget, bool bFailIfExists)
        {
            try
            {
                File.Copy(sSource, sTarget, !bFailIfExists);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #region toolbar and menu handlers
        private void ToolStripbtnIncludeSelectedItems_Click(object sender, EventArgs e) => mnuInclude_Click(sender, e);

        private void ToolStripbtnExclude_Click(object sender, EventArgs e) => mnuExclude_Click(sender, e);

        private void ToolStripbtnClear_Click(object sender, EventArgs e) => mnuClear_Click(sender, e);

        /// <summary>Back: the parent folder of the selected one.</summary>
        private void ToolStripbtnBack_Click(object sender, EventArgs e)
        {
            if (folderView1.SelectedNode?.Parent != null) folderView1.SelectedNode = folderView1.SelectedNode.Parent;
        }

        /// <summary>View Details: the file list switches between details and icons.</summary>
        private void ToolStripbtnViewDetails_Click(object sender, EventArgs e)
        {
            filevw.View = filevw.View == View.Details ? View.LargeIcon : View.Details;
        }

        private void mnuNewSet_Click(object sender, EventArgs e) => ToolStripbtnNewSet_Click(sender, e);

        private void mnuDeleteSet_Click(object sender, EventArgs e) => DeleteBackupSet();

        /// <summary>Save As: a new set (its name from frmNewBackupset) with the current selection.</summary>
        private void mnuSaveSetAs_Click(object sender, EventArgs e)
        {
            List<CBUSetItem> selection = Global.lstCBUSetItem.Select(i => new CBUSetItem(i.key, 0, i.Filepath, i.Filename, i.FileExt, i.BackupType, i.Permanent, i.Status, 0)).ToList();
            int oldSet = Global.StartupSetID;
            ToolStripbtnNewSet_Click(sender, e);
            if (Global.StartupSetID == oldSet) return;
            Global.lstCBUSetItem.Clear();
            Global.lstCBUSetItem.AddRange(selection);
            DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(oldSet), false);
            DBModule.LoadGlobalArray(Global.StartupSetID);
            LoadBackupSet(Global.StartupSetID);
        }

        /// <summary>The schedule dialog of the current set (it reads Global.StartupSetID; its pause rows Global.SchedulestartupsetID),
        /// shown modeless: its Close and Cancel only hide it (Hide; Parent = null), which ends no modal loop under Mono.</summary>
        private void mnuSchedule_Click(object sender, EventArgs e)
        {
            Global.SchedulestartupsetID = Global.StartupSetID;
            frmBackupSchedule frm = new frmBackupSchedule();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Show(this);
        }

        private void mnuSimple_Click(object sender, EventArgs e)
        {
            mnuSimple.Checked = !mnuSimple.Checked;
        }

        /// <summary>Test Connection: a TCP connection to the backup server's port.</summary>
        private void mnuTC2_Click(object sender, EventArgs e)
        {
            string server = Preferences.ServerURL;
            int port = int.TryParse(Preferences.FTPPort, out int p) && p > 0 ? p : 21;
            bool ok = false;
            try
            {
                using (System.Net.Sockets.TcpClient c = new System.Net.Sockets.TcpClient())
                    ok = c.ConnectAsync(server, port).Wait(10000) && c.Connected;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in mnuTC2_Click(): " + ex.Message, 0, 0);
            }
            MessageBox.Show(ok ? inifile.IniReadValue("TestConnection", "strMSG1", "Connection to the backup server succeeded.") : inifile.IniReadValue("TestConnection", "strMSG2", "Cannot connect to the backup server."), Global.ProductName, MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void networkDrivesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            folderView1.RefreshTree();
        }

        private void mnubackupLog1_Click_1(object sender, EventArgs e) => mnubackupLog1_Click(sender, e);

        private void mnubackupLog2_Click_1(object sender, EventArgs e) => mnubackupLog2_Click(sender, e);

        private void mnubackupLog3_Click_1(object sender, EventArgs e) => mnubackupLog3_Click(sender, e);

        private int iSetTempDBs = -1;

        /// <summary>Once rbService.exe has taken the run request, the run menu is offered again (Run Now as the set's schedule allows).
        /// A session of the set makes its TempDB\&lt;set&gt;_*.mdb and removes them when it ends, a cancelled one leaves them: when
        /// they change, Resume Last is worked out again as the set's load does.</summary>
        private void tmrMain_Tick(object sender, EventArgs e)
        {
            if (!mnuRunNow.Enabled && File.Exists(NGBackuprunINIPath) && string.IsNullOrEmpty(new INIFile(NGBackuprunINIPath).IniReadValue("NGRunBackup", "SetID", "")))
                RunMenuEnabled(true);
            string sTempDB = Common.AppendBS(Global.ClientDB) + "TempDB";
            int iTempDBs = Directory.Exists(sTempDB) ? Directory.GetFiles(sTempDB, Global.StartupSetID + "_*.mdb").Length : 0;
            if (mnuLocal.Enabled && iTempDBs != iSetTempDBs)
            {
                iSetTempDBs = iTempDBs;
                ResumeFlag(DBModule.ResumeSet(Global.StartupSetID, false) > 0);
            }
        }

        private void spltmaincontainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            filevw.Refresh();
        }

        private void Menu_MouseHover(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null && !item.DropDown.Visible && item.HasDropDownItems) item.ShowDropDown();
        }
        #endregion

        #region window frame handlers
        /// <summary>Unsaved edits to the set are written (as before deleting a set), then the timers stop.</summary>
        private void frmRbclient_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Global.IsDirty && !Global.bCBClosing)
                ToolStripbtnSave_Click(sender, e);
            Global.bCBClosing = true;
            tmrErrHandling?.Stop();
            tmrMain.Stop();
        }

        private void frmRbclient_FormClosed(object sender, FormClosedEventArgs e)
        {
            new RBCommon.RKey().SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "FrmMain_Location", Location.X + "," + Location.Y);
        }

        private void frmRbclient_ResizeEnd(object sender, EventArgs e)
        {
            Global.FrmMain_Location = Location.X + "," + Location.Y;
        }

        private void frmRbclient_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5) ToolStripbtnRefresh_Click(sender, e);
            else if (e.Control && e.KeyCode == Keys.S) ToolStripbtnSave_Click(sender, e);
        }

        private void frmRbclient_MouseDown(object sender, MouseEventArgs e) => pnltopPanel_MouseDown(sender, e);

        private void frmRbclient_MouseMove(object sender, MouseEventArgs e) => pnltopPanel_MouseMove(sender, e);

        private void frmRbclient_MouseUp(object sender, MouseEventArgs e) => pnltopPanel_MouseUp(sender, e);

        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = e.Button == MouseButtons.Left;
            Point p = ((Control)sender).PointToScreen(e.Location);
            offset = new Point(Location.X - p.X, Location.Y - p.Y);
        }

        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isTopPanelDragged) return;
            Point p = ((Control)sender).PointToScreen(e.Location);
            p.Offset(offset);
            Location = p;
        }

        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e) => isTopPanelDragged = false;

        private void pnltopPanel_DoubleClick(object sender, EventArgs e)
        {
            if (lbtnMaximize.Visible) WindowMaximize(); else Win_Default_Location();
        }

        private void lblHeader_MouseDown(object sender, MouseEventArgs e) => pnltopPanel_MouseDown(sender, e);

        private void lblHeader_MouseMove(object sender, MouseEventArgs e) => pnltopPanel_MouseMove(sender, e);

        private void lblHeader_MouseUp(object sender, MouseEventArgs e) => pnltopPanel_MouseUp(sender, e);

        private void lblHeader_DoubleClick(object sender, EventArgs e) => pnltopPanel_DoubleClick(sender, e);

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Close();

        private void lbtnMinimize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => WindowState = FormWindowState.Minimized;

        private void lbtnMaximize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => WindowMaximize();

        private void lbtnMaxmize2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Win_Default_Location();

        private void lbtnClose_MouseHover(object sender, EventArgs e) => lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;

        private void lbtnClose_MouseLeave(object sender, EventArgs e) => lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;

        private void lbtnMinimize_MouseHover(object sender, EventArgs e) => lbtnMinimize.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;

        private void lbtnMinimize_MouseLeave(object sender, EventArgs e) => lbtnMinimize.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;

        private void lbtnMaximize_MouseHover(object sender, EventArgs e) => lbtnMaximize.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;

        private void lbtnMaximize_MouseLeave(object sender, EventArgs e) => lbtnMaximize.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;

        private void lbtnMaxmize2_MouseHover(object sender, EventArgs e) => lbtnMaxmize2.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;

        private void lbtnMaxmize2_MouseLeave(object sender, EventArgs e) => lbtnMaxmize2.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        #endregion
    }
}
