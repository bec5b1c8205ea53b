// Options - Cloud Backup Options (after the lock's logon): the current set's cloud target and its credentials, one
// CloudDrive row per set and cloud, CloudType as the engine reads it (014 RBSysConstants.CloudType), the keys and
// tokens encrypted (Crypto.StringEncrypt_DotNet) as the client stores them, the root folder as it is. Google Drive's
// signed-in token is kept where the engine looks for it, Google's FileDataStore <program>\Json\<CloudID>_token.json\,
// and in the row (SaveGdriveInfo).
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;

namespace rClient
{
    /// <summary>
    /// Edits the current set's cloud backup target. Picking a cloud in the combo reloads four label
    /// and box pairs from that set's CloudDrive row, and OK writes them back. Types, Codes, Columns
    /// and Labels are parallel arrays indexed by the combo's position, so their order must match
    /// the item list. Map Drive is the exception on both paths: it reads and writes only the CSPath
    /// setting and never touches the table. On save, Google Drive also has its token file written
    /// and passed to the main form.
    /// </summary>
    public class frmBackupLocations : rbDialog
    {
        public ComboBox cmbCloud;
        public TextBox txtAccessKey;
        public TextBox txtSecretKey;
        public TextBox txtBucketName;
        public TextBox txtRegion;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Holds one label per box. LoadCloud swaps the label texts for each cloud, and an empty
        /// label hides its box.
        /// </summary>
        private Label[] lblBoxes = new Label[4];
        protected static readonly CLOUD_TYPE[] Types = { CLOUD_TYPE.AWS_S3, CLOUD_TYPE.GOOGLE_DRIVE, CLOUD_TYPE.WASABI, CLOUD_TYPE.DROPBOX, CLOUD_TYPE.MAP_DRIVE };
        // the CloudType each is stored under: S3 1, Google Drive 2, S3-compatible (Wasabi) 5, Dropbox 3; the mapped drive
        // (the schedule's Map Drive, BackupLocation's cloud services place) is the folder of the Settings value CSPath
        private static readonly int[] Codes = { 1, 2, 5, 3, 0 };
        // the columns behind the four boxes (Google Drive's token goes to its FileDataStore), and their labels
        private static readonly string[][] Columns = {
            new[] { "AccessKey", "SecretKey", "BucketName", "Region" }, new[] { "AccessKey", "SecretKey", "RootFolder", "" },
            new[] { "AccessKey", "SecretKey", "BucketName", "Region" }, new[] { "AccessKey", "SecretKey", "Dropbox_AccessToken", "Dropbox_RefreshToken" }, new[] { "CSPath", "", "", "" } };
        private static readonly string[][] Labels = {
            new[] { "Access Key", "Secret Key", "Bucket Name", "Region" }, new[] { "Client ID", "Client Secret", "Root Folder ID", "Access Token" },
            new[] { "Access Key", "Secret Key", "Bucket Name", "Endpoint" }, new[] { "App Key", "App Secret", "Access Token", "Refresh Token" }, new[] { "Folder", "", "", "" } };

        public frmBackupLocations(string sOption) : base("BackupLocations", "lblHeader", "Cloud Backup Options", 500, 260)
        {
            AddLabel(T("BackupLocations", "lblCloud", "Cloud") + " (" + Global.StartupSetName + ")", 20, 12, 200);
            cmbCloud = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Font = colors.FONT_INPUT_CONTROLS };
            cmbCloud.Items.AddRange(new object[] { "Amazon S3", "Google Drive", "Wasabi", "Dropbox", "Map Drive" });
            cmbCloud.SetBounds(220, 10, 250, 22);
            pnlMain.Controls.Add(cmbCloud);
            TextBox[] boxes = new TextBox[4];
            for (int i = 0; i < 4; i++)
            {
                lblBoxes[i] = AddLabel("", 20, 50 + i * 36, 200);
                boxes[i] = AddText(220, 48 + i * 36, 250, i == 1);
            }
            txtAccessKey = boxes[0]; txtSecretKey = boxes[1]; txtBucketName = boxes[2]; txtRegion = boxes[3];
            cmbCloud.SelectedIndexChanged += (s, e) => LoadCloud();
            AddOKCancel("BackupLocations", btnOK_Click, out btnOK, out btnCancel);
            // This is set after the handler is attached, so this first selection runs LoadCloud
            // and fills the boxes for Amazon S3.
            cmbCloud.SelectedIndex = 0;
        }

        /// <summary>
        /// The array is rebuilt on each access. Position i matches entry i of Columns and Labels
        /// for the selected cloud.
        /// </summary>
        private TextBox[] Boxes => new[] { txtAccessKey, txtSecretKey, txtBucketName, txtRegion };

        /// <summary>
        /// Reads the selected cloud's row for the startup set. Callers use only Rows[0].
        /// </summary>
        private DataTable Row() => DBModule.Query("SELECT * FROM [CloudDrive] WHERE [SetID] = @p0 AND [CloudType] = @p1", Global.StartupSetID, Codes[cmbCloud.SelectedIndex]);

        /// <summary>Google's FileDataStore of the row's signed-in token.</summary>
        private static FileDataStore Token(object cloudID) => new FileDataStore(Path.Combine(Application.StartupPath, "Json", cloudID + "_token.json"), true);

        private void LoadCloud()
        {
            DataTable dt = Row();
            int t = cmbCloud.SelectedIndex;
            for (int i = 0; i < 4; i++)
            {
                lblBoxes[i].Text = T("BackupLocations", "lbl" + Labels[t][i].Replace(" ", ""), Labels[t][i]);
                string c = Columns[t][i], v = "";
                // The label text, whether translated or the table's default, decides whether the
                // box shows. Map Drive's three empty labels hide boxes 1 to 3, which leaves only
                // the folder box.
                Boxes[i].Visible = lblBoxes[i].Text != "";
                // Branch order matters. Map Drive reads the setting. Google Drive's empty fourth
                // column reads the token store, where a missing token gives an empty box. Any
                // other column comes from the row and stays empty when the row or value is
                // missing. RootFolder is kept in clear text, and every other column is decrypted.
                if (Types[t] == CLOUD_TYPE.MAP_DRIVE)
                    v = c == "" ? "" : rKey.GetRegKeyValue(RKey.QUADAVIO_SETTINGS, c, "");
                else if (dt.Rows.Count > 0 && c == "" && Types[t] == CLOUD_TYPE.GOOGLE_DRIVE)
                    v = Token(dt.Rows[0]["CloudID"]).GetAsync<TokenResponse>("user").Result?.AccessToken ?? "";
                else if (dt.Rows.Count > 0 && dt.Rows[0][c] != DBNull.Value)
                    v = c == "RootFolder" ? Convert.ToString(dt.Rows[0][c]) : Crypto.StringCheckAndDecrypt(Convert.ToString(dt.Rows[0][c]));
                Boxes[i].Text = v;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (Types[cmbCloud.SelectedIndex] == CLOUD_TYPE.MAP_DRIVE)
            {
                // Map Drive needs only a folder that exists. The folder goes to the setting and to
                // the global path, and no CloudDrive row is written.
                if (!Directory.Exists(txtAccessKey.Text.Trim()))
                {
                    Message(T("BackupLocations", "strMSG2", "Please enter a folder of the mapped drive."));
                    return;
                }
                rKey.SetRegKeyValue(RKey.QUADAVIO_SETTINGS, "CSPath", Global.CloudServicesPath = txtAccessKey.Text.Trim());
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // Every cloud stored in the table requires its first two boxes. The other boxes may be
            // empty and are still saved.
            if (txtAccessKey.Text.Trim() == "" || txtSecretKey.Text.Trim() == "")
            {
                Message(T("BackupLocations", "strMSG1", "Please enter the access key and the secret key."));
                return;
            }
            int t = cmbCloud.SelectedIndex;
            // Drops the empty column name, so Google Drive saves three columns and its fourth box
            // goes to the token file instead.
            string[] cols = Columns[t].Where(c => c != "").ToArray();
            // values holds the column values in order, then the date, the set and the type, so the
            // @pN numbering lines up. For Google Drive, n = 3 gives [AccessKey] = @p0 through
            // [RootFolder] = @p2, the date @p3, SetID @p4 and CloudType @p5. The insert lists @p0
            // to @p5 plus a literal Status 1.
            object[] values = cols.Select((c, i) => (object)(c == "RootFolder" ? Boxes[i].Text.Trim() : Crypto.StringEncrypt_DotNet(Boxes[i].Text.Trim())))
                .Concat(new object[] { DateTime.Now, Global.StartupSetID, Codes[t] }).ToArray();
            int n = cols.Length;
            // the engine takes one S3-style account a set (the last active S3 or S3-compatible row): the one saved
            if (Codes[t] == 1 || Codes[t] == 5)
                DBModule.Execute("UPDATE [CloudDrive] SET [Status] = 0 WHERE [SetID] = @p0 AND [CloudType] IN (1, 5)", Global.StartupSetID);
            // This query runs after the deactivation above, so the row saved here is the one set
            // back to Status 1.
            if (Row().Rows.Count > 0)
                DBModule.Execute("UPDATE [CloudDrive] SET " + string.Join(", ", cols.Select((c, i) => "[" + c + "] = @p" + i)) + ", [UpdatedDate] = @p" + n + ", [Status] = 1 WHERE [SetID] = @p" + (n + 1) + " AND [CloudType] = @p" + (n + 2), values);
            else
                DBModule.Execute("INSERT INTO [CloudDrive](" + string.Join(", ", cols.Select(c => "[" + c + "]")) + ", [CreatedDate], [SetID], [CloudType], [Status]) VALUES (" +
                    string.Join(", ", Enumerable.Range(0, n + 3).Select(i => "@p" + i)) + ", 1)", values);
            if (Types[t] == CLOUD_TYPE.GOOGLE_DRIVE)
            {
                // Read again after the write, so a newly inserted row's CloudID is available for
                // the token file name.
                object id = Row().Rows[0]["CloudID"];
                // Stores only the access token from the fourth box, under the "user" key that
                // LoadCloud reads.
                Token(id).StoreAsync("user", new TokenResponse { AccessToken = txtRegion.Text.Trim() }).Wait();
                // Skipped without notice when no main form is open.
                Application.OpenForms.OfType<frmRbclient>().FirstOrDefault()?.SaveGdriveInfo(Path.Combine(Application.StartupPath, "Json", id + "_token.json"), Convert.ToInt32(id));
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
