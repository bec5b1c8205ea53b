// Stand-in for LogicNP FileView (LogicNP.FileViewControl), only the members 026 uses: a details ListView over one
// folder's sub-folders and files (or the drives under "Computer"), with the custom items, icons and overlays the code adds.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LogicNP.FileViewControl
{
    // shell attribute bits (SFGAO_LINK, SFGAO_FOLDER)
    [Flags] public enum ItemAttributes { IsLink = 0x10000, Folder = 0x20000000 }
    // 0 = no overlay; other values are the indexes AddCustomOverlayIcon returns
    public enum OverlayIcons { None = 0 }
    public enum ViewStyles { Details = 1 }
    public enum FileViewImageLists { LargeImageList, SmallImageList }
    public enum ShellCommands { sohiView_Properties }

    public class PIDL
    {
        internal PIDL(string path) { Path = path; }
        internal string Path { get; }
    }

    public class FileViewEventArgs : EventArgs
    {
        public FileViewEventArgs(ListItem item) { Item = item; }
        public ListItem Item { get; }
    }

    public class FileViewCancelEventArgs : CancelEventArgs
    {
        public FileViewCancelEventArgs(ListItem item) { Item = item; }
        public ListItem Item { get; }
    }

    public class ColumnAddEventArgs : CancelEventArgs
    {
        public ColumnAddEventArgs(string name) { ColumnName = name; }
        public string ColumnName { get; }
    }

    public class InitializeEventArgs : EventArgs { }
    public class CustomContextMenuItemSelectEventArgs : EventArgs { }

    public class PopupContextMenuEventArgs : EventArgs
    {
        public PopupContextMenuEventArgs(ToolStripItemCollection menu) { ShellMenu = menu; }
        public ToolStripItemCollection ShellMenu { get; }
    }

    public class ListItem : ListViewItem
    {
        readonly bool custom;
        readonly int icon;
        OverlayIcons overlay;

        internal ListItem(string text, string path, bool custom, int icon, long size) : base(text)
        {
            Path = path;
            this.custom = custom;
            this.icon = icon;
            FileSize = size;
            ImageIndex = icon;
        }

        public string Path { get; }
        public string DisplayName => Text;
        // -1 for folders and drives
        public long FileSize { get; }
        public object UserData { get; set; } = "";
        public bool IsCustom() => custom;
        public void Delete() => Remove();

        public ItemAttributes GetAttributes(ItemAttributes mask)
        {
            ItemAttributes a = 0;
            if (custom || Path == "") return a;
            try
            {
                // Here the bits come from file-system attributes and the .lnk extension. The real
                // control asks the shell for them.
                var fa = File.GetAttributes(Path);
                if ((fa & FileAttributes.Directory) != 0) a |= ItemAttributes.Folder;
                if ((fa & FileAttributes.ReparsePoint) != 0 || Path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase)) a |= ItemAttributes.IsLink;
            }
            catch (Exception) { }
            return a & mask;
        }

        public OverlayIcons OverlayIconIndex
        {
            get => overlay;
            set
            {
                overlay = value;
                if (ListView is FileView f) ImageIndex = f.icons.Index(icon, (int)value);
            }
        }

        // the column is found by its name, and added when the view lacks it
        public void SetColumnText(string columnName, int columnIndex, string text) => (ListView as FileView)?.SetText(this, columnName, text, true);
    }

    public class FileView : ListView
    {
        static readonly string[] columns = { "Name", "Size", "Type", "Date Modified", "Attributes" };
        internal readonly IconStore icons;
        string folder = "";
        PIDL startingPidl;
        int selCursor;
        bool initialized;
        bool checkBoxDown;

        public event EventHandler<InitializeEventArgs> Initialize;
        public event EventHandler<ColumnAddEventArgs> BeforeColumnAdd;
        public event EventHandler<FileViewEventArgs> AfterItemAdd;
        public event EventHandler CurrentFolderChanged;
        public event EventHandler<FileViewCancelEventArgs> ItemRightClick;
        public event EventHandler<PopupContextMenuEventArgs> PopupContextMenu;
#pragma warning disable CS0067 // no shell menu, so no custom items in it to select
        public event EventHandler<CustomContextMenuItemSelectEventArgs> CustomContextMenuItemSelect;
#pragma warning restore CS0067

        public FileView()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            SmallImageList = IconStore.NewList(16);
            LargeImageList = IconStore.NewList(32);
            icons = new IconStore(SmallImageList, LargeImageList);
        }

        public FileView(IContainer container) : this() { container?.Add(this); }

        public bool AllowFileExecution { get; set; } = true;
        public bool AllowItemRenaming { get => LabelEdit; set => LabelEdit = value; }
        public ViewStyles ViewStyle { get => (ViewStyles)View; set => View = (View)value; }
        public bool ShowFolders { get; set; } = true;
        public bool ShowCheckBoxes { get => CheckBoxes; set => CheckBoxes = value; }
        public PIDL StartingPIDL { get => startingPidl; set { startingPidl = value; if (value != null) CurrentFolder = value.Path; } }

        // "" shows nothing; a folder path shows its contents
        public string CurrentFolder
        {
            get => folder;
            set
            {
                folder = Shell.Norm(value);
                RefreshView();
                CurrentFolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string CurrentFolderDisplayName => folder == IconStore.ComputerPath ? "Computer" : Shell.Name(folder);
        public int ItemCount => Items.Count;
        // items count from 1
        public ListItem GetListItem(int index) => (ListItem)Items[index - 1];
        public ListItem GetItemFromName(string name) => Items.Cast<ListItem>().FirstOrDefault(i => string.Equals(i.Text, name, StringComparison.OrdinalIgnoreCase));
        public ListItem FirstSelectedItem { get { selCursor = 0; return NextSelectedItem; } }
        public ListItem NextSelectedItem => selCursor < SelectedItems.Count ? (ListItem)SelectedItems[selCursor++] : null;
        // one index serves both image lists, so the icon shows in every view style
        public int AddCustomIcon(Icon icon, FileViewImageLists imageList) => icons.Add(icon);
        public int AddCustomOverlayIcon(Icon icon) => icons.AddOverlay(icon);

        public ListItem AddCustomItem(string name, int iconIndex)
        {
            var item = new ListItem(name, "", true, iconIndex, 0);
            Items.Add(item);
            return item;
        }

        // lists the current folder again; custom items go
        public void RefreshView()
        {
            BeginUpdate();
            try
            {
                Items.Clear();
                Columns.Clear();
                foreach (var name in columns)
                {
                    var e = new ColumnAddEventArgs(name) { Cancel = name == "Attributes" };
                    BeforeColumnAdd?.Invoke(this, e);
                    if (!e.Cancel) Columns.Add(name, name, name == "Name" ? 220 : 110);
                }
                if (folder == IconStore.ComputerPath)
                    foreach (var d in Shell.Drives()) Add(new ListItem(d, d, false, IconStore.Drive, -1), "", "Local Disk", "", "");
                else if (folder != "")
                {
                    if (ShowFolders)
                        foreach (var d in Shell.Folders(folder))
                        {
                            var i = new DirectoryInfo(d);
                            Add(new ListItem(i.Name, d, false, IconStore.Folder, -1), "", "File folder", i.LastWriteTime.ToString("g"), Attributes(i));
                        }
                    foreach (var f in Shell.Files(folder))
                    {
                        var i = new FileInfo(f);
                        long len = i.Exists ? i.Length : 0;
                        // Here the type is the upper-case extension plus " File", and every file
                        // gets the same fixed icon. The real control shows the type name and icon
                        // the shell has registered for the file.
                        string type = i.Extension.Length > 1 ? i.Extension.Substring(1).ToUpperInvariant() + " File" : "File";
                        Add(new ListItem(i.Name, f, false, IconStore.File, len), $"{(len + 1023) / 1024:n0} KB", type, i.LastWriteTime.ToString("g"), Attributes(i));
                    }
                }
            }
            finally { EndUpdate(); }
        }

        static string Attributes(FileSystemInfo i) =>
            ((i.Attributes & FileAttributes.ReadOnly) != 0 ? "R" : "") + ((i.Attributes & FileAttributes.Hidden) != 0 ? "H" : "")
            + ((i.Attributes & FileAttributes.System) != 0 ? "S" : "") + ((i.Attributes & FileAttributes.Archive) != 0 ? "A" : "");

        void Add(ListItem item, params string[] texts)
        {
            Items.Add(item);
            for (int c = 1; c < columns.Length; c++) SetText(item, columns[c], texts[c - 1], false);
            AfterItemAdd?.Invoke(this, new FileViewEventArgs(item));
        }

        internal void SetText(ListItem item, string column, string text, bool add)
        {
            int ix = -1;
            for (int i = 0; i < Columns.Count; i++)
                if (string.Equals(Columns[i].Text, column, StringComparison.OrdinalIgnoreCase)) ix = i;
            if (ix < 0)
            {
                if (!add) return;
                Columns.Add(column, column, 110);
                ix = Columns.Count - 1;
            }
            while (item.SubItems.Count <= ix) item.SubItems.Add("");
            item.SubItems[ix].Text = text;
        }

        public void ExecuteCmdForAllSelected(ShellCommands command)
        {
            // Here the command only brings up a message box listing each selected item's path and
            // column texts. The real control runs the shell command, which for Properties opens
            // the shell's Properties dialog.
            var text = new StringBuilder();
            foreach (ListItem i in SelectedItems)
            {
                if (i.IsCustom()) continue;
                text.AppendLine(i.Path);
                for (int c = 1; c < Columns.Count && c < i.SubItems.Count; c++) text.AppendLine("  " + Columns[c].Text + ": " + i.SubItems[c].Text);
            }
            if (text.Length > 0) MessageBox.Show(this, text.ToString(), "Properties");
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (initialized) return;
            initialized = true;
            Initialize?.Invoke(this, new InitializeEventArgs());
        }

        // a click on an item's check box toggles it (on the mouse down, after this) with no Click, which the real control
        // raises: Click follows the toggle the user's mouse makes, not one the code makes
        protected override void OnMouseDown(MouseEventArgs e)
        {
            checkBoxDown = e.Button == MouseButtons.Left && HitTest(e.Location).Location == ListViewHitTestLocations.StateImage;
            base.OnMouseDown(e);
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            if (!checkBoxDown) return;
            checkBoxDown = false;
            OnClick(EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            checkBoxDown = false;
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right || !(GetItemAt(e.X, e.Y) is ListItem item)) return;
            var a = new FileViewCancelEventArgs(item);
            ItemRightClick?.Invoke(this, a);
            if (a.Cancel) return;
            // This menu starts empty, without the shell's commands that the real control puts in
            // ShellMenu. So it shows only when a PopupContextMenu handler adds items.
            var menu = new ContextMenuStrip();
            PopupContextMenu?.Invoke(this, new PopupContextMenuEventArgs(menu.Items));
            if (menu.Items.Count > 0) menu.Show(this, e.Location);
        }

        // a folder opens in the view (a linked FolderView follows it); a file runs when AllowFileExecution is set
        protected override void OnDoubleClick(EventArgs e)
        {
            var item = FirstSelectedItem;
            base.OnDoubleClick(e);
            if (item == null || item.IsCustom()) return;
            if ((item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0)
            {
                if (!Shell.Same(folder, item.Path)) CurrentFolder = item.Path;
            }
            else if (AllowFileExecution)
                try { Process.Start(item.Path); } catch (Exception) { }
        }
    }
}
