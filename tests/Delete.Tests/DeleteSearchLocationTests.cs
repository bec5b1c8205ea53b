/*
 * Opens the delete window over the catalog that DeleteSetup prepares, moves one catalog row to
 * another backup location, then drives the window's private search controls by field name and
 * checks which files the result tree lists. Each test gets a fresh DeleteSetup, which xUnit
 * disposes after it through Dispose.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using System.Windows.Forms;
using Delete.UIControls;
using RBDeleteControl;
using Xunit;
using static Delete.Tests.DeleteSetup;

namespace Delete.Tests
{
    /// <summary>The delete window's search narrowed to one set, its latest versions and one backup location.</summary>
    public class DeleteSearchLocationTests : IDisposable
    {
        readonly DeleteSetup setup = new DeleteSetup();

        public void Dispose() { setup.Dispose(); }

        [Fact]
        public void Latest_of_one_set_on_all_dates_lists_only_the_files_kept_at_the_chosen_location()
        {
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + setup.Mdb))
            {
                db.Open();
                // The update is committed and its connection closed before the window is created,
                // so the window reads the changed row.
                new OleDbCommand("UPDATE [Catalog] SET [BackupLocation] = '0100' WHERE [ID] = " + setup.Ids["cat.jpg"], db).ExecuteNonQuery();
            }
            using (var window = new rbDeleteControl())
            {
                window.Show();
                // Lets the form handle its pending messages after Show, before the test reaches
                // its controls.
                Application.DoEvents();
                RestoreUI ui = Field<RestoreUI>(window, "RBrestoreUI");
                Field<ComboBox>(ui, "cmbBackupSet").SelectedItem = "Documents";
                Field<ComboBox>(ui, "cmbLocation").SelectedItem = "Server";
                Field<CheckBox>(ui, "chkLatest").Checked = true;
                Field<Button>(ui, "btnSearch").PerformClick();
                // The tree can nest folders, so All flattens every level; only nodes whose Tag is
                // a cRestore count as files.
                var files = Field<TreeView>(ui, "tvFiles").Nodes.Cast<TreeNode>().SelectMany(All).Select(n => n.Tag).OfType<cRestore>();
                Assert.Equal(new[] { "/tmp/data/docs/notes/todo.txt", "/tmp/data/docs/report.txt" }, files.Select(f => f.FileName).OrderBy(f => f));
            }
        }

        /// <summary>
        /// Depth-first: the node itself, then each child's whole subtree in order.
        /// </summary>
        static TreeNode[] All(TreeNode n) { return new[] { n }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(All)).ToArray(); }
    }
}
