/*
 * Writes timestamped log lines to the console and to a per-day file in the application base
 * directory, filtered by a log level read from the registry. Each WriteLog call first reloads the
 * registry settings, so the static fields hold the values from the latest WriteLog or LoadRegistry
 * call. MailBoxes reads bAllowMultiple right after calling LoadRegistry. Registry reads try the
 * SOFTWARE key, then its Wow6432Node copy.
 */
using System;
using System.Web;
using System.Web.Mail;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace ExchangeBackup
{
  public class Logger
  {
    public static string LANRERO_CLIENT_SETTINGS = @"Quantum Tech, Inc.\Remote Backup\Settings";
    public static string LANRERO_CLIENT_EXCH2007 = @"Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server";
    public static string strLogLevel = "0";
    public static bool bAllowMultiple = false;

    public static void LoadRegistry()
    {
      string _val = string.Empty;

      // Reset before reading, so a missing AllowMultiple value gives false rather than an earlier
      // true; strLogLevel is not reset and keeps its last non-empty value.
      bAllowMultiple = false;
      try
      {
        _val = GetRegKeyValue(LANRERO_CLIENT_SETTINGS, "LogLevel", "");
        if ( string.IsNullOrEmpty(_val) == false )
          strLogLevel = _val;

        _val = GetRegKeyValue(LANRERO_CLIENT_EXCH2007, "AllowMultiple", "");
        if ( string.IsNullOrEmpty(_val) == false )
        {
          if (_val.ToLower() == "true")
          {
            bAllowMultiple = true;
          }
          else
          {
            bAllowMultiple = false;
          }
        }
      }
      catch (Exception ex)
      {
      }

    }

		public static string GetRegKeyValue(string Path, string Key, string sDefault)
		{
			string retVal = "";

			try
			{
				retVal = ReadRegistry(Registry.LocalMachine, "SOFTWARE\\" + Path, Key, sDefault);
				// ReadRegistry returns sDefault for an absent value, so with a non-empty default
				// the Wow6432Node key is never read.
				if (string.IsNullOrEmpty(retVal))
					retVal = ReadRegistry(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\" + Path, Key, sDefault);

			}
			catch (Exception ex)
			{
				retVal = "";
			}

			return retVal;
		}

		public static string ReadRegistry(RegistryKey node, string nodepath, string keyname, string sDefault)
		{
			string value = "";

			try
			{
				RegistryKey oKey = node.OpenSubKey(nodepath);
				value = Convert.ToString(oKey.GetValue(keyname));
			}
			catch
			{
				value = "";
			}

			if (string.IsNullOrEmpty(value))
				value = sDefault;

			return value;
		}


    /// <summary>
    /// 
    /// </summary>
    public static void WriteLog(string strMessage, int iLevel)
    {
      LoadRegistry();

      string strExePath = AppDomain.CurrentDomain.BaseDirectory;
      string strPath = strExePath;
      // One file per day, for example "LANREROExchange2007_20240131.log" in the application base
      // directory.
      strPath = strPath + "LANREROExchange2007_"+DateTime.Now.ToString("yyyy-MM-dd").Replace("-","")+".log";

      try
      {

        // Messages above the configured level are dropped, so with the default "0" only level 0
        // messages are written; a non-numeric level throws here and the message is lost in the
        // catch.
        if (Convert.ToInt32(strLogLevel) < iLevel)
          return;

        DateTime now = DateTime.Now;
        Console.WriteLine(now.ToShortDateString() + " " + now.ToLongTimeString() + " " + strMessage);

        StreamWriter objStream;
        objStream = new StreamWriter(strPath, true);
        objStream.Write(now.ToShortDateString() + " " + now.ToLongTimeString() + " : " + strMessage + System.Environment.NewLine);
        objStream.Close();
        objStream = null;
      }
      catch (Exception ex)
      {

      }

    }

  }
}
