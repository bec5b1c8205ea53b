/*
 * Reads localized text from culture INI files, writes the database connection, restore type and
 * logging settings into the config INI before a restore, gives two buttons hover colors, kills
 * other processes by name, and opens a raw TCP connection that reads a three-digit reply code.
 * SetValuestoINI takes values from this form's controls, from frmMyServer's temp location and from
 * static Manager settings, and also sets Manager.LogPath and Manager.LogFile. RawConnect stores
 * its socket in socketControl and calls ReadReply, which fills FtpReplyCode and FtpReplyMessage
 * through ReadLine and the strMsg field. getcultureText, SetValuestoINI, KillOtherProcess and
 * RawConnect catch their own exceptions and log or discard them rather than rethrowing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;

namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
      #region "Culture"
      /// <summary>
      /// Returns sKey from sSection of the INI at sCulturelocation, or sdefaultValue when the
      /// IniFile has no path; if building or reading the IniFile throws, the error is logged and an
      /// empty string is returned, not the default.
      /// </summary>
      public string getcultureText(string sCulturelocation, string sSection, string sKey, string sdefaultValue)
      {
        IniFile objcuINI = null;
        string sText = string.Empty;
        try
        {
          objcuINI = new IniFile(sCulturelocation);
          if (objcuINI.path != null)
            sText = objcuINI.IniReadValue(sSection, sKey, sdefaultValue);
          else
            sText = sdefaultValue;
        }
        catch (Exception xExcep)
        {
          objcuINI = null;
          rbManager.WriteLog("Excp(getcultureText()) : " + xExcep.Message, 0);
        }
        objcuINI = null;
        return sText;
      }
     #endregion
      #region"SetValuestoINI()"
      private void SetValuestoINI(string logfile)
      {
        
            
        try
        {
            // The backup path is the frmMyServer temp location joined by Manager.AppendBS with
            // rbbackup.baksql, and it is stored as DBPath.
            string sTempFile = Manager.AppendBS(frmMyServer.txtTempLocation.Text) + "rbbackup.baksql";


          IniFile inDatabase = new IniFile(Manager.iniConfigDBpath);

          inDatabase.IniWriteValue("Login", "DBType", "1");
          inDatabase.IniWriteValue("Login", "DBPath", sTempFile);

          inDatabase.IniWriteValue("Login", "DBServer", cmbListofInstances.Text);
          inDatabase.IniWriteValue("Login", "DBName", txtSQLDatabase.Text);
          inDatabase.IniWriteValue("Login", "DBUser", txtSQLUsername.Text);
          inDatabase.IniWriteValue("Login", "DBPass", txtSQLPassword.Text);

          string sBatchSize = "";
          sBatchSize = inDatabase.IniReadValue("Login", "BatchSize");
          // BatchSize is written only when the key is missing or empty, so a value already in the
          // INI is kept; otherwise 200000 is stored.
          if (string.IsNullOrEmpty(sBatchSize))
          {
             inDatabase.IniWriteValue("Login", "BatchSize", "200000");
          }

          IniFile inDRrest = new IniFile(Manager.iniConfigDBpath);

          // Manager.sCommArg picks the restore type: Disk, Web and Ser are stored as they are with
          // Restart False, and any other value, null included, is stored as Server with Restart
          // True.
          if (Manager.sCommArg == "Disk")
          {
            inDRrest.IniWriteValue("Login", "RType", "Disk");
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else if (Manager.sCommArg == "Web")
          {
            inDRrest.IniWriteValue("Login", "RType", "Web");
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else if (Manager.sCommArg == "Ser")
          {
            inDRrest.IniWriteValue("Login", "RType", "Ser");
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else
          {
            inDRrest.IniWriteValue("Login", "RType", "Server");
            inDRrest.IniWriteValue("Login", "Restart", "True");


          }


          inDRrest.IniWriteValue("Login", "IsLocal", bLocalRestore.ToString());
          // Root is written only for a local restore; otherwise any Root value already in the INI
          // is left untouched.
          if (bLocalRestore)
          {
            inDRrest.IniWriteValue("Login", "Root", txtRoot.Text);
          }
          inDRrest.IniWriteValue("Login", "TempLoca", frmMyServer.txtTempLocation.Text);
            // The name is RestoreLog.log_ plus two-digit month and day, the year (ToString("00")
            // leaves it at four digits), two-digit hour, minute and second, then .log;
            // DateTime.Now is read separately for each part, so the parts can fall across a second
            // boundary.
            logfile = "RestoreLog.log_" + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + System.DateTime.Now.Year.ToString("00") + System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00") + ".log";
            // Manager.LogPath and Manager.LogFile are set as shared static state, and the combined
            // full path is what gets recorded as LogFile.
            Manager.LogPath = getRestoreLogPath();
            Manager.LogFile = System.IO.Path.Combine(Manager.LogPath, logfile);
            inDRrest.IniWriteValue("Login", "LogFile", Manager.LogFile);
            inDRrest.IniWriteValue("Login", "LogLevel", Manager.RestoreLogLevel.ToString());
          inDRrest.IniWriteValue("Login", "DevLog", Manager.RestoreDevLog.ToString());
          // An earlier ResetRControl.ini is deleted so the new one holds only the keys written
          // below; a failed delete is ignored and the writes then go into the existing file.
          try
          {
            if (File.Exists(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini"))
            {
              File.Delete(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
            }

          }
          catch (Exception)
          {
          }



          // ResetRControl.ini gets Restart True and the config INI path whatever the restore type
          // is.
          IniFile inConf = new IniFile(rbManager.AppendBS(Application.StartupPath) + "ResetRControl.ini");
          inConf.IniWriteValue("Login", "Restart", "True");
          inConf.IniWriteValue("Login", "ConfingDBini", Manager.iniConfigDBpath.ToString());

          // Restart in the config INI is written again with the same mapping as above: False for
          // Disk, Ser and Web, True for anything else.
          if (Manager.sCommArg == "Disk")
          {
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else if (Manager.sCommArg == "Ser")
          {
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else if (Manager.sCommArg == "Web")
          {
            inDRrest.IniWriteValue("Login", "Restart", "False");
          }
          else
          {
            inDRrest.IniWriteValue("Login", "Restart", "True");


          }
          // DRStatus Failed is the last write, so it is reached only if no earlier step threw.
          inDRrest.IniWriteValue("Login", "DRStatus", "Failed");


        }
        catch (Exception Excep)
        {
          // An exception stops the remaining writes, and keys already written stay in the INI.
          rbManager.WriteLog("Excp(SetValuestoINI()) : " + Excep.Message, 0);

        }


      }
      #endregion"SetValuestoINI()"

      /// <summary>
      /// Leaving restores the white background with colored text; MouseEnter swaps the two colors
      /// to highlight the button while hovered.
      /// </summary>
      private void btnWebBrowseKey_MouseLeave(object sender, EventArgs e)
      {
        btnWebBrowseKey.BackColor = Colors.BACK_COLOR_WHITE;
        btnWebBrowseKey.Font = Colors.FONT_LABEL;
        btnWebBrowseKey.ForeColor = Colors.FORE_COLOR_RGB;
      }

      private void btnWebBrowseKey_MouseEnter(object sender, EventArgs e)
      {
        btnWebBrowseKey.BackColor = Colors.BACK_COLOR_RGB;
        btnWebBrowseKey.Font = Colors.FONT_LABEL;
        btnWebBrowseKey.ForeColor = Colors.FORE_COLOR_WHITE;
      }
      #region MouseEvents



      /// <summary>
      /// Same hover swap as the browse button, applied to btnNext.
      /// </summary>
      private void btnNext_MouseEnter(object sender, EventArgs e)
      {
        btnNext.BackColor = Colors.BACK_COLOR_RGB;
        btnNext.Font = Colors.FONT_LABEL;
        btnNext.ForeColor = Colors.FORE_COLOR_WHITE;
      }

      private void btnNext_MouseLeave(object sender, EventArgs e)
      {
        btnNext.BackColor = Colors.BACK_COLOR_WHITE;
        btnNext.Font = Colors.FONT_LABEL;
        btnNext.ForeColor = Colors.FORE_COLOR_RGB;
      }
      #endregion

      /// <summary>
      /// Kills each process named processName except the current one, matched by process ID. The
      /// try wraps the whole loop, so if one Kill throws, for example because access is denied, the
      /// remaining processes are not tried and nothing is reported.
      /// </summary>
      private void KillOtherProcess(string processName)
        {
            int currentProID = 0;
            try
            {
                //Get Current Process ID
                currentProID = Process.GetCurrentProcess().Id;

                //Get All Process With The Argument
                Process[] pro = Process.GetProcessesByName(processName);
                //Kill All Other Instance
                foreach (Process p in pro)
                {
                    if (currentProID != p.Id)
                    {
                        p.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// These properties only wrap backing fields; ReadReply sets the code and message, and
        /// RawConnect applies the two timeouts to its socket.
        /// </summary>
        public string FtpReplyCode
        {
            get
            {
                return ftpReplyCode;
            }
            set
            {
                ftpReplyCode = value;
            }
        }
        public string FtpReplyMessage
        {
            get
            {
                return ftpReplyMessage;
            }
            set
            {
                ftpReplyMessage = value;
            }
        }

        /// <summary>
        /// Socket timeouts are in milliseconds, and 0 means no timeout.
        /// </summary>
        public int FtpReceiveTimeout
        {
            get
            {
                return ftpReceiveTimeout;
            }
            set
            {
                ftpReceiveTimeout = value;
            }
        }

        public int FtpSendTimeout
        {
            get
            {
                return ftpSendTimeout;
            }
            set
            {
                ftpSendTimeout = value;
            }
        }
     
        /// <summary>
        /// Opens an IPv4 TCP connection to Server and ServerPort and returns the reply line read by
        /// ReadReply, or an empty string on failure. Server must be an IP literal: IPAddress.Parse
        /// rejects a host name, which reaches the outer catch and is logged as RawConnect-2, while
        /// connect or read errors are logged as RawConnect-1, in both cases only when
        /// Manager.bsDRLog is set.
        /// </summary>
        public string RawConnect(string Server, int ServerPort)
        {
            string retVal = "";
            try
            {
                // The new socket replaces whatever socketControl held before this call.
                socketControl = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(Server), ServerPort);

                try
                {
                    socketControl.SendTimeout = FtpSendTimeout;
                    socketControl.ReceiveTimeout = FtpReceiveTimeout;

                    socketControl.Connect(ep);
                    ReadReply();
                    retVal = FtpReplyMessage;

                }
                catch (Exception ex)
                {
                  if (Manager.bsDRLog) rbManager.WriteLog("Excp(RawConnect-1) : " + ex.Message.ToString(), 0);
                }
            }
            catch (Exception ex)
            {
              if (Manager.bsDRLog) rbManager.WriteLog("Excp(RawConnect-2) : " + ex.Message.ToString(), 0);
            }

            return retVal;
        }

        /// <summary>
        /// Reads one line into strReply and parses its first three characters as the reply code, so
        /// "220 Ready" gives 220. An empty reply or one shorter than three characters leaves
        /// iReplyCode at its previous value, and non-numeric leading characters set it to 0. The
        /// code, as a string, and the line are then copied into FtpReplyCode and FtpReplyMessage.
        /// </summary>
        private void ReadReply()
        {
            // strMsg is cleared before ReadLine, which hands back that field as the reply.
            strMsg = "";
          if (Manager.bsDRLog) rbManager.WriteLog("ReadReply()..", 0);
          try
            {
                strReply = ReadLine();
            }
            catch (Exception)
            {

              strReply = "";
            }

            try
            {
                if (!string.IsNullOrEmpty(strReply))
                {
                    if (strReply.Length > 2)
                    {
                        iReplyCode = int.Parse(strReply.Substring(0, 3));
                    }
                }
            }
            catch (Exception)
            {

              iReplyCode = 0;
            }
          if (Manager.bsDRLog) rbManager.WriteLog("ReadReply- Code: " + iReplyCode.ToString() + "; Msg: " + strReply, 0);
            FtpReplyCode = Convert.ToString(iReplyCode);
            FtpReplyMessage = strReply;
          if (Manager.bsDRLog) rbManager.WriteLog("FtpReplyCode: " + FtpReplyCode.ToString() + "; FtpReplyMessage: " + FtpReplyMessage, 0);

        }

        /// <summary>
        /// Logs the call when Manager.bsDRLog is set and returns the current contents of strMsg as
        /// the reply line.
        /// </summary>
        private string ReadLine()
        {
          if (Manager.bsDRLog) rbManager.WriteLog("ReadLine()..", 0);
          int bytes = 0;
            
            return strMsg;
        }

        /// <summary>
        /// Disposes the designer components container only on an explicit Dispose, not from a
        /// finalizer, then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
