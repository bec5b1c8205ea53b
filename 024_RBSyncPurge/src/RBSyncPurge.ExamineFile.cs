/*
 * Applies retention rules to each catalogued version in lstFileVersions and deletes the versions
 * that fail them. For each version it loads the cloud credentials named by its flag strings into
 * shared fields. It then decides keep or purge, by count of backup sets (SyncMethod 0) or by age
 * in days (SyncMethod 1), with keep-last-versions and base/patch dependency checks. It stops early
 * on cancel, a transaction limit or a time limit. A purged version is deleted through
 * objFtp.Sync_FTP and Purge_File_In_Other_Locations, then its Split_Data rows and catalog row are
 * removed or rewritten. Counter and Purged_Extns record the outcome.
 */
using System;
using System.IO;
using Delimon.Win32.IO;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Net.Sockets;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
		/// <summary>
		/// Takes no arguments and returns nothing: it reads lstFileVersions, the retention settings
		/// and gDriveList, and works only through class fields (Counter, Purged_Extns,
		/// MAX_Limit_Exceeded, Remarks on each version, lstPermVersions). Errors are caught at
		/// three levels. A failed cloud lookup is ignored, a failed version is logged and skipped,
		/// and a failure outside the loop is logged and ends the call. No exception reaches the
		/// caller.
		/// </summary>
		private void examine_File()
		{
			// These two flags are declared outside the loop and the try. They stay set for the
			// rest of the call once the rbsql guard below has protected the first base file and
			// the first patch file met in list order.
			bool recentBaseFound = false;
			bool recentPatchFound = false;
			try {
				// Patch_CatID is a class field reset here for each call. It holds the CatID of the
				// last version counted as a patch, and the purge step compares against it to undo
				// that count.
				log.WriteLog("calling examine_File()...", LOG0, DEBUG_LOG, "SP");
				// Counts versions since the last keep-last-versions retention. It is raised at the
				// top of every iteration, reset to 0 when a version is kept under KLV, and
				// compared with Purge_Sets_To_Keep, so set counting starts after the KLV versions.
				int jlvCompleted = 0;
				// Number of patch versions met since the last base file was kept (backup type 4
				// only). A base file is held back from purging while this is above zero.
				int patchCount = 0;
				Patch_CatID = 0;
				// Used only in the days mode. It counts how many versions past the age limit were
				// kept as KLV, so at most Purge_KLV_Versions_To_Keep of them are kept.
				int klvRetainedCount = 0;
				int processedCount = 0;
				// Starts true. In sets mode it can only turn false, and once false it stays false
				// for the rest of the call. In days mode it is forced back to true. The final
				// update_PermFiles call after the loop runs only while it is true.
				bool isPermUpdate = true;
				bool isPurge = false;
				// These per-location results are declared outside the loop but reset for each
				// version before use. They are passed by ref to Purge_File_In_Other_Locations,
				// which may set them, and they then decide which flag positions are cleared in the
				// rewritten location strings.
				bool isLoc1Purged = false;
				bool isLoc2Purged = false;
				bool isLocCld = false;
				bool isFullyPurged = false;
				// Stays empty unless a partial purge builds a rewritten copy of BackupLocation. It
				// is passed to Remove_Catalog_Entry as it stands.
				string newBackupLocation = "";
				bool isCloud4Purged = false;
				bool isCloud0Purged = false;
				bool isCloud3Purged = false;
				bool isCloud1Purged = false;
				bool isCloud2Purged = false;
				string sCloudBackupLocation = "";
				string sAutoPath = "";
				// Walks the versions in list order. Index-based rules such as KLV ("V1" for index
				// 0) and the second-last base check depend on that order as given.
				for (int unuVersionCount = 0; unuVersionCount < lstFileVersions.Count; unuVersionCount++ ) {
					bool isServerBackup = false;
					// Checked before each version with a case-insensitive compare, so a version
					// already started is finished first. The break still lets the post-loop
					// update_PermFiles and clearing run.
					if (!(string.IsNullOrEmpty(BackupProgressStatus) )&& BackupProgressStatus.ToUpper() == "CANCEL") {
						break;
					}
					// Incremented before the per-version try, so a version that later throws still
					// counts toward the number of sets.
					jlvCompleted++;
					// Any exception for one version is logged by the matching catch and the loop
					// goes on with the next version. Counters, Remarks and shared fields keep
					// whatever that version had already changed.
					try {
						//Split_Info.IsSplit true means split, false not split
						bool iSplitFlg = lstFileVersions[unuVersionCount].Bsplit;
						long lCatID = lstFileVersions[unuVersionCount].CatID;
						string sStoreName = lstFileVersions[unuVersionCount].Storename;
						string sSubfolder = lstFileVersions[unuVersionCount].Subfolder;
						long lPrepSize = lstFileVersions[unuVersionCount].PrepSize;
						long lPathID = lstFileVersions[unuVersionCount].LPathID;
						string sBackupLocation = lstFileVersions[unuVersionCount].BackupLocation;
						string sPatch = lstFileVersions[unuVersionCount].Patch;
						string sPatchName = lstFileVersions[unuVersionCount].PatchName;
						string sFullPFolder = lstFileVersions[unuVersionCount].FullPFolder;
						string sBasePatchName = lstFileVersions[unuVersionCount].BasePatchName;
						long lSplitCount = 0;
						DateTime dtBackupDate = default(DateTime);
						DateTime dtNow = default(DateTime);
						int iDaysDiff = 0;
						string sFileName = "";
						// The shared cloud fields are blanked first so credentials from the
						// previous version do not carry over. The empty catch swallows a flag
						// string shorter than five characters, or a gDriveList entry that is not
						// found (FirstOrDefault gives null and the property read throws). Fields
						// assigned before the failure keep their values.
						try {
							//AWS S3
							rbAWSAccessKey = "";
							rbAWSSecretKey = "";
							rbAWSBucketName = "";
							rbAWSRegionEndpoint = "";
							//GoogleDrive
							GoogleDriveRootFolderID = "";
							GoogleDriveJasonName = "";
							//OneDrive
							OneDriveFileID = "";
							//GoogleDrive
							GoogleDriveFileID = "";
							//Dropbox
							Dropbox_AccessKey = "";
							Dropbox_SecretKey = "";
							Dropbox_RedirectUri = "";
							Dropbox_AccessToken = "";
							Dropbox_RefreshToken = "";

							IsS3Transfer = false;
							IsGoogleDriveTransfer = false;
							IsOneDriveTransfer = false;
							IsDropboxTransfer = false;

							// Assigned to the variable declared outside the loop, so the purge and
							// orphan steps below read this version's cloud flags. If the read
							// above it throws, the value from the previous version remains.
							sCloudBackupLocation = lstFileVersions[unuVersionCount].CloudBackupLocation;
							int iS3ID = lstFileVersions[unuVersionCount].S3ID;
							int iOneDriveID = lstFileVersions[unuVersionCount].ODID;
							int iGoogleDriveID = lstFileVersions[unuVersionCount].GDID;
							int iDropboxID = lstFileVersions[unuVersionCount].DBXID;
							OneDriveFileID = lstFileVersions[unuVersionCount].OneDriveFileID;
							GoogleDriveFileID = lstFileVersions[unuVersionCount].GoogleDriveFileID;

							// Each character of the cloud flag string is one target, and '1' means
							// a copy exists there. Position 0 or 3 means S3, 1 Google Drive, 2
							// OneDrive and 4 Dropbox. For example "01001" turns on Google Drive
							// and Dropbox and loads their entries from gDriveList by ID.
							if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
								if (sCloudBackupLocation.Substring(0, 1) == "1" || sCloudBackupLocation.Substring(3, 1) == "1") {
									IsS3Transfer = true;
									gDrive_Info obj_gDrive_InfoAWSS3 = gDriveList.FirstOrDefault(obj => obj.CloudID == iS3ID);
									rbAWSAccessKey = obj_gDrive_InfoAWSS3.AccessKey;
									rbAWSSecretKey = obj_gDrive_InfoAWSS3.SecretKey;
									rbAWSBucketName = obj_gDrive_InfoAWSS3.BucketName;
									rbAWSRegionEndpoint = obj_gDrive_InfoAWSS3.Region;
									FtpUsernName = FtpUsernName;
								}
								if (sCloudBackupLocation.Substring(1, 1) == "1") {
									IsGoogleDriveTransfer = true;
									gDrive_Info obj_gDrive_InfoGDrive = gDriveList.FirstOrDefault(obj => obj.CloudID == iGoogleDriveID);
									GoogleDriveRootFolderID = obj_gDrive_InfoGDrive.RootFolder;
									// The token file name is built from the Google Drive ID, so ID
									// 7 gives "7_token.json".
									GoogleDriveJasonName = iGoogleDriveID + "_token.json";
								}
								if (sCloudBackupLocation.Substring(2, 1) == "1") {
									IsOneDriveTransfer = true;
								}
								if (sCloudBackupLocation.Substring(4, 1) == "1") {
									IsDropboxTransfer = true;
									gDrive_Info obj_gDrive_InfoDropbox = gDriveList.FirstOrDefault(obj => obj.CloudID == iDropboxID);
									Dropbox_AccessKey = obj_gDrive_InfoDropbox.AccessKey;
									Dropbox_SecretKey = obj_gDrive_InfoDropbox.SecretKey;										
									Dropbox_RedirectUri = obj_gDrive_InfoDropbox.Dropbox_RedirectUri;
									Dropbox_AccessToken = obj_gDrive_InfoDropbox.Dropbox_AccessToken;
									Dropbox_RefreshToken = obj_gDrive_InfoDropbox.Dropbox_RefreshToken;
								}
							}
						} catch (Exception) {
						}
						// An empty BackupLocation counts as a server backup. Otherwise position 0
						// or 3 must be '1', so "0100" is not a server backup. The || stops after
						// position 0 when it is '1', so "1" alone is accepted. A string of "0"
						// alone throws on Substring(3, 1), and the outer catch logs it and skips
						// the version.
						lSplitCount = lstFileVersions[unuVersionCount].Splitcount;
						if (!string.IsNullOrEmpty(sBackupLocation)) {
							if (sBackupLocation.Substring(0, 1) == "1" || sBackupLocation.Substring(3, 1) == "1") {
								isServerBackup = true;
							}
						} else isServerBackup = true;

						// Location state is reset for every version. isFullyPurged starts true, so
						// a version with no other locations counts as gone once the server copy is
						// deleted.
						isLoc1Purged = false;
						isLoc2Purged = false;
						isLocCld = false;
						isFullyPurged = true;
						newBackupLocation = "";
						isCloud4Purged = false;
						isCloud0Purged = false;
						isCloud3Purged = false;
						isCloud1Purged = false;
						isCloud2Purged = false;
						sAutoPath = "";

						// isLocCld is true when any cloud flag or local position 1 or 2 of
						// BackupLocation is '1'. Only then is Purge_File_In_Other_Locations called
						// and the location strings rewritten.
						if (!(string.IsNullOrEmpty(sCloudBackupLocation) )) {
							if (sCloudBackupLocation.Substring(0, 1) == "1" || sCloudBackupLocation.Substring(1, 1) == "1" || sCloudBackupLocation.Substring(2, 1) == "1" || sCloudBackupLocation.Substring(3, 1) == "1" || sCloudBackupLocation.Substring(4, 1) == "1") {
								isLocCld = true;
							}
						}

						if (!(string.IsNullOrEmpty(sBackupLocation) )) {
							if (sBackupLocation.Substring(1, 1) == "1" || sBackupLocation.Substring(2, 1) == "1") {
								isLocCld = true;
							}
						}

						dtBackupDate = lstFileVersions[unuVersionCount].DateStamp;
						dtNow = DateTime.Now;
						iDaysDiff = 0;
						isPurge = false;
						sFileName = "";

						// A zero LPathID means the plain Filename is used, otherwise LPFilename.
						// The chosen name is passed to the other-location purge and to the rbsql
						// extension check.
						if (lPathID == 0) sFileName = lstFileVersions[unuVersionCount].Filename; else sFileName = lstFileVersions[unuVersionCount].LPFilename;
						try {
							// Convert.ToInt32 rounds the fractional day count to the nearest whole
							// number, with ties going to the even number. A backup 10 days and 15
							// hours old (10.6) counts as 11 days. A future date gives a negative
							// age. If the conversion throws, iDaysDiff stays 0 and the version is
							// judged as age 0.
							iDaysDiff = Convert.ToInt32((dtNow - dtBackupDate).TotalDays);
						} catch (Exception ex) {
							log.WriteLog("Excp(examine_BackupSet) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
						}
						string sDependentFolder = lstFileVersions[unuVersionCount].DependentFolder;
						string sFileExtOnly = FileExtOnly(sFileName);
						try {
							// Detail logging runs only when NPLogs equals "rbsync" ignoring case.
							// A null field makes its ToString throw, and the empty catch then ends
							// the logging for this version without touching the retention
							// decision.
							if (RKey.NPLogs.ToLower() == "rbsync") {
								log.WriteLog("VersionCount: " + unuVersionCount.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("CatalogID: " + lCatID.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("Filename: " + sFileName, LOG0, DEBUG_LOG, "SP");
								log.WriteLog("Storename: " + sStoreName, LOG0, DEBUG_LOG, "SP");
								log.WriteLog("SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
								log.WriteLog("PrepSize: " + lPrepSize.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("LPathID: " + lPathID.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("BackupLoction: " + sBackupLocation.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("Patch: " + sPatch.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("PatchName: " + sPatchName.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("FullPFolder: " + sFullPFolder.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("BasePatchName: " + sBasePatchName.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("BackupDate: " + dtBackupDate.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("DateNow: " + dtNow.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("DaysDifference: " + iDaysDiff.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("BackupSetsToKeep: " + Purge_Sets_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("PurgeDays: " + Purge_Days_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("KLVVersions: " + Purge_KLV_Versions_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("FileExtension: " + sFileExtOnly.ToString(), LOG0, DEBUG_LOG, "SP");
								log.WriteLog("DependentFolder: " + sDependentFolder.ToString(), LOG0, DEBUG_LOG, "SP");
							}
						} catch (Exception) {
						}

						//
						//Patch Handling Just to retrieve pathch uniq cat_id for between if range
						//
						if (BUType == 4) {
							// In backup type 4 a version counts as a patch when Patch is not "0",
							// PatchName is not blank and FullPFolder is not "full". Patch_CatID
							// ends up holding the last such version's CatID.
							if (sPatch != "0" && sPatchName.Trim() != "" && sFullPFolder.ToLower() != "full") {
								Patch_CatID = lCatID;
								patchCount++;
							}
							log.WriteLog("Patch     : " + sPatch + "; PatchName : " + sPatchName.Trim() + "; FullPFolder : " + sFullPFolder + "; P-Count : " + patchCount, LOG0, DEBUG_LOG, "SP");
						}

						// Remarks is cleared and then set to a code for the decision: V for KLV, S
						// for sets, B for base kept for patches, D for days, P for purge. A
						// version that reaches none of these cases keeps an empty remark.
						lstFileVersions[unuVersionCount].Remarks = "";
						//Set no of sets criteria
						if (SyncMethod == 0) {
							processedCount++;
							bool isSetsExpired = false;
							// Depends only on the first list entry, so it has the same value on
							// every iteration of the call. True means the newest set's extension
							// differs from BackupSet_Info.Extension.
							if (lstFileVersions[0].Extension != BackupSet_Info.Extension) isSetsExpired = true;
							// With KLV on and sets not expired, a list no longer than KLV plus
							// sets turns off the final permanent update. With KLV 2 and sets 3,
							// five versions give 5 > 5 false, so isPermUpdate becomes false.
							if (KLV_Enabled && !isSetsExpired) if (!(lstFileVersions.Count > Purge_KLV_Versions_To_Keep + Purge_Sets_To_Keep)) isPermUpdate = false;
							// The first Purge_KLV_Versions_To_Keep indexes are kept whatever their
							// set count. With KLV 2 and sets 3, index 0 gets "V1" and index 1 gets
							// "V2". Both are added to lstPermVersions.
							if (KLV_Enabled && Purge_KLV_Versions_To_Keep > unuVersionCount) {
								lstFileVersions[unuVersionCount].Remarks = "V" + (unuVersionCount + 1);
								log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
								log.WriteLog("RETAINED  : " + sSubfolder + " : KLV(s) criteria met(" + lstFileVersions[unuVersionCount].Remarks + ")", LOG0, DEBUG_LOG, "SP");

								lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));
								
								// Resetting jlvCompleted here makes set counting start after the
								// KLV versions. With KLV 2 and sets 3, indexes 2, 3 and 4 reach
								// jlvCompleted 1, 2 and 3 and are kept as S1 to S3. Index 5
								// reaches 4 and is purged.
								if (Purge_KLV_Versions_To_Keep > unuVersionCount) jlvCompleted = 0;
							} else if (isSetsExpired && unuVersionCount == (lstFileVersions.Count - 1) && !(BUType == 4)) {
								//Here base file is deleted once it crosses the retention criteria.
								//Basefile does not have any patches
								log.WriteLog("SetsExpired - " + isSetsExpired.ToString(), LOG0, DEBUG_LOG, "SP");
								// Outside backup type 4, once the set has expired the last list
								// entry is purged even when the set count alone would keep it.
								isPurge = true;
							}
							else if (!(Purge_Sets_To_Keep < jlvCompleted)) {
								log.WriteLog("SE - 1", LOG3, DEBUG_LOG, "SP");

								// The single & evaluates both operands, which for two bools gives
								// the same result as &&.
								if (BUType == 4 & isSetsExpired) {
									log.WriteLog("SE - 2", LOG3, DEBUG_LOG, "SP");

									// For a list of one entry this is -1, which no index matches.
									// For two entries it is index 0, and the check at iSecondLast
									// + 1 reads the last entry.
									int iSecondLast = (lstFileVersions.Count - 2);
									if (unuVersionCount == iSecondLast) {
										//If the most recent files are only patch files, or no patch file
										//was found so far, the base is purged here
										log.WriteLog("SE - 3", LOG3, DEBUG_LOG, "SP");
										// The base is purged when the second-last entry is Patch
										// "2" and the last is Patch "1", or when no patch has been
										// counted so far. If neither holds, this version gets no
										// remark, is not added to lstPermVersions and is not
										// purged.
										if (lstFileVersions[iSecondLast].Patch == "2" && lstFileVersions[iSecondLast + 1].Patch == "1") //Only patches remaining in the list
										{
											log.WriteLog("SetsExpired(BB1) - " + isSetsExpired.ToString(), LOG0, DEBUG_LOG, "SP");
											isPurge = true;
										} else if (patchCount == 0) //not a patch and not any patch found so far in the list
										  {
											log.WriteLog("SetsExpired(BB2) - " + isSetsExpired.ToString(), LOG0, DEBUG_LOG, "SP");
											log.WriteLog("No patch file exist so delete base here" + isSetsExpired.ToString(), LOG0, DEBUG_LOG, "SP");
											isPurge = true;
										}
									}
									else if (sPatch == "1" && sPatchName.Trim() == "" && sFullPFolder.ToLower() == "full" && patchCount > 0) {
										// A base file (Patch "1", blank PatchName, FullPFolder
										// "full") is kept while patches counted earlier in the
										// list still depend on it. patchCount is then reset so the
										// next base starts its own count.
										log.WriteLog("SE - 4", LOG3, DEBUG_LOG, "SP");

										// The remark records the set position, so the fourth
										// version after the KLV ones is marked "B4".
										lstFileVersions[unuVersionCount].Remarks = "B" + jlvCompleted;
										log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
										log.WriteLog("RETAINED  : " + sSubfolder + " : BaseFile, Dependent patch file(s) exist", LOG0, DEBUG_LOG, "SP");

										lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));
										//This point only force the loop not to touch Base since this base retains patch file
										patchCount = 0;
									} else {
										// Any other version inside the set count of an expired
										// type 4 set is kept as an ordinary set member.
										log.WriteLog("SE - 5", LOG3, DEBUG_LOG, "SP");

										lstFileVersions[unuVersionCount].Remarks = "S" + jlvCompleted;
										log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
										log.WriteLog("RETAINED  : " + sSubfolder + " : BackupSet(s) criteria met(" + lstFileVersions[unuVersionCount].Remarks + ")", LOG0, DEBUG_LOG, "SP");

										lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));
									}
								} else {
									log.WriteLog("SE - 6", LOG3, DEBUG_LOG, "SP");

									// For types other than 4, or sets not expired, every version
									// inside the set count is kept with an "S" remark and added to
									// lstPermVersions.
									lstFileVersions[unuVersionCount].Remarks = "S" + jlvCompleted;
									log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
									log.WriteLog("RETAINED  : " + sSubfolder + " : BackupSet(s) criteria met(" + lstFileVersions[unuVersionCount].Remarks + ")", LOG0, DEBUG_LOG, "SP");

									lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));
								}
							} else {
								//Count excedded so here throw away once there should not be any pathc attach to it
								if (BUType == 4) {
									// Past the set count, a type 4 base that still has counted
									// patches is kept anyway, and every other version is purged.
									// This branch applies the same base test as the expired case.
									if (sPatch == "1" && sPatchName.Trim() == "" && sFullPFolder.ToLower() == "full" && patchCount > 0) {
										lstFileVersions[unuVersionCount].Remarks = "B" + jlvCompleted;
										log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
										log.WriteLog("RETAINED  : " + sSubfolder + " : BaseFile, Dependent patch file(s) exist", LOG0, DEBUG_LOG, "SP");

										lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));

										patchCount = 0;
									} else isPurge = true;
								} else isPurge = true;
							}
						}
						//Set no of days criteria
						else if (SyncMethod == 1) {
							// In days mode isPermUpdate is set true on every version, so the
							// post-loop update_PermFiles runs whenever KLV is on and PermExt is
							// set.
							isPermUpdate = true;
							processedCount++;
							// Kept while younger than the limit. With Purge_Days_To_Keep 30, ages
							// 5 and 29 are kept and age 30 goes on to the KLV check.
							if (Purge_Days_To_Keep > iDaysDiff) {
								log.WriteLog("DE - 1", LOG3, DEBUG_LOG, "SP");

								lstFileVersions[unuVersionCount].Remarks = "D" + jlvCompleted;
								// The second assignment replaces the first, so the remark shows
								// the age: an age of 12 days gives "D12". Versions kept here are
								// not added to lstPermVersions, unlike the other kept cases.
								lstFileVersions[unuVersionCount].Remarks = "D" + iDaysDiff;
								log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
								log.WriteLog("RETAINED  : " + sSubfolder + " : Days(s) criteria met(" + lstFileVersions[unuVersionCount].Remarks + ")", LOG0, DEBUG_LOG, "SP");
							}
							else {
								// KLV in days mode covers only versions already past the age
								// limit. With 30 days and KLV 2, ages 5, 20, 40, 50 and 60 end as
								// D5, D20, V1, V2 and purged.
								if (KLV_Enabled && Purge_KLV_Versions_To_Keep > klvRetainedCount) {
									klvRetainedCount++;
									lstFileVersions[unuVersionCount].Remarks = "V" + klvRetainedCount;
									log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
									log.WriteLog("RETAINED  : " + sSubfolder + " : KLV(s) criteria met(" + lstFileVersions[unuVersionCount].Remarks + ")", LOG0, DEBUG_LOG, "SP");

									lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));
									
									jlvCompleted = 0;
								} else {
									// As in sets mode, a type 4 base with counted patches is kept
									// past its age, and any other version is purged.
									if (BUType == 4) {
										if (sPatch == "1" && sPatchName.Trim() == "" && sFullPFolder.ToLower() == "full" && patchCount > 0) {
											lstFileVersions[unuVersionCount].Remarks = "B" + jlvCompleted;
											log.WriteLog("STORENAME : " + lstFileVersions[unuVersionCount].Storename, LOG0, DEBUG_LOG, "SP");
											log.WriteLog("RETAINED  : " + sSubfolder + " : BaseFile, Dependent patch file(s) exist", LOG0, DEBUG_LOG, "SP");

											lstPermVersions.Add(new Perm_Versions( lstFileVersions[unuVersionCount].CatID,  lstFileVersions[unuVersionCount].Storename, sFileName));

											patchCount = 0;
										} else {
											isPurge = true;
										}
									} else {
										isPurge = true;
									}
								}
							}
						}
						// The check runs after the decision but before any deletion, so on a hit
						// the current version is not purged. The compare is for equality with
						// Counter.Files_Selected. MAX_Limit_Exceeded stays set for code that reads
						// it after this call.
						if ((RKey.MaxSyncTransactions > 0 )) {
							log.WriteLog("Max Sync Transactions(" + RKey.MaxSyncTransactions + ")", LOG0, DEBUG_LOG, "SP");
							log.WriteLog("Transaction Processed(" + Counter.Files_Selected + ")", LOG0, DEBUG_LOG, "SP");
							if (Counter.Files_Selected == RKey.MaxSyncTransactions) {
								log.WriteLog("MaxSyncTransactions limit reached.(" + RKey.MaxSyncTransactions + ")", LOG0, DEBUG_LOG, "SP");
								MAX_Limit_Exceeded = true;
								break;
							}
						}
						//Get minutes that purge has been running
						if (BackupSetUp_INI_Info.PurgeMinutes > 0) {
							// Compares sw1's elapsed time with PurgeMinutes. With a limit of 30,
							// an elapsed 30.2 minutes stops the loop before this version is
							// deleted.
							TimeSpan ts = sw1.Elapsed;
							if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes) {
								log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
								MAX_Limit_Exceeded = true;
								break;
							}
						}
						// For "rbsql" files outside backup type 4, the first version in list order
						// whose DependentFolder is "full" and the first whose DependentFolder is
						// anything else are not purged. This overrides every rule above, and their
						// Remarks are left as set.
						if (sFileExtOnly.ToLower() == "rbsql") {
							if (!(BUType == 3)) {
								if (!(recentBaseFound) )
								{
									if (sDependentFolder.ToLower() == "full")
									{
										isPurge = false;
										recentBaseFound = true;
										log.WriteLog("Recent Base File : " + sFileName + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
									}
								}
								if (!recentPatchFound) {
									if (sDependentFolder.ToLower() != "full") {
										isPurge = false;
										recentPatchFound = true;
										log.WriteLog("Recent Patch File : " + sFileName + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
									}
								}
							}
						}

						//isPurge should be true to delete the file
						if (isPurge) {
							// Repeats the server and isLocCld tests from above on the same
							// strings, so the values match those already computed for this
							// version.
							if (!string.IsNullOrEmpty(sBackupLocation)) {

								if (sBackupLocation.Substring(0, 1) == "1" || sBackupLocation.Substring(3, 1) == "1") {
									isServerBackup = true;
								}
							} else isServerBackup = true;

							isLoc1Purged = false;
							isLoc2Purged = false;
							isLocCld = false;
							isFullyPurged = true;
							newBackupLocation = "";

							if (!string.IsNullOrEmpty(sBackupLocation)) {
								if (sBackupLocation.Substring(1, 1) == "1" || sBackupLocation.Substring(2, 1) == "1") {
									isLocCld = true;
								}
							}

							isCloud4Purged = false;
							isCloud0Purged = false;
							isCloud3Purged = false;
							isCloud1Purged = false;
							isCloud2Purged = false;
							sAutoPath = "";

							if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
								if (sCloudBackupLocation.Substring(0, 1) == "1" || sCloudBackupLocation.Substring(1, 1) == "1" || sCloudBackupLocation.Substring(2, 1) == "1" || sCloudBackupLocation.Substring(3, 1) == "1" || sCloudBackupLocation.Substring(4, 1) == "1") {
									isLocCld = true;
								}
							}

							// The "P" remark is written before any deletion is tried, so it stays
							// even when the server or catalog step fails.
							lstFileVersions[unuVersionCount].Remarks = "P";
							// Slashes are stripped once here, so every later call and the
							// Purged_Extns entry use the bare name: "/abc/" becomes "abc".
							sSubfolder = sSubfolder.Replace("/", "");
							log.WriteLog("PURGE FILE: Ext(" + sSubfolder + "); ID(" + lCatID + "); SN(" + sStoreName + ")", LOG0, DEBUG_LOG, "SP");

							//Purging a patch file, so decrement the patch count
							if (Patch_CatID == lCatID) {
								// Only the last patch counted is recognised. Purging it undoes its
								// count, while purging an earlier patch leaves patchCount
								// unchanged.
								patchCount--;
								log.WriteLog("Purging patch file here so decrement count here. Count - " + patchCount, LOG3, DEBUG_LOG, "SP");
							}

							try {
								// One FTP client is created on first need and reused for every
								// later version and call.
								if (objFtp == null) objFtp = new FTPClient();
								log.WriteLog("Calling Sync_FTP() : SF - " + sSubfolder + " : SN - " + sStoreName, LOG0, DEBUG_LOG, "SP");
								if (isServerBackup) {
									log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + sStoreName, LOG0, DEBUG_LOG, "SP");

									if (iSplitFlg) {
										long ioCount = 0;
										string sSplitStoreName = "";
										long lSplitSize = 0;
										// The query is built by adding the numeric CatID to the
										// text. Whether the stored procedure or this query is used
										// depends on DB_Type 1 together with IsStoredProcedure.
										string sSQLSplitData = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + lCatID;
										DataTable dtSplitData = new System.Data.DataTable();
										try {
											if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure) {
												dtSplitData = Get_Data_Split_Data_Stored_Procedure(lCatID);
											} else {
												log.WriteLog("[examine_File] Split : QUERY " + sSQLSplitData, LOG3, DEBUG_LOG, "SP");
												dtSplitData = RBSyncPurgeDAL.get_Data(sSQLSplitData, "Split_Data");																							
											}

											if (dtSplitData != null) {
												if (dtSplitData.Rows.Count > 0) {
													log.WriteLog("[examine_File] DATA FOUND : QUERY " + dtSplitData.Rows.Count, LOG3, DEBUG_LOG, "SP");
													for (int unuRowCount = 0; unuRowCount < dtSplitData.Rows.Count; unuRowCount++) {
														sSplitStoreName = dtSplitData.Rows[unuRowCount]["StoreName"].ToString();
														lSplitSize = Convert.ToInt64(dtSplitData.Rows[unuRowCount]["SplitSize"]);
														log.WriteLog("[examine_File] split_Storename " + sSplitStoreName, LOG3, DEBUG_LOG, "SP");
														log.WriteLog("[examine_File] Split_Size " + lSplitSize, LOG3, DEBUG_LOG, "SP");

														// Each part is deleted on the server by itself. A
														// part whose deletion fails keeps its Split_Data
														// row, so ioCount falls short and the catalog entry
														// is left as it was.
														if (objFtp.Sync_FTP(sSubfolder, sSplitStoreName, lSplitSize, false, IsRenameInSync, SyncRenamePrefix)) {
															try {
																if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer) {
																	// The per-part cloud IDs from Split_Data replace the
																	// version-level IDs in the shared fields before the
																	// other-location step runs for this part.
																	GoogleDriveFileID = dtSplitData.Rows[unuRowCount]["GoogleDriveFileID"].ToString();
																	OneDriveFileID = dtSplitData.Rows[unuRowCount]["OneDriveFileID"].ToString();
																}
															} catch (Exception) {
															}
															log.WriteLog("Start Synch(Split 1)", LOG3, DEBUG_LOG, "SP");

															log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
															if (!Is_OnlyServer) {
																if (!string.IsNullOrEmpty(sBackupLocation)) {
																	log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																	if (isLocCld) {
																		// Returns whether the copy is gone from every
																		// location. It reports each local and cloud location
																		// through the ref flags used to rewrite the strings
																		// below.
																		isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
																			ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
																		if (!isFullyPurged) {
																			log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																			// Server positions 0 and 3 are cleared in every
																			// case, and local positions 1 and 2 only when their
																			// purge succeeded. "1110" with location 1 purged and
																			// location 2 not becomes "0010".
																			char[] arrBackupLocation = sBackupLocation.ToCharArray();
																			arrBackupLocation[0] = '0';
																			if (isLoc1Purged) arrBackupLocation[1] = '0';
																			if (isLoc2Purged) arrBackupLocation[2] = '0';
																			arrBackupLocation[3] = '0';
																			newBackupLocation = new string(arrBackupLocation);
																			isFullyPurged = false;
																			log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

																			log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
																			// Cloud flags are cleared only for purged targets,
																			// so "10001" with target 0 purged and target 4 not
																			// becomes "00001". The result goes to the catalog as
																			// sAutoPath.
																			if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
																				char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
																				if (isCloud0Purged) arrCloudLocation[0] = '0';
																				if (isCloud1Purged) arrCloudLocation[1] = '0';
																				if (isCloud2Purged) arrCloudLocation[2] = '0';
																				if (isCloud3Purged) arrCloudLocation[3] = '0';
																				if (isCloud4Purged) arrCloudLocation[4] = '0';
																				sAutoPath = new string(arrCloudLocation);
																			}
																			log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
																		}
																	}
																} else
																	log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
															} else {
																// When only the server is to be purged, local and
																// cloud copies stay. Only the server positions are
																// cleared, and isFullyPurged false makes the catalog
																// row update instead of delete.
																if (isLocCld) {
																	log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																	char[] arrBackupLocation = sBackupLocation.ToCharArray();
																	arrBackupLocation[0] = '0';
																	arrBackupLocation[3] = '0';
																	newBackupLocation = new string(arrBackupLocation);
																	isFullyPurged = false;
																	log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");
																}
															}
															// ioCount counts parts whose rows were removed. It
															// must reach the row count before the catalog is
															// touched.
															if (Remove_Split_Data_Entry(lCatID, sSplitStoreName)) {
																ioCount++;
															}
														}
													}

													// All parts must be gone. newBackupLocation,
													// isFullyPurged and sAutoPath passed on here are the
													// values left by the last part processed.
													if ((ioCount == dtSplitData.Rows.Count)) {
														// With no rewritten cloud string, the original one
														// is passed, so the cloud flags in the catalog stay
														// as they were.
														if ((string.IsNullOrEmpty(sAutoPath) ))
														{
															sAutoPath = sCloudBackupLocation;
														}
														// isFullyPurged decides whether the row is removed
														// or its location strings updated, as the two log
														// messages show.
														if (Remove_Catalog_Entry(lCatID, sStoreName, lPathID, sSubfolder, newBackupLocation, isFullyPurged, sAutoPath)) {
															if (isFullyPurged)
																log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
															else
																log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
															// With KLV on and a PermExt set, update_PermFiles
															// runs after each purged version that is not a patch
															// file.
															if (KLV_Enabled) {
																if (!string.IsNullOrEmpty(PermExt)) {
																	if (sPatch != "0" && sPatchName != "" && sFullPFolder.ToLower() != "full")
																		log.WriteLog("PatchFile : Should not update PermExt in Catalog", LOG3, DEBUG_LOG, "SP");
																	else
																		update_PermFiles();
																} else {
																	log.WriteLog("PermExt value is empty", LOG3, DEBUG_LOG, "SP");
																}
															}
															// Each purged subfolder is recorded once, however
															// many of its versions are purged.
															bool isExtExists = Purged_Extns.Exists(element => element == sSubfolder.ToString());
															if (!isExtExists) Purged_Extns.Add(sSubfolder);
														} else {
															log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
														}

														// The counters are raised once per version, with the
														// whole PrepSize, when all parts are gone, whether
														// or not the catalog call succeeded.
														Counter.Files_Purged++;
														Counter.Bytes_Purged += lPrepSize;
													} else
														log.WriteLog("[examine_File] Split Synch unsucesssfull", LOG3, DEBUG_LOG, "SP");
												}
											}
										} catch (Exception) {
										}
									} else {
										// A non-split version is deleted on the server as one
										// store file.
										if (objFtp.Sync_FTP(sSubfolder, sStoreName, lPrepSize, false, IsRenameInSync, SyncRenamePrefix)) {
											// Counted as purged as soon as the server deletion
											// succeeds, before the other locations and the catalog
											// are handled.
											Counter.Files_Purged++;
											Counter.Bytes_Purged += lPrepSize;

											log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
											if (!Is_OnlyServer) {
												if (!string.IsNullOrEmpty(sBackupLocation)) {
													log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
													if (isLocCld) {
														isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
														 ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
														if (!isFullyPurged) {
															log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
															char[] arrBackupLocation = sBackupLocation.ToCharArray();
															arrBackupLocation[0] = '0';
															if (isLoc1Purged) arrBackupLocation[1] = '0';
															if (isLoc2Purged) arrBackupLocation[2] = '0';
															arrBackupLocation[3] = '0';
															newBackupLocation = new string(arrBackupLocation);
															isFullyPurged = false;
															log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

															log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
															if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
																char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
																if (isCloud0Purged) arrCloudLocation[0] = '0';
																if (isCloud1Purged) arrCloudLocation[1] = '0';
																if (isCloud2Purged) arrCloudLocation[2] = '0';
																if (isCloud3Purged) arrCloudLocation[3] = '0';
																if (isCloud4Purged) arrCloudLocation[4] = '0';
																sAutoPath = new string(arrCloudLocation);
															}
															log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
														}
													}
												} else
													log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
											} else {
												if (isLocCld) {
													log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
													char[] arrBackupLocation = sBackupLocation.ToCharArray();
													arrBackupLocation[0] = '0';
													arrBackupLocation[3] = '0';
													newBackupLocation = new string(arrBackupLocation);
													isFullyPurged = false;
													log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");
												}
											}
											// Same fallback as the split path: an empty sAutoPath
											// is replaced by the unchanged cloud flag string.
											if ((string.IsNullOrEmpty( sAutoPath)) )
											{
												sAutoPath = sCloudBackupLocation;
											}
											if (Remove_Catalog_Entry(lCatID, sStoreName, lPathID, sSubfolder, newBackupLocation, isFullyPurged, sAutoPath)) {
												if (isFullyPurged) log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
												else log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
												if (KLV_Enabled) {
													if (!string.IsNullOrEmpty(PermExt)) {
														if (sPatch != "0" && sPatchName != "" && sFullPFolder.ToLower() != "full") log.WriteLog("PatchFile : Should not update PermExt in Catalog", LOG3, DEBUG_LOG, "SP");
														else update_PermFiles();
													} else {
														log.WriteLog("PermExt value is empty", LOG3, DEBUG_LOG, "SP");
													}
												}
												bool isExtExists = Purged_Extns.Exists(element => element == sSubfolder.ToString());
												if (!isExtExists) Purged_Extns.Add(sSubfolder);
											} else {
												log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
											}
										} else {
											log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
										}
									}
								}
								else {
									//may be split exists, so server should be updated
									if (iSplitFlg) {
										// When the version is not on the server, split parts are
										// handled only through the other-location step. Nothing
										// happens unless Is_OnlyServer is false, BackupLocation is
										// non-empty and isLocCld is true.
										long ioCount = 0;
										string sSplitStoreName = "";
										long lSplitSize = 0;
										//Keeps unaffected split files from being deleted
										string sSQLSplitData = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + lCatID;
										DataTable dtSplitData = new System.Data.DataTable();
										try {
											if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure) {
												dtSplitData = Get_Data_Split_Data_Stored_Procedure(lCatID);
											} else {
												log.WriteLog("[examine_File] Split : QUERY " + sSQLSplitData, LOG3, DEBUG_LOG, "SP");
												dtSplitData = RBSyncPurgeDAL.get_Data(sSQLSplitData, "Split_Data");
											}

											if (dtSplitData != null) {
												if (dtSplitData.Rows.Count > 0) {
													if (!Is_OnlyServer) {
														if (!string.IsNullOrEmpty(sBackupLocation)) {
															if (isLocCld) {
																for (int unuRowCount = 0; unuRowCount < dtSplitData.Rows.Count; unuRowCount++) {
																	sSplitStoreName = dtSplitData.Rows[unuRowCount]["StoreName"].ToString();
																	lSplitSize = Convert.ToInt64(dtSplitData.Rows[unuRowCount]["SplitSize"]);
																	try {
																		if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer) {
																			GoogleDriveFileID = dtSplitData.Rows[unuRowCount]["GoogleDriveFileID"].ToString();
																			OneDriveFileID = dtSplitData.Rows[unuRowCount]["OneDriveFileID"].ToString();
																		}
																	} catch (Exception) {
																	}
																	log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + sStoreName, LOG0, DEBUG_LOG, "SP");
																	log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
																	log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");

																	isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
															   ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
																	if (!isFullyPurged) {
																		log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																		char[] arrBackupLocation = sBackupLocation.ToCharArray();
																		arrBackupLocation[0] = '0';
																		if (isLoc1Purged) arrBackupLocation[1] = '0';
																		if (isLoc2Purged) arrBackupLocation[2] = '0';
																		arrBackupLocation[3] = '0';
																		newBackupLocation = new string(arrBackupLocation);
																		isFullyPurged = false;
																		log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

																		log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
																		if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
																			char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
																			if (isCloud0Purged) arrCloudLocation[0] = '0';
																			if (isCloud1Purged) arrCloudLocation[1] = '0';
																			if (isCloud2Purged) arrCloudLocation[2] = '0';
																			if (isCloud3Purged) arrCloudLocation[3] = '0';
																			if (isCloud4Purged) arrCloudLocation[4] = '0';
																			sAutoPath = new string(arrCloudLocation);
																		}
																		log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
																	}
																	// Here a part's row is removed after its
																	// other-location purge whatever that purge returned.
																	if (Remove_Split_Data_Entry(lCatID, sSplitStoreName)) {
																		ioCount++;
																	}
																}
															}
																
															// This check sits inside the non-empty
															// BackupLocation block. Unlike the server path, the
															// counters below rise only when the catalog call
															// succeeds.
															if (ioCount == dtSplitData.Rows.Count) {
																if ((string.IsNullOrEmpty( sAutoPath) ))
																{
																	sAutoPath = sCloudBackupLocation;
																}
																if ((Remove_Catalog_Entry(lCatID, sStoreName, lPathID, sSubfolder, newBackupLocation, isFullyPurged, sAutoPath))) {
																	if (isFullyPurged) log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
																	else log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
																	if (KLV_Enabled) {
																		if (!string.IsNullOrEmpty(PermExt)) {
																			if (sPatch != "0" && sPatchName != "" && sFullPFolder.ToLower() != "full") log.WriteLog("PatchFile : Should not update PermExt in Catalog", LOG3, DEBUG_LOG, "SP");
																			else update_PermFiles();
																		} else log.WriteLog("PermExt value is empty", LOG3, DEBUG_LOG, "SP");
																	}
																	bool isExtExists = Purged_Extns.Exists(element => element == sSubfolder.ToString());
																	if (!isExtExists) Purged_Extns.Add(sSubfolder);
																	Counter.Files_Purged++;
																	Counter.Bytes_Purged += lPrepSize;
																} else log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
															}
														}
													}
												}
											}
										} catch (Exception) {
										}
									} else {
										//Here consider non split files
										log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + sStoreName, LOG0, DEBUG_LOG, "SP");
										// For a non-split local version the counters rise straight
										// away, even if no location step or catalog change
										// follows.
										Counter.Files_Purged++;
										Counter.Bytes_Purged += lPrepSize;

										log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
										log.WriteLog("Checking backup were run on multiple location: isLocCld - " + isLocCld.ToString(), LOG0, DEBUG_LOG, "SP");
										log.WriteLog("Checking backup were run on multiple location: sCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
										if (!Is_OnlyServer) {
											if (!string.IsNullOrEmpty(sBackupLocation)) {
												log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
												if (isLocCld) {
													isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
																 ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
													if (!isFullyPurged) {
														log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
														char[] arrBackupLocation = sBackupLocation.ToCharArray();
														arrBackupLocation[0] = '0';
														if (isLoc1Purged) arrBackupLocation[1] = '0';
														if (isLoc2Purged) arrBackupLocation[2] = '0';
														arrBackupLocation[3] = '0';
														newBackupLocation = new string(arrBackupLocation);
														isFullyPurged = false;
														log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

														log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
														if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
															char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
															if (isCloud0Purged) arrCloudLocation[0] = '0';
															if (isCloud1Purged) arrCloudLocation[1] = '0';
															if (isCloud2Purged) arrCloudLocation[2] = '0';
															if (isCloud3Purged) arrCloudLocation[3] = '0';
															if (isCloud4Purged) arrCloudLocation[4] = '0';
															sAutoPath = new string(arrCloudLocation);
														}
														log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
													}
													// The fallback and the catalog call run only in the
													// isLocCld branch. Otherwise the catalog row is left
													// as it was.
													if ((string.IsNullOrEmpty( sAutoPath) ))
													{
														sAutoPath = sCloudBackupLocation;
													}
													if ((Remove_Catalog_Entry(lCatID, sStoreName, lPathID, sSubfolder, newBackupLocation, isFullyPurged, sAutoPath))) {
														if (isFullyPurged) log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
														else log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
														if (KLV_Enabled) {
															if (!string.IsNullOrEmpty(PermExt)) {
																if (sPatch != "0" && sPatchName != "" && sFullPFolder.ToLower() != "full") log.WriteLog("PatchFile : Should not update PermExt in Catalog", LOG3, DEBUG_LOG, "SP");
																else update_PermFiles();
															} else log.WriteLog("PermExt value is empty", LOG3, DEBUG_LOG, "SP");
														}
														bool isExtExists = Purged_Extns.Exists(element => element == sSubfolder.ToString());
														if (!isExtExists) Purged_Extns.Add(sSubfolder);
													} else {
														log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
													}
												}
											} else {
												log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
											}
										}
									}
								}
							} catch (Exception ex) {
								// A failure during deletion is logged and the loop goes on. Steps
								// already done for this version, such as removed Split_Data rows,
								// are not undone.
								log.WriteLog("Excp(examine_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
							}
						}
						else {
							// For a kept split version, the catalog's Splitcount is compared with
							// the rows actually in Split_Data for its CatID.
							if (iSplitFlg) {
								if (lSplitCount > 0) {
									//Should work with catid to see if count matches no of entries in split_data
									long lSplitDataCount = 0;
									string sSQLCount = "";
									if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure) {
										lSplitDataCount = Get_Count_Split_Data_Stored_Procedure(lCatID);
									} else {
										sSQLCount = "Select COUNT(*) from [Split_Data] Where [CatID]=" + lCatID;
										lSplitDataCount = RBSyncPurgeDAL.get_Count(sSQLCount);
									}

									if (lSplitDataCount > 0) {
										// A mismatch sends every remaining row of the version, not
										// only the extra ones, through deletion and row removal.
										// Splitcount 3 with 5 rows processes all 5.
										if (lSplitCount != lSplitDataCount) {
											if ((objFtp == null ))
												objFtp = new FTPClient();
											log.WriteLog("Calling examine_File Remove Orphan Records Split ", LOG3, DEBUG_LOG, "SP");

											long ioCount = 0;
											string sSplitStoreName = "";
											long lSplitSize = 0;
											string sSQLSplitData = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + lCatID;
											DataTable dtSplitData = new System.Data.DataTable();

											log.WriteLog("[examine_File Remove Orphan Records Split] " + sSQLCount, LOG3, DEBUG_LOG, "SP");
											log.WriteLog("[examine_File splittablecount] " + lSplitDataCount, LOG3, DEBUG_LOG, "SP");

											if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure) {
												dtSplitData = Get_Data_Split_Data_Stored_Procedure(lCatID);
											} else {
												dtSplitData = RBSyncPurgeDAL.get_Data(sSQLSplitData, "Split_Data");
											}

											if (dtSplitData != null) {
												if (dtSplitData.Rows.Count > 0) {
													for (int unuRowCount = 0; unuRowCount < dtSplitData.Rows.Count; unuRowCount++) {
														sSplitStoreName = dtSplitData.Rows[unuRowCount]["StoreName"].ToString();
														lSplitSize = Convert.ToInt64(dtSplitData.Rows[unuRowCount]["SplitSize"]);
														try {
															if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer) {
																GoogleDriveFileID = dtSplitData.Rows[unuRowCount]["GoogleDriveFileID"].ToString();
																OneDriveFileID = dtSplitData.Rows[unuRowCount]["OneDriveFileID"].ToString();
															}
														} catch (Exception) {
														}

														if (isServerBackup) {
															log.WriteLog("Inside Server ", LOG3, DEBUG_LOG, "SP");
															//as "SFolder" contain slash "/" so it is removed in common place, not in many places
															log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + sSplitStoreName, LOG0, DEBUG_LOG, "SP");
															// The server deletion of each part must succeed
															// before its row can be removed.
															if (objFtp.Sync_FTP(sSubfolder, sSplitStoreName, lPrepSize, false, IsRenameInSync, SyncRenamePrefix)) {
																log.WriteLog("File Deleted Inside Server ", LOG3, DEBUG_LOG, "SP");
																log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
																if (!Is_OnlyServer) {
																	log.WriteLog("File Deleted Other  Locations  ", LOG3, DEBUG_LOG, "SP");
																	if (!string.IsNullOrEmpty(sBackupLocation)) {
																		log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																		if (isLocCld) {
																			isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
																					ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
																			log.WriteLog("File Deleted Other  Locations  " + isFullyPurged.ToString(), LOG3, DEBUG_LOG, "SP");
																			if (!isFullyPurged) {
																				log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																				char[] arrBackupLocation = sBackupLocation.ToCharArray();
																				arrBackupLocation[0] = '0';
																				if (isLoc1Purged) arrBackupLocation[1] = '0';
																				if (isLoc2Purged) arrBackupLocation[2] = '0';
																				arrBackupLocation[3] = '0';
																				newBackupLocation = new string(arrBackupLocation);
																				isFullyPurged = false;
																				log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

																				log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
																				if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
																					char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
																					if (isCloud0Purged) arrCloudLocation[0] = '0';
																					if (isCloud1Purged) arrCloudLocation[1] = '0';
																					if (isCloud2Purged) arrCloudLocation[2] = '0';
																					if (isCloud3Purged) arrCloudLocation[3] = '0';
																					if (isCloud4Purged) arrCloudLocation[4] = '0';
																					sAutoPath = new string(arrCloudLocation);
																				}
																				log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
																			}
																		}
																	} else log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
																} else {
																	if (isLocCld) {
																		log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																		char[] arrBackupLocation = sBackupLocation.ToCharArray();
																		arrBackupLocation[0] = '0';
																		arrBackupLocation[3] = '0';
																		newBackupLocation = new string(arrBackupLocation);
																		isFullyPurged = false;
																		log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");
																	}
																}
															} else {
																log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
																// Skipping the row removal leaves ioCount short, so
																// the catalog check after the loop does nothing for
																// this version.
																continue;
															}

															// The part row is removed only when the server
															// deletion succeeded.
															if (Remove_Split_Data_Entry(lCatID, sSplitStoreName)) ioCount++;
														} else {
															// Without a server copy, a part is handled only
															// through the other-location step, and its row is
															// removed only in the isLocCld branch.
															log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + sSplitStoreName, LOG0, DEBUG_LOG, "SP");

															log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
															if (!Is_OnlyServer) {
																if (!string.IsNullOrEmpty(sBackupLocation)) {
																	log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																	if (isLocCld) {
																		isFullyPurged = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStoreName, ref isLoc1Purged, ref isLoc2Purged, sFileName, sCloudBackupLocation,
																				ref isCloud0Purged, ref isCloud1Purged, ref isCloud2Purged, ref isCloud3Purged, ref isCloud4Purged);
																		if (!isFullyPurged) {
																			log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
																			char[] arrBackupLocation = sBackupLocation.ToCharArray();
																			arrBackupLocation[0] = '0';
																			if (isLoc1Purged) arrBackupLocation[1] = '0';
																			if (isLoc2Purged) arrBackupLocation[2] = '0';
																			arrBackupLocation[3] = '0';
																			newBackupLocation = new string(arrBackupLocation);
																			isFullyPurged = false;
																			log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + newBackupLocation, LOG0, DEBUG_LOG, "SP");

																			log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
																			if (!string.IsNullOrEmpty(sCloudBackupLocation)) {
																				char[] arrCloudLocation = sCloudBackupLocation.ToCharArray();
																				if (isCloud0Purged) arrCloudLocation[0] = '0';
																				if (isCloud1Purged) arrCloudLocation[1] = '0';
																				if (isCloud2Purged) arrCloudLocation[2] = '0';
																				if (isCloud3Purged) arrCloudLocation[3] = '0';
																				if (isCloud4Purged) arrCloudLocation[4] = '0';
																				sAutoPath = new string(arrCloudLocation);
																			}
																			log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sAutoPath, LOG0, DEBUG_LOG, "SP");
																		}
																		if (Remove_Split_Data_Entry(lCatID, sSplitStoreName)) ioCount++;
																	}
																} else {
																	log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
																}
															}
														}
													}


													// When every row was removed, the catalog row is
													// removed or updated and counted as purged, even
													// though the retention rules kept this version.
													if ((ioCount == dtSplitData.Rows.Count)) {
														if ((string.IsNullOrEmpty( sAutoPath) ))
														{
															sAutoPath = sCloudBackupLocation;
														}
														if ((Remove_Catalog_Entry(lCatID, sStoreName, lPathID, sSubfolder, newBackupLocation, isFullyPurged, sAutoPath))) {
															if (isFullyPurged) log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
															else log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
															bool isExtExists = Purged_Extns.Exists(element => element == sSubfolder.ToString());
															if (!isExtExists) Purged_Extns.Add(sSubfolder);
															Counter.Files_Purged++;
															Counter.Bytes_Purged += lPrepSize;
														} else log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
													}
												}
											}
										}
									}
								}
							}

							// Any kept base file ends the run of patches counted before it.
							// patchCount starts again at 0 for the next base in the list.
							if (sPatch == "1" && sPatchName.Trim() == "" && sFullPFolder.ToLower() == "full") {
								log.WriteLog("Basefile retained so reset patch count here", LOG3, DEBUG_LOG, "SP");
								patchCount = 0;
							}
						}
					} catch (Exception ex) {
						// Logs and skips to the next version. jlvCompleted has already been raised
						// for it.
						log.WriteLog("Excp(examine_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
					}
				}
				// This runs once after the loop, even when the loop stopped early for cancel or a
				// limit. As at the purge steps above, the kept versions move only into a permanent set
				// there is: without one they stay in their own set.
				if (KLV_Enabled && !string.IsNullOrEmpty(PermExt))
					if (isPermUpdate) update_PermFiles();

				// Clearing after the final update means the kept versions gathered in this call do
				// not carry into the next call.
				if (lstPermVersions.Any())
				{
					lstPermVersions.Clear();
				}
				
			} catch (Exception ex) {
				// Catches anything thrown outside the per-version handler, such as in
				// update_PermFiles after the loop, and only logs it.
				log.WriteLog("Excp(examine_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
			}

		} //examine_File
    }
}
