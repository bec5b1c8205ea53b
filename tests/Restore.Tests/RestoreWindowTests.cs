/*
 * Drives the restore window (calbeZo) through its own controls and handlers, reached by reflection
 * through RestoreSetup's Field and Call, against the catalog, settings and source files a fresh
 * RestoreSetup prepares for each test. Open resets the static Manager fields, builds and shows the
 * window, and pumps messages until the load has cleared both status strings. Search, Mark and
 * Restore then fill the search controls, mark catalog rows and click Restore, each pumping until
 * Manager reports that step done. Manager is static and outlives every window, so each window must
 * be preceded by ResetManager and every open form must be closed in Dispose. Results are checked
 * against setup.Files, the listed cRestore rows and the catalog's Restore column read directly
 * through Jet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalbeZo;
using Microsoft.Win32;
using Restore.UIControls;
using Xunit;
using static Restore.Tests.RestoreSetup;

namespace Restore.Tests
{
    /// <summary>The restore window as rbClient opens it (SwitchRestore 1): new calbeZo(), Show, the timer's states.</summary>
    public class RestoreWindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test gets its own
        /// setup, which Dispose removes last, after all forms are gone.
        /// </summary>
        readonly RestoreSetup setup = new RestoreSetup();
        /// <summary>
        /// Set by Open and replaced by tests that open a second window; Dispose disposes only the
        /// last one, and the loop over open forms closes the rest.
        /// </summary>
        calbeZo window;
        /// <summary>
        /// The window's private NGrestoreUI control, read by reflection so tests can reach its
        /// grid, buttons and cRestoreList.
        /// </summary>
        NGRestoreUI ui;

        public void Dispose()
        {
            // a window left open (the wizard's own) would go on ticking on the shared Manager state
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
            // Null in the wizard test, which never calls Open.
            window?.Dispose();
            setup.Dispose();
        }

        /// <summary>
        /// Puts the static Manager fields back to a clean state before a window is built: run
        /// flags, the set, redirect and disk paths, the two status strings that Open and Search
        /// wait on, and the batch counter.
        /// </summary>
        static void ResetManager()
        {
            // A chained assignment: all three flags get false.
            Manager.ENH_RestoreAll = Manager.Start_RestoreAll = Manager.SKIP_SERVER_AUTH = false;
            Manager.selected_SetNameText = Manager.RedirectLoc_RestoreAll = Manager.strHaveDiskPath = Manager.HaveADiskLoc_RestoreAll = "";
            Manager.ENH_Status = Manager.ENH_SubStatus = "";
            Manager.ResumeRestore = false;
            Manager.ENH_Current_Batch = 0;
        }

        /// <summary>Opens the window and waits until its load is over (sets listed, controls enabled).</summary>
        void Open()
        {
            ResetManager();
            window = new calbeZo();
            // Read before Show so the control is at hand as soon as the load starts.
            ui = Field<NGRestoreUI>(window, "NGrestoreUI");
            window.Show();
            // the window's own no-thread mode (every step inline on the timer's tick), so a run does not hang on timing
            Manager.RUN_Via_SourceCode = true;
            Pump(() => Manager.ENH_Status == "" && Manager.ENH_SubStatus == "");
        }

        void Search(string set, string name = "", string date = "All", bool latest = true, DateTime from = default(DateTime), DateTime to = default(DateTime))
        {
            // The set and date combo boxes take their values as the listed strings, so a name not
            // in the list does not select anything.
            Field<ComboBox>(ui, "cmbBackupSet").SelectedItem = set;
            Field<TextBox>(ui, "txtSearch").Text = name;
            Field<ComboBox>(ui, "cmbDate").SelectedItem = date;
            Field<CheckBox>(ui, "chkLatest").Checked = latest;
            // A default(DateTime) argument leaves that picker as the window set it, so only the
            // "Between" search needs to pass a range.
            if (from != default(DateTime)) Field<DateTimePicker>(ui, "dtpFrom").Value = from;
            if (to != default(DateTime)) Field<DateTimePicker>(ui, "dtpTo").Value = to;
            Field<Button>(ui, "btnSearch").PerformClick();
            // Waits for a non-empty list, so a search expected to find nothing would not meet this
            // condition.
            Pump(() => Manager.ENH_SubStatus == "" && ui.cRestoreList.Count > 0);
        }

        /// <summary>
        /// Calls the window's checked handler for each file directly, with the catalog ID that
        /// setup.Ids keeps under the '/'-separated relative name, just as a tick in the grid raises
        /// it.
        /// </summary>
        void Mark(params string[] rels)
        {
            foreach (string rel in rels)
                Call(window, "RBrestoreUI_Checked", ui, new FileIDEventArgs(setup.Ids[rel], true));
        }

        void Restore()
        {
            Field<Button>(ui, "btnRestore").PerformClick();
            // Either flag ends the wait, so each test asserts which one was set.
            Pump(() => Manager.RESTORE_COMPLETED || Manager.RESTORE_COMPLETED_WITH_ERRORS);
        }

        /// <summary>Answers Yes to the message boxes the window asks until the timer is stopped.</summary>
        static Timer AnswerYes()
        {
            // A WinForms timer, so its ticks run on the UI thread during Pump while a modal
            // message box is up; setting DialogResult on a modal form closes it with that answer.
            var answer = new Timer { Interval = 100 };
            answer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) if (f.GetType().Name == "MessageBoxForm") f.DialogResult = DialogResult.Yes; };
            answer.Start();
            return answer;
        }

        /// <summary>
        /// For example, "docs/report.txt" becomes setup.Source\docs\report.txt, with the platform's
        /// separator.
        /// </summary>
        string Original(string rel) { return Path.Combine(setup.Source, rel.Replace('/', Path.DirectorySeparatorChar)); }

        [Fact]
        public void Window_lists_the_backup_sets_and_the_files_of_a_set()
        {
            Open();
            // "All" comes first, ahead of the set names.
            Assert.Equal(new[] { "All", "Documents", "Photos" }, Field<ComboBox>(ui, "cmbBackupSet").Items.Cast<string>());
            Search("Documents");
            // FileName holds each file's original full path; sorting makes the check independent
            // of the list order.
            Assert.Equal(new[] { Original("docs/notes/todo.txt"), Original("docs/report.txt") }, ui.cRestoreList.Select(c => c.FileName).OrderBy(f => f));
            Assert.Equal(2, Field<DataGridView>(ui, "dgvFiles").Rows.Count);
        }

        [Fact]
        public void Marked_files_restore_to_their_original_place_with_the_backed_up_bytes()
        {
            Open();
            Search("Documents");
            Mark("docs/report.txt", "docs/notes/todo.txt");
            // The originals are deleted first, so the test passes only if the restore recreates
            // the folders and writes the backed-up bytes.
            Directory.Delete(Path.Combine(setup.Source, "docs"), true);
            Restore();
            Assert.True(Manager.RESTORE_COMPLETED);
            Assert.Equal(setup.Files["docs/report.txt"], File.ReadAllBytes(Original("docs/report.txt")));
            Assert.Equal(setup.Files["docs/notes/todo.txt"], File.ReadAllBytes(Original("docs/notes/todo.txt")));
            // each restored file's mark is cleared (FileRestoreFinished -> ResetMarkedFile)
            Assert.Equal(0, MarkedCount());
        }

        /// <summary>
        /// Counts catalog rows whose Restore column is non-zero, that is, rows marked for restore,
        /// through a Jet connection of its own on setup.Mdb.
        /// </summary>
        long MarkedCount()
        {
            using (var db = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + setup.Mdb))
            {
                db.Open();
                return Convert.ToInt64(new System.Data.OleDb.OleDbCommand("SELECT COUNT(*) FROM [Catalog] WHERE [Restore] <> 0", db).ExecuteScalar());
            }
        }

        [Fact]
        public void After_a_restore_the_window_searches_and_restores_again()
        {
            Open();
            Search("Photos");
            Mark("pics/cat.jpg");
            Restore();
            // docs is deleted only after the first restore, so report.txt can exist afterwards
            // only if the second restore writes it.
            Directory.Delete(Path.Combine(setup.Source, "docs"), true);
            Search("Documents");
            Mark("docs/report.txt");
            Restore();
            Assert.True(Manager.RESTORE_COMPLETED);
            Assert.Equal(setup.Files["docs/report.txt"], File.ReadAllBytes(Original("docs/report.txt")));
        }

        [Fact]
        public void The_window_opens_and_lists_a_set_when_the_settings_hold_no_Culture()
        {
            // OpenSubKey returns null for a missing key, and DeleteValue throws if the value is
            // absent, so the setup's registry must hold the key with a Culture value.
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", true))
            {
                k.DeleteValue("Culture");
                k.Flush();
            }
            Open();
            Search("Photos");
            // Photos holds a single file, so the list holds exactly cat.jpg's newest row.
            Assert.Equal(new[] { setup.Ids["pics/cat.jpg"] }, ui.cRestoreList.Select(c => c.RcdID));
        }

        [Fact]
        public void A_silent_restore_queues_only_the_files_marked_in_the_window()
        {
            Open();
            Search("Photos");
            // The mark is made with a real grid click, and the second window reads it back from
            // the catalog, not from the first window.
            ClickFirstMark();
            ResetManager();
            // The assertion reads the list right after construction, without Show, so this
            // constructor fills the list itself.
            window = new calbeZo(true, "");
            ui = Field<NGRestoreUI>(window, "NGrestoreUI");
            Assert.Equal(new[] { setup.Ids["pics/cat.jpg"] }, ui.cRestoreList.Select(c => c.RcdID));
        }

        [Fact]
        public void A_click_on_a_mark_in_the_grid_marks_the_catalog_row_at_once()
        {
            Open();
            Search("Photos");
            ClickFirstMark();
            // Only the click has happened, with no Restore, so the row is marked as soon as the
            // grid is clicked.
            Assert.Equal(1, MarkedCount());
        }

        /// <summary>
        /// Clicks the centre of the cell in column 0, row 0, by calling DataGridView's protected
        /// mouse handlers in the order a real click raises them. The grid must be on screen, since
        /// GetCellDisplayRectangle gives an empty rectangle for a cell that is not displayed.
        /// </summary>
        void ClickFirstMark()
        {
            var grid = Field<DataGridView>(ui, "dgvFiles");
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(0, 0, false);
            var at = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                typeof(DataGridView).GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { at });
        }

        [Fact]
        public void A_redirected_restore_writes_the_files_under_the_chosen_folder()
        {
            Open();
            Search("Photos");
            Mark("pics/cat.jpg");
            string target = Path.Combine(setup.Root, "redirect");
            // Choosing redirect and a folder takes the place of the original-location choice used
            // by the other tests.
            Field<RadioButton>(ui, "rbRedirect").Checked = true;
            Field<TextBox>(ui, "txtRedirect").Text = target;
            Restore();
            // Drops the drive or root from the original path; for example, with Source at
            // C:\t\src, "pics/cat.jpg" gives t\src\pics\cat.jpg under the target folder.
            string rel = Original("pics/cat.jpg").Substring(Path.GetPathRoot(setup.Source).Length);
            Assert.Equal(setup.Files["pics/cat.jpg"], File.ReadAllBytes(Path.Combine(target, rel)));
        }

        [Fact]
        public void A_marked_differential_stored_by_path_ID_takes_the_full_backup_of_that_path_ID_as_its_base()
        {
            Open();
            // the FullCatalog query the base is looked up in, as the window's search of the catalog makes it
            ((IDisposable)Call(window, "RestoreQuery", 1L, true, "", DateTime.Today, DateTime.Today, false, true, "All", ""))?.Dispose();
            long full, diff;
            using (var db = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + setup.Mdb))
            {
                db.Open();
                // a full backup (Patch 1) and a differential (Patch 2) of one file whose name is kept by path ID 7
                Func<int, long> add = patch =>
                {
                    var ins = new System.Data.OleDb.OleDbCommand("INSERT INTO [Catalog]([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [EncryptMethod], [SubFolder], [Patch], [LPathID]) " +
                        "VALUES (?, 1, 'x01', 'deep.txt', 0, 2, '32', 'deep.txt', 1, ?, 7, 10, 10, 7, '/set1', ?, 7)", db);
                    // OLE DB binds these by position to the three question marks: the date stamp,
                    // the store name "P1.x01" or "P2.x01", and the patch number.
                    foreach (object v in new object[] { new DateTime(2026, 12, 6), "P" + patch + ".x01", patch })
                        ins.Parameters.AddWithValue("?", v);
                    ins.ExecuteNonQuery();
                    return Convert.ToInt64(new System.Data.OleDb.OleDbCommand("SELECT MAX([ID]) FROM [Catalog]", db).ExecuteScalar());
                };
                full = add(1);
                diff = add(2);
            }
            // Only the differential is marked, so MarkedFiles must give exactly one row for
            // Single.
            Call(window, "RBrestoreUI_Checked", ui, new FileIDEventArgs(diff, true));
            var marked = (List<cRestore>)Call(ui, "MarkedFiles");
            var info = (cRestore)Call(window, "PopulateRestore_Old", marked.Single());
            // The base ID must be the full backup's row, and the path ID must stay 7.
            Assert.Equal(new[] { full, 7 }, new[] { info.BaseRcdID, info.LPathID });
        }

        [Fact]
        public void A_marked_patch_whose_full_backup_is_named_in_LongPaths_takes_that_name_for_the_base_store_file()
        {
            Open();
            ((IDisposable)Call(window, "RestoreQuery", 1L, true, "", DateTime.Today, DateTime.Today, false, true, "All", ""))?.Dispose();
            // 300 characters make the name longer than the classic 260-character Windows path
            // limit.
            string longName = Original("docs/" + new string('d', 300) + ".txt");
            long patch;
            using (var db = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + setup.Mdb))
            {
                db.Open();
                var lp = new System.Data.OleDb.OleDbCommand("INSERT INTO [LongPaths]([LongPath]) VALUES (?)", db);
                lp.Parameters.AddWithValue("?", longName);
                lp.ExecuteNonQuery();
                // The new LongPaths row's ID, used below as both LongPathID and LPathID.
                long pathID = Convert.ToInt64(new System.Data.OleDb.OleDbCommand("SELECT MAX([PathID]) FROM [LongPaths]", db).ExecuteScalar());
                // a full backup (Patch 1, store method 0) and a patch (Patch 2) of a file kept by its long path only (no Filename)
                foreach (int p in new[] { 1, 2 })
                {
                    var ins = new System.Data.OleDb.OleDbCommand("INSERT INTO [Catalog]([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [EncryptMethod], [SubFolder], [Patch], [LPathID]) " +
                        "VALUES (?, 1, 'x01', 'DEEP.TXT', 0, 2, '32', ?, 'P2.x01', ?, 10, 10, 7, '/set1', ?, ?)", db);
                    // Bound by position: date, StoreMethod p-1 (0 for the full, 1 for the patch),
                    // LongPathID, Patch p, LPathID; both rows share the literal store name
                    // 'P2.x01'.
                    foreach (object v in new object[] { new DateTime(2026, 12, 6), p - 1, pathID, p, pathID })
                        ins.Parameters.AddWithValue("?", v);
                    ins.ExecuteNonQuery();
                }
                // The second insert, the patch, is the row with the largest ID.
                patch = Convert.ToInt64(new System.Data.OleDb.OleDbCommand("SELECT MAX([ID]) FROM [Catalog]", db).ExecuteScalar());
            }
            Call(window, "RBrestoreUI_Checked", ui, new FileIDEventArgs(patch, true));
            var info = (cRestore)Call(window, "PopulateRestore", ((List<cRestore>)Call(ui, "MarkedFiles")).Single());
            // The base store name is built from the long path plus the ".x01" extension.
            Assert.Equal(new object[] { 1, longName + ".x01" }, new object[] { info.HasFullInformation, info.BaseStoreName });
        }

        [Fact]
        public void Search_by_name_and_date_lists_only_the_matching_versions()
        {
            Open();
            // latest is false, so older versions inside the range can be listed.
            Search("Documents", "report", "Between", false, new DateTime(2026, 11, 1), new DateTime(2026, 11, 10));
            // The expected ID is taken relative to report.txt's newest ID, so it depends on the
            // order in which the setup inserts that file's versions.
            Assert.Equal(new[] { setup.Ids["docs/report.txt"] - 3 }, ui.cRestoreList.Select(c => c.RcdID));
        }

        [Fact]
        public void Latest_only_keeps_the_newest_version_of_each_file_and_All_takes_every_set()
        {
            Open();
            // With latest off, every version in Documents is listed: 3 rows for its two files.
            Search("Documents", latest: false);
            Assert.Equal(3, ui.cRestoreList.Count);
            Search("All");
            // With latest on, "All" gives one row per file across both sets, compared as sorted
            // IDs.
            Assert.Equal(new[] { setup.Ids["docs/notes/todo.txt"], setup.Ids["pics/cat.jpg"], setup.Ids["docs/report.txt"] }, ui.cRestoreList.Select(c => c.RcdID).OrderBy(i => i));
        }

        [Fact]
        public void A_restore_stopped_part_way_resumes_with_the_files_still_marked()
        {
            Open();
            Search("Documents");
            Mark("docs/report.txt", "docs/notes/todo.txt");
            Directory.Delete(Path.Combine(setup.Source, "docs"), true);
            // Clicks Cancel as soon as the first file finishes; the handler stays attached to this
            // ui only, which the window disposed below takes with it.
            ui.FileRestoreFinished += (s, e) => Field<Button>(ui, "btnCancel").PerformClick();
            Restore();
            Assert.True(Manager.RESTORE_COMPLETED_WITH_ERRORS);
            Assert.True(File.Exists(Original("docs/notes/todo.txt")));
            Assert.False(File.Exists(Original("docs/report.txt")));
            // Only the restored file's mark was cleared, so the catalog still holds report.txt as
            // marked for the next window.
            window.Dispose();

            // reopened: the window asks whether to load the marked files; the user answers Yes
            Timer answer = AnswerYes();
            Open();
            answer.Stop();
            // Only the file left marked is loaded.
            Assert.Equal(new[] { setup.Ids["docs/report.txt"] }, ui.cRestoreList.Select(c => c.RcdID));
            Restore();
            Assert.True(Manager.RESTORE_COMPLETED);
            Assert.Equal(setup.Files["docs/report.txt"], File.ReadAllBytes(Original("docs/report.txt")));
        }

        [Fact]
        public void Closing_the_window_removes_BCRestore_ini_and_ends_the_server_session()
        {
            Open();
            Search("Photos");
            Mark("pics/cat.jpg");
            Restore();
            // Written after the restore, so the check holds whether or not the restore left its
            // own file.
            File.WriteAllText(Path.Combine(setup.ClientDB, "BCRestore.ini"), "[x]");
            window.Close();
            Assert.False(File.Exists(Path.Combine(setup.ClientDB, "BCRestore.ini")));
            // The server session ends with the close, so no FTP connection is left.
            Assert.False(ui.cColRest.FTPConnected());
        }

        [Fact]
        public void Its_close_button_closes_the_window_rbClient_opened_and_leaves_rbClient_running()
        {
            Open();
            Timer answer = AnswerYes();
            var close = Field<LinkLabel>(window, "lbtnClose");
            // Calls the link handler directly with the label's first link; the confirmation it
            // asks for is answered Yes by the timer.
            Call(window, "lbtnClose_LinkClicked_1", close, new LinkLabelLinkClickedEventArgs(close.Links[0]));
            answer.Stop();
            // The window is disposed, while the test process, which plays rbClient's part, goes on
            // running.
            Assert.True(window.IsDisposed);
        }

        [Fact]
        public void PrineRel_RA_restores_all_files_of_the_set_chosen_in_the_wizard()
        {
            // This test builds no restore window, so Manager is reset here directly.
            ResetManager();
            string target = Path.Combine(setup.Root, "all");
            using (var wizard = new PrineRel.NGRestore())
            {
                Call(wizard, "NGRestore_Load", wizard, EventArgs.Empty);
                Field<ComboBox>(wizard, "cmbBackupset").SelectedItem = "Documents";
                // The wizard takes its redirect folder from this label's text.
                Field<Label>(wizard, "lblAssignRedirectLocation").Text = target;
                Call(wizard, "btnNext_Click", wizard, EventArgs.Empty);
                // Set after Next starts the run, as Open does after Show.
                Manager.RUN_Via_SourceCode = true;
                Pump(() => Manager.RESTORE_COMPLETED || Manager.RESTORE_COMPLETED_WITH_ERRORS);
            }
            Assert.True(Manager.RESTORE_COMPLETED);
            // Maps a relative name into the redirect folder, with the root of the original path
            // dropped, as in the redirect test.
            Func<string, string> at = rel => Path.Combine(target, Original(rel).Substring(Path.GetPathRoot(setup.Source).Length));
            Assert.Equal(setup.Files["docs/report.txt"], File.ReadAllBytes(at("docs/report.txt")));
            Assert.Equal(setup.Files["docs/notes/todo.txt"], File.ReadAllBytes(at("docs/notes/todo.txt")));
            // cat.jpg belongs to Photos, which was not chosen.
            Assert.False(File.Exists(at("pics/cat.jpg")));
        }
    }
}
