// The wizard's Advanced dialog, missing from the first commit: the encryption method to try (0 = every method in
// turn, item i = method i and item 1 = method 0), the temp folder and, for a server restore, the server and port (General).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace garleRix
{
    /// <summary>
    /// The OK and Cancel buttons carry DialogResult values, so either one closes the dialog when it
    /// is shown modally, and OK first runs btnOK_Click.
    /// </summary>
    public class ServerParam : Form
    {
        /// <summary>
        /// Public so callers can read and set SelectedIndex. The constructor selects nothing, so
        /// the index stays -1 until a caller sets it; the items run from 0 (Auto detect) to 7 (AES
        /// 256).
        /// </summary>
        public ComboBox cmbMethod = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 15), Size = new Size(220, 21) };
        public TextBox txtTempLocation = new TextBox { Location = new Point(130, 45), Size = new Size(220, 20) };
        private TextBox txtServer = new TextBox { Location = new Point(130, 75), Size = new Size(220, 20) };
        private TextBox txtPort = new TextBox { Location = new Point(130, 105), Size = new Size(80, 20) };
        private Label lblServer = new Label { Text = "Server:", Location = new Point(12, 78), AutoSize = true };
        private Label lblPort = new Label { Text = "Port:", Location = new Point(12, 108), AutoSize = true };
        /// <summary>
        /// Set only by PopulateInfo. If PopulateInfo is never called, this stays false and OK
        /// writes the server boxes into General, empty or not.
        /// </summary>
        private bool bLocal;

        public ServerParam()
        {
            cmbMethod.Items.AddRange(new object[] { "Auto detect", "DES", "DES (2)", "Triple DES", "Blowfish", "AES 128", "AES 192", "AES 256" });
            Button btnOK = new Button { Text = "OK", Location = new Point(194, 140), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(275, 140), DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] { new Label { Text = "Encryption method:", Location = new Point(12, 18), AutoSize = true }, cmbMethod,
                new Label { Text = "Temp location:", Location = new Point(12, 48), AutoSize = true }, txtTempLocation, lblServer, txtServer, lblPort, txtPort, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = "Advanced";
            ClientSize = new Size(365, 175);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Fills the dialog; a local restore (bLocalRestore) has no server to set.</summary>
        public void PopulateInfo(bool bLocalRestore)
        {
            bLocal = bLocalRestore;
            // One flag hides or shows all four server controls. The boxes are still filled from
            // General, so they hold the current values if shown later.
            lblServer.Visible = txtServer.Visible = lblPort.Visible = txtPort.Visible = !bLocal;
            txtServer.Text = General.FTPURL;
            txtPort.Text = General.FTPPort;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Cancel never reaches this handler, so General changes only on OK for a server
            // restore. Values are trimmed, an empty box stores an empty string, and the port is
            // not checked to be numeric.
            if (!bLocal)
            {
                General.FTPURL = txtServer.Text.Trim();
                General.FTPPort = txtPort.Text.Trim();
            }
        }
    }
}
