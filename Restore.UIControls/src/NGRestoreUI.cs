// The product's own restore engine library Restore.UIControls is missing from the first commit; NGRestoreUI is its
// control: the backup-set list, folder tree and file grid that calbeZo fills, the events it raises, and the restore
// itself (store files from the backup server, a local or Have-a-Disk folder; decrypted and unzipped as rbCompress.xzip
// wrote them; patches applied; written to the original or a redirected place). Written from 002_CalbeZo's calls and
// the states calbeZo's tmrProgress_Tick steps through on Manager.ENH_Status / ENH_SubStatus.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Restore.UIControls
{
    /// <summary>
    /// Restores backed-up files chosen from a catalog database, and shows that catalog as a folder
    /// tree and a file grid. Most work runs as steps of a state machine kept in Manager.ENH_Status
    /// and ENH_SubStatus: a user action calls Step, which sets the state and raises StepStarted,
    /// the host's timer calls the public method for that state, and each method writes the next
    /// sub-state when it is done. Marks live in the marked ID set and in the catalog's Restore
    /// column. Start_ENH_Restore reads the marked rows, asks the host for full details of each
    /// file, and rebuilds each one through RestoreFile, FetchStore and Unpack. In silent mode no
    /// controls are built and every step runs on the caller's thread.
    /// </summary>
    public class NGRestoreUI : UserControl
    {
        public event EventHandler Cancelled;
        public event RestoreDoneEventHandler RestoreFinished;
        public event RestoreEventHandler RestoreStarted;
        public event FileInfoEventHandler FileInfoRequested;
        public event SearchEventHandler SearchStarted;
        public event CheckEventHandler Checked;
        public event FileRestoreDoneEventHandler FileRestoreFinished;

        /// <summary>
        /// Static, so it is shared by every instance; BindGrid_NEW uses it only when the node
        /// belongs to this instance's own tree.
        /// </summary>
        public static TreeNode tnCurrentNode;
        public static string productname = "Remote Backup";

        public Stopwatch swElapsed = new Stopwatch();
        /// <summary>
        /// The server client that FetchStore logs in with; Start_ENH_Restore logs it out and
        /// releases it in its finally block after every run.
        /// </summary>
        public colRestore cColRest = new colRestore();
        /// <summary>
        /// Rows of the current search or resumed restore. The host refills it through
        /// AddItemToRestore or DelegateAddItem between Start_Search and SearchFinishedDelegate, and
        /// the tree, the grid and the checks on folders all derive from it.
        /// </summary>
        public List<cRestore> cRestoreList = new List<cRestore>();
        public long lng_LoadingFilesCount;

        private readonly bool bSilent;
        private string sStatus = "", sRefPath = "", sPatchRefPath = "";
        private string sFtpUser = "", sFtpPass = "", sFtpServer = "", sFtpPort = "21", sFtpAccount = "", sLocalBackupPath = "";
        private bool bTransferLocal;
        /// <summary>
        /// The restore loop reads this once per file and may run off the UI thread, which is why
        /// UI() marshals control updates; volatile makes a write from the Cancel button visible
        /// there without a lock.
        /// </summary>
        private volatile bool bCancel;
        /// <summary>
        /// Set by UpdateFileInformation while a FileInfoRequested handler runs, so it holds the
        /// answer for the current file as soon as the event returns.
        /// </summary>
        private cRestore infoReply;

        private ComboBox cmbBackupSet = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private TextBox txtSearch = new TextBox { Width = 200 };
        private ComboBox cmbDate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private DateTimePicker dtpFrom = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Short }, dtpTo = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Short };
        private CheckBox chkLatest = new CheckBox { Text = "Latest versions only", Checked = true, AutoSize = true };
        private Button btnSearch = new Button { Text = "Search" }, btnRestore = new Button { Text = "Restore" };
        private Button btnCancel = new Button { Text = "Cancel" }, btnLocation = new Button { Text = "Change...", Width = 80 };
        private RadioButton rbOriginal = new RadioButton { Text = "Original location", Checked = true, AutoSize = true };
        private RadioButton rbRedirect = new RadioButton { Text = "Restore to:", AutoSize = true };
        private TextBox txtRedirect = new TextBox { Width = 300 };
        private TreeView tvFolders = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private DataGridView dgvFiles = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };
        private ProgressBar pbProgress = new ProgressBar { Width = 200, Visible = false };

        public NGRestoreUI() : this(false, "") { }

        /// <summary>
        /// In silent mode only the redirect folder is kept and no child control is created; because
        /// the handle is then never created, UI() runs every action directly. A null redirect path
        /// becomes "", which TargetPath treats as the original location.
        /// </summary>
        public NGRestoreUI(bool bSilentMode, string strRedirectPath)
        {
            bSilent = bSilentMode;
            if (bSilent)
            {
                Manager.sDPathNew = strRedirectPath ?? "";
                return;
            }
            // SearchSql compares the selected text, not its index, with "On", "Before", "After"
            // and "Between"; "All" adds no date condition. MarkRestoreAll's Date_Index_RA values
            // 1–4 follow the same order.
            cmbDate.Items.AddRange(new object[] { "All", "On", "Before", "After", "Between" });
            cmbDate.SelectedIndex = 0;
            // The Mark column must stay at index 0, because both grid handlers test ColumnIndex ==
            // 0 and the values passed to Rows.Add are given in this column order.
            dgvFiles.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Mark", HeaderText = "", Width = 30 });
            foreach (string c in new[] { "Name", "Folder", "Date", "Size", "ID" })
                dgvFiles.Columns.Add(c, c);
            // Hidden but required: MarkRow reads it to learn which catalog row a check belongs to.
            dgvFiles.Columns["ID"].Visible = false;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { cmbBackupSet, txtSearch, cmbDate, dtpFrom, dtpTo, chkLatest, btnSearch });
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            bottom.Controls.AddRange(new Control[] { rbOriginal, rbRedirect, txtRedirect, btnLocation, btnRestore, btnCancel, pbProgress });
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(tvFolders);
            split.Panel2.Controls.Add(dgvFiles);
            // The Fill control is added first so that the top and bottom bars, added after it,
            // claim their edges before it fills the remaining space; added last, it would be laid
            // out under them.
            Controls.Add(split);
            Controls.Add(top);
            Controls.Add(bottom);
            // Nothing is searched here; the state is set and the host's timer carries out the
            // search.
            btnSearch.Click += (s, e) => Step("Bind Treeview", "Start_Search Start");
            btnRestore.Click += (s, e) => Restore_Start();
            // The flag stops the restore loop before its next file; outside the "Progress" status
            // the Cancelled event is raised at once as well.
            btnCancel.Click += (s, e) => { bCancel = true; if (Manager.ENH_Status != "Progress") Cancelled?.Invoke(this, EventArgs.Empty); };
            btnLocation.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog())
                    if (dlg.ShowDialog() == DialogResult.OK) { txtRedirect.Text = dlg.SelectedPath; rbRedirect.Checked = true; }
            };
            // a click on a mark is committed at once (Mono raises no CurrentCellDirtyStateChanged for a check box cell)
            dgvFiles.CellContentClick += (s, e) => { if (e.ColumnIndex == 0) dgvFiles.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            // RowIndex >= 0 leaves out the header row, which has no ID cell to read.
            dgvFiles.CellValueChanged += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex == 0) MarkRow(dgvFiles.Rows[e.RowIndex]); };
            tvFolders.AfterCheck += (s, e) =>
            {
                // Checked values set from code, such as those Bind_Folders sets, arrive with
                // Action Unknown. Returning here keeps a rebind from re-marking every file in a
                // folder.
                if (e.Action == TreeViewAction.Unknown) return;
                tnCurrentNode = e.Node;
                Manager.TVChecked = e.Node.Checked;
                Step("Bind Grid", "Update SubFolders");
            };
            // Selecting a folder only queues a grid rebind; BindGrid_NEW then shows that folder's
            // files.
            tvFolders.AfterSelect += (s, e) => { tnCurrentNode = e.Node; Step("Bind Grid", "BindGrid"); };
        }

        /// <summary>Raised when the user starts a step that the host's timer carries out (search, a folder's mark, restore):
        /// calbeZo's timer stops when a restore ends, and starts again here.</summary>
        public event EventHandler StepStarted;

        /// <summary>
        /// Every user-started step clears the previous restore's completion flags, so the host does
        /// not read an old outcome as the result of the new step.
        /// </summary>
        private void Step(string sStatus, string sSubStatus)
        {
            // the restore that ended before is no longer the window's state
            if (Manager.RESTORE_COMPLETED || Manager.RESTORE_COMPLETED_WITH_ERRORS) AddStatus("");
            Manager.RESTORE_COMPLETED = Manager.RESTORE_COMPLETED_WITH_ERRORS = Manager.ENH_LastBatch = false;
            Manager.ENH_Status = sStatus;
            Manager.ENH_SubStatus = sSubStatus;
            StepStarted?.Invoke(this, EventArgs.Empty);
        }

        #region helpers
        public string AppendBS(string s) { return Manager.AppendBS(s); }

        /// <summary>The name after the last "\" or "/".</summary>
        public string FileNameOnly(string sPath)
        {
            // For example, "C:\Data\a.txt" gives "a.txt"; a path without a separator comes back
            // whole, and null gives "".
            if (sPath == null) return "";
            int i = sPath.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? sPath : sPath.Substring(i + 1);
        }

        /// <summary>A file name without its extension.</summary>
        public string OnlyFileName(string sName)
        {
            // i <= 0 also covers a name whose only dot is its first character: ".profile" comes
            // back whole, "a.tar.gz" gives "a.tar", and null gives null.
            int i = (sName ?? "").LastIndexOf('.');
            return i <= 0 ? sName : sName.Substring(0, i);
        }

        /// <summary>Decrypts a catalog value (either stored scheme); a value that is not encrypted comes back as it is.</summary>
        public string DecryptString(string s) { return Crypto.StringCheckAndDecrypt(s); }

        public string StringDecrypt(string s) { return Crypto.StringCheckAndDecrypt(s); }

        /// <summary>True when the host answers as an Active Directory domain controller (its LDAP port takes a connection).</summary>
        public bool hasActDir(string sHost)
        {
            // A refused connection, an unknown host, or no answer within 1000 ms all give false;
            // disposing the client drops any attempt still pending.
            try
            {
                using (var c = new System.Net.Sockets.TcpClient())
                    return c.ConnectAsync(sHost, 389).Wait(1000) && c.Connected;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// The status text is only stored here; the host reads it through Show_Status. A null value
        /// becomes "".
        /// </summary>
        public void AddStatus(string s) { sStatus = s ?? ""; }
        public string Show_Status() { return sStatus; }
        public string Show_DBType() { return Manager.DBType == (int)DBType.SQLServer ? "SQL Server" : "MS Access"; }

        public void setTempPathParams(string sRef, string sPatchRef)
        {
            sRefPath = sRef ?? "";
            // Unlike FTPParameters, an empty patch path leaves the previous one in place.
            if (!string.IsNullOrEmpty(sPatchRef)) sPatchRefPath = sPatchRef;
        }

        /// <summary>
        /// The values are stored for FetchStore, which uses them only when a store file is not
        /// found in the Have-a-Disk or local folder. The method argument is passed to Login as its
        /// account.
        /// </summary>
        public void FTPParameters(string user, string pass, string server, string port, string method, string refPath, string patchRefPath, bool bLocal, string localPath)
        {
            sFtpUser = user; sFtpPass = pass; sFtpServer = server; sFtpPort = port; sFtpAccount = method;
            sRefPath = refPath ?? ""; sPatchRefPath = patchRefPath ?? ""; bTransferLocal = bLocal; sLocalBackupPath = localPath ?? "";
            // Advances only the "Loading FTP Details" step: Force Resume goes on to "Load Grid",
            // and every other state goes to "Resume Check".
            if (Manager.ENH_SubStatus == "Loading FTP Details")
                Manager.ENH_SubStatus = Manager.ENH_Status == "Force Resume" ? "Load Grid" : "Resume Check";
        }

        private void UI(Action a)
        {
            // Without a handle, Invoke would throw, so the action runs on the calling thread.
            // Otherwise Invoke marshals it and waits, which lets callers read values captured in
            // the lambda as soon as UI() returns.
            if (bSilent || !IsHandleCreated) a();
            else if (InvokeRequired) Invoke(a);
            else a();
        }

        public void EnableControls(bool b) { UI(() => { foreach (Control c in Controls) c.Enabled = b; btnCancel.Enabled = true; }); }
        public void Visible_Progress() { UI(() => pbProgress.Visible = true); }
        #endregion

        #region catalog
        /// <summary>A catalog connection. The Jet/SQL Server stand-in classes are compiled into each assembly, so the
        /// host's own connection class (the one calbeZo's handlers use) is taken when it has one: the readers handed
        /// to calbeZo (Data_MDB, Data_SQL) are then of the type it reads.</summary>
        private IDbConnection Open()
        {
            bool sql = Manager.DBType == (int)DBType.SQLServer;
            // A handler's Target is null when the handler is static; then, or when no handler is
            // attached, the connection classes referenced here are used.
            Delegate host = (Delegate)SearchStarted ?? FileInfoRequested;
            Type t = host == null || host.Target == null ? null
                : host.Target.GetType().Assembly.GetType(sql ? "System.Data.SqlClient.SqlConnection" : "System.Data.OleDb.OleDbConnection");
            IDbConnection cn = t != null ? (IDbConnection)Activator.CreateInstance(t, Manager.ConnString)
                : sql ? (IDbConnection)new SqlConnection(Manager.ConnString) : new OleDbConnection(Manager.ConnString);
            // The connection is returned open; each caller disposes it, and SearchReader keeps it
            // alive in readerConn.
            cn.Open();
            return cn;
        }

        private static void Param(IDbCommand cmd, string name, object value)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value;
            cmd.Parameters.Add(p);
        }

        private DataTable Query(string sql, params object[] nameValues)
        {
            using (IDbConnection cn = Open())
            using (IDbCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = sql;
                // OleDb binds parameters by position, not by name, so pairs must be added in the
                // order their placeholders appear in the SQL.
                for (int i = 0; i + 1 < nameValues.Length; i += 2) Param(cmd, (string)nameValues[i], nameValues[i + 1]);
                var dt = new DataTable();
                // Loading into a DataTable copies every row before the connection is disposed, so
                // callers can use the result afterwards.
                using (IDataReader r = cmd.ExecuteReader()) dt.Load(r);
                return dt;
            }
        }

        /// <summary>
        /// Returns the number of affected rows; MarkRestoreAll stores it as its count of selected
        /// files.
        /// </summary>
        private int Execute(string sql, params object[] nameValues)
        {
            using (IDbConnection cn = Open())
            using (IDbCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i + 1 < nameValues.Length; i += 2) Param(cmd, (string)nameValues[i], nameValues[i + 1]);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Fills the backup-set list from SetNames and notes whether files are still marked (a restore to resume).</summary>
        public void BindBackupSets()
        {
            try
            {
                DataTable dt = Query("SELECT [ID], [Name] FROM [SetNames] ORDER BY [Name]");
                UI(() =>
                {
                    cmbBackupSet.Items.Clear();
                    // "All" sits at index 0 and is selected by default; Start_Search passes it on
                    // as an empty set name.
                    cmbBackupSet.Items.Add("All");
                    foreach (DataRow r in dt.Rows) cmbBackupSet.Items.Add(Convert.ToString(r["Name"]));
                    cmbBackupSet.SelectedIndex = 0;
                });
                // Any row still marked in the catalog means an earlier restore left files behind.
                Manager.ENH_ResumeRestore = Convert.ToInt32(Query("SELECT COUNT(*) AS CNT FROM [Catalog] WHERE [Restore] <> 0").Rows[0][0]) > 0;
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in BindBackupSets() - " + ex.Message);
            }
            // The step advances even when the queries failed, so the timer's state machine does
            // not stop on this sub-state.
            if (Manager.ENH_SubStatus == "Loading BackupSets")
                Manager.ENH_SubStatus = Manager.ENH_Status == "Force Resume" ? "Update Fields" : "Load FTP Details";
        }

        public void setBackupSet(string sSetName)
        {
            // A name not in the list leaves the current selection unchanged.
            UI(() => { if (cmbBackupSet.Items.Contains(sSetName)) cmbBackupSet.SelectedItem = sSetName; });
        }

        public void Update_Selected_BackupSet() { setBackupSet(Manager.selected_SetNameText); }

        public void Update_SetNames_Status(long lFiles, double dBytes)
        {
            Manager.raFilesSelected = lFiles;
            // The cast drops any fractional part of the byte total.
            Manager.raBytesSelected = (long)dBytes;
        }

        /// <summary>The search rows of the chosen set, name mask and date for calbeZo's get_Million_Data: the catalog
        /// columns with OrigName and SetName; "Latest versions only" keeps the newest row of each file within the dates.</summary>
        private string SearchSql(out List<object> args)
        {
            args = new List<object>();
            // Only catalog rows with Status 2 are searched.
            string sql = "SELECT [Catalog].*, [Catalog].[Filename] AS OrigName, [SetNames].[Name] AS SetName FROM [Catalog] INNER JOIN [SetNames] ON [SetNames].[ID] = [Catalog].[SetNameID] WHERE [Catalog].[Status] = 2";
            if (Manager.Filters_SetName != "" && Manager.Filters_SetName != "All") { sql += " AND [SetNames].[Name] = @set"; args.Add("@set"); args.Add(Manager.Filters_SetName); }
            // "*" becomes "%" and the mask is wrapped in "%", so "rep*.doc" matches any name
            // containing "rep", later followed by ".doc".
            if (Manager.Filters_Filename != "") { sql += " AND [Catalog].[Filename] LIKE @mask"; args.Add("@mask"); args.Add("%" + Manager.Filters_Filename.Replace("*", "%") + "%"); }
            string d = Manager.Filters_Date;
            // These mark where the date condition and its arguments start, so the newest-version
            // subquery can copy exactly that part.
            int at = sql.Length, n = args.Count;
            // Only the day of dtpFrom counts: a From value of day D at 14:30 gives D 00:00 ≤
            // DateStamp < D+1 00:00. "After" starts at the following day, so day D itself is
            // excluded, and "Between" includes the whole To day.
            if (d == "On") { sql += " AND [Catalog].[DateStamp] >= @d1 AND [Catalog].[DateStamp] < @d2"; args.AddRange(new object[] { "@d1", Manager.dtpFrom.Date, "@d2", Manager.dtpFrom.Date.AddDays(1) }); }
            else if (d == "Before") { sql += " AND [Catalog].[DateStamp] < @d1"; args.AddRange(new object[] { "@d1", Manager.dtpFrom.Date }); }
            else if (d == "After") { sql += " AND [Catalog].[DateStamp] >= @d1"; args.AddRange(new object[] { "@d1", Manager.dtpFrom.Date.AddDays(1) }); }
            else if (d == "Between") { sql += " AND [Catalog].[DateStamp] >= @d1 AND [Catalog].[DateStamp] < @d2"; args.AddRange(new object[] { "@d1", Manager.dtpFrom.Date, "@d2", Manager.dtpTo.Date.AddDays(1) }); }
            if (Manager.RES_OMRV)
            {
                // the newest version within the chosen dates
                sql += " AND [Catalog].[DateStamp] = (SELECT MAX(c2.[DateStamp]) FROM [Catalog] AS c2 WHERE c2.[Filename] = [Catalog].[Filename] AND c2.[SetNameID] = [Catalog].[SetNameID]" + sql.Substring(at).Replace("[Catalog].", "c2.").Replace("@d", "@l") + ")";
                // end is fixed before the loop, so the copies it appends are not visited again.
                // They follow the outer arguments in the order their placeholders appear; for
                // "Between" the order is @d1, @d2, @l1, @l2, as positional binding needs.
                for (int i = n, end = args.Count; i < end; i += 2) args.AddRange(new[] { ((string)args[i]).Replace("@d", "@l"), args[i + 1] });
            }
            // Within each file name the newest version comes first.
            return sql + " ORDER BY [Catalog].[Filename], [Catalog].[DateStamp] DESC";
        }

        /// <summary>
        /// The connection behind the last reader handed out. It has to stay open while that reader
        /// is read, and it closes when the next reader is requested, so a caller must finish one
        /// reader before asking for another.
        /// </summary>
        private IDbConnection readerConn;

        private IDataReader SearchReader()
        {
            if (readerConn != null) readerConn.Dispose();
            readerConn = Open();
            IDbCommand cmd = readerConn.CreateCommand();
            cmd.CommandText = SearchSql(out List<object> args);
            for (int i = 0; i + 1 < args.Count; i += 2) Param(cmd, (string)args[i], args[i + 1]);
            return cmd.ExecuteReader();
        }

        /// <summary>The search rows as the host's OleDbDataReader / SqlDataReader (see Open).</summary>
        public dynamic Data_MDB { get { return SearchReader(); } }
        public dynamic Data_SQL { get { return SearchReader(); } }

        /// <summary>Takes the search choices and asks calbeZo to load the rows (SearchStarted).</summary>
        public void Start_Search()
        {
            // The filter values are copied on the UI thread into Manager's shared fields, where
            // SearchSql and MarkRestoreAll read them. Because UI() waits, set holds the chosen
            // name by the time the event is raised.
            string set = "All";
            UI(() =>
            {
                set = Convert.ToString(cmbBackupSet.SelectedItem ?? "All");
                Manager.Filters_SetName = set;
                Manager.Filters_Filename = txtSearch.Text.Trim();
                Manager.Filters_Date = Convert.ToString(cmbDate.SelectedItem ?? "All");
                Manager.dtpFrom = dtpFrom.Value;
                Manager.dtpTo = dtpTo.Value;
                Manager.RES_OMRV = chkLatest.Checked;
            });
            // The host refills the list through AddItemToRestore while it handles SearchStarted.
            cRestoreList.Clear();
            Manager.ENH_FirstBatch = true;
            SearchStarted?.Invoke(this, new SelectInfoEventArgs(set == "All" ? "" : set));
        }

        /// <summary>The rows are loaded: show them and finish the search state.</summary>
        public void SearchFinishedDelegate()
        {
            Bind_Folders();
            BindGrid_NEW(true);
            if (Manager.ENH_Status == "Bind Treeview") Manager.ENH_SubStatus = "Show Controls";
        }

        public void AddItemToRestore(cRestore item) { cRestoreList.Add(item); }

        /// <summary>Adds one row under a category (a plug-in's tree branch) to the list.</summary>
        public void DelegateAddItem(string sCategory, string sShortName, cRestore item)
        {
            // The short name is not stored. A row without its own FullPFolder gets the category as
            // its folder.
            if (item == null) return;
            item.FullPFolder = string.IsNullOrEmpty(item.FullPFolder) ? sCategory : item.FullPFolder;
            cRestoreList.Add(item);
        }

        /// <summary>
        /// The text before the last separator: "C:\Docs\a.txt" gives "C:\Docs", and a name without
        /// a separator gives "", which the tree shows as "\".
        /// </summary>
        private static string FolderOf(cRestore c)
        {
            string f = c.FileName ?? "";
            int i = f.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? "" : f.Substring(0, i);
        }

        /// <summary>
        /// IDs of rows marked for restore. BuildQuery_ForBindTree loads it from the catalog and
        /// SetMark changes it; the checks in both the grid and the tree are read from it.
        /// </summary>
        private HashSet<long> marked = new HashSet<long>();

        public void BuildQuery_ForBindTree()
        {
            try
            {
                // The whole set is replaced; when the query fails, the previous marks stay.
                marked = new HashSet<long>(Query("SELECT [ID] FROM [Catalog] WHERE [Restore] <> 0").Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])));
            }
            catch (Exception ex) { Manager.WriteLog("Error in BuildQuery_ForBindTree() - " + ex.Message); }
            // Both the start and the in-progress sub-state move on to loading the folders.
            if (Manager.ENH_SubStatus == "BuildQuery Start" || Manager.ENH_SubStatus == "BuildQuery Started") Manager.ENH_SubStatus = "Load Folders Start";
        }

        /// <summary>Loads the marked rows into the list (a resumed restore shows the files still to do).</summary>
        public void Try_Binding_Tree()
        {
            try
            {
                // Only a resumed restore replaces the search results with the rows still marked in
                // the catalog.
                if (Manager.ENH_Status == "Resume Restore" || Manager.ENH_Status == "Force Resume")
                {
                    cRestoreList.Clear();
                    cRestoreList.AddRange(MarkedFiles());
                }
                Manager.Folders_Count = cRestoreList.Select(FolderOf).Distinct().Count();
            }
            catch (Exception ex) { Manager.WriteLog("Error in Try_Binding_Tree() - " + ex.Message); }
            // Set even after an error, so the state machine goes on to bind the folders.
            Manager.ENH_SubStatus = "Bind Folders";
        }

        public void Bind_Folders()
        {
            // The tree is flat: one top-level node per distinct folder, with the folder path as
            // the node key.
            var folders = cRestoreList.Select(FolderOf).Distinct().OrderBy(f => f).ToList();
            Manager.Folders_Count = folders.Count;
            UI(() =>
            {
                tvFolders.Nodes.Clear();
                // A folder is checked only when every listed file in it is marked. Setting Checked
                // from code raises AfterCheck with Action Unknown, which the handler ignores.
                foreach (string f in folders)
                    tvFolders.Nodes.Add(f, f == "" ? "\\" : f).Checked = cRestoreList.Where(c => FolderOf(c) == f).All(c => marked.Contains(c.RcdID));
            });
            if (Manager.ENH_Status == "Bind Treeview" && Manager.ENH_SubStatus == "Binding Folders") Manager.ENH_SubStatus = "Show Controls";
        }

        /// <summary>Shows the files of the chosen folder (all when none is chosen) with their marks.</summary>
        public void BindGrid_NEW(bool bChecked)
        {
            // A node from another instance's tree, or no node at all, shows files from every
            // folder.
            string folder = tnCurrentNode != null && tnCurrentNode.TreeView == tvFolders ? tnCurrentNode.Name : null;
            // The grid shows at most Manager.Grid_BatchSize rows.
            var rows = cRestoreList.Where(c => folder == null || FolderOf(c) == folder).Take(Manager.Grid_BatchSize).ToList();
            UI(() =>
            {
                dgvFiles.Rows.Clear();
                // Values are given in column order: Mark, Name, Folder, Date, Size and the hidden
                // ID.
                foreach (cRestore c in rows)
                    dgvFiles.Rows.Add(marked.Contains(c.RcdID), FileNameOnly(c.FileName), FolderOf(c), c.DateStamp.ToString("g"), Manager.FileSize(c.OrigSize), c.RcdID);
            });
            // After a rebind, a resumed restore goes on to count its files; Bind Grid and Force
            // Resume each move to their own completion sub-state.
            if (Manager.ENH_SubStatus == "BindingGrid" || Manager.ENH_SubStatus == "Binding Folders")
            {
                if (Manager.ENH_Status == "Resume Restore") Manager.ENH_SubStatus = "Get Files Count";
                else if (Manager.ENH_Status == "Bind Grid" || Manager.ENH_Status == "Force Resume") Manager.ENH_SubStatus = Manager.ENH_Status == "Force Resume" ? "Start ForceResume" : "BindGrid Complete";
            }
            // Ends the next-batch step whatever sub-state it was in.
            if (Manager.ENH_Status == "GE-NextBatch") Manager.ENH_SubStatus = "NB-End";
        }

        private void MarkRow(DataGridViewRow row)
        {
            // The hidden ID column ties the grid row to its catalog row.
            long id = Convert.ToInt64(row.Cells["ID"].Value);
            // An empty cell converts to false, so it unmarks the file.
            bool b = Convert.ToBoolean(row.Cells["Mark"].Value);
            SetMark(id, b);
        }

        /// <summary>
        /// No catalog row is written here; the Checked event carries the change out of the control.
        /// </summary>
        private void SetMark(long id, bool b)
        {
            if (b) marked.Add(id); else marked.Remove(id);
            Checked?.Invoke(this, new FileIDEventArgs(id, b));
        }

        /// <summary>Marks or unmarks every listed file under the node.</summary>
        public void CheckChildrenNew(TreeNode node, bool bChecked, int iLevel)
        {
            // A null node marks or unmarks every listed file.
            string folder = node == null ? null : node.Name;
            // A prefix match must be followed by a separator, so "C:\Doc" does not take in
            // "C:\Docs". ToList takes a snapshot, so a Checked handler can change cRestoreList
            // without breaking the loop.
            foreach (cRestore c in cRestoreList.Where(c => folder == null || FolderOf(c) == folder || FolderOf(c).StartsWith(folder + "\\") || FolderOf(c).StartsWith(folder + "/")).ToList())
                SetMark(c.RcdID, bChecked);
            Manager.ENH_SubStatus = "BindGrid";
        }

        /// <summary>Lists only the rows whose name holds the search text.</summary>
        public void SearchFile_InGrid()
        {
            string text = "";
            // An empty search text matches every row, because IndexOf("") is 0; unlike
            // BindGrid_NEW, the result is not cut to the batch size.
            UI(() => text = txtSearch.Text.Trim());
            var rows = cRestoreList.Where(c => (c.FileName ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            UI(() =>
            {
                dgvFiles.Rows.Clear();
                foreach (cRestore c in rows)
                    dgvFiles.Rows.Add(marked.Contains(c.RcdID), FileNameOnly(c.FileName), FolderOf(c), c.DateStamp.ToString("g"), Manager.FileSize(c.OrigSize), c.RcdID);
            });
            Manager.ENH_SubStatus = "Search Complete";
        }

        /// <summary>Counts the marked files and their size.</summary>
        public void get_Marked_Count()
        {
            try
            {
                DataTable dt = Query("SELECT COUNT(*) AS CNT, SUM([OrigSize]) AS OrigSize FROM [Catalog] WHERE [Restore] <> 0");
                long files = Convert.ToInt64(dt.Rows[0]["CNT"]);
                // SUM over no rows gives NULL, which is counted as 0 bytes.
                double bytes = dt.Rows[0]["OrigSize"] == DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["OrigSize"]);
                Update_SetNames_Status(files, bytes);
                Manager.ENH_Total_Files_Count = files;
                Manager.ENH_Total_Bytes_Count = Manager.FileSize(bytes);
                AddStatus(files + " files marked (" + Manager.ENH_Total_Bytes_Count + ")");
            }
            catch (Exception ex) { Manager.WriteLog("Error in get_Marked_Count() - " + ex.Message); }
            // Resume Restore and Bind Grid end in BindGrid Complete, Grid Events goes to GE-End,
            // and Grid Header Events returns to Bind Grid as complete.
            if (Manager.ENH_Status == "Resume Restore" || Manager.ENH_Status == "Bind Grid") Manager.ENH_Status = "BindGrid Complete";
            else if (Manager.ENH_Status == "Grid Events") Manager.ENH_SubStatus = "GE-End";
            else if (Manager.ENH_Status == "Grid Header Events") { Manager.ENH_Status = "Bind Grid"; Manager.ENH_SubStatus = "BindGrid Complete"; }
        }

        /// <summary>Unmarks every file.</summary>
        public void ClearMarkedFiles()
        {
            try { Execute("UPDATE [Catalog] SET [Restore] = 0 WHERE [Restore] <> 0"); }
            catch (Exception ex) { Manager.WriteLog("Error in ClearMarkedFiles() - " + ex.Message); }
            // The set is cleared even when the UPDATE failed, so the grid can show no marks while
            // the catalog still holds them.
            marked.Clear();
            BindGrid_NEW(true);
            Manager.ENH_Status = "Clear Search Complete";
        }

        /// <summary>Builds the file index a full-catalog search needs, then searches.</summary>
        public void Update_DB()
        {
            Manager.ENH_SubStatus = "Start_Search Start";
        }

        /// <summary>Continues the restore of the files still marked: their list is loaded through the Resume Restore states.</summary>
        public void Resume_Restore()
        {
            Manager.ResumeRestore = true;
            Manager.ENH_Status = "Resume Restore";
            Manager.ENH_SubStatus = "BuildQuery Start";
        }

        public void update_Fields_For_ForceResume()
        {
            Manager.ENH_SubStatus = "Load FTP Details";
        }

        public void Update_Complete_Status()
        {
            if (Manager.RESTORE_COMPLETED || Manager.RESTORE_COMPLETED_WITH_ERRORS) AddStatus(Manager.Restore_Complete_Status);
        }
        #endregion

        #region restore
        /// <summary>The Restore button: takes the target and starts the restore (the timer runs it; silent runs it here).</summary>
        public void Restore_Start()
        {
            // "Original location" stores "", which TargetPath reads as restoring each file to its
            // own path.
            if (!bSilent)
                UI(() => Manager.sDPathNew = rbRedirect.Checked ? txtRedirect.Text.Trim() : "");
            bCancel = false;
            // Silent mode restores at once on the caller's thread; otherwise the "Restore" state
            // is set and the timer starts it, keeping the current sub-state.
            if (bSilent) Start_ENH_Restore(EventArgs.Empty);
            else Step("Restore", Manager.ENH_SubStatus);
        }

        public void UpdateFileDelegate(cRestore info) { UpdateFileInformation(info); }

        /// <summary>
        /// The FileInfoRequested handler is expected to call this before the event returns;
        /// Start_ENH_Restore reads the answer right after raising the event.
        /// </summary>
        public void UpdateFileInformation(cRestore info) { infoReply = info; }

        /// <summary>The catalog rows marked for restore.</summary>
        private List<cRestore> MarkedFiles()
        {
            var list = new List<cRestore>();
            foreach (DataRow r in Query("SELECT * FROM [Catalog] WHERE [Restore] <> 0 ORDER BY [ID]").Rows)
            {
                // A missing column and a NULL both give "", and d turns "" into 0, so a catalog
                // without, for example, a Patch column still loads with Patch 0.
                Func<string, string> s = n => r.Table.Columns.Contains(n) && r[n] != DBNull.Value ? Convert.ToString(r[n]) : "";
                Func<string, double> d = n => s(n) == "" ? 0 : Convert.ToDouble(r[n]);
                string file = s("Filename"), ext = s("Extension");
                // When StoreMethod is 0, the store name is the file name, a dot and the extension,
                // for example "report" and "doc" give "report.doc"; otherwise the StoreName column
                // is used.
                int storeMethod = (int)d("StoreMethod");
                var c = new cRestore(Convert.ToInt64(r["ID"]), file, ext, s("SubFolder"), (long)d("SetNameID"), r["DateStamp"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["DateStamp"]),
                    DecryptString(s("Attributes")), file, storeMethod, storeMethod == 0 ? file + "." + ext : s("StoreName"), (int)d("EncryptMethod"), s("Plugin"),
                    s("File") == "" ? file : s("File"), d("OrigSize"), d("PrepSize"), (long)d("Patch"), "", false, "", (long)d("LPathID"), s("BackupLocation") == "" ? "1000" : s("BackupLocation"));
                // bPathID is true exactly when LPathID is not 0.
                c.bPathID = c.LPathID != 0;
                c.FullPFolder = s("FullPFolder");
                c.DependentFolder = s("DependentFolder");
                list.Add(c);
            }
            return list;
        }

        /// <summary>Restore All: marks every file of the chosen set within the chosen dates.</summary>
        private void MarkRestoreAll()
        {
            // Rows already marked are counted again in the total that Execute returns.
            string sql = "UPDATE [Catalog] SET [Restore] = -1 WHERE [Status] = 2";
            var args = new List<object>();
            if (!string.IsNullOrEmpty(Manager.selected_SetNameText) && Manager.selected_SetNameText != "All")
            {
                sql += " AND [SetNameID] IN (SELECT [ID] FROM [SetNames] WHERE [Name] = @set)";
                args.AddRange(new object[] { "@set", Manager.selected_SetNameText });
            }
            DateTime from = Manager.dtpFrom.Date, to = Manager.dtpTo.Date;
            // 1 to 4 give the same ranges as On, Before, After and Between in SearchSql; 0 or any
            // other value adds no date condition.
            switch (Manager.Date_Index_RA)
            {
                case 1: sql += " AND [DateStamp] >= @d1 AND [DateStamp] < @d2"; args.AddRange(new object[] { "@d1", from, "@d2", from.AddDays(1) }); break;
                case 2: sql += " AND [DateStamp] < @d1"; args.AddRange(new object[] { "@d1", from }); break;
                case 3: sql += " AND [DateStamp] >= @d1"; args.AddRange(new object[] { "@d1", from.AddDays(1) }); break;
                case 4: sql += " AND [DateStamp] >= @d1 AND [DateStamp] < @d2"; args.AddRange(new object[] { "@d1", from, "@d2", to.AddDays(1) }); break;
            }
            Manager.raFilesSelected = Execute(sql, args.ToArray());
        }

        /// <summary>Restores every marked file, then raises RestoreFinished. Each file restored is reported
        /// (FileRestoreFinished) so its mark is cleared; a stopped restore leaves the rest marked to resume.</summary>
        public void Start_ENH_Restore(EventArgs e)
        {
            // A restore takes its state and flags back to their starting values, so a cancel from
            // an earlier run does not stop this one.
            Manager.ENH_SubStatus = "Restoring";
            Manager.RESTORE_COMPLETED = Manager.RESTORE_COMPLETED_WITH_ERRORS = false;
            bCancel = false;
            long done = 0, failed = 0;
            try
            {
                // Raised before any file is read, so handlers can prepare first, for example by
                // answering FTPParameters.
                RestoreStarted?.Invoke(this, e ?? EventArgs.Empty);
                if (Manager.ENH_RestoreAll)
                {
                    // the wizard's "Restore to:" folder, or "Original Location"
                    Manager.sDPathNew = Manager.RedirectLoc_RestoreAll == "Original Location" ? "" : Manager.RedirectLoc_RestoreAll;
                    MarkRestoreAll();
                }
                // A silent run that was given rows restores a copy of them; every other run
                // restores the rows marked in the catalog, including those marked just above by
                // Restore All.
                List<cRestore> files = bSilent && cRestoreList.Count > 0 ? new List<cRestore>(cRestoreList) : MarkedFiles();
                Manager.RES_Total_Files_Selected = files.Count;
                Manager.RES_Total_Bytes_Selected = files.Sum(f => f.OrigSize);
                // An empty list still gives the bar a maximum of 1, with its value left at 0.
                UI(() => { pbProgress.Visible = true; pbProgress.Maximum = Math.Max(1, files.Count); pbProgress.Value = 0; });
                foreach (cRestore file in files)
                {
                    // A cancel takes effect between files; the file in progress is always
                    // finished.
                    if (bCancel) break;
                    // The counter is 1-based: after 3 files restored and 1 failed, the text reads
                    // "(5 of N)".
                    AddStatus("Restoring " + FileNameOnly(file.FileName) + " (" + (done + failed + 1) + " of " + files.Count + ")");
                    // Cleared first, so an answer given for the previous file is never used for
                    // this one.
                    infoReply = null;
                    FileInfoRequested?.Invoke(this, new FileEventArgs(file));
                    // The host's answer is used only when it reports HasFullInformation == 1;
                    // otherwise the catalog row is restored as it stands.
                    cRestore full = infoReply != null && infoReply.HasFullInformation == 1 ? infoReply : file;
                    if (RestoreFile(full))
                    {
                        done++;
                        Manager.RES_Restore_Done_Count++;
                        Manager.RES_Restore_Done_Bytes += file.OrigSize;
                        // Only successes are reported and unmarked; a failed file keeps its mark,
                        // so a resumed restore tries it again.
                        FileRestoreFinished?.Invoke(this, new FileIDEventArgs(file.RcdID, true));
                        marked.Remove(file.RcdID);
                    }
                    else
                    {
                        failed++;
                        Manager.RES_Restore_Error_Count++;
                        Manager.RES_Not_Restored_Bytes += file.OrigSize;
                    }
                    UI(() => pbProgress.Value = Math.Min(pbProgress.Maximum, (int)(done + failed)));
                }
            }
            catch (Exception ex)
            {
                // An error outside RestoreFile stops the loop and counts as one more failure.
                failed++;
                Manager.WriteLog("Error in Start_ENH_Restore() - " + ex.Message);
            }
            finally
            {
                // Errors from logout or disconnect are swallowed, so the component is always
                // released.
                try { cColRest.Logout(); cColRest.Disconnect(); } catch (Exception) { }
                cColRest.ReleaseFTPComponent();
            }
            Manager.raAllFilesRestored = done;
            Manager.raAllFilesNotRestored = failed;
            // For example, "Restore Stopped (12 restored, 1 failed)".
            Manager.Restore_Complete_Status = (bCancel ? "Restore Stopped" : "Restore Complete") + " (" + done + " restored, " + failed + " failed)";
            AddStatus(Manager.Restore_Complete_Status);
            BindGrid_NEW(true);
            Manager.ENH_Status = Manager.ENH_SubStatus = "";
            Manager.ENH_LastBatch = true;
            // A stopped restore counts as finished with errors even when no file failed.
            if (failed > 0 || bCancel) Manager.RESTORE_COMPLETED_WITH_ERRORS = true; else Manager.RESTORE_COMPLETED = true;
            RestoreFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Where a file goes: its own path, or under the redirect folder without its root.</summary>
        public string TargetPath(string sFile)
        {
            // An empty redirect means the file's original path.
            if (string.IsNullOrEmpty(Manager.sDPathNew)) return sFile;
            string rel = sFile;
            // The drive is dropped and leading separators are trimmed; otherwise Path.Combine
            // would keep the rooted path and ignore the redirect. "C:\Data\a.txt" redirected to
            // "D:\Restore" becomes "D:\Restore\Data\a.txt", and "\\srv\share\x" becomes
            // "D:\Restore\srv\share\x".
            if (rel.Length > 1 && rel[1] == ':') rel = rel.Substring(2);
            rel = rel.TrimStart('\\', '/');
            return Path.Combine(Manager.sDPathNew, rel.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>Fetches a store file: from the Have-a-Disk folder, the local backup folder, or the backup server.</summary>
        private string FetchStore(string sSubFolder, string sStoreName, string sTemp)
        {
            // Only forward slashes are removed from the subfolder name.
            string sub = (sSubFolder ?? "").Replace("/", "");
            // The Have-a-Disk folder is tried first; the local backup folder is tried only when
            // local transfer was set through FTPParameters.
            foreach (string dir in new[] { Manager.strHaveDiskPath, bTransferLocal ? sLocalBackupPath : "" })
            {
                if (string.IsNullOrEmpty(dir)) continue;
                // Each folder is tried with the subfolder and then without it; a copy found
                // overwrites any earlier file at sTemp.
                foreach (string f in new[] { Path.Combine(dir, sub, sStoreName), Path.Combine(dir, sStoreName) })
                    if (File.Exists(f)) { File.Copy(f, sTemp, true); return sTemp; }
            }
            // Logs in only when server authentication is not skipped and no connection is open; an
            // empty port means 21.
            if (!Manager.SKIP_SERVER_AUTH && !cColRest.FTPConnected())
                cColRest.Login(sFtpServer, Convert.ToInt32(string.IsNullOrEmpty(sFtpPort) ? "21" : sFtpPort), sFtpUser, sFtpPass, sFtpAccount);
            // An earlier store file at the same work path is removed before the download.
            if (File.Exists(sTemp)) File.Delete(sTemp);
            cColRest.Download(Manager.AppendFS("/", sub) + sStoreName, sTemp);
            return sTemp;
        }

        /// <summary>The store file's content: decrypted with the backup key and unzipped into sOut.</summary>
        private void Unpack(string sSubFolder, string sStoreName, int iEncrypt, string sOut, string sWork)
        {
            string hexKey, zipKey;
            BackupKeys(out hexKey, out zipKey);
            // Every call uses the same work paths, so each step overwrites or clears what an
            // earlier call left there.
            string store = FetchStore(sSubFolder, sStoreName, Path.Combine(sWork, "store"));
            string zip = Path.Combine(sWork, "store.zip");
            // Decryption writes a zip file in the work folder; failure raises IOException, which
            // RestoreFile records as this file's error.
            if (!Manager.DecryptFile(store, zip, hexKey, iEncrypt, false, false)) throw new IOException("Cannot decrypt " + sStoreName);
            string name = null, comment = null, error = null, dir = Path.Combine(sWork, "out");
            // The output folder is emptied first, so when a patch is unpacked after its base, only
            // the patch file can be picked below.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            if (!Manager.DecompressFile(zip, dir, zipKey, ref name, ref comment, ref error)) throw new IOException("Cannot decompress " + sStoreName + ": " + error);
            // The first file extracted is taken as the content; an empty archive throws here and
            // fails the file.
            string got = Directory.GetFiles(dir).First();
            Directory.CreateDirectory(Path.GetDirectoryName(sOut));
            // File.Move throws when the destination exists, so an existing target file is replaced
            // by deleting it first.
            if (File.Exists(sOut)) File.Delete(sOut);
            File.Move(got, sOut);
        }

        /// <summary>The backup key pair (hex cipher key, zip password) the client keeps in its settings (NP_HKey, NP_UKey).</summary>
        private static void BackupKeys(out string hexKey, out string zipKey)
        {
            // The key pair is read from the settings again on every call, that is, once per store
            // file unpacked.
            var rk = new RBCommon.RKey();
            var des = new DESBytes.clsDESBytes();
            string h = rk.GetRegKeyValue(RBCommon.RKey.QUADAVIO_SETTINGS, "NP_HKey", ""), u = rk.GetRegKeyValue(RBCommon.RKey.QUADAVIO_SETTINGS, "NP_UKey", "");
            hexKey = h == "" ? "" : des.DecryptBYTES(h);
            zipKey = u == "" ? "" : des.DecryptBYTES(u);
        }

        private bool RestoreFile(cRestore c)
        {
            // A separate folder per catalog ID, under the system temp folder.
            string work = Path.Combine(Path.GetTempPath(), "NGRestore", c.RcdID.ToString());
            try
            {
                Directory.CreateDirectory(work);
                string target = TargetPath(c.FileName);
                // Recorded before any work, so a file that fails still shows where it was going.
                c.RestoredTo = target;
                // A row with PatchType 2 is rebuilt from its base store file only when a base
                // store name is given; otherwise its own store file is unpacked straight to the
                // target.
                if (c.PatchType == 2 && !string.IsNullOrEmpty(c.BaseStoreName))
                {
                    // a patch: rebuild the base version, then apply the patch to it
                    string basePath = Path.Combine(work, "base"), patch = Path.Combine(work, "patch");
                    Unpack(c.BaseSubFolder, c.BaseStoreName, c.BaseEncryptMethod, basePath, work);
                    Unpack(c.SubFolder, c.StoreName, c.EncryptMethod, patch, work);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // PwaApplyPatch must return 1; any other result fails the file.
                    if (PWCE2A.PwaApplyPatch(patch, basePath, target) != 1) throw new IOException("Cannot apply patch " + c.StoreName);
                }
                else
                    Unpack(c.SubFolder, c.StoreName, c.EncryptMethod, target, work);
                // The file gets the catalog's time stamp back; a row without one keeps the time of
                // its restore.
                if (c.DateStamp != DateTime.MinValue) File.SetLastWriteTime(target, c.DateStamp);
                c.Restored = true;
                Manager.WriteLog("Restored " + c.FileName + " to " + target);
            }
            catch (Exception ex)
            {
                c.Failed = true;
                c.Error = ex.Message;
                Manager.WriteLog("Error restoring " + c.FileName + " - " + ex.Message);
            }
            finally
            {
                // The work folder is removed whether the file succeeded or failed; an error while
                // removing it is ignored.
                try { Directory.Delete(work, true); } catch (Exception) { }
            }
            return c.Restored;
        }
        #endregion
    }
}
