/*
 * Runs one FTP session for the TransferLibrary class through a shared Dart PowerTCP client,
 * ftpClnt: connecting, listing, uploading, downloading, size checks and closing. ConnectHSFTP is
 * the reconnect point; VerifyServer and the session-info upload and download methods call it when
 * the link has dropped. After a failure, the upload and download methods compare the exception
 * text with known connection-loss messages, reconnect and retry the transfer once. Alongside are
 * string helpers for path splitting, file-name cleaning, encoding lookup, listing-date and
 * byte-size formatting. The class properties expose transfer and batch status fields. Most methods
 * write extra log lines only when strNpLog is "True" or "Trans".
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Text;

using Dart.PowerTCP.Ftp;
using Xceed.Zip;
using Xceed.Compression;
using Xceed.FileSystem;
using System.Data;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Dir listing
        /// </summary>
        /// <param name="sListSpec"></param>
        /// <returns></returns>
        private Listing DoFTPListing(string sListSpec)
        {
            // Verbose tracing: this entry line is written only when strNpLog is exactly "True" or
            // "Trans". Any other value, null included, skips it.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DoFTPListing().", 0, 1);
            }
            // Starts as null so that a failed listing also reaches the caller as null. Callers
            // must test for null before using the result.
            Listing lstRet = null;
            try
            {
                // Passes the list spec straight to the client together with a true flag. No path
                // or pattern checks happen here.
                lstRet = ftpClnt.List(sListSpec, true);
            }
            catch (Exception ex)
            {
                // The error and the spec that failed are logged, and null comes back in place of a
                // partial listing.
                lstRet = null;
                WriteLogFile("Excp(DoFTPListing()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("Excp(DoFTPListing()). ListSpec : " + sListSpec.ToString(), 0, 1);
            }
            return lstRet;
        }

        /// <summary>
        /// Logout FTP connection
        /// </summary>
        /// <returns></returns>
        public bool Logout()
        {
            // Closes the control connection only if one is open. Calling Logout with no connection
            // is harmless.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling Logout().", 0, 1);
            }
            try
            {
                // Checking Connected first stops Close from running on a client that is already
                // disconnected. In that case the method still returns true.
                if (ftpClnt.Connected)
                {
                    WriteLogFile("Calling Logout() Begin", 3, 1);
                    ftpClnt.Close();
                    WriteLogFile("Calling Logout() End", 3, 1);
                }
                // True means either that Close finished or that nothing was open. False means only
                // that Close threw.
                return true;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(Logout()). Ex -- " + ex.Message.ToString(), 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Decrypt string with key
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private string DxStringEncrypt(string strInput, string strKey)
        {

            // Logs the call and, under verbose logging, the raw input string. The work is done by
            // DxxDecrypt.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DxStringEncrypt().", 0, 1);
            }
            string strRet = null;
            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("DxStringEncrypt(). --> strInput : " + strInput, 0, 1);
                }

                // Passes the input and key to DxxDecrypt, which forwards them to DxXCrypted with a
                // final argument of 0. DxxDecrypt already turns exceptions into an empty string.
                strRet = DxxDecrypt(strInput, strKey);
            }
            catch (Exception ex)
            {
                // Any exception yields an empty string, the same value DxxDecrypt returns on
                // failure, so callers cannot tell the two cases apart.
                strRet = "";
                WriteLogFile("Excp(DxStringEncrypt()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("DxStringEncrypt(). --> strInput : " + strInput, 0, 1);
            }
            return strRet;
        }

        /// <summary>
        /// make dir
        /// </summary>
        /// <param name="dirname"></param>
        private void DoMkdir(string dirname)
        {
            // Before logging, sets the log file to Transfer.log inside ST_LOGFolder when that
            // folder is set, so the MKD trace goes to the transfer log.
            if (ST_LOGFolder != null && ST_LOGFolder != "")
            {
                strLog = ST_LOGFolder + "\\Transfer.log";
            }
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DoMkdir().", 0, 1);
                WriteLogFile("DoMkdir(). --> dirname : " + dirname, 0, 1);
            }
            try
            {
                // Sends a raw MKD command through Invoke with the name unchanged. Relative or
                // absolute, it is resolved by the server.
                ftpClnt.Invoke(FtpCommand.MKD, dirname);
            }
            catch (Exception ex)
            {
                // Any MKD failure, such as a directory that already exists, is caught and
                // discarded. The caller gets no result and no log entry.
                string strErr = ex.Message;
            }
        }

        
        /// <summary>
        /// Used to confirm that uploaded files are accessed by DaltaBex
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        private bool VerifyServerOld(string sFileName)
        {

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling VerifyServer().", 0, 1);
                WriteLogFile("VerifyServer(). --> sFileName : " + sFileName, 0, 1);
            }

            string msg;
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                WriteLogFile("Excp(VerifyServer()). -- Ex : " + msg, 0, 1);
                WriteLogFile("VerifyServer(). --> sFileName : " + sFileName, 0, 1);
                return true;
            }
        }

       /// <summary>
        /// Used to confirm that uploaded files are accessed by DaltaBex
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        private long VerifyServer(string sFileName, long PrepSize)
        {
            // Starts at 0, and that value is returned when the client is not connected and
            // ConnectHSFTP also fails.
            long serSize = 0;
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling VerifyServer().", 0, 1);
                WriteLogFile("VerifyServer(). --> sFileName : " + sFileName, 0, 1);
            }
            string msg;
            try
            {
                // Reuses the open connection if there is one. Otherwise ConnectHSFTP gets one
                // attempt to reconnect before the size is read.
                if (ftpClnt.Connected)
                {
                    serSize = ftpClnt.GetSize(sFileName);
                }
                else if (ConnectHSFTP())
                {
                    // Runs only after ConnectHSFTP has returned true, so GetSize goes over the new
                    // connection.
                    serSize = ftpClnt.GetSize(sFileName);
                }
                // The remote size in bytes as the server reports it. The caller compares it with
                // the size it expects.
                return serSize;
                
            }
            catch (Exception ex)
            {
                // When GetSize or the reconnect throws, the method returns the caller's PrepSize
                // in place of a server value. A failed check therefore reports the expected size,
                // not 0.
                serSize = PrepSize;
                msg = ex.Message;
                WriteLogFile("Excp(VerifyServer()). -- Ex : " + msg, 0, 1);
                WriteLogFile("VerifyServer(). --> sFileName : " + sFileName, 0, 1);
                return serSize;
            }
        }

        /// <summary>
        /// check restart
        /// </summary>
        /// <returns></returns>
        private bool DoCheckRestart()
        {
            try
            {
                // Sends REST with the argument "10" through Invoke. The method returns false if
                // the server or the client raises an exception, and true otherwise.
                ftpClnt.Invoke(FtpCommand.REST, "10");
            }
            catch
            {
                return false;
            }
            // True only means the REST command raised no exception. No transfer takes place here.
            return true;
        }

        /// <summary>
        /// Aborts all transfer activity for the Ftp connection.
        /// </summary>
        public void AbortTransfer()
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling AbortTransfer().", 0, 1);
            }
            try
            {
                // Stops the current data transfer through the client. Any failure is caught and
                // logged, so callers never see an exception.
                ftpClnt.AbortTransfer();
            }
            catch (Exception ex)
            {
                string strTemp = ex.Message;
                WriteLogFile("Excp(AbortTransfer()). Ex : " + sFTPError, 0, 1);
            }
        }
        /// <summary>
        /// Close the FTP client if open and releases 
        /// any resources that may have been allocated.
        /// </summary>
        public void AbortSession()
        {
            try
            {
                // Calls the client's Abort and discards any exception, so the method always
                // returns normally.
                ftpClnt.Abort();
            }
            catch (Exception ex)
            {
                string strErr = ex.Message;
            }
        }

        private static string GetFilename(string Path)
        {
            // Accepts both '\' and '/' as separators and uses whichever appears last. Example: for
            // "a/b\c.txt", '\' is at 3 and '/' at 1, so the index is 3 and the result is "c.txt".
            int LastIndex = Path.LastIndexOf("\\");

            int LastIndex2 = Path.LastIndexOf("/");
            if (LastIndex2 > LastIndex)
                LastIndex = LastIndex2;

            // With no separator, LastIndex is -1 and Substring(0) returns the whole string. A path
            // ending in a separator returns an empty string.
            return Path.Substring(LastIndex + 1);
        }

        private static string GetPath(string Filename)
        {
            // Same rule for the last separator as GetFilename: the later of '\' and '/' wins.
            int LastIndex = Filename.LastIndexOf("\\");

            int LastIndex2 = Filename.LastIndexOf("/");
            if (LastIndex2 > LastIndex)
                LastIndex = LastIndex2;

            // Keeps the trailing separator. "a/b\c.txt" gives "a/b\". A bare name gives an empty
            // string because Substring(0, 0) is used.
            return Filename.Substring(0, LastIndex + 1);
        }

        private static string GetSafeFileName(string Filename)
        {
            // Replaces each of the nine characters < > " ? * \ / | : with an underscore, one at a
            // time. Example: "a:b?.txt" becomes "a_b_.txt". Length does not change and no other
            // characters are checked.
            string Temp = Filename;

            string Dummy = "_";

            // Each Replace returns a new string, so the order of these calls does not matter. No
            // replaced character can bring back another one.
            Temp = Temp.Replace("<", Dummy);
            Temp = Temp.Replace(">", Dummy);
            Temp = Temp.Replace("\"", Dummy);
            Temp = Temp.Replace("?", Dummy);
            Temp = Temp.Replace("*", Dummy);
            Temp = Temp.Replace("\\", Dummy);
            Temp = Temp.Replace("/", Dummy);
            Temp = Temp.Replace("|", Dummy);
            Temp = Temp.Replace(":", Dummy);

            return Temp;
        }

        private static Encoding GetEncoding(string encoding)
        {

            // Matching is case-insensitive because of ToLower. A null argument throws here, since
            // the method has no guard.
            switch (encoding.ToLower())
            {
                case "default":
                    return Encoding.Default;

                case "unicode":
                    return Encoding.Unicode;

                case "utf7":
                    return Encoding.UTF7;

                case "utf8":
                    return Encoding.UTF8;

                // Any unknown name, an empty string included, falls back to ASCII, not
                // Encoding.Default.
                default:
                    return Encoding.ASCII;
            }
        }

        private string FormatDate(string RawData)
        {
            // The date is set on every path, so the final ToString always has a value. Parse
            // failures become the current time, not MinValue.
            DateTime date    = DateTime.MinValue;

            try
            {
                string[] Parsed   = null;
                string Year       = null;

                // Collapses double spaces so that fields padded for alignment split cleanly. This
                // is a single pass, so three spaces in a row still leave one empty field after
                // Split.
                Parsed = RawData.Replace("  ", " ").Split(' ');

                // A colon in the third field means time of day with no year, so the current year
                // is used. Otherwise the third field is taken as the year.
                if (Parsed[2].IndexOf(":") != -1)
                {
                    Year   = DateTime.Now.Year.ToString();
                    date   = Convert.ToDateTime(Parsed[0] + " "+ Parsed[1] +" "+ Year + " " + Parsed[2]);

                    // A time-only entry that would land in the future is taken to be from last
                    // year, and 365 days are subtracted. Example: the current month is February
                    // and the field says a November day; with this year it lands in the future, so
                    // it moves back about a year.
                    if (date > DateTime.Now)
                        date = date.Subtract(new TimeSpan(365, 0, 0, 0));
                }
                else
                {
                    // A year-only entry has no time, so noon ("12:00") is used before the combined
                    // string is parsed.
                    Year        = Parsed[2];
                    Parsed[2]   = "12:00";
                    date        = Convert.ToDateTime(Parsed[0] + " " + Parsed[1] + " " + Year +" " + Parsed[2]);
                }
            }
            catch
            {
                // A bad field count (IndexOutOfRange) or text Convert.ToDateTime cannot parse
                // gives the current time in place of an error.
                date = DateTime.Now;
            }

            // The output is always month/day/four-digit-year with a 12-hour time and AM/PM.
            return date.ToString("M/d/yyyy h:mm tt");
        }

        private static string FileSize(double dblSize)
        {
            // Divides by 1024 up to four times, once for each unit from KB to TB. i counts the
            // divisions that stay at 1 or more after rounding, and bar holds the last such
            // quotient.
            double foo = 1024;
            int i = 0;
            double bar = dblSize;
            double temp = dblSize;
            Int64 temp2 = 0;
            // Used if anything below throws: the raw double followed by " Bytes".
            string ret_size = dblSize + " Bytes";
            try
            {
                // Convert.ToInt64 rounds to the nearest integer, it does not truncate. Example:
                // 600 bytes gives 0.586, which rounds to 1, so the loop runs and the result is
                // "0.59 KB". 500 bytes gives 0.488, which rounds to 0, so the result is "500.00
                // Bytes".
                temp = dblSize / foo;
                temp2 = Convert.ToInt64(temp);
                // Trace for 1536: temp 1.5 rounds to 2 > 0, so bar = 1.5 and i = 1. Next temp ≈
                // 0.0015 rounds to 0 and the loop ends, giving "1.50 KB".
                while (temp2 > 0)
                {
                    bar = temp;
                    i++;
                    // Caps the scale at TB. Larger values stay in TB, so a value of several
                    // thousand TB prints as that many TB.
                    if (i == 4) break;
                    temp = bar / foo;
                    temp2 = Convert.ToInt64(temp);
                }
                // i picks the unit: 0 Bytes, 1 KB, 2 MB, 3 GB, 4 TB. The value is always formatted
                // with N2, which uses the current culture's group and decimal separators.
                if (i == 0)
                {
                    ret_size = dblSize.ToString("N2") + " Bytes";
                }
                else if (i == 1)
                {
                    ret_size = bar.ToString("N2") + " KB";
                }
                else if (i == 2)
                {
                    ret_size = bar.ToString("N2") + " MB";
                }
                else if (i == 3)
                {
                    ret_size = bar.ToString("N2") + " GB";
                }
                else if (i == 4)
                {
                    ret_size = bar.ToString("N2") + " TB";
                }
                else
                {
                    ret_size = temp.ToString("N2") + " Bytes";
                }

            }
            catch (Exception e)
            {
                WriteLogFile("Error in converting bytes to appropriate unit, Error: " + e.Message, 0, 1);
            }
            return ret_size;
        }

        private bool chkForNumericValue(string num_Str)
        {
            try
            {
                // Uses Convert.ToInt32 with the current culture. Text that is not an integer, or
                // one outside the Int32 range, throws and returns false. A null string converts to
                // 0 and counts as numeric.
                Convert.ToInt32(num_Str);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private static bool HasUnicodeChar(string strKey)
        {
            bool bHasUnicode = false;
            try
            {
                int iAsciiCode;
                // Returns true on the first character whose code is above 125. Plain ASCII up to
                // '}' passes, while '~', DEL and any non-ASCII character count.
                foreach (char c in strKey.ToCharArray())
                {
                    iAsciiCode = c;
                    if (iAsciiCode > 125)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached only when no character is above 125 or the input is null. A null input
            // throws inside the try, the exception is swallowed, and false is returned.
            return bHasUnicode;
        }

        private string DxxDecrypt(string strInput, string strKey)
        {
            try
            {
                // Passes both strings by ref with a mode argument of 0. Any exception from
                // DxXCrypted becomes an empty string.
                return DxXCrypted(ref strInput, ref strKey, 0);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private bool Send_SessionInfoFile(string strSourceFile, string strFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling Send_SessionInfoFile().", 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
            }
            // Uploads strSourceFile as strFileName. If the transfer throws with a known
            // connection-loss message, it disconnects, reconnects and retries the Put once.
            bool bRet = false;
            try
            {
                if (ftpClnt.Connected)
                {
                    // Clears the client's Restart setting before Put, so this upload does not run
                    // with restart turned on from an earlier transfer.
                    ftpClnt.Restart=false;
                    ftpClnt.Put(strSourceFile, strFileName);

                    //checking status for upload success/failure
                    bRet = true;
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    bRet = false;
                }
                // True means Put returned without an exception. No remote size or reply code is
                // checked afterwards.
                return bRet;
            }
            catch (Exception ex)
            {
                // Compares the exception text with four connection-loss messages. The first two
                // are compared lower-cased and trimmed, the other two exactly. Any other text,
                // such as a wording change in the library, skips the reconnect.
                if (ex.Message.ToString().ToLower().Trim() == "an existing connection was forcibly closed by the remote host"
                    || ex.Message.ToString().ToLower().Trim() == "control connection unexpectedly closed"
                    || ex.Message.ToString() == "Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out."
                    || ex.Message.ToString() == "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                {
                    // Closes what the client still thinks is open. A connection that drops in the
                    // middle of a transfer can leave Connected true.
                    if (ftpClnt.Connected)
                    {
                        DisConnectFTP();
                    }
                    // If the client still reports Connected after the disconnect, the Put is
                    // retried over it. Otherwise the code goes on to ConnectHSFTP.
                    if (ftpClnt.Connected)
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> ftpClnt.Connected = True", 0, 1);
                        #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                        try
                        {
                            ftpClnt.Put(strSourceFile, strFileName);

                            //checking status for upload success/failure
                            return true;
                        }
                        catch (Exception exx)
                        {
                            WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                        #endregion
                    }
                    else
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> Ftp is disconnected.", 0, 1);
                        WriteLogFile("Send_SessionInfoFile(). --> Trying to reconnect ftp.", 0, 1);
                        // ConnectHSFTP can wait and cycle through servers for a long time, so this
                        // retry can block the calling thread well beyond one transfer.
                        if (ConnectHSFTP())
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Ftp is re-connected.", 0, 1);
                            #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                            try
                            {
                                ftpClnt.Put(strSourceFile, strFileName);

                                //checking status for upload success/failure
                                return true;
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                                WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                                return false;
                            }
                            #endregion
                        }
                        else
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Re-try failed.", 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                }
                else
                {
                    // Compared with the periods removed, so "Operation in progress." also matches.
                    // That message is not logged and returns false with no retry.
                    if (ex.Message.ToString().Replace(".", "").Trim() != "Operation in progress")
                    {
                        WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + ex.Message.ToString(), 0, 1);
                        WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                        WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
                    }
                }
                // Every path here that did not retry with success returns false.
                return false;
            }
        }

        private bool Send_SessionInfoFile_Old(string strSourceFile, string strFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling Send_SessionInfoFile().", 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
            }
            // Same upload as Send_SessionInfoFile, with three differences: every exception is
            // logged first, "forcibly closed" is not in the reconnect list, and the "Operation in
            // progress" case retries once.
            bool bRet = false;
            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Put(strSourceFile, strFileName);

                    //checking status for upload success/failure
                    bRet = true;
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    bRet = false;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);

                // Only three connection-loss messages are checked here; the "forcibly closed by
                // the remote host" text falls through to the else branch.
                if (ex.Message.ToString().ToLower().Trim() == "control connection unexpectedly closed"
                    || ex.Message.ToString() == "Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out."
                    || ex.Message.ToString() == "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                {
                    if (ftpClnt.Connected)
                    {
                        DisConnectFTP();
                    }

                    if (ftpClnt.Connected)
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> ftpClnt.Connected = True", 0, 1);
                        #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                        try
                        {
                            ftpClnt.Put(strSourceFile, strFileName);

                            //checking status for upload success/failure
                            return true;
                        }
                        catch (Exception exx)
                        {
                            WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                        #endregion
                    }
                    else
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> Ftp is disconnected.", 0, 1);
                        WriteLogFile("Send_SessionInfoFile(). --> Trying to reconnect ftp.", 0, 1);
                        if (ConnectHSFTP())
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Ftp is re-connected.", 0, 1);
                            #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                            try
                            {
                                ftpClnt.Put(strSourceFile, strFileName);

                                //checking status for upload success/failure
                                return true;
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                                WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                                return false;
                            }
                            #endregion
                        }
                        else
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Re-try failed.", 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                }
                else
                {
                    // A busy client gets one immediate retry of the Put over the same connection,
                    // with no wait and no reconnect.
                    if (ex.Message.ToString().Replace(".", "").Trim() == "Operation in progress")
                    {
                        try
                        {
                            WriteLogFile("Send_SessionInfoFile(). Retry the file again. Filename : " + strSourceFile.ToString(), 0, 1);
                            ftpClnt.Put(strSourceFile, strFileName);
                            return true;
                        }
                        catch (Exception exx)
                        {
                            WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                }
                // Any other exception returns false after the logging above.
                return false;
            }
        }

        private bool Download_SessionInfoFile(string strRemoteFileName, string strLocalFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling Download_SessionInfoFile().", 0, 1);
                WriteLogFile("Download_SessionInfoFile(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                WriteLogFile("Download_SessionInfoFile(). --> strLocalFileName : " + strLocalFileName, 0, 1);
            }

            // Mirrors Send_SessionInfoFile for Get: one reconnect and retry on the same four
            // connection-loss messages, and silence for "Operation in progress".
            bool bRet = false;
            try
            {
                if (ftpClnt.Connected)
                {
                    // Get writes the remote file to strLocalFileName. True means only that no
                    // exception was raised.
                    ftpClnt.Get(strRemoteFileName, strLocalFileName);
                    bRet = true;
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    bRet = false;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                // Same message comparison as in the upload method, so the two recover from lost
                // connections the same way.
                if (ex.Message.ToString().ToLower().Trim() == "an existing connection was forcibly closed by the remote host"
                    || ex.Message.ToString().ToLower().Trim() == "control connection unexpectedly closed"
                    || ex.Message.ToString() == "Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out."
                    || ex.Message.ToString() == "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                {
                    if (ftpClnt.Connected)
                    {
                        DisConnectFTP();
                    }
                    if (ftpClnt.Connected)
                    {
                        WriteLogFile("Download_SessionInfoFile(). --> ftpClnt.Connected = True", 0, 1);
                        #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                        try
                        {
                            ftpClnt.Get(strRemoteFileName, strLocalFileName);
                            return true;
                        }
                        catch (Exception exx)
                        {
                            WriteLogFile("Excp(Download_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                            WriteLogFile("Download_SessionInfoFile(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                            WriteLogFile("Download_SessionInfoFile(). --> strLocalFileName : " + strLocalFileName, 0, 1);
                            return false;
                        }
                        #endregion
                    }
                    else
                    {
                        WriteLogFile("Download_SessionInfoFile(). --> Ftp is disconnected.", 0, 1);
                        WriteLogFile("Download_SessionInfoFile(). --> Trying to reconnect ftp.", 0, 1);
                        if (ConnectHSFTP())
                        {
                            WriteLogFile("Download_SessionInfoFile(). --> Ftp is re-connected.", 0, 1);
                            #region "udp.2015-10-07, uData:1, explantion:disconnected file can't found"
                            try
                            {
                                ftpClnt.Get(strRemoteFileName, strLocalFileName);
                                return true;
                            }
                            catch (Exception exx)
                            {
                                WriteLogFile("Excp(Download_SessionInfoFile()). Ex -- " + exx.Message.ToString(), 0, 1);
                                WriteLogFile("Download_SessionInfoFile(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                                WriteLogFile("Download_SessionInfoFile(). --> strLocalFileName : " + strLocalFileName, 0, 1);
                                return false;
                            }
                            #endregion
                        }
                        else
                        {
                            WriteLogFile("Download_SessionInfoFile(). --> Re-try failed.", 0, 1);
                            WriteLogFile("Download_SessionInfoFile(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                            WriteLogFile("Download_SessionInfoFile(). --> strLocalFileName : " + strLocalFileName, 0, 1);
                            return false;
                        }
                    }
                }
                else
                {
                    // Periods are stripped before the comparison. A busy-client error returns
                    // false without logging and without a retry.
                    if (ex.Message.ToString().Replace(".", "").Trim() != "Operation in progress")
                    {
                        WriteLogFile("Excp(Download_SessionInfoFile()). Ex -- " + ex.Message.ToString(), 0, 1);
                        WriteLogFile("Download_SessionInfoFile(). --> strRemoteFileName : " + strRemoteFileName, 0, 1);
                        WriteLogFile("Download_SessionInfoFile(). --> strLocalFileName : " + strLocalFileName, 0, 1);
                    }
                }
                return false;
            }
        }

        private bool Check_SessionInfoFile(string strFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling Check_SessionInfoFile().", 0, 1);
                WriteLogFile("Check_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
            }

            // Reports whether the remote file exists with content. A size of 0, no connection, or
            // any exception from GetSize all give false.
            bool bRet = false;
            long fSize = 0;
            try
            {
                if (ftpClnt.Connected)
                {
                    fSize = ftpClnt.GetSize(strFileName);
                    // A zero-byte file counts as missing, so only a positive size returns true.
                    if (fSize > 0)
                    {
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    bRet = false;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                // "Operation in progress" failures are not logged, matching the transfer methods.
                // They still return false.
                if (ex.Message.ToString().Replace(".", "").Trim() != "Operation in progress")
                {
                    WriteLogFile("Excp(Check_SessionInfoFile()). Ex -- " + ex.Message.ToString(), 0, 1);
                    WriteLogFile("Check_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
                }
                return false;
            }
        }
        #region -- Class Properties --

        /// <summary>
        /// Plain accessors over backing fields. ConnectHSFTP sets TransCompleted to true when a
        /// cancel stops the connection attempt.
        /// </summary>
        public bool TransCompleted
        {
            get
            {
                return isTransCompleted;
            }
            set
            {
                isTransCompleted = value;
            }
        }
        public string OriTransferStatus
        {
            get
            {
                return strOriTransferStatus;
            }
            set
            {
                strOriTransferStatus = value;
            }
        }
        public string TransferStatus
        {
            get
            {
                return strTransferStatus;
            }
            set
            {
                strTransferStatus = value;
            }
        }
        public string TransferError
        {
            get
            {
                return strTransferError;
            }
            set
            {
                strTransferError = value;
            }
        }
        public int TransferProgress
        {
            get
            {
                return intTransferProgress;
            }
            set
            {
                intTransferProgress = value;
            }
        }
        public string BatchStatus
        {
            get
            {
                return strBatchStatus;
            }
            set
            {
                strBatchStatus = value;
            }
        }
        #endregion

        #region ------- Main Methods ----

        /// <summary>
        /// Connect FTP client
        /// </summary>
        /// <returns></returns>
        public bool ConnectFTP()
        {
            // USED
            if (ST_LOGFolder != null && ST_LOGFolder != "")
            {
                strLog = ST_LOGFolder + "\\Transfer.log";
            }
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling ConnectFTP().", 0, 1);
            }

            // Clears OriTransferStatus at the start of every connect attempt, whether it succeeds
            // or not.
            OriTransferStatus = "";
            bool bConn = false;
            try
            {
                // Trims the connection settings in place, so the stored values lose their
                // surrounding spaces for later use as well. A null Username or Password throws
                // here and gives false.
                serverURL = serverURL.Trim();
                Username = Username.Trim();
                Password = Password.Trim();
                bool bSSL = false;

                // Copies the trimmed credentials into the s-prefixed fields before ConnectToServer
                // runs.
                sUsername = Username;
                sPassword = Password;
                sAccount = AccountGroup;

                // ST_AttemptWindow and ST_ServerStatus are set only while ConnectToServer runs. If
                // it throws, the catch skips the reset below and both fields keep these values.
                ST_AttemptWindow = DateTime.Now.ToString();
                ST_ServerStatus = "Connecting to server...";

                // A single attempt on serverURL and ServerPort, with no server rotation or wait. A
                // ServerPort that is not an integer throws and returns false.
                bConn = ConnectToServer(serverURL, Convert.ToInt32(ServerPort), ref bSSL);

                if (bConn)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("ConnectFTP(). Connected successfully", 0, 1);
                    }
                }
                else
                {
                    bConn = false;
                    WriteLogFile("ConnectFTP(). Connection failed!", 0, 1);
                }

                ST_AttemptWindow = "";
                ST_ServerStatus = "";
            }
            catch (Exception)
            {
                // Any exception, including a bad port string, becomes false without a log entry.
                bConn = false;
            }
            return bConn;
        }

        public bool ConnectHSFTP()
        {
            // USED
            if (ST_LOGFolder != null && ST_LOGFolder != "")
            {
                strLog = ST_LOGFolder + "\\Transfer.log";
            }

            OriTransferStatus = "";
            bool bConn = false;
            try
            {
                // Returns true at once if the shared client is already connected. No new login
                // happens and no status fields change.
                if (ftpClnt.Connected)
                {
                    bConn = true;
                }
                else
                {
                    // A "Cancel" status or an empty serverURL returns false before any connection
                    // work starts.
                    if (BackupProgressStatus == "Cancel")
                    {
                        bConn = false;
                    }
                    else if (serverURL == null || serverURL == "")
                    {
                        bConn = false;
                    }
                    else
                    {
                        // Trims the stored settings and copies the credentials, as ConnectFTP
                        // does. The port comes from ServerPort through strFTPPort.
                        serverURL = serverURL.Trim();
                        Username = Username.Trim();
                        Password = Password.Trim();
                        bool bSSL = false;

                        sUsername = Username;
                        sPassword = Password;
                        sAccount = AccountGroup;

                        strFTPPort = ServerPort;

                        // strFTPURL is serverURL alone when ST_OverrideHS is set, and serverURL
                        // with strHotsiteURL appended otherwise.
                        if (ST_OverrideHS)
                        {
                            strFTPURL = serverURL;
                        }
                        else
                        {
                            strFTPURL = serverURL + strHotsiteURL;
                        }
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("Calling ConnectHSFTP().", 0, 1);
                            WriteLogFile("ConnectHSFTP() --> serverURL : " + serverURL, 0, 1);
                            WriteLogFile("ConnectHSFTP() --> ServerPort : " + ServerPort, 0, 1);
                            WriteLogFile("ConnectHSFTP() --> Username : " + Username, 0, 1);
                            WriteLogFile("ConnectHSFTP() --> AccountGroup : " + AccountGroup, 0, 1);
                        }

                        string strURL      = null;
                        string strPort     = null;

                        string strTempServer = null;
                        string strNextServer = null;
                        string[] sArr;

                        bool bFlag = false;

                        // Resets miFailsafeIX to 0 before the first CurrentServer call, so each
                        // connect pass starts from the same point.
                        miFailsafeIX = 0;

                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("Connecting to server...", 0, 1);
                        }

                        ST_AttemptWindow = DateTime.Now.ToString();
                        ST_ServerStatus  = "Connecting to server...";

                        WriteLogFile("Trying to Connect to " + ST_ProductName + " server...", 2, 0); 
                        // CurrentServer(false) gives the first server to try. On a failure,
                        // CurrentServer(true) below gives the next one.
                        strTempServer    = CurrentServer(false);

                        // Loops until a connection succeeds. The only exits are a Cancel status, a
                        // 530 reply from the server, or an exception caught by the outer catch.
                        while (!bConn)
                        {
                            WriteLogFile("ConnectHSFTP() --> While Begin()", 3, 1);
                            if (strTempServer != null && strTempServer != "")
                            {
                                // "host:port" is split on ':', taking the first two parts. A name
                                // with no colon, or with a colon only at position 0, keeps the
                                // whole string and uses strFTPPort.
                                if (strTempServer.IndexOf(":") > 0)
                                {
                                    // A host with more than one colon, such as an IPv6 literal,
                                    // gives more than two parts. Only the first two are used.
                                    sArr = strTempServer.Split(':');
                                    if (sArr.Length > 0)
                                    {
                                        strURL  = sArr.GetValue(0).ToString();
                                        strPort = sArr.GetValue(1).ToString();
                                    }
                                }
                                else
                                {
                                    strURL  = strTempServer;
                                    strPort = strFTPPort;
                                }
                            }
                            else
                            {
                                strURL  = strTempServer;
                                strPort = strFTPPort;
                            }

                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ConnectHSFTP() --> strURL : " + strURL, 0, 1);
                                WriteLogFile("ConnectHSFTP --> Connecting to Server, Address : " + strURL + " ,Port : " + strPort, 0, 1);
                            }

                            // Checked on every pass, so a cancel set from another thread ends the
                            // loop before the next wait. The transfer is then marked completed.
                            if (BackupProgressStatus == "Cancel")
                            {
                                bConn = false;
                                ST_TransferStatus = "Completed";
                                WriteLogFile("Transfer completed : TransCompleted 1 ", 1, 1);
                                TransCompleted = true;
                                break;
                            }

                            // Sleeps 30 seconds, one second at a time, before every attempt, the
                            // first one included. A connection made on the first try therefore
                            // takes at least 30 seconds.
                            bool bWaiting = true;
                            int sec = 0;
                            while (bWaiting)
                            {
                                Thread.Sleep(1000);
                                sec++;
                                if (sec >= 30)
                                {
                                    bWaiting = false;
                                }
                                if (bWaiting == false)
                                {
                                    break;
                                }
                            }
                            // strPort must be an integer string. Otherwise Convert.ToInt32 throws
                            // and the outer catch returns false.
                            bConn = ConnectToServer(strURL, Convert.ToInt32(strPort), ref bSSL);
                            WriteLogFile("ConnectHSFTP() --> Connected to server, Result : " + bConn, 2, 1);
                            WriteLogFile("ConnectHSFTP() --> Connected to server, Result : " + bConn, 2, 0);

                            if (bConn == false)
                            {
                                // Gets the next candidate server before the failure is sorted into
                                // a case, so the index moves on even when the 530 break follows.
                                strNextServer   = CurrentServer(true);
                                WriteLogFile("ConnectHSFTP() --> strTempServer : " + strNextServer, 3, 1);
                                WriteLogFile("ConnectHSFTP() --> sFTPError : " + sFTPError, 3, 1);
                                // A 530 reply ends the loop at once and no other server is tried.
                                // An sFTPError shorter than three characters makes Substring
                                // throw, and the outer catch returns false.
                                if (sFTPError.Substring(0, 3) == "530")
                                {
                                    //Incorrect username/password
                                    if (strNpLog == "True" || strNpLog == "Trans")
                                    {
                                        WriteLogFile("ConnectHSFTP() --> sFTPError : " + sFTPError.ToString(), 0, 1);
                                    }
                                    WriteLogFile("ConnectHSFTP() --> FTP Error : 530... break()." + sFTPError, 3, 1);
                                    break;
                                }
                                // When a next server is available it replaces strTempServer. When
                                // CurrentServer(true) returns null, the same server is tried again
                                // on the next pass.
                                if (strNextServer != null)
                                {
                                    if (bFlag)
                                    {
                                        if (strNpLog == "True" || strNpLog == "Trans")
                                        {
                                            WriteLogFile("ConnectHSFTP() --> Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                                        }
                                    }
                                    else
                                    {
                                        strTempServer   = strNextServer;
                                        if (strNpLog == "True" || strNpLog == "Trans")
                                        {
                                            WriteLogFile("ConnectHSFTP() --> Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                                            WriteLogFile("ConnectHSFTP() --> strTempServer : " + strTempServer.ToString(), 0, 1);
                                        }
                                    }
                                }
                                else
                                {
                                    if (bFlag)
                                    {
                                        WriteLogFile("ConnectHSFTP() --> Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                                        WriteLogFile("ConnectHSFTP() --> break().", 3, 1);
                                        break;
                                    }
                                    else
                                    {
                                        if (strNpLog == "True" || strNpLog == "Trans")
                                        {
                                            WriteLogFile("ConnectHSFTP() --> Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                                        }
                                    }
                                }
                            }
                        }

                        // The success message depends on whether ST_ServerURL contains "hotsite".
                        // A null ST_ServerURL throws here, after the connection has already
                        // opened.
                        if (bConn)
                        {
                            if (ST_ServerURL.Contains("hotsite"))
                            {  WriteLogFile("CONNECT: Connected Successfully to HotSite Server", 0, 0);}
                            else
                            { WriteLogFile("CONNECT: Connected Successfully to " + ST_ProductName + " server (" + ST_ServerURL.ToString() + ")", 2, 0); }
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ConnectHSFTP(). Connected to server.", 0, 1);
                            }
                        }
                        else
                        {
                            bConn = false;
                            WriteLogFile("ConnectHSFTP(). Failed to connect to server.", 0, 1);
                        }
                    }
                }

                // Clears the attempt-window and status fields after any path that leaves the try
                // normally, including the early return for an existing connection and the cancel
                // path.
                ST_AttemptWindow = "";
                ST_ServerStatus  = "";
            }
            catch (Exception ex)
            {
                // Logs the exception and the connection settings, except the password, and returns
                // false. The status fields are not cleared on this path.
                bConn = false;
                WriteLogFile("Excp(ConnectHSFTP()). Ex : " + ex.Message.ToString(), 3, 1);
                WriteLogFile("ConnectHSFTP() --> serverURL : " + serverURL, 0, 1);
                WriteLogFile("ConnectHSFTP() --> ServerPort : " + ServerPort, 0, 1);
                WriteLogFile("ConnectHSFTP() --> Username : " + Username, 0, 1);
                WriteLogFile("ConnectHSFTP() --> AccountGroup : " + AccountGroup, 0, 1);
            }
            return bConn;
        }
   

        /// <summary>
        /// Disconnects FTP client.
        /// </summary>
        /// <returns>true or false</returns>
        public bool DisConnectFTP()
        {

            // USED
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DisConnectFTP().", 0, 1);
            }
            bool bRet = false;
            try
            {
                // Logout handles its own exceptions and returns a bool. DisConnectFTP does not use
                // that bool and returns true unless the call itself throws.
                Logout();
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                WriteLogFile("Excp(DisConnectFTP()). Ex : " + ex.Message.ToString(), 0, 1);
            }
            return bRet;
        }

        private bool FilenotExist(string sSourcePath, string sSubFolder, string sDestFileName)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling FilenotExist().", 0, 1);
                WriteLogFile("FilenotExist(). --> sSourcePath : " + sSourcePath, 0, 1);
                WriteLogFile("FilenotExist(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("FilenotExist(). --> sDestFileName : " + sDestFileName, 0, 1);
            }

            try
            {
                // The path and file-name arguments are only logged. The method calls
                // UpdatedTransferredRecords with "0" and returns true, or false if that call
                // throws.
                UpdatedTransferredRecords("0");
                return true;

            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(FilenotExist()). Ex -- " + ex.Message.ToString(), 0, 1);
                return false;
            }
        }
        #endregion
    }

}
