// The product's own restore engine library Restore.UIControls is missing from the first commit; colRestore is its
// session with the backup server (the product's login: "user$V.<version>" and the password encrypted with a
// one-time key appended to USER, then ACCT), through Dart PowerTCP FTP, written from 002's calls.
using System;
using System.IO;
using Dart.PowerTCP.Ftp;
using RBSysLibNet82;

namespace Restore.UIControls
{
    public class colRestore
    {
        /// <summary>Set by calbeZo when the user chooses to resume the files still marked.</summary>
        public static bool SChecked;

        private Ftp ftp;

        public bool FTPConnected()
        {
            return ftp != null && ftp.Connected;
        }

        /// <summary>Connects and logs in; a refused login throws with the server's reply.</summary>
        public void Login(string sServer, int iPort, string sUser, string sPassword, string sAccount)
        {
            ReleaseFTPComponent();
            ftp = new Ftp();
            ftp.Passive = true;
            ftp.RawConnect(sServer, iPort);
            string key = new Random().Next(10000, 99999).ToString();
            cCryptoSys crypto = new cCryptoSys();
            ftp.SendCommand("USER " + crypto.stringEncrypt(sUser + "$V." + new RBCommon.RKey().GetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_VERSION, "client", ""), key) + "x$$@$$" + key);
            string reply = ftp.SendCommand("PASS " + crypto.stringEncrypt(sPassword, key));
            if (reply.StartsWith("332")) ftp.SendCommand("ACCT " + sAccount);
        }

        /// <summary>Downloads the server file sRemote into sLocal, going on from a part already there.</summary>
        public void Download(string sRemote, string sLocal)
        {
            ftp.Restart = true;
            ftp.Get(sRemote, sLocal);
        }

        public void Logout()
        {
            if (FTPConnected()) ftp.SendCommand("QUIT");
        }

        public void Disconnect()
        {
            if (ftp != null) ftp.Close();
        }

        public void ReleaseFTPComponent()
        {
            if (ftp == null) return;
            try { ftp.Abort(); } catch (Exception) { }
            ftp = null;
        }
    }
}
