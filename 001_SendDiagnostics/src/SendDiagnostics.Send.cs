using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SendDiagnostics
{
    // The handlers and helpers the form wires or calls and the first commit lacks: Load, Send, the password Enter key,
    // the session log, and the support pack (SupportPack.zip) that TransferRbsData uploads.
    public partial class SendDiagnostics
    {
        private const string REG_REMOTE_BACKUP = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup";
        private const string SESSION_LOG = "SendDiagnostics.log";

        private void frmSendDiag_Load(object eventSender, EventArgs eventArgs)
        {
            gClientDB = ReadSetting(REG_CLIENT_SETTINGS, REG_CLIENT_SETTINGS_64, "ClientDB");
            if (string.IsNullOrEmpty(gClientDB))
                gClientDB = My.MyProject.Application.Info.DirectoryPath;
            gCulture = ReadSetting(REG_CLIENT_SETTINGS, REG_CLIENT_SETTINGS_64, "Culture");
            strSerialNo = ReadSetting(REG_INSTALL, REG_INSTALL, "SerialNo");

            ControlStyle();
            changeculture();
            ReadMailCredentialFromINI();

            // only the support password frame shows until cmdOK_Click accepts the password
            frPassword.Visible = true;
            frTicketID.Visible = false;
            frSendDiagnostics.Visible = false;
            frSendFile.Visible = false;
        }

        private void txtPassword_KeyDown(object eventSender, KeyEventArgs eventArgs)
        {
            if (eventArgs.KeyCode == Keys.Return)
                cmdOK_Click(cmdOK, EventArgs.Empty);
        }

        /// <summary>Send: fetches the support settings (.lcs), reports the system, then zips and uploads the pack.</summary>
        private void Command1_Click(object eventSender, EventArgs eventArgs)
        {
            string argLogEntry = "Send Diagnostics - Started";
            SessionLogEntry(ref argLogEntry);
            Command1.Enabled = false;
            lblwait.Visible = true;
            Refresh();

            // the support FTP/SMTP settings come from the licence file (a failure is logged there); mailsettings.ini goes first for mail
            getLicenseFile(strSerialNo);
            short xx = 1;
            StartSysInfo(ref xx);
            TransferRbsData();

            Cursor = Cursors.Default;
            lblwait.Visible = false;
            Command1.Enabled = true;
            argLogEntry = "Send Diagnostics - End";
            SessionLogEntry(ref argLogEntry);
        }

        /// <summary>SupportPack.zip beside the program: RegInfo.txt, SysReport.txt, the catalog, Schedule.ini and the client's logs.</summary>
        private void ZipSupportPack()
        {
            string sDir = SendDiag.DBModule.AppendBS(My.MyProject.Application.Info.DirectoryPath);
            string sClientDB = SendDiag.DBModule.AppendBS(gClientDB);
            List<string> files = new List<string> { sDir + "RegInfo.txt", sDir + "SysReport.txt", sClientDB + "backup.mdb", sClientDB + CSessionININame, sClientDB + "SessionLog.txt" };
            if (Directory.Exists(sClientDB))
                files.AddRange(Directory.GetFiles(sClientDB, "*.log"));
            try
            {
                if (File.Exists(sDir + "SupportPack.zip"))
                    File.Delete(sDir + "SupportPack.zip");
                HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (ZipArchive zip = ZipFile.Open(sDir + "SupportPack.zip", ZipArchiveMode.Create))
                {
                    foreach (string sFile in files)
                    {
                        string sName = Path.GetFileName(sFile.Replace('\\', '/'));
                        if (File.Exists(sFile) && names.Add(sName))
                            zip.CreateEntryFromFile(sFile, sName);
                    }
                }
            }
            catch (Exception ex)
            {
                string argLogEntry = "Error on ZipSupportPack : " + ex.Message;
                SessionLogEntry(ref argLogEntry);
            }
        }

        private void SessionLogEntry(ref string LogEntry)
        {
            try
            {
                File.AppendAllText(SendDiag.DBModule.AppendBS(My.MyProject.Application.Info.DirectoryPath) + SESSION_LOG, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + LogEntry + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The value without its line feeds and carriage returns (lines of the .lcs file).</summary>
        private string StripFeed(string sValue)
        {
            return sValue.Replace("\r", "").Replace("\n", "");
        }

        private static string ReadSetting(string sKey, string sKey64, string sName)
        {
            foreach (string sPath in new[] { sKey, sKey64 })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(sPath, false))
                {
                    string sValue = Convert.ToString(key?.GetValue(sName));
                    if (!string.IsNullOrEmpty(sValue))
                        return sValue;
                }
            }
            return "";
        }
    }
}
