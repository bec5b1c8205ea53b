// The wizard's server connection methods, missing from the first commit (the client library's TransferLibrary has the
// same shape): the fail-over server list, the product login (key from the welcome banner, encrypted user/password,
// then Login with ACCT and the SYST check), a command's reply and the restore log folder.
using System;
using System.IO;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;

namespace garleRix
{
    public partial class frmEncryptionKey
    {
        /// <summary>The server to use from strFTPURL (a list separated by ';' or ','); bNext moves to the next one
        /// and gives null when none is left.</summary>
        private string CurrentServer(bool bNext)
        {
            mIPArray = (strFTPURL ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            miFailsafeCount = mIPArray.Length;
            if (bNext) miFailsafeIX++;
            return miFailsafeIX < miFailsafeCount ? mIPArray[miFailsafeIX].Trim() : null;
        }

        private bool ConnectToServer(string strURL, int intPort, ref bool bOKToRun)
        {
            bool bStatus = false;
            if (ftpClient.Connected) return true;
            intConnectAttempt++;
            try
            {
                string sFinalLogin = sUsername.Trim();
                string sFinalPassword = sPassword.Trim();
                if (!gbUseAccount)
                {
                    Login(strURL, intPort, sFinalLogin, sFinalPassword);
                }
                else
                {
                    if (mbLoginSendVersion) sFinalLogin = sFinalLogin + "$V." + Application.ProductVersion;
                    Response respString = ftpClient.RawConnect(strURL.Trim(), intPort);
                    ftpClient.Passive = gbForcePassive;
                    if (respString.Code != 220)
                    {
                        sServerQuotaError = sServerQuotaErrordisplay = sTCServerQuotaError = respString.ToString().Trim();
                        throw new Exception(sServerQuotaError);
                    }
                    string strWWW = respString.Text;
                    int iEnd = strWWW.IndexOf((char)255);
                    sWelcomeMessage = iEnd < 0 ? strWWW.Trim() : strWWW.Substring(0, iEnd).Trim();
                    int itPosKey = strWWW.LastIndexOf("" + (char)255 + (char)255);
                    if (itPosKey >= 0)
                    {
                        // the banner carries the session key times 13 after two 0xFF characters
                        string sKey = (Convert.ToInt64(strWWW.Substring(itPosKey + 2).Trim()) / 13).ToString();
                        sFinalLogin = LibObj.stringEncrypt(sFinalLogin, sKey);
                        if (bWKey) sFinalLogin = sFinalLogin + "x" + "$$@$$" + sKey;
                        sFinalPassword = LibObj.stringEncrypt(sFinalPassword, sKey);
                    }
                    Login(strURL, intPort, sFinalLogin, sFinalPassword, sAccount, ref bOKToRun);
                }
                sFTPDirectory = "/";
                bStatus = true;
                intConnectAttempt = 0;
            }
            catch (Exception ex)
            {
                sFTPError = ex.Message;
                rbManager.WriteLog("ConnectToServer() : " + ex.Message, 0);
                try { ftpClient.Close(); } catch (Exception) { }
            }
            return bStatus;
        }

        private bool DoLogin(bool bPrompt, ref bool bOKToRun)
        {
            return DoLogin_DR(bPrompt, ref bOKToRun, gFTPTimeout.ToString(), gbForcePassive);
        }

        /// <summary>The server's reply to a command; a 4xx/5xx reply comes back from the library's error text.</summary>
        private string SendCommandToServer(string strCommand)
        {
            try
            {
                return ftpClient.SendCommand(strCommand);
            }
            catch (Exception excpError)
            {
                string[] arrStrings = excpError.Message.Split(':');
                return arrStrings.Length == 3 ? arrStrings[2].Trim() : null;
            }
        }

        /// <summary>The folder for the restore logs (LogPath), created when missing.</summary>
        private string getRestoreLogPath()
        {
            try { Directory.CreateDirectory(LogPath); } catch (Exception) { }
            return LogPath;
        }
    }
}
