/*
 * Dialog for two advanced connection options, a passive-mode flag and a timeout, both held in the
 * shared Global settings. The constructor builds the controls, then relabels them from a culture
 * INI file. Load applies the colour scheme and copies the current Global values into the controls.
 * OK and Apply write the controls back to Global, and OK, Cancel and the close link hide the form.
 * The form has no border, so pressing and dragging on the header panel or its label moves it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rbRegWizard
{
	#region frmAdvSettings
	public class frmAdvSettings
		: Form
	{
		/// <summary>
		/// Difference between the form's location and the cursor's screen point at the moment the
		/// left button went down, added to later cursor positions while dragging.
		/// </summary>
		private Point offset;
		public ToolTip ToolTip1;
		/// <summary>
		/// Lives in frFirewall, which has the same location and size as frAdv; pnlMain adds frAdv
		/// first, so frAdv sits in front of it in z-order.
		/// </summary>
		public ComboBox cboFirewall;
		public Button cmdApply;
		public GroupBox frAdv;
		/// <summary>
		/// Its text is copied as-is into Global.AO_Timeout, with no parsing.
		/// </summary>
		public TextBox txtTimeout;
		public CheckBox _chkSetting_2;
		public Label lblTimeout;
		public Button cmdCancel;
		public Button cmdOK;
		public GroupBox frFirewall;
		private Panel pnlMain;
		private Panel pnltopPanel;
		private Label lblHeader;
		private LinkLabel lbtnClose;
        /// <summary>
        /// Set only by a left-button press on the header panel or label and cleared on release; the
        /// MouseMove handlers move the form only while it is true.
        /// </summary>
        private bool isTopPanelDragged = false;
        INIFile iniCulture = null;

		/// <summary>
		/// Declaration when Form is loaded
		/// </summary>
		public frmAdvSettings()
			: base()
		{
			// The controls must exist before CultureSettings writes their Text.
			InitializeComponent();
            // Path built from Global.ClientDB and "Culture", each passed through Common.AppendBS,
            // then Global.sCulture and ".ini".
            iniCulture = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.sCulture + ".ini");
            CultureSettings();
        }

        /// <summary>
        /// Common style for button in AdvSetting form.
        /// </summary>
        protected void ControlStyle()
        {
            // Any exception is logged and the remaining styles are skipped, leaving the controls
            // partly styled.
            try
            {
                //##color Panel not active
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                pnltopPanel.BorderStyle = BorderStyle.None;
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;
                //##Styles for close button
                lbtnClose.BackColor = colors.BACK_COLOR_RGB;
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;
                //##Styles for label
                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;
                // This overwrites the designer's header text and is not read from the culture INI
                // file.
                lblHeader.Text = "Advanced Options";
                //##Styles for form controls
                frAdv.ForeColor = colors.FORE_COLOR_BLACK;
                frAdv.Font = colors.FONT_INPUT_CONTROLS;
                frAdv.BackColor = colors.BACK_COLOR_WHITE;
                _chkSetting_2.ForeColor = colors.FORE_COLOR_BLACK;
                _chkSetting_2.Font = colors.FONT_LABEL_NORMAL;
                _chkSetting_2.BackColor = colors.BACK_COLOR_WHITE;
                lblTimeout.ForeColor = colors.FORE_COLOR_BLACK;
                lblTimeout.Font = colors.FONT_LABEL_NORMAL;
                lblTimeout.BackColor = colors.BACK_COLOR_WHITE;
                txtTimeout.ForeColor = colors.FORE_COLOR_BLACK;
                txtTimeout.Font = colors.FONT_LABEL_NORMAL;
                txtTimeout.BackColor = colors.BACK_COLOR_WHITE;
                //##Styles for OK button
                this.cmdOK.BackColor = colors.BACK_COLOR_WHITE;
                this.cmdOK.Font = colors.FONT_LABEL;
                this.cmdOK.ForeColor = colors.FORE_COLOR_RGB;
                this.cmdOK.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                this.cmdOK.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                this.cmdOK.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                //##Styles for cancel button
                this.cmdCancel.BackColor = colors.BACK_COLOR_WHITE;
                this.cmdCancel.Font = colors.FONT_LABEL;
                this.cmdCancel.ForeColor = colors.FORE_COLOR_RGB;
                this.cmdCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                this.cmdCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                this.cmdCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                //##Styles for apply button
                this.cmdApply.BackColor = colors.BACK_COLOR_WHITE;
                this.cmdApply.Font = colors.FONT_LABEL;
                this.cmdApply.ForeColor = colors.FORE_COLOR_RGB;
                this.cmdApply.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                this.cmdApply.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                this.cmdApply.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                // pnlMain sits at (2,27) with size 333x228 inside a 337x257 client area, which
                // leaves a 2-pixel margin at the left, right and bottom (337-2-333 = 2, 257-27-228
                // = 2), so this colour shows as a thin frame.
                this.BackColor = colors.FORE_COLOR_RGB;
            }
            catch (Exception excep)
            {
                Logs.WriteLog("Excp(ControlStyle()) - Ex : " + excep.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Load runs only the first time the form is shown; since the buttons hide the form rather
        /// than close it, showing it again does not re-read Global.
        /// </summary>
        private void frmAdvSettings_Load(object sender, EventArgs e)
        {
            ControlStyle();
            if (Global.AO_UsePassive)
                _chkSetting_2.Checked = true;
            else
                _chkSetting_2.Checked = false;

            txtTimeout.Text = Global.AO_Timeout;
        }


        /// <summary>
        /// Every text comes from section "frmRegwiz", and the third argument holds the same English
        /// text the designer sets.
        /// </summary>
        private void CultureSettings()
        {
            try
            {
                frAdv.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz99", "Advanced Connection Settings");
                lblTimeout.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz103", "Timeout (Seconds)");
                _chkSetting_2.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz102", "Use Passive Mode");
                cmdOK.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz100", "OK");
                cmdApply.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz101", "Apply");
                cmdCancel.Text = iniCulture.IniReadValue("frmRegwiz", "regwiz35", "Cancel");
            }
            catch (Exception excep)
            {
                Logs.WriteLog("Excp(CultureSettings()) - Ex : " + excep.Message, 0, 0);
            }
        }
		#region Event handlers

		/// <summary>
		/// Saves exactly as Apply does, then hides the form.
		/// </summary>
		private void cmdOK_Click(object sender, EventArgs e)
        {
            if (_chkSetting_2.Checked)
                Global.AO_UsePassive = true;
            else
                Global.AO_UsePassive = false;

            Global.AO_Timeout = txtTimeout.Text.ToString();

            //Reset self as not having parent first.
            this.Hide();
            // The form is hidden first and then detached from any container it was placed in.
            this.Parent = null;

		}

		/// <summary>
		/// Leaves Global untouched, although the edited values stay in the controls. Because
		/// cmdCancel has DialogResult.Cancel, a modal showing also ends with that result.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
            //Reset self as not having parent first.
            this.Hide();
            this.Parent = null;
		}

		/// <summary>
		/// Writes the settings to Global and keeps the dialog open.
		/// </summary>
		private void cmdApply_Click(object sender, EventArgs e)
		{
            if (_chkSetting_2.Checked)
                Global.AO_UsePassive = true;
            else
                Global.AO_UsePassive = false;

            Global.AO_Timeout = txtTimeout.Text.ToString();

		}

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //Reset self as not having parent first.
            this.Hide();
            this.Parent = null;
        }

        /// <summary>
        /// Example: with the form at (100,200) and a press at screen (150,210), offset becomes
        /// (-50,-10). The panel sits at (0,0) in the borderless form, so converting its coordinates
        /// with this.PointToScreen gives the true screen point.
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }
        /// <summary>
        /// Screen cursor plus offset: with offset (-50,-10), moving the cursor to (170,230) puts
        /// the form at (120,220).
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                base.Location = newPoint;
            }
        }
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// Label coordinates are converted with this.PointToScreen here and with
        /// pnltopPanel.PointToScreen in lblHeader_MouseMove; both resolve to the same origin, so
        /// the label's (10,4) position cancels out between press and move.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }
        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                base.Location = newPoint;
            }
        }

        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }


        /// <summary>
        /// The hover colours reverse the resting colours that ControlStyle sets, and MouseLeave
        /// restores them; the Cancel and Apply handlers below follow the same pattern.
        /// </summary>
        private void cmdOK_MouseEnter(object sender, EventArgs e)
        {
            cmdOK.BackColor = colors.BACK_COLOR_RGB;
            cmdOK.Font = colors.FONT_LABEL;
            cmdOK.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void cmdOK_MouseLeave(object sender, EventArgs e)
        {
            cmdOK.BackColor = colors.BACK_COLOR_WHITE;
            cmdOK.ForeColor = colors.FORE_COLOR_RGB;
            cmdOK.Font = colors.FONT_LABEL;
        }

        private void cmdCancel_MouseEnter(object sender, EventArgs e)
        {
            cmdCancel.BackColor = colors.BACK_COLOR_RGB;
            cmdCancel.Font = colors.FONT_LABEL;
            cmdCancel.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void cmdCancel_MouseLeave(object sender, EventArgs e)
        {
            cmdCancel.BackColor = colors.BACK_COLOR_WHITE;
            cmdCancel.ForeColor = colors.FORE_COLOR_RGB;
            cmdCancel.Font = colors.FONT_LABEL;
        }

        private void cmdApply_MouseEnter(object sender, EventArgs e)
        {
            cmdApply.BackColor = colors.BACK_COLOR_RGB;
            cmdApply.Font = colors.FONT_LABEL;
            cmdApply.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void cmdApply_MouseLeave(object sender, EventArgs e)
        {
            cmdApply.BackColor = colors.BACK_COLOR_WHITE;
            cmdApply.ForeColor = colors.FORE_COLOR_RGB;
            cmdApply.Font = colors.FONT_LABEL;
        }

        /// <summary>
        /// MouseHover fires only after the pointer rests on the link, so the highlight appears with
        /// a delay, while MouseLeave resets it at once.
        /// </summary>
        private void lbtnClose_MouseHover(object sender, EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnClose_MouseLeave(object sender, EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        #endregion

        #region Code was generated by form editor

        /// <summary>
        /// Owns ToolTip1, so the tooltip is disposed along with the form in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cboFirewall = new System.Windows.Forms.ComboBox();
            this.cmdApply = new System.Windows.Forms.Button();
            this.frAdv = new System.Windows.Forms.GroupBox();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this._chkSetting_2 = new System.Windows.Forms.CheckBox();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.frFirewall = new System.Windows.Forms.GroupBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.frAdv.SuspendLayout();
            this.frFirewall.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnltopPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboFirewall
            // 
            this.cboFirewall.BackColor = System.Drawing.SystemColors.Window;
            this.cboFirewall.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboFirewall.Font = new System.Drawing.Font("Arial", 8F);
            this.cboFirewall.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboFirewall.Items.AddRange(new object[] {
            "No Firewall",
            "Use Socks4 Firewall",
            "Use Socks5 Firewall",
            "Proxy USER",
            "Proxy SITE",
            "Proxy PROXY",
            "Proxy OPEN",
            "Simple Pipe"});
            this.cboFirewall.Location = new System.Drawing.Point(141, 15);
            this.cboFirewall.Name = "cboFirewall";
            this.cboFirewall.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboFirewall.Size = new System.Drawing.Size(113, 22);
            this.cboFirewall.TabIndex = 5;
            this.cboFirewall.Text = "No Firewall";
            // 
            // cmdApply
            // 
            this.cmdApply.BackColor = System.Drawing.SystemColors.Control;
            this.cmdApply.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdApply.Font = new System.Drawing.Font("Arial", 8F);
            this.cmdApply.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdApply.Location = new System.Drawing.Point(205, 179);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdApply.Size = new System.Drawing.Size(73, 25);
            this.cmdApply.TabIndex = 26;
            this.cmdApply.Text = "Apply";
            this.cmdApply.UseVisualStyleBackColor = false;
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            this.cmdApply.MouseEnter += new System.EventHandler(this.cmdApply_MouseEnter);
            this.cmdApply.MouseLeave += new System.EventHandler(this.cmdApply_MouseLeave);
            // 
            // frAdv
            // 
            this.frAdv.BackColor = System.Drawing.Color.White;
            this.frAdv.Controls.Add(this.txtTimeout);
            this.frAdv.Controls.Add(this._chkSetting_2);
            this.frAdv.Controls.Add(this.lblTimeout);
            this.frAdv.Font = new System.Drawing.Font("Arial", 8F);
            this.frAdv.ForeColor = System.Drawing.SystemColors.ControlText;
            this.frAdv.Location = new System.Drawing.Point(24, 23);
            this.frAdv.Name = "frAdv";
            this.frAdv.Padding = new System.Windows.Forms.Padding(0);
            this.frAdv.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.frAdv.Size = new System.Drawing.Size(285, 133);
            this.frAdv.TabIndex = 31;
            this.frAdv.TabStop = false;
            this.frAdv.Text = "Advanced Connection Settings";
            // 
            // txtTimeout
            // 
            this.txtTimeout.AcceptsReturn = true;
            this.txtTimeout.BackColor = System.Drawing.SystemColors.Window;
            this.txtTimeout.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtTimeout.Font = new System.Drawing.Font("Arial", 8F);
            this.txtTimeout.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtTimeout.Location = new System.Drawing.Point(102, 84);
            this.txtTimeout.MaxLength = 0;
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtTimeout.Size = new System.Drawing.Size(72, 20);
            this.txtTimeout.TabIndex = 1;
            this.txtTimeout.Text = "60000000";
            // 
            // _chkSetting_2
            // 
            this._chkSetting_2.BackColor = System.Drawing.Color.White;
            this._chkSetting_2.Checked = true;
            this._chkSetting_2.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkSetting_2.Cursor = System.Windows.Forms.Cursors.Default;
            this._chkSetting_2.Font = new System.Drawing.Font("Arial", 8F);
            this._chkSetting_2.ForeColor = System.Drawing.SystemColors.ControlText;
            this._chkSetting_2.Location = new System.Drawing.Point(27, 48);
            this._chkSetting_2.Name = "_chkSetting_2";
            this._chkSetting_2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this._chkSetting_2.Size = new System.Drawing.Size(119, 17);
            this._chkSetting_2.TabIndex = 0;
            this._chkSetting_2.Tag = "DisablePASV";
            this._chkSetting_2.Text = "Use Passive Mode";
            this._chkSetting_2.UseVisualStyleBackColor = false;
            // 
            // lblTimeout
            // 
            this.lblTimeout.BackColor = System.Drawing.Color.White;
            this.lblTimeout.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblTimeout.Font = new System.Drawing.Font("Arial", 8F);
            this.lblTimeout.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTimeout.Location = new System.Drawing.Point(24, 87);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblTimeout.Size = new System.Drawing.Size(89, 17);
            this.lblTimeout.TabIndex = 24;
            this.lblTimeout.Text = "Timeout (Seconds)";
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdCancel.Font = new System.Drawing.Font("Arial", 8F);
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(125, 179);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(73, 25);
            this.cmdCancel.TabIndex = 25;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = false;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            this.cmdCancel.MouseEnter += new System.EventHandler(this.cmdCancel_MouseEnter);
            this.cmdCancel.MouseLeave += new System.EventHandler(this.cmdCancel_MouseLeave);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdOK.Font = new System.Drawing.Font("Arial", 8F);
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(43, 179);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(73, 25);
            this.cmdOK.TabIndex = 24;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = false;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            this.cmdOK.MouseEnter += new System.EventHandler(this.cmdOK_MouseEnter);
            this.cmdOK.MouseLeave += new System.EventHandler(this.cmdOK_MouseLeave);
            // 
            // frFirewall
            // 
            this.frFirewall.BackColor = System.Drawing.SystemColors.Control;
            this.frFirewall.Controls.Add(this.cboFirewall);
            this.frFirewall.Font = new System.Drawing.Font("Arial", 8F);
            this.frFirewall.ForeColor = System.Drawing.SystemColors.ControlText;
            this.frFirewall.Location = new System.Drawing.Point(24, 23);
            this.frFirewall.Name = "frFirewall";
            this.frFirewall.Padding = new System.Windows.Forms.Padding(0);
            this.frFirewall.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.frFirewall.Size = new System.Drawing.Size(285, 133);
            this.frFirewall.TabIndex = 30;
            this.frFirewall.TabStop = false;
            this.frFirewall.Text = "Proxy / Firewall Configuration";
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Controls.Add(this.frAdv);
            this.pnlMain.Controls.Add(this.cmdApply);
            this.pnlMain.Controls.Add(this.frFirewall);
            this.pnlMain.Controls.Add(this.cmdOK);
            this.pnlMain.Controls.Add(this.cmdCancel);
            this.pnlMain.Location = new System.Drawing.Point(2, 27);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(333, 228);
            this.pnlMain.TabIndex = 32;
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(335, 27);
            this.pnltopPanel.TabIndex = 95;
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold);
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(148)))), ((int)(((byte)(255)))));
            this.lblHeader.Location = new System.Drawing.Point(10, 4);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(168, 19);
            this.lblHeader.TabIndex = 88;
            this.lblHeader.Text = "Remote Backup -DEMO";
            this.lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseDown);
            this.lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseMove);
            this.lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseUp);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(313, 5);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 86;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked);
            this.lbtnClose.MouseLeave += new System.EventHandler(this.lbtnClose_MouseLeave);
            this.lbtnClose.MouseHover += new System.EventHandler(this.lbtnClose_MouseHover);
            // 
            // frmAdvSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 257);
            this.Controls.Add(this.pnltopPanel);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmAdvSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmAdvSettings";
            this.Load += new System.EventHandler(this.frmAdvSettings_Load);
            this.frAdv.ResumeLayout(false);
            this.frAdv.PerformLayout();
            this.frFirewall.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
	#endregion
}
