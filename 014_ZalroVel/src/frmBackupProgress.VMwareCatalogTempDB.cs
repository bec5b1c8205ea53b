/*
 * Adds VMware backup entries to a numbered temp-database table, one row per successful call. The
 * first method writes a scan-stage row (ProcessStage "0"). It moves to a new table when the count
 * of inserted plus skipped files reaches set totals. The second method writes a row already marked
 * ProcessStage "4" and Status 2 under the caller's store name. It then copies the running totals
 * into the prepare and transfer progress objects and the BA_ counters. Both open a new connection
 * for each row and move to the next subfolder every intScanSize inserted files. Both share the
 * Counter totals with other code, return early on cancel, and log errors instead of throwing them.
 */
using System;
using System.Globalization;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RBSysLibNet82;
using ZalroVel;
using RemoteExchClient;
using RBExch2010;

namespace ZalroVel
{
public partial class frmBackupProgress : Form
{
		/// <summary>
		/// Writes one scan-stage catalog row for a VMware file. Before the insert it may close the
		/// current temp table and open the next one. It advances Counter.Files_Inserted and
		/// Counter.Bytes_Inserted only when the insert succeeds.
		/// </summary>
		private void Append_Catalog_VMWare_Plugin_SQLTDB(string sVMWareFile, string sVMWareFilePath, long lnlVMWareFileSize, DateTime dtVMWareModifiedDate, DateTime dtVMWareCreatedDate, string sInstanceName)
		{
			try
			{
				// The cancel test ignores case, because the status is upper-cased first. On
				// cancel, or once the session quota flag is set, nothing is written and no counter
				// changes.
				if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
				{
					return;
				}
				log.WriteLog("Calling Append_Catalog_VMWare_Plugin_SQLTDB()...", LOG3, SESSION_LOG, "S");
				// This runs before any DBConn value is read below, because the table counters,
				// table name and connection string all come from DBConn.
				SQL_TempDB_ConnectionString();
				// Table sizes follow the total of inserted plus skipped rows. The first table
				// takes 500 rows, the next takes 1000 (rows 501 to 1500), and the next takes 5000
				// (rows 1501 to 6500). After that, each table takes
				// SQL_TempDB_MaxRecordsCountPerTable rows. The test runs before the insert, so at
				// a total of 500 the 501st row goes into the newly added table.
				// iScan_Rec_Per_Batch is set to match each size.
				if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
				{
					log.WriteLog("PD = > 1", LOG3, SESSION_LOG, "S");
					Add_SQL_TempDB_Table();
					iScan_Rec_Per_Batch = 500;
				}
				else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 500)
				{
					log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
					Update_BTemp_Table();
					Add_SQL_TempDB_Table();
					iScan_Rec_Per_Batch = 1000;
				}
				else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 1500)
				{
					log.WriteLog("PD = > 3", LOG3, SESSION_LOG, "S");
					Update_BTemp_Table();
					Add_SQL_TempDB_Table();
					iScan_Rec_Per_Batch = 5000;
				}
				else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 6500)
				{
					log.WriteLog("PD = > 4", LOG3, SESSION_LOG, "S");
					Update_BTemp_Table();
					Add_SQL_TempDB_Table();
					iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
				}
				else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
				{
					log.WriteLog("PD = > 5", LOG3, SESSION_LOG, "S");
					Update_BTemp_Table();
					Add_SQL_TempDB_Table();
				}
				// Only the values are sent as parameters. The table name is built by joining
				// DBConn.SQL_TempDB_TableName with the current table counter.
				string DBQuery = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + "([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod, " + " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID, " + " SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " + " IsScan, IsPrep, IsTrans) " + " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod, " + " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID, " + " @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " + " @IsScan, @IsPrep, @IsTrans)";
				using (SqlConnection SQLCon = new SqlConnection(DBConn.SQL_TempDB_ConnString))
				{
					// If Open throws, the error is caught by the outermost handler and logged. The
					// row is not written and not counted as skipped.
					SQLCon.Open();
					try
					{
						using (SqlCommand SQLCmd = new SqlCommand(DBQuery, SQLCon))
						{
							try
							{
								// The subfolder moves forward on multiples of intScanSize inserted
								// files. With intScanSize 1000 and intIncCount starting at 0, the
								// call at 0 only raises intIncCount to 1. The call at 1000 then
								// runs IncrementFolder, so rows 1 to 1000 share the first
								// subfolder and row 1001 starts the next. Skipped rows do not
								// count toward this.
								if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
								{
									if (Counter.Files_Inserted != 0)
									{
										if (intIncCount > 0)
										{
											IncrementFolder(BackupSet_Info.Next_SubFolder, true);
											log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder, LOG0, SESSION_LOG, "S");
										}
										intIncCount++;
									}
									else
									{
										intIncCount++;
									}
								}
								// @File holds the instance name and @Filename holds the full file
								// path.
								SQLCmd.Parameters.AddWithValue("@DateStamp", dtVMWareCreatedDate.ToString());
								SQLCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
								SQLCmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
								SQLCmd.Parameters.AddWithValue("@File", sInstanceName);
								SQLCmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
								SQLCmd.Parameters.AddWithValue("@Filename", sVMWareFilePath);
								try
								{
									GenerateStoreName GSObj = new GenerateStoreName();
									// Files_Inserted + 1 is the sequence number of the row about
									// to be written. The static ScanEngine fields are given the
									// same extension, type and count that were passed to
									// StoreNameCreate.
									string StoreNew = GSObj.StoreNameCreate(sVMWareFilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "VMware");
									ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
									ScanLibrary.ScanEngine.sBit_Backuptype = "VMware";
									ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
									ScanLibrary.ScanEngine.SplgnType = 0;
									ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;
									SQLCmd.Parameters.AddWithValue("@StoreName", StoreNew);
									SQLCmd.Parameters.AddWithValue("@LongPathID", 0);
									SQLCmd.Parameters.AddWithValue("@OrigSize", lnlVMWareFileSize);
									SQLCmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
									SQLCmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
									// The invariant culture fixes "/" and "tt", so the stored
									// text does not vary with the machine's culture. @DateStamp
									// uses the culture's default ToString form.
									SQLCmd.Parameters.AddWithValue("@ModifiedDate", dtVMWareModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
									// These constants mark a freshly scanned VMware row: stage
									// "0", IsScan 1, IsPrep 0, IsTrans 0, and no patch or
									// dependency data.
									SQLCmd.Parameters.AddWithValue("@Plugin", "VMBackup");
									SQLCmd.Parameters.AddWithValue("@DependentFolder", "Full");
									SQLCmd.Parameters.AddWithValue("@DependentSN", "");
									SQLCmd.Parameters.AddWithValue("@ProcessStage", "0");
									SQLCmd.Parameters.AddWithValue("@LPathID", 0);
									SQLCmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
									SQLCmd.Parameters.AddWithValue("@Patch", 0);
									SQLCmd.Parameters.AddWithValue("@PatchName", " ");
									SQLCmd.Parameters.AddWithValue("@FullPFolder", "Full");
									SQLCmd.Parameters.AddWithValue("@StoreMethod", 1);
									SQLCmd.Parameters.AddWithValue("@PatchResult", 0);
									// DrateRelModule stores the INI override flag as 1 or 0.
									if (BackupSetUp_INI_Info.OverrideDrateRel)
									{
										SQLCmd.Parameters.AddWithValue("@DrateRelModule", 1);
									}
									else
									{
										SQLCmd.Parameters.AddWithValue("@DrateRelModule", 0);
									}
									try
									{
										// Split is 1 only when OverrideSplit is on, the path is
										// not empty, the file exists on disk, and its length is at
										// least SplitSizeBytes. Worked example: with a 4 GiB
										// threshold, a 5 GiB file gives 1 and a 3 GiB file gives
										// 0. The length comes from the disk, not from
										// lnlVMWareFileSize.
										if (BackupSetUp_INI_Info.OverrideSplit)
										{
											if (!string.IsNullOrEmpty(sVMWareFilePath))
											{
												Delimon.Win32.IO.FileInfo P2PFI = new Delimon.Win32.IO.FileInfo(sVMWareFilePath);
												if (P2PFI.Exists)
												{
													if (P2PFI.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
													{
														SQLCmd.Parameters.AddWithValue("@Split", 1);
													}
													else
													{
														SQLCmd.Parameters.AddWithValue("@Split", 0);
													}
												}
												else
												{
													SQLCmd.Parameters.AddWithValue("@Split", 0);
												}
											}
											else
											{
												SQLCmd.Parameters.AddWithValue("@Split", 0);
											}
										}
										else
										{
											SQLCmd.Parameters.AddWithValue("@Split", 0);
										}
									}
									catch (Exception EX)
									{
										// A failure while probing the file still adds @Split as 0,
										// so the insert below keeps a full parameter set.
										log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_SQLTDB(Split)) - " + EX.Message, LOG0, SESSION_LOG, "S");
										SQLCmd.Parameters.AddWithValue("@Split", 0);
									}
									SQLCmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
									SQLCmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
									SQLCmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
									SQLCmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
									SQLCmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
									SQLCmd.Parameters.AddWithValue("@IsScan", 1);
									SQLCmd.Parameters.AddWithValue("@IsPrep", 0);
									SQLCmd.Parameters.AddWithValue("@IsTrans", 0);
									// If the insert throws, the catch below only logs it. This
									// method does not retry, and it raises neither Files_Inserted
									// nor Files_Inserted_Excp.
									SQLCmd.ExecuteNonQuery();
									Counter.Files_Inserted++;
									Counter.Bytes_Inserted += lnlVMWareFileSize;
									log.WriteLog(string.Concat("FILE SELECTED: " + sVMWareFilePath, "  -  (Orig.Size: ", lnlVMWareFileSize.ToString("N0"), " Bytes)"), LOG2, BACKUP_LOG, "S");
								}
								catch (Exception EX)
								{
									log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_SQLTDB) - " + EX.Message.ToString(), LOG3, SESSION_LOG, "S");
								}
								SQLCmd.Dispose();
							}
							catch (Exception EX)
							{
								log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_SQLTDB) - " + EX.Message.ToString(), LOG3, SESSION_LOG, "S");
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						// The connection is closed here whether the command succeeded or not.
						SQLCon.Close();
						SQLCon.Dispose();
					}
				}
			}
			catch (Exception EX)
			{
				log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_SQLTDB) - " + EX.Message.ToString(), LOG3, SESSION_LOG, "S");
			}
		}

		/// <summary>
		/// Writes one catalog row for a VMware file that already has a store name. The row is
		/// marked stage "4" and Status 2 with a PrepSize. After the insert it pushes the running
		/// totals into objPrepSet, objTransfer and the BA_ fields. It retries once on failure, and
		/// the second failure is counted in Counter.Files_Inserted_Excp. The optional dependent
		/// folder and number go straight into their columns.
		/// </summary>
		private void Append_Catalog_VMWare_Plugin_MainDB_SQLTDB(string sFilepath, string sExt, long lFileSize, DateTime dtHypervModifiedDate, DateTime dtHypervCreatedDate, string sTempStoreName, string sInstanceName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
		{
			// iPhase records the last step reached, so the error logs show where a failure
			// happened. iRetry is local and starts at 0, so within one call the first failure
			// takes the wait branch, and before the insert (phase 7) one retry on a new
			// connection. After the insert the row stays and nothing is retried.
			int iPhase = 0;
			int iRetry = 0;
			try
			{
				log.WriteLog("Calling(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB) FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG, "");
				// The connection string is refreshed before the cancel test, so DBConn is set even
				// when the call returns at once.
				SQL_TempDB_ConnectionString();
				if (sBackupProgressStatus.ToUpper() == "CANCEL")
				{
					UpdateToolStripStatus("Cancelling backup...");
					return;
				}
				bool bLongPath = false;
				// Unlike the scan-stage insert, this column list has Status and PrepSize and
				// leaves out LongPathID, PatchName and PatchResult.
				string DBQuery = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + "(DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, " + " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, " + " [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " + " IsScan, IsPrep, IsTrans) " + " VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, " + " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, " + " @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " + " @IsScan, @IsPrep, @IsTrans)";
			// The retry target is outside both using blocks. A goto from the catch handlers
			// therefore disposes the current command and connection before a new connection is
			// opened. DBQuery is not rebuilt, so the retry goes into the same table.
			Retry_Insert:
				using (SqlConnection SQLCon = new SqlConnection(DBConn.SQL_TempDB_ConnString))
				{
					// If Open throws, no handler inside catches it. The outermost handler logs it
					// with the current phase, and the row is neither retried nor counted as
					// skipped.
					SQLCon.Open();
					try
					{
						using (SqlCommand SQLCmd = new SqlCommand(DBQuery, SQLCon))
						{
							try
							{
								int iLongPathID = 0;
								string sFName = "";
								iPhase = 1;
								log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
								if (sBackupProgressStatus.ToUpper() == "CANCEL")
								{
									return;
								}
								// Every attempt waits two seconds here. A successful insert waits
								// two more seconds below, and a retry adds five seconds.
								Thread.Sleep(2000);
								if (Sch_Prop.bCloudService)
								{
									string cloudServicesPath = Sch_Prop.CloudServices_Path;
								}
								else if (Sch_Prop.bLocalMirror)
								{
									string localMirrorPath = Sch_Prop.LocalMirror_Path;
								}
								else if (Sch_Prop.bCopy2Disk)
								{
									string copy2DiskPath = Sch_Prop.Copy2Disk_Path;
								}
								// Paths longer than 255 characters go through
								// process_LongPath_Delimon. It returns an ID and a short name
								// through its out parameters. Later, @Filename becomes the
								// Long_Path folder plus that name, and @LPathID stores the ID.
								if (sFilepath.Length > 255)
								{
									bLongPath = true;
								}
								if (bLongPath)
								{
									iPhase = 2;
									log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
									process_LongPath_Delimon(sFilepath, sExt, out iLongPathID, out sFName, "");
									log.WriteLog("LPathID - " + iLongPathID.ToString(), LOG3, SESSION_LOG, "S");
									log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG, "S");
								}
								iPhase = 3;
								log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
								string StoreNew = "";
								try
								{
									GenerateStoreName GSObj = new GenerateStoreName();
									StoreNew = GSObj.StoreNameCreate(sFilepath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "VMware");
								}
								catch
								{
								}
								ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
								ScanLibrary.ScanEngine.sBit_Backuptype = "VMware";
								ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
								ScanLibrary.ScanEngine.SplgnType = 0;
								ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;
								// The caller's sTempStoreName replaces the generated name, so
								// @StoreName always stores sTempStoreName.
								StoreNew = sTempStoreName;
								// This uses the same subfolder rotation rule as the scan-stage
								// method, keyed on Counter.Files_Inserted and intIncCount.
								if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
								{
									if (Counter.Files_Inserted != 0)
									{
										if (intIncCount > 0)
										{
											IncrementFolder(BackupSet_Info.Next_SubFolder, true);
											log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder, LOG0, SESSION_LOG, "S");
										}
										intIncCount++;
									}
									else
									{
										intIncCount++;
									}
								}
								iPhase = 4;
								log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
								SQLCmd.Parameters.AddWithValue("@DateStamp", dtHypervCreatedDate.ToString());
								SQLCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
								SQLCmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
								SQLCmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
								if (bLongPath)
								{
									// sFilepath itself is overwritten here, so the Split probe and
									// later log lines use the long-path location.
									sFilepath = AppendBS(BackupSet_Info.Long_Path) + sFName;
									SQLCmd.Parameters.AddWithValue("@File", sInstanceName.ToString());
									SQLCmd.Parameters.AddWithValue("@Filename", sFilepath);
									SQLCmd.Parameters.AddWithValue("@LPathID", iLongPathID);
								}
								else
								{
									SQLCmd.Parameters.AddWithValue("@File", sInstanceName.ToString());
									SQLCmd.Parameters.AddWithValue("@Filename", sFilepath.ToString());
									SQLCmd.Parameters.AddWithValue("@LPathID", 0);
								}
								// PrepSize is the same as the original size passed in, lFileSize.
								long prepSize = 0;
								try
								{
									prepSize = lFileSize;
								}
								catch
								{
								}
								try
								{
									iPhase = 5;
									log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
									SQLCmd.Parameters.AddWithValue("@StoreName", StoreNew);
									SQLCmd.Parameters.AddWithValue("@OrigSize", lFileSize);
									SQLCmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
									SQLCmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
									SQLCmd.Parameters.AddWithValue("@ModifiedDate", dtHypervModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
									// The row is written as stage "4" with Status 2 rather than
									// the scan-stage "0". IsScan 1, IsPrep 0 and IsTrans 0 are
									// still set as in the other method.
									SQLCmd.Parameters.AddWithValue("@ProcessStage", "4");
									SQLCmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
									SQLCmd.Parameters.AddWithValue("@Patch", 0);
									SQLCmd.Parameters.AddWithValue("@FullPFolder", "Full");
									SQLCmd.Parameters.AddWithValue("@StoreMethod", 1);
									// The dependent folder and number default to empty strings
									// when the caller leaves them out.
									SQLCmd.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
									SQLCmd.Parameters.AddWithValue("@DependentSN", sDependentSN);
									SQLCmd.Parameters.AddWithValue("@Status", 2);
									SQLCmd.Parameters.AddWithValue("@PrepSize", prepSize);
									SQLCmd.Parameters.AddWithValue("@Plugin", "VMBackup");
									if (BackupSetUp_INI_Info.OverrideDrateRel)
									{
										SQLCmd.Parameters.AddWithValue("@DrateRelModule", 1);
									}
									else
									{
										SQLCmd.Parameters.AddWithValue("@DrateRelModule", 0);
									}
									try
									{
										// Split is set by the same rules as in the scan-stage
										// method. Here it tests sFilepath, which may already be
										// the long-path location.
										if (BackupSetUp_INI_Info.OverrideSplit)
										{
											if (!string.IsNullOrEmpty(sFilepath))
											{
												Delimon.Win32.IO.FileInfo P2PFI = new Delimon.Win32.IO.FileInfo(sFilepath);
												if (P2PFI.Exists)
												{
													if (P2PFI.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
													{
														SQLCmd.Parameters.AddWithValue("@Split", 1);
													}
													else
													{
														SQLCmd.Parameters.AddWithValue("@Split", 0);
													}
												}
												else
												{
													SQLCmd.Parameters.AddWithValue("@Split", 0);
												}
											}
											else
											{
												SQLCmd.Parameters.AddWithValue("@Split", 0);
											}
										}
										else
										{
											SQLCmd.Parameters.AddWithValue("@Split", 0);
										}
									}
									catch (Exception EX)
									{
										log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB(Split)) - " + EX.Message, LOG0, SESSION_LOG, "S");
										SQLCmd.Parameters.AddWithValue("@Split", 0);
									}
									SQLCmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
									SQLCmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
									SQLCmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
									SQLCmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
									SQLCmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
									SQLCmd.Parameters.AddWithValue("@IsScan", 1);
									SQLCmd.Parameters.AddWithValue("@IsPrep", 0);
									SQLCmd.Parameters.AddWithValue("@IsTrans", 0);
									iPhase = 6;
									log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
									// This is the last cancel check before the row is written.
									// Returning here disposes the command and connection and
									// leaves the counters unchanged.
									if (sBackupProgressStatus.ToUpper() == "CANCEL")
									{
										return;
									}
									SQLCmd.ExecuteNonQuery();
									// Setting phase 7 straight after the insert stops any later
									// exception from jumping back and inserting the row a second
									// time.
									iPhase = 7;
									iRetry = 0;
									Counter.Files_Inserted++;
									Counter.Bytes_Inserted += lFileSize;
									// These flags are shared with other code in the class and are
									// set only after a row is actually written.
									bResetQLimit = true;
									IsBatchCompleted = false;
									IsPrepCompleted = true;
									Thread.Sleep(2000);
									// The progress objects are created when missing, then their
									// totals are overwritten from the Counter totals.
									// BytesPrepared gets only this row's prepSize, while
									// BA_PreparedBytes and BA_TransferredBytes add it up. Worked
									// example: after rows of 100 and 200 bytes from zero,
									// BytesPrepared is 200 and BA_PreparedBytes is 300.
									if (objPrepSet == null)
									{
										objPrepSet = new ScanLibrary.ScanEngine();
									}
									objPrepSet.FilesPrepared = Counter.Files_Inserted;
									objPrepSet.BA_BytesPrepared = Convert.ToInt64(Counter.Bytes_Inserted);
									if (objTransfer == null)
									{
										objTransfer = new VelreVel.TransferLibrary();
									}
									intTotalFilesTransferred = Counter.Files_Inserted;
									lngTraTotOrigSize = Convert.ToInt64(Counter.Bytes_Inserted);
									lngTraTotPrepSize = Convert.ToInt64(prepSize);
									objTransfer.FilesTransferred = intTotalFilesTransferred;
									objTransfer.BytesTransferred = lngTraTotOrigSize;
									objTransfer.BytesPrepared = lngTraTotPrepSize;
									objPrepSet.BA_CBytesPrepared = lngTraTotOrigSize;
									BA_Skipped = Counter.Files_Inserted_Excp;
									BA_Selected = Counter.Files_Inserted;
									BA_Prepared = Convert.ToInt64(objPrepSet.FilesPrepared);
									BA_Transferred = Convert.ToInt64(intTotalFilesTransferred);
									BA_PreparedBytes += prepSize;
									BA_TransferredBytes += prepSize;
									BA_SelectedBytes = BA_PreparedBytes;
								}
								catch (Exception ex)
								{
									// On the first failure in phases 5 to 7, the method logs,
									// waits five seconds and jumps back for a fresh attempt. If
									// the failure came after the insert (phase 7), it only waits
									// and then falls through, and the row is not counted as
									// skipped.
									if (iRetry == 0)
									{
										iRetry++;
										log.WriteLog("Retry File - " + sFilepath + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
										Thread.Sleep(5000);
										if (iPhase < 7) goto Retry_Insert;
									}
									else
									{
										// A second failure is logged to the backup log and counted
										// in Files_Inserted_Excp. That count feeds the table
										// rollover totals in the scan-stage method.
										log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
										Counter.Files_Inserted_Excp++;
										iRetry = 0;
									}
								}
							}
							catch (Exception ex)
							{
								// This handles the same retry rule for exceptions raised in phases
								// 1 to 4, which happen outside the inner handler.
								if (iRetry == 0)
								{
									iRetry++;
									log.WriteLog("Retry File - " + sFilepath + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
									Thread.Sleep(5000);
									if (iPhase < 7) goto Retry_Insert;
								}
								else
								{
									log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
									Counter.Files_Inserted_Excp++;
									iRetry = 0;
								}
							}
							SQLCmd.Dispose();
							// Control reaches this point after a success and also after a logged
							// second failure, so the phase-7 debug line alone does not show that a
							// row was written.
							iPhase = 7;
							log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
						}
					}
					catch (Exception EX)
					{
						// Errors from creating or running the command that no inner handler caught
						// are logged to the session log here, without a retry or a skip count.
						log.WriteLog("Error(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB) - " + EX.Message.ToString(), LOG3, SESSION_LOG, "S");
					}
					finally
					{
						SQLCon.Close();
						SQLCon.Dispose();
					}
				}
			}
			catch (Exception EX)
			{
				// Failures before the connection opens land here, including Open itself. The last
				// phase reached is logged to the backup log.
				log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB_SQLTDB) - Phase - " + iPhase + " :: " + EX.Message.ToString(), LOG0, BACKUP_LOG, "S");
			}
		}
	}
	}
