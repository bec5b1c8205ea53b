// Preferences moves a work folder (DrateRel under the patch or image temp path) when its path changes: this form
// shows the move and does it when shown, Global.FileMoveSourceLocation to Global.FileMoveDestinationLocation; files
// that can not be moved are counted in Global.FileMoveExceptionCount. It closes itself.
using System;
using System.IO;
using System.Windows.Forms;

namespace rClient
{
    public class frmCopyFolders : rbDialog
    {
        private Label lblFile;

        public frmCopyFolders() : base("CopyFolders", "lblHeader", "Moving Files", 450, 80)
        {
            AddLabel(T("CopyFolders", "lblMessage", "Moving files, please wait..."), 20, 10);
            lblFile = AddLabel("", 20, 35, 410);
            lbtnClose.Visible = false;
            Shown += (s, e) => { Application.DoEvents(); MoveFolder(); Close(); };
        }

        public void MoveFolder()
        {
            string sSource = Global.FileMoveSourceLocation, sDest = Global.FileMoveDestinationLocation;
            if (!Directory.Exists(sSource)) return;
            foreach (string sFile in Directory.GetFiles(sSource, "*", SearchOption.AllDirectories))
            {
                try
                {
                    string sTarget = Path.Combine(sDest, sFile.Substring(sSource.Length).TrimStart('\\', '/'));
                    lblFile.Text = sFile;
                    Application.DoEvents();
                    Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                    if (File.Exists(sTarget)) File.Delete(sTarget);
                    File.Move(sFile, sTarget);
                }
                catch (Exception ex)
                {
                    Global.FileMoveExceptionCount++;
                    Logs.WriteLog("frmCopyFolders: " + sFile + " : " + ex.Message, 0, 0);
                }
            }
            if (Global.FileMoveExceptionCount == 0)
                try { Directory.Delete(sSource, true); } catch (Exception) { }
        }
    }
}
