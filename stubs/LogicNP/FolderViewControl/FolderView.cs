// Stand-in for LogicNP FolderView (LogicNP.FolderViewControl), only the members 026 uses: a TreeView over the file
// system ("Computer", its drives, their folders listed when first expanded), with the custom nodes, icons and overlays
// the code adds, its selection/expand/click events, and a linked FileView that shows the selected folder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileView = LogicNP.FileViewControl.FileView;
using ItemAttributes = LogicNP.FileViewControl.ItemAttributes;

namespace LogicNP.FolderViewControl
{
    // shell attribute bit SFGAO_LINK
    [Flags] public enum NodeAttributes { Link = 0x10000 }
    // 0 = no overlay; other values are the indexes AddCustomOverlayIcon returns
    public enum OverlayIcons { None = 0 }
    public enum NodeAddRelationTypes { After = 2, LastChild = 6 }

    public class PIDL
    {
        internal PIDL(string path) { Path = path; }
        internal string Path { get; }
    }

    public class FolderViewEventArgs : EventArgs
    {
        public FolderViewEventArgs(FOVTreeNode node) { Node = node; }
        public FOVTreeNode Node { get; }
    }

    public class FolderViewCancelEventArgs : CancelEventArgs
    {
        public FolderViewCancelEventArgs(FOVTreeNode node) { Node = node; }
        public FOVTreeNode Node { get; }
    }

    public class InitializeEventArgs : EventArgs { }
    public class FolderViewCustomContextMenuItemSelectEventArgs : EventArgs { }

    public class PopupContextMenuEventArgs : EventArgs
    {
        public PopupContextMenuEventArgs(ToolStripItemCollection menu) { ShellMenu = menu; }
        public ToolStripItemCollection ShellMenu { get; }
    }

    public class FOVTreeNode : TreeNode
    {
        static long lastId;
        internal readonly bool custom;
        internal bool filled;
        internal readonly HashSet<string> listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase); // the sub-folders offered to NodeAdd
        readonly int icon, selectedIcon;
        OverlayIcons overlay;

        internal FOVTreeNode(string text, string path, bool custom, int icon, int selectedIcon) : base(text)
        {
            Path = path;
            this.custom = filled = custom;
            this.icon = icon;
            this.selectedIcon = selectedIcon;
            ImageIndex = icon;
            SelectedImageIndex = selectedIcon;
            ID = (nint)System.Threading.Interlocked.Increment(ref lastId);
            if (!custom && Shell.HasFolders(path)) Nodes.Add(new TreeNode("...")); // until the folder is listed
        }

        // "" for custom nodes
        public string Path { get; }
        public PIDL Pidl => new PIDL(Path);
        public string DisplayName => Text;
        public object UserData { get; set; } = "";
        public nint ID { get; }
        public bool IsCustom() => custom;
        public bool IsFolder() => !custom && Directory.Exists(Path);
        public new FOVTreeNode Parent => base.Parent as FOVTreeNode;
        public FOVTreeNode NextSibling => NextNode as FOVTreeNode;
        public void Delete() => Remove();

        // fill: list the folder's sub-folders first if they have not been listed yet
        public FOVTreeNode GetChild(bool fill)
        {
            if (fill) (TreeView as FolderView)?.Fill(this);
            return Nodes.Cast<TreeNode>().OfType<FOVTreeNode>().FirstOrDefault();
        }

        public int GetChildren(bool fill)
        {
            if (fill) (TreeView as FolderView)?.Fill(this);
            return Nodes.Cast<TreeNode>().OfType<FOVTreeNode>().Count();
        }

        public bool Selected
        {
            get => TreeView != null && TreeView.SelectedNode == this;
            set { if (value && TreeView != null) TreeView.SelectedNode = this; }
        }

        public bool Expanded
        {
            get => IsExpanded;
            set { if (value) Expand(); else Collapse(); }
        }

        public bool Bold
        {
            get => NodeFont != null && NodeFont.Bold;
            set { if (value != Bold) NodeFont = value ? new Font(TreeView?.Font ?? Control.DefaultFont, FontStyle.Bold) : null; }
        }

        public OverlayIcons OverlayIconIndex
        {
            get => overlay;
            set
            {
                overlay = value;
                var icons = (TreeView as FolderView)?.icons;
                if (icons == null) return;
                ImageIndex = icons.Index(icon, (int)value);
                SelectedImageIndex = icons.Index(selectedIcon, (int)value);
            }
        }

        public NodeAttributes GetAttributes(NodeAttributes mask)
        {
            NodeAttributes a = 0;
            if (custom || Path.StartsWith("::{")) return a;
            try
            {
                // Here a link is found from the reparse-point attribute or the .lnk extension. The
                // real control asks the shell for this.
                if ((File.GetAttributes(Path) & FileAttributes.ReparsePoint) != 0 || Path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase)) a |= NodeAttributes.Link;
            }
            catch (Exception) { }
            return a & mask;
        }
    }

    public class FolderView : TreeView
    {
        internal readonly IconStore icons;
        FileView fileView;
        PIDL startingPidl;
        TreeNode cursor;
        bool initialized;

        public event EventHandler<InitializeEventArgs> Initialize;
        public event EventHandler<FolderViewEventArgs> NodeAdd;
        public new event EventHandler<FolderViewCancelEventArgs> BeforeExpand;
        public new event EventHandler<FolderViewCancelEventArgs> BeforeSelect;
        public new event EventHandler<FolderViewEventArgs> AfterSelect;
        public event EventHandler<FolderViewEventArgs> NodeClick;
        public event EventHandler<FolderViewCancelEventArgs> NodeRightClick;
        public event EventHandler<PopupContextMenuEventArgs> PopupContextMenu;
#pragma warning disable CS0067 // no shell menu, so no custom items in it to select
        public event EventHandler<FolderViewCustomContextMenuItemSelectEventArgs> CustomContextMenuItemSelect;
#pragma warning restore CS0067

        public FolderView()
        {
            ImageList = IconStore.NewList(16);
            icons = new IconStore(ImageList);
            HideSelection = false;
            LoadRoot();
        }

        // the root: "Computer" (drives below it), or the folder StartingPIDL names
        void LoadRoot()
        {
            Nodes.Clear();
            string p = startingPidl?.Path;
            Nodes.Add(string.IsNullOrEmpty(p) || p == IconStore.ComputerPath
                ? new FOVTreeNode("Computer", IconStore.ComputerPath, false, IconStore.Computer, IconStore.Computer)
                : new FOVTreeNode(Shell.Name(p), Shell.Norm(p), false, IconStore.Folder, IconStore.Folder));
        }

        public PIDL StartingPIDL { get => startingPidl; set { startingPidl = value; LoadRoot(); } }
        public bool AllowNodeRenaming { get => LabelEdit; set => LabelEdit = value; }
        public new FOVTreeNode SelectedNode { get => base.SelectedNode as FOVTreeNode; set => base.SelectedNode = value; }
        public int AddCustomIcon(Icon icon) => icons.Add(icon);
        public int AddCustomOverlayIcon(Icon icon) => icons.AddOverlay(icon);

        // the linked FileView shows each selected folder; a folder opened there selects its node here
        public FileView FileView
        {
            get => fileView;
            set
            {
                if (fileView != null) fileView.DoubleClick -= FileViewDoubleClick;
                fileView = value;
                if (value != null) value.DoubleClick += FileViewDoubleClick;
            }
        }

        void FileViewDoubleClick(object sender, EventArgs e)
        {
            var item = fileView.FirstSelectedItem;
            if (item != null && !item.IsCustom() && (item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0) SelectNode(item.Path, false);
        }

        public FOVTreeNode AddCustomNode(FOVTreeNode node, NodeAddRelationTypes relation, string text, int iconIndex, int selectedIconIndex)
        {
            var n = new FOVTreeNode(text, "", true, iconIndex, selectedIconIndex);
            if (node == null) Nodes.Add(n);
            else if (relation == NodeAddRelationTypes.After) (node.Parent?.Nodes ?? Nodes).Insert(node.Index + 1, n);
            else
            {
                Fill(node);
                node.Nodes.Add(n);
            }
            return n;
        }

        public nint AddCustomNode(nint id, FOVTreeNode node, NodeAddRelationTypes relation, string text, int iconIndex, int selectedIconIndex)
            => AddCustomNode(node ?? GetNodeFromID(id), relation, text, iconIndex, selectedIconIndex).ID;

        public FOVTreeNode GetNodeFromID(nint id) => Find(Nodes, id);

        static FOVTreeNode Find(TreeNodeCollection nodes, nint id)
        {
            foreach (var n in nodes.Cast<TreeNode>().OfType<FOVTreeNode>())
                if (n.ID == id) return n;
                else if (Find(n.Nodes, id) is FOVTreeNode found) return found;
            return null;
        }

        // the top-level nodes, one after another
        public FOVTreeNode GetFirstNode() { cursor = Nodes.Count > 0 ? Nodes[0] : null; return cursor as FOVTreeNode; }
        public FOVTreeNode GetNextNode() { cursor = cursor?.NextNode; return cursor as FOVTreeNode; }

        public bool SelectNode(string path, bool expand) => SelectNode(path, null, expand);

        // selects the node of a folder (by its path, or by the PIDL when the path is empty), listing the folders on the way
        public bool SelectNode(string path, PIDL pidl, bool expand)
        {
            if (string.IsNullOrEmpty(path)) path = pidl?.Path;
            var node = string.IsNullOrEmpty(path) ? null : Locate(Nodes, path);
            if (node == null) return false;
            SelectedNode = node;
            if (expand) node.Expand();
            node.EnsureVisible();
            return true;
        }

        FOVTreeNode Locate(TreeNodeCollection nodes, string path)
        {
            FOVTreeNode best = null, computer = null;
            foreach (var n in nodes.Cast<TreeNode>().OfType<FOVTreeNode>().Where(x => !x.custom))
            {
                if (Shell.Same(n.Path, path)) return n;
                if (n.Path == IconStore.ComputerPath) computer = n;
                else if (Shell.Under(path, n.Path) && (best == null || n.Path.Length > best.Path.Length)) best = n;
            }
            best = best ?? computer;
            if (best == null) return null;
            Fill(best);
            return Locate(best.Nodes, path);
        }

        // lists a node's sub-folders (the drives under "Computer") once, raising NodeAdd for each
        internal void Fill(FOVTreeNode node)
        {
            if (node.filled) return;
            node.filled = true;
            BeginUpdate();
            try
            {
                foreach (var t in node.Nodes.Cast<TreeNode>().Where(t => !(t is FOVTreeNode)).ToList()) t.Remove();
                foreach (var p in Folders(node)) { node.listed.Add(p); AddFolder(node, p); }
            }
            finally { EndUpdate(); }
        }

        static string[] Folders(FOVTreeNode node) => node.Path == IconStore.ComputerPath ? Shell.Drives() : Shell.Folders(node.Path);

        void AddFolder(FOVTreeNode parent, string path)
        {
            bool drive = parent.Path == IconStore.ComputerPath;
            int icon = drive ? IconStore.Drive : IconStore.Folder;
            // A drive node shows its root path as its text, and every drive or folder gets one
            // fixed icon. The real control takes each node's display name and icon from the shell.
            var n = new FOVTreeNode(drive ? path : Shell.Name(path), path, false, icon, icon);
            parent.Nodes.Add(n);
            NodeAdd?.Invoke(this, new FolderViewEventArgs(n));
        }

        // reads the expanded folders again: nodes of folders gone are removed, folders made since they were listed added
        // (a node the NodeAdd handler deleted is not offered again)
        public void RefreshTree()
        {
            foreach (var n in Nodes.Cast<TreeNode>().OfType<FOVTreeNode>().ToList()) Sync(n);
        }

        void Sync(FOVTreeNode node)
        {
            if (node.custom || !node.filled || !node.IsExpanded) return;
            var paths = Folders(node);
            var now = new HashSet<string>(paths, StringComparer.OrdinalIgnoreCase);
            foreach (var c in node.Nodes.Cast<TreeNode>().OfType<FOVTreeNode>().Where(c => !c.custom && !now.Contains(c.Path)).ToList()) c.Remove();
            node.listed.IntersectWith(now);
            foreach (var p in paths.Where(node.listed.Add)) AddFolder(node, p);
            foreach (var c in node.Nodes.Cast<TreeNode>().OfType<FOVTreeNode>().ToList()) Sync(c);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (initialized) return;
            initialized = true;
            if (Nodes.Count > 0) Nodes[0].Expand();
            Initialize?.Invoke(this, new InitializeEventArgs());
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (e.Node is FOVTreeNode n)
            {
                var a = new FolderViewCancelEventArgs(n);
                BeforeExpand?.Invoke(this, a);
                e.Cancel = a.Cancel;
                if (!a.Cancel) Fill(n);
            }
            base.OnBeforeExpand(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (e.Node is FOVTreeNode n)
            {
                var a = new FolderViewCancelEventArgs(n);
                BeforeSelect?.Invoke(this, a);
                e.Cancel = a.Cancel;
            }
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (!(e.Node is FOVTreeNode n)) return;
            if (fileView != null && n.Path != "") fileView.CurrentFolder = n.Path;
            AfterSelect?.Invoke(this, new FolderViewEventArgs(n));
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (!(e.Node is FOVTreeNode n)) return;
            if (e.Button == MouseButtons.Left) NodeClick?.Invoke(this, new FolderViewEventArgs(n));
            if (e.Button != MouseButtons.Right) return;
            var a = new FolderViewCancelEventArgs(n);
            NodeRightClick?.Invoke(this, a);
            if (a.Cancel) return;
            // This menu starts empty, without the shell's commands that the real control puts in
            // ShellMenu. So it shows only when a PopupContextMenu handler adds items.
            var menu = new ContextMenuStrip();
            PopupContextMenu?.Invoke(this, new PopupContextMenuEventArgs(menu.Items));
            if (menu.Items.Count > 0) menu.Show(this, e.Location);
        }
    }
}
