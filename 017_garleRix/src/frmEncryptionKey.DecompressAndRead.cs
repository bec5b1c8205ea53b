/*
 * Turns an encrypted backup archive back into its file and loads recovery settings into the
 * wizard. DecompressFile picks, by the form of the prepared key, between Manager's own
 * decompressor and a password-protected zip extraction, and it reports success only when the
 * destination file exists. ReadKeyFile decrypts recovery.dat into a Recover.ini beside the
 * executable, or else starts RBRecovery.exe and waits for that file. It then rebuilds key=value
 * text that ReadStringFromVar parses and fills the key, method, login and server into the form and
 * the Advanced dialog. These methods share form state such as bCancelled, sUnZipFile, sAccount,
 * sFTPurl and sFTPport.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Xceed.FileSystem;
using Xceed.Zip;
using System.Security.AccessControl;
using System.Collections.Generic;
using Microsoft.Experimental.IO;

namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
        /// <summary>
        /// Decompress the Compress file with the Key specified with special chars, Ascii format
        /// </summary>
        /// <param name="strSource">Source File Name</param>
        /// <param name="strDest">Destination Archive Name</param>
        /// <param name="strKey">Password for Encryption, Ascii Format </param>
        /// <param name="bTextFormat">true if Ascii Format else Hexa Format</param>
        /// <param name="bBase">true for Maintaining Full BaseMDB File Name, else false for Original File Name</param>
        /// <returns>true for the Operation Success Else false for the Operation Failure</returns>
        private bool DecompressFile(string strSource, string strDest, string strKey, bool bTextFormat, bool bBase)
        {
            bool DecompressFileRet = default(bool);
            ZipArchive objZipArchive = null;
            DiskFolder objDiskFolder = null;
            FileSystemEvents objEvents = new FileSystemEvents();
            string strOutfile = null;
            string sHead = null;
            string strOriginalFile = null;
            string sUnZipFile = null;
            string strZipedOrgFile = null;
            // strHexKey keeps the key exactly as passed, because both branches below overwrite
            // strKey with a derived key.
            string strHexKey = strKey;
            // Built from character code 219. As the one-character string sHead, its presence at
            // the end of the prepared key selects Manager's decompressor over the zip archive
            // path.
            char strSpecialChar = Convert.ToChar(219);

            // Rdepth boxes bBase and is handed to every CopyTo call on the zip path.
            Object Rdepth = bBase;
            bool Succeed = false;
            int Ret = 0;
            string strMsg = null;
            // Both paths extract into the folder of strDest, not to strDest itself. Success is
            // judged later only by strDest existing, so the extracted entry must carry that file
            // name.
            string sDestPath = Path.GetDirectoryName(strDest);

            try
            {
                if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Calling DecompressFile()..." + bTextFormat.ToString(), 3);
                // A hex key is turned into text by Manager. A text key instead goes through
                // CheckandAddKeyLength with the method chosen in the Advanced dialog.
                if (!bTextFormat)
                {
                    //Convert Hex format into Text Format
                    strKey = Manager.ConvertKeytoText(strHexKey);
                }
                else
                {
                    //Error Handiling for Key length Mismatch
                    int iUserMethod = frmMyServer.cmbMethod.SelectedIndex;
                    // Dialog items 0 and 1 both pass method 0, and every other item passes its own
                    // index: DES at index 1 gives 0 and Triple DES at index 3 gives 3. With
                    // nothing selected, the index is -1, and -1 is passed on.
                    if (iUserMethod == 1)
                        Ret = 0;
                    else
                        Ret = iUserMethod;
                        
                    // The result, not the key as typed, becomes the key used below, so the
                    // adjusted key decides which decompressor runs.
                    strMsg = Manager.CheckandAddKeyLength(strHexKey, Ret);

                    strKey = strMsg;
                }

                sHead = strSpecialChar.ToString();
                if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST")
                {
                    rbManager.WriteLog("strSpecialChar - " + sHead, 3);
                }
                //Backward compatibility, If data compressed in old version then decompress with old method, else skip the below section
                //check Key ends with the specialchar
                if (strKey.EndsWith(sHead) || Manager.HasUnicodeChar(strKey))
                {
                    try
                    {
                        if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Key with unicode chars, Decompress with old method", 3);
                                              
                        // On this path Manager.DecompressFile extracts into sDestPath and fills
                        // the three ref strings. When it fails, strZipedOrgFile holds the text
                        // that is logged as the error.
                        Succeed = Manager.DecompressFile(strSource, sDestPath, strKey, ref strOriginalFile, ref sUnZipFile, ref strZipedOrgFile);
                        // Cancellation is seen only after the call returns, and the method then
                        // returns false even if the extraction finished.
                        if (bCancelled) return false;
                        strOutfile = strDest;
                        // The form's sUnZipFile is set before the success check, so it holds the
                        // returned name even when this path fails.
                        this.sUnZipFile = sUnZipFile;
                        if (!Succeed)
                        {
                            if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Error in decompressing file, File: " + strSource + " Error: " + strZipedOrgFile, 3);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Error in decompressing file,  File: " + strSource + "Error: " + strZipedOrgFile + ": " +  ex.Message, 3);

                        return false;
                    }
                }
                else
                {
                    //Registering the ByteProgression Event
                    objEvents.ByteProgression += new ByteProgressionEventHandler(zEvents_ByteProgression);

                    //Registering the ItemProgression Event
                    objEvents.ItemProgression += new ItemProgressionEventHandler(zEvents_ItemProgression);

                    //Registering the ItemException Event
                    objEvents.ItemException += new ItemExceptionEventHandler(zEvents_ItemException);
                    // Processing the File
                    Rdepth = bBase;
                    try
                    {
                        // The archive opens over the source file, and DefaultDecryptionPassword
                        // applies the one key to every encrypted entry. Any exception while
                        // opening or copying becomes false in the catch below.
                        objZipArchive = new ZipArchive(new DiskFile(strSource));
                        objZipArchive.DefaultDecryptionPassword = strKey;
                        objDiskFolder = new DiskFolder(sDestPath);

                        strOriginalFile = objZipArchive.Comment;
                        // GetFiles(true) also takes files in subfolders. Each file is written
                        // under sDestPath with replace set to true, overwriting any file of the
                        // same name.
                        foreach (ZippedFile aFile in objZipArchive.GetFiles(true))
                        {
                            aFile.CopyTo(objEvents, Rdepth, objDiskFolder, true);
                            // sUnZipFile is overwritten by each entry's comment, so after the loop
                            // it holds the last entry's comment.
                            this.sUnZipFile = aFile.Comment;
                            // Checked after each entry, so a cancel lets the current entry finish
                            // and stops before the next, leaving the files already written in
                            // place.
                            if (bCancelled) //Cancelled by User
                                return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Error in decompressing file,  File: " + strSource + "Error: " + ex.Message, 3);

                        return false;
                    }
                }
                // Checking for the Destination File Exists and Return the Result
                if (File.Exists(strDest))
                {
                    if (File.Exists(strSource))
                        File.Delete(strSource);

                    if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("File Successfully Decrypted, " + strDest, 3);

                    return true;
                }
                else
                {
                    if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Error in Decompressing file , " + strDest, 3);

                    return false;
                }
            }
            catch (Exception ex)
            {
                if (Manager.DevLog.ToUpper()=="TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Error in DecompressFile() - " + ex.Message.ToString(), 3);
            }
            // Reached only after the outer catch, so any unexpected error, including one while
            // deleting the source, comes back as false.
            return false;
        }

        /// <summary>
        /// Moves strSource to strDest, replacing strDest, and returns strDest. It returns null when
        /// the source does not exist or any step throws, and it logs each step only when
        /// Manager.bsDRLog is set.
        /// </summary>
        private string File_Rename(string strSource, string strDest)
        {
            try
            {
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("File_Rename strSource : " + strSource, 0);
                    rbManager.WriteLog("File_Rename strDest : " + strDest, 0);
                }

                FileInfo objFileInfo = new FileInfo(strSource);
                if (objFileInfo.Exists)
                {
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("File_Rename --> source File exists.", 0);
                    }
                    // The existing target is deleted first because FileInfo.MoveTo does not
                    // overwrite. If the move then fails, the old target is already gone and null
                    // is returned.
                    if (File.Exists(strDest))
                    {
                        File.Delete(strDest);
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("File_Rename --> Dest File exists.", 0);
                        }
                    }
                    objFileInfo.MoveTo(strDest);
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("File_Rename --> return strDest : " + strDest, 0);
                    }
                    return strDest;
                }
                else
                {
                    if (Manager.bsDRLog)
                    {

                        rbManager.WriteLog("File_Rename. Source File not exists.", 0);
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;

            }
        }
       /// <summary>
        /// Read the recovery.dat file and find out the Encryption key , Encryption Method, username and Password
        /// </summary>
        public string ReadString(string sSection, string sKey, string sFile)
        {
            int iLen = 0;
            string sValue = null;
            string sLine = null;
            try
            {

                StreamReader objR = new StreamReader(sFile);
                while (!objR.EndOfStream)
                {
                    sLine = objR.ReadLine();
                    // Takes the first line that starts with sKey followed by "=", compared
                    // case-sensitively with no trimming, and returns everything after the sign.
                    // For example, key FTPPort on the line FTPPort=21 gives iLen 8 and the value
                    // 21, while a line FTPPortX=1, or one with a leading space, does not match. No
                    // match returns null.
                    if (sLine.StartsWith(sKey + "="))
                    {
                        iLen = sKey.Length + 1;
                        sValue = sLine.Substring(iLen, sLine.Length - iLen);
                        break;
                    }
                }

                objR.Close();
            }
            catch
            {
                // A read error returns null, the same as an absent key, so callers cannot tell the
                // two apart.
                sValue = null;
            }
            return sValue;
        }

        public string ReadStringFromVar(string sSection, string sKey, string sStr)
        {
            int iLen = 0;
            string sValue = null;
            string sLine = null;
            System.IO.StringReader objStr = new StringReader(sStr);
            try
            {
                // Uses the same matching as ReadString, but over a string. StringReader.ReadLine
                // ends a line at \r, \n or \r\n, which lets it split the \r-separated text that
                // ReadKeyFile builds. A key with nothing after the sign comes back as an empty
                // string, which ReadKeyFile treats like an absent key.
                sLine = objStr.ReadLine();
                while (sLine != null)
                {
                    if (sLine.StartsWith(sKey + "="))
                    {
                        iLen = sKey.Length + 1;
                        sValue = sLine.Substring(iLen, sLine.Length - iLen);
                        break;
                    }
                    sLine = objStr.ReadLine();
                }

                objStr.Close();
            }
            catch
            {
                sValue = null;
            }
            return sValue;

        }

        public string ReadBaseInfo(string strSessionFile)
        {
            string strValue = null;
            string strReg = null;
            int intRet = 0;
            StringBuilder ret = new StringBuilder(255);
            rbManager.WriteLog("ReadBaseInfo Begin...", 0);

            try
            {
                // Reads PatchMDB from the Session section; only the exact text "True" leads to
                // reading BaseMDB, and otherwise null is returned. The 255-character buffer caps
                // each value, and the second call reuses it, so an absent BaseMDB yields its
                // default, an empty string, rather than the PatchMDB text.
                intRet = (GetPrivateProfileString("Session", "PatchMDB", "", ret, 255, strSessionFile));
                if (ret.ToString() == "True")
                {
                    intRet = (GetPrivateProfileString("Session", "BaseMDB", "", ret, 255, strSessionFile));
                    strValue = ret.ToString();
                }
            }
            catch (Exception ex)
            {
                rbManager.WriteLog("Error in ReadBaseInfo(). Err-- " + ex.Message.ToString(), 0);
            }
            return strValue;

        }

        /// <summary>
        /// Returns true only after recovery.dat was decoded and every required value was placed in
        /// the form, and only then runs Get_DBType_DR; the local named cancelled carries that
        /// result. Every other outcome returns false, with a message box except for exceptions
        /// while bsDRLog is off.
        /// </summary>
        private bool ReadKeyFile(string strPath)
        {
            string startPath = "";
            var cancelled = false;
            string strFile = null;
            string decOutput = null;
            bool bSucceed = false;
            string EnKey = null;
            string encMethod = null;
            int iEncMethod = 0;
            string strMethod = null;
            string sUserName = null;
            string sPassword = null;
            string sAccount = null;
            string sURL = null;
            string sFTPPort = null;

            rbManager.WriteLog("ReadKeyFile()...", 0);

            try
            {
                startPath = Path.GetDirectoryName(Application.ExecutablePath);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("strPath : " + strPath, 0);
                }
                // recovery.dat must sit directly in strPath. When it is not there, the location
                // box is cleared and false returned.
                strFile = Path.Combine(strPath, "recovery.dat");
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("strFile : " + strFile, 0);
                }
                if (File.Exists(strFile))
                {
                    aes256encryptdecrypt objRecoverDecryptDR = new aes256encryptdecrypt();
                    string sPassPhrases = "YOUR_RECOVERY_PASSPHRASE";
                    bool bdecSuccess = false;

                    // The DR and non-DR branches decrypt the same way. They differ only in the
                    // arguments given to RBRecovery.exe, where DR adds "$$$" and the command
                    // argument after the file path.
                    if (Manager.sCommArg == "DR")
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Process.Start()7...", 0);
                        }
                        try
                        {
                            // Recover.ini beside the executable is the hand-off file. Any old copy
                            // is deleted first, so an earlier run's file is never read as this
                            // run's output.
                            string sOutFile = rbManager.AppendBS(startPath) + "Recover.ini";
                            if (File.Exists(sOutFile))
                            {
                                try
                                {
                                    File.Delete(sOutFile);
                                }
                                catch { }
                            }
                            rbManager.WriteLog("Process New Dec Method Start(1)...", 0);
                            // FileDecrypt writes the decrypted recovery.dat into Recover.ini and
                            // reports success. Any exception in this block is swallowed and leaves
                            // bdecSuccess false.
                            bdecSuccess = objRecoverDecryptDR.FileDecrypt(strFile, sOutFile, sPassPhrases);
                            rbManager.WriteLog("Process New Dec Method End(1)...", 0);
                            if (bdecSuccess)
                            {
                                if (File.Exists(sOutFile))
                                {
                                    // A [Login] header is put in front of the decrypted text and
                                    // the file is rewritten, so IniFile can later find the values
                                    // under the Login section.
                                    string iniData = "[Login]" + Environment.NewLine;
                                    rbManager.WriteLog("Process Read from recover.ini Start(1)...", 0);
                                    iniData = iniData + File.ReadAllText(sOutFile);
                                    rbManager.WriteLog("Process Read from recover.ini End(1)...", 0);
                                    try
                                    {
                                        File.Delete(sOutFile);
                                    }
                                    catch { }
                                    rbManager.WriteLog("Process Write to recover.ini Start(1)...", 0);
                                    File.WriteAllText(sOutFile, iniData);
                                    rbManager.WriteLog("Process Write to recover.ini End(1)...", 0);
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            objRecoverDecryptDR = null;
                        }
                        // RBRecovery.exe is started only when decryption failed, first by bare
                        // name. If that throws with the exact English text "The system cannot find
                        // the file specified", it is started again by its full path beside the
                        // executable; any other message skips the retry.
                        if (!bdecSuccess)
                        {
                            try
                            {
                                System.Diagnostics.Process.Start("RBRecovery.exe", strFile + "$$$" + Manager.sCommArg);
                            }
                            catch (Exception exe)
                            {
                                if (exe.Message.ToString() == "The system cannot find the file specified")
                                {
                                    string strExePath = Path.GetDirectoryName(Application.ExecutablePath);
                                    strExePath = rbManager.AppendBS(strExePath) + "RBRecovery.exe";
                                    if (Manager.sCommArg == "DR")
                                    {
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("Process.Start()8...", 0);
                                        }
                                        System.Diagnostics.Process.Start(strExePath, strFile + "$$$" + Manager.sCommArg);
                                    }
                                    else
                                    {
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("Process.Start()9...", 0);
                                        }
                                        System.Diagnostics.Process.Start(strExePath, strFile);
                                    }
                                    if (Manager.bsDRLog)
                                    {
                                        rbManager.WriteLog("Process.End()10...", 0);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Process.Start()11...", 0);
                        }
                        try
                        {
                            string sOutFile = rbManager.AppendBS(startPath) + "Recover.ini";
                            if (File.Exists(sOutFile))
                            {
                                try
                                {
                                    File.Delete(sOutFile);
                                }
                                catch { }
                            }
                            rbManager.WriteLog("Process New Dec Method Start(2)...", 0);
                            bdecSuccess = objRecoverDecryptDR.FileDecrypt(strFile, sOutFile, sPassPhrases);
                            rbManager.WriteLog("Process New Dec Method End(2)...", 0);
                            if (bdecSuccess)
                            {
                                if (File.Exists(sOutFile))
                                {
                                    string iniData = "[Login]" + Environment.NewLine;
                                    rbManager.WriteLog("Process Read from recover.ini Start(2)...", 0);
                                    iniData = iniData + File.ReadAllText(sOutFile);
                                    rbManager.WriteLog("Process Read from recover.ini End(2)...", 0);
                                    try
                                    {
                                        File.Delete(sOutFile);
                                    }
                                    catch { }
                                    rbManager.WriteLog("Process Write to recover.ini Start(2)...", 0);
                                    File.WriteAllText(sOutFile, iniData);
                                    rbManager.WriteLog("Process Write to recover.ini End(2)...", 0);
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            objRecoverDecryptDR = null;
                        }
                        // Same fallback as the DR branch, passing only the file path on the first
                        // try.
                        if (!bdecSuccess)
                        {
                            try
                            {
                                System.Diagnostics.Process.Start("RBRecovery.exe", strFile);
                            }
                            catch (Exception exe)
                            {
                                if (exe.Message.ToString() == "The system cannot find the file specified")
                                {
                                    string strExePath = Path.GetDirectoryName(Application.ExecutablePath);
                                    strExePath = rbManager.AppendBS(strExePath) + "RBRecovery.exe";
                                    if (Manager.sCommArg == "DR")
                                    {
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("Process.Start()12...", 0);
                                        }
                                        System.Diagnostics.Process.Start(strExePath, strFile + "$$$" + Manager.sCommArg);
                                    }
                                    else
                                    {
                                        if (Manager.bsDRLog)
                                        {
                                            rbManager.WriteLog("Process.Start()13...", 0);
                                        }
                                        System.Diagnostics.Process.Start(strExePath, strFile);
                                    }
                                    if (Manager.bsDRLog)
                                    {
                                        rbManager.WriteLog("Process.End()14...", 0);
                                    }
                                }
                            }
                        }
                    }
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("Process.End()15...", 0);
                    }
                    // Next is disabled for a fixed 4-second pause on this thread, giving a started
                    // RBRecovery.exe time to write Recover.ini. The pause happens even when
                    // decryption already wrote the file.
                    btnNext.Enabled = false;
                    System.Threading.Thread.Sleep(4000);
                    btnNext.Enabled = true;

                    startPath = Path.GetDirectoryName(Application.ExecutablePath);
                    if (Manager.bsDRLog)
                    {
                        rbManager.WriteLog("appPath : " + startPath, 0);
                    }
                    if (File.Exists(rbManager.AppendBS(startPath) + "Recover.ini"))
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Recover.ini is exists.", 0);
                        }
                    }
                    else
                    {
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Recover.ini is not exists.", 0);
                        }
                        // Still no Recover.ini: the wait is 3 more seconds, 7 in all, before the
                        // second check decides.
                        btnNext.Enabled = false;
                        System.Threading.Thread.Sleep(3000);
                        btnNext.Enabled = true;
                    }
                    // Without Recover.ini after both pauses, the else branch ends every RBRecovery
                    // process, asks for a reinstall and returns false.
                    if (File.Exists(rbManager.AppendBS(startPath) + "Recover.ini"))
                    {
                        startPath = rbManager.AppendBS(startPath) + "Recover.ini";
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("ini Path : " + startPath, 0);
                        }
                        if (File.Exists(startPath))
                        {
                            // The Login values are joined as key=value lines separated by \r so
                            // ReadStringFromVar can read them one by one. The ini is deleted once
                            // read, so the next run starts without it.
                            IniFile objRecoveryIni = new IniFile(startPath);
                            decOutput = "ServerURL=" + objRecoveryIni.IniReadValue("Login", "ServerURL");
                            decOutput = decOutput + "\r" + "FTPPort=" + objRecoveryIni.IniReadValue("Login", "FTPPort");
                            decOutput = decOutput + "\r" + "Auth=" + objRecoveryIni.IniReadValue("Login", "Auth");
                            decOutput = decOutput + "\r" + "Username=" + objRecoveryIni.IniReadValue("Login", "Username");
                            decOutput = decOutput + "\r" + "Password=" + objRecoveryIni.IniReadValue("Login", "Password");
                            decOutput = decOutput + "\r" + "Encryptpw=" + objRecoveryIni.IniReadValue("Login", "Encryptpw");
                            decOutput = decOutput + "\r" + "EncryptMethod=" + objRecoveryIni.IniReadValue("Login", "EncryptMethod");
                            bSucceed = true;
                            if (File.Exists(startPath))
                            {
                                File.Delete(startPath);
                            }
                        }
                        rbManager.WriteLog("strFile exist", 0);

                        if (!bSucceed)
                        {
                            // The in-memory decryption of recovery.dat runs only when the ini
                            // could not be read, and it leaves its key=value text in decOutput.
                            bSucceed = Manager.DecryptFileinMemory(strFile, ref decOutput, "YOUR_RECOVERY_PASSPHRASE", 0, true);
                        }
                        rbManager.WriteLog("DecryptFileinMemory : " + bSucceed.ToString(), 0);
                        if (bSucceed)
                        {
                            if (decOutput != null && decOutput != "")
                            {
                                if (Manager.bsDRLog)
                                {
                                    rbManager.WriteLog("strDecOutput length : " + decOutput.Length.ToString(), 0);
                                }
                                // encMethod holds the Encryptpw value, which becomes the key;
                                // without it, the file is rejected.
                                encMethod = ReadStringFromVar("", "Encryptpw", decOutput);
                                if (encMethod == null || encMethod == "")
                                {
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg54", "Key File not valid, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                                // The key goes into the key box of the matching restore page, the
                                // hex option is forced, and the box and format choices are locked,
                                // so the user cannot alter a key that came from the file.
                                if (bLocalRestore)
                                {
                                    txtEncryptionKey.Enabled = false;
                                    txtEncryptionKey.Text = encMethod;
                                    chkText.Enabled = false;
                                    chkText.Checked = false;
                                    txtEnKey.Visible = true;
                                    txtEncryptionKey.Visible = false;
                                    rbHex.Checked = true;
                                    rbHex.Enabled = false;
                                    rbAscii.Enabled = false;
                                }
                                else
                                {
                                    txtKey.Enabled = false;
                                    txtKey.Text = encMethod;
                                    chkAscii.Enabled = false;
                                    chkAscii.Checked = false;
                                    txtKey.Visible = false;
                                    txtEKey.Visible = true;
                                    rbHexFormat.Checked = true;
                                    rbHexFormat.Enabled = false;
                                    rbAsciiFormat.Enabled = false;
                                }
                                strMethod = ReadStringFromVar("", "EncryptMethod", decOutput);
                                rbManager.WriteLog("strMethod : " + strMethod, 0);
                                if (strMethod == null || strMethod == "")
                                {
                                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg54", "Key File not valid, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }

                                // Convert.ToInt32 throws on a non-numeric method, which the outer
                                // catch turns into false. A method n above 0 selects Advanced item
                                // n and 0 selects item 1, so 3 shows Triple DES and 0 shows DES,
                                // and DecompressFile maps item 1 back to method 0. A value past
                                // the last item makes SelectedIndex throw, again ending in false,
                                // and a negative value leaves the dialog as it was.
                                iEncMethod = Convert.ToInt32(strMethod);
                                if (iEncMethod > 0)
                                {
                                    frmMyServer.cmbMethod.SelectedIndex = iEncMethod;
                                    frmMyServer.cmbMethod.Enabled = false;
                                }
                                else if (iEncMethod == 0)
                                {
                                    frmMyServer.cmbMethod.SelectedIndex = 1;
                                    frmMyServer.cmbMethod.Enabled = false;

                                }
                                rbManager.WriteLog("bLocalRestore : " + bLocalRestore.ToString(), 0);
                                // Login values are read only for a server restore, and each has a
                                // second key to try: Username then FTPLogin, Password then
                                // FTPPassword, and Auth then Authentication. Any value still empty
                                // rejects the file.
                                if (!bLocalRestore)
                                {
                                    sUserName = strMethod = ReadStringFromVar("", "Username", decOutput);
                                    if (sUserName == null || sUserName == "")
                                    {
                                        sUserName = strMethod = ReadStringFromVar("", "FTPLogin", decOutput);
                                        if (sUserName == null || sUserName == "")
                                        {
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg56", "Key File does not have Login Information, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return false;
                                        }
                                        txtFTPUser.Text = sUserName;
                                    }
                                    else
                                    {
                                        txtFTPUser.Text = sUserName;
                                    }

                                    sPassword = strMethod = ReadStringFromVar("", "Password", decOutput);
                                    if (sPassword == null || sPassword == "")
                                    {
                                        sPassword = strMethod = ReadStringFromVar("", "FTPPassword", decOutput);
                                        if (sPassword == null || sPassword == "")
                                        {
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg57", "Key File does not have Password Information, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return false;
                                        }
                                        txtFTPPassword.Text = sPassword;
                                    }
                                    else
                                    {
                                        txtFTPPassword.Text = sPassword;
                                    }

                                    sAccount = strMethod = ReadStringFromVar("", "Auth", decOutput);
                                    if (sAccount == null || sAccount == "")
                                    {
                                        sAccount = strMethod = ReadStringFromVar("", "Authentication", decOutput);
                                        if (sAccount == null || sAccount == "")
                                        {
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg58", "Key File does not have Account Information, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return false;
                                        }
                                        // When the account came from the second key, it is stored
                                        // only in the field; txtFTPAccountGroup is filled only
                                        // when Auth was found.
                                        this.sAccount = sAccount;
                                    }
                                    else
                                    {
                                        txtFTPAccountGroup.Text = sAccount;
                                        this.sAccount = sAccount;
                                    }

                                    sURL = strMethod = ReadStringFromVar("", "ServerURL", decOutput);
                                    if (sURL == null || sURL == "")
                                    {
                                        sURL = strMethod = ReadStringFromVar("", "ServerURL", decOutput);
                                        if (sURL == null || sURL == "")
                                        {
                                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg58", "Key File does not have Account Information, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return false;
                                        }
                                        this.sFTPurl = sURL;
                                    }
                                    else
                                    {
                                        txtFTPURL.Text = sURL;
                                        this.sFTPurl = sURL;
                                    }
                                }
                                // The port is read for local restores too, so a key file without
                                // FTPPort is rejected in either mode.
                                sFTPPort = strMethod = ReadStringFromVar("", "FTPPort", decOutput);
                                if (sFTPPort == null || sFTPPort == "")
                                {
                                    sFTPPort = strMethod = ReadStringFromVar("", "FTPPort", decOutput);
                                    if (sFTPPort == null || sFTPPort == "")
                                    {
                                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg58", "Key File does not have Account Information, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return false;
                                    }
                                    this.sFTPport = sFTPPort;
                                }
                                else
                                {
                                    txtFTPPort.Text = sFTPPort;
                                    this.sFTPport = sFTPPort;
                                }

                                // Reaching this line is the only way the result becomes true.
                                cancelled = true;
                            }
                            else
                            {
                                // An empty decoded text is treated as an invalid key file, the
                                // same as a failed decryption below.
                                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg54", "Key File not valid, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                cancelled = false;
                            }
                        }
                        else
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg54", "Key File not valid, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            cancelled = false;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Any RBRecovery still running is ended before the error is shown; a
                            // failure to end one is only logged.
                            foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName("RBRecovery"))
                            {
                                proc.Kill();
                            }
                        }
                        catch (Exception ex)
                        {
                            rbManager.WriteLog("Error in kill rbackup.exe. Err : " + ex.Message.ToString(), 0);
                        }
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg59", "Error in reading Key File, Please reinstall the application and try again."), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg60", "Key File(recovery.dat) doesn't exist in this location, Please select a different folder"), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtWebKeyLocation.Text = "";
                    return false;
                }
            }
            catch (Exception ex)
            {
                string sExMsg = ex.Message;
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Error in ReadKeyFile(). Err -- " + sExMsg, 0);
                }
                try
                {
                    // An exception whose message is exactly this text also starts RBRecovery.exe
                    // by full path, but the method still returns false because the result was
                    // never set.
                    if (sExMsg == "The system cannot find the file specified")
                    {
                        startPath = Path.GetDirectoryName(Application.ExecutablePath);
                        if (Manager.sCommArg == "DR")
                        {
                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("Process.Start()16...", 0);
                            }
                            System.Diagnostics.Process.Start(rbManager.AppendBS(startPath) + "RBRecovery.exe", strFile + "$$$" + Manager.sCommArg);
                        }
                        else
                        {
                            if (Manager.bsDRLog)
                            {
                                rbManager.WriteLog("Process.Start()17...", 0);
                            }
                            System.Diagnostics.Process.Start(rbManager.AppendBS(startPath) + "RBRecovery.exe", strFile);
                        }
                        if (Manager.bsDRLog)
                        {
                            rbManager.WriteLog("Process.End()18...", 0);
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // The error dialog for a failed launch appears only when bsDRLog is set;
                    // otherwise the failure passes without a message.
                    if (Manager.bsDRLog)
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg59", "Error in reading Key File, Please reinstall the application and try again."), getcultureText(rbManager.langfile, "DR", "sMsg55", "Key File"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        rbManager.WriteLog("Error in ReadKeyFile()... Err -- " + ex2.Message.ToString(), 0);
                    }
                }
            }
            // Get_DBType_DR runs only on the success path, with the current bLocalRestore.
            if (cancelled)
            {
                Get_DBType_DR(bLocalRestore);
            }
            return cancelled;
        }
    }
}
