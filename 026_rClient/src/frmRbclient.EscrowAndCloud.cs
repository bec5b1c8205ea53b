/*
 * Builds and writes recovery material for the backup account, and keeps cloud token files in step
 * with the database. CreateEscrow builds an escrow text from the current Preferences, can encrypt
 * it next to the client database and fills PrintFormInformation. Depending on iKeyGen, it then
 * offers or runs CreateRecoveryDisk and shows the print form. CreateRecoveryDisk writes a
 * settings-and-contact text and a hex key file, encrypts them into a folder the user picks, and
 * keeps asking to retry while encryption fails. The Gdrive methods copy token JSON from files
 * under the startup folder's Json directory into the CloudDrive table (GetGdriveInfo,
 * SaveGdriveInfo) and rebuild those files from the table (WriteGdriveInfo, CreateJsonFile). The
 * remaining members load active ErrorHandling rows into a shared static list, blink an alert
 * picture on a timer from an INI flag, and open the threats and OneDrive dialogs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using RBSysLibNet82;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// Static, so every form instance and any other reader sees the same rows.
        /// get_ErrorHandling_Info clears and refills it, and an empty list after a load sets
        /// Global.EH_DATA_EXIST to false.
        /// </summary>
        public static List<ErrorHandling_Info> lstErrorHandling_Info = new List<ErrorHandling_Info>();

        /// <summary>
        /// Key string that CreateRecoveryDisk uses for the recovery.dsk output: passed as is to
        /// FileEncrypt for method 0, or hex-encoded with String2Hex for EncryptFile for methods 2
        /// and up.
        /// </summary>
        private static string ENCRYPT_PW_PLAINTEXT = "<RECOVERY_FILE_PASSWORD>";

        /// <summary>
        /// Returns bWrite, which is true only when the default iKeyGen branch runs or
        /// CreateRecoveryDisk returns true. The key written into every output comes from
        /// Preferences.EncryptPW, trimmed. iKeyGen 1 and 2 also set EncryptionChange to True in the
        /// registry before prompting.
        /// </summary>
        internal bool CreateEscrow(string sEncryptPW, int iKeyGen = 0)
        {
            string sASC = string.Empty;

            string sEncryptCode = string.Empty;

            string sRecoveryText = "";

            bool bWrite = false;

            string sData = "";

            string sKEY = "";

            string sEncryptedFile = "";

            // Passed by ref as the first argument of EncryptFile, the slot that CreateRecoveryDisk
            // fills with its sEncryptionMethod value.
            short hCrypSys = 2;

            // bEncrypt and bFileOut are only passed by ref to EncryptFile, which is why they are
            // locals rather than literals.
            bool bEncrypt = true;

            bool bFileOut = true;

            string strPrintForm = string.Empty;

            string strBackupDone = string.Empty;

            string strTitle = string.Empty;

            try
            {
                Logs.WriteLog("calling CreateEscrow...", 0, 0);
                // The trimmed key is reused for the ASCII line, the hex line and the print form,
                // so all three show the same value.
                sEncryptCode = Preferences.EncryptPW.Trim();
                sASC = RKey.String2Hex(sEncryptCode);
                // Each line is "Label:  value" with two spaces after the colon. Values come
                // straight from Preferences, trimmed, with no N/A substitution here.
                sRecoveryText = "--- Escrow Information --- (10.0)" + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Username:  " + Preferences.FTPLogin.Trim() + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Password:  " + Preferences.FTPPassword.Trim() + Environment.NewLine;
                sRecoveryText = sRecoveryText + "AccountGroup:  " + Preferences.Authentication.Trim() + Environment.NewLine;
                sRecoveryText = sRecoveryText + "BackupServer:  " + Preferences.ServerURL.Trim() + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Port Number:  " + Preferences.FTPPort.Trim() + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Encryption Method:  " + Global.strEncryptionMethodName + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Encryption Key (ASCII):  " + sEncryptCode + Environment.NewLine;
                sRecoveryText = sRecoveryText + "Encryption Key (HEX):  " + sASC + Environment.NewLine;
                // DateTime.Now concatenated into a string uses the current culture's default date
                // and time format.
                sRecoveryText = sRecoveryText + "Date & Time:  " + DateTime.Now + Environment.NewLine;
                // Recover.clr in the client database folder; CreateRecoveryDisk uses the same path
                // as its plaintext staging file, so each method replaces whatever the other left
                // there.
                string sWrite = Common.AppendBS(Global.ClientDB) + "Recover.clr";
                try
                {
                    // An older file is removed first; a failed delete is ignored because
                    // WriteAllText below overwrites the file anyway.
                    if (System.IO.File.Exists(sWrite))
                    {
                        System.IO.File.Delete(sWrite);
                    }
                }
                catch (Exception)
                {
                }
                // The escrow file is written only when KeyEscrow is on and Common.Switch(20) is
                // false. The print form data and the iKeyGen handling below run either way.
                if (Global.KeyEscrow && !Common.Switch(20))
                {
                    System.IO.File.WriteAllText(sWrite, sRecoveryText);
                    // Encryption is attempted only after confirming that the plaintext file was
                    // actually created.
                    if (System.IO.File.Exists(sWrite))
                    {
                        sData = "<ESCROW_KEY>";
                        sEncryptedFile = Common.AppendBS(Global.ClientDB) + "escrow.dat";
                        try
                        {
                            if (System.IO.File.Exists(sEncryptedFile))
                            {
                                // Clears the previous escrow.dat so a stale copy cannot remain if
                                // EncryptFile fails without writing output.
                                System.IO.File.Delete(sEncryptedFile);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The fixed escrow key is hex-encoded with Reg_String2Hex before it is
                        // handed to EncryptFile.
                        sKEY = RKey.Reg_String2Hex(sData);
                        // Encrypts Recover.clr into escrow.dat. Every argument is passed by ref,
                        // so each must be a local variable of the exact type.
                        bool bEncryptFile = rb_SYSLIBNET82.EncryptFile(ref hCrypSys, ref sWrite, ref sEncryptedFile, ref bFileOut, ref sKEY, ref bEncrypt);
                        // The plaintext Recover.clr is deleted only on the failure path, and an
                        // error in that delete is swallowed.
                        if (!bEncryptFile)
                        {
                            try
                            {
                                System.IO.File.Delete(sWrite);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Registry value ShowPrintForm, default "True". The branches below compare it
                // case-insensitively to decide whether frm_Printform is shown.
                strPrintForm = r_KEY.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "ShowPrintForm", "True");
                try
                {
                    string sMethod2 = "";
                    // RetailVersion 1 forces the AES 128-bit label whatever EncryptMethod holds.
                    // Otherwise values 0 and 2–7 pick a label, for example 3 gives "TDES
                    // [Triple-DES]". Value 1 or anything outside that range leaves sMethod2 empty.
                    if (Global.RetailVersion == 1)
                    {
                        sMethod2 = "AES [128-bit]";
                    }
                    else
                    {
                        if (Preferences.EncryptMethod.ToString() == "0")
                        {
                            sMethod2 = "DES [8.2 Compatible]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "2")
                        {
                            sMethod2 = "DES [8.3 Standard]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "3")
                        {
                            sMethod2 = "TDES [Triple-DES]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "4")
                        {
                            sMethod2 = "Blowfish [Variable-Key]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "5")
                        {
                            sMethod2 = "AES [128-bit]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "6")
                        {
                            sMethod2 = "AES [192-bit]";
                        }
                        else if (Preferences.EncryptMethod.ToString() == "7")
                        {
                            sMethod2 = "AES 256-bit [Most Secure but slowest]";
                        }
                    }
                    // Stores the label globally even when it is empty; the print form field below
                    // shows N/A in that case.
                    Global.strEncryptionMethod = sMethod2;
                    // Null or empty preference values appear on the print form as "N/A".
                    PrintFormInformation.UserName = (!string.IsNullOrEmpty(Preferences.FTPLogin) ? Preferences.FTPLogin : "N/A");
                    PrintFormInformation.Password = (!string.IsNullOrEmpty(Preferences.FTPPassword) ? Preferences.FTPPassword : "N/A");
                    PrintFormInformation.EncryptionKeyAscii = (!string.IsNullOrEmpty(Preferences.EncryptPW) ? Preferences.EncryptPW : "N/A");
                    // This assignment overrides the previous one, so the form shows the trimmed
                    // key, which may be empty, rather than N/A.
                    PrintFormInformation.EncryptionKeyAscii = sEncryptCode;
                    PrintFormInformation.EncryptionKeyHex = RKey.String2Hex(Preferences.EncryptPW);
                    // Likewise the hex field ends up as the hex of the trimmed key computed at the
                    // start.
                    PrintFormInformation.EncryptionKeyHex = sASC;
                    PrintFormInformation.AccountGroup = (!string.IsNullOrEmpty(Preferences.Authentication) ? Preferences.Authentication : "N/A");
                    PrintFormInformation.EncryptionMethod = (!string.IsNullOrEmpty(sMethod2) ? sMethod2 : "N/A");
                    try
                    {
                        // Date, ten spaces, then 12-hour time with AM/PM. In .NET custom formats
                        // "/" and ":" are culture separators, so the exact characters can vary.
                        // The fallback uses the culture's default format.
                        PrintFormInformation.DateAndTime = DateTime.Now.ToString("MM/dd/yyyy") + "          " + DateTime.Now.ToString("hh:mm:ss tt");
                    }
                    catch (Exception)
                    {
                        PrintFormInformation.DateAndTime = DateTime.Now.ToString();
                    }
                }
                catch
                {
                }
                // iKeyGen chooses the follow-up: 1 prompts for a key file, 2 prompts and may show
                // the print form, 3 writes without asking, and any other value, including the
                // default 0, just returns true.
                switch (iKeyGen)
                {
                    case 1:
                        r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "EncryptionChange", "True");
                        strTitle = ini_File.IniReadValue("Preferences", "strMSG38", "Please ensure your data encryption key is protected by") + Common.Chr(32) + "\n\r";
                        strTitle = ini_File.IniReadValue("Preferences", "strMSG39", "creating a Key File and storing it in a safe place.") + "\n\r\n\r";
                        strTitle = strTitle + Common.Chr(32) + ini_File.IniReadValue("Preferences", "strMSG40", "Would you like to create an emergency Key File containing this key?") + Common.Chr(32) + "\n\r\n\r" + ini_File.IniReadValue("Preferences", "strMSG41", "(Highly Recommended)");
                        // When pfonly is set, no prompt appears. A Yes answer runs
                        // CreateRecoveryDisk; this case never shows the print form.
                        if (!Global.pfonly && MessageBox.Show(strTitle, ini_File.IniReadValue("Preferences", "strMSG42", "Create Key File"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            bWrite = CreateRecoveryDisk();
                        }
                        break;
                    case 2:
                        // Case 2 marks the encryption change in the registry, just as case 1 does.
                        r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "EncryptionChange", "True");

                        if (!Global.bLoadCustom)
                        {
                            strTitle = ini_File.IniReadValue("Preferences", "strMSG43", "Your encryption key or other settings have been changed.");
                            strTitle = strTitle + Common.Chr(32) + ini_File.IniReadValue("Preferences", "strMSG44", "Would you like to create an updated emergency Key File?");
                            strBackupDone = ini_File.IniReadValue("Preferences", "strMSG42", "Create Key File");
                        }
                        else
                        {
                            strTitle = ini_File.IniReadValue("Preferences", "strMSG43", "Your encryption key or other settings have been changed.");
                            strTitle = strTitle + Common.Chr(32) + ini_File.IniReadValue("Preferences", "strMSG44", "Would you like to create an updated emergency Key File?");
                            strBackupDone = ini_File.IniReadValue("Preferences", "strMSG42", "Create Key File");
                        }
                        // pfonly is a bool, so this string test is true exactly when it is false.
                        // On every path through case 2, the print form opens modally whenever
                        // ShowPrintForm is true, whatever the user answers.
                        if (Global.pfonly.ToString().ToLower() == "false")
                        {
                            if (MessageBox.Show(strTitle, strBackupDone, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                bWrite = CreateRecoveryDisk();
                                if (strPrintForm.ToLower() == "true")
                                {
                                    frm_Printform.ShowInTaskbar = false;
                                    frm_Printform.ShowDialog();
                                }
                            }
                            else
                            {
                                if (strPrintForm.ToLower() == "true")
                                {
                                    frm_Printform.ShowInTaskbar = false;
                                    frm_Printform.ShowDialog();
                                }
                            }
                        }
                        else
                        {
                            if (strPrintForm.ToLower() == "true")
                            {
                                frm_Printform.ShowInTaskbar = false;
                                frm_Printform.ShowDialog();
                            }
                        }
                        break;
                    case 3:
                        // Case 3 writes the recovery files without asking unless pfonly is set,
                        // and then shows the print form if enabled.
                        if (!Global.pfonly)
                        {
                            bWrite = CreateRecoveryDisk();
                        }
                        if (strPrintForm.ToLower() == "true")
                        {
                            frm_Printform.ShowInTaskbar = false;
                            frm_Printform.ShowDialog();
                        }
                        break;
                    default:
                        // Any iKeyGen outside 1–3 reports success without touching the registry or
                        // showing any dialog.
                        bWrite = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the method still returns whatever bWrite held when
                // the exception was thrown.
                Logs.WriteLog("Excp(CreateEscrow()) Ex: " + ex.Message, 0, 0);
            }
            return bWrite;
        }

        /// <summary>
        /// Builds the recovery text, asks for a destination folder and writes Recover.clr and
        /// recover.dsk to the client database folder. It then encrypts them into recovery.dat and
        /// recovery.dsk in the chosen folder. Returns true only after the success message; cancel,
        /// failure or an exception return false. The output paths come from the chosen folder.
        /// </summary>
        private bool CreateRecoveryDisk(string sRecoveryFile = "A:/Recovery.dat", string sRecoveryDsk = "A:/recovery.dsk")
        {
            string sStatus2 = string.Empty;

            string sText3 = string.Empty;

            string sFolderPath2 = string.Empty;

            string sRecover2 = string.Empty;

            string sSource2 = string.Empty;

            string sFileName = string.Empty;

            string strRecoveryFile = string.Empty;

            string strTitle2 = string.Empty;

            int iSpaceCount = 0;

            bool bValid = false;

            int ErrorCode = 0;

            aes256encryptdecrypt aes_cator = null;

            long lngRet = 0L;

            int iEncryptionMethod = 0;

            bool bEncrypt = true;

            bool bFileOut = true;

            string sKey = "";
            string sRecovery = "";
            short sEncryptionMethod = 0;
            // Hex of the trimmed encryption key; it is written as Encryptpw and is the only
            // content of recover.dsk.
            sSource2 = Preferences.EncryptPW.Trim();
            sRecover2 = RKey.String2Hex(sSource2);
            // sSource2 is reused for "Firstname Lastname". Because a space is always inserted, the
            // first space found may lie inside Firstname. The Left/Mid arithmetic assumes a
            // 1-based position: for "A B" a position of 2 gives Left 1 = "A" and Mid from 3 = "B".
            // An empty Firstname gives position 1, FirstName "" and LastName set to the whole last
            // name.
            sSource2 = Preferences.Firstname + Common.Chr(32) + Preferences.Lastname;
            iSpaceCount = Common.Instr(sSource2, " ");
            try
            {
                if (iSpaceCount > 0)
                {
                    sText3 = "FirstName=" + Common.Left(sSource2, iSpaceCount - 1) + Environment.NewLine;
                    sText3 = sText3 + "LastName=" + Common.Mid(sSource2, iSpaceCount + 1) + Environment.NewLine;
                }
                else
                {
                    sText3 = "FirstName=" + sSource2 + Environment.NewLine;
                }
                sText3 = sText3 + "Company=" + Preferences.Company.Trim() + Environment.NewLine;
                sText3 = sText3 + "Address1=" + Preferences.Address1.Trim() + Environment.NewLine;
                sText3 = sText3 + "Address2=" + Preferences.Address2.Trim() + Environment.NewLine;
                sText3 = sText3 + "City=" + Preferences.City.Trim() + Environment.NewLine;
                sText3 = sText3 + "State=" + Preferences.State.Trim() + Environment.NewLine;
                sText3 = sText3 + "PostalCode=" + Preferences.ZipCode.Trim() + Environment.NewLine;
                sText3 = sText3 + "Country=" + Preferences.Country.Trim() + Environment.NewLine;
                sText3 = sText3 + "Telephone=" + Preferences.Telephone.Trim() + Environment.NewLine;
                sText3 = sText3 + "FAX=" + Preferences.Fax.Trim() + Environment.NewLine;
                // "END" closes the contact block. At 374 this block is appended after the settings
                // block, so the file holds the settings first and then the contact details.
                sText3 = sText3 + "Email=" + Preferences.EMail.Trim() + Environment.NewLine + "END" + Environment.NewLine;
                // Settings are written as Key=value lines, with booleans as T or F.
                sStatus2 += "Username=" + Preferences.FTPLogin.Trim() + Environment.NewLine;
                sStatus2 += "Password=" + Preferences.FTPPassword.Trim() + Environment.NewLine;
                sStatus2 += "DUNUser=" + Preferences.UserLogIn.Trim() + Environment.NewLine;
                sStatus2 += "DUNpw=" + Preferences.UserPassword.Trim() + Environment.NewLine;
                sStatus2 += "Encryptpw=" + sRecover2 + Environment.NewLine;
                sStatus2 = (!Preferences.Advanced) ? (sStatus2 + "CkAdvanced=F" + Environment.NewLine) : (sStatus2 + "CkAdvanced=T" + Environment.NewLine);
                sStatus2 = (!Preferences.AutoRun) ? (sStatus2 + "Autorun=F" + Environment.NewLine) : (sStatus2 + "Autorun=T" + Environment.NewLine);
                sStatus2 = (!Preferences.AutoFilter) ? (sStatus2 + "AutoFilter=F" + Environment.NewLine) : (sStatus2 + "AutoFilter=T" + Environment.NewLine);
                sStatus2 = (!Preferences.UsePrefix) ? (sStatus2 + "UsePrefix=F" + Environment.NewLine) : (sStatus2 + "UsePrefix=T" + Environment.NewLine);
                sStatus2 = (!Preferences.UseAreacode) ? (sStatus2 + "UseAreaCode=F" + Environment.NewLine) : (sStatus2 + "UseAreaCode=T" + Environment.NewLine);
                // An empty or blank prefix or area code is written as N/A rather than left empty.
                if (string.IsNullOrEmpty(Preferences.Prefix.Trim()))
                {
                    sStatus2 += "TxtPrefix=N/A" + Environment.NewLine;
                }
                else
                {
                    sStatus2 = sStatus2 + "TxtPrefix=" + Preferences.Prefix.Trim() + Environment.NewLine;
                }
                if (string.IsNullOrEmpty(Preferences.Areacode.Trim()))
                {
                    sStatus2 += "TxtAreacode=N/A" + Environment.NewLine;
                }
                else
                {
                    sStatus2 = sStatus2 + "TxtAreacode=" + Preferences.Areacode.Trim() + Environment.NewLine;
                }
                // ConnectMethod is always written as 2, whatever the current settings are.
                sStatus2 = sStatus2 + "ConnectMethod=" + 2 + Environment.NewLine;
                sStatus2 = sStatus2 + "EncryptMethod=" + Preferences.EncryptMethod + Environment.NewLine;
                // The numeric method chooses the recovery.dsk handling in the loop below.
                iEncryptionMethod = Preferences.EncryptMethod;
                sStatus2 = sStatus2 + "ServerURL=" + Preferences.ServerURL.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "FTPURL=" + Preferences.FTPURL.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "ServerDialUp1=" + Preferences.DialUp1.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "ServerDialUp2=" + Preferences.DialUp2.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "TempPath=" + Preferences.TempPath.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "Timeout=" + Preferences.Timeout + Environment.NewLine;
                sStatus2 = sStatus2 + "ModemType=" + Preferences.Modem.Trim() + Environment.NewLine;
                // ModemType and ModemName both come from Preferences.Modem.
                sStatus2 = sStatus2 + "ModemName=" + Preferences.Modem.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "EntryName=" + Preferences.EntryName.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "FTPPort=" + Preferences.FTPPort.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "OverRidePW=" + Preferences.OverridePW.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "Auth=" + Preferences.Authentication.Trim() + Environment.NewLine;
                sStatus2 = sStatus2 + "ClientDBPath=" + Global.ClientDB + Environment.NewLine;
                sStatus2 = (!Global.AlwaysSave) ? (sStatus2 + "SaveCat=F" + Environment.NewLine) : (sStatus2 + "SaveCat=T" + Environment.NewLine);
                sStatus2 = sStatus2 + "RestoreFolder=" + Global.RestoreFolder + Environment.NewLine;
                sStatus2 = sStatus2 + "RestoreMethod=" + Global.RestoreMethod + Environment.NewLine;
                sStatus2 = (!Global.RestoreStruct) ? (sStatus2 + "RestoreStruct=F" + Environment.NewLine) : (sStatus2 + "RestoreStruct=T" + Environment.NewLine);
                sStatus2 = sStatus2 + "MultiPhones=" + Global.MultiPhones + Environment.NewLine;
                sStatus2 = sStatus2 + "DUNIPAddr=" + Global.DUNIpAddress + Environment.NewLine;
                sStatus2 = sStatus2 + "DUNIPPrefix=" + Global.DUNIpPrefix + Environment.NewLine;
                sStatus2 = sStatus2 + "DUNRedialMin=" + Global.DUNRedialMinutes + Environment.NewLine;
                sStatus2 = sStatus2 + "ISPPhoneBook=" + Global.RasphonePBK + Environment.NewLine;
                sStatus2 = sStatus2 + "ISPEntry=" + Global.ISPEntry + Environment.NewLine;
                if (Global.QuietMode)
                {
                    sStatus2 = sStatus2 + "QuietMode=T" + Environment.NewLine;
                }
                else
                {
                    sStatus2 = sStatus2 + "QuietMode=F" + Environment.NewLine;
                }
                sStatus2 = sStatus2 + "UsePassive=F" + Environment.NewLine;
                sStatus2 = sStatus2 + "FirewallType=" + Global.Firewall + Environment.NewLine;
                sStatus2 = sStatus2 + "FirewallHost=" + Global.FWHost + Environment.NewLine;
                sStatus2 = sStatus2 + "FirewallLogin=" + Global.FWLogin + Environment.NewLine;
                sStatus2 = sStatus2 + "FirewallPassword=" + Global.FWPass + Environment.NewLine;
                sStatus2 = sStatus2 + "FirewallPort=" + Global.FWPort + Environment.NewLine;
                // The whole text is built before the folder prompt. A cancelled or empty choice
                // returns false before any file is written.
                sFolderPath2 = Common.BrowseFolderDialog("Create Recovery File");
                sRecovery = sStatus2 + sText3;
                if (string.IsNullOrEmpty(sFolderPath2))
                {
                    return false;
                }
                // recover.dsk is staged in the client database folder and copied or encrypted to
                // recovery.dsk in the chosen folder.
                sSource2 = Common.AppendBS(Global.ClientDB) + "recover.dsk";
                strRecoveryFile = Common.AppendBS(sFolderPath2) + "recovery.dsk";
                sFileName = Common.AppendBS(Global.ClientDB) + "Recover.clr";
                try
                {
                    if (System.IO.File.Exists(sFileName))
                    {
                        System.IO.File.Delete(sFileName);
                    }
                }
                catch (Exception)
                {
                }
                // Plaintext Recover.clr holding settings plus contact text; it is the source for
                // the AES-encrypted recovery.dat.
                System.IO.File.WriteAllText(sFileName, sRecovery);
                try
                {
                    if (System.IO.File.Exists(sSource2))
                    {
                        System.IO.File.Delete(sSource2);
                    }
                }
                catch (Exception)
                {
                }
                // recover.dsk holds only the hex key followed by a newline.
                System.IO.File.WriteAllText(sSource2, sRecover2 + Environment.NewLine);
                sKey = "<RECOVERY_FILE_KEY>";
                // From here on sFolderPath2 is the recovery.dat output path. The existence check
                // and the success message below use it.
                sFolderPath2 = Common.AppendBS(sFolderPath2) + "recovery.dat";
                bValid = false;
                aes_cator = new aes256encryptdecrypt();
                // The loop repeats only through the retry branch. Every success path returns true
                // or breaks, and breaks fall through to return false.
                do
                {
                    // AES-encrypts Recover.clr into recovery.dat with the fixed key. Failure sets
                    // ErrorCode 14, which leads to the retry prompt.
                    bool bEncrypted = aes_cator.FileEncrypt(sFileName, sFolderPath2, sKey);
                    if (bEncrypted)
                    {
                        ErrorCode = 0;
                    }
                    else
                    {
                        ErrorCode = 14;
                    }
                    // Method number minus 2, passed to EncryptFile; for example EncryptMethod 5
                    // gives 3. For methods 0 and 1 the value is negative, but those cases do not
                    // use it.
                    sEncryptionMethod = Convert.ToInt16(iEncryptionMethod - 2);
                    switch (iEncryptionMethod)
                    {
                        // Method 0 encrypts recover.dsk with FileEncrypt, and a success resets
                        // ErrorCode to 0 even if the recovery.dat step had failed.
                        case 0:
                            bEncrypted = aes_cator.FileEncrypt(sSource2, strRecoveryFile, ENCRYPT_PW_PLAINTEXT);
                            if (bEncrypted)
                            {
                                ErrorCode = 0;
                            }
                            break;
                        case 1:
                            // Method 1 copies recover.dsk unencrypted; lngRet holds CopyFile's
                            // return value.
                            lngRet = CopyFile(sSource2, strRecoveryFile, false);
                            break;
                        default:
                            // Methods 2 and up encrypt recover.dsk with EncryptFile under the hex
                            // form of the fixed key; the bool result is not used.
                            string sKEY = RKey.String2Hex(ENCRYPT_PW_PLAINTEXT);
                            bool bEncryptFile = rb_SYSLIBNET82.EncryptFile(ref sEncryptionMethod, ref sSource2, ref strRecoveryFile, ref bFileOut, ref sKEY, ref bEncrypt);
                            break;
                    }
                    // sRecovery is reused as the recovery.dsk path shown in the message. lngRet
                    // changes only in case 1, so the other methods always show the path.
                    sRecovery = ((lngRet == 0L) ? strRecoveryFile : string.Empty);
                    if (ErrorCode == 0)
                    {
                        bValid = true;
                        try
                        {
                            // Removes the plaintext Recover.clr once encryption succeeded, through
                            // the Delimon File API rather than System.IO.
                            Delimon.Win32.IO.File.Delete(sFileName);
                            // A missing recovery.dat gives a warning, then the break below leaves
                            // the loop and the method returns false.
                            if (!System.IO.File.Exists(sFolderPath2))
                            {
                                MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG45", "Emergency Recovery File Wasn't Written as Expected"), ini_File.IniReadValue("Preferences", "strMSG42", "Create Key File"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                strTitle2 = ini_File.IniReadValue("Preferences", "strMSG46", "Please note: Disaster Recovery cannot be used until after") + Common.Chr(32) + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG47", "the first backup subsequent to a key change.") + Environment.NewLine + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG48", "You may use disaster recovery anytime after your next backup.") + Environment.NewLine + Environment.NewLine;
                                // A destination on drive A: gets the remove-the-disk wording; any
                                // other destination lists both output paths.
                                if (Common.Left(sFolderPath2, 2) == "A:")
                                {
                                    strTitle2 += ini_File.IniReadValue("Preferences", "strMSG49", "Please remove your Emergency Recovery Disk From Drive A:") + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG50", "and store it in a safe location.");
                                }
                                else
                                {
                                    strTitle2 += ini_File.IniReadValue("Preferences", "strMSG51", "The Emergency Recovery File(s) are located at:") + Environment.NewLine + Environment.NewLine + sFolderPath2 + Environment.NewLine + Environment.NewLine + Environment.NewLine + sRecovery + Environment.NewLine + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG52", "Please copy or move these file(s) to a protected location.");
                                }
                                MessageBox.Show(strTitle2, ini_File.IniReadValue("Preferences", "strMSG42", "Create Key File"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                // The only path that returns true.
                                return true;
                            }
                            break;
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Only error codes 13 and 14 lead to the retry prompt; in this method only
                        // 14 is ever set on failure.
                        if (ErrorCode != 14 && ErrorCode != 13)
                        {
                            break;
                        }
                        string strPrompt = ini_File.IniReadValue("Preferences", "strMSG53", "Unable to Create Recovery Key File,") + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG54", "please check to be sure it's inserted and formatted,") + Common.Chr(32) + Environment.NewLine + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG55", "Try Again? (Y/N)") + Environment.NewLine + Environment.NewLine + ini_File.IniReadValue("Preferences", "strMSG56");
                        // No redirects recovery.dat to the application startup folder and loops
                        // again; Yes retries the same path. Either way, Recover.clr is still
                        // present because it is deleted only after success.
                        if (MessageBox.Show(strPrompt, Global.ProductName + ini_File.IniReadValue("Preferences", "strMSG42"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            sFolderPath2 = Common.AppendBS(System.Windows.Forms.Application.StartupPath) + "Recovery.dat";
                        }
                        else
                        {
                            bValid = false;
                        }
                    }
                }
                while (!bValid);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(CreateRecoveryDisk())-Ex: " + ex.Message, 0, 0);
            }
            return false;
        }

        /// <summary>
        /// For every CloudDrive row with CloudType 2, builds the per-cloud token folder and hands
        /// it to SaveGdriveInfo. A null CloudID becomes an empty string, Convert.ToInt32("")
        /// throws, and the outer catch then skips all remaining rows.
        /// </summary>
        public void GetGdriveInfo()
        {
            string strSQLStatement = "";
            string sJsonFilePath = "";
            string sCloudID = "";
            DataTable objDataTable = new DataTable();
            try
            {
                strSQLStatement = "SELECT [CloudID], [GDriveJsonFile], [GDriveJsonText] FROM [CloudDrive] WHERE [CloudType] = 2";
                objDataTable = objDB.get_Data(strSQLStatement);
                if (objDataTable != null)
                {
                    if (objDataTable.Rows.Count > 0)
                    {
                        for (int intIdx = 0; intIdx < objDataTable.Rows.Count; intIdx++)
                        {
                            sCloudID = ((objDataTable.Rows[intIdx]["CloudID"] != DBNull.Value) ? Convert.ToString(objDataTable.Rows[intIdx]["CloudID"]) : string.Empty);
                            // The path is a directory named "<CloudID>_token.json" under the
                            // startup folder's Json directory, with AppendBS applied to each
                            // segment; CreateJsonFile builds the same folder.
                            sJsonFilePath = Common.AppendBS(Application.StartupPath) + Common.AppendBS("Json") + Common.AppendBS(sCloudID + "_token.json");
                            SaveGdriveInfo(sJsonFilePath, Convert.ToInt32(sCloudID));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(GetGdriveInfo()): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Stores each file in the folder into the CloudDrive row for CloudID: file name into
        /// GDriveJsonFile and first line into GDriveJsonText. With several files, each update
        /// replaces the last, so the last file enumerated wins. A missing folder does nothing.
        /// </summary>
        public void SaveGdriveInfo(string sFolderPath, int CloudID)
        {
            string sSQLStatement = "";
            string sJsonFile = "";
            string sJsonText = "";
            try
            {
                if (System.IO.Directory.Exists(sFolderPath))
                {
                    string[] files = System.IO.Directory.GetFiles(sFolderPath);
                    foreach (string sPath in files)
                    {
                        string[] sFileContent = System.IO.File.ReadAllLines(sPath); //Read file's line
                        sJsonFile = System.IO.Path.GetFileName(sPath);
                        // Only the first line is kept. An empty file makes index 0 throw, and the
                        // catch then skips the remaining files.
                        sJsonText = sFileContent[0].ToString();
                        // Single quotes are escaped with ReplaceSingleQuote. intDBType 1 uses N''
                        // Unicode literals and 0 plain ones. Any other value leaves the statement
                        // from the previous iteration, or empty on the first.
                        if (Global.intDBType == 0) sSQLStatement = "UPDATE [CloudDrive] SET [GDriveJsonFile] = '" + Common.ReplaceSingleQuote(sJsonFile) + "', [GDriveJsonText] =  '" + Common.ReplaceSingleQuote(sJsonText) + "'  WHERE [CloudID] = " + CloudID + "";
                        else if (Global.intDBType == 1) sSQLStatement = "UPDATE [CloudDrive] SET [GDriveJsonFile] = N'" + Common.ReplaceSingleQuote(sJsonFile) + "', [GDriveJsonText] =  N'" + Common.ReplaceSingleQuote(sJsonText) + "'  WHERE [CloudID] = " + CloudID + "";
                        // update_Data's affected-row count decides whether the success or failure
                        // line is logged; 0 rows, for example an unknown CloudID, counts as
                        // failure.
                        if (objDB.update_Data(sSQLStatement) > 0)
                        {
                            Logs.WriteLog("SaveGdriveInfo - UPDATE - Success", 2, 0);
                        }
                        else
                        {
                            Logs.WriteLog("SaveGdriveInfo - UPDATE - Fail", 2, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SaveGdriveInfo()): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Reverse of GetGdriveInfo: recreates the token file for each CloudType 2 row, skipping
        /// rows whose file name, text or id is null or empty.
        /// </summary>
        public void WriteGdriveInfo()
        {
            string sJsonFile = "";
            string sJsonText = "";
            string strSQLStatement = "";
            string strCloudID = "";
            DataTable objDataTable = new DataTable();
            try
            {
                strSQLStatement = "SELECT [CloudID], [GDriveJsonFile], [GDriveJsonText] FROM [CloudDrive] WHERE [CloudType] = 2";
                objDataTable = objDB.get_Data(strSQLStatement);
                if (objDataTable != null)
                {
                    if (objDataTable.Rows.Count > 0)
                    {
                        for (int intIdx = 0; intIdx < objDataTable.Rows.Count; intIdx++)
                        {
                            sJsonFile = ((objDataTable.Rows[intIdx]["GDriveJsonFile"] != DBNull.Value) ? Convert.ToString(objDataTable.Rows[intIdx]["GDriveJsonFile"]) : string.Empty);
                            sJsonText = ((objDataTable.Rows[intIdx]["GDriveJsonText"] != DBNull.Value) ? Convert.ToString(objDataTable.Rows[intIdx]["GDriveJsonText"]) : string.Empty);
                            strCloudID = ((objDataTable.Rows[intIdx]["CloudID"] != DBNull.Value) ? Convert.ToString(objDataTable.Rows[intIdx]["CloudID"]) : string.Empty);
                            if (!string.IsNullOrEmpty(sJsonFile) && !string.IsNullOrEmpty(sJsonText) && !string.IsNullOrEmpty(strCloudID))
                            {
                                CreateJsonFile(sJsonFile, sJsonText, strCloudID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(WriteGdriveInfo()): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Writes sJsonText to a file named sJsonFile inside the "&lt;CloudID&gt;_token.json"
        /// folder, creating the folder if needed. An existing file is replaced. After a round trip
        /// through SaveGdriveInfo, the file holds only the first line that was stored.
        /// </summary>
        public void CreateJsonFile(string sJsonFile, string sJsonText, string CloudID)
        {
            string sFilePath = "";
            string sFolderPath = "";
            try
            {
                sFolderPath = Common.AppendBS(Application.StartupPath) + Common.AppendBS("Json") + Common.AppendBS(CloudID + "_token.json");
                try
                {
                    // Folder creation errors are swallowed; the existence check below then skips
                    // the write rather than letting it throw.
                    if (!System.IO.Directory.Exists(sFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(sFolderPath);
                    }
                }
                catch (Exception)
                {
                }
                if (System.IO.Directory.Exists(sFolderPath))
                {
                    sFilePath = Common.AppendBS(Application.StartupPath) + Common.AppendBS("Json") + Common.AppendBS(CloudID + "_token.json") + sJsonFile;
                    try
                    {
                        if (System.IO.File.Exists(sFilePath))
                        {
                            System.IO.File.Delete(sFilePath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    System.IO.File.WriteAllText(sFilePath, sJsonText);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(CreateJsonFile()): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Opens the OneDrive options dialog modally, passing the mode string to its constructor.
        /// Any exception is silently ignored.
        /// </summary>
        private void mnuOneDriveOptions_Click(object sender, EventArgs e)
        {
            try
            {
                frmOneDrive frm_OnedriveOption = new frmOneDrive("OneDriveOption");
                frm_OnedriveOption.ShowInTaskbar = false;
                frm_OnedriveOption.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the shared list with ErrorHandling rows that have Status 1, joined to SetNames
        /// for the set name. The list is cleared right after the query, so a null result leaves it
        /// empty. A conversion error part-way, such as DBNull in ID or DateStamp, leaves only the
        /// rows read so far.
        /// </summary>
        public void get_ErrorHandling_Info()
        {
            DataTable dt = new DataTable();
            try
            {
                Logs.WriteLog("calling get_ErrorHandling_Info()...", 0, 0);
                string sSQLStatement = "SELECT *, SetNames.Name FROM ErrorHandling E INNER JOIN SetNames ON E.SetNameID = SetNames.ID  WHERE [Status] = 1";
                dt = objDB.get_Data(sSQLStatement);
                lstErrorHandling_Info.Clear();
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        long iID = 0L;
                        // Placeholder value; it is replaced by each row's DateStamp before use.
                        DateTime dtDatestamp = DateTime.UtcNow;
                        long iSetNameID = 0L;
                        string sName = "";
                        string sErrMsg = "";
                        string sErrCode = "";
                        int iStatus = 0;
                        for (int iCtr = 0; iCtr < dt.Rows.Count; iCtr++)
                        {
                            iID = Convert.ToInt64(dt.Rows[iCtr]["ID"]);
                            dtDatestamp = Convert.ToDateTime(dt.Rows[iCtr]["DateStamp"]);
                            iSetNameID = Convert.ToInt64(dt.Rows[iCtr]["SetNameID"]);
                            sName = Convert.ToString(dt.Rows[iCtr]["Name"]);
                            sErrMsg = Convert.ToString(dt.Rows[iCtr]["ErrorMsg"]);
                            sErrCode = Convert.ToString(dt.Rows[iCtr]["ErrorCode"]);
                            iStatus = Convert.ToInt16(dt.Rows[iCtr]["Status"]);
                            // The row's DateStamp is passed as read from the database; it is not
                            // converted to UTC.
                            lstErrorHandling_Info.Add(new ErrorHandling_Info(iID, dtDatestamp, iSetNameID, sName, sErrMsg, sErrCode, iStatus));
                        }
                    }
                }
                try
                {
                    // Disposing the table inside its own try keeps a dispose error from reaching
                    // the outer catch log.
                    dt.Dispose();
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Error(get_ErrorHandling_Info) - " + ex.Message.ToString(), 0, 0);
            }
            dt = null;
            // This method only clears EH_DATA_EXIST; it never sets the flag to true.
            if (lstErrorHandling_Info.Count == 0)
            {
                Global.EH_DATA_EXIST = false;
            }
        }

        /// <summary>
        /// Sets Global.b_fromAVGBlink to true before opening the threats dialog, the same as the
        /// alert picture click; the menu path sets it to false.
        /// </summary>
        private void picBoxEH_Click(object sender, EventArgs e)
        {
            try
            {
                Global.b_fromAVGBlink = true;
                frmThreats frmThreatFrm = new frmThreats();
                frmThreatFrm.ShowInTaskbar = false;
                frmThreatFrm.ShowDialog();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Error(picBoxEH_Click) - " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Runs on each tick of the System.Timers timer, which can fire off the UI thread, so
        /// control changes go through BeginInvoke. Nothing happens unless ThreatEnabled is 1.
        /// </summary>
        private void tmrErrHandling_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                if (Preferences.ThreatEnabled == 1)
                {
                    // Reads NGClient/AVGBlink from BackupSetUp.ini in the client database folder
                    // on every tick, so an external change to the INI takes effect at the next
                    // tick.
                    INIFile ini_AVG_Blink = new INIFile(Common.AppendBS(Global.ClientDB) + "BackupSetUp.ini");
                    string strBlink = ini_AVG_Blink.IniReadValue("NGClient", "AVGBlink", "False");
                    if (strBlink.ToLower() == "true")
                        Global.Threat_DATA_EXIST = true;
                    else
                        Global.Threat_DATA_EXIST = false;

                    if (Global.Threat_DATA_EXIST)
                    {
                        // Flipping Visible once per tick makes the alert picture blink, with a
                        // period of two timer intervals.
                        this.BeginInvoke((Action)delegate
                        {
                            if (picBoxEH_Alert.Visible)
                                picBoxEH_Alert.Visible = false;
                            else
                                picBoxEH_Alert.Visible = true;

                        });
                    }
                    else
                    {
                        // When the flag is off, both pictures are hidden and EH_DATA_EXIST is
                        // cleared on the UI thread.
                        this.BeginInvoke((Action)delegate
                        {
                            picBoxEH.Visible = false;
                            picBoxEH_Alert.Visible = false;
                            Global.EH_DATA_EXIST = false;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches BeginInvoke's exception when the form's handle does not exist
                // yet or any more.
                Logs.WriteLog("Error(tmrErrHandling_Elapsed) - " + ex.Message.ToString(), 0, 0);
            }
        }

        private void picBoxEH_Alert_Click(object sender, EventArgs e)
        {
            try
            {
                // Same as picBoxEH_Click: marks the dialog as opened from the alert picture.
                Global.b_fromAVGBlink = true;
                frmThreats frmThreatFrm = new frmThreats();
                frmThreatFrm.ShowInTaskbar = false;
                frmThreatFrm.ShowDialog();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Error(picBoxEH_Alert_Click) - " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Opened from the menu, so the blink flag is false. The main window is minimized while the
        /// modal threats dialog is shown in the taskbar, and restored to Normal once it closes.
        /// </summary>
        private void mnuThreats_Click(object sender, EventArgs e)
        {
            try
            {
                Global.b_fromAVGBlink = false;
                base.WindowState = FormWindowState.Minimized;
                frmThreats frmThreatFrm = new frmThreats();
                frmThreatFrm.ShowInTaskbar = true;
                frmThreatFrm.ShowDialog();
                base.WindowState = FormWindowState.Normal;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the designer component container before the base form disposes itself.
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
