/*
 * Loads the rows marked for deletion from a backup catalog and passes them to the restore list,
 * using either SQL Server (DBType 1) or an Access file through OLE DB (DBType 0).
 * InitiateConnection copies the settings from Manager into fields, builds _ConnString and leaves
 * an open connection in the oleDB or sqlConn field. AddMarkedFilestoRestore reads through that
 * open connection, so it must be called after InitiateConnection, and it closes the connection
 * when it finishes. DeleteQuery, GetLongPaths and GetLongPathFile each open their own short-lived
 * connection from _ConnString, so they depend only on that string having been built. Errors are
 * mostly logged rather than thrown, so an empty result can mean either no rows or a failure.
 */
using System;
using System.IO;
using Dart.PowerTCP.Ftp;
using System.Text;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using Delete.UIControls;
using System.Windows.Forms;
namespace RBDeleteControl
{
    /// <summary>
    /// Delete UI Control
    /// Displays UI for deleting files from the Rapid Backup Catalog
    /// </summary>
    public partial class rbDeleteControl : CalbeZo.CatalogForm
    {
        /// <summary>
        /// Builds the connection string from Manager's settings and opens the matching connection
        /// in a field. Later reads in this class use that field connection. Every exception is
        /// logged and swallowed, so a caller cannot tell from the method whether a connection was
        /// actually opened.
        /// </summary>
        private void InitiateConnection()
        {
            try
            {
                Manager.WriteLog("CALLING InitiateConnection(Ctrl)...");
                try
                {
                    // The values are stored in fields because HidePassword, getSQLConnection and
                    // the logging below read them after this method returns.
                    intDBType = Manager.DBType;
                    sDBServer = Manager.DBServer;
                    sDBDatabase = Manager.DBName;
                    sDBUser = Manager.DBUser;
                    sDBPass = Manager.DBPass;
                    _DBPath = Manager.DBPath;



                    Manager.WriteLog("DBType -  " + intDBType.ToString(), 3);

                    // Only the SQL Server settings are logged for type 1. The password shows as
                    // eight asterisks when one is set and as an empty string when it is not.
                    if (intDBType == 1)
                    {
                        Manager.WriteLog("SQL Instance - " + sDBServer, 3);
                        Manager.WriteLog("Database  - " + sDBDatabase, 3);
                        Manager.WriteLog("Database UserName - " + sDBUser, 3);
                        Manager.WriteLog("Database Password - " + (string.IsNullOrEmpty(sDBPass) ? "" : "********"), 3);
                    }
                    else
                    {
                        Manager.WriteLog("Database Path  - " + _DBPath, 3);
                    }

                    // The Windows-authenticated string is the default.
                    // MultipleActiveResultSets=true lets more than one open reader share one
                    // SqlConnection.
                    if (Manager.DBType == 1)
                    {
                        _ConnString = "Data Source=" + sDBServer
                                        + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI; MultipleActiveResultSets=true;"; //also passing "; MultipleActiveResultSets=true;" to connection string 

                        // A non-empty user name replaces the whole default string with user id and
                        // password authentication. That replacement string has no
                        // MultipleActiveResultSets setting.
                        if (!string.IsNullOrEmpty(sDBUser))

                            _ConnString = "Data Source=" + sDBServer + ";user id=" + sDBUser + ";password=" + sDBPass + ";Initial Catalog=" + sDBDatabase + ";";
                        // HidePassword runs before logging, so the real password text never
                        // reaches the log from this line.
                        Manager.WriteLog("Connection String - " + HidePassword(_ConnString.ToString()));
                    }
                    else
                    {
                        // Only a null path falls back to the fixed default .mdb file. An empty
                        // string is kept as it is.
                        if (_DBPath == null)
                            _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";
                        // Only type 0 gets a Jet OLE DB string here. A type other than 0 or 1
                        // leaves _ConnString unchanged.
                        if (intDBType == 0)
                            _ConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                        // This string is logged without masking. It holds the fixed Admin user id
                        // and no password field.
                        Manager.WriteLog("Connection String - " + _ConnString.ToString());
                    }
                }//try
                catch (Exception ex)
                {
                    // The exception is swallowed here so that the fallback below still gets a
                    // chance to build an Access string.
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }//catch

                // This is a fallback for when the block above threw before assigning _ConnString,
                // or left it null. It applies the same Access default using whatever intDBType
                // currently holds. If that is not 0, _ConnString is still null, and the ToString
                // in the following log line throws into the outer catch.
                if (_ConnString == null)
                {
                    if (_DBPath == null)
                        _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";
                    if (intDBType == 0)
                        _ConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                    Manager.WriteLog("Connection String - " + _ConnString.ToString());
                }

                // The branch is chosen from Manager.DBType, which is read again here, and not from
                // the cached intDBType.
                if (Manager.DBType == 0)
                {
                    // The opened connection stays in the oleDB field. AddMarkedFilestoRestore
                    // reads through it and closes it.
                    oleDB = new OleDbConnection(_ConnString);
                    oleDB.Open();
                }
                else if (Manager.DBType == 1)
                {
                    // The opened connection stays in the sqlConn field. AddMarkedFilestoRestore
                    // reads through it and closes it.
                    sqlConn = new SqlConnection(_ConnString);
                    sqlConn.Open();
                }
            }//try
            catch (Exception ex)
            {
                // Any failure to open the connection ends up here. The field may then hold an
                // unopened connection, or none at all.
                Manager.WriteLog("ERROR in InitiateConnection(Ctrl) - " + ex.Message.ToString());
            }//catch
        }//InitiateConnection()

        // hides the database password before a connection string is written to the log
        private string HidePassword(string text)
        {
            // The input is returned unchanged when the text is null or empty, or when no password
            // is set. String.Replace throws when it is given an empty value to search for, so this
            // check keeps that from happening.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(sDBPass))
                return text;
            // Every occurrence of the password text is masked. For example, with password "sa" and
            // user "sa", the user id in the logged string is masked as well.
            return text.Replace(sDBPass, "********");
        }

        /// <summary>
        /// Returns a new, open SqlConnection built from _ConnString, which the caller then owns and
        /// must close. A string is built here only when none exists yet. On any failure the error
        /// is reported and null is returned, so callers must check for null before use.
        /// </summary>
        private SqlConnection getSQLConnection()
        {
            try
            {
                if (_ConnString == null)
                {
                    if (sDBUser == null || sDBUser == "")
                    {
                        _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer
                                        + ";Initial Catalog=" + sDBDatabase + ";UserId=" + sDBUser + ";Password=" + sDBPass + ";";
                    }
                    else
                    {
                        _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer
                                        + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;";
                    }
                }

                // This local variable hides the sqlConn field, so the field's connection is
                // neither replaced nor closed here.
                SqlConnection sqlConn = new SqlConnection(_ConnString);
                sqlConn.Open();

                return sqlConn;
            }//try
            catch (Exception ex)
            {
                // bSilentInterface chooses between logging and a modal MessageBox. When it is set,
                // a failure does not stop and wait for a user to close a dialog.
                if (bSilentInterface)
                {
                    Manager.WriteLog("ERROR in establishing connection to the database " + ex.Message, 0);
                }
                else
                {
                    MessageBox.Show("ERROR in establishing connection to the database " + ex.Message);
                }
                // Null is the only failure signal, because the exception itself is not rethrown.
                return null;
            }//catch
        }//getSQLConnection()

        /// <summary>
        /// Returns a DataSet holding every FullCatalog row whose Delete column equals -1. Each call
        /// uses a fresh connection made from _ConnString rather than the field connection. If a
        /// query fails, or DBType is neither 0 nor 1, the caller gets back an empty DataSet.
        /// </summary>
        public DataSet DeleteQuery()
        {
            Manager.WriteLog("CALLING - DeleteQuery()...", 3);
            DataSet ds = new DataSet();
            string DeleteQuery = "";

            // The query has no parameters. The -1 flag value is fixed in the text and matches the
            // filter used by AddMarkedFilestoRestore.
            DeleteQuery = "SELECT * FROM FullCatalog WHERE [Delete] = -1";

            Manager.WriteLog("QUERY - " + DeleteQuery);

            if (Manager.DBType == 0)//access database
            {
                try
                {
                    // This local oleDB hides the field of the same name. The using block disposes
                    // the connection even if Fill throws.
                    using (OleDbConnection oleDB = new OleDbConnection(_ConnString))
                    {
                        OleDbCommand myDeleteCommand = new OleDbCommand(DeleteQuery, oleDB);

                        oleDB.Open();
                        OleDbDataAdapter myAdapter = new OleDbDataAdapter();
                        myAdapter.SelectCommand = myDeleteCommand;
                        // Fill(DataSet) adds a table named "Table" to ds. Callers should therefore
                        // read ds.Tables[0] or ds.Tables["Table"].
                        myAdapter.Fill(ds);

                        //clean up
                        oleDB.Close();
                        myAdapter = null;
                        myDeleteCommand = null;
                    }
                }//try
                catch (Exception ex)
                {
                    // The error is logged at level 0, and the method goes on to return the
                    // DataSet, which may be empty or partly filled.
                    Manager.WriteLog("ERROR in DeleteQuery() - " + ex.Message.ToString(), 0);
                    oleDB.Close();
                }//catch
            }//if
            else if (Manager.DBType == 1) //sql database
            {
                try
                {
                    // This local sqlConn hides the field. The using block disposes it on both
                    // success and failure.
                    using (SqlConnection sqlConn = new SqlConnection(_ConnString))
                    {
                        SqlCommand myDeleteCommand = new SqlCommand(DeleteQuery, sqlConn);

                        sqlConn.Open();
                        SqlDataAdapter myAdapter = new SqlDataAdapter();
                        myAdapter.SelectCommand = myDeleteCommand;
                        // The result is the same as in the Access branch: one table named "Table"
                        // in ds.
                        myAdapter.Fill(ds);

                        //clean up
                        sqlConn.Close();
                        myAdapter = null;
                        myDeleteCommand = null;
                    }
                }//try
                catch (Exception ex)
                {
                    // The failure is logged the same way as for Access, and ds is still returned.
                    Manager.WriteLog("ERROR in DeleteQuery() - " + ex.Message.ToString(), 0);
                    if (oleDB != null)
                        oleDB.Close();
                }//catch
            }//else
            // The DataSet is never null. Rows are present only if a Fill succeeded.
            return ds;
        }//DeleteQuery()

        #region Add Files
        /// <summary>
        /// Reads every Catalog row flagged with Delete = -1, newest DateStamp first, through the
        /// connection that InitiateConnection left open. Each row becomes a cRestore, which is
        /// added through RBrestoreUI.AddItemToRestore. A null or closed field connection makes
        /// ExecuteReader throw, and that exception is only logged. The field connection is closed
        /// at the end, so another run needs InitiateConnection again.
        /// </summary>
        private void AddMarkedFilestoRestore()
        {
            try
            {
                    // Counts the items added in this run. The count is not returned or logged.
                    long lngDeleteRowCount = 0;     //# of files to restore

                    Manager.WriteLog("CALLING AddMarkedFilestoRestore()...");

                    cRestore RestoreItem;
                    string clsFileName = null;//filename
                    string sStoreName = null;//store name
                    string Ext;//extension
                    string sSubFolder;//Subfolder related to catalog backup only
                    long lngID;//catalog id
                    long lngSetNameID;//set id
                    DateTime dtDateStamp;//current date
                    string sAttr; //decrypted attributes
                    int intStoreMethod = 0; //physical catalog method
                    int iEncMethod; //encrytion method (encrypt by item)	
                    string sPlugin;//plugin (outlook, exchange, etc)

                    double dbOrigFileSize;
                    double dbPrepFileSize;

                    // These per-row variables are declared outside the loop, so each one keeps the
                    // value from the previous row unless it is assigned again for the current row.
                    bool bLongPath = false;
                    long longpathid;
                    string FullPFolder = null;
                    string FileName = null;

                    string sPatchFullName = null;//full path to patch file, could be stored in path

                    // indicate if the del (patch) item itself actually exist
                    bool bhasDelPatchItem = false;
                    string sDelPatchflName = null;
                    string strPatchNameList = string.Empty;

                    if (Manager.DBType == 0)//access database
                    {
                        OleDbDataReader DeleteReader;
                        OleDbCommand docommand = new OleDbCommand();
                        // getRefPath() is passed to RBrestoreUI.setTempPathParams before any item
                        // is added to the list.
                        RBrestoreUI.setTempPathParams(getRefPath(), "");


                           
                        docommand.Connection = oleDB;
                        // This query reads the Catalog table, whereas DeleteQuery reads
                        // FullCatalog. DESC ordering puts the most recent DateStamp first in the
                        // UI list.
                        docommand.CommandText = "SELECT * From [Catalog] Where [Delete] =-1 Order By [DateStamp] DESC";
                        Manager.WriteLog("QUERY - " + docommand.CommandText);
                        // The reader runs on the field oleDB, which must already be open.
                        // Otherwise ExecuteReader throws into the outer catch.
                        DeleteReader = docommand.ExecuteReader();

                        if (DeleteReader != null)
                        {
                            if (DeleteReader.HasRows)
                            {
                                while (DeleteReader.Read())
                                {
                                    // GetInt32 requires ID to be a 32-bit integer column. The
                                    // value is widened into a long.
                                    lngID = DeleteReader.GetInt32(DeleteReader.GetOrdinal("ID"));

                                    // A null LongPathID means the item has no long path. Otherwise
                                    // the flag is set and that id is kept for now.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("LongPathID")) == System.DBNull.Value)
                                    { bLongPath = false; }
                                    else{bLongPath = true; longpathid = DeleteReader.GetInt32(DeleteReader.GetOrdinal("LongPathID")); }					
                                    
                                    clsFileName = DeleteReader.GetString(DeleteReader.GetOrdinal("Filename"));

                                    // A null File column falls back to Filename, so FileName
                                    // always holds a value whenever Filename is not null.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("File")) == System.DBNull.Value)
                                    {
                                        FileName = clsFileName;
                                    }
                                    else
                                    {
                                        FileName = DeleteReader.GetString(DeleteReader.GetOrdinal("File"));
                                    }

                                    // BackupLocation is read with no DBNull check. A null value
                                    // makes GetString throw, which ends the loop through the outer
                                    // catch.
                                    strPatchNameList = DeleteReader.GetString(DeleteReader.GetOrdinal("BackupLocation"));
                                    // LpathID is read unconditionally and overwrites the
                                    // longpathid value taken from LongPathID above. The cRestore
                                    // therefore receives LpathID.
                                    longpathid = DeleteReader.GetInt32(DeleteReader.GetOrdinal("LpathID"));
                                    
                                    Ext = DeleteReader.GetString(DeleteReader.GetOrdinal("Extension"));
                                    lngSetNameID = DeleteReader.GetInt32(DeleteReader.GetOrdinal("SetNameID"));
                                    dtDateStamp = DeleteReader.GetDateTime(DeleteReader.GetOrdinal("DateStamp"));
                                    // Attributes are passed to RBrestoreUI.DecryptString before
                                    // being stored, so the cRestore holds the decrypted form.
                                    sAttr = RBrestoreUI.DecryptString(DeleteReader.GetString(DeleteReader.GetOrdinal("Attributes")));

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                                    { intStoreMethod = 0; }
                                    else
                                    { intStoreMethod = DeleteReader.GetInt32(DeleteReader.GetOrdinal("StoreMethod")); }

                                    // Store method 0, including a null store method, builds the
                                    // store name as Filename, a dot and Extension. For example,
                                    // "report" and "doc" give "report.doc". Any other method reads
                                    // the StoreName column instead.
                                    if (intStoreMethod == 0)//old , physical catalog
                                    { 
                                        sStoreName = DeleteReader.GetString(DeleteReader.GetOrdinal("Filename")) + "." + Ext; 
                                    }
                                    else
                                    {
                                        sStoreName = DeleteReader.GetString(DeleteReader.GetOrdinal("StoreName"));
                                    }

                                    // A null EncryptMethod is treated as method 0.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                                    { iEncMethod = 0; }
                                    else
                                    { iEncMethod = DeleteReader.GetInt32(DeleteReader.GetOrdinal("EncryptMethod")); }


                                    // A null SubFolder becomes an empty string, so the cRestore
                                    // never receives null for this field.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("SubFolder")) == System.DBNull.Value)
                                    { sSubFolder = ""; }
                                    else
                                    { sSubFolder = DeleteReader.GetString(DeleteReader.GetOrdinal("SubFolder")); }

                                    // A null OrigSize becomes 0. The column must be a double for
                                    // GetDouble to succeed.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("OrigSize")) == System.DBNull.Value)
                                    { dbOrigFileSize = 0; }
                                    else
                                    { dbOrigFileSize = DeleteReader.GetDouble(DeleteReader.GetOrdinal("OrigSize")); }

                                    // PrepSize follows the same rule: null becomes 0, and a value
                                    // must be a double.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("PrepSize")) == System.DBNull.Value)
                                    { dbPrepFileSize = 0; }
                                    else
                                    { dbPrepFileSize = DeleteReader.GetDouble(DeleteReader.GetOrdinal("PrepSize")); }

                                    // read a patch (delete) number
                                    // from the Patch column in the Catalog Table
                                    long lPatchNumber;

                                    // A null Patch becomes 0. Otherwise the value is read as a
                                    // 32-bit integer and widened into a long.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("Patch")) == System.DBNull.Value)
                                    { lPatchNumber = 0; }
                                    else
                                    { lPatchNumber = DeleteReader.GetInt32(DeleteReader.GetOrdinal("Patch")); }

                                    // A null Plugin becomes an empty string.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("Plugin")) == System.DBNull.Value)
                                    { sPlugin = ""; }
                                    else
                                    { sPlugin = DeleteReader.GetString(DeleteReader.GetOrdinal("Plugin")); }

                                    // A null FullPFolder becomes an empty string before it is
                                    // copied onto the item.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("FullPFolder")) == System.DBNull.Value)
                                    { FullPFolder = ""; }
                                    else { FullPFolder = DeleteReader.GetString(DeleteReader.GetOrdinal("FullPFolder")); }
                                    // A null PatchName gives sPatchFullName null. A non-empty name
                                    // is joined to getPatchRefPath() through AppendBS, so the
                                    // folder and the file name are separated correctly.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("PatchName")) == System.DBNull.Value)
                                    { sPatchFullName = null; }
                                    else
                                    {
                                        sDelPatchflName = DeleteReader.GetString(DeleteReader.GetOrdinal("PatchName"));
                                        if (!string.IsNullOrEmpty(sDelPatchflName))
                                        {
                                            sPatchFullName = RBrestoreUI.AppendBS(getPatchRefPath()) + sDelPatchflName;
                                        }

                                        // The full patch path is logged only when the PatchName
                                        // column is not null.
                                        Manager.WriteLog("AddMarkedFilestoRestore :" + sPatchFullName);
                                    }

                                    // we check if patch actually exist
                                    if (sPatchFullName != null && File.Exists(sPatchFullName))
                                    {
                                        // File.Exists returns false, rather than throwing, for a
                                        // missing or malformed path. Only a patch file that exists
                                        // on disk sets this flag.
                                        bhasDelPatchItem = true;
                                    }

                                    // Arguments are passed by position, so their order must match
                                    // the cRestore constructor exactly. clsFileName is passed
                                    // twice, and the fixed "", false and "" values go into
                                    // positions 17 to 19.
                                    RestoreItem = new cRestore(lngID, clsFileName
                                        , Ext, sSubFolder, lngSetNameID, dtDateStamp, sAttr
                                        , clsFileName, intStoreMethod, sStoreName, iEncMethod,
                                        sPlugin, FileName, dbOrigFileSize, dbPrepFileSize
                                        , lPatchNumber, "", false, "", strPatchNameList, longpathid);

                                    // These four properties are set after construction because the
                                    // constructor does not take them.
                                    RestoreItem.bPathID = bLongPath;
                                    RestoreItem.FullPFolder = FullPFolder;
                                    RestoreItem.PatchName = sPatchFullName;

                                    RestoreItem.bPatchExists = bhasDelPatchItem;

                                    // The item is added to the list as soon as its row is read. If
                                    // a later row throws, items already added stay in the list.
                                    RBrestoreUI.AddItemToRestore(RestoreItem);   //add it to the UI list
                                    lngDeleteRowCount++;

                                }//while

                                // The reader is closed before the connection. An Access connection
                                // cannot run another command while a reader is open on it.
                                DeleteReader.Close();
                            }

                            //close access connection
                            oleDB.Close();

                        }//if (DeleteReader != null)

                    }//if (Manager.DBType == 0)                    
                    else if (Manager.DBType == 1) // sql server
                    {
                        // The SQL Server branch repeats the Access branch step by step, using the
                        // sqlConn field and SqlDataReader. A change to one branch should be made
                        // in the other as well.
                        SqlDataReader DeleteReader;
                        SqlCommand docommand = new SqlCommand();

                        RBrestoreUI.setTempPathParams(getRefPath(), "");

                        docommand.Connection = sqlConn;
                        // This uses the same filter and ordering as the Access query, so both
                        // database types produce the list in the same order.
                        docommand.CommandText = "SELECT * From [Catalog] Where [Delete]=-1 Order By [DateStamp] DESC";

                        Manager.WriteLog("QUERY - " + docommand.CommandText);

                        // The reader runs on the field sqlConn that InitiateConnection opened.
                        // With MultipleActiveResultSets on, other readers could share that
                        // connection.
                        DeleteReader = docommand.ExecuteReader();
                        if (DeleteReader != null)
                        {
                            if (DeleteReader.HasRows)
                            {

                                while (DeleteReader.Read())
                                {
                                    // ID must be a 32-bit integer column here as well, and it is
                                    // widened into a long.
                                    lngID = DeleteReader.GetInt32(DeleteReader.GetOrdinal("ID"));

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("LongPathID")) == System.DBNull.Value)
                                    { bLongPath = false; }
                                    else { bLongPath = true; longpathid = DeleteReader.GetInt32(DeleteReader.GetOrdinal("LongPathID")); }
                                    clsFileName = DeleteReader.GetString(DeleteReader.GetOrdinal("Filename"));

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("File")) == System.DBNull.Value)
                                    {
                                        FileName = clsFileName;
                                    }
                                    else
                                    {
                                        FileName = DeleteReader.GetString(DeleteReader.GetOrdinal("File"));
                                    }					

                                    // As in the Access branch, a null BackupLocation makes
                                    // GetString throw and stops the loop.
                                    strPatchNameList = DeleteReader.GetString(DeleteReader.GetOrdinal("BackupLocation"));
                                    // LpathID overwrites the longpathid value taken from
                                    // LongPathID, so the cRestore receives LpathID.
                                    longpathid = DeleteReader.GetInt32(DeleteReader.GetOrdinal("LpathID"));									

                                    Ext = DeleteReader.GetString(DeleteReader.GetOrdinal("Extension"));
                                    lngSetNameID = DeleteReader.GetInt32(DeleteReader.GetOrdinal("SetNameID"));
                                    dtDateStamp = DeleteReader.GetDateTime(DeleteReader.GetOrdinal("DateStamp"));
                                    sAttr = RBrestoreUI.DecryptString(DeleteReader.GetString(DeleteReader.GetOrdinal("Attributes")));

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                                    { intStoreMethod = 0; }
                                    else
                                    { intStoreMethod = DeleteReader.GetInt32(DeleteReader.GetOrdinal("StoreMethod")); }


                                    // This uses the same store name rule as Access. For example,
                                    // "a" with extension "txt" gives "a.txt" when the store method
                                    // is 0 or null.
                                    if (intStoreMethod == 0)//old , physical catalog
                                    { sStoreName = DeleteReader.GetString(DeleteReader.GetOrdinal("Filename")) + "." + Ext; }
                                    else
                                    {
                                        sStoreName = DeleteReader.GetString(DeleteReader.GetOrdinal("StoreName"));
                                    }

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                                    { iEncMethod = 0; }
                                    else
                                    { iEncMethod = DeleteReader.GetInt32(DeleteReader.GetOrdinal("EncryptMethod")); }


                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("SubFolder")) == System.DBNull.Value)
                                    { sSubFolder = ""; }
                                    else
                                    { sSubFolder = DeleteReader.GetString(DeleteReader.GetOrdinal("SubFolder")); }

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("OrigSize")) == System.DBNull.Value)
                                    { dbOrigFileSize = 0; }
                                    else
                                    { dbOrigFileSize = DeleteReader.GetDouble(DeleteReader.GetOrdinal("OrigSize")); }

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("PrepSize")) == System.DBNull.Value)
                                    { dbPrepFileSize = 0; }
                                    else
                                    { dbPrepFileSize = DeleteReader.GetDouble(DeleteReader.GetOrdinal("PrepSize")); }

                                    // read a patch (delete) number
                                    // from the Patch column in the Catalog Table

                                    long lPatchNumber;

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("Patch")) == System.DBNull.Value)
                                    { lPatchNumber = 0; }
                                    else
                                    { lPatchNumber = DeleteReader.GetInt32(DeleteReader.GetOrdinal("Patch")); }

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("Plugin")) == System.DBNull.Value)
                                    { sPlugin = ""; }
                                    else
                                    { sPlugin = DeleteReader.GetString(DeleteReader.GetOrdinal("Plugin")); }

                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("FullPFolder")) == System.DBNull.Value)
                                    { FullPFolder = ""; }
                                    else { FullPFolder = DeleteReader.GetString(DeleteReader.GetOrdinal("FullPFolder")); }
                                    // A null PatchName gives a null full patch name. Unlike the
                                    // Access branch, nothing is logged for a patch name that is
                                    // present.
                                    if (DeleteReader.GetValue(DeleteReader.GetOrdinal("PatchName")) == System.DBNull.Value)
                                    { sPatchFullName = null; }
                                    else
                                    {
                                        sDelPatchflName = DeleteReader.GetString(DeleteReader.GetOrdinal("PatchName"));
                                        if (sDelPatchflName != null || sDelPatchflName != "" || sDelPatchflName != " ")
                                        {
                                            sPatchFullName = RBrestoreUI.AppendBS(getPatchRefPath()) + sDelPatchflName;
                                        }
                                    }

                                    // we check if patch actually exist
                                    if (sPatchFullName != null && File.Exists(sPatchFullName))
                                    {
                                        bhasDelPatchItem = true;
                                    }

                                    // This call has the same positional argument list as the
                                    // Access branch, so it must be kept in step with the cRestore
                                    // constructor.
                                    RestoreItem = new cRestore(lngID, clsFileName
                                        , Ext, sSubFolder, lngSetNameID, dtDateStamp, sAttr
                                        , clsFileName, intStoreMethod, sStoreName, iEncMethod,
                                        sPlugin, FileName, dbOrigFileSize, dbPrepFileSize
                                        , lPatchNumber, "", false, "", strPatchNameList, longpathid);

                                    RestoreItem.bPathID = bLongPath;
                                    RestoreItem.FullPFolder = FullPFolder;
                                    RestoreItem.PatchName = sPatchFullName;
                                    RestoreItem.bPatchExists = bhasDelPatchItem;

                                    // Each row is handed to RBrestoreUI as soon as it is built, in
                                    // DateStamp DESC order.
                                    RBrestoreUI.AddItemToRestore(RestoreItem);   //add it to the UI list
                                    lngDeleteRowCount++;
                                }//while

                                // The reader is closed before the connection so that the
                                // connection can be shut down cleanly.
                                DeleteReader.Close();
                            }//if

                            //close SQL connection
                            sqlConn.Close();
                        }//if

                    }

                }//try
                catch (Exception ex)
                {
                    // A failure on any row ends the whole run. Items added before that row stay in
                    // the list, and the count is lost.
                    Manager.WriteLog("ERROR in AddMarkedFilestoRestore() - " + ex.Message);
                }//catch
        }
        #endregion

        // only digits, commas and blanks may be placed into the long path queries
        private static bool IsIdList(string ids)
        {
            // Null passes this check, and so does an empty string because the loop never runs.
            // Callers use their own "" checks to decide which query to build.
            if (ids == null)
                return true;
            foreach (char ch in ids)
            {
                // Each character is tested. For example, "12, 15,7" passes, while "1;2" fails at
                // the ';'.
                if ((ch < '0' || ch > '9') && ch != ',' && ch != ' ')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the dsLongPaths field with the rows whose LPathID is greater than 0, joined to
        /// LongPaths256. The rows can be filtered by a set id, by a comma-separated list of catalog
        /// ids, or by both. Both arguments are placed into the SQL text as plain strings after
        /// IsIdList checks them, and an empty string means no filter. Errors are logged, not
        /// thrown.
        /// </summary>
        private void GetLongPaths(string lngSetID, string lngCatID)
        {
            Manager.WriteLog("CALLING GetLongPaths()...");
            string GetLongPathsQuery = "";

            try
            {

                Manager.WriteLog("QUERY - " + GetLongPathsQuery);
                // The field is replaced with an empty table before validation, so an invalid id or
                // a failed query leaves no rows behind from a previous call.
                dsLongPaths = new DataTable();

                // Rejected ids stop the method before any SQL is built, leaving dsLongPaths empty.
                if (!IsIdList(lngSetID) || !IsIdList(lngCatID))
                {
                    Manager.WriteLog("ERROR in GetLongPaths() - invalid set or catalog id");
                    return;
                }

                // The two empty checks choose one of four query shapes. For example, set "3" with
                // catalog "10,11" gives "...Cat.LPathID > 0 And Cat.SetNameID = 3 And Cat.ID in
                // (10,11)".
                if (lngSetID == "")
                {
                    if (lngCatID == "")
                    {
                        // With no filters, this shape returns every catalog row that has a
                        // positive LPathID.
                        GetLongPathsQuery = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog]" +
                                            " Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID" +
                                            " Where Cat.LPathID > 0";
                    }
                    else
                    {
                        // This shape filters by catalog id only. lngCatID is placed inside the IN
                        // list exactly as given, for example "5,9" gives "in (5,9)".
                        GetLongPathsQuery = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.ID in (" + lngCatID + ")";
                    }
                }
                else
                {
                    if (lngCatID == "")
                    {
                        // This shape filters by set only. lngSetID must be a single number for
                        // "SetNameID =" to be valid SQL.
                        GetLongPathsQuery = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.SetNameID = " + lngSetID;
                    }
                    else
                    {
                        // This shape combines both filters with And, so a row must belong to the
                        // set and appear in the id list.
                        GetLongPathsQuery = "Select Cat.LPathID, SourceFolder, SourceFile, DestFolder, DestFile, [File], StoreName, SubFolder, Cat.ID from [Catalog] Cat INNER JOIN LongPaths256 LP On Cat.LPathID = LP.LPathID Where Cat.LPathID > 0 And Cat.SetNameID = " + lngSetID + " And Cat.ID in (" + lngCatID + ")";
                    }
                }

                // Each call opens its own connection from _ConnString, so the method works whether
                // or not the field connections are open.
                if (Manager.DBType == 0)
                {
                    try
                    {
                        using (OleDbConnection oleDB = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myDeleteCommand = new OleDbCommand(GetLongPathsQuery, oleDB);

                            oleDB.Open();
                            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
                            myAdapter.SelectCommand = myDeleteCommand;
                            // Filling a new DataTable directly loads the rows into dsLongPaths
                            // without creating a DataSet.
                            myAdapter.Fill(dsLongPaths);

                            oleDB.Close();
                            myAdapter = null;
                            myDeleteCommand = null;

                            // The row count is logged only for Access. The SQL Server branch logs
                            // nothing on success.
                            Manager.WriteLog(dsLongPaths.Rows.Count.ToString());
                        }
                    }//try
                    catch (Exception ex)
                    {
                        Manager.WriteLog("ERROR in GetLongPaths() - " + ex.Message.ToString());
                    }//catch
                }//if
                else if (Manager.DBType == 1)
                {
                    try
                    {
                        using (SqlConnection sqlConn = new SqlConnection(_ConnString))
                        {
                            SqlCommand myDeleteCommand = new SqlCommand(GetLongPathsQuery, sqlConn);

                            sqlConn.Open();
                            SqlDataAdapter myAdapter = new SqlDataAdapter();
                            myAdapter.SelectCommand = myDeleteCommand;
                            // The SQL Server path fills the same field table, so callers read
                            // dsLongPaths the same way for either database.
                            myAdapter.Fill(dsLongPaths);

                            sqlConn.Close();
                            myAdapter = null;
                            myDeleteCommand = null;
                        }
                    }//try
                    catch (Exception ex)
                    {
                        Manager.WriteLog("ERROR in GetLongPaths() - " + ex.Message.ToString());
                    }//catch 
                }
            }
            catch (Exception ex)
            {
                // This outer catch receives errors raised outside the per-database try blocks,
                // such as from validation or query building.
                Manager.WriteLog("ERROR in GetLongPaths() - " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Get the long path and file name of a catalog item.
        /// </summary>
        /// <param name="CatID">Catalog id of the item</param>
        /// <returns>Database records that meet the search criteria.</returns>
        private DataTable GetLongPathFile(long CatID)
        {
            // CatID is a long, so only digits, and possibly a minus sign, can reach the SQL text.
            // This query joins LONGPATHS on C.LongPathID = L.PathID, not LongPaths256. For
            // example, CatID 42 gives "...WHERE C.ID =42".
            string GetLongPathFile = "SELECT L.[LongPath],C.[File] FROM LONGPATHS L  Inner JOIN  [CATALOG] C ON C.LongPathID = L.PathID WHERE C.ID =" + CatID;
            Manager.WriteLog("GetLongPathFile Query - " + GetLongPathFile);

            // A fresh table is returned on every call. It is empty when nothing matches, when the
            // query fails, or when DBType is neither 0 nor 1.
            DataTable dtLongPaths = new DataTable();
            try//both db type
            {
                if (Manager.DBType == 0)
                {
                    try
                    {
                        using (OleDbConnection oleDB = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myDeleteCommand = new OleDbCommand(GetLongPathFile, oleDB);

                            oleDB.Open();
                            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
                            myAdapter.SelectCommand = myDeleteCommand;
                            // One row is expected per matching catalog id, holding LongPath and
                            // File in that column order.
                            myAdapter.Fill(dtLongPaths);

                            //clean up
                            oleDB.Close();
                            myAdapter = null;
                            myDeleteCommand = null;
                        }
                    }//try
                    catch (Exception ex)
                    {
                        Manager.WriteLog("ERROR in GetLongPathFile() - " + ex.Message.ToString());
                    }//catch
                }//if
                else if (Manager.DBType == 1)
                {
                    try
                    {
                        using (SqlConnection sqlConn = new SqlConnection(_ConnString))
                        {
                            SqlCommand myDeleteCommand = new SqlCommand(GetLongPathFile, sqlConn);

                            sqlConn.Open();
                            SqlDataAdapter myAdapter = new SqlDataAdapter();
                            myAdapter.SelectCommand = myDeleteCommand;
                            // The SQL Server path returns the same two columns, so callers do not
                            // need to know which database type is in use.
                            myAdapter.Fill(dtLongPaths);

                            //clean up
                            sqlConn.Close();
                            myAdapter = null;
                            myDeleteCommand = null;
                        }
                    }//try
                    catch (Exception ex)
                    {
                        Manager.WriteLog("ERROR in GetLongPathFile() - " + ex.Message.ToString());
                    }//catch 
                }
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace. Query errors never reach it, because
                // the inner catches log and swallow them.
                throw;
            }
            // The caller should check Rows.Count before reading LongPath or File.
            return dtLongPaths;
        }

    }//rbDeleteControl
}
