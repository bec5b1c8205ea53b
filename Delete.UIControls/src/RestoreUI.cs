// The product's own delete control library Delete.UIControls is missing from the first commit; RestoreUI is its
// list-and-mark control (written from 016's calls): the search choices, a tree of the files found under their drive or
// plug-in, marks, Delete and Cancel, and the delete itself on the backup server. It is Restore.UIControls' NGRestoreUI
// (the same helpers and file list) with its own layout and events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using RBSysLibNet82;
using R = Restore.UIControls;

namespace Delete.UIControls
{
    public class RestoreUI : R.NGRestoreUI
    {
        public new event SearchEventHandler SearchStarted;
        public new event R.CheckEventHandler Checked;
        public event EventHandler DeleteStarted;
        public new event EventHandler Cancelled;

        private ComboBox cmbBackupSet = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        private TextBox txtSearch = new TextBox { Width = 150 };
        private ComboBox cmbDate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
        private DateTimePicker dtpFrom = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Short }, dtpTo = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Short };
        private ComboBox cmbLocation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
        private CheckBox chkLatest = new CheckBox { Text = "Latest versions only", AutoSize = true };
        private Button btnSearch = new Button { Text = "Search" }, btnDelete = new Button { Text = "Delete" }, btnCancel = new Button { Text = "Cancel" };
        private TreeView tvFiles = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private Label lblStatus = new Label { AutoSize = true };
        private Ftp ftp;

        public RestoreUI() : base(true, "")
        {
            cmbDate.Items.AddRange(new object[] { "All Dates", "On Date", "Before Date", "After Date", "Between Dates" });
            cmbDate.SelectedIndex = 0;
            cmbLocation.Items.AddRange(new object[] { "All", "Server", "Local", "Cloud" });
            cmbLocation.SelectedIndex = 0;
            cmbBackupSet.Items.Add("All");
            cmbBackupSet.SelectedIndex = 0;
            // as high as its controls need where the window is too narrow for one row (Mono's larger font)
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { cmbBackupSet, txtSearch, cmbDate, dtpFrom, dtpTo, cmbLocation, chkLatest, btnSearch });
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            bottom.Controls.AddRange(new Control[] { btnDelete, btnCancel, lblStatus });
            Controls.Add(tvFiles);
            Controls.Add(top);
            Controls.Add(bottom);
            btnSearch.Click += (s, e) => Start_Search();
            btnDelete.Click += (s, e) => DeleteStarted?.Invoke(this, EventArgs.Empty);
            btnCancel.Click += (s, e) => Cancelled?.Invoke(this, EventArgs.Empty);
            tvFiles.AfterCheck += (s, e) =>
            {
                if (bChecking) return;
                bChecking = true;
                try { Mark(e.Node, e.Node.Checked); }
                finally { bChecking = false; }
            };
        }

        private bool bChecking;

        /// <summary>A file node marks that file; a drive, plug-in or folder node marks every file under it.</summary>
        private void Mark(TreeNode node, bool bMark)
        {
            node.Checked = bMark;
            if (node.Tag is cRestore item) Checked?.Invoke(this, new R.FileIDEventArgs(item.RcdID, bMark));
            foreach (TreeNode n in node.Nodes) Mark(n, bMark);
        }

        public void SetBackupSets(IEnumerable<string> names)
        {
            cmbBackupSet.Items.Clear();
            cmbBackupSet.Items.Add("All");
            foreach (string n in names) cmbBackupSet.Items.Add(n);
            cmbBackupSet.SelectedIndex = 0;
        }

        public new void AddStatus(string s)
        {
            base.AddStatus(s);
            lblStatus.Text = s ?? "";
        }

        /// <summary>Asks the host for the files of the chosen set, mask, dates and backup location (SearchStarted).</summary>
        public new void Start_Search()
        {
            string set = Convert.ToString(cmbBackupSet.SelectedItem ?? "All");
            string date = Convert.ToString(cmbDate.SelectedItem);
            string loc = Convert.ToString(cmbLocation.SelectedItem);
            cRestoreList.Clear();
            tvFiles.Nodes.Clear();
            SearchStarted?.Invoke(this, new SelectInfoEventArgs(set == "All" ? "" : set)
            {
                SearchString = txtSearch.Text.Trim(), Latest = chkLatest.Checked, AllDate = date == "All Dates", SearchDate = date,
                DateFrom = dtpFrom.Value.Date, DateTo = dtpTo.Value.Date, BackupLocation = loc == "All" ? null : loc
            });
        }

        /// <summary>Lists one found file under its category node (drive, plug-in or virtual machine), in a node for each
        /// folder of its path below the category. sShortName is the path, with " - " and the backup date for a file.</summary>
        public void DelegateAddItem(string sCategory, string sShortName, cRestore item)
        {
            if (item == null) return;
            cRestoreList.Add(item);
            TreeNode node = tvFiles.Nodes[sCategory] ?? tvFiles.Nodes.Add(sCategory, sCategory);
            string path = sShortName.StartsWith(item.FileName) ? item.FileName : sShortName;
            string[] parts = path.Substring(path.StartsWith(sCategory) ? sCategory.Length : 0).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++)
                node = node.Nodes[parts[i]] ?? node.Nodes.Add(parts[i], parts[i]);
            node.Nodes.Add(item.RcdID.ToString(), parts.Length == 0 ? sShortName : parts[parts.Length - 1] + sShortName.Substring(path.Length)).Tag = item;
        }

        public new void SearchFinishedDelegate()
        {
            tvFiles.ExpandAll();
        }

        /// <summary>Logs in to the backup server with the product's login: "user$V.version" and the password encrypted
        /// with a one-time key that is appended to USER, then ACCT.</summary>
        public void FTPLogin(string sServer, int iPort, string sUser, string sPassword, string sAccount, string sVersion)
        {
            FTPLogout();
            ftp = new Ftp { Passive = true };
            ftp.RawConnect(sServer, iPort);
            string key = new Random().Next(10000, 99999).ToString();
            cCryptoSys crypto = new cCryptoSys();
            ftp.SendCommand("USER " + crypto.stringEncrypt(sUser + "$V." + sVersion, key) + "x$$@$$" + key);
            if (ftp.SendCommand("PASS " + crypto.stringEncrypt(sPassword, key)).StartsWith("332")) ftp.SendCommand("ACCT " + sAccount);
        }

        /// <summary>Deletes the item's store file (/SubFolder/StoreName) from the server; one already gone counts as deleted.</summary>
        public bool DeleteFromServer(cRestore item)
        {
            try
            {
                ftp.Delete(R.Manager.AppendFS("/", item.SubFolder) + item.StoreName);
                return true;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("550 File does not exist")) return true;
                Manager.WriteLog("FAILED(DELETE) : (Server) : " + item.FileName + " - " + ex.Message, 0);
                return false;
            }
        }

        public void FTPLogout()
        {
            if (ftp == null) return;
            try { ftp.Close(); } catch (Exception) { }
            ftp = null;
        }
    }
}
