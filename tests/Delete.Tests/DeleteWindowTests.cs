/*
 * Drives the delete window through its private controls, which are reached by reflection with
 * DeleteSetup.Field. Open shows the window, pumps messages and clicks Search to fill the file
 * tree; Mark checks the nodes whose cRestore record matches a setup ID. Each test then checks the
 * effect on the catalog (the Delete flag or removed rows) and on the store files. rbDeleteControl
 * and RBDelete.frmRBDelete both go through MarkAndDelete, so the same expectations hold for both
 * hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Delete.UIControls;
using RBDeleteControl;
using Xunit;
using static Delete.Tests.DeleteSetup;

namespace Delete.Tests
{
    /// <summary>The delete window as rbClient opens it in-process (new rbDeleteControl(); Show) and as RBDelete.exe runs it.</summary>
    public class DeleteWindowTests : IDisposable
    {
        readonly DeleteSetup setup = new DeleteSetup();

        public void Dispose() { setup.Dispose(); }

        static RestoreUI Open(rbDeleteControl window)
        {
            window.Show();
            // DoEvents lets the handlers that run on Show finish before the RBrestoreUI field is
            // read and Search is clicked.
            Application.DoEvents();
            RestoreUI ui = Field<RestoreUI>(window, "RBrestoreUI");
            Field<Button>(ui, "btnSearch").PerformClick();
            return ui;
        }

        static TreeNode[] Files(RestoreUI ui)
        {
            // Only nodes tagged with a cRestore are files; folder nodes are filtered out.
            return Nodes(Field<TreeView>(ui, "tvFiles").Nodes).Where(n => n.Tag is cRestore).ToArray();
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Flattens the tree depth first, each node before its children, so files are found at
            // any depth.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        void Mark(RestoreUI ui, params string[] names)
        {
            // Nodes are matched by catalog ID, so a name that is missing from setup.Ids throws
            // KeyNotFoundException.
            foreach (TreeNode n in Files(ui).Where(n => names.Any(name => ((cRestore)n.Tag).RcdID == setup.Ids[name])))
                n.Checked = true;
        }

        [Fact]
        public void Search_lists_the_backed_up_files_and_a_mark_flags_the_catalog_row()
        {
            using (var window = new rbDeleteControl())
            {
                RestoreUI ui = Open(window);
                Assert.Equal(new[] { "/tmp/data/docs/notes/todo.txt", "/tmp/data/docs/report.txt", "/tmp/data/pics/cat.jpg" }, Files(ui).Select(n => ((cRestore)n.Tag).FileName).OrderBy(f => f));
                Assert.StartsWith("Select files to delete (3", Field<Label>(ui, "lblStatus").Text);
                Mark(ui, "todo.txt");
                // Checking a node writes to the catalog at once, before any Delete click: that
                // row's Delete flag becomes -1, Jet's value for true, and no other row changes.
                Assert.Equal(new[] { setup.Ids["todo.txt"] }, setup.CatalogIds("WHERE [Delete] = -1"));
            }
        }

        [Fact]
        public void Search_lists_the_files_under_their_folders_and_a_folder_mark_flags_every_file_in_it()
        {
            using (var window = new rbDeleteControl())
            {
                RestoreUI ui = Open(window);
                TreeNode root = Field<TreeView>(ui, "tvFiles").Nodes.Cast<TreeNode>().Single();
                Assert.Equal("/", root.Text);
                TreeNode docs = root.Nodes["tmp"].Nodes["data"].Nodes["docs"];
                // Texts are cut to 13 characters because a file node's text goes on after
                // "report.txt - ". The expected order puts the notes folder before report.txt.
                Assert.Equal(new[] { "notes", "report.txt - " }, docs.Nodes.Cast<TreeNode>().Select(n => n.Text.Substring(0, Math.Min(n.Text.Length, 13))));
                docs.Checked = true;
                Assert.Equal(new[] { setup.Ids["report.txt"], setup.Ids["todo.txt"] }, setup.CatalogIds("WHERE [Delete] = -1"));
            }
        }

        /// <summary>Marks todo.txt and cat.jpg (cat.jpg's store file is already gone from the server), then Delete.</summary>
        void MarkAndDelete(rbDeleteControl window)
        {
            RestoreUI ui = Open(window);
            Mark(ui, "todo.txt", "cat.jpg");
            // Removing cat.jpg's store file before Delete tests the case where a store file is
            // already missing from the server.
            System.IO.File.Delete(setup.StoreOf("cat.jpg"));
            Field<Button>(ui, "btnDelete").PerformClick();
            Assert.False(System.IO.File.Exists(setup.StoreOf("todo.txt")));
            Assert.True(System.IO.File.Exists(setup.StoreOf("report.txt")));
            // Only report.txt's row is left, so cat.jpg's row was removed even though its store
            // file was already gone.
            Assert.Equal(new[] { setup.Ids["report.txt"] }, setup.CatalogIds());
            // After the delete the tree shows only the file that was not marked.
            Assert.Equal(new[] { "/tmp/data/docs/report.txt" }, Files(ui).Select(n => ((cRestore)n.Tag).FileName));
        }

        [Fact]
        public void Delete_in_the_window_rbClient_opens_removes_the_marked_files_from_server_and_catalog()
        {
            using (var window = new rbDeleteControl())
                MarkAndDelete(window);
        }

        [Fact]
        public void RBDelete_deletes_the_marked_files_through_FtpSession_and_a_file_already_gone_counts_as_deleted()
        {
            // Global.Ftpsessions is static, so it is cleared before and after the test to keep
            // sessions from other tests out of this one.
            RBDelete.Global.Ftpsessions = null;
            try
            {
                using (var window = new RBDelete.frmRBDelete())
                    MarkAndDelete(window);
            }
            finally
            {
                // Sessions the window left connected are closed, so that Dispose can stop the
                // server.
                foreach (var ftp in RBDelete.Global.Ftpsessions ?? new Dart.Ftp.Ftp[0]) if (ftp != null && ftp.Connected) ftp.Close();
                RBDelete.Global.Ftpsessions = null;
            }
        }

        [Fact]
        public void Cancel_closes_the_window_without_deleting()
        {
            // There is no using here because Cancel must dispose the window itself, which
            // IsDisposed confirms.
            var window = new rbDeleteControl();
            RestoreUI ui = Open(window);
            Mark(ui, "todo.txt");
            Field<Button>(ui, "btnCancel").PerformClick();
            Assert.True(window.IsDisposed);
            Assert.True(System.IO.File.Exists(setup.StoreOf("todo.txt")));
            Assert.Equal(3, setup.CatalogIds().Length);
            // Mark had already flagged the row, so no nonzero Delete flag means Cancel clears the
            // mark.
            Assert.Empty(setup.CatalogIds("WHERE [Delete] <> 0"));
        }
    }
}
