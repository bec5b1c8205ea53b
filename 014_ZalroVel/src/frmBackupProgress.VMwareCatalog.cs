/*
 * Records VMware backup items in the transaction catalog database through OLE DB.
 * Append_Catalog_VMWare_Plugin inserts a row into the Catalog table.
 * Append_Catalog_VMWare_Plugin_MainDB inserts a prepared row into Catalog_Temp and then pushes the
 * running counts into the prep, transfer and summary totals. Both read shared form state (Counter,
 * BackupSet_Info, Sch_Prop, BackupSetUp_INI_Info, intScanSize, intIncCount) and raise
 * Counter.Files_Inserted only after a successful insert, so that count drives batch rollover,
 * subfolder rollover and the sequence number given to store-name generation. When the database
 * reports a lock or a state set by another user, both jump back to Retry_Locked, waiting
 * MDB_DELAY, and they log failures instead of throwing them.
 */
using Ionic.Zip;
using RBCommon;
using Xceed.Zip;
using System.Net.Http;
using System.Net.Cache;

using System;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Experimental.IO;
using System.IO.Compression;
using System.Net.Sockets;
using ScanLibrary;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic.Devices;
using RBSyncPurge;
using VelreVel;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region "Append Catalog VMWare Plugin"
        /// <summary>
        /// Adds one VMware item to the Catalog table of the current transaction database, with
        /// ProcessStage "0". It first starts a new batch database when the combined insert count
        /// sits on a batch boundary. sInstanceName goes into the File column, sVMWareFilePath into
        /// Filename and the created date into DateStamp. The cancel and quota test runs first, so
        /// once either is set nothing is written, counted or batched.
        /// </summary>
        void Append_Catalog_VMWare_Plugin(string sVMWareFile, string sVMWareFilePath, Int64 lnlVMWareFileSize, DateTime dtVMWareModifiedDate, DateTime dtVMWareCreatedDate, string sInstanceName)
        {
            try
            {
                // ToUpper makes the cancel match ignore case, so "Cancel" or "cancel" stops the
                // call as well.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }
                log.WriteLog("Calling Append_Catalog_VMWare_Plugin()...", LOG3, SESSION_LOG, "S");
                //12252022-Generate Temp Db when batch empty.
                if (iTrans_DB_Count == 0)
                {
                    // When iTrans_DB_Count is 0 a batch database is generated whatever the insert
                    // count is, and the thresholds below are not tested on that call.
                    gen_Trans_DB();
                }
                else
                {
                    //Create new batch file after 100 files processed 
                    if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
                    {
                        // The threshold sum counts inserted and failed items together. The gaps
                        // between the fixed thresholds are 500, 1000, 5000 and 5000, so each batch
                        // holds more items than the one before until the count passes 11600.
                        gen_Trans_DB();
                    }
                    //Create new batch file after 600 files processed 
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                    {
                        gen_Trans_DB();
                    }
                    //Create new batch file after 1600 files processed 
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                    {
                        gen_Trans_DB();
                    }
                    //Create new batch file after 6600 files processed 
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                    {
                        gen_Trans_DB();
                    }
                    //Create new batch file after 11600 files processed 
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                    {
                        gen_Trans_DB();
                    }
                    else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                    {
                        // After 11600, a new batch starts every iTrans_DB_Rec_Count processed
                        // files. For example, if iTrans_DB_Rec_Count were 4400, new batches would
                        // start at 16000, 20400, 24800 and so on. The tests use exact equality and run before the insert,
                        // so a threshold only fires when a call arrives with the count exactly on
                        // it.
                        gen_Trans_DB();
                    }
                }

                string strInsert;

                //Insert files to the processing catalog
                strInsert = "INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID,  SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID,  @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";

                // Separate retry budgets for the two recognised database messages. They are
                // declared before Retry_Locked, so retries keep their counts, and with
                // MDB_RETRY_COUNT of 3 a call can wait up to three times for each message.
                int iMDB_Excp_DB_Count = 0;
                int iMDB_Excp_Lock_Count = 0;

            // Every retry jumps back here. Leaving the using blocks through goto disposes the
            // command and the connection first, so each attempt opens a fresh connection and
            // builds a new command with an empty parameter list.
            Retry_Locked:
                using (OleDbConnection connection = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    // Open is outside the inner try blocks, so a failure to open is not retried.
                    // It ends the call through the outermost catch, with only a session log entry.
                    connection.Open();

                    try
                    {
                        using (OleDbCommand insertCommand = new OleDbCommand(strInsert, connection))
                        {
                            try
                            {
                                // Subfolder rollover. When Files_Inserted is a multiple of
                                // intScanSize, the next subfolder is taken, except on the first
                                // multiple. Take intScanSize as 500 and intIncCount starting at 0:
                                // the call at count 0 only raises intIncCount to 1, and the call
                                // at count 500 calls IncrementFolder and raises it to 2. The
                                // intScanSize > 0 test keeps the modulo from dividing by zero.
                                if (intScanSize > 0 && (Counter.Files_Inserted % intScanSize) == 0)
                                {
                                    if (Counter.Files_Inserted != 0)
                                    {
                                        if (intIncCount > 0)
                                        {
                                            // The rollover runs before @SubFolder is read below,
                                            // so any change IncrementFolder makes to
                                            // BackupSet_Info.Next_SubFolder is what this row
                                            // records.
                                            IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                            log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                        }
                                        intIncCount++;
                                    }
                                    else
                                    {
                                        intIncCount++;
                                    }
                                }

                                // OLE DB binds parameters by position, not by name, so these
                                // AddWithValue calls must keep the placeholder order of strInsert.
                                // Moving one call, or adding @Split in a different slot, would
                                // shift every later value into the wrong column. Dates go in as
                                // text from DateTime.ToString(), so their format follows the
                                // thread's current culture.
                                insertCommand.Parameters.AddWithValue("@DateStamp", dtVMWareCreatedDate.ToString());
                                insertCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                insertCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                insertCommand.Parameters.AddWithValue("@File", sInstanceName);
                                insertCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                insertCommand.Parameters.AddWithValue("@Filename", sVMWareFilePath);
                                string sVMWareStoreName;
                                // Store-name generation, parameter building and the insert share
                                // one try. A failure in any of them skips the insert and the
                                // counter updates, and the catch below handles it.
                                try
                                {
                                    GenerateStoreName genStoreName = new GenerateStoreName();
                                    // The sequence number passed is Files_Inserted + 1, which is
                                    // the position this item will have once its insert succeeds.
                                    // With 41 rows already inserted it is 42.
                                    sVMWareStoreName = genStoreName.StoreNameCreate(sVMWareFilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "VMware");

                                    //Modified on 27-Jul-2017 for Premission Issue to avoid conflict with SFext,sBit_Backuptype,sBit_Backuptype,SplgnType,FileCount Variable.
                                    ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                    // These ScanEngine static fields get the same extension,
                                    // backup type, plugin type and sequence number that were just
                                    // passed to StoreNameCreate.
                                    ScanEngine.sBit_Backuptype = "VMware";
                                    ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                    ScanEngine.SplgnType = 0;
                                    ScanEngine.FileCount = (Counter.Files_Inserted + 1);


                                    insertCommand.Parameters.AddWithValue("@StoreName", sVMWareStoreName);
                                    // LongPathID and LPathID are fixed at 0 here, and this method
                                    // does no long-path handling, unlike the MainDB variant.
                                    insertCommand.Parameters.AddWithValue("@LongPathID", 0);
                                    insertCommand.Parameters.AddWithValue("@OrigSize", lnlVMWareFileSize);
                                    insertCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    insertCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                    insertCommand.Parameters.AddWithValue("@ModifiedDate", dtVMWareModifiedDate.ToString());
                                    insertCommand.Parameters.AddWithValue("@Plugin", "VMBackup");
                                    insertCommand.Parameters.AddWithValue("@DependentFolder", "Full");
                                    insertCommand.Parameters.AddWithValue("@DependentSN", "");
                                    // ProcessStage is sent as the string "0", while the
                                    // Catalog_Temp insert in the MainDB variant writes "4".
                                    insertCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                    insertCommand.Parameters.AddWithValue("@LPathID", 0);
                                    // '/' is a char, and char + string concatenates in C#, so a
                                    // subfolder value "X" is stored as "/X".
                                    insertCommand.Parameters.AddWithValue("@SubFolder", '/' + BackupSet_Info.Next_SubFolder);
                                    insertCommand.Parameters.AddWithValue("@Patch", 0);
                                    insertCommand.Parameters.AddWithValue("@PatchName", " ");
                                    insertCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                    insertCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                    insertCommand.Parameters.AddWithValue("@PatchResult", 0);
                                    // DrateRelModule is 1 exactly when the INI override flag is
                                    // set, and 0 otherwise.
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                    {
                                        insertCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                    }
                                    else
                                    {
                                        insertCommand.Parameters.AddWithValue("@DrateRelModule", 0);
                                    }

                                    // @Split is 1 only when the split override is on and the file
                                    // on disk is at least SplitSizeBytes long. With SplitSizeBytes
                                    // at 4,294,967,296, a 5 GB file gives 1 and a 3 GB file gives
                                    // 0. The length is read from disk through Delimon's FileInfo,
                                    // not taken from lnlVMWareFileSize.
                                    try
                                    {
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            // An empty or null path, a missing file, or an error
                                            // while reading the length all fall back to 0. In
                                            // every case @Split is added once, in its fixed
                                            // position.
                                            if (!string.IsNullOrEmpty(sVMWareFilePath))
                                            {
                                                var fi = new Delimon.Win32.IO.FileInfo(sVMWareFilePath);

                                                if (fi.Exists)
                                                {
                                                    if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    {
                                                        insertCommand.Parameters.AddWithValue("@Split", 1);
                                                    }
                                                    else
                                                    {
                                                        insertCommand.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    insertCommand.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                insertCommand.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            insertCommand.Parameters.AddWithValue("@Split", 0);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                        // Adding 0 here keeps the parameter count and order intact
                                        // after a failure inside the split test.
                                        insertCommand.Parameters.AddWithValue("@Split", 0);
                                    }
                                    insertCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    insertCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    insertCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    insertCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    insertCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    //Save records in processing Catalog file
                                    insertCommand.ExecuteNonQuery();
                                    // The counters rise only after ExecuteNonQuery returns. A
                                    // failed insert leaves Files_Inserted and Bytes_Inserted
                                    // unchanged, and Files_Inserted_Excp is not raised in this
                                    // method.
                                    Counter.Files_Inserted++;
                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lnlVMWareFileSize;
                                    log.WriteLog("FILE SELECTED: " + sVMWareFilePath + "  -  (Orig.Size: " + lnlVMWareFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ee)
                                {
                                    // Errors are recognised by lower-cased message text. For this
                                    // message, while its count is below MDB_RETRY_COUNT, the
                                    // method waits MDB_DELAY and goes back to Retry_Locked. Once
                                    // the retries are spent, the full exception is logged and
                                    // control falls through to the general log line below.
                                    if (ee.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iMDB_Excp_DB_Count < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_Excp_DB_Count = iMDB_Excp_DB_Count + 1;
                                            goto Retry_Locked;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + ee.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }

                                    // The record-lock message gets the same handling on its own
                                    // counter, so lock retries do not use up the retries for the
                                    // database-state message.
                                    if (ee.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iMDB_Excp_Lock_Count < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_Excp_Lock_Count = iMDB_Excp_Lock_Count + 1;
                                            goto Retry_Locked;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + ee.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    // Any error that is not retried is logged here. The item is
                                    // left out of the catalog and the method then returns
                                    // normally.
                                    log.WriteLog("Excp(Append_Catalog_VMWare_Plugin) - " + ee.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                insertCommand.Dispose();
                            }
                            catch (Exception iex)
                            {
                                // This catch sees failures thrown before the inner try, such as
                                // from the subfolder rollover or the first six parameter adds. It
                                // applies the same two message retries.
                                if (iex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iMDB_Excp_DB_Count < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iMDB_Excp_DB_Count = iMDB_Excp_DB_Count + 1;
                                        goto Retry_Locked;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + iex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }

                                if (iex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iMDB_Excp_Lock_Count < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iMDB_Excp_Lock_Count = iMDB_Excp_Lock_Count + 1;
                                        goto Retry_Locked;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + iex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin) - " + iex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }
                    catch (Exception cex)
                    {
                        // This catch covers creating the command. It shares the same counters, so
                        // retries taken at any level draw on one budget per message.
                        if (cex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iMDB_Excp_DB_Count < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iMDB_Excp_DB_Count = iMDB_Excp_DB_Count + 1;
                                goto Retry_Locked;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + cex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (cex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iMDB_Excp_Lock_Count < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iMDB_Excp_Lock_Count = iMDB_Excp_Lock_Count + 1;
                                goto Retry_Locked;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin(DB)) - " + cex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }
                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors from batch generation or from opening the connection end here. They are
                // written only to the session log, at LOG3.
                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

        }
        #endregion

        #region "Append_Catalog_VMWare_Plugin_Plugin_MainDB"

        /// <summary>
        /// Adds one VMware item to the Catalog_Temp table as a prepared row (ProcessStage "4",
        /// Status 2), using the caller's sTempStoreName as the store name. It then updates the
        /// prep, transfer and summary totals. Unlike Append_Catalog_VMWare_Plugin, it starts no new
        /// batch databases and does not test the quota flag. It sleeps two seconds before and after
        /// the insert, so each successful call spends at least four seconds waiting.
        /// </summary>
        void Append_Catalog_VMWare_Plugin_MainDB(string sFilepath, string sExt, Int64 lFileSize, DateTime dtHypervModifiedDate, DateTime dtHypervCreatedDate, string sTempStoreName, string sInstanceName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
        {
            // iCntr holds the last phase reached (1 to 7), so the failure logs show where the call
            // stopped.
            int iCntr = 0;
            // iMDB_Excp_GLE_Count allows one retry for any insert error, whatever its message. It
            // is declared before Retry_Locked, so a second failure moves on to the
            // message-specific handling. It is reset after a success or after a final failure.
            int iMDB_Excp_GLE_Count = 0;
            try
            {
                // A null sFilepath throws here, and the final catch logs it with phase 0.
                log.WriteLog("Calling(Append_Catalog_VMWare_Plugin_MainDB) FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG,"");
                // The cancel test runs three times: here, after connecting, and just before the
                // insert. Only this first one updates the status strip.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    UpdateToolStripStatus("Cancelling backup...");
                    return;
                }
                // sLongPFlag is declared before Retry_Locked, so once it is set for a call it
                // stays true on every retry of that call.
                bool sLongPFlag = false;

                string strInsert;

                //Insert files to the processing catalog
                strInsert = "INSERT INTO [Catalog_Temp](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN,  [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID)  VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN,  @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID) ";

                int iMDB_Excp_DB_Count = 0;
                int iMDB_Excp_Lock_Count = 0;

            // Same retry entry point as in the other method. The goto out of the using blocks
            // disposes the command and connection, and the next attempt reconnects and rebuilds
            // every parameter.
            Retry_Locked:

                using (OleDbConnection connection = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    connection.Open();
                    try
                    {
                        using (OleDbCommand insertCommand = new OleDbCommand(strInsert, connection))
                        {
                            try
                            {
                                int iLPathID = 0;
                                string sFName = "";
                                iCntr = 1;
                                log.WriteLog("AppCat - Phase - " + iCntr + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");

                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    // Returning from inside the using blocks still disposes the
                                    // command and the connection on the way out. Nothing is
                                    // inserted or counted.
                                    return;
                                }
                                // This pause happens on every attempt, retries included, before
                                // any parameter is added.
                                Thread.Sleep(2000);

                                // _DPath_TextBox takes the cloud path first, then the local mirror
                                // path, then the copy-to-disk path. It stays empty if none of the
                                // three flags is set.
                                string _DPath_TextBox = "";

                                if (Sch_Prop.bCloudService)
                                {
                                    _DPath_TextBox = Sch_Prop.CloudServices_Path;
                                }
                                else if (Sch_Prop.bLocalMirror)
                                {
                                    _DPath_TextBox = Sch_Prop.LocalMirror_Path;
                                }
                                else if (Sch_Prop.bCopy2Disk)
                                {
                                    _DPath_TextBox = Sch_Prop.Copy2Disk_Path;
                                }

                                // Paths longer than 255 characters go to process_LongPath_Delimon,
                                // which returns the long-path row ID and a short file name through
                                // its out parameters. A 300-character path sets the flag; a path
                                // of exactly 255 does not.
                                if (sFilepath.Length > 255)
                                {
                                    sLongPFlag = true;
                                }

                                if (sLongPFlag == true)
                                {
                                    iCntr = 2;
                                    log.WriteLog("AppCat - Phase - " + iCntr, LOG3, DEBUG_LOG, "S");
                                    process_LongPath_Delimon(sFilepath, sExt, out iLPathID, out sFName);
                                    log.WriteLog("LPathID - " + iLPathID.ToString(), LOG3, SESSION_LOG, "S");
                                    log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG, "S");
                                }

                                iCntr = 3;
                                log.WriteLog("AppCat - Phase - " + iCntr, LOG3, DEBUG_LOG, "S");

                                string sStoreNameVMWare = "";
                                try
                                {
                                    GenerateStoreName genStoreName = new GenerateStoreName();
                                    sStoreNameVMWare = genStoreName.StoreNameCreate(sFilepath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "VMware");
                                }
                                catch {
                                    //If excpetion don't write to log, as log file already locked.
                                }

                                //Modified on 27-Jul-2017 for Premission Issue to avoid conflict with SFext,sBit_Backuptype,sBit_Backuptype,SplgnType,FileCount Variable.
                                ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                // As in Append_Catalog_VMWare_Plugin, the ScanEngine static fields
                                // get the extension, the backup type and the sequence number
                                // Files_Inserted + 1.
                                ScanEngine.sBit_Backuptype = "VMware";
                                ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                ScanEngine.SplgnType = 0;
                                ScanEngine.FileCount=(Counter.Files_Inserted + 1);
                                sStoreNameVMWare = sTempStoreName;

                                // Same subfolder rollover as in Append_Catalog_VMWare_Plugin, run
                                // here after the long-path step and before any parameter is added.
                                if (intScanSize > 0 && (Counter.Files_Inserted % intScanSize) == 0)
                                {
                                    if (Counter.Files_Inserted != 0)
                                    {
                                        if (intIncCount > 0)
                                        {
                                            IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                            log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                        }
                                        intIncCount++;
                                    }
                                    else
                                    {
                                        intIncCount++;
                                    }
                                }

                                iCntr = 4;
                                log.WriteLog("AppCat - Phase - " + iCntr, LOG3, DEBUG_LOG, "S");

                                // Parameters are positional under OLE DB, so these adds follow the
                                // VALUES list of this INSERT. That list puts Attributes before
                                // File and LPathID before StoreName, unlike the Catalog insert.
                                insertCommand.Parameters.AddWithValue("@DateStamp", dtHypervCreatedDate.ToString());
                                insertCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                insertCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                insertCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                if (sLongPFlag == true)
                                {
                                    // For a long path, the stored Filename becomes the long-path
                                    // folder plus the short name from process_LongPath_Delimon,
                                    // and LPathID records the returned ID. sFilepath itself is
                                    // reassigned, so the split test, the phase-5 log and the
                                    // failure log all use the rewritten path.
                                    sFilepath = AppendBS(BackupSet_Info.Long_Path) + sFName;
                                    insertCommand.Parameters.AddWithValue("@File", sInstanceName.ToString());
                                    insertCommand.Parameters.AddWithValue("@Filename", sFilepath);
                                    insertCommand.Parameters.AddWithValue("@LPathID", iLPathID);
                                }
                                else
                                {
                                    insertCommand.Parameters.AddWithValue("@File", sInstanceName.ToString());
                                    insertCommand.Parameters.AddWithValue("@Filename", sFilepath.ToString());
                                    insertCommand.Parameters.AddWithValue("@LPathID", 0);
                                }

                                // _PrepSize ends up equal to lFileSize, so this row's PrepSize and
                                // OrigSize hold the same value.
                                Int64 _PrepSize=0;
                                try
                                {
                                    _PrepSize = lFileSize;
                                }
                                catch
                                { }

                                iCntr = 5;
                                log.WriteLog("AppCat - Phase - " + iCntr + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");

                                insertCommand.Parameters.AddWithValue("@StoreName", sTempStoreName);
                                insertCommand.Parameters.AddWithValue("@OrigSize", lFileSize);
                                insertCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                insertCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                insertCommand.Parameters.AddWithValue("@ModifiedDate", dtHypervModifiedDate.ToString());
                                // ProcessStage is the string "4" here, against "0" in the Catalog
                                // insert. Status is passed as an object holding the int 2.
                                insertCommand.Parameters.AddWithValue("@ProcessStage", "4");
                                insertCommand.Parameters.AddWithValue("@SubFolder", '/' + BackupSet_Info.Next_SubFolder);
                                insertCommand.Parameters.AddWithValue("@Patch", 0);
                                insertCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                insertCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                insertCommand.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                insertCommand.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                insertCommand.Parameters.AddWithValue("@Status", (object)2);
                                insertCommand.Parameters.AddWithValue("@PrepSize", _PrepSize);
                                insertCommand.Parameters.AddWithValue("@Plugin", "VMBackup");
                                if (BackupSetUp_INI_Info.OverrideDrateRel) {
                                    insertCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                }
                                else
                                {
                                    insertCommand.Parameters.AddWithValue("@DrateRelModule", 0);
                                }
                                
                                try
                                {
                                    // Same split rule as in the Catalog insert: 1 only when the
                                    // override is on and the file on disk is at least
                                    // SplitSizeBytes long. On every other path, the catch
                                    // included, it is 0, added once in its fixed position.
                                    if (BackupSetUp_INI_Info.OverrideSplit)
                                    {
                                        if (!string.IsNullOrEmpty(sFilepath))
                                        {
                                            var fi = new Delimon.Win32.IO.FileInfo(sFilepath);

                                            if (fi.Exists)
                                            {
                                                if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                {
                                                    insertCommand.Parameters.AddWithValue("@Split", 1);
                                                }
                                                else
                                                {
                                                    insertCommand.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                insertCommand.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            insertCommand.Parameters.AddWithValue("@Split", 0);
                                        }
                                    }
                                    else
                                    {
                                        insertCommand.Parameters.AddWithValue("@Split", 0);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog( "Excp(Append_Catalog_VMWare_Plugin_MainDB(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                    insertCommand.Parameters.AddWithValue("@Split", 0);
                                }
                                insertCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                insertCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                insertCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                insertCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                insertCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                iCntr = 6;
                                log.WriteLog("AppCat - Phase - " + iCntr, LOG3, DEBUG_LOG, "S");

                                // This last cancel test comes after all parameters are built and
                                // just before the write, so a cancel set during the two-second
                                // wait still stops the insert.
                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    return;
                                }

                                insertCommand.ExecuteNonQuery();
                                iMDB_Excp_GLE_Count = 0;

                                // The counters rise only after the insert succeeds, so
                                // Files_Inserted now equals the Files_Inserted + 1 used above for
                                // this row.
                                Counter.Files_Inserted++;
                                Counter.Bytes_Inserted = Counter.Bytes_Inserted + lFileSize;

                                bResetQLimit = true;
                                IsBatchCompleted = false;
                                IsPrepCompleted = true;
                                Thread.Sleep(2000);

                                // The prep and transfer objects are created on first use, so the
                                // totals below can be written even if nothing has created them
                                // before.
                                if (objPrepSet == null)
                                {
                                    objPrepSet = new ScanEngine();
                                }
                               
                                // FilesPrepared and BA_BytesPrepared are set to the running totals
                                // rather than increased, so they match the counters after this
                                // insert.
                                objPrepSet.FilesPrepared = Counter.Files_Inserted;
                                objPrepSet.BA_BytesPrepared = Convert.ToInt64(Counter.Bytes_Inserted);

                                if (objTransfer == null)
                                {
                                    objTransfer = new VelreVel.TransferLibrary();
                                }

                                intTotalFilesTransferred = Counter.Files_Inserted;
                                lngTraTotOrigSize = Convert.ToInt64(Counter.Bytes_Inserted);
                                // lngTraTotPrepSize takes only this file's size, while
                                // BA_PreparedBytes below adds it up. After two files of 10 and 20
                                // bytes, BytesPrepared is 20, BA_PreparedBytes has grown by 30,
                                // and BytesTransferred equals Bytes_Inserted.
                                lngTraTotPrepSize = Convert.ToInt64(_PrepSize);

                                objTransfer.FilesTransferred = intTotalFilesTransferred;
                                objTransfer.BytesTransferred = lngTraTotOrigSize;
                                objTransfer.BytesPrepared = lngTraTotPrepSize;

                                objPrepSet.BA_CBytesPrepared = lngTraTotOrigSize;

                                //Update Backup/Restore size
                                BA_Skipped = Counter.Files_Inserted_Excp;
                                // Skipped comes from the failure counter this method raises.
                                // Selected, prepared and transferred all mirror Files_Inserted.
                                BA_Selected = Counter.Files_Inserted;
                                BA_Prepared = Convert.ToInt64(objPrepSet.FilesPrepared);
                                BA_Transferred = Convert.ToInt64(intTotalFilesTransferred);

                                BA_PreparedBytes = BA_PreparedBytes + _PrepSize;
                                BA_TransferredBytes = BA_TransferredBytes + _PrepSize;
                                // Selected bytes are copied from prepared bytes rather than from
                                // Bytes_Inserted, so both report the running sum of _PrepSize.
                                BA_SelectedBytes = BA_PreparedBytes;
                            }
                            catch (Exception e)
                            {
                                // The first failure of any kind gets one retry after five seconds,
                                // logged only to the debug log. The count is not reset before the
                                // jump, so a second failure moves on to the message tests below.
                                if (iMDB_Excp_GLE_Count == 0)
                                {
                                    iMDB_Excp_GLE_Count=iMDB_Excp_GLE_Count+1;
                                    log.WriteLog("Retry File - " + sFilepath + " => " + e.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                    Thread.Sleep(5000);
                                    goto Retry_Locked;
                                }
                                else
                                {
                                    // On later failures, each of the two recognised database
                                    // messages gets its own MDB_DELAY retries, up to
                                    // MDB_RETRY_COUNT each.
                                    if (e.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        
                                        if (iMDB_Excp_DB_Count < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_Excp_DB_Count = iMDB_Excp_DB_Count + 1;
                                            goto Retry_Locked;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB(DB)) - " + e.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }

                                    if (e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iMDB_Excp_Lock_Count < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_Excp_Lock_Count = iMDB_Excp_Lock_Count + 1;
                                            goto Retry_Locked;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB(DB)) - " + e.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }

                                    // When no retry is left, the error is logged with the phase
                                    // reached and the path. The item is counted in
                                    // Files_Inserted_Excp, which also moves the batch thresholds
                                    // in Append_Catalog_VMWare_Plugin, and the one plain retry is
                                    // restored.
                                    log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB) - Phase - " + iCntr + " :: " + sFilepath + " => " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                    iMDB_Excp_GLE_Count = 0;
                                }
                            }

                            insertCommand.Dispose();

                            iCntr = 7;
                            log.WriteLog("AppCat - Phase - " + iCntr, LOG3, DEBUG_LOG, "S");
                        }
                    }
                    catch (Exception eiEx)
                    {
                        // Errors from creating the command land here. The same two message retries
                        // apply, and any other error goes to the session log rather than the
                        // backup log.
                        if (eiEx.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iMDB_Excp_DB_Count < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iMDB_Excp_DB_Count = iMDB_Excp_DB_Count + 1;
                                goto Retry_Locked;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB(DB)) - " + eiEx.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (eiEx.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iMDB_Excp_Lock_Count < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iMDB_Excp_Lock_Count = iMDB_Excp_Lock_Count + 1;
                                goto Retry_Locked;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB(DB)) - " + eiEx.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        log.WriteLog("Error(Append_Catalog_VMWare_Plugin_MainDB) - " + eiEx.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }
                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception fileex)
            {
                // Errors outside the handlers above, such as a failure to open the connection, end
                // here and are logged with the last phase number reached.
                log.WriteLog("Excp(Append_Catalog_VMWare_Plugin_MainDB) - Phase - " + iCntr + " :: " + fileex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        #endregion



    }
}
