/*
 * Adds one catalog row for each backed-up item, using shared form state (BackupSet_Info, Sch_Prop,
 * Preferences, BackupSetUp_INI_Info and Counter) to fill the columns. Append_Catalog_BB_Plugins
 * inserts through OLE DB into the database named by DBConn.ConnString_TransDB, calling
 * gen_Trans_DB at fixed counter thresholds and retrying on two lock messages.
 * Append_Catalog_SQL_Plugin_SQLTDB first calls SQL_TempDB_ConnectionString to rebuild the SQL
 * Server connection string, may add a new temp table, then inserts a row marked as scanned. Both
 * return early on cancel or quota, and add to Counter.Files_Inserted and Bytes_Inserted only after
 * a successful insert. Those counters drive both table schedules and the store-name sequence
 * number.
 */
using System;
using System.Globalization;
using System.Data.OleDb;
using System.Data.SqlClient;
using Delimon.Win32.IO;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Linq;
using ScanLibrary;
using GetDirectorySize;
using RBCommon;



namespace ZalroVel
{
  public partial class frmBackupProgress : Form
  {
    /// <summary>
    /// Returns the ExecuteNonQuery result, which is the number of rows inserted. It returns 0 when
    /// the session is cancelled or over quota, or when the insert finally fails.
    /// </summary>
    private int Append_Catalog_BB_Plugins(DrateRel obj_BB_Prop)
    {
      // Stays 0 unless ExecuteNonQuery completes, so callers can treat 0 as "no row written".
      int iFileExist = 0;

      try
      {
        // Set below from LPFileName or FileName. It is then reused for the store name, the
        // timestamp correction and the split size check.
        string sFilePath = "";

        // The status compare ignores case because of ToUpper. Returning here leaves every counter
        // untouched, so the rotation schedule does not move.
        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached == true)
        {
          return iFileExist;
        }

        log.WriteLog("Calling Append_Catalog_BB_Plugins()...", LOG3, SESSION_LOG, "S");

        // The catalog table is rotated while iTrans_DB_Count is 0. After that it rotates when
        // inserted plus failed files reach 100, 600, 1600, 6600 and 11600, then every
        // iTrans_DB_Rec_Count files after 11600. For example, with iTrans_DB_Rec_Count 8400 it
        // rotates again at 20000, 28400 and so on. Failures count too, so rotation follows
        // attempts, not only rows written.
        if (this.iTrans_DB_Count == 0)
        {
          this.gen_Trans_DB();
        }

        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (100))
        {
          this.gen_Trans_DB();
        }

        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (100 + 500))
        {
          this.gen_Trans_DB();
        }

        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (100 + 500 + 1000))
        {
          this.gen_Trans_DB();
        }

        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (100 + 500 + 1000 + 5000))
        {
          this.gen_Trans_DB();
        }
        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (100 + 500 + 1000 + 5000 + 5000))
        {
          this.gen_Trans_DB();
        }
        else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > (100 + 500 + 1000 + 5000 + 5000) && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - (100 + 500 + 1000 + 5000 + 5000)) % iTrans_DB_Rec_Count == 0)
        {
          // The iTrans_DB_Rec_Count > 0 test keeps the modulo from dividing by zero. With a count
          // of 0, no rotation happens after 11600.
          this.gen_Trans_DB();
        }

        // There are two separate budgets, one per lock message, and each allows MDB_RETRY_COUNT
        // sleeps of MDB_DELAY. The worst case is therefore twice that many retries. They are
        // declared above the label so a goto does not reset them, which keeps the loop bounded.
        int MDBRetryCount = 0, MDBDelayCount = 0;
      // A goto to this label leaves the using blocks, which disposes the command and connection.
      // The next pass opens a new connection and rebuilds every parameter from scratch.
      Retry:
        using (OleDbConnection conn = new OleDbConnection(DBConn.ConnString_TransDB))
        {
          // OLE DB text commands bind parameters by position, not by name. Every AddWithValue
          // below must therefore be made in exactly the order of this VALUES list, and each column
          // must be added only once.
          string strSQL = "INSERT INTO [Catalog](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, PatchName, FullPFolder, StoreMethod, DependentFolder, DependentSN, PatchResult, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID)  VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @PatchResult, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";
          // Open sits outside the inner try blocks. A failure to open goes straight to the
          // outermost catch, which logs it and counts a failure without any retry.
          conn.Open();

          try
          {

            using (OleDbCommand cmd = new OleDbCommand(strSQL, conn))
            {
              try
              {
                // The no-argument ToString uses the machine's current culture, so this text's
                // format depends on regional settings.
                cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());

                cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);

                cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);

                cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                // When a long-path ID is present, its name LPFileName is used and the ID is
                // stored. Otherwise FileName is used and LPathID is 0. @File gets an upper-case
                // copy of the path, and @Filename keeps the original casing.
                if (obj_BB_Prop.LPathID > 0)
                {
                  sFilePath = obj_BB_Prop.LPFileName;
                  cmd.Parameters.AddWithValue("@File", sFilePath.ToUpper());
                  cmd.Parameters.AddWithValue("@Filename", sFilePath);
                  cmd.Parameters.AddWithValue("@LPathID", obj_BB_Prop.LPathID);
                }
                else
                {
                  sFilePath = obj_BB_Prop.FileName.ToString();
                  cmd.Parameters.AddWithValue("@File", sFilePath.ToUpper());
                  cmd.Parameters.AddWithValue("@Filename", sFilePath.ToString());
                  cmd.Parameters.AddWithValue("@LPathID", 0);
                }

                try
                {
                  GenerateStoreName generateStoreName = new GenerateStoreName();
                  // The sequence number is Files_Inserted + 1, the count this row will reach if
                  // the insert succeeds. For example, after 41 successes the name is built with
                  // 42. Failed rows do not advance the counter, so a later attempt reuses the same
                  // number.
                  string sStoreName = generateStoreName.StoreNameCreate(sFilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "File"); //BITS_TRANSFER_STARTED

                  cmd.Parameters.AddWithValue("@StoreName", sStoreName);

                  cmd.Parameters.AddWithValue("@OrigSize", obj_BB_Prop.FileSize);

                  cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);

                  cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                  try
                  {
                    // A modified time later than dateMax is replaced with the current time and
                    // written back to the file on disk. If writing it back fails, that is ignored,
                    // and the row still gets the replacement time.
                    if (obj_BB_Prop.ModifiedDate > dateMax)
                    {
                      obj_BB_Prop.ModifiedDate = DateTime.Now;

                      try
                      {
                        System.IO.File.SetLastWriteTime(sFilePath, obj_BB_Prop.ModifiedDate);
                      }
                      catch (Exception)
                      {

                      }
                    }
                  }
                  catch (Exception)
                  { }

                  // This also uses current-culture formatting, so it matches the DateStamp text
                  // format.
                  cmd.Parameters.AddWithValue("@ModifiedDate", obj_BB_Prop.ModifiedDate.ToString());

                  cmd.Parameters.AddWithValue("@ProcessStage", "0");

                  cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);


                  cmd.Parameters.AddWithValue("@Patch", obj_BB_Prop.Patch);
                  // An empty PatchName is sent as a single space, and the caller's object is
                  // changed too. A null PatchName is not caught by this equality test.
                  if (obj_BB_Prop.PatchName == "")
                  {
                    obj_BB_Prop.PatchName = " ";
                  }
                  cmd.Parameters.AddWithValue("@PatchName", obj_BB_Prop.PatchName);
                  cmd.Parameters.AddWithValue("@FullPFolder", obj_BB_Prop.FullPFolder);
                  cmd.Parameters.AddWithValue("@StoreMethod", 1);
                  cmd.Parameters.AddWithValue("@DependentFolder", obj_BB_Prop.DepFolder);
                  // The match is exact and case-sensitive. Only "Full" rows carry DependentSN;
                  // every other row gets an empty string.
                  if (obj_BB_Prop.DepFolder == "Full")
                  {
                    cmd.Parameters.AddWithValue("@DependentSN", obj_BB_Prop.DependentSN);
                  }
                  else
                  {
                    cmd.Parameters.AddWithValue("@DependentSN", "");
                  }
                  cmd.Parameters.AddWithValue("@PatchResult", obj_BB_Prop.PatchResult);

                  //Ver 12.9
                  cmd.Parameters.AddWithValue("@Plugin", "SQL Server");

                  // Stores the OverrideDrateRel setting as 1 or 0.
                  if (BackupSetUp_INI_Info.OverrideDrateRel == true) //BITS_INI
                  {
                    cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                  }
                  else
                  {
                    cmd.Parameters.AddWithValue("@DrateRelModule", 0);
                  }
                  //RB 13.0 Purging & Splitting
                  try
                  {
                    // Split is 1 only when the override is on, the path is non-empty, the file
                    // exists and its length is at least SplitSizeBytes. For example, with
                    // SplitSizeBytes 1,000,000, a file of exactly 1,000,000 bytes gives 1 and
                    // 999,999 gives 0. Each branch, the catch included, adds @Split once, which
                    // keeps the positional list aligned.
                    if (BackupSetUp_INI_Info.OverrideSplit == true)
                    {
                      if (!string.IsNullOrEmpty(sFilePath))
                      {
                        Delimon.Win32.IO.FileInfo fi = new Delimon.Win32.IO.FileInfo(sFilePath);
                        if (fi.Exists)
                        {
                          if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                          {
                            cmd.Parameters.AddWithValue("@Split", 1);
                          }
                          else
                          {
                            cmd.Parameters.AddWithValue("@Split", 0);
                          }

                        }
                        else
                        {
                          cmd.Parameters.AddWithValue("@Split", 0);
                        }
                      }
                      else
                      {
                        cmd.Parameters.AddWithValue("@Split", 0);
                      }


                    }
                    else
                    {
                      cmd.Parameters.AddWithValue("@Split", 0);
                    }
                  }
                  catch (Exception excp)
                  {
                    log.WriteLog("Excp(Append_Catalog_SQL_Plugin(Split)) - " + excp.Message, LOG0, SESSION_LOG, "S");
                    cmd.Parameters.AddWithValue("@Split", 0);
                  }



                  //Ver 13.0
                  cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                  // These cloud-location IDs are copied unchanged from Sch_Prop for every row.
                  cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                  cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                  cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                  cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                  // The counters below change only after the insert succeeds. Any exception skips
                  // them and is counted instead in Files_Inserted_Excp.
                  iFileExist = cmd.ExecuteNonQuery();

                  Counter.Files_Inserted = Counter.Files_Inserted + 1;
                  Counter.Bytes_Inserted = Counter.Bytes_Inserted + obj_BB_Prop.FileSize;

                  log.WriteLog("FILE SELECTED: " + obj_BB_Prop.FileName + "  -  (Orig.Size: " + obj_BB_Prop.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                }
                catch (Exception excp)
                {
                  // Lock errors are recognised by lower-cased message text. While budget remains,
                  // the method sleeps and jumps back without counting a failure, so a row that
                  // succeeds on retry is counted once. Once the budget is used up, the full
                  // exception is logged, then the short message, and a failure is counted.
                  if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                  {
                    if (MDBRetryCount < MDB_RETRY_COUNT)
                    {
                      Thread.Sleep(MDB_DELAY);
                      MDBRetryCount = MDBRetryCount + 1;
                      goto Retry;
                    }
                    else
                    {
                      log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                    }

                  }
                  if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                  {
                    if (MDBDelayCount < MDB_RETRY_COUNT)
                    {
                      Thread.Sleep(MDB_DELAY);
                      MDBDelayCount = MDBDelayCount + 1;
                      goto Retry;
                    }
                    else
                    {
                      log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                  }
                  log.WriteLog("Excp(Append_Catalog_BB_Plugins) - " + obj_BB_Prop.FileName + " => " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                  Counter.Files_Inserted_Excp++;
                }

                cmd.Dispose();
              }
              catch (Exception excp)
              {
                // Handles errors from the first parameters and from cmd.Dispose, which lie outside
                // the inner try. It retries and counts in the same way as the inner handler.
                if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                  if (MDBRetryCount < MDB_RETRY_COUNT)
                  {
                    Thread.Sleep(MDB_DELAY);
                    MDBRetryCount = MDBRetryCount + 1;
                    goto Retry;
                  }
                  else
                  {
                    log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                  }

                }
                if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                  if (MDBDelayCount < MDB_RETRY_COUNT)
                  {
                    Thread.Sleep(MDB_DELAY);
                    MDBDelayCount = MDBDelayCount + 1;
                    goto Retry;
                  }
                  else
                  {
                    log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                  }
                }
                log.WriteLog("Excp(Append_Catalog_BB_Plugins) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                Counter.Files_Inserted_Excp++;
              }
            }
          }
          catch (Exception excp)
          {
            // Catches errors raised while creating the command. Unlike the two inner handlers, it
            // counts no failure and logs only the two lock messages once their retries run out.
            if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
            {
              if (MDBRetryCount < MDB_RETRY_COUNT)
              {
                Thread.Sleep(MDB_DELAY);
                MDBRetryCount = MDBRetryCount + 1;
                goto Retry;
              }
              else
              {
                log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
              }

            }
            if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
            {
              if (MDBDelayCount < MDB_RETRY_COUNT)
              {
                Thread.Sleep(MDB_DELAY);
                MDBDelayCount = MDBDelayCount + 1;
                goto Retry;
              }
              else
              {
                log.WriteLog("Excp(Append_Catalog_BB_Plugins(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
              }
            }
          }
          finally
          {
            // This also runs when a goto leaves the block, so every retry starts with the earlier
            // connection closed.
            conn.Close();
            conn.Dispose();
          }
        }
      }
      catch (Exception excp)
      {
        // Errors from gen_Trans_DB, opening the connection or the cancel check land here and count
        // as failures. Because failures are part of the rotation sums, they also move the rotation
        // schedule forward.
        log.WriteLog("Excp(Append_Catalog_BB_Plugins) - " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
        Counter.Files_Inserted_Excp++;
      }
      finally
      {
        obj_BB_Prop = null;
      }
      return iFileExist;
    }

    /// <summary>
    /// Rebuilds DBConn.SQL_TempDB_ConnString from the DBConn fields. The database name is
    /// SQL_TempDB_DBName with SQL_TempDB_DBCounter appended, so a name "Cat" with counter 3 opens
    /// database "Cat3". Conn_Timeout is appended with no separator in both forms, so it must bring
    /// its own leading ";".
    /// </summary>
    private void SQL_TempDB_ConnectionString()
    {
      try
      {
        // Windows integrated security is the default form.
        DBConn.SQL_TempDB_ConnString = "Server=" + DBConn.DB_Server + ";" + "Integrated security=SSPI;" + "database=" + DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter + DBConn.Conn_Timeout;

        // SQL login replaces it only when both user and password are non-empty. If either is
        // missing, integrated security stays in effect.
        if (!(string.IsNullOrEmpty(DBConn.DB_User)) && !(string.IsNullOrEmpty(DBConn.DB_Pass)))
        {
          DBConn.SQL_TempDB_ConnString = "Server=" + DBConn.DB_Server + ";" + "database=" + DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter + ";" + "uid=" + DBConn.DB_User + ";" + "pwd=" + DBConn.DB_Pass + ";" + "Trusted_Connection=False" + DBConn.Conn_Timeout;
        }
      }
      catch (Exception excp)
      {
        log.WriteLog("Excp(SQL_TempDB_ConnectionString) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
      }
    }

    /// <summary>
    /// Adds one SQL Server plugin file to the current temp table. The table named in the INSERT is
    /// SQL_TempDB_TableName plus SQL_TempDB_TableCounter, read after the rotation step. Failures
    /// are only written to the session log: nothing is returned and Files_Inserted_Excp does not
    /// change, so failed rows do not advance the table schedule.
    /// </summary>
    private void Append_Catalog_SQL_Plugin_SQLTDB(SQLPlugin objSQLPlugin)
    {
      try
      {
        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached == true)
        {
          return;
        }
        log.WriteLog("Calling Append_Catalog_SQL_Plugin_SQLTDB() => " + objSQLPlugin.FilePath, LOG3, SESSION_LOG, "S");

        // Rebuilt on every call, so a change to the database counter or credentials applies to the
        // next insert.
        SQL_TempDB_ConnectionString();

        // A table is added on the first call and when inserted plus failed files reach 500, 1500
        // and 6500. After that one is added every SQL_TempDB_MaxRecordsCountPerTable files past
        // 6500, with Update_BTemp_Table running before each new table. iScan_Rec_Per_Batch is
        // set to the slice the new table holds: 500, 1000, 5000, then the per-table maximum. For
        // example, with 50000 per table the later rotations fall at 56500 and 106500.
        if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
        {
          log.WriteLog("PD = > 1", LOG3, SESSION_LOG, "S");
          Add_SQL_TempDB_Table();
          iScan_Rec_Per_Batch = 500;
        }
        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (500))
        {
          log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
          Update_BTemp_Table();
          Add_SQL_TempDB_Table();
          iScan_Rec_Per_Batch = 1000;
        }
        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (500 + 1000))
        {
          log.WriteLog("PD = > 3", LOG3, SESSION_LOG, "S");
          Update_BTemp_Table();
          Add_SQL_TempDB_Table();
          iScan_Rec_Per_Batch = 5000;
        }
        else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == (500 + 1000 + 5000))
        {
          log.WriteLog("PD = > 4", LOG3, SESSION_LOG, "S");
          Update_BTemp_Table();
          Add_SQL_TempDB_Table();
          // iScan_Rec_Per_Batch keeps this per-table maximum for all later tables, because the
          // last branch does not change it.
          iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
        }
        else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > (500 + 1000 + 5000) && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - (500 + 1000 + 5000)) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
        {
          log.WriteLog("PD = > 5", LOG3, SESSION_LOG, "S");
          Update_BTemp_Table();
          Add_SQL_TempDB_Table();
        }
        // The table name is joined into the SQL text because a table name cannot be a parameter.
        // This happens after the rotation step, so the insert targets whichever table that step
        // leaves current. SqlClient matches @ names, so parameter order does not matter here.
        string strSQL = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + "([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID,  SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID,  IsScan, IsPrep, IsTrans)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID,  @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID,  @IsScan, @IsPrep, @IsTrans)";

        // Only the server and database name are logged. The user and password in the connection
        // string stay out of the log.
        log.WriteLog("SQL_TempDB_ConnString => Server=" + DBConn.DB_Server + ";database=" + DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter, LOG3, SESSION_LOG, "S");

        using (SqlConnection conn = new SqlConnection(DBConn.SQL_TempDB_ConnString))
        {
          // Open lies outside the inner try blocks, so a connection failure reaches the outermost
          // catch and is logged there.
          conn.Open();

          try
          {
            using (SqlCommand cmd = new SqlCommand(strSQL, conn))
            {
              try
              {

                // When intScanSize is positive and Files_Inserted is a multiple of it, a non-zero
                // count moves Next_SubFolder on once intIncCount is above 0. For example, with
                // intScanSize 1000, the call at count 0 only raises intIncCount to 1, and the call
                // at 1000 increments the folder. This runs before @SubFolder is read, so the row
                // is stored under the new folder.
                if (intScanSize > 0)
                {
                  if ((Counter.Files_Inserted % intScanSize) == 0)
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

                }

                // The invariant culture fixes "/" and the AM/PM designator, so the stored text
                // does not change with the machine's culture.
                cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));

                cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);

                cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);

                cmd.Parameters.AddWithValue("@File", objSQLPlugin.FilePath.ToUpper());

                cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                cmd.Parameters.AddWithValue("@Filename", objSQLPlugin.FilePath);

                try
                {
                  GenerateStoreName generateStoreName = new GenerateStoreName();
                  // The same inputs passed to StoreNameCreate are copied into ScanEngine's static
                  // fields, FileCount included, so ScanEngine sees this row's values.
                  string sStoreName = generateStoreName.StoreNameCreate(objSQLPlugin.FilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "SQL Server"); //BITS_TRANSFER_STARTED

                  ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                  ScanEngine.sBit_Backuptype = "SQL Server"; //BITS_TRANSFER_STARTED

                  ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                  ScanEngine.SplgnType = 0;
                  ScanEngine.FileCount = Counter.Files_Inserted + 1;


                  cmd.Parameters.AddWithValue("@StoreName", sStoreName);

                  // SQL plugin rows never refer to a long-path entry, so both path ID columns are
                  // 0.
                  cmd.Parameters.AddWithValue("@LongPathID", 0);

                  cmd.Parameters.AddWithValue("@OrigSize", objSQLPlugin.FileSize);

                  cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);

                  cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                  try
                  {
                    if (objSQLPlugin.ModifiedDate > dateMax)
                    {
                      objSQLPlugin.ModifiedDate = DateTime.Now;

                      try
                      {
                        System.IO.File.SetLastWriteTime(objSQLPlugin.FilePath, objSQLPlugin.ModifiedDate);
                      }
                      catch (Exception)
                      {

                      }
                    }
                  }
                  catch (Exception)
                  { }


                  cmd.Parameters.AddWithValue("@ModifiedDate", objSQLPlugin.ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                  cmd.Parameters.AddWithValue("@Plugin", "SQL Server");
                  cmd.Parameters.AddWithValue("@DependentFolder", objSQLPlugin.DepFolder);
                  // A null stamp becomes "" so that DependentSN never carries a null value.
                  // SqlClient would treat a null parameter value as not supplied.
                  if (string.IsNullOrEmpty(objSQLPlugin.FullBackupStamp))
                  {
                    objSQLPlugin.FullBackupStamp = "";
                  }
                  if (objSQLPlugin.DepFolder == "Full")
                  {
                    cmd.Parameters.AddWithValue("@DependentSN", objSQLPlugin.FullBackupStamp);
                  }
                  else
                  {
                    cmd.Parameters.AddWithValue("@DependentSN", "");
                  }

                  cmd.Parameters.AddWithValue("@ProcessStage", "0");
                  cmd.Parameters.AddWithValue("@LPathID", 0);
                  cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                  // Patch, PatchName, FullPFolder, StoreMethod and PatchResult are fixed values
                  // for every SQL plugin row.
                  cmd.Parameters.AddWithValue("@Patch", 0);
                  cmd.Parameters.AddWithValue("@PatchName", " ");

                  cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                  cmd.Parameters.AddWithValue("@StoreMethod", 1);
                  cmd.Parameters.AddWithValue("@PatchResult", 0);

                  if (BackupSetUp_INI_Info.OverrideDrateRel == true) //BITS_INI
                  {
                    cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                  }
                  else
                  {
                    cmd.Parameters.AddWithValue("@DrateRelModule", 0);
                  }
                  //RB 13.0 Purging & Splitting
                  try
                  {
                    if (BackupSetUp_INI_Info.OverrideSplit == true)
                    {
                      if (!string.IsNullOrEmpty(objSQLPlugin.FilePath))
                      {
                        Delimon.Win32.IO.FileInfo fi = new Delimon.Win32.IO.FileInfo(objSQLPlugin.FilePath);
                        if (fi.Exists)
                        {
                          if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                          {
                            cmd.Parameters.AddWithValue("@Split", 1);
                          }
                          else
                          {
                            cmd.Parameters.AddWithValue("@Split", 0);
                          }

                        }
                        else
                        {
                          cmd.Parameters.AddWithValue("@Split", 0);
                        }
                      }
                      else
                      {
                        cmd.Parameters.AddWithValue("@Split", 0);
                      }


                    }
                    else
                    {
                      cmd.Parameters.AddWithValue("@Split", 0);
                    }
                  }
                  catch (Exception excp)
                  {
                    log.WriteLog("Excp(Append_Catalog_SQL_Plugin(Split)) - " + excp.Message, LOG0, SESSION_LOG, "S");
                    cmd.Parameters.AddWithValue("@Split", 0);
                  }


                  //Ver 13.0

                  cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                  cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                  cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                  cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                  cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                  // A new row is marked as scanned but not yet prepared or transferred.
                  cmd.Parameters.AddWithValue("@IsScan", 1); //0 = false and 1 = true
                  cmd.Parameters.AddWithValue("@IsPrep", 0);
                  cmd.Parameters.AddWithValue("@IsTrans", 0);

                  // The counters move only after this succeeds. A failed insert is logged at LOG3
                  // to the session log and not counted anywhere.
                  cmd.ExecuteNonQuery();

                  Counter.Files_Inserted = Counter.Files_Inserted + 1;
                  Counter.Bytes_Inserted = Counter.Bytes_Inserted + objSQLPlugin.FileSize;
                  log.WriteLog("FILE SELECTED: " + objSQLPlugin.FilePath + "  -  (Orig.Size: " + objSQLPlugin.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                }
                catch (Exception excp)
                {
                  log.WriteLog("Excp(Append_Catalog_SQL_Plugin_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                }

                cmd.Dispose();
              }
              catch (Exception excp)
              {
                log.WriteLog("Excp(Append_Catalog_SQL_Plugin_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
              }
            }
          }
          catch (Exception)
          {
          }
          finally
          {
            // Closes the connection on every path out of the block, including when an error is
            // swallowed above.
            conn.Close();
            conn.Dispose();
          }
        }
      }
      catch (Exception excp)
      {
        // Receives errors from the cancel check, the rotation helpers and opening the connection,
        // and only logs them.
        log.WriteLog("Excp(Append_Catalog_SQL_Plugin_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
      }
    }
  }
}
