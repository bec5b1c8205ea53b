/*
 * Drives mailbox export, import and inventory on an Exchange server through two remote PowerShell
 * runspaces that the constructor opens with one set of credentials. One runspace is on the
 * Exchange management endpoint and runs the mailbox cmdlets. The other is on the plain WinRM
 * PowerShell endpoint and handles folder listing and share creation. The request methods fill in
 * cmdlet text and send it through ExecExchangeCommand, which either parses it into a PSCommand or
 * runs it as script, depending on BackupSetUp.ini. Each returned PSObject is wrapped in a typed
 * result. Both PowerShell instances are shared fields reused by every call, and several methods
 * also record the latest request status in INI files in the application base directory.
 */
namespace Exchange.Mailbox.Backup
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Reflection;
    using System.Security;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Construction opens both runspaces, so every instance method assumes live connections and
    /// reuses the same two PowerShell instances rather than creating new ones per call.
    /// </summary>
    public class RemoteExec
    {
        /// <summary>
        /// Formats both bounds of the incremental ContentFilter; in a .NET custom format the
        /// slashes and tt come from the current culture's date separator and AM/PM designator, so
        /// the text depends on the culture the process runs under.
        /// </summary>
        public const string DateTimeFormat = "MM/dd/yyyy hh:mm:ss tt";
        /// <summary>
        /// Number of polling steps WaitForPs counts down before it logs a timeout; with
        /// PipelineWaitStep at 1000 ms this is 600 seconds.
        /// </summary>
        private const uint PipelineCount = 600;
        /// <summary>
        /// Milliseconds per WaitForPs poll, and also the multiplier that turns the
        /// tmrExchBackupStatus setting into a Thread.Sleep argument, so a setting of 2 sleeps 2000
        /// ms.
        /// </summary>
        private const int PipelineWaitStep = 1000;
        public readonly string UserName;
        /// <summary>
        /// Runspace on the Exchange endpoint; every mailbox cmdlet in this class runs through it
        /// via m_ExchangePS.
        /// </summary>
        private Runspace m_ExchangeRunSpace = null;
        /// <summary>
        /// Single reused PowerShell instance for Exchange; each runner clears its Commands before
        /// adding new ones, so a pipeline from an earlier call never runs again.
        /// </summary>
        private PowerShell m_ExchangePS = null;
        /// <summary>
        /// Runspace on the standard PowerShell endpoint of the same server, used for file listing
        /// and WMI share creation.
        /// </summary>
        private Runspace m_PowershellRunSpace = null;
        /// <summary>
        /// Reused by every ExecPWshellCommand call; WaitForPs is called on it before each new
        /// script.
        /// </summary>
        private PowerShell m_PowershellPS = null;
        /// <summary>
        /// Shell URI that selects the Exchange configuration on the remote server when combined
        /// with SERVER_URI_TEMPLATE.
        /// </summary>
        private const string EXCHANGE_SHELL_URI = "http://schemas.microsoft.com/powershell/Microsoft.Exchange";
        private const string POWERSHELL_SHELL_URI = "http://Schemas.Microsoft.com/PowerShell/Microsoft.PowerShell";
        /// <summary>
        /// Application path and port for the plain PowerShell connection; GetPowershellRunspace
        /// passes them with SSL turned off.
        /// </summary>
        private const string POWERSHELL_APPNAME = "/wsman";
        private const int POWERSHELL_DEFAULT_PORT = 5985;
        /// <summary>
        /// {0} takes the dotted server name; the Exchange connection targets this URI, and its
        /// query string asks for full serialization of returned objects so their properties can be
        /// read here.
        /// </summary>
        private const string SERVER_URI_TEMPLATE = "http://{0}/powershell?serializationLevel=Full";

        /// <summary>
        /// All four WSMan timeouts are 43,200,000 ms, which is twelve hours, so long exports and
        /// slow listings are not cut off by the connection layer.
        /// </summary>
        private const int OperationTimeout = 43200000;
        private const int IdleTimeout = 43200000;
        private const int OpenTimeout = 43200000;
        private const int CancelTimeout = 43200000;


        /// <summary>
        /// Command templates for string.Format; placeholder values are inserted verbatim, so any
        /// quoting a value needs must already be in the string the caller passes.
        /// </summary>
        private const string GetExchangeserver = "Get-ExchangeServer";
        private const string GetMailboxDatabase = "Get-MailboxDatabase -Server {0}";
        private const string GetMailbox = "Get-Mailbox -Server {0}";
        /// <summary>
        /// The four export templates differ only in which folder-filter switches appear; each
        /// CreateFullBackupRequest variant uses one of them.
        /// </summary>
        private const string FullBackupMailbox = "New-MailboxExportRequest -Mailbox {0} -FilePath {1}";
        private const string FullBackupMailboxWithFilter = "New-MailboxExportRequest -Mailbox {0} -ExcludeFolders {1} -IncludeFolders {2} -FilePath {3}";
        private const string FullBackupMailboxWithExcludeFilter = "New-MailboxExportRequest -Mailbox {0} -ExcludeFolders {1} -FilePath {2}";
        private const string FullBackupMailboxWithIncludeFilter = "New-MailboxExportRequest -Mailbox {0} -IncludeFolders {1} -FilePath {2}";
        /// <summary>
        /// Without an identity these list every request; GetAllBackupRequest and
        /// GetAllRestoreRequest send them as bare cmdlets.
        /// </summary>
        private const string GetBackupState = "Get-MailboxExportRequest";
        private const string MailboxImportRequest = "New-MailboxImportRequest -Mailbox {0} -FilePath {1}";
        private const string GetImportState = "Get-MailboxImportRequest";
        /// <summary>
        /// Sent to the plain PowerShell runspace, not the Exchange one, by GetDirBackupFolder.
        /// </summary>
        private const string DirBackupFolder = "Get-ChildItem {0}";
        /// <summary>
        /// -Confirm:$false suppresses the prompt; on the parsed path ParseCommand turns this token
        /// into a Confirm parameter bound to false.
        /// </summary>
        private const string RmoveExportRequest = "Remove-MailboxExportRequest -Identity {0} -Confirm:$false";
        private const string RmoveImportRequest = "Remove-MailboxImportRequest -Identity {0} -Confirm:$false";
        private const string GetMailboxFolders = "Get-MailboxFolderStatistics {0}";
        private const string GetMailboxExportRequestStatistics = "Get-MailboxExportRequestStatistics -Identity {0}";
        /// <summary>
        /// Fixed pipeline over every mailbox; GetMailbox_Size picks one row out of its output
        /// afterwards, and ParseCommand splits it at each | into three commands of one PSCommand.
        /// </summary>
        private const string GetMailboxSize = "Get-Mailbox -ResultSize Unlimited | Get-MailboxStatistics | Select-Object DisplayName, TotalItemSize";
        private const string GetMailboxExportRequest = "Get-MailboxExportRequest -Identity {0}";
        /// <summary>
        /// Size text taken from the last row that matched in GetMailbox_Size; it keeps its earlier
        /// value when no row matches.
        /// </summary>
        public string strMailboxSize = "";
        /// <summary>
        /// Any failure to connect or authenticate surfaces as an exception from Open, so a
        /// constructed instance always has both runspaces opened.
        /// </summary>
        public RemoteExec(string serverName, string userName, string password)
        {
            Mailbox.WriteLog("Calling RemoteExec()...",3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            Mailbox.WriteLog("userName : " + userName, 3);
            
            // A short server name is qualified with the domain part of the user name: server EX01
            // with user DOM\admin becomes EX01.DOM, which is then used for both connections.
            if (!serverName.Contains("."))
            {
                // Exactly one backslash is required after trimming: DOM\admin gives two parts,
                // while admin or DOM\x\y give one or three and throw.
                string[] details = userName.Trim().Split('\\');
                if (details.Length != 2)
                {
                    throw new Exception("Bad username format. Use domain\\username where domain is the completed dns name of the domain.");
                }
                serverName = serverName + "." + details[0];
                Mailbox.WriteLog("serverName : " + serverName, 3);
            }
            

            // Each PowerShell instance is bound to its runspace before that runspace opens;
            // Exchange comes first, so a failure there stops before the second connection is
            // attempted.
            m_ExchangeRunSpace = GetExchangeRunspace(serverName, userName, password);
            m_ExchangePS = PowerShell.Create();
            m_ExchangePS.Runspace = m_ExchangeRunSpace;
            m_ExchangeRunSpace.Open();

            m_PowershellRunSpace = GetPowershellRunspace(serverName, userName, password);
            m_PowershellPS = PowerShell.Create();
            m_PowershellPS.Runspace = m_PowershellRunSpace;
            m_PowershellRunSpace.Open();

            UserName = userName;
        }

        /// <summary>
        /// Creates a share through the WMI Win32_Share class on the plain PowerShell runspace and
        /// returns the ReturnValue of the first result; -1 means nothing came back or an exception
        /// occurred, including a ReturnValue that int.Parse rejects.
        /// </summary>
        public int ShareFolder(string localPath, string shareName)
        {
            Mailbox.WriteLog("Calling ShareFolder()...", 3);
            int ret = -1;
            try
            {
                // Builds a one-line script that calls Create on the class accessor with the local
                // path, the share name and a type argument of 0.
                string ShareFolderCommand = "([WMICLASS]\"WIN32_Share\").Create(\"" + localPath + "\",\"" + shareName + "\",0)";
                Collection<PSObject> result = ExecPWshellCommand(ShareFolderCommand);
                // The command is logged only after it has run, so an exception from
                // ExecPWshellCommand skips this line and goes straight to the error log.
                Mailbox.WriteLog("ShareFolderCommand : " + ShareFolderCommand, 3);
                if (result.Count > 0)
                {
                    ret = int.Parse(result[0].Members["ReturnValue"].Value.ToString());
                }
                Mailbox.WriteLog("ret : " + ret.ToString(), 3);
                return ret;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ShareFolder(). Err : " + ex.Message.ToString(), 0);
                return ret;
            }

        }
        /// <summary>
        /// Copies the password into a SecureString one character at a time, as PSCredential
        /// requires; when either string is empty it returns null, and the runspace builders pass
        /// that null straight into the connection info. A null argument throws from the logging and
        /// Length checks before anything is built.
        /// </summary>
        public static PSCredential CreateCredencials(string userName, string password)
        {
            Mailbox.WriteLog("Calling CreateCredencials()...", 3);
            Mailbox.WriteLog("userName : " + userName.ToString(), 3);
            if (userName.Length > 0 && password.Length > 0)
            {
                SecureString secureString = new SecureString();
                foreach (char c in password.ToCharArray())
                {
                    secureString.AppendChar(c);
                }
                return new PSCredential(userName, secureString);
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Builds a non-SSL WSMan connection to the server's standard PowerShell endpoint on port
        /// 5985 at /wsman, applies the twelve-hour timeouts and returns an unopened runspace that
        /// the caller must bind and open.
        /// </summary>
        public static Runspace GetPowershellRunspace(PSCredential cred, string serverName)
        {
            Mailbox.WriteLog("Calling GetPowershellRunspace()...", 3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            Uri serverUri = new Uri(String.Format(SERVER_URI_TEMPLATE, serverName));
            // The leading false turns SSL off; cred may be null when CreateCredencials received an
            // empty name or password.
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(false, serverName, POWERSHELL_DEFAULT_PORT, POWERSHELL_APPNAME, POWERSHELL_SHELL_URI, cred);
            connectionInfo.OpenTimeout = OpenTimeout;
            connectionInfo.OperationTimeout = OperationTimeout;
            connectionInfo.CancelTimeout = CancelTimeout;
            connectionInfo.IdleTimeout = IdleTimeout;
            return RunspaceFactory.CreateRunspace(connectionInfo);
        }
        /// <summary>
        /// Convenience overload that builds the credential and delegates, so both overloads yield
        /// the same unopened runspace.
        /// </summary>
        public static Runspace GetPowershellRunspace(string serverName, string userName, string password)
        {
            Mailbox.WriteLog("Calling GetPowershellRunspace()...",3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            Mailbox.WriteLog("userName : " + userName, 3);

            return GetPowershellRunspace(CreateCredencials(userName, password), serverName);
        }
        /// <summary>
        /// Same pattern as GetPowershellRunspace, but it connects to the SERVER_URI_TEMPLATE
        /// address with the Exchange shell URI, so the runspace exposes Exchange cmdlets; it also
        /// comes back unopened.
        /// </summary>
        public static Runspace GetExchangeRunspace(PSCredential cred, string serverName)
        {
            Mailbox.WriteLog("Calling GetExchangeRunspace()...", 3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            Uri serverUri = new Uri(String.Format(SERVER_URI_TEMPLATE, serverName));
            // Begin scripting  code to connect PowerShell  to the Exchange Server  
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(serverUri, EXCHANGE_SHELL_URI, cred);
            connectionInfo.OpenTimeout = OpenTimeout;
            connectionInfo.OperationTimeout = OperationTimeout;
            connectionInfo.CancelTimeout = CancelTimeout;
            connectionInfo.IdleTimeout = IdleTimeout;
            return RunspaceFactory.CreateRunspace(connectionInfo);
        }
        /// <summary>
        /// Convenience overload; the credential is built here and the returned runspace still needs
        /// Open.
        /// </summary>
        public static Runspace GetExchangeRunspace(string serverName, string userName, string password)
        {
            Mailbox.WriteLog("Calling GetExchangeRunspace()...", 3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            Mailbox.WriteLog("userName : " + userName, 3);
            return GetExchangeRunspace(CreateCredencials(userName, password), serverName);
        }
        /// <summary>
        /// Delegates to CheckPrerequisites.Check, passing this instance and the log writer; the
        /// boolean result is whatever that method returns.
        /// </summary>
        public bool CheckEchangePrerequisites(TextWriter outLog)
        {
            Mailbox.WriteLog("Calling CheckEchangePrerequisites()...", 3);
            return CheckPrerequisites.Check(this, outLog);
        }
        /// <summary>
        /// Lists the folder on the plain PowerShell runspace and wraps each item in a BackupFile;
        /// errors are logged inside ExecPWshellCommand and yield an empty or partial list.
        /// </summary>
        public IList<BackupFile> GetDirBackupFolder(string folder)
        {
            Mailbox.WriteLog("Calling GetDirBackupFolder()...",3);
            Mailbox.WriteLog("folder : " + folder,3);
            return ExecPWshellCommand(string.Format(DirBackupFolder, folder), "Name");
        }
        /// <summary>
        /// Returns the Name property of every Exchange server; any Name that is not a string comes
        /// back as null in the list.
        /// </summary>
        public IList<string> GetExchangeServers()
        {
            Mailbox.WriteLog("Calling GetExchangeServers()...",3);
            return ExecExchangeCommand(GetExchangeserver, "Name");
        }
        /// <summary>
        /// Fills the server into Get-MailboxDatabase -Server and projects Name in the same way as
        /// GetExchangeServers.
        /// </summary>
        public IList<string> GetMailboxDatabases(string serverName)
        {
            Mailbox.WriteLog("Calling GetMailboxDatabases()...", 3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            return ExecExchangeCommand(string.Format(GetMailboxDatabase, serverName), "Name");
        }

        /// <summary>
        /// Starts an export of the whole mailbox to StorePath, returns the created requests and
        /// hands the exact command text back through ExectedCommand. That text is set before
        /// execution, so the caller has it even when the command fails. Unlike the other export
        /// creators, this one keeps an existing status file and stores the mailbox under the key
        /// Mailboxes.
        /// </summary>
        public IList<MailboxRequest> CreateFullBackupRequest(string MailboxName, string StorePath, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateFullBackupRequest()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                ExectedCommand = string.Format(FullBackupMailbox, MailboxName, StorePath);
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                // ExecExchangeCommand throws on any error record; the outer catch turns that into
                // an error log line and an empty list.
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                // INI writing has its own empty catch, so a file problem never replaces the
                // requests already collected with an error.
                try
                {
                    if (Result != null)
                    {
                        // The status file lives in the application base directory under section
                        // Mailbox; each write overwrites the key of the same name.
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {
                            // Keys are written only for non-null values; since this file is not
                            // deleted first, a null Status or RequestGuid leaves the previous
                            // run's value in place.
                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailboxes", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateFullBackupRequest(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Same flow as CreateFullBackupRequest with -ExcludeFolders added; the status file is
        /// deleted and recreated, so it holds only this request's values.
        /// </summary>
        public IList<MailboxRequest> CreateFullBackupRequestWithExcludeFilter(string MailboxName, string ExcludeFolders, string StorePath, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateFullBackupRequestWithExcludeFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("ExcludeFolders : " + ExcludeFolders, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                ExectedCommand = string.Format(FullBackupMailboxWithExcludeFilter, MailboxName, ExcludeFolders, StorePath);
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                // Errors take the same route: an error record throws, the outer catch logs it and
                // the empty list is returned.
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        // Deleting first means a key whose value is null is absent from the file
                        // rather than left over from an earlier request.
                        if(File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {
                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateFullBackupRequestWithExcludeFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Same flow with -IncludeFolders; the include list is not logged on its own, but the
        /// logged command text contains it.
        /// </summary>
        public IList<MailboxRequest> CreateFullBackupRequestWithIncludeFilter(string MailboxName, string IncludeFolders, string StorePath, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateFullBackupRequestWithIncludeFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                ExectedCommand = string.Format(FullBackupMailboxWithIncludeFilter, MailboxName, IncludeFolders, StorePath);
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }


                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateFullBackupRequestWithIncludeFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Combines both folder filters in one export request; status handling matches the other
        /// creators that delete the file first.
        /// </summary>
        public IList<MailboxRequest> CreateFullBackupRequestWithFilter(string MailboxName, string ExcludeFolders, string IncludeFolders, string StorePath, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateFullBackupRequestWithFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("ExcludeFolders : " + ExcludeFolders, 3);
            Mailbox.WriteLog("IncludeFolders : " + IncludeFolders, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // Argument order is mailbox, exclude, include, path, matching placeholders {0} to
                // {3} of FullBackupMailboxWithFilter.
                ExectedCommand = string.Format(FullBackupMailboxWithFilter, MailboxName, ExcludeFolders, IncludeFolders, StorePath);
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateFullBackupRequestWithFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Exports only items whose Received time lies strictly between from and to, limited to
        /// IncludeFolders; the filter is written as a script block in the command text, and
        /// ParseCommand later rebuilds it into one ContentFilter string.
        /// </summary>
        public IList<MailboxRequest> CreateIncrementalBackupRequestIncludeWithFilter(string MailboxName, string IncludeFolders, string StorePath, DateTime from, DateTime to, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateIncrementalBackupRequestIncludeWithFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("IncludeFolders : " + IncludeFolders, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // Both bounds use DateTimeFormat and sit in double quotes inside the braces; on
                // the parsed path those quotes become single quotes.
                ExectedCommand = "New-MailboxExportRequest -Mailbox " + MailboxName + " -ContentFilter {(Received -gt \"" + from.ToString(DateTimeFormat) + "\") -and (Received -lt \"" + to.ToString(DateTimeFormat) + "\")} -IncludeFolders " + IncludeFolders + " -FilePath " + StorePath;
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);

                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");


                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }



                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateIncrementalBackupRequestIncludeWithFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Date-window export that leaves out the listed folders; status handling matches the other
        /// creators.
        /// </summary>
        public IList<MailboxRequest> CreateIncrementalBackupRequestWithExcludeFilter(string MailboxName, string ExcludeFolders, string StorePath, DateTime from, DateTime to, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateIncrementalBackupRequestWithExcludeFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("ExcludeFolders : " + ExcludeFolders, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // -ExcludeFolders follows the filter, so ParseCommand's ContentFilter gathering
                // stops at that piece.
                ExectedCommand = "New-MailboxExportRequest -Mailbox " + MailboxName + " -ContentFilter {(Received -gt \"" + from.ToString(DateTimeFormat) + "\") -and (Received -lt \"" + to.ToString(DateTimeFormat) + "\")} -ExcludeFolders " + ExcludeFolders + " -FilePath " + StorePath;
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateIncrementalBackupRequestWithExcludeFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Date-window export with both folder filters; the command text is built in a local
        /// variable and logged before it runs.
        /// </summary>
        public IList<MailboxRequest> CreateIncrementalBackupRequestWithFilter(string MailboxName, string ExcludeFolders, string IncludeFolders, string StorePath, DateTime from, DateTime to, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateIncrementalBackupRequestWithFilter()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("ExcludeFolders : " + ExcludeFolders, 3);
            Mailbox.WriteLog("IncludeFolders : " + IncludeFolders, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // Order matters to ParseCommand: ContentFilter pieces are gathered until a
                // FilePath, IncludeFolders or ExcludeFolders piece appears, so the filter must
                // come before all three.
                string strIncrementalBackupMailbox = "New-MailboxExportRequest -Mailbox " + MailboxName + " -ContentFilter {(Received -gt \"" + from.ToString(DateTimeFormat) + "\") -and (Received -lt \"" + to.ToString(DateTimeFormat) + "\")} -ExcludeFolders " + ExcludeFolders + " -IncludeFolders " + IncludeFolders + " -FilePath " + StorePath;
                Mailbox.WriteLog("IncrementalBackupMailbox : " + strIncrementalBackupMailbox, 3);
                Collection<PSObject> results = ExecExchangeCommand(strIncrementalBackupMailbox);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath =  AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateIncrementalBackupRequestWithFilter(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Date-window export of the whole mailbox, with no folder switches.
        /// </summary>
        public IList<MailboxRequest> CreateIncrementalBackupRequest(string MailboxName, string StorePath, DateTime from, DateTime to, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateIncrementalBackupRequest()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // With no folder switch, the FilePath piece is what ends the ContentFilter
                // gathering in ParseCommand.
                ExectedCommand = "New-MailboxExportRequest -Mailbox " + MailboxName + " -ContentFilter {(Received -gt \"" + from.ToString(DateTimeFormat) + "\") -and (Received -lt \"" + to.ToString(DateTimeFormat) + "\")} -FilePath " + StorePath;
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {

                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                if (result.RequestGuid != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                                }
                            }
                            return Result;
                        }
                    }
                }
                catch { }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateIncrementalBackupRequest(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Starts an import from the file at StorePath into the mailbox and returns the created
        /// requests; unlike the export creators, it writes no status file.
        /// </summary>
        public IList<MailboxRequest> CreateImportBackupRequest(string MailboxName, string StorePath, ref string ExectedCommand)
        {
            Mailbox.WriteLog("Calling CreateImportBackupRequest()...", 3);
            Mailbox.WriteLog("MailboxName : " + MailboxName, 3);
            Mailbox.WriteLog("StorePath : " + StorePath, 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                // Quotes are stripped, FileInfo makes a relative path absolute against this
                // process's current directory, and the full path is quoted again so embedded
                // spaces stay in one value.
                StorePath = StorePath.Replace("\"", "");
                System.IO.FileInfo fi = new System.IO.FileInfo(StorePath);
                ExectedCommand = "New-MailboxImportRequest -Mailbox " + MailboxName + " -FilePath \"" + fi.FullName + "\"";
                Mailbox.WriteLog("ExectedCommand : " + ExectedCommand, 3);
                Collection<PSObject> results = ExecExchangeCommand(ExectedCommand);
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in CreateImportBackupRequest(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Lists every export request; the command runs before the try, so an error from
        /// ExecExchangeCommand reaches the caller instead of producing an empty list.
        /// </summary>
        public IList<MailboxRequest> GetAllBackupRequest()
        {
            Mailbox.WriteLog("Calling GetAllBackupRequest()...", 3);
            Collection<PSObject> results = ExecExchangeCommand(string.Format(GetBackupState));
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                    Mailbox.WriteLog("result : " + MailboxRequest.ToString(), 3);
                }
                return Result;
            }
            catch (Exception)
            {
                return Result;
            }
        }
        /// <summary>
        /// Fetches one export request by identity and rewrites PSMailboxBackupStatus.ini; as in
        /// GetAllBackupRequest, command errors propagate to the caller.
        /// </summary>
        public IList<MailboxRequest> Get_MailboxExportRequest(string sIdentity)
        {
            Mailbox.WriteLog("Calling Get_MailboxExportRequest()...", 3);
            Collection<PSObject> results = ExecExchangeCommand(string.Format(GetMailboxExportRequest,sIdentity));
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                    Mailbox.WriteLog("result : " + MailboxRequest.ToString(), 3);
                }
                try
                {
                    if (Result != null)
                    {
                        string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                        Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                        if (File.Exists(strIniPath + "\\PSMailboxBackupStatus.ini"))
                        {
                            File.Delete(strIniPath + "\\PSMailboxBackupStatus.ini");
                        }
                        INIFile Ini = new INIFile(strIniPath + "\\PSMailboxBackupStatus.ini");
                        foreach (MailboxRequest result in Result)
                        {
                            if (result.Mailbox != null)
                            {
                                if (result.Mailbox != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Mailbox", result.Mailbox.ToString());
                                }
                                if (result.Status != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                                }
                                // The identity argument is stored as RequestGuid, so readers of
                                // the file get whatever identity form the caller passed, not a
                                // value read from the result.
                                if (sIdentity != null)
                                {
                                    Ini.IniWriteValue("Mailbox", "RequestGuid", sIdentity.ToString());
                                }
                            }
                            return Result;
                        }

                    }
                }
                catch { }
                return Result;
            }
            catch (Exception)
            {
                return Result;
            }
        }
        /// <summary>
        /// Runs Get-MailboxFolderStatistics with the mailbox as its only positional argument; on
        /// the parsed path quotes are removed, so a quoted name with spaces arrives as one
        /// argument.
        /// </summary>
        public IList<MailboxFolder> GetMailBoxFolders(string mailbox)
        {
            Mailbox.WriteLog("Calling GetMailBoxFolders()...", 3);
            Mailbox.WriteLog("mailbox : " + mailbox, 3);
            List<MailboxFolder> Result = new List<MailboxFolder>();
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(string.Format(GetMailboxFolders, mailbox));
                foreach (PSObject MailboxFolder in results)
                {
                    Result.Add(new MailboxFolder(MailboxFolder));
                    Mailbox.WriteLog("result : " + MailboxFolder.ToString(), 3);
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in GetMailBoxFolders(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }

        /// <summary>
        /// Returns DisplayName and TotalItemSize for every mailbox, and sets strMailboxSize from
        /// the row that names Mailboxname.
        /// </summary>
        public IList<MailboxRequestSize> GetMailbox_Size(string Mailboxname)
        {
            Mailbox.WriteLog("Calling GetMailbox_Size()...", 3);
            Mailbox.WriteLog("Calling GetMailbox_Size() => Mailboxname : " + Mailboxname, 3);
            List<MailboxRequestSize> Result = new List<MailboxRequestSize>();
            try
            {
                // Mailboxname plays no part in the query itself, only in picking the row
                // afterwards.
                Collection<PSObject> results = ExecExchangeCommand(GetMailboxSize);
                foreach (PSObject RequestSize in results)
                {
                    Result.Add(new MailboxRequestSize(RequestSize));
                    Mailbox.WriteLog("result : " + RequestSize.ToString(), 3);
                    string str = RequestSize.ToString();
                    // Select-Object output prints as @{DisplayName=...; TotalItemSize=...}; for
                    // Mailboxname Sales the row @{DisplayName=Sales; TotalItemSize=X} is reduced
                    // to X, and the full prefix keeps a row for Big Sales from matching.
                    if (str.Contains("@{DisplayName=" + Mailboxname + "; TotalItemSize="))
                    {
                        Mailbox.WriteLog("str : " + str.ToString(), 3);
                        str = str.Replace("@{DisplayName=" + Mailboxname + "; TotalItemSize=", "");
                        Mailbox.WriteLog("str : " + str.ToString(), 3);
                        str = str.Replace("}", "");
                        Mailbox.WriteLog("str : " + str.ToString(), 3);
                        strMailboxSize = str;
                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in GetMailbox_Size(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Reads statistics for one export request, waits the number of seconds set as
        /// tmrExchBackupStatus in BackupSetUp.ini, then writes name, status, alias, guid and
        /// percent into PSMailboxStatus.ini, which is deleted first.
        /// </summary>
        public IList<MailboxRequestStatistics> GetMailboxExport_RequestStatistics(string sIdentity)
        {
            Mailbox.WriteLog("Calling GetMailboxExport_RequestStatistics()...", 3);
            Mailbox.WriteLog("Identity : " + sIdentity, 3);
            List<MailboxRequestStatistics> Result = new List<MailboxRequestStatistics>();
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(string.Format(GetMailboxExportRequestStatistics, sIdentity));
                foreach (PSObject MailboxRequestStatistics in results)
                {
                    Result.Add(new MailboxRequestStatistics(MailboxRequestStatistics));
                    Mailbox.WriteLog("result : " + MailboxRequestStatistics.ToString(), 3);
                }
                if (Result != null)
                {
                    string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
                    Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
                    if (File.Exists(strIniPath + "\\PSMailboxStatus.ini"))
                    {
                        File.Delete(strIniPath + "\\PSMailboxStatus.ini");
                    }
                    INIFile Ini = new INIFile(strIniPath + "\\PSMailboxStatus.ini");
                    INIFile Inib = new INIFile(strIniPath + "\\BackupSetUp.ini");
                    // The wait defaults to 2 steps, that is 2000 ms; a numeric setting of 5 gives
                    // 5000 ms, and text that Convert.ToInt32 rejects falls back to 2.
                    int times = 2;
                    if (File.Exists(strIniPath + "\\BackupSetUp.ini"))
                    {
                        // The setting is read only when BackupSetUp.ini exists in the base
                        // directory; otherwise the default stands.
                        string TimerTag = Inib.IniReadValue("NGClient", "tmrExchBackupStatus");
                        try
                        {
                            times = Convert.ToInt32(TimerTag);
                        }
                        catch
                        {
                            times = 2;
                        }
                    }
                    // The statistics were fetched before this sleep, so the wait delays the file
                    // write and the return, not the data that is written.
                    Thread.Sleep(times * PipelineWaitStep);
                    foreach (MailboxRequestStatistics result in Result)
                    {
                            if (result.Name != null)
                            {
                                Ini.IniWriteValue("Mailbox", "Name", result.Name.ToString());
                            }
                            if (result.Status != null)
                            {
                                Ini.IniWriteValue("Mailbox", "Status", result.Status.ToString());
                            }
                            if (result.SourceAlias != null)
                            {
                                Ini.IniWriteValue("Mailbox", "SourceAlias", result.SourceAlias.ToString());
                            }
                            if (result.RequestGuid != null)
                            {
                                Ini.IniWriteValue("Mailbox", "RequestGuid", result.RequestGuid.ToString());
                            }
                            // PercentComplete is written without a null check, so it appears even
                            // when the other keys are skipped.
                            Ini.IniWriteValue("Mailbox", "PercentComplete", result.PercentComplete.ToString());

                        
                        return Result;
                    }
                }
                    return Result;
                }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in GetMailboxExport_RequestStatistics(). Err : " + ex.Message.ToString(), 3);
                return Result;
            }
        }

        /// <summary>
        /// Lists import requests; unlike GetAllBackupRequest, command errors are caught here,
        /// logged, and turned into an empty list.
        /// </summary>
        public IList<MailboxRequest> GetAllRestoreRequest()
        {
            Mailbox.WriteLog("Calling GetAllRestoreRequest()...", 3);
            List<MailboxRequest> Result = new List<MailboxRequest>();
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(string.Format(GetImportState));
                foreach (PSObject MailboxRequest in results)
                {
                    Result.Add(new MailboxRequest(MailboxRequest));
                    Mailbox.WriteLog("result : " + MailboxRequest.ToString(), 3);
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in GetAllRestoreRequest(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Removes the export request with the given identity without a prompt; errors are logged
        /// and not rethrown, so the method gives no sign of whether removal succeeded.
        /// </summary>
        public void RemoveAllBackupRequest(string RequestGuid)
        {
            Mailbox.WriteLog("Calling RemoveAllBackupRequest()...", 3);
            Mailbox.WriteLog("RequestGuid : " + RequestGuid, 3);
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(string.Format(RmoveExportRequest, RequestGuid));
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in RemoveAllBackupRequest(). Err : " + ex.Message.ToString(), 0);
            }
        }
        /// <summary>
        /// Same as RemoveAllBackupRequest for import requests, using the import removal template.
        /// </summary>
        public void RemoveAllImportRequest(string RequestGuid)
        {
            Mailbox.WriteLog("Calling RemoveAllImportRequest()...", 3);
            Mailbox.WriteLog("RequestGuid : " + RequestGuid, 3);
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(string.Format(RmoveImportRequest, RequestGuid));
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in RemoveAllImportRequest(). Err : " + ex.Message.ToString(), 0);
            }
        }
        /// <summary>
        /// Returns every mailbox on the server and rewrites PSMailboxes.ini with a Mailboxes
        /// section of names sorted in descending order. The one whose text is Discovery Search
        /// Mailbox is left out of the file but still appears in the returned list. The old file is
        /// deleted before the query runs, so after a failed query the old list is gone.
        /// </summary>
        public IList<Mailbox> GetMailboxes(string serverName)
        {
            Mailbox.WriteLog("Calling GetMailboxes()...", 3);
            Mailbox.WriteLog("serverName : " + serverName, 3);
            List<Mailbox> Result = new List<Mailbox>();
            string strIniPath = AppDomain.CurrentDomain.BaseDirectory;
            Mailbox.WriteLog("strIniPath : " + strIniPath, 3);
            if (File.Exists(strIniPath + "\\PSMailboxes.ini"))
            {
                File.Delete(strIniPath + "\\PSMailboxes.ini");
            }
            INIFile Ini = new INIFile(strIniPath + "\\PSMailboxes.ini");
            // write mailboxes as new line in INI file
            try
            {
               Collection<PSObject> results = ExecExchangeCommand(string.Format(GetMailbox, serverName));
                // A one-column DataTable is used only so its DefaultView can sort the names.
                DataTable dtMailbox = new DataTable();
                dtMailbox.Columns.Add("MailboxName", typeof(System.String));
                foreach (PSObject result in results)
                {
                    Result.Add(new Mailbox(result));
                    // The comparison uses the object's text form, so only an exact match of that
                    // display text is skipped.
                    if (result.ToString() != "Discovery Search Mailbox")
                    {
                        dtMailbox.Rows.Add(result);
                    }
                }
                DataView dv;
                // With no rows the section is not written, so the file is left without a Mailboxes
                // section.
                if (dtMailbox != null && dtMailbox.Rows.Count > 0)
                {
                    dv = dtMailbox.DefaultView;
                    // Descending order: names Amy, Zed and Bob come out as Zed, Bob, Amy.
                    dv.Sort = "MailboxName Desc";
                    string sMailboxes = "";
                    for (int i = 0; i < dv.Count; i++)
                    {
                        // Each name is followed by a NUL character, so three names give Zed, NUL,
                        // Bob, NUL, Amy, NUL as the section body passed to WriteSection.
                        sMailboxes += dv[i][0].ToString() + "\0";
                    }
                    Ini.WriteSection("Mailboxes", sMailboxes);
                }
              
               
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in GetMailboxes(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Runs a command and keeps one property of each result as a string; as string yields null
        /// for a non-string value, and an exception on any row ends the loop and returns the rows
        /// taken so far.
        /// </summary>
        public IList<string> ExecExchangeCommand(string command, string selectColumn)
        {
            Mailbox.WriteLog("Calling ExecExchangeCommand()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            Mailbox.WriteLog("selectColumn : " + selectColumn, 3);
            List<string> Result = new List<string>();
            try
            {
                Collection<PSObject> results = ExecExchangeCommand(command);
                foreach (PSObject result in results)
                {
                    Result.Add(result.Members[selectColumn].Value as string);
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecExchangeCommand(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Polls the instance once a second while its invocation state is Running, so a new command
        /// is not added while a previous pipeline is still executing.
        /// </summary>
        public void WaitForPs(PowerShell ps)
        {
            Mailbox.WriteLog("Calling WaitForPs()...",3);
            try
            {
                uint count = PipelineCount;
                while (ps.InvocationStateInfo.State == PSInvocationState.Running)
                {
                    Thread.Sleep(PipelineWaitStep);
                    // After 600 polls the timeout message is logged; the loop still ends only when
                    // the state leaves Running, and the post-decrement means the message is
                    // written once.
                    if (count-- == 0)
                    {
                        Mailbox.WriteLog("ExecExchange time out.", 0);
                    }
                }
            }
            catch(Exception ex)
            {
                Mailbox.WriteLog("Error in WaitForPs(). Err : " + ex.Message.ToString(),0);
            }
        }
        /// <summary>
        /// Script-based runner: it waits for the shared instance, replaces its commands with the
        /// script text and invokes it. Error records are read and the stream cleared, but results
        /// are still returned. Any exception is logged and becomes a null result, which callers
        /// must check before iterating.
        /// </summary>
        public Collection<PSObject> ExecExchangeCommand_New(string command)
        {
            Mailbox.WriteLog("Calling ExecExchangeCommand_New()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            try
            {
                // Waits out any pipeline still running on the shared Exchange instance before
                // replacing its commands.
                WaitForPs(m_ExchangePS);
                m_ExchangePS.Commands.Clear();
                m_ExchangePS.AddScript(command);
                Collection<PSObject> results = m_ExchangePS.Invoke();
                Collection<ErrorRecord> errors = m_ExchangePS.Streams.Error.ReadAll();
                if (errors != null && errors.Count > 0)
                {
                    ExchangePSException ex = new ExchangePSException(m_ExchangePS.Streams.Error);
                    m_ExchangePS.Streams.Error.Clear();
                }
                return results;
            }
            catch (InvalidPowerShellStateException ex)
            {
                // For a state error, the log shows the instance's current state rather than a
                // message.
                Mailbox.WriteLog("Error in ExecExchangeCommand().. Err : " + ex.CurrentState.ToString(),0);
                return null;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecExchangeCommand()... Err : " + ex.Message.ToString(), 0);
                return null;
            }
        }
        /// <summary>
        /// Main Exchange runner used by every request method; it does not call WaitForPs, so it
        /// relies on callers never overlapping on the shared m_ExchangePS.
        /// </summary>
        public Collection<PSObject> ExecExchangeCommand(string command)
        {
            Mailbox.WriteLog("Calling ExecExchangeCommand()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            try
            {
                m_ExchangePS.Commands.Clear();
                // BackupSetUp.ini is read from this assembly's directory on every call, so a
                // change to OverrideExchSecurity takes effect on the next command without
                // reconnecting.
                string AssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string OverrideExchSecurity = "True";
                INIFile ExIni = new INIFile(AssemblyPath + "\\BackupSetUp.ini");
                OverrideExchSecurity = ExIni.IniReadValue("NGClient", "OverrideExchSecurity");
                // An empty value counts as unset and selects True; any value other than true, in
                // any letter case, selects the script path.
                if (OverrideExchSecurity == "")
                {
                    OverrideExchSecurity = "True";
                }
                if (OverrideExchSecurity.ToLower() == "true")
                {
                    // Replaces the whole command list with the PSCommand built by ParseCommand, so
                    // the text is sent as cmdlets with bound parameters and arguments rather than
                    // as script.
                    m_ExchangePS.Commands = ParseCommand(command);
                }
                else
                {
                    // Script path: the text runs as written, including pipes and script blocks,
                    // with no parsing here.
                    m_ExchangePS.AddScript(command);
                }
                // Invoke is synchronous and returns the objects the remote pipeline wrote to its
                // output.
                Collection<PSObject> results = m_ExchangePS.Invoke();
                // Any error record makes the call fail even if results came back; messages are
                // joined without separators, and the stream is cleared first so the next call on
                // this shared instance starts empty.
                if (m_ExchangePS.Streams.Error.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var error in m_ExchangePS.Streams.Error)
                    {
                        sb.Append(error.Exception.Message);
                    }
                    m_ExchangePS.Streams.Error.Clear();
                    throw new System.Exception(sb.ToString());
                }
                return results;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecExchangeCommand()... Err : " + ex.Message.ToString(),0);
                // Rethrown with throw; so the original stack trace is kept; most public callers
                // catch it and return partial or empty results.
                throw;
            }
        }
        // each segment of a pipeline is parsed on to the same command
        private PSCommand ParseCommand(string commandLine, PSCommand command = null)
        {
            // Turns command text into a PSCommand: the first word is the cmdlet, and the rest is
            // split at each space-dash into parameter pieces. A recursive call passes the same
            // PSCommand, so pipeline stages are appended in order.
            if (command == null)
            {
                command = new PSCommand();
            }
            // Pipeline example: Get-Mailbox -ResultSize Unlimited | Get-MailboxStatistics |
            // Select-Object DisplayName, TotalItemSize becomes three AddCommand calls on one
            // PSCommand, the first carrying ResultSize=Unlimited.
            if (commandLine.Contains("|"))
            {
                // Each stage is trimmed and parsed recursively; left-to-right recursion makes the
                // order of AddCommand calls the pipeline order.
                foreach (string segment in commandLine.Split('|'))
                {
                    ParseCommand(segment.Trim(), command);
                }
                return command;
            }


            // No space means a bare cmdlet such as Get-ExchangeServer, which is added with no
            // parameters.
            int index1 = commandLine.IndexOf(" ");
            if (index1 < 0)
            {
                command.AddCommand(commandLine);
                return command;
            }
            command.AddCommand(commandLine.Substring(0, index1));

            // The remainder keeps its leading space, so the split below always yields an empty
            // first piece.
            string scommandLine = (commandLine.Substring(index1));
            // Splitting on space-dash rather than on dash alone keeps dashes inside values;
            // Get-MailboxDatabase -Server EX01 gives an empty piece and Server EX01.
            string[] commandSplit = scommandLine.Split(new string[1] { " -" }, StringSplitOptions.None);

            index1 = commandSplit.Length;
            // A single piece means there are no named parameters, so the remainder is passed as
            // positional input.
            if (index1 == 1)
            {
                if (commandLine.Contains("Get-MailboxFolderStatistics"))
                {
                    // Quotes are removed because the name goes in as a literal argument with no
                    // shell to unquote it.
                    command.AddArgument(scommandLine.Trim().Replace("\"", ""));
                }
                else if (commandLine.StartsWith("Select-Object"))
                {
                    // Select-Object column lists lose all spaces and are split at commas, so
                    // DisplayName, TotalItemSize becomes a two-element array passed as one
                    // argument.
                    command.AddArgument(scommandLine.Replace(" ", "").Split(','));
                }
                else
                {
                    // Any other remainder is trimmed and passed as one positional argument.
                    command.AddArgument(scommandLine.Trim());
                }
                return command;
            }

            // Read commands take this branch: the first piece with a name and a value becomes the
            // parameter and the method returns at once. Every read command this class sends
            // carries exactly one parameter.
            if (!commandLine.Contains("New-MailboxExportRequest") && !commandLine.Contains("Remove-MailboxExportRequest") && !commandLine.Contains("New-MailboxImportRequest") && !commandLine.Contains("Remove-MailboxImportRequest"))
            {
                try
                {
                    for (int Count = 0; Count < commandSplit.Length; Count++)
                    {
                        string splitsubstring = commandSplit[Count];
                        string[] subarry = splitsubstring.Trim().Split(new char[] { ' ' });
                        if (subarry.Length > 1)
                        {
                            string sParamName = subarry[0].ToString().Replace("-", "");
                            string sParamValue = subarry[1].ToString();
                            // Surrounding double quotes are stripped only when both ends have one:
                            // "EX01" becomes EX01.
                            if (sParamValue.StartsWith("\"") && sParamValue.EndsWith("\""))
                            {
                                sParamValue = sParamValue.Substring(1, sParamValue.Length - 2);
                            }
                            command.AddParameter(sParamName, sParamValue);
                            return command;
                        }
                    }
                }
                catch (Exception)
                { }
            }
            // Export, import and removal commands carry several parameters, so every piece after
            // the empty leading one is bound; the ContentFilter case can move Count forward inside
            // the loop.
            try
            {
                for (int Count = 1; Count < commandSplit.Length; Count++)
                {
                    string splitsubstring = commandSplit[Count];
                    string[] subarry = splitsubstring.Trim().Split(new char[] { ' ' });
                    if (subarry.Length > 1)
                    {
                        string sParamName = subarry[0].ToString();
                        string sParamValue = "";
                        // FilePath keeps every token after the name, joined again with single
                        // spaces: FilePath "C:\My Backups\a.pst" splits into "C:\My and
                        // Backups\a.pst", which are joined and unquoted to C:\My Backups\a.pst.
                        if (sParamName.ToLower() == "filepath")
                        {
                            if (subarry.Length > 2)
                            {
                                for (int ValueCount = 1; ValueCount < subarry.Length; ValueCount++)
                                {
                                    if (sParamValue.Trim() == "")
                                    {
                                        sParamValue = subarry[ValueCount].ToString();
                                    }
                                    else
                                    {
                                        sParamValue = sParamValue + " " + subarry[ValueCount].ToString();
                                    }
                                } 
                            }
                            else
                            {
                                sParamValue = subarry[1].ToString();
                            }
                            if (sParamValue.StartsWith("\"") && sParamValue.EndsWith("\""))
                            {
                                sParamValue = sParamValue.Substring(1, sParamValue.Length - 2);
                            }
                        }
                        else if (sParamName.ToLower() == "contentfilter")
                        {
                            if (subarry.Length > 1)
                            {
                                sParamValue = subarry[0].ToString()+" "+ subarry[1].ToString()  ;
                            }
                            else
                            {
                                sParamValue = subarry[0].ToString();
                            }
                            sParamValue = "";
                            // The script block was cut into several pieces by the space-dash
                            // split, and this loop glues them back together. Pieces ContentFilter
                            // {(Received, gt 'A'), and (Received, lt 'B')}, FilePath x give
                            // {(Received gt 'A') and (Received lt 'B')}. Gathering stops at the
                            // FilePath piece.
                            for (int ValueCount = Count; ValueCount < commandSplit.Length; ValueCount++)
                            {
                                // Double quotes around the dates become single quotes, because the
                                // final AddParameter removes every double quote from the value.
                                string strOrgsubarry = commandSplit[ValueCount].Replace("\"","'");
                                string[] subarry1 = strOrgsubarry.Trim().Split(new char[] { ' ' });

                                if (subarry1[0].ToString().ToLower() == "filepath" || subarry1[0].ToString().ToLower() == "includefolders" || subarry1[0].ToString().ToLower() == "excludefolders")
                                {
                                    // Count is set one before the stopping piece because the outer
                                    // for loop increments it, so the next pass parses that piece
                                    // normally.
                                    Count = ValueCount - 1;
                                    break;
                                }
                                if (subarry1 != null && subarry1.Length > 0)
                                {
                                    if (sParamValue.Trim() == "")
                                    {
                                        // The first piece contributes only its second token, which
                                        // drops the ContentFilter name itself.
                                        sParamValue = subarry1[1].ToString();
                                    }
                                    else
                                    {
                                        sParamValue = sParamValue + " " + strOrgsubarry;
                                    }
                                }
                            }
                            if (sParamValue.StartsWith("\"") && sParamValue.EndsWith("\""))
                            {
                                sParamValue = sParamValue.Substring(1, sParamValue.Length - 2);
                            }
                            // The dashes consumed by the split are put back by text replacement,
                            // turning gt, lt and and into -gt, -lt and -and.
                            sParamValue = sParamValue.Replace("and", "-and");
                            sParamValue = sParamValue.Replace("gt", "-gt");
                            sParamValue = sParamValue.Replace("lt", "-lt");
                        }
                        else if (sParamName.ToLower() == "includefolders")
                        {
                            // IncludeFolders keeps all tokens joined by spaces, so a folder name
                            // with spaces stays whole; its quotes go in the final Replace.
                            if (subarry.Length > 2)
                            {
                                for (int ValueCount = 1; ValueCount < subarry.Length; ValueCount++)
                                {
                                    if (sParamValue.Trim() == "")
                                    {
                                        sParamValue = subarry[ValueCount].ToString();
                                    }
                                    else
                                    {
                                        sParamValue = sParamValue + " " + subarry[ValueCount].ToString();
                                    }
                                }
                            }
                            else
                            {
                                sParamValue = subarry[1].ToString();
                            }
                        }
                        else
                        {
                            // Other parameters, such as Mailbox and Identity, take only the token
                            // right after the name.
                            sParamValue = subarry[1].ToString();
                        }
                        Mailbox.WriteLog("ParseCommand() => sParamName : " + sParamName.ToString(), 3);
                        Mailbox.WriteLog("ParseCommand() => sParamValue : " + sParamValue.ToString(), 3);
                        // Every double quote is removed before binding, and the value is bound as
                        // a string.
                        command.AddParameter(sParamName, sParamValue.Replace("\"", ""));
                    }
                        else if(subarry.Length == 1)
                        {
                            // A piece with one token is switch-style; only Confirm is recognised
                            // and bound to false, matching the -Confirm:$false in the removal
                            // templates.
                            if(subarry[0].ToString().Trim()!= "")
                            {
                            if(subarry[0].ToString().Contains("Confirm"))
                                    {
                                string sParamName = "Confirm";
                                Mailbox.WriteLog("ParseCommand() => sParamName : " + sParamName.ToString(), 3);
                                command.AddParameter(sParamName, false);
                                    }
                            }
                        }
                }
            }
            catch(Exception ex)
            {
                // A parse error is logged, and the partly built command is still returned and then
                // run by the caller.
                Mailbox.WriteLog("Error in ParseCommand()... Err : " + ex.Message.ToString(), 0);
            }
            return command;
        }
        /// <summary>
        /// Script-based runner that throws: it waits for the shared instance, runs the text as
        /// script, and turns any error record into an ExchangePSException built from the error
        /// stream, which is then cleared.
        /// </summary>
        public Collection<PSObject> ExecExchangeCommand_New1(string command)
        {
            Mailbox.WriteLog("Calling ExecExchangeCommand_New1()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            try
            {
                WaitForPs(m_ExchangePS);
                m_ExchangePS.Commands.Clear();
                m_ExchangePS.AddScript(command);
                Collection<PSObject> results = m_ExchangePS.Invoke();
                Collection<ErrorRecord> errors = m_ExchangePS.Streams.Error.ReadAll();
                if (errors != null && errors.Count > 0)
                {
                    ExchangePSException ex = new ExchangePSException(m_ExchangePS.Streams.Error);
                    m_ExchangePS.Streams.Error.Clear();
                    Mailbox.WriteLog("Error in ExecExchangeCommand(). Err : " + ex.Message.ToString(), 0);
                    throw ex;
                }
                return results;
            }
            catch (InvalidPowerShellStateException ex)
            {
                Mailbox.WriteLog("Error in ExecExchangeCommand().. Err : " + ex.CurrentState.ToString(), 0);
                throw ex;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecExchangeCommand()... Err : " + ex.Message.ToString(), 0);
                throw ex;
            }
        }
        /// <summary>
        /// Wraps each result of a plain PowerShell script in a BackupFile; selectColumn is only
        /// logged. Errors are logged and the rows taken so far are returned.
        /// </summary>
        private IList<BackupFile> ExecPWshellCommand(string command, string selectColumn)
        {
            Mailbox.WriteLog("Calling ExecPWshellCommand()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            Mailbox.WriteLog("selectColumn : " + selectColumn, 3);
            List<BackupFile> Result = new List<BackupFile>();
            try
            {
                Collection<PSObject> results = ExecPWshellCommand(command);
                foreach (PSObject result in results)
                {
                    Result.Add(new BackupFile(result));
                    Mailbox.WriteLog("result : " + result, 3);
                }
                return Result;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecPWshellCommand(). Err : " + ex.Message.ToString(), 0);
                return Result;
            }
        }
        /// <summary>
        /// Runs script text on the plain PowerShell runspace after waiting for any running pipeline
        /// there. Any error record raises an ExchangePSException built from the error stream, and
        /// the stream is cleared so the next call starts clean.
        /// </summary>
        public Collection<PSObject> ExecPWshellCommand(string command)
        {
            Mailbox.WriteLog("Calling ExecPWshellCommand()...", 3);
            Mailbox.WriteLog("command : " + command, 3);
            try
            {
                // This runspace is guarded by WaitForPs, unlike the parsed Exchange runner, so a
                // script never starts while the previous one still runs.
                WaitForPs(m_PowershellPS);
                m_PowershellPS.Commands.Clear();
                m_PowershellPS.AddScript(command);
                Collection<PSObject> results = m_PowershellPS.Invoke();
                if (m_PowershellPS.Streams.Error.Count > 0)
                {               
                    ExchangePSException ex = new ExchangePSException(m_PowershellPS.Streams.Error);
                    m_PowershellPS.Streams.Error.Clear();
                    Mailbox.WriteLog("Error in ExecPWshellCommand(). Err : " + ex.Message.ToString(), 0);
                    throw ex;
                }
                return results;
            }
            catch (InvalidPowerShellStateException ex)
            {
                Mailbox.WriteLog("Error in ExecPWshellCommand(). Err : " + ex.Message.ToString(), 0);
                throw ex;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in ExecPWshellCommand(). Err : " + ex.Message.ToString(), 0);
                throw ex;
            }
        }
    }
}
