// Logs - View/Edit Log Folder: the folder the client's logs go to (Settings value LogFolder, Global.LOGFolder);
// Open shows it, Browse picks another, OK stores it.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace rClient
{
    public class frmViewLogFolder : rbDialog
    {
        public TextBox txtLogFolder;
        private Button btnOK;
        private Button btnCancel;

        public frmViewLogFolder() : base("ViewLogFolder", "lblHeader", "Log Folder", 500, 150)
        {
            AddLabel(T("ViewLogFolder", "lblLogFolder", "Log Folder"), 20, 15);
            txtLogFolder = AddText(23, 40, 320);
            // Starts with the folder currently in use.
            txtLogFolder.Text = Global.LOGFolder;
            AddButton(T("ViewLogFolder", "btnBrowse", "Browse"), 350, 34, (s, e) => { string f = Common.BrowseFolderDialog(Text); if (f != "") txtLogFolder.Text = f; }, 60);
            AddButton(T("ViewLogFolder", "btnOpen", "Open"), 415, 34, btnOpen_Click, 60);
            AddOKCancel("ViewLogFolder", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start opens a folder path in the shell; an empty or missing path shows
                // the error instead.
                Process.Start(txtLogFolder.Text.Trim());
            }
            catch (Exception ex)
            {
                Message(ex.Message);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string sFolder = txtLogFolder.Text.Trim();
            try
            {
                // Creates the folder when it is missing. An empty or invalid path throws and is
                // refused with a message, and the dialog stays open.
                Directory.CreateDirectory(sFolder);
            }
            catch (Exception ex)
            {
                Message(T("ViewLogFolder", "strMSG1", "The folder can not be used") + ": " + ex.Message);
                return;
            }
            // The in-memory value always ends in one separator, so both C:\Logs and C:\Logs\
            // become C:\Logs\. The registry keeps the text as entered.
            Global.LOGFolder = sFolder.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;   // as ReadAllRegistry reads it
            rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "LogFolder", sFolder);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
