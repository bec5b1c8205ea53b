// The designer and host half of rbDeleteControl that the first commit lacks (constructor, InitializeComponent, Dispose,
// fields, handlers), written from the calls of the other pieces and 026's `new rbDeleteControl(); Show()`.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Delete.UIControls;
using Microsoft.Win32;

namespace RBDeleteControl
{
    public partial class rbDeleteControl
    {
        private System.ComponentModel.IContainer components = null;
        private string _DBPath;
        private string sDBServer, sDBDatabase, sDBUser, sDBPass, sMsg1, sMsg2, langfile, gCulture;
        private bool bLoadCustom, bSilentInterface, bSwitchDelete;
        private DataTable dsLongPaths;
        // GetLongPaths fills dsLongPaths with the LongPaths256 rows that the search reads as dsLongPaths256
        private DataTable dsLongPaths256 { get { return dsLongPaths; } }
        // the backup server login, from the catalog's Preferences (ReadFtpSettings)
        protected string sFtpUser = "", sFtpPass = "", sFtpServer = "", sFtpPort = "21", sFtpAccount = "", sFtpVersion = "";

        /// <summary>Reads the client settings (catalog, culture, SwitchDelete that rbClient sets) into Manager.</summary>
        public rbDeleteControl()
        {
            InitializeComponent();
            // Opens the machine-wide hive in the process's default view. When the client settings
            // key is absent, the REMOTE_BACKUP_SETTINGS key is read instead. When both are absent,
            // every setting keeps its field default and sClientDB stays empty.
            RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey key = hklm.OpenSubKey(REG_CLIENT_SETTINGS) ?? hklm.OpenSubKey(REMOTE_BACKUP_SETTINGS);
            string sClientDB = "";
            if (key != null)
            {
                sClientDB = Convert.ToString(key.GetValue("ClientDB", ""));
                // int.TryParse leaves intDBType at 0 when DBType is not a number, so a bad value
                // takes the OleDb path that ExecuteCatalog uses for any type other than 1.
                int.TryParse(Convert.ToString(key.GetValue("DBType", "0")), out intDBType);
                sDBDatabase = Convert.ToString(key.GetValue("DBName", ""));
                sDBServer = Convert.ToString(key.GetValue("DBServer", ""));
                sDBUser = Convert.ToString(key.GetValue("DBUser", ""));
                sDBPass = Convert.ToString(key.GetValue("DBPass", ""));
                gCulture = Convert.ToString(key.GetValue("Culture", ""));
                // Only the text "true", in any letter case, turns on delete mode; an absent value
                // or "1" leaves bSwitchDelete false.
                bSwitchDelete = Convert.ToString(key.GetValue("SwitchDelete", "")).ToLower() == "true";
            }
            // With no key found, Path.Combine("", "backup.mdb") gives just "backup.mdb", a path
            // relative to the working folder.
            _DBPath = Path.Combine(sClientDB, "backup.mdb");
            Manager.DBType = intDBType;
            Manager.DBName = sDBDatabase;
            Manager.DBServer = sDBServer;
            Manager.DBUser = sDBUser;
            Manager.DBPass = sDBPass;
            Manager.DBPath = _DBPath;
            sFtpVersion = new RBCommon.RKey().GetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_VERSION, "client", "");
        }

        /// <summary>
        /// Builds the single RestoreUI that fills the form and wires its events. SearchStarted,
        /// Checked and DeleteStarted go to the handlers here, and Cancelled closes the form, which
        /// runs rbDeleteControl_FormClosed to clear the marks. NGrestoreUI is set to the same
        /// instance, so both names refer to one control.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RBrestoreUI = new RestoreUI { Dock = DockStyle.Fill };
            NGrestoreUI = RBrestoreUI;
            SuspendLayout();
            Controls.Add(RBrestoreUI);
            ClientSize = new System.Drawing.Size(900, 560);
            Text = "Delete Files";
            StartPosition = FormStartPosition.CenterScreen;
            RBrestoreUI.SearchStarted += RBrestoreUI_SearchStarted;
            RBrestoreUI.Checked += RBrestoreUI_Checked;
            RBrestoreUI.DeleteStarted += RBrestoreUI_DeleteStarted;
            RBrestoreUI.Cancelled += (s, e) => Close();
            FormClosed += rbDeleteControl_FormClosed;
            Load += rbDeleteControl_Load;
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose logs out and releases the connections; when called with
            // disposing false, these managed objects are left alone.
            if (disposing)
            {
                RBrestoreUI.FTPLogout();
                if (oleDB != null) oleDB.Dispose();
                if (sqlConn != null) sqlConn.Dispose();
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void rbDeleteControl_Load(object sender, EventArgs e)
        {
            // The connection is set up before the SetNames query. A null result skips the set
            // list, and the status line is still written, worded by bSwitchDelete.
            InitiateConnection();
            DataTable sets = get_Data("SELECT [Name] FROM [SetNames] ORDER BY [Name]");
            if (sets != null) RBrestoreUI.SetBackupSets(sets.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
            RBrestoreUI.AddStatus(bSwitchDelete ? "Select files to delete" : "Select files to restore");
        }

        /// <summary>Closed (Cancel or the window's own close): the files left marked are unmarked, as the list shows them
        /// unmarked the next time.</summary>
        private void rbDeleteControl_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clears every mark in one statement rather than per file, so marks made through
            // Checked never carry into the next opening. A failure is only logged, since the form
            // is already closing.
            try { ExecuteCatalog("UPDATE [Catalog] SET [Delete] = 0 WHERE [Delete] <> 0"); }
            catch (Exception ex) { Manager.WriteLog("ERROR in rbDeleteControl_FormClosed() - " + ex.Message); }
        }

        /// <summary>Runs one catalog statement with its values as parameters.</summary>
        private int ExecuteCatalog(string sSQL, params object[] values)
        {
            // The connection type follows Manager.DBType: 1 uses SqlClient and any other value
            // uses OleDb. Both the connection and the command are disposed by the using blocks
            // whether the statement ends or throws.
            IDbConnection cn = Manager.DBType == 1 ? (IDbConnection)new SqlConnection(_ConnString) : new OleDbConnection(_ConnString);
            using (cn)
            using (IDbCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = sSQL;
                foreach (object v in values)
                {
                    IDbDataParameter p = cmd.CreateParameter();
                    // Parameters are named @p0, @p1 and so on, in the order of values. SqlClient
                    // binds by these names and OleDb binds each ? by position, so callers pass
                    // values in placeholder order; for example, (-1, 42) gives @p0 = -1 and @p1 =
                    // 42.
                    p.ParameterName = "@p" + cmd.Parameters.Count;
                    p.Value = v;
                    cmd.Parameters.Add(p);
                }
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A file marked or unmarked in the list: Catalog.[Delete] is -1 or 0.</summary>
        private void RBrestoreUI_Checked(object sender, Restore.UIControls.FileIDEventArgs e)
        {
            try
            {
                // Marked writes -1 and unmarked writes 0; the close handler's <> 0 test clears any
                // nonzero value. Errors are only logged, and the list keeps what the user set.
                ExecuteCatalog(Manager.DBType == 1 ? "UPDATE [Catalog] SET [Delete] = @p0 WHERE [ID] = @p1" : "UPDATE [Catalog] SET [Delete] = ? WHERE [ID] = ?",
                    e.Checked ? -1 : 0, e.FileID);
            }
            catch (Exception ex)
            {
                Manager.WriteLog("ERROR in RBrestoreUI_Checked() - " + ex.Message);
            }
        }

        /// <summary>Deletes the marked files from the backup server, then their rows from the catalog; files that could
        /// not be deleted stay marked.</summary>
        private void RBrestoreUI_DeleteStarted(object sender, EventArgs e)
        {
            try
            {
                // The restore list is emptied first so AddMarkedFilestoRestore refills it from the
                // current marks alone; OfType then keeps only the cRestore entries.
                RBrestoreUI.cRestoreList.Clear();
                InitiateConnection();
                AddMarkedFilestoRestore();
                List<cRestore> items = RBrestoreUI.cRestoreList.OfType<cRestore>().ToList();
                List<cRestore> deleted = DeleteFromServer(items);
                // Only the rows of files that the server step returned are deleted, one statement
                // each. The others keep Delete = -1 and stay marked until the form closes.
                foreach (cRestore item in deleted)
                    ExecuteCatalog(Manager.DBType == 1 ? "DELETE FROM [Catalog] WHERE [ID] = @p0" : "DELETE FROM [Catalog] WHERE [ID] = ?", item.RcdID);
                Manager.WriteLog("Files deleted : " + deleted.Count + " of " + items.Count, 0);
                RBrestoreUI.AddStatus(deleted.Count + " of " + items.Count + " files deleted");
                // A new search refreshes the list after the rows are removed. Any exception,
                // including an empty Preferences table or a non-numeric port, lands in the catch
                // and is shown as "Delete failed".
                RBrestoreUI.Start_Search();
            }
            catch (Exception ex)
            {
                Manager.WriteLog("ERROR in RBrestoreUI_DeleteStarted() - " + ex.Message);
                RBrestoreUI.AddStatus("Delete failed: " + ex.Message);
            }
        }

        /// <summary>The login the catalog's Preferences hold (stored encrypted, the port in plain text).</summary>
        protected void ReadFtpSettings()
        {
            DataTable pref = get_Data("SELECT FTPLogin, FTPPassword, ServerURL, FTPPort, Authentication FROM Preferences");
            // An empty Preferences table throws here, and DeleteFromServer passes the exception up
            // to the delete handler's catch.
            if (pref == null || pref.Rows.Count == 0) throw new InvalidOperationException("No server settings in Preferences");
            DataRow r = pref.Rows[0];
            sFtpUser = RBrestoreUI.DecryptString(Convert.ToString(r[0]));
            sFtpPass = RBrestoreUI.DecryptString(Convert.ToString(r[1]));
            sFtpServer = RBrestoreUI.DecryptString(Convert.ToString(r[2]));
            // The port is kept as text; DeleteFromServer converts it with Convert.ToInt32, which
            // throws on a non-numeric or empty value.
            sFtpPort = Convert.ToString(r[3]);
            sFtpAccount = RBrestoreUI.DecryptString(Convert.ToString(r[4]));
        }

        /// <summary>Deletes the items from the backup server and gives back those that are gone from it.</summary>
        protected virtual List<cRestore> DeleteFromServer(List<cRestore> items)
        {
            // An empty selection returns at once, without reading Preferences or logging in.
            if (items.Count == 0) return items;
            ReadFtpSettings();
            RBrestoreUI.FTPLogin(sFtpServer, Convert.ToInt32(sFtpPort), sFtpUser, sFtpPass, sFtpAccount, sFtpVersion);
            try
            {
                // The method group acts as a per-item predicate, so an item is kept only when
                // RBrestoreUI.DeleteFromServer returns true for it. ToList runs every delete
                // before finally logs out; a lazy query returned here would run after the logout.
                return items.Where(RBrestoreUI.DeleteFromServer).ToList();
            }
            finally
            {
                RBrestoreUI.FTPLogout();
            }
        }
    }
}
