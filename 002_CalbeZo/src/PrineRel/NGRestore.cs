/*
 * Builds a borderless Restore All dialog that gathers the backup set, date filter, backup source
 * and restore folder, then passes them to the rest of the program through static Manager fields.
 * The constructor reads client settings from the local machine registry, copies the database
 * settings into Manager, and loads localized label text from a culture INI file when a non-default
 * culture is set. The Load handler fills the combo boxes, opens a database connection from those
 * Manager values and lists backup set names from the SetNames table. Each selection change reruns
 * a fixed table of control positions and form heights. The OK button writes the choices to Manager
 * and then shows a new calbeZo form.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Data;
using System.Security.Principal;
using Microsoft.Win32;
using System.Drawing;
using Restore.UIControls;
using OleDb = System.Data.OleDb;
using SqlClient = System.Data.SqlClient;

namespace PrineRel
{
    /// <summary>
    /// Restore All dialog. It collects the backup set, date filter, backup location and restore
    /// folder into Manager statics, then hands over to calbeZo.
    /// </summary>
    public class NGRestore : Form
    {
        #region Global Fields

        /// <summary>
        /// Settings path under HKLM, tried first by the constructor. The constructor falls back to
        /// REMOTE_BACKUP_SETTINGS when this path cannot be opened. GetLangFilePath copies this
        /// value over that fallback when Manager.Is64Bit is false.
        /// </summary>
        private const string REG_CLIENT_SETTINGS = "Software\\Quantum Tech, Inc.\\Remote Backup\\Settings";
        private const string REG_CLIENT_SETTINGS_64 = "Software\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings";
        private static string REMOTE_BACKUP_VERSION = "Quantum Tech, Inc.\\Versions";
        
        /// <summary>
        /// Mutable static that starts as the Wow6432Node settings path. GetLangFilePath may
        /// overwrite it with REG_CLIENT_SETTINGS, and that change then holds for every later
        /// NGRestore in the same process.
        /// </summary>
        private static string REMOTE_BACKUP_SETTINGS = "Software\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings";

        /// <summary>
        /// InitiateConnection opens one of these and keeps it in its field: oleDB for DBType 0 and
        /// sqlConn for DBType 1. getBackupsets opens its own connections from _ConnString instead
        /// of reusing these.
        /// </summary>
        OleDb.OleDbConnection oleDB;
        SqlClient.SqlConnection sqlConn;
        private static DataTable dsLongPaths = new DataTable();
        private static DataTable dsVMs = new DataTable();
        private static DataTable dsLPaths256 = new DataTable();
        private static DataTable dsTempPath = new DataTable();

        public string _DBPath;      //  Name of CurrentRestore DB w/FilenameIndex and Status

        /// <summary>
        /// _ConnString is built by InitiateConnection from the Manager database settings and reused
        /// by getBackupsets for every query.
        /// </summary>
        private string _ConnString, _sPatchRefPath, _sRefPath;

        private bool bSilentInterface = false;
        private bool bRestoreFinished = false;

        private long lngFileIndexCatID;

        /// <summary>
        /// Database kind from the DBType registry value. 0 selects an Access file through OleDb and
        /// 1 selects SQL Server through SqlClient; a value that cannot be converted becomes 0.
        /// </summary>
        private int intDBType;
        private string sDBDatabase;
        private string sDBServer;
        private string sDBUser;
        private string sDBPass;

        /// <summary>
        /// Culture name from the registry. Null or "English US" keeps the built-in English texts.
        /// </summary>
        private string gCulture;
        /// <summary>
        /// Culture INI path returned by GetLangFilePath. It is read only when bLoadCustom is true.
        /// </summary>
        private string langfile;
        private string sMsg1;
        /// <summary>
        /// True only when a culture other than English US is set and its INI file exists. Every
        /// localized text lookup in this form checks it before calling getcultureText.
        /// </summary>
        bool bLoadCustom = false;
        private int intFleCNT = 0;
        private static string strFName, strFleName = "";
        #endregion

        /// <summary>
        /// Chosen restore folder. An empty string means files go back to their original location,
        /// and UpdateRestoreLocation toggles between the two states.
        /// </summary>
        private string strRedirect = "";
        private string _sTemp;
        private bool bLocalRestore = false;
        CalbeZo.calbeZo NGRestContol = new CalbeZo.calbeZo();
        private string _sRoot;
        private string sMsg2 = "";

        /// <summary>
        /// Difference between the form's top-left corner and the cursor's screen position. It is
        /// captured on mouse down and added back to the cursor on every mouse move while dragging.
        /// </summary>
        private Point offset;
        /// <summary>
        /// Set by a left-button press on the top panel or header and cleared on release, so mouse
        /// moves reposition the form only during a drag.
        /// </summary>
        private bool isTopPanelDragged;

        /// <summary>
        /// Unicode INI-file entry points of kernel32. The INI reads shown in this form go through
        /// IniFile instead.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

        [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        /// <summary>
        /// Reads settings before the form is shown: the settings key, the database folder and icon,
        /// the database connection values, the culture, and the stored restore folder. Every step
        /// sits inside an outer try whose catch swallows any exception. A failure part-way
        /// therefore leaves the later fields at their defaults, and the form still opens.
        /// </summary>
        public NGRestore()
        {
            try
            {
                #region Read Restore Config

                // A failure in the designer code is swallowed so that the registry reads below
                // still run.
                try { InitializeComponent(); }
                catch (Exception) { }

                // Opens HKLM in the process's default registry view: a 32-bit process sees the
                // redirected view and a 64-bit process the native one.
                RegistryKey rkTemp = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey rkSettings = rkTemp.OpenSubKey(REG_CLIENT_SETTINGS);
                
                string sTemp = "";

                // The first path is used when present; otherwise the Wow6432Node path in
                // REMOTE_BACKUP_SETTINGS is tried.
                if (rkSettings == null)
                {
                    rkSettings = rkTemp.OpenSubKey(REMOTE_BACKUP_SETTINGS);
                }

                if (rkSettings != null)
                {
                    // ClientDB names the folder that holds the backup.mdb database file and the
                    // rbicon.ico icon loaded below.
                    sTemp = rkSettings.GetValue("ClientDB").ToString();
                }

                // Path.Combine with an empty folder yields just "backup.mdb", which is then a path
                // relative to the working directory.
                _DBPath = Path.Combine(sTemp, "backup.mdb");

                #region Code to Load Icon

                // The icon is optional; without the file the form keeps its designer icon.
                if (File.Exists(System.IO.Path.Combine(sTemp,"rbicon.ico")))
                {
                    System.Drawing.Icon ic = new System.Drawing.Icon(System.IO.Path.Combine(sTemp, "rbicon.ico"));
                    this.Icon = ic;
                }

                #endregion
                // A missing DBType value gives Convert.ToInt32(null), which is 0, the same result
                // as the catch.
                try { intDBType = Convert.ToInt32(rkSettings.GetValue("DBType")); }
                catch (Exception)
                {
                    intDBType = 0;
                }

                // The four values are read as a group. If any one is missing, its ToString throws
                // and the catch blanks all four, including those already read. Example: a key with
                // DBName and DBServer but no DBUser ends with all four empty.
                try
                {
                    sDBDatabase = rkSettings.GetValue("DBName").ToString();
                    sDBServer = rkSettings.GetValue("DBServer").ToString();
                    sDBUser = rkSettings.GetValue("DBUser").ToString();
                    sDBPass = rkSettings.GetValue("DBPass").ToString();
                }
                catch
                {
                    sDBDatabase = "";
                    sDBServer = "";
                    sDBUser = "";
                    sDBPass = "";
                }
                // Culture is read outside any inner try. A missing value leaves gCulture null.
                gCulture = rkSettings.GetValue("Culture") != null ? rkSettings.GetValue("Culture").ToString() : null;

                // Manager is the hand-off point. InitiateConnection reads these values back, so
                // they must be set here, before the form loads.
                Restore.UIControls.Manager.DBServer = sDBServer;
                Restore.UIControls.Manager.DBName = sDBDatabase;
                Restore.UIControls.Manager.DBUser = sDBUser;
                Restore.UIControls.Manager.DBPass = sDBPass;
                Restore.UIControls.Manager.DBType = intDBType;
                Restore.UIControls.Manager.DBPath = _DBPath;

                #region Read Redirect Flag

                // A missing RestoreFolder value leaves strRedirect empty, which NGRestore_Load
                // shows as the original location.
                try { strRedirect = rkSettings.GetValue("RestoreFolder").ToString(); } catch { }

                #endregion
                // Example: Culture "German" leads to a lookup of German.ini. GetLangFilePath
                // returns null when the file is absent and an empty string on an error. In both
                // cases this test fails, bLoadCustom stays false and the English texts remain.
                if (gCulture != null && gCulture != "English US")
                {
                    langfile = GetLangFilePath(gCulture);
                    if ((langfile != null) && (File.Exists(langfile)))
                        bLoadCustom = true;
                    else
                        bLoadCustom = false;
                }
                // Loadculture runs here, before NGRestore_Load. Load's own text choices for the
                // restore location label and the change button therefore replace the ones
                // Loadculture sets.
                if (bLoadCustom)
                {
                    Loadculture();
                }
                #endregion

            }
            catch (Exception ex) { }
        }

        // Form Load Event...

        private void NGRestore_Load(object sender, EventArgs e)
        {
            // Runs when the form is first shown. It hides the date-to and redirect controls, fills
            // the combo boxes, sets the restore location text, connects to the database and lists
            // the backup sets. The order matters: setting SelectedIndex on cmbDate and
            // cmbBkupLocation raises their SelectedIndexChanged handlers, which lay out the form.
            this.lblAssignRedirectLocation.Visible = false;
            this.dtpTo.Visible = false;
            this.lblDtTo.Visible = false;

            this.lblHaveADiskLoc.Visible = false;

            // ControlStyle applies these colors and fonts again at the end of this method.
            cmbBackupset.ForeColor = Colors.FORE_COLOR_BLACK;
            cmbBackupset.Font = Colors.FONT_INPUT_CONTROLS;
            cmbBackupset.BackColor = Colors.BACK_COLOR_WHITE;

            cmbDate.ForeColor = Colors.FORE_COLOR_BLACK;
            cmbDate.Font = Colors.FONT_INPUT_CONTROLS;
            cmbDate.BackColor = Colors.BACK_COLOR_WHITE;

            dtpFrom.ForeColor = Colors.FORE_COLOR_BLACK;
            dtpFrom.Font = Colors.FONT_INPUT_CONTROLS;
            dtpFrom.BackColor = Colors.BACK_COLOR_WHITE;

            dtpTo.ForeColor = Colors.FORE_COLOR_BLACK;
            dtpTo.Font = Colors.FONT_INPUT_CONTROLS;
            dtpTo.BackColor = Colors.BACK_COLOR_WHITE;



            // The designer already adds the same five items, so the list is cleared first to keep
            // them from appearing twice. btnNext_Click relies on this order, with 0 as All and 4
            // as Between Dates.
            cmbDate.Items.Clear();
            cmbDate.Items.Add("All");
            cmbDate.Items.Add("On Date");
            cmbDate.Items.Add("Before Date");
            cmbDate.Items.Add("After Date");
            cmbDate.Items.Add("Between Dates");

            // Raises cmbDate_SelectedIndexChanged. cmbBkupLocation has no items yet, so its Text
            // is empty, and Dynamiccontrollocation takes the branch for an All date with a
            // location other than All.
            cmbDate.SelectedIndex = 0;
            // Setting index 0 inside BindBackupLocation raises
            // cmbBkupLocation_SelectedIndexChanged with "All". That handler clears any Have a Disk
            // path in Manager and lays out the form for All/All.
            BindBackupLocation();

            // Button Use To Set Redirect Location...
            if (string.IsNullOrEmpty(strRedirect))
            {
                // With no stored redirect, the label reads Original Location and the button offers
                // Change Location. lblAssignRedirectLocation keeps its designer text, Original
                // Location, which UpdateRestoreLocation later tests.
                if (bLoadCustom)
                {
                    lblRestoreLocation.Text = getcultureText(langfile, "NGRestore", "lblAssignRedirectLocation", "Original Location");
                }
                else
                    lblRestoreLocation.Text = "Original Location";

                if (bLoadCustom)
                {
                    btnChangeLocation.Text = getcultureText(langfile, "NGRestore", "btnChangeLocation", "Change Location");
                }
                else
                    btnChangeLocation.Text = "Change Location";
            }
            else
            {

                // Paths over 35 characters are cut to their first 32 plus "...", so the label
                // shows at most 35 characters. Example: a 50-character path becomes 32 characters
                // and an ellipsis. lblAssignRedirectLocation keeps the full path in both cases.
                if (strRedirect.Length > 35)
                {
                    lblRestoreLocation.Text = strRedirect.Substring(0, 32) + "...";
                    lblAssignRedirectLocation.Text = strRedirect;
                }
                else
                {
                    lblRestoreLocation.Text = strRedirect;
                    lblAssignRedirectLocation.Text = strRedirect;
                }

                // With a stored redirect, the button offers to go back, so its caption is Original
                // Location. The localized caption is read from the lblAssignRedirectLocation key.
                if (bLoadCustom)
                {
                    btnChangeLocation.Text = getcultureText(langfile, "NGRestore", "lblAssignRedirectLocation", "Original Location");
                }
                else
                    btnChangeLocation.Text = "Original Location";
            }

            #region Initiate Connection to Backup.mdb

            // Must run before getBackupsets, which reuses the _ConnString built here.
            InitiateConnection();
            #endregion

            #region Get Collection of Backupset Names from Database

            // "All" is the first entry. AddBackupset resets SelectedIndex to 0 after each add, so
            // All stays selected however many names follow. btnNext_Click writes no set name for
            // index 0.
            Clear_Backupset();
            AddBackupset("All");
            try
            {
                // getBackupsets logs its own errors and returns whatever it read. An unreachable
                // database therefore leaves only All in the list.
                ArrayList arr = getBackupsets();
                for (short i = 0; i < arr.Count; i++)
                    AddBackupset(arr[i].ToString());

            }
            catch (Exception ex)
            {
            }
            #endregion
            // Styling runs after the lists are filled. It sets the same input colors as the start
            // of this method, plus the labels, buttons and border lines.
            ControlStyle();
            // DropDownList stops free typing, so only the listed texts can be chosen. This matters
            // because Dynamiccontrollocation compares against those exact strings.
            cmbBackupset.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBkupLocation.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDate.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        #region Control Events
        /// <summary>
        /// Starts a drag from the header label. The event point is relative to the label, but both
        /// this handler and lblHeader_MouseMove map it as if it were relative to the form's client
        /// origin, where the top panel sits. The same fixed difference therefore cancels out, and
        /// only the cursor's movement moves the form.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                isTopPanelDragged = true;
                // Example: with the form at (100,100) and a press at event point (10,5), the
                // screen point on this borderless form is (110,105), so offset becomes (-10,-5).
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        /// <summary>
        /// Moves the form to the cursor's screen position plus offset while a drag is active.
        /// </summary>
        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // Continuing the example, a move to event point (30,5) maps to screen (130,105),
                // and the form goes to (120,100): it follows the cursor by 20 pixels.
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                this.Location = newPoint;
            }
        }

        /// <summary>
        /// Releasing any mouse button ends the drag.
        /// </summary>
        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }
        /// <summary>
        /// Writes the dialog's choices to Manager statics and hands over to a new calbeZo form.
        /// This dialog is only hidden, not closed.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {

            // Passed as the first calbeZo constructor argument; it is false on this path.
            bool bList = false;

            // Only a named set is written here; choosing All stores nothing.
            if (cmbBackupset.SelectedIndex != 0)
                Manager.selected_SetNameText = cmbBackupset.SelectedItem.ToString();

            // Date_Index_RA mirrors cmbDate's index: 0 All, 1 On Date, 2 Before Date, 3 After
            // Date, 4 Between Dates.
            if (cmbDate.SelectedIndex == 0)
            {

                Manager.Date_Index_RA = 0;
            }
            else
            {
                // For indices 1 to 3 only the From date is stored. dtpTo is read only for Between
                // Dates, index 4.
                Manager.Date_Index_RA = Convert.ToInt16(cmbDate.SelectedIndex);
                Manager.dtpFrom = this.dtpFrom.Value;
                if (cmbDate.SelectedIndex == 4)
                {
                    Manager.dtpTo = this.dtpTo.Value;
                }
            }

            // lblAssignRedirectLocation holds either the literal Original Location or the full
            // chosen path. Any "Restore to: " prefix is stripped, so Manager receives the bare
            // text.
            string locval = lblAssignRedirectLocation.Text.Trim();
            Manager.RedirectLoc_RestoreAll = locval.Replace("Restore to: ", "").Trim();
            // The display text can be the truncated 35-character form rather than the full path.
            Manager.sRedirectdisplay_Text = lblRestoreLocation.Text.Trim();

            #region Getting Backup Location Of Restore
            // As with the set name, the All entry writes no backup location.
            if (cmbBkupLocation.SelectedIndex != 0)
            {
                Manager.BkupLoc_RestoreAll = cmbBkupLocation.Text;
            }
            // Given BindBackupLocation's order, indices 1 to 3 are Cloud, Have a Disk and Local,
            // and these set SKIP_SERVER_AUTH. All (0) and Server (4) clear it. Example: choosing
            // Local, index 3, sets it true.
            if (cmbBkupLocation.SelectedIndex > 0 && cmbBkupLocation.SelectedIndex < 4)
                Manager.SKIP_SERVER_AUTH = true;
            else
                Manager.SKIP_SERVER_AUTH = false;
            #endregion
            // Hiding rather than closing leaves this form undisposed while calbeZo runs.
            this.Hide();

            // The two flags below are set after the calbeZo object is built but before Show is
            // called.
            CalbeZo.calbeZo restall = new CalbeZo.calbeZo(bList, "");

            Manager.Start_RestoreAll = true;
            Manager.ENH_RestoreAll = true;
            restall.Show();
        }

        /// <summary>
        /// Cancel and the close links only close the dialog; no Manager value is written.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lays out the form again for the new date mode. Exceptions are swallowed so a layout
        /// problem does not block the selection.
        /// </summary>
        private void cmbDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Dynamiccontrollocation();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Toggles between the original location and a chosen folder.
        /// </summary>
        private void btnChangeLocation_Click(object sender, EventArgs e)
        {
            UpdateRestoreLocation();
        }

        /// <summary>
        /// Same close action as Cancel and the close links.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Minimizes the form. It has no border and so no system minimize box.
        /// </summary>
        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Same close action as lnklabelClose_LinkClicked.
        /// </summary>
        private void lblclose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Close();
        }

        private void lblMinimize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }
        #endregion

        #region minimize and close button

        /// <summary>
        /// Wired in the designer to the X link in the top panel.
        /// </summary>
        private void lnklabelClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Wired in the designer to the minus link in the top panel.
        /// </summary>
        private void lnklabelMinimize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// The hover and leave handlers swap the control-box link background between the two Colors
        /// shades.
        /// </summary>
        private void lnklabelClose_MouseHover(object sender, EventArgs e)
        {
            lnklabelClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lnklabelClose_MouseLeave(object sender, EventArgs e)
        {
            lnklabelClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        private void lnklabelMinimize_MouseHover(object sender, EventArgs e)
        {
            lnklabelMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lnklabelMinimize_MouseLeave(object sender, EventArgs e)
        {
            lnklabelMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }
        #endregion
        #region Control Events for Button
        /// <summary>
        /// The hover handlers of the three flat buttons invert their colors. Enter sets the accent
        /// background with white text, and leave restores white with accent text, matching
        /// ControlStyle's resting state.
        /// </summary>
        private void btnChangeLocation_MouseEnter(object sender, EventArgs e)
        {
            btnChangeLocation.BackColor = Colors.BACK_COLOR_RGB;
            btnChangeLocation.Font = Colors.FONT_LABEL;
            btnChangeLocation.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void btnChangeLocation_MouseLeave(object sender, EventArgs e)
        {
            btnChangeLocation.BackColor = Colors.BACK_COLOR_WHITE;
            btnChangeLocation.ForeColor = Colors.FORE_COLOR_RGB;
            btnChangeLocation.Font = Colors.FONT_LABEL;
        }

        private void btnNext_MouseEnter(object sender, EventArgs e)
        {
            btnNext.BackColor = Colors.BACK_COLOR_RGB;
            btnNext.Font = Colors.FONT_LABEL;
            btnNext.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void btnNext_MouseLeave(object sender, EventArgs e)
        {
            btnNext.BackColor = Colors.BACK_COLOR_WHITE;
            btnNext.ForeColor = Colors.FORE_COLOR_RGB;
            btnNext.Font = Colors.FONT_LABEL;
        }

        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            btnCancel.BackColor = Colors.BACK_COLOR_RGB;
            btnCancel.Font = Colors.FONT_LABEL;
            btnCancel.ForeColor = Colors.FORE_COLOR_WHITE;

        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            btnCancel.BackColor = Colors.BACK_COLOR_WHITE;
            btnCancel.ForeColor = Colors.FORE_COLOR_RGB;
            btnCancel.Font = Colors.FONT_LABEL;

        }
        #endregion
        #region form drag events
        /// <summary>
        /// Same drag start as lblHeader_MouseDown, for presses on the bare top panel. Here the
        /// event point is already relative to the panel, which sits at the form's client origin.
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        /// <summary>
        /// Moves the form with the cursor while a drag is active, using the same offset mapping as
        /// the header handler.
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                this.Location = newPoint;
            }
        }

        /// <summary>
        /// Releasing any mouse button ends the drag.
        /// </summary>
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }
        #endregion

        #region Custom Functions

        /// <summary>
        /// Handles a new backup source. Have a Disk asks for a folder and shows it under the
        /// restore location; any other choice clears that path. The layout is then recomputed.
        /// </summary>
        private void cmbBkupLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            string sFolderPath = string.Empty;
            try
            {
                // Compares the item text, so it depends on the exact string added in
                // BindBackupLocation.
                if (cmbBkupLocation.Text == "Have a Disk")
                {

                    // Both Manager fields receive the chosen folder. Dynamiccontrollocation also
                    // clears strHaveDiskPath when Between Dates is combined with Server, Local or
                    // Cloud.
                    if (DialogResult.OK == fldrRestore.ShowDialog())
                    {

                        Manager.strHaveDiskPath = fldrRestore.SelectedPath;
                        Manager.HaveADiskLoc_RestoreAll = fldrRestore.SelectedPath;

                        sFolderPath = fldrRestore.SelectedPath;
                        this.lblHaveADiskLoc.Visible = true;
                        this.lblHaveadisklocation.Visible = true;
                        // Paths over 40 characters show their first 32 plus "...". Example: a
                        // 45-character path appears as 35 characters, while the tooltip keeps the
                        // full path.
                        lblHaveadisklocation.Text = sFolderPath.Length > 40 ? sFolderPath.Substring(0, 32) + "..." : Manager.strHaveDiskPath;
                        tooltipLocation.ToolTipTitle = lblHaveADiskLoc.Text;
                        tooltipLocation.SetToolTip(lblHaveadisklocation, Manager.strHaveDiskPath);
                    }
                    else
                    {
                        // Cancelling the folder dialog clears the path and hides both labels.
                        Manager.strHaveDiskPath = "";
                        this.lblHaveADiskLoc.Visible = false;
                        this.lblHaveadisklocation.Visible = false;
                        this.lblHaveadisklocation.Text = "";
                    }
                }
                else
                {
                    // Any other source clears the disk path and hides its labels.
                    Manager.strHaveDiskPath = "";
                    this.lblHaveADiskLoc.Visible = false;
                    this.lblHaveadisklocation.Visible = false;
                    this.lblHaveadisklocation.Text = "";
                }
                // Runs after the visibility changes, so the Have a Disk labels are placed 30
                // pixels below the restore location row.
                Dynamiccontrollocation();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Adds Backupsets Names to Backupset Combo box
        /// </summary>
        /// <param name="strBackupset">Name of Backupset to be added</param>
        public void AddBackupset(string strBackupset)
        {
            // Resetting SelectedIndex after each add keeps the first item, All, selected.
            cmbBackupset.Items.Add(strBackupset);
            cmbBackupset.SelectedIndex = 0;
        }

        /// <summary>
        /// clears Backupset Combo box
        /// </summary>
        public void Clear_Backupset()
        {
            cmbBackupset.Items.Clear();
        }
        /// <summary>
        /// btnNext_Click relies on this order for its index checks, and Dynamiccontrollocation
        /// compares against these texts.
        /// </summary>
        private void BindBackupLocation()
        {
            cmbBkupLocation.Items.Clear();
            cmbBkupLocation.Items.Add("All");
            cmbBkupLocation.Items.Add("Cloud");
            cmbBkupLocation.Items.Add("Have a Disk");
            cmbBkupLocation.Items.Add("Local");
            cmbBkupLocation.Items.Add("Server");
            // Raises cmbBkupLocation_SelectedIndexChanged, which clears the Have a Disk state and
            // lays out the form again.
            cmbBkupLocation.SelectedIndex = 0;
        }
        /// <summary>
        /// Gets the path to language File
        /// </summary>
        /// <param name="lang">culture name</param>
        /// <returns></returns>
        public string GetLangFilePath(string lang)
        {
            // Returns the culture file path when it exists and null when it does not. It returns
            // an empty string on any exception, such as a missing settings key or ClientDB value.
            string langfile = null;
            try
            {
                RegistryKey rkTemp = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                // When Manager.Is64Bit is false, this overwrites the static fallback path for the
                // rest of the process.
                if (!Manager.Is64Bit)
                    REMOTE_BACKUP_SETTINGS = REG_CLIENT_SETTINGS;
                RegistryKey rkSettings = rkTemp.OpenSubKey(REMOTE_BACKUP_SETTINGS);
                // A missing ClientDB value makes ToString throw, which leads to the empty-string
                // return.
                string sClientLoc = rkSettings.GetValue("ClientDB").ToString();
                // Built from the ClientDB folder, the folder name Culture, and the culture name
                // with ".ini". The first two parts pass through Manager.AppendBS.
                string cultureloc = Manager.AppendBS(sClientLoc) + Manager.AppendBS("Culture") + lang + ".ini";
                if (File.Exists(cultureloc)) langfile = cultureloc;
            }
            catch (Exception ex)
            {
                return "";

            }
            return langfile;

        }
        /// <summary>
        /// Initiates Connection to DB based on DB type
        /// </summary>
        private void InitiateConnection()
        {
            // Builds the connection string from the Manager values the constructor stored and logs
            // each step. It then opens a connection kept in oleDB or sqlConn. Any failure is
            // logged and swallowed, so the form continues without that connection.
            try
            {
                Manager.WriteLog("CALLING InitiateConnection(NGR)...");
                try
                {
                    // Reads the values back from Manager rather than from the constructor's
                    // fields, so the values in Manager at this point are what connects.
                    intDBType = Manager.DBType;

                    sDBServer = Restore.UIControls.Manager.DBServer;
                    sDBDatabase = Restore.UIControls.Manager.DBName;
                    sDBUser = Restore.UIControls.Manager.DBUser;
                    sDBPass = Restore.UIControls.Manager.DBPass;
                    _DBPath = Restore.UIControls.Manager.DBPath;
                    if (Restore.UIControls.Manager.DBType == 1)
                    {
                        Manager.WriteLog("STEP 1");
                        Manager.WriteLog("sDBServer - " + sDBServer);
                        Manager.WriteLog("sDBDatabase - " + sDBDatabase);
                        // The user name is logged, but the password only as asterisks.
                        if (Manager.DBUser != "")
                        {
                            Manager.WriteLog("sDBUser - " + sDBUser);
                            Manager.WriteLog("sDBPass - ********");
                        }
                        // Without a user name, Windows authentication (SSPI) is used. Connect
                        // Timeout=0 makes SqlClient wait without limit, and
                        // MultipleActiveResultSets allows several open readers on one connection.
                        _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connect Timeout=0;";
                        // A non-empty user name replaces the string with SQL authentication using
                        // the stored user and password.
                        if (!string.IsNullOrEmpty(sDBUser))
                        {
                            _ConnString = "Data Source=" + sDBServer + ";user id=" + sDBUser + ";password=" + sDBPass + ";Initial Catalog=" + sDBDatabase + ";MultipleActiveResultSets=true;Connect Timeout=0;";
                        }
                    }

                    else
                    {
                        Manager.WriteLog("STEP 2 - (DBPath) - " + _DBPath);
                        // A null path falls back to a fixed default backup.mdb location.
                        if (_DBPath == null)
                        {
                            _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";
                        }
                        // The Jet OLE DB provider opens the Access file as the Admin user.
                        if (intDBType == 0)//Access
                        {
                            _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                        }

                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("STEP 3");
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
                // Any DBType other than 0 is logged as SQL Server.
                Manager.WriteLog("STEP 4 - (DBType) - " + Manager.DBType.ToString());
                if (Manager.DBType.ToString() == "0")
                {
                    Manager.WriteLog("DBType : MSAccess", 4);
                }
                else
                {
                    Manager.WriteLog("DBType : SQLServer", 4);
                }

                // Second attempt for Access when the inner try threw before a string was built.
                if (_ConnString == null)
                {
                    if (_DBPath == null)
                    {
                        _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";
                    }
                    if (intDBType == 0)//Access
                    {
                        _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                    }
                }
                // HidePassword masks the password before the string is written to the log.
                Manager.WriteLog("STEP 4 - (ConnString) - " + HidePassword(_ConnString.ToString()));

                // A connection is opened only for type 0 or type 1.
                if (Manager.DBType == 0)
                {
                    oleDB = new OleDb.OleDbConnection(_ConnString);
                    oleDB.Open();
                    Manager.WriteLog("STEP 5 - OLEDB opened.");
                }
                else if (Manager.DBType == 1)
                {
                    sqlConn = new SqlClient.SqlConnection(_ConnString);
                    sqlConn.Open();
                    Manager.WriteLog("STEP 5 - SQLDB opened.");
                }

            }
            catch (Exception ex)
            {
                // Logs the open failure; getBackupsets later tries its own connection and logs
                // again.
                Manager.WriteLog("Error --- " + ex.Message, 0);
            }

        }

        /// <summary>
        /// Hides the password of a connection string before it is logged
        /// </summary>
        private static string HidePassword(string sConnString)
        {
            // Case-insensitive; masks each password= value up to the next semicolon. Example:
            // "user id=u;Password=abc;Initial Catalog=d" becomes "user id=u;password=****;Initial
            // Catalog=d".
            return System.Text.RegularExpressions.Regex.Replace(sConnString, "password=[^;]*", "password=****", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Creates and returns the Arraylist of Backupset names from Setname Table
        /// </summary>
        /// <returns>Arraylist</returns>
        private ArrayList getBackupsets()
        {
            Manager.WriteLog("CALLING getBackupsets()...");
            // Queries SetNames through a fresh connection of the configured type and returns the
            // names in read order. For any DBType other than 0 or 1 the list is empty.
            ArrayList arrBackupsets = new ArrayList();
            // Three set names are excluded by the query: Full Image Backup, VMware and Hyper-V.
            string strQuery = "SELECT [NAME] FROM SetNames  WHERE [Name] Not In('Full Image Backup','VMware','Hyper-V') ";
            Manager.WriteLog("QUERY - " + strQuery);
            try
            {
                #region OLEDB
                if (Manager.DBType == 0)
                {
                    try
                    {
                        // The using block disposes the connection even when reading throws. Rows
                        // read before a failure stay in the returned list.
                        using (OleDb.OleDbConnection vmcoleConn = new OleDb.OleDbConnection(_ConnString))
                        {
                            OleDb.OleDbCommand oleCommand = new OleDb.OleDbCommand(strQuery, vmcoleConn);
                            vmcoleConn.Open();
                            OleDb.OleDbDataReader oleReader = oleCommand.ExecuteReader();
                            while (oleReader.Read())
                            {
                                arrBackupsets.Add(oleReader.GetValue(0));
                            }

                            oleReader.Close();
                            vmcoleConn.Close();
                            oleReader = null;
                            oleCommand = null;
                        }
                    }
                    catch (Exception exv)
                    {
                        Manager.WriteLog("Excp in getBackupsets() - " + exv.Message.ToString());
                    }
                }
                #endregion
                #region SQL
                // Same query and handling as the OleDb branch, over SqlClient.
                if (Manager.DBType == 1)
                {
                    try
                    {
                        using (SqlClient.SqlConnection sqlVMCConn = new SqlClient.SqlConnection(_ConnString))
                        {
                            SqlClient.SqlCommand sqlCommand = new SqlClient.SqlCommand(strQuery, sqlVMCConn);
                            // CommandTimeout 0 lets the query run without a time limit.
                            sqlCommand.CommandTimeout = 0;
                            sqlVMCConn.Open();
                            SqlClient.SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                            while (sqlReader.Read())
                            {
                                arrBackupsets.Add(sqlReader.GetValue(0));
                            }

                            sqlReader.Close();
                            sqlVMCConn.Close();
                            sqlReader = null;
                            sqlCommand = null;
                        }
                    }
                    catch (Exception exv)
                    {
                        Manager.WriteLog("Excp in getBackupsets() - " + exv.Message.ToString());
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp in getBackupsets() - " + ex.Message.ToString());
            }
            // The items are raw column values; NGRestore_Load converts each one with ToString.
            return arrBackupsets;
        }

        /// <summary>
        ///  Updates the Restore Location
        /// </summary>
        private void UpdateRestoreLocation()
        {
            // An empty strRedirect means the original location is in use, so the button asks for a
            // folder. Otherwise it switches back to the original location without asking.
            if (strRedirect == "")
            {
                // The chosen folder goes to both Manager.strVMBackupPath and
                // Manager.RestoreLocation.
                if (DialogResult.OK == fldrRestore.ShowDialog())
                {
                    strRedirect = fldrRestore.SelectedPath;
                    Restore.UIControls.Manager.strVMBackupPath = strRedirect;
                    Restore.UIControls.Manager.RestoreLocation = fldrRestore.SelectedPath;
                    RegistryKey orgrkTemp = Registry.LocalMachine;
                    RegistryKey orgrkSetting = orgrkTemp.OpenSubKey(REG_CLIENT_SETTINGS);
                }
                else
                {
                    // Cancelling leaves every label and value unchanged.
                    return;
                }
            }
            else
            {
                // Clearing the path returns to the original location.
                strRedirect = "";
                RegistryKey rkTemp = Registry.LocalMachine;
                RegistryKey rkSettings = rkTemp.OpenSubKey(REG_CLIENT_SETTINGS);
            }

            // lblAssignRedirectLocation gets the unlocalized text Original Location in both
            // branches. The check further down relies on that text to pick the button caption.
            if (strRedirect == "")
            {
                if (bLoadCustom)
                {
                    GetIniFileString(langfile, "restore", "lblRedirect", "Restore to: Original Location");

                    lblRestoreLocation.Text = getcultureText(langfile, "NGRestore", "lblAssignRedirectLocation", "Original Location");
                    lblAssignRedirectLocation.Text = "Original Location";
                }
                else
                {
                    lblRestoreLocation.Text = "Original Location";
                    lblAssignRedirectLocation.Text = "Original Location";
                }
            }
            else
            {
                // Manager.sDPathNew is written only when a folder is set.
                Manager.sDPathNew = strRedirect;
                // After this block, lblRestoreLocation shows the path and
                // lblAssignRedirectLocation the full path, whatever the culture. The shown path is
                // cut to 32 characters plus "..." when it is longer than 35.
                if (strRedirect.Length > 35)
                {
                    if (bLoadCustom)
                    {
                        lblAssignRedirectLocation.Text = strRedirect;
                        lblRestoreLocation.Text = strRedirect;
                    }
                    else
                    {
                        lblAssignRedirectLocation.Text = strRedirect; ;
                        lblRestoreLocation.Text = strRedirect;
                    }
                    lblRestoreLocation.Text = strRedirect.Substring(0, 32) + "...";
                }

                else
                {
                    if (bLoadCustom)
                    {
                        lblAssignRedirectLocation.Text = strRedirect;
                        lblRestoreLocation.Text = getcultureText(langfile, "NGRestore", "lblAssignRedirectLocation1", "Restore to:") + " " + strRedirect;
                    }
                    else
                    {
                        lblAssignRedirectLocation.Text = strRedirect;
                        lblRestoreLocation.Text = "Restore to: " + strRedirect;
                    }
                    lblRestoreLocation.Text = strRedirect;
                }
            }
            // The tooltip shows the full path, or nothing when the original location is in use,
            // under the restore location heading.
            tooltipLocation.ToolTipTitle = lblrestoreloc.Text;
            tooltipLocation.SetToolTip(lblRestoreLocation, strRedirect);
            // Example: after a folder is chosen, the label holds its path, so the button reads
            // Original Location. Clicking again clears the path, and the button reads Change
            // Location.
            if (lblAssignRedirectLocation.Text == "Original Location")
            {
                if (bLoadCustom)
                {
                    btnChangeLocation.Text = getcultureText(langfile, "NGRestore", "btnChangeLocation", "Change Location");
                }
                else
                    btnChangeLocation.Text = "Change Location";
            }
            else
            {

                if (bLoadCustom)
                {
                    btnChangeLocation.Text = getcultureText(langfile, "NGRestore", "lblAssignRedirectLocation", "Original Location");
                }
                else
                    btnChangeLocation.Text = "Original Location";
            }
        }

        /// <summary>
        /// Gets the values specified by the key from the IniFile
        /// </summary>
        /// <param name="iniFile">File name of the INI file</param>
        /// <param name="category">Header name (Category) of the INI file</param>
        /// <param name="key">Key of the INI file whose value has to be read</param>
        /// <param name="defaultValue">Default Value that is to be returned</param>
        /// <returns>return the value specified by the key</returns>
        private static string GetIniFileString(string iniFile, string category, string key, string defaultValue)
        {
            // A missing key yields defaultValue, and any exception yields an empty string.
            string temp, strReturn;
            try
            {
                // kernel32 is not there off Windows: the shared managed INI reader gives the value or the default
                strReturn = new IniFile(iniFile).IniReadValue(category, key, defaultValue);
            }
            catch (Exception ex) { strReturn = ""; }
            return strReturn;
        }

        /// <summary>
        /// Create the style for the control like font size, color, border color etc
        /// </summary>
        private void ControlStyle()
        {
            // Applies the shared Colors palette and fonts to the top bar, labels, buttons, inputs
            // and border lines. Any exception is swallowed so that styling does not stop the form
            // loading.
            try
            {
                //Form Background color
                this.BackColor = Colors.PANEL_BACK_COLOR_WHITE;

                //Topbar colors
                pnltopPanel.BorderStyle = BorderStyle.None;
                // The top bar uses the accent color, with white text and links that never
                // underline.
                pnltopPanel.BackColor = Colors.PANEL_BACK_COLOR_RGB;
                lnklabelClose.BackColor = Colors.BACK_COLOR_RGB;
                lnklabelClose.Font = Colors.FONT_CLOSE_BTN;
                lnklabelClose.ForeColor = Colors.FORE_COLOR_WHITE;
                lnklabelClose.LinkColor = Colors.FORE_COLOR_WHITE;
                lnklabelClose.ActiveLinkColor = Colors.FORE_COLOR_WHITE;
                lnklabelClose.LinkBehavior = LinkBehavior.NeverUnderline;
                lnklabelMinimize.BackColor = Colors.BACK_COLOR_RGB;
                lnklabelMinimize.Font = Colors.FONT_CLOSE_BTN;
                lnklabelMinimize.ForeColor = Colors.FORE_COLOR_WHITE;
                lnklabelMinimize.LinkColor = Colors.FORE_COLOR_WHITE;
                lnklabelMinimize.ActiveLinkColor = Colors.FORE_COLOR_WHITE;
                lnklabelMinimize.LinkBehavior = LinkBehavior.NeverUnderline;
                lblHeader.ForeColor = Colors.FORE_COLOR_WHITE;
                lblHeader.Font = Colors.FONT_TOPBAR;
                lblHeader.BackColor = Colors.BACK_COLOR_RGB;
                //Lable Colors color

                lblbackupset.ForeColor = Colors.FORE_COLOR_BLACK;
                lblbackupset.Font = Colors.FONT_LABEL;
                lblbackupset.BackColor = Colors.BACK_COLOR_WHITE;

                lblDate.ForeColor = Colors.FORE_COLOR_BLACK;
                lblDate.Font = Colors.FONT_LABEL;
                lblDate.BackColor = Colors.BACK_COLOR_WHITE;

                lblDtFrom.ForeColor = Colors.FORE_COLOR_BLACK;
                lblDtFrom.Font = Colors.FONT_LABEL;
                lblDtFrom.BackColor = Colors.BACK_COLOR_WHITE;

                lblDtTo.ForeColor = Colors.FORE_COLOR_BLACK;
                lblDtTo.Font = Colors.FONT_LABEL;
                lblDtTo.BackColor = Colors.BACK_COLOR_WHITE;

                lblrestoreloc.ForeColor = Colors.FORE_COLOR_BLACK;
                lblrestoreloc.Font = Colors.FONT_LABEL;
                lblrestoreloc.BackColor = Colors.BACK_COLOR_WHITE;

                lblAssignRedirectLocation.ForeColor = Colors.FORE_COLOR_BLACK;
                lblAssignRedirectLocation.Font = Colors.FONT_LABEL;
                lblAssignRedirectLocation.BackColor = Colors.BACK_COLOR_WHITE;

                //Button Control Colors

                btnCancel.BackColor = Colors.BACK_COLOR_WHITE;
                btnCancel.Font = Colors.FONT_LABEL;
                btnCancel.ForeColor = Colors.FORE_COLOR_RGB;
                // The flat hover and pressed colors use the accent, matching the MouseEnter
                // handlers.
                btnCancel.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;
                btnNext.BackColor = Colors.BACK_COLOR_WHITE;
                btnNext.Font = Colors.FONT_LABEL;
                btnNext.ForeColor = Colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                btnNext.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;
                btnChangeLocation.BackColor = Colors.BACK_COLOR_WHITE;
                btnChangeLocation.Font = Colors.FONT_LABEL;
                btnChangeLocation.ForeColor = Colors.FORE_COLOR_RGB;
                btnChangeLocation.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                btnChangeLocation.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                btnChangeLocation.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;

                //Control colors
                dtpFrom.ForeColor = Colors.FORE_COLOR_BLACK;
                dtpFrom.Font = Colors.FONT_INPUT_CONTROLS;
                dtpFrom.BackColor = Colors.BACK_COLOR_WHITE;

                dtpTo.ForeColor = Colors.FORE_COLOR_BLACK;
                dtpTo.Font = Colors.FONT_INPUT_CONTROLS;
                dtpTo.BackColor = Colors.BACK_COLOR_WHITE;

                cmbBackupset.ForeColor = Colors.FORE_COLOR_BLACK;
                cmbBackupset.Font = Colors.FONT_INPUT_CONTROLS;
                cmbBackupset.BackColor = Colors.BACK_COLOR_WHITE;

                cmbDate.ForeColor = Colors.FORE_COLOR_BLACK;
                cmbDate.Font = Colors.FONT_INPUT_CONTROLS;
                cmbDate.BackColor = Colors.BACK_COLOR_WHITE;


                // The three border lines take the top bar's color and frame the borderless form.
                lineB.BorderColor = Colors.PANEL_BACK_COLOR_RGB;
                lineB.SelectionColor = Colors.PANEL_BACK_COLOR_RGB;
                lineL.BorderColor = Colors.PANEL_BACK_COLOR_RGB;
                lineL.SelectionColor = Colors.PANEL_BACK_COLOR_RGB;
                lineR.BorderColor = Colors.PANEL_BACK_COLOR_RGB;
                lineR.SelectionColor = Colors.PANEL_BACK_COLOR_RGB;
            }
            catch(Exception ex)
            {

            }


        }

        /// <summary>
        /// Positions the controls for the current date mode and backup source using fixed
        /// coordinates. Form heights are 265 with no date picker, 310 with one and 335 with two. In
        /// each case the bottom border sits one pixel above the height and the side borders end at
        /// it. Each added picker row moves the backup location, restore location, button panel and
        /// warning further down.
        /// </summary>
        private void Dynamiccontrollocation()
        {
            // Any exception is swallowed, leaving the controls where they were.
            try
            {
                //Location of cmbBackupset
                cmbBackupset.Location = new Point(210, 41);

                //Location of cmbDate
                cmbDate.Location = new Point(210, 71);
                // Branches are tested in order and compare the displayed combo texts, so renaming
                // an item changes which branch runs. A combination with no branch leaves the
                // layout unchanged. Example: Between Dates with an empty location text matches
                // none.
                if (cmbDate.Text == "All" && cmbBkupLocation.Text == "Have a Disk")
                {
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = false;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = false;
                    cmbBkupLocation.Location = new Point(210, 105);
                    lblBcakupLoc.Location = new Point(14, 108);
                    lblrestoreloc.Location = new Point(14, 141);
                    lblRestoreLocation.Location = new Point(207, 141);
                    pnlbuttons.Location = new Point(7, 196);
                    lblWarning.Location = new Point(14, 242);
                    lineB.Y1 = 264;
                    lineB.Y2 = 264;

                    lineL.Y2 = 265;
                    lineR.Y2 = 265;
                    this.Height = 265;
                    // In every branch that places them, the Have a Disk labels sit 30 pixels below
                    // the restore location row.
                    lblHaveadisklocation.Location = new Point(lblRestoreLocation.Location.X, (lblRestoreLocation.Location.Y + 30));
                    lblHaveADiskLoc.Location = new Point(lblrestoreloc.Location.X, (lblrestoreloc.Location.Y + 30));

                }
                else if (cmbDate.Text == "All" && cmbBkupLocation.Text == "All")
                {
                    // All/All uses the same short layout as the other All branches but leaves the
                    // Have a Disk labels where they were.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = false;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = false;
                    cmbBkupLocation.Location = new Point(210, 105);
                    lblBcakupLoc.Location = new Point(14, 108);
                    lblrestoreloc.Location = new Point(14, 141);
                    lblRestoreLocation.Location = new Point(207, 141);
                    pnlbuttons.Location = new Point(7, 196);
                    lblWarning.Location = new Point(14, 242);
                    lineB.Y1 = 264;
                    lineB.Y2 = 264;

                    lineL.Y2 = 265;
                    lineR.Y2 = 265;
                    this.Height = 265;
                }

                else if (cmbDate.Text == "All" && cmbBkupLocation.Text != "All")
                {
                    // All with Cloud, Local, Server or an empty location text also uses the short
                    // 265-pixel layout.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = false;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = false;
                    cmbBkupLocation.Location = new Point(210, 105);
                    lblBcakupLoc.Location = new Point(14, 108);
                    lblrestoreloc.Location = new Point(14, 141);
                    lblRestoreLocation.Location = new Point(207, 141);
                    pnlbuttons.Location = new Point(7, 196);
                    lblWarning.Location = new Point(14, 242);
                    lineB.Y1 = 264;
                    lineB.Y2 = 264;

                    lineL.Y2 = 265;
                    lineR.Y2 = 265;
                    this.Height = 265;
                }
                else if (cmbDate.Text == "On Date" && cmbBkupLocation.Text == "All")
                {
                    // Single-date modes show only the From picker, at y 100, and grow the form to
                    // 310.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = true;
                    cmbBkupLocation.Location = new Point(210, 134);
                    lblBcakupLoc.Location = new Point(14, 137);
                    lblrestoreloc.Location = new Point(14, 167);
                    lblRestoreLocation.Location = new Point(207, 167);
                    pnlbuttons.Location = new Point(7, 238);
                    lblWarning.Location = new Point(14, 285);
                    lineB.Y1 = 309;
                    lineB.Y2 = 309;
                    lineL.Y2 = 310;
                    lineR.Y2 = 310;
                    this.Height = 310;
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                }
                else if (cmbDate.Text == "Before Date" && cmbBkupLocation.Text == "All")
                {
                    // Same layout as On Date with All.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = true;
                    cmbBkupLocation.Location = new Point(210, 134);
                    lblBcakupLoc.Location = new Point(14, 137);
                    lblrestoreloc.Location = new Point(14, 167);
                    lblRestoreLocation.Location = new Point(207, 167);
                    pnlbuttons.Location = new Point(7, 238);
                    lblWarning.Location = new Point(14, 285);
                    lineB.Y1 = 309;
                    lineB.Y2 = 309;
                    lineL.Y2 = 310;
                    lineR.Y2 = 310;
                    this.Height = 310;
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                }
                else if (cmbDate.Text == "After Date" && cmbBkupLocation.Text == "All")
                {
                    // Same layout as On Date with All.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = true;
                    cmbBkupLocation.Location = new Point(210, 134);
                    lblBcakupLoc.Location = new Point(14, 137);
                    lblrestoreloc.Location = new Point(14, 167);
                    lblRestoreLocation.Location = new Point(207, 167);
                    pnlbuttons.Location = new Point(7, 238);
                    lblWarning.Location = new Point(14, 285);
                    lineB.Y1 = 309;
                    lineB.Y2 = 309;
                    lineL.Y2 = 310;
                    lineR.Y2 = 310;
                    this.Height = 310;
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                }
                else if (cmbDate.Text == "Between Dates" && cmbBkupLocation.Text == "All")
                {
                    // Between Dates shows both pickers, with the To row at y 131, and grows the
                    // form to 335.
                    lblDtTo.Visible = true;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = true;
                    dtpFrom.Visible = true;
                    lblDtTo.Location = new Point(14, 137);
                    dtpTo.Location = new Point(210, 131);
                    cmbBkupLocation.Location = new Point(210, 160);
                    lblBcakupLoc.Location = new Point(14, 163);
                    lblrestoreloc.Location = new Point(14, 193);
                    lblRestoreLocation.Location = new Point(207, 193);
                    pnlbuttons.Location = new Point(7, 264);
                    lblWarning.Location = new Point(14, 311);
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                    lineB.Y1 = 334;
                    lineB.Y2 = 334;
                    lineL.Y2 = 335;
                    lineR.Y2 = 335;
                    this.Height = 335;
                }
                else if (cmbDate.Text == "Between Dates" && cmbBkupLocation.Text == "Have a Disk")
                {
                    // Same as Between Dates with All, plus the disk labels under the restore
                    // location.
                    lblDtTo.Visible = true;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = true;
                    dtpFrom.Visible = true;
                    lblDtTo.Location = new Point(14, 137);
                    dtpTo.Location = new Point(210, 131);
                    cmbBkupLocation.Location = new Point(210, 160);
                    lblBcakupLoc.Location = new Point(14, 163);
                    lblrestoreloc.Location = new Point(14, 193);
                    lblRestoreLocation.Location = new Point(207, 193);
                    pnlbuttons.Location = new Point(7, 264);
                    lblWarning.Location = new Point(14, 311);
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                    lineB.Y1 = 334;
                    lineB.Y2 = 334;
                    lineL.Y2 = 335;
                    lineR.Y2 = 335;
                    this.Height = 335;
                    lblHaveadisklocation.Location = new Point(lblRestoreLocation.Location.X, (lblRestoreLocation.Location.Y + 30));
                    lblHaveADiskLoc.Location = new Point(lblrestoreloc.Location.X, (lblrestoreloc.Location.Y + 30));
                }
                else if (cmbDate.Text == "Between Dates" && (cmbBkupLocation.Text == "Server" || cmbBkupLocation.Text == "Local" || cmbBkupLocation.Text == "Cloud"))
                {
                    lblDtTo.Visible = true;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = true;
                    dtpFrom.Visible = true;
                    lblDtTo.Location = new Point(14, 137);
                    dtpTo.Location = new Point(210, 131);
                    cmbBkupLocation.Location = new Point(210, 160);
                    lblBcakupLoc.Location = new Point(14, 163);
                    lblrestoreloc.Location = new Point(14, 193);
                    lblRestoreLocation.Location = new Point(207, 193);
                    pnlbuttons.Location = new Point(7, 264);
                    lblWarning.Location = new Point(14, 311);
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                    lineB.Y1 = 334;
                    lineB.Y2 = 334;
                    lineL.Y2 = 335;
                    lineR.Y2 = 335;
                    this.Height = 335;
                    // Besides the layout, this branch also clears any Have a Disk path and hides
                    // its labels.
                    Manager.strHaveDiskPath = "";
                    lblHaveADiskLoc.Visible = false;
                    lblHaveadisklocation.Visible = false;
                    lblHaveadisklocation.Text = "";
                }
                else if (cmbDate.Text != "Between Dates" && cmbDate.Text != "All" && cmbBkupLocation.Text == "Have a Disk")
                {
                    // Covers On, Before and After Date with Have a Disk: the 310-pixel layout plus
                    // the disk labels.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = true;
                    cmbBkupLocation.Location = new Point(210, 134);
                    lblBcakupLoc.Location = new Point(14, 137);
                    lblrestoreloc.Location = new Point(14, 167);
                    lblRestoreLocation.Location = new Point(207, 167);
                    pnlbuttons.Location = new Point(7, 238);
                    lblWarning.Location = new Point(14, 285);
                    lineB.Y1 = 309;
                    lineB.Y2 = 309;
                    lineL.Y2 = 310;
                    lineR.Y2 = 310;
                    this.Height = 310;
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                    lblHaveadisklocation.Location = new Point(lblRestoreLocation.Location.X, (lblRestoreLocation.Location.Y + 30));
                    lblHaveADiskLoc.Location = new Point(lblrestoreloc.Location.X, (lblrestoreloc.Location.Y + 30));
                }
                else if (cmbDate.Text != "Between Dates" && cmbDate.Text != "All" && cmbBkupLocation.Text != "Have a Disk")
                {
                    // Covers the single-date modes with any other location text. It also places
                    // the disk labels, whose visibility is left as it was.
                    lblDtTo.Visible = false;
                    lblDtFrom.Visible = true;
                    dtpTo.Visible = false;
                    dtpFrom.Visible = true;
                    cmbBkupLocation.Location = new Point(210, 134);
                    lblBcakupLoc.Location = new Point(14, 137);
                    lblrestoreloc.Location = new Point(14, 167);
                    lblRestoreLocation.Location = new Point(207, 167);
                    pnlbuttons.Location = new Point(7, 238);
                    lblWarning.Location = new Point(14, 285);
                    lineB.Y1 = 309;
                    lineB.Y2 = 309;
                    lineL.Y2 = 310;
                    lineR.Y2 = 310;
                    this.Height = 310;
                    dtpFrom.Location = new Point(210, 100);
                    lblDtFrom.Location = new Point(14, 106);
                    lblHaveadisklocation.Location = new Point(lblRestoreLocation.Location.X, (lblRestoreLocation.Location.Y + 30));
                    lblHaveADiskLoc.Location = new Point(lblrestoreloc.Location.X, (lblrestoreloc.Location.Y + 30));
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Moves the main labels to fixed per-culture positions. English US and any culture not
        /// listed keep their current positions. Exceptions are swallowed.
        /// </summary>
        private void SetLocation(string sCulture)
        {
            try
            {

                switch (sCulture)
                {

                    case "English US":
                        break;
                    case "French (Canadian)":
                        lblbackupset.Location = new Point(56, 52);
                        lblDate.Location = new Point(70, 88);
                        lblDtFrom.Location = new Point(108, 122);
                        lblDtTo.Location = new Point(121, 156);
                        lblrestoreloc.Location = new Point(10, 5);
                        break;
                    case "German":
                        lblbackupset.Location = new Point(77, 52);
                        lblDate.Location = new Point(83, 88);
                        lblDtFrom.Location = new Point(82, 122);
                        lblDtTo.Location = new Point(101, 156);
                        lblrestoreloc.Location = new Point(3, 5);
                        break;
                    case "Hungarian":
                        lblbackupset.Location = new Point(61, 52);
                        lblDate.Location = new Point(77, 88);
                        lblDtFrom.Location = new Point(98, 122);
                        lblDtTo.Location = new Point(119, 156);
                        lblrestoreloc.Location = new Point(50, 5);
                        break;
                    case "Italian":
                        lblbackupset.Location = new Point(84, 52);
                        lblDate.Location = new Point(69, 88);
                        lblDtFrom.Location = new Point(115, 122);
                        lblDtTo.Location = new Point(122, 156);
                        lblrestoreloc.Location = new Point(44, 5);
                        break;
                    case "Portuguese":
                        lblbackupset.Location = new Point(49, 52);
                        lblDate.Location = new Point(61, 88);
                        lblDtFrom.Location = new Point(114, 122);
                        lblDtTo.Location = new Point(104, 156);
                        lblrestoreloc.Location = new Point(7, 5);
                        break;
                    case "Spanish (Spanish)":
                        lblbackupset.Location = new Point(40, 52);
                        lblDate.Location = new Point(53, 88);
                        lblDtFrom.Location = new Point(108, 122);
                        lblDtTo.Location = new Point(116, 156);
                        lblrestoreloc.Location = new Point(11, 5);
                        break;
                    case "Swedish":
                        lblbackupset.Location = new Point(97, 52);
                        lblDate.Location = new Point(78, 88);
                        lblDtFrom.Location = new Point(94, 122);
                        lblDtTo.Location = new Point(102, 156);
                        lblrestoreloc.Location = new Point(73, 5);
                        break;

                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        ///  Gets the string from culture file
        /// </summary>
        /// <param name="sCultureLocation"> Culture File Location</param>
        /// <param name="sSection">Section name</param>
        /// <param name="sKey"> Key Value</param>
        /// <param name="sdefaultValue"> Default Values</param>
        /// <returns></returns>
        private string getcultureText(string sCulturelocation, string sSection, string sKey, string sdefaultValue)
        {
            // Returns the INI value, or the default when IniFile has no path. When reading throws,
            // the result is an empty string rather than the default, because strVal starts empty.
            // Example: a failing read of btnCancel returns "", not "Cancel".
            IniFile objCultureFile = null;
            string strVal = string.Empty;
            try
            {
                objCultureFile = new IniFile(sCulturelocation);
                if (objCultureFile.path != null)
                {
                    strVal = objCultureFile.IniReadValue(sSection, sKey, sdefaultValue);
                }
                else
                    strVal = sdefaultValue;

            }
            catch (Exception ex)
            {
                // The failure is logged and the empty string is returned.
                objCultureFile = null;
                Manager.WriteLog("Exception[getcultureText()] : " + ex.Message, 0);
            }
            objCultureFile = null;
            return strVal;
        }

        /// <summary>
        /// Get string form culture file and Fill UI text
        /// </summary>
        private void Loadculture()
        {
            // Fills the form's texts from the NGRestore section of the culture file, each with its
            // English default. An exception part-way is logged and leaves the remaining texts at
            // their designer values.
            string strval = string.Empty;
            try
            {
                // langfile must already hold the path GetLangFilePath found; the constructor calls
                // this only when bLoadCustom is true.
                lblBcakupLoc.Text = getcultureText(langfile, "NGRestore", "lblBackupLocation", "Backup Location");
                lblHeader.Text = getcultureText(langfile, "NGRestore", "lblHeaderrestoreall", "Restore All");
                lblbackupset.Text = getcultureText(langfile, "NGRestore", "lblbackupset", "Backup Set");
                lblDate.Text = getcultureText(langfile, "NGRestore", "lblDate", "Date Search");
                lblDtFrom.Text = getcultureText(langfile, "NGRestore", "lblDtFrom", "Date From");
                lblDtTo.Text = getcultureText(langfile, "NGRestore", "lblDtTo", "Date To");
                lblrestoreloc.Text = getcultureText(langfile, "NGRestore", "lblRedirectLocation", "Restore Location");

                btnNext.Text = getcultureText(langfile, "NGRestore", "btnNext", "Ok");
                btnCancel.Text = getcultureText(langfile, "NGRestore", "btnCancel", "Cancel");
                btnChangeLocation.Text = getcultureText(langfile, "NGRestore", "btnChangeLocation", "Change Location");
                lblHaveADiskLoc.Text = getcultureText(langfile, "NGRestore", "lblHaveDiskLocation", "Have A Disk Location");
                // The warning is built from two keys joined with a slash. With both defaults it
                // reads "Only Normal/Flat Files will be restored.".
                strval = getcultureText(langfile, "NGRestore", "lblWarning1", "Only Normal");
                lblWarning.Text = strval + "/";
                strval = getcultureText(langfile, "NGRestore", "lblWarning2", "Flat Files will be restored.");
                lblWarning.Text = lblWarning.Text + strval;

            }
            catch (Exception ex)
            {
                Manager.WriteLog("Exception[Loadculture()] : " + ex.Message, 0);
            }
        }

        #endregion

        #region Delegate Declarations

        public delegate void IdleDelegate();

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The tooltip is created with this container, so it is released when Dispose disposes the
        /// container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.LinkLabel lbtnMinimize;
        private System.Windows.Forms.LinkLabel lbtnClose;
        private System.Windows.Forms.Label lblHeader;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer2;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineShape1;
        internal System.Windows.Forms.Button btnNext;
        internal System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cmbBackupset;
        private System.Windows.Forms.Label lblbackupset;
        private System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.ComboBox cmbDate;
        private System.Windows.Forms.DateTimePicker dtpFrom;
        private System.Windows.Forms.Label lblDtFrom;
        private System.Windows.Forms.Label lblDtTo;
        private System.Windows.Forms.DateTimePicker dtpTo;
        private System.Windows.Forms.Label lblrestoreloc;
        private System.Windows.Forms.Label lblAssignRedirectLocation;
        internal System.Windows.Forms.Button btnChangeLocation;
        private System.Windows.Forms.FolderBrowserDialog fldrRestore;
        private System.Windows.Forms.ToolTip tooltipLocation;
        private System.Windows.Forms.LinkLabel lnklabelMinimize;
        private System.Windows.Forms.LinkLabel lnklabelClose;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer3;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineL;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineB;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineR;
        private System.Windows.Forms.Label lblRestoreLocation;
        private System.Windows.Forms.ComboBox cmbBkupLocation;
        private System.Windows.Forms.Label lblBcakupLoc;
        private System.Windows.Forms.Label lblHaveadisklocation;
        private System.Windows.Forms.Label lblHaveADiskLoc;
        private System.Windows.Forms.Label lblWarning;
        private System.Windows.Forms.Panel pnlbuttons;

        /// <summary>
        /// Disposes the components container when disposing; the base Form then disposes its child
        /// controls.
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
        /// Designer layout: positions, fonts and event wiring for the controls. Run-time code
        /// replaces much of it: ControlStyle resets the colors, Dynamiccontrollocation moves
        /// controls and sets the height, and Loadculture replaces texts. NGRestore_Load clears the
        /// cmbDate items added here and adds them again.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lnklabelMinimize = new System.Windows.Forms.LinkLabel();
            this.lnklabelClose = new System.Windows.Forms.LinkLabel();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.lbtnMinimize = new System.Windows.Forms.LinkLabel();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.shapeContainer2 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.lineShape1 = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cmbBackupset = new System.Windows.Forms.ComboBox();
            this.lblbackupset = new System.Windows.Forms.Label();
            this.lblDate = new System.Windows.Forms.Label();
            this.cmbDate = new System.Windows.Forms.ComboBox();
            this.dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.lblDtFrom = new System.Windows.Forms.Label();
            this.lblDtTo = new System.Windows.Forms.Label();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.lblrestoreloc = new System.Windows.Forms.Label();
            this.lblAssignRedirectLocation = new System.Windows.Forms.Label();
            this.btnChangeLocation = new System.Windows.Forms.Button();
            this.fldrRestore = new System.Windows.Forms.FolderBrowserDialog();
            this.tooltipLocation = new System.Windows.Forms.ToolTip(this.components);
            this.lblWarning = new System.Windows.Forms.Label();
            this.cmbBkupLocation = new System.Windows.Forms.ComboBox();
            this.lblBcakupLoc = new System.Windows.Forms.Label();
            this.lblHaveadisklocation = new System.Windows.Forms.Label();
            this.lblHaveADiskLoc = new System.Windows.Forms.Label();
            this.lblRestoreLocation = new System.Windows.Forms.Label();
            this.shapeContainer3 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.lineB = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.lineR = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.lineL = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.pnlbuttons = new System.Windows.Forms.Panel();
            this.pnltopPanel.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.pnlbuttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.BackColor = System.Drawing.Color.White;
            this.pnltopPanel.Controls.Add(this.lnklabelMinimize);
            this.pnltopPanel.Controls.Add(this.lnklabelClose);
            this.pnltopPanel.Controls.Add(this.pnlControls);
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.shapeContainer2);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(438, 34);
            this.pnltopPanel.TabIndex = 14;
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lnklabelMinimize
            // 
            this.lnklabelMinimize.AutoSize = true;
            this.lnklabelMinimize.Location = new System.Drawing.Point(401, 8);
            this.lnklabelMinimize.Name = "lnklabelMinimize";
            this.lnklabelMinimize.Size = new System.Drawing.Size(10, 13);
            this.lnklabelMinimize.TabIndex = 88;
            this.lnklabelMinimize.TabStop = true;
            this.lnklabelMinimize.Text = "-";
            this.lnklabelMinimize.MouseLeave += new System.EventHandler(this.lnklabelMinimize_MouseLeave);
            this.lnklabelMinimize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklabelMinimize_LinkClicked);
            this.lnklabelMinimize.MouseHover += new System.EventHandler(this.lnklabelMinimize_MouseHover);
            // 
            // lnklabelClose
            // 
            this.lnklabelClose.AutoSize = true;
            this.lnklabelClose.Location = new System.Drawing.Point(419, 8);
            this.lnklabelClose.Name = "lnklabelClose";
            this.lnklabelClose.Size = new System.Drawing.Size(14, 13);
            this.lnklabelClose.TabIndex = 87;
            this.lnklabelClose.TabStop = true;
            this.lnklabelClose.Text = "X";
            this.lnklabelClose.MouseLeave += new System.EventHandler(this.lnklabelClose_MouseLeave);
            this.lnklabelClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklabelClose_LinkClicked);
            this.lnklabelClose.MouseHover += new System.EventHandler(this.lnklabelClose_MouseHover);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.lbtnMinimize);
            this.pnlControls.Controls.Add(this.lbtnClose);
            this.pnlControls.ForeColor = System.Drawing.SystemColors.ControlText;
            this.pnlControls.Location = new System.Drawing.Point(1222, 9);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(51, 18);
            this.pnlControls.TabIndex = 85;
            // 
            // lbtnMinimize
            // 
            this.lbtnMinimize.AutoSize = true;
            this.lbtnMinimize.BackColor = System.Drawing.Color.Silver;
            this.lbtnMinimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnMinimize.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnMinimize.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnMinimize.Location = new System.Drawing.Point(3, 3);
            this.lbtnMinimize.Name = "lbtnMinimize";
            this.lbtnMinimize.Size = new System.Drawing.Size(19, 16);
            this.lbtnMinimize.TabIndex = 85;
            this.lbtnMinimize.TabStop = true;
            this.lbtnMinimize.Text = "-";
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(28, 3);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 84;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.lblHeader.Location = new System.Drawing.Point(3, 8);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(83, 19);
            this.lblHeader.TabIndex = 2;
            this.lblHeader.Text = "Restore All";
            this.lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseMove);
            this.lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseDown);
            this.lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseUp);
            // 
            // shapeContainer2
            // 
            this.shapeContainer2.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer2.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer2.Name = "shapeContainer2";
            this.shapeContainer2.Size = new System.Drawing.Size(438, 34);
            this.shapeContainer2.TabIndex = 86;
            this.shapeContainer2.TabStop = false;
            // 
            // shapeContainer1
            // 
            this.shapeContainer1.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.lineShape1});
            this.shapeContainer1.Size = new System.Drawing.Size(1300, 725);
            this.shapeContainer1.TabIndex = 13;
            this.shapeContainer1.TabStop = false;
            // 
            // lineShape1
            // 
            this.lineShape1.Name = "lineShape1";
            this.lineShape1.X1 = -2;
            this.lineShape1.X2 = 1282;
            this.lineShape1.Y1 = 39;
            this.lineShape1.Y2 = 39;
            // 
            // btnNext
            // 
            this.btnNext.BackColor = System.Drawing.Color.White;
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNext.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.btnNext.Location = new System.Drawing.Point(190, 8);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(78, 24);
            this.btnNext.TabIndex = 22;
            this.btnNext.Text = "Ok";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.MouseLeave += new System.EventHandler(this.btnNext_MouseLeave);
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            this.btnNext.MouseEnter += new System.EventHandler(this.btnNext_MouseEnter);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.btnCancel.Location = new System.Drawing.Point(280, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(78, 24);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.MouseLeave += new System.EventHandler(this.btnCancel_MouseLeave);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            // 
            // cmbBackupset
            // 
            this.cmbBackupset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBackupset.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.cmbBackupset.FormattingEnabled = true;
            this.cmbBackupset.Location = new System.Drawing.Point(158, 41);
            this.cmbBackupset.Name = "cmbBackupset";
            this.cmbBackupset.Size = new System.Drawing.Size(146, 23);
            this.cmbBackupset.TabIndex = 24;
            // 
            // lblbackupset
            // 
            this.lblbackupset.AutoSize = true;
            this.lblbackupset.BackColor = System.Drawing.Color.White;
            this.lblbackupset.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblbackupset.ForeColor = System.Drawing.Color.Black;
            this.lblbackupset.Location = new System.Drawing.Point(14, 44);
            this.lblbackupset.Name = "lblbackupset";
            this.lblbackupset.Size = new System.Drawing.Size(66, 15);
            this.lblbackupset.TabIndex = 25;
            this.lblbackupset.Text = "Backup Set";
            // 
            // lblDate
            // 
            this.lblDate.AutoSize = true;
            this.lblDate.BackColor = System.Drawing.Color.White;
            this.lblDate.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblDate.ForeColor = System.Drawing.Color.Black;
            this.lblDate.Location = new System.Drawing.Point(14, 74);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(72, 15);
            this.lblDate.TabIndex = 33;
            this.lblDate.Text = "Date Search";
            // 
            // cmbDate
            // 
            this.cmbDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDate.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.cmbDate.FormattingEnabled = true;
            this.cmbDate.Items.AddRange(new object[] {
            "All",
            "On Date",
            "Before Date",
            "After Date",
            "Between Dates"});
            this.cmbDate.Location = new System.Drawing.Point(158, 71);
            this.cmbDate.Name = "cmbDate";
            this.cmbDate.Size = new System.Drawing.Size(146, 23);
            this.cmbDate.TabIndex = 34;
            this.cmbDate.SelectedIndexChanged += new System.EventHandler(this.cmbDate_SelectedIndexChanged);
            // 
            // dtpFrom
            // 
            this.dtpFrom.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpFrom.Location = new System.Drawing.Point(158, 100);
            this.dtpFrom.Name = "dtpFrom";
            this.dtpFrom.Size = new System.Drawing.Size(146, 23);
            this.dtpFrom.TabIndex = 35;
            // 
            // lblDtFrom
            // 
            this.lblDtFrom.AutoSize = true;
            this.lblDtFrom.BackColor = System.Drawing.Color.White;
            this.lblDtFrom.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblDtFrom.ForeColor = System.Drawing.Color.Black;
            this.lblDtFrom.Location = new System.Drawing.Point(14, 106);
            this.lblDtFrom.Name = "lblDtFrom";
            this.lblDtFrom.Size = new System.Drawing.Size(65, 15);
            this.lblDtFrom.TabIndex = 36;
            this.lblDtFrom.Text = "Date From";
            // 
            // lblDtTo
            // 
            this.lblDtTo.AutoSize = true;
            this.lblDtTo.BackColor = System.Drawing.Color.White;
            this.lblDtTo.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblDtTo.ForeColor = System.Drawing.Color.Black;
            this.lblDtTo.Location = new System.Drawing.Point(14, 137);
            this.lblDtTo.Name = "lblDtTo";
            this.lblDtTo.Size = new System.Drawing.Size(48, 15);
            this.lblDtTo.TabIndex = 37;
            this.lblDtTo.Text = "Date To";
            // 
            // dtpTo
            // 
            this.dtpTo.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpTo.Location = new System.Drawing.Point(158, 131);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new System.Drawing.Size(146, 23);
            this.dtpTo.TabIndex = 38;
            // 
            // lblrestoreloc
            // 
            this.lblrestoreloc.AutoSize = true;
            this.lblrestoreloc.BackColor = System.Drawing.Color.Transparent;
            this.lblrestoreloc.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblrestoreloc.ForeColor = System.Drawing.Color.Black;
            this.lblrestoreloc.Location = new System.Drawing.Point(14, 193);
            this.lblrestoreloc.Name = "lblrestoreloc";
            this.lblrestoreloc.Size = new System.Drawing.Size(99, 15);
            this.lblrestoreloc.TabIndex = 39;
            this.lblrestoreloc.Text = "Restore Location";
            // 
            // lblAssignRedirectLocation
            // 
            this.lblAssignRedirectLocation.AutoSize = true;
            this.lblAssignRedirectLocation.BackColor = System.Drawing.Color.Transparent;
            this.lblAssignRedirectLocation.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAssignRedirectLocation.ForeColor = System.Drawing.Color.Black;
            this.lblAssignRedirectLocation.Location = new System.Drawing.Point(155, 196);
            this.lblAssignRedirectLocation.MaximumSize = new System.Drawing.Size(280, 30);
            this.lblAssignRedirectLocation.Name = "lblAssignRedirectLocation";
            this.lblAssignRedirectLocation.Size = new System.Drawing.Size(102, 15);
            this.lblAssignRedirectLocation.TabIndex = 40;
            this.lblAssignRedirectLocation.Text = "Original Location";
            // 
            // btnChangeLocation
            // 
            this.btnChangeLocation.BackColor = System.Drawing.Color.White;
            this.btnChangeLocation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnChangeLocation.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnChangeLocation.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.btnChangeLocation.Location = new System.Drawing.Point(10, 8);
            this.btnChangeLocation.Name = "btnChangeLocation";
            this.btnChangeLocation.Size = new System.Drawing.Size(173, 24);
            this.btnChangeLocation.TabIndex = 41;
            this.btnChangeLocation.Text = "Change Location";
            this.btnChangeLocation.UseVisualStyleBackColor = false;
            this.btnChangeLocation.MouseLeave += new System.EventHandler(this.btnChangeLocation_MouseLeave);
            this.btnChangeLocation.Click += new System.EventHandler(this.btnChangeLocation_Click);
            this.btnChangeLocation.MouseEnter += new System.EventHandler(this.btnChangeLocation_MouseEnter);
            // 
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblWarning.Location = new System.Drawing.Point(14, 311);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(222, 15);
            this.lblWarning.TabIndex = 44;
            this.lblWarning.Text = "Only Normal/Flat Files will be restored.";
            // 
            // cmbBkupLocation
            // 
            this.cmbBkupLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBkupLocation.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.cmbBkupLocation.FormattingEnabled = true;
            this.cmbBkupLocation.Location = new System.Drawing.Point(158, 160);
            this.cmbBkupLocation.Name = "cmbBkupLocation";
            this.cmbBkupLocation.Size = new System.Drawing.Size(146, 23);
            this.cmbBkupLocation.TabIndex = 48;
            this.cmbBkupLocation.SelectedIndexChanged += new System.EventHandler(this.cmbBkupLocation_SelectedIndexChanged);
            // 
            // lblBcakupLoc
            // 
            this.lblBcakupLoc.AutoSize = true;
            this.lblBcakupLoc.BackColor = System.Drawing.Color.White;
            this.lblBcakupLoc.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblBcakupLoc.ForeColor = System.Drawing.Color.Black;
            this.lblBcakupLoc.Location = new System.Drawing.Point(14, 163);
            this.lblBcakupLoc.Name = "lblBcakupLoc";
            this.lblBcakupLoc.Size = new System.Drawing.Size(94, 15);
            this.lblBcakupLoc.TabIndex = 49;
            this.lblBcakupLoc.Text = "Backup Location";
            // 
            // lblHaveadisklocation
            // 
            this.lblHaveadisklocation.AutoSize = true;
            this.lblHaveadisklocation.BackColor = System.Drawing.Color.Transparent;
            this.lblHaveadisklocation.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblHaveadisklocation.ForeColor = System.Drawing.Color.Black;
            this.lblHaveadisklocation.Location = new System.Drawing.Point(155, 223);
            this.lblHaveadisklocation.MaximumSize = new System.Drawing.Size(280, 30);
            this.lblHaveadisklocation.Name = "lblHaveadisklocation";
            this.lblHaveadisklocation.Size = new System.Drawing.Size(220, 15);
            this.lblHaveadisklocation.TabIndex = 51;
            this.lblHaveadisklocation.Text = "C:\\Program Files (x86)\\Remote Backup";
            // 
            // lblHaveADiskLoc
            // 
            this.lblHaveADiskLoc.AutoSize = true;
            this.lblHaveADiskLoc.BackColor = System.Drawing.Color.Transparent;
            this.lblHaveADiskLoc.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblHaveADiskLoc.ForeColor = System.Drawing.Color.Black;
            this.lblHaveADiskLoc.Location = new System.Drawing.Point(14, 223);
            this.lblHaveADiskLoc.Name = "lblHaveADiskLoc";
            this.lblHaveADiskLoc.Size = new System.Drawing.Size(119, 15);
            this.lblHaveADiskLoc.TabIndex = 50;
            this.lblHaveADiskLoc.Text = "Have A Disk Location";
            // 
            // lblRestoreLocation
            // 
            this.lblRestoreLocation.AutoSize = true;
            this.lblRestoreLocation.BackColor = System.Drawing.Color.Transparent;
            this.lblRestoreLocation.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblRestoreLocation.ForeColor = System.Drawing.Color.Black;
            this.lblRestoreLocation.Location = new System.Drawing.Point(155, 193);
            this.lblRestoreLocation.MaximumSize = new System.Drawing.Size(280, 30);
            this.lblRestoreLocation.Name = "lblRestoreLocation";
            this.lblRestoreLocation.Size = new System.Drawing.Size(220, 15);
            this.lblRestoreLocation.TabIndex = 42;
            this.lblRestoreLocation.Text = "C:\\Program Files (x86)\\Remote Backup";
            // 
            // shapeContainer3
            // 
            this.shapeContainer3.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer3.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer3.Name = "shapeContainer3";
            this.shapeContainer3.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.lineB,
            this.lineR,
            this.lineL});
            this.shapeContainer3.Size = new System.Drawing.Size(837, 299);
            this.shapeContainer3.TabIndex = 43;
            this.shapeContainer3.TabStop = false;
            // 
            // lineB
            // 
            this.lineB.BorderColor = System.Drawing.SystemColors.Highlight;
            this.lineB.BorderWidth = 2;
            this.lineB.Name = "lineB";
            this.lineB.X1 = 1;
            this.lineB.X2 = 438;
            this.lineB.Y1 = 264;
            this.lineB.Y2 = 263;
            // 
            // lineR
            // 
            this.lineR.BorderColor = System.Drawing.SystemColors.Highlight;
            this.lineR.BorderWidth = 2;
            this.lineR.Name = "lineR";
            this.lineR.X1 = 437;
            this.lineR.X2 = 437;
            this.lineR.Y1 = 0;
            this.lineR.Y2 = 267;
            // 
            // lineL
            // 
            this.lineL.BorderColor = System.Drawing.SystemColors.Highlight;
            this.lineL.BorderWidth = 2;
            this.lineL.Name = "lineL";
            this.lineL.X1 = 1;
            this.lineL.X2 = 0;
            this.lineL.Y1 = -2;
            this.lineL.Y2 = 265;
            // 
            // pnlbuttons
            // 
            this.pnlbuttons.Controls.Add(this.btnCancel);
            this.pnlbuttons.Controls.Add(this.btnChangeLocation);
            this.pnlbuttons.Controls.Add(this.btnNext);
            this.pnlbuttons.Location = new System.Drawing.Point(7, 264);
            this.pnlbuttons.Name = "pnlbuttons";
            this.pnlbuttons.Size = new System.Drawing.Size(387, 41);
            this.pnlbuttons.TabIndex = 52;
            // 
            // NGRestore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(438, 335);
            this.Controls.Add(this.pnlbuttons);
            this.Controls.Add(this.cmbBkupLocation);
            this.Controls.Add(this.lblBcakupLoc);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.lblHaveadisklocation);
            this.Controls.Add(this.lblHaveADiskLoc);
            this.Controls.Add(this.dtpTo);
            this.Controls.Add(this.lblRestoreLocation);
            this.Controls.Add(this.lblDtTo);
            this.Controls.Add(this.lblDtFrom);
            this.Controls.Add(this.lblrestoreloc);
            this.Controls.Add(this.dtpFrom);
            this.Controls.Add(this.pnltopPanel);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.lblAssignRedirectLocation);
            this.Controls.Add(this.cmbBackupset);
            this.Controls.Add(this.cmbDate);
            this.Controls.Add(this.lblbackupset);
            this.Controls.Add(this.shapeContainer3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NGRestore";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NGRestore";
            this.Load += new System.EventHandler(this.NGRestore_Load);
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.pnlbuttons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
