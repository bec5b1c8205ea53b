/*
 * Collects catalog rows that are flagged for restore, turns each into a cRestore item and hands it
 * to NGrestoreUI; it also loads long-path, VM-file and temp-path lookups into DataTable fields on
 * the form. Manager.DBType selects the provider for every query: 0 uses OLE DB, 1 uses SQL Server,
 * and any other value runs no query at all. Every method logs the query text through
 * Manager.WriteLog before it runs. Failures are logged and swallowed rather than rethrown, so
 * callers get partial or empty results instead of exceptions. SafeIdList filters caller-supplied
 * ID lists before they are spliced into query text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Dart.PowerTCP.Ftp;
using System.IO;
using System.Net.Sockets;
using Restore.UIControls;
using Microsoft.Experimental.IO;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region AddMarkedFilestoRestore
        /// <summary>
        /// Reads every catalog row flagged for restore, fills in defaults for columns that may be
        /// DBNull, and passes one cRestore per row to NGrestoreUI.AddItemToRestore. Returns
        /// nothing; its effects are the items added to NGrestoreUI and the ID left in
        /// Manager.strLPBSID.
        /// </summary>
        private void AddMarkedFilestoRestore()
        {
             
            Manager.WriteLog("CALLING AddMarkedFilestoRestore()..."); 
            
            long count = 0;
            cRestore nwItem;
            string strFilename = null;
            string strExtension;
            long lngSetName;
            DateTime DateStamp;
            string strAttributes;

            int intStoreMethod;
            string strStoreName;
            int intEncryptMethod;
            string PlugIn = null;

            string OrigFilename = null;

            double OrigSize;
            double PrepSize;

            long lngPatch;
            string strSubFolder;
            bool _Path;
            long lngPathID = 0;
            string strFullP = null;
            string strBackupLocation = "";

            string PatchName = null;
            bool bPatch = false;
            string strPatchName = null;
            string queryString = "";

            try
            {
                // NGrestoreUI is given the reference path before any item is added to it.
                NGrestoreUI.setTempPathParams(getRefPath(), "");

                //Core query code.
                queryString = "SELECT * From [Catalog] Where Restore = -1 And [Filename] Not Like 'C:\\Temp\\p@%'";

                // The query returns rows whose Restore column equals -1, which is the value Access
                // stores for true. It leaves out rows whose Filename begins with C:\Temp\p@,
                // because % is the LIKE wildcard.
                Manager.WriteLog("QUERY - " + queryString); 			
			
                // The OLE DB branch does not open a connection of its own. It runs on the form's
                // existing oleDB field.
                if (Manager.DBType == 0)
                {                    
                    OleDbConnection oleDB = new OleDbConnection();
                    try
                    {
                        // this.oleDB is used here, not the local created just above. ExecuteReader
                        // throws if that field connection is not already open, and the exception
                        // lands in the catch below.
                        OleDbCommand oleCom = new OleDbCommand
                        {
                            Connection = this.oleDB,
                            CommandText = queryString
                        };

                        OleDbDataReader oleReader = oleCom.ExecuteReader();
                        // When there are no matching rows, the loop is skipped and nothing is
                        // added.
                        if ((oleReader != null) && (oleReader.HasRows))
                        {

                            while (oleReader.Read())
                            {
                                // GetInt32 does not convert other numeric types, so ID and the
                                // other columns read this way must be 32-bit integers in the
                                // table. The value is then widened to long.
                                long itemID = (long)oleReader.GetInt32(oleReader.GetOrdinal("ID"));

                                // Both branches assign the same value, so once the loop ends
                                // Manager.strLPBSID holds the ID of the last row read.
                                if (Manager.strLPBSID == "")
                                {
                                    Manager.strLPBSID = itemID.ToString();
                                }
                                else
                                {
                                    Manager.strLPBSID = itemID.ToString();
                                }

                                // _Path records whether the row has a LongPathID. lngPathID is
                                // only read when the column is not DBNull, because GetInt32 would
                                // throw on a null.
                                if (oleReader.GetValue(oleReader.GetOrdinal("LongPathID")) == DBNull.Value)
                                {
                                    _Path = false;
                                }
                                else
                                {
                                    _Path = true;
                                    lngPathID = (long)oleReader.GetInt32(oleReader.GetOrdinal("LongPathID"));
                                }

                                strFilename = oleReader.GetString(oleReader.GetOrdinal("Filename"));
                                // A missing File value falls back to Filename, so OrigFilename is
                                // never left unset for a row.
                                if (oleReader.GetValue(oleReader.GetOrdinal("File")) == DBNull.Value)
                                {
                                    OrigFilename = strFilename;
                                }
                                else
                                {                                        
                                    OrigFilename = oleReader.GetString(oleReader.GetOrdinal("File"));
                                }

                                strExtension = oleReader.GetString(oleReader.GetOrdinal("Extension"));
                                lngSetName = (long)oleReader.GetInt32(oleReader.GetOrdinal("SetNameID"));
                                DateStamp = oleReader.GetDateTime(oleReader.GetOrdinal("DateStamp"));
                                // Attributes is stored in encrypted form and is decrypted before
                                // it goes into the item. A DBNull Attributes value makes GetString
                                // throw and ends the whole read.
                                strAttributes = NGrestoreUI.DecryptString(oleReader.GetString(oleReader.GetOrdinal("Attributes")));

                                // A null StoreMethod is treated as 0.
                                if (oleReader.GetValue(oleReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                                {
                                    intStoreMethod = 0;
                                }
                                else
                                {
                                    intStoreMethod = oleReader.GetInt32(oleReader.GetOrdinal("StoreMethod"));
                                }

                                // With StoreMethod 0 the store name is built from the row itself.
                                // For example, Filename "report" and Extension "doc" give
                                // "report.doc". Any other method uses the StoreName column as it
                                // is.
                                if (intStoreMethod == 0)
                                {
                                    strStoreName = oleReader.GetString(oleReader.GetOrdinal("Filename")) + "." + strExtension;
                                }
                                else
                                {
                                    strStoreName = oleReader.GetString(oleReader.GetOrdinal("StoreName"));
                                }

                                // A null EncryptMethod defaults to 0, the same default StoreMethod
                                // gets.
                                if (oleReader.GetValue(oleReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                                {
                                    intEncryptMethod = 0;
                                }
                                else
                                {
                                    intEncryptMethod = oleReader.GetInt32(oleReader.GetOrdinal("EncryptMethod"));
                                }

                                if (oleReader.GetValue(oleReader.GetOrdinal("SubFolder")) == DBNull.Value)
                                {
                                    strSubFolder = "";
                                }
                                else
                                {
                                    strSubFolder = oleReader.GetString(oleReader.GetOrdinal("SubFolder"));
                                }

                                // A null BackupLocation becomes the string "1000" rather than an
                                // empty value.
                                if (oleReader.GetValue(oleReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                                {
                                    strBackupLocation = "1000";
                                }
                                else
                                {
                                    strBackupLocation = oleReader.GetString(oleReader.GetOrdinal("BackupLocation"));
                                }

                                if (oleReader["OrigSize"] == null || oleReader["OrigSize"] == DBNull.Value)
                                {
                                    OrigSize = (double)0;
                                }
                                else
                                {
                                    OrigSize = Convert.ToDouble(oleReader["OrigSize"]);
                                }

                                if (oleReader["PrepSize"] == null || oleReader["PrepSize"] == DBNull.Value)
                                {
                                    PrepSize = (double)0;
                                }
                                else
                                {
                                    PrepSize = Convert.ToDouble(oleReader["PrepSize"]);
                                }

                                // A null Patch value is stored as 0.
                                if (oleReader.GetValue(oleReader.GetOrdinal("Patch")) == DBNull.Value)
                                {
                                    lngPatch = 0;
                                }
                                else
                                {
                                    lngPatch = (long)oleReader.GetInt32(oleReader.GetOrdinal("Patch"));
                                }

                                // Plugin, FullPFolder and SubFolder all default to an empty string
                                // when null.
                                if (oleReader.GetValue(oleReader.GetOrdinal("Plugin")) == DBNull.Value)
                                {
                                    PlugIn = "";
                                }
                                else
                                {
                                    PlugIn = oleReader.GetString(oleReader.GetOrdinal("Plugin"));
                                }

                                if (oleReader.GetValue(oleReader.GetOrdinal("FullPFolder")) == DBNull.Value)
                                {
                                    strFullP = "";
                                }
                                else
                                {
                                    strFullP = oleReader.GetString(oleReader.GetOrdinal("FullPFolder"));
                                }

                                // When PatchName has a value, it is turned into a full path by
                                // joining the patch reference path, passed through AppendBS, with
                                // the stored name.
                                if (oleReader.GetValue(oleReader.GetOrdinal("PatchName")) == DBNull.Value)
                                {
                                    PatchName = null;
                                }
                                else
                                {
                                    strPatchName = oleReader.GetString(oleReader.GetOrdinal("PatchName"));
                                    if (strPatchName != null || strPatchName != "" || strPatchName!= " ")
                                    {
                                        PatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + strPatchName;
                                    }
                                }

                                // bPatchExists is true only when a patch path was built and a file
                                // really exists at that path on disk.
                                if (PatchName != null && System.IO.File.Exists(PatchName))
                                {
                                    bPatch = true;
                                }
                                else
                                {
                                    bPatch = false;
                                }

                                // strFilename is passed both as the filename and again in the
                                // eighth position. The "", false and "" literals and the other
                                // values come from the row fields read above.
                                nwItem = new cRestore(itemID, strFilename, strExtension, strSubFolder, lngSetName, DateStamp, strAttributes, strFilename,
                                                intStoreMethod, strStoreName, intEncryptMethod, PlugIn, OrigFilename, OrigSize, PrepSize, lngPatch, "", false, "", lngPathID, strBackupLocation);
                                // These four properties are set on the item after it is
                                // constructed, before it is handed to NGrestoreUI.
                                nwItem.bPathID = _Path;
                                
                                nwItem.FullPFolder = strFullP;
                                nwItem.PatchName = PatchName;
                                nwItem.bPatchExists = bPatch;

                                // The item is added as soon as its row is read, so rows read
                                // before a failure stay added even if a later row throws.
                                NGrestoreUI.AddItemToRestore(nwItem);

                                count = count + 1;
                            }

                            // close the reader
                            oleReader.Close();
                        }

                        // This closes the shared form-level connection, so any later use of
                        // this.oleDB must reopen it.
                        this.oleDB.Close();
                    }
                    catch (Exception ex)
                    {
                        // A failure on any row stops the loop and is only logged. Items added
                        // before the failure stay in NGrestoreUI.
                        Manager.WriteLog("Error in AddMarkedFilestoRestore() - " + ex.Message.ToString());
                        oleDB.Dispose();
                        oleDB = null;
                    }
                }
                else if (Manager.DBType == 1)
                {                    
                    // The SQL Server branch opens its own connection from _ConnString instead of
                    // using a shared one.
                    SqlConnection sqlDB = new SqlConnection(_ConnString);
                    try
                    {
                        SqlDataReader sqlReader;

                        SqlCommand command = new SqlCommand(queryString, sqlDB);
                        sqlDB.Open();

                        // The same query text is used for both providers.
                        sqlReader = command.ExecuteReader();

                        // Read from the Catalog Table.
                        if ((sqlReader != null) && (sqlReader.HasRows))
                        {
                            // Each column is handled exactly as in the OLE DB branch, with the
                            // same DBNull defaults and the same Int32 requirement. The two loops
                            // must be kept in step when a column changes.
                            while (sqlReader.Read())
                            {
                                long itemID = (long)sqlReader.GetInt32(sqlReader.GetOrdinal("ID"));

                                if (Manager.strLPBSID == "")
                                {
                                    Manager.strLPBSID = itemID.ToString();
                                }
                                else
                                {
                                    Manager.strLPBSID = itemID.ToString();
                                }

                                // As above, LongPathID is only read when the column is present,
                                // and _Path records whether it was.
                                if (sqlReader.GetValue(sqlReader.GetOrdinal("LongPathID")) == DBNull.Value)
                                {
                                    _Path = false;
                                }
                                else
                                {
                                    _Path = true;
                                    lngPathID = (long)sqlReader.GetInt32(sqlReader.GetOrdinal("LongPathID"));
                                }

                                strFilename = sqlReader.GetString(sqlReader.GetOrdinal("Filename"));
                                if (sqlReader.GetValue(sqlReader.GetOrdinal("File")) == DBNull.Value)
                                {
                                    OrigFilename = strFilename;
                                }
                                else
                                {
                                    OrigFilename = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                                }

                                strExtension = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
                                lngSetName = (long)sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
                                DateStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
                                strAttributes = NGrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                                {
                                    intStoreMethod = 0;
                                }
                                else
                                {
                                    intStoreMethod = sqlReader.GetInt32(sqlReader.GetOrdinal("StoreMethod"));
                                }

                                // StoreMethod 0 again builds the store name as Filename plus "."
                                // plus Extension.
                                if (intStoreMethod == 0)
                                {
                                    strStoreName = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + strExtension;
                                }
                                else
                                {
                                    strStoreName = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                                {
                                    intEncryptMethod = 0;
                                }
                                else
                                {
                                    intEncryptMethod = sqlReader.GetInt32(sqlReader.GetOrdinal("EncryptMethod"));
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("SubFolder")) == DBNull.Value)
                                {
                                    strSubFolder = "";
                                }
                                else
                                {
                                    strSubFolder = sqlReader.GetString(sqlReader.GetOrdinal("SubFolder"));
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                                {
                                    strBackupLocation = "1000";
                                }
                                else
                                {
                                    strBackupLocation = sqlReader.GetString(sqlReader.GetOrdinal("BackupLocation"));
                                }

                                // A null size becomes 0; any numeric value is converted to double.
                                if (sqlReader["OrigSize"] == null || sqlReader["OrigSize"] == DBNull.Value)
                                {
                                    OrigSize = (double)0;
                                }
                                else
                                {
                                    OrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                                }

                                if (sqlReader["PrepSize"] == null || sqlReader["PrepSize"] == DBNull.Value)
                                {
                                    PrepSize = (double)0;
                                }
                                else
                                {
                                    PrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("Patch")) == DBNull.Value)
                                {
                                    lngPatch = 0;
                                }
                                else
                                {
                                    lngPatch = (long)sqlReader.GetInt32(sqlReader.GetOrdinal("Patch"));
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("Plugin")) == DBNull.Value)
                                {
                                    PlugIn = "";
                                }
                                else
                                {
                                    PlugIn = sqlReader.GetString(sqlReader.GetOrdinal("Plugin"));
                                }

                                if (sqlReader.GetValue(sqlReader.GetOrdinal("FullPFolder")) == DBNull.Value)
                                {
                                    strFullP = "";
                                }
                                else
                                {
                                    strFullP = sqlReader.GetString(sqlReader.GetOrdinal("FullPFolder"));
                                }

                                // The patch path is built from getPatchRefPath and the stored
                                // PatchName, in the same way as the OLE DB branch.
                                if (sqlReader.GetValue(sqlReader.GetOrdinal("PatchName")) == DBNull.Value)
                                {
                                    PatchName = null;   
                                }
                                else 
                                {
                                    strPatchName = sqlReader.GetString(sqlReader.GetOrdinal("PatchName"));
                                    if (strPatchName != null || strPatchName != "" || strPatchName!= " ")
                                        {
                                            PatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + strPatchName;
                                        }
                                }

                                // The flag is true only when the patch file is found on disk.
                                if (PatchName != null && System.IO.File.Exists(PatchName))
                                {
                                    bPatch = true;
                                }
                                else
                                {
                                    bPatch = false;
                                }

                                nwItem = new cRestore(itemID, strFilename, strExtension, strSubFolder, lngSetName, DateStamp, strAttributes, strFilename,
                                                intStoreMethod, strStoreName, intEncryptMethod, PlugIn, OrigFilename, OrigSize, PrepSize, lngPatch, "", false, "", lngPathID, strBackupLocation);
                                nwItem.bPathID = _Path;
                                
                                nwItem.FullPFolder = strFullP;
                                nwItem.PatchName = PatchName;
                                nwItem.bPatchExists = bPatch;

                                // Each row is queued immediately, in the order the reader returns
                                // the rows.
                                NGrestoreUI.AddItemToRestore(nwItem);

                                count = count + 1;
                            }

                            // close the reader
                            sqlReader.Close();
                        }

                        // On success the connection is closed here. On failure the catch disposes
                        // it instead.
                        sqlDB.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in AddMarkedFilestoRestore() - " + ex.Message.ToString());
                        sqlDB.Dispose();

                    }
                }

            }
            catch (Exception ex)
            {
                // This catches errors from the temp-path setup and anything else that escapes the
                // provider branches. It logs them with the extra argument 0.
                Manager.WriteLog("Error in AddMarkedFilestoRestore, Error: " + ex.Message, 0);
            }
        }
            #endregion AddMarkedFilestoRestore()


        #region GetLongPaths
        /// <summary>
        /// Loads every PathID and LongPath pair from the LongPaths table into dsLongPaths. The
        /// table is not recreated here, so the rows are filled into whatever object the field
        /// already holds.
        /// </summary>
        private void GetLongPaths()
        {
            Manager.WriteLog("CALLING GetLongPaths()...");
            string queryString = "";
            try
            {   
                queryString = "Select [PathID], [LongPath] from [LongPaths]"; 
                Manager.WriteLog("QUERY - " + queryString); 			
			
                // A DBType other than 0 or 1 leaves dsLongPaths untouched.
                if (Manager.DBType == 0)
                {

                    try
                    {
                        // The using block disposes the connection even when Fill throws. The
                        // explicit Close inside it is only reached on success.
                        using (OleDbConnection conn = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(queryString, conn);
                            conn.Open();
                            OleDbDataAdapter da = new OleDbDataAdapter();
                            da.SelectCommand = cmd;
                            // Fill throws if dsLongPaths is null. That error is caught below and
                            // only logged.
                            da.Fill(dsLongPaths);
                            conn.Close();
                            da = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetLongPaths() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == 1)
                {

                    try
                    {
                        using (SqlConnection conn = new SqlConnection(_ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(queryString, conn);
                            conn.Open();
                            SqlDataAdapter da = new SqlDataAdapter();
                            da.SelectCommand = cmd;
                            // The SQL Server branch fills the same field from the same query.
                            da.Fill(dsLongPaths);
                            conn.Close();
                            da = null;
                            cmd = null;
                        }

                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetLongPaths() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The provider branches already catch their own errors, so this outer handler only
                // sees failures outside them.
                Manager.WriteLog("Error in GetLongPaths() - " + ex.Message.ToString());
            }
        }
        #endregion GetLongPaths

        #region GetVMFiles

        /// <summary>
        /// Returns a DataTable with a Filename column for each catalog ID in strID, a
        /// comma-separated list. For example, "3,5" becomes "Where [ID] in (3,5)". The result is
        /// also stored in dsVMs.
        /// </summary>
        private System.Data.DataTable GetVMFiles(string strID)
        {
            Manager.WriteLog("CALLING GetVMFiles()...");

            // The connection string is initialised only when it has not been set yet.
            if (_ConnString == null)
            {
                InitiateConnection();
            }
            string myDBConnectionString = _ConnString;
            string queryString = "";

            try
            {
                // A fresh table is created on every call, so the result never keeps rows from an
                // earlier call. After a failure or an unknown DBType, the caller gets the table as
                // it stood, which may be empty.
                dsVMs = new System.Data.DataTable();
                // The IDs go through SafeIdList before being placed in the IN clause, so tokens
                // that are not integers are dropped.
                queryString = "Select [Filename] from [Catalog] Where [ID] in (" + SafeIdList(strID) + ")";
                Manager.WriteLog("QUERY - " + queryString); 			
			
                if (Manager.DBType == 0)
                {
                    // The connection is opened before the command is built on it. The catch
                    // disposes it if anything fails.
                    OleDbConnection myConn = new OleDbConnection(myDBConnectionString);
                    try
                    {
                        OleDbCommand cmd = new OleDbCommand();
                        OleDbDataAdapter da = new OleDbDataAdapter();
                        myConn.Open();

                        cmd = new OleDbCommand(queryString, myConn);
                        da.SelectCommand = cmd;
                        // Fill appends the Filename rows into the new dsVMs table.
                        da.Fill(dsVMs);
                        myConn.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetVMFiles() - " + ex.Message.ToString());
                        myConn.Dispose();
                        myConn = null;
                    }
                }
                else if (Manager.DBType == 1)
                {
                    // The SQL Server path matches the OLE DB one step for step.
                    SqlConnection myConn = new SqlConnection(myDBConnectionString);

                    try
                    {
                        SqlCommand cmd;
                        SqlDataAdapter da = new SqlDataAdapter();

                        myConn.Open();
                        cmd = new SqlCommand(queryString, myConn);
                        da.SelectCommand = cmd;
                        // Fill appends the rows here too. Only the Dispose in the catch cleans up
                        // on failure.
                        da.Fill(dsVMs);
                        myConn.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetVMFiles() - " + ex.Message.ToString());
                        myConn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method still returns dsVMs, so callers must handle an
                // empty table.
                Manager.WriteLog("Error in GetVMFiles() - " + ex.Message.ToString());
            }

            // The caller receives the same object that dsVMs now refers to.
            return dsVMs;

        }
        #endregion

        #region GetLongPaths256
        /// <summary>
        /// Fills dsLPaths256 with catalog rows joined to LongPaths256 on LPathID, keeping only rows
        /// whose LPathID is above zero. Whether the rows are narrowed to one set, to chosen catalog
        /// IDs, to both or to neither depends on which arguments are empty.
        /// </summary>
        private void GetLongPaths256(string lngSetID, string lngCatID)
        {
            Manager.WriteLog("CALLING GetLongPaths256()...");

            string queryString = "";

            try
            {
                // The table is replaced before the query is built. A failure anywhere, including
                // Trim on a null lngSetID, leaves it empty.
                dsLPaths256 = new System.Data.DataTable();
                // A set ID of "0", even with spaces around it, is treated the same as no set ID.
                if (lngSetID.Trim() == "0")
                {
                    lngSetID = "";
                }
                // Without a set ID the query covers every set and is filtered only by catalog ID,
                // if any.
                if (lngSetID == "")   //For Recovery Tab
                {
                    if (lngCatID == "") //For whole Set
                    {
                        // With no catalog IDs, every long-path row in the catalog is returned.
                        queryString = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0";
                    }
                    else    //Selected
                    {
                        // The catalog IDs are filtered through SafeIdList. For example, "10, x,11"
                        // becomes "in (10,11)".
                        queryString = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.ID in (" + SafeIdList(lngCatID) + ")";
                    }                    
                }
                else
                {
                        //For Backup Tab
                        if (lngCatID == "") //For whole Set
                        {
                                // For example, lngSetID "4" gives "Cat.SetNameID = 4".
                                queryString = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.SetNameID = " + SafeIdList(lngSetID);
                        }
                        else    //Selected
                        {
                            // Both filters apply here. Set "4" with catalog IDs "10,11" returns
                            // only those catalog rows that also belong to set 4.
                            queryString = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.SetNameID = " + SafeIdList(lngSetID) + " And Cat.ID in (" + SafeIdList(lngCatID) + ")";
                        }
                    
                }

                Manager.WriteLog("QUERY - " + queryString); 			
			
                // The provider is chosen after the query text is built, so both providers run
                // identical SQL.
                if (Manager.DBType == 0)
                {
                    try
                    {
                        using (OleDbConnection conn = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(queryString, conn);
                            conn.Open();
                            OleDbDataAdapter da = new OleDbDataAdapter();
                            da.SelectCommand = cmd;
                            // Fill puts the joined columns, including Cat.LPathID and Cat.ID, into
                            // the new dsLPaths256 table.
                            da.Fill(dsLPaths256);
                            conn.Close();
                            da = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetLongPaths256() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == 1)
                {

                    try
                    {
                        using (SqlConnection conn = new SqlConnection(_ConnString))
                        {

                            SqlCommand cmd = new SqlCommand(queryString, conn);
                            conn.Open();
                            SqlDataAdapter da = new SqlDataAdapter();
                            da.SelectCommand = cmd;
                            // The SQL Server branch fills the same table.
                            da.Fill(dsLPaths256);
                            conn.Close();
                            da = null;
                            cmd = null;
                        }

                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetLongPaths256() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer handler catches failures while the query is being built, such as a
                // null argument.
                Manager.WriteLog("Error in GetLongPaths256() - " + ex.Message.ToString());
            }
        }
        #endregion GetLongPaths256

        #region GetTempPath
        /// <summary>
        /// Reads the TempPath column of the Preferences table into a fresh dsTempPath table and
        /// returns it.
        /// </summary>
        private DataTable GetTempPath()
        {
            Manager.WriteLog("CALLING GetTempPath()...");

            // The connection is initialised on every call, unlike GetVMFiles, which only does so
            // when _ConnString is null.
            InitiateConnection();

            string queryString = "";

            try
            {
                // The table is created before any query runs. The method therefore always returns
                // a non-null table, empty if the query fails or DBType is neither 0 nor 1.
                dsTempPath = new System.Data.DataTable();

                // Every row of Preferences is returned. Callers decide which row's TempPath they
                // use.
                queryString = "Select [TempPath] from [Preferences]"; 
                Manager.WriteLog("QUERY - " + queryString); 			
			
                if (Manager.DBType == 0)
                {
                    try
                    {
                        using (OleDbConnection conn = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(queryString, conn);
                            conn.Open();
                            OleDbDataAdapter da = new OleDbDataAdapter
                            {
                                SelectCommand = cmd
                            };
                            // Fill adds the Preferences rows to dsTempPath.
                            da.Fill(dsTempPath);
                            conn.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetTempPath() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == 1)
                {
                    try
                    {
                        using (SqlConnection conn = new SqlConnection(_ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(queryString, conn);
                            conn.Open();
                            SqlDataAdapter da = new SqlDataAdapter
                            {
                                SelectCommand = cmd
                            };
                            // The SQL Server path fills the same table from the same query.
                            da.Fill(dsTempPath);
                            conn.Close();
                            cmd = null;
                        }

                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in GetTempPath() - " + ex.Message.ToString());
                    }
                }
                // Errors inside the provider branches are already logged, so control still reaches
                // this return.
                return dsTempPath;
            }
            catch (Exception ex)
            {
                // This path returns the table without logging the exception.
                return dsTempPath;
            }
        }

        #endregion GetTempPath

        #region SafeIdList
        /// <summary>
        /// Turns a comma-separated string into a list holding only the values that parse as 64-bit
        /// integers, rejoined with commas. For example, " 12, abc,7 " gives "12,7". A null input is
        /// treated as empty and gives an empty string.
        /// </summary>
        private static string SafeIdList(string strIDs)
        {
            List<string> ids = new List<string>();
            // Splitting on commas only means that other separators, such as semicolons, make the
            // whole token fail to parse.
            foreach (string part in (strIDs ?? "").Split(','))
            {
                long id;
                // Each token is trimmed first, so spaces around a number are accepted. Anything
                // else that does not parse, including values beyond the range of long, is dropped
                // silently.
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // Values are written back with long.ToString, so leading zeros and a plus sign do not
            // survive. For example, "007" becomes "7".
            return string.Join(",", ids);
        }
        #endregion SafeIdList
    }

}
