/*
 * Shows a borderless confirmation dialog whose texts come from the culture INI file under
 * ClientDB, with English defaults for any missing key. OK starts SendDiagnostics.exe from ClientDB
 * when the file exists and then always closes the form; a missing file or a launch error only goes
 * to the log. The top panel moves the window: MouseDown stores the offset between the form's
 * location and the cursor, MouseMove reapplies that offset while a left-button drag is active, and
 * MouseUp ends the drag.
 */
namespace rClient
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Send Diagnostics (Help menu): tells what is collected and, on OK, starts ClientDB\SendDiagnostics.exe, whose
    /// first frame asks the support password. Cancel and X close without starting it.
    /// </summary>
    public class frmSendDiagLogon : Form
    {
        private Panel pnltopPanel;
        private Label lblHeader;
        private LinkLabel lbtnClose;
        private Label lblInfo;
        private Button btnOK;
        private Button btnCancel;
        private INIFile iniFile;
        private Point offset;
        private bool isTopPanelDragged = false;

        public frmSendDiagLogon()
        {
            iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            pnltopPanel = new Panel { Dock = DockStyle.Top, Height = 39, BackColor = colors.PANEL_BACK_COLOR_RGB };
            lblHeader = new Label { AutoSize = true, Location = new Point(11, 9), ForeColor = colors.FORE_COLOR_WHITE, Font = colors.FONT_TOPBAR,
                Text = iniFile.IniReadValue("SendDiagLogon", "lblHeader", "Send Diagnostics") };
            lbtnClose = new LinkLabel { AutoSize = true, Location = new Point(320, 9), Text = "X", Font = colors.FONT_CLOSE_BTN, LinkColor = colors.FORE_COLOR_WHITE,
                ActiveLinkColor = colors.FORE_COLOR_WHITE, LinkBehavior = LinkBehavior.NeverUnderline };
            lblInfo = new Label { Location = new Point(20, 55), Size = new Size(306, 60), Font = colors.FONT_LABEL, ForeColor = colors.FORE_COLOR_BLACK,
                Text = iniFile.IniReadValue("SendDiagLogon", "lblInfo", "The logs, registry settings and catalog of this client will be collected and sent to technical support. Continue?") };
            btnCancel = new Button { Location = new Point(166, 125), Size = new Size(75, 27), FlatStyle = FlatStyle.Flat, Font = colors.FONT_LABEL, ForeColor = colors.FORE_COLOR_RGB,
                Text = iniFile.IniReadValue("SendDiagLogon", "btnCancel", "&Cancel") };
            btnOK = new Button { Location = new Point(251, 125), Size = new Size(75, 27), FlatStyle = FlatStyle.Flat, Font = colors.FONT_LABEL, ForeColor = colors.FORE_COLOR_RGB,
                Text = iniFile.IniReadValue("SendDiagLogon", "btnOK", "&OK") };
            lbtnClose.LinkClicked += (s, e) => Close();
            btnCancel.Click += (s, e) => Close();
            btnOK.Click += btnOK_Click;
            pnltopPanel.MouseDown += pnltopPanel_MouseDown;
            pnltopPanel.MouseMove += pnltopPanel_MouseMove;
            pnltopPanel.MouseUp += (s, e) => isTopPanelDragged = false;
            pnltopPanel.Controls.Add(lblHeader);
            pnltopPanel.Controls.Add(lbtnClose);
            Controls.Add(lblInfo);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(pnltopPanel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            BackColor = colors.BACK_COLOR_WHITE;
            ClientSize = new Size(346, 170);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmSendDiagLogon";
            Text = lblHeader.Text;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string sExe = Common.AppendBS(Global.ClientDB) + "SendDiagnostics.exe";
            try
            {
                if (File.Exists(sExe))
                    Process.Start(sExe.Replace('\\', Path.DirectorySeparatorChar)); // Mono finds the program's libraries from this path
                else
                    Logs.WriteLog("SendDiagnostics.exe is not exist in application path.", 0, 0);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(frmSendDiagLogon.btnOK_Click()) - Ex : " + ex.Message, 0, 0);
            }
            // Reached after a launch, a missing file or a caught error alike, so OK never leaves
            // the dialog open.
            Close();
        }

        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = e.Button == MouseButtons.Left;
            Point start = PointToScreen(new Point(e.X, e.Y));
            offset = new Point(Location.X - start.X, Location.Y - start.Y);
        }

        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isTopPanelDragged) return;
            Point p = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
            // Offset example: form at (100,100) and a press at screen (130,110) give an offset of
            // (-30,-10); dragging the cursor to (200,150) moves the form to (170,140).
            p.Offset(offset);
            Location = p;
        }
    }
}
