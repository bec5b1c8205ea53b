/*
 * Uploads a queue of prepared backup files to an FTP server and records each result in the
 * transaction database, which is either an Access file (DBType 0) or SQL Server. StartTransfer
 * opens the server session and, if needed, fetches a session id through an INI round trip. It then
 * reads the queued rows from the batch Access database and walks them one at a time, honouring
 * Cancel and Pause from BackupProgressStatus before each row. Every row is uploaded, optionally
 * size-checked and retried once, then either catalogued and removed from the temp store or marked
 * failed with an exception record. The outcome is left in ST_TransferStatus as "Completed",
 * "Disconnected" or "Error".
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace VelreVel
{
	public partial class TransferLibrary
	{
		private void StartTransfer()
		{
			// These values are copied into working fields at the start of every run. The log path
			// is only replaced when a folder is configured; with a null or empty ST_LOGFolder,
			// strLog keeps whatever value it already held.
			strVersion = Version;
			lngLogSize = ST_LogSize;
			if (ST_LOGFolder != null && ST_LOGFolder != "")
			{
				strLog = ST_LOGFolder + "\\Transfer.log";
			}
			strBackupLog = BackupLogPath;
			// Default record count handed to ST_GetTransDetails. A positive FTPQueueLimit replaces
			// it, so a limit of 250 passes 250, while a limit of 0 or below keeps 100.
			int nbrRecords = 100;
			string sStoreName = "";
			string strSourcePath = "";
			string sorgFilePath = "";
			string sSubFolder = "";
			int iFileID = 0;
			long lngOrginFileSize = 0;
			long lngTraPrepSize = 0;
			long lngLPathID = 0;
			string sProcessStage = "";
			string sFilePathforDrateRel = "";
			string sExtension = "";
			bool bFlag = false;
            bool blnPlugin = false;
			string strViewAsPlugin = "";

			// strNpLog set to "True" or "Trans" turns on the numbered trace markers, such as "1.1"
			// or "3.2", that run through this method. Any other value suppresses them, although
			// some WriteLogFile calls with other levels still run.
			if (strNpLog == "True" || strNpLog == "Trans")
				WriteLogFile("Calling StartTransfer().", 0);
			string strConnStr = "", strConnTran = "";
			if (FTPQueueLimit > 0) {
				nbrRecords = FTPQueueLimit;
			}
			try
			{
				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("StartTransfer(). --> 1.1", 0);
				// Connection for Batch info - Access Only
				strConnStr = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(SR_TempDBLocation) + SR_TempDBName + "; Mode=16";

				// Transaction connection string
				if (DBType == 0)
					strConnTran = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(MDBPath) + MDBName + "; Mode=16";
				else {
					// A non-empty SQLUserName selects SQL login with uid/password. An empty one
					// falls back to integrated Windows security. The catalog name is fixed in both
					// cases.
					if (SQLUserName != "")
						strConnTran = "Initial Catalog=RBBACKUP;Data Source=" + SQLServerName + ";uid=" + SQLUserName + ";password=" + SQLPassword + ";persist security info=false;";
					else
						strConnTran = "Initial Catalog=RBBACKUP;Data Source=" + SQLServerName + ";integrated security=SSPI;persist security info=false;";
				}

				// Reset the bcTransfer.exe status is user initiated the cancel operation
				if (BackupProgressStatus == "Cancel") {
					// A cancel seen before connecting only resets the temp state. The method still
					// goes on to connect and read the queue, and the Cancel check at the top of
					// the row loop then stops before any file is sent. The status becomes
					// "Completed" only when UpdateDBTemp_MDB reports success.
					if (UpdateDBTemp_MDB(ST_DBTempConnString, true)) {
						ST_TransferStatus = "Completed";
					}
				}

				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("StartTransfer(). --> 1.2", 0);

				// Connect to the FTP server
				if (ConnectHSFTP())
				{
					// When no login record id is held yet, the session INI is uploaded and then
					// downloaded back over the local copy. Only after both steps succeed is RcdID
					// read from it. An empty result leaves ST_LoginRcdID unchanged.
					if (sLoginRcdID.Trim() == "") {
						// Verifying the RCDID is empty then access the Session Info
						string strRcdId = "";
						// The INIFile wrapper is created before the send and download. Its reads
						// at this point therefore see the downloaded contents, not the file as it
						// was when the object was built.
						TransferLibrary.INIFile SessionInfo = new INIFile(AppendBS(MDBPath) + "%session$info.ini");
						if (SendSessionInfo(AppendBS(MDBPath) + "%session$info.ini", "%session$info.ini"))
						{
							if (DownloadSessionInfo("%session$info.ini", AppendBS(MDBPath) + "%session$info.ini"))
							{
								strRcdId = SessionInfo.IniReadValue("Session", "RcdID");
								if (!string.IsNullOrEmpty(strRcdId))
								{
									ST_LoginRcdID = strRcdId;
									WriteLogFile("RCDProcess(). --> RCDID : " + strRcdId, 3);
									SessionInfo.IniWriteValue("Session", "RcdID", strRcdId.ToString());
								}
							}
						}
					}

					// Retriving the backup info from the batch
					if ((System.IO.File.Exists(AppendBS(SR_TempDBLocation) + SR_TempDBName))) {
						// The queue table is only refreshed when the batch database file exists.
						// If the file is missing, objDTtransfer keeps its current value.
						objDTtransfer = ST_GetTransDetails(nbrRecords, SR_TempDBLocation, SR_TempDBName);
					}

				}
				else
				{
					// Reset the bcTransfer.exe status is user initiated the cancel operation
					if (BackupProgressStatus == "Cancel") {
						if (UpdateDBTemp_MDB(ST_DBTempConnString, true)) {
							ST_TransferStatus = "Completed";
						}
					}
					else {
						// A failed first connection without a cancel is reported as
						// "Disconnected". The closing status step keeps that value instead of
						// overwriting it with "Completed".
						ST_TransferStatus = "Disconnected";
					}
					// A null table skips the queue loop, and a "Disconnected" set here is kept by
					// the "Completed" step below.
					objDTtransfer = null;
				}

				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("StartTransfer(). --> 1.3", 0);

				// Nothing below runs for a null or empty queue. Control goes straight to the
				// dispose step and the final status.
				if (objDTtransfer != null && objDTtransfer.Rows.Count > 0)
				{
					if (strNpLog == "True" || strNpLog == "Trans")
						WriteLogFile("StartTransfer(). --> 2.1", 0);

					if (strNpLog == "True" || strNpLog == "Trans")
					{
						// Diagnostic pass only, run when tracing is on. It builds the source path
						// without the SubFolder segment, so its File Exists line can disagree with
						// the real check made later. A non-numeric ID, OrigSize, PrepSize or
						// LPathID makes Convert throw, and the outer catch then marks the run
						// "Error".
						for (int i = 0; i < objDTtransfer.Rows.Count; i++)
						{
							//Source_Path and Filename
							strSourcePath = AppendBS(SR_TemPath) + objDTtransfer.Rows[i]["StoreName"].ToString();
							iFileID = Convert.ToInt32(objDTtransfer.Rows[i]["ID"].ToString());
							lngOrginFileSize = Convert.ToInt64(objDTtransfer.Rows[i]["OrigSize"].ToString());
							lngTraPrepSize = Convert.ToInt64(objDTtransfer.Rows[i]["PrepSize"].ToString());
							sorgFilePath = Convert.ToString(objDTtransfer.Rows[i]["Filename"].ToString());
							sProcessStage = Convert.ToString(objDTtransfer.Rows[i]["ProcessStage"].ToString());
							lngLPathID = Convert.ToInt64(objDTtransfer.Rows[i]["LPathID"].ToString());
							sFilePathforDrateRel = Convert.ToString(objDTtransfer.Rows[i]["Filename"].ToString());
							sExtension = Convert.ToString(objDTtransfer.Rows[i]["Extension"].ToString());
							WriteLogFile("StartTransfer(). --> sProcessStage : " + sProcessStage, 0);
							WriteLogFile("StartTransfer(). --> objDTtransfer.Rows.Count : " + objDTtransfer.Rows.Count.ToString(), 0);
							WriteLogFile("StartTransfer(). --> sSourcePath : " + strSourcePath.ToString() + " (FileID : " + iFileID.ToString() + ")", 0);
							WriteLogFile("StartTransfer(). --> sorgFilePath : " + sorgFilePath.ToString() + " - (Orig Size : " + lngOrginFileSize.ToString() + ") - (Prep Size : " + lngTraPrepSize.ToString() + ")", 0);
							if (File.Exists(strSourcePath))
								WriteLogFile("StartTransfer(). --> File Exists : TRUE", 0);
							else
								WriteLogFile("StartTransfer(). --> File Exists : FALSE", 0);
						}
					}

					if (strNpLog == "True" || strNpLog == "Trans")
						WriteLogFile("StartTransfer(). --> 2.2", 0);

					// Retriving the patch detail from the datbase
					if ((File.Exists(AppendBS(SR_TempDBLocation) + SR_TempDBName)))
					{
						// The patch table is loaded once per batch and later queried after each
						// successful upload when ST_DrateRel is set. It is only loaded when the
						// batch database file exists.
						objDTpatch = ST_GetPatchDetails(SR_TempDBLocation, SR_TempDBName);
					}

					// For each backup file in queue
					for (int i = 0; i < objDTtransfer.Rows.Count; i++)
					{
						if (strNpLog == "True" || strNpLog == "Trans")
							WriteLogFile("StartTransfer(). --> 3.1", 0);

						// IsFileTransferred is reset for every row. Later steps (long path
						// cleanup, catalog insert, archive bit reset) all read it as this row's
						// outcome.
						IsFileTransferred = false;
						WriteLogFile("StartTransfer(). --> BackupProgressStatus : " + BackupProgressStatus.ToString(), 3);
						// Cancel button is pressed
						if (BackupProgressStatus == "Cancel")
						{
							// On cancel, the queue table is dropped and the loop left. Rows not
							// yet processed stay in the temp database because nothing clears them.
							// The dispose step after the loop then meets a null table, and its
							// empty catch absorbs the resulting exception.
							i = 0;
							objDTtransfer = null;
							if (UpdateDBTemp_MDB(ST_DBTempConnString, true))
							{
								ST_TransferStatus = "Completed";
							}
							break;
						}
						// Pause button is pressed - STAY IN THIS LOOP UNTIL USER CLICKS ON THE RESUME BUTTON
						else if (BackupProgressStatus == "Pause")
						{
							// Pause holds the loop on the same row. The for statement's i++ undoes
							// this decrement, so row i is revisited and BackupProgressStatus is
							// re-read and logged on every pass until it changes to Cancel or
							// something else.
							i--;
						}
						else
						{
							if (strNpLog == "True" || strNpLog == "Trans")
								WriteLogFile("StartTransfer(). --> 4.1", 0);

							///Reconnect the FTP connection
							if (!ConnectHSFTP())
							{
								// The session is re-established before each row. If that fails,
								// the loop ends and the remaining rows stay queued. A pending
								// cancel turns into "Completed", and anything else turns into
								// "Disconnected".
								if (BackupProgressStatus == "Cancel")
								{
									UpdateDBTemp_MDB(ST_DBTempConnString, true);
									ST_TransferStatus = "Completed";
									break;
								}
								else
								{
									ST_TransferStatus = "Disconnected";
									break;
								}
							}

							///Retriving the restore path and path id 
							sSubFolder = Convert.ToString(objDTtransfer.Rows[i]["SubFolder"].ToString());
							// Slashes are stripped from the stored subfolder, so "/A1/" becomes
							// "A1". The cleaned value is used both for the local source path and,
							// through AppendFS, for the remote directory.
							sSubFolder = sSubFolder.Replace("/", "");
							sStoreName = objDTtransfer.Rows[i]["StoreName"].ToString();
							strSourcePath = AppendBS(SR_TemPath) + AppendBS(sSubFolder) + objDTtransfer.Rows[i]["StoreName"].ToString();
							iFileID = Convert.ToInt32(objDTtransfer.Rows[i]["ID"].ToString());
							lngOrginFileSize = Convert.ToInt64(objDTtransfer.Rows[i]["OrigSize"].ToString());
							lngTraPrepSize = Convert.ToInt64(objDTtransfer.Rows[i]["PrepSize"].ToString());
							sorgFilePath = Convert.ToString(objDTtransfer.Rows[i]["Filename"].ToString());
							sProcessStage = Convert.ToString(objDTtransfer.Rows[i]["ProcessStage"].ToString());
							sFilePathforDrateRel = Convert.ToString(objDTtransfer.Rows[i]["Filename"].ToString());
							sExtension = Convert.ToString(objDTtransfer.Rows[i]["Extension"].ToString());
							try
							{
								// blnPlugin is true for any non-empty Plugin value. The catch
								// covers a table without a Plugin column, since the DataRow
								// indexer throws for an unknown column name. Plugin rows later
								// skip the archive bit reset.
								if (string.IsNullOrEmpty(objDTtransfer.Rows[i]["Plugin"].ToString()))
								{
									blnPlugin = false;
								}
								else
								{
									blnPlugin = true;
								}
							}
							catch (Exception e)
							{
								blnPlugin = false;
							}

							try {
								if (string.IsNullOrEmpty(objDTtransfer.Rows[i]["Plugin"].ToString()))
								{
									strViewAsPlugin = "";
								}
								else
								{
									// The raw Plugin text is kept separately so the patch step can
									// compare it against "Exchange Server".
									strViewAsPlugin = objDTtransfer.Rows[i]["Plugin"].ToString();
								}
							}
							catch (Exception e)
							{
								strViewAsPlugin = "";
							}
							
							lngLPathID = Convert.ToInt64(objDTtransfer.Rows[i]["LPathID"].ToString());
							// A positive LPathID replaces the Filename column with a name looked
							// up by that id. That value then drives the log lines and
							// ResetArchieveBit. sFilePathforDrateRel still holds the column value
							// used to match patch rows.
							if (lngLPathID > 0)
							{
								if (DBType == 0)
									sorgFilePath = ST_GetFileName_256_MDB(strConnTran, lngLPathID);
								else
									sorgFilePath = ST_GetFileName_256_SQL(lngLPathID);
							}

							// The override forces every row down the stage-5 path. bFlag then
							// decides whether failures are counted, written as exceptions and have
							// their long path and remote copy removed. It is also passed to
							// FileTransfer and to the temp-catalog clearing call.
							if (ST_OverrideNGTransfer)
								sProcessStage = "5";
							///Verifying the transfer type. Standard or No-Group
							if (sProcessStage == "5")
								bFlag = true;
							else
								bFlag = false;

							///Checking the file is exist in source location
							if (File.Exists(strSourcePath))
							{
								// IDs collect into a comma-separated list across the whole batch,
								// for example "12,15,18". Duplicates are not filtered out.
								if (String.IsNullOrEmpty(ST_FileID)) {
									// ST_FileID collects IDs across the whole batch, for example
									// "12,15,18". Duplicates are not filtered out.
									ST_FileID = iFileID.ToString();
								} else {
									ST_FileID = ST_FileID + "," + iFileID.ToString();
								}

								// ST_SubFolder remembers the last remote folder. DoMakeDirectory
								// is only called when a row's subfolder differs from the previous
								// one, so consecutive rows in the same folder create it once.
								if (ST_SubFolder != sSubFolder)
								{
									ST_SubFolder = sSubFolder;
									DoMakeDirectory(sSubFolder);
								}
								mlngFileRetryCNT = 0;
							
								ini_Culture = new TransferLibrary.INIFile(sCulturePath);
								// The new expression never yields null, so this branch is taken
								// only when sCulturePath is empty. For other cultures, the text
								// comes from the INI with "Transferring" as its default. The file
								// size formatted by FileSize is appended in all three cases.
								if (ini_Culture == null || string.IsNullOrEmpty(sCulturePath))
								{
									sTransferProgress = "Transferring (" + FileSize(lngOrginFileSize) + ")";
								}
								else if (sCulture != "English US")
								{
									sTransferProgress = sTransferProgress = ini_Culture.IniReadValue("frmZalroVel", "sTransferProgress2", "Transferring") + " (" + FileSize(lngOrginFileSize) + ")";
								}
								else
								{
									sTransferProgress = "Transferring (" + FileSize(lngOrginFileSize) + ")";
								}

								try {
									// Any error while removing BCTransfer.ini before the upload is
									// ignored, including a missing file.
									File.Delete(AppendBS(MDBPath) + "BCTransfer.ini");
								} catch {

								}

								///Transfer the file to FTP Server
								if (FileTransfer(strSourcePath, sSubFolder, sStoreName, sorgFilePath, lngTraPrepSize, bFlag))
								{
									// Cancel button is pressed
									if (BackupProgressStatus == "Cancel")
									{
										i = 0;
										objDTtransfer = null;
										if (UpdateDBTemp_MDB(ST_DBTempConnString, true))
										{
											ST_TransferStatus = "Completed";
										}
										break;
									}
									// A pause that arrives after a successful upload lets this file be
									// verified and catalogued below (row i) and holds the next row at
									// the loop's top.

									WriteLogFile("StartTransfer(). --> ST_VerifyFileinServer : " + ST_VerifyFileinServer, 3);
									// With verification on, the size reported by the server must
									// equal the prepared size. If it does not, one retry is made.
									// A remote copy larger than expected is deleted first, for
									// example prep 1000 against server 1200, while a smaller one,
									// such as 800, is simply sent again. A second mismatch is
									// final.
									if (ST_VerifyFileinServer)
									{
										long lngFileSize = 0;

										// Verifying in the server and retrive the size of the file in storing Server
										lngFileSize = VerifyServer(AppendFS(sFTPDirectory, sSubFolder) + sStoreName, 0);
										// Check the file size in server is wrong
										if (lngFileSize != lngTraPrepSize)
										{
											//delete the file
											if (lngFileSize > lngTraPrepSize)
											{
												try
												{ 
													// The remote delete uses the current session if it
													// is still connected, or opens a new one. Failures
													// are only logged, and the retry upload goes ahead
													// either way.
													if (ftpClnt.Connected) {
														ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sStoreName);
													} else {
														if (ConnectHSFTP()) {
															ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sStoreName);
														}
													}
												}
												catch (Exception ex)
												{
													WriteLogFile("Excp(StartTransfer(ftpClnt)). Ex -- " + ex.Message.ToString(), 0);
												}
											}

											///Compare the file size if it is not equal and retry the transfer
											WriteLogFile("StartTransfer(). --> Retry filetransfer...", 3);
											if (FileTransfer(strSourcePath, sSubFolder, sStoreName, sorgFilePath, lngTraPrepSize, bFlag))
											{
												//Verifing the file size in server
												lngFileSize = VerifyServer(AppendFS(sFTPDirectory, sSubFolder) + sStoreName, 0);
												///Finally faild the file transfer
												if (lngFileSize != lngTraPrepSize)
												{
													// Final failure after the retry. Counters, the
													// failure log and the exception record (code 504)
													// are only written for stage-5 rows. Other rows are
													// silently cleared from the temp catalog.
													IsFileTransferred = false;
													ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, bFlag);
													if (bFlag)
													{
														@IncrementFilesNotTransferred(lngOrginFileSize);
														WriteLogFile("File is not transferred. FileName : " + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 0);
														WriteLogFile("FILE INTEGRITY VERIFIED FAILED: " + sorgFilePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 0, 0);
														// In the in-memory queue row, ProcessStage "3" with
														// Status 1 marks failure, and "4" with Status 2
														// marks success.
														objDTtransfer.Rows[i]["ProcessStage"] = "3";
														objDTtransfer.Rows[i]["Status"] = 1;
														WriteLogFile("StartTransfer(). --> State : 2", 3);
														WriteLogFile("StartTransfer(). --> lngFileSize : " + lngFileSize.ToString(), 3);
														WriteLogFile("StartTransfer(). --> lngTraPrepSize : " + lngTraPrepSize.ToString(), 3);

														if (DBType == 0)
															WriteException_MDB(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE INTEGRITY VERIFIED FAILED.", 504);
														else
															WriteException_SQL(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE INTEGRITY VERIFIED FAILED.", 504);
													}
												}
												///Update the catalog for finding the file transferred to FTP Server
												else
												{
													IsFileTransferred = true;
													@IncrementFilesTransferred(lngOrginFileSize, lngTraPrepSize);
													objDTtransfer.Rows[i]["ProcessStage"] = "4";
													objDTtransfer.Rows[i]["Status"] = 2;
													WriteLogFile("STORED as : " + AppendBS(sSubFolder) + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 3);
													WriteLogFile("TRANSFERRED : " + strSourcePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 3);
													WriteLogFile("STORED SIZE: " + sorgFilePath.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 2, 0);
													WriteLogFile("FILE INTEGRITY VERIFIED: " + sorgFilePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 1, 0);
													WriteLogFile("Trans.Size : " + lngFileSize.ToString(), 3);
													WriteLogFile("File Transferred - [F.ID] = " + iFileID.ToString() + " - [FileName] = " + sorgFilePath + "[" + mlngFilesTransferred.ToString() + "] - [Size] = " + lngOrginFileSize.ToString() + " - [P.Stage] = " + sProcessStage.ToString(), 3);
												}
											}
											else
											{
												// The retry upload itself failed. The row is handled
												// like a size mismatch: cleared from the temp
												// catalog and, for stage-5 rows only, counted and
												// recorded as an exception with code 504.
												IsFileTransferred = false;
												ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, bFlag);
												if (bFlag)
												{
													WriteLogFile("StartTransfer(). --> State : 1", 3);
													WriteLogFile("StartTransfer(). --> lngFileSize : " + lngFileSize.ToString(), 3);
													WriteLogFile("StartTransfer(). --> lngTraPrepSize : " + lngTraPrepSize.ToString(), 3);
													@IncrementFilesNotTransferred(lngOrginFileSize);
													WriteLogFile("File is not transferred. FileName : " + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 0);
													WriteLogFile("FILE INTEGRITY VERIFIED FAILED: " + sorgFilePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 0, 0);
													objDTtransfer.Rows[i]["ProcessStage"] = "3";
													objDTtransfer.Rows[i]["Status"] = 1;
													if (DBType == 0)
														WriteException_MDB(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE INTEGRITY VERIFIED FAILED.", 504);
													else
														WriteException_SQL(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE INTEGRITY VERIFIED FAILED.", 504);
												}
											}
										}
										///It means that the file transferred correctly
										else
										{
											// The first verification matched, so the row is
											// recorded as transferred without a retry.
											IsFileTransferred = true;
											@IncrementFilesTransferred(lngOrginFileSize, lngTraPrepSize);
											objDTtransfer.Rows[i]["ProcessStage"] = "4";
											objDTtransfer.Rows[i]["Status"] = 2;
											WriteLogFile("STORED as : " + AppendBS(sSubFolder) + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 3);
											WriteLogFile("TRANSFERRED : " + strSourcePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 3);
											WriteLogFile("STORED SIZE: " + sorgFilePath.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 2, 0);
											WriteLogFile("FILE INTEGRITY VERIFIED: " + sorgFilePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 1, 0);
											WriteLogFile("Trans.Size : " + lngFileSize.ToString(), 3);
											WriteLogFile("File Transferred - [F.ID] = " + iFileID.ToString() + " - [FileName] = " + sorgFilePath + "[" + mlngFilesTransferred.ToString() + "] - [Size] = " + lngOrginFileSize.ToString() + " - [P.Stage] = " + sProcessStage.ToString(), 3);
										}
									}
									else
									{
										// With verification off, the success returned by
										// FileTransfer is taken as the result and no size check is
										// made.
										IsFileTransferred = true;
										@IncrementFilesTransferred(lngOrginFileSize, lngTraPrepSize);
										objDTtransfer.Rows[i]["ProcessStage"] = "4";
										objDTtransfer.Rows[i]["Status"] = 2;
										WriteLogFile("STORED as : " + AppendBS(sSubFolder) + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 3);
										WriteLogFile("TRANSFERRED : " + strSourcePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 3);
										WriteLogFile("STORED SIZE: " + sorgFilePath.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 2, 0);
										WriteLogFile("TRANSFERRED: " + sorgFilePath.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 1, 0);
										WriteLogFile("File Transferred - [F.ID] = " + iFileID.ToString() + " - [FileName] = " + sorgFilePath + "[" + mlngFilesTransferred.ToString() + "] - [Size] = " + lngOrginFileSize.ToString() + " - [P.Stage] = " + sProcessStage.ToString(), 3);
									}
								}
								///File transfer failed
								else
								{
									// Cancel button is pressed
									if (BackupProgressStatus == "Cancel")
									{
										// A cancel after a failed upload records nothing for this
										// row before leaving the loop.
										i = 0;
										objDTtransfer = null;
										if (UpdateDBTemp_MDB(ST_DBTempConnString, true))
										{
											ST_TransferStatus = "Completed";
										}
										break;
									}
									// A pause that arrives after a failed upload lets this row's
									// failure be recorded below (row i) and holds the next row at
									// the loop's top.

									IsFileTransferred = false;
									// For a failed upload of a stage-5 row, the partial remote
									// file is deleted, the failure is counted, the long path entry
									// is removed and an exception with code 604 is written. Rows
									// at other stages are only cleared from the temp catalog.
									ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, bFlag);
									if (bFlag)
									{
										try
										{ 
											if (ftpClnt.Connected) {
												ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sStoreName);
											} else {
												if (ConnectHSFTP()) {
													ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sStoreName);
												}
											}
										}
										catch (Exception ex)
										{
											WriteLogFile("Excp(StartTransfer(ftpClnt)). Ex -- " + ex.Message.ToString(), 0);
										}
										@IncrementFilesNotTransferred(lngOrginFileSize);
										WriteLogFile("File is not transferred. FileName : " + sStoreName.ToString() + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 0);
										WriteLogFile("FILE NOT TRANSFERRED: " + sStoreName.ToString() + " - (Orig.Size: " + lngOrginFileSize.ToString() + " Bytes)", 0, 0);
										objDTtransfer.Rows[i]["ProcessStage"] = "3";
										objDTtransfer.Rows[i]["Status"] = 1;
										///Delete the long path
										if (lngLPathID > 0)
										{
											if (DBType == 0)
												DeleteLongPath256_MDB(strConnTran, lngLPathID);
											else
												DeleteLongPath256_SQL(lngLPathID);
										}
										// The retry limit text shows FTPFileRetry as both the
										// count reached and the maximum.
										if (DBType == 0)
											WriteException_MDB(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE NOT TRANSFERRED. Maximum retry count reached (" + FTPFileRetry.ToString() + " out of " + FTPFileRetry.ToString() + ")", 604);
										else
											WriteException_SQL(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE NOT TRANSFERRED. Maximum retry count reached (" + FTPFileRetry.ToString() + " out of " + FTPFileRetry.ToString() + ")", 604);
									}
								}
								// Covers the verification-failure paths, which do not remove the
								// long path entry themselves. On the failed-upload path, a stage-5
								// row with a positive LPathID reaches the deletion call a second
								// time here.
								if (lngLPathID > 0 && (!IsFileTransferred))
								{
									if (bFlag)
									{
										///Delete the long path
										if (DBType == 0)
											DeleteLongPath256_MDB(strConnTran, lngLPathID);
										else
											DeleteLongPath256_SQL(lngLPathID);
									}
								}

								// If file transferred then add it to the server
								if (IsFileTransferred)
								{
									if (DBType == 0)
									{
										// The row index i is passed rather than the row's values.
										// Archive bit reset, source file deletion, patch update
										// and temp-catalog clearing all happen only when the
										// catalog insert succeeds. If it fails, the prepared file
										// and its temp entry are left in place.
										if (InsertPrimaryCatalogforServerTransfer_MDB(strConnTran, i))
										{
											/// Performing the process for reset the archive bit
											if (!string.IsNullOrEmpty(strSourcePath))
											{
												if (IsFileTransferred == true && !blnPlugin)
												{
													// The archive bit is reset on the original file
													// name, not on the prepared temp copy, and never for
													// plugin rows.
													ResetArchieveBit(sorgFilePath);
												}
											} // if (!string.IsNullOrEmpty(strSourcePath))

											try
											{
												if (File.Exists(strSourcePath))
												{
													// The prepared copy is removed once it is
													// catalogued. A delete error is logged but does not
													// undo the catalog entry.
													File.Delete(strSourcePath);
												}
											}
											catch (Exception ex)
											{
												WriteLogFile("Excp(StartTransfer(File.Exists)). Ex -- " + ex.Message.ToString(), 0);
												WriteLogFile("StartTransfer(). -- sSourcePath : " + strSourcePath.ToString() , 0);
											}

											// Patch bookkeeping is skipped for rows whose plugin
											// is "Exchange Server". The query reads the patch
											// table loaded before the loop, so that table must be
											// present whenever ST_DrateRel is set.
											if (ST_DrateRel && strViewAsPlugin != "Exchange Server")
											{
												string sReturnType = "";
												string sReturnType2 = "";
												int iReturnCnt = 0;
												int iReturnCntReset = 0;
												EnumerableRowCollection<DataRow> query = from DataRow myRow in objDTpatch.AsEnumerable() where myRow.Field<string>("FilePath") == sFilePathforDrateRel && myRow.Field<string>("Extension") == sExtension select myRow;
												if (query != null)
												{
													// With no matching patch row, the values keep their
													// defaults ("", "", 0, 0). sReturnType2 is then not
													// "INS", so the update call runs.
													DataTable dtResult = query.Any() ? query.CopyToDataTable() : null;
													if (dtResult != null && dtResult.Rows.Count > 0)
													{
														// Missing columns come back as DBNull rather than
														// null, and Convert.ToString turns DBNull into an
														// empty string. The two counts are mapped to 0
														// explicitly.
														sReturnType = Convert.ToString(dtResult.Rows[0]["BasePatchName"] ?? "");
														sReturnType2 = Convert.ToString(dtResult.Rows[0]["LastBaseName"] ?? "");
														iReturnCnt = dtResult.Rows[0]["PatchCount"] is DBNull ? 0 : Convert.ToInt32(dtResult.Rows[0]["PatchCount"]);
														iReturnCntReset = dtResult.Rows[0]["PatchStatus"] is DBNull ? 0 : Convert.ToInt32(dtResult.Rows[0]["PatchStatus"]);
													}
												}
												// LastBaseName is compared case-insensitively, so
												// "ins" also selects the insert path. Every other
												// value, including empty, goes to the update.
												if (sReturnType2.ToUpper() == "INS")
												{
													if (InsertPatch_MDB(strConnTran, SetID, sFilePathforDrateRel, sExtension, sReturnType, sReturnType2, iReturnCnt, iReturnCntReset))
													{
													}
												}
												else
												{
													UpdatePatch_MDB(strConnTran, SetID, sFilePathforDrateRel, sExtension, sReturnType, sReturnType2, iReturnCnt, iReturnCntReset, sFilePathforDrateRel);
												}
											}
											/// Clear the file from the temp db
											if (System.IO.File.Exists(AppendBS(SR_TempDBLocation) + SR_TempDBName ))
											{
												// Once catalogued, the temp entry is cleared with
												// true regardless of bFlag, and only while the batch
												// database file exists.
												ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, true);
											}
										} // if (InsertPrimaryCatalogforServerTransfer_MDB(strConnTran, i))
									} 
									else
									{
										// SQL Server counterpart of the sequence above, with the
										// same order and the same dependence on a successful
										// catalog insert.
										if (InsertPrimaryCatalogforServerTransfer_SQL(strConnTran, i))
										{
											/// Performing the process for reset the archive bit
											if (!string.IsNullOrEmpty(strSourcePath))
											{
												if (IsFileTransferred == true && !blnPlugin)
												{
													ResetArchieveBit(sorgFilePath);
												}
											} // if (!string.IsNullOrEmpty(strSourcePath))

											try
											{
												if (File.Exists(strSourcePath))
												{
													File.Delete(strSourcePath);
												}
											}
											catch (Exception ex)
											{
												WriteLogFile("Excp(StartTransfer(File.Exists)). Ex -- " + ex.Message.ToString(), 0);
												WriteLogFile("StartTransfer(). -- sSourcePath : " + strSourcePath.ToString(), 0);
											}

											if (ST_DrateRel && strViewAsPlugin != "Exchange Server")
											{
												string sReturnType = "";
												string sReturnType2 = "";
												int iReturnCnt = 0;
												int iReturnCntReset = 0;
												EnumerableRowCollection<DataRow> query = from DataRow myRow in objDTpatch.AsEnumerable() where myRow.Field<string>("FilePath") == sFilePathforDrateRel && myRow.Field<string>("Extension") == sExtension select myRow;
												if (query != null)
												{
													DataTable dtResult = query.Any() ? query.CopyToDataTable() : null;
													if (dtResult != null && dtResult.Rows.Count > 0)
													{
														sReturnType = Convert.ToString(dtResult.Rows[0]["BasePatchName"] ?? "");
														sReturnType2 = Convert.ToString(dtResult.Rows[0]["LastBaseName"] ?? "");
														iReturnCnt = dtResult.Rows[0]["PatchCount"] is DBNull ? 0 : Convert.ToInt32(dtResult.Rows[0]["PatchCount"]);
														iReturnCntReset = dtResult.Rows[0]["PatchStatus"] is DBNull ? 0 : Convert.ToInt32(dtResult.Rows[0]["PatchStatus"]);
													}
												}
												if (sReturnType2.ToUpper() == "INS")
												{
													if (InsertPatch_SQL(strConnTran, SetID, sFilePathforDrateRel, sExtension, sReturnType, sReturnType2, iReturnCnt, iReturnCntReset))
													{
													}
												}
												else
												{
													UpdatePatch_SQL(SetID, sFilePathforDrateRel, sExtension, sReturnType, sReturnType2, iReturnCnt, iReturnCntReset, sFilePathforDrateRel);
												}
											}
											/// Clear the file from the temp db
											if (System.IO.File.Exists(AppendBS(SR_TempDBLocation) + SR_TempDBName ))
											{
												ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, true);
											}
										} // if (InsertPrimaryCatalogforServerTransfer_SQL(strConnTran, i))
									}
								}
							}
							else
							{
								// The prepared file is missing. The code checks whether the file
								// is already catalogued: the Access path looks it up by Filename,
								// while the SQL path looks it up by StoreName.
								WriteLogFile("StartTransfer(). --> DBType = " + DBType.ToString(), 3);
								bool blnFound = false;
								if (DBType == 0) {
									blnFound = CheckFileExist_MDB(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Extension"].ToString());
									// sListWarning keeps Filenames already reported during the
									// run. Each missing file therefore raises one warning, one 404
									// exception and one count, even if it is queued again.
									bool blnExist = (sListWarning.Exists(x => x == objDTtransfer.Rows[i]["Filename"].ToString()));
									if (!blnExist && !blnFound) {
										WriteLogFile("WARN: FILE NOT EXIST IN TEMP LOCATION. FILENAME = " + sorgFilePath.ToString(), 0, 0);
										WriteException_MDB(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE NOT EXIST IN TEMP LOCATION.", 404);
										@IncrementFilesNotTransferred(lngOrginFileSize);
										sListWarning.Add(objDTtransfer.Rows[i]["Filename"].ToString());
									}
								} else {
									blnFound = CheckFileExist_SQL(Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["StoreName"].ToString(), objDTtransfer.Rows[i]["Extension"].ToString());
									bool blnExist = (sListWarning.Exists(x => x == objDTtransfer.Rows[i]["Filename"].ToString()));
									if (!blnExist && !blnFound) {
										WriteLogFile("WARN: FILE NOT EXIST IN TEMP LOCATION. FILENAME = " + sorgFilePath.ToString(), 0, 0);
										WriteException_SQL(strConnTran, Convert.ToInt32(objDTtransfer.Rows[i]["SetNameID"].ToString()), objDTtransfer.Rows[i]["Extension"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), objDTtransfer.Rows[i]["Filename"].ToString(), "FILE NOT EXIST IN TEMP LOCATION.", 404);
										@IncrementFilesNotTransferred(lngOrginFileSize);
										sListWarning.Add(objDTtransfer.Rows[i]["Filename"].ToString());
									}
								}
								// Only files not found in the catalog lose their long path entry.
								if (!blnFound) {
                                    ///Delete the long path
                                    if (lngLPathID > 0)
                                    {
                                        if (DBType == 0)
                                            DeleteLongPath256_MDB(strConnTran, lngLPathID);
                                        else
                                            DeleteLongPath256_SQL(lngLPathID);
                                    }
                                    WriteLogFile("StartTransfer(). --> File not exist in temp location. Filename = " + strSourcePath + ". P.Stage (" + sProcessStage + ")", 3);
                                    WriteLogFile("StartTransfer(). --> Org. Filename = " + sorgFilePath, 3);
                                }
								// Whether or not the file was found in the catalog, the row is
								// marked failed and cleared from the temp catalog, so it will not
								// be retried from this queue.
								IsFileTransferred = false;
								objDTtransfer.Rows[i]["ProcessStage"] = "3";
								objDTtransfer.Rows[i]["Status"] = 1;
								ClearCatalogTempforServerTransfer_MDB(strConnStr, iFileID, bFlag);
							}
							if (strNpLog == "True" || strNpLog == "Trans")
								WriteLogFile("StartTransfer(). --> 4.2", 0);
						}
						if (strNpLog == "True" || strNpLog == "Trans")
							WriteLogFile("StartTransfer(). --> 3.2", 0);
					}
					if (strNpLog == "True" || strNpLog == "Trans")
						WriteLogFile("StartTransfer(). --> 2.3", 0);
				}
				if (strNpLog == "True" || strNpLog == "Trans")
					WriteLogFile("StartTransfer(). --> 1.4", 0);
				try
				{
					// objDTtransfer is null after a cancel or a failed connection. The exception
					// thrown by Dispose in that case is absorbed by the empty catch.
					objDTtransfer.Dispose();
					objDTtransfer = null;
				}
				catch
				{
				}
				// This runs whenever the try block ends without throwing. A "Disconnected" set
				// earlier, including from the failed reconnect inside the loop, stays.
				if (ST_TransferStatus != "Disconnected")
					ST_TransferStatus = "Completed";
				// The progress text is emptied so callers no longer show a file in transit.
				sTransferProgress = "";
			}
			catch (Exception e)
			{
				WriteLogFile("Excp(StartTransfer()). Ex -- " + e.Message.ToString(), 0);
				WriteLogFile("StartTransfer(). --> Batch ConnStrMDB : " + strConnStr, 0);
				// The SQL password, when one is set, is replaced by asterisks before the
				// transaction connection string is written to the log.
				WriteLogFile("StartTransfer(). --> Trans. ConnStr : " + (string.IsNullOrEmpty(SQLPassword) ? strConnTran : strConnTran.Replace(SQLPassword, "****")), 0);
				// Any exception thrown inside the try, including a Convert failure on a malformed
				// queue value, ends the run as "Error". Rows after the failing one are not
				// processed.
				ST_TransferStatus = "Error";
				sTransferProgress = "";

				try
				{
					objDTtransfer.Dispose();
					objDTtransfer = null;
				}
				catch
				{
				}
			}
			// With tracing on, the final status is logged for every outcome, including after an
			// exception.
			if (strNpLog == "True" || strNpLog == "Trans") {
				WriteLogFile("StartTransfer(). --> ST_TransferStatus : " + ST_TransferStatus, 0);
				WriteLogFile("StartTransfer(). --> End", 0);
			}

		}
	}
}
