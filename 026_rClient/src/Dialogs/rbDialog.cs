// The look the client's dialogs share, as frmRegistration draws it: borderless, a top panel with the icon-less title
// and the X link (drag by the title), a white main panel, colours and fonts from `colors`, texts from the culture
// file <ClientDB>\Culture\<culture>.ini with English defaults.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public class rbDialog : Form
    {
        protected Panel pnltopPanel = new Panel();
        protected Label lblHeader = new Label();
        protected LinkLabel lbtnClose = new LinkLabel();
        protected Panel pnlMain = new Panel();
        protected INIFile iniFile;
        private Point offset;
        private bool isTopPanelDragged;

        protected rbDialog(string sSection, string sKey, string sHeader, int iWidth, int iHeight)
        {
            iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(iWidth, iHeight + 43);
            BackColor = colors.FORE_COLOR_RGB;
            Text = T(sSection, sKey, sHeader);

            pnltopPanel.SetBounds(0, 0, iWidth, 38);
            pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;
            lblHeader.AutoSize = true;
            lblHeader.Location = new Point(10, 9);
            lblHeader.Font = colors.FONT_TOPBAR;
            lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
            lblHeader.BackColor = colors.BACK_COLOR_RGB;
            lblHeader.Text = Global.ProductName + " - " + Text;
            lbtnClose.AutoSize = true;
            lbtnClose.Text = "X";
            lbtnClose.Location = new Point(iWidth - 25, 10);
            lbtnClose.Font = colors.FONT_CLOSE_BTN;
            lbtnClose.BackColor = colors.BACK_COLOR_RGB;
            lbtnClose.LinkColor = lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
            lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;
            lbtnClose.LinkClicked += (s, e) => lbtnClose_LinkClicked();
            lbtnClose.MouseHover += (s, e) => lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
            lbtnClose.MouseLeave += (s, e) => lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
            foreach (Control c in new Control[] { pnltopPanel, lblHeader })
            {
                c.MouseDown += (s, e) =>
                {
                    isTopPanelDragged = e.Button == MouseButtons.Left;
                    Point p = ((Control)s).PointToScreen(e.Location);
                    offset = new Point(Location.X - p.X, Location.Y - p.Y);
                };
                c.MouseMove += (s, e) =>
                {
                    if (!isTopPanelDragged) return;
                    Point p = ((Control)s).PointToScreen(e.Location);
                    p.Offset(offset);
                    Location = p;
                };
                c.MouseUp += (s, e) => isTopPanelDragged = false;
            }
            pnltopPanel.Controls.AddRange(new Control[] { lblHeader, lbtnClose });
            pnlMain.SetBounds(3, 40, iWidth - 6, iHeight);
            pnlMain.BackColor = colors.BACK_COLOR_WHITE;
            Controls.Add(pnlMain);
            Controls.Add(pnltopPanel);
        }

        /// <summary>
        /// ShowDialog, then the focus back on the control of the window below that had it, as Windows does when it
        /// activates that window again: Mono without a window manager activates none, and keys would reach no control.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            Control c = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != this && f.Visible);
            while (c is ContainerControl cc && cc.ActiveControl != null)
                c = cc.ActiveControl;
            DialogResult r = base.ShowDialog();
            c?.Focus();
            return r;
        }

        /// <summary>The X link: as Cancel.</summary>
        protected virtual void lbtnClose_LinkClicked()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>A culture text.</summary>
        protected string T(string sSection, string sKey, string sDefault) => iniFile.IniReadValue(sSection, sKey, sDefault);

        protected void Message(string sText, MessageBoxIcon icon = MessageBoxIcon.Exclamation) => MessageBox.Show(sText, Global.ProductName, MessageBoxButtons.OK, icon);

        protected Label AddLabel(string sText, int x, int y, int w = 400, int h = 19)
        {
            Label l = new Label { Text = sText, ForeColor = colors.FORE_COLOR_BLACK, Font = colors.FONT_LABEL, BackColor = colors.BACK_COLOR_WHITE };
            l.SetBounds(x, y, w, h);
            pnlMain.Controls.Add(l);
            return l;
        }

        protected TextBox AddText(int x, int y, int w, bool bPassword = false)
        {
            TextBox t = new TextBox { UseSystemPasswordChar = bPassword, ForeColor = colors.FORE_COLOR_BLACK, Font = colors.FONT_INPUT_CONTROLS, BackColor = colors.BACK_COLOR_WHITE };
            t.SetBounds(x, y, w, 20);
            pnlMain.Controls.Add(t);
            return t;
        }

        /// <summary>A flat button in the colours of frmRegistration's (inverted while the mouse is over it).</summary>
        protected Button AddButton(string sText, int x, int y, EventHandler click, int w = 120)
        {
            Button b = new Button { Text = sText, FlatStyle = FlatStyle.Flat, BackColor = colors.BACK_COLOR_WHITE, ForeColor = colors.FORE_COLOR_RGB, Font = colors.FONT_LABEL };
            b.FlatAppearance.BorderSize = 2;
            b.FlatAppearance.BorderColor = b.FlatAppearance.MouseOverBackColor = b.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            b.SetBounds(x, y, w, 32);
            b.Click += click;
            b.MouseEnter += (s, e) => { b.BackColor = colors.BACK_COLOR_RGB; b.ForeColor = colors.FORE_COLOR_WHITE; };
            b.MouseLeave += (s, e) => { b.BackColor = colors.BACK_COLOR_WHITE; b.ForeColor = colors.FORE_COLOR_RGB; };
            pnlMain.Controls.Add(b);
            return b;
        }

        /// <summary>
        /// The main window reloads the set after a dialog that set one of these flags, as its Activated handler
        /// does (frmRbclient.SetAndLogMenus.cs), unless that handler already did (Mono without a window manager activates no owner).
        /// </summary>
        internal static void ReloadMainWindow()
        {
            frmRbclient main = Application.OpenForms.OfType<frmRbclient>().FirstOrDefault();
            if (main == null || !main.IsHandleCreated) return;
            main.BeginInvoke((Action)(() =>
            {
                if (Global.bfrm_DeleteBackupSet) Global.StartupSetID = DBModule.StartupSet(Global.StartupSetID);
                else if (!Global.bfrm_NewBackupSet && !Global.bfrm_AutoSelectFilters) return;
                Global.bfrm_DeleteBackupSet = Global.bfrm_NewBackupSet = Global.bfrm_AutoSelectFilters = false;
                main.LoadBackupSet(Global.StartupSetID);
            }));
        }

        /// <summary>OK and Cancel at the bottom right of the main panel.</summary>
        protected void AddOKCancel(string sSection, EventHandler ok, out Button btnOK, out Button btnCancel)
        {
            btnOK = AddButton(T(sSection, "btnOK", "OK"), pnlMain.Width - 260, pnlMain.Height - 45, ok);
            btnCancel = AddButton(T(sSection, "btnCancel", "Cancel"), pnlMain.Width - 130, pnlMain.Height - 45, (s, e) => lbtnClose_LinkClicked());
            AcceptButton = btnOK;
        }
    }
}
