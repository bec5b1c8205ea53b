// Set Modified Date/Time (file and folder menus, Fast Pick mode): the date and time given to sPath, to the file when
// bFile, else to the folder and every file below it.
using System;
using System.IO;
using System.Windows.Forms;

namespace rClient
{
    public class frmModDate : rbDialog
    {
        /// <summary>
        /// Set by the caller before the dialog is shown, together with bFile.
        /// </summary>
        public string sPath = "";
        public bool bFile;
        public DateTimePicker dtpDate;
        private Button btnOK;
        private Button btnCancel;

        public frmModDate() : base("SetModifiedDateandtime", "lblHeader", "Set Modified Date/Time", 450, 140)
        {
            AddLabel(T("SetModifiedDateandtime", "lblDate", "Modified Date/Time"), 20, 15);
            // Twelve-hour format with AM/PM and seconds, starting at the current time.
            dtpDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "MM/dd/yyyy hh:mm:ss tt", Value = DateTime.Now, Font = colors.FONT_INPUT_CONTROLS };
            dtpDate.SetBounds(23, 40, 250, 22);
            pnlMain.Controls.Add(dtpDate);
            AddOKCancel("SetModifiedDateandtime", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int iFailed = 0;
            DateTime d = dtpDate.Value;
            // A folder yields every file in it and in all of its subfolders. A single file becomes
            // a one-element list, so both cases share the loop.
            string[] files = bFile ? new[] { sPath } : Directory.GetFiles(sPath, "*", SearchOption.AllDirectories);
            foreach (string f in files)
            {
                // A file that can not be changed is counted and logged, and the loop carries on
                // with the rest.
                try { File.SetLastWriteTime(f, d); }
                catch (Exception ex) { iFailed++; Logs.WriteLog("frmModDate: " + f + " : " + ex.Message, 0, 0); }
            }
            if (!bFile)
                try { Directory.SetLastWriteTime(sPath, d); } catch (Exception) { iFailed++; }
            // Clears bFile, so a later OK on this instance treats sPath as a folder unless the
            // caller sets bFile again.
            bFile = false;
            // With failures the message adds their count; for example, three files that could not
            // be set give the first text followed by " (3)".
            Message(iFailed > 0 ? T("SetModifiedDateandtime", "strMSG6", "Change completed, but some files could not be set.") + " (" + iFailed + ")"
                                : T("SetModifiedDateandtime", "strMSG7", "Change completed successfully."), MessageBoxIcon.Asterisk);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
