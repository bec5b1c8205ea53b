/*
 * A borderless wizard that copies a backup catalog from an Access .mdb file into a recreated SQL
 * Server database and then records that database in the registry. Load reads the install folder
 * and culture, loads texts and opens a new log. A Next press with an empty server box shows the
 * destination page and fills the box; a later press validates input, drops and recreates the
 * database, runs the table and view DDL, copies every table, adds an index, fills FileIndex and
 * applies server settings. Static connection strings, lngExcpCount and lblError's text carry state
 * between steps, and any counted error skips the closing stages.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;
using rbInstances;
using System.Diagnostics;


namespace DBConvert
{
    public partial class frmDBConvert : Form
    {
        #region Declaration
        /// <summary>
        /// Install folder found in Load: first one registry value, then a second, then the
        /// program's own folder. It roots the culture ini path, the log file, the icon and the
        /// default source file. Being public static, other classes can read it without a form
        /// instance.
        /// </summary>
        public static string sDBPath = "";
        /// <summary>
        /// CREATE TABLE statements filled by getTableQueries and run by btnNext_Click in index
        /// order. Catalog comes before Split_Data because Split_Data declares a foreign key to
        /// Catalog(ID); with the order reversed, that statement would fail.
        /// </summary>
        string[] aTables;
        /// <summary>
        /// CREATE VIEW statements filled by getViewQueries. Several views select from earlier ones
        /// (MismatchCatalogAudit reads CatalogSummary and FullBackupAudit, and FullCatalogBySet
        /// reads FullCatalog), so they must keep this order and run after every table exists.
        /// </summary>
        string[] aViews;
        /// <summary>
        /// File name appended to sDBPath to form the fixed source path shown in txtFilename.
        /// btnNext_Click separately requires the path text to contain this exact lowercase name.
        /// </summary>
        static string sAccessDBName = "backup.mdb";
        /// <summary>
        /// Target database name, upper-cased for the existence check and the DROP/CREATE batch and
        /// written to the registry as DBName. The connection strings and UpdatingSQLPrepCommands
        /// spell the same name literally, so both places must be changed together.
        /// </summary>
        static string sSQLDBName = "RBBACKUP";
        /// <summary>
        /// SQL Server data folder read from the setup registry key; it only feeds the text of the
        /// hidden txtDataFilePath box.
        /// </summary>
        static string sSQLDataRoot = "";
        /// <summary>
        /// Jet OLE DB connection string to the source file, built on each Next press.
        /// PerformBulkCopy reads through it, and TransferData passes it to getRecordsCount for the
        /// source-side row count.
        /// </summary>
        static string sConnString_AccessDB = "";
        /// <summary>
        /// Latest row-count summary built by getRecordsCount. Because it is static, a count that
        /// fails partway leaves earlier text in place.
        /// </summary>
        static string sRecCount = "";
        /// <summary>
        /// Connection string to the target database, rebuilt on every Next press from the
        /// authentication choice. It is used for table and view creation, the data copy, the
        /// destination row counts, and the index and FileIndex steps.
        /// </summary>
        static string sConnString_SQLDB = "";
        /// <summary>
        /// Culture name from the registry. It picks the ini file (Culture\&lt;name&gt;.ini under
        /// sDBPath) and the label layout chosen in ChangeCulture.
        /// </summary>
        public static string strCulture = string.Empty;
        /// <summary>
        /// Page size for the Catalog and Patch reads. PerformBulkCopy takes it from txtRowsPerBatch
        /// and caps it at 200000.
        /// </summary>
        static int iRowsPerBatch = 0;
        /// <summary>
        /// Fixed page size for the LongPaths256 reads; the Rows/Batch box has no effect on it.
        /// </summary>
        static int iRowsPerBatchLongPath = 5000;
        /// <summary>
        /// Local SQL Server instances found by getInstanceName, each row carrying a ServerInstance
        /// column of the form machine\instance.
        /// </summary>
        DataTable dtSQLInstance = new DataTable();
        /// <summary>
        /// Outcome of the most recent WriteRegistry call. UpdateRegKeys makes five calls, so the
        /// flag reflects only the last one. It stays at its initial false when UpdateRegKeys writes
        /// nothing because lblError holds text.
        /// </summary>
        bool bUpdateRegisry = false;
        /// <summary>
        /// Count of exceptions caught during the copy: per row in the copy_ helpers, per table in
        /// TransferData, and for the whole loop in PerformBulkCopy. Any nonzero value after the
        /// copy marks the run as completed with errors and skips the index, FileIndex,
        /// server-setting and registry steps.
        /// </summary>
        long lngExcpCount = 0;
        /// <summary>
        /// Log writer created in Load for DBConvertLog.log. The data methods call it without null
        /// checks, so it must exist before Next is pressed.
        /// </summary>
        protected LogWriter log = null;
        /// <summary>
        /// Static, so the log path is computed only once per process even if the form is loaded
        /// again.
        /// </summary>
        static string sLogFileName = "";
        /// <summary>
        /// Source of localized labels and messages. Every read passes English fallback text as its
        /// third argument.
        /// </summary>
        INIFile inifile = null;
        /// <summary>
        /// Form location minus the pointer's screen position when a drag starts; it is added back
        /// to the pointer position on every move.
        /// </summary>
        private System.Drawing.Point offset;
        /// <summary>
        /// True from a left-button press on the title panel or header label until a button is
        /// released.
        /// </summary>
        private bool isTopPanelDragged;
        #endregion

        #region Constructor
        public frmDBConvert()
        {
            InitializeComponent();
            MaximizeBox = false;

            // Default theme values are written only when ngcolors.ini is absent from the program
            // folder, so an existing file with its current values is left untouched. The keys hold
            // color components, font names and font sizes.
            if (!File.Exists(AppendBS(Application.StartupPath) + @"ngcolors.ini"))
            {
                NGColorsini.IniWriteValue("colors", "intR", "0");
                NGColorsini.IniWriteValue("colors", "intG", "63");
                NGColorsini.IniWriteValue("colors", "intB", "105");
                NGColorsini.IniWriteValue("colors", "intA", "255");
                NGColorsini.IniWriteValue("colors", "int0", "0");
                NGColorsini.IniWriteValue("colors", "intLineR", "225");
                NGColorsini.IniWriteValue("colors", "intLineG", "230");
                NGColorsini.IniWriteValue("colors", "intLineB", "234");
                NGColorsini.IniWriteValue("colors", "intNR", "1");
                NGColorsini.IniWriteValue("colors", "intNG", "116");
                NGColorsini.IniWriteValue("colors", "intNB", "199");
                NGColorsini.IniWriteValue("colors", "FONT_NAME", "Calibri");
                NGColorsini.IniWriteValue("colors", "FONT_SIZE", "9.75");
                NGColorsini.IniWriteValue("colors", "FONT_SIZE_HEADER", "11.25");
                NGColorsini.IniWriteValue("colors", "FONT_SIZE_TOPBAR", "12");
                NGColorsini.IniWriteValue("colors", "intPrefR", "81");
                NGColorsini.IniWriteValue("colors", "intPrefG", "109");
                NGColorsini.IniWriteValue("colors", "intPrefB", "143");
                NGColorsini.IniWriteValue("colors", "intPrefAltR", "255");
                NGColorsini.IniWriteValue("colors", "intPrefAltG", "184");
                NGColorsini.IniWriteValue("colors", "intPrefAltB", "0");
                NGColorsini.IniWriteValue("colors", "FONT_SIZE_MENU", "9.75");
                NGColorsini.IniWriteValue("colors", "FONT_NAME_CLOSE", "Lucida Console");
                NGColorsini.IniWriteValue("colors", "FONT_SIZE_CLOSE", "12");
            }
        }
        #endregion

        #region Events

        private void frmDBConvert_Load(object sender, EventArgs e)
        {
            // Everything below shares one catch that discards the exception. A failure at any step
            // therefore skips all later steps without a message, including creating the inifile
            // and log that the button handlers use.
            try
            {
                // GetRegKeyValue tries the native SOFTWARE key and then its Wow6432Node copy.
                // ApplicationFolder wins over ClientDB, and the program's own folder is the last
                // fallback.
                sDBPath = GetRegKeyValue(@"Quantum Tech, Inc.\Remote Backup\Settings", "ApplicationFolder");
                if (System.String.IsNullOrEmpty(sDBPath))
                    sDBPath = GetRegKeyValue(@"Quantum Tech, Inc.\Remote Backup\Settings", "ClientDB");
                if (System.String.IsNullOrEmpty(sDBPath))
                    sDBPath = Application.StartupPath;

                strCulture = GetRegKeyValue(@"Quantum Tech, Inc.\Remote Backup\Settings", "Culture");
                // Example: sDBPath C:\App and culture German give C:\App\Culture\German.ini.
                // AppendBS adds a separator only where one is absent.
                inifile = new INIFile(AppendBS(sDBPath) + AppendBS("Culture") + strCulture + ".ini");
                // Texts are loaded first. ChangeCulture then repositions the destination labels,
                // and controlstyle sets fonts and colors last, so each step works on the result of
                // the one before.
                LoadCustomizedText();
                ChangeCulture();
                controlstyle();

                // The standard progress bar stays hidden. Progress is drawn instead by widening
                // lblpbr inside pbrpanel, which PerformBulkCopy does by 32 pixels per table.
                pbProgress.Visible = false;

                if (System.String.IsNullOrEmpty(sLogFileName))
                    sLogFileName = AppendBS(sDBPath) + @"DBConvertLog.log";

                // An earlier log is deleted so each run starts with an empty one. A delete
                // failure, such as a locked file, is ignored.
                try
                {
                    if (File.Exists(sLogFileName))
                        File.Delete(sLogFileName);
                }
                catch (Exception ex) { }

                // The icon is optional and loads only when RBIcon.ico exists in the install
                // folder. Windows accepts the forward slash in this path as a separator.
                if (File.Exists(sDBPath + (@"/RBIcon.ico")))
                    Icon = new Icon(sDBPath + (@"/RBIcon.ico"));

                log = new LogWriter(sLogFileName);
                // The source path is fixed: Browse is hidden here and txtFilename is disabled
                // below. The only source the wizard can use is therefore the default file under
                // sDBPath.
                btnBrowse.Visible = false;

                log.WriteLog("Database Conversion:");
                log.WriteLog("--------------------");
                log.WriteLog("Loading Form_Load()...");

                // The three pages share the same area of the form and are switched by z-order
                // rather than visibility. The page brought to the front is the one shown, and Back
                // and Next repeat this pattern.
                pnlProgress.SendToBack();
                pnlDestination.SendToBack();
                pnlSource.BringToFront();

                // lblError must start empty, because UpdateRegKeys writes the registry only while
                // this label has no text.
                lblError.Text = "";
                lblDataSource.Text = "";
                lblHeading.Text = inifile.IniReadValue("DBConvert", "lblHeading", "Catalog Source");
                lblSubHeading.Text = "";
                btnBack.Enabled = false;

                // Example: sDBPath C:\App gives C:\App\backup.mdb, which is the exact text the
                // Next handler tests for existence.
                txtFilename.Text = AppendBS(sDBPath) + sAccessDBName;
                txtFilename.Enabled = false;
                // The database box is display-only. The name actually used comes from sSQLDBName
                // and from the literals in the connection strings.
                txtDatabase.Text = "RBBACKUP";
                // The default of 200000 is the upper end of the 50000-200000 range checked on
                // Next.
                txtRowsPerBatch.Text = "200000";
                lblRowsPerBatch.Enabled = true;
                txtRowsPerBatch.Enabled = true;
                lblDatabase.Enabled = false;

                // SQLDataRoot is preferred and SQLPath is the fallback. Example: root C:\SQL gives
                // C:\SQL\Data\RBBACKUP.mdf in the hidden data-file box.
                sSQLDataRoot = GetRegKeyValue(@"Microsoft\Microsoft SQL Server\MSSQL.1\Setup", "SQLDataRoot");
                if (System.String.IsNullOrEmpty(sSQLDataRoot))
                    sSQLDataRoot = GetRegKeyValue(@"Microsoft\Microsoft SQL Server\MSSQL.1\Setup", "SQLPath");
                txtDataFilePath.Text = AppendBS(sSQLDataRoot) + @"Data\" + sSQLDBName.ToUpper() + ".mdf";
                // Instance discovery runs inside Load, so the form appears only after the
                // enumeration returns.
                getInstanceName();

                // The designer checks Windows authentication, so the credential boxes start
                // disabled. They are enabled only when the SQL authentication button becomes
                // checked.
                if (rbUseWindowsAuthentication.Checked)
                {
                    rbUseSQLAuthentication.Checked = false;
                    lblUsername.Enabled = false;
                    txtUsername.Enabled = false;
                    lblPassword.Enabled = false;
                    txtPassword.Enabled = false;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// On mouse entry the button is inverted to white text on the theme color. The flat-style
        /// hover and pressed colors get the same color, so the button shows no other shade while
        /// hovered or pressed.
        /// </summary>
        private void btnBack_MouseEnter(object sender, EventArgs e)
        {
            btnBack.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnBack.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnBack.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnBack.ForeColor = colors.FORE_COLOR_WHITE;
            btnBack.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>
        /// On leave, the button returns to theme-colored text on white with a theme-colored border,
        /// the look controlstyle gives it at load. The hover colors become white so no highlight
        /// remains.
        /// </summary>
        private void btnBack_MouseLeave(object sender, EventArgs e)
        {
            btnBack.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_WHITE;
            btnBack.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_WHITE;
            btnBack.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnBack.ForeColor = colors.FORE_COLOR_RGB;
            btnBack.BackColor = colors.FORE_COLOR_WHITE;
        }

        /// <summary>
        /// Same inversion as the Back button, applied to Next.
        /// </summary>
        private void btnNext_MouseEnter(object sender, EventArgs e)
        {
            btnNext.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnNext.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnNext.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnNext.ForeColor = colors.FORE_COLOR_WHITE;
            btnNext.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>
        /// Restores the Next button's resting colors, matching controlstyle.
        /// </summary>
        private void btnNext_MouseLeave(object sender, EventArgs e)
        {
            btnNext.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_WHITE;
            btnNext.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_WHITE;
            btnNext.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnNext.ForeColor = colors.FORE_COLOR_RGB;
            btnNext.BackColor = colors.FORE_COLOR_WHITE;
        }

        /// <summary>
        /// Same inversion for Cancel.
        /// </summary>
        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnCancel.ForeColor = colors.FORE_COLOR_WHITE;
            btnCancel.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>
        /// Restores Cancel's resting colors.
        /// </summary>
        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_WHITE;
            btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_WHITE;
            btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnCancel.ForeColor = colors.FORE_COLOR_RGB;
            btnCancel.BackColor = colors.FORE_COLOR_WHITE;
        }

        /// <summary>
        /// Same inversion for Browse, which Load hides.
        /// </summary>
        private void btnBrowse_MouseEnter(object sender, EventArgs e)
        {
            btnBrowse.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnBrowse.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnBrowse.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnBrowse.ForeColor = colors.FORE_COLOR_WHITE;
            btnBrowse.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>
        /// Restores Browse's resting colors.
        /// </summary>
        private void btnBrowse_MouseLeave(object sender, EventArgs e)
        {
            btnBrowse.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_WHITE;
            btnBrowse.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_WHITE;
            btnBrowse.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnBrowse.ForeColor = colors.FORE_COLOR_RGB;
            btnBrowse.BackColor = colors.FORE_COLOR_WHITE;
        }

        /// <summary>
        /// Same inversion for Finish. A disabled button receives no mouse entry, so this takes
        /// effect only after a successful conversion enables it.
        /// </summary>
        private void btnFinish_MouseEnter(object sender, EventArgs e)
        {
            btnFinish.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnFinish.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnFinish.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnFinish.ForeColor = colors.FORE_COLOR_WHITE;
            btnFinish.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>
        /// Restores Finish's resting colors.
        /// </summary>
        private void btnFinish_MouseLeave(object sender, EventArgs e)
        {
            btnFinish.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_WHITE;
            btnFinish.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_WHITE;
            btnFinish.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            btnFinish.ForeColor = colors.FORE_COLOR_RGB;
            btnFinish.BackColor = colors.FORE_COLOR_WHITE;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Lets the user pick an existing folder (the new-folder button is off) and writes its
            // path into the server box through SelectedText. That property replaces only the
            // highlighted part of the box's text, or inserts at the caret when nothing is
            // highlighted.
            FolderBrowserDialog y = new FolderBrowserDialog();
            y.ShowNewFolderButton = false;
            DialogResult r = y.ShowDialog();
            if (r == DialogResult.OK)
            {
                cmbServerName.SelectedText = y.SelectedPath;
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Returns to the source page and restores its headings. Back disables itself because
            // there is no earlier page, and Next is re-enabled.
            pnlProgress.SendToBack();
            pnlDestination.SendToBack();
            pnlSource.BringToFront();

            lblError.Text = "";
            lblDataSource.Text = "";
            lblHeading.Text = inifile.IniReadValue("DBConvert", "lblHeading", "Catalog Source");
            lblSubHeading.Text = inifile.IniReadValue("DBConvert", "lblSubHeading", "From where do you want to copy the data from?");
            // Clearing DataSource does not remove entries added through Items.Add, so a server
            // listed by LoadInstances stays in the box after Back.
            cmbServerName.DataSource = null;
            btnBack.Enabled = false;
            btnNext.Enabled = true;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Every press first checks the source: the file must exist and its path must contain
            // backup.mdb with that exact casing, so C:\App\Backup.mdb fails. On failure, the else
            // branch at the end keeps the source page. The master connection string stays empty
            // until the conversion branch builds it.
            string strMasterConString = "";

            /* Schedule - SQL Source DB */
            if (File.Exists(txtFilename.Text) && txtFilename.Text.Contains("backup.mdb"))
            {
                //--------------------------------------------------------
                pnlProgress.SendToBack();
                // The destination page is shown before any validation, so a warning box below
                // appears over that page and the user can correct the fields in place.
                pnlSource.SendToBack();
                pnlDestination.BringToFront();

                lblError.Text = "";
                lblDataSource.Text = inifile.IniReadValue("DBConvert", "lblDataSource", "Microsoft SQL Server");
                lblHeading.Text = inifile.IniReadValue("DBConvert", "lblHeading2", "Microsoft SQL Server Connection Parameters");
                lblSubHeading.Text = inifile.IniReadValue("DBConvert", "lblSubHeading2", "To where do you want to copy the data to?");
                txtDataFilePath.Enabled = false;
                btnBack.Enabled = true;
                // Set by the table loop and then again by the view loop; the data copy runs only
                // when it ends true.
                bool bReturnVal = false;

                //check sql authentication credentials
                try
                {
                    // Under SQL authentication, both user name and password must be non-blank
                    // after trimming. Each return leaves the destination page up with focus on the
                    // field to correct.
                    if (rbUseSQLAuthentication.Checked == true)
                    {
                        if (System.String.IsNullOrEmpty(txtUsername.Text.Trim()))
                        {
                            MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG19", "The Username cannot be blank. Please enter a valid SQL account username."), lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            txtUsername.Focus();
                            return;
                        }
                        else if (System.String.IsNullOrEmpty(txtPassword.Text.Trim()))
                        {
                            MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG20", "The password cannot be blank. Please enter the password for the SQL username."), lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            txtPassword.Focus();
                            return;
                        }
                    }
                }
                catch (Exception ex) { }

                //check rows/batch textbox value
                if (!this.IsNumeric(txtRowsPerBatch.Text))
                {
                    // Reached when double.TryParse rejects the text. IsNumeric accepts any double,
                    // so text such as 1e5 or 150000.5 passes this check and is rejected by the
                    // integer conversion below instead.
                    MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRowsPerBatch.Focus();
                    return;
                }
                try
                {
                    // The range is inclusive: 50000 and 200000 pass, while 49999 and 200001 fail.
                    // Convert.ToInt32 throws on text that is not a whole number or that overflows
                    // Int32, and the catch below shows the same message.
                    if (Convert.ToInt32(txtRowsPerBatch.Text.Trim()) < 50000 || Convert.ToInt32(txtRowsPerBatch.Text.Trim()) > 200000)
                    {
                        MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtRowsPerBatch.Focus();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRowsPerBatch.Focus();
                    return;
                }

                int iRowsBatch;
                if (!int.TryParse(txtRowsPerBatch.Text, out iRowsBatch))
                {
                    MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRowsPerBatch.Focus();
                    return;
                }
                try
                {
                    if (Convert.ToInt32(txtRowsPerBatch.Text.Trim()) < 50000 || Convert.ToInt32(txtRowsPerBatch.Text.Trim()) > 200000)
                    {
                        MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtRowsPerBatch.Focus();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(inifile.IniReadValue("DBConvert", "strMSG21", "Rows Per Batch value should be Numeric and within the range.") + " (50000-200000)", lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtRowsPerBatch.Focus();
                    return;
                }

                //Connection string for access database
                sConnString_AccessDB = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + txtFilename.Text + "; Persist Security Info=False;";

                //Connection string for sql database of opertaion
                if (rbUseWindowsAuthentication.Checked)
                    sConnString_SQLDB = "Server=" + cmbServerName.Text + ";Integrated security=SSPI;database=RBBACKUP;Connection Timeout=0";
                else if ((txtUsername.Text.Trim() != string.Empty) && (txtPassword.Text.Trim() != string.Empty))
                {
                    // The Access string just above uses the Jet 4.0 provider on the fixed source
                    // path. Here both credential fields are known to be non-blank, because the
                    // checks above would have returned otherwise. Both SQL strings name the
                    // RBBACKUP database and set Connection Timeout=0, so opening waits without
                    // limit.
                    sConnString_SQLDB = "Server=" + cmbServerName.Text.Trim() + ";Database=RBBACKUP;User Id=" + txtUsername.Text.Trim() + ";Password=" + txtPassword.Text.Trim() + ";Connection Timeout=0";
                }


                // lblHeading was set from the same ini key earlier in this handler, so this branch
                // turns on the server box. While the box is empty, the else branch calls
                // LoadInstances to fill it and select the first instance; once it has text, the
                // press runs the conversion.
                try
                {
                    if (lblHeading.Text == inifile.IniReadValue("DBConvert", "lblHeading2", "Microsoft SQL Server Connection Parameters") && cmbServerName.Text != "")
                    {
                        frmLoading objfrmLoading;
                        string strDBCreateQry;

                        //Update modified date in the catalog update OLD
                        if (true)
                        {
                            // The waiting window is placed 45 pixels right of this form's left
                            // edge, at a fixed screen height of 350.
                            objfrmLoading = new frmLoading();
                            objfrmLoading.Location = new Point(this.Location.X + 45, 350);
                            try
                            {
                                objfrmLoading.ShowInTaskbar = false;
                                // The one-second sleep between DoEvents calls gives the waiting
                                // window time to paint before the UI thread blocks on the source
                                // update. The window is hidden on both the normal path and the
                                // error path.
                                objfrmLoading.Show(); Application.DoEvents(); this.Refresh();
                                System.Threading.Thread.Sleep(1000); Application.DoEvents();
                                // This rewrites old ModifiedDate values in the source file itself,
                                // before anything is read for the copy.
                                UpdateOLDDateInCatalog(sConnString_AccessDB);
                                objfrmLoading.Hide();
                            }
                            catch (Exception ex) { objfrmLoading.Hide(); }
                        }

                        // One batch drops the database if it exists and creates it again, so every
                        // earlier table and row in it is lost. With the default name the batch
                        // reads: IF EXISTS (SELECT * FROM MASTER.DBO.SYSDATABASES WHERE [NAME] =
                        // 'RBBACKUP') DROP DATABASE [RBBACKUP] CREATE DATABASE [RBBACKUP].
                        strDBCreateQry = "IF EXISTS (SELECT * FROM MASTER.DBO.SYSDATABASES WHERE " + "[NAME] = '" + sSQLDBName.ToUpper() + "') DROP DATABASE [" + sSQLDBName.ToUpper() +
                                       "] CREATE DATABASE [" + sSQLDBName.ToUpper() + "]";

                        // The master connection matches the target one but names the master
                        // database. The existence check, the drop-and-create batch and the server
                        // settings all go through it, since a database cannot be dropped by a
                        // connection that is using it.
                        if (rbUseWindowsAuthentication.Checked)
                            strMasterConString = "Server=" + cmbServerName.Text + ";Integrated security=SSPI;database=master";
                        else if ((txtUsername.Text.Trim() != string.Empty) && (txtPassword.Text.Trim() != string.Empty))
                            strMasterConString = "Server=" + cmbServerName.Text.Trim() + ";Database=master;User Id=" + txtUsername.Text.Trim() + ";Password=" + txtPassword.Text.Trim() + ";Connection Timeout=0";

                        // MaskPassword replaces any password with asterisks before the string
                        // reaches the log.
                        log.WriteLog("SQL Connection String Master Database : " + MaskPassword(strMasterConString));

                        //Check whether the database already exists in sql server
                        if (checkDBExists(strMasterConString, sSQLDBName.ToUpper()) > 0)
                        {
                            // Shown only when checkDBExists counted a match. Yes falls through to
                            // the destructive batch below, and No returns with nothing changed. A
                            // failed count returns 0, so the prompt is skipped and the batch
                            // itself then reports the problem.
                            DialogResult result = MessageBox.Show(sSQLDBName.ToUpper() + " " + inifile.IniReadValue("DBConvert", "strMSG1", "database already exists in SQL Server.") + Environment.NewLine + inifile.IniReadValue("DBConvert", "strMSG2", "Do you want to overwrite the database?"),
                                                                   inifile.IniReadValue("DBConvert", "strMSG3", "Database exists"),
                                                                   MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            switch (result)
                            {
                                case DialogResult.Yes:
                                    break;
                                case DialogResult.No:
                                    return;
                                case DialogResult.Cancel:
                                    return;
                            }
                        }

                        //Recreate the database
                        if (AddToDB(strMasterConString, strDBCreateQry) != 0)
                        {
                            // Reached when AddToDB returned nonzero. For DDL, ExecuteNonQuery
                            // gives -1, which counts as success here; 0 comes only from AddToDB's
                            // catch.
                            lblConversionProgress.Text = inifile.IniReadValue("DBConvert", "strMSG4", "Conversion in progress . . .");
                            lblConversionProgress.Visible = true; this.Refresh();
                            lblHeading.Visible = false;
                            log.WriteLog("Creating database...");

                            // From here on, the progress page covers the wizard pages for the rest
                            // of the run.
                            pnlSource.SendToBack();
                            pnlDestination.SendToBack();
                            pnlProgress.BringToFront();
                            pbProgress.Minimum = 10;
                            pbProgress.Maximum = 100;
                            string vTblName = "";

                            //Create oprational tables
                            getTableQueries();

                            // getTableQueries, called just above, rebuilds aTables on every run,
                            // so the array is filled before this check.
                            if (aTables.Length > 0)
                            {
                                log.WriteLog("Creating tables...");
                                // Statements run in array order. The loop stops at the first one
                                // AddToDB reports as failed and keeps that whole statement text in
                                // vTblName for the error label. Empty entries are skipped and
                                // count as success.
                                for (int i = 0; i < aTables.Length; i++)
                                {
                                    if (aTables[i] != "" && AddToDB(sConnString_SQLDB, aTables[i]) == 0)
                                    {
                                        vTblName = aTables[i].ToString();
                                        bReturnVal = false;
                                        break;
                                    }
                                    else
                                        bReturnVal = true;
                                }

                                // Views are created only after the table loop, because each view
                                // selects from tables or earlier views that must already exist.
                                log.WriteLog("Creating views...");
                                getViewQueries();
                                if (aViews.Length > 0)
                                {
                                    for (int i = 0; i < aViews.Length; i++)
                                    {
                                        if (aTables[i] != "" && AddToDB(sConnString_SQLDB, aViews[i]) == 0)
                                        {
                                            vTblName = aViews[i].ToString();
                                            bReturnVal = false;
                                            break;
                                        }
                                        else
                                            bReturnVal = true;
                                    }
                                }

                                //Transfer data from backup.mdb to new db.
                                if (bReturnVal == true)
                                {
                                    log.WriteLog("Importing data...");
                                    log.WriteLog("SQL Connection String : " + MaskPassword(sConnString_SQLDB));
                                    // PerformBulkCopy returns true when its table loop finished
                                    // without an exception escaping it. Failures it handles per
                                    // table or per row only raise lngExcpCount, so the count
                                    // decides between the two outcomes below.
                                    if (PerformBulkCopy(sConnString_AccessDB, sConnString_SQLDB))
                                    {
                                        if (lngExcpCount > 0)
                                        {
                                            // Any counted exception ends the run here. The index,
                                            // FileIndex, server-setting and registry steps are
                                            // skipped, Finish stays disabled, and the close link
                                            // in the title bar remains the way out.
                                            lblConversionProgress.Text = inifile.IniReadValue("DBConvert", "strMSG6", "Conversion completed with errors.");
                                            lblProgress.Text = inifile.IniReadValue("DBConvert", "strMSG7", "Database conversion unsuccessful.");
                                            this.Refresh();
                                        }
                                        else
                                        {
                                            // No exception was counted, so the post-copy steps run
                                            // behind a second waiting window, in the order index,
                                            // FileIndex, then server settings.
                                            lblConversionProgress.Text = inifile.IniReadValue("DBConvert", "strMSG8", "Conversion Finished");
                                            lblProgress.Text = inifile.IniReadValue("DBConvert", "strMSG9", "Database conversion finished successfully.");
                                            this.Refresh();
                                            frmUpdatingIndex objUpdatingIndex;

                                            Application.DoEvents();
                                            objUpdatingIndex = new frmUpdatingIndex();
                                            // Placed like the first waiting window: 45 pixels
                                            // right of the form's left edge, at screen height 350.
                                            objUpdatingIndex.Location = new Point(this.Location.X + 45, 350);
                                            try
                                            {
                                                objUpdatingIndex.ShowInTaskbar = false;
                                                objUpdatingIndex.Show(); Application.DoEvents(); this.Refresh();
                                                System.Threading.Thread.Sleep(1000); Application.DoEvents();

                                                //Updating index
                                                log.WriteLog("Updating Index Start...");
                                                // The Catalog index is created after the bulk load,
                                                // so inserting the rows does not also maintain the
                                                // index row by row.
                                                UpdatingIndex(sConnString_SQLDB);
                                                log.WriteLog("Updating Index End...");

                                                //FileIndex
                                                log.WriteLog("Updating FileIndex Start...");
                                                // FileIndex is computed in SQL for rows copied
                                                // without a long-path ID; UpdatingFileIndex has a
                                                // traced example.
                                                UpdatingFileIndex(sConnString_SQLDB);
                                                log.WriteLog("Updating FileIndex End...");

                                                //_PrepCommands (SET Recovery simple for RBBACKUP database)
                                                log.WriteLog("Updating PrepCommands Start...");
                                                // Server-level settings use the master connection.
                                                // Each of the five statements logs its own failure
                                                // and does not stop the others.
                                                UpdatingSQLPrepCommands(strMasterConString, sConnString_SQLDB);
                                                log.WriteLog("Updating PrepCommands End...");

                                                // Each post-copy method catches and logs its own
                                                // errors, so the window is normally hidden here; the
                                                // catch below hides it on anything else.
                                                objUpdatingIndex.Hide();
                                            }
                                            catch (Exception ex) { objUpdatingIndex.Hide(); }

                                            //Enable finish button
                                            btnNext.Enabled = false;
                                            // Next is disabled and Finish enabled, which switches
                                            // the progress page to its closing state.
                                            btnFinish.Enabled = true;

                                            //Update Registry key
                                            UpdateRegKeys();

                                            // UpdateRegKeys writes only while lblError is empty,
                                            // and bUpdateRegisry holds the outcome of its last
                                            // write. Either error text left by an earlier step or
                                            // a failed last write lands in this branch.
                                            if (!bUpdateRegisry)
                                            {
                                                lblProgress.Text = inifile.IniReadValue("DBConvert", "strMSG10", "Error in updating registry.");
                                                this.Refresh();
                                                log.WriteLog("Error in updating registry.");
                                            }
                                            else
                                            {
                                                // On success, the log records the localized success
                                                // text still shown in lblProgress.
                                                log.WriteLog("SUCCESS - " + lblProgress.Text);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // PerformBulkCopy returned false. That happens only
                                        // through its outer catch, which has already raised
                                        // lngExcpCount.
                                        if (lngExcpCount > 0)
                                        {
                                            lblConversionProgress.Text = inifile.IniReadValue("DBConvert", "strMSG6", "Conversion completed with errors.");
                                            lblProgress.Text = inifile.IniReadValue("DBConvert", "strMSG7", "Database conversion unsuccessful.");
                                            this.Refresh();
                                        }
                                    }
                                }
                                else
                                {
                                    // vTblName holds the full CREATE statement that failed, so the
                                    // label shows SQL text after the localized prefix. This
                                    // replaces the server message AddToDB put in lblError; the log
                                    // still has that message.
                                    lblError.Text = inifile.IniReadValue("DBConvert", "strMSG14", "Unable to create table") + " " + vTblName;
                                    log.WriteLog("Error - " + lblError.Text);
                                }
                            }
                        }
                        else
                        {
                            // Reached whenever the drop-and-create batch failed, whatever the
                            // server reported. The server's own message was written by AddToDB to
                            // both lblError and the log; here it is replaced on screen by the
                            // generic text.
                            lblError.Text = inifile.IniReadValue("DBConvert", "strMSG15", "Unable to connect to SQL server");
                            log.WriteLog("Error - " + lblError.Text);
                        }
                    }
                    else
                        LoadInstances();
                }
                catch (Exception ex)
                {
                    // Any exception not handled deeper ends the press, with its message shown and
                    // logged. The next press clears lblError again.
                    lblError.Text = ex.Message.ToString();
                    log.WriteLog("Error - " + ex.Message.ToString());
                }
            }
            else
            {
                /* Schedule - SQL Source File Error */
                pnlProgress.SendToBack();
                // The source check failed. The source page is restored with a request for a valid
                // file, and Next stays enabled so the user can retry once the file is at the
                // expected path.
                pnlDestination.SendToBack();
                pnlSource.BringToFront();

                lblError.Text = inifile.IniReadValue("DBConvert", "strMSG11", "Choose valid file path");
                lblDataSource.Text = "Data Source : Microsoft Access";
                lblHeading.Text = inifile.IniReadValue("DBConvert", "strMSG12", "Choose a Source");
                lblSubHeading.Text = inifile.IniReadValue("DBConvert", "lblSubHeading", "From where do you want to copy the data from?");
                cmbServerName.DataSource = null;
                btnBack.Enabled = false;
                btnNext.Enabled = true;
                log.WriteLog("File not exists - " + txtDatabase.Text);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel, Finish and the close link all start the client executable from this
            // program's folder when it exists, and then close the wizard. Process.Start does not
            // wait for the client, so the form closes at once.
            if (File.Exists(AppendBS(Application.StartupPath) + @"rbClient.exe"))
                Process.Start(AppendBS(Application.StartupPath) + @"rbClient.exe");
            this.Close();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Same hand-off to the client executable as Cancel.
            if (File.Exists(AppendBS(Application.StartupPath) + "rbClient.exe"))
                Process.Start(AppendBS(Application.StartupPath) + "rbClient.exe");
            this.Close();
        }

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same hand-off as Cancel and Finish, reached from the title-bar close link, which
            // stays visible on every page.
            if (File.Exists(AppendBS(System.Windows.Forms.Application.StartupPath) + "rbClient.exe"))
            {
                Process.Start(AppendBS(System.Windows.Forms.Application.StartupPath) + "rbClient.exe");
            }
            this.Close();
        }
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // A left-button press starts a drag. The offset is the form's location minus the
            // pointer's screen position: a form at (100,100) and a pointer at (160,110) give
            // (-60,-10). Any other button clears the drag flag.
            if (e.Button == MouseButtons.Left)
            {
                //drag
                isTopPanelDragged = true;
                System.Drawing.Point pointStartPosition = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                offset = new System.Drawing.Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // While dragging, the form moves to the pointer's screen position plus the stored
                // offset. With offset (-60,-10) and the pointer at (260,210), the form lands at
                // (200,200), so the pointer keeps its place on the title bar.
                System.Drawing.Point newPoint = pnltopPanel.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the drag, so later moves without a press leave the form
            // where it is.
            isTopPanelDragged = false;
        }

        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            // The header label is a child of the title panel and receives its own mouse events. It
            // therefore repeats the panel's drag handlers and shares the same offset and flag, so
            // a drag can start on either control.
            if (e.Button == MouseButtons.Left)
            {
                //drag
                isTopPanelDragged = true;
                System.Drawing.Point pointStartPosition = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                offset = new System.Drawing.Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // Same move as the panel handler, driven by the shared offset.
                System.Drawing.Point newPoint = pnltopPanel.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends a drag started on the header label.
            isTopPanelDragged = false;
        }

        private void lbtnClose_MouseHover(object sender, EventArgs e)
        {
            // MouseHover fires only after the pointer rests on the link, so the highlight appears
            // after a short delay, while MouseLeave restores the color at once.
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnClose_MouseLeave(object sender, EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        private void rbUseWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            // Switching to Windows authentication disables and clears both credential boxes.
            // Clearing matters because UpdateRegKeys writes these boxes as DBUser and DBPass.
            if (rbUseWindowsAuthentication.Checked)
            {
                lblUsername.Enabled = false;
                txtUsername.Enabled = false;
                txtUsername.Text = "";
                lblPassword.Enabled = false;
                txtPassword.Enabled = false;
                txtPassword.Text = "";
                rbUseSQLAuthentication.Checked = false;
            }
            else if (rbUseSQLAuthentication.Checked == true)
                rbUseSQLAuthentication_CheckedChanged(sender, e);
        }

        private void rbUseSQLAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            // The two radio buttons share a container and uncheck each other automatically. This
            // handler therefore fires both when SQL authentication is chosen and when it is
            // dropped: the first branch handles the drop, and the second enables the credential
            // boxes.
            if (rbUseWindowsAuthentication.Checked)
            {
                lblUsername.Enabled = false;
                txtUsername.Enabled = false;
                txtUsername.Text = "";
                lblPassword.Enabled = false;
                txtPassword.Enabled = false;
                txtPassword.Text = "";
                rbUseSQLAuthentication.Checked = false;
            }
            else if (rbUseSQLAuthentication.Checked == true)
            {
                // Enabling does not fill the boxes; Next refuses to continue until both hold
                // non-blank text.
                lblUsername.Enabled = true;
                txtUsername.Enabled = true;
                lblPassword.Enabled = true;
                txtPassword.Enabled = true;
                rbUseWindowsAuthentication.Checked = false;
            }
        }
        #endregion

        #region User methods

        /// <summary>
        /// Checks whether the input is Numeric
        /// </summary>
        /// <param name="input">Which has to be checked</param>
        /// <returns></returns>
        public bool IsNumeric(string input)
        {
            // Uses double.TryParse with the current culture: 200000 and 1e5 give true, abc gives
            // false. A true result does not mean the text is a whole number.
            double test;
            return double.TryParse(input, out test);
        }

        /// <summary>
        /// Returns the connection string with its password hidden
        /// </summary>
        /// <param name="sConn">connection string</param>
        /// <returns>connection string without the password</returns>
        private static string MaskPassword(string sConn)
        {
            try
            {
                // The string is parsed and rebuilt by SqlConnectionStringBuilder, so keywords come
                // back in its normalized spelling. For example, User Id=sa;Password=x becomes User
                // ID=sa;Password=*****, and strings without a password keep no password entry.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(sConn);
                if (!String.IsNullOrEmpty(builder.Password))
                    builder.Password = "*****";
                return builder.ConnectionString;
            }
            catch
            {
                // A string the builder cannot parse is logged as empty rather than shown as it
                // stands.
                return "";
            }
        }

        /// <summary>
        /// Checks whether the database already exists in the sql server
        /// </summary>
        /// <param name="strConn">Sql Server connection string</param>
        /// <param name="sName">Database name</param>
        /// <returns>true / false</returns>
        private int checkDBExists(string strConn, string sName)
        {
            // Returns how many databases carry the given name, read with one scalar COUNT query on
            // the connection the caller passes; the caller treats any value above 0 as an existing
            // database.
            int iReturnValue = 0;
            string sQry = "SELECT count(*) FROM SYSDATABASES WHERE [Name] = @Name";
            SqlConnection sqlCon = new SqlConnection(strConn);
            SqlCommand command = new SqlCommand(sQry, sqlCon);
            // The name is sent as a parameter. A null name becomes DBNull, which matches no row.
            command.Parameters.AddWithValue("@Name", (object)sName ?? DBNull.Value);

            try
            {
                sqlCon.Open();
                iReturnValue = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // Any failure, including not reaching the server, is logged and reported as 0,
                // which the caller reads as no existing database.
                iReturnValue = 0;
                log.WriteLog("Error in checkDBExists() - " + ex.Message.ToString());
            }
            finally
            {
                if (sqlCon.State == ConnectionState.Open)
                {
                    sqlCon.Close();
                }
            }
            return iReturnValue;
        }

        /// <summary>
        /// Adds the database queries for creating the database
        /// </summary>
        /// <param name="strConn">Sql Server connection string</param>
        /// <param name="sQuery">Query for creating tables</param>
        /// <returns>true / false</returns>
        private int AddToDB(string strConn, string sQuery)
        {
            // Returns ExecuteNonQuery's result: -1 for DDL such as CREATE TABLE, CREATE VIEW or
            // CREATE DATABASE, and the affected row count for INSERT, UPDATE and DELETE. Callers
            // treat 0 as failure, which is what the catch returns.
            int iReturnValue = 0;
            SqlConnection sqlCon = new SqlConnection(strConn);
            SqlCommand command = new SqlCommand(sQuery, sqlCon);

            try
            {
                sqlCon.Open();
                // CommandTimeout 0 lets a long statement, such as dropping a large database, run
                // without a time limit.
                command.CommandTimeout = 0;
                iReturnValue = command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                iReturnValue = 0;
                // The server's message goes to lblError, where callers may replace it with a
                // broader message, and also to the log.
                lblError.Text = ex.Message.ToString();
                log.WriteLog("Error in AddToDB() - " + ex.Message.ToString());
            }
            finally
            {
                if (sqlCon.State == ConnectionState.Open)
                {
                    sqlCon.Close();
                }
            }
            return iReturnValue;
        }

        /// <summary>
        /// Table queries for Sqlserver database
        /// </summary>
        private void getTableQueries()
        {
            // Builds twenty CREATE TABLE statements and stores them in aTables in the order they
            // must run. Column names must match the source Access columns, because TransferData
            // maps bulk-copy columns by name and the copy_ helpers name columns in their INSERTs.
            try
            {
                string Query1, Query2, Query3, Query4, Query5, Query6, Query7, Query8, Query9, Query10, Query11, Query12, Query13, Query14, Query15, Query16, Query17, Query18;
                string Query19 = string.Empty;
                string Query20 = string.Empty;
                string Query21 = string.Empty;
                string Query22 = string.Empty;
                string Query23 = string.Empty;
                string Query24 = string.Empty;

                #region Table Query1
                // BackupAudit has a composite primary key on SetNameID and Extension and no
                // identity column, so copy_BackupAudit can insert without IDENTITY_INSERT.
                Query1 = "CREATE TABLE [dbo].[BackupAudit](" +
                        "[SetNameID] [int] NOT NULL," +
                        "[Extension] [nvarchar](5) NOT NULL," +
                        "[DateStamp] [datetime] NULL," +
                        "[Status] [int] NULL," +
                        "[Transferred] [bigint] NULL," +
                        "[Skipped] [bigint] NULL," +
                        "[Prepared] [bigint] NULL," +
                        "[Warnings] [bigint] NULL," +
                        "[NotStored] [bigint] NULL," +
                        "[Permanent] [bit] NULL," +
                        "[Attributes] [nvarchar](255) NULL," +
                        "[SubFolder] [nvarchar](255) NULL," +
                        "[Selected] [bigint] NULL," +
                        "[SelectedBytes] [bigint] NULL," +
                        "[PreparedBytes] [bigint] NULL," +
                        "[TransferredBytes] [bigint] NULL," +
                        "[SkippedBytes] [bigint] NULL," +
                        "[NotStoredBytes] [bigint] NULL," +
                        "[HostRcdID] [bigint] NULL," +
                        "[ThreatStatus] [int] NULL," +
                        "[Plugins] [nvarchar](255) NULL," +
                        "[ExchBackupType] [int] NULL," +
                        "[StartTimeStamp] [datetime] NULL," +
                    "PRIMARY KEY (SetNameID, Extension)) ON [PRIMARY]";
                #endregion

                #region Table Query2
                // BackupAuditLog, BackupSet and most other tables use a bigint IDENTITY ID.
                // TransferData bulk copies them with KeepIdentity, so the source IDs are kept
                // rather than renumbered.
                Query2 = "CREATE TABLE [dbo].[BackupAuditLog](" +
                            "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                            "[DateStamp] [datetime] NULL," +
                            "[SetNameID] [int] NOT NULL," +
                            "[Extension] [nvarchar](5) NOT NULL," +
                            "[File] [nvarchar](255) NULL," +
                            "[Retry] [bit] NULL," +
                            "[Status] [int] NULL," +
                            "[CatalogID] [int] NULL," +
                            "[Attributes] [nvarchar](255) NULL," +
                            "[Filename] [nvarchar](255) NULL," +
                            "[Exception] [nvarchar](255) NULL," +
                            "[ExcepCode] [bigint] NULL," +
                        "PRIMARY KEY (ID)) ON [PRIMARY]";

                #endregion

                #region Table Query3
                Query3 = "CREATE TABLE [dbo].[BackupSet](" +
                            "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                            "[SetNameID] [int] NOT  NULL," +
                            "[FilePath] [nvarchar](255) NULL," +
                            "[FileName] [nvarchar](255) NULL," +
                            "[FileExt] [nvarchar](255) NULL," +
                            "[Type] [int] NULL," +
                            "[Status] [int] NULL," +
                            "[Permanent] [nvarchar](1) NULL," +
                            "[Temp_Status] [int] NULL," +
                            "[NTFSFileName] [nvarchar](255) NULL," +
                        "PRIMARY KEY (ID)) ON [PRIMARY]";

                #endregion

                #region Table Query4
                Query4 = "CREATE TABLE [dbo].[BackupSetDflt](" +
                            "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                            "[SetNameID] [int] NULL," +
                            "[FilePath] [nvarchar](255) NULL," +
                            "[FileName] [nvarchar](255) NULL," +
                            "[FileExt] [nvarchar](255) NULL," +
                            "[Type] [int] NULL," +
                            "[Status] [int] NULL," +
                            "[Permanent] [nvarchar](1) NULL," +
                            "[Temp_Status] [int] NULL," +
                            "[NTFSFileName] [nvarchar](255) NULL," +
                        "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query5
                // Catalog is the central table: views join it to SetNames and LongPaths, and
                // Split_Data references its ID. Its DEFAULT(0) columns also apply during the bulk
                // copy, because SqlBulkCopy without KeepNulls replaces nulls with column defaults,
                // so a null Restore or Delete arrives as 0.
                Query5 = "CREATE TABLE [dbo].[Catalog](" +
                            "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                            "[DateStamp] [datetime] NULL," +
                            "[SetNameID] [int] NOT NULL," +
                            "[Extension] [varchar](5) NULL," +
                            "[File] [nvarchar](255) NULL," +
                            "[Restore] [bit] NULL DEFAULT(0)," +
                            "[Status] [int] NULL," +
                            "[Attributes] [nvarchar](255) NULL," +
                            "[Filename] [nvarchar](255) NULL," +
                            "[StoreMethod] [int] NULL," +
                            "[StoreName] [varchar](255) NULL," +
                            "[LongPathID] [int] NULL," +
                            "[OrigSize] [bigint] NULL," +
                            "[PrepSize] [bigint] NULL," +
                            "[PrepResult] [bigint] NULL," +
                            "[TrfResult] [bigint] NULL," +
                            "[EncryptMethod] [int] NULL," +
                            "[SubFolder] [varchar](15) NULL," +
                            "[Patch] [bigint] NULL," +
                            "[PatchName] [nvarchar](255) NULL," +
                            "[FullPFolder] [varchar](10) NULL," +
                            "[Plugin] [varchar](100) NULL," +
                            "[BackupLocation] [varchar](4) NULL," +
                            "[DependentFolder] [varchar](15) NULL," +
                            "[DependentSN] [varchar](100) NULL," +
                            "[ModifiedDate] [datetime] NULL," +
                            "[PatchResult] [bigint] NULL," +
                            "[LPathID] [bigint] NULL," +
                            "[PartialPurge] [varchar](1) NULL," +
                            "[Delete] [bit] NULL DEFAULT(0),"+
                            "[FileIndex] [int] NULL," +
                            "[FileVersion] [nvarchar](50) NULL," +
                            "[ProcessStage] [varchar] (1) NULL," +
                            "[Split] [Bit] NULL DEFAULT(0)," +
                            "[DrateRelModule] [int] NULL," +
                            "[RStatus] [int] NULL," +
                            "[SplitCount] [INT] NULL DEFAULT(0)," +
                            "[CloudBackupLocation] [varchar](50) NULL," +
                            "[S3ID] [int] NULL," +
                            "[DBXID] [int] NULL," +
                            "[ODID] [int] NULL," +
                            "[GDID] [int] NULL," +
                            "[OneDriveFileID] [nvarchar](255) NULL," +
                            "[GoogleDriveFileID] [nvarchar](255) NULL," +
                            "[BBCatID] [bigint] NULL," +
                            "[BBChunkCount] [bigint] NULL," +
                            "[OneDriveDownloadFileID] [nvarchar](150) NULL," +
                            "[HyperVCatID] [bigint] NULL," +
                            "[ExchFileName] [nvarchar](255) NULL," +
                            "[BBOrigName] [nvarchar](1000) NULL," +
                 "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query6
                // HostCatalog's key column is RcdID, which is why PerformBulkCopy orders this
                // table's read by RcdID rather than ID.
                Query6 = "CREATE TABLE [dbo].[HostCatalog](" +
                        "[RcdID] [bigint] IDENTITY(1,1) NOT NULL," +
                        "[SetNameID] [int] NOT NULL," +
                        "[Extension] [nvarchar](5) NULL," +
                        "[StoreName] [nvarchar](255) NULL," +
                        "[SubFolder] [nvarchar](10) NULL," +
                        "[ChangeFolder] [nvarchar](255) NULL," +
                        "[HostSize] [bigint] NULL," +
                        "[CatalogID] [bigint] NULL DEFAULT(0)," +
                        "[Purge] [bit] NULL DEFAULT(0)," +
                        "[Workfile] [bit] NULL DEFAULT(0)," +
                     "PRIMARY KEY (RcdID)) ON [PRIMARY]";
                #endregion

                #region Table Query7
                // LongPaths keeps full paths in nvarchar(max). Catalog.LongPathID refers to its
                // PathID values, which copy_LongPaths preserves through IDENTITY_INSERT.
                Query7 = "CREATE TABLE [dbo].[LongPaths](" +
                         "[PathID] [bigint] IDENTITY(1,1) NOT NULL," +
                         "[LongPath] [nvarchar](max) NULL," +
                      "PRIMARY KEY (PathID)) ON [PRIMARY]";
                #endregion

                #region Table Query8
                // LongPaths256 has an identity LPathID but no primary key. copy_LongPaths256
                // inserts its rows one by one with IDENTITY_INSERT, so LPathID values keep
                // matching Catalog.LPathID.
                Query8 = "CREATE TABLE [dbo].[LongPaths256](" +
                        "[LPathID] [bigint] IDENTITY(1,1) NOT NULL," +
                        "[SourceFolder] [nvarchar](max) NULL," +
                        "[SourceFile] [nvarchar](max) NULL," +
                        "[DestFolder] [nvarchar](max) NULL," +
                        "[DestFile] [nvarchar](max) NULL," +
                        "[SetNameID] [int] NULL," +
                        "[Extension] [varchar](10) NULL) ON [PRIMARY]";
                #endregion

                #region Table Query9
                // Patch has no identity column or key; PerformBulkCopy pages its reads by
                // CatalogID.
                Query9 = "CREATE TABLE [dbo].[Patch](" +
                            "[SetNameID] [int] NOT NULL," +
                            "[CatalogID] [bigint] NULL," +
                            "[FileName] [nvarchar](255) NULL," +
                            "[BasePatchName] [nvarchar](255) NULL," +
                            "[PatchCount] [bigint] NULL," +
                            "[PatchStatus] [bigint] NULL," +
                            "[LastBaseName] [nvarchar](1000) NULL) ON [PRIMARY]";
                #endregion

                #region Table Query10
                // Preferences is a single wide settings table with no key. Like most tables it is
                // copied by bulk copy, read without ORDER BY.
                Query10 = "CREATE TABLE [dbo].[Preferences](" +
                        "[FirstName] [nvarchar](255) NULL," +
                        "[LastName] [nvarchar](255) NULL," +
                        "[Company] [nvarchar](255) NULL," +
                        "[Address1] [nvarchar](255) NULL," +
                        "[Address2] [nvarchar](255) NULL," +
                        "[City] [nvarchar](255) NULL," +
                        "[State] [nvarchar](255) NULL," +
                        "[Zipcode] [nvarchar](255) NULL," +
                        "[Country] [nvarchar](255) NULL," +
                        "[Telephone] [nvarchar](255) NULL," +
                        "[Fax] [nvarchar](255) NULL," +
                        "[EMail] [nvarchar](255) NULL," +
                        "[HowHeard] [nvarchar](max) NULL," +
                        "[UserLogin] [nvarchar](255) NULL," +
                        "[UserPassword] [nvarchar](255) NULL," +
                        "[FTPLogin] [nvarchar](255) NULL," +
                        "[FTPPassword] [nvarchar](255) NULL," +
                        "[SetsonServer] [int] NULL DEFAULT(0)," +
                        "[EncryptPW] [nvarchar](255) NULL," +
                        "[ServerURL] [nvarchar](255) NULL," +
                        "[FTPURL] [nvarchar](255) NULL," +
                        "[DialUp1] [nvarchar](255) NULL," +
                        "[DialUp2] [nvarchar](255) NULL," +
                        "[TempPath] [nvarchar](255) NULL," +
                        "[Avgbps] [bigint] NULL DEFAULT(0)," +
                        "[Timeout] [int] NULL DEFAULT(90)," +
                        "[ModemType] [int] NULL," +
                        "[Modem] [nvarchar](255) NULL," +
                        "[EntryName] [nvarchar](255) NULL," +
                        "[Advanced] [bit] NULL," +
                        "[FTPPort] [nvarchar](255) NULL," +
                        "[OverridePW] [nvarchar](255) NULL," +
                        "[AutoFilter] [bit] NULL," +
                        "[Autorun] [bit] NULL," +
                        "[Prefix] [nvarchar](255) NULL," +
                        "[Areacode] [nvarchar](255) NULL," +
                        "[UsePrefix] [bit] NULL," +
                        "[UseAreacode] [bit] NULL," +
                        "[Authentication] [nvarchar](255) NULL," +
                        "[Version] [nvarchar](255) NULL," +
                        "[NGVersion] [nvarchar](50) NULL," +
                        "[S3_AccessKey] [varchar](255) NULL," +
                        "[S3_SecretKey] [varchar](255) NULL," +
                        "[S3_BucketName] [varchar](255) NULL," +
                        "[S3_Region] [varchar](255) NULL," +
                        "[WS_AccessKey] [varchar](255) NULL," +
                        "[WS_SecretKey] [varchar](255) NULL," +
                        "[WS_BucketName] [varchar](255) NULL," +
                        "[WS_Region] [varchar](255) NULL," +
                        "[GD_AccessKey] [varchar](255) NULL," +
                        "[OD_AccessKey] [varchar](255) NULL," +
                        "[OD_SecretKey] [varchar](255) NULL," +
                        "[Dropbox_AccessKey] [varchar](255) NULL," +
                        "[Dropbox_SecretKey] [varchar](255) NULL," +
                        "[Dropbox_RedirectUri] [varchar](255) NULL," +
                        "[FIBTempPath] [varchar](255) NULL," +
                        "[EncryptMethod] [int] NULL," +
                        "[PatchRefPath] [nvarchar](255) NULL," +
                        "[LMFLock] [nvarchar](100) NULL," +
                        "[MaintExpired] [int] NULL," +
                        "[AVGPurge] [int] NULL," +
                        "[EncCheck] [int] NULL," +
                        "[ThreatEnabled] [int] NULL," +
                        "[ThreatDumbUpdatedDate] [varchar](255) NULL," +
                        "[ThreatDumbCheckedDate] [varchar](255) NULL," +
                        " [UserStatus]  [int] NULL ) ON [PRIMARY]";
                #endregion

                #region Table Query11
                // Schedule repeats the ScheduleDflt columns and adds later settings; both tables
                // use an identity ID kept during the copy.
                Query11 = "CREATE TABLE [dbo].[Schedule](" +
                        "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                        "[SetNameID] [int] NOT NULL," +
                        "[Frequency] [int] NULL DEFAULT(1)," +
                        "[SetDate] [datetime] NULL," +
                        "[StartTime] [datetime] NULL," +
                        "[ServerTime] [datetime] NULL," +
                        "[Window] [int] NULL DEFAULT(1)," +
                        "[Every] [bit] NULL," +
                        "[First] [bit] NULL," +
                        "[Second] [bit] NULL," +
                        "[Third] [bit] NULL," +
                        "[Fourth] [bit] NULL," +
                        "[Fifth] [bit] NULL," +
                        "[Sun] [bit] NULL," +
                        "[Mon] [bit] NULL," +
                        "[Tue] [bit] NULL," +
                        "[Wed] [bit] NULL," +
                        "[Thu] [bit] NULL," +
                        "[Fri] [bit] NULL," +
                        "[Sat] [bit] NULL," +
                        "[StoreMethod] [int] NULL," +
                        "[Permanent] [bit] NULL," +
                        "[PurgeDays] [int] NULL," +
                        "[SizeLimit] [bigint] NULL," +
                        "[SetsOnServer] [int] NULL DEFAULT(3)," +
                        "[CompLevel] [int] NULL DEFAULT(6)," +
                        "[EncryptMethod] [int] NULL," +
                        "[PatchNumber] [int] NULL," +
                        "[PatchThreshold] [int] NULL DEFAULT(0)," +
                        "[BackupLocation] [nvarchar](5) NULL," +
                        "[NETReady] [nvarchar](5) NULL," +
                        "[UseTaskScheduler] [bit] NULL," +
                        "[WindowsUserName] [nvarchar](255) NULL," +
                        "[WindowsPassword] [nvarchar](255) NULL," +
                        "[SchedulerFlags] [nvarchar](5) NULL," +
                        "[FileSelection] [bigint] NULL," +
                        "[PurgeDeleted] [bigint] NULL," +
                        "[PatchMode] [bigint] NULL," +
                        "[Shutdown] [int] NULL," +
                        "[Purge] [nvarchar](20) NULL," +
                        "[ImageType] [nvarchar](20) NULL," +
                        "[Partitioning] [nvarchar](20) NULL," +
                        "[CntCTD] [varchar](1) NULL," +
                        "[ImageMode] [nvarchar](20) NULL," +
                        "[ForceFull] [nvarchar](10) NULL," +
                        "[Suspended] [nvarchar](10) NULL," +
                        "[KLVersion] [int] NULL," +
                        "[BackupWindow] [int] NULL," +
                        "[RepeatTaskevery] [nvarchar](25) NULL," +
                        "[Foradurationof] [nvarchar](25) NULL," +
                        "[StopAllrunningtasks] [nvarchar](25) NULL," +
                        "[Stoptaskifitrunslongerthan] [nvarchar](25) NULL," +
                        "[CloudBackupLocation] [varchar](50) NULL," +
                        "[Split] [bit] NULL," +
                        "[ThresholdSize] [int] NULL," +
                        "[ChunkSize] [int] NULL," +
                 "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query12
                Query12 = "CREATE TABLE [dbo].[ScheduleDflt](" +
                        "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                        "[SetNameID] [int] NOT NULL," +
                        "[Frequency] [int] NULL DEFAULT(1)," +
                        "[SetDate] [datetime] NULL," +
                        "[StartTime] [datetime] NULL," +
                        "[ServerTime] [datetime] NULL," +
                        "[Window] [int] NULL DEFAULT(1)," +
                        "[Every] [bit] NULL," +
                        "[First] [bit] NULL," +
                        "[Second] [bit] NULL," +
                        "[Third] [bit] NULL," +
                        "[Fourth] [bit] NULL," +
                        "[Fifth] [bit] NULL," +
                        "[Sun] [bit] NULL," +
                        "[Mon] [bit] NULL," +
                        "[Tue] [bit] NULL," +
                        "[Wed] [bit] NULL," +
                        "[Thu] [bit] NULL," +
                        "[Fri] [bit] NULL," +
                        "[Sat] [bit] NULL," +
                        "[StoreMethod] [int] NULL," +
                        "[Permanent] [bit] NULL," +
                        "[PurgeDays] [int] NULL," +
                        "[SizeLimit] [bigint] NULL," +
                        "[SetsOnServer] [int] NULL DEFAULT(3)," +
                        "[CompLevel] [int] NULL DEFAULT(6)," +
                        "[EncryptMethod] [int] NULL," +
                    "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query13
                // SetNames.ID is a plain int key, not an identity, so copy_SetNames writes the IDs
                // directly. DStatus is the one column its INSERT leaves out, so that column stays
                // NULL.
                Query13 = "CREATE TABLE [dbo].[SetNames](" +
                            "[ID] [int] NOT NULL," +
                            "[Name] [nvarchar](255) NOT NULL," +
                            "[BUType] [int] NULL DEFAULT(1)," +
                            "[AutoSelect] [bit] NULL," +
                            "[SQLInstance] [nvarchar](255) NULL," +
                            "[SQLUser] [nvarchar](255) NULL," +
                            "[SQLPass] [nvarchar](255) NULL," +
                            "[RStatus] [int] NULL," +
                            "[DStatus] [int] NULL," +
                            "[PSQLInstance] [nvarchar](255) NULL," +
                            "[PSQLPort] [nvarchar](50) NULL," +
                            "[PSQLUser] [nvarchar](255) NULL," +
                            "[PSQLPass] [nvarchar](255) NULL," +
                            "[MySQLInstance] [nvarchar](255) NULL," +
                            "[MySQLPort] [nvarchar](50) NULL," +
                            "[MySQLUser] [nvarchar](255) NULL," +
                            "[MySQLPass] [nvarchar](255) NULL," +
                            "[PType] [int] NULL," +
                            "[ODAccessToken] [nvarchar](MAX) NULL," +
                            "[OneDriveClientID] [nvarchar](255) NULL," +
                            "[OneDriveClientSecret] [nvarchar](255) NULL," +
                            "[OneDriveTenantID] [nvarchar](255) NULL," +
                            "[OneDriveUserID] [nvarchar](255) NULL," +
                            "[IsOneDriveCorporateAccount] [nvarchar](50) NULL," +
                            "[OneDriveUserRootFolder] [nvarchar](255) NULL," +
                            "[OneDriveSharePointSiteID] [nvarchar](255) NULL," +
                            "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query14
                Query14 = "CREATE TABLE [dbo].[SetNamesDflt](" +
                            "[ID] [int] NOT NULL," +
                            "[Name] [nvarchar](255) NOT NULL," +
                            "[BUType] [int] NULL DEFAULT(1)," +
                            "[AutoSelect] [bit] NULL," +
                        "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query15
                // PauseSchedule declares every column NOT NULL and sets no defaults. A source row
                // with a null in any of them makes the bulk copy of this table fail into
                // TransferData's catch.
                Query15 = "CREATE TABLE [dbo].[PauseSchedule](" +
                            "[ID] [bigint] IDENTITY(1,1) NOT NULL," +
                            "[SetNameID] [int] NOT NULL," +
                            "[RescheduleDate] [datetime] NOT NULL," +
                            "[Frequency] [int] NOT NULL," +
                            "[Periods] [VARCHAR](255) NOT NULL," +
                            "[Days] [VARCHAR](255) NOT NULL," +
                            "[Break1] [bit] NOT NULL," +
                            "[Break1Pause] [datetime] NOT NULL," +
                            "[Break1Resume] [datetime] NOT NULL," +
                            "[Break2] [bit] NOT NULL," +
                            "[Break2Pause] [datetime] NOT NULL," +
                            "[Break2Resume] [datetime] NOT NULL," +
                            "[Status] [bit] NOT NULL," +
                            "[CreationDate] [datetime] NOT NULL," +
                            "[UpdatedDate] [datetime] NOT NULL," +
                        "PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query16
                // Split_Data.CatID is a foreign key to Catalog(ID), so this table must be created
                // after Catalog. Bulk copy without the CheckConstraints option does not check the
                // key while loading.
                Query16 = "CREATE TABLE [dbo].[Split_Data]("+
                              "[SplitID] [BIGINT] IDENTITY(1,1) NOT NULL," +
                              "[CatID] [BIGINT] NULL FOREIGN KEY REFERENCES Catalog(ID)," +
                              "[SplitName] nvarchar(255) NULL," +
                              "[StoreName] nvarchar(255) NULL," +
                              "[SplitSize] [BIGINT] NULL," +
                              "[SplitType] Varchar(5) NULL," +
                              "[CreatedDate] varchar(30) NULL," +
                              "[RStatus] [int] NULL," +
                              "[GoogleDriveFileID] nvarchar(255) NULL,"+
                              "[OneDriveFileID] nvarchar(255) NULL,"+
                              "PRIMARY KEY (SplitID)) ON [PRIMARY]";
                #endregion

                #region Table Query17
                // CloudDrive is filled by copy_CloudDrive row by row, keeping CloudID through
                // IDENTITY_INSERT.
                Query17 = "CREATE TABLE [dbo].[CloudDrive]([CloudID] [int] IDENTITY(1,1) NOT NULL,[CloudType] [int] NOT NULL,[SetID] [int] NOT NULL,[AccessKey] [VARCHAR](255) NOT NULL,[SecretKey] [VARCHAR](255) NULL,[BucketName] [VARCHAR](255) NULL,[Region] [VARCHAR](255) NULL,[RootFolder] [VARCHAR](255) NULL,[VersionNo] [VARCHAR](255) NULL,[Status] [int] NOT NULL,[CreatedDate] [datetime] NULL,[UpdatedDate] [datetime] NULL,[GDriveJsonFile] [VARCHAR](1500) NULL,[GDriveJsonText] [VARCHAR](1500) NULL,[Dropbox_RedirectUri] [VARCHAR](255) NULL,[Dropbox_RefreshToken] [nvarchar](max) NULL,[Dropbox_AccessToken] [nvarchar](max) NULL,PRIMARY KEY (CloudID)) ON [PRIMARY]";
                #endregion

                #region Table Query18
                // BBCatalog, ErrorHandling and HyperVCatalog each have their own identity key
                // column, matching the ORDER BY columns PerformBulkCopy uses when reading them.
                Query18 = "CREATE TABLE [dbo].[BBCatalog]([BBCatID] [BIGINT] IDENTITY(1,1) NOT NULL,[DateStamp] [datetime] NULL,[FileName] nvarchar(1000) NULL,[SetNameID] [int] NULL,[FileCount] [int] NULL,[FileSize] [BIGINT] NULL,[Status] [int] NULL,[LastBaseName] nvarchar(1000) NULL,PRIMARY KEY (BBCatID)) ON [PRIMARY]";
                #endregion

                #region Table Query19
                Query19 = "CREATE TABLE [dbo].[ErrorHandling]([ID] [BIGINT] IDENTITY(1,1) NOT NULL,[DateStamp] [datetime] NULL,[SetNameID] [int] NULL,[ErrorMsg] nvarchar(Max) NULL,[ErrorCode] nvarchar(255) NULL,[Status] [int] NULL,PRIMARY KEY (ID)) ON [PRIMARY]";
                #endregion

                #region Table Query20

                Query20 = "CREATE TABLE [HyperVCatalog]([HyperVCatID] [BIGINT] IDENTITY(1,1) NOT NULL,[StartDateStamp] [datetime] NULL,[EndDateStamp] [datetime] NULL,[HyperVName] nvarchar(1000) NULL,[SetNameID] [int] NULL,[FileCount] [BIGINT] NULL,[FullRefID] [BIGINT] NULL,[FileSize] [BIGINT] NULL,[IsDifferential] [BIT] NULL DEFAULT(0),[Status] [int] NULL,PRIMARY KEY (HyperVCatID)) ON [PRIMARY]";

				#endregion

				// The order here is the creation order. It mirrors the table-name list in
				// PerformBulkCopy, and both must be extended together when a table is added.
				string[] aTableNames = {Query1, Query2, Query3, Query4, Query5, Query6, Query7, Query8, Query9, Query10,
                                       Query11, Query12, Query13, Query14, Query15, Query16, Query17, Query18, Query19 , Query20};

                aTables = aTableNames;
                aTableNames = null;
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// View queries for Sqlserver database
        /// </summary>
        private void getViewQueries()
        {
            // Builds twelve CREATE VIEW statements in dependency order and stores them in aViews;
            // each view selects only from tables or views created before it.
            try
            {
                string Query1, Query2, Query3, Query4, Query5, Query6, Query7, Query8, Query9, Query10, Query11, Query12;
                // CatalogSummary totals Catalog per set and extension. For example, three rows for
                // set 5 and extension 001 with OrigSize 10, 20 and 30 give one row with
                // CountOfFile 3 and SumOfOrigSize 60.
                Query1 = "CREATE VIEW CatalogSummary AS " +
                             "SELECT Catalog.SetNameID AS SetNameID, Catalog.Extension AS Extension, Count(Catalog.[File]) AS CountOfFile, Sum(Catalog.OrigSize) AS SumOfOrigSize, Sum(Catalog.PrepSize) AS SumOfPrepSize " +
                             "FROM [Catalog] GROUP BY Catalog.SetNameID, Catalog.Extension ";
                Query2 = "CREATE VIEW FullBackupAudit AS SELECT BackupAudit.*, SetNames.Name, SetNames.BUType FROM SetNames INNER JOIN BackupAudit ON SetNames.ID = BackupAudit.SetNameID";
                // MismatchCatalogAudit keeps the summary groups that have no BackupAudit row for
                // the same set and extension: the RIGHT JOIN keeps every summary row, and the IS
                // NULL filter drops those that matched.
                Query3 = "CREATE VIEW MismatchCatalogAudit AS " +
                             "SELECT CatalogSummary.SetNameID, CatalogSummary.Extension, CatalogSummary.CountOfFile, CatalogSummary.SumOfOrigSize, CatalogSummary.SumOfPrepSize, FullBackupAudit.Status " +
                             "FROM FullBackupAudit RIGHT JOIN CatalogSummary ON (FullBackupAudit.SetNameID = CatalogSummary.SetNameID) AND (FullBackupAudit.Extension = CatalogSummary.Extension) WHERE (((FullBackupAudit.SetNameID) Is Null)) ";
                // CatalogMismatchMap narrows the mismatches further to those whose extension
                // appears in no audit row at all, matching on extension only.
                Query4 = "CREATE VIEW CatalogMismatchMap AS " +
                             "SELECT MismatchCatalogAudit.SetNameID, MismatchCatalogAudit.Extension, MismatchCatalogAudit.CountOfFile, MismatchCatalogAudit.SumOfOrigSize, MismatchCatalogAudit.SumOfPrepSize, MismatchCatalogAudit.Status, FullBackupAudit.SetNameID AS FBA_SetNameID, FullBackupAudit.Extension AS FBA_Extension " +
                             "FROM MismatchCatalogAudit LEFT JOIN FullBackupAudit ON MismatchCatalogAudit.Extension = FullBackupAudit.Extension WHERE FullBackupAudit.Extension Is Null";
                Query5 = "CREATE VIEW CatalogMismatchMapReversed AS " +
                             "SELECT MismatchCatalogAudit.SetNameID, MismatchCatalogAudit.Extension, MismatchCatalogAudit.CountOfFile, MismatchCatalogAudit.SumOfOrigSize, MismatchCatalogAudit.SumOfPrepSize, MismatchCatalogAudit.Status, FullBackupAudit.SetNameID AS FBA_SetNameID, FullBackupAudit.Extension AS FBA_Extension " +
                             "FROM MismatchCatalogAudit RIGHT JOIN FullBackupAudit ON MismatchCatalogAudit.Extension = FullBackupAudit.Extension WHERE MismatchCatalogAudit.SetNameID Is Not Null";
                // OrigName is LongPaths.LongPath when the catalog row has a long path, and
                // Filename otherwise. With LongPath null, the inner IsNull yields an empty string,
                // so OrigName is just Filename.
                Query6 = "CREATE VIEW FullCatalog AS " +
                             "SELECT Catalog.ID, Catalog.DateStamp, Catalog.SetNameID, Catalog.Extension, Catalog.[File], Catalog.[Restore],Catalog.[Delete], Catalog.Status, Catalog.Attributes, Catalog.Filename, Catalog.StoreMethod, Catalog.StoreName, Catalog.LongPathID, Catalog.OrigSize, Catalog.PrepSize, " +
                             "Catalog.TrfResult, Catalog.PrepResult, Catalog.Patch, Catalog.FullPFolder, LongPaths.LongPath, IsNull(LongPaths.LongPath, (Catalog.[Filename] + IsNull(LongPaths.LongPath, ''))) AS OrigName, SetNames.Name AS SetName, Catalog.SubFolder, Catalog.EncryptMethod, Catalog.Plugin, Catalog.ModifiedDate, Catalog.PatchName, Catalog.DependentFolder, Catalog.BackupLocation, Catalog.LPathID " +
                             "FROM SetNames INNER JOIN (LongPaths RIGHT JOIN [Catalog] ON LongPaths.PathID = Catalog.LongPathID) ON SetNames.ID = Catalog.SetNameID ";
                Query7 = "CREATE VIEW FullCatalogBySet AS " +
                             "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore],FullCatalog.[Delete], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.[Filename], FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, " +
                             "FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, IsNull(LongPaths.LongPath, (FullCatalog.[Filename] + IsNull(LongPaths.LongPath, ''))) AS OrigName, SetNames.[Name] AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation " +
                             "FROM SetNames INNER JOIN (LongPaths RIGHT JOIN FullCatalog ON LongPaths.PathID = FullCatalog.LongPathID) ON SetNames.ID = FullCatalog.SetNameID ";
                Query8 = "CREATE VIEW FullCatalogLatest AS " +
                             "SELECT TOP 1 FullCatalog.OrigName AS OrigName, (FullCatalog.DateStamp) AS DateStamp, (FullCatalog.ID) AS ID, (FullCatalog.SetNameID) AS SetNameID, (FullCatalog.Extension) AS Extension, (FullCatalog.[File]) AS [File], (FullCatalog.[Restore]) AS [Restore],(FullCatalog.[Delete]) AS [Delete], " +
                             "(FullCatalog.Status) AS Status, (FullCatalog.Attributes) AS Attributes, (FullCatalog.Filename) AS Filename, (FullCatalog.StoreMethod) AS StoreMethod, (FullCatalog.StoreName) AS StoreName, (FullCatalog.LongPathID) AS LongPathID, (FullCatalog.SetName) AS SetName, (FullCatalog.SubFolder) AS SubFolder, " +
                             "(FullCatalog.EncryptMethod) AS EncryptMethod, (FullCatalog.Patch) AS Patch, Plugin, (FullCatalog.FullPFolder) AS FullPFolder, (FullCatalog.ModifiedDate) AS ModifiedDate, PatchName, DependentFolder, (FullCatalog.BackupLocation) AS BackupLocation, FullCatalog.LPathID " +
                             "FROM FullCatalog ORDER BY FullCatalog.DateStamp DESC ";
                // SQL Server accepts ORDER BY in a view only together with TOP, so
                // FullCatalogLatest returns the single FullCatalog row with the latest DateStamp.
                Query8 = "CREATE VIEW FullCatalogLatest AS " +
                             "SELECT TOP 1 * " +
                             "FROM FullCatalog ORDER BY FullCatalog.DateStamp DESC ";
                Query9 = "CREATE VIEW FullCatalogLatestBySet AS " +
                             "SELECT TOP 1 FullCatalogBySet.OrigName AS OrigName, FullCatalogBySet.DateStamp AS DateStamp, FullCatalogBySet.ID AS ID, FullCatalogBySet.SetNameID AS SetNameID, FullCatalogBySet.Extension AS Extension, FullCatalogBySet.[File] AS [File], FullCatalogBySet.[Restore] AS [Restore],FullCatalogBySet.[Delete] AS [Delete], " +
                             "FullCatalogBySet.Status AS Status, FullCatalogBySet.Attributes AS Attributes, FullCatalogBySet.[Filename] AS [Filename], FullCatalogBySet.StoreMethod AS StoreMethod, FullCatalogBySet.StoreName AS StoreName, FullCatalogBySet.LongPathID AS LongPathID, FullCatalogBySet.SetName AS SetName, FullCatalogBySet.SubFolder AS SubFolder, " +
                             "FullCatalogBySet.EncryptMethod AS EncryptMethod " +
                             "FROM FullCatalogBySet ORDER BY FullCatalogBySet.DateStamp DESC";
                // OrphanedCatalogMap joins the mismatches on both set and extension, whereas
                // CatalogMismatchMap matches on extension only.
                Query10 = "CREATE VIEW OrphanedCatalogMap AS " +
                             "SELECT MismatchCatalogAudit.SetNameID, MismatchCatalogAudit.Extension, MismatchCatalogAudit.CountOfFile, MismatchCatalogAudit.SumOfOrigSize, MismatchCatalogAudit.SumOfPrepSize, MismatchCatalogAudit.Status, FullBackupAudit.SetNameID AS NullSetID, FullBackupAudit.Extension AS NullExtension " +
                             "FROM MismatchCatalogAudit LEFT JOIN FullBackupAudit ON (MismatchCatalogAudit.SetNameID = FullBackupAudit.SetNameID) AND (MismatchCatalogAudit.Extension = FullBackupAudit.Extension) WHERE FullBackupAudit.Extension Is Null";
                // Max(DateStamp) and Max(ID) are computed independently per OrigName. For a name
                // with rows (ID 7, newer date) and (ID 9, older date), the view reports ID 9 with
                // the newer date.
                Query11 = "CREATE VIEW qryGetLatest AS " +
                             "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog GROUP BY FullCatalog.OrigName";
                Query12 = "CREATE VIEW qryGetLatestBySet AS " +
                             "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.[ID]) AS [ID] From FullCatalogBySet GROUP BY FullCatalogBySet.OrigName ";

                // Array order is creation order. FullCatalog must come before FullCatalogBySet,
                // FullCatalogLatest and qryGetLatest, and MismatchCatalogAudit must come before
                // the three map views that read it.
                string[] aViewNames = {Query1, Query2, Query3, Query4, Query5, Query6, Query7, Query8, 
                                                   Query9, Query10, Query11, Query12 };

                aViews = aViewNames;
                aViewNames = null;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Creates the table in the sql server database if it does not exists
        /// </summary>
        /// <param name="TName">Table name</param>
        /// <param name="ConString">connection string for creating the table</param>
        public void CreateTable(string TName, string ConString, string sQuery)
        {
            // Creates a table with a fixed column layout under the given name and runs it with no
            // timeout. Right brackets in the name are doubled, and any failure is discarded, so
            // the caller gets no signal either way.
            try
            {
                string Query1;

                Query1 = "CREATE TABLE [dbo].['" + TName.Replace("]", "]]") + "']([ID] [int] IDENTITY(1,1) NOT NULL,[DateTime] [date] NOT NULL,[BarCode] [nvarchar](max) NOT NULL,[ArtNumber] [nvarchar](max) NOT NULL,[ProductName] [nvarchar](50) NOT NULL,[Quantity] [int] NOT NULL,[SelfPrice] [decimal](18, 2) NOT NULL,[Price] [decimal](18, 2) NOT NULL,[Disccount] [int] NULL,[Comment] [nvarchar](max) NULL,CONSTRAINT ['" + TName.Replace("]", "]]") + "'] PRIMARY KEY CLUSTERED ([ID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]";
                using (SqlCommand scom = new SqlCommand(Query1, new SqlConnection(ConString)))
                {
                    scom.Connection.Open();
                    scom.CommandTimeout = 0;
                    scom.ExecuteNonQuery();
                    scom.Connection.Close();
                }

            }
            catch (Exception ex) { }
        }

        private string getRecordsCount(string sConnSource, string sDestConn, string sTblName)
        {
            // Counts rows in the same table on both sides and returns Table(source - destination);
            // the same text is kept in sRecCount. It runs after every batch, so for a paged table
            // the destination count grows: 450000 source rows after the first 200000-row batch
            // give Catalog(450000 - 200000); .
            int iCount = 0;
            try
            {
                using (OleDbConnection cn = new OleDbConnection(sConnSource))
                {
                    OleDbCommand myCommand = new OleDbCommand("SELECT COUNT(*) FROM [" + sTblName + "]", cn);
                    cn.Open();
                    // The casts rely on COUNT(*) coming back as a 32-bit integer from both Jet and
                    // SQL Server.
                    iCount = (int)myCommand.ExecuteScalar();
                }

                sRecCount = sTblName + "(" + Convert.ToString(iCount);

                using (SqlConnection cn = new SqlConnection(sDestConn))
                {
                    SqlCommand myCommand = new SqlCommand("SELECT COUNT(*) FROM [" + sTblName + "]", cn);
                    myCommand.CommandTimeout = 0;
                    cn.Open();
                    iCount = (int)myCommand.ExecuteScalar();
                }
                sRecCount = sRecCount + " - " + Convert.ToString(iCount) + "); ";
            }
            catch (Exception ex) { lblError.Text = " Erro in Count - " + ex.Message.ToString(); }

            // On failure, the returned text is whatever sRecCount already held, possibly with only
            // the source half filled in.
            return sRecCount;
        }

        /// <summary>
        /// Performs bulkcopy operation from one database to another database
        /// </summary>
        /// <param name="sConnSource">Source database connection string</param>
        /// <param name="sDestConn">SQL server database connection string</param>
        private bool PerformBulkCopy(string sConnSource, string sDestConn)
        {
            // Copies each table from the source file to the target in a fixed order, choosing a
            // read plan per table. Returns true when the loop reaches its end, and false only when
            // an exception escapes to the outer catch.
            bool bIsSuccess = false;
            string sTblName = "";
			string sQry = "";

            DataSet dsDatabase = new DataSet();

            try
            {
                // The text 0 means the maximum page of 200000, and larger values are capped at
                // 200000.
                if (txtRowsPerBatch.Text == "0")
                    iRowsPerBatch = 200000;
                else
                    iRowsPerBatch = Convert.ToInt32(txtRowsPerBatch.Text.Trim());

                if (iRowsPerBatch > 200000)
                    iRowsPerBatch = 200000;

                // The list and order match the CREATE TABLE array. The branching below compares
                // names in upper case, so casing here matters only for the DataSet table name and
                // for TransferData, which compares LongPaths, LongPaths256 and CloudDrive exactly.
                string[] aTableName = {"BackupAudit", "BackupAuditLog", "Backupset", "BackupsetDflt", "Catalog",
                                       "HostCatalog", "LongPaths", "LongPaths256", "Patch", "Preferences", "Schedule",
                                       "ScheduleDflt", "SetNames", "SetNamesDflt", "PauseSchedule", "Split_Data","CloudDrive","BBCatalog","ErrorHandling","HyperVCatalog" };

                //Open connection
                foreach (string aName in aTableName)
                {
                    // The work runs on the UI thread, so Refresh forces the progress text to paint
                    // before the table's read blocks the form.
                    lblProgress.Text = inifile.IniReadValue("DBConvert", "strMSG17", "Copying data from") + " " + aName.ToString() + " . . . ";
                    this.Refresh();
                    sTblName = aName.ToString();
                    log.WriteLog(lblProgress.Text);

                    // One connection per table, opened and closed around each batch; the using
                    // block disposes it when the table is done.
                    using (OleDbConnection cn = new OleDbConnection(sConnSource))
                    {
                        string sQuery = "";
                        if (aName.ToString().ToUpper() == "CATALOG")
                        {
                            // Catalog is read in keyset pages of iRowsPerBatch rows ordered by ID.
                            // With 200000 per page and IDs 1 to 450000, page one ends at 200000,
                            // page two reads ID > 200000 and ends at 400000, and page three
                            // returns 50000 rows, a short page that ends the loop. The cap of 1000
                            // pages allows 200 million rows at that size.
                            for (int iCnt = 0; iCnt < 1000; iCnt++)
                            {
                                if (iCnt == 0)
                                    sQry = "SELECT TOP " + iRowsPerBatch + " * FROM [CATALOG] ORDER BY [ID]";
                                else
                                    sQry = "SELECT TOP " + iRowsPerBatch + " * FROM [CATALOG] WHERE [ID] > " + sQuery + " ORDER BY [ID]";

                                log.WriteLog(aName.ToString() + " table query: " + sQry.ToString());
                                OleDbCommand myCommand = new OleDbCommand(sQry, cn);

                                cn.Open();
                                OleDbDataAdapter da = new OleDbDataAdapter(myCommand);
                                try
                                {
                                    // Fill adds a DataTable named after the source table. Because
                                    // Tables is cleared after every page, Tables[0] is always the
                                    // page just read, and only one page is held in memory.
                                    da.Fill(dsDatabase, sTblName);
                                    if (dsDatabase.Tables[0].Rows.Count > 0)
                                    {
                                        TransferData(dsDatabase.Tables[0], sDestConn, sTblName);

                                        // A short page is the last one. A full page stores its
                                        // last ID, which becomes the lower bound in the next WHERE
                                        // clause.
                                        if (dsDatabase.Tables[0].Rows.Count < iRowsPerBatch)
                                            iCnt = 1000;
                                        else
                                            sQuery = Convert.ToString(dsDatabase.Tables[0].Rows[(dsDatabase.Tables[0].Rows.Count - 1)]["ID"]);
                                    }
                                    else
                                    {
                                        // An empty page ends the loop. For example, with exactly
                                        // 400000 rows, page two is full and page three comes back
                                        // empty.
                                        iCnt = 1000;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // One OleDb error code is logged as a table absent from the
                                    // source file. Other errors are logged with their message, and
                                    // the loop continues.
                                    if (((OleDbException)ex).ErrorCode == -2147217865)
                                    {
                                        log.WriteLog("Table not exists (" + sTblName + ") in source database.");
                                    }
                                    else
                                        log.WriteLog("Error - " + ex.Message.ToString());
                                }
                                // Clearing drops the page before the next read, which keeps memory
                                // use to one page.
                                dsDatabase.Tables.Clear();
                                cn.Close();
                            }
                        }
                        else if (aName.ToString().ToUpper() == "LongPaths256".ToUpper())
                        {
                            // LongPaths256 pages by LPathID with the fixed page size of 5000. For
                            // example, 12000 rows take three reads of 5000, 5000 and 2000.
                            sQuery = "";
                            for (int iCnt = 0; iCnt < 1000; iCnt++)
                            {
                                if (iCnt == 0)
                                    sQry = "SELECT TOP " + iRowsPerBatchLongPath + " * FROM [LongPaths256] ORDER BY [LPathID]";
                                else
                                    sQry = "SELECT TOP " + iRowsPerBatchLongPath + " * FROM [LongPaths256] WHERE [LPathID] > " + sQuery + " ORDER BY [LPathID]";

                                log.WriteLog(aName.ToString() + " table query: " + sQry.ToString());
                                OleDbCommand myCommand = new OleDbCommand(sQry, cn);

                                cn.Open();
                                OleDbDataAdapter da = new OleDbDataAdapter(myCommand);
                                try
                                {
                                    da.Fill(dsDatabase, sTblName);
                                    if (dsDatabase.Tables[0].Rows.Count > 0)
                                    {
                                        TransferData(dsDatabase.Tables[0], sDestConn, sTblName);

                                        if (dsDatabase.Tables[0].Rows.Count < iRowsPerBatchLongPath)
                                            iCnt = 1000;
                                        else
                                            sQuery = Convert.ToString(dsDatabase.Tables[0].Rows[(dsDatabase.Tables[0].Rows.Count - 1)]["LPathID"]);
                                    }
                                    else
                                        iCnt = 1000;
                                }
                                catch (Exception ex)
                                {
                                    if (((OleDbException)ex).ErrorCode == -2147217865)
                                        log.WriteLog("Table not exists (" + sTblName + ") in source database.");
                                    else
                                        log.WriteLog("Error - " + ex.Message.ToString());
                                }
                                dsDatabase.Tables.Clear();
                                cn.Close();
                            }
                        }
                        else if (aName.ToString().ToUpper() == "Patch".ToUpper())
                        {
                            // Patch pages by CatalogID with iRowsPerBatch; as with Catalog, a
                            // short or empty page ends the loop.
                            sQuery = "";
                            for (int iCnt = 0; iCnt < 1000; iCnt++)
                            {
                                if (iCnt == 0)
                                    sQry = "SELECT TOP " + iRowsPerBatch + " * FROM [Patch] ORDER BY [CatalogID]";
                                else
                                    sQry = "SELECT TOP " + iRowsPerBatch + " * FROM [Patch] WHERE [CatalogID] > " + sQuery + " ORDER BY [CatalogID]";

                                log.WriteLog(aName.ToString() + " table query: " + sQry.ToString());
                                OleDbCommand myCommand = new OleDbCommand(sQry, cn);

                                cn.Open();
                                OleDbDataAdapter da = new OleDbDataAdapter(myCommand);
                                try
                                {
                                    da.Fill(dsDatabase, sTblName);
                                    if (dsDatabase.Tables[0].Rows.Count > 0)
                                    {
                                        TransferData(dsDatabase.Tables[0], sDestConn, sTblName);

                                        if (dsDatabase.Tables[0].Rows.Count < iRowsPerBatch)
                                            iCnt = 1000;
                                        else
                                            sQuery = Convert.ToString(dsDatabase.Tables[0].Rows[(dsDatabase.Tables[0].Rows.Count - 1)]["CatalogID"]);
                                    }
                                    else
                                        iCnt = 1000;
                                }
                                catch (Exception ex)
                                {
                                    if (((OleDbException)ex).ErrorCode == -2147217865)
                                    {
                                        log.WriteLog("Table not exists (" + sTblName + ") in source database.");
                                    }
                                    else
                                        log.WriteLog("Error - " + ex.Message.ToString());
                                }
                                dsDatabase.Tables.Clear();
                                cn.Close();
                            }
                        }
                        else
                        {
                            // All other tables are read whole in one query. BackupAudit and
                            // Preferences are read without ORDER BY, and the rest are ordered by
                            // their identity or key column.
                            if (aName.ToString().ToUpper() == "BackupAudit".ToUpper())                        
                                sQry = "SELECT * FROM [" + aName.ToString() + "]";                            
                            else if (aName.ToString().ToUpper() == "Preferences".ToUpper())                            
                                sQry = "SELECT * FROM [" + aName.ToString() + "]";
                            else if (aName.ToString().ToUpper() == "CloudDrive".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [CloudID]";
                            else if (aName.ToString().ToUpper() == "HostCatalog".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [RcdID]";
                            else if (aName.ToString().ToUpper() == "LongPaths".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [PathID]";
                            else if (aName.ToString().ToUpper() == "Split_Data".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [SplitID]";
                            else if (aName.ToString().ToUpper() == "BBCatalog".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [BBCatID]";
                            else if (aName.ToString().ToUpper() == "ErrorHandling".ToUpper())
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [ID]";		
							else if (aName.ToString().ToUpper() == "HyperVCatalog".ToUpper())
								sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [HyperVCatID]";
							else
                                sQry = "SELECT * FROM [" + aName.ToString() + "] ORDER BY [ID]";

                            log.WriteLog(aName.ToString() + " table query: " + sQry.ToString());
                            OleDbCommand myCommand = new OleDbCommand(sQry, cn);

                            cn.Open();
                            OleDbDataAdapter da = new OleDbDataAdapter(myCommand);
                            try
                            {
                                da.Fill(dsDatabase, sTblName);
                                // An empty source table still yields a DataTable with its columns
                                // and no rows, which TransferData copies as zero rows.
                                TransferData(dsDatabase.Tables[0], sDestConn, sTblName);
                            }
                            catch (Exception ex)
                            {
                                if (((OleDbException)ex).ErrorCode == -2147217865)
                                {
                                    log.WriteLog("Table not exists (" + sTblName + ") in source database.");
                                }
                                else
                                    log.WriteLog("Error - " + ex.Message.ToString());
                            }
                            dsDatabase.Tables.Clear();
                            cn.Close();
                        }
                    }
                    // Each finished table, whether or not its copy succeeded, widens the custom
                    // bar by 32 pixels and marks the loop as having reached this point.
                    lblpbr.Width += 32;
                    bIsSuccess = true;
                }
            }
            catch (Exception ex)
            {
                // Reached when something outside the per-page handlers fails, such as opening the
                // source connection. The loop stops, so later tables are not copied, and the table
                // name and message are appended to lblError.
                bIsSuccess = false;
                dsDatabase.Tables[0].Clear();
                ++lngExcpCount;
                this.lblError.Text += sTblName + " --> " + ex.Message.ToString();
                log.WriteLog("Error PerformBulkCopy() - " + this.lblError.Text);
            }
            // The bar is trimmed by 4 pixels once the loop ends, on either path.
            lblpbr.Width = lblpbr.Width - 4;
            return (bIsSuccess);
        }

        /// <summary>
        /// Performs data transfer to the specified database
        /// </summary>
        /// <param name="dt">Data</param>
        /// <param name="sDestConn">connection string</param>
        /// <param name="sTableName">Table to where the data to be copied</param>
        private void TransferData(DataTable dt, string sDestConn, string sTableName)
        {
            // Writes one DataTable into the target table. Five tables go through row-by-row INSERT
            // helpers and the rest through SqlBulkCopy; after either, the source and target row
            // counts are logged.
            SqlConnection destinationConnection = null;
            SqlBulkCopy s_bulkCopy = null;

            // The reader is created before the try so the catch can hand it to
            // GetBulkCopyFailedData.
            IDataReader idr = dt.CreateDataReader();

            try
            {
                log.WriteLog("Calling TransferData()...");
                // The trusted-connection keyword is added only to this local copy of the string;
                // sConnString_SQLDB, used for the counts, is unchanged.
                if (rbUseWindowsAuthentication.Checked)
                    sDestConn = sDestConn + ";TRUSTED_CONNECTION = TRUE";

                // LongPaths, LongPaths256 and CloudDrive are matched with exact casing, while
                // BackupAudit and SetNames are matched ignoring case.
                if (sTableName == "LongPaths")
                {
                    copy_LongPaths(dt, sDestConn);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                }
                else if (sTableName == "LongPaths256")
                {
                    copy_LongPaths256(dt, sDestConn);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                }
                else if (sTableName == "CloudDrive")
                {
                    copy_CloudDrive(dt, sDestConn);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                }
                else if (sTableName.ToLower() == "BackupAudit".ToLower())
                {
                    copy_BackupAudit(dt, sDestConn);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                }
                else if (sTableName.ToLower() == "SetNames".ToLower())
                {
                    copy_SetNames(dt, sDestConn);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                }
                else
                {
                    // SqlBulkCopy is built from a connection string and opens its own connection.
                    // destinationConnection is opened here for the state check in finally and for
                    // the string passed in the catch.
                    destinationConnection = new SqlConnection(sDestConn);
                    destinationConnection.Open();
                    // KeepIdentity writes the source identity values instead of new ones. This
                    // keeps references such as Catalog.LongPathID to LongPaths.PathID and
                    // Split_Data.CatID to Catalog.ID valid.
                    s_bulkCopy = new SqlBulkCopy(destinationConnection.ConnectionString, SqlBulkCopyOptions.KeepIdentity);
                    s_bulkCopy.DestinationTableName = sTableName;
                    s_bulkCopy.BulkCopyTimeout = 0;
                    // BulkCopyTimeout 0 removes the time limit. BatchSize 10000 sends a 200000-row
                    // page in 20 batches, each committed on its own.
                    s_bulkCopy.BatchSize = 10000;

                    // Every source column is mapped to a target column of the same name. A source
                    // column absent from the CREATE TABLE makes WriteToServer throw, and the table
                    // lands in the catch.
                    foreach (var columnName in dt.Columns)
                        s_bulkCopy.ColumnMappings.Add(columnName.ToString(), columnName.ToString());

                    s_bulkCopy.WriteToServer(idr);
                    sRecCount = getRecordsCount(sConnString_AccessDB, sConnString_SQLDB, sTableName);
                    log.WriteLog("Records count - " + sRecCount);
                    s_bulkCopy.Close();
                }
            }
            catch (Exception ex)
            {
                var internalBulkCopyFailed = false;

                // Walks the exception and its inner exceptions looking for a SqlException whose
                // message mentions a constraint.
                for (var e = ex; e != null; e = e.InnerException)
                {
                    if (e is SqlException && e.Message.Contains("constraint"))
                    {
                        internalBulkCopyFailed = true;
                        break;
                    }
                }

                if (internalBulkCopyFailed)
                    GetBulkCopyFailedData(destinationConnection.ConnectionString, sTableName, idr);

                // The table counts as one exception, and lblError is replaced with this table's
                // message rather than appended to.
                ++lngExcpCount;
                this.lblError.Text = " " + sTableName + " --> " + ex.Message.ToString();
                log.WriteLog("Error in TransferData() - " + this.lblError.Text);
            }
            finally
            {
                if (destinationConnection != null && destinationConnection.State == ConnectionState.Open)
                {
                    idr.Close();
                    destinationConnection.Close();
                }
            }
        }

        ///
        /// Retrieves data from the provided data reader that caused the <see cref="SqlBulkCopy"/> one or
        /// more <see cref="SqlBulkCopy.WriteToServer(IDataReader)"/> method to fail due to internal instance
        /// of <see cref="SqlException"/> being thrown from a constraint.
        ///         
        public static string GetBulkCopyFailedData(string connectionString, string tableName, IDataReader dataReader)
        {
            // Replays the reader's remaining rows one at a time into the table with
            // CheckConstraints, inside a transaction that is always rolled back, and returns a
            // report of each failing row. A failing row produces a line Error: with the server
            // message, a line Row data:, then one tab-indented line per column such as Column ID -
            // [42].
            var failedData = new StringBuilder("Bulk copy failures:" + Environment.NewLine);

            SqlConnection connection = null;
            SqlTransaction transaction = null;
            SqlBulkCopy bulkCopy = null;
            DataTable tempTable = new DataTable();

            try
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
                transaction = connection.BeginTransaction();
                // CheckConstraints makes the server check constraints for each write, so a failing
                // row throws on its own WriteToServer call and the loop moves on to the next row.
                bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.CheckConstraints, transaction);
                bulkCopy.DestinationTableName = tableName;

                var schemaTable = dataReader.GetSchemaTable();

                // The one-row buffer gets one column per reader column, with name and type taken
                // from the schema table.
                foreach (DataRow row in schemaTable.Rows)
                    tempTable.Columns.Add(new DataColumn(row["ColumnName"].ToString(), (System.Type)row["DataType"]));

                var values = new object[dataReader.FieldCount];

                while (dataReader.Read())
                {
                    // Clearing before each load keeps exactly one row, so Rows[0] in the catch is
                    // the row that failed.
                    tempTable.Rows.Clear();
                    dataReader.GetValues(values);
                    // LoadDataRow with acceptChanges true adds the values as an unchanged row.
                    // WriteToServer(DataTable) sends every row that is not deleted, so this row is
                    // sent.
                    tempTable.LoadDataRow(values, true);

                    try
                    {

                        bulkCopy.WriteToServer(tempTable);
                    }
                    catch (Exception ex)
                    {
                        var dataRow = tempTable.Rows[0];

                        failedData.AppendFormat("Error: {0}{1}",
                                                ex.Message,
                                                Environment.NewLine);

                        failedData.AppendFormat("Row data: {0}", Environment.NewLine);

                        foreach (DataColumn column in tempTable.Columns)
                        {
                            failedData.AppendFormat("\tColumn {0} - [{1}]{2}",
                                                    column.ColumnName,
                                                    dataRow[column.ColumnName].ToString(),
                                                    Environment.NewLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-row handler is rethrown, wrapped in a new exception
                // that keeps the cause as its inner exception.
                throw new Exception(
                    "Unable to document SqlBulkCopy errors. See inner exceptions for details.",
                    ex);
            }
            finally
            {
                // Rollback undoes every row that did go in, so this method leaves the table as it
                // found it.
                if (transaction != null)
                    transaction.Rollback();

                // Close the connection if it is still open, as we may have exited due to exception
                if (connection.State != ConnectionState.Closed)
                    connection.Close();
            }

            return failedData.ToString();
        }

        /// <summary>
        /// Getting server and all its SQL Instance name
        /// </summary>
        private void getInstanceName()
        {
            // Builds the list of named SQL Server instances on this machine from the network
            // enumeration. Rows whose InstanceName is not a string, or whose ServerName is another
            // machine, are deleted; the rest get ServerInstance, so ServerName PC1 and
            // InstanceName SQLEXPRESS give PC1\SQLEXPRESS.
            string strMachineName = Environment.MachineName;
            DataTable dtInstances = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();

            // The extra column is added before the loop so that matching rows can be filled in
            // place.
            DataColumn dCol = new DataColumn("ServerInstance", System.Type.GetType("System.String"));
            dtInstances.Columns.Add(dCol);

            try
            {
                log.WriteLog("Loading getInstanceName()...");
                for (int i = 0; i < dtInstances.Rows.Count; i++)
                {
                    if (!(dtInstances.Rows[i]["InstanceName"] is String))
                    {
                        dtInstances.Rows[i].Delete();
                        // After a delete, the index steps back so the same position is examined
                        // again.
                        --i;
                    }
                    else if (!(strMachineName == dtInstances.Rows[i]["ServerName"].ToString()))
                    {
                        dtInstances.Rows[i].Delete();
                        --i;
                    }
                    else
                        dtInstances.Rows[i]["ServerInstance"] = Convert.ToString(dtInstances.Rows[i]["ServerName"]) + "\\" + Convert.ToString(dtInstances.Rows[i]["InstanceName"]);
                }
                dtSQLInstance = dtInstances;
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Updates the newly assigned database in to registry
        /// </summary>
        private void UpdateRegKeys()
        {
            // Points the application's Settings key under HKLM\SOFTWARE at the new database:
            // DBType 1, the database name, the server box text, and the credential boxes, which
            // hold empty text under Windows authentication. Nothing is written unless lblError is
            // empty, so error text left by any earlier step skips all five writes.
            try
            {
                log.WriteLog("CALLING UpdateRegKeys() . . . - " + lblError.Text);
                if (lblError.Text == "")
                {
                    WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", "DBType", "1");
                    WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", "DBName", sSQLDBName);
                    WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", "DBServer", cmbServerName.Text);
                    WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", "DBUser", txtUsername.Text);
                    WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", "DBPass", txtPassword.Text);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error in UpdateRegKeys() - " + ex.Message.ToString());
                // WriteRegistry catches its own errors, so this catch handles failures from the
                // surrounding calls, such as the log write.
                bUpdateRegisry = false;
            }
        }

        /// <summary>
        /// Reads the value of the specified registry key
        /// </summary>
        /// <param name="Path">path</param>
        /// <param name="Key">key</param>
        /// <returns>value</returns>
        public string GetRegKeyValue(string Path, string Key)
        {

            // Looks under SOFTWARE\<Path> in HKLM first. When that yields no text, it tries
            // SOFTWARE\Wow6432Node\<Path>, where 64-bit Windows places a 32-bit program's keys.
            // Returns empty text when neither location has the value.
            string val = "";
            try
            {
                val = ReadRegistry(Registry.LocalMachine, @"SOFTWARE\" + Path, Key);
                if (val == "" || val == null)
                {
                    val = ReadRegistry(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + "" + Path + "", Key);
                }
            }

            catch (Exception ex)
            {
                val = "";
            }
            return val;
        }

        /// <summary>
        /// A missing key makes OpenSubKey return null and the GetValue call throw. A missing value
        /// returns null, which Convert.ToString turns into empty text. Both cases end with empty
        /// text.
        /// </summary>
        public static string ReadRegistry(RegistryKey node, string nodepath, string keyname)
        {
            string strVal = "";
            try
            {
                RegistryKey rk = node.OpenSubKey(nodepath);
                strVal = Convert.ToString(rk.GetValue(keyname));
            }
            catch
            {
                strVal = "";
            }
            return strVal;
        }

        /// <summary>
        /// Runs five server statements through the master connection, each with its own connection
        /// and catch, so one failure is logged and the others still run. They set recovery model
        /// SIMPLE and AUTO_CLOSE OFF on RBBACKUP, set the remote query timeout option to 0, and add
        /// the local system login and the current Windows user to sysadmin.
        /// </summary>
        private void UpdatingSQLPrepCommands(string strMasterConstring, string strRBBACKUPConString)
        {
            string strQry = "";
            string strCurrentUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            // SET Recovery simple for RBBACKUP database
            try
            {
                // The database name is written literally here, so it must match sSQLDBName.
                strQry = "USE [MASTER];ALTER DATABASE [RBBACKUP] SET RECOVERY SIMPLE;";
                try
                {
                    SqlConnection cnn = new SqlConnection(strMasterConstring);
                    SqlCommand comd = new SqlCommand(strQry, cnn);                    
                    log.WriteLog("UpdatingSQLPrepCommands()-1 Query: " + strQry.ToString());
                    cnn.Open();
                    comd.CommandTimeout = 0;
                    comd.ExecuteNonQuery();
                    comd.Dispose();
                    cnn.Close();
                }
                catch (Exception ex) { log.WriteLog("Error in UpdatingSQLPrepCommands()-1: " + ex.Message.ToString()); }
            }
            catch (Exception ex) { }

             //Auto close off for RBBACKUP database
            try
            {
                strQry = "USE [MASTER];ALTER DATABASE [RBBACKUP] SET AUTO_CLOSE OFF;";
                try
                {
                    SqlConnection cnn = new SqlConnection(strMasterConstring);
                    SqlCommand comd = new SqlCommand(strQry, cnn);                    
                    log.WriteLog("UpdatingSQLPrepCommands()-2 Query: " + strQry.ToString());
                    cnn.Open();
                    comd.CommandTimeout = 0;
                    comd.ExecuteNonQuery();
                    comd.Dispose();
                    cnn.Close();
                }
                catch (Exception ex) { log.WriteLog("Error in UpdatingSQLPrepCommands()-2: " + ex.Message.ToString()); }
            }
            catch (Exception ex) { }

            // Remote query timeout updated in SQL Server
            try
            {
                // The remote query timeout option is server-wide; USE [RBBACKUP] only changes the
                // batch's current database.
                strQry = "USE [RBBACKUP];EXEC sp_configure 'remote query timeout', 0;";
                try
                {
                    SqlConnection cnn = new SqlConnection(strMasterConstring);
                    SqlCommand comd = new SqlCommand(strQry, cnn);                    
                    log.WriteLog("UpdatingSQLPrepCommands()-3 Query: " + strQry.ToString());
                    cnn.Open();
                    comd.CommandTimeout = 0;
                    comd.ExecuteNonQuery();
                    comd.Dispose();
                    cnn.Close();
                }
                catch (Exception ex) { log.WriteLog("Error in UpdatingSQLPrepCommands()-3: " + ex.Message.ToString()); }
            }
            catch (Exception ex) { }

            // local system account is updated in SQL Server
            try
            {
                // Both sysadmin grants need the connecting login to hold the right to change
                // server role membership; without it, the error is logged and the run continues.
                strQry = "USE [MASTER];EXEC sp_addsrvrolemember 'NT Authority\\SYSTEM', 'sysadmin';";
                try
                {
                    SqlConnection cnn = new SqlConnection(strMasterConstring);
                    SqlCommand comd = new SqlCommand(strQry, cnn);                    
                    log.WriteLog("UpdatingSQLPrepCommands()-4 Query: " + strQry.ToString());
                    cnn.Open();
                    comd.CommandTimeout = 0;
                    comd.ExecuteNonQuery();
                    comd.Dispose();
                    cnn.Close();
                }
                catch (Exception ex) { log.WriteLog("Error in UpdatingSQLPrepCommands()-4: " + ex.Message.ToString()); }
            }
            catch (Exception ex) { }

            // Current login user account is updated in SQL Server
            if (!String.IsNullOrEmpty(strCurrentUser))
            {
                // The login name is passed as a parameter, and this step is skipped when the
                // identity name is empty.
                try
                {
                    strQry = "USE [MASTER];EXEC sp_addsrvrolemember @LoginName, 'sysadmin';";
                    try
                    {
                        SqlConnection cnn = new SqlConnection(strMasterConstring);
                        SqlCommand comd = new SqlCommand(strQry, cnn);
                        comd.Parameters.AddWithValue("@LoginName", strCurrentUser);
                        log.WriteLog("UpdatingSQLPrepCommands()-5 Query: " + strQry.ToString() + " (" + strCurrentUser + ")");
                        cnn.Open();
                        comd.CommandTimeout = 0;
                        comd.ExecuteNonQuery();
                        comd.Dispose();
                        cnn.Close();
                    }
                    catch (Exception ex) { log.WriteLog("Error in UpdatingSQLPrepCommands()-5: " + ex.Message.ToString()); }
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Registers the key to the specified path
        /// </summary>
        /// <param name="node">key</param>
        /// <param name="nodepath">path to register</param>
        /// <param name="keyname">key name</param>
        /// <param name="nodevalue">value for the key to be registered</param>	
        public void WriteRegistry(RegistryKey node, string nodepath, string keyname, string nodevalue)
        {
            // Opens the key for writing and sets the value, replacing any existing one. A key that
            // does not exist makes OpenSubKey return null and SetValue throw, and writing under
            // HKLM without enough rights throws as well; both leave the flag false. Each call
            // overwrites the flag, so it reports only the most recent write.
            try
            {
                RegistryKey ms = node.OpenSubKey(nodepath, true);
                ms.SetValue(keyname, nodevalue);
                bUpdateRegisry = true;
            }
            catch (Exception ex)
            {
                log.WriteLog("Error in WriteRegistry() - " + ex.Message.ToString());
                bUpdateRegisry = false;
            }
        }

        private void UpdatingIndex(string constr)
        {
            string strQry = "";

            // Nonclustered index on Catalog over SetNameID, Filename, StoreName and Extension.
            // DROP_EXISTING OFF means that running this again on the same database fails because
            // the index already exists, and that failure is only logged.
            strQry = "CREATE NONCLUSTERED INDEX [IDX_Catalog_Filename_Storename_Ext_SetID] " +
                       "ON [dbo].[Catalog] ( " +
                            "[SetNameID] ASC, " +
                            "[Filename] ASC, " +
                            "[StoreName] ASC, " +
                            "[Extension] ASC " +
                       ")WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]";

            try
            {
                SqlConnection cnn = new SqlConnection(constr);
                SqlCommand comd = new SqlCommand(strQry, cnn);
                log.WriteLog("UpdatingIndex() Query :" + strQry.ToString());
                cnn.Open();
                comd.CommandTimeout = 0;
                comd.ExecuteNonQuery();
                comd.Dispose();
                cnn.Close();
            }
            catch (Exception ex) { log.WriteLog("Error in UpdatingIndex() : " + ex.Message.ToString()); }
        }

        /// <summary>
        /// Appends the directory separator to the directory names (the back slash on Windows; Mono finds a started program's libraries only through "/")
        /// </summary>
        /// <param name="s">Drive or directly name</param>
        /// <returns>appended name</returns>
        public static string AppendBS(string s)
        {
            // Example: C:\App becomes C:\App\ on Windows, while C:\App\ and C:/App/ come back
            // unchanged. A null argument throws.
            if (!s.EndsWith(@"\") && !s.EndsWith("/")) s += Path.DirectorySeparatorChar;
            return s;
        }

        private void UpdatingFileIndex(string strConnString)
        {
            string strQry = "";

            // FileIndex becomes the zero-based position of the last backslash in Filename; the C#
            // text \\ is a single backslash in the SQL. Trace for C:\Data\file.txt: reversed it is
            // txt.elif\ataD\:C, whose first backslash is at 9. SUBSTRING from 0 for 9 keeps
            // txt.elif, which reverses to file.txt. CHARINDEX finds that at 9, and 9 - 2 = 7. Only
            // rows with no LPathID and no FileIndex are changed.
            strQry = "UPDATE [Catalog] SET FileIndex = (CHARINDEX(REVERSE(SUBSTRING(REVERSE([Filename]),0,CHARINDEX('\\',REVERSE([Filename])))), [Filename]) - 2) " +
                     " WHERE (LPathID IS NULL OR LPathID = 0) AND [FileName] IS NOT NULL AND (FileIndex IS NULL OR FileIndex = 0)";

            try
            {
                SqlConnection cnn = new SqlConnection(strConnString);
                SqlCommand comd = new SqlCommand(strQry, cnn);
                log.WriteLog("UpdatingFileIndex() Query :" + strQry.ToString());
                cnn.Open();
                comd.CommandTimeout = 0;
                comd.ExecuteNonQuery();
                comd.Dispose();
                cnn.Close();
            }
            catch (Exception ex) { log.WriteLog("Error in UpdatingFileIndex() : " + ex.Message.ToString()); }
        }

        /// <summary>
        /// Load all available sql instance
        /// </summary>
        public void LoadInstances()
        {
            // Refills the server box from Instances.GetInstances and selects the first entry. That
            // gives the box text, which makes the next Next press run the conversion. An empty
            // result leaves the box empty with nothing selected.
            string[] tempInstance = new string[50];
            try
            {
                cmbServerName.Items.Clear();
                Instances objInstances = new Instances();
                tempInstance = objInstances.GetInstances();
                if (tempInstance.Length > 0)
                {
                    foreach (string s in tempInstance)
                    {
                        cmbServerName.Items.Add(s);
                    }
                    cmbServerName.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error in LoadInstances() - " + ex.Message.ToString());
            }
        }

        public int UpdateOLDDateInCatalog(string strConnectionString)
        {
            // Returns the number of source rows updated, or 0 when the file cannot be opened or
            // the update fails.
            int iOut = 0;
            try
            {
                bool bConnectedPass = false;
                OleDbConnection oledbConn = new OleDbConnection();
                OleDbCommand oledbCmd = new OleDbCommand();

                try
                {
                    oledbConn.ConnectionString = strConnectionString;
                    oledbConn.Open();
                    bConnectedPass = true;

                    // Jet SQL writes dates between # signs. Rows whose ModifiedDate is earlier
                    // than the cutoff are set to a fixed time on the cutoff day, so the copy sees
                    // no earlier values. The update changes the source file itself.
                    string sQry = "Update [Catalog] set [Catalog].[ModifiedDate]=#01/01/1900 11:59:00 AM# Where [Catalog].[ModifiedDate]<#01/01/1900#";
                    log.WriteLog("UpdateOLDDateInCatalog() Query :" + sQry.ToString());
                    oledbCmd.CommandText = sQry;
                    oledbCmd.Connection = oledbConn;
                    oledbCmd.CommandTimeout = 0;
                    oledbCmd.CommandType = CommandType.Text;
                    iOut = oledbCmd.ExecuteNonQuery();
                }

                catch (Exception ex)
                {
                    iOut = 0;
                }
                finally
                {
                    oledbCmd.Dispose();
                    // The connection is closed only if it was opened; both objects are disposed
                    // either way.
                    if (bConnectedPass == true) oledbConn.Close();
                    oledbConn.Dispose();
                }
            }
            catch (Exception ex)
            {
                iOut = 0;
            }
            return iOut;
        }

        private void copy_LongPaths(DataTable dt, string sConn)
        {
            // Inserts each row in its own statement and connection, wrapped in IDENTITY_INSERT ON
            // and OFF so PathID keeps its source value. A row whose insert fails is logged with
            // its statement, counted and skipped, and the remaining rows go on.
            try
            {
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string sQry = string.Empty;
                    // Single quotes are doubled, and the N prefix keeps the value Unicode: a path
                    // C:\it's becomes N'C:\it''s'. A null PathID makes Convert.ToInt32 throw while
                    // the statement is built, outside the per-row try, so the outer catch counts
                    // one exception and ends the table.
                    sQry = "SET IDENTITY_INSERT dbo.LongPaths ON;" +
                            " INSERT INTO LongPaths (PathID, LongPath) " +
                            " VALUES (" + Convert.ToInt32(dt.Rows[ii]["PathID"]) + ", N'" + dt.Rows[ii]["LongPath"].ToString().Replace("'", "''") + "');" +
                            " SET IDENTITY_INSERT dbo.LongPaths OFF; ";
                    try
                    {
                        using (SqlConnection destinationConnection = new SqlConnection(sConn))
                        {
                            destinationConnection.Open();
                            SqlCommand comd = new SqlCommand(sQry, destinationConnection);
                            comd.CommandTimeout = 0;
                            comd.ExecuteNonQuery();
                            destinationConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(copy_LongPaths) - " + ex.Message.ToString() + "; Query - " + sQry);
                        ++lngExcpCount;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(copy_LongPaths) - " + ex.Message.ToString());
                ++lngExcpCount;
            }
        }

        private void copy_LongPaths256(DataTable dt, string sConn)
        {
            // Same per-row pattern for LongPaths256, keeping LPathID. The four path columns are
            // sent as Unicode, and Extension as plain text to match its varchar column.
            try
            {
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string sQry = string.Empty;
                    // LPathID and SetNameID go through Convert.ToInt32, so a null in either throws
                    // while the statement is built, outside the per-row try, and the outer catch
                    // ends the table.
                    sQry = "SET IDENTITY_INSERT dbo.LongPaths256 ON;" +
                            " INSERT INTO LongPaths256 (LPathID, SourceFolder, SourceFile, DestFolder, DestFile, SetNameID, Extension) " +
                            " VALUES (" + Convert.ToInt32(dt.Rows[ii]["LPathID"]) + ", N'" +
                                dt.Rows[ii]["SourceFolder"].ToString().Replace("'", "''") + "', N'" +
                                dt.Rows[ii]["SourceFile"].ToString().Replace("'", "''") + "', N'" +
                                dt.Rows[ii]["DestFolder"].ToString().Replace("'", "''") + "', N'" +
                                dt.Rows[ii]["DestFile"].ToString().Replace("'", "''") + "', " +
                                Convert.ToInt32(dt.Rows[ii]["SetNameID"]) + ", '" +
                                dt.Rows[ii]["Extension"].ToString().Replace("'", "''") + "');" +
                            " SET IDENTITY_INSERT dbo.LongPaths256 OFF; ";
                    try
                    {
                        using (SqlConnection destinationConnection = new SqlConnection(sConn))
                        {
                            destinationConnection.Open();
                            SqlCommand comd = new SqlCommand(sQry, destinationConnection);
                            comd.CommandTimeout = 0;
                            comd.ExecuteNonQuery();
                            destinationConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(copy_LongPaths256) - " + ex.Message.ToString() + "; Query - " + sQry);
                        ++lngExcpCount;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(copy_LongPaths256) - " + ex.Message.ToString());
                ++lngExcpCount;
            }
        }

        private void copy_CloudDrive(DataTable dt, string sConn)
        {
            // Per-row inserts that keep CloudID. CloudType, SetID and Status must convert to
            // integers, the text columns are quoted with quotes doubled, and the two dates are
            // inserted as formatted text or NULL.
            try
            {
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string sQry = string.Empty;
                    string sQryCreatedDate = "null";
                    string sQryUpdatedDate = "null";
                    // A missing or unparsable date leaves the literal null, so the column receives
                    // SQL NULL. A parsed date is formatted month first with an AM/PM marker.
                    try { sQryCreatedDate = "'" + Convert.ToDateTime(dt.Rows[ii]["CreatedDate"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }
                    catch { }
                    try { sQryUpdatedDate = "'" + Convert.ToDateTime(dt.Rows[ii]["UpdatedDate"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }
                    catch { }

                    sQry = "SET IDENTITY_INSERT dbo.CloudDrive ON;" +
                            " INSERT INTO CloudDrive (CloudID, CloudType, SetID, AccessKey, SecretKey, BucketName, Region, RootFolder, VersionNo, Status, CreatedDate, UpdatedDate, Dropbox_RedirectUri, Dropbox_RefreshToken, Dropbox_AccessToken, GDriveJsonFile, GDriveJsonText) " +
                            " VALUES (" +
                            Convert.ToInt32(dt.Rows[ii]["CloudID"]) + ", " +
                            Convert.ToInt32(dt.Rows[ii]["CloudType"]) + ", " +
                            Convert.ToInt32(dt.Rows[ii]["SetID"]) + ", '" +
                            dt.Rows[ii]["AccessKey"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["SecretKey"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["BucketName"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["Region"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["RootFolder"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["VersionNo"].ToString().Replace("'", "''") + "', " +
                            Convert.ToInt32(dt.Rows[ii]["Status"]) + ", " + sQryCreatedDate + ", " + sQryUpdatedDate + ", '" +
                            dt.Rows[ii]["Dropbox_RedirectUri"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["Dropbox_RefreshToken"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["Dropbox_AccessToken"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["GDriveJsonFile"].ToString().Replace("'", "''") + "', '" +
                            dt.Rows[ii]["GDriveJsonText"].ToString().Replace("'", "''") + "'" +
                            "); SET IDENTITY_INSERT dbo.CloudDrive OFF; ";
                    try
                    {
                        using (SqlConnection destinationConnection = new SqlConnection(sConn))
                        {
                            destinationConnection.Open();
                            SqlCommand comd = new SqlCommand(sQry, destinationConnection);
                            comd.CommandTimeout = 0;
                            comd.ExecuteNonQuery();
                            destinationConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure log carries only the message, not the statement, so the key
                        // and token values in the statement do not reach the log.
                        log.WriteLog("Excp(copy_CloudDrive) - " + ex.Message.ToString());
                        ++lngExcpCount;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(copy_CloudDrive) - " + ex.Message.ToString());
                ++lngExcpCount;
            }
        }

        private void copy_BackupAudit(DataTable dt, string sConn)
        {
            // Per-row inserts for BackupAudit that replace every empty value: numbers by 0,
            // Extension by '000', SubFolder by '/000', Permanent by 'False', text by an empty
            // string, and an unreadable date by the current time. No IDENTITY_INSERT is needed
            // because the table has no identity column.
            try
            {
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string sQry = string.Empty;
                    string sQryStartTimeStamp = "null";
                    string sQryDateStamp = "null";

                    // Convert.ToDateTime throws on an empty value, so the catch substitutes the
                    // current time in the same format.
                    try { sQryStartTimeStamp = "'" + (Convert.ToDateTime(dt.Rows[ii]["StartTimeStamp"].ToString())).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }
                    catch { sQryStartTimeStamp = "'" + (Convert.ToDateTime(DateTime.Now.ToString())).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }

                    try { sQryDateStamp = "'" + Convert.ToDateTime(dt.Rows[ii]["DateStamp"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }
                    catch { sQryDateStamp = "'" + (Convert.ToDateTime(DateTime.Now.ToString())).ToString("MM/dd/yyyy h:mm:ss tt") + "'"; }

                    // The VALUES list built below must follow this column order exactly, because
                    // the statement matches values to columns by position.
                    sQry = "INSERT INTO BackupAudit (" +
                            "[SetNameID], [Extension], [DateStamp], [Status], [Transferred], [Skipped], [Prepared], [Warnings], [NotStored], [Permanent], [Attributes], " +
                            "[SubFolder], [Selected], [SelectedBytes], [PreparedBytes], [TransferredBytes], [SkippedBytes], [NotStoredBytes], [HostRcdID], " +
                            "[Plugins], [ExchBackupType], [ThreatStatus], [StartTimeStamp])" +
                            " VALUES (";

                    // Each value is appended in column-list order. For example, a row with
                    // SetNameID 4 and an empty Extension starts the list with 4, '000', .
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SetNameID"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToInt32(dt.Rows[ii]["SetNameID"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Extension"].ToString())) { sQry += "'000', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["Extension"]).Replace("'", "''") + "', "; }
                    sQry += sQryDateStamp + ", ";
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Status"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToInt32(dt.Rows[ii]["Status"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Transferred"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["Transferred"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Skipped"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["Skipped"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Prepared"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["Prepared"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Warnings"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["Warnings"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["NotStored"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["NotStored"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Permanent"].ToString())) { sQry += "'False', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["Permanent"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Attributes"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["Attributes"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SubFolder"].ToString())) { sQry += "'/000', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["SubFolder"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Selected"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["Selected"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SelectedBytes"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["SelectedBytes"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PreparedBytes"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["PreparedBytes"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["TransferredBytes"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["TransferredBytes"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SkippedBytes"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["SkippedBytes"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["NotStoredBytes"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["NotStoredBytes"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["HostRcdID"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["HostRcdID"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Plugins"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["Plugins"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["ExchBackupType"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["ExchBackupType"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["ThreatStatus"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToDouble(dt.Rows[ii]["ThreatStatus"]) + ", "; }
                    // The start timestamp closes the list, matching StartTimeStamp as the last
                    // listed column.
                    sQry += sQryStartTimeStamp + ");";

                    try
                    {
                        using (SqlConnection destinationConnection = new SqlConnection(sConn))
                        {
                            destinationConnection.Open();
                            SqlCommand comd = new SqlCommand(sQry, destinationConnection);
                            comd.CommandTimeout = 0;
                            comd.ExecuteNonQuery();
                            destinationConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(copy_BackupAudit) - " + ex.Message.ToString() + "; Query - " + sQry);
                        ++lngExcpCount;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(copy_BackupAudit) - " + ex.Message.ToString());
                ++lngExcpCount;
            }
        }

        private void copy_SetNames(DataTable dt, string sConn)
        {
            // Per-row inserts for SetNames that write ID directly, since it is not an identity,
            // and replace empty values: numbers by 0, AutoSelect by 'False', text by an empty
            // string. The cloud-account columns are sent with the N prefix for Unicode.
            try
            {
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    string sQry = string.Empty;
                    sQry = "INSERT INTO [SetNames] ([ID], [Name], [BUType], [AutoSelect], [SQLInstance], [SQLUser], [SQLPass], [RStatus], [PSQLInstance], [PSQLPort], [PSQLUser], [PSQLPass], [MySQLInstance], [MySQLPort], [MySQLUser], [MySQLPass], [ODAccessToken], [OneDriveClientID], [OneDriveClientSecret], [OneDriveTenantID], [OneDriveUserID], [IsOneDriveCorporateAccount], [OneDriveUserRootFolder], [OneDriveSharePointSiteID], [PType])" +
                            " VALUES (";
                    if (String.IsNullOrEmpty(dt.Rows[ii]["ID"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToInt32(dt.Rows[ii]["ID"]) + ", "; }
                    // A null ID or BUType is caught by the emptiness test and written as 0, so
                    // Convert.ToInt32 sees only non-empty values.
                    if (String.IsNullOrEmpty(dt.Rows[ii]["Name"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["Name"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["BUType"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToInt32(dt.Rows[ii]["BUType"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["AutoSelect"].ToString())) { sQry += "'False', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["AutoSelect"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SQLInstance"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["SQLInstance"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SQLUser"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["SQLUser"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["SQLPass"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["SQLPass"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["RStatus"].ToString())) { sQry += "0, "; } else { sQry += Convert.ToInt32(dt.Rows[ii]["RStatus"]) + ", "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PSQLInstance"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["PSQLInstance"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PSQLPort"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["PSQLPort"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PSQLUser"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["PSQLUser"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PSQLPass"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["PSQLPass"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["MySQLInstance"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["MySQLInstance"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["MySQLPort"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["MySQLPort"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["MySQLUser"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["MySQLUser"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["MySQLPass"].ToString())) { sQry += "'', "; } else { sQry += "'" + Convert.ToString(dt.Rows[ii]["MySQLPass"]).Replace("'", "''") + "', "; }

                    if (String.IsNullOrEmpty(dt.Rows[ii]["ODAccessToken"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["ODAccessToken"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveClientID"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveClientID"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveClientSecret"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveClientSecret"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveTenantID"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveTenantID"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveUserID"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveUserID"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["IsOneDriveCorporateAccount"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["IsOneDriveCorporateAccount"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveUserRootFolder"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveUserRootFolder"]).Replace("'", "''") + "', "; }
                    if (String.IsNullOrEmpty(dt.Rows[ii]["OneDriveSharePointSiteID"].ToString())) { sQry += "'', "; } else { sQry += "N'" + Convert.ToString(dt.Rows[ii]["OneDriveSharePointSiteID"]).Replace("'", "''") + "', "; }

                    // PType closes the list without a trailing comma, matching its last place in
                    // the column list.
                    if (String.IsNullOrEmpty(dt.Rows[ii]["PType"].ToString())) { sQry += "0"; } else { sQry += Convert.ToInt32(dt.Rows[ii]["PType"]); }

                    sQry += ");";
                    try
                    {
                        using (SqlConnection destinationConnection = new SqlConnection(sConn))
                        {
                            destinationConnection.Open();
                            SqlCommand comd = new SqlCommand(sQry, destinationConnection);
                            comd.CommandTimeout = 0;
                            comd.ExecuteNonQuery();
                            destinationConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures log only the message, so the stored passwords in the statement
                        // do not reach the log.
                        log.WriteLog("Excp(copy_SetNames) - " + ex.Message.ToString());
                        ++lngExcpCount;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(copy_SetNames) - " + ex.Message.ToString());
                ++lngExcpCount;
            }
        }
        #region "Text Customize Sub Procedures"
        private void LoadCustomizedText()
        {
            // Replaces the designer's placeholder texts with strings from the culture ini, each
            // read with an English fallback. Field labels get a trailing colon and Back and Next
            // get their arrows here, so the ini entries hold only the bare words.
            try
            {
                this.lblHeader.Text = inifile.IniReadValue("DBConvert", "frmHeading", "RBackup Database Conversion Wizard");
                this.lblServer.Text = inifile.IniReadValue("DBConvert", "lblServer", "SQL Instance") + " :";
                this.lblUsername.Text = inifile.IniReadValue("DBConvert", "lblUsername", "Username") + " :";
                this.lblPassword.Text = inifile.IniReadValue("DBConvert", "lblPassword", "Password") + " :";
                this.lblDatabase.Text = inifile.IniReadValue("DBConvert", "lblDatabase", "Database") + " :";
                this.lblRowsPerBatch.Text = inifile.IniReadValue("DBConvert", "lblRowsPerBatch", "Rows/Batch") + " :";
                this.btnBack.Text = "<<" + inifile.IniReadValue("DBConvert", "btnBack", "Back");
                this.btnNext.Text = inifile.IniReadValue("DBConvert", "btnNext", "Next") + ">>";
                this.btnCancel.Text = inifile.IniReadValue("DBConvert", "btnCancel", "Cancel");
                this.lblFileName.Text = inifile.IniReadValue("DBConvert", "lblFileName", "File name") + " :";
                this.lblHeading.Text = inifile.IniReadValue("DBConvert", "lblHeading", "Catalog Source");
                this.btnFinish.Text = inifile.IniReadValue("DBConvert", "btnFinish", "Finish");

				this.rbUseWindowsAuthentication.Text = inifile.IniReadValue("DBConvert", "rbUseWindowsAuthentication", "Windows Authentication");
                this.rbUseSQLAuthentication.Text = inifile.IniReadValue("DBConvert", "rbUseSQLAuthentication", "SQL Authentication");

                // The form title and the header label both read the frmHeading key, so they always
                // show the same text.
                this.Text = inifile.IniReadValue("DBConvert", "frmHeading", "RBackup Database Conversion Wizard");
            }
            catch (Exception e) { }
        }
        #endregion

        #region "ChangeCulture Sub Procedures"
        private void ChangeCulture()
        {
            // Only the five labels of the destination page are moved and resized per culture; the
            // texts come from LoadCustomizedText. English US and any culture name not listed use
            // the English layout.
            try
            {
                switch (strCulture)
                {
                    case "French (Canadian)":
                        ChangeCulture_French();
                        break;

                    case "German":
                        ChangeCulture_German();
                        break;

                    case "Hungarian":
                        ChangeCulture_Hungarian();
                        break;

                    case "Italian":
                        ChangeCulture_Italian();
                        break;

                    case "Portuguese":
                        ChangeCulture_Portuguese();
                        break;

                    case "Spanish (Spanish)":
                        ChangeCulture_Spanish();
                        break;

                    case "Swedish":
                        ChangeCulture_Swedish();
                        break;

                    case "English US":
                        ChangeCulture_EnglishUS();
                        break;

                    default:
                        ChangeCulture_EnglishUS();
                        break;
                }
            }
            catch (Exception e) { }
        }

        private void ChangeCulture_EnglishUS()
        {
            try
            {
                // Each label's right edge sits just left of the input boxes, which start at x
                // 143-144. For English, the server label spans 54 to 137.
                this.lblServer.Location = new System.Drawing.Point(54, 15);
                this.lblServer.Size = new System.Drawing.Size(83, 15);
                this.lblUsername.Location = new System.Drawing.Point(67, 63);
                this.lblUsername.Size = new System.Drawing.Size(70, 15);
                this.lblPassword.Location = new System.Drawing.Point(71, 91);
                this.lblPassword.Size = new System.Drawing.Size(66, 15);
                this.lblDatabase.Location = new System.Drawing.Point(73, 120);
                this.lblDatabase.Size = new System.Drawing.Size(64, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(52, 145);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(79, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_French()
        {
            try
            {
                // French labels are wider; the user name label spans 28 to 138.
                this.lblServer.Location = new System.Drawing.Point(55, 15);
                this.lblServer.Size = new System.Drawing.Size(83, 15);
                this.lblUsername.Location = new System.Drawing.Point(28, 65);
                this.lblUsername.Size = new System.Drawing.Size(110, 15);
                this.lblPassword.Location = new System.Drawing.Point(50, 95);
                this.lblPassword.Size = new System.Drawing.Size(87, 15);
                this.lblDatabase.Location = new System.Drawing.Point(32, 123);
                this.lblDatabase.Size = new System.Drawing.Size(106, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(65, 150);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(78, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_German()
        {
            try
            {
                // German keeps the same right edge; for example, the server label spans 61 to 137.
                this.lblServer.Location = new System.Drawing.Point(61, 15);
                this.lblServer.Size = new System.Drawing.Size(76, 15);
                this.lblUsername.Location = new System.Drawing.Point(54, 63);
                this.lblUsername.Size = new System.Drawing.Size(83, 15);
                this.lblPassword.Location = new System.Drawing.Point(71, 91);
                this.lblPassword.Size = new System.Drawing.Size(64, 15);
                this.lblDatabase.Location = new System.Drawing.Point(62, 122);
                this.lblDatabase.Size = new System.Drawing.Size(73, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(37, 145);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(89, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_Hungarian()
        {
            try
            {
                this.lblServer.Location = new System.Drawing.Point(58, 15);
                this.lblServer.Size = new System.Drawing.Size(77, 15);
                this.lblUsername.Location = new System.Drawing.Point(39, 65);
                this.lblUsername.Size = new System.Drawing.Size(96, 15);
                this.lblPassword.Location = new System.Drawing.Point(90, 90);
                this.lblPassword.Size = new System.Drawing.Size(45, 15);
                this.lblDatabase.Location = new System.Drawing.Point(71, 122);
                this.lblDatabase.Size = new System.Drawing.Size(64, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(52, 145);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(87, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_Italian()
        {
            try
            {
                this.lblServer.Location = new System.Drawing.Point(60, 15);
                this.lblServer.Size = new System.Drawing.Size(75, 15);
                this.lblUsername.Location = new System.Drawing.Point(46, 65);
                this.lblUsername.Size = new System.Drawing.Size(89, 15);
                this.lblPassword.Location = new System.Drawing.Point(38, 95);
                this.lblPassword.Size = new System.Drawing.Size(97, 15);
                this.lblDatabase.Location = new System.Drawing.Point(66, 123);
                this.lblDatabase.Size = new System.Drawing.Size(69, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(43, 148);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(86, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_Portuguese()
        {
            try
            {
                this.lblServer.Location = new System.Drawing.Point(53, 15);
                this.lblServer.Size = new System.Drawing.Size(85, 15);
                this.lblUsername.Location = new System.Drawing.Point(28, 66);
                this.lblUsername.Size = new System.Drawing.Size(109, 15);
                this.lblPassword.Location = new System.Drawing.Point(91, 95);
                this.lblPassword.Size = new System.Drawing.Size(47, 15);
                this.lblDatabase.Location = new System.Drawing.Point(46, 121);
                this.lblDatabase.Size = new System.Drawing.Size(91, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(39, 145);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(90, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_Spanish()
        {
            try
            {
                // Spanish moves the server label 4 pixels higher than English and widens the user
                // name label to span 15 to 135.
                this.lblServer.Location = new System.Drawing.Point(50, 11);
                this.lblServer.Size = new System.Drawing.Size(85, 15);
                this.lblUsername.Location = new System.Drawing.Point(15, 66);
                this.lblUsername.Size = new System.Drawing.Size(120, 15);
                this.lblPassword.Location = new System.Drawing.Point(59, 92);
                this.lblPassword.Size = new System.Drawing.Size(76, 15);
                this.lblDatabase.Location = new System.Drawing.Point(46, 123);
                this.lblDatabase.Size = new System.Drawing.Size(89, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(65, 145);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(69, 15);
            }
            catch (Exception e) { }
        }
        private void ChangeCulture_Swedish()
        {
            try
            {
                // Swedish also raises the server label to y 11; it spans 59 to 135.
                this.lblServer.Location = new System.Drawing.Point(59, 11);
                this.lblServer.Size = new System.Drawing.Size(76, 15);
                this.lblUsername.Location = new System.Drawing.Point(38, 66);
                this.lblUsername.Size = new System.Drawing.Size(97, 15);
                this.lblPassword.Location = new System.Drawing.Point(70, 95);
                this.lblPassword.Size = new System.Drawing.Size(65, 15);
                this.lblDatabase.Location = new System.Drawing.Point(78, 123);
                this.lblDatabase.Size = new System.Drawing.Size(57, 15);
                this.lblRowsPerBatch.Location = new System.Drawing.Point(58, 150);
                this.lblRowsPerBatch.Size = new System.Drawing.Size(77, 15);
            }
            catch (Exception e) { }
        }
        #endregion

        #region "FormStyle Change"

        /// <summary>
        /// Load control style
        /// </summary>
        private void controlstyle()
        {
            // Applies the shared theme from the colors helper: white title text on the theme
            // panel, buttons with theme-colored text on white whose hover colors match the mouse
            // handlers, black labels on white, and input boxes with the input font.
            try
            {
                //----------------------------------Top Panel------------------------//
                pnltopPanel.BorderStyle = BorderStyle.None;
                // The designer's single border is removed so the panel color fills the title area
                // edge to edge.
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;

                lbtnClose.BackColor = colors.BACK_COLOR_RGB;
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;
                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;
                //---------------------------------Buttons---------------------------//
                btnCancel.BackColor = colors.BACK_COLOR_WHITE;
                // The button colors here are the same resting state that each MouseLeave handler
                // restores.
                btnCancel.Font = colors.FONT_LABEL;
                btnCancel.ForeColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                
                btnBack.BackColor = colors.BACK_COLOR_WHITE;
                btnBack.Font = colors.FONT_LABEL;
                btnBack.ForeColor = colors.FORE_COLOR_RGB;
                btnBack.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnBack.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnBack.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                
                btnBrowse.BackColor = colors.BACK_COLOR_WHITE;
                btnBrowse.Font = colors.FONT_LABEL;
                btnBrowse.ForeColor = colors.FORE_COLOR_RGB;
                btnBrowse.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnBrowse.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnBrowse.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                
                btnNext.BackColor = colors.BACK_COLOR_WHITE;
                btnNext.Font = colors.FONT_LABEL;
                btnNext.ForeColor = colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                
                btnFinish.BackColor = colors.BACK_COLOR_WHITE;
                btnFinish.Font = colors.FONT_LABEL;
                btnFinish.ForeColor = colors.FORE_COLOR_RGB;
                btnFinish.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnFinish.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnFinish.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
                //---------------------------------Labels---------------------------//
                #region "Labels"
                lblServer.ForeColor = colors.FORE_COLOR_BLACK;
                lblServer.Font = colors.FONT_LABEL;
                lblServer.BackColor = colors.BACK_COLOR_WHITE;
                lblUsername.ForeColor = colors.FORE_COLOR_BLACK;
                lblUsername.Font = colors.FONT_LABEL;
                lblUsername.BackColor = colors.BACK_COLOR_WHITE;
                lblPassword.ForeColor = colors.FORE_COLOR_BLACK;
                lblPassword.Font = colors.FONT_LABEL;
                lblPassword.BackColor = colors.BACK_COLOR_WHITE;
                lblDatabase.ForeColor = colors.FORE_COLOR_BLACK;
                lblDatabase.Font = colors.FONT_LABEL;
                lblDatabase.BackColor = colors.BACK_COLOR_WHITE;
                lblRowsPerBatch.ForeColor = colors.FORE_COLOR_BLACK;
                lblRowsPerBatch.Font = colors.FONT_LABEL;
                lblRowsPerBatch.BackColor = colors.BACK_COLOR_WHITE;
                lblFileName.ForeColor = colors.FORE_COLOR_BLACK;
                lblFileName.Font = colors.FONT_LABEL;
                lblFileName.BackColor = colors.BACK_COLOR_WHITE;
                lblSubHeading.ForeColor = colors.FORE_COLOR_BLACK;
                lblSubHeading.Font = colors.FONT_LABEL;
                lblSubHeading.BackColor = colors.BACK_COLOR_WHITE;
                lblDataFilePath.ForeColor = colors.FORE_COLOR_BLACK;
                lblDataFilePath.Font = colors.FONT_LABEL;
                lblDataFilePath.BackColor = colors.BACK_COLOR_WHITE;
                lblData.ForeColor = colors.FORE_COLOR_BLACK;
                lblData.Font = colors.FONT_LABEL;
                lblData.BackColor = colors.BACK_COLOR_WHITE;
                lblConversionProgress.ForeColor = colors.FORE_COLOR_BLACK;
                lblConversionProgress.Font = colors.FONT_LABEL;
                lblConversionProgress.BackColor = colors.BACK_COLOR_WHITE;
                #endregion
                //---------------------------------Input controls---------------------------//
                #region "Input Controls"
                cmbServerName.ForeColor = colors.FORE_COLOR_BLACK;
                cmbServerName.Font = colors.FONT_INPUT_CONTROLS;
                cmbServerName.BackColor = colors.BACK_COLOR_WHITE;
                txtDatabase.ForeColor = colors.FORE_COLOR_BLACK;
                txtDatabase.Font = colors.FONT_INPUT_CONTROLS;
                txtDatabase.BackColor = colors.BACK_COLOR_WHITE;
                txtDataFilePath.ForeColor = colors.FORE_COLOR_BLACK;
                txtDataFilePath.Font = colors.FONT_INPUT_CONTROLS;
                txtDataFilePath.BackColor = colors.BACK_COLOR_WHITE;
                txtFilename.ForeColor = colors.FORE_COLOR_BLACK;
                txtFilename.Font = colors.FONT_INPUT_CONTROLS;
                txtFilename.BackColor = colors.BACK_COLOR_WHITE;
                txtPassword.ForeColor = colors.FORE_COLOR_BLACK;
                txtPassword.Font = colors.FONT_INPUT_CONTROLS;
                txtPassword.BackColor = colors.BACK_COLOR_WHITE;
                txtRowsPerBatch.ForeColor = colors.FORE_COLOR_BLACK;
                txtRowsPerBatch.Font = colors.FONT_INPUT_CONTROLS;
                txtRowsPerBatch.BackColor = colors.BACK_COLOR_WHITE;
                txtUsername.ForeColor = colors.FORE_COLOR_BLACK;
                txtUsername.Font = colors.FONT_INPUT_CONTROLS;
                txtUsername.BackColor = colors.BACK_COLOR_WHITE;
                #endregion
                //---------------------------------Other controls---------------------------//
                this.BackColor = colors.FORE_COLOR_RGB;
                // The custom progress label takes the same color as the form background and the
                // button text.
                lblpbr.BackColor = colors.FORE_COLOR_RGB;
            }
            catch { }
        }
        #endregion


        private void txtRowsPerBatch_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                try
                {
                    // Digits, backspace (character 8), the percent sign and the apostrophe reach
                    // the box; every other key is swallowed by setting Handled. KeyPress does not
                    // filter pasted text, and the Next checks reject a percent sign or apostrophe
                    // that gets into the box.
                    if (!char.IsDigit(e.KeyChar) && e.KeyChar != '%' && e.KeyChar != '\'' && 
                        e.KeyChar != 8)
					{
						e.Handled = true;
					}
                }
                catch (Exception ex) { }
            }
            catch (Exception ex) { }
        }

        #endregion
    }
}
