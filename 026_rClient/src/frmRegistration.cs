/*
 * Runs a borderless registration window for a backup client. Load styles the controls, reads
 * localized text from a culture INI file and pre-fills the server URL from stored preferences. The
 * Register button is enabled only while every input box holds text. Clicking it validates the
 * username and passwords, hides this form and opens frmEncryptionKey modally. Entered values are
 * kept in public static fields so they survive the form. Closing or cancelling with
 * WM_Registration set ends the whole process through Close_RClient.
 */
namespace rClient
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    using Microsoft.VisualBasic.PowerPacks;
    using Delimon.Win32.IO;

    /// <summary>
    /// FormBorderStyle is None, so the top panel, the header label and the X link act as the
    /// window's title bar and close box, and the drag handlers move the form by hand.
    /// </summary>
    public class frmRegistration : Form
    {
        /// <summary>
        /// Distance from the pointer's screen position to the form's top-left corner, captured on a
        /// left mouse-down; MouseMove adds it back so the form keeps the point where it was
        /// grabbed.
        /// </summary>
        private Point offset;
        /// <summary>
        /// File name under Global.ClientDB that getProductName reads for a product name to put in
        /// the header.
        /// </summary>
        private const string rcaption_file = "rcap.ini";        

        private Panel pnltopPanel;        
        private Label lblHeader;
        private LinkLabel lbtnClose;
        /// <summary>
        /// Set on a left mouse-down and cleared on mouse-up; the top panel and header label share
        /// it, so a drag started on either moves the form.
        /// </summary>
        private bool isTopPanelDragged = false;        
        private ShapeContainer shapeContainer1;
        /// <summary>
        /// Rebuilt from Global.ClientDB\Culture\&lt;Global.strCulture&gt;.ini in the constructor,
        /// Load, btnRegister_Click and ChangeCulture, so each use reads the culture file named by
        /// the current Global.strCulture.
        /// </summary>
        private INIFile iniFile = null;
        private Panel pnlRegistration;
        private TextBox txtConfirmPassword;
        private Label lblConfirmPassword;
        private TextBox txtAccountGroup;
        private Label lblAccountGroup;
        private TextBox txtPassword;
        private Label lblPassword;
        private TextBox txtUsername;
        private Label lblUsername;
        private TextBox txtBackupServerURL;
        private Label lblBackupServerURL;
        private Label lblRegistration;
        private DBModule db_MOD = null;
        private Button btnCancel;
        private Button btnRegister;
        private PictureBox pictureBoxIcon;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// VerifyEncrypted takes a ref parameter with this same name, so inside that method the
        /// name refers to the parameter and not to this static field.
        /// </summary>
        private static int nKeyChanges = 0;
        /// <summary>
        /// Static, so a name read from rcap.ini by getProductName keeps its value across instances
        /// of this form.
        /// </summary>
        private static string PRODUCT_NAME = "";
        /// <summary>
        /// Localized header text set by ChangeCulture; btnRegister_Click also uses it as the
        /// caption of its warning boxes.
        /// </summary>
        private static String sHeader = "";
        /// <summary>
        /// btnRegister_Click fills these from the text boxes as typed; SaveRegistration overwrites
        /// the URL, username and password with Common.EncryptAndCheck output. Being static, they
        /// remain readable after this form is hidden or closed.
        /// </summary>
        public static string BACKUP_SERVER_URL = "";
        public static string USERNAME = "";
        public static string PASSWORD = "";
        private static string sConfirmPassword = "";          
        public static string AUTHENTICATION = "";
        /// <summary>
        /// When true, confirming Close or Cancel also ends the process through Close_RClient; when
        /// false, only this form closes.
        /// </summary>
        public static bool WM_Registration = false; 
        /// <summary>
        /// iniFile is built before InitializeComponent; Load and ChangeCulture build it again from
        /// the same path.
        /// </summary>
        public frmRegistration()
        {
            iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            InitializeComponent();            
        }

        private void frmRegistration_Load(object sender, EventArgs e)
        {
            try
            {

                // Loads rbicon.ico at 32x32 to fill the PictureBox. If this throws, the catch
                // below skips ControlStyle, ChangeCulture and the preferences step, leaving
                // designer colors and English texts.
                pictureBoxIcon.Image = (Image)Bitmap.FromHicon(new Icon(Common.AppendBS(Global.ClientDB) + "rbicon.ico", new Size(32, 32)).Handle);
                
                iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");

                // Styling runs before localization; ChangeCulture sets the header text and
                // finishes by calling getProductName.
                ControlStyle();
                ChangeCulture();

                // LoadPreferences fills Preferences. Setting the URL box raises
                // txtBackupServerURL_TextChanged, which leaves Register off because the other
                // boxes are still empty.
                DBModule.LoadPreferences();
                if (!string.IsNullOrEmpty(Preferences.ServerURL))
                    txtBackupServerURL.Text = Preferences.ServerURL;
                               
                // Set after pre-filling so Register always starts disabled; the TextChanged
                // handlers turn it on once all boxes are filled.
                btnRegister.Enabled = false;
            }                     
            catch (Exception ex)
            {
                Logs.WriteLog("frmRegistration_Load()" + ex.Message, 0, (byte)0);
            }
        }
       
        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The prompt is fixed English text and is not read from the culture file.
                string newMessage = "Are you sure you want to close ?";

                DialogResult newResult = MessageBox.Show(newMessage, Global.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (newResult == DialogResult.Yes)
                {
                    // The form closes first; Close_RClient then ends the process only when
                    // WM_Registration is set. Any exception here is swallowed without logging.
                    Close();
                    if (WM_Registration)
                    {
                        Close_RClient();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Checks run in the order username, password, confirmation. The first failure shows a
        /// warning and returns, leaving the form open for correction. Empty fields are not rejected
        /// here, because the TextChanged handlers keep Register disabled until every box has
        /// non-blank text.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            try
            {   
                iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                // The raw, untrimmed box texts are stored in the static fields before validation,
                // so they hold the latest attempt even when a check below fails.
                BACKUP_SERVER_URL = txtBackupServerURL.Text;

                USERNAME = txtUsername.Text;
                PASSWORD = txtPassword.Text;
                sConfirmPassword = txtConfirmPassword.Text;
                AUTHENTICATION = txtAccountGroup.Text;

                string sCaption = sHeader;

                // Example: "john doe" fails the space test; "john/doe" passes it but fails
                // hasSpecialChar.
                if (!string.IsNullOrEmpty(USERNAME))
                {
                    if (USERNAME.Contains(" "))
                    {
                        // IniReadValue takes a section, a key and a fallback, so a missing culture
                        // file or key shows the English text given here.
                        MessageBox.Show(iniFile.IniReadValue("keyform", "UsernameSpace", "You can not have a space in the username. Please enter a valid username."), sCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    else if (hasSpecialChar(USERNAME.Trim()))
                    {
                        MessageBox.Show(iniFile.IniReadValue("keyform", "UsernameSpecial", "You can not have special characters in the username . Please enter a valid username."), sCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(PASSWORD))
                {
                    if (PASSWORD.Contains(" "))
                    {
                        MessageBox.Show(iniFile.IniReadValue("keyform", "PasswordSpace", "You can not have a space in the password. Please enter a valid password."), sCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(sConfirmPassword))
                {
                    // Both sides are trimmed, so "abc" and " abc " count as a match. A password
                    // containing a space was already rejected above, so only the confirmation can
                    // carry outer spaces here.
                    if (PASSWORD.Trim() != sConfirmPassword.Trim())
                    {
                        MessageBox.Show(iniFile.IniReadValue("keyform", "PasswordMatch", "The passwords entered do not match . Please confirm your password."), sCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                Logs.WriteLog("calling frmencryptionkey...", 0, (byte)0);

                frmEncryptionKey f = new frmEncryptionKey();                               
                f.ShowInTaskbar = false;
                f.StartPosition = FormStartPosition.CenterScreen;
                // The form is hidden, not closed, before the modal key dialog opens; nothing in
                // this method shows it again after ShowDialog returns.
                this.Hide();
                f.ShowDialog();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("btnRegister_Click() " + ex.Message, 0, (byte)0);
            }
            finally
            {

            }

        }

        /// <summary>
        /// Same confirm-then-close flow as the X link, except that an exception is written to the
        /// log.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                string newMessage = "Are you sure you want to cancel registration ?";

                DialogResult newResult = MessageBox.Show(newMessage, Global.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (newResult == DialogResult.Yes)
                {
                    Close();
                    if (WM_Registration)
                    {
                        Close_RClient();
                    }
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("btnCancel_Click() " + ex.Message, 0, (byte)0);
            }
            finally
            {

            }
        }

        private void txtBackupServerURL_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Register is enabled only when all five boxes hold non-whitespace text. The same
                // rule is repeated in the other three TextChanged handlers (the Account Group box
                // uses txtConfirmPassword's), so a change here must be made in all four.
                if (!string.IsNullOrEmpty(txtBackupServerURL.Text.Trim()) && !string.IsNullOrEmpty(txtUsername.Text.Trim()) && !string.IsNullOrEmpty(txtPassword.Text.Trim()) && !string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()) && !string.IsNullOrEmpty(txtAccountGroup.Text.Trim()))                
                {
                    btnRegister.Enabled = true;
                }
                else
                    btnRegister.Enabled = false;

            }
            catch (Exception ex)
            {
                Logs.WriteLog("txtBackupServerURL_TextChanged() " + ex.Message, 0, (byte)0);
            }
        }

        private void txtUsername_TextChanged(object sender, EventArgs e)
        {
            try
            {                
                if (!string.IsNullOrEmpty(txtBackupServerURL.Text.Trim()) && !string.IsNullOrEmpty(txtUsername.Text.Trim()) && !string.IsNullOrEmpty(txtPassword.Text.Trim()) && !string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()) && !string.IsNullOrEmpty(txtAccountGroup.Text.Trim()))
                {
                    btnRegister.Enabled = true;
                }
                else
                    btnRegister.Enabled = false;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("txtUsername_TextChanged() " + ex.Message, 0, (byte)0);
            }
        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                   
                if (!string.IsNullOrEmpty(txtBackupServerURL.Text.Trim()) && !string.IsNullOrEmpty(txtUsername.Text.Trim()) && !string.IsNullOrEmpty(txtPassword.Text.Trim()) && !string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()) && !string.IsNullOrEmpty(txtAccountGroup.Text.Trim()))
                {
                    btnRegister.Enabled = true;
                }
                else
                    btnRegister.Enabled = false;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("txtPassword_TextChanged() " + ex.Message, 0, (byte)0);
            }
        }

        private void txtConfirmPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtBackupServerURL.Text.Trim()) && !string.IsNullOrEmpty(txtUsername.Text.Trim()) && !string.IsNullOrEmpty(txtPassword.Text.Trim()) && !string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()) && !string.IsNullOrEmpty(txtAccountGroup.Text.Trim()))
                {
                    btnRegister.Enabled = true;
                }
                else
                    btnRegister.Enabled = false;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("txtConfirmPassword_TextChanged() " + ex.Message, 0, (byte)0);
            }
        }

        /// <summary>
        /// MouseHover fires only after the pointer rests on the link for a moment, so the highlight
        /// appears with a short delay, while MouseLeave restores the color at once.
        /// </summary>
        private void lbtnClose_MouseHover(object sender, EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;            
        }

        private void lbtnClose_MouseLeave(object sender, EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;            
        }

        #region Form drag events
        /// <summary>
        /// The panel sits at (0,0) of the form, so this.PointToScreen here and
        /// pnltopPanel.PointToScreen in MouseMove map points the same way. Example: form at
        /// (100,100), click at screen (150,110) gives an offset of (-50,-10); moving the pointer to
        /// (250,210) places the form at (200,200).
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {           
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
            Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));

                offset = new Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        /// <summary>
        /// Runs on every pointer move over the panel, but only repositions the form while a
        /// left-button drag is active.
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }
       
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// e.X and e.Y are relative to the label. Both this handler and lblHeader_MouseMove map
        /// that same label-relative point, so the shift cancels out and the form moves exactly as
        /// far as the pointer.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
            Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));

                offset = new Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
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
                Location = newPoint;
            }
        }

        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        #endregion

        /// <summary>
        /// Hover swaps the button's back and fore colors. MouseLeave restores the values
        /// ControlStyle set.
        /// </summary>
        private void btnRegister_MouseEnter(object sender, EventArgs e)
        {
            btnRegister.BackColor = colors.BACK_COLOR_RGB;
            btnRegister.Font = colors.FONT_LABEL;
            btnRegister.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnRegister_MouseLeave(object sender, EventArgs e)
        {            
            btnRegister.BackColor = colors.BACK_COLOR_WHITE;
            btnRegister.ForeColor = colors.FORE_COLOR_RGB;
            btnRegister.Font = colors.FONT_LABEL;
        }

        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL;
            btnCancel.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_WHITE;
            btnCancel.ForeColor = colors.FORE_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL;
        }

        #region Common Methods     
        /// <summary>
        /// Applies the shared colors palette over the designer defaults. Exceptions are swallowed,
        /// so a failure partway through leaves the remaining controls with their designer styling.
        /// </summary>
        private void ControlStyle()
        {
            try
            {
                //top Panel
                pnltopPanel.BorderStyle = BorderStyle.None;
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;

                //Close Button              
                lbtnClose.BackColor = colors.BACK_COLOR_RGB;                              
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;                
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;              
                                
                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;

                //Form
                BackColor = colors.FORE_COLOR_RGB;

                //Main Panel
                pnlRegistration.BackColor = colors.BACK_COLOR_WHITE;

                //Register Button
                btnRegister.BackColor = colors.BACK_COLOR_WHITE;
                btnRegister.Font = colors.FONT_LABEL;
                btnRegister.ForeColor = colors.FORE_COLOR_RGB;
                // FlatAppearance colors take effect while the pointer is over or pressing the flat
                // button, alongside the colors the MouseEnter and MouseLeave handlers set.
                btnRegister.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnRegister.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnRegister.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                //Cancel Button
                btnCancel.BackColor = colors.BACK_COLOR_WHITE;
                btnCancel.Font = colors.FONT_LABEL;
                btnCancel.ForeColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                txtBackupServerURL.ForeColor = colors.FORE_COLOR_BLACK;
                txtBackupServerURL.Font = colors.FONT_INPUT_CONTROLS;
                txtBackupServerURL.BackColor = colors.BACK_COLOR_WHITE;

                txtUsername.ForeColor = colors.FORE_COLOR_BLACK;
                txtUsername.Font = colors.FONT_INPUT_CONTROLS;
                txtUsername.BackColor = colors.BACK_COLOR_WHITE;

                txtPassword.ForeColor = colors.FORE_COLOR_BLACK;
                txtPassword.Font = colors.FONT_INPUT_CONTROLS;
                txtPassword.BackColor = colors.BACK_COLOR_WHITE;

                txtConfirmPassword.ForeColor = colors.FORE_COLOR_BLACK;
                txtConfirmPassword.Font = colors.FONT_INPUT_CONTROLS;
                txtConfirmPassword.BackColor = colors.BACK_COLOR_WHITE;

                txtAccountGroup.ForeColor = colors.FORE_COLOR_BLACK;
                txtAccountGroup.Font = colors.FONT_INPUT_CONTROLS;
                txtAccountGroup.BackColor = colors.BACK_COLOR_WHITE;
                               
                lblRegistration.ForeColor = colors.FORE_COLOR_BLACK;
                lblRegistration.Font = colors.FONT_LABEL;
                lblRegistration.BackColor = colors.BACK_COLOR_WHITE;
             
                lblBackupServerURL.ForeColor = colors.FORE_COLOR_BLACK;
                lblBackupServerURL.Font = colors.FONT_LABEL;
                lblBackupServerURL.BackColor = colors.BACK_COLOR_WHITE;

                lblUsername.ForeColor = colors.FORE_COLOR_BLACK;
                lblUsername.Font = colors.FONT_LABEL;
                lblUsername.BackColor = colors.BACK_COLOR_WHITE;
            
                lblPassword.ForeColor = colors.FORE_COLOR_BLACK;
                lblPassword.Font = colors.FONT_LABEL;
                lblPassword.BackColor = colors.BACK_COLOR_WHITE;

                lblConfirmPassword.ForeColor = colors.FORE_COLOR_BLACK;
                lblConfirmPassword.Font = colors.FONT_LABEL;
                lblConfirmPassword.BackColor = colors.BACK_COLOR_WHITE;

                lblAccountGroup.ForeColor = colors.FORE_COLOR_BLACK;
                lblAccountGroup.Font = colors.FONT_LABEL;
                lblAccountGroup.BackColor = colors.BACK_COLOR_WHITE;
              
            }
            catch
            {

            }
        }

        /// <summary>
        /// sHeader must be assigned before getProductName runs, because that method builds the
        /// header from it. The header is first set from Global.ProductName and may then be
        /// replaced.
        /// </summary>
        private void ChangeCulture()
        {
            
            try
            {
                
                iniFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");                
                sHeader = iniFile.IniReadValue("NewReg", "lblNewRegHeader", "Registration");
                lblHeader.Text = (Global.ProductName + " - " + sHeader);
                getProductName();
                
                // A period is appended to the culture text, so the INI entry is stored without
                // one.
                lblRegistration.Text = iniFile.IniReadValue("NewReg", "lblNewRegMsg", "Enter the Username and Password provided by your backup service provider") + ".";
                lblBackupServerURL.Text = iniFile.IniReadValue("NewReg", "lblBackupServerURL", "Backup Server URL");
                lblUsername.Text = iniFile.IniReadValue("NewReg", "lblUserName", "Username");
                lblPassword.Text = iniFile.IniReadValue("NewReg", "lblPassword", "Password");
                lblConfirmPassword.Text = iniFile.IniReadValue("NewReg", "lblConfirmPassword", "Confirm Password");                
                lblAccountGroup.Text = iniFile.IniReadValue("NewReg", "lblAccountGroup", "Account Group");
                btnRegister.Text = iniFile.IniReadValue("NewReg", "btnRegister", "Register");
                btnCancel.Text = iniFile.IniReadValue("NewReg", "btnCancel", "Cancel");               
            }
            catch (Exception ex)
            {
                Logs.WriteLog("ChangeCulture() " + ex.Message, 0, (byte)0);
            }
            finally
            { }
            
        }

        /// <summary>
        /// Returns true as soon as any of the nine characters \ / : * ? &lt; &gt; | " appears in
        /// input. Letters, digits, spaces and other punctuation pass.
        /// </summary>
        public static bool hasSpecialChar(string input)
        {
            string specialChar = @"\/:*?<>|""";


            foreach (var item in specialChar)
            {
                if (input.Contains(item)) return true;
            }

            return false;
        }      

        /// <summary>
        /// Counts a change when vField and sValue differ. A null vField with an empty sValue counts
        /// as a change. A vField equal to EncryptAndCheck(sValue) counts as unchanged. Otherwise, a
        /// non-hex vField is compared as plain text after StripNulls and counts only if it differs,
        /// while a hex vField always counts. With a null vField and a non-empty sValue,
        /// vField.ToString() throws, and the catch logs it without counting.
        /// </summary>
        private void VerifyEncrypted(object vField, string sValue, ref int nKeyChanges)
        {
            try
            {
                if ((((vField)) == null) && string.IsNullOrEmpty(sValue))
                {
                    nKeyChanges = nKeyChanges + 1;
                }

                else if (!object.Equals(vField, Common.EncryptAndCheck(sValue)))
                {
                    if (!RKey.IsValidHex(vField.ToString()))
                    {
                        if (!((sValue) == (Common.StripNulls(vField.ToString()))))
                        {
                            nKeyChanges = nKeyChanges + 1;
                        }
                    }
                    else
                    {
                        nKeyChanges = nKeyChanges + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(VerifyEncrypted()  )-Ex: " + ex.Message, 0, (byte)0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Overwrites USERNAME, PASSWORD and BACKUP_SERVER_URL with EncryptAndCheck of the trimmed
        /// box text; AUTHENTICATION keeps the text as typed. Then reloads preferences and returns
        /// newBool, initialised to false.
        /// </summary>
        private bool SaveRegistration()
        {
            bool newBool = false;
            
            try
            {
                USERNAME = Common.EncryptAndCheck(txtUsername.Text.Trim());
                PASSWORD = Common.EncryptAndCheck(txtPassword.Text.Trim());
                BACKUP_SERVER_URL = Common.EncryptAndCheck(txtBackupServerURL.Text.Trim());

                string newQuery = "";
                bool BlnisRecord = false;

                DBModule.LoadPreferences();

                if (Global.objdtPreferences != null)
                {
                    // Exactly one preferences row counts as an existing record; zero or several
                    // rows leave BlnisRecord false.
                    if (Global.objdtPreferences.Rows.Count == 1)
                    {
                        BlnisRecord = true;
                    }
                }
               
                
            }
            catch (Exception ex)
            {
                Logs.WriteLog("SaveRegistration() " + ex.Message, 0, (byte)0);
            }
            finally
            {

            }

            return newBool;
        }

        /// <summary>
        /// The header uses the last line of rcap.ini when the file exists, is non-empty and that
        /// line is non-empty; otherwise it uses Global.ProductName. Example: a file holding lines
        /// "A" and "B" gives "B - Registration" with the default header text.
        /// </summary>
        public void getProductName()
        {
            string sInIFilePath;
            string oP;
            try
            {
                sInIFilePath = Common.AppendBS(Global.ClientDB) + rcaption_file;

                // Delimon.Win32.IO handles the existence and length checks, while
                // System.IO.StreamReader does the read.
                if (Delimon.Win32.IO.File.Exists(sInIFilePath))
                {
                    Delimon.Win32.IO.FileInfo fleFileInfo = new Delimon.Win32.IO.FileInfo(sInIFilePath);
                    if (fleFileInfo.Length > 0)
                    {
                        // With this constructor, StreamReader still switches encoding if the file
                        // starts with a byte-order mark; otherwise it reads with Encoding.Default.
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(sInIFilePath, System.Text.Encoding.Default))
                        {
                            // Each line overwrites PRODUCT_NAME, so only the last line read is
                            // kept.
                            while ((oP = sr.ReadLine()) != null)
                            {
                                PRODUCT_NAME = oP;
                            }
                            sr.Close();
                            sr.Dispose();
                        }

                        if (!string.IsNullOrEmpty(PRODUCT_NAME))
                        {
                            lblHeader.Text = (PRODUCT_NAME + " - " + sHeader);

                        }
                        else
                        {
                            lblHeader.Text = (Global.ProductName + " - " + sHeader);
                        }
                    }
                    else
                    {
                        lblHeader.Text = (Global.ProductName + " - " + sHeader);
                    }

                }
                else
                {
                    lblHeader.Text = (Global.ProductName + " - " + sHeader);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetCaption()) => Ex : " + ex.Message.ToString(), 0, (byte)0);
            }
            finally
            {
                oP = null;
                sInIFilePath = null;
            }
        }

        /// <summary>
        /// Process.Kill on the current process ends it at once. If the loop finds no match,
        /// Environment.Exit(0) ends the process with exit code 0 after Application.ExitThread.
        /// </summary>
        private void Close_RClient()
        {
            try
            {                                
                Logs.WriteLog("Close rClient.exe...", 0, (byte)0);
                // GetProcessesByName takes the name without the .exe extension. Only the
                // matching process that is this client itself is stopped.
                Process[] rClientLst = Process.GetProcessesByName("rClient");
                foreach (Process rClient in rClientLst)
                {
                    if (rClient.ProcessName == "rClient" && rClient.Id == Process.GetCurrentProcess().Id)
                    {
                        rClient.Kill();
                        break;
                    }
                }

                rClientLst = null;
                                
                Application.ExitThread();
                Environment.Exit(0);
                Environment.Exit(Environment.ExitCode);
                Application.Exit();
                Close();
            }
            catch (Exception ex)
            {                
                Logs.WriteLog("Excp(Close_RClient())-Ex: " + ex.Message, 0, (byte)0);
            }
        }
        #endregion
        
        /// <summary>
        /// components stays null because InitializeComponent never assigns it, so base.Dispose is
        /// what releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 550x38 top panel with icon, header and X link, and a panel below with the five
        /// labeled boxes and two buttons. Both password boxes mask input with
        /// UseSystemPasswordChar, and tab order runs from the URL box down to Cancel.
        /// </summary>
        private void InitializeComponent()
        {                          
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.lblHeader = new System.Windows.Forms.Label();            
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.pnlRegistration = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnRegister = new System.Windows.Forms.Button();
            this.txtConfirmPassword = new System.Windows.Forms.TextBox();
            this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.txtAccountGroup = new System.Windows.Forms.TextBox();
            this.lblAccountGroup = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtBackupServerURL = new System.Windows.Forms.TextBox();
            this.lblBackupServerURL = new System.Windows.Forms.Label();
            this.lblRegistration = new System.Windows.Forms.Label();
            this.pnltopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.pnlRegistration.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.Controls.Add(this.pictureBoxIcon);
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(550, 38);
            this.pnltopPanel.TabIndex = 95;
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Location = new System.Drawing.Point(5, 4);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxIcon.TabIndex = 90;
            this.pictureBoxIcon.TabStop = false;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));            
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.lblHeader.Location = new System.Drawing.Point(41, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(211, 19);
            this.lblHeader.TabIndex = 88;
            this.lblHeader.Text = "Remote Backup - Registration";
            this.lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseDown);
            this.lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseMove);
            this.lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseUp);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(525, 10);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 86;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked);
            this.lbtnClose.MouseLeave += new System.EventHandler(this.lbtnClose_MouseLeave);
            this.lbtnClose.MouseHover += new System.EventHandler(this.lbtnClose_MouseHover);
            // 
            // shapeContainer1
            // 
            this.shapeContainer1.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer1.Name = "shapeContainer1";            
            this.shapeContainer1.Size = new System.Drawing.Size(550, 254);
            this.shapeContainer1.TabIndex = 134;
            this.shapeContainer1.TabStop = false;
            // 
            // pnlRegistration
            // 
           
            this.pnlRegistration.Controls.Add(this.btnCancel);
            this.pnlRegistration.Controls.Add(this.btnRegister);
            this.pnlRegistration.Controls.Add(this.txtAccountGroup);
            this.pnlRegistration.Controls.Add(this.lblAccountGroup);
            this.pnlRegistration.Controls.Add(this.txtConfirmPassword);
            this.pnlRegistration.Controls.Add(this.lblConfirmPassword);            
            this.pnlRegistration.Controls.Add(this.txtPassword);
            this.pnlRegistration.Controls.Add(this.lblPassword);
            this.pnlRegistration.Controls.Add(this.txtUsername);
            this.pnlRegistration.Controls.Add(this.lblUsername);
            this.pnlRegistration.Controls.Add(this.txtBackupServerURL);
            this.pnlRegistration.Controls.Add(this.lblBackupServerURL);
            this.pnlRegistration.Controls.Add(this.lblRegistration);
            this.pnlRegistration.Location = new System.Drawing.Point(3, 40);
            this.pnlRegistration.Name = "pnlRegistration";
            this.pnlRegistration.Size = new System.Drawing.Size(544, 419);
            this.pnlRegistration.TabIndex = 96;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatAppearance.BorderSize = 2;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(276, 370);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(166, 32);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            this.btnCancel.MouseLeave += new System.EventHandler(this.btnCancel_MouseLeave);
            // 
            // btnRegister
            // 
            
            this.btnRegister.FlatAppearance.BorderSize = 2;
            this.btnRegister.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRegister.Location = new System.Drawing.Point(89, 370);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(181, 32);
            this.btnRegister.TabIndex = 12;
            this.btnRegister.Text = "&Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            this.btnRegister.MouseEnter += new System.EventHandler(this.btnRegister_MouseEnter);
            this.btnRegister.MouseLeave += new System.EventHandler(this.btnRegister_MouseLeave);
            // 
            // txtConfirmPassword
            // 
            this.txtConfirmPassword.Location = new System.Drawing.Point(89, 265);
            this.txtConfirmPassword.Name = "txtConfirmPassword";
            this.txtConfirmPassword.Size = new System.Drawing.Size(353, 20);
            this.txtConfirmPassword.TabIndex = 9;
            this.txtConfirmPassword.UseSystemPasswordChar = true;
            this.txtConfirmPassword.TextChanged += new System.EventHandler(this.txtConfirmPassword_TextChanged);
            // 
            // txtAccountGroup
            // 
            this.txtAccountGroup.Location = new System.Drawing.Point(89, 327);
            this.txtAccountGroup.Name = "txtAccountGroup";
            this.txtAccountGroup.Size = new System.Drawing.Size(353, 20);
            this.txtAccountGroup.TabIndex = 11;
            this.txtAccountGroup.TextChanged += new System.EventHandler(this.txtConfirmPassword_TextChanged);
            // 
            // lblAccountGroup
            // 
            this.lblAccountGroup.Location = new System.Drawing.Point(86, 305);
            this.lblAccountGroup.Name = "lblAccountGroup";
            this.lblAccountGroup.Size = new System.Drawing.Size(339, 19);
            this.lblAccountGroup.TabIndex = 10;
            this.lblAccountGroup.Text = "Account Group";
            // 
            // lblConfirmPassword
            // 
            this.lblConfirmPassword.Location = new System.Drawing.Point(86, 243);
            this.lblConfirmPassword.Name = "lblConfirmPassword";
            this.lblConfirmPassword.Size = new System.Drawing.Size(339, 19);
            this.lblConfirmPassword.TabIndex = 8;
            this.lblConfirmPassword.Text = "Confirm Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(89, 201);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(353, 20);
            this.txtPassword.TabIndex = 7;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(86, 179);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(339, 19);
            this.lblPassword.TabIndex = 6;
            this.lblPassword.Text = "Password";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(89, 139);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(353, 20);
            this.txtUsername.TabIndex = 5;
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            // 
            // lblUsername
            // 
            this.lblUsername.Location = new System.Drawing.Point(86, 117);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(339, 19);
            this.lblUsername.TabIndex = 4;
            this.lblUsername.Text = "Username";
            // 
            // txtBackupServerURL
            // 
            this.txtBackupServerURL.Location = new System.Drawing.Point(89, 81);
            this.txtBackupServerURL.Name = "txtBackupServerURL";
            this.txtBackupServerURL.Size = new System.Drawing.Size(353, 20);
            this.txtBackupServerURL.TabIndex = 3;
            this.txtBackupServerURL.TextChanged += new System.EventHandler(this.txtBackupServerURL_TextChanged);
            // 
            // lblBackupServerURL
            // 
            this.lblBackupServerURL.Location = new System.Drawing.Point(86, 59);
            this.lblBackupServerURL.Name = "lblBackupServerURL";
            this.lblBackupServerURL.Size = new System.Drawing.Size(339, 19);
            this.lblBackupServerURL.TabIndex = 2;
            this.lblBackupServerURL.Text = "Backup Server URL";
            // 
            // lblRegistration
            // 
            this.lblRegistration.Location = new System.Drawing.Point(28, 16);
            this.lblRegistration.Name = "lblRegistration";
            this.lblRegistration.Size = new System.Drawing.Size(480, 33);
            this.lblRegistration.TabIndex = 1;
            this.lblRegistration.Text = "Enter the Username and Password provided by your backup service provider. ";
            // 
            // frmRegistration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(550, 462);
            this.Controls.Add(this.pnlRegistration);
            this.Controls.Add(this.pnltopPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmRegistration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmRegistration";
            this.Load += new System.EventHandler(this.frmRegistration_Load);
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.pnlRegistration.ResumeLayout(false);
            this.pnlRegistration.PerformLayout();
            this.ResumeLayout(false);            
        }
    }
}
