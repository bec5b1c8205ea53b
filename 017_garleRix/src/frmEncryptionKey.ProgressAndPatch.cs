/*
 * Works out how a disaster-recovery restore should treat the database, and drives the form's
 * progress and input display. Get_DBType_DR gets DR.ini, and when it applies the session INI from
 * its SubFolder, either from the installer folder or over FTP. It stages them in
 * frmMyServer.txtTempLocation, updates the SQL labels, then deletes the staged copies. The
 * progress helpers and ShowDisplay switch the form between its input panels and the prgDisaster
 * bar, using shared flags such as bLocalRestore and bWebRestoreInitialStage. The remaining helpers
 * classify and rebuild patch files, log decompression errors, test the configured OLE DB
 * connection and decrypt hex strings.
 */
using Dart.PowerTCP.Ftp;
using Microsoft.Experimental.IO;
using System;
using System.Data.OleDb;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xceed.FileSystem;

namespace garleRix
{
	public partial class frmEncryptionKey : Form
	{
			/// <summary>
			/// bLocal picks the source: true reads from the sInstallerTrigger folder, false logs
			/// into the FTP server from the form's fields. Either way only DBType "1" changes the
			/// UI, and any exception that escapes ends up in the outer log.
			/// </summary>
			private void Get_DBType_DR(bool bLocal)
			{
					try
					{
							if (bLocal)
							{
									var sPath = sInstallerTrigger;
									var fSize = 0L;
									try
									{
											if (File.Exists(Manager.AppendBS(sPath) + "DR.ini"))
											{
													try
													{
															// The copy overwrites any older staged copy, and a
															// failed copy is ignored; the File.Exists check that
															// follows decides whether reading goes ahead.
															File.Copy(Manager.AppendBS(sPath) + "DR.ini",
																	Manager.AppendBS(frmMyServer.txtTempLocation.Text) + "DR.ini",
																	true);
													}
													catch (Exception)
													{
													}

													if (File.Exists(Manager.AppendBS(frmMyServer.txtTempLocation.Text) + "DR.ini"))
													{
															var oINI = new IniFile(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
															var DBType = oINI.IniReadValue("DR", "DBType");
															var SubFolder = oINI.IniReadValue("DR", "SubFolder");
															// An empty DBType, or any value other than "1",
															// leaves the radio buttons and labels untouched.
															if ((DBType != ""))
															{
																	if (
																			DBType == "1")
																	{
																			rbSQL.Checked = true;
																			lblSQLInfo.Visible = true;
																			lblClientSQLVersion.Visible = true;
																			lblClientSQLVersion.Text = "";
																			// Manager.sCommArg "DR" gets the new-client wording;
																			// any other argument gets the server wording. The
																			// English text is passed as the last argument of
																			// getcultureText.
																			if ((Manager.sCommArg == "DR"))
																			{
																					lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg126",
																							"The version of the MS SQL installed in the new Client machine should be greater than or equal to that of the old machine.");
																			}
																			else
																			{
																					lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg127",
																							"The version of the MS SQL installed in the RBS Server should be greater than or equal to that of the client machine.");
																			}

																			// With no SubFolder, the version label stays visible
																			// but holds the empty text set just above.
																			if (
																					string.IsNullOrEmpty(SubFolder))
																			{
																			}
																			else
																			{
																					if (File.Exists(
																							Manager.AppendBS(sPath) + Manager.AppendBS(SubFolder) + "%session$info.ini"))
																					{
																							try
																							{
																									File.Copy(
																											Manager.AppendBS(sPath) + Manager.AppendBS(SubFolder) + "%session$info.ini",
																											Manager.AppendBS(frmMyServer.txtTempLocation.Text) + "%session$info.ini", true);
																							}
																							catch (Exception)
																							{
																							}

																							// Waits one second after the copy before the INI is
																							// read and logged.
																							Thread.Sleep(1000);
																							rbManager.WriteLog("Reading SQLVersion from %session$info.ini File...", 0);
																							if (
																									File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
																							{
																									var oINI1 =
																											new IniFile(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));
																									var strOldSQLVersion = oINI1.IniReadValue("Session", "SQLVersion");
																									rbManager.WriteLog("SQLVersion : " + strOldSQLVersion, 0);
																									if ((Manager.sCommArg == "DR"))
																									{
																											// The "SQL Server " prefix is removed, so only the
																											// version part after it shows next to the localized
																											// caption.
																											lblClientSQLVersion.Text = getcultureText(rbManager.langfile, "DR", "sMsg128",
																															"Old Client SQL Version") + " : " +
																													strOldSQLVersion.Replace("SQL Server ", "");
																									}
																									else
																									{
																											lblClientSQLVersion.Text = getcultureText(rbManager.langfile, "DR", "sMsg129",
																															"Client SQL Version") + " : " +
																													strOldSQLVersion.Replace("SQL Server ", "");
																									}
																							}
																					}
																			}
																	}
															}
													}
											}

											// Both staged INIs are deleted whether or not they
											// were read, so a later call cannot pick up stale
											// values; a failed delete is swallowed by the inner
											// catch.
											if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini")))
											{
													File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
											}

											if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
											{
													File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));
											}
									}
									catch (Exception)
									{
									}
							}
							else
							{
									// Both settings come from ServerConfig.ini beside the
									// executable. Text that is not a number or a boolean makes
									// Convert throw, which the outer catch logs before any FTP
									// work starts.
									gFTPTimeout =
											Convert.ToInt32(ReadString("Server", "Timeout",
													Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini")));
									gbForcePassive =
											Convert.ToBoolean(ReadString("Server", "UsePassive",
													Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.ini")));
									// A fresh Ftp client is created and the connection fields are
									// refreshed from the text boxes before each login attempt.
									ftpClient = new Ftp();
									strFTPURL = this.txtFTPURL.Text;
									strFTPPort = this.txtFTPPort.Text;
									sUsername = this.txtFTPUser.Text;
									sPassword = this.txtFTPPassword.Text;
									sAccount = this.txtFTPAccountGroup.Text;
									var bChkCustomKey = false;
									var bSuccess = false;
									// Login is tried up to five times, with a 3-second sleep
									// before each retry. DoEvents on both sides of the sleep lets
									// the form repaint, so a full failure spends about 12 seconds
									// sleeping plus the login time.
									bSuccess = DoLogin_DR(true, ref bChkCustomKey, gFTPTimeout.ToString(), gbForcePassive);
									if (!bSuccess)
									{
											Application.DoEvents();
											Thread.Sleep(3000);
											Application.DoEvents();
											bSuccess = DoLogin_DR(true, ref bChkCustomKey, gFTPTimeout.ToString(), gbForcePassive);
											if (!bSuccess)
											{
													Application.DoEvents();
													Thread.Sleep(3000);
													Application.DoEvents();
													bSuccess = DoLogin_DR(true, ref bChkCustomKey, gFTPTimeout.ToString(), gbForcePassive);
													if (!bSuccess)
													{
															Application.DoEvents();
															Thread.Sleep(3000);
															Application.DoEvents();
															bSuccess = DoLogin_DR(true, ref bChkCustomKey, gFTPTimeout.ToString(), gbForcePassive);
															if (!bSuccess)
															{
																	Application.DoEvents();
																	Thread.Sleep(3000);
																	Application.DoEvents();
																	bSuccess = DoLogin_DR(true, ref bChkCustomKey, gFTPTimeout.ToString(), gbForcePassive);
															}
													}
											}
									}

									if (bSuccess)
									{
											var fSize = 0L;
											try
											{
													// GetSize throws when the remote file is missing,
													// and that is treated as size 0. A zero-length
													// DR.ini is therefore handled the same as an absent
													// one.
													fSize = ftpClient.GetSize("DR.ini");
											}
											catch (Exception)
											{
													fSize = 0;
											}

											if (fSize > 0)
											{
													// DlFile takes the local target, the remote name and
													// a subfolder, where "" means the current FTP
													// directory. Its result is only logged; reading
													// depends on File.Exists.
													bSuccess = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"), "DR.ini", "");
													rbManager.WriteLog("Downloading DR.ini - rtn - " + bSuccess, 0);
													Thread.Sleep(1000);
													rbManager.WriteLog("Reading DBType & Latest Folder from DR.ini File...", 0);
													if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini")))
													{
															var oINI = new IniFile(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
															var DBType = oINI.IniReadValue("DR", "DBType");
															var SubFolder = oINI.IniReadValue("DR", "SubFolder");
															if ((DBType != ""))
															{
																	if (
																			DBType == "1")
																	{
																			rbSQL.Checked = true;
																			lblSQLInfo.Visible = true;
																			lblClientSQLVersion.Visible = true;
																			lblClientSQLVersion.Text = "";
																			if ((Manager.sCommArg == "DR"))
																			{
																					lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg126",
																							"The version of the MS SQL installed in the new Client machine should be greater than or equal to that of the old machine.");
																			}
																			else
																			{
																					lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg127",
																							"The version of the MS SQL installed in the RBS Server should be greater than or equal to that of the client machine.");
																			}

																			if (string.IsNullOrEmpty(SubFolder))
																			{
																			}
																			else
																			{
																					try
																					{
																							// The size check builds the remote path from
																							// sFTPDirectory and SubFolder, while the download
																							// just below passes SubFolder to DlFile separately.
																							fSize = ftpClient.GetSize(Manager.AppendFS(sFTPDirectory, SubFolder) + "%session$info.ini");
																					}
																					catch (Exception)
																					{
																							fSize = 0;
																					}

																					if (fSize > 0)
																					{
																							bSuccess = DlFile(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"),
																									"%session$info.ini", SubFolder);
																							rbManager.WriteLog("Downloading %session$info.ini - rtn - " + bSuccess, 0);
																							Thread.Sleep(1000);
																							rbManager.WriteLog("Reading SQLVersion from %session$info.ini File...", 0);
																							if (
																									File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
																							{
																									var oINI1 =
																											new IniFile(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));
																									var strOldSQLVersion = oINI1.IniReadValue("Session", "SQLVersion");
																									rbManager.WriteLog("SQLVersion : " + strOldSQLVersion, 0);
																									if ((Manager.sCommArg == "DR"))
																									{
																											lblClientSQLVersion.Text = getcultureText(rbManager.langfile, "DR", "sMsg128",
																															"Old Client SQL Version") + " : " +
																													strOldSQLVersion.Replace("SQL Server ", "");
																									}
																									else
																									{
																											lblClientSQLVersion.Text = getcultureText(rbManager.langfile, "DR", "sMsg129",
																															"Client SQL Version") + " : " +
																													strOldSQLVersion.Replace("SQL Server ", "");
																									}
																							}
																					}
																			}
																	}
															}
													}
											}

											// Cleanup here runs only after a successful login,
											// since nothing can have been staged otherwise.
											if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini")))
											{
													File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "DR.ini"));
											}

											if (File.Exists(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini")))
											{
													File.Delete(Path.Combine(frmMyServer.txtTempLocation.Text, "%session$info.ini"));
											}
									}
							}
					}
					catch (Exception ex)
					{
							// All failures in either branch end here with only the message logged,
							// so callers see no difference between failure and "not SQL".
							rbManager.WriteLog("Excp(Get_DBType_DR) => Ex : " + ex.Message, 0);
					}
			}

			/// <summary>
			/// Stores the text in strDisplayText and forces the label, bar and form to repaint at
			/// once, so the change shows even while the UI thread stays busy.
			/// </summary>
			public void setDisplayText(string strText)
			{
					strDisplayText = strText;
					lblProgress.Text = strText;
					lblProgress.Refresh();
					prgDisaster.Refresh();

					Refresh();
			}

			/// <summary>
			/// Adds to the bar and caps at ProgressMax. For example, Value 95, Maximum 100 and
			/// increment 10 gives 100. A result below Minimum makes ProgressBar throw, which is
			/// swallowed, so the bar keeps its old value.
			/// </summary>
			public void IncrementProgress(int intIncrement)
			{
					try
					{
							var iNewValue = (prgDisaster.Value + intIncrement);
							if (iNewValue < ProgressMax)
							{
									prgDisaster.Value = iNewValue;
							}
							else
							{
									prgDisaster.Value = ProgressMax;
							}
					}
					catch (Exception)
					{
					}
			}

			/// <summary>
			/// Behaves exactly like IncrementProgress, including the cap at ProgressMax and the
			/// swallowed exception.
			/// </summary>
			public void IncrementProgressForDR(int intIncrement)
			{
					try
					{
							var iNewValue = (prgDisaster.Value + intIncrement);
							if (iNewValue < ProgressMax)
							{
									prgDisaster.Value = iNewValue;
							}
							else
							{
									prgDisaster.Value = ProgressMax;
							}
					}
					catch (Exception)
					{
					}
			}

			/// <summary>
			/// No capping happens here. A value outside Minimum..Maximum makes ProgressBar throw,
			/// which is swallowed, so the bar keeps its previous value.
			/// </summary>
			public void SetProgressValue(int intValue)
			{
					try
					{
							if (intValue < ProgressMax)
							{
									prgDisaster.Value = intValue;
							}
							else
							{
									prgDisaster.Value = intValue;
							}
					}
					catch (Exception)
					{
					}
			}

			/// <summary>
			/// Reads and writes prgDisaster.Maximum directly. Setting it below the current Value
			/// makes the WinForms ProgressBar lower Value to the new maximum.
			/// </summary>
			public int ProgressMax
			{
					get { return prgDisaster.Maximum; }
					set { prgDisaster.Maximum = value; }
			}

			/// <summary>
			/// bInputPanel true shows input controls and hides progress; false does the reverse and
			/// sets bStarted. In local mode grpInput always ends up matching bInputPanel because of
			/// the assignment after the branches.
			/// </summary>
			public void ShowDisplay(bool bInputPanel)
			{
					Cursor = Cursors.Arrow;
					if (bLocalRestore)
					{
							grpProgress.Visible = !(bInputPanel);
							if (bLocalStep1)
							{
									// bLocalFailureStep2 is used once: the branches that show
									// grpInput clear it.
									if (bLocalFailureStep2)
									{
											grpInput.Visible = (bInputPanel);
											btnBack.Visible = (bInputPanel);
											bLocalFailureStep2 = false;
									}
									else
									{
											// This marks the web input stage, which later steers
											// the non-local branch to grpWebInput instead of
											// grpRestore.
											grpWebInput.Visible = (bInputPanel);
											bWebRestoreInitialStage = true;
									}
							}
							else
							{
									grpInput.Visible = (bInputPanel);
									btnBack.Visible = (bInputPanel);
									bLocalFailureStep2 = false;
							}

							grpInput.Visible = (bInputPanel);
							btnNext.Visible = (bInputPanel);
							bStarted = !(bInputPanel);
							chkText.Enabled = (bInputPanel);
							txtEncryptionKey.Enabled = (bInputPanel);
							frmMyServer.cmbMethod.Enabled = (bInputPanel);
					}
					else
					{
							// FTP mode shows grpWebInput during the initial web stage, otherwise
							// grpRestore with the Back button. The credential boxes can be edited
							// only while input is shown.
							grpProgress.Visible = !(bInputPanel);
							if (bWebRestoreInitialStage)
							{
									grpWebInput.Visible = (bInputPanel);
							}
							else
							{
									grpRestore.Visible = (bInputPanel);
									btnBack.Visible = (bInputPanel);
							}

							btnNext.Visible = (bInputPanel);
							bStarted = !(bInputPanel);
							chkAscii.Enabled = (bInputPanel);
							txtKey.Enabled = (bInputPanel);
							frmMyServer.cmbMethod.Enabled = (bInputPanel);
							txtFTPUser.Enabled = (bInputPanel);
							txtFTPPassword.Enabled = (bInputPanel);
					}
			}

			/// <summary>
			/// Looks only at the character right after the first '('. For example, "data(P1).bak"
			/// gives true and "data(B).bak" gives false. No '(' or a '(' at index 0 gives false,
			/// and a '(' at the very end makes Substring throw to the caller.
			/// </summary>
			private bool isPatch(string strFile)
			{
					//// check if file is a patch type
					var iOpenParen = default(int);
					var iCloseParen = default(int);
					var bRetVal = false;
					var sLabel = @"P";
					iOpenParen = strFile.IndexOf('(');
					iCloseParen = strFile.IndexOf(')');
					if (iOpenParen > 0)
					{
							// patch = else its backup
							sLabel = strFile.Substring(iOpenParen + 1, 1);
							if (sLabel == @"P")
							{
									bRetVal = true;
							}
							else if (sLabel == @"B")
							{
									bRetVal = false;
							}
					}

					return bRetVal;
			}

			/// <summary>
			/// Rebuilds strDest from strSource plus strPatch and judges the result by
			/// PwaGetRunningStatus, not by PwaApplyPatch's return value. Success needs the constant
			/// below or a status of 100 or more, plus a non-empty destination file. Any other
			/// negative status logs and returns false, and 0 to 99 returns false with nothing
			/// deleted.
			/// </summary>
			public bool ApplyDraterel(string strSource, string strPatch, string strDest)
			{
					//// generate original file from patch and base ////
					var nRet = 0L;
					var runningstatus = 0L;
					var bRetVal = false;
					try
					{
							// Diagnostic logging happens only when DevLog is "TRUE" or "SREST", in
							// any letter case.
							if (Manager.DevLog.ToUpper() == "TRUE" || Manager.DevLog.ToUpper() == "SREST")
									rbManager.WriteLog("Calling ApplyDraterel()...", 3);
							if (Manager.DevLog.ToUpper() == "TRUE" || Manager.DevLog.ToUpper() == "SREST")
							{
									rbManager.WriteLog("strSource - " + strSource, 3);
									rbManager.WriteLog("strPatch - " + strPatch, 3);
									rbManager.WriteLog("strDest - " + strDest, 3);
							}

							PwaEnableThreadMode(0);
							nRet = PwaApplyPatch(strPatch, strSource, strDest);
							runningstatus = PwaGetRunningStatus();
							// The status is compared through its string form against the exact
							// constant, so only that value takes this branch.
							if (runningstatus.ToString() == "-4294901761") // IPC_APPLY_SUCCESSED
							{
									var fileInfo = new FileInfo(strDest);

									if (fileInfo.Exists)
									{
											if (fileInfo.Length > 0)
											{
													bRetVal = true;
													// The patch and base are deleted only after the
													// rebuilt file is confirmed non-empty, so a failed
													// rebuild leaves both inputs in place for another
													// attempt.
													if (File.Exists(strPatch))
															File.Delete(strPatch);

													if (File.Exists(strSource))
															File.Delete(strSource);
											}
									}
							}
							else
							{
									if (runningstatus < 0)
									{
											if (Manager.DevLog.ToUpper() == "TRUE" || Manager.DevLog.ToUpper() == "SREST")
													rbManager.WriteLog(
															"Error on Applying Patch: couldn't apply patch, ERROR CODE: " + runningstatus + " Filename: " + strSource, 3);
											return false;
									}
									else if (runningstatus >= 100)
									{
											var file1Info = new FileInfo(strDest);

											if (file1Info.Exists)
											{
													if (file1Info.Length > 0)
													{
															bRetVal = true;
															if (File.Exists(strPatch))
																	File.Delete(strPatch);

															if (File.Exists(strSource))
																	File.Delete(strSource);
													}
											}
									}
							}
					}
					catch (Exception ex)
					{
							if (Manager.DevLog.ToUpper() == "TRUE" || Manager.DevLog.ToUpper() == "SREST")
									rbManager.WriteLog("Error in applying Patch to the Base File, File: " + strSource + " Error: " + ex.Message, 3);
							return false;
					}

					return bRetVal;
			}

			/// <summary>
			/// Casts UserData to a bool without any further action.
			/// </summary>
			private void zEvents_ByteProgression(object source, Xceed.FileSystem.ByteProgressionEventArgs e)
			{
					if (e.UserData.ToString() != "" && e.UserData.ToString() != null)
					{
							var bDevLog = (bool) e.UserData;
					}
			}

			private void zEvents_ItemProgression(object source, Xceed.FileSystem.ItemProgressionEventArgs e)
			{
					var bDevLog = (bool) e.UserData;
			}

			/// <summary>
			/// UserData must be a bool. True logs the failure as a base-file decompression error,
			/// false as a general one, and a non-bool value makes the cast throw.
			/// </summary>
			private void zEvents_ItemException(object source, Xceed.FileSystem.ItemExceptionEventArgs e)
			{
					var bDevLog = (bool) e.UserData;
					if ((bDevLog))
							rbManager.WriteLog("Error in Decompressing Base File, Error Info: " + e.Exception.Message, 0);
					else
							rbManager.WriteLog("Error in Decompressing File, Error Info: " + e.Exception.Message, 0);
			}

			/// <summary>
			/// Tests whether the configured database can be opened. Access uses Jet 4.0 with
			/// DBPath. SQL uses SQLOLEDB with Windows authentication when DBUser is null or empty,
			/// otherwise with DBUser and DBPass. Any failure returns false.
			/// </summary>
			private bool CheckDBConnection()
			{
					bool bRetVal = false;
					string strConnection = "";
					try
					{
							if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
							{
									// Access
									strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + Manager.DBPath;
							}
							else
							{
									// SQL
									if (Manager.DBUser == null || Manager.DBUser == "")
											strConnection = "Provider=SQLOLEDB;Data Source=" + Manager.DBServer + ";Initial Catalog=" + Manager.DBName +
															";Integrated Security=SSPI;";
									else
											strConnection = "Provider=SQLOLEDB;Data Source=" + Manager.DBServer + ";Initial Catalog=" + Manager.DBName +
															";User ID=" + Manager.DBUser + ";Password=" + Manager.DBPass + ";";
							}

							try
							{
									// The using block disposes the connection even when Open
									// throws.
									using (var Conn = new OleDbConnection(strConnection))
									{
											Conn.Open();
											bRetVal = true;
											Conn.Close();
									}
							}
							catch
							{
									bRetVal = false;
							}
					}
					catch
					{
							bRetVal = false;
					}

					return bRetVal;
			}

			/// <summary>
			/// Only input that passes IsStringInHex is decrypted; any other text returns an empty
			/// string. Passing s by ref does not change the caller's variable because s is a local
			/// parameter copy. Null input makes Regex.IsMatch throw.
			/// </summary>
			public static string DecryptString(string s)
			{
					var outResult = string.Empty;
					if (IsStringInHex(s))
					{
							var oDEC = new DESBytes.clsDESBytesClass();
							outResult = oDEC.DecryptBYTES(ref s);
					}

					return outResult;
			}

			public static bool IsStringInHex(string input)
			{
					// The pattern needs one or more hex digits from start to end. For example,
					// "0a1F" matches, while "0x1F" and "" do not. \Z also accepts one trailing
					// newline, so "0a1F\n" matches.
					return Regex.IsMatch(input, @"\A\b[0-9a-fA-F]+\b\Z");
			}
	}
}
