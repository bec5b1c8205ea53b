/*
 * Saves the preferences form into the Preferences table and rewrites stored file paths when a
 * temporary or plugin folder moves. SavePreferences gathers values from the form controls and the
 * shared rClient.Preferences object. It counts key-related changes through VerifyEncrypted and
 * VerifyPlain and writes one UPDATE whose boolean format depends on Global.intDBType. It then
 * reloads preferences and registry values before creating any escrow. The Change_TempPath_* and
 * ChangePluginPath methods create the new folder, read the affected rows, replace the old path
 * with the new one and write each row back. The Exchange methods rebuild Catalog file names around
 * an "exchange server" folder and store them through UpdateFilenameforExchangeServer.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
 
using System.Security.AccessControl;

namespace rClient
{
	public partial class frmpreferences : System.Windows.Forms.Form
	{
        // More Preferences Locks
        static string strlocks = "00000000000";
        /// <summary>
        /// Writes the whole Preferences row in one UPDATE and counts changes to key-related
        /// settings in NumChanges. Outside recovery, a first key makes a type 1 escrow and any counted
        /// change a type 2 escrow, after the data is reloaded. Returns true only once the UPDATE has reported at least one
        /// affected row. An exception is logged and the method returns whatever had been set by
        /// then.
        /// </summary>
        private bool SavePreferences(bool bRecovery = false, bool bSave = true)
		{
			string sql = string.Empty;
			string FName = string.Empty;
			string strSQL = string.Empty;
			bool blnsaveue = false;
            string Firstname = string.Empty;
            string Lastname = string.Empty;
            string company = string.Empty;
            string address1 = string.Empty;
            string address2 = string.Empty;
            string city = string.Empty;
            string state = string.Empty;
            string zipcode = string.Empty;
            string country = string.Empty;
            string telephone = string.Empty;
            string fax = string.Empty;
            string email = string.Empty;
            string advanced = string.Empty;
            string sAuto = string.Empty;
            string sAutoFilter = string.Empty;
            string howheard = string.Empty;
            string Prefix = string.Empty;
            bool useareacode = false;
            string sAreaCode = string.Empty;
            string userLogin = string.Empty;
            string userPassword = string.Empty;
            int encryptMethod = 0;
            bool bUsePrefix = false;
            int connectMethod = 0;
            int spacePos = 0;
            string entryName = string.Empty;
            string sModemName = string.Empty;
            int NumChanges = 0; 
            bool bFirstKey = false;

            try
			{
				// The full name is joined, trimmed and split again at its first space, so "Jean
				// Paul Smith" gives Firstname "Jean" and Lastname "Paul Smith"; the branches treat
				// spacePos as a 1-based position with 0 meaning no space.
				FName = (rClient.Preferences.Firstname + " " + rClient.Preferences.Lastname).Trim();
				spacePos = Common.Instr(FName, " ", 1);

				if (spacePos == 0)
				{
					// An empty name forces spacePos to 1, so Left takes zero characters and Mid
					// starts past the end, and both name parts come out empty.
					if (FName.Length == 0)
					{
						spacePos = 1;
						Firstname = Common.Left(FName, spacePos - 1);
						Lastname = Strings.Mid(FName, spacePos + 1);
					}
					else
					{
						// A single word with no space goes wholly to Firstname.
						Firstname = FName;
						Lastname = string.Empty;
					}
				}
				else
				{
					Firstname = Common.Left(FName, spacePos - 1);
                    Lastname = Strings.Mid(FName, spacePos + 1);
                }

				// Convert.ToInt32 throws on text such as "" or "abc"; the outer catch then logs
				// it, nothing is written, and the method returns false.
				Global.StoreNameChars = Convert.ToInt32(txtStoreNameChars.Text);
                company = rClient.Preferences.Company;
                address1 = rClient.Preferences.Address1;
                address2 = rClient.Preferences.Address2;
                city = rClient.Preferences.City;
                state = rClient.Preferences.State;
                zipcode = rClient.Preferences.ZipCode;
                country = rClient.Preferences.Country;
                telephone = rClient.Preferences.Telephone;
                fax = rClient.Preferences.Fax;
                email = rClient.Preferences.EMail;
                // Advanced is fixed at "True", so the Advanced column is always written as 1 or
                // 'True'.
                advanced = "True";
                sAuto = chkScheduleOnStartUp.Checked ? "True" : "False";
                sAutoFilter = rClient.Preferences.AutoFilter ? "True" : "False";
                // The HowHeard column takes Global.strLockFeature, not a value typed on the form.
                howheard = Global.strLockFeature;
                sModemName = Global.Modem;
                connectMethod = Global.ConnectMethod;

                // Counts one change on every save while prefix use is on, whatever the stored
                // value was before.
                if(rClient.Preferences.UsePrefix)
                    NumChanges++;

                if (rClient.Preferences.UsePrefix)
				{
					bUsePrefix = true;
					// With prefix use off, or with the box empty, Prefix falls through to "N/A",
					// which is what the Prefix column receives; turning prefix use off also clears
					// the in-memory Prefix.
					if (txtPrefix.Text.Length > 0)
						Prefix = txtPrefix.Text;
				}
				else
				{
					bUsePrefix = false;
                    rClient.Preferences.Prefix = null;
                }

				if (string.IsNullOrEmpty(Prefix))
					Prefix = "N/A";

				bUsePrefix = rClient.Preferences.UsePrefix;

				useareacode = false;
                sAreaCode = string.Empty;

				// Each credential is compared with its stored value before that value is replaced
				// by the encrypted form; swapping the two lines would compare the new value with
				// itself and count nothing.
				if (txtLogin.Text.Length > 0)
				{
					VerifyEncrypted(rClient.Preferences.FTPLogin, txtLogin.Text, ref NumChanges);
                    rClient.Preferences.FTPLogin = rClient.Common.EncryptAndCheck(txtLogin.Text);
				}

				if (txtEntryName.Text.Length > 0)
				{
					VerifyPlain(rClient.Preferences.EntryName, txtEntryName.Text, ref NumChanges);
					// The SQL writes this local plain value to EntryName, so an empty box writes
					// an empty string even though the in-memory EntryName is encrypted further
					// down.
					entryName = txtEntryName.Text;
				}

				if (txtPassword.Text.Length > 0)
				{
					VerifyEncrypted(rClient.Preferences.FTPPassword, txtPassword.Text, ref NumChanges);
                    rClient.Preferences.FTPPassword = rClient.Common.EncryptAndCheck(txtPassword.Text);
                }

                // A null SelectedValue converts to 0, which counts as a change unless the stored
                // method is also 0.
                encryptMethod = Convert.ToInt32(cmbencryptmethod.SelectedValue);
                if (encryptMethod != rClient.Preferences.EncryptMethod)
                    NumChanges++;
            
				rClient.Preferences.EncryptMethod = encryptMethod;

				// With the box empty, the stored ServerURL is neither checked nor replaced and is
				// written back unchanged.
				if (txtBackupServerURL.Text.Length > 0)
				{
					VerifyEncrypted(rClient.Preferences.ServerURL, txtBackupServerURL.Text, ref NumChanges);
                    rClient.Preferences.ServerURL = rClient.Common.EncryptAndCheck(txtBackupServerURL.Text);
				}

				// The stored FTPURL is compared with the text box but re-encrypted from its own
				// value; an empty stored FTPURL is written as " 0".
				if (rClient.Preferences.FTPURL.Length > 0)
				{

                    VerifyEncrypted(rClient.Preferences.FTPURL, txtFTPURL.Text, ref NumChanges);
                    rClient.Preferences.FTPURL = rClient.Common.EncryptAndCheck(rClient.Preferences.FTPURL);
                }
				else
					rClient.Preferences.FTPURL = " 0";
				// the user logon the form keeps (txtDUNLogin/txtDUNPassword, loaded from UserLogin/UserPassword), stored as the other credentials
				userLogin = rClient.Common.EncryptAndCheck(txtDUNLogin.Text);
				userPassword = rClient.Common.EncryptAndCheck(txtDUNPassword.Text);

				//Update DialUp 
				try
				{
					// Each dial-up value is encrypted in place; if reading it throws, the inner
					// catch blanks it so the save continues.
					if (rClient.Preferences.DialUp1.Length > 0)
					{
                        rClient.Preferences.DialUp1 = rClient.Common.EncryptAndCheck(rClient.Preferences.DialUp1);
					}
					else
                        rClient.Preferences.DialUp1 = "";
				}
				catch (Exception)
				{
                    rClient.Preferences.DialUp1 = "";
				}

				try
				{
					if (rClient.Preferences.DialUp2.Length > 0)
                        rClient.Preferences.DialUp2 = rClient.Common.EncryptAndCheck(rClient.Preferences.DialUp2);
					else
						rClient.Preferences.DialUp2 = "";
				}
				catch (Exception)
				{
					rClient.Preferences.DialUp2 = "";
				}

				// Only TempPath is trimmed; the other two path boxes are stored as typed, and an
				// empty box keeps the earlier stored path.
				if (txttempfilepath.Text.Length > 0)
				{
					rClient.Preferences.TempPath = txttempfilepath.Text.Trim();
				}


                if (txtdraterelrefpath.Text.Length > 0)
                {
                    // While Global.DrateRelPathFailure is set, the typed path is ignored and the
                    // previous PatchRefPath is written.
                    if (!Global.DrateRelPathFailure)
                        rClient.Preferences.PatchRefPath = txtdraterelrefpath.Text;
                }

                if (txtFullImageBackupTempPath.Text.Length > 0)
                {
                    rClient.Preferences.FIBTempPath = txtFullImageBackupTempPath.Text;
                }


                if (rClient.Preferences.Timeout > 0)
                    rClient.Preferences.Timeout = rClient.Preferences.Timeout;

				// Authentication is replaced only when the box has text; otherwise the stored
				// value is written back.
				if (txtAccountGroup.Text.Length > 0)
                    rClient.Preferences.Authentication = rClient.Common.EncryptAndCheck(txtAccountGroup.Text.Trim()); 

				// The Modem column takes sModemName, captured from Global.Modem before the next
				// line replaces Global.Modem with ModemType, so it receives the earlier global
				// value.
				rClient.Preferences.Modem = "0";
				Global.Modem = rClient.Preferences.ModemType.ToString();

				// 'Hardening
				if(rClient.Preferences.EntryName.Length > 0)
				{
					VerifyPlain(rClient.Preferences.EntryName, rClient.Preferences.EntryName, ref NumChanges);
                    rClient.Preferences.EntryName = rClient.Common.EncryptAndCheck(rClient.Preferences.EntryName);
				}

				// The port is compared as plain text, so "21" against "0021" counts as a change.
				if (txtCommandPort.Text.Length > 0)
				{
					VerifyPlain(rClient.Preferences.FTPPort, txtCommandPort.Text, ref NumChanges);
                    rClient.Preferences.FTPPort = txtCommandPort.Text;
				}

				// Runs even when the box is empty: a null stored value with an empty box counts
				// one change, and the stored value becomes the encryption of the empty text.
				VerifyEncrypted(rClient.Preferences.OverridePW, txtoverridepassword.Text, ref NumChanges);
                rClient.Preferences.OverridePW = rClient.Common.EncryptAndCheck(txtoverridepassword.Text);

				if(txtEncryptAscii.Text.Length > 0)
				{
					// The typed key is compared with the stored EncryptPW after StripNulls; any
					// difference counts one change before the first-key check below can reset the
					// count.
					if(txtEncryptAscii.Text != Common.StripNulls(rClient.Preferences.EncryptPW))
					{
						NumChanges++;
						if(bRecovery == false)
						{
                            // A first key (none stored yet) gets a type 1 escrow at the end, once the
                            // saved values are reloaded, and resets the counter. The type 2 escrow
                            // at the end then runs only if later checks count again.
                            if (string.IsNullOrEmpty(rClient.Preferences.EncryptPW))
                            {
                                bFirstKey = true;
								Global.RequestKey = false;
								NumChanges = 0;
							}
						}
                        rClient.Preferences.EncryptPW = rClient.Common.EncryptAndCheck(txtEncryptAscii.Text);
					}
				}
                // Runs on every save, so the written EncryptPW always comes from the current box
                // text, whether or not it changed.
                rClient.Preferences.EncryptPW = rClient.Common.EncryptAndCheck(txtEncryptAscii.Text);

				// These four global flags are forced to fixed values on every save, independent of
				// any form control.
				Global.StealthMode = true;
				Global.AlwaysSave = true;
				Global.VerifyEach = false;
				Global.DisableAsynch = false;

				// Checking the box counts a change only when the stored UseAreacode was false;
				// leaving it unchecked writes false without counting.
				if(chkareacode.Checked)
				{
                    if (!rClient.Preferences.UseAreacode)
                        NumChanges++;

                    useareacode = true;
				}
				// The AreaCode column always receives "N/A".
				sAreaCode = "N/A";

				// Type 0 writes booleans as 1 or 0 by comparing the lower-cased text with "true",
				// so useareacode true becomes 1; type 1 writes them as quoted 'True' or 'False';
				// any other type leaves sql empty.
				if(Global.intDBType == 0)
				{
                    // The statement has no WHERE clause, so every row of Preferences is set; typed
                    // text passes through EscapeQuotes, paths through Common.ReplaceSingleQuote,
                    // and encrypted values are concatenated unchanged.
                    sql = "Update [Preferences] Set [FirstName]='" + EscapeQuotes(Firstname) + "',[LastName]='" + EscapeQuotes(Lastname) + "',[Company]='" + EscapeQuotes(company) + "',[Address1]='" + EscapeQuotes(address1) + "',[Address2]='" + EscapeQuotes(address2) + "',[City]='" + EscapeQuotes(city) + "',[State]='" + EscapeQuotes(state) + "',[Zipcode]='" + EscapeQuotes(zipcode) + "',[Country]='" + EscapeQuotes(country) + "',[Telephone]='" + EscapeQuotes(telephone) + "',[Fax]='" + EscapeQuotes(fax) + "',[EMail]='" + EscapeQuotes(email) + "'," + "[Advanced]=" + (System.Convert.ToString(advanced).ToLower() == "true" ? 1 : 0).ToString() + ",[AutoRun]=" + (System.Convert.ToString(sAuto).ToLower() == "true" ? 1 : 0).ToString() + ",[AutoFilter]=" + (System.Convert.ToString(sAutoFilter).ToLower() == "true" ? 1 : 0).ToString() + ",[HowHeard]='" + EscapeQuotes(howheard) + "',[UsePrefix]=" + (System.Convert.ToString(bUsePrefix).ToLower() == "true" ? 1 : 0).ToString() + ",[Prefix]='" + EscapeQuotes(Prefix) + "'," + "[UseAreacode]= " + (System.Convert.ToString(useareacode).ToLower() == "true" ? 1 : 0).ToString() + ",[AreaCode]='" + sAreaCode + "',[FTPLogin]='" + rClient.Preferences.FTPLogin + "',[FTPPassword]='" + rClient.Preferences.FTPPassword + "',[UserLogIn]='" + userLogin + "',[UserPassword]='" + userPassword + "'," + "[EncryptMethod]=" + rClient.Preferences.EncryptMethod + ",[ServerURL]='" + rClient.Preferences.ServerURL + "',[FTPURL]='" + rClient.Preferences.FTPURL + "',[DialUp1]='" + rClient.Preferences.DialUp1 + "',[DialUp2]='" + rClient.Preferences.DialUp2 + "'," + "[TempPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.TempPath) + "',[FIBTempPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.FIBTempPath) + "',[PatchRefPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.PatchRefPath) + "',[Authentication]='" + rClient.Preferences.Authentication + "',[ModemType]=" + connectMethod + ",[EntryName]='" + EscapeQuotes(entryName) + "'," + "[FTPPort]='" + EscapeQuotes(rClient.Preferences.FTPPort) + "',[OverridePW]='" + rClient.Preferences.OverridePW + "',[EncryptPW]='" + rClient.Preferences.EncryptPW + "',[Timeout]=" + rClient.Preferences.Timeout + ",[Modem]='" + EscapeQuotes(sModemName) + "' ";
				}
				else if(Global.intDBType == 1)
				{
                    sql = "Update [Preferences] Set [FirstName]='" + EscapeQuotes(Firstname) + "',[LastName]='" + EscapeQuotes(Lastname) + "',[Company]='" + EscapeQuotes(company) + "',[Address1]='" + EscapeQuotes(address1) + "',[Address2]='" + EscapeQuotes(address2) + "',[City]='" + EscapeQuotes(city) + "',[State]='" + EscapeQuotes(state) + "',[Zipcode]='" + EscapeQuotes(zipcode) + "',[Country]='" + EscapeQuotes(country) + "',[Telephone]='" + EscapeQuotes(telephone) + "',[Fax]='" + EscapeQuotes(fax) + "',[EMail]='" + EscapeQuotes(email) + "'," + "[Advanced]='" + advanced + "',[AutoRun]='" + sAuto + "',[AutoFilter]='" + sAutoFilter + "',[HowHeard]='" + EscapeQuotes(howheard) + "',[UsePrefix]='" + bUsePrefix.ToString() + "',[Prefix]='" + EscapeQuotes(Prefix) + "'," + "[UseAreacode]= '" + useareacode.ToString() + "',[AreaCode]='" + sAreaCode + "',[FTPLogin]='" + rClient.Preferences.FTPLogin + "',[FTPPassword]='" + rClient.Preferences.FTPPassword + "',[UserLogIn]='" + userLogin + "',[UserPassword]='" + userPassword + "'," + "[EncryptMethod]=" + rClient.Preferences.EncryptMethod + ",[ServerURL]='" + rClient.Preferences.ServerURL + "',[FTPURL]='" + rClient.Preferences.FTPURL + "',[DialUp1]='" + rClient.Preferences.DialUp1 + "',[DialUp2]='" + rClient.Preferences.DialUp2 + "'," + "[TempPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.TempPath) + "',[FIBTempPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.FIBTempPath) + "',[PatchRefPath]='" + Common.ReplaceSingleQuote(rClient.Preferences.PatchRefPath) + "',[Authentication]='" + rClient.Preferences.Authentication + "',[ModemType]=" + connectMethod + ",[EntryName]='" + EscapeQuotes(entryName) + "'," + "[FTPPort]='" + EscapeQuotes(rClient.Preferences.FTPPort) + "',[OverridePW]='" + rClient.Preferences.OverridePW + "',[EncryptPW]='" + rClient.Preferences.EncryptPW + "',[Timeout]=" + rClient.Preferences.Timeout + ",[Modem]='" + EscapeQuotes(sModemName) + "' ";
				}


                // iRet is the affected-row count reported by update_Data; only a positive count
                // marks the save as successful, and the full query is logged otherwise.
                int iRet = db_MOD.update_Data(sql);
                if (iRet > 0)
                {
					blnsaveue = true;
					Logs.WriteLog("Preferences Updated SucessFully: "+ iRet.ToString(), 0, 0);
				}
				else
                    Logs.WriteLog("Preferences Failed Updation (QUERY):  " + sql, 0, 0);

                // When the chosen method is not 1, schedules whose method is not 1 or 10 take the
                // new one: choosing 3 turns a schedule set to 2 into 3 but leaves 1 and 10 alone.
                // The result of this update is not checked.
                if (encryptMethod != 1)
                {
                    strSQL = "UPDATE Schedule SET [EncryptMethod] = " + encryptMethod + " WHERE [EncryptMethod] NOT IN(1,10)";
                    db_MOD.update_Data(strSQL);
                }

				// 'Saving to registry
				Logs.WriteLog("Save Preferences(1)", 0, 0);
				// bSave false skips only the registry write; the reload below still runs.
				if(bSave == true)
				{
					Common.SaveRegValues(false);
				}
				Logs.WriteLog("Save Preferences(2)", 0, 0);
				// The reload runs whether or not the UPDATE affected any row.
				DBModule.LoadPreferences();
				Common.ReadAllRegistry();
				Logs.WriteLog("Save Preferences(3)", 0, 0);

				if(bRecovery == false)
				{
					// A first key gives a type 1 escrow, and if later checks counted again in the
					// same save, a type 2 escrow follows it. After each escrow ini_File is
					// reopened from the Culture folder under Global.ClientDB, named after
					// Global.strCulture with ".ini".
					if(bFirstKey)
					{
						CreateEscrow(txtEncryptAscii.Text, 1);
						ini_File = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
					}
					if(NumChanges > 0)
					{
                        CreateEscrow(txtEncryptAscii.Text, 2);
						Global.RequestKey = false;
						ini_File = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
					}
				}
			}
			catch (Exception nex)
			{
				// Only the message is logged; blnsaveue keeps its value, so an exception after a
				// successful UPDATE still returns true.
				Logs.WriteLog("Excp(SavePreferences()  )-Ex: " + nex.Message, 0, 0);
            }
			finally
			{
			}
			Logs.WriteLog("Save Preferences(4)", 0, 0);
			return blnsaveue;
		}

		private static string EscapeQuotes(string value)
		{
			// Doubles every single quote so the value fits inside a quoted SQL literal, for
			// example "O'Brien" becomes "O''Brien"; null passes through as null.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Compares a stored encrypted value with the encryption of the new plain text and adds to
		/// nKeyChanges when they differ. A null stored value with empty text counts one change.
		/// Equality with EncryptAndCheck(sValue) counts nothing. A stored value that is not valid
		/// hex is treated as plain text and compared after StripNulls. Any other difference counts
		/// one. A null stored value with non-empty text throws on ToString; the error is logged and
		/// nothing is counted.
		/// </summary>
		private void VerifyEncrypted(object vField, string sValue, ref int nKeyChanges)
		{
			try
			{
				if(vField == null && string.IsNullOrEmpty(sValue))
				{
					nKeyChanges++;
                    // Encrypted value was Null or sValue was Empty
				}
				else if(object.Equals(vField, Common.EncryptAndCheck(sValue)))
				{
					// No Changes - Do Nothing
				}
				else
				{
					if(RKey.IsValidHex(vField.ToString()) == false)
					{
						//Not an Encrypted Value, Translate
						if(sValue != Common.StripNulls(vField.ToString()))
						{
							nKeyChanges++;
							//Value Changed
						}
					}
					else
					{
						//Value Changed
						nKeyChanges++;
					}
				}
			}
			catch (Exception nex)
			{
				Logs.WriteLog("Excp(VerifyEncrypted()  )-Ex: " + nex.Message, 0, 0);
            }
			finally
			{
			}
		}
		/// <summary>
		/// A null stored value with empty text counts one change; otherwise the case-sensitive
		/// string comparison counts one on any difference. A null stored value with non-empty text
		/// throws, is logged and counts nothing.
		/// </summary>
		private void VerifyPlain(object vField, string sValue, ref int nKeyChanges)
		{
			try
			{
				if(vField == null && string.IsNullOrEmpty(sValue))
					nKeyChanges++;
					//Encrypted value was Null or sValue was Empty
				else if(vField.ToString() != sValue)
					//Value Changed
					nKeyChanges++;
			}
			catch (Exception nex)
			{
				Logs.WriteLog("Excp(VerifyPlain()  )-Ex: " + nex.Message, 0, 0);
            }
			finally
			{
			}
		}
		//---------------------------------------------
		private void Change_TempPath_RSplit(string strNewPath, string strOldPath, string sPlugin = "")
		{
			// Moves stored file paths from strOldPath to strNewPath for Catalog rows that have a
			// BBCatID, and for their Patch rows.
			string sqlPostgreSQL = string.Empty;
			DataTable objDR = new DataTable();
			string filename = string.Empty;
			string filenames = string.Empty;
			string strSQL = string.Empty;
			string strSQL1 = string.Empty;
			long nlngFileID1 = 0;
			try
			{
				try
				{
					{	
						try
						{
							// Failure to create the new folder is ignored, so the database paths
							// are rewritten even if the folder does not exist.
							if(Directory.Exists(strNewPath) == false)
								Directory.CreateDirectory(strNewPath);
						}
						catch
						{
						}

						// "Full Image Backup" limits the rewrite to that plugin's rows; any other
						// sPlugin value selects every other plugin's rows, both with BBCatID above
						// 0.
						if(sPlugin == "Full Image Backup")
							sqlPostgreSQL = "SELECT [ID], [File], [FileName] From [Catalog] WHERE BBCatID > 0 AND [Plugin] = 'Full Image Backup';";
						else
							sqlPostgreSQL = "SELECT [ID], [File], [FileName] From [Catalog] WHERE BBCatID > 0 AND [Plugin] <> 'Full Image Backup';";
                        
						objDR = db_MOD.get_Data(sqlPostgreSQL);

                        if (objDR != null && objDR.Rows.Count > 0)
                        {
                            for (int i = 0; i < objDR.Rows.Count; i++)
                            {
                                try
                                {
                                    filename = objDR.Rows[i]["File"].ToString();

                                    filenames = objDR.Rows[i]["FileName"].ToString();

                                    nlngFileID1 = Convert.ToInt64(objDR.Rows[i]["ID"].ToString());

                                    if (string.IsNullOrEmpty(filename) == false)
                                    {
                                        // File is matched against the upper-cased paths and
                                        // FileName against the paths as given, and Replace is
                                        // case-sensitive: with old "C:\Temp" and new "D:\Work",
                                        // "C:\TEMP\a.bak" becomes "D:\WORK\a.bak" and
                                        // "C:\Temp\a.bak" becomes "D:\Work\a.bak".
                                        filename = filename.Replace(strOldPath.ToUpper(), strNewPath.ToUpper());
                                        // Character 39 is the apostrophe; doubling it keeps the
                                        // value valid inside the quoted SQL literal.
                                        filename = filename.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());

                                        filenames = filenames.Replace(strOldPath, strNewPath);
                                        filenames = filenames.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());

                                        // The Patch rows for the catalog entry are updated first,
                                        // then the Catalog row itself; type 1 uses N'' literals so
                                        // Unicode paths are kept.
                                        if (Global.intDBType == 0)
                                        {
                                            strSQL = "UPDATE [Patch] Set [FileName] = '" + filenames + "' ";
                                            strSQL = strSQL + "Where [CatalogID] = " + nlngFileID1;
                                        }
                                        else if (Global.intDBType == 1)
                                        {
                                            strSQL = "UPDATE [Patch] Set [FileName] = N'" + filenames + "' ";
                                            strSQL = strSQL + "Where [CatalogID] = " + nlngFileID1;
                                        }

                                        db_MOD.update_Data(strSQL);

                                        if (Global.intDBType == 0)
                                        {
                                            strSQL = "UPDATE [Catalog] Set [File] = '" + filename + "', [FileName] = '" + filenames + "' ";
                                            strSQL = strSQL + "Where [ID] = " + nlngFileID1;
                                        }
                                        else if (Global.intDBType == 1)
                                        {
                                            strSQL = "UPDATE [Catalog] Set [File] = N'" + filename + "', [FileName] = N'" + filenames + "' ";
                                            strSQL = strSQL + "Where [ID] = " + nlngFileID1;
                                        }

                                        db_MOD.update_Data(strSQL);
                                    }
                                }
                                catch (Exception)
                                {
                                    //Do Nothing
                                }
                            }
                        }
                    }
				}
				catch (Exception nex)
				{
					Logs.WriteLog("Excp(Change_TempPath_RSplit()  )-Ex: " + nex.Message, 0, 0);
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// Same rewrite as Change_TempPath_RSplit, but for Catalog rows that have a plugin and no
		/// BBCatID, null or 0, so together the two methods cover both sets of plugin rows.
		/// </summary>
		private void Change_TempPath_Catalog(string strNewPath, string strOldPath, string sPlugin = "")
		{
			string sqlPostgreSQL = string.Empty;
			DataTable objDR = new DataTable();
			string filename = string.Empty;
			string filenames = string.Empty;
			string strSQL = string.Empty;
			string strSQL1 = string.Empty;
			long nlngFileID1 = 0;
			try
			{
				try
				{
					{
						try
						{
							if(Directory.Exists(strNewPath) == false)
								Directory.CreateDirectory(strNewPath);
						}
						catch
						{
						}
						
						sqlPostgreSQL = "SELECT * FROM [Catalog] WHERE ([Plugin] <> '' AND [Plugin] IS NOT NULL) AND ([BBCatID] IS NULL OR [BBCatID] = 0)";
						
						objDR = db_MOD.get_Data(sqlPostgreSQL);
						if(objDR != null && objDR.Rows.Count > 0)
						{
							for(int i = 0; i < objDR.Rows.Count; i++)
							{
								try
								{
									filename = objDR.Rows[i]["File"].ToString();
									filenames = objDR.Rows[i]["FileName"].ToString();
									nlngFileID1 = Convert.ToInt64(objDR.Rows[i]["ID"].ToString());
	
									if(string.IsNullOrEmpty(filename) == false)
									{
										filename = filename.Replace(strOldPath.ToUpper(), strNewPath.ToUpper());
										filename = filename.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());
										
										filenames = filenames.Replace(strOldPath, strNewPath);
										filenames = filenames.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());
										
										if(Global.intDBType == 0)
										{
											strSQL = "UPDATE [Patch] Set [FileName] = '" + filenames + "' ";
											strSQL = strSQL + "Where [CatalogID] = " + nlngFileID1;
										}
										else if(Global.intDBType == 1)
										{
											strSQL = "UPDATE [Patch] Set [FileName] = N'" + filenames + "' ";
											strSQL = strSQL + "Where [CatalogID] = " + nlngFileID1;
										}
										
										db_MOD.update_Data(strSQL);
										
										if(Global.intDBType == 0)
										{
											strSQL = "UPDATE [Catalog] Set [File] = '" + filename + "', [FileName] = '" + filenames + "' ";
											strSQL = strSQL + "Where [ID] = " + nlngFileID1;
										}
										else if(Global.intDBType == 1)
										{
											strSQL = "UPDATE [Catalog] Set [File] = N'" + filename + "', [FileName] = N'" + filenames + "' ";
											strSQL = strSQL + "Where [ID] = " + nlngFileID1;
										}
										
										db_MOD.update_Data(strSQL);
									}
								}
								catch (Exception)
								{
									//Do Nothing
								}
							}
						}
					}
				}
				catch (Exception nex)
				{
					Logs.WriteLog("Excp(Change_TempPath_Catalog()  )-Ex: " + nex.Message, 0, 0);
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// Rewrites FileName in every BBCatalog row with a case-sensitive replace of the old path.
		/// </summary>
		private void Change_TempPath_BBCatalog(string strNewPath, string strOldPath, string sPlugin = "")
		{
			string sqlPostgreSQL = string.Empty;
			DataTable objDR = new DataTable();
			string filename = string.Empty;
			string strSQL = string.Empty;
			string strSQL1 = string.Empty;
			long nlngFileID1 = 0;
			try
			{
				try
				{
					{
						try
						{
							if(Directory.Exists(strNewPath) == false)
								Directory.CreateDirectory(strNewPath);
						}
						catch
						{
						}
					
					
						sqlPostgreSQL = "SELECT [BBCatID], [FileName] From [BBCatalog];";
						
						objDR = db_MOD.get_Data(sqlPostgreSQL);
						if(objDR != null && objDR.Rows.Count > 0)
						{
							// This loop has no per-row catch, so one failing row ends it, and the
							// outer catch logs the error.
							for(int i = 0; i < objDR.Rows.Count; i++)
							{
								filename = objDR.Rows[i]["FileName"].ToString();
								nlngFileID1 = Convert.ToInt64(objDR.Rows[i]["BBCatID"].ToString());
								
								if(string.IsNullOrEmpty(filename) == false)
								{
									filename = filename.Replace(strOldPath, strNewPath);
									filename = filename.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());
									
									if(Global.intDBType == 0)
									{
										strSQL = "UPDATE [BBCatalog] Set [FileName] = '" + filename + "' ";
										strSQL = strSQL + "Where [BBCatID] = " + nlngFileID1;
									}
									else if(Global.intDBType == 1)
									{
										strSQL = "UPDATE [BBCatalog] Set [FileName] = N'" + filename + "' ";
										strSQL = strSQL + "Where [BBCatID] = " + nlngFileID1;
									}
									
									db_MOD.update_Data(strSQL);
								}
							}
						}
					}
				}
				catch (Exception nex)
				{
					Logs.WriteLog("Excp(Change_TempPath_BBCatalog()  )-Ex: " + nex.Message, 0, 0);
                }
            }
			finally
			{
			}
		}
		//---------------------------------------------
		private void ChangePluginPath(string strNewPath, string strOldPath)
		{
			// Moves the file names of added plugins, the Backupset rows whose FilePath is
			// 'ADDED_PLUGINS', to the new folder.
			string sqlPostgreSQL = string.Empty;
			DataTable objDR = new DataTable();
			string filename = string.Empty;
			string strSQL = string.Empty;
			string strSQL1 = string.Empty;
			try
			{
				try
				{
					try
					{
						if(Directory.Exists(strNewPath) == false)
							Directory.CreateDirectory(strNewPath);
					}
					catch
					{
					}

                    sqlPostgreSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status " + "From Backupset WHERE ((Backupset.FilePath)='ADDED_PLUGINS');";

                    objDR = db_MOD.get_Data(sqlPostgreSQL);

                    // A null result from get_Data throws here and is logged by the outer catch.
                    if (objDR.Rows.Count > 0)
                    {
                        for (int i = 0; i < objDR.Rows.Count; i++)
                        {
                            try
                            {
                                filename = objDR.Rows[i]["FileName"].ToString();

                                if (!string.IsNullOrEmpty(filename))
                                {
                                    // strSQL holds the new file name, while filename keeps the old
                                    // one for the WHERE clause.
                                    strSQL = filename.Replace(strOldPath, strNewPath);

                                    filename = filename.Replace(Common.Chr(39).ToString(), (Common.Chr(39) + Common.Chr(39)).ToString());

                                    // Rows are matched by their old file name, so duplicates are
                                    // all changed by the first statement, and the later statements
                                    // for them find no match.
                                    strSQL1 = "UPDATE Backupset Set FileName='" + EscapeQuotes(strSQL) + "' ";
                                    strSQL1 = strSQL1 + "Where FilePath='ADDED_PLUGINS' And [FileName]='" + filename + "'";

                                    db_MOD.update_Data(strSQL1);
                                }
                            }
                            catch (Exception)
                            {
                                //Do Nothing
                            }
                        }
                    }
                }
                catch (Exception nex)
                {
                    Logs.WriteLog("Excp(ChangePluginPath()  )-Ex: " + nex.Message, 0, 0);
                }
            }
			finally
			{
			}
		}
		//---------------------------------------------
		private void ChangeTemp_ExchaneBackupForUpdateFile_OLD(string sInput)
		{
			// Rebuilds the file names of Exchange Server catalog rows with Status 2 so that the
			// part before the "exchange server" folder becomes the path in txttempfilepath.
			string sqlPostgreSQL = string.Empty;
			string fname = string.Empty;
			long nfroma = 0;
			DataTable objDR = new DataTable();

			try
			{
                sqlPostgreSQL = "SELECT * From [Catalog] Where [Plugin] = 'Exchange Server' And [Status] = " + 2;

                objDR = db_MOD.get_Data(sqlPostgreSQL);
                if(objDR != null)
				{
					if(objDR.Rows.Count > 0)
					{
						// With "apply" the message box is shown once before the loop and blocks
						// until it is closed; it appears only when rows exist.
						if(sInput == "apply")
                            MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG57", "Please wait while the changes are being applied"), ini_File.IniReadValue("Preferences", "strMSG58", "Exchange Temporary Location"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					
						for(int i = 0; i < objDR.Rows.Count; i++)
						{
							fname = objDR.Rows[i]["Filename"].ToString().ToLower();
							nfroma = (long) objDR.Rows[i]["ID"];
	
							// Only names containing "rbexag" are rebuilt, because the split has
							// more than one part only when the text occurs at least once.
							if(Strings.Split(fname, "rbexag", -1, Microsoft.VisualBasic.CompareMethod.Binary).GetUpperBound(0) > 0)
							{
								// Segments before "exchange server" are dropped: at that segment
								// fname is replaced by the temp path, and it and the following
								// segments are appended with AppendBS. With temp "D:\T",
								// "c:\x\exchange server\rbexag1.edb" becomes "D:\T", "exchange
								// server" and "rbexag1.edb" joined.
								string[] x = fname.Split('\\');
								fname = string.Empty;
								for(int j = 0; j < x.Length; j++)
								{
									if(x[j].ToString() == "exchange server")
										fname = txttempfilepath.Text;
	
									if(string.IsNullOrEmpty(fname))
										fname = Common.AppendBS(x[j]);
									else
									{
										if(j == x.GetUpperBound(0) - 1)
											fname = Common.AppendBS(fname) + x[j];
										else
											fname = Common.AppendBS(fname) + x[j];
									}
								}

                                // The rebuilt name is stored in upper case.
                                fname = fname.ToUpper();
								UpdateFilenameforExchangeServer(fname, nfroma);
							}
						}
					}
				}
			}
			catch (Exception nex)
			{
				Logs.WriteLog("Excp(ChangeTemp_ExchaneBackupForUpdateFile()  )-Ex: " + nex.Message, 0, 0);
            }
		}
		/// <summary>
		/// Rebuilds Exchange Server file names like ChangeTemp_ExchaneBackupForUpdateFile_OLD, but
		/// keeps the original case, matches the "exchange server" segment without regard to case,
		/// and converts the ID with Convert.ToInt64.
		/// </summary>
		private void ChangeTemp_ExchaneBackupForUpdateFile(string sInput)
		{
			string sqlPostgreSQL = string.Empty;
			string fname = string.Empty;
            long nfroma = 0;
            string[] strArry;

            DataTable objDR = new DataTable();
            sqlPostgreSQL = "SELECT * FROM [Catalog] WHERE [Plugin] = 'Exchange Server' And [Status] = " + 2 ;

            try
			{
                objDR = db_MOD.get_Data(sqlPostgreSQL);
                if(objDR != null)
				{
					if(objDR.Rows.Count > 0)
					{
						if(sInput == "apply")
                            MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG57", "Please wait while the changes are being applied"), ini_File.IniReadValue("Preferences", "strMSG58", "Exchange Temporary Location"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						
						for(int i = 0; i < objDR.Rows.Count; i++)
						{
							fname = objDR.Rows[i]["Filename"].ToString();
                            nfroma = Convert.ToInt64(objDR.Rows[i]["ID"]);

                            strArry = Strings.Split(fname, "rbexag", -1, Microsoft.VisualBasic.CompareMethod.Binary);
                            if (strArry.Length != 0)
                            {
                                string[] x = fname.Split('\\');
								fname = string.Empty;
								for(int j = 0; j < x.Length; j++)
								{
									if(x[j].ToString().ToLower() == "exchange server")
										fname = txttempfilepath.Text;
									if(string.IsNullOrEmpty(fname))
										fname = Common.AppendBS(x[j]);
									else
									{
										if(j == x.GetUpperBound(0) - 1)
											fname = Common.AppendBS(fname) + x[j];
										else
											fname = Common.AppendBS(fname) + x[j];
									}
								}

                                UpdateFilenameforExchangeServer(fname, nfroma);
							}
						}
					}
				}
			}
			catch (Exception nex)
			{
				Logs.WriteLog("Excp(ChangeTemp_ExchaneBackupForUpdateFile()  )-Ex: " + nex.Message, 0, 0);
            }
		}
		//---------------------------------------------
		private bool UpdateFilenameforExchangeServer(string strFileName, long lngFileID)
		{
			bool blnsaveue = false;
			string sqlPostgreSQL = string.Empty;
			// The row is read first so the update runs only for an ID that exists in Catalog.
			sqlPostgreSQL = "Select * from [Catalog] " + "WHERE [ID] = " + lngFileID.ToString();
            
            try
			{
				if(db_MOD.get_Data(sqlPostgreSQL).Rows.Count > 0)
				{
					// Unlike the other methods, every non-zero database type takes the N'' form.
					if(Global.intDBType == 0)
						sqlPostgreSQL = "Update [Catalog] Set [Filename] = '" + Common.ReplaceSingleQuote(strFileName) + "' " + "WHERE [ID] = " + lngFileID + "";
					else
						sqlPostgreSQL = "Update [Catalog] Set [Filename] = N'" + Common.ReplaceSingleQuote(strFileName) + "' " + "WHERE [ID] = " + lngFileID + "";

                    db_MOD.update_Data(sqlPostgreSQL);
				}
			}
			catch (Exception nex)
			{
				Logs.WriteLog("Excp(UpdateFilenameforExchangeServer()  )-Ex: " + nex.Message, 0, 0);
            }
			finally
			{
			}

			return blnsaveue;
		}

        // More Preferences
        private long Priority2(long nLevel = 0)
        {
            long sr = 0; long fh = 0; long i = 0; long prefQuery = 0;
            try
            {
                switch(nLevel)
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Priority2()  )-Ex: " + ex.Message, 0, 0);
            }
            finally { }

            return sr;
        }

        private string FillString(int n, string s)
        {
            // Concatenates s n times: FillString(3, "ab") gives "ababab", and n of 0 or less gives
            // an empty string.
            string t = string.Empty;
            int i = 0;
            for (i = 1; i <= n; i++)
                t += s;
            return t;
        }
        private string Switch(int iIndex, bool bRev = false, bool bEnb = false)
        {
            // Sets one character of the shared lock string and returns the new string. A plain
            // call writes '1', a reversed call writes '2' when bEnb is set and '0' otherwise.
            // Switch(2) on all zeros gives "00100000000". An index outside 0 to 10 throws, and
            // nothing here catches it.
            string strRet = string.Empty;
            char[] strChar = null;
            string localstrlocks = strlocks;
            strChar = localstrlocks.ToCharArray();

            if (!bRev)
                strChar[iIndex] = '1';
            else
            {
                if (bEnb)
                    strChar[iIndex] = '2';
                else
                    strChar[iIndex] = '0';
            }

            localstrlocks = new string(strChar);
            // Writing back to the static field makes the change visible to every later call and
            // every instance of the form.
            strlocks = localstrlocks.ToString();
            strRet = strlocks;

            return strRet;
        }

    }
}
