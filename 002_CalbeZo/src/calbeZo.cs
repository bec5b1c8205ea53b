/*
 * Runs the restore window: a borderless form whose main area is the NGRestoreUI control, with link
 * labels for close and minimize, a draggable top panel, and a status strip with a marquee progress
 * bar and elapsed time. Each constructor reads the client settings key from HKLM, derives the
 * backup.mdb path, database type and credentials, and copies them into the static
 * Restore.UIControls.Manager settings that the control also reads. The silent constructor skips
 * the designer layout, builds only the restore control, then calls InitiateConnection and
 * AddMarkedFilestoRestore. The control raises events back into this form: file-info requests are
 * answered from Access or SQL Server according to Manager.DBType, finished files have their mark
 * reset, and cancel closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Diagnostics;
using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        private bool bSilentInterface;// Silent Process
        private bool bRestoreFinished; // To Validate whether the ReSTORE is complete so as to exit the Program.
        /// <summary>
        /// Fallback key, opened only when REG_CLIENT_SETTINGS from the base class is absent; with
        /// RegistryView.Default a 32-bit process is already redirected under Wow6432Node, so this
        /// explicit path matters to a 64-bit process.
        /// </summary>
        private const string REG_CLIENT_SETTINGS_64 = @"Software\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings";
        private System.ComponentModel.IContainer components;
        private Dart.PowerTCP.Ftp.Ftp ftp1;
        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.LinkLabel lbtnMinimize;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Button btnMinimize;
        private System.Windows.Forms.Button btnClose;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer2;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar tsProgressBar;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineShape1;
        private System.Windows.Forms.Timer tmrProgress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblRight;
        private System.Windows.Forms.Label lblLeft;
        private System.Windows.Forms.LinkLabel lbtnClose;
        private System.Windows.Forms.Label lblBottom;
        private System.Windows.Forms.ToolStripStatusLabel tsDBType;
        private System.Windows.Forms.ToolStripStatusLabel tsStatusTime;
        private string sDBDatabase;
        private string sDBServer;
        private string sDBUser;
        private string sDBPass;
        private string gCulture;
        private string langfile;
        private string sMsg1;
        private string sMsg2 = "";
        /// <summary>
        /// Set true only when a non-"English US" culture has a language file that exists on disk;
        /// otherwise it keeps its default of false.
        /// </summary>
        private bool bLoadCustom;
        public System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch(); //Time Elapsed
        public System.Diagnostics.Stopwatch swLoad = new System.Diagnostics.Stopwatch(); //To calculate page loading time
        private int intFleCNT;
        /// <summary>
        /// Static, so the value is shared by every instance of this form rather than held per
        /// window.
        /// </summary>
        static string strFName = "";// For Client Name
        private string _sTemp;// For temp Restore Path.
        /// <summary>
        /// Set only by the silent constructor; RBrestoreUI_FileInfoRequested reads it to choose how
        /// file information is handed back to the control.
        /// </summary>
        private bool bLocalRestore;// Is Localserver in which we are performing restore?
        private string _sRoot;//Root Path of the Client files -> C:\Program Files\ApplicationName\Db
        string _sRefPath;//To get the Client file Path from dB (File Index Table)
        Thread thMain;
        Thread thSub;
        Thread thBatch;
        public string _DBPath;
        private System.Drawing.Point offset; // Form MOdel related
        private bool isTopPanelDragged; // Form Model related
        /// <summary>
        /// Unicode (W) entry point for reading INI values; nSize counts characters in
        /// lpReturnString, and the result is the number of characters copied.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);
        /// <summary>
        /// Unicode (W) entry point for writing INI values; a nonzero result means the write
        /// succeeded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);
        // REMOTE_BACKUP_SETTINGS: declared in CatalogForm.cs (the copy that builds)
        /// <summary>
        /// Initializes a new instance of the calbeZo class.
        /// </summary>
        public calbeZo()
        {
            // Every failure in the parameterless constructor is rethrown to the caller, so a form
            // is never returned half-configured.
            try
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // OpenBaseKey opens the local HKLM hive; the
                // 32-bit settings path is tried first and the Wow6432Node path only when that key
                // is absent.
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
                Microsoft.Win32.RegistryKey RemoteBackKey = hklm.OpenSubKey(REG_CLIENT_SETTINGS);
                string sTemp = "";
                if (RemoteBackKey == null)
                {
                    //for 64 BIT VERSION
                    RemoteBackKey = RemoteBackKey = hklm.OpenSubKey(REG_CLIENT_SETTINGS_64);
                }
                // If neither key opens, sTemp stays as initialised and the ClientDB lookup is
                // skipped; with ClientDB set to C:\Data, _DBPath becomes C:\Data\backup.mdb.
                if (RemoteBackKey != null)
                    sTemp = RemoteBackKey.GetValue("ClientDB").ToString();
                _DBPath = Path.Combine(sTemp, "backup.mdb");
                if (File.Exists(Path.Combine(sTemp, "rbicon.ico")))
                {
                    Icon ic = new Icon(Path.Combine(sTemp, "rbicon.ico"));
                    this.Icon = ic;
                }
                //::BRMS REVAMP - START
                try
                {
                    // Convert.ToInt32(null) gives 0 when the DBType value is absent; any
                    // exception, including one from a missing key, also falls back to 0, which is
                    // then logged as MSAccess.
                    intDBType = Convert.ToInt32(RemoteBackKey.GetValue("DBType"));
                }
                catch (Exception) { 
                    intDBType=0;
                }

                try
                {
                    // One missing value (ToString on a null GetValue) blanks all four fields,
                    // including any already read, so the Manager never receives a partial set of
                    // credentials.
                    sDBDatabase = RemoteBackKey.GetValue("DBName").ToString();
                    sDBServer = RemoteBackKey.GetValue("DBServer").ToString();
                    sDBUser = RemoteBackKey.GetValue("DBUser").ToString();
                    sDBPass = RemoteBackKey.GetValue("DBPass").ToString();
                    
                }
                catch
                {
                    sDBDatabase = string.Empty;
                    sDBServer = string.Empty;
                    sDBUser = string.Empty;
                    sDBPass = string.Empty;
                }
                //::BRMS REVAMP - END

                gCulture = (RemoteBackKey != null && RemoteBackKey.GetValue("Culture") != null) ? RemoteBackKey.GetValue("Culture").ToString() : null;

                //::BRMS REVAMP - START
                Restore.UIControls.Manager.DBServer = sDBServer;
                Restore.UIControls.Manager.DBName = sDBDatabase;
                Restore.UIControls.Manager.DBUser = sDBUser;
                Restore.UIControls.Manager.DBPass = sDBPass;
                // Manager.DBType must be assigned before the log branch below, which reads it
                // back.
                Restore.UIControls.Manager.DBType = intDBType;
                Restore.UIControls.Manager.DBPath = _DBPath;
                //::BRMS REVAMP - END

                if (gCulture != null && gCulture != "English US")
                {
                    // A language file is looked up only for a culture other than "English US"; a
                    // missing Culture value leaves gCulture null and skips this branch.
                    langfile = GetLangFilePath(gCulture);

                    if (langfile != null && File.Exists(langfile))
                    {
                        bLoadCustom = true;
                    }
                    else
                    {
                        bLoadCustom = false;
                    }
                }
                // Loadculture runs in every case; when the culture branch was skipped, bLoadCustom
                // keeps its earlier value.
                Loadculture();


                //::BRMS REVAMP
                if (Restore.UIControls.Manager.DBType.ToString() == "0")
                {
                    // DBType is an int, so its string form is "0" only for the value 0; every
                    // other value, including unknown ones, is logged as SQLServer.
                    Restore.UIControls.Manager.WriteLog("DBType : MSAccess", (int)Restore.UIControls.LogConstants.INFO);
                }
                else
                {
                    Restore.UIControls.Manager.WriteLog("DBType : SQLServer", (int)Restore.UIControls.LogConstants.INFO);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Initializes a new instance of the calbeZo class.
        /// </summary>
        /// <param name="bSilent">Whether the restore runs without the user interface.</param>
        /// <param name="strRedirectPath">The path the restored files are redirected to.</param>
        public calbeZo(bool bSilent, string strRedirectPath)
        {
            string sTemp = null;
            try
            {
                bSilentInterface = bSilent;
                // Overloaded constructor to support Silent Interface
                if (bSilent)
                {
                    // Silent mode builds only the restore control and wires its events; the
                    // designer layout, status strip and timer are not created.
                    InitializeControls(bSilent, strRedirectPath);
                }
                else
                {
                    InitializeComponent();
                }
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
                Microsoft.Win32.RegistryKey RemoteBackKey = hklm.OpenSubKey(REG_CLIENT_SETTINGS);
                // Every registry failure inside this block is swallowed; if neither key opens, the
                // first GetValue throws, leaving _DBPath, culture and the Manager settings unset
                // and sTemp null.
                try
                {
                    if (RemoteBackKey == null)
                    {
                        //for 64 BIT VERSION
                        RemoteBackKey = RemoteBackKey = hklm.OpenSubKey(REG_CLIENT_SETTINGS_64);
                    }
                    sTemp = RemoteBackKey.GetValue("ClientDB").ToString();
                    _DBPath = Path.Combine(sTemp, "backup.mdb");
                    try
                    {// Code tou Load Custom Text

                        // A missing Culture value throws here and skips Loadculture entirely,
                        // unlike the parameterless constructor, which calls it regardless; here
                        // culture is also loaded before the database settings are read.
                        gCulture = RemoteBackKey.GetValue("Culture").ToString();
                        if (gCulture != null && gCulture != "English US")
                        {
                            langfile = GetLangFilePath(gCulture);

                            if (langfile != null && File.Exists(langfile))
                            {
                                bLoadCustom = true;
                            }
                            else
                            {
                                bLoadCustom = false;
                            }
                        }

                        Loadculture();
                    }
                    catch (Exception) { }

                    //::BRMS REVAMP - START
                    try
                    {
                        intDBType = Convert.ToInt32(RemoteBackKey.GetValue("DBType"));
                    }
                    catch (Exception)
                    {
                        intDBType = 0;
                    }
                    try
                    {
                        sDBDatabase = RemoteBackKey.GetValue("DBName").ToString();
                        sDBServer = RemoteBackKey.GetValue("DBServer").ToString();
                        sDBUser = RemoteBackKey.GetValue("DBUser").ToString();
                        sDBPass = RemoteBackKey.GetValue("DBPass").ToString();

                    }
                    catch
                    {
                        sDBDatabase = string.Empty;
                        sDBServer = string.Empty;
                        sDBUser = string.Empty;
                        sDBPass = string.Empty;
                    }

                    Restore.UIControls.Manager.DBServer = sDBServer;
                    Restore.UIControls.Manager.DBName = sDBDatabase;
                    Restore.UIControls.Manager.DBUser = sDBUser;
                    Restore.UIControls.Manager.DBPass = sDBPass;
                    Restore.UIControls.Manager.DBType = intDBType;
                    Restore.UIControls.Manager.DBPath = _DBPath;
                    //::BRMS REVAMP - END
                }
                catch (Exception) { }
                // Silent mode connects first and then queues the marked files, so
                // AddMarkedFilestoRestore runs with the connection already set up.
                if (bSilent)
                {
                    // Silent Mode
                    InitiateConnection();
                    AddMarkedFilestoRestore();
                }
                else
                {
                    // If the registry read failed, sTemp is null and Path.Combine throws
                    // ArgumentNullException; the outer catch then logs it, and the DBType log line
                    // is skipped.
                    if (File.Exists(Path.Combine(sTemp, "rbicon.ico")))
                    {
                        Icon ic = new Icon(Path.Combine(sTemp, "rbicon.ico"));
                        this.Icon = ic;
                    }
                }

                //::BRMS REVAMP
                if (Restore.UIControls.Manager.DBType.ToString() == "0")
                {
                    Restore.UIControls.Manager.WriteLog("DBType : MSAccess", (int)Restore.UIControls.LogConstants.INFO);
                }
                else
                {
                    Restore.UIControls.Manager.WriteLog("DBType : SQLServer", (int)Restore.UIControls.LogConstants.INFO);
                }
            }
            catch (Exception eobj)
            {
                // Unlike the parameterless constructor, errors here are logged at INFO level and
                // not rethrown, so construction completes even when settings could not be read.
                Restore.UIControls.Manager.WriteLog("Error in calbeZo in calbeZo(), Error: " + eobj.Message, (int)Restore.UIControls.LogConstants.INFO);
            }
        }
        /// <summary>
        /// Discard any allocated resources before finalizing the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Any exception raised while disposing the components or the base form is swallowed.
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the 1049x725 borderless form: a white top panel whose mouse handlers drag the
        /// window, link-label close and minimize controls (the matching buttons stay hidden), a
        /// status strip, and thin blue labels acting as borders. It also wires every NGRestoreUI
        /// event; StepStarted enables tmrProgress so the timer ticks only once a restore step
        /// begins.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.lbtnMinimize = new System.Windows.Forms.LinkLabel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.btnMinimize = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.shapeContainer2 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.tsDBType = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            this.lineShape1 = new Microsoft.VisualBasic.PowerPacks.LineShape();
            this.tmrProgress = new System.Windows.Forms.Timer(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.lblRight = new System.Windows.Forms.Label();
            this.lblLeft = new System.Windows.Forms.Label();
            this.lblBottom = new System.Windows.Forms.Label();
            this.NGrestoreUI = new Restore.UIControls.NGRestoreUI();
            this.pnltopPanel.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.BackColor = System.Drawing.Color.White;
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            this.pnltopPanel.Controls.Add(this.lbtnMinimize);
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.btnMinimize);
            this.pnltopPanel.Controls.Add(this.btnClose);
            this.pnltopPanel.Controls.Add(this.shapeContainer2);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(1049, 39);
            this.pnltopPanel.TabIndex = 8;
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lbtnClose.Location = new System.Drawing.Point(1022, 11);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 87;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.MouseLeave += new System.EventHandler(this.lbtnClose_MouseLeave);
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked_1);
            this.lbtnClose.MouseHover += new System.EventHandler(this.lbtnClose_MouseHover);
            this.lbtnClose.MouseEnter += new System.EventHandler(this.lbtnClose_MouseEnter);
            // 
            // lbtnMinimize
            // 
            this.lbtnMinimize.AutoSize = true;
            this.lbtnMinimize.BackColor = System.Drawing.Color.Silver;
            this.lbtnMinimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnMinimize.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnMinimize.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnMinimize.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lbtnMinimize.Location = new System.Drawing.Point(997, 11);
            this.lbtnMinimize.Name = "lbtnMinimize";
            this.lbtnMinimize.Size = new System.Drawing.Size(19, 16);
            this.lbtnMinimize.TabIndex = 85;
            this.lbtnMinimize.TabStop = true;
            this.lbtnMinimize.Text = "-";
            this.lbtnMinimize.MouseLeave += new System.EventHandler(this.lbtnMinimize_MouseLeave);
            this.lbtnMinimize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnMinimize_LinkClicked);
            this.lbtnMinimize.MouseHover += new System.EventHandler(this.lbtnMinimize_MouseHover);
            this.lbtnMinimize.MouseEnter += new System.EventHandler(this.lbtnMinimize_MouseEnter);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.lblHeader.Location = new System.Drawing.Point(11, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(94, 19);
            this.lblHeader.TabIndex = 2;
            this.lblHeader.Text = "Restore Files";
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.btnMinimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMinimize.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMinimize.ForeColor = System.Drawing.Color.White;
            this.btnMinimize.Location = new System.Drawing.Point(907, 5);
            this.btnMinimize.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(30, 29);
            this.btnMinimize.TabIndex = 1;
            this.btnMinimize.Text = "-";
            this.btnMinimize.UseVisualStyleBackColor = false;
            this.btnMinimize.Visible = false;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Location = new System.Drawing.Point(939, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(30, 29);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "X";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Visible = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // shapeContainer2
            // 
            this.shapeContainer2.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer2.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer2.Name = "shapeContainer2";
            this.shapeContainer2.Size = new System.Drawing.Size(1049, 39);
            this.shapeContainer2.TabIndex = 86;
            this.shapeContainer2.TabStop = false;
            // 
            // statusStrip
            // 
            this.statusStrip.BackColor = System.Drawing.Color.White;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.tsProgressBar,
            this.tsDBType,
            this.tsStatusTime});
            this.statusStrip.Location = new System.Drawing.Point(0, 700);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.statusStrip.Size = new System.Drawing.Size(1049, 25);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 12;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AutoSize = false;
            this.toolStripStatusLabel1.BackColor = System.Drawing.Color.White;
            this.toolStripStatusLabel1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel1.Margin = new System.Windows.Forms.Padding(0, 1, 0, 4);
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(300, 20);
            this.toolStripStatusLabel1.Text = "Restore progress . . .";
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsProgressBar
            // 
            this.tsProgressBar.AutoSize = false;
            this.tsProgressBar.BackColor = System.Drawing.Color.White;
            this.tsProgressBar.Enabled = false;
            this.tsProgressBar.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsProgressBar.Margin = new System.Windows.Forms.Padding(1, 0, 5, 5);
            this.tsProgressBar.MarqueeAnimationSpeed = 50;
            this.tsProgressBar.Maximum = 0;
            this.tsProgressBar.Name = "tsProgressBar";
            this.tsProgressBar.Size = new System.Drawing.Size(440, 20);
            this.tsProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.tsProgressBar.Click += new System.EventHandler(this.tsProgressBar_Click);
            // 
            // tsDBType
            // 
            this.tsDBType.AutoSize = false;
            this.tsDBType.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsDBType.ForeColor = System.Drawing.SystemColors.Highlight;
            this.tsDBType.Margin = new System.Windows.Forms.Padding(6, 0, 0, 4);
            this.tsDBType.Name = "tsDBType";
            this.tsDBType.Size = new System.Drawing.Size(100, 21);
            this.tsDBType.Text = " Database : Access";
            // 
            // tsStatusTime
            // 
            this.tsStatusTime.AutoSize = false;
            this.tsStatusTime.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsStatusTime.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.tsStatusTime.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsStatusTime.Margin = new System.Windows.Forms.Padding(5, 0, 0, 2);
            this.tsStatusTime.Name = "tsStatusTime";
            this.tsStatusTime.Size = new System.Drawing.Size(175, 23);
            this.tsStatusTime.Spring = true;
            this.tsStatusTime.Text = "Elapsed: 00:00:00:00";
            this.tsStatusTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsStatusTime.ToolTipText = "DD:HH:MM:SS";
            // 
            // shapeContainer1
            // 
            this.shapeContainer1.Location = new System.Drawing.Point(0, 0);
            this.shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
            this.lineShape1});
            this.shapeContainer1.Size = new System.Drawing.Size(1049, 725);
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
            // tmrProgress
            // 
            this.tmrProgress.Tick += new System.EventHandler(this.tmrProgress_Tick);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(51, 153, 255);
            this.label2.Location = new System.Drawing.Point(1301, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(2, 662);
            this.label2.TabIndex = 88;
            this.label2.Text = "label2";
            // 
            // lblRight
            // 
            this.lblRight.BackColor = System.Drawing.Color.FromArgb(51, 153, 255);
            this.lblRight.Location = new System.Drawing.Point(1047, 0);
            this.lblRight.Name = "lblRight";
            this.lblRight.Size = new System.Drawing.Size(2, 725);
            this.lblRight.TabIndex = 89;
            // 
            // lblLeft
            // 
            this.lblLeft.BackColor = System.Drawing.Color.FromArgb(51, 153, 255);
            this.lblLeft.Location = new System.Drawing.Point(0, 2);
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Size = new System.Drawing.Size(2, 725);
            this.lblLeft.TabIndex = 90;
            // 
            // lblBottom
            // 
            this.lblBottom.BackColor = System.Drawing.Color.FromArgb(51, 153, 255);
            this.lblBottom.Location = new System.Drawing.Point(1, 723);
            this.lblBottom.Name = "lblBottom";
            this.lblBottom.Size = new System.Drawing.Size(1047, 2);
            this.lblBottom.TabIndex = 91;
            this.lblBottom.Text = "lblBottom";
            // 
            // NGrestoreUI
            // 
            this.NGrestoreUI.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.NGrestoreUI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NGrestoreUI.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.NGrestoreUI.Location = new System.Drawing.Point(0, 39);
            this.NGrestoreUI.Name = "NGrestoreUI";
            this.NGrestoreUI.Size = new System.Drawing.Size(993, 657);
            this.NGrestoreUI.TabIndex = 0;
            this.NGrestoreUI.Cancelled += new System.EventHandler(this.RBrestoreUI_Cancel);
            this.NGrestoreUI.RestoreFinished += new Restore.UIControls.RestoreDoneEventHandler(this.RBrestoreUI_RestoreFinished);
            this.NGrestoreUI.RestoreStarted += new Restore.UIControls.RestoreEventHandler(this.RBrestoreUI_RestoreStarted);
            this.NGrestoreUI.FileInfoRequested += new Restore.UIControls.FileInfoEventHandler(this.RBrestoreUI_FileInfoRequested);
            this.NGrestoreUI.SearchStarted += new Restore.UIControls.SearchEventHandler(this.RBrestoreUI_SearchStarted);
            this.NGrestoreUI.Checked += new Restore.UIControls.CheckEventHandler(this.RBrestoreUI_Checked);
            this.NGrestoreUI.FileRestoreFinished += new Restore.UIControls.FileRestoreDoneEventHandler(this.RBrestoreUI_FileRestoreFinished);
            this.NGrestoreUI.StepStarted += (s, e) => this.tmrProgress.Enabled = true;
            // 
            // calbeZo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1049, 725);
            this.Controls.Add(this.lblBottom);
            this.Controls.Add(this.lblLeft);
            this.Controls.Add(this.lblRight);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.pnltopPanel);
            this.Controls.Add(this.NGrestoreUI);
            this.Controls.Add(this.shapeContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "calbeZo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.RBrestoreUI_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.calbeZo_FormClosing);
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Wires five restore-control events (cancel, restore started and finished, file info, file
        /// finished); Checked, SearchStarted and StepStarted are left unwired in this mode.
        /// </summary>
        private void InitializeControls(bool bSilent, string strRedirectPath)
        {
            // Silent mode builds only the restore control and its handlers
            NGrestoreUI = new Restore.UIControls.NGRestoreUI(bSilent, strRedirectPath);
            NGrestoreUI.Cancelled += new System.EventHandler(RBrestoreUI_Cancel);
            NGrestoreUI.RestoreFinished += new Restore.UIControls.RestoreDoneEventHandler(RBrestoreUI_RestoreFinished);
            NGrestoreUI.RestoreStarted += new Restore.UIControls.RestoreEventHandler(RBrestoreUI_RestoreStarted);
            NGrestoreUI.FileInfoRequested += new Restore.UIControls.FileInfoEventHandler(RBrestoreUI_FileInfoRequested);
            NGrestoreUI.FileRestoreFinished += new Restore.UIControls.FileRestoreDoneEventHandler(RBrestoreUI_FileRestoreFinished);
        }

        #region properties
        /// <summary>
        /// Gets or sets where the Database is located
        /// </summary>
        public string DBPath
        {
            get { return _DBPath; }
            set { _DBPath = value; }
        }
        /// <summary>
        /// Gets or sets the connection string 
        /// </summary>
        public string ConnectionString
        {
            get { return _ConnString; }
            set { _ConnString = value; }
        }
        #endregion
        #region Dynamiccontrolposistion
        /// <summary>A size of the two layouts below, given in the pixels of the designer's 6x13 font (AutoScaleDimensions
        /// in InitializeComponent), at the font the form was scaled to (Mono's default font is larger).</summary>
        private System.Drawing.Size Scaled(int w, int h)
        {
            // Converts designer pixels to the current font scale; at 7x15 font units, Scaled(1049,
            // 725) gives (int)(1049*7/6)=1223 by (int)(725*15/13)=836, while at 6x13 the size is
            // unchanged.
            return new System.Drawing.Size((int)(w * CurrentAutoScaleDimensions.Width / 6F), (int)(h * CurrentAutoScaleDimensions.Height / 13F));
        }

        private void Dynamiccontrolposistion_nonEnglish()
        {
            // Restores the designer's full-width layout, scaled; Point(Size) uses the scaled width
            // and height as x and y.
            this.Size = Scaled(1049, 725);
            this.pnltopPanel.Size = Scaled(1049, 39);
            this.lbtnClose.Location = new System.Drawing.Point(Scaled(1022, 11));
            this.lbtnMinimize.Location = new System.Drawing.Point(Scaled(997, 11));
            this.lblRight.Location = new System.Drawing.Point(Scaled(1047, 0));
        }


        private void Dynamiccontrolposistion_English()
        {
            // Narrows the form to about 994 pixels and shifts the close, minimize and right-border
            // controls left so they stay at the new edge.
            this.Size = Scaled(994, 725);
            this.pnltopPanel.Size = Scaled(993, 39);
            this.lbtnClose.Location = new System.Drawing.Point(Scaled(960, 10));
            this.lbtnMinimize.Location = new System.Drawing.Point(Scaled(935, 10));
            this.lblRight.Location = new System.Drawing.Point(Scaled(992, 0));
        }

        #endregion

        #region Events

        private void RBrestoreUI_Cancel(object sender, EventArgs e)
        {
            // Closing the form runs the FormClosing handler registered in InitializeComponent.
            this.Close();
        }

        private void RBrestoreUI_FileInfoRequested(object sender, Restore.UIControls.FileEventArgs e)
        {
            cRestore CloudFiles = null;
            cRestore tr = e.RestoreList;
            Restore.UIControls.Manager.WriteLog("CALLING RBrestoreUI_FileInfoRequested()...", (int)Restore.UIControls.LogConstants.DEBUG);
            // Populate Restore class
            // Get Cloud Files to Populate
            if (e.RestoreList != null)
            {
                // The populator is chosen by the shared Manager.DBType; if that value matches
                // neither MSAccess nor SQLServer, CloudFiles stays null and null is passed to the
                // control.
                if (Restore.UIControls.Manager.DBType == (int)Restore.UIControls.DBType.MSAccess)
                {
                    CloudFiles = PopulateRestore(tr);
                }
                else if (Restore.UIControls.Manager.DBType == (int)Restore.UIControls.DBType.SQLServer)
                {
                    CloudFiles = PopulateRestore_forSQLDB(tr);
                }

                // Silent mode calls UpdateFileInformation directly, while the windowed form goes
                // through UpdateFileDelegate.
                if (bSilentInterface)
                {
                    NGrestoreUI.UpdateFileInformation(CloudFiles);
                }
                else
                {
                    NGrestoreUI.UpdateFileDelegate(CloudFiles);
                }
            }
        }

        private void calbeZo_Load_1(object sender, EventArgs e)
        {
            // Applies the customized text strings to the form.
            LoadCustomizedText();
        }

        private void RBrestoreUI_FileRestoreFinished(object sender, Restore.UIControls.FileIDEventArgs e)
        {
            long intFileID = 0;
            try
            {
                intFileID = e.FileID;
                // Only positive IDs reset a mark, so 0 or negative IDs are ignored; any exception
                // from ResetMarkedFile is swallowed, so one failed reset does not interrupt the
                // restore.
                if (intFileID > 0)
                {
                    ResetMarkedFile(intFileID);


                }

            }
            catch (Exception)
            { }
        }

        #endregion
    }
}
