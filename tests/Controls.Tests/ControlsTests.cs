/*
 * Checks the FolderView and FileView controls on a real form over a temp folder holding folders a
 * (with inner), b and c.zip, a 5-byte x.txt and an empty y.dat, plus the change event of the
 * ToggleSwitch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Xunit;

public class ControlsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "ctl" + Guid.NewGuid().ToString("N"));

    public ControlsTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "b"));
        Directory.CreateDirectory(Path.Combine(dir, "a", "inner"));
        Directory.CreateDirectory(Path.Combine(dir, "c.zip"));
        File.WriteAllText(Path.Combine(dir, "x.txt"), "12345");
        File.WriteAllText(Path.Combine(dir, "y.dat"), "");
    }

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void FolderViewListsSubFoldersAndShowsThemInTheLinkedFileView()
    {
        using (var form = new Form())
        {
            var folderView = new FolderView();
            var fileView = new FileView();
            form.Controls.Add(folderView);
            form.Controls.Add(fileView);
            var added = new List<string>();
            // as 026's NodeAdd handler: a .zip folder node is deleted as it is added
            folderView.NodeAdd += (s, e) => { added.Add(e.Node.Path); if (e.Node.Path.EndsWith(".zip")) e.Node.Delete(); };
            form.Show();
            // Linked after the form is shown; from then on selecting a folder node sets the file
            // view's CurrentFolder.
            folderView.FileView = fileView;
            Assert.Equal("Computer", folderView.GetFirstNode().Text);

            Assert.True(folderView.SelectNode(dir, true));
            var names = new List<string>();
            // GetChild(false) then NextSibling walks the selected node's children; c.zip is absent
            // because the NodeAdd handler deleted it, leaving a and b.
            for (var n = folderView.SelectedNode.GetChild(false); n != null; n = n.NextSibling) names.Add(n.DisplayName);
            Assert.Equal(new[] { "a", "b" }, names);
            Assert.Contains(Path.Combine(dir, "c.zip").Replace('/', '\\'), added); // spelt as the real control spells paths
            Assert.Equal(dir.Replace('/', '\\'), fileView.CurrentFolder);
            // Five items: the linked view still lists all three folders, c.zip included, plus the
            // two files, since the deletion only touched the folder tree.
            Assert.Equal(5, fileView.ItemCount);
        }
    }

    [Fact]
    public void FileViewListsFilesAndKeepsCustomItems()
    {
        using (var form = new Form())
        {
            var fileView = new FileView();
            form.Controls.Add(fileView);
            form.Show();
            // With folders hidden only x.txt and y.dat remain, so ItemCount is 2 and x.txt sits at
            // index 1.
            fileView.ShowFolders = false;
            fileView.CurrentFolder = dir;
            Assert.Equal(2, fileView.ItemCount);
            Assert.Equal("x.txt", fileView.GetListItem(1).Text);
            Assert.Equal(5, fileView.GetListItem(1).FileSize);
            Assert.Equal(0, (int)(fileView.GetListItem(1).GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder));

            // as 026 lists the databases of a plug-in node
            fileView.AddCustomItem("master2", 0);
            // The custom item follows the two files at index 3; UserData set here is found again
            // by name.
            fileView.GetItemFromName("master2").UserData = "MailBoxes";
            Assert.True(fileView.GetListItem(3).IsCustom());
            // Lookup by name ignores case.
            Assert.Equal("MailBoxes", fileView.GetItemFromName("MASTER2").UserData);
            fileView.RefreshView();
            // RefreshView drops custom items, so they must be added again after every refresh.
            Assert.Null(fileView.GetItemFromName("master2"));
        }
    }

    [Fact]
    public void ToggleRaisesCheckedChanged()
    {
        var toggle = new JCS.ToggleSwitch();
        int raised = 0;
        toggle.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate((s, e) => raised++);
        toggle.Checked = true;
        // Setting the same value again raises nothing, so the count stays at 1.
        toggle.Checked = true;
        Assert.True(toggle.Checked);
        Assert.Equal(1, raised);
    }
}
