// Options - Cloud Backup Options (after the lock's logon): the current set's cloud target and its credentials, one
// CloudDrive row per set and cloud type, the keys encrypted (Crypto.StringEncrypt_DotNet) as the client stores them.
using System;
using System.Data;
using System.Windows.Forms;

namespace rClient
{
    public class frmBackupLocations : rbDialog
    {
        public ComboBox cmbCloud;
        public TextBox txtAccessKey;
        public TextBox txtSecretKey;
        public TextBox txtBucketName;
        public TextBox txtRegion;
        private Button btnOK;
        private Button btnCancel;
        protected static readonly CLOUD_TYPE[] Types = { CLOUD_TYPE.AWS_S3, CLOUD_TYPE.WASABI, CLOUD_TYPE.DROPBOX };

        public frmBackupLocations(string sOption) : base("BackupLocations", "lblHeader", "Cloud Backup Options", 500, 260)
        {
            AddLabel(T("BackupLocations", "lblCloud", "Cloud") + " (" + Global.StartupSetName + ")", 20, 12, 200);
            cmbCloud = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Font = colors.FONT_INPUT_CONTROLS };
            cmbCloud.Items.AddRange(new object[] { "Amazon S3", "Wasabi", "Dropbox" });
            cmbCloud.SetBounds(220, 10, 250, 22);
            pnlMain.Controls.Add(cmbCloud);
            TextBox[] boxes = new TextBox[4];
            string[][] names = { new[] { "lblAccessKey", "Access Key" }, new[] { "lblSecretKey", "Secret Key" }, new[] { "lblBucketName", "Bucket Name" }, new[] { "lblRegion", "Region" } };
            for (int i = 0; i < 4; i++)
            {
                AddLabel(T("BackupLocations", names[i][0], names[i][1]), 20, 50 + i * 36, 200);
                boxes[i] = AddText(220, 48 + i * 36, 250, i == 1);
            }
            txtAccessKey = boxes[0]; txtSecretKey = boxes[1]; txtBucketName = boxes[2]; txtRegion = boxes[3];
            cmbCloud.SelectedIndexChanged += (s, e) => LoadCloud();
            AddOKCancel("BackupLocations", btnOK_Click, out btnOK, out btnCancel);
            cmbCloud.SelectedIndex = 0;
        }

        private DataTable Row() => DBModule.Query("SELECT * FROM [CloudDrive] WHERE [SetID] = @p0 AND [CloudType] = @p1", Global.StartupSetID, (int)Types[cmbCloud.SelectedIndex]);

        private void LoadCloud()
        {
            DataTable dt = Row();
            Func<string, string> v = c => dt.Rows.Count > 0 && dt.Rows[0][c] != DBNull.Value ? Crypto.StringCheckAndDecrypt(Convert.ToString(dt.Rows[0][c])) : "";
            txtAccessKey.Text = v("AccessKey");
            txtSecretKey.Text = v("SecretKey");
            txtBucketName.Text = v("BucketName");
            txtRegion.Text = v("Region");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtAccessKey.Text.Trim() == "" || txtSecretKey.Text.Trim() == "")
            {
                Message(T("BackupLocations", "strMSG1", "Please enter the access key and the secret key."));
                return;
            }
            object[] values = { Crypto.StringEncrypt_DotNet(txtAccessKey.Text.Trim()), Crypto.StringEncrypt_DotNet(txtSecretKey.Text.Trim()), Crypto.StringEncrypt_DotNet(txtBucketName.Text.Trim()),
                Crypto.StringEncrypt_DotNet(txtRegion.Text.Trim()), DateTime.Now, Global.StartupSetID, (int)Types[cmbCloud.SelectedIndex] };
            if (Row().Rows.Count > 0)
                DBModule.Execute("UPDATE [CloudDrive] SET [AccessKey] = @p0, [SecretKey] = @p1, [BucketName] = @p2, [Region] = @p3, [UpdatedDate] = @p4, [Status] = 1 WHERE [SetID] = @p5 AND [CloudType] = @p6", values);
            else
                DBModule.Execute("INSERT INTO [CloudDrive]([AccessKey], [SecretKey], [BucketName], [Region], [CreatedDate], [SetID], [CloudType], [Status]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 1)", values);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
