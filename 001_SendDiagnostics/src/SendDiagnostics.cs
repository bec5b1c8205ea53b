/*
 * Runs a Windows Forms dialog that gathers local diagnostics and delivers them to support. Data
 * flows from a license file fetched by serial number (getLicenseFile), which fills the SMTP and
 * FTP fields. TransferRbsData then dumps HKLM keys to RegInfo.txt through BackupRegistrySettings,
 * the recursive getRegistrySection and getRegistryValue, and WriteInfo. It zips the support pack,
 * uploads the zip by FTP and emails a download link. The registry dump depends on instance fields
 * (strsKey, strsSubKey and the indent strings) that carry pending headings and prefixes across the
 * recursion. Mail settings from mailsettings.ini take precedence over the license values whenever
 * they name a host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Compatibility.VB6;
using Microsoft.VisualBasic.CompilerServices;
using RBSysLibNet82;

namespace SendDiagnostics
{
    public partial class SendDiagnostics
    {
        private const int READ_CONTROL = 0x20000;
        private const int KEY_QUERY_VALUE = 0x1;
        private const int KEY_SET_VALUE = 0x2;
        private const int KEY_CREATE_SUB_KEY = 0x4;
        private const int KEY_ENUMERATE_SUB_KEYS = 0x8;
        private const int KEY_NOTIFY = 0x10;
        private const int KEY_CREATE_LINK = 0x20;
        /// <summary>
        /// The sum of the seven rights is 0x1+0x2+0x4+0x8+0x10+0x20 = 0x3F, plus READ_CONTROL
        /// 0x20000, giving 0x2003F (131135). It is typed double, so GetKeyValue converts it with
        /// Convert.ToInt32 before passing it as samDesired.
        /// </summary>
        private const double KEY_ALL_ACCESS = KEY_QUERY_VALUE + KEY_SET_VALUE + KEY_CREATE_SUB_KEY + KEY_ENUMERATE_SUB_KEYS + KEY_NOTIFY + KEY_CREATE_LINK + READ_CONTROL;

        /// <summary>
        /// This is the signed 32-bit form of the Win32 predefined handle 0x80000002, because
        /// RegOpenKeyEx takes the root as an int.
        /// </summary>
        private const int HKEY_LOCAL_MACHINE = -2147483646;
        /// <summary>
        /// These are the Win32 return code and value-type codes that GetKeyValue compares
        /// RegOpenKeyEx and RegQueryValueEx results and lpType against.
        /// </summary>
        private const short ERROR_SUCCESS = 0;
        private const short REG_SZ = 1;
        private const short REG_DWORD = 4;
        /// <summary>
        /// StartSysInfo uses two places to find msinfo32. It first reads the PATH value under
        /// gREGKEYSYSINFO, which holds a full executable path. If that fails, it reads the MSINFO
        /// value under gREGKEYSYSINFOLOC, which holds a folder that gets MSINFO32.EXE appended.
        /// </summary>
        private const string gREGKEYSYSINFOLOC = @"SOFTWARE\Microsoft\Shared Tools Location";
        private const string gREGVALSYSINFOLOC = "MSINFO";
        private const string gREGKEYSYSINFO = @"SOFTWARE\Microsoft\Shared Tools\MSINFO";
        private const string gREGVALSYSINFO = "PATH";
        private const string gVersion = @"SOFTWARE\Quantum Tech, Inc.\Versions";
        private const string REG_INSTALL = @"Software\Quantum Tech, Inc.\Install";
        /// <summary>
        /// UploadFileToFTP opens this key under HKLM to read the ClientDB value that locates the
        /// preferences database.
        /// </summary>
        private const string REG_CLIENT_SETTINGS = @"Software\Quantum Tech, Inc.\Remote Backup\Settings";
        private const string REG_CLIENT_SETTINGS_64 = @"Software\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings";
        private const string CSessionININame = "Schedule.ini";

        /// <summary>
        /// This matches the Win32 PROCESS_INFORMATION layout with handles as 32-bit ints.
        /// CreateProcessA fills it, and hProcess is what the wait loops block on and then close.
        /// </summary>
        private struct PROCESS_INFORMATION
        {
            public int hProcess;
            public int hThread;
            public int dwProcessId;
            public int dwThreadID;
        }

        /// <summary>
        /// This matches the Win32 STARTUPINFO layout. cb must hold the structure's size before
        /// CreateProcessA is called, which the callers do with Strings.Len.
        /// </summary>
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public int lpReserved2;
            public int hStdInput;
            public int hStdOutput;
            public int hStdError;
        }

        /// <summary>
        /// StartSysInfo ORs these by addition into 0x101, so both the std handles and wShowWindow
        /// are honoured.
        /// </summary>
        private const int STARTF_USESTDHANDLES = 0x100;
        private const int STARTF_USESHOWWINDOW = 0x1;

        private const short SW_HIDE = 0;
        private const int WM_WININICHANGE = 0x1A;
        private const int WM_SETTINGCHANGE = WM_WININICHANGE;
        private const int HWND_BROADCAST = 0xFFFF;
        private const int SMTO_NORMAL = 0;
        private const int NORMAL_PRIORITY_CLASS = 0x20;
        /// <summary>
        /// As a short, -1 widens to the int -1 (0xFFFFFFFF) when passed to WaitForSingleObject,
        /// which is the wait-forever value ShellWait relies on.
        /// </summary>
        private const short INFINITE = -1;
        /// <summary>
        /// StartSysInfo keeps polling while WaitForSingleObject returns this value. Any other
        /// result, whether signalled or failed, ends its loop.
        /// </summary>
        private const int WAIT_TIMEOUT = 0x102;
        private const short ERROR_NO_MORE_ITEMS = 259;
        private const int HKEY_CURRENT_CONFIG = -2147483643;

        /// <summary>
        /// This is passed to CreatePipe. nLength must be the structure size, and a nonzero
        /// bInheritHandle (set to -1) makes the pipe handles inheritable by the child process.
        /// </summary>
        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public int lpSecurityDescriptor;
            public int bInheritHandle;
        }

        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "WaitForSingleObject", SetLastError = true)]
        private static extern int WaitForSingleObject(int hHandle, int dwMilliseconds);
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern int CloseHandle(int hObject);
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "CreatePipe", SetLastError = true)]
        private static extern int CreatePipe(ref int phReadPipe, ref int phWritePipe, ref SECURITY_ATTRIBUTES lpPipeAttributes, int nSize);
        /// <summary>
        /// VBByRefStr marshals the string as a writable ANSI buffer passed by reference, matching
        /// the A entry point.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegOpenKeyExA", SetLastError = true)]
        private static extern int RegOpenKeyEx(int hKey, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey, int ulOptions, int samDesired, ref IntPtr phkResult);
        /// <summary>
        /// lpData is a preallocated string buffer that receives the raw value bytes. lpcbData is
        /// in/out: the buffer size going in, and the number of bytes written coming out.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegQueryValueExA", SetLastError = true)]
        private static extern int RegQueryValueEx(IntPtr hKey, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, int lpReserved, ref int lpType, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpData, ref int lpcbData);
        [DllImport("advapi32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegCloseKey", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegOpenKeyA", SetLastError = true)]
        private static extern int RegOpenKey(int hKey, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey, ref int phkResult);
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegEnumKeyExA", SetLastError = true)]
        private static extern int RegEnumKeyEx(int hKey, int dwIndex, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpName, ref int lpcbName, int lpReserved, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpClass, ref int lpcbClass, ref System.Runtime.InteropServices.FILETIME lpftLastWriteTime);
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "RegEnumValueA", SetLastError = true)]
        private static extern long RegEnumValue(long hKey, long dwIndex, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, long lpcbValueName, long lpReserved, long lpType, object lpData, long lpcbData);
        /// <summary>
        /// This is the wide-character entry point, so the marshalled buffers are Unicode, unlike
        /// the other imports.
        /// </summary>
        [DllImport("KERNEL32", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "GetPrivateProfileStringW", SetLastError = true)]
        private static extern int GetPrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpKeyName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpDefault, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpReturnedString, int nSize, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName);
        [DllImport("KERNEL32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "WritePrivateProfileStringA", SetLastError = true)]
        private static extern long WritePrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpKeyName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpString, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lplFileName);
        /// <summary>
        /// Passing 0 for lpApplicationName makes Windows take the executable from the first token
        /// of lpCommandLine. The directory and environment are inherited from this process.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "CreateProcessA", SetLastError = true)]
        private static extern int CreateProcessA(int lpApplicationName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpCommandLine, int lpProcessAttributes, int lpThreadAttributes, int bInheritHandles, int dwCreationFlags, int lpEnvironment, int lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// These fields carry formatting state for the registry dump. strsKey and strsSubKey hold a
        /// heading that getRegistryValue prints once before the next value and then clears.
        /// strsSpace, strsSubSpace and strsValSpace hold the indent prefixes for those lines.
        /// </summary>
        string strsKey, strsSubKey, strsName, strsValue, strsSpace, strsSubSpace, strsValSpace;
        /// <summary>
        /// The constructor adds a weak reference to each instance created.
        /// </summary>
        private static List<WeakReference> __ENCList = new List<WeakReference>();
        /// <summary>
        /// Holds the stage of TransferRbsData: 0 when idle, then 1 for the registry dump, 2 for
        /// zipping and 3 for the FTP transfer.
        /// </summary>
        private int TransState;
        /// <summary>
        /// The serial number becomes part of the uploaded file's name and appears in the email
        /// body.
        /// </summary>
        private string strSerialNo;
        /// <summary>
        /// These are filled from mailsettings.ini by ReadMailCredentialFromINI. A non-empty
        /// strINIServer makes UploadFileToFTP send through these settings instead of the
        /// license-file ones.
        /// </summary>
        private string strINIFromAddress;
        private string strINIUserName;
        private string strINIPassword;
        private string strINIServer;
        private int intINIPort;
        private IniReadWrite objINI;
        /// <summary>
        /// These SMTP settings are filled by getLicenseFile from the decrypted license records.
        /// </summary>
        private string strSMTPUser;
        private string strSMTPpw;
        private string strSMTPHost;
        private int strSMTPPort;
        private int strSMTPAuth;
        /// <summary>
        /// These FTP settings are also filled by getLicenseFile. TransferRbsData passes them to
        /// UploadFileToFTP.
        /// </summary>
        private string strftpServerIP;
        private string strftpUserName;
        private string strftpPassword;
        /// <summary>
        /// changeculture combines these into the path of the culture INI file that supplies the
        /// label texts.
        /// </summary>
        private string gClientDB;
        private string gCulture;
        /// <summary>
        /// Shared by the top panel and header label mouse handlers. offset is the form position
        /// minus the screen point where the left button went down.
        /// </summary>
        private Point offset;
        private bool isTopPanelDragged;

        /// <summary>
        /// Load is wired to frmSendDiag_Load before the designer runs. The mail and transfer fields
        /// start as empty strings or zero, so Len checks and string compares see defined values
        /// before any settings are read.
        /// </summary>
        public SendDiagnostics()
        {
            Load += new System.EventHandler(frmSendDiag_Load);
            lock (__ENCList)
                __ENCList.Add(new WeakReference(this));

            TransState = 0;
            strSerialNo = string.Empty;
            strINIFromAddress = string.Empty;
            strINIUserName = string.Empty;
            strINIPassword = string.Empty;
            strINIServer = string.Empty;
            intINIPort = 0;
            strSMTPUser = "";
            strSMTPpw = "";
            strSMTPHost = "";
            strSMTPPort = 0;
            strSMTPAuth = 0;
            strftpServerIP = "";
            strftpUserName = "";
            strftpPassword = "";
            isTopPanelDragged = false;

            // This call is required by the designer.
            InitializeComponent();
        }

        /// <summary>
        /// Applies the colour and font theme from Colors to every control. The OK, Cancel and Send
        /// buttons get a white background with coloured text, which their MouseEnter and MouseLeave
        /// handlers later invert. All assignments share one try with an empty catch, so a failure
        /// part way through leaves the remaining controls with their designer styling.
        /// </summary>
        private void ControlStyle()
        {
            try
            {
                lblHeader.ForeColor = Colors.FORE_COLOR_WHITE;
                lblHeader.Font = Colors.FONT_TOPBAR;
                lblHeader.BackColor = Colors.BACK_COLOR_RGB;
                pnltopPanel.BackColor = Colors.PANEL_BACK_COLOR_RGB;
                pnltopPanel.BorderStyle = BorderStyle.None;
                btnClose.BackColor = Colors.BACK_COLOR_RGB;
                btnClose.Font = Colors.FONT_CLOSE_BTN;
                btnClose.ForeColor = Colors.FORE_COLOR_WHITE;
                btnMinimize.BackColor = Colors.BACK_COLOR_RGB;
                btnMinimize.Font = Colors.FONT_CLOSE_BTN;
                btnMinimize.ForeColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.BackColor = Colors.BACK_COLOR_RGB;
                lbtnClose.Font = Colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = Colors.FORE_COLOR_WHITE;
                frPassword.BackColor = Colors.FORE_COLOR_WHITE;
                frPassword.Font = Colors.FONT_LABEL;
                frPassword.ForeColor = Colors.FORE_COLOR_RGB;
                frTicketID.BackColor = Colors.FORE_COLOR_WHITE;
                frTicketID.Font = Colors.FONT_LABEL;
                frTicketID.ForeColor = Colors.FORE_COLOR_RGB;
                frSendDiagnostics.BackColor = Colors.FORE_COLOR_WHITE;
                frSendDiagnostics.Font = Colors.FONT_LABEL;
                frSendDiagnostics.ForeColor = Colors.FORE_COLOR_RGB;
                lblwait.ForeColor = Colors.FORE_COLOR_RED;
                lblwait.Font = Colors.FONT_LABEL;
                lblwait.BackColor = Colors.BACK_COLOR_WHITE;
                cmdCancel.BackColor = Colors.FORE_COLOR_WHITE;
                cmdCancel.Font = Colors.FONT_LABEL;
                cmdCancel.ForeColor = Colors.BACK_COLOR_RGB;
                cmdCancel.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                cmdCancel.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                cmdCancel.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;
                cmdOK.BackColor = Colors.FORE_COLOR_WHITE;
                cmdOK.Font = Colors.FONT_LABEL;
                cmdOK.ForeColor = Colors.BACK_COLOR_RGB;
                cmdOK.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                cmdOK.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                cmdOK.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;
                Command1.BackColor = Colors.FORE_COLOR_WHITE;
                Command1.Font = Colors.FONT_LABEL;
                Command1.ForeColor = Colors.BACK_COLOR_RGB;
                Command1.FlatAppearance.MouseOverBackColor = Colors.FORE_COLOR_RGB;
                Command1.FlatAppearance.MouseDownBackColor = Colors.FORE_COLOR_RGB;
                Command1.FlatAppearance.BorderColor = Colors.FORE_COLOR_RGB;
                lblPassword.BackColor = Colors.FORE_COLOR_WHITE;
                lblPassword.Font = Colors.FONT_LABEL;
                lblPassword.ForeColor = Colors.FORE_COLOR_BLACK;
                txtPassword.BackColor = Colors.FORE_COLOR_WHITE;
                txtPassword.Font = Colors.FONT_LABEL;
                txtPassword.ForeColor = Colors.FORE_COLOR_BLACK;
                lblInfo.BackColor = Colors.FORE_COLOR_WHITE;
                lblInfo.ForeColor = Colors.FORE_COLOR_BLACK;
                lblexample.BackColor = Colors.FORE_COLOR_WHITE;
                lblexample.Font = Colors.FONT_LABEL;
                lblexample.ForeColor = Colors.FORE_COLOR_BLACK;
                txtTicketNumber.BackColor = Colors.FORE_COLOR_WHITE;
                txtTicketNumber.Font = Colors.FONT_LABEL;
                txtTicketNumber.ForeColor = Colors.FORE_COLOR_BLACK;
                lblTechnician.BackColor = Colors.FORE_COLOR_WHITE;
                lblTechnician.Font = Colors.FONT_LABEL;
                lblTechnician.ForeColor = Colors.FORE_COLOR_BLACK;
                txtTechnicianName.BackColor = Colors.FORE_COLOR_WHITE;
                txtTechnicianName.Font = Colors.FONT_LABEL;
                txtTechnicianName.ForeColor = Colors.FORE_COLOR_BLACK;
                pnlMain.BackColor = Colors.BACK_COLOR_WHITE;
                BackColor = Colors.BACK_COLOR_RGB;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The pipeline only runs while TransState is 0. A second call arriving through the
        /// DoEvents pumping during the upload therefore does nothing and just returns true. The
        /// method returns true whatever the steps report, because each step logs its own errors and
        /// the registry dump's boolean result is not checked.
        /// </summary>
        private bool TransferRbsData()
        {
            string argLogEntry;
            if (TransState == 0)
            {
                TransState = 1;       // Update Status for Registry Backup
                argLogEntry = "Fabrikam Registry Backup - Started";
                SessionLogEntry(ref argLogEntry);
                // Writes RegInfo.txt into the application directory. This is the same path that
                // WriteInfo always targets, so the two agree here.
                BackupRegistrySettings(REG_REMOTE_BACKUP, My.MyProject.Application.Info.DirectoryPath);
                TransState = 2;  // Update Status for Zipping File
                argLogEntry = "File Zip - Started";
                SessionLogEntry(ref argLogEntry);
                // The upload step opens SupportPack.zip from the application directory. If this
                // step has not left that file there, File.OpenRead throws and UploadFileToFTP logs
                // the error.
                ZipSupportPack();
                argLogEntry = "File Zip - End";
                SessionLogEntry(ref argLogEntry);
                TransState = 3;  // Update Status for Zip File Transfer
                argLogEntry = "Zip File Transfer - Started";
                SessionLogEntry(ref argLogEntry);
                string hostname = strftpServerIP;
                string userid = strftpUserName;
                string pswd = strftpPassword;
                // Sends the server, user name and password obtained from the license file. Both
                // the upload and the notification email happen inside this call.
                UploadFileToFTP(hostname, userid, pswd);
                argLogEntry = "Zip File Transfer - End";
                SessionLogEntry(ref argLogEntry);

                TransState = 0;  // File Transfer Operation Complete
            }

            return true;
        }

        /// <summary>
        /// Issues an FTP MKD request for strServerFTP + "/" + dirName. It returns true only when a
        /// response comes back. Any exception, including a malformed URI or a server refusal, is
        /// logged and yields false.
        /// </summary>
        private bool CreateDirectory(string dirName, string strServerFTP, string strUserNameFTP, string strPasswordFTP)
        {
            bool CreateDirectory = false;
            string ftpUri = strServerFTP;
            try
            {
                FtpWebRequest requestDir = null;
                var strURI = new Uri(ftpUri + "/" + dirName);
                requestDir = (FtpWebRequest)WebRequest.Create(strURI);
                requestDir.Method = WebRequestMethods.Ftp.MakeDirectory;
                requestDir.UseBinary = true;
                requestDir.Credentials = new NetworkCredential(strUserNameFTP, strPasswordFTP);
                FtpWebResponse response = (FtpWebResponse)requestDir.GetResponse();
                response.Close();
                CreateDirectory = true;
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on CreateDirectory : " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
                CreateDirectory = false;
            }

            return CreateDirectory;
        }

        /// <summary>
        /// Works in one sequence. It locates the client database through the registry and reads an
        /// encrypted FTP login from its preferences. It then uploads the local SupportPack.zip
        /// under a unique name and emails support a message containing the download URL. Everything
        /// sits in one try, so a failure anywhere, for example a missing registry key or zip, is
        /// logged and skips both the upload and the email.
        /// </summary>
        private void UploadFileToFTP(string strServerFTP, string strUserNameFTP, string strPasswordFTP)
        {
            try
            {
                bool bRet = true;
                if (bRet == true)
                {
                    Microsoft.Win32.RegistryKey regKey = null;
                    string ReceiveSource;
                    if (regKey is null)
                    {
                        // OpenSubKey returns null when the key is absent, and GetValue then
                        // throws. The outer catch logs that as an UploadFileToFTP error.
                        Microsoft.Win32.RegistryKey regKey63 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SendDiagnostics.REG_CLIENT_SETTINGS, false);
                        ReceiveSource = regKey63.GetValue("ClientDB").ToString();
                    }
                    else
                    {
                        Microsoft.Win32.RegistryKey regKey64 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SendDiagnostics.REG_CLIENT_SETTINGS_64, false);
                        ReceiveSource = regKey64.GetValue("ClientDB").ToString();
                    }
                    string Username = "";
                    System.Data.DataSet dsPref;
                    // If the preferences query returns null or an empty first table, Username
                    // stays "" and the file name is built from the serial and ticks alone.
                    dsPref = SendDiag.DBModule.GetPrefrences(ReceiveSource);
                    if (dsPref != null)
                    {
                        // A DBNull FtpLogin is replaced with "" before decryption. IIf evaluates
                        // both branches, which is harmless here because both are plain reads.
                        if (dsPref.Tables[0].Rows.Count > 0)
                            Username = SendDiag.DESBytes.DecryptStringNew(Conversions.ToString(RuntimeHelpers.GetObjectValue(Interaction.IIf(!object.ReferenceEquals(dsPref.Tables[0].Rows[0]["FtpLogin"], DBNull.Value), RuntimeHelpers.GetObjectValue(dsPref.Tables[0].Rows[0]["FtpLogin"]), ""))));
                    }
                    string sPathx = SendDiag.DBModule.AppendBS(My.MyProject.Application.Info.DirectoryPath) + "SupportPack.zip";
                    // The remote name is serial + decrypted login + current DateTime ticks +
                    // ".zip". For example, serial "A1B2" with an empty login and ticks
                    // 638000000000000000 gives "A1B2638000000000000000.zip". The ticks keep
                    // repeated uploads from overwriting each other.
                    string uploadFileName = strSerialNo + Username + DateAndTime.Now.Ticks.ToString() + ".zip";
                    string sFile = System.IO.Path.GetFileName(sPathx);
                    string serverUri = strServerFTP;
                    FtpWebRequest requestFileUpload = (FtpWebRequest)WebRequest.Create(serverUri + "/" + uploadFileName);
                    requestFileUpload.Credentials = new NetworkCredential(strUserNameFTP, strPasswordFTP);
                    // UseBinary sends the zip without line-ending translation. UploadFile maps to
                    // an FTP STOR of the name given in the URI.
                    requestFileUpload.KeepAlive = true;
                    requestFileUpload.UseBinary = true;
                    requestFileUpload.Method = WebRequestMethods.Ftp.UploadFile;
                    // DoEvents keeps the form repainting during the blocking FTP calls. It also
                    // lets other event handlers run in between.
                    System.Windows.Forms.Application.DoEvents();
                    System.IO.FileStream fileReader = System.IO.File.OpenRead(sPathx);
                    // The length arithmetic cancels out: a 2048-byte file gives 2047 + 1 = 2048
                    // bytes. Conversions.ToInteger throws OverflowException for files beyond the
                    // int range, and the whole file is read into memory in one Read call.
                    byte[] readbytes = new byte[Conversions.ToInteger(fileReader.Length - 1L) + 1];
                    fileReader.Read(readbytes, 0, readbytes.Length);
                    fileReader.Close();
                    System.Windows.Forms.Application.DoEvents();
                    System.Windows.Forms.Application.DoEvents();
                    // GetRequestStream opens the FTP data connection. Writing the buffer and
                    // closing the stream completes the transfer.
                    System.IO.Stream requestStream = requestFileUpload.GetRequestStream();
                    requestStream.Write(readbytes, 0, readbytes.Length);
                    requestStream.Close();
                    System.Windows.Forms.Application.DoEvents();

                    // notify support by email of the uploaded package
                    var Recipients = new List<string>();
                    string strServerURI, From, strMessage, Password, Host, strSubject, SmtpUser;
                    int strPort;
                    strServerURI = serverUri;
                    // This fixed sender is only used when the message goes through the
                    // license-file SMTP settings. The INI path supplies its own from address.
                    From = "diagnostics@fabrikam.example";
                    var Attachments = new List<string>();

                    // Create a new email message.
                    if (Strings.Trim(txtTicketNumber.Text) != "")
                    {
                        strSubject = "[#" + txtTicketNumber.Text.Replace("#", "") + "]:DIAG:CLIENT";
                        if (!string.IsNullOrEmpty(Strings.Trim(txtTechnicianName.Text)))
                            strSubject += ":TECH:" + txtTechnicianName.Text;
                        // This single entry holds two comma-separated addresses.
                        // MailAddressCollection.Add accepts such a list, so the message goes to
                        // both.
                        Recipients.Add("help@fabrikam.example, fabrikam-support@fabrikam.example");
                    }
                    else
                    {
                        // Without a ticket, the subject starts directly with ":DIAG:CLIENT" and
                        // the mail goes to one support address.
                        strSubject = ":DIAG:CLIENT";
                        if (!string.IsNullOrEmpty(Strings.Trim(txtTechnicianName.Text)))
                            strSubject += ":TECH:" + txtTechnicianName.Text;
                        Recipients.Add("fabrikam-support@fabrikam.example");
                    }

                    // The body carries the serial and the full download URL. The Attachments list
                    // stays empty, so the package reaches support only by that link.
                    strMessage = "Hello Fabrikam, " + Constants.vbCrLf + Constants.vbCrLf + "Attached are the reports from client. Serial: " + strSerialNo + Constants.vbCrLf + Constants.vbCrLf + "Download URL : " + strServerURI + "/" + uploadFileName;
                    Host = strSMTPHost;
                    strPort = strSMTPPort;
                    SmtpUser = strSMTPUser;
                    Password = strSMTPpw;
                    // A non-empty INI host switches every SMTP setting, including the sender, to
                    // mailsettings.ini. Otherwise the license-file host, port and credentials are
                    // used with the fixed sender.
                    if (Strings.Len(strINIServer) > 0)
                        SendEmail(Recipients, strINIFromAddress, strSubject, strMessage, strINIUserName, strINIPassword, strINIServer, intINIPort, Attachments);
                    else
                    {
                        SendEmail(Recipients, From, strSubject, strMessage, SmtpUser, Password, Host, strPort, Attachments);
                    }
                }
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on UploadFileToFTP : " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
            }
        }

        /// <summary>
        /// Builds a MailMessage from the parameters and sends it through SmtpClient with SSL
        /// enabled. The result is a status string that is also written to the session log. Only
        /// SmtpException, ArgumentOutOfRangeException and InvalidOperationException are turned into
        /// failure strings. Others, such as a malformed from address or a missing attachment file,
        /// propagate to the caller, and UploadFileToFTP logs them.
        /// </summary>
        public string SendEmail(List<string> Recipients, string FromAddress, string Subject, string Body, string UserName, string Password, string Server, int Port, List<string> Attachments = null)
        {
            string retResult = "";
            string argLogEntry;
            MailMessage serverMessage = new MailMessage();      // Outgoing message set-up

            try
            {
                var smtpServer = new System.Net.Mail.SmtpClient();
                if (Attachments != null)
                {
                    foreach (var attachmentFile in Attachments)
                        serverMessage.Attachments.Add(new Attachment(attachmentFile));
                }
                serverMessage.From = new MailAddress(FromAddress);
                foreach (var recipient in Recipients)
                    serverMessage.To.Add(recipient);
                // A port of 0, the initial value when no setting supplied one, falls back to 25.
                if (Port == 0)
                    Port = 25;
                serverMessage.Subject = Subject;
                serverMessage.Body = Body;
                smtpServer.Host = Server;
                smtpServer.Port = Port;
                // Credentials are set unless both the user name and password are empty. A lone
                // user name or lone password is still sent. CompareString treats a null string as
                // empty.
                if (!(Operators.CompareString(UserName, "", false) == 0 & Operators.CompareString(Password, "", false) == 0))
                {
                    smtpServer.Credentials = new NetworkCredential(UserName, Password);
                }

                // SSL is requested on every send, so the server must support STARTTLS on the
                // chosen port.
                smtpServer.EnableSsl = true;
                System.Windows.Forms.Application.DoEvents();
                // send the email
                smtpServer.Send(serverMessage);
                serverMessage.Dispose();
                System.Windows.Forms.Application.DoEvents();
                // Only the first recipient entry is named in the log and the returned text.
                argLogEntry = "Email to " + Recipients[0] + " from " + FromAddress + " was sent.";
                SessionLogEntry(ref argLogEntry);
                retResult = "Email to " + Recipients[0] + " from " + FromAddress + " was sent.";
            }
            catch (SmtpException)
            {
                serverMessage.Dispose();
                argLogEntry = "Sending Email Failed. Smtp Error. in SendEmail()";
                SessionLogEntry(ref argLogEntry);
                retResult = "Sending Email Failed. Smtp Error.";
            }
            catch (ArgumentOutOfRangeException)
            {
                serverMessage.Dispose();
                argLogEntry = "Sending Email Failed. Check Port Number. in SendEmail()";
                SessionLogEntry(ref argLogEntry);
                retResult = "Sending Email Failed. Check Port Number.";
            }
            catch (InvalidOperationException)
            {
                serverMessage.Dispose();
                argLogEntry = "Sending Email Failed. Check Port Number. in SendEmail()";
                SessionLogEntry(ref argLogEntry);
                retResult = "Sending Email Failed. Check Port Number.";
            }

            return retResult;
        }

        /// <summary>
        /// Probes a path with an FTP MDTM (GetDateTimestamp) request. A response means true. A
        /// WebException whose FTP status is 550 ActionNotTakenFileUnavailable means false. Any
        /// other FTP status is treated as existing, and the error is logged either way.
        /// </summary>
        private bool FtpDirectoryExists(string directory, string strServerFTP, string strUserNameFTP, string strPasswordFTP)
        {
            bool FtpDirectoryExists = false;
            try
            {
                string ftpUri = strServerFTP;
                FtpWebRequest requestDir = null;
                requestDir = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + directory);
                requestDir.Credentials = new NetworkCredential(strUserNameFTP, strPasswordFTP);
                requestDir.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                FtpWebResponse response = (FtpWebResponse)requestDir.GetResponse();
            }
            catch (WebException ex)
            {
                string argLogEntry = "Error on FtpDirectoryExists : " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    FtpDirectoryExists = false;
                }
                else
                {
                    FtpDirectoryExists = true;
                }

                return FtpDirectoryExists;
            }

            FtpDirectoryExists = true;
            return FtpDirectoryExists;
        }

        /// <summary>
        /// Calls FileExists on a late-bound Scripting.FileSystemObject COM object. The boxed
        /// boolean comes back as object. Because OrigFile is passed by reference with copy-back,
        /// any change the call makes to the argument is written back to the caller's string.
        /// </summary>
        public object FExists(ref string OrigFile)
        {
            object oFiles;
            oFiles = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Scripting.FileSystemObject", ""));
            var argthis = oFiles;
            var arguments = new object[] { OrigFile };
            bool[] argCopyBack = new bool[] { true };
            var ReturnObject = NewLateBinding.LateGet(argthis, null, "FileExists", arguments, null, null, argCopyBack);
            if (argCopyBack[0])
                OrigFile = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
            return RuntimeHelpers.GetObjectValue(ReturnObject);
        }

        /// <summary>
        /// Rebuilds RegInfo.txt. It deletes any old file, writes a header with mode "O" (truncate)
        /// and then appends a line per value for each subkey of HKLM\registryName. Note that
        /// WriteInfo always writes to the application directory, while the delete uses strPath.
        /// TransferRbsData passes the application directory for both. A missing root key makes
        /// OpenSubKey return null, and the error is logged with false returned.
        /// </summary>
        public bool BackupRegistrySettings(string registryName, string strPath)
        {
            bool BackupRegistrySettings = false;
            string regFile;
            Microsoft.Win32.RegistryKey reg;
            string[] arrReg;
            string subKey, strFile;
            int n;
            bool res;
            string bytype;

            try
            {
                strFile = strPath;
                regFile = string.Empty;
                regFile = SendDiag.DBModule.AppendBS(strFile) + "RegInfo.txt";
                if (System.IO.File.Exists(regFile))
                    System.IO.File.Delete(regFile);

                // for the .ini file
                var regIni = new IniReadWrite(regFile);

                bytype = "O";
                // "O" must be used for the first line so that the file starts fresh. Every later
                // line uses "", which appends.
                WriteInfo(" ------------ Registry Info -----------", ref bytype);
                bytype = "";
                WriteInfo("   Date: " + Conversions.ToString(DateAndTime.Today) + " Time: " + Conversions.ToString(DateAndTime.TimeOfDay) + Constants.vbCrLf, ref bytype);
                bytype = "";
                WriteInfo("    Remote Backup:", ref bytype);
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryName);
                arrReg = reg.GetSubKeyNames();
                // Each immediate subkey's name plus ":" becomes a pending heading with an 8-space
                // indent. It is printed only when a value beneath that subkey is written.
                // getRegistrySection's result is not checked, so one failing subkey does not stop
                // the loop.
                int loopTo = arrReg.Length - 1;
                n = 0;
                while (n <= loopTo)
                {
                    subKey = registryName + @"\" + arrReg[n];
                    strsSpace = "        ";
                    strsKey = arrReg[n] + ":";
                    res = getRegistrySection(subKey, strPath);
                    n = n + 1;
                }

                BackupRegistrySettings = true;
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on BackupRegistrySettings  " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
                BackupRegistrySettings = false;
            }

            return BackupRegistrySettings;
        }

        /// <summary>
        /// Walks a key recursively. When it has subkeys, it first writes its own values with a
        /// 12-space "&gt; " prefix, then recurses into each child after setting that child's name
        /// as a pending 12-space heading. A leaf writes its values with a 16-space prefix. For
        /// example, key A holding only child B with value V=1 produces "        A:", "
        /// B" and "                &gt; V = 1". A key with neither subkeys nor values writes
        /// nothing.
        /// </summary>
        public bool getRegistrySection(string registryName, string strPath)
        {
            Microsoft.Win32.RegistryKey reg, regs;
            string[] arrReg, arrReg2;
            int n;
            string subKey, keyVal;
            bool result;
            Microsoft.Win32.RegistryKey regValue;
            string[] arrValue;
            int z;
            string getValue, secKey;
            try
            {
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryName);
                if (reg.GetSubKeyNames().Length > 0)
                {
                    regs = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryName);
                    arrReg2 = regs.GetValueNames();
                    int loopTo = arrReg2.Length - 1;
                    n = 0;
                    while (n <= loopTo)
                    {
                        keyVal = registryName;
                        getValue = arrReg2[n].ToString();
                        strsName = getValue;
                        strsValSpace = "            > ";
                        getRegistryValue(keyVal, getValue, strPath);
                        n = n + 1;
                    }

                    arrReg = reg.GetSubKeyNames();
                    int loopTo1 = arrReg.Length - 1;
                    n = 0;
                    while (n <= loopTo1)
                    {
                        subKey = arrReg[n].ToString();
                        // The full path is rebuilt from the original registryName, so the
                        // recursion always reopens keys from the HKLM root.
                        secKey = registryName + @"\" + subKey;
                        strsSubSpace = "            ";
                        strsSubKey = subKey;
                        strsValSpace = "            > ";
                        getRegistrySection(secKey, strPath);
                        n = n + 1;
                    }
                }
                else if (reg.ValueCount > 0)
                {
                    regValue = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryName);
                    arrValue = regValue.GetValueNames();
                    int loopTo2 = arrValue.Length - 1;
                    z = 0;
                    while (z <= loopTo2)
                    {
                        keyVal = registryName;
                        getValue = arrValue[z].ToString();
                        strsName = getValue;
                        strsValSpace = "                > ";
                        getRegistryValue(keyVal, getValue, strPath);
                        z = z + 1;
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on getRegistrySection : " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Reads one value as text, passing "" as the default for a missing name. Non-string kinds
        /// print through ToString, so a multi-string shows as System.String[]. Before the value
        /// line, it prints and clears any pending strsKey heading, then any pending strsSubKey
        /// heading. This way each heading appears only once, above the first value found under it.
        /// </summary>
        public void getRegistryValue(string regKeySection, string regKeyName, string strPath)
        {
            string regFile;
            IniReadWrite objINI2;
            Microsoft.Win32.RegistryKey regKey;
            string regKey_Section;
            string regVal_Name;
            string RegResult;
            string argbytype;
            try
            {
                string strFile = strPath;
                regFile = string.Empty;
                regFile = SendDiag.DBModule.AppendBS(strFile) + "RegInfo.txt";
                objINI2 = new IniReadWrite(regFile);

                regKey_Section = regKeySection;
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey_Section);
                regVal_Name = regKeyName;
                RegResult = regKey.GetValue(regKeyName, "").ToString();
                // CompareString treats null as "", so a heading that was never set or was already
                // cleared prints nothing.
                if (Operators.CompareString(strsKey, "", false) != 0)
                {
                    argbytype = "";
                    WriteInfo(strsSpace + strsKey, ref argbytype);
                    strsKey = "";
                }

                if (Operators.CompareString(strsSubKey, "", false) != 0)
                {
                    argbytype = "";
                    WriteInfo(strsSubSpace + strsSubKey, ref argbytype);
                    strsSubKey = "";
                    argbytype = "";
                    WriteInfo(strsValSpace + regVal_Name + " = " + RegResult, ref argbytype);
                }
                else
                {
                    argbytype = "";
                    WriteInfo(strsValSpace + regVal_Name + " = " + RegResult, ref argbytype);
                }
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on getRegistryValue : " + ex.Message.ToString();
                SessionLogEntry(ref argLogEntry);
            }
        }

        /// <summary>
        /// Locates msinfo32 through the registry and returns quietly if neither location resolves.
        /// When xx is 1, it runs the tool hidden, writes a report to SysReport.txt in the
        /// application directory, and pumps messages until the process exits. Any other xx launches
        /// the tool interactively with Shell and does not wait. All exceptions are swallowed.
        /// </summary>
        public void StartSysInfo([Optional, DefaultParameterValue((short)0)] ref short xx)
        {
            string sKeyName;
            string sValueName;
            string sValue = null;
            string sSaveFile;
            string sCommandLine;
            int hWritePipe = 0;
            int lHnd = 0;
            int KeyRoot;
            var SECURITY = new SECURITY_ATTRIBUTES();
            var START = new STARTUPINFO();
            var PROCESS = new PROCESS_INFORMATION();
            int lRetVal;
            int lSuccess;
            bool bK;
            try
            {
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                KeyRoot = HKEY_LOCAL_MACHINE;
                sKeyName = gREGKEYSYSINFO;
                sValueName = gREGVALSYSINFO;
                // GetKeyValue writes into sValue by reference. When it fails, it sets sValue to ""
                // before the fallback lookup reuses it.
                bK = GetKeyValue(ref KeyRoot, ref sKeyName, ref sValueName, ref sValue);
                if (!bK)
                {
                    KeyRoot = HKEY_LOCAL_MACHINE;
                    sKeyName = gREGKEYSYSINFOLOC;
                    sValueName = gREGVALSYSINFOLOC;
                    bK = GetKeyValue(ref KeyRoot, ref sKeyName, ref sValueName, ref sValue);
                    if (bK)
                    {
                        // The fallback value is a folder. Dir returns "" when MSINFO32.EXE is not
                        // there, and in that case nothing is launched.
                        if (Operators.CompareString(FileSystem.Dir(sValue + @"\MSINFO32.EXE", FileAttribute.Normal), "", false) != 0)
                            sValue = sValue + @"\MSINFO32.EXE";
                        else
                            return;
                    }
                    else
                    {
                        return;
                    }
                }

                sSaveFile = My.MyProject.Application.Info.DirectoryPath + @"\SysReport.txt";
                if (xx == 1)
                {
                    // Len of a structure gives its size in bytes, here 12 for three ints.
                    // bInheritHandle -1 makes both pipe ends inheritable.
                    SECURITY.nLength = Strings.Len(SECURITY);
                    SECURITY.bInheritHandle = -1;
                    lSuccess = CreatePipe(ref lHnd, ref hWritePipe, ref SECURITY, 0);
                    if (lSuccess == 0)
                        return;
                    START.cb = Strings.Len(START);
                    START.dwFlags = STARTF_USESTDHANDLES + STARTF_USESHOWWINDOW;
                    START.hStdOutput = hWritePipe;
                    START.hStdError = hWritePipe;
                    START.wShowWindow = SW_HIDE;

                    // This builds, for example, <exe> /report "<app dir>\SysReport.txt"
                    // /categories SystemSummary+ComponentsStorage. The quotes (Chr 34) keep a path
                    // containing spaces as one argument.
                    sCommandLine = sValue + " /report " + Conversions.ToString(Strings.Chr(34)) + sSaveFile + Conversions.ToString(Strings.Chr(34)) + " /categories SystemSummary+ComponentsStorage";
                    // bInheritHandles is -1, so the child receives the pipe write handle assigned
                    // to its stdout and stderr.
                    lRetVal = CreateProcessA(0, ref sCommandLine, 0, 0, -1, NORMAL_PRIORITY_CLASS, 0, 0, ref START, ref PROCESS);
                    if (lRetVal == 0)
                        return;
                    // The loop waits in 100 ms slices and calls DoEvents between them, so the form
                    // stays responsive while the report runs.
                    do
                    {
                        lSuccess = WaitForSingleObject(PROCESS.hProcess, 100);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    while (lSuccess == WAIT_TIMEOUT);
                    // Every handle created here is closed once the wait ends: both pipe ends, the
                    // process and the thread.
                    CloseHandle(hWritePipe);
                    CloseHandle(PROCESS.hProcess);
                    CloseHandle(PROCESS.hThread);
                    CloseHandle(lHnd);
                }
                else
                {
                    lRetVal = Interaction.Shell(sValue, AppWinStyle.NormalFocus);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes one line to RegInfo.txt in the application directory, whatever path the callers
        /// hold. "A" or "" appends and "O" truncates the file first. Any other code writes nothing.
        /// Each call opens and closes its own FreeFile number, so no file handle stays open between
        /// lines.
        /// </summary>
        private void WriteInfo(string sLine, [Optional, DefaultParameterValue("")] ref string bytype)
        {
            var intFile = Conversions.ToShort(FileSystem.FreeFile());
            string sFileName = My.MyProject.Application.Info.DirectoryPath + @"\RegInfo.txt";
            if (Operators.CompareString(bytype, "A", false) == 0 | Operators.CompareString(bytype, "", false) == 0)
            {
                FileSystem.FileOpen(intFile, sFileName, OpenMode.Append, OpenAccess.Default, OpenShare.Default, -1);
                FileSystem.PrintLine(intFile, sLine);
                FileSystem.FileClose(intFile);
            }
            else if (Operators.CompareString(bytype, "O", false) == 0)
            {
                FileSystem.FileOpen(intFile, sFileName, OpenMode.Output, OpenAccess.Default, OpenShare.Default, -1);
                FileSystem.PrintLine(intFile, sLine);
                FileSystem.FileClose(intFile);
            }
        }

        /// <summary>
        /// Opens KeyRoot\KeyName with rights 0x2003F and reads SubKeyRef into a 1024-character
        /// buffer. KeyValSize comes back as the byte count written. A trailing NUL at that position
        /// is dropped. For example, an 8-character path returns 9 and is cut back to 8. It returns
        /// true on success even for types other than REG_SZ and REG_DWORD, in which case KeyVal is
        /// left untouched. On failure, KeyVal becomes "" and the result is false.
        /// </summary>
        public bool GetKeyValue(ref int KeyRoot, ref string KeyName, ref string SubKeyRef, ref string KeyVal)
        {
            int i;                                      // Loop Counter              
            int OpenKeyResult;                          // Result Of Opening Key     
            int KeyValSize;                             // Size Of Key Variable      
            int KeyValType = 0;
            string tmpKeyVal;                           // Tempory Storage For A Key Value
            IntPtr hKey = IntPtr.Zero;
            OpenKeyResult = RegOpenKeyEx(KeyRoot, ref KeyName, 0, Convert.ToInt32(KEY_ALL_ACCESS), ref hKey);
            if (OpenKeyResult == ERROR_SUCCESS)
            {
                tmpKeyVal = new string('\0', 1024);
                KeyValSize = 1024;
                OpenKeyResult = RegQueryValueEx(hKey, ref SubKeyRef, 0, ref KeyValType, ref tmpKeyVal, ref KeyValSize);
                if (OpenKeyResult == ERROR_SUCCESS)
                {
                    if (Strings.Asc(Strings.Mid(tmpKeyVal, KeyValSize, 1)) == 0)
                        tmpKeyVal = Strings.Left(tmpKeyVal, KeyValSize - 1);
                    else
                    {
                        tmpKeyVal = Strings.Left(tmpKeyVal, KeyValSize);
                    }

                    // For REG_DWORD, the bytes are read from last to first and each is
                    // hex-formatted without zero padding. For example, 0x0000012C arrives as 2C 01
                    // 00 00, which is trimmed to 3 characters and built as "0"+"1"+"2C" = "012C".
                    // The result is appended to whatever KeyVal already held.
                    switch (KeyValType)
                    {
                        case REG_SZ:
                            KeyVal = tmpKeyVal;
                            break;
                        case REG_DWORD:
                            // Convert Double Word To String
                            for (i = Strings.Len(tmpKeyVal); i >= 1; i += -1)
                                KeyVal = KeyVal + Conversion.Hex(Strings.Asc(Strings.Mid(tmpKeyVal, i, 1)));
                            KeyVal = Support.Format("&h" + KeyVal, "");
                            break;
                    }

                    OpenKeyResult = RegCloseKey(hKey);
                    return true;
                }
            }

            KeyVal = "";
            OpenKeyResult = RegCloseKey(hKey);
            return false;
        }

        /// <summary>
        /// Writes Toput as key Place in section Section of the INI file named by AppName. The API's
        /// result is narrowed to short and discarded, and the method returns null in every case.
        /// </summary>
        public object WriteINI(ref string Section, ref string Place, ref string Toput, ref string AppName)
        {
            var reg = Conversions.ToShort(WritePrivateProfileString(ref Section, ref Place, ref Toput, ref AppName));
            return null;
        }

        /// <summary>
        /// Starts the command line with the window hidden (STARTF_USESHOWWINDOW with show state 0)
        /// and lets it inherit handles. It then blocks the calling thread with an infinite wait
        /// until the process exits. It returns false only when CreateProcessA fails, not when the
        /// child fails.
        /// </summary>
        public bool ShellWait(ref string cCommandLine)
        {
            int lRetVal;
            var PROCESS = new PROCESS_INFORMATION();
            var START = new STARTUPINFO();
            START.lpTitle = "SendDiagnostics";
            START.dwFlags = STARTF_USESHOWWINDOW;
            START.wShowWindow = 0;
            START.cb = Strings.Len(START);
            lRetVal = CreateProcessA(0, ref cCommandLine, 0, 0, 1, NORMAL_PRIORITY_CLASS, 0, 0, ref START, ref PROCESS);
            if (lRetVal != 0)
            {
                WaitForSingleObject(PROCESS.hProcess, INFINITE);
                CloseHandle(PROCESS.hProcess);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads sender, login, host and port from the [MailSettings] section of mailsettings.ini
        /// in the application directory. When the file is missing, all five fields are cleared, and
        /// UploadFileToFTP then falls back to the license settings. An empty or non-numeric Port
        /// makes Conversions.ToInteger throw, and this method does not catch that.
        /// </summary>
        private void ReadMailCredentialFromINI()
        {
            string sPath;
            sPath = My.MyProject.Application.Info.DirectoryPath + @"\mailsettings.ini";
            if (System.IO.File.Exists(sPath))
            {
                strINIFromAddress = INIRead(sPath, "MailSettings", "FromAddress", "");
                strINIUserName = INIRead(sPath, "MailSettings", "UserName", "");
                strINIPassword = INIRead(sPath, "MailSettings", "Password", "");
                strINIServer = INIRead(sPath, "MailSettings", "Host", "");
                intINIPort = Conversions.ToInteger(INIRead(sPath, "MailSettings", "Port", ""));
            }
            else
            {
                strINIFromAddress = "";
                strINIUserName = "";
                strINIPassword = "";
                strINIServer = "";
                intINIPort = 0;
            }
        }

        /// <summary>
        /// A new INIFile is constructed for every call, so the five reads in
        /// ReadMailCredentialFromINI each go through their own instance.
        /// </summary>
        public string INIRead(string INIPath, string SectionName, string KeyName, string DefaultValue)
        {
            // kernel32 GetPrivateProfileString is Windows-only: the shared INI reader does the same read
            return new INIFile(INIPath).IniReadValue(SectionName, KeyName, DefaultValue);
        }

        // Retrieves settings from .lcs file that are set on Auth server
        private bool getLicenseFile(string serial)
        {
            // Fetches <serial>.lcs from the authorization server, decrypts it with Blowfish
            // through CryptoSys BLF_Hex, and splits the plaintext into '^'-separated records. It
            // fills the SMTP and FTP fields from records containing known key names. It returns
            // true only when a record contains "[root]" and every matching record parses.
            bool result = false;
            string URL = "http://auth.fabrikam.example/";
            string Data;
            var reader = default(System.IO.StreamReader);
            var responseStream = default(System.IO.Stream);
            byte[] bs;
            string[] oInp;
            long lngBlocksEncrypted;
            var request = default(System.Net.WebRequest);
            var response = default(System.Net.WebResponse);
            string origData, key;
            int blocks;
            string[] inp;
            short i;
            bool root_section = false;
            if (result == false)
            {
                // The base address ends with a slash, so the serial and the extension are appended
                // directly.
                URL = URL + serial + ".lcs";
                try
                {
                    request = System.Net.WebRequest.Create(URL);
                    response = request.GetResponse();
                    responseStream = response.GetResponseStream();
                    reader = new System.IO.StreamReader(responseStream);
                    Data = reader.ReadToEnd();
                    var ltxt = Data;
                    // Only one trailing character is removed. Text ending in LF loses the LF, and
                    // text ending in CR alone loses the CR. For example, "AB\r\n" becomes "AB\r"
                    // and the CR stays.
                    var loopTo = Strings.InStr(Strings.Right(ltxt, 1), Constants.vbLf, CompareMethod.Binary);
                    if (loopTo != 0)
                        ltxt = Strings.Left(ltxt, Strings.Len(ltxt) - 1); // trim last linefeed if present
                    else
                    {
                        // trim last carriage return if present (for cases where file contains only chr(13)'s, ie files with incomplete last lines)
                        var loopTo1 = Strings.InStr(Strings.Right(ltxt, 1), Constants.vbCr, CompareMethod.Binary);
                        if (loopTo1 != 0)
                            ltxt = Strings.Left(ltxt, Strings.Len(ltxt) - 1);
                    }

                    // The key text is the decimal value of the serial's first hex byte followed by
                    // a fixed suffix. For example, a serial starting "1A" gives "26" plus that
                    // suffix.
                    bs = CryptoSysAPI.Cnv.FromHex(serial);
                    key = Conversions.ToString(bs[0]);
                    key = key + "<KEY_SUFFIX>";
                    // The ciphertext is padded with '0' to a multiple of 32 hex characters. For
                    // example, length 70 leaves remainder 6, so 26 zeros are added to make 96,
                    // while a length of 64 is left alone.
                    if (Strings.Len(ltxt) % 32 != 0)
                    {
                        blocks = Strings.Len(ltxt) % 32;
                        blocks = 32 - blocks;
                        ltxt = ltxt.PadRight(ltxt.Length + blocks, '0');
                    }

                    // Padding to the string's own length changes nothing. origData is simply an
                    // output buffer of the same length as the hex input, and passing false makes
                    // BLF_Hex decrypt into it.
                    origData = ltxt.PadRight(ltxt.Length, ' ');
                    lngBlocksEncrypted = CryptoCryptoSys.BLF_Hex(ref origData, ref ltxt, ref key, false);
                    origData = CryptoSysAPI.Cnv.StringFromHex(origData);
                    // The decrypted hex is turned back into text, and its records are separated by
                    // '^'.
                    inp = Strings.Split(origData, "^", -1, CompareMethod.Binary);
                    var loopTo2 = Conversions.ToShort(Information.UBound(inp, 1));
                    for (i = 0; i <= loopTo2; i++)
                    {
                        // If no record contains "[root]", parsing is skipped, result stays false
                        // and the fields keep their earlier values.
                        if (Strings.InStr(inp[i], "[root]", CompareMethod.Binary) != 0)
                        {
                            root_section = true;
                            break;
                        }
                    }

                    if (root_section)
                    {
                        // Now tokenise the array
                        var loopTo3 = Conversions.ToShort(Information.UBound(inp, 1));
                        for (i = 0; i <= loopTo3; i++)
                        {
                            // Matching is by substring, and the value is the text between the
                            // first and second '='. For example, "diagsmtpport=587" yields 587. A
                            // matching record without '=' throws IndexOutOfRangeException, which
                            // ends parsing with false. Fields already assigned by then keep their
                            // new values.
                            if (Strings.InStr(inp[i], "diagsmtpserver", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strSMTPHost = Strings.Trim(StripFeed(oInp[1]));
                            }

                            if (Strings.InStr(inp[i], "diagsmtpusernme", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strSMTPUser = Strings.Trim(StripFeed(oInp[1]));
                            }

                            if (Strings.InStr(inp[i], "diagsmtppassword", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strSMTPpw = Strings.Trim(StripFeed(oInp[1]));
                            }

                            if (Strings.InStr(inp[i], "diagsmtpport", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                // A non-numeric port value throws here and is caught below. The
                                // SMTP and FTP fields parsed from earlier records are kept.
                                strSMTPPort = Conversions.ToInteger(Strings.Trim(StripFeed(oInp[1])));
                            }

                            if (Strings.InStr(inp[i], "diagftpusernme", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strftpUserName = Strings.Trim(StripFeed(oInp[1]));
                            }

                            if (Strings.InStr(inp[i], "diagftppassword", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strftpPassword = Strings.Trim(StripFeed(oInp[1]));
                            }

                            if (Strings.InStr(inp[i], "diagftpserver", CompareMethod.Binary) != 0)
                            {
                                oInp = Strings.Split(inp[i], "=", -1, CompareMethod.Binary);
                                strftpServerIP = Strings.Trim(StripFeed(oInp[1]));
                            }
                        }

                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // Network, decryption and parsing errors all end up here. They are logged with
                    // the message text, and the method returns false.
                    string argLogEntry = "getLicenseFile():" + ex.Message;
                    SessionLogEntry(ref argLogEntry);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the path gClientDB\Culture\&lt;gCulture&gt;.ini and reads every label text from
        /// its [SendDiagLogon2] section. The English text passed as the default applies when the
        /// file or key supplies nothing. The example label appends a fixed ticket ID to the
        /// localized prefix.
        /// </summary>
        private void changeculture() // Changes displayed culture language
        {
            // Read ini
            string cultureINI = SendDiag.DBModule.AppendBS(gClientDB) + SendDiag.DBModule.AppendBS("Culture") + gCulture + ".ini";
            var objIni2 = new IniReadWrite(cultureINI);
            lblHeader.Text = objIni2.IniReadValue("SendDiagLogon2", "lblHeader", "Send Diagnostics");

            frTicketID.Text = objIni2.IniReadValue("SendDiagLogon2", "frTicketID", "Ticket ID");
            lblInfo.Text = objIni2.IniReadValue("SendDiagLogon2", "lblInfo", "If you have a Ticket ID number, please enter it below. This will help support technicians expedite your case.");
            frTicketID.Text = objIni2.IniReadValue("SendDiagLogon2", "frTicketID", "Ticket ID");
            lblexample.Text = objIni2.IniReadValue("SendDiagLogon2", "sMSG1", "Example: ") + "ADE-328887";
            lblTechnician.Text = objIni2.IniReadValue("SendDiagLogon2", "lblTechnician", "Technician Name");
            frSendDiagnostics.Text = objIni2.IniReadValue("SendDiagLogon2", "frSendDiagnostics", "Send Diagnostics");
            lblwait.Text = objIni2.IniReadValue("SendDiagLogon2", "lblwait", "Please Wait..");
            Command1.Text = objIni2.IniReadValue("SendDiagLogon2", "Command1", "Send");
        }

        private void cmdBrowse_Click(object eventSender, EventArgs eventArgs)
        {
        }

        private void cmdCancel_Click(object eventSender, EventArgs eventArgs)
        {
            Close();
        }

        /// <summary>
        /// Unlocks the ticket and send panels only when the password matches one of two fixed
        /// values exactly (case-sensitive binary compare). Sizes are given in twips: at 96 DPI
        /// there are 15 twips per pixel, so 4575 × 4890 becomes 305 × 326 px, and the top offset of
        /// 2160 becomes 144 px. A wrong entry shows an error and clears the box.
        /// </summary>
        private void cmdOK_Click(object eventSender, EventArgs eventArgs)
        {
            if (Operators.CompareString(txtPassword.Text, "<SUPPORT_PASSWORD_1>", false) == 0 | Operators.CompareString(txtPassword.Text, "<SUPPORT_PASSWORD_2>", false) == 0)
            {
                frPassword.Visible = false;
                frTicketID.Visible = true;
                frSendDiagnostics.Visible = true;
                frSendFile.Visible = false;
                Height = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(4575d)));
                Width = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsX(4890d)));
                frSendDiagnostics.Top = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(2160d)));
                vbAdditonalInformation.Visible = false;
            }
            else
            {
                Interaction.MsgBox("Incorrect password.", MsgBoxStyle.Critical);
                txtPassword.Text = "";
            }
        }

        private void cmdSendFile_Click(object eventSender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Checking the box reveals the send-file frame and grows the form to 6000 twips (400 px at
        /// 96 DPI). The send-file frame sits at 144 px and the diagnostics frame moves down to 3480
        /// twips (232 px). Unchecking restores the same 305 × 326 px layout that cmdOK sets.
        /// </summary>
        private void vbAdditonalInformation_CheckStateChanged(object eventSender, EventArgs eventArgs)
        {
            if (vbAdditonalInformation.CheckState == CheckState.Checked)
            {
                frPassword.Visible = false;
                frTicketID.Visible = true;
                frSendDiagnostics.Visible = true;
                frSendFile.Visible = true;
                Height = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(6000d)));
                Width = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsX(4890d)));
                frSendFile.Top = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(2160d)));
                frSendDiagnostics.Top = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(3480d)));
            }
            else
            {
                frPassword.Visible = false;
                frTicketID.Visible = true;
                frSendDiagnostics.Visible = true;
                frSendFile.Visible = false;
                Height = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(4575d)));
                Width = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsX(4890d)));
                frSendDiagnostics.Top = Conversions.ToInteger(Math.Round(Support.TwipsToPixelsY(2160d)));
            }
        }

        /// <summary>
        /// A left press records the form position minus the pointer's screen position. For example,
        /// a form at (100,50) pressed at screen (130,60) stores (-30,-10). Any other button cancels
        /// dragging.
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                isTopPanelDragged = true;
                offset = new Point();
                offset.X = Location.X - PointToScreen(new Point(e.X, e.Y)).X;
                offset.Y = Location.Y - PointToScreen(new Point(e.X, e.Y)).Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// While dragging, the form moves to the pointer's screen position plus the stored offset.
        /// Continuing the example, a pointer at (200,90) places the form at (170,80).
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged == true)
            {
                var newpnltopPanel = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newpnltopPanel.Offset(offset);
                Location = newpnltopPanel;
            }
        }

        /// <summary>
        /// The header label shares isTopPanelDragged and offset with the panel handlers. It
        /// computes the offset in the same way, so pressing on the title text drags the form as
        /// well.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                offset = new Point();
                offset.X = Location.X - PointToScreen(new Point(e.X, e.Y)).X;
                offset.Y = Location.Y - PointToScreen(new Point(e.X, e.Y)).Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        /// <summary>
        /// This converts through pnltopPanel's PointToScreen like the panel handler, which places
        /// the form the same way when the label sits at the panel's origin.
        /// </summary>
        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged == true)
            {
                var newpnltopPanel = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newpnltopPanel.Offset(offset);
                Location = newpnltopPanel;
            }
        }

        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hover inverts the button to a coloured background with white text. MouseLeave restores
        /// the white background that ControlStyle set.
        /// </summary>
        private void cmdCancel_MouseEnter(object sender, EventArgs e)
        {
            cmdCancel.BackColor = Colors.BACK_COLOR_RGB;
            cmdCancel.Font = Colors.FONT_LABEL;
            cmdCancel.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void cmdCancel_MouseLeave(object sender, EventArgs e)
        {
            cmdCancel.BackColor = Colors.BACK_COLOR_WHITE;
            cmdCancel.ForeColor = Colors.FORE_COLOR_RGB;
            cmdCancel.Font = Colors.FONT_LABEL;
        }

        private void cmdOK_MouseEnter(object sender, EventArgs e)
        {
            cmdOK.BackColor = Colors.BACK_COLOR_RGB;
            cmdOK.Font = Colors.FONT_LABEL;
            cmdOK.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void cmdOK_MouseLeave(object sender, EventArgs e)
        {
            cmdOK.BackColor = Colors.BACK_COLOR_WHITE;
            cmdOK.ForeColor = Colors.FORE_COLOR_RGB;
            cmdOK.Font = Colors.FONT_LABEL;
        }

        private void Command1_MouseEnter(object sender, EventArgs e)
        {
            Command1.BackColor = Colors.BACK_COLOR_RGB;
            Command1.Font = Colors.FONT_LABEL;
            Command1.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void Command1_MouseLeave(object sender, EventArgs e)
        {
            Command1.BackColor = Colors.BACK_COLOR_WHITE;
            Command1.ForeColor = Colors.FORE_COLOR_RGB;
            Command1.Font = Colors.FONT_LABEL;
        }

        /// <summary>
        /// The close link uses dedicated control-box colours for hover and leave rather than the
        /// button palette.
        /// </summary>
        private void lbtnClose_MouseHover(object sender, EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnClose_MouseLeave(object sender, EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }
    }
}
