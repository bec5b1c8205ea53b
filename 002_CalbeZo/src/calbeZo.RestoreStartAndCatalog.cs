/*
 * Keeps a restore form's catalogue and its backing database in step, using an Access file through
 * OLE DB when Manager.DBType is 0 or SQL Server through SqlClient when it is 1. The tick handler
 * sets or clears a row's Restore flag, and the restore-start handler reads the transfer
 * preferences, decrypts them and passes them with the reference paths to NGrestoreUI.
 * InitiateConnection copies Manager's settings into this form's fields, builds _ConnString and
 * opens the shared oleDB or sqlConn that both handlers reuse. The query helpers for backup
 * location, backup dates, marked-file reset and set names each open their own short-lived
 * connection from _ConnString instead of the shared one. Errors are logged or swallowed and
 * replaced by fallback values, so none of these methods throws to its caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Text;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region "Initialization"

        #region eventHanlders

        /// <summary>
        /// Handles a catalogue row being ticked or unticked. Ticking sets its Restore flag;
        /// unticking clears it through ResetMarkedFile. Any failure is logged or swallowed, so the
        /// UI never sees an exception from here.
        /// </summary>
        private void RBrestoreUI_Checked(object sender, Restore.UIControls.FileIDEventArgs e)
        {
            Restore.UIControls.Manager.WriteLog("CALLING RBrestoreUI_Checked()...");            
            Int64 intFileID ;
            string strSQL = "";

            try 
	        {
                intFileID = e.FileID;

                // File IDs of zero or below are ignored, so no catalogue row is touched for them.
                if (intFileID  > 0) 
	            {
                    // e.Checked carries the new tick state of the row named by e.FileID.
                    if (e.Checked == true) 
	                {
                        // While a restore is being resumed, ticking changes nothing in the
                        // database, but unticking still clears the flag below.
                        if (!Restore.UIControls.Manager.ResumeRestore) 
	                    {
                            // -1 is the value Access stores for a true Yes/No field, so the same
                            // marker is written for both database types.
                            strSQL = "UPDATE [Catalog] Set [Restore]=-1 Where [ID]=" + intFileID;
                            Restore.UIControls.Manager.WriteLog("QUERY - " + strSQL);
	                    
                            // DBType 0 takes the OLE DB path and 1 the SqlClient path; any other
                            // value builds the query and logs it but writes nothing.
                            if (Restore.UIControls.Manager.DBType == 0) 
	                        {
                                OleDbCommand cmdSql = new OleDbCommand();
	                            try 
	                            {
                                    // The connection is rebuilt both when it was never made and
                                    // when it has been closed, for example by an earlier error
                                    // handler.
                                    if (oleDB == null)
                                    {
                                        InitiateConnection();
                                    }

                                    if (oleDB.State != ConnectionState.Open)
                                    {
                                        InitiateConnection();
                                    }
                                    
                                    // The update runs on the shared connection, which is left open
                                    // afterwards so the next handler can reuse it without
                                    // reconnecting.
                                    cmdSql.Connection = oleDB;
                                    cmdSql.CommandText = strSQL;
                                    cmdSql.ExecuteNonQuery();
	                            }
	                            catch (Exception ex)
	                            {
                                    // After a failed update the shared connection is closed, so
                                    // the State check on the next call triggers InitiateConnection
                                    // again.
                                    oleDB.Close();
                                    cmdSql = null;
                                    Restore.UIControls.Manager.WriteLog("Error in RBrestoreUI_Checked() - " + ex.Message.ToString());					
	                            }
	                        }
	                        else if (Restore.UIControls.Manager.DBType == 1)    
	                        {
                                SqlCommand cmdSql = new SqlCommand();
	                            
	                            try
	                            {

                                    if (sqlConn == null)
                                    {
                                        InitiateConnection();
                                    }

                                    if (sqlConn.State != ConnectionState.Open)
                                    {
                                        InitiateConnection();
                                    }
                                    
                                    // Same sequence as the OLE DB branch, with sqlConn as the
                                    // shared connection.
                                    cmdSql.Connection = sqlConn;
                                    cmdSql.CommandText = strSQL;
                                    cmdSql.ExecuteNonQuery();

	                            }
	                            catch (Exception ex)
	                            {
                                    // Closing sqlConn here makes the next caller rebuild it
                                    // through the State check.
                                    sqlConn.Close();
                                    cmdSql = null;	                            
                                    Restore.UIControls.Manager.WriteLog("Error in RBrestoreUI_Checked() - " + ex.Message.ToString());					
	                            }
	                        }
	                    }
	                }
                    else 
	                {
                        // Unticking takes the ResetMarkedFile path, which opens its own connection
                        // and also updates the restore-all counters.
                        ResetMarkedFile(intFileID );
	                }
	            }
	        }
	        catch (Exception ex)
	        {
	        }
        }

        /// <summary>
        /// Runs when a restore begins. It starts the progress display and the elapsed-time clock,
        /// then passes the transfer login, the reference paths and the local-transfer choice to
        /// NGrestoreUI.
        /// </summary>
        private void RBrestoreUI_RestoreStarted(object sender, EventArgs e) {

            // In Marquee style the bar animates on its own, so Minimum, Maximum and Value only
            // matter if the style is later switched back.
            tsProgressBar.Style = ProgressBarStyle.Marquee;
            tsProgressBar.Minimum = 0; 
            tsProgressBar.Maximum = 100; 
            tsProgressBar.Value = 5;

            // The stopwatch is reset only for batch 0. Later batches resume it, so the elapsed
            // time covers the whole run rather than one batch.
            if (Restore.UIControls.Manager.ENH_Current_Batch == 0) {
                NGrestoreUI.swElapsed.Reset();
            }

            NGrestoreUI.swElapsed.Start(); 

            tsProgressBar.Enabled = true;

            Restore.UIControls.Manager.WriteLog("CALLING RBrestoreUI_RestoreStarted()...");
            // The initial true is always overwritten by the LocalTransfer lookup below.
            bool bLocalTransfer = true;
            string strLocalPath = "";
            string strPatchPath = "";

            // Only the "LocalTransfer" lookup decides bLocalTransfer. The result of the "CS"
            // lookup is not used; only its path is kept.
            bLocalTransfer = GetLocalBackupPath(ref strLocalPath, "LocalTransfer");
            GetLocalBackupPath(ref strPatchPath, "CS");

            // Preferences is read without a filter, and only the first row returned is used.
            string strSQL = "SELECT FTPLogin, FTPPassword, ServerURL, FTPPort, Authentication FROM Preferences";
            
            Restore.UIControls.Manager.WriteLog("QUERY - " + strSQL);

            if (Restore.UIControls.Manager.DBType == 0)
            {
                // The OLE DB and SqlClient branches run the same steps; only the connection types,
                // the timeout and the restore-all flag checked on failure differ.
                OleDbCommand cmdSql = new OleDbCommand();

                try
                {
                    if (oleDB == null)
                    {
                        InitiateConnection();
                    }

                    if (oleDB.State != ConnectionState.Open)
                    {
                        InitiateConnection();
                    }
                    
                    
                    cmdSql.Connection = oleDB;
                    cmdSql.CommandText = strSQL;
                    // The reader stays open on the shared connection while getPatchRefPath and
                    // getRefPath run. getRefPath uses a separate connection built from
                    // _ConnString.
                    OleDbDataReader drSql = cmdSql.ExecuteReader();

                    // With no Preferences row, FTPParameters is not called for this start, and the
                    // reference path lookups are skipped as well.
                    if (drSql.Read())
                    {
                        // Login, password, server URL and authentication are stored encrypted and
                        // are decrypted here. The port is read as plain text.
                        string strFTPLogin = NGrestoreUI.DecryptString(drSql.GetString(0));
                        string strFTPPassword = NGrestoreUI.DecryptString(drSql.GetString(1));
                        string strFTPURL = NGrestoreUI.DecryptString(drSql.GetString(2));
                        string strFTPPort = drSql.GetString(3);
                        string strAuthentication = NGrestoreUI.DecryptString(drSql.GetString(4));

                        // Both reference paths are looked up only after a preferences row has been
                        // read, and they are passed to FTPParameters together with the decrypted
                        // login data.
                        string strPatchRefPath = getPatchRefPath();
                        string strRefPath = getRefPath();

                        NGrestoreUI.FTPParameters(strFTPLogin, strFTPPassword, strFTPURL, strFTPPort, strAuthentication, strRefPath, strPatchRefPath, bLocalTransfer, strLocalPath);
                    }
                    // The shared connection is closed after a successful read, so the next caller
                    // has to reopen it through InitiateConnection.
                    oleDB.Close();

                }
                catch (Exception ex)
                {
                    Restore.UIControls.Manager.WriteLog("Error in RBrestoreUI_RestoreStarted(ole) - " + ex.Message.ToString());
                    // On failure the connection object is disposed. In restore-all mode the run
                    // continues through process_Million_Data without the transfer parameters from
                    // this read.
                    if (oleDB != null)
                    {
                        oleDB.Dispose();
                    }
                    cmdSql = null;
                    if (Restore.UIControls.Manager.IsRestoreAll)
                    {
                        // process_Million_Data receives this form and the original event arguments
                        // as its sender and e.
                        process_Million_Data(this, e);
                    }
                }
            }
            else if (Restore.UIControls.Manager.DBType == 1)
            {
                // Mirrors the OLE DB branch for SQL Server.
                SqlCommand cmdSql = new SqlCommand();

                try
                {
                   if (sqlConn == null)
                    {
                        InitiateConnection();
                    }

                    if (sqlConn.State != ConnectionState.Open)
                    {
                        InitiateConnection();
                    }
                    
                    cmdSql.Connection = sqlConn;
                    cmdSql.CommandText = strSQL;
                    // A CommandTimeout of 0 means ADO.NET waits for the query indefinitely.
                    cmdSql.CommandTimeout = 0;
                    SqlDataReader drSql = cmdSql.ExecuteReader();

                    // As above, a missing Preferences row means FTPParameters is not called.
                    if (drSql.Read())
                    {
                        string strFTPLogin = NGrestoreUI.DecryptString(drSql.GetString(0));
                        string strFTPPassword = NGrestoreUI.DecryptString(drSql.GetString(1));
                        string strFTPURL = NGrestoreUI.DecryptString(drSql.GetString(2));
                        string strFTPPort = drSql.GetString(3);
                        string strAuthentication = NGrestoreUI.DecryptString(drSql.GetString(4));

                        string strPatchRefPath = getPatchRefPath();
                        string strRefPath = getRefPath();

                        NGrestoreUI.FTPParameters(strFTPLogin, strFTPPassword, strFTPURL, strFTPPort, strAuthentication, strRefPath, strPatchRefPath, bLocalTransfer, strLocalPath);
                    }
                    // Closing sqlConn here means later handlers reconnect through
                    // InitiateConnection.
                    sqlConn.Close();

                }
                catch (Exception ex)
                {
                    Restore.UIControls.Manager.WriteLog("Error in RBrestoreUI_RestoreStarted(sql) - " + ex.Message.ToString());
                    if (sqlConn != null)
                    {
                        sqlConn.Dispose();
                    }
                    cmdSql = null;
                    // The SQL Server branch checks ENH_RestoreAll, while the Access branch above
                    // checks IsRestoreAll.
                    if (Restore.UIControls.Manager.ENH_RestoreAll)
                    {
                        process_Million_Data(this, e);
                    }
                }
            }

            // Batch mode is switched on for every start that is not a restore-all start.
            if (!Restore.UIControls.Manager.Start_RestoreAll)
            {
                Restore.UIControls.Manager.ENH_Batch = true;
            }   
        }

        #endregion

        #region Database Section

        //Initiate Connection to Backup
        private void InitiateConnection()
        {                         
	        // Copies the connection settings from Manager into this form's fields, builds
	        // _ConnString, publishes it back to Manager and opens either oleDB or sqlConn. Every
	        // failure is only logged, so the connection field can stay null or closed afterwards.
	        try
	        {
                Restore.UIControls.Manager.WriteLog("CALLING InitiateConnection(Ctrl)...");
	        
		        try
		        {
                    // These fields are refreshed from Manager on every call, so getConnection and
                    // getSQLConnection later build strings from the current settings.
                    intDBType = Restore.UIControls.Manager.DBType;

                    sDBServer = Restore.UIControls.Manager.DBServer;
                    sDBDatabase = Restore.UIControls.Manager.DBName;
                    sDBUser = Restore.UIControls.Manager.DBUser;
                    sDBPass = Restore.UIControls.Manager.DBPass;

                    _DBPath = Restore.UIControls.Manager.DBPath;
                    
			        if (Restore.UIControls.Manager.DBType == 1)
			        {
                        Restore.UIControls.Manager.WriteLog("STEP 1");
                        Restore.UIControls.Manager.WriteLog("sDBServer - " + sDBServer);
                        Restore.UIControls.Manager.WriteLog("sDBDatabase - " + sDBDatabase);

                        // Only the user name is written to the log; the password is always logged
                        // as a fixed mask.
                        if (Restore.UIControls.Manager.DBUser != "")
			            {
                            Restore.UIControls.Manager.WriteLog("sDBUser - " + sDBUser);
                            Restore.UIControls.Manager.WriteLog("sDBPass - ********");
			            }
                        
                        // Windows authentication is the default. The string is replaced by a SQL
                        // login only when a user name is set. Connect Timeout=0 makes the
                        // connection attempt wait without limit.
                        _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connect Timeout=0;";
                    
					    if (!String.IsNullOrEmpty(sDBUser))
					    {
                            _ConnString = "Data Source=" + sDBServer + ";user id=" + sDBUser + ";password=" + sDBPass + ";Initial Catalog=" + sDBDatabase + ";MultipleActiveResultSets=true;Connect Timeout=0;";
					    }
				    }
				    else 
				    {
                        // Every DBType other than 1 reaches this branch, but only type 0 gets a
                        // connection string here; for any other value _ConnString keeps whatever
                        // it held before.
                        Restore.UIControls.Manager.WriteLog("STEP 2 - (DBPath) - " + _DBPath);
                        // With no database path configured, the Access file at the fixed install
                        // location is used.
                        if (_DBPath == null)
                        {
                            _DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                        }

                        if (intDBType == 0)
                        {
                            _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                        }
                    }
				}
		        catch (Exception ex)
		        {
                    Restore.UIControls.Manager.WriteLog("STEP 3");
                    Restore.UIControls.Manager.WriteLog("Error - " + ex.Message.ToString());
                }

                Restore.UIControls.Manager.WriteLog("STEP 4 - (DBType) - " + Restore.UIControls.Manager.DBType.ToString());
                // Any DBType other than 0 is logged as SQL Server, although only type 1 opens a
                // SqlConnection below.
                if (Restore.UIControls.Manager.DBType.ToString() == "0")
                {
                    Restore.UIControls.Manager.WriteLog("DBType : MSAccess", 4);
                }
                else
                {
                    Restore.UIControls.Manager.WriteLog("DBType : SQLServer", 4);
                }
               
                // This second fallback covers an exception in the block above that left
                // _ConnString unset. Only the Access type gets a string here.
                if (_ConnString == null)
                {
                    // _DBPath and intDBType keep the values set before the exception, so this
                    // repeats the Access fallback from the branch above.
                    if (_DBPath == null)
                    {
                        _DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                    }

                    if (intDBType == 0)
                    {
                        _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                    }
                }

                // Manager.ConnString receives _ConnString even if it is still null. In that case
                // the masking expression below throws, the outer catch logs it, and no connection
                // is opened.
                Restore.UIControls.Manager.ConnString = _ConnString;
                // The password is masked by plain text replacement. When no password is set, the
                // whole connection string is logged as it is.
                Restore.UIControls.Manager.WriteLog("STEP 4 - (ConnString) - " + (String.IsNullOrEmpty(sDBPass) ? _ConnString.ToString() : _ConnString.Replace(sDBPass, "********")));

                if (Restore.UIControls.Manager.DBType == 0)
                {
                    // Each call assigns a new connection object to oleDB and opens it, so callers
                    // decide when to call again by checking the field for null and its State.
                    oleDB = new OleDbConnection(_ConnString);
                    oleDB.Open();
                    Restore.UIControls.Manager.WriteLog("STEP 5 - OLEDB opened.");
                }
                else if (Restore.UIControls.Manager.DBType == 1)
                {
                    sqlConn = new SqlConnection(_ConnString);
                    sqlConn.Open();
                    Restore.UIControls.Manager.WriteLog("STEP 5 - SQLDB opened.");
                }

            }

	        catch (Exception ex)
	        {
                // Opening errors are logged at level 0 and not rethrown, so after a failure oleDB
                // or sqlConn may be null or closed when the caller continues.
                Restore.UIControls.Manager.WriteLog("Error --- " + ex.Message, 0);
	        }
        }

        //Get OleDB Connection to Backup
        private OleDbConnection getConnection()
        {
            // Returns a newly opened OleDbConnection that the caller owns and must close, or null
            // if building or opening fails. _ConnString is built here only while it is null; any
            // string already set, including one built by InitiateConnection, is reused unchanged.
            try
            {
                if (_ConnString == null)
                {
                    // Uses the same default Access path as InitiateConnection when no database
                    // path is known.
                    if (_DBPath == null) 
                    {
                        _DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                    }

                    // The choice follows the intDBType field, which InitiateConnection copies from
                    // Manager.DBType, rather than reading Manager directly.
                    if (intDBType == 0)
                    {
                        _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                    }
                    else if (intDBType == 1)
                    {
                        
                        // An empty or null user name selects Windows authentication; otherwise the
                        // SQL login and password are embedded.
                        if (sDBUser != null && sDBUser != "")
                        {
                            _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";User ID=" + sDBUser + ";Password=" + sDBPass + ";MultipleActiveResultSets=true;Connection Timeout=0;";
                        }
                        else
                        {
                            _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connection Timeout=0;";
                        }
                    }
                }

                OleDbConnection oleCon = new OleDbConnection(_ConnString);
                oleCon.Open();
                return oleCon;
            }
            catch (Exception)
            {
               return null;
            }
        }

        //Get SQL Connection to Backup
        private SqlConnection getSQLConnection()
        {
            // Works like getConnection but returns an opened SqlConnection, or null on any
            // failure. An existing _ConnString is reused as it is, and a new one is built only
            // while it is null.
            try
            {
                if (_ConnString == null)
                {
                    // A non-empty user name puts the SQL login and password into the string;
                    // otherwise Windows authentication is requested.
                    if (sDBUser != null && sDBUser != "")
                    {
                        _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";User ID=" + sDBUser + ";Password=" + sDBPass + ";";
                    }
                    else
                    {
                        _ConnString = "Provider=SQLOLEDB;Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;";
                    }
                }

                SqlConnection oleCon = new SqlConnection(_ConnString);
                oleCon.Open();
                return oleCon;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
       
        //Delete View for Millions of files

        //Select Backup Set ID based on Set Name

        //Select Backup Reference Path for Database
        
        //Select BackupLoc for Database
        private string getBackupLoc() 
        {
            // Reads BackupLoc from Schedules on a connection of its own built from _ConnString, so
            // the shared oleDB and sqlConn are not touched.
            Restore.UIControls.Manager.WriteLog("CALLING getBackupLoc()...");

	         string strRef = null;
	         string sQuery = "";

            // The query has no filter and the loop below overwrites strRef for each row, so with
            // three schedules the value of the third row read is returned, and with none the
            // result stays null.
            sQuery = "Select BackupLoc FROM Schedules ";
            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);
        
            try
            {
                if (Restore.UIControls.Manager.DBType == 0) 
                {
                    try  
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            OleDbDataReader odr = cmd.ExecuteReader(); 
                        
                            while (odr.Read()) 
                            { 
                                // A NULL BackupLoc makes GetString throw, which lands in the catch
                                // below and returns the fixed fallback folder.
                                strRef = odr.GetString(0); 
                            } 

                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 


                        }
                    }
			        catch (Exception ex)
			        {
                        // Any failure to connect, query or read replaces the result with this
                        // fixed fallback folder.
                        strRef = @"C:\LANRERO\";
                        Restore.UIControls.Manager.WriteLog("Error in getBackupLoc() - " + ex.Message.ToString());					
                    }
                }

	
            else if (Restore.UIControls.Manager.DBType == 1) 
	        {    
                try  
                { 
                    using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                    { 
                        SqlCommand cmd = new SqlCommand(sQuery, oleCon); 
                        oleCon.Open(); 
                        SqlDataReader odr = cmd.ExecuteReader(); 
            
                        while (odr.Read()) 
                        { 
                            strRef = odr.GetString(0); 
                        } 

                        odr.Close(); 
                        oleCon.Close(); 
                        odr = null; 
                        cmd = null; 
                    } 
                }
                catch(Exception ex)
                {
                    strRef = @"C:\LANRERO\";
                    Restore.UIControls.Manager.WriteLog("Error in getBackupLoc() - " + ex.Message.ToString());					
                }
    		}
        }
        catch (Exception ex)
        {
		    // The outer handler applies the same fallback folder as the inner ones.
		    strRef = @"C:\LANRERO\";
            Restore.UIControls.Manager.WriteLog("Error in getBackupLoc() - " + ex.Message.ToString());					
        }

        // A DBType other than 0 or 1 skips both branches and returns null.
        return strRef;
    }

        //Select Backup Reference Path for Database    

        //Get Backup Dates
        private DateTime getBackupDate(bool bLeast) 
        {
            // bLeast true asks for the earliest StartTimeStamp and false for the latest DateStamp,
            // so the two cases read different columns of BackupAudit.
            Restore.UIControls.Manager.WriteLog("CALLING getBackupDate()...");

            // strRef starts as the default DateTime and keeps it only if no row is read.
            DateTime strRef = new DateTime();
            string sQuery ="";

            if (bLeast) 
            {
                sQuery = "Select Min(StartTimeStamp) FROM BackupAudit";
            }
            else 
            {
                sQuery = "Select Max(DateStamp) FROM BackupAudit";
            }
            
            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);

            try {
		
                if (Restore.UIControls.Manager.DBType == 0) 
                {
                    try  
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            OleDbDataReader odr = cmd.ExecuteReader(); 
                        
                            // An aggregate always returns one row. On an empty table that row
                            // holds NULL, GetDateTime throws, and the result becomes DateTime.Now.
                            // DateTime.MinValue is returned only if no row is read at all.
                            while (odr.Read()) 
                            { 
                                strRef = odr.GetDateTime(0); 
                            } 
                            
                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in getBackupDate() - " + ex.Message.ToString());					
                        // A failure returns the current local time rather than throwing, so the
                        // caller always gets a usable DateTime.
                        strRef = System.DateTime.Now;
                    }
                }

                else if (Restore.UIControls.Manager.DBType == 1) 
                {    
                    try{ 
                        using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                        { 
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            SqlDataReader odr = cmd.ExecuteReader(); 
            
                            while (odr.Read()) 
                            { 
                                strRef = odr.GetDateTime(0); 
                            } 

                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in getBackupDate() - " + ex.Message.ToString());					
                        strRef = System.DateTime.Now;
                    }
                }
            }

            catch (Exception ex) 
            {
                Restore.UIControls.Manager.WriteLog("Error in getBackupDate() - " + ex.Message.ToString());					
                strRef = System.DateTime.Now;
            }		
            
            // A DBType other than 0 or 1 runs no query and returns the default DateTime.
            return strRef;
        }

        //Reset if a file is Marked
        private bool ResetMarkedFile(Int64 lngFileID) 
        {
            // Clears the Restore flag of one catalogue row on its own connection and reports
            // success, then updates the restore-all counters.
            Restore.UIControls.Manager.WriteLog("CALLING ResetMarkedFile()...");

            bool strRef = false;
            String sQuery = "";

            try
            {
                // lngFileID is a 64-bit integer, so concatenating it adds only digits and an
                // optional minus sign to the statement.
                sQuery = "UPDATE [Catalog] Set [Restore]= 0 Where [ID] = " + lngFileID;
                Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);
               
                if (Restore.UIControls.Manager.DBType == 0) 
                {
                    try  
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            cmd.ExecuteNonQuery(); 
                            // Success means the update ran without error; the affected-row count
                            // is not checked, so an ID that matches no row still returns true.
                            strRef = true; 
                            oleCon.Close(); 
                            cmd = null; 
                        }
                    } 

                    catch (Exception ex)
                    {
                        // A failed open or update returns false, which in restore-all mode counts
                        // the file as not restored.
                        strRef = false;
                    }

                }

                else if (Restore.UIControls.Manager.DBType == 1) 
                {   
                    try  
                    { 
                        using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                        { 
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            cmd.ExecuteNonQuery(); 
                            strRef = true; 
                            oleCon.Close(); 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        strRef = false;
                    }
                }
            }

            catch (Exception ex)
            {
                strRef = false;
            }

            // In restore-all mode every call counts once, either as restored or as not restored,
            // in both the total and the batch counters.
            if (Restore.UIControls.Manager.IsRestoreAll) 
            {
                // For example, three successful calls and one failed call in restore-all mode
                // raise raAllFilesRestored and raAllFilesBatchRestored by 3 each, and
                // raAllFilesNotRestored and raAllFilesNotBatchRestored by 1 each. A DBType other
                // than 0 or 1 also returns false and is counted as not restored.
                if (strRef)
                {
                    Restore.UIControls.Manager.raAllFilesRestored += 1;
                    Restore.UIControls.Manager.raAllFilesBatchRestored += 1;
                }
                else
                {
                    Restore.UIControls.Manager.raAllFilesNotRestored += 1;
                    Restore.UIControls.Manager.raAllFilesNotBatchRestored += 1;
                }
            }
            
            // Outside restore-all mode the result is only returned; RBrestoreUI_Checked ignores
            // it.
            return strRef;
        }

        #endregion

        #endregion

        #region "Context Menu Functions"

        //Select Backup sets from the Database
        private ArrayList getBackupsets() 
        {
            // Returns the backup set names in name order as an ArrayList. It never returns null:
            // after an error it holds whatever rows were read before the failure, which may be
            // none.
            Restore.UIControls.Manager.WriteLog("CALLING getBackupsets()...");

            ArrayList arrBackupSets = new ArrayList();
            string sQuery = "Select [NAME] FROM SetNames ORDER BY [NAME]";

            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);

            try
            {
                if (Restore.UIControls.Manager.DBType == 0) 
                {
                    try  
                    { 
                        // A separate connection from _ConnString is used, so reading set names
                        // does not change the state of the shared connections.
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            OleDbDataReader odr = cmd.ExecuteReader(); 
                        
                            while (odr.Read()) 
                            { 
                                // GetValue keeps the column's own value, so a NULL name is added
                                // as DBNull instead of throwing as GetString would.
                                arrBackupSets.Add(odr.GetValue(0)); 
                            }
                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        }
                    }

                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in getBackupsets() - " + ex.Message.ToString());					
                    }
                }

                else if (Restore.UIControls.Manager.DBType == 1) 
                {    
                    try  
                    { 
                        using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                        { 
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon);
                            // Only the SQL Server command gets an unlimited timeout; the OLE DB
                            // command keeps its default.
                            cmd.CommandTimeout = 0;
                            oleCon.Open(); 
                            SqlDataReader odr = cmd.ExecuteReader(); 
                        
                            while (odr.Read()) 
                            { 
                                arrBackupSets.Add(odr.GetValue(0)); 
                            }

                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in getBackupsets() - " + ex.Message.ToString());					
                    }
                }
            }

            catch (Exception ex)
            {
                Restore.UIControls.Manager.WriteLog("Error in getBackupsets() - " + ex.Message.ToString());					
            }
            // A DBType other than 0 or 1 runs no query and returns an empty list.
            return arrBackupSets;
        }

        #endregion
    }
}
