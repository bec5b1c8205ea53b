using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Exchange.Mailbox.Backup;
using RBCommon;

namespace RBExch2010
{
    /// <summary>
    /// The Exchange 2010 mailbox session that Zalrovel (Process_ExchangeServer_Mailboxes) and rbClient's
    /// ExchangeServer use: a thin class over RemoteExec. A mailbox is exported to the server's share
    /// \\ExchServerName\ExchTemp, then copied into the folder the caller names.
    /// </summary>
    public class session
    {
        // the saved connection, beside the other Exchange plug-in settings
        const string REMOTE_BACKUP_EXCHANGE_SERVER = @"Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server";

        private RemoteExec oExec;
        private readonly List<string> lstMessages = new List<string>();
        private string sError = "";
        private string sMailbox = "";
        private string sLocalFolder = "";
        private bool bFinished;
        private bool bBackupSuccess;

        public string BackupLog = "";
        public string SessionLog = "";
        public long SetID;
        public string ExchServerName = "";
        public string ExchUserName = "";
        public string ExchPassword = "";
        public Guid sRequestID;
        public bool hasBackupErrors;

        private string TempShare
        {
            get { return @"\\" + ExchServerName + @"\ExchTemp"; }
        }

        /// <summary>
        /// Reads the saved server, user (domain\user) and password; false when none is saved.
        /// </summary>
        public bool LoadParams()
        {
            RKey rKey = new RKey();
            ExchServerName = rKey.GetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchServer", "");
            ExchUserName = rKey.GetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchUser", "");
            string sPassword = rKey.GetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchPassword", "");
            ExchPassword = sPassword == "" ? "" : RKey.StringDecrypt(sPassword);
            return ExchServerName != "" && ExchUserName != "";
        }

        public void SaveParams()
        {
            RKey rKey = new RKey();
            rKey.SetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchServer", ExchServerName);
            rKey.SetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchUser", ExchUserName);
            rKey.SetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "ExchPassword", RKey.StringEncrypt(ExchPassword));
        }

        /// <summary>
        /// Opens the remote Exchange and PowerShell sessions; a failure (such as a wrong password) is kept in Messages().
        /// </summary>
        public bool Connect(string sServer, string sUser, string sPassword)
        {
            try
            {
                oExec = new RemoteExec(sServer, sUser, sPassword);
                ExchServerName = sServer;
                ExchUserName = sUser;
                ExchPassword = sPassword;
                return true;
            }
            catch (Exception ex)
            {
                oExec = null;
                AddMessage("Connection to Exchange Server " + sServer + " failed: " + ex.Message);
                return false;
            }
        }

        public string Messages()
        {
            return string.Join(Environment.NewLine, lstMessages);
        }

        public string sessionerror()
        {
            return sError;
        }

        /// <summary>
        /// The names of the server's mailboxes (RemoteExec.GetMailboxes also writes them to PSMailboxes.ini).
        /// </summary>
        public string[] GetMailboxes()
        {
            return oExec.GetMailboxes(ExchServerName).Select(m => m.Name).ToArray();
        }

        /// <summary>
        /// True when the Exchange plug-in settings say the share ExchTemp is made by hand.
        /// </summary>
        public bool OverrideTempShare()
        {
            return new RKey().GetRegKeyValue(REMOTE_BACKUP_EXCHANGE_SERVER, "OverrideTempShare", "").ToLower() == "true";
        }

        public bool CheckTempShare()
        {
            return isShareExist(TempShare);
        }

        public bool isShareExist(string sPath)
        {
            return Directory.Exists(sPath);
        }

        /// <summary>
        /// Starts the export of the mailbox; isBackupRunning follows it.
        /// </summary>
        public void StartBackup(string sMailboxName, string sFolder)
        {
            sMailbox = sMailboxName;
            sLocalFolder = sFolder;
            sRequestID = Guid.Empty;
            sError = "";
            hasBackupErrors = false;
            bFinished = false;
            bBackupSuccess = false;
            string sCommand = "";
            IList<MailboxRequest> lstRequests = oExec.CreateFullBackupRequest(sMailbox, TempShare + "\\" + sMailbox + ".pst", ref sCommand);
            if (lstRequests.Count > 0)
                sRequestID = lstRequests[0].RequestGuid;
            else
                SetError("The export request for mailbox " + sMailbox + " could not be created.");
        }

        /// <summary>
        /// Polls the export (its statistics go to PSMailboxStatus.ini). When it completes, the file is copied to the
        /// caller's folder and the request removed. An error makes it answer true once, with hasBackupErrors set.
        /// </summary>
        public bool isBackupRunning()
        {
            if (bFinished)
                return false;
            if (!hasBackupErrors)
            {
                IList<MailboxRequestStatistics> lstStats = oExec.GetMailboxExport_RequestStatistics(sRequestID.ToString());
                string sStatus = lstStats.Count > 0 ? lstStats[0].Status : "";
                if (sStatus == "Completed")
                    bBackupSuccess = CopyExport();
                else if (sStatus == "Failed" || sStatus == "")
                    SetError("The export of mailbox " + sMailbox + (sStatus == "" ? " was not found." : " failed."));
                else
                    return true;
            }
            bFinished = true;
            return hasBackupErrors;
        }

        public bool isBackupSuccess()
        {
            return bBackupSuccess;
        }

        public void RemoveBackupRequest(Guid requestID)
        {
            oExec.RemoveAllBackupRequest(requestID.ToString());
        }

        private bool CopyExport()
        {
            string sExport = TempShare + "\\" + sMailbox + ".pst";
            try
            {
                Directory.CreateDirectory(sLocalFolder);
                File.Copy(sExport, Path.Combine(sLocalFolder, sMailbox + ".pst"), true);
                File.Delete(sExport);
                RemoveBackupRequest(sRequestID);
                return true;
            }
            catch (Exception ex)
            {
                SetError("Could not copy " + sExport + ": " + ex.Message);
                return false;
            }
        }

        private void SetError(string sMessage)
        {
            sError = sMessage;
            hasBackupErrors = true;
            AddMessage(sMessage);
        }

        private void AddMessage(string sMessage)
        {
            lstMessages.Add(sMessage);
            Mailbox.WriteLog(sMessage, 0);
            if (!string.IsNullOrEmpty(BackupLog))
                File.AppendAllText(BackupLog, DateTime.Now.ToString() + " " + sMessage + Environment.NewLine);
        }
    }
}
