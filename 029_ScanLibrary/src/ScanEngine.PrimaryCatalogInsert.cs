/*
 * Inserts one DataTable row into the Catalog table in one of three ways, chosen by intDBType and
 * IsSPInsert. The first builds an OLE DB INSERT as text on the shared oleDB_Main connection. The
 * second builds an inline SQL Server INSERT on a new SqlConnection. The third calls
 * Catalog_Insert_SP with named parameters. Each path applies per-column defaults, resets the
 * instance chunk fields and reloads them through SelectFromBBCatalog, and runs the command under
 * lock(lockthis). A confirmed insert then advances chunk progress through UpdateToBBCatalog and,
 * for split rows, stores the new id in xzip.catid.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Data.SqlClient;
using IO = System.IO;
using System.ServiceProcess;
using RemoteExchClient;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using System.Data.OleDb;
using System.Data.Odbc;
using DBModule;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /*****************************************************************************
                                     InsertPrimaryCatalogforTransBatch()
         *****************************************************************************/
        private bool InsertPrimaryCatalogforTransBatch(DataTable objDT, int count)
        {
            // Returns true only when the insert reports a positive result (or a non-zero one on
            // the stored-procedure path). Every failure is caught and logged here and never
            // reaches the caller, so a false return is the only failure signal. The row to insert
            // is objDT.Rows[count], and count must be a valid row index.
            bool boolResult = false;
            bool boolposidin = false;
            // boolposidin becomes true only when the row's Plugin column is non-empty. It is
            // passed as the last argument of every UpdateToBBCatalog call, so it must be set
            // before the chunk progress updates in the finally blocks.
            if (intDBType == 0)
            {
                // The insert's result goes here: rows affected from ExecuteNonQuery, or the value
                // SELECT SCOPE_IDENTITY() returns from ExecuteScalar when the split insert goes
                // through the server path.
                System.Int64 objReturn = 0;
                // boolSplit drives two later choices on this branch. It picks ExecuteScalar or
                // ExecuteNonQuery inside the lock, and it decides whether the finally block looks
                // up the new catalog id with GetCatalogID_SPLIT. It starts false, so any row whose
                // Split value cannot be read is handled exactly like an ordinary, unsplit row.
                bool boolSplit = false;
                OleDbParameter objArg1 = new OleDbParameter();
                try
                {
                    // A missing Split column, DBNull or an unconvertible value throws here, and
                    // the empty catch below swallows it. Such a row is treated as not split, so no
                    // catalog id is captured for it.
                    if (System.Convert.ToBoolean(objDT.Rows[count]["Split"]))
                    {
                        boolSplit = true;
                    }
                }
                catch (System.Exception Ex)
                {
                }
                // Insert Catalog
                try
                {
                    // The connection is opened before the retry label is reached. A failure here
                    // is logged, and only the listed database conditions are reported to the
                    // session, but the insert is still attempted.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        // Every attempt's finally block closes and disposes oleDB_Main. So on most
                        // calls after the first, the State check fails and the connection is
                        // reopened here, before any statement is built.
                        Initiate_MainDB_Connection();
                    }
                }
                catch (System.Exception Excp)
                {
                    // Only these three message fragments count as database errors worth reporting
                    // to the session. Matching is by lowercased message text, so a provider whose
                    // messages use different wording is only logged.
                    if (Excp.Message.ToString().ToLower().Contains("system resource exceeded") || Excp.Message.ToString().ToLower().Contains("unspecified error") || Excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        // sPrep_DBError keeps the raw, non-lowercased message after this call. It
                        // holds the last reported database error until the next matching failure
                        // overwrites it.
                        sPrep_DBError = Excp.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    // The connection failure is logged whether or not its message matched one of
                    // the reported fragments, so the log is the only complete record of these
                    // failures.
                    clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) Initiate_MainDB_Connection Ex: " + Excp.Message.ToString(), 0, 1);
                }
                // tryCount is shared by both retry labels, BusyRetry and InsertCatRetry.
                // MDB_RETRY_COUNT therefore limits the total number of lock retries across both,
                // not each one separately.
                int tryCount = 0;
            // This label is re-entered after a "currently locked" failure anywhere in the
            // query-building block. Re-entering rebuilds the whole statement and resets the chunk
            // counters.
            BusyRetry:
                try
                {
                    // strinsert is reassigned from its first literal on every pass through
                    // BusyRetry. A retry therefore never appends to a half-built statement left by
                    // the failed pass.
                    string strinsert = string.Empty;
                    // The command object is created inside the BusyRetry block. A BusyRetry pass
                    // gets a fresh command, while a jump to InsertCatRetry keeps using this one
                    // with the statement already assigned.
                    OleDbCommand olecomm = new OleDbCommand();
                    // The column list and the value list are built in parallel. PatchName and
                    // Plugin appear in both only when the row's value is non-empty, so the two
                    // conditions below must stay identical to their matching value appends or the
                    // column and value counts will differ.
                    strinsert = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
                    // Worked count: the fixed column names number 42. A row with both PatchName
                    // and Plugin empty inserts 42 values, a row with one of them set inserts 43,
                    // and a row with both set inserts 44. The value list must produce the same
                    // count in the same order.
                    if (!string.IsNullOrEmpty(objDT.Rows[count]["PatchName"].ToString()))
                        strinsert = strinsert + "[PatchName], ";
                    // FullPFolder is always listed, between the two optional columns. The value
                    // side writes '' for an empty folder, so this column is never omitted.
                    strinsert = strinsert + "[FullPFolder], ";
                    if (!string.IsNullOrEmpty(objDT.Rows[count]["Plugin"].ToString()))
                    { 
                        boolposidin = true;
                        strinsert = strinsert + "[Plugin], ";
                    }
                    // The fixed tail of the column list sets the order of every value appended
                    // after Plugin. Moving a name here without moving its value append shifts
                    // every later value into the wrong column.
                    strinsert = strinsert + "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion], [Split], [DrateRelModule], [SplitCount], [CloudBackupLocation], [S3ID], [ODID], [GDID], [DBXID], [OneDriveFileID], [GoogleDriveFileID], [BBCatID], [OneDriveDownloadFileID], [HyperVCatID])";
                    // The value list is closed only after HyperVCatID, when either a plain
                    // parenthesis or the SCOPE_IDENTITY batch is appended. Until then every value
                    // append ends with a comma.
                    strinsert = strinsert + " Values (";
                    // The enclosing branch already requires intDBType == 0, so the else arms that
                    // test intDBType in this block (the N'' prefixes and the date reformatting)
                    // never run here.
                    if (intDBType == 0)
                        strinsert = strinsert + "'" + objDT.Rows[count]["DateStamp"].ToString().Replace("'", "''") + "', ";
                    else
                        strinsert = strinsert + "'" + System.Convert.ToDateTime(objDT.Rows[count]["DateStamp"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "', ";
                    //SetNameID
                    if (objDT.Rows[count]["SetNameID"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["SetNameID"].ToString()) + ", ";
                    //Extension
                    strinsert = strinsert + "'" + objDT.Rows[count]["Extension"].ToString().Replace("'", "''") + "', ";
                    // BBExtension is kept for the UpdateToBBCatalog calls made after the insert
                    // succeeds.
                    BBExtension = objDT.Rows[count]["Extension"].ToString();
                    //File
                    if (ISBMR == true)
                    {
                        // For BMR the File value comes from the first two characters of StoreName.
                        // An underscore in those two characters becomes ":.VHD"; for example "C_"
                        // becomes "C:.VHD". If StoreName is shorter than two characters, Substring
                        // throws, and the outer catch logs it as a query error.
                        string strfile2 = objDT.Rows[count]["StoreName"].ToString();
                        strfile2 = strfile2.Substring(0, 2);
                        // Only the two-character prefix is tested. An underscore later in
                        // StoreName has no effect, and a prefix without one, such as "AB", is
                        // written unchanged as the File value.
                        if (strfile2.Contains("_"))
                        {
                            // Replace rewrites every underscore in the prefix. For example, "__"
                            // becomes ":.VHD:.VHD", and "_C" becomes ":.VHDC".
                            strfile2 = strfile2.Replace("_", ":.VHD");
                        }
                        if (intDBType == 0)
                            strinsert = strinsert + "'" + strfile2.Replace("'", "''") + "', ";
                        else
                            strinsert = strinsert + "N'" + strfile2.Replace("'", "''") + "', ";
                    }
                    else if (intDBType == 0)
                        strinsert = strinsert + "'" + objDT.Rows[count]["File"].ToString().Replace("'", "''") + "', ";
                    else
                        strinsert = strinsert + "N'" + objDT.Rows[count]["File"].ToString().Replace("'", "''") + "', ";

                    //Restore(0)
                    strinsert = strinsert + "0, ";
                    //Status
                    if (objDT.Rows[count]["Status"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["Status"].ToString()) + ", ";
                    //Attributes
                    if (intDBType == 0)
                        strinsert = strinsert + "'" + objDT.Rows[count]["Attributes"].ToString().Replace("'", "''") + "', ";
                    else
                        strinsert = strinsert + "N'" + objDT.Rows[count]["Attributes"].ToString().Replace("'", "''") + "', ";
                    //Filename
                    if (ISBMR == true)
                    {
                        // Same derivation as the File column above, but with a lower-case ".vhd"
                        // suffix; for example "D_" becomes "D:.vhd".
                        string strfile2 = objDT.Rows[count]["StoreName"].ToString();
                        strfile2 = strfile2.Substring(0, 2);
                        if (strfile2.Contains("_"))
                        {
                            // File and Filename come from the same prefix and differ only in the
                            // case of the suffix. Changing one derivation without the other makes
                            // the two columns disagree for BMR rows.
                            strfile2 = strfile2.Replace("_", ":.vhd");
                        }
                        if (intDBType == 0)
                            strinsert = strinsert + "'" + strfile2.Replace("'", "''") + "', ";
                        else
                            strinsert = strinsert + "N'" + strfile2.Replace("'", "''") + "', ";
                    }
                    else if ((objDT.Rows[count]["Plugin"].ToString() != string.Empty) && (objDT.Rows[count]["Plugin"].ToString() == "Exchange Server"))
                    {
                        // Exchange Server rows prefer ExchFileName for the Filename column and
                        // fall back to Filename when it is empty.
                        if (!string.IsNullOrEmpty(objDT.Rows[count]["ExchFileName"].ToString()))
                        {
                            // Only a Plugin value equal to "Exchange Server" by exact,
                            // case-sensitive comparison reaches this branch. Any other spelling
                            // takes the plain Filename branch below.
                            if (intDBType == 0)
                            {
                                strinsert = strinsert + "'" + objDT.Rows[count]["ExchFileName"].ToString().Replace("'", "''") + "', ";
                            }
                            else
                            {
                                strinsert = strinsert + "N'" + objDT.Rows[count]["ExchFileName"].ToString().Replace("'", "''") + "', ";
                            }
                        }
                        else
                        {
                            if (intDBType == 0)
                            {
                                strinsert = strinsert + "'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                            }
                            else
                            {
                                strinsert = strinsert + "N'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                            }
                        }
                    }
                    else if (intDBType == 0 )
                    {
                        // Every Filename branch appends exactly one quoted value and a trailing
                        // comma. This keeps the value count in step with the single Filename
                        // column listed above.
                        strinsert = strinsert + "'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                    }
                    else
                    {
                        strinsert = strinsert + "N'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                    }
                        
                    //StoreMethod
                    if (objDT.Rows[count]["StoreMethod"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["StoreMethod"].ToString()) + ", ";
                    //StoreName
                    if (intDBType == 0)
                        strinsert = strinsert + "'" + objDT.Rows[count]["StoreName"].ToString().Replace("'", "''") + "', ";
                    else
                        strinsert = strinsert + "N'" + objDT.Rows[count]["StoreName"].ToString().Replace("'", "''") + "', ";
                    //LongPathID
                    if (objDT.Rows[count]["LongPathID"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["LongPathID"].ToString()) + ", ";
                    //OrigSize
                    if (objDT.Rows[count]["OrigSize"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt64(objDT.Rows[count]["OrigSize"].ToString()) + ", ";
                    //PrepSize
                    if (objDT.Rows[count]["PrepSize"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt64(objDT.Rows[count]["PrepSize"].ToString()) + ", ";
                    //PrepResult
                    if (objDT.Rows[count]["PrepResult"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["PrepResult"].ToString()) + ", ";
                    //TrfResult
                    if (objDT.Rows[count]["TrfResult"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["TrfResult"].ToString()) + ", ";
                    //EncryptMethod
                    if (objDT.Rows[count]["EncryptMethod"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["EncryptMethod"].ToString()) + ", ";
                    //SubFolder
                    strinsert = strinsert + "'" + objDT.Rows[count]["SubFolder"].ToString().Replace("'", "''") + "', ";
                    //Patch
                    if (objDT.Rows[count]["Patch"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["Patch"].ToString()) + ", ";
                    //PatchName
                    if (!string.IsNullOrEmpty(objDT.Rows[count]["PatchName"].ToString()))
                        strinsert = strinsert + "'" + objDT.Rows[count]["PatchName"].ToString().Replace("'", "''") + "', ";
                    //FullPFolder
                    if (string.IsNullOrEmpty(objDT.Rows[count]["FullPFolder"].ToString()))
                        strinsert = strinsert + "'', ";
                    else
                        strinsert = strinsert + "'" + objDT.Rows[count]["FullPFolder"].ToString().Replace("'", "''") + "', ";
                    //Plugin
                    if (!string.IsNullOrEmpty(objDT.Rows[count]["Plugin"].ToString()))
                        strinsert = strinsert + "'" + objDT.Rows[count]["Plugin"].ToString().Replace("'", "''") + "', ";
                    //BackupLocation
                    strinsert = strinsert + "'" + objDT.Rows[count]["BackupLocation"].ToString().Replace("'", "''") + "', ";
                    //DependentFolder
                    strinsert = strinsert + "'" + objDT.Rows[count]["DependentFolder"].ToString().Replace("'", "''") + "', ";
                    //DependentSN
                    strinsert = strinsert + "'" + objDT.Rows[count]["DependentSN"].ToString().Replace("'", "''") + "', ";
                    //ModifiedDate
                    if (intDBType == 0)
                        strinsert = strinsert + "'" + objDT.Rows[count]["ModifiedDate"].ToString().Replace("'", "''") +"', ";
                    else
                        strinsert = strinsert + "'" + System.Convert.ToDateTime(objDT.Rows[count]["ModifiedDate"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "', ";
                    //PatchResult
                    if (objDT.Rows[count]["PatchResult"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["PatchResult"].ToString()) + ", ";
                    //LPathID
                    if (objDT.Rows[count]["LPathID"].ToString() == "")
                        strinsert = strinsert + "0, ";
                    else
                        strinsert = strinsert + System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString()) + ", ";
                    //PartialPurge
                    strinsert = strinsert + "'" + objDT.Rows[count]["PartialPurge"].ToString().Replace("'", "''") + "', ";
                    //ProcessStage
                    strinsert = strinsert + "'" + objDT.Rows[count]["ProcessStage"].ToString().Replace("'", "''") + "', ";
                    //FileIndex
                    int intLPathID = 0;
                    // DirectoryName is null for a root path such as "C:\". The strPath.Trim() call
                    // further down then throws unless LPathID is positive. A path with illegal
                    // characters throws here and ends the whole insert through the outer catch.
                    System.IO.FileInfo fleinfo = new System.IO.FileInfo(objDT.Rows[count]["FileName"].ToString());
                    // The row is indexed with "FileName" here and "Filename" above. DataTable
                    // column lookup falls back to a case-insensitive match, so both read the same
                    // column unless the table defines both spellings.
                    string strPath = fleinfo.DirectoryName;
                    // A non-numeric LPathID falls back to 0 instead of failing the insert. Any
                    // LPathID of 0 or less is also treated as 0.
                    try
                    {
                        // Worked cases: LPathID "15" gives intLPathID 15, so FileIndex is written
                        // as 0. LPathID "-3", "abc" or "" gives 0, so FileIndex then comes from
                        // the length of strPath.
                        if (objDT.Rows[count]["LPathID"].ToString() == "")
                            intLPathID = 0;
                        else if (System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString()) > 0)
                            intLPathID = System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString());
                        else
                            intLPathID = 0;
                    }
                    catch (System.Exception Ex)
                    {
                        intLPathID = 0;
                    }

                    // FileIndex is 0 when a long-path id is set. It is 2 when the directory is
                    // three characters long, such as "C:\". Otherwise it is the directory's
                    // length; for example "C:\Data" gives 7.
                    if (intLPathID > 0)
                        strinsert = strinsert + "0, ";
                    else if (strPath.Trim().Length == 3)
                        strinsert = strinsert + "2, ";
                    else
                        strinsert = strinsert + strPath.Length + ", ";
                    //FileVersion
                    strinsert = strinsert + "'" + (strVersion ?? "").Replace("'", "''") + "', ";
                    //Split
                    if (System.Convert.ToBoolean(objDT.Rows[count]["Split"] == System.DBNull.Value))
                        strinsert = strinsert + "0, ";
                    else if (System.Convert.ToBoolean(objDT.Rows[count]["Split"]))
                        strinsert = strinsert + "1, ";
                    else
                        strinsert = strinsert + "0, ";
                    //DrateRelModule, SplitCount, CloudBackupLocation
                    strinsert = strinsert + System.Convert.ToInt16(objDT.Rows[count]["DrateRelModule"] != System.DBNull.Value ? System.Convert.ToInt16(objDT.Rows[count]["DrateRelModule"]) : 0);
                    // A DBNull SplitCount is written as 0. Any other non-numeric value throws and
                    // aborts the insert.
                    strinsert = strinsert + ", " + (System.Convert.ToInt64(objDT.Rows[count]["SplitCount"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["SplitCount"])) + ", ");
                    // CloudBackupLocation goes in as text with quotes doubled. An empty or DBNull
                    // value becomes '' here, while the stored-procedure path replaces an empty
                    // value with a fixed default string.
                    strinsert = strinsert + "'" + objDT.Rows[count]["CloudBackupLocation"].ToString().Replace("'", "''") + "', ";
                    // S3ID, ODID, GDID and DBXID have no empty-value default here. An empty or
                    // DBNull value makes ToInt32 throw, and the outer catch logs it as a query
                    // error.
                    strinsert = strinsert + (System.Convert.ToInt32(objDT.Rows[count]["S3ID"].ToString()) + ", ");
                    strinsert = strinsert + (System.Convert.ToInt32(objDT.Rows[count]["ODID"].ToString()) + ", ");
                    strinsert = strinsert + (System.Convert.ToInt32(objDT.Rows[count]["GDID"].ToString()) + ", ");
                    strinsert = strinsert + (System.Convert.ToInt32(objDT.Rows[count]["DBXID"].ToString()) + ", ");
                    // OneDriveFileID and GoogleDriveFileID go through ToString, so DBNull becomes
                    // '' rather than throwing. This differs from the numeric id columns just
                    // above.
                    strinsert = strinsert + "'" + objDT.Rows[count]["OneDriveFileID"].ToString().Replace("'", "''") + "', ";
                    strinsert = strinsert + "'" + objDT.Rows[count]["GoogleDriveFileID"].ToString().Replace("'", "''") + "', ";
					// A DBNull BBCatID is written as 0, and a non-numeric one throws and aborts
					// the insert. The same expression is evaluated again below to load the chunk
					// fields.
					strinsert = strinsert + (System.Convert.ToInt64(objDT.Rows[count]["BBCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["BBCatID"])) + ", ");
                    // The DBNull test gives an empty string before quote doubling. A present value
                    // is converted with Convert.ToString and escaped like the other text values.
                    strinsert = strinsert + "'" + System.Convert.ToString(objDT.Rows[count]["OneDriveDownloadFileID"] == System.DBNull.Value ? "" : System.Convert.ToString(objDT.Rows[count]["OneDriveDownloadFileID"])).Replace("'", "''") + "', ";
                    // HyperVCatID is the last value, so it has no trailing comma. The closing
                    // parenthesis, or the identity batch, is appended after the chunk fields are
                    // loaded.
                    strinsert = strinsert + (System.Convert.ToInt64(objDT.Rows[count]["HyperVCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["HyperVCatID"])));

					// The chunk-tracking fields are instance state shared across calls. They are
					// cleared for each row so that values from a previous row do not leak into
					// this row's progress update.
					BBCatID = 0;
					TotalChunckCount = 0;
                    TotalChunckTransferCount = 0;
					BBOrigName = "";
					// This line is reached only after the whole statement has been built. A
					// conversion failure above therefore leaves the previous row's chunk values in
					// the fields, but boolResult stays false, so they are not used for an update.
					BBCatID = System.Convert.ToInt64(objDT.Rows[count]["BBCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["BBCatID"]));
					if (BBCatID > 0)
					{
						// A positive BBCatID means the row is one chunk of a file stored in
						// chunks. SelectFromBBCatalog loads the state that the finally block
						// compares against after the insert.
						SelectFromBBCatalog(BBCatID);
					}

                    // The identity value is requested only for split rows on the server database.
                    // The enclosing branch requires intDBType == 0, so here this always appends a
                    // plain closing parenthesis.
                    if (boolSplit && intDBType == 1)
                        strinsert = strinsert + ");SELECT SCOPE_IDENTITY();";
                    else
                        strinsert = strinsert + ")";

                    // The full statement is logged only when strNpLog is "Prep", "PrepP" or
                    // "True".
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        // The statement is logged before the connection check and before
                        // execution, so it appears even when execution later fails. It carries
                        // every value of the row as inserted.
                        clsLog.WriteLog("InsertPrimaryCatalogforTransBatch() --> query : " + strinsert, 3, 2);
                    }
                    // This second open attempt only logs its failure and never reports to the
                    // session, unlike the first attempt before BusyRetry.
                    try
                    {
                        if (oleDB_Main.State != ConnectionState.Open)
                        {
                            Initiate_MainDB_Connection();
                        }
                    }
                    catch (System.Exception Excp)
                    {
                        clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) Initiate_MainDB_Connection Ex: " + Excp.Message.ToString(), 0, 2);
                    }
                // This label is re-entered after a "currently locked" failure during execution.
                // The statement is re-run as already built, after the connection is reopened,
                // because the finally block closes and disposes it after every attempt.
                InsertCatRetry:
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        // This open is not wrapped in its own try. A failure here goes to the
                        // outer catch, which restarts from BusyRetry when the message is a lock
                        // error and otherwise ends the call.
                        Initiate_MainDB_Connection();
                    }
                    try
                    {
                        // The connection is assigned on every pass, including retries, so the
                        // command uses whatever oleDB_Main refers to after the reconnect just
                        // above.
                        olecomm.Connection = oleDB_Main;
                        olecomm.CommandText = strinsert;
                        // The timeout applies to each execution separately. With retries, one call
                        // can run up to MDB_RETRY_COUNT + 1 executions, plus an MDB_DELAY sleep
                        // between them.
                        olecomm.CommandTimeout = intCommandTimeOut;

                        // lockthis serialises catalog writes across threads that share it. Both
                        // execution and disposal of the command happen inside the lock.
                        lock (lockthis)
                        {
                            // Only split rows need an id back, so only they may use ExecuteScalar.
                            // Every other row takes the rows-affected count.
                            if (boolSplit)
                            {
                                if (intDBType == 0)
                                {
                                    // On this database a split insert still returns only the rows
                                    // affected. The new catalog id is looked up separately after
                                    // success.
                                    objReturn = olecomm.ExecuteNonQuery();
                                }
                                else if (intDBType == 1)
                                {
                                    objReturn = System.Convert.ToInt64(olecomm.ExecuteScalar());
                                }
                            }
                            else
                            {
                                // For a non-split row, a normal single-row insert returns 1, which
                                // the test below treats as success.
                                objReturn = olecomm.ExecuteNonQuery();
                            }
                            // Success means at least one row was affected, or a positive identity
                            // value when ExecuteScalar was used.
                            if (objReturn > 0)
                            {
                                boolResult = true;
                            }
                            else
                            {
                                boolResult = false;
                            }
                            // The command is disposed only on the success path. When execution
                            // throws, this line is skipped, and the same command object is reused
                            // on a retry.
                            olecomm.Dispose();
                        }
                    }
                    catch (System.Exception Ex)
                    {
                        // Only a lock error retries execution. Any other execution error goes to
                        // the else branch, and the call ends with false after logging.
                        if (Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            // When the database is locked, the code waits MDB_DELAY between
                            // attempts. After MDB_RETRY_COUNT total retries it logs and gives up
                            // without reporting to the session.
                            if (tryCount < MDB_RETRY_COUNT)
                            {
                                // The sleep runs inside the catch, before the finally block, so
                                // the connection is still open while the code waits.
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                tryCount++;
                                // Leaving the catch with goto runs the finally block first. That
                                // closes and disposes oleDB_Main, and because boolResult is still
                                // false it makes no chunk update. For example, if MDB_RETRY_COUNT
                                // were 3 and no BusyRetry had run, executions 1 to 4 would run
                                // before the fourth lock failure is logged.
                                goto InsertCatRetry;
                            }
                            clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch(DB)) ExecuteNonQuery Ex: " + Ex.Message.ToString(), 0, 1);
                        }
                        else
                        {
                            // The "currently locked" test here can never match, because the branch
                            // above has already taken those messages.
                            if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = Ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            // Every non-lock execution error is logged here, whether or not it was
                            // also reported to the session above.
                            clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) ExecuteNonQuery Ex: " + Ex.Message.ToString(), 0, 1);
                        }
                    }
                    finally
                    {
                        // The connection is closed and disposed after every attempt, successful or
                        // not. This is why every later use first checks State and calls
                        // Initiate_MainDB_Connection.
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                        // Progress is updated only after a confirmed insert, so a failed insert
                        // never advances the chunk count.
                        if (boolResult)
                        {
							// BBCatID was set from this row before execution, so the update always
							// refers to the row just inserted and not to an earlier call's value.
							if (BBCatID > 0)
							{
                                // TotalChunckTransferCount was zeroed earlier in this call, so it
                                // is incremented from whatever SelectFromBBCatalog loaded before
                                // this insert.
                                TotalChunckTransferCount = TotalChunckTransferCount + 1;
                                // BBCatIDStatus is read as instance state at this point. Only the
                                // value 1 allows the completion pair of updates; any other value
                                // always takes the single update below.
                                if (BBCatIDStatus == 1)
                                {
                                    // When BBCatIDStatus is 1 and every chunk has been
                                    // transferred, two updates run. The first is called with the
                                    // last two flags as false and true, and the second with true
                                    // and false. Their order is kept as written.
                                    if (TotalChunckCount == TotalChunckTransferCount)
                                    {
                                        // Worked case: if SelectFromBBCatalog left
                                        // TotalChunckCount at 5 and TotalChunckTransferCount at 4,
                                        // the increment makes it 5, the counts match, and both
                                        // updates run. With 2 loaded instead, the count becomes 3
                                        // and only the single update runs.
                                        UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, true, boolposidin);
                                        UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, true, false, boolposidin);
                                    }
                                    else
                                    {
                                        // This is the progress-only form with both flags false. It
                                        // is used whenever the transfer count has not yet reached
                                        // the total.
                                        UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                    }
                                }
                                else
                                {
                                    // The same progress-only update is used for every other
                                    // BBCatIDStatus value, even when all chunks have been
                                    // transferred.
                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                }
							}
                            // The catalog id is captured only after a confirmed insert. After a
                            // failure, xzip.catid keeps whatever value it held before this call.
                            if (boolSplit)
                            {
                                if (intDBType == 0)
                                {
                                    // Without SCOPE_IDENTITY, the new catalog id for a split row
                                    // is found again by SetNameID, StoreName and Extension. A
                                    // DBNull SetNameID makes ToInt64 throw, and that exception
                                    // escapes the finally block into the outer catch.
                                    xzip.catid = GetCatalogID_SPLIT(System.Convert.ToInt64(objDT.Rows[count]["SetNameID"]), objDT.Rows[count]["Storename"].ToString(), objDT.Rows[count]["Extension"].ToString());
                                }
                                else if (intDBType == 1)
                                {
                                    xzip.catid = objReturn;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception Excp)
                {
                    // A lock error thrown while building the statement or opening the connection
                    // also restarts from BusyRetry. The counter is the same one used for execution
                    // retries.
                    if (Excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        // Worked case: with MDB_RETRY_COUNT 2, a statement-building lock error on
                        // the first pass sets tryCount to 1. Only one more lock retry, from either
                        // label, is then allowed before the error is logged.
                        if (tryCount < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            tryCount++;
                            // Jumping back to BusyRetry rebuilds the statement from the row,
                            // resets the chunk fields, and calls SelectFromBBCatalog again for
                            // chunked rows.
                            goto BusyRetry;
                        }
                        // Excp.ToString() is used here, so this log entry includes the exception
                        // type and stack trace, unlike the Message-only entries logged during
                        // execution.
                        clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch(DB)) Qry Ex: " + Excp.ToString(), 0, 1);
                    }
                    else
                    {
                        if (Excp.Message.ToString().ToLower().Contains("system resource exceeded") || Excp.Message.ToString().ToLower().Contains("unspecified error") || Excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = Excp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        // Non-lock errors thrown while building the statement, such as a failed
                        // ToInt32 on S3ID or a short StoreName, are logged here once and the call
                        // returns false.
                        clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) Qry Ex: " + Excp.ToString(), 0, 1);
                    }
                }
            }
            else if (intDBType == 1)
            {
                // returnValue holds the rows affected, or the identity from SELECT
                // SCOPE_IDENTITY() on the inline-SQL split path.
                long returnValue = 0;
                // boolretid plays the role boolSplit has on the desktop path. It chooses whether
                // the @ID output or the SCOPE_IDENTITY result becomes xzip.catid.
                bool boolretid = false;
                // The @ID output parameter is 8 bytes wide and gives the stored procedure's new
                // catalog id back to the caller.
                System.Data.SqlClient.SqlParameter objArg1 = new System.Data.SqlClient.SqlParameter();
                // iID stays 0 unless the @ID output converts. A failed conversion still stores 0
                // in xzip.catid for a split row.
                System.Int64 iID = 0;
                try
                {
                    // As on the desktop path, an unreadable Split value counts as not split, and
                    // the empty catch swallows the exception.
                    if (System.Convert.ToBoolean(objDT.Rows[count]["Split"]))
                    {
                        boolretid = true;
                    }
                }
                catch (System.Exception Ex)
                {
                }

                // This string is built and used only on the inline branch. On the stored-procedure
                // branch it stays empty.
                System.String sParsedQuery = String.Empty;

                // Insert Catalog
                try
                {
                    // A new connection is opened for each call and released by the using block.
                    // This path has no lock-retry loop; failures are logged once.
                    using (System.Data.SqlClient.SqlConnection oleDB = new System.Data.SqlClient.SqlConnection(_ConnString_MainDB))
                    {
                        // A null or empty table means nothing is inserted and false is returned.
                        if (objDT != null && objDT.Rows.Count > 0)
                        {
                            // The connection is opened only for a non-empty table. If Open throws,
                            // the outer catch logs the error once and nothing is retried.
                            oleDB.Open();
                            // IsSPInsert selects the Catalog_Insert_SP stored procedure. Otherwise
                            // the inline INSERT built below is used.
                            if (IsSPInsert==true)
                            {
                                System.Data.SqlClient.SqlCommand oCommand;
                                try
                                {
                                    // The Start line is written before any parameter is built. The
                                    // Result and End lines are written in the finally block, so
                                    // every procedure call leaves all three entries even when it
                                    // fails.
                                    clsLog.WriteLog("InsertPrimaryCatalogforTransBatchSQL() - Stored Procedure - Start", 3, 2);
                                    // SqlClient binds stored-procedure parameters by name. The
                                    // order of the Add calls below does not matter, but each name
                                    // must match a parameter of Catalog_Insert_SP exactly.
                                    oCommand = new System.Data.SqlClient.SqlCommand("Catalog_Insert_SP", oleDB);
                                    oCommand.CommandType = CommandType.StoredProcedure;
                                    oCommand.CommandTimeout = intCommandTimeOut;
                                    objArg1.ParameterName = "@ID";
                                    objArg1.Size = 8;
                                    objArg1.Direction = ParameterDirection.Output;
                                    // @ID is added before the inputs and read only after
                                    // ExecuteNonQuery returns, once output values have been filled
                                    // in.
                                    oCommand.Parameters.Add(objArg1);

                                    // Each parameter is passed as a string except Split and the
                                    // dates. Empty values get a fixed default per column rather
                                    // than DBNull. Those defaults differ from the inline-SQL path;
                                    // for example EncryptMethod defaults to 1 and ProcessStage to
                                    // 4 here, but both default to 0 on the inline path.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["DateStamp"].ToString())) {
                                        // When DateStamp is empty, the current local time is used.
                                        // The current time is converted to text and back, which
                                        // drops the fractional seconds.
                                        oCommand.Parameters.AddWithValue("@_DateStamp", System.Convert.ToDateTime(System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture));
                                    }
                                    else {
                                        // A non-empty date is normalised to the "MM/dd/yyyy
                                        // h:mm:ss tt" text form, so the server converts it back
                                        // from that text.
                                        oCommand.Parameters.AddWithValue("@_DateStamp", System.Convert.ToDateTime(objDT.Rows[count]["DateStamp"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt"));
                                    }
                                    // AddWithValue with a string value gives a text parameter.
                                    // Values such as "12" are converted to the procedure's
                                    // declared parameter types by the server, not here.
                                    if(string.IsNullOrEmpty(objDT.Rows[count]["SetNameID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_SetNameID", "0");
                                    }
                                    else
                                    {
                                        oCommand.Parameters.AddWithValue("@_SetNameID", objDT.Rows[count]["SetNameID"].ToString());
                                    }
                                    if(string.IsNullOrEmpty(objDT.Rows[count]["Extension"].ToString())) {
                                        // An empty Extension is sent as "001", while the inline
                                        // path writes ''. BBExtension below still takes the raw
                                        // column, so for such a row the chunk update receives ""
                                        // rather than "001".
                                        oCommand.Parameters.AddWithValue("@_Extension", "001");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Extension", objDT.Rows[count]["Extension"].ToString());
                                    }
                                    // BBExtension is set before execution so that the finally
                                    // block can pass it to UpdateToBBCatalog. It reflects the
                                    // table value, not the default applied above.
                                    BBExtension = objDT.Rows[count]["Extension"].ToString();
                                    // The empty-File test comes before the BMR check. A BMR row
                                    // whose File column is empty therefore gets "", not the name
                                    // derived from StoreName.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["File"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_File", "");
                                    }
                                    else if (ISBMR == true) {
                                        string strFile = objDT.Rows[count]["StoreName"].ToString();
                                        // A StoreName shorter than two characters throws here. On
                                        // this branch the procedure block's own catch logs it, and
                                        // the finally block then runs with boolResult false.
                                        strFile = strFile.Substring(0, 2);
                                        if (strFile.Contains("_")) {
                                            strFile = strFile.Replace("_", ":.VHD");
                                        }
                                        oCommand.Parameters.AddWithValue("@_File", strFile);
                                    }
                                    else {
                                        // Parameters carry text unescaped, so this path applies
                                        // none of the quote doubling the inline paths use.
                                        oCommand.Parameters.AddWithValue("@_File", objDT.Rows[count]["File"].ToString());
                                    }
                                    // Restore is always "0" on every path. No column of the row is
                                    // read for it.
                                    oCommand.Parameters.AddWithValue("@_Restore", "0");
                                    if(string.IsNullOrEmpty(objDT.Rows[count]["Status"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Status", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Status", objDT.Rows[count]["Status"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["Attributes"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Attributes", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Attributes", objDT.Rows[count]["Attributes"].ToString());
                                    }
                                    // Here the Exchange Server test comes before the BMR check,
                                    // which is the reverse of the inline-SQL path. An Exchange row
                                    // with ISBMR set gets a different Filename depending on which
                                    // path runs.
                                    if ((objDT.Rows[count]["Plugin"].ToString() != string.Empty) && (objDT.Rows[count]["Plugin"].ToString() == "Exchange Server"))
                                    {
                                        // The Exchange fallback to Filename does not test for an
                                        // empty value. An empty Filename is sent as "", the same
                                        // result as the empty test that follows.
                                        if (!string.IsNullOrEmpty(objDT.Rows[count]["ExchFileName"].ToString()))
                                        {
                                            oCommand.Parameters.AddWithValue("@_Filename", objDT.Rows[count]["ExchFileName"].ToString());
                                        }
                                        else
                                        {
                                            oCommand.Parameters.AddWithValue("@_Filename", objDT.Rows[count]["Filename"].ToString());
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(objDT.Rows[count]["Filename"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Filename", "");
                                    }
                                    else if (ISBMR == true) {
                                        // On this path the BMR name is derived only when Filename
                                        // is non-empty. An empty Filename yields "" even for a BMR
                                        // row.
                                        string strFile1 = objDT.Rows[count]["StoreName"].ToString();
                                        strFile1 = strFile1.Substring(0, 2);
                                        if (strFile1.Contains("_")) {
                                            strFile1 = strFile1.Replace("_", ":.vhd");
                                        }
                                        oCommand.Parameters.AddWithValue("@_Filename", strFile1);
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Filename", objDT.Rows[count]["Filename"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["StoreMethod"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_StoreMethod", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_StoreMethod", objDT.Rows[count]["StoreMethod"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["StoreName"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_StoreName", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_StoreName", objDT.Rows[count]["StoreName"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["LongPathID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_LongPathID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_LongPathID", objDT.Rows[count]["LongPathID"].ToString());
                                    }
                                    // Sizes are sent as the row's text. Unlike the inline path,
                                    // they are never parsed here, so a malformed size fails on the
                                    // server rather than in this method.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["OrigSize"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_OrigSize", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_OrigSize", objDT.Rows[count]["OrigSize"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["PrepSize"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_PrepSize", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_PrepSize", objDT.Rows[count]["PrepSize"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["PrepResult"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_PrepResult", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_PrepResult", objDT.Rows[count]["PrepResult"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["TrfResult"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_TrfResult", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_TrfResult", objDT.Rows[count]["TrfResult"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["EncryptMethod"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_EncryptMethod", "1");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_EncryptMethod", objDT.Rows[count]["EncryptMethod"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["SubFolder"].ToString())) {
                                        // An empty SubFolder is sent as "/001", while the inline
                                        // path writes ''. The two paths therefore store different
                                        // values for the same row.
                                        oCommand.Parameters.AddWithValue("@_SubFolder", "/001");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_SubFolder", objDT.Rows[count]["SubFolder"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["Patch"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Patch", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Patch", objDT.Rows[count]["Patch"].ToString());
                                    }
                                    // PatchName is always passed on this path, as "" when empty.
                                    // The inline path omits the PatchName column entirely in that
                                    // case.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["PatchName"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_PatchName", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_PatchName", objDT.Rows[count]["PatchName"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["FullPFolder"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_FullPFolder", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_FullPFolder", objDT.Rows[count]["FullPFolder"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["Plugin"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Plugin", "");
                                    }
                                    else {
                                        // On this path boolposidin is set while the parameters are
                                        // being added, so it is set before the chunk update in the
                                        // finally block.
                                        boolposidin = true;
                                        oCommand.Parameters.AddWithValue("@_Plugin", objDT.Rows[count]["Plugin"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["BackupLocation"].ToString())) {
                                        // An empty BackupLocation is sent as the fixed text
                                        // "1000". The inline path writes '' for the same row.
                                        oCommand.Parameters.AddWithValue("@_BackupLocation", "1000");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_BackupLocation", objDT.Rows[count]["BackupLocation"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["DependentFolder"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_DependentFolder", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_DependentFolder", objDT.Rows[count]["DependentFolder"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["DependentSN"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_DependentSN", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_DependentSN", objDT.Rows[count]["DependentSN"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["ModifiedDate"].ToString())) {
                                        // The empty case passes a DateTime value, while the
                                        // non-empty case below passes a string. The inferred
                                        // parameter type therefore differs from row to row.
                                        oCommand.Parameters.AddWithValue("@_ModifiedDate", System.Convert.ToDateTime(System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture));
                                    }
                                    else {
                                        // Without a culture argument, both the parse and the "/"
                                        // and "tt" in the format follow the current culture. The
                                        // empty case above formats with InvariantCulture instead.
                                        oCommand.Parameters.AddWithValue("@_ModifiedDate", System.Convert.ToDateTime(objDT.Rows[count]["ModifiedDate"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt"));
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["PatchResult"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_PatchResult", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_PatchResult", objDT.Rows[count]["PatchResult"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["LPathID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_LPathID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_LPathID", objDT.Rows[count]["LPathID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["PartialPurge"].ToString())) {
                                        // An empty PartialPurge is sent as "0", while the inline
                                        // path writes ''.
                                        oCommand.Parameters.AddWithValue("@_PartialPurge", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_PartialPurge", objDT.Rows[count]["PartialPurge"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["ProcessStage"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_ProcessStage", "4");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_ProcessStage", objDT.Rows[count]["ProcessStage"].ToString());
                                    }
                                    // The FileIndex rule is the same as on the inline path. Here
                                    // any failure, such as a null DirectoryName or a bad path,
                                    // gives FileIndex 0 instead of aborting.
                                    int intLPathID = 0;
                                    try {
                                        System.IO.FileInfo fleinfo = new System.IO.FileInfo(objDT.Rows[count]["FileName"].ToString());
                                        string strPath = fleinfo.DirectoryName;
                                    
                                     
                                        if (objDT.Rows[count]["LPathID"].ToString() == "")
                                            intLPathID = 0;
                                        else if (System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString()) > 0)
                                            intLPathID = System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString());
                                        else
                                            intLPathID = 0;

                                        // Worked case: for "D:\a.txt", DirectoryName is "D:\",
                                        // which is three characters long, so FileIndex is "2". For
                                        // "D:\Logs\a.txt" it is "D:\Logs", so FileIndex is "7".
                                        if (intLPathID > 0)
                                            oCommand.Parameters.AddWithValue("@_FileIndex", "0");
                                        else if (strPath.Trim().Length == 3)
                                            oCommand.Parameters.AddWithValue("@_FileIndex", "2");
                                        else
                                            oCommand.Parameters.AddWithValue("@_FileIndex", strPath.Length.ToString());
                                    }
                                    catch (System.Exception _Ex) {
                                        intLPathID = 0;
                                        oCommand.Parameters.AddWithValue("@_FileIndex", "0");
                                    }


                                    if (string.IsNullOrEmpty(strVersion)) {
                                        // When strVersion is null or empty, a fixed version string
                                        // is sent. The inline paths write '' in that case.
                                        oCommand.Parameters.AddWithValue("@_FileVersion", "11.17.007");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_FileVersion", strVersion);
                                    }
                                    // A DBNull Split becomes an empty string and is sent as 0. A
                                    // non-empty value that is not a boolean throws and fails the
                                    // insert.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["Split"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_Split", 0);
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_Split", System.Convert.ToBoolean(objDT.Rows[count]["Split"]));
                                    }
                                    // DrateRelModule is sent as text here. The inline paths
                                    // convert it to Int16, so a value out of that range fails only
                                    // there.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["DrateRelModule"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_DrateRelModule", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_DrateRelModule", objDT.Rows[count]["DrateRelModule"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["SplitCount"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_SplitCount", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_SplitCount", objDT.Rows[count]["SplitCount"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["CloudBackupLocation"].ToString())) {
                                        // An empty CloudBackupLocation is replaced by a fixed
                                        // default string, while the inline paths write ''.
                                        oCommand.Parameters.AddWithValue("@_CloudBackupLocation", "000000000000000000000000000000");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_CloudBackupLocation", objDT.Rows[count]["CloudBackupLocation"].ToString());
                                    }
                                    // An empty S3ID, ODID, GDID or DBXID is sent as "0" on this
                                    // path. The inline paths throw on the same empty values and
                                    // skip the insert.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["S3ID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_S3ID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_S3ID", objDT.Rows[count]["S3ID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["ODID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_ODID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_ODID", objDT.Rows[count]["ODID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["GDID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_GDID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_GDID", objDT.Rows[count]["GDID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["DBXID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_DBXID", "0");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_DBXID", objDT.Rows[count]["DBXID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["OneDriveFileID"].ToString())) {
                                        oCommand.Parameters.AddWithValue("@_OneDriveFileID", "");
                                    }
                                    else {
                                        oCommand.Parameters.AddWithValue("@_OneDriveFileID", objDT.Rows[count]["OneDriveFileID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["GoogleDriveFileID"].ToString()))
                                    {
                                        oCommand.Parameters.AddWithValue("@_GoogleDriveFileID", "");
                                    }
                                    else
                                    {
                                        oCommand.Parameters.AddWithValue("@_GoogleDriveFileID", objDT.Rows[count]["GoogleDriveFileID"].ToString());
                                    }
                                    // BBCatID is sent as text from the empty test. The chunk field
                                    // below is converted separately from the DBNull test.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["BBCatID"].ToString()))
                                    {
                                        oCommand.Parameters.AddWithValue("@_BBCatID", "0");
                                    }
                                    else
                                    {
                                        oCommand.Parameters.AddWithValue("@_BBCatID",  objDT.Rows[count]["BBCatID"].ToString());
                                    }
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["OneDriveDownloadFileID"].ToString()))
                                    {
                                        oCommand.Parameters.AddWithValue("@_OneDriveDownloadFileID", "");
                                    }
                                    else
                                    {
                                        oCommand.Parameters.AddWithValue("@_OneDriveDownloadFileID", objDT.Rows[count]["OneDriveDownloadFileID"].ToString());
                                    }

                                    // HyperVCatID is the last input parameter. Every parameter is
                                    // added before the chunk fields are loaded, so a failure while
                                    // adding parameters leaves the previous row's chunk values in
                                    // place.
                                    if (string.IsNullOrEmpty(objDT.Rows[count]["HyperVCatID"].ToString()))
                                    {
                                        oCommand.Parameters.AddWithValue("@_HyperVCatID", "0");
                                    }
                                    else
                                    {
                                        oCommand.Parameters.AddWithValue("@_HyperVCatID", objDT.Rows[count]["HyperVCatID"].ToString());
                                    }
									
									// The chunk fields are reset and reloaded for this row before
									// execution, as on the other paths.
									BBCatID = 0;
									TotalChunckCount = 0;
                                    TotalChunckTransferCount = 0;
									BBOrigName = "";

									// A non-numeric BBCatID throws here, before execution. The row
									// is then never inserted on this path, and the procedure catch
									// logs the error.
									BBCatID = System.Convert.ToInt64(objDT.Rows[count]["BBCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["BBCatID"]));
									if (BBCatID > 0)
									{
									    // SelectFromBBCatalog runs outside lockthis and before the
									    // insert. The loaded counts reflect the state before this
									    // chunk is added.
									    SelectFromBBCatalog(BBCatID);
									}

                                    // The execution, the @ID read and the command disposal all
                                    // happen under lockthis, so no other holder of the lock can
                                    // run a catalog write between them.
                                    lock (lockthis)
                                    {
                                        returnValue = oCommand.ExecuteNonQuery();
                                        // The output id is read only for split rows. A DBNull or
                                        // missing value leaves iID at 0, which is then stored in
                                        // xzip.catid.
                                        if(boolretid)
                                        {
                                            try
                                            {
                                                iID = Convert.ToInt64(objArg1.Value);
                                            }
                                            catch (Exception Ex)
                                            {
                                            }
                                        }
                                       
                                        // Any non-zero row count counts as success. This differs
                                        // from the > 0 test on the other paths, which matters if
                                        // the procedure returns -1 under SET NOCOUNT ON.
                                        if (returnValue != 0)
                                        {
                                            boolResult = true;
                                        }
                                        else
                                        {
                                            boolResult = false;
                                        }
                                        oCommand.Dispose();
                                    }
                                }
                                catch (System.Exception Ex)
                                {
                                    if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = Ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    // Only the message is logged here, without the stack trace
                                    // that the outer catch records.
                                    clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) Stored Procedure SQL Ex: " + Ex.Message.ToString(), 0, 1);
                                }
                                finally
                                {
                                    // The using block already disposes oleDB, so closing and
                                    // disposing it here is harmless.
                                    oleDB.Close();
                                    oleDB.Dispose();
                                    // The progress update follows the same rules as on the desktop
                                    // path and runs only after a non-zero result from the
                                    // procedure.
                                    if (boolResult)
                                    {
										if (BBCatID > 0)
										{
                                            TotalChunckTransferCount = TotalChunckTransferCount + 1;
                                            if (BBCatIDStatus == 1)
                                            {
                                                if (TotalChunckCount == TotalChunckTransferCount)
                                                {
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, true, boolposidin);
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, true, false, boolposidin);
                                                }
                                                else
                                                {
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                                }
                                            }
                                            else
                                            {
                                                UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                            }
										}
                                       // For split rows on the stored-procedure path, xzip.catid
                                       // always takes the procedure's @ID output.
                                       if (boolretid)
                                       {
                                           xzip.catid = iID;
                                       }
                                   }
                                    // The result is logged as true or false, even when execution
                                    // threw, because this runs in the finally block.
                                    clsLog.WriteLog("InsertPrimaryCatalogforTransBatch() - Stored Procedure - Result: " + boolResult.ToString(), 3, 2);
                                    clsLog.WriteLog("InsertPrimaryCatalogforTransBatch() - Stored Procedure - End", 3, 2);
                                }
                            }
                            else
                            {
                                // The inline SQL string duplicates the desktop path's builder. The
                                // column and value conditions must change together in both copies.
                                System.Data.SqlClient.SqlCommand olecomm = new System.Data.SqlClient.SqlCommand();
                                sParsedQuery = "INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
                                if (!string.IsNullOrEmpty(objDT.Rows[count]["PatchName"].ToString()))
                                    sParsedQuery = sParsedQuery + "[PatchName], ";
                                sParsedQuery = sParsedQuery + "[FullPFolder], ";
                                if (!string.IsNullOrEmpty(objDT.Rows[count]["Plugin"].ToString()))
                                {
                                    // boolposidin is set while the column list is built. It is
                                    // therefore ready before the finally block calls
                                    // UpdateToBBCatalog.
                                    boolposidin = true;
                                    sParsedQuery = sParsedQuery + "[Plugin], ";
                                }
                                sParsedQuery = sParsedQuery + "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [FileIndex], [FileVersion], [Split], [DrateRelModule], [SplitCount], [CloudBackupLocation], [S3ID], [ODID], [GDID], [DBXID], [OneDriveFileID], [GoogleDriveFileID], [BBCatID], [OneDriveDownloadFileID], [HyperVCatID])";
                                sParsedQuery = sParsedQuery + " Values (";
                                // Inside this branch intDBType is 1, so the N'' prefixes and the
                                // reformatted dates always apply here. The intDBType == 0 arms
                                // never run.
                                if (intDBType == 0)
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["DateStamp"].ToString().Replace("'", "''") + "', ";
                                else
                                    sParsedQuery = sParsedQuery + "'" + System.Convert.ToDateTime(objDT.Rows[count]["DateStamp"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "', ";
                                //SetNameID
                                if (objDT.Rows[count]["SetNameID"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["SetNameID"].ToString()) + ", ";
                                //Extension
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["Extension"].ToString().Replace("'", "''") + "', ";
                                // As on the other paths, BBExtension takes the raw Extension value
                                // for the later chunk update.
                                BBExtension = objDT.Rows[count]["Extension"].ToString();
                                //File
                                if (ISBMR == true)
                                {
                                    string strfile2 = objDT.Rows[count]["StoreName"].ToString();
                                    // A StoreName shorter than two characters throws here. On this
                                    // branch the outer catch logs the error, and the call returns
                                    // false.
                                    strfile2 = strfile2.Substring(0, 2);
                                    if (strfile2.Contains("_"))
                                    {
                                        strfile2 = strfile2.Replace("_", ":.VHD");
                                    }
                                    if (intDBType == 0)
                                        sParsedQuery = sParsedQuery + "'" + strfile2.Replace("'", "''") + "', ";
                                    else
                                        sParsedQuery = sParsedQuery + "N'" + strfile2.Replace("'", "''") + "', ";
                                }
                                else if (intDBType == 0)
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["File"].ToString().Replace("'", "''") + "', ";
                                else
                                    sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["File"].ToString().Replace("'", "''") + "', ";

                                //Restore(0)
                                sParsedQuery = sParsedQuery + "0, ";
                                //Status
                                if (objDT.Rows[count]["Status"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["Status"].ToString()) + ", ";
                                //Attributes
                                if (intDBType == 0)
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["Attributes"].ToString().Replace("'", "''") + "', ";
                                else
                                    sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["Attributes"].ToString().Replace("'", "''") + "', ";
                                //Filename
                                if (ISBMR == true)
                                {
                                    string strfile2 = objDT.Rows[count]["StoreName"].ToString();
                                    strfile2 = strfile2.Substring(0, 2);
                                    if (strfile2.Contains("_"))
                                    {
                                        strfile2 = strfile2.Replace("_", ":.vhd");
                                    }
                                    if (intDBType == 0)
                                        sParsedQuery = sParsedQuery + "'" + strfile2.Replace("'", "''") + "', ";
                                    else
                                        sParsedQuery = sParsedQuery + "N'" + strfile2.Replace("'", "''") + "', ";
                                }
                                else if ((objDT.Rows[count]["Plugin"].ToString() != string.Empty) && (objDT.Rows[count]["Plugin"].ToString() == "Exchange Server"))
                                {
                                    if (!string.IsNullOrEmpty(objDT.Rows[count]["ExchFileName"].ToString()))
                                    {
                                        if (intDBType == 0)
                                        {
                                            sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["ExchFileName"].ToString().Replace("'", "''") + "', ";
                                        }
                                        else
                                        {
                                            sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["ExchFileName"].ToString().Replace("'", "''") + "', ";
                                        }
                                    }
                                    else
                                    { 
                                        if (intDBType == 0)
                                        {
                                            sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                                        }
                                        else
                                        {
                                            sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                                        }
                                    }
                                }
                                else if (intDBType == 0)
                                {
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                                }
                                else
                                {
                                    sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["Filename"].ToString().Replace("'", "''") + "', ";
                                }

                                //StoreMethod
                                if (objDT.Rows[count]["StoreMethod"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["StoreMethod"].ToString()) + ", ";
                                //StoreName
                                if (intDBType == 0)
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["StoreName"].ToString().Replace("'", "''") + "', ";
                                else
                                    sParsedQuery = sParsedQuery + "N'" + objDT.Rows[count]["StoreName"].ToString().Replace("'", "''") + "', ";
                                //LongPathID
                                if (objDT.Rows[count]["LongPathID"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["LongPathID"].ToString()) + ", ";
                                //OrigSize
                                if (objDT.Rows[count]["OrigSize"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt64(objDT.Rows[count]["OrigSize"].ToString()) + ", ";
                                //PrepSize
                                if (objDT.Rows[count]["PrepSize"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt64(objDT.Rows[count]["PrepSize"].ToString()) + ", ";
                                //PrepResult
                                if (objDT.Rows[count]["PrepResult"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["PrepResult"].ToString()) + ", ";
                                //TrfResult
                                if (objDT.Rows[count]["TrfResult"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["TrfResult"].ToString()) + ", ";
                                //EncryptMethod
                                if (objDT.Rows[count]["EncryptMethod"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["EncryptMethod"].ToString()) + ", ";
                                //SubFolder
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["SubFolder"].ToString().Replace("'", "''") + "', ";
                                //Patch
                                if (objDT.Rows[count]["Patch"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["Patch"].ToString()) + ", ";
                                //PatchName
                                if (!string.IsNullOrEmpty(objDT.Rows[count]["PatchName"].ToString()))
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["PatchName"].ToString().Replace("'", "''") + "', ";
                                //FullPFolder
                                if (string.IsNullOrEmpty(objDT.Rows[count]["FullPFolder"].ToString()))
                                    sParsedQuery = sParsedQuery + "'', ";
                                else
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["FullPFolder"].ToString().Replace("'", "''") + "', ";
                                //Plugin
                                if (!string.IsNullOrEmpty(objDT.Rows[count]["Plugin"].ToString()))
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["Plugin"].ToString().Replace("'", "''") + "', ";
                                //BackupLocation
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["BackupLocation"].ToString().Replace("'", "''") + "', ";
                                //DependentFolder
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["DependentFolder"].ToString().Replace("'", "''") + "', ";
                                //DependentSN
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["DependentSN"].ToString().Replace("'", "''") + "', ";
                                //ModifiedDate
                                if (intDBType == 0)
                                    sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["ModifiedDate"].ToString().Replace("'", "''") + "', ";
                                else
                                    sParsedQuery = sParsedQuery + "'" + System.Convert.ToDateTime(objDT.Rows[count]["ModifiedDate"].ToString()).ToString("MM/dd/yyyy h:mm:ss tt") + "', ";
                                //PatchResult
                                if (objDT.Rows[count]["PatchResult"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["PatchResult"].ToString()) + ", ";
                                //LPathID
                                if (objDT.Rows[count]["LPathID"].ToString() == "")
                                    sParsedQuery = sParsedQuery + "0, ";
                                else
                                    sParsedQuery = sParsedQuery + System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString()) + ", ";
                                //PartialPurge
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["PartialPurge"].ToString().Replace("'", "''") + "', ";
                                //ProcessStage
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["ProcessStage"].ToString().Replace("'", "''") + "', ";
                                //FileIndex
                                int intLPathID = 0;
                                // This FileInfo call is outside the try, so a bad FileName aborts
                                // the whole insert through the outer catch.
                                System.IO.FileInfo fleinfo = new System.IO.FileInfo(objDT.Rows[count]["FileName"].ToString());
                                string strPath = fleinfo.DirectoryName;
                                try
                                {
                                    if (objDT.Rows[count]["LPathID"].ToString() == "")
                                        intLPathID = 0;
                                    else if (System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString()) > 0)
                                        intLPathID = System.Convert.ToInt32(objDT.Rows[count]["LPathID"].ToString());
                                    else
                                        intLPathID = 0;
                                }
                                catch (System.Exception Ex)
                                {
                                    intLPathID = 0;
                                }

                                // A null DirectoryName, as for a root path, makes strPath.Trim()
                                // throw unless LPathID is positive. The outer catch then logs it
                                // and nothing is inserted.
                                if (intLPathID > 0)
                                    sParsedQuery = sParsedQuery + "0, ";
                                else if (strPath.Trim().Length == 3)
                                    sParsedQuery = sParsedQuery + "2, ";
                                else
                                    sParsedQuery = sParsedQuery + strPath.Length + ", ";
                                //FileVersion
                                sParsedQuery = sParsedQuery + "'" + (strVersion ?? "").Replace("'", "''") + "', ";
                                //Split
                                if (System.Convert.ToBoolean(objDT.Rows[count]["Split"] == System.DBNull.Value))
                                    sParsedQuery = sParsedQuery + "0, ";
                                else if (System.Convert.ToBoolean(objDT.Rows[count]["Split"]))
                                    sParsedQuery = sParsedQuery + "1, ";
                                else
                                    sParsedQuery = sParsedQuery + "0, ";
                                //DrateRelModule, SplitCount, CloudBackupLocation
                                sParsedQuery = sParsedQuery + System.Convert.ToInt16(objDT.Rows[count]["DrateRelModule"] != System.DBNull.Value ? System.Convert.ToInt16(objDT.Rows[count]["DrateRelModule"]) : 0);
                                // A DBNull SplitCount is written as 0. Any other value must
                                // convert to Int64, or the outer catch ends the call.
                                sParsedQuery = sParsedQuery + ", " + (System.Convert.ToInt64(objDT.Rows[count]["SplitCount"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["SplitCount"])) + ", ");
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["CloudBackupLocation"].ToString().Replace("'", "''") + "', ";
                                // On the inline server path an empty or DBNull S3ID, ODID, GDID or
                                // DBXID throws, although the stored-procedure path would send "0"
                                // for the same row.
                                sParsedQuery = sParsedQuery + (System.Convert.ToInt32(objDT.Rows[count]["S3ID"].ToString()) + ", ");
                                sParsedQuery = sParsedQuery + (System.Convert.ToInt32(objDT.Rows[count]["ODID"].ToString()) + ", ");
                                sParsedQuery = sParsedQuery + (System.Convert.ToInt32(objDT.Rows[count]["GDID"].ToString()) + ", ");
                                sParsedQuery = sParsedQuery + (System.Convert.ToInt32(objDT.Rows[count]["DBXID"].ToString()) + ", ");
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["OneDriveFileID"].ToString().Replace("'", "''") + "', ";
                                sParsedQuery = sParsedQuery + "'" + objDT.Rows[count]["GoogleDriveFileID"].ToString().Replace("'", "''") + "', ";
								sParsedQuery = sParsedQuery + (System.Convert.ToInt64(objDT.Rows[count]["BBCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["BBCatID"])) + ", ");
                                sParsedQuery = sParsedQuery + "'" + System.Convert.ToString(objDT.Rows[count]["OneDriveDownloadFileID"] == System.DBNull.Value ? "" : System.Convert.ToString(objDT.Rows[count]["OneDriveDownloadFileID"])).Replace("'", "''") + "', ";
                                sParsedQuery = sParsedQuery + (System.Convert.ToInt64(objDT.Rows[count]["HyperVCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["HyperVCatID"])));

								// The chunk fields are reset only after the whole statement is
								// built. A failure while building leaves the previous row's values
								// in these fields.
								BBCatID = 0;
								TotalChunckCount = 0;
                                TotalChunckTransferCount = 0;
								BBOrigName = "";

								BBCatID = System.Convert.ToInt64(objDT.Rows[count]["BBCatID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(objDT.Rows[count]["BBCatID"]));
								if (BBCatID > 0)
								{
									SelectFromBBCatalog(BBCatID);
								}

                                // For split rows the batch ends with SELECT SCOPE_IDENTITY(), so
                                // ExecuteScalar returns the new row's identity. That identity is
                                // the returnValue that is tested and stored.
                                if (boolretid && intDBType == 1)
                                    sParsedQuery = sParsedQuery + ");SELECT SCOPE_IDENTITY();";
                                else
                                    sParsedQuery = sParsedQuery + ")";

                                // The log tag here differs from the desktop path's, which tells
                                // the two query logs apart.
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog=="True")
                                {
                                    clsLog.WriteLog("InsertPrimaryCatalogforTransBatch_MDB() --> query : " + sParsedQuery, 3, 2);
                                }

                                // The command is bound to this call's own connection and runs only
                                // once. There is no retry label on this path.
                                olecomm.Connection = oleDB;
                                olecomm.CommandText = sParsedQuery;
                                olecomm.CommandTimeout = intCommandTimeOut;

                                try
                                {
                                    lock (lockthis)
                                    {
                                        if (boolretid)
                                        {
                                            if (intDBType == 0)
                                            {
                                                returnValue = olecomm.ExecuteNonQuery();
                                            }
                                            else if (intDBType == 1)
                                            {
                                                // If the identity is null, ToInt64 yields 0 and the
                                                // insert is treated as failed.
                                                returnValue = System.Convert.ToInt64(olecomm.ExecuteScalar());
                                            }
                                        }
                                        else
                                        {
                                            returnValue = olecomm.ExecuteNonQuery();
                                        }
                                        
                                        // Worked case: a split row whose new identity is 1057
                                        // makes returnValue 1057, so the test passes and
                                        // xzip.catid becomes 1057. A non-split row that inserts
                                        // one row gives 1 and also passes.
                                        if (returnValue > 0)
                                        {
                                            boolResult = true;
                                        }
                                        else
                                        {
                                            boolResult = false;
                                        }
                                        olecomm.Dispose();
                                    }
                                }
                                catch (System.Exception Ex)
                                {
                                    if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = Ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    // The same log text is written whether ExecuteNonQuery or
                                    // ExecuteScalar was the call that failed.
                                    clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) ExecuteNonQuery Ex: " + Ex.Message.ToString(), 0, 1);
                                }
                                finally
                                {
                                    oleDB.Close();
                                    oleDB.Dispose();
                                    // Chunk progress and the split id are written only after a
                                    // positive result, using the same update rules as the other
                                    // two paths.
                                    if (boolResult)
                                    {
										if (BBCatID > 0)
										{
                                            TotalChunckTransferCount = TotalChunckTransferCount + 1;
                                            if (BBCatIDStatus == 1)
                                            {
                                                if (TotalChunckCount == TotalChunckTransferCount)
                                                {
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, true, boolposidin);
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, true, false, boolposidin);
                                                }
                                                else
                                                {
                                                    UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                                }
                                            }
                                            else
                                            {
                                                UpdateToBBCatalog(BBCatID, TotalChunckCount, TotalChunckTransferCount, BBOrigName, BBExtension, false, false, boolposidin);
                                            }
										}
                                       if (boolretid)
                                       {
                                           // intDBType is always 1 here, so the GetCatalogID_SPLIT
                                           // lookup is never reached and catid comes from
                                           // SCOPE_IDENTITY.
                                           if (intDBType == 0)
                                           {
                                               xzip.catid = GetCatalogID_SPLIT(System.Convert.ToInt64(objDT.Rows[count]["SetNameID"]), objDT.Rows[count]["Storename"].ToString(), objDT.Rows[count]["Extension"].ToString());
                                           }
                                           else if (intDBType == 1)
                                           {
                                               xzip.catid = returnValue;
                                           }
                                       }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception Excp)
                {
                    // On the server paths, errors such as a failed Open or conversion failures
                    // while building the statement end up here and are logged once without a
                    // retry.
                    if (Excp.Message.ToString().ToLower().Contains("system resource exceeded") || Excp.Message.ToString().ToLower().Contains("unspecified error") || Excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = Excp.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    // Excp.ToString() records the full exception, including its stack trace, for
                    // errors thrown while opening the connection or building either command.
                    clsLog.WriteLog("Excp(InsertPrimaryCatalogforTransBatch()) Qry Ex: " + Excp.ToString(), 0, 1);
                }
            }
            // boolResult stays false for every failure path and for any intDBType other than 0 or
            // 1.
            return boolResult;
        }
    }
}
