/*
 * Builds a fully populated restore entry from a catalog entry by looking up its patch and
 * dependency details in the SQL catalog database over the form's sqlConn connection. The input
 * cRestore's values are copied to locals, then PatchType and DependentFolder decide which Patch,
 * FullCatalog and LongPaths queries run: type 1 checks for its own base patch file, type 2 takes
 * the newest matching FullCatalog patch row as its base, and a dependent folder takes the newest
 * catalog row in that folder. For a SQL Server plug-in, the instance and decrypted credentials
 * come from SetNames. All queries share one SqlCommand, each reader is closed before the next
 * query runs, and every query text is written to the Manager log. Success returns a new cRestore
 * with HasFullInformation 1, and any exception yields an empty one with HasFullInformation 2.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Restore.UIControls;


namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region old_getInfoFromSQLDB:PopulateRestore_forSQLDB_old()

        /// <summary>
        /// Reads cRestCopy but never writes to it; the result is always a new cRestore, and callers
        /// tell success from failure by its HasFullInformation value, 1 or 2.
        /// </summary>
        private Restore.UIControls.cRestore PopulateRestore_forSQLDB_old(Restore.UIControls.cRestore cRestCopy)
        {
            Manager.WriteLog("CALLING PopulateRestore_SQLDB(cRestore)...");

            // Values of the entry being restored, copied from cRestCopy; they go into the returned
            // cRestore unchanged, whatever the queries find.
            string msFileName = null;
            string msExt;
            long iRcd;
            long iSNID;
            DateTime dModD;
            string msAttribs;
            int intStoreMeth;
            string msStoreName;
            int iEncryptMethod;
            string msSubFolder;            
            double msOrigSize;
            double msPrepSize;
            long PatchType;
            string msPlugIn;
            string msFile;
            string sName;

            // PREVIOUS VERSION VARIABLES
            string FileName = null;
            string Ext = null;
            // RcdID through PrepSize, with FileName above, hold the base or dependent catalog row
            // read by query 2, 3, 7 or 8; when no row is found they keep these defaults and are
            // still passed to AddBaseInfo.
            long RcdID = 0;
            long longPathID = 0;
            long SNID = 0;
            DateTime DateStamp = new DateTime();
            string Attributes = null;
            int StoreMethod = 0;
            string StoreName = null;
            int EncryptMethod = 0;
            string SubFolder = null;
            double OrigSize = 0;
            double PrepSize = 0;
            string PlugIn = null;
            string PatchName = null;
            // Set only from the Patch lookups in queries 1, 5 and 6; in the dependent path it
            // keeps whatever query 1 left, which is false unless PatchType is 1.
            bool bBaseExists = false;
            bool bPatchExists = false;
            bool bPathID = false;
            string BasePatchName = null;
            string OwnerBasePatchName = null;
            long LongPathID = 0;
            string DependentFolder = null;
            bool bDependent = false;
            string FullPFolder = null;
            // Receives the dependent row's Patch column; only the value 1 runs query 9.
            long ownerSNID = 0;

            // One try covers every query, so an exception from any query, reader or decrypt call
            // leaves the method at the catch below.
            try
            {
                // These stay empty unless the SQL Server plug-in branch finds a SetNames row; they
                // are copied onto the result in every case.
                string inst = "";
                string uname = "";
                string pword = "";

                // A single command on the form's sqlConn serves every query; its CommandText is
                // replaced before each ExecuteReader, and the connection is opened only when it is
                // not already open and is left open afterwards.
                System.Data.SqlClient.SqlCommand SQLCommand = new System.Data.SqlClient.SqlCommand();
                SQLCommand.Connection = this.sqlConn;

                // A null cRestCopy throws here, and the catch turns that into the error result.
                iRcd = cRestCopy.RcdID; //catalogID
                bPathID = cRestCopy.bPathID;
                LongPathID = cRestCopy.LPathID;
                msFileName = cRestCopy.FileName; //from catalog file
                msFile = cRestCopy.File; //from catalog plus sub
                msExt = cRestCopy.Ext;
                iSNID = cRestCopy.SNID;
                dModD = cRestCopy.DateStamp;
                msAttribs = cRestCopy.Attrib;
                intStoreMeth = cRestCopy.StoreMethod;
                msStoreName = cRestCopy.StoreName;
                iEncryptMethod = cRestCopy.EncryptMethod;
                msSubFolder = cRestCopy.SubFolder;
                msOrigSize = cRestCopy.OrigSize;
                msPrepSize = cRestCopy.PrepSize;

                // Only the values 1 and 2 are tested; any other PatchType skips both patch
                // branches but can still take the dependent path.
                PatchType = cRestCopy.PatchType;
                msPlugIn = PlugIn = cRestCopy.PlugIn;
                DependentFolder = cRestCopy.DependentFolder;
                FullPFolder = cRestCopy.FullPFolder;
                bPatchExists = cRestCopy.bPatchExists;

                // PatchType 1 only records whether the Patch table holds this entry's base and
                // whether that file is on disk; no catalog row is read, so the base fields keep
                // their defaults.
                if (PatchType == 1) //base patch - last base
                {
                    // Names longer than 255 characters are cut to their first 250 for the Patch
                    // lookup: a 300-character name is searched as 250 characters, while one of
                    // exactly 255 is searched whole. The same cut recurs before every Patch query.
                    if (msFileName.Length > 255)
                        sName = msFileName.Substring(0, 250);
                    else
                        sName = msFileName;

                    // Single quotes are doubled so the name stays inside the SQL string literal;
                    // only rows with PatchStatus 0 in the same set are considered.
                    SQLCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" + sName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND PatchStatus = 0";
                    Manager.WriteLog("QUERY 1 - " + SQLCommand.CommandText);
                    if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                        SQLCommand.Connection.Open();
                    System.Data.SqlClient.SqlDataReader drPatch1 = SQLCommand.ExecuteReader();
                    if (drPatch1.HasRows)
                    {
                        while (drPatch1.Read())
                        {
                            // Rows are read until one has a matching CatalogID, so bBaseExists
                            // reflects that row, or false when no row matches.
                            if (iRcd == drPatch1.GetInt32(drPatch1.GetOrdinal("CatalogID")))
                            {
                                // The base file path is the patch reference folder from
                                // getPatchRefPath, passed through NGrestoreUI.AppendBS, followed
                                // by the row's BasePatchName; bBaseExists is true only when that
                                // file exists on disk.
                                BasePatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + drPatch1.GetString(drPatch1.GetOrdinal("BasePatchName"));
                                if (File.Exists(BasePatchName))
                                    bBaseExists = true;
                                else
                                    bBaseExists = false;
                                break;
                            }
                            else
                                bBaseExists = false;
                        }
                    }
                    else
                        bBaseExists = false;
                    drPatch1.Close();
                } //PatchType = 1

                // For a differential the base is the newest FullCatalog row flagged Patch = 1 for
                // the same file or long path in the same set; DateStamp DESC puts the latest row
                // first.
                if (PatchType == 2) //differential
                {
                    // With a FullPFolder the search matches SubFolder by LIKE against it; without
                    // one it takes rows whose ID is smaller than this entry's catalog ID, iRcd.
                    if (FullPFolder != "")
                    {
                        // bPathID chooses matching on LongPathID rather than on Filename.
                        if (bPathID)
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND SubFolder LIKE '" + FullPFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
                        else
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND SubFolder LIKE '" + FullPFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
                    }
                    else
                    {
                        if (bPathID)
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND ID < " + iRcd + " AND Patch = 1 ORDER BY DateStamp DESC";
                        else
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND ID < " + iRcd + " AND Patch = 1 ORDER BY DateStamp DESC";
                    }
                    Manager.WriteLog("QUERY 2 - " + SQLCommand.CommandText);
                    if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                        SQLCommand.Connection.Open();
                    System.Data.SqlClient.SqlDataReader drPatch2 = SQLCommand.ExecuteReader();

                    // If the first search returns nothing, a second one compares SubFolder exactly
                    // with FirstSlash(FullPFolder); with no FullPFolder the ID-based query runs
                    // again as it was.
                    if (!drPatch2.HasRows)
                    {
                        if (FullPFolder != "")
                        {
                            string subs = FirstSlash(FullPFolder);
                            if (bPathID)
                                SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND SubFolder = '" + subs.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
                            else
                                SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND SubFolder = '" + subs.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        else
                        {
                            if (bPathID)
                                SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND ID < " + iRcd + " AND Patch = 1 ORDER BY DateStamp DESC";
                            else
                                SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND ID < " + iRcd + " AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        // The reader is closed before the next ExecuteReader because a
                        // SqlConnection without multiple active result sets allows only one open
                        // reader.
                        drPatch2.Close();
                        Manager.WriteLog("QUERY 3 - " + SQLCommand.CommandText);
                        if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                            SQLCommand.Connection.Open();
                        drPatch2 = SQLCommand.ExecuteReader();
                    }

                    // Whichever of queries 2 and 3 ran last decides here; when both are empty the
                    // else branch looks up the entry's own Patch row instead and the base fields
                    // keep their defaults.
                    if (drPatch2.HasRows)
                    {
                        // Only this first, newest row is used as the base; later rows are never
                        // read.
                        if (drPatch2.Read())  //first record
                        {
                            // Reset so that only a base row without a Filename triggers the
                            // LongPaths lookup below.
                            longPathID = 0;
                            RcdID = drPatch2.GetInt32(drPatch2.GetOrdinal("ID"));
                            // A NULL Filename marks a row whose name is held in LongPaths; its
                            // LongpathID is kept and FileName stays null until query 4 fills it.
                            if (drPatch2.GetValue(drPatch2.GetOrdinal("Filename")) == System.DBNull.Value)
                                longPathID = drPatch2.GetInt32(drPatch2.GetOrdinal("LongpathID"));
                            else
                                FileName = drPatch2.GetString(drPatch2.GetOrdinal("Filename"));
                            Ext = drPatch2.GetString(drPatch2.GetOrdinal("Extension"));
                            SNID = drPatch2.GetInt32(drPatch2.GetOrdinal("SetNameID"));

                            DateStamp = drPatch2.GetDateTime(drPatch2.GetOrdinal("DateStamp"));
                            // Attributes are stored encrypted and decoded with
                            // NGrestoreUI.DecryptString, a different helper from the StringDecrypt
                            // used for the SQL credentials.
                            Attributes = NGrestoreUI.DecryptString(drPatch2.GetString(drPatch2.GetOrdinal("Attributes")));
                            if (drPatch2.GetValue(drPatch2.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                                StoreMethod = 0;
                            else
                                StoreMethod = drPatch2.GetInt32(drPatch2.GetOrdinal("StoreMethod"));
                            // With StoreMethod 0 the stored name is the Filename column plus the
                            // extension of the entry being restored (msExt), not the base row's
                            // own Extension. A long-path row takes its name from query 4 below.
                            if (StoreMethod == 0)
                            {
                                if (FileName != null)
                                    StoreName = FileName + "." + msExt;
                            }
                            else
                                StoreName = drPatch2.GetString(drPatch2.GetOrdinal("StoreName"));
                            // NULL EncryptMethod and SubFolder columns default to 0 and an empty
                            // string, as StoreMethod does above.
                            if (drPatch2.GetValue(drPatch2.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                                EncryptMethod = 0;
                            else
                                EncryptMethod = drPatch2.GetInt32(drPatch2.GetOrdinal("EncryptMethod"));
                            if (drPatch2.GetValue(drPatch2.GetOrdinal("SubFolder")) == System.DBNull.Value)
                                SubFolder = "";
                            else
                                SubFolder = drPatch2.GetString(drPatch2.GetOrdinal("SubFolder"));

                            if ((drPatch2["OrigSize"] == null) || (drPatch2["OrigSize"] == System.DBNull.Value))
                                OrigSize = 0;
                            else
                                OrigSize = Convert.ToDouble(drPatch2["OrigSize"]);
                            if ((drPatch2["PrepSize"] == null) || (drPatch2["PrepSize"] == System.DBNull.Value))
                                PrepSize = 0;
                            else
                                PrepSize = Convert.ToDouble(drPatch2["PrepSize"]);


                            // sName is taken from the catalog Filename before any LongPaths lookup
                            // replaces FileName, so query 5 searches on that value. If Filename
                            // was null, sName is set from the LongPaths name once it is read.
                            if (FileName != null && FileName.Length > 255)
                                sName = FileName.Substring(0, 250);
                            else
                                sName = FileName;

                            // Closed before the LongPaths and Patch queries, which reuse the same
                            // command and connection.
                            drPatch2.Close();


                            //GET THE LONGPATH VALUE IF NEEDED
                            if (longPathID > 0)
                            {
                                // For a long-path base row the full name comes from LongPaths by
                                // PathID; it replaces FileName and, for StoreMethod 0, rebuilds
                                // StoreName with the requested entry's extension.
                                SQLCommand.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + longPathID;
                                Manager.WriteLog("QUERY 4 - " + SQLCommand.CommandText);
                                if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                                    SQLCommand.Connection.Open();
                                System.Data.SqlClient.SqlDataReader drPatch3 = SQLCommand.ExecuteReader();
                                if (drPatch3.Read())
                                {
                                    FileName = drPatch3.GetString(drPatch3.GetOrdinal("LongPath"));
                                    if (StoreMethod == 0)
                                        StoreName = FileName + "." + msExt;
                                }
                                drPatch3.Close();
                                // sName is recut from the long path by the same 255/250 rule, so
                                // query 5 searches the Patch table under that name.
                                if (FileName != null)
                                    sName = FileName.Length > 255 ? FileName.Substring(0, 250) : FileName;
                            }

                            //FIND IF BASE EXISTS
                            SQLCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" + sName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND PatchStatus = 0";
                            // Query 5 checks for a base patch of the base row: the CatalogID is
                            // compared with RcdID, the base row's ID, not with iRcd, and the loop
                            // stops at the first match.
                            Manager.WriteLog("QUERY 5 - " + SQLCommand.CommandText);
                            if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                                SQLCommand.Connection.Open();
                            System.Data.SqlClient.SqlDataReader drPatch4 = SQLCommand.ExecuteReader();
                            if (drPatch4.HasRows)
                            {
                                while (drPatch4.Read())
                                {
                                    if (RcdID == drPatch4.GetInt32(drPatch4.GetOrdinal("CatalogID")))
                                    {
                                        BasePatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + drPatch4.GetString(drPatch4.GetOrdinal("BasePatchName"));
                                        if (File.Exists(BasePatchName))
                                            bBaseExists = true;
                                        else
                                            bBaseExists = false;
                                        break;
                                    }
                                    else
                                        bBaseExists = false;
                                }
                            }
                            else
                                bBaseExists = false;
                            drPatch4.Close();
                        }
                        else //no short patch records
                            drPatch2.Close();
                    }
                    else
                    {
                        // With no earlier patch row, this entry's own name is looked up in Patch;
                        // unlike queries 1 and 5, the first row is taken without comparing
                        // CatalogID.
                        drPatch2.Close();
                        if (msFileName.Length > 255)
                            sName = msFileName.Substring(0, 250);
                        else
                            sName = msFileName;

                        SQLCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" + sName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND PatchStatus = 0";
                        Manager.WriteLog("QUERY 6 - " + SQLCommand.CommandText);
                        if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                            SQLCommand.Connection.Open();
                        System.Data.SqlClient.SqlDataReader drPatch1 = SQLCommand.ExecuteReader();
                        if (drPatch1.HasRows)
                        {
                            if (drPatch1.Read())
                            {
                                BasePatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + drPatch1.GetString(drPatch1.GetOrdinal("BasePatchName"));
                                if (File.Exists(BasePatchName))
                                    bBaseExists = true;
                                else
                                    bBaseExists = false;
                            }
                            else
                                bBaseExists = false;
                        }
                        else
                            bBaseExists = false;
                        drPatch1.Close();
                    }
                } //PatchType = 2
                else if ((DependentFolder != "") && (DependentFolder != null) && (DependentFolder != "Full"))
                {
                    // This else-if belongs to the PatchType 2 test, so it also runs for PatchType
                    // 1 or any other type whenever DependentFolder names a folder other than Full;
                    // a null or empty DependentFolder skips it. bDependent later makes the result
                    // carry base info and the folder.
                    bDependent = true;
                    // Unlike the differential search there is no Patch = 1 filter, so the newest
                    // row of any kind in the dependent folder is taken.
                    if (bPathID)
                        SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND SubFolder LIKE '" + DependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                    else
                        SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND SubFolder LIKE '" + DependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                    Manager.WriteLog("QUERY 7 - " + SQLCommand.CommandText);
                    if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                        SQLCommand.Connection.Open();
                    System.Data.SqlClient.SqlDataReader drPatch2a = SQLCommand.ExecuteReader();

                    if (!drPatch2a.HasRows)
                    {
                        // The fallback compares SubFolder exactly with FirstSlash(FullPFolder),
                        // not with DependentFolder.
                        string subs = FirstSlash(FullPFolder);
                        if (bPathID)
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + iSNID + " AND SubFolder = '" + subs.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                        else
                            SQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Filename = '" + msFileName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND SubFolder = '" + subs.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                        drPatch2a.Close();
                        Manager.WriteLog("QUERY 8 - " + SQLCommand.CommandText);
                        if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                            SQLCommand.Connection.Open();
                        drPatch2a = SQLCommand.ExecuteReader();
                    }

                    // If neither query returns a row, the base fields keep their defaults and
                    // ownerSNID stays 0, so query 9 is skipped.
                    if (drPatch2a.Read())  //first record
                    {
                        // Unlike the differential path, no LongPaths lookup follows, so a
                        // long-path row leaves FileName and sName null here.
                        longPathID = 0;
                        RcdID = drPatch2a.GetInt32(drPatch2a.GetOrdinal("ID"));
                        if (drPatch2a.GetValue(drPatch2a.GetOrdinal("Filename")) == System.DBNull.Value)
                            longPathID = drPatch2a.GetInt32(drPatch2a.GetOrdinal("LongpathID"));
                        else
                            FileName = drPatch2a.GetString(drPatch2a.GetOrdinal("Filename"));
                        Ext = drPatch2a.GetString(drPatch2a.GetOrdinal("Extension"));
                        SNID = drPatch2a.GetInt32(drPatch2a.GetOrdinal("SetNameID"));
                        DateStamp = drPatch2a.GetDateTime(drPatch2a.GetOrdinal("DateStamp"));
                        Attributes = NGrestoreUI.DecryptString(drPatch2a.GetString(drPatch2a.GetOrdinal("Attributes")));
                        if (drPatch2a.GetValue(drPatch2a.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                            StoreMethod = 0;
                        else
                            StoreMethod = drPatch2a.GetInt32(drPatch2a.GetOrdinal("StoreMethod"));
                        // A long-path row has no Filename and keeps StoreName null.
                        if (StoreMethod == 0)
                        {
                            if (FileName != null)
                                StoreName = FileName + "." + msExt;
                        }
                        else
                            StoreName = drPatch2a.GetString(drPatch2a.GetOrdinal("StoreName"));
                        if (drPatch2a.GetValue(drPatch2a.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                            EncryptMethod = 0;
                        else
                            EncryptMethod = drPatch2a.GetInt32(drPatch2a.GetOrdinal("EncryptMethod"));
                        if (drPatch2a.GetValue(drPatch2a.GetOrdinal("SubFolder")) == System.DBNull.Value)
                            SubFolder = "";
                        else
                            SubFolder = drPatch2a.GetString(drPatch2a.GetOrdinal("SubFolder"));

                        if ((drPatch2a["OrigSize"] == null) || (drPatch2a["OrigSize"] == System.DBNull.Value))
                            OrigSize = 0;
                        else
                            OrigSize = Convert.ToDouble(drPatch2a["OrigSize"]);
                        if ((drPatch2a["PrepSize"] == null) || (drPatch2a["PrepSize"] == System.DBNull.Value))
                            PrepSize = 0;
                        else
                            PrepSize = Convert.ToDouble(drPatch2a["PrepSize"]);

                        // The dependent row's Patch column is read into ownerSNID; NULL gives 0.
                        if (drPatch2a.GetValue(drPatch2a.GetOrdinal("Patch")) == System.DBNull.Value)
                            ownerSNID = 0;
                        else
                            ownerSNID = drPatch2a.GetInt32(drPatch2a.GetOrdinal("Patch"));

                        if (FileName != null && FileName.Length > 255)
                            sName = FileName.Substring(0, 250);
                        else
                            sName = FileName;

                        drPatch2a.Close();
                    }
                    else
                        drPatch2a.Close();

                    //dependent patch file - exists in folder move
                    //11/15/04 added OwnerSNID = 1 to indicated dependent patch owned by first restore in set
                    if (ownerSNID == 1)
                    {   // FIND IF BASE EXISTS

                        // Query 9 recomputes sName from the requested entry's own name with the
                        // 255/250 cut, so a null sName from the row above does not reach it.
                        if (cRestCopy.FileName.Length > 255)
                            sName = cRestCopy.FileName.Substring(0, 250);
                        else
                            sName = cRestCopy.FileName;



                        // Rows are matched on CatalogID equal to RcdID, the dependent row's ID.
                        SQLCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" + sName.Replace("'", "''") + "' AND SetNameID = " + iSNID + " AND PatchStatus = 0";
                        Manager.WriteLog("QUERY 9 - " + SQLCommand.CommandText);
                        if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                            SQLCommand.Connection.Open();
                        System.Data.SqlClient.SqlDataReader drPatch4b = SQLCommand.ExecuteReader();
                        if (drPatch4b.HasRows)
                        {
                            // The loop has no break, so when several rows match, the last one sets
                            // OwnerBasePatchName.
                            while (drPatch4b.Read())
                            {
                                if (RcdID == drPatch4b.GetInt32(drPatch4b.GetOrdinal("CatalogID")))
                                {
                                    OwnerBasePatchName = NGrestoreUI.AppendBS(getPatchRefPath()) + drPatch4b.GetString(drPatch4b.GetOrdinal("BasePatchName"));
                                    File.Exists(OwnerBasePatchName);
                                }
                            }
                        }
                        drPatch4b.Close();
                    }
                } //!differential


                //CHECK FOR PLUGS
                if (PlugIn == "Active Directory")
                {
                    if (NGrestoreUI.hasActDir(System.Environment.MachineName))
                    {

                    }
                }
                else if (PlugIn == "SQL Server")
                {
                    // Only the SQL Server plug-in reads connection details, from the SetNames row
                    // whose ID is this entry's set; NULL columns, or no row, leave them empty.
                    SQLCommand.CommandText = "SELECT * FROM SetNames WHERE ID = " + iSNID;
                    Manager.WriteLog("QUERY 10 - " + SQLCommand.CommandText);
                    if (SQLCommand.Connection.State != System.Data.ConnectionState.Open)
                        SQLCommand.Connection.Open();
                    System.Data.SqlClient.SqlDataReader drSets = SQLCommand.ExecuteReader();
                    if (drSets.HasRows)
                    {
                        if (drSets.Read())
                        {
                            // The instance name is stored as plain text, while user and password
                            // are decoded with NGrestoreUI.StringDecrypt.
                            if (drSets.GetValue(drSets.GetOrdinal("SQLInstance")) == System.DBNull.Value)
                                inst = "";
                            else
                                inst = drSets.GetString(drSets.GetOrdinal("SQLInstance"));
                            if (drSets.GetValue(drSets.GetOrdinal("SQLUser")) == System.DBNull.Value)
                                uname = "";
                            else
                                uname = NGrestoreUI.StringDecrypt(drSets.GetString(drSets.GetOrdinal("SQLUser")));
                            if (drSets.GetValue(drSets.GetOrdinal("SQLPass")) == System.DBNull.Value)
                                pword = "";
                            else
                                pword = NGrestoreUI.StringDecrypt(drSets.GetString(drSets.GetOrdinal("SQLPass")));
                        }
                    }
                    drSets.Close();
                }

                //add to cRestore object
                cRestore cRestoreFile = new cRestore(iRcd, msFileName, msExt, msSubFolder, iSNID, dModD, msAttribs, msFileName, intStoreMeth, msStoreName, iEncryptMethod, msPlugIn, msFile, msOrigSize, msPrepSize, PatchType, PatchName, bPatchExists, BasePatchName, LongPathID, "");

                // Set even when empty, so an entry without the SQL Server plug-in carries empty
                // strings rather than null.
                cRestoreFile.SQLInstance = inst;
                cRestoreFile.SQLUser = uname;
                cRestoreFile.SQLPass = pword;
                // Differentials and dependents get the base row through AddBaseInfo, which also
                // carries bBaseExists; a PatchType 1 entry without a dependent folder only gets
                // the flag. Example: PatchType 2 with no earlier patch row passes RcdID 0, null
                // names and zero sizes here, with bBaseExists from query 6.
                if ((PatchType == 2) || bDependent)  //patch or dependent
                {
                    cRestoreFile.AddBaseInfo(RcdID, FileName, Ext, SubFolder, SNID, DateStamp, Attributes, FileName, StoreMethod,
                           StoreName, EncryptMethod, OrigSize, PrepSize, bBaseExists);
                }
                else if (PatchType == 1)
                    cRestoreFile.bBaseExists = bBaseExists;

                // Only the dependent path sets these, so other results keep the defaults of
                // cRestore.
                if (bDependent)
                {
                    cRestoreFile.HasDependentFile = true;
                    cRestoreFile.DependentFolder = DependentFolder;
                }

                // add flag  FullInfo
                cRestoreFile.HasFullInformation = 1;

                //return cRestore object
                return cRestoreFile;
            }
            catch (Exception ex)
            {
                // Any failure, from a null input to a SQL or decrypt error, is logged with its
                // message and reported as a default cRestore with HasFullInformation 2; nothing is
                // rethrown to the caller.
                Manager.WriteLog("Error in PopulateRestore_SQLDB() - " + ex.Message.ToString());
                Restore.UIControls.cRestore cError = new cRestore();
                cError.HasFullInformation = 2;
                return cError;
            }
        }
        #endregion
    }
}
