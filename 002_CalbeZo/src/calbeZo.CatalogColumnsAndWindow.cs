/*
 * Members of the restore form: catalog schema upgrades, a FileIndex reset, title bar and window
 * handling, and localized text. The add_ methods share one pattern: they read one row of Catalog
 * through get_Data and ask CheckColumnExists whether a column is there. When the answer is null,
 * they call AddFieldsWithDefault and then UpdateFieldsWithDefault. CreateLongPaths256 instead runs
 * fixed DDL statements through OleDb or SqlClient, chosen by Manager.DBType, and needs
 * _ConnString, which it builds through InitiateConnection if it is empty. The three top panel
 * mouse handlers share isTopPanelDragged and offset to move the borderless form, and the text
 * loaders read langfile only when bLoadCustom is set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using System.Timers;

using Dart.PowerTCP.Ftp;
using Microsoft.VisualBasic.FileIO;

using Microsoft.VisualBasic.PowerPacks;
using Microsoft.VisualBasic.CompilerServices;

using Microsoft.Win32;
using Restore;
using Restore.UIControls;
namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Resets FileIndex for a set of catalog rows, picked by how their file name ends. It shows
        /// a status line first and logs the count of affected rows.
        /// </summary>
        private void FileIndex_Reset_VHD()
        {
            string query = "";
            try
            {
                NGrestoreUI.AddStatus("Updating FileIndex...");
                // Application.DoEvents processes pending window messages, so the status text can
                // be drawn before the update statement blocks.
                Application.DoEvents();
                // File names ending in ":.vhd" get FileIndex 0 whatever value they held before.
                query = "UPDATE [Catalog] SET FileIndex = 0 WHERE Right(FileName, 5) = ':.vhd'";
                // The match needs the colon. For "disk:.vhd" the last five characters are ":.vhd",
                // so the row is reset, while "disk.vhd" gives "k.vhd" and is left alone. The value
                // set_Data returns is logged as the number of records affected.
                var i = set_Data(query);
                Manager.WriteLog("FIR - Records affected - " + i);
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the method returns normally either way, so a caller
                // cannot tell a failed update from a successful one.
                Manager.WriteLog("Excp(FileIndex_Reset_VHD) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// The Load handler only loads customized text; styling and culture loading are done
        /// elsewhere.
        /// </summary>
        private void calbeZo_Load(object sender, EventArgs e)
        {
            LoadCustomizedText();
            return;
        }
        /// <summary>
        /// Adds FileVersion to Catalog when the column check returns null, then fills existing rows
        /// with an empty string. Once the column exists, a later call only does the one-row probe
        /// read.
        /// </summary>
        public void add_FileVersion()
        {
            DataTable dtAdd = new DataTable();
            string strRet = "";
            try
            {
                // Only one row is read. It is enough to get the table's column list for the
                // existence check.
                string sqlQry = "SELECT Top 1 * FROM [Catalog]";
                dtAdd = get_Data(sqlQry);
                // When get_Data returns null, no column is checked or added, and nothing is
                // logged.
                if (dtAdd != null)
                {
                    strRet = CheckColumnExists(dtAdd, "FileVersion");
                    // A null result is treated as the column being absent, so an existing column
                    // is never added twice.
                    if (strRet == null)
                    {
                        // Both a Jet type and a SQL Server type are passed, one for each kind of
                        // back end.
                        AddFieldsWithDefault("Catalog", "FileVersion", "Text", "nvarchar(50)");
                        try
                        {
                            // A failed backfill is only logged. The column stays and success is
                            // still reported.
                            UpdateFieldsWithDefault("Catalog", "FileVersion", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_FileVersion) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column FileVersion added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the probe read, the check or AddFieldsWithDefault land here and are
                // only logged. The success message above is then skipped.
                Manager.WriteLog("Excp(add_FileVersion) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// Adds ProcessStage to Catalog with the same probe, add and backfill steps as
        /// add_FileVersion.
        /// </summary>
        public void add_ProcessStage()
        {
            DataTable dtAdd = new DataTable();
            string strRet = "";
            try
            {
                string sqlQry = "SELECT Top 1 * FROM [Catalog]";
                dtAdd = get_Data(sqlQry);
                if (dtAdd != null)
                {
                    strRet = CheckColumnExists(dtAdd, "ProcessStage");
                    if (strRet == null)
                    {
                        // On SQL Server the column holds a single non-Unicode character
                        // (Varchar(1)). The Access side passes plain Text.
                        AddFieldsWithDefault("Catalog", "ProcessStage", "Text", "Varchar(1)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "ProcessStage", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_ProcessStage) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column ProcessStage added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_ProcessStage) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// Adds the Delete column to Catalog with the same probe, add and backfill steps, but with
        /// a boolean type.
        /// </summary>
        public void add_Delete()
        {
            DataTable dtAdd = new DataTable();
            string strRet = "";
            try
            {
                string sqlQry = "SELECT Top 1 * FROM [Catalog]";
                dtAdd = get_Data(sqlQry);
                if (dtAdd != null)
                {
                    // Delete is a reserved word, so the column name is bracketed wherever it is
                    // used.
                    strRet = CheckColumnExists(dtAdd, "[Delete]");
                    if (strRet == null)
                    {
                        // Yes/No is the Access boolean type and Bit is the SQL Server one,
                        // matching the two type arguments the other add_ methods pass.
                        AddFieldsWithDefault("Catalog", "[Delete]", "Yes/No", "Bit");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "[Delete]", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_Delete) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column Delete added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_Delete) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// Adds PartialPurge to Catalog. CreateLongPaths256 also adds this column (statement 5).
        /// Whichever runs first creates it: a later add_PartialPurge finds the column and skips,
        /// and CreateLongPaths256 swallows the error from its duplicate ALTER.
        /// </summary>
        public void add_PartialPurge()
        {
            DataTable dtAdd = new DataTable();
            string strRet = "";

            try
            {

                string sqlQry = "SELECT Top 1 * FROM [Catalog]";
                dtAdd = get_Data(sqlQry);
                if (dtAdd != null)
                {
                    strRet = CheckColumnExists(dtAdd, "PartialPurge");
                    if (strRet == null)
                    {
                        // nvarchar(1) gives a one-character Unicode column on SQL Server.
                        // CreateLongPaths256 creates the same column as nvarchar(1) / TEXT(1), so
                        // both paths agree on its width.
                        AddFieldsWithDefault("Catalog", "PartialPurge", "Text", "nvarchar(1)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "PartialPurge", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_PartialPurge) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column PartialPurge added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_PartialPurge) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// Adds BackupLocation to Catalog. CreateLongPaths256 adds a column of the same name with
        /// width 255, while this method asks for nvarchar(50), so the width depends on which runs
        /// first.
        /// </summary>
        public void add_BackupLocation()
        {
            DataTable dtAdd = new DataTable();
            string strRet = "";
            try
            {
                string sqlQry = "SELECT Top 1 * FROM [Catalog]";
                dtAdd = get_Data(sqlQry);
                if (dtAdd != null)
                {
                    strRet = CheckColumnExists(dtAdd, "BackupLocation");
                    if (strRet == null)
                    {
                        AddFieldsWithDefault("Catalog", "BackupLocation", "Text", "nvarchar(50)");
                        try
                        {
                            // Existing rows get "1000" as their BackupLocation, where the other
                            // columns get an empty string.
                            UpdateFieldsWithDefault("Catalog", "BackupLocation", "1000");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_BackupLocation) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column BackupLocation added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_BackupLocation) - " + ex.Message.ToString());
            }
            return;
        }
        /// <summary>
        /// Brings the schema up to date with six DDL statements in a fixed order. It creates
        /// LongPaths256, adds LPathID to Catalog, adds BackupLocation and Purge to Schedule, then
        /// adds PartialPurge and BackupLocation to Catalog. Failures are not logged, only each
        /// query text before it runs.
        /// </summary>
        public void CreateLongPaths256()
        {
            string query = "";
            // This log line is written before the connection check, so it appears even when
            // InitiateConnection or a later step fails.
            Manager.WriteLog("calling CreateLongPaths256()...");
            try
            {
                // The connection string is filled in on first use if it is still empty.
                if (string.IsNullOrEmpty(_ConnString))
                    { InitiateConnection(); }

                // DBType 0 goes through OleDb. DBType 1 goes through SqlClient with no command
                // timeout.
                if (Manager.DBType == 0)
                {
                    // Each statement has its own try, so an error such as the table or column
                    // already existing does not stop the later steps. This makes the method safe
                    // to run again on a database that is already current.
                    try
                    {
                        query = "CREATE TABLE [LongPaths256]([LPathID] AUTOINCREMENT NOT NULL PRIMARY KEY ,[SourceFolder] MEMO NOT NULL ,[SourceFile] MEMO NOT NULL ,[DestFolder] MEMO NOT NULL ,[DestFile] MEMO NOT NULL)";
                        Manager.WriteLog("QUERY(1) - " + query);
                        // Each statement opens its own connection inside a using block, so the
                        // connection is disposed even when ExecuteNonQuery throws into the empty
                        // catch.
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        // Catalog.LPathID points to a row in LongPaths256. A nonzero value marks a
                        // catalog row whose path is kept there.
                        query = "ALTER TABLE [Catalog] ADD COLUMN [LPathID] LONG";
                        Manager.WriteLog("QUERY(2) - " + query);
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        // Schedule gets two columns here as well, so this method changes both the
                        // Catalog and Schedule tables.
                        query = "ALTER TABLE [Schedule] ADD COLUMN [BackupLocation] TEXT(255)";
                        Manager.WriteLog("QUERY(3) - " + query);
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Schedule] ADD COLUMN [Purge] TEXT(100)";
                        Manager.WriteLog("QUERY(4) - " + query);
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        // On Access, TEXT(1) and TEXT(255) fix the column widths. The SQL Server
                        // branch uses nvarchar with the same widths.
                        query = "ALTER TABLE [Catalog] ADD COLUMN [PartialPurge] TEXT(1)";
                        Manager.WriteLog("QUERY(5) - " + query);
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Catalog] ADD COLUMN [BackupLocation] TEXT(255)";
                        Manager.WriteLog("QUERY(6) - " + query);
                        using (var conn = new OleDbConnection(_ConnString))
                        {
                            var command = new OleDbCommand(query, conn);
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }
                }
                else if (Manager.DBType == 1)
                {
                    try
                    {
                        // On SQL Server, LPathID is a bigint identity starting at 1 and rising by
                        // 1. On Access it is AUTOINCREMENT, so new rows get their key from the
                        // database, not from the insert.
                        query = "CREATE TABLE [LongPaths256]([LPathID] bigint IDENTITY(1,1) NOT NULL ,[SourceFolder] nvarchar(max) NOT NULL ,[SourceFile] nvarchar(max) NOT NULL ,[DestFolder] nvarchar(max) NOT NULL ,[DestFile] nvarchar(max) NOT NULL ,PRIMARY KEY ([LPathID]))";
                        Manager.WriteLog("QUERY(1) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        // The Catalog column is bigint to match the LongPaths256 key type on SQL
                        // Server. On Access it is LONG.
                        query = "ALTER TABLE [Catalog] ADD [LPathID] bigint";
                        Manager.WriteLog("QUERY(2) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Schedule] ADD [BackupLocation] nvarchar(255)";
                        Manager.WriteLog("QUERY(3) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Schedule] ADD [Purge] nvarchar(100)";
                        Manager.WriteLog("QUERY(4) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Catalog] ADD [PartialPurge] nvarchar(1)";
                        Manager.WriteLog("QUERY(5) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }

                    try
                    {
                        query = "ALTER TABLE [Catalog] ADD [BackupLocation] nvarchar(255)";
                        Manager.WriteLog("QUERY(6) - " + query);
                        using (var conn = new SqlConnection(_ConnString))
                        {
                            var command = new SqlCommand(query, conn);
                            command.CommandTimeout = 0;
                            conn.Open();
                            command.ExecuteNonQuery();
                            conn.Close();
                            command = null;
                        }
                    }
                    catch (Exception ex) { }
                }
            }
            catch (Exception ex)  
            { }

        }
        /// <summary>
        /// Applies the shared Colors theme to the custom title bar: the edge labels, both close and
        /// minimize controls, the header label and the top panel.
        /// </summary>
        private void ControlStyle()
        {
            try
            {
                // The three edge labels use the same back color as the header, so the frame and
                // the title bar look like one strip.
                lblRight.BackColor = Colors.BACK_COLOR_RGB;
                lblLeft.BackColor = Colors.BACK_COLOR_RGB;
                lblBottom.BackColor = Colors.BACK_COLOR_RGB;
                btnClose.BackColor = Colors.BACK_COLOR_RGB;
                btnClose.Font = Colors.FONT_CLOSE_BTN;
                btnClose.ForeColor = Colors.FORE_COLOR_WHITE;

                btnMinimize.BackColor = Colors.BACK_COLOR_RGB;
                btnMinimize.Font = Colors.FONT_CLOSE_BTN;
                btnMinimize.ForeColor = Colors.FORE_COLOR_WHITE;

                lbtnClose.BackColor = Colors.BACK_COLOR_RGB;
                lbtnClose.Font = Colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = Colors.FORE_COLOR_WHITE;

                lbtnMinimize.BackColor = Colors.BACK_COLOR_RGB;
                lbtnMinimize.Font = Colors.FONT_CLOSE_BTN;
                lbtnMinimize.ForeColor = Colors.FORE_COLOR_WHITE;
                lbtnMinimize.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnMinimize.ActiveLinkColor = Colors.FORE_COLOR_WHITE;

                lblHeader.ForeColor = Colors.FORE_COLOR_WHITE;
                lblHeader.Font = Colors.FONT_TOPBAR;
                lblHeader.BackColor = Colors.BACK_COLOR_RGB;
                pnltopPanel.BackColor = Colors.PANEL_BACK_COLOR_RGB;
                // This blue is fixed here rather than taken from Colors.
                lineShape1.BorderColor = Color.FromArgb(Convert.ToByte(2), Convert.ToByte(132), Convert.ToByte(207));
                pnltopPanel.BorderStyle = BorderStyle.None;
               
            }
            catch (Exception exx)
            {
                // Styling errors go to the caller unchanged.
                throw;
            }
        }
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Dragging only starts on the left button. Any other button cancels a drag in
                // progress.
                isTopPanelDragged = true;

                Point p = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                // The offset is the form's position minus the cursor's screen position at the
                // press. For example, a form at (100,100) pressed at screen (150,110) gives
                // (-50,-10).
                offset.X = this.Location.X - p.X;
                offset.Y = this.Location.Y - p.Y;
            }
            else
                isTopPanelDragged = false;
        }
        /// <summary>
        /// Releasing any mouse button over the panel ends the drag.
        /// </summary>
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }
        /// <summary>
        /// MouseMove fires whether or not a button is held, so the flag set on MouseDown decides
        /// whether the form moves.
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // Adding the offset keeps the grabbed point under the cursor. With the example
                // above, moving the cursor to (300,200) puts the form at (250,190).
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                // Point.Offset adds offset's X and Y to the screen point in place, so newPoint
                // becomes the form's new top-left corner.
                newPoint.Offset(offset);
                this.Location = newPoint;


            }
        }

        /// <summary>
        /// Minimizes through the link label; btnMinimize_Click does the same for the button.
        /// </summary>
        private void lbtnMinimize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Closes without asking. It first ends every process found by name, then exits the
        /// application.
        /// </summary>
        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Every process with this name is killed before exiting, not only the current one.
                Process[] procs = Process.GetProcessesByName("PrineRel");
                // GetProcessesByName already filters by name, so the ProcessName test repeats the
                // match. When the running program is itself that process, the loop ends it here.
                foreach (Process p in procs)
                {
                    // If Kill throws, for example because the process has already exited, the
                    // empty catch swallows it and none of the exit calls below run, so the window
                    // stays open.
                    if (p.ProcessName == "PrineRel")
                    {
                        p.Kill();
                    }
                }
                procs = null;
                // ExitThread ends the message loop on the current thread before the process-wide
                // exit below.
                Application.ExitThread();
                // Environment.Exit ends the process at once with exit code 0.
                Environment.Exit(0);
                Environment.Exit(Environment.ExitCode);
                Application.Exit();
                this.Close();
            }
            catch
            { }
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // This is the same shutdown as lbtnClose_LinkClicked. Keep the two in step.
                Process[] procs = Process.GetProcessesByName("PrineRel");
                foreach (Process p in procs)
                {
                    if (p.ProcessName == "PrineRel")
                    {
                        p.Kill();
                    }
                }
                procs = null;
                Application.ExitThread();
                Environment.Exit(0);
                Environment.Exit(Environment.ExitCode);
                Application.Exit();
                this.Close();
            }
            catch
            { }

        }
        /// <summary>
        /// Takes a TimeSpan, not a millisecond count. Negative spans give negative parts with their
        /// own signs: minus 90 seconds has Minutes -1 and Seconds -30, which gives "00:00:-01:-30".
        /// </summary>
        public string FormattedTimeFromMilliSecond(TimeSpan t)
        {
            // The output is days:hours:minutes:seconds, and milliseconds are dropped. For example,
            // 1 day 2 h 3 min 4 s gives "01:02:03:04". D2 is only a minimum width, so 100 days
            // print as "100".
            string answer = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                    t.Days,
                    t.Hours,
                    t.Minutes,
                    t.Seconds);

            return answer;
        }
        /// <summary>
        /// The handler is empty, so clicking the progress bar does nothing.
        /// </summary>
        private void tsProgressBar_Click(object sender, EventArgs e)
        {
        }


        private void lbtnMinimize_MouseHover(object sender, EventArgs e)
        {
            // Hover fires only after the pointer rests on the control. MouseEnter sets the same
            // color at once.
            lbtnMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        /// <summary>
        /// Leaving the control restores the normal color, undoing both MouseEnter and MouseHover.
        /// </summary>
        private void lbtnMinimize_MouseLeave(object sender, EventArgs e)
        {
            lbtnMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        /// <summary>
        /// Closes only after a Yes/No confirmation, with the message text localized when
        /// bLoadCustom is set.
        /// </summary>
        private void lbtnClose_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The English text is used unless a custom language file is loaded. The file's
                // value falls back to the same text when the key is missing.
                string sMsg = "Are you sure,do you want to close the restore window?";
                if(bLoadCustom)
                    sMsg = this.getcultureText(this.langfile, "NGRestore", "sMsg62", "Are you sure,do you want to close the restore window?");

                // The dialog caption comes from NGRestoreUI.productname, so it shows the same
                // product name as the restore UI.
                DialogResult dr2 = MessageBox.Show(sMsg, NGRestoreUI.productname, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // The window only closes on Yes. No leaves it open.
                if (dr2 == DialogResult.Yes)
                {
                    // opened by rbClient in its own process (restore mode 1), the window closes as Cancel closes it
                    // (RBrestoreUI_Cancel); only PrineRel.exe ends with its window
                    if (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name != "PrineRel")
                    {
                        this.Close();
                        return;
                    }
                    // This point is reached only when the entry assembly has that name, so the
                    // whole process is ended, not just this form.
                    Application.ExitThread();
                    Environment.Exit(0);
                    Environment.Exit(Environment.ExitCode);
                    Application.Exit();
                    this.Close();
                }
            }
            catch
            { }
        }

        private void lbtnClose_MouseHover(object sender, EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnClose_MouseLeave(object sender, EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        /// <summary>
        /// MouseEnter sets the hover color at once. Together with MouseHover and MouseLeave, this
        /// gives the close control the same three-state highlight as the minimize control.
        /// </summary>
        private void lbtnClose_MouseEnter(object sender, EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnMinimize_MouseEnter(object sender, EventArgs e)
        {
            lbtnMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

  /// <summary>
  /// Sets the header text and the shared loading message. The header is changed only in the custom
  /// branch; otherwise it keeps its designer text.
  /// </summary>
  public void Loadculture()
        {
            try
            {
                if (bLoadCustom == true)
                {
                    lblHeader.Text = getcultureText(langfile, "NGRestore", "lblHeader", "Restore Files");
                    // The localized text always gets " ..." appended, the same as the default
                    // branch.
                    CultureText.s_Loadingwait = getcultureText(langfile, "NGRestore", "toolStripStatusLabel31", "Loading Please Wait") + " ...";
                }
                else
                {
                    // CultureText.s_Loadingwait is a static value, so whichever branch runs last
                    // sets the loading text for every reader of CultureText.
                    CultureText.s_Loadingwait = "Loading Please Wait" + " ...";
                }

            }
            catch (Exception ex)
            {
                Manager.WriteLog("Exception[Loadculture()] : " + ex.Message, 0);
            }
        }
        /// <summary>
        /// Reads one key from an ini file, building a new IniFile object for each lookup.
        /// sdefaultValue is passed to IniReadValue as its fallback and is also returned when the
        /// file object has no path.
        /// </summary>
        private string getcultureText(string sCulturelocation, string sSection, string sKey, string sdefaultValue)
        {
            IniFile objCultureFile = null;
            string value = string.Empty;

            try
            {
                // sCulturelocation is the file path; callers in this form pass langfile.
                objCultureFile = new IniFile(sCulturelocation);
                // If the file has no path, the default is returned without reading.
                if (objCultureFile.path != null)
                {
                    value = objCultureFile.IniReadValue(sSection, sKey, sdefaultValue);
                }
                else
                {
                    value = sdefaultValue;
                }
            }
            catch (Exception ex)
            {
                // The assignment here and the one after the catch both clear the reference on
                // every path. The object itself is not closed or disposed.
                objCultureFile = null;
                // If reading throws, the result is an empty string, not sdefaultValue.
                Manager.WriteLog("Exception[getcultureText()] : " + ex.Message, 0);
            }
            objCultureFile = null;
            return value;
        }
        /// <summary>
        /// These static fields belong to the class, not to one form, so every calbeZo instance in
        /// the process shares their values.
        /// </summary>
        private static string sFunction = "";
        private static string sPlugInCheck = "";
        private static bool bEnhanced = true;
        private static bool bRun_No_Thread = false;
        private static bool bResumePrompt = true;
        private static string sStatusMain = "";
        private static string sStatusSub = "";
        /// <summary>
        /// The doubled backslash is a C# escape, so the string holds a single backslash between its
        /// two parts.
        /// </summary>
        private static string REMOTE_BACKUP_VERSION = "Quantum Tech, Inc.\\Versions";
        /// <summary>
        /// Each DataTable is created once when the type is initialized and is shared by all
        /// instances.
        /// </summary>
        private static System.Data.DataTable dsLongPaths = new System.Data.DataTable();
        private static System.Data.DataTable dsVMs = new System.Data.DataTable();
        private static System.Data.DataTable dsLPaths256 = new System.Data.DataTable();
        private static System.Data.DataTable dsTempPath = new System.Data.DataTable();
        private static string strFleName = "";
        /// <summary>
        /// A parameterless void delegate type, declared inside the form class.
        /// </summary>
        public delegate void IdleDelegate();
    }
}
