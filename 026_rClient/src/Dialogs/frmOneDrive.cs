// Options - OneDrive: the current set's OneDrive for Business app (client id and secret, tenant, user), stored
// encrypted in its SetNames row with the business account's flag and local folder, as Zalrovel reads them.
using System;
using System.Data;
using System.Windows.Forms;

namespace rClient
{
    public class frmOneDrive : rbDialog
    {
        public TextBox[] txtValues = new TextBox[4];
        private Button btnOK;
        private Button btnCancel;
        private static readonly string[] Columns = { "OneDriveClientID", "OneDriveClientSecret", "OneDriveTenantID", "OneDriveUserID" };

        public frmOneDrive(string sOption) : base("OneDrive", "lblHeader", "OneDrive", 500, 220)
        {
            string[] labels = { "Client ID", "Client Secret", "Tenant ID", "User" };
            DataTable dt = DBModule.Query("SELECT * FROM [SetNames] WHERE [ID] = @p0", Global.StartupSetID);
            for (int i = 0; i < 4; i++)
            {
                AddLabel(T("OneDrive", "lbl" + Columns[i], labels[i]), 20, 14 + i * 36, 180);
                txtValues[i] = AddText(200, 12 + i * 36, 270, i == 1);
                if (dt.Rows.Count > 0 && dt.Rows[0][Columns[i]] != DBNull.Value)
                    txtValues[i].Text = Crypto.StringCheckAndDecrypt(Convert.ToString(dt.Rows[0][Columns[i]]));
            }
            AddOKCancel("OneDrive", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            object[] v = new object[6];
            for (int i = 0; i < 4; i++) v[i] = Crypto.StringEncrypt_DotNet(txtValues[i].Text.Trim());
            v[4] = Global.StartupSetID;
            // a business account's app, and the folder of it that Windows names in OneDriveCommercial (the one that shows this menu)
            v[5] = System.IO.Path.GetFileName(Environment.GetEnvironmentVariable("OneDriveCommercial") ?? "");
            DBModule.Execute("UPDATE [SetNames] SET [OneDriveClientID] = @p0, [OneDriveClientSecret] = @p1, [OneDriveTenantID] = @p2, [OneDriveUserID] = @p3, " +
                "[IsOneDriveCorporateAccount] = 'True', [OneDriveUserRootFolder] = @p5 WHERE [ID] = @p4", v);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
