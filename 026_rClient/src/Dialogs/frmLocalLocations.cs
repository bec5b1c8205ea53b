// Options - Local Mirror: the folder backups are mirrored to on this computer (the Settings value LocalTransferPath,
// which the backup reads as its local mirror path; Global.LocalMirror/LocalMirrorPath).
using System;
using System.IO;
using System.Windows.Forms;

namespace rClient
{
    public class frmLocalLocations : rbDialog
    {
        public CheckBox chkLocalMirror;
        public TextBox txtLocalPath;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Used only as the first words of the log line written on OK.
        /// </summary>
        private string sOption;

        public frmLocalLocations(string sOption) : base("LocalLocations", "lblHeader", "Local Mirror", 500, 160)
        {
            this.sOption = sOption;
            // An empty stored path means mirroring is off, so the box starts checked only when a
            // folder is stored.
            string sPath = rKey.GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LocalTransferPath", "");
            chkLocalMirror = new CheckBox { Text = T("LocalLocations", "chkLocalMirror", "Mirror backups to a local folder"), Checked = sPath != "", Font = colors.FONT_LABEL };
            chkLocalMirror.SetBounds(20, 12, 400, 22);
            pnlMain.Controls.Add(chkLocalMirror);
            txtLocalPath = AddText(23, 45, 360);
            txtLocalPath.Text = sPath;
            AddButton(T("LocalLocations", "btnBrowse", "Browse"), 390, 39, (s, e) => { string f = Common.BrowseFolderDialog(Text); if (f != "") txtLocalPath.Text = f; }, 85);
            AddOKCancel("LocalLocations", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Unchecking the box stores an empty path, which is what turns mirroring off; the
            // typed folder is then ignored.
            string sPath = chkLocalMirror.Checked ? txtLocalPath.Text.Trim() : "";
            if (chkLocalMirror.Checked)
            {
                try
                {
                    // An empty path with the box checked is refused like a folder that can not be
                    // created: the message is shown, nothing is saved and the dialog stays open.
                    if (sPath == "") throw new ArgumentException(T("LocalLocations", "strMSG1", "Please select the local mirror folder."));
                    // Creates the folder and any missing parents; a folder that already exists is
                    // left as it is.
                    Directory.CreateDirectory(sPath);
                }
                catch (Exception ex)
                {
                    Message(ex.Message);
                    return;
                }
            }
            // Saves the setting and copies it into Global, so LocalMirror is true exactly when
            // LocalMirrorPath is not empty.
            rKey.SetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LocalTransferPath", sPath);
            Global.LocalMirrorPath = sPath;
            Global.LocalMirror = sPath != "";
            Logs.WriteLog(sOption + ": local mirror " + (sPath == "" ? "off" : sPath), 0, 0);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
