/*
 * Connects the transfer client to an FTP server and logs in, moving through the configured servers
 * until one accepts. DoLogin takes an address and port from CurrentServer and calls
 * ConnectToServer. On failure it asks CurrentServer for the next server, unless the error starts
 * with 530. ConnectToServer opens a raw connection and reads a numeric key from the greeting. It
 * encrypts the login and password with LibObj using that key, then runs one of the two Login
 * overloads. Each overload sends REIN, USER, PASS and sometimes ACCT through SendCommandToServer
 * and checks every reply with getFtpCode. Results come back through shared fields (sFTPError, the
 * quota error strings, bRestartSupported, ST_ServerURL, ST_Port) and the ref flag bOKToRun.
 */
using System;
using Dart.PowerTCP.Ftp;
using System.Windows.Forms;
using diCrSysAPINet;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        #region "Login/Connection"
        /// <summary>
        /// Returns true once a login succeeds. The loop ends on success, when sFTPError starts with
        /// "530", or when CurrentServer(true) returns null. bOKToRun is passed down to
        /// ConnectToServer, and the account-based Login sets it.
        /// </summary>
        private bool DoLogin(ref bool bOKToRun)
        {
            string strURL = null;
            string strPort = null;
            string strServerCheck;
            string[] arrURLPort;

            bool bLoggedIn = false;
            bool bDone = false;

            // Reset to 0 before every login run. The account-based Login sets it to -1 when ACCT
            // is not answered with 230.
            miFailsafeIX = 0;

            // Runs before the passive flag and timeout below are applied to ftpClnt.
            SetFTPParameters();

            if (bUsePassive)
                ftpClnt.Passive = true;
            else
                ftpClnt.Passive = false;

            ftpClnt.Timeout = gFTPTimeout;

            if (strNpLog == "True" || strNpLog == "Trans")
                WriteLogFile("Connecting to server...", 0, 1);

            // The false argument is used only for this first lookup. After each failure the method
            // calls CurrentServer(true), and its result becomes the next server to try.
            strServerCheck = CurrentServer(false);

            while (!bLoggedIn)
            {
                // Builds strURL and strPort from the server string on every pass, so a server
                // change made at the bottom of the loop takes effect on the next attempt.
                if (strServerCheck != null && strServerCheck != "")
                {
                    // IndexOf must be greater than 0, so a string that starts with a colon is used
                    // whole with the default port. For "host:2121" the split gives URL "host" and
                    // port "2121". Only the first two parts are read, so "a:b:c" uses "a" and "b".
                    if (strServerCheck.IndexOf(":") > 0)
                    {
                        arrURLPort = strServerCheck.Split(':');

                        if (arrURLPort.Length > 0)
                        {
                            strURL = arrURLPort.GetValue(0).ToString();
                            strPort = arrURLPort.GetValue(1).ToString();
                        }
                    }
                    else
                    {
                        // With no colon, the whole string is the address and strFTPPort supplies
                        // the port.
                        strURL = strServerCheck;
                        strPort = strFTPPort;
                    }
                }
                else
                {
                    // A null or empty server string is passed on unchanged as the address, with
                    // the default port.
                    strURL = strServerCheck;
                    strPort = strFTPPort;
                }
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("DoLogin() --> strURL : " + strURL, 0, 1);
                    WriteLogFile("Connecting to Server, Address : " + strURL + " ,Port : " + strPort, 0, 1);
                }

                // Convert.ToInt32 returns 0 for a null port and throws for non-numeric text. This
                // call is not inside a try block, so such an exception leaves DoLogin.
                bLoggedIn = ConnectToServer(strURL, Convert.ToInt32(strPort), ref bOKToRun);

                // The same result line is written twice with different level arguments to
                // WriteLogFile.
                WriteLogFile("Connected to server, Result : " + bLoggedIn, 0, 1);
                WriteLogFile("Connected to server, Result : " + bLoggedIn, 2, 0);

                if (bLoggedIn == false)
                {
                    // Called after every failed attempt, including the 530 case, where the result
                    // goes unused.
                    string strCurrentServer = CurrentServer(true);

                    // ConnectToServer always leaves sFTPError set when it fails, and its values
                    // are at least three characters long. "530 Login incorrect." ends the loop
                    // here without trying another server.
                    if (sFTPError.Substring(0, 3) == "530") //(530 ~ login failed) 
                    {
                        if (strNpLog == "True" || strNpLog == "Trans")
                            WriteLogFile("DoLogin() --> sFTPError : " + sFTPError.ToString(), 0, 1);

                        break;
                    }

                    else if (strCurrentServer != null)
                    {
                        string sMessage = "Failed to establish connection to the server, Error: " + sFTPError + "\n";
                        sMessage += "Would you like to connect to the next configured server? \n\n";
                        sMessage += "Select Yes to connect to the next configured server, \n";
                        sMessage += "Select No to try the connection again to the current server\n";
                        sMessage += "Select Cancel to stop connecting to the server";

                        // bDone stays false throughout this branch, so each failure here switches
                        // to the next server.
                        if (bDone)
                        {
                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                        }
                        else
                        {
                            WriteLogFile("Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                            strServerCheck = strCurrentServer;
                        }
                    }

                    else
                    {
                        string sMessage = "Failed to establish connection to the server, Error: " + sFTPError + "\n";
                        sMessage += "Would you like to try the connection again? \n";

                        // bDone is set just before the test, so this branch always logs and
                        // breaks.
                        bDone = true;
                        if (bDone)
                        {
                            WriteLogFile("Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                            break;
                        }
                        else
                            WriteLogFile("Failed to establish connection to the server, Error: " + sFTPError.ToString(), 0, 1);
                    }
                }

            }

            // On success the restart check runs again and overwrites the value Login stored in
            // bRestartSupported.
            if (bLoggedIn)
            {
                WriteLogFile("Connected to server.", 0, 1);
                bRestartSupported = DoCheckRestart();
            }
            else
            {
                WriteLogFile("Failed to connect to server.", 0, 1);
            }

            return bLoggedIn;
        }

        /// <summary>
        /// Returns true at once if ftpClnt is already connected, without logging in again.
        /// Otherwise it counts the attempt in intConnectAttempt, which goes back to 0 only after a
        /// successful login. On failure it sets sFTPError. When TC_bTestConn is set, an exception
        /// returns false right away.
        /// </summary>
        private bool ConnectToServer(string strURL, int intPort, ref bool bOKToRun)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
                WriteLogFile("Calling ConnectToServer().", 0, 1);

            string sFinalLogin;
            string sFinalPassword;
            Int64 lngEncrypKey;
            Int64 lngOrgEncrypKey;
            bool bStatus = false;
            long itPosKey;
            Response respString = null;
            string strVal = null;
            string sEncryptedName = null;
            string sEncryptedPass = null;
            string strWWW = null;
            // strVersion is copied from Version because it becomes part of the login name below.
            strVersion = Version;
            lngLogSize = ST_LogSize;
            string TokenString = "";
            try
            {
                // The token is read from BackupSetUp.ini in MDBPath, in section NGClient, key
                // Token. Any exception while reading leaves it empty, which selects the token-less
                // name suffix later.
                INIFile m_IniUpdate = new INIFile(AppendBS(this.MDBPath) + "BackupSetUp.ini");
                TokenString = m_IniUpdate.IniReadValue("NGClient", "Token");
            }
            catch (Exception)
            {
                TokenString = "";
            }
            if (strNpLog == "True" || strNpLog == "Trans")
                WriteLogFile("ConnectToServer(). --> gTokenString : ********", 0, 1);

            // An open connection counts as logged in, so none of the login steps below run.
            if (ftpClnt.Connected)
            {
                bStatus = true;
            }
            else
            {
                if (ftpClnt == null)
                {
                    ftpClnt = new Ftp();
                }

                // Incremented before the try block, so inside the catch handler the value is
                // always at least 1.
                intConnectAttempt++;

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("ConnectToServer(). --> gbUseAccount : " + gbUseAccount.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> mbLoginSendVersion : " + mbLoginSendVersion.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> gbSecuredLogin : " + gbSecuredLogin.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> sUsername : " + sUsername.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> sPassword : ********", 0, 1);
                    WriteLogFile("ConnectToServer(). --> strURL : " + strURL.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> intPort : " + intPort.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> gbForcePassive : " + gbForcePassive.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> sAccount : " + sAccount.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> AltSerialNo : " + ST_AltSerialNo.ToString(), 0, 1);
                    WriteLogFile("ConnectToServer(). --> HotSite Override : " + ST_OverrideHS.ToString(), 0, 1);
                }

                try
                {
                    // Three paths. With account use and version sending on, the method connects
                    // raw, reads the key and sends encrypted credentials with an account. With
                    // account use only, it calls the plain Login without a raw connect. With
                    // neither, it closes the connection first and then calls the plain Login.
                    if (gbUseAccount == true)
                    {
                        if (mbLoginSendVersion == true)
                        {
                            // Example: sUsername " bob ", strVersion "5.1", ST_AltSerialNo "A1",
                            // ST_LoginRcdID "7" gives "A1$$$bob$V.5.1[7]". The alternate serial is
                            // prefixed untrimmed, while the record id is trimmed.
                            sFinalLogin = sUsername.Trim() + "$V." + strVersion;
                            if (ST_AltSerialNo.Trim() != "")
                            {
                                sFinalLogin = ST_AltSerialNo + "$$$" + sFinalLogin;
                            }
                            if (ST_LoginRcdID.Trim() != "")
                            {
                                sFinalLogin = sFinalLogin + "[" + ST_LoginRcdID.Trim() + "]";
                            }

                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> sFinalLogin : " + sFinalLogin.ToString(), 0, 1);

                            // Both branches trim the password. Only the secured branch also trims
                            // the login, which matters only for spaces in the alternate serial
                            // prefix.
                            if (gbSecuredLogin)
                            {
                                sFinalPassword = sPassword.Trim();
                                sFinalLogin = sFinalLogin.Trim();
                            }
                            else
                            {
                                sFinalPassword = sPassword.Trim();
                            }

                            // strEndChars is two characters with code 255. This marker is searched
                            // for in the greeting to find where the key begins.
                            string strEndChars = 'ÿ'.ToString();
                            strEndChars += 'ÿ';

                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> strEndChars : " + strEndChars.ToString(), 0, 1);

                            strURL = strURL.Trim();
                            // RawConnect opens the connection and returns the greeting. The
                            // passive flag is applied again afterwards.
                            respString = ftpClnt.RawConnect(strURL, intPort);

                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> respString.Text : " + respString.Text.ToString(), 0, 1);

                            if (bUsePassive)
                                ftpClnt.Passive = true;
                            else
                                ftpClnt.Passive = false;

                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> respString.Code : " + respString.Code.ToString(), 0, 1);

                            // Only a 220 greeting is kept. For any other code strWWW stays null,
                            // the key handling is skipped and the credentials go out unencrypted
                            // through the "itPosKey : 4" path.
                            if (respString.Code == 220)
                            {
                                strWWW = respString.Text;
                            }
                            // For these five codes all three error strings are set. For 530, only
                            // TC_ServerQuotaError is filled and the other two are cleared.
                            // TC_ServerQuotaError later becomes sFTPError when the login fails.
                            if (respString.Code == 334 || respString.Code == 530 || respString.Code == 531 || respString.Code == 536 || respString.Code == 538)
                            {
                                ini_Culture = new INIFile(sCulturePath);
                                // With no culture file path, English text is used. A culture other
                                // than "English US" reads only the display string from the culture
                                // INI, falling back to the English text. "English US" uses English
                                // text.
                                if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))

                                {
                                    if (respString.Code == 530)
                                    {
                                        TC_ServerQuotaError = "530 Login incorrect.";
                                        ST_ServerQuotaError = "";
                                        ST_ServerQuotaErrdisplay = "";
                                    }
                                    else if (respString.Code == 531)
                                    {
                                        ST_ServerQuotaError = "531 Account Suspended.";
                                        ST_ServerQuotaErrdisplay = "531 Account Suspended.";
                                        TC_ServerQuotaError = "531 Account Suspended.";
                                    }
                                    else if (respString.Code == 536)
                                    {
                                        ST_ServerQuotaError = "536 Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = "536 Quota Exceeded.";
                                        TC_ServerQuotaError = "536 Quota Exceeded.";

                                    }
                                    else if (respString.Code == 538)
                                    {
                                        ST_ServerQuotaError = "538 User Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = "538 User Quota Exceeded.";
                                        TC_ServerQuotaError = "538 User Quota Exceeded.";

                                    }
                                    else if (respString.Code == 334)
                                    {
                                        ST_ServerQuotaError = "334 Trial Expired.";
                                        ST_ServerQuotaErrdisplay = "334 Trial Expired.";
                                        TC_ServerQuotaError = "334 Trial Expired.";
                                    }
                                }
                                else if (sCulture != "English US")
                                {
                                    if (respString.Code == 530)
                                    {
                                        TC_ServerQuotaError = "530 Login incorrect.";
                                        ST_ServerQuotaError = "";
                                        ST_ServerQuotaErrdisplay = "";
                                    }

                                    else if (respString.Code == 531)
                                    {
                                        ST_ServerQuotaError = "531 Account Suspended.";
                                        ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError1", "531 Account Suspended.");
                                        TC_ServerQuotaError = "531 Account Suspended.";
                                    }
                                    else if (respString.Code == 536)
                                    {
                                        ST_ServerQuotaError = "536 Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError2", "536 Quota Exceeded.");
                                        TC_ServerQuotaError = "536 Quota Exceeded.";

                                    }
                                    else if (respString.Code == 538)
                                    {
                                        ST_ServerQuotaError = "538 User Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError3", "538 User Quota Exceeded.");
                                        TC_ServerQuotaError = "538 User Quota Exceeded.";

                                    }
                                    else if (respString.Code == 334)
                                    {
                                        ST_ServerQuotaError = "334 Trial Expired.";
                                        ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError4", "334 Trial Expired.");
                                        TC_ServerQuotaError = "334 Trial Expired.";
                                    }
                                }
                                else
                                {
                                    if (respString.Code == 530)
                                    {
                                        TC_ServerQuotaError = "530 Login incorrect.";
                                        ST_ServerQuotaError = "";
                                        ST_ServerQuotaErrdisplay = "";
                                    }

                                    else if (respString.Code == 531)
                                    {
                                        ST_ServerQuotaError = "531 Account Suspended.";
                                        ST_ServerQuotaErrdisplay = "531 Account Suspended.";
                                        TC_ServerQuotaError = "531 Account Suspended.";
                                    }
                                    else if (respString.Code == 536)
                                    {
                                        ST_ServerQuotaError = "536 Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = "536 Quota Exceeded.";
                                        TC_ServerQuotaError = "536 Quota Exceeded.";

                                    }
                                    else if (respString.Code == 538)
                                    {
                                        ST_ServerQuotaError = "538 User Quota Exceeded.";
                                        ST_ServerQuotaErrdisplay = "538 User Quota Exceeded.";
                                        TC_ServerQuotaError = "538 User Quota Exceeded.";

                                    }
                                    else if (respString.Code == 334)
                                    {
                                        ST_ServerQuotaError = "334 Trial Expired.";
                                        ST_ServerQuotaErrdisplay = "334 Trial Expired.";
                                        TC_ServerQuotaError = "334 Trial Expired.";
                                    }
                                }
                            }
                            else
                            {
                                ST_ServerQuotaError = "";
                            }
                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> welcomMess : " + strWWW, 0, 1);

                            if (strWWW != null)
                            {
                                try
                                {
                                    // The welcome message is the greeting text up to the first
                                    // character with code 255. A greeting that contains the fixed
                                    // default banner leaves it empty. Example: "Hello" followed by
                                    // two code-255 characters and "1300" gives "Hello".
                                    ST_WelcomeMessage = "";
                                    if (!string.IsNullOrEmpty(strWWW))
                                    {
                                        if (!strWWW.Contains("Welcome to LANRERO Server"))
                                        {
                                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                            foreach (char c in strWWW)
                                            {
                                                if (Convert.ToString(c).Contains(Convert.ToChar(255).ToString()))
                                                    break;
                                                else
                                                    sb.Append(c);
                                            }
                                            ST_WelcomeMessage = sb.ToString();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    ST_WelcomeMessage = "";
                                }
                                if (strNpLog == "True" || strNpLog == "Trans")
                                    WriteLogFile("ConnectToServer(). --> ST_WelcomeMessage : " + ST_WelcomeMessage.ToString(), 0, 1);

                                if (strNpLog == "True" || strNpLog == "Trans")
                                    WriteLogFile("ConnectToServer(). --> After welcomMessage", 0, 1);

                                // This finds the last two-character marker. If it is missing, the
                                // fallback re-encodes the greeting as UTF-8 bytes and decodes them
                                // as ASCII. Each code-255 character becomes two bytes above 127,
                                // and each such byte becomes '?', so the marker reads "????". The
                                // number after the last "??" is parsed into itPosKey. Any failure
                                // leaves -1.
                                itPosKey = strWWW.LastIndexOf(strEndChars);
                                if (itPosKey == -1)
                                {
                                    try
                                    {
                                        string te = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.UTF8.GetBytes(strWWW));
                                        string tt = te.Substring(te.LastIndexOf("??") + 2, te.Length - te.LastIndexOf("??") - 2);
                                        itPosKey = Convert.ToInt32(tt);
                                    }
                                    catch { }
                                }

                                if (strNpLog == "True" || strNpLog == "Trans")
                                    WriteLogFile("ConnectToServer(). --> itPosKey : " + itPosKey.ToString(), 0, 1);

                                // A non-negative value takes the encrypted login path with the
                                // two-character marker. A negative value falls to the
                                // single-character search below.
                                if (itPosKey >= 0)
                                {
                                    try
                                    {
                                        // Skips the two marker characters and drops the final
                                        // character. Example: "Hi", two code-255 characters,
                                        // "1300", then one trailing character is 9 long. Position
                                        // 2 gives start 4 and length 9-2-3=4, so strVal is "1300".
                                        // If this throws, strVal stays null.
                                        strVal = strWWW.Substring((int)itPosKey + 2, strWWW.Length - (int)itPosKey - 3);
                                    }
                                    catch { }

                                    // When the substring failed or was empty, the key text is
                                    // taken after the last "??" of the ASCII-decoded greeting.
                                    // This is the same parse as the fallback above.
                                    if (String.IsNullOrEmpty(strVal))
                                    {
                                        string te = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.UTF8.GetBytes(strWWW));
                                        string tt = te.Substring(te.LastIndexOf("??") + 2, te.Length - te.LastIndexOf("??") - 2);
                                        strVal = tt;
                                    }
                                    if (strNpLog == "True" || strNpLog == "Trans")
                                        WriteLogFile("ConnectToServer(). --> strVal : " + strVal.ToString(), 0, 1);

                                    // Non-numeric key text throws here. The outer catch turns the
                                    // exception message into sFTPError.
                                    lngEncrypKey = Convert.ToInt64(strVal);

                                    if (strNpLog == "True" || strNpLog == "Trans")
                                        WriteLogFile("ConnectToServer(). --> encrypKey : " + lngEncrypKey.ToString(), 0, 1);

                                    // Integer division truncates, so a key of 1300 gives 100 and
                                    // 1305 also gives 100.
                                    lngOrgEncrypKey = lngEncrypKey / 13;

                                    if (strNpLog == "True" || strNpLog == "Trans")
                                        WriteLogFile("ConnectToServer(). --> orgEncrypKey : " + lngOrgEncrypKey.ToString(), 0, 1);

                                    // The login name and, below, the password are both passed to
                                    // LibObj.stringEncrypt with the reduced key as a decimal
                                    // string.
                                    sEncryptedName = LibObj.stringEncrypt(sFinalLogin, Convert.ToString(lngOrgEncrypKey));
                                    // With bWKey set, the name gets "x", then a code-255 character
                                    // and the token when one was read, then "$$@$$" and the
                                    // reduced key. Example with key 100 and token "T": name + "x"
                                    // + code 255 + "T$$@$$100". Without a token: name +
                                    // "x$$@$$100".
                                    if (bWKey)
                                    {
                                        if (!string.IsNullOrEmpty(TokenString))
                                        {
                                            sEncryptedName = sEncryptedName + "x" + Convert.ToChar(255) + TokenString + "$$@$$" + lngOrgEncrypKey.ToString();
                                        }
                                        else
                                        {
                                            sEncryptedName = sEncryptedName + "x" + "$$@$$" + lngOrgEncrypKey.ToString();
                                        }
                                    }
                                    if (strNpLog == "True" || strNpLog == "Trans")
                                        WriteLogFile("ConnectToServer(). --> sEncryptedName : ********", 0, 1);

                                    sEncryptedPass = LibObj.stringEncrypt(sFinalPassword, Convert.ToString(lngOrgEncrypKey));

                                    if (strNpLog == "True" || strNpLog == "Trans")
                                    {
                                        WriteLogFile("ConnectToServer(). --> sEncryptedPass : ********", 0, 1);
                                        WriteLogFile("ConnectToServer(). --> itPosKey : 1", 0, 1);
                                    }
                                    // This is the only branch that sends the encrypted name built
                                    // above. The account overload also sets bOKToRun.
                                    bStatus = Login(strURL, intPort, sEncryptedName, sEncryptedPass, sAccount, ref bOKToRun);
                                }
                                else
                                {
                                    // Reached only when both the two-character search and its
                                    // fallback found nothing. The code then looks for a single
                                    // code-255 character and, if that fails too, repeats the "??"
                                    // parse.
                                    itPosKey = strWWW.LastIndexOf((char)255);
                                    if (itPosKey == -1)
                                    {
                                        try
                                        {
                                            string te = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.UTF8.GetBytes(strWWW));
                                            string tt = te.Substring(te.LastIndexOf("??") + 2, te.Length - te.LastIndexOf("??") - 2);
                                            itPosKey = Convert.ToInt32(tt);
                                        }
                                        catch { }
                                    }
                                    if (itPosKey >= 0)
                                    {
                                        // Skips one marker character and drops the last two.
                                        // Example: "Hi", one code-255 character, "1300", then two
                                        // trailing characters is 9 long. Position 2 gives start 3
                                        // and length 4, so the result is "1300". This call has no
                                        // local try, so a failure goes to the outer catch.
                                        strVal = strWWW.Substring((int)itPosKey + 1, strWWW.Length - (int)itPosKey - 3);

                                        lngEncrypKey = Convert.ToInt64(strVal);
                                        lngOrgEncrypKey = lngEncrypKey / 13;

                                        // The encrypted values replace sFinalLogin and
                                        // sFinalPassword themselves. The suffix rules match the
                                        // two-character path.
                                        sFinalLogin = LibObj.stringEncrypt(sFinalLogin, Convert.ToString(lngOrgEncrypKey));
                                        if (bWKey)
                                        {
                                            if (!string.IsNullOrEmpty(TokenString))
                                            {
                                                sFinalLogin = sFinalLogin + "x" + Convert.ToChar(255) + TokenString + "$$@$$" + lngOrgEncrypKey.ToString();
                                            }
                                            else
                                            {
                                                sFinalLogin = sFinalLogin + "x" + "$$@$$" + lngOrgEncrypKey.ToString();
                                            }
                                        }
                                        if (strNpLog == "True" || strNpLog == "Trans")
                                            WriteLogFile("ConnectToServer(). --> sFinalLogin : ********", 0, 1);

                                        sFinalPassword = LibObj.stringEncrypt(sFinalPassword, Convert.ToString(lngOrgEncrypKey));

                                        if (strNpLog == "True" || strNpLog == "Trans")
                                        {
                                            WriteLogFile("ConnectToServer(). --> sFinalPassword : ********", 0, 1);
                                            WriteLogFile("ConnectToServer(). --> itPosKey : 2", 0, 1);
                                        }
                                        bStatus = Login(strURL, intPort, sFinalLogin, sFinalPassword, sAccount, ref bOKToRun);
                                    }
                                    else if (itPosKey < 0)
                                    {
                                        if (strNpLog == "True" || strNpLog == "Trans")
                                            WriteLogFile("ConnectToServer(). --> itPosKey : 3", 0, 1);
                                        bStatus = Login(strURL, intPort, sFinalLogin, sFinalPassword, sAccount, ref bOKToRun);
                                    }
                                }
                            }
                            else
                            {
                                // No 220 greeting was stored, so no key could be read, and the
                                // unencrypted login goes out on the raw connection.
                                if (strNpLog == "True" || strNpLog == "Trans")
                                    WriteLogFile("ConnectToServer(). --> itPosKey : 4", 0, 1);

                                bStatus = Login(strURL, intPort, sFinalLogin, sFinalPassword, sAccount, ref bOKToRun);
                            }
                        }
                        else
                        {
                            // Both branches send the untrimmed sUsername and sPassword. No raw
                            // connect is made on this path before Login.
                            if (gbSecuredLogin)
                            {
                                sFinalLogin = sUsername;
                                sFinalPassword = sPassword;
                            }
                            else
                            {
                                sFinalLogin = sUsername;
                                sFinalPassword = sPassword;
                            }
                            if (strNpLog == "True" || strNpLog == "Trans")
                                WriteLogFile("ConnectToServer(). --> itPosKey : 5", 0, 1);

                            bStatus = Login(strURL, intPort, sFinalLogin, sFinalPassword);
                        }
                    }
                    else
                    {
                        if (gbSecuredLogin)
                        {
                            sFinalLogin = sUsername;
                            sFinalPassword = sPassword;
                        }

                        else
                        {
                            sFinalLogin = sUsername;
                            sFinalPassword = sPassword;
                        }

                        // The connection is closed before the plain Login sets the server fields
                        // and sends REIN.
                        ftpClnt.Close();

                        if (strNpLog == "True" || strNpLog == "Trans")
                            WriteLogFile("ConnectToServer(). --> itPosKey : 6", 0, 1);

                        bStatus = Login(strURL, intPort, sFinalLogin, sFinalPassword);
                    }

                    // Set just before the test, so the outcome depends only on bStatus.
                    sFTPDirectory = "/";

                    if (bStatus && sFTPDirectory != "")
                    {
                        bStatus = true;
                        intConnectAttempt = 0;
                    }
                    else
                    {
                        // Failure text is TC_ServerQuotaError when set, otherwise "Login failed.".
                        // DoLogin reads its first three characters, so "530 Login incorrect."
                        // stops the server loop there. TC_ServerQuotaError is never cleared in
                        // this method.
                        sFTPError = string.IsNullOrEmpty(TC_ServerQuotaError) ? "Login failed." : TC_ServerQuotaError;
                    }
                }

                catch (Exception ex)
                {
                    // The exception message becomes both sFTPError and TC_ServerQuotaError, so
                    // DoLogin sees it as the error.
                    sFTPError = ex.Message;
                    TC_ServerQuotaError = sFTPError;
                    if (TC_bTestConn)
                    {
                        return false;
                    }
                    // "Operation in progress." is never logged. Because intConnectAttempt is at
                    // least 1 here, other errors are logged only once the count passes 60. The
                    // count is then reset to 1. Example: the 61st consecutive failing call logs,
                    // and the next 59 do not.
                    if (ex.Message.ToString() != "Operation in progress.")
                    {
                        if (intConnectAttempt >= 1 && intConnectAttempt <= 60)
                        {
                        }
                        else
                        {
                            intConnectAttempt = 0;
                            WriteLogFile("ConnectToServer() : " + ex.Message.ToString(), 0, 1);
                            intConnectAttempt++;
                        }
                    }
                }
            }

            return bStatus;
        }
        # endregion

        /// <summary>
        /// Returns the server reply text. If the send throws, the reply is recovered from the
        /// exception message through GetFTPReply, so an error code can still reach getFtpCode.
        /// </summary>
        string SendCommandToServer(string strCommand)
        {
            string strReply = null;

            try
            {
                strReply = ftpClnt.SendCommand(strCommand);
            }

            catch (Exception excpError)
            {
                strReply = GetFTPReply(excpError.Message.ToString());
            }

            return strReply;
        }

        /// <summary>
        /// Takes the third colon-separated part of an exception message, trimmed. Example: "a:b:
        /// 530 Login incorrect." gives "530 Login incorrect.". Any message without exactly two
        /// colons gives null, and getFtpCode then returns null, so the login check fails.
        /// </summary>
        string GetFTPReply(string strCommand)
        {
            WriteLogFile("GetFTPReply(). --> strCommand : " + strCommand, 0, 1);
            string strReply = null;
            try
            {
                string[] arrStrings = strCommand.Split(':');
                if (arrStrings != null && arrStrings.Length > 0 && arrStrings.Length == 3)
                    strReply = arrStrings[2].ToString().Trim();
            }

            catch (Exception)
            {
                strReply = null;
            }
            return strReply;
        }

        /// <summary>
        /// Sends REIN, USER, PASS and ACCT in order, and each must be answered with 220, 331, 332
        /// and 230 in turn. Any other reply returns false at once, which skips the log line and the
        /// ST_ServerURL update at the end.
        /// </summary>
        private bool Login(string strURL, int intPort, string sUser, string sPass, string sAcct,
            ref bool bOKToRun)
        {
            string sResponse = null;
            string sReplyCode = null;

            bool bConnected = false;
            // Cleared first, so only a successful login followed by a matching SYST reply sets it
            // to true.
            bOKToRun = false;

            if (strNpLog == "True" || strNpLog == "Trans")
                WriteLogFile("Calling Login().", 0, 1);

            try
            {
                ftpClnt.Server = strURL;
                ftpClnt.ServerPort = intPort;
                ftpClnt.Username = sUser;
                ftpClnt.Password = sPass;
                ftpClnt.Account = sAcct;

                if (bUsePassive)
                    ftpClnt.Passive = true;
                else
                    ftpClnt.Passive = false;

                // Throttle and Timeout are applied only when positive. Otherwise the client keeps
                // its current values, including the gFTPTimeout set by DoLogin.
                if (Throttle > 0)
                {
                    ftpClnt.MaxTransferRate = Throttle;
                }

                if (Timeout > 0)
                {
                    ftpClnt.Timeout = Timeout;
                }

                // REIN asks the server to reinitialize the session, and this code requires 220 in
                // reply before sending USER.
                sResponse = SendCommandToServer("REIN");
                sReplyCode = getFtpCode(sResponse);

                if (sReplyCode != "220")
                {
                    WriteLogFile("Excp(Login())(220). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                    return false;
                }

                sResponse = SendCommandToServer("USER " + sUser);
                sReplyCode = getFtpCode(sResponse);

                if (sReplyCode != "331")
                {
                    WriteLogFile("Excp(Login())(331). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                    return false;
                }

                // Unlike the plain overload, this one requires 332 after PASS, and only then sends
                // the account.
                sResponse = SendCommandToServer("PASS " + sPass);
                sReplyCode = getFtpCode(sResponse);

                if (sReplyCode != "332")
                {
                    WriteLogFile("Excp(Login())(332). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                    return false;
                }

                sResponse = SendCommandToServer("ACCT " + sAcct);
                sReplyCode = getFtpCode(sResponse);

                // When ACCT is not answered with 230, miFailsafeIX and strFTPURL are set for every
                // code. The error strings are then filled as in ConnectToServer. A 530 sets only
                // TC_ServerQuotaError, and unknown codes just log the response.
                if (sReplyCode != "230")
                {
                    miFailsafeIX = -1;
                    strFTPURL = serverURL;

                    // The culture choice below follows the same three-way rule as in
                    // ConnectToServer, and only the display string is localized.
                    ini_Culture = new INIFile(sCulturePath);
                    if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                    {
                        if (sReplyCode == "531")
                        {
                            ST_ServerQuotaErrdisplay = "531 Account Suspended.";
                            ST_ServerQuotaError = "531 Account Suspended.";
                            TC_ServerQuotaError = "531 Account Suspended.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }

                        else if (sReplyCode == "536")
                        {
                            ST_ServerQuotaErrdisplay = "536 Quota Exceeded.";
                            ST_ServerQuotaError = "536 Quota Exceeded.";
                            TC_ServerQuotaError = "536 Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "538")
                        {
                            ST_ServerQuotaErrdisplay = "538 User Quota Exceeded.";
                            ST_ServerQuotaError = "538 User Quota Exceeded.";
                            TC_ServerQuotaError = "538 User Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "334")
                        {
                            ST_ServerQuotaErrdisplay = "334 Trial Expired.";
                            ST_ServerQuotaError = "334 Trial Expired.";
                            TC_ServerQuotaError = "334 Trial Expired.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "530")
                        {
                            TC_ServerQuotaError = "530 Login incorrect.";
                            return false;
                        }
                        else
                        {
                            WriteLogFile("Excp(Login())(530 Else). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                            return false;
                        }
                    }
                    else if (sCulture != "English US")
                    {
                        if (sReplyCode == "531")
                        {
                            ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError1", "531 Account Suspended.");
                            ST_ServerQuotaError = "531 Account Suspended.";
                            TC_ServerQuotaError = "531 Account Suspended.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }

                        else if (sReplyCode == "536")
                        {
                            ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError2", "536 Quota Exceeded.");
                            ST_ServerQuotaError = "536 Quota Exceeded.";
                            TC_ServerQuotaError = "536 Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "538")
                        {
                            ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError3", "538 User Quota Exceeded.");
                            ST_ServerQuotaError = "538 User Quota Exceeded.";
                            TC_ServerQuotaError = "538 User Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "334")
                        {
                            ST_ServerQuotaErrdisplay = ini_Culture.IniReadValue("frmZalroVel", "ST_ServerQuotaError4", "334 Trial Expired.");
                            ST_ServerQuotaError = "334 Trial Expired.";
                            TC_ServerQuotaError = "334 Trial Expired.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "530")
                        {
                            TC_ServerQuotaError = "530 Login incorrect.";
                            return false;
                        }
                        else
                        {
                            WriteLogFile("Excp(Login())(530 Else). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        if (sReplyCode == "531")
                        {
                            ST_ServerQuotaErrdisplay = "531 Account Suspended.";
                            ST_ServerQuotaError = "531 Account Suspended.";
                            TC_ServerQuotaError = "531 Account Suspended.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }

                        else if (sReplyCode == "536")
                        {
                            ST_ServerQuotaErrdisplay = "536 Quota Exceeded.";
                            ST_ServerQuotaError = "536 Quota Exceeded.";
                            TC_ServerQuotaError = "536 Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "538")
                        {
                            ST_ServerQuotaErrdisplay = "538 User Quota Exceeded.";
                            ST_ServerQuotaError = "538 User Quota Exceeded.";
                            TC_ServerQuotaError = "538 User Quota Exceeded.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "334")
                        {
                            ST_ServerQuotaErrdisplay = "334 Trial Expired.";
                            ST_ServerQuotaError = "334 Trial Expired.";
                            TC_ServerQuotaError = "334 Trial Expired.";
                            WriteLogFile(ST_ServerQuotaError, 0, 1);
                            return false;
                        }
                        else if (sReplyCode == "530")
                        {
                            TC_ServerQuotaError = "530 Login incorrect.";
                            return false;
                        }
                        else
                        {
                            WriteLogFile("Excp(Login())(530 Else). Err. Server did not respond Properly, Response : " + sResponse, 0, 1);
                            return false;
                        }
                    }
                }

                else
                {
                    // Success clears ST_ServerQuotaError and checks restart support. The PWD reply
                    // is discarded, and only the SYST reply is examined.
                    bConnected = true;
                    ST_ServerQuotaError = "";

                    bRestartSupported = DoCheckRestart();

                    sResponse = ftpClnt.SendCommand("PWD");
                    sResponse = ftpClnt.SendCommand("SYST");
                    if (sResponse != null)
                    {
                        if (sResponse != "")
                        {
                            // The SYST reply must contain a colon after its first character. Its
                            // second colon-separated part must then be at least 26 characters
                            // long, with '0' at index 25, for bOKToRun to become true. Any shorter
                            // or different reply leaves bOKToRun false.
                            if (sResponse.IndexOf(':') > 0)
                            {
                                string[] tt = sResponse.Split(':');
                                if (tt.Length > 0)
                                {
                                    string sNdd = tt[1];
                                    char[] a = sNdd.ToCharArray();
                                    if (a.Length >= 26)
                                    {
                                        if (a[25] == '0')
                                        {
                                            bOKToRun = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception excpError)
            {
                // Exceptions are logged only before bConnected is set. A failure after login, such
                // as during SYST, is swallowed and the method still returns true.
                if (!bConnected)
                {
                    WriteLogFile("Excp(Login()). Ex -- " + excpError.Message.ToString(), 0, 1);
                    WriteLogFile("Excp(Login()). URL -- " + strURL.ToString(), 0, 1);
                    WriteLogFile("Excp(Login()). Port -- " + intPort.ToString(), 0, 1);
                    WriteLogFile("Excp(Login()). Username -- " + sUser.ToString(), 0, 1);
                    WriteLogFile("Excp(Login()). password -- ********", 0, 1);
                    WriteLogFile("Excp(Login()). Account -- " + sAcct.ToString(), 0, 1);
                }
            }

            WriteLogFile("Login(). --> bConnected : " + bConnected.ToString(), 3, 1);
            // Only a successful login records the server address and port in ST_ServerURL and
            // ST_Port.
            if (bConnected)
            {
                ST_ServerURL = strURL;
                ST_Port = Convert.ToString(intPort);
            }

            return bConnected;
        }

        /// <summary>
        /// Plain login with no account: REIN must answer 220, USER 331 and PASS 230. It leaves
        /// bOKToRun and the quota error strings untouched, and the PWD and SYST replies are not
        /// examined.
        /// </summary>
        private bool Login(string strURL, int intPort, string sUser, string sPass)
        {
            string sResponse = null;
            string sReplyCode = null;

            bool bConnected = false;


            try
            {
                ftpClnt.Server = strURL;
                ftpClnt.ServerPort = intPort;
                ftpClnt.Username = sUser;
                ftpClnt.Password = sPass;

                if (bUsePassive)
                    ftpClnt.Passive = true;
                else
                    ftpClnt.Passive = false;

                if (Throttle > 0)
                {
                    ftpClnt.MaxTransferRate = Throttle;
                }

                if (Timeout > 0)
                {
                    ftpClnt.Timeout = Timeout;
                }

                sResponse = SendCommandToServer("REIN");

                sReplyCode = getFtpCode(sResponse);
                if (sReplyCode != "220")
                {
                    WriteLogFile("Exp(Login1())(220). Server did not respond Properly, Response: " + sResponse, 0, 1);
                    return false;
                }

                sResponse = SendCommandToServer("USER " + sUser);
                sReplyCode = getFtpCode(sResponse);
                if (sReplyCode != "331")
                {
                    WriteLogFile("Excp(Login1())(331). Server did not respond Properly, Response: " + sResponse, 0, 1);
                    return false;
                }

                sResponse = SendCommandToServer("PASS " + sPass);
                sReplyCode = getFtpCode(sResponse);
                // Here a direct 230 after PASS completes the login. The account overload expects
                // 332 at this step instead.
                if (sReplyCode != "230")
                {
                    WriteLogFile("Exp(Login1())(230). Server did not respond Properly, Response: " + sResponse, 0, 1);
                    return false;
                }

                bConnected = true;

                WriteLogFile("Login1. Connected successfully!()", 3, 1);


                // Runs only after PASS succeeds, so a failed login leaves bRestartSupported at its
                // previous value.
                bRestartSupported = DoCheckRestart();

                sResponse = ftpClnt.SendCommand("PWD");
                sResponse = ftpClnt.SendCommand("SYST");
            }

            catch (Exception excpError)
            {
                if (!bConnected)
                {
                    WriteLogFile("Excp(Login1()). Ex -- " + excpError.Message.ToString(), 0, 1);
                    WriteLogFile("Excp(Login1()). URL -- " + strURL.ToString(), 0, 1);
                    WriteLogFile("Excp(Login1()). Port -- " + intPort.ToString(), 0, 1);
                    WriteLogFile("Excp(Login1()). Username -- " + sUser.ToString(), 0, 1);
                    WriteLogFile("Excp(Login1()). password -- ********", 0, 1);
                }
            }
            if (bConnected)
            {
                ST_ServerURL = strURL;
                ST_Port = Convert.ToString(intPort);
            }
            return bConnected;
        }

        /// <summary>
        /// Returns the three-digit reply code as text. A reply that starts with "\r" is assumed to
        /// have a two-character line break first, so "\r\n331 ok" gives "331". A null reply gives
        /// null. A reply too short for Substring is logged and gives null, which never matches an
        /// expected code.
        /// </summary>
        private String getFtpCode(String sReply)
        {
            String rcode = null;
            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                    WriteLogFile("Calling getFtpCode().", 0, 1);

                if (sReply != null)
                {
                    if (sReply.StartsWith("\r"))
                    {
                        rcode = sReply.Substring(2, 3);
                    }
                    else
                    {
                        rcode = sReply.Substring(0, 3);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLogFile("Excp(getFtpCode()). Reply: " + sReply + ", Ex : " + e.Message, 0, 1);
                rcode = null;
            }
            return rcode;
        }
    }
}
