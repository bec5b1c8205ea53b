/*
 * Wraps a mailbox result object from PowerShell and reads its Name, Alias, ServerName and
 * ProhibitSendQuota members as strings. It also provides the static WriteLog that other classes in
 * the namespace call. WriteLog reads a LogLevel threshold from the registry under HKLM, using the
 * Wow6432Node path when the process is 64-bit. A message is written only if that threshold is at
 * least the message's level. Accepted messages go to the console and are appended to a daily file
 * in the application base directory.
 */
using System;
using System.IO;
using System.Data;
using Microsoft.Win32;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public partial class Mailbox
    {        
        const string REG_CLIENT_SETTINGS = "Software\\Quantum Tech, Inc.\\Remote Backup\\Settings";
        const string REG_CLIENT_SETTINGS_64 = "Software\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings";
        private PSObject m_Result;
        public Mailbox(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
        public string Name
        {
            get { return m_Result.Members["Name"].Value as string; }
        }
        public string Alias
        {
            get { return m_Result.Members["Alias"].Value as string; }
        }
        public string ServerName
        {
            get { return m_Result.Members["ServerName"].Value as string; }
        }
        /// <summary>
        /// Like the other properties, this uses as rather than a cast, so it yields null whenever
        /// the member's value is not a string.
        /// </summary>
        public string ProhibitSendQuota
        {
            get { return m_Result.Members["ProhibitSendQuota"].Value as string; }
        }

        /// <summary>
        /// iLevel is the message's verbosity. With LogLevel 3 in the registry, messages at levels 0
        /// through 3 are written and level 4 is dropped. A missing key or value, or a value that
        /// does not convert to a 16-bit integer, leaves the threshold at 0, so only level-0
        /// messages pass. Any exception during writing is swallowed.
        /// </summary>
        public static void WriteLog(string strMessage, int iLevel)
        {            
            string LogLevel = "0";
            int Loglevel;
            
            #region Getting registry
            
            // Getting Loglevel config from registry
            if (System.IntPtr.Size == 8)
            {
                //64 bit machine
                RegistryKey oReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS_64, false);
                // IntPtr.Size is 8 in a 64-bit process, and that branch reads the Wow6432Node copy
                // of the settings key.
                if (oReg != null && oReg.GetValue("LogLevel") != null)
                    LogLevel = oReg.GetValue("LogLevel").ToString();
            }
            else
            {
                //32 bit machine
                RegistryKey oReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS, false);
                if (oReg != null && oReg.GetValue("LogLevel") != null)
                    LogLevel = oReg.GetValue("LogLevel").ToString();
            }
            #endregion
            #region Converting String to int
            
            try
            {
                Loglevel = Convert.ToInt16(LogLevel);
            }
            catch
            {
                Loglevel = 0;
            }
            #endregion
            if (Loglevel >= iLevel)
            {
                string AppPath = AppDomain.CurrentDomain.BaseDirectory;
                string strLogFile = AppPath;

                // The file name embeds the current date in yyyyMMdd form, so a new log file starts
                // each day.
                strLogFile = strLogFile + "ExchPS" + DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "") + ".log";

                FileStream mFile;
                
                DateTime dtMessageTime;
                StreamWriter oSW;
                #region try-catch
                try
                {
                    // Creates the file empty with shared read/write access when it is absent; the
                    // StreamWriter below opens it in append mode.
                    if (!File.Exists(strLogFile))
                    {
                        using (mFile = new FileStream(strLogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        {
                        }
                        mFile.Close();
                    }
                    dtMessageTime = DateTime.Now;
                    // The same culture-dependent short date and long time prefix goes to both the
                    // console and the file.
                    Console.WriteLine(dtMessageTime.ToShortDateString() + " " + dtMessageTime.ToLongTimeString() + " " + strMessage);
                    oSW = new StreamWriter(strLogFile, true);
                    oSW.Write(dtMessageTime.ToShortDateString() + " " + dtMessageTime.ToLongTimeString() + " " + strMessage + Environment.NewLine);
                    oSW.Close();
                    oSW = null;
                }

                catch (Exception)
                {
                }
                #endregion
            }
        }
    }    
}
