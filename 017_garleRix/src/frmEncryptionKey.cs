/*
 * This partial Windows Forms class is the first step of a restore wizard, which reads an
 * encryption key for either a local restore or a web restore over FTP. Each constructor builds the
 * controls and sets the Xceed license keys. It then shows only the key-entry group and disables
 * Next, and picks the mode from its argument. For web mode it also fills the server URL and port
 * from ServerConfig.ini and creates the Ftp client. All constructors create a DR folder under Temp
 * on the Windows drive and hand it to the ServerParam form. The fields hold session, retry and
 * progress state that the wizard's later steps share.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using Xceed.FileSystem;
using Xceed.Zip;
using System.Runtime.InteropServices;
using RBSysLibNet82;
using Microsoft.Experimental.IO;
using Microsoft.Win32;

namespace garleRix
{
    public partial class frmEncryptionKey : Form
    {
        #region Private Constant Variables

        private const int maxValue = 99998;

        #endregion Private Constant Variables

        #region Private Variables

        private Point offset;
        private string sLoginError = "";
        private Ftp ftpClient;
        private string[] mIPArray;
        /// <summary>
        /// As a public const, other classes can read this as frmEncryptionKey.LogPath, and the
        /// compiler copies the value into any code that uses it.
        /// </summary>
        public const string LogPath = @"C:\RestoreAgent";
        private Socket socketControl;
        private string strMsg;
        private string strReply;
        private Int32 iReplyCode;
        private string ftpReplyCode;
        private string ftpReplyMessage;
        private bool isTopPanelDragged = false; // Keep track of dragging of top panel

        private string sInstallerTrigger = "";

        #endregion Private Variables

        #region Controls

        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.LinkLabel lbtnHelp;
        private System.Windows.Forms.LinkLabel lbtnMinimize;
        private System.Windows.Forms.LinkLabel lbtnClose;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Button btnMinimize;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnBrowseRoot;
        private System.Windows.Forms.Label lblSQLUsername;
        private System.Windows.Forms.Label lblSQLDatabase;
        private System.Windows.Forms.Button btnLocalAdvanced;
        private System.Windows.Forms.RadioButton rbUseSQLAuthendication;
        private System.Windows.Forms.RadioButton rbUseWindowsAuthendication;
        private System.Windows.Forms.Button btnKeyFile;
        private System.Windows.Forms.TextBox txtSQLDatabase;
        private System.Windows.Forms.Button btnBrowseTemp;
        private System.Windows.Forms.Label lblSQLDataFilePath;
        private System.Windows.Forms.TextBox txtEnKey;
        private System.Windows.Forms.TextBox txtSQLDataFilePath;
        private System.Windows.Forms.RadioButton rbAscii;
        private System.Windows.Forms.RadioButton rbHex;
        private System.Windows.Forms.GroupBox gbSQL;
        private System.Windows.Forms.ComboBox cmbListofInstances;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSQLServerName;
        private System.Windows.Forms.TextBox txtSQLUsername;
        private System.Windows.Forms.TextBox txtSQLPassword;
        private System.Windows.Forms.Label lblSQLPassword;
        private System.Windows.Forms.Label lblSQLServerName;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.GroupBox grpInput;
        private System.Windows.Forms.TextBox txtTemp;
        private System.Windows.Forms.Label lblTemp;
        private System.Windows.Forms.ComboBox cmbEncrytMethod;
        private System.Windows.Forms.Label lblEncryptMethod;
        private System.Windows.Forms.TextBox txtEncryptionKey;
        private System.Windows.Forms.Label lblEncryptionKey;
        private System.Windows.Forms.Label lblRoot;
        private System.Windows.Forms.TextBox txtRoot;
        private System.Windows.Forms.CheckBox chkText;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.GroupBox grpRestore;
        private System.Windows.Forms.GroupBox gbDB;
        private System.Windows.Forms.Label lblDB;
        private System.Windows.Forms.RadioButton rbAccess;
        private System.Windows.Forms.RadioButton rbSQL;
        private System.Windows.Forms.GroupBox gbFTP;
        private System.Windows.Forms.RadioButton rbHexFormat;
        private System.Windows.Forms.RadioButton rbAsciiFormat;
        private System.Windows.Forms.TextBox txtEKey;
        private System.Windows.Forms.TextBox txtFTPURL;
        private System.Windows.Forms.Label lblFTPPort;
        private System.Windows.Forms.TextBox txtFTPAccountGroup;
        private System.Windows.Forms.Label lblFTPURL;
        private System.Windows.Forms.Label lblFTPAccountGroup;
        private System.Windows.Forms.TextBox txtFTPUser;
        private System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.TextBox txtFTPPort;
        private System.Windows.Forms.CheckBox chkAscii;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.TextBox txtFTPPassword;
        private System.Windows.Forms.GroupBox grpProgress;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ProgressBar prgDisaster;
        private System.Windows.Forms.GroupBox grpWebInput;
        private System.Windows.Forms.Button btnWebBrowseKey;
        private System.Windows.Forms.TextBox txtWebKeyLocation;
        private System.Windows.Forms.Label lblKeyFileLocation;
        private System.Windows.Forms.RadioButton rdManualBtn;
        private System.Windows.Forms.RadioButton rdBtnKeyFile;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.FolderBrowserDialog fldrBrowserDlg;
        private System.Windows.Forms.Panel pnlRightPanel;
        private System.Windows.Forms.Panel pnlLeftPanel;
        private System.Windows.Forms.Label lblSQLInfo;
        private System.Windows.Forms.Label lblClientSQLVersion;
        private System.Windows.Forms.Label lblReason;
        private System.Windows.Forms.Label lblSQLVersion;

        #endregion Controls

        #region Public Variables

        private string strRootFolder = null;
        private string sUnZipFile = null;
        private bool bCancelled = false;
        private string strDisplayText = null;
        private bool bStarted = false;
        private bool bLocalRestore = false;
        public string strFTPURL = null;
        public string strFTPPort = null;

        private int miFailsafeIX = 0;
        private int miFailsafeCount = 0;
        private int intPort = 0;
        private string sFTPError = null;
        private string sUsername = null;
        private string sPassword = null;
        /// <summary>
        /// No constructor changes these FTP login settings, so a new form always starts with them:
        /// account "TryAllAccounts", passive mode forced, secured login on.
        /// </summary>
        private string sAccount = "TryAllAccounts";
        private bool gbUseAccount = true;
        private bool gbForcePassive = true;
        private int gFTPTimeout = 60;
        private bool mbLoginSendVersion = true;
        private bool gbSecuredLogin = true;
        private string sFTPDirectory = null;
        /// <summary>
        /// Download retries and Samba retries both start at 5, and the Samba counter starts at 0.
        /// </summary>
        private int intDownloadRetryCount = 5;
        private bool bWebRestoreInitialStage = true;
        private bool bLocalStep1 = false;
        private bool bLocalFailureStep1 = false;
        private bool bLocalFailureStep2 = false;
        /// <summary>
        /// Field initializers run before any constructor body, so this ServerParam form already
        /// exists when each constructor sets its method index and temp folder.
        /// </summary>
        private ServerParam frmMyServer = new ServerParam();
        private string sFTPurl = null;
        private string sFTPport = null;
        /// <summary>
        /// objDis and objMan are two separate Disaster instances, so state set on one does not
        /// appear on the other.
        /// </summary>
        private Disaster objDis = new Disaster();
        private Disaster objMan = new Disaster();
        private bool bsNewDR = false;
        private string strDecompFile = null;

        private string gLogFolder = "";
        private bool bsNewSambaDR = true;
        private int SambaRetry = 5;
        private int SambaRetryCNT = 0;

        private Listing lstEntriesNew = null;
        private bool IsFileTransferred = false;
        private bool bEnableTrace = true;
        private string sBuffer = "";
        private bool bPlainText = false;
        #endregion Public Variables

        #region refreshorder Flags

        public bool bWKey = true;
        /// <summary>
        /// Starts at -1 rather than 0.
        /// </summary>
        private int intConnectAttempt = -1;
        public string sServerQuotaError = "";
        public string sServerStatus = "";
        public string sServerQuotaErrordisplay = "";

        #endregion refreshorder Flags

        //CryptoSys Object
        private cCryptoSys LibObj = new cCryptoSys();

        public string sWelcomeMessage = "";
        public string sTCServerQuotaError = "";

        /// <summary>
        /// Both socket-level timeouts start at 60000, held apart from gFTPTimeout, which starts at
        /// 60.
        /// </summary>
        private int ftpReceiveTimeout = 60000;
        private int ftpSendTimeout = 60000;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public frmEncryptionKey()
        {
            // Any exception in the steps below is caught, shown in a message box and not rethrown.
            // The form is still built, but every step after the failing one is skipped; a failed
            // temp-folder creation, for example, leaves the default icon.
            try
            {
                //
                // The InitializeComponent() call is required for Windows Forms designer support.
                //
                InitializeComponent();

                // Only this parameterless constructor calls Manager.RunRegister; the two
                // constructors that take a restore type do not.
                Manager.RunRegister();

                //Assign LicenseKey to the Zip object
                Xceed.FileSystem.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                Xceed.Zip.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";

                // With no arguments the form always starts in local mode: only the web key group
                // is visible and Next stays disabled until later input enables it.
                bLocalRestore = true;
                grpWebInput.Visible = true;
                grpInput.Visible = false;
                grpRestore.Visible = false;
                grpProgress.Visible = false;
                btnNext.Enabled = false;

                // The temp location is first set to the user's temp path and then replaced below
                // by the DR folder, so the DR folder is the value that remains.
                frmMyServer.cmbMethod.SelectedIndex = 0;
                frmMyServer.txtTempLocation.Text = System.IO.Path.GetTempPath();
                string strTempFile = @"C:\Temp\DR\";

                try
                {
                    // Takes the drive from windir. For example, "C:\Windows" gives "C:" plus
                    // "\Temp\DR\", which is "C:\Temp\DR\". If windir is not set, Substring is
                    // called on null and throws; the empty catch then keeps the default path
                    // above.
                    strTempFile = System.Environment.GetEnvironmentVariable("windir").Substring(0, 2) + @"\Temp\DR\";
                }
                catch (Exception) { }


                // The folder is created only when it is missing. A failure here throws into the
                // outer catch, so the icon step is skipped.
                if (!Directory.Exists(strTempFile))
                {
                    System.IO.Directory.CreateDirectory(strTempFile);
                }

                frmMyServer.txtTempLocation.Text = strTempFile;
                // getcultureText takes the language file, section "DR" and a key, with the English
                // wording as the last argument.
                rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn1", "I know my Encryption Key.");

                //QC#4269 - Added Custom Icon.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico")))
                {
                    // The custom icon is loaded only when rbicon.ico sits in the application's
                    // base directory; otherwise the form keeps the icon set by
                    // InitializeComponent.
                    Icon objIcon = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico"));
                    this.Icon = objIcon;
                }

            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + exp.Message);
            }

        }

        /// <summary>
        /// Constructor with Key location
        /// </summary>
        /// <param name="intType">Flag to determine type of restore local or web</param>
        /// <param name="strPath">Root path</param>
        public frmEncryptionKey(int intType, string strPath)
        {
            // Same error handling as the parameterless constructor: any exception is shown in a
            // message box and the steps after it are skipped.
            try
            {
                //
                // The InitializeComponent() call is required for Windows Forms designer support.
                //
                InitializeComponent();
                Xceed.FileSystem.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                Xceed.Zip.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                // Only intType 0 selects local mode; every other value, negative ones included,
                // selects web mode.
                if (intType == 0)
                {
                    rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn1", "I know my Encryption Key.");
                    bLocalRestore = true;
                    grpWebInput.Visible = true;
                    grpInput.Visible = false;
                    grpRestore.Visible = false;
                    grpProgress.Visible = false;
                    // strPath is used only in local mode, where it fills the root folder box; web
                    // mode ignores it.
                    txtRoot.Text = strPath;
                    btnNext.Enabled = false;
                }
                else
                {
                    // Web mode uses the wording that asks for login and password as well as the
                    // key, and changes the window title.
                    rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn2", "I know my Login, Password and Encryption Key.");
                    bLocalRestore = false;
                    bWebRestoreInitialStage = true;
                    grpInput.Visible = false;
                    grpWebInput.Visible = true;
                    grpRestore.Visible = false;
                    grpProgress.Visible = false;
                    this.Text = getcultureText(rbManager.langfile, "DR", "sMsg64", "Restore Agent");
                    btnNext.Enabled = false;
                    // Both values come from the Server section of ServerConfig.ini in the
                    // application directory. Each one replaces the textbox's designer value only
                    // when it is not an empty string.
                    strFTPURL = ReadString("Server", "Server", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                    strFTPPort = ReadString("Server", "Port", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                    if (strFTPURL != "")
                    {
                        txtFTPURL.Text = strFTPURL;
                    }
                    if (strFTPPort != "")
                    {
                        txtFTPPort.Text = strFTPPort;
                    }

                    // The Ftp client is created only in web mode, so ftpClient stays null after a
                    // local-mode construction.
                    ftpClient = new Ftp();
                }

                frmMyServer.cmbMethod.SelectedIndex = 0;
                frmMyServer.txtTempLocation.Text = System.IO.Path.GetTempPath();
                // Same temp-folder steps as the parameterless constructor: the windir drive, the
                // default path if that fails, and creation when missing.
                string strTempFile = @"C:\Temp\DR\";

                try
                {
                    strTempFile = System.Environment.GetEnvironmentVariable("windir").Substring(0, 2) + @"\Temp\DR\";
                }
                catch (Exception) { }

                if (!Directory.Exists(strTempFile))
                {
                    System.IO.Directory.CreateDirectory(strTempFile);
                }

                frmMyServer.txtTempLocation.Text = strTempFile;

                //QC#4269 - Added Custom Icon.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico")))
                {
                    Icon objIcon1 = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico"));
                    this.Icon = objIcon1;
                }

            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + exp.Message);
            }

        }

        /// <summary>
        /// Constructor with IntType
        /// </summary>
        /// <param name="intType">Flag to determine type of restore local or web</param>
        public frmEncryptionKey(Int32 intType)
        {
            try
            {
                //
                // The InitializeComponent() call is required for Windows Forms designer support.
                //
                InitializeComponent();

                //Assign LicenseKey to the Zip object
                Xceed.FileSystem.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                Xceed.Zip.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
                // As in the two-argument constructor, 0 means local and any other value means web,
                // but no root path is taken here.
                if (intType == 0)
                {
                    rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn1", "I know my Encryption Key.");
                    bLocalRestore = true;
                    // This local branch sets bWebRestoreInitialStage explicitly, which matches the
                    // field's default of true.
                    bWebRestoreInitialStage = true;
                    grpWebInput.Visible = true;
                    grpInput.Visible = false;
                    grpRestore.Visible = false;
                    grpProgress.Visible = false;
                    btnNext.Enabled = false;
                }
                else
                {
                    // Unlike the two-argument constructor, this web branch leaves rdManualBtn with
                    // its designer text. It also creates the Ftp client before reading
                    // ServerConfig.ini rather than after.
                    bLocalRestore = false;
                    bWebRestoreInitialStage = true;
                    grpInput.Visible = false;
                    grpWebInput.Visible = true;
                    grpRestore.Visible = false;
                    grpProgress.Visible = false;
                    btnNext.Enabled = false;
                    this.Text = getcultureText(rbManager.langfile, "DR", "sMsg64", "Restore Agent");

                    ftpClient = new Ftp();

                    strFTPURL = ReadString("Server", "Server", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                    strFTPPort = ReadString("Server", "Port", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini"));
                    // Only non-empty values from the ini file overwrite the designer defaults of
                    // the URL and port boxes.
                    if (strFTPURL != "")
                    {
                        txtFTPURL.Text = strFTPURL;
                    }
                    if (strFTPPort != "")
                    {
                        txtFTPPort.Text = strFTPPort;
                    }
                }

                // The temp-folder and icon steps repeat those of the other two constructors.
                frmMyServer.cmbMethod.SelectedIndex = 0;
                frmMyServer.txtTempLocation.Text = System.IO.Path.GetTempPath();
                string strTempFile = @"C:\Temp\DR\";

                try
                {
                    strTempFile = System.Environment.GetEnvironmentVariable("windir").Substring(0, 2) + @"\Temp\DR\";
                }
                catch (Exception) { }

                if (!Directory.Exists(strTempFile))
                {
                    System.IO.Directory.CreateDirectory(strTempFile);
                }

                frmMyServer.txtTempLocation.Text = strTempFile;

                //QC#4269 - Added Custom Icon.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico")))
                {
                    Icon objIcon1 = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbicon.ico"));
                    this.Icon = objIcon1;
                }

            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg1", "Error: ") + exp.Message);
            }

        }

        /// <summary>
        /// This reads one value from an INI-format file as the Win32 profile API does, through the
        /// shared INI reader. It is used here for %session$info.ini.
        /// </summary>
        private static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filepath)
        {
            // Reads through IniFile, with def as the fallback value. The result is cut to size - 1
            // characters when it does not fit, leaving room for a terminator as the Win32 call
            // would. For example, with size 5 and value "abcdefg" (length 7), the result is "abcd"
            // and the return value is 4. size must be at least 1, because with 0 Substring gets a
            // length of -1 and throws.
            string s = new IniFile(filepath).IniReadValue(section, key, def);
            retVal.Clear().Append(s.Length < size ? s : s.Substring(0, size - 1));
            // Returns the number of characters copied, not counting any terminator, read from the
            // builder after truncation.
            return retVal.Length;
        }

        /// <summary>
        /// These are the entry points of the PWCE2A patch engine (the PatchEngine stand-in).
        /// </summary>
        public static void PwaEnableThreadMode(long bEnable) => PWCE2A.PwaEnableThreadMode(bEnable);
        /// <summary>
        /// Each wrapper passes its arguments to PWCE2A and returns its result unchanged. The long
        /// status values are not interpreted here.
        /// </summary>
        public static long PwaSetThreadPriority(long nPriority) => PWCE2A.PwaSetThreadPriority(nPriority);
        public static long PwaApplyPatch(string pszPatchFilePath, string pszOriginalFilePath, string pszOutputFilePath) => PWCE2A.PwaApplyPatch(pszPatchFilePath, pszOriginalFilePath, pszOutputFilePath);
        public static long PwaGetRunningStatus() => PWCE2A.PwaGetRunningStatus();
    }
}
