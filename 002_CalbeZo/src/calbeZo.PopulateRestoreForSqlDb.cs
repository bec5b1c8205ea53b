/*
 * Builds a fully populated cRestore for one catalog item from the SQL Server catalog, and cleans
 * up when the restore form closes. PopulateRestore_forSQLDB copies the fields of the incoming
 * record and then branches. For PatchType 1 it checks the Patch table for the item's own patch
 * file. For PatchType 2 it finds a base record in FullCatalog and checks that base's patch file.
 * For other types that have a dependent folder it finds the newest dependent record. It then reads
 * SQL Server credentials from SetNames when the plug-in asks for them. Queries start on the shared
 * sqlConn, but the PatchType 2 path moves the command to its own connection, which is disposed
 * before the result is built. The result carries HasFullInformation 1 on success, or is an empty
 * cRestore with HasFullInformation 2 after any uncaught error.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Returns a new cRestore rather than changing cRestCopy. The only fields it adds beyond
        /// the copied ones are patch and base information and SQL credentials. Callers can tell
        /// success from failure by HasFullInformation: 1 when the whole lookup ran, 2 when the
        /// outer catch replaced the result with an empty cRestore. For PatchType 1 only bBaseExists
        /// is added. For PatchType 2, or when a dependent folder applies, the base fields go in
        /// through AddBaseInfo.
        /// </summary>
        private cRestore PopulateRestore_forSQLDB(cRestore cRestCopy)
        {
            Manager.WriteLog("CALLING PopulateRestore_SQLDB(cRestore)...", 4);
            // The plain locals mirror the arguments of the cRestore constructor called at the end.
            // The Base* locals collect the row chosen as base or dependent record, which is later
            // handed to AddBaseInfo.
            string pS = null;
            string sFile = null;
            string Ext = null;
            long RcdID = 0;
            long SNID = 0;
            DateTime DateStamp = default(DateTime);
            string Attrib = null;
            int StoreMethod = 0;
            string StoreName = null;
            int EncryptMethod = 0;
            string SubFolder = null;
            string PlugIn = null;
            double OrigSize = 0;
            double PrepSize = 0;
            string BaseFile = null;
            string BaseExt = null;
            long BaseSNID = 0;
            DateTime BaseDateStamp = default(DateTime);
            string BaseAttrib = null;
            int BaseStoreMethod = 0;
            string BaseStoreName = null;
            int BaseEncryptMethod = 0;
            string BaseSubFolder = null;
            double BaseOrigSize = 0;
            double BasePrepSize = 0;
            string PatchPath = null;
            string DependPatchPath = null;
            // DeviceLocation stays empty unless the dependent-folder branch reads a FullCatalog
            // row, where it becomes BackupLocation or the default "1000".
            string DeviceLocation = "";
            // bHasPatches ends true only when a Patch row for the right catalog record was found
            // and its BasePatchName file exists under the patch reference folder.
            bool bHasPatches = false;
            bool bPathID = false;
            long LongPathID = 0;
            string DependentPath = "";
            long PatchType = 0;
            string SourceFolder = null;
            string FullPFolder = null;
            bool bPatchExists = false;
            long DependRecordID = 0;
            bool HasDependentFile = false;
            long PathID = 0;
            string tempPS;
            string Type = null;
            // These three stay empty unless PlugIn is "SQL Server" and SetNames has a row for
            // SNID.
            string SQLInstance = "";
            string sqlUser = "";
            string sqlPass = "";
            cRestore cRest;
            try
            {
                // t is the catalog ID of the item being restored. It is matched against
                // Patch.CatalogID for PatchType 1, serves as the upper bound in the "ID < t" base
                // queries, and is the first constructor argument.
                long t = cRestCopy.RcdID;
                bPathID = cRestCopy.bPathID;
                pS = cRestCopy.FileName;
                sFile = cRestCopy.File;
                Ext = cRestCopy.Ext;
                SNID = cRestCopy.SNID;
                DateStamp = cRestCopy.DateStamp;
                Attrib = cRestCopy.Attrib;
                StoreMethod = cRestCopy.StoreMethod;
                StoreName = cRestCopy.StoreName;
                EncryptMethod = cRestCopy.EncryptMethod;
                SubFolder = cRestCopy.SubFolder;
                OrigSize = cRestCopy.OrigSize;
                PrepSize = cRestCopy.PrepSize;
                PatchType = cRestCopy.PatchType;
                PlugIn = cRestCopy.PlugIn;
                DependentPath = cRestCopy.DependentFolder;
                FullPFolder = cRestCopy.FullPFolder;
                bPatchExists = cRestCopy.bPatchExists;
                LongPathID = cRestCopy.LPathID;
                Manager.WriteLog("PatchType - " + PatchType.ToString());
                Manager.WriteLog("FileName - " + cRestCopy.FileName);
                Manager.WriteLog("File - " + cRestCopy.File);
                Manager.WriteLog("LPathID - " + cRestCopy.LPathID);
                Manager.WriteLog("DepFolder - " + DependentPath);
                // A fresh command starts on the form's shared sqlConn. An exception from that
                // assignment is swallowed, so a failure shows up later, when Connection.State is
                // first read, and lands in the outer catch.
                SqlCommand sqlCmd = new SqlCommand();
                SqlDataReader sqlReader;
                SqlDataReader sqlReader1;

                string queryString = "";
                try
                {
                    sqlCmd.Connection = sqlConn;
                }
                catch (Exception ex0)
                {

                }

                // PatchType 1 looks only at Patch rows for the item's own name and set, restricted
                // to PatchStatus 0. No FullCatalog base lookup is done here.
                if (PatchType == 1)
                {
                    // Names longer than 255 characters are found through LongPaths256, comparing
                    // SourceFolder + '\' + SourceFile with the full name. Top 1 limits that form
                    // to a single row. Shorter names compare directly on Patch.FileName.
                    if (pS.Length > 255)
                    {
                        queryString = "SELECT Top 1 P.* FROM Patch P  LEFT OUTER JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName  LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID  WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + pS.Replace("'", "''") + "' AND L.SetNameID = " + SNID + " AND P.PatchStatus = 0";
                    }
                    else
                    {
                        // Replace doubles single quotes so the name stays inside the SQL literal.
                        // For example, a'b.txt is written as 'a''b.txt'.
                        queryString = "SELECT * FROM Patch WHERE FileName = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID + " AND PatchStatus = 0";
                    }
                    sqlCmd.CommandText = queryString;
                    Manager.WriteLog("QUERY 1 - " + sqlCmd.CommandText);
                    // The connection is opened only if needed and is left open afterwards, so
                    // later queries in this method reuse it.
                    if (sqlCmd.Connection.State != ConnectionState.Open)
                    {
                        sqlCmd.Connection.Open();
                    }
                    sqlReader = sqlCmd.ExecuteReader();
                    try
                    {
                        Manager.WriteLog("sqlReader1.HasRows - " + sqlReader.HasRows.ToString());
                        if (sqlReader.HasRows)
                        {
                            // Rows are read until one sets bHasPatches to true, so a matching
                            // row is not undone by a later non-matching one.
                            while (!bHasPatches && sqlReader.Read())
                            {
                                Manager.WriteLog("step 1 - " + t.ToString());
                                // A missing CatalogID counts as 0, so such a row can match only
                                // when t is also 0.
                                long CatID = 0;
                                if ((sqlReader["CatalogID"] == null) || (sqlReader["CatalogID"] == System.DBNull.Value))
                                {
                                    CatID = 0;
                                }
                                else
                                {
                                    CatID = Convert.ToInt32(sqlReader["CatalogID"]);
                                }
                                // Example: t = 42 and the rows carry CatalogID 17 and then 42. The
                                // first row leaves bHasPatches false. The second builds PatchPath
                                // and, if that file exists, sets true and ends the loop.
                                if (t == CatID)
                                {
                                    Manager.WriteLog("step 2");
                                    // PatchPath keeps the last path built even when the file is
                                    // missing, so the constructor may receive a path whose file
                                    // does not exist alongside bBaseExists false.
                                    PatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sqlReader.GetString(sqlReader.GetOrdinal("BasePatchName"));
                                    Manager.WriteLog("step 3 - " + PatchPath);
                                    if (File.Exists(PatchPath))
                                    {
                                        bHasPatches = true;
                                    }
                                    else
                                    {
                                        bHasPatches = false;
                                    }
                                }
                                else
                                {
                                    bHasPatches = false;
                                }
                            }
                        }
                        else
                        {
                            bHasPatches = false;
                        }

                        string[] sArray = {
                                              "BaseExists - ",
                                              bHasPatches.ToString(),
                                              "(",
                                              PatchPath,
                                              ")"
                                          };
                        Manager.WriteLog(String.Concat(sArray));
                        // The reader is closed on both the normal and the error path, so the
                        // connection is free for the next ExecuteReader in this method.
                        sqlReader.Close();
                    }
                    catch (Exception ex1)
                    {
                        sqlReader.Close();
                        Manager.WriteLog("Excp(1) - " + ex1.Message.ToString());
                    }
                }
                // PatchType 2 looks for the base record: the newest FullCatalog row (DateStamp
                // DESC) with Patch = 1 for the same set. It is narrowed by folder when FullPFolder
                // is set and by "ID < t" otherwise. The base's own Patch row is then checked, the
                // same way PatchType 1 checks the item's row.
                if (PatchType == 2)
                {

                    Manager.WriteLog("FullPFolder - " + FullPFolder.ToString());
                    sqlReader = null;
                    try
                    {
                        // FullPFolder is rewritten in place into a SQL LIKE condition. From here
                        // on it holds SQL text, not a folder. A null FullPFolder already throws at
                        // the log line above and ends up in the outer catch.
                        if (FullPFolder != "")
                        {
                            // Example: "Docs/Work" becomes a condition matching SubFolder LIKE
                            // 'Docs/Work' or LIKE 'Docs/Work/', while "Docs/Work/" gives only the
                            // single LIKE.
                            if (!FullPFolder.EndsWith("/"))
                            {
                                FullPFolder = " (([SubFolder] LIKE '" + FullPFolder.Replace("'", "''") + "') OR ([SubFolder] LIKE '" + FullPFolder.Replace("'", "''") + "/')) ";
                            }
                            else
                            {
                                FullPFolder = " ([SubFolder] LIKE '" + FullPFolder.Replace("'", "''") + "') ";
                            }

                            // With a long path ID the file name compared is cRestCopy.File instead
                            // of FileName (pS).
                            if (LongPathID > 0)
                            {
                                queryString = "SELECT * FROM FullCatalog "
                                        + " WHERE [Filename] = '" + cRestCopy.File.Replace("'", "''") + "' AND SetNameID = " + SNID
                                        + " AND " + FullPFolder + " AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                queryString = "SELECT * FROM FullCatalog "
                                        + " WHERE [Filename] = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID
                                        + " AND " + FullPFolder + " AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                        }
                        else
                        {
                            // Without a folder, only rows whose ID is lower than the item's own ID
                            // t can qualify as the base.
                            if (LongPathID > 0)
                            {
                                queryString = "SELECT * FROM FullCatalog "
                                        + " WHERE [Filename] = '" + cRestCopy.File.Replace("'", "''") + "' AND SetNameID = " + SNID
                                        + " AND ID < " + t + " AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                queryString = "SELECT * FROM FullCatalog "
                                        + " WHERE [Filename] = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID
                                        + " AND ID < " + t + " AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                        }
                        Manager.WriteLog("QUERY 2 - " + sqlCmd.CommandText);
                        try
                        {
                            // A separate connection is opened from _ConnString. From here on
                            // sqlCmd is bound to it, so queries 3 to 6 and 10 run on this
                            // connection, not on sqlConn. The connection is disposed before the
                            // result is built.
                            SqlConnection sqlCon = new SqlConnection(_ConnString);
                            sqlCmd = new SqlCommand(queryString, sqlCon);
                            // CommandTimeout 0 removes the time limit. Because sqlCmd is reused
                            // for the later queries, they run without a limit too.
                            sqlCmd.CommandTimeout = 0;
                            sqlCon.Open();
                            sqlReader = sqlCmd.ExecuteReader();
                        }
                        catch (Exception ex2)
                        {
                            Manager.WriteLog("Excp(2) - " + ex2.Message.ToString());
                        }
                        try
                        {
                            // Fallback when the folder-constrained query finds nothing: retry with
                            // an exact SubFolder equal to FirstSlash of the original folder, or
                            // with the ID < t rule. With a long path ID the match is on LPathID
                            // instead of the file name.
                            if (!(sqlReader.HasRows))
                            {
                                Manager.WriteLog("sqlReader1.HasRows(1) - " + sqlReader.HasRows.ToString());
                                if (FullPFolder != "")
                                {
                                    // FirstSlash is applied to cRestCopy.FullPFolder, not to the
                                    // local FullPFolder, because the local now holds the SQL
                                    // condition built above.
                                    SourceFolder = FirstSlash(cRestCopy.FullPFolder);
                                    if (LongPathID > 0)
                                    {
                                        queryString = "SELECT * FROM FullCatalog"
                                              + " WHERE LPathID = " + LongPathID + " AND SetNameID = " + SNID
                                              + " AND SubFolder = '" + SourceFolder.Replace("'", "''") + "'"
                                              + " AND Patch = 1 ORDER BY DateStamp DESC";
                                    }
                                    else
                                    {
                                        queryString = "SELECT * FROM FullCatalog"
                                              + " WHERE [Filename] = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID
                                              + " AND SubFolder = '" + SourceFolder.Replace("'", "''") + "'"
                                              + " AND Patch = 1 ORDER BY DateStamp DESC";
                                    }
                                }
                                else
                                {
                                    if (LongPathID > 0)
                                    {
                                        queryString = "SELECT * FROM FullCatalog"
                                             + " WHERE LPathID = " + LongPathID + " AND SetNameID = " + SNID
                                             + " AND ID < " + t + " AND Patch = 1 ORDER BY DateStamp DESC";
                                    }
                                    else
                                    {
                                        queryString = "SELECT * FROM FullCatalog"
                                             + " WHERE [Filename] = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID
                                             + " AND ID < " + t + " AND Patch = 1 ORDER BY DateStamp DESC";
                                    }
                                }
                                // The empty reader from query 2 must be closed before the same
                                // connection executes query 3.
                                sqlReader.Close();
                                sqlCmd.CommandText = queryString;
                                Manager.WriteLog("QUERY 3 - " + sqlCmd.CommandText);
                                if (sqlCmd.Connection.State != ConnectionState.Open)
                                {
                                    sqlCmd.Connection.Open();
                                }
                                sqlReader = sqlCmd.ExecuteReader();
                            }
                        }
                        catch (Exception ex3)
                        {
                            sqlReader.Close();
                            Manager.WriteLog("Excp - " + ex3.Message.ToString());
                        }
                    }
                    catch (Exception ex4)
                    {
                        sqlReader.Close();
                        Manager.WriteLog("Excp - " + ex4.Message.ToString());
                    }
                    try
                    {
                        // Only the first row, the newest by DateStamp, is used as the base record.
                        if (sqlReader.HasRows)
                        {
                            Manager.WriteLog("sqlReader1.HasRows(2) - " + sqlReader.HasRows.ToString());
                            if (sqlReader.Read())
                            {
                                PathID = 0;
                                try
                                {
                                    // RcdID becomes the base record's ID. It is later compared
                                    // with Patch.CatalogID in query 5 and passed to AddBaseInfo.
                                    if ((sqlReader["ID"] == null) || (sqlReader["ID"] == System.DBNull.Value))
                                    {
                                        RcdID = 0;
                                    }
                                    else
                                    {
                                        RcdID = Convert.ToInt32(sqlReader["ID"]);
                                    }
                                    Manager.WriteLog("step 1.1");
                                    // When Filename is null the row describes a long path, and
                                    // BaseFile is filled from LongPaths further down.
                                    if (sqlReader.GetValue(sqlReader.GetOrdinal("Filename")) == System.DBNull.Value)
                                    {
                                        if ((sqlReader["LPathID"] == null) || (sqlReader["LPathID"] == System.DBNull.Value))
                                        {
                                            PathID = 0;
                                        }
                                        else
                                        {
                                            PathID = Convert.ToInt32(sqlReader["LPathID"]);
                                        }
                                    }
                                    else
                                    {
                                        BaseFile = sqlReader.GetString(sqlReader.GetOrdinal("Filename"));
                                    }
                                    // PathID is set from LPathID whether or not Filename was
                                    // present. A row with both a Filename and an LPathID therefore
                                    // still has BaseFile replaced by LongPaths.LongPath in query
                                    // 4.
                                    if ((sqlReader["LPathID"] == null) || (sqlReader["LPathID"] == System.DBNull.Value))
                                    {
                                        PathID = 0;
                                    }
                                    else
                                    {
                                        PathID = Convert.ToInt32(sqlReader["LPathID"]);
                                    }
                                }
                                catch (Exception ex5)
                                {
                                    Manager.WriteLog("Excp - " + ex5.Message.ToString());
                                }
                                // These typed getters throw on a null column and sit outside the
                                // inner try. Such an error skips to the catch at the end of this
                                // branch, which closes the reader and keeps whatever base fields
                                // were set so far.
                                BaseExt = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
                                BaseSNID = sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
                                BaseDateStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
                                // Attributes is stored encrypted and decoded with DecryptString
                                // before it reaches the base information.
                                BaseAttrib = NGrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));
                                if ((sqlReader["StoreMethod"] == null) || (sqlReader["StoreMethod"] == System.DBNull.Value))
                                {
                                    BaseStoreMethod = 0;
                                }
                                else
                                {
                                    BaseStoreMethod = Convert.ToInt32(sqlReader["StoreMethod"]);
                                }
                                if ((sqlReader["EncryptMethod"] == null) || (sqlReader["EncryptMethod"] == System.DBNull.Value))
                                {
                                    BaseEncryptMethod = 0;
                                }
                                else
                                {
                                    BaseEncryptMethod = Convert.ToInt32(sqlReader["EncryptMethod"]);
                                }
                                if ((sqlReader["SubFolder"] == null) || (sqlReader["SubFolder"] == System.DBNull.Value))
                                {
                                    BaseSubFolder = "";
                                }
                                else
                                {
                                    BaseSubFolder = Convert.ToString(sqlReader["SubFolder"]);
                                }
                                // StoreMethod 0 stores the base under its file name plus the
                                // extension of the file being restored, not the base's own
                                // Extension. Other methods keep an explicit StoreName. A long-path
                                // row has no Filename, so its name is taken from LongPaths below.
                                if (BaseStoreMethod == 0)
                                {
                                    if (sqlReader["Filename"] != System.DBNull.Value)
                                    {
                                        // Example: base Filename "report" and item Ext "docx" give
                                        // BaseStoreName "report.docx", even if the base row's own
                                        // Extension differs.
                                        BaseStoreName = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + Ext;
                                    }
                                }
                                else
                                {
                                    BaseStoreName = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
                                }
                                if ((sqlReader["OrigSize"] == null) || (sqlReader["OrigSize"] == System.DBNull.Value))
                                {
                                    BaseOrigSize = 0;
                                }
                                else
                                {
                                    BaseOrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                                }
                                if ((sqlReader["PrepSize"] == null) || (sqlReader["PrepSize"] == System.DBNull.Value))
                                {
                                    BasePrepSize = 0;
                                }
                                else
                                {
                                    BasePrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                                }
                                // Closed before query 4, because the same connection executes it.
                                sqlReader.Close();


                                Manager.WriteLog("PatchType - " + PatchType.ToString());
                                Manager.WriteLog("FileName - " + cRestCopy.FileName);
                                Manager.WriteLog("File - " + cRestCopy.File);
                                Manager.WriteLog("LPathID - " + cRestCopy.LPathID);

                                // Example: a row with null Filename and LPathID 7 reads LongPaths
                                // PathID 7. BaseFile becomes its LongPath, and BaseStoreName
                                // becomes that path plus "." + Ext, but only when store method 0
                                // left it null.
                                if (PathID > 0)
                                {
                                    sqlCmd.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + PathID;
                                    Manager.WriteLog("QUERY 4 - " + sqlCmd.CommandText);
                                    if (sqlCmd.Connection.State != ConnectionState.Open)
                                    {
                                        sqlCmd.Connection.Open();
                                    }
                                    sqlReader1 = sqlCmd.ExecuteReader();
                                    try
                                    {
                                        if (sqlReader1.Read())
                                        {
                                            BaseFile = sqlReader1.GetString(sqlReader1.GetOrdinal("LongPath"));
                                            // The null check keeps a StoreName already read for
                                            // methods other than 0.
                                            if (BaseStoreMethod == 0 && BaseStoreName == null)
                                            {
                                                BaseStoreName = BaseFile + "." + Ext;
                                            }
                                        }
                                        sqlReader1.Close();
                                    }
                                    catch (Exception ex7)
                                    {
                                        sqlReader1.Close();
                                    }
                                }
                                // A null BaseFile, from a row with no Filename and no LongPaths
                                // entry, throws here and ends in the catch at the end of this
                                // branch. bHasPatches then stays false.
                                if (BaseFile.Length > 255)
                                {
                                    queryString = "SELECT Top 1 P.* FROM Patch P  LEFT OUTER JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName  LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID  WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + BaseFile.Replace("'", "''") + "' AND L.SetNameID = " + SNID + " AND P.PatchStatus = 0";
                                }
                                else
                                {
                                    queryString = "SELECT * FROM Patch WHERE FileName = '" + BaseFile.Replace("'", "''") + "' AND SetNameID = " + SNID + " AND PatchStatus = 0";
                                }
                                sqlCmd.CommandText = queryString;
                                Manager.WriteLog("QUERY 5 - " + sqlCmd.CommandText);
                                if (sqlCmd.Connection.State != ConnectionState.Open)
                                {
                                    sqlCmd.Connection.Open();
                                }
                                sqlReader1 = sqlCmd.ExecuteReader();
                                try
                                {
                                    if (sqlReader1.HasRows)
                                    {
                                        while (!bHasPatches && sqlReader1.Read())
                                        {
                                            // Only the Patch row whose CatalogID equals the chosen
                                            // base record's ID counts. As above, reading stops once
                                            // bHasPatches is true.
                                            if (RcdID == Convert.ToInt32(sqlReader1["CatalogID"]))
                                            {
                                                PatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sqlReader1.GetString(sqlReader1.GetOrdinal("BasePatchName"));
                                                if (File.Exists(PatchPath))
                                                {
                                                    bHasPatches = true;
                                                }
                                                else
                                                {
                                                    bHasPatches = false;
                                                }
                                            }
                                            else
                                            {
                                                bHasPatches = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bHasPatches = false;
                                    }
                                    sqlReader1.Close();
                                }
                                catch (Exception ex8)
                                {
                                    sqlReader1.Close();
                                }
                            }
                            else
                            {
                                // Read returned no row even though HasRows was true. Only the
                                // reader is closed and all base fields keep their defaults.
                                sqlReader.Close();
                            }
                        }
                        else
                        {
                            // No base row was found, so the code checks the Patch table for the
                            // item's own name, as PatchType 1 does. The base fields stay at their
                            // defaults, but AddBaseInfo still receives them with this bHasPatches.
                            sqlReader.Close();
                            if (pS.Length > 255)
                            {
                                queryString = "SELECT Top 1 P.* FROM Patch P  LEFT OUTER JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName  LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID  WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + pS.Replace("'", "''") + "' AND  L.SetNameID = " + SNID + " AND P.PatchStatus = 0";
                            }
                            else
                            {
                                queryString = "SELECT * FROM Patch WHERE FileName = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID + " AND PatchStatus = 0";
                            }
                            sqlCmd.CommandText = queryString;
                            Manager.WriteLog("QUERY 6 - " + sqlCmd.CommandText);
                            if (sqlCmd.Connection.State != ConnectionState.Open)
                            {
                                sqlCmd.Connection.Open();
                            }
                            sqlReader1 = sqlCmd.ExecuteReader();
                            try
                            {
                                if (sqlReader1.HasRows)
                                {
                                    // Only the first Patch row is examined, and its CatalogID is
                                    // not compared with any record ID, unlike the loops of query 1
                                    // and query 5.
                                    if (sqlReader1.Read())
                                    {
                                        PatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sqlReader1.GetString(sqlReader1.GetOrdinal("BasePatchName"));
                                        if (File.Exists(PatchPath))
                                        {
                                            bHasPatches = true;
                                        }
                                        else
                                        {
                                            bHasPatches = false;
                                        }
                                    }
                                    else
                                    {
                                        bHasPatches = false;
                                    }
                                }
                                else
                                {
                                    bHasPatches = false;
                                }
                                sqlReader1.Close();
                            }
                            catch (Exception ex9)
                            {
                                sqlReader1.Close();
                            }
                        }
                    }
                    catch (Exception ex6)
                    {
                        // Any failure in the base or patch lookup lands here. The rest of the
                        // method continues with the values gathered so far.
                        sqlReader.Close();
                    }
                }
                else if (DependentPath != "" && DependentPath != null && DependentPath != "Full")
                {
                    // Setting this makes the method call AddBaseInfo and mark the result as having
                    // a dependent file, whatever the PatchType.
                    HasDependentFile = true;
                    if (bPathID == true)
                    {
                        // bPathID chooses the match: the LongPathID column with the item's long
                        // path ID, or Filename with pS. Both use LIKE on SubFolder with
                        // DependentFolder.
                        queryString = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = "
                                + SNID + " AND SubFolder LIKE '" + DependentPath.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                    }
                    else
                    {
                        queryString = "SELECT * FROM FullCatalog WHERE Filename = '" + pS.Replace("'", "''")
                                     + "' AND SetNameID = " + SNID + " AND SubFolder LIKE '" + DependentPath.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                    }
                    sqlCmd.CommandText = queryString;
                    Manager.WriteLog("QUERY 7 - " + sqlCmd.CommandText);
                    if (sqlCmd.Connection.State != ConnectionState.Open)
                    {
                        sqlCmd.Connection.Open();
                    }
                    // Outside the PatchType 2 branch, sqlCmd is still bound to sqlConn, so this
                    // query runs on the shared connection.
                    sqlReader = sqlCmd.ExecuteReader();

                    string cStoreQy = "((PLUGIN = '') Or (PLUGIN IS NULL)) ";

                    try
                    {
                        // Without rows, queryString becomes an exact SubFolder match on FirstSlash
                        // of FullPFolder. With rows, queryString keeps query 7's text, so the same
                        // query runs a second time below.
                        if (!(sqlReader.HasRows))
                        {
                            // Here FullPFolder is still the value copied from cRestCopy, because
                            // the rewrite into a LIKE condition happens only in the PatchType 2
                            // branch.
                            SourceFolder = FirstSlash(FullPFolder);
                            if (bPathID == true)
                            {
                                queryString = "SELECT * FROM FullCatalog WHERE LongPathID = " + LongPathID + " AND SetNameID = " + SNID
                                              + " AND SubFolder = '" + SourceFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                queryString = "SELECT * FROM FullCatalog WHERE Filename = '" + pS.Replace("'", "''") + "' AND SetNameID = " + SNID
                                              + " AND SubFolder = '" + SourceFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
                            }
                            sqlReader.Close();
                        }
                    }
                    catch (Exception ex10)
                    {
                        sqlReader.Close();
                    }

                    sqlCmd.CommandText = queryString;

                    Manager.WriteLog("QUERY 8 - " + sqlCmd.CommandText);

                    Manager.WriteLog("PRS : RestoreAll - " + Manager.RestoreAll + "; PlugIn - " + cStoreQy);
                    if (sqlCmd.Connection.State != ConnectionState.Open)
                    {
                        sqlCmd.Connection.Open();
                    }

                    // The reader from query 7 may already be closed. Any error from closing it
                    // again is ignored, so query 8 can always be started.
                    try
                    {
                        sqlReader.Close();
                    }
                    catch (Exception ex16)
                    {
                    }
                    sqlReader = sqlCmd.ExecuteReader();
                    try
                    {
                        // Only the newest matching row (DateStamp DESC) is read as the dependent
                        // base record.
                        if (sqlReader.Read())
                        {
                            PathID = 0;
                            try
                            {
                                if ((sqlReader["ID"] == null) || (sqlReader["ID"] == System.DBNull.Value))
                                {
                                    RcdID = 0;
                                }
                                else
                                {
                                    RcdID = Convert.ToInt32(sqlReader["ID"]);
                                }
                                Manager.WriteLog("step 1.1");
                                if (sqlReader.GetValue(sqlReader.GetOrdinal("Filename")) == System.DBNull.Value)
                                {
                                    if ((sqlReader["LPathID"] == null) || (sqlReader["LPathID"] == System.DBNull.Value))
                                    {
                                        PathID = 0;
                                    }
                                    else
                                    {
                                        PathID = Convert.ToInt32(sqlReader["LPathID"]);
                                    }
                                }
                                else
                                {
                                    BaseFile = sqlReader.GetString(sqlReader.GetOrdinal("Filename"));
                                }
                                if ((sqlReader["LPathID"] == null) || (sqlReader["LPathID"] == System.DBNull.Value))
                                {
                                    PathID = 0;
                                }
                                else
                                {
                                    PathID = Convert.ToInt32(sqlReader["LPathID"]);
                                }
                            }
                            catch (Exception ex15)
                            {
                                Manager.WriteLog("Excp - " + ex15.Message.ToString());
                            }
                            BaseExt = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
                            BaseSNID = sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
                            BaseDateStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
                            BaseAttrib = NGrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));

                            if ((sqlReader["StoreMethod"] == null) || (sqlReader["StoreMethod"] == System.DBNull.Value))
                            {
                                BaseStoreMethod = 0;
                            }
                            else
                            {
                                BaseStoreMethod = Convert.ToInt32(sqlReader["StoreMethod"]);
                            }
                            if ((sqlReader["EncryptMethod"] == null) || (sqlReader["EncryptMethod"] == System.DBNull.Value))
                            {
                                BaseEncryptMethod = 0;
                            }
                            else
                            {
                                BaseEncryptMethod = Convert.ToInt32(sqlReader["EncryptMethod"]);
                            }
                            if ((sqlReader["SubFolder"] == null) || (sqlReader["SubFolder"] == System.DBNull.Value))
                            {
                                BaseSubFolder = "";
                            }
                            else
                            {
                                BaseSubFolder = Convert.ToString(sqlReader["SubFolder"]);
                            }
                            // A null BackupLocation is replaced by "1000". Otherwise the column
                            // text becomes the DeviceLocation passed to the constructor.
                            if ((sqlReader["BackupLocation"] == null) || (sqlReader["BackupLocation"] == System.DBNull.Value))
                            {
                                DeviceLocation = "1000";
                            }
                            else
                            {
                                DeviceLocation = Convert.ToString(sqlReader["BackupLocation"]);
                            }
                            // A long-path row has no Filename, and this branch does not look it up in
                            // LongPaths, so its BaseStoreName stays null.
                            if (BaseStoreMethod == 0)
                            {
                                if (sqlReader["Filename"] != System.DBNull.Value)
                                {
                                    BaseStoreName = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + Ext;
                                }
                            }
                            else
                            {
                                BaseStoreName = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
                            }
                            if ((sqlReader["OrigSize"] == null) || (sqlReader["OrigSize"] == System.DBNull.Value))
                            {
                                BaseOrigSize = 0;
                            }
                            else
                            {
                                BaseOrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                            }
                            if ((sqlReader["PrepSize"] == null) || (sqlReader["PrepSize"] == System.DBNull.Value))
                            {
                                BasePrepSize = 0;
                            }
                            else
                            {
                                BasePrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                            }
                            // The Patch column of the chosen row decides whether a patch file is
                            // looked up. Only the value 1 leads to query 9, and a null counts as
                            // 0.
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("Patch")) == System.DBNull.Value)
                            {
                                DependRecordID = 0;
                            }
                            else
                            {
                                DependRecordID = sqlReader.GetInt32(sqlReader.GetOrdinal("Patch"));
                            }
                            // If any getter above throws, the catch below closes the reader.
                            // DependRecordID then keeps its last value, and the query 9 step is
                            // skipped unless it was already set to 1.
                            sqlReader.Close();
                        }
                    }
                    catch (Exception ex11)
                    {
                        sqlReader.Close();
                    }
                    if (DependRecordID == 1)
                    {
                        // Names longer than 255 characters are cut to their first 250 before the
                        // lookup. Example: a 300-character FileName is compared with '=' against
                        // its 250-character prefix.
                        if (cRestCopy.FileName.Length > 255)
                        {
                            tempPS = cRestCopy.FileName.Substring(0, 250);
                        }
                        else
                        {
                            tempPS = cRestCopy.FileName;
                        }

                        queryString = "SELECT * FROM Patch WHERE FileName = '" + tempPS.Replace("'", "''") + "' AND SetNameID = " + SNID + " AND PatchStatus = 0";
                        sqlCmd.CommandText = queryString;
                        Manager.WriteLog("QUERY 9 - " + sqlCmd.CommandText);
                        if (sqlCmd.Connection.State != ConnectionState.Open)
                        {
                            sqlCmd.Connection.Open();
                        }
                        sqlReader = sqlCmd.ExecuteReader();
                        try
                        {
                            if (sqlReader.HasRows)
                            {
                                // Every row is read and the last one whose CatalogID equals RcdID
                                // sets DependPatchPath. Neither the file's existence nor
                                // bHasPatches is checked or changed here.
                                while (sqlReader.Read())
                                {
                                    if (RcdID == Convert.ToInt32(sqlReader["CatalogID"]))
                                    {
                                        DependPatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sqlReader.GetString(sqlReader.GetOrdinal("BasePatchName"));
                                    }
                                }
                            }
                            sqlReader.Close();
                        }
                        catch (Exception ex13)
                        {

                            sqlReader.Close();
                        }
                    }
                }



                // Plug-in handling runs after the patch and dependent logic, whichever branch ran.
                // For "Active Directory" the local machine name is passed to hasActDir.
                if (PlugIn == "Active Directory")
                {
                    String myDomain = System.Environment.MachineName;
                    NGrestoreUI.hasActDir(myDomain);
                }
                else if (PlugIn == "SQL Server")
                {
                    // For SQL Server backups, the SetNames row whose ID is the item's SNID
                    // supplies the instance name and the stored user and password, which are
                    // decrypted with StringDecrypt.
                    queryString = "SELECT * FROM SetNames WHERE ID = " + SNID;
                    sqlCmd.CommandText = queryString;
                    Manager.WriteLog("QUERY 10 - " + sqlCmd.CommandText);
                    if (sqlCmd.Connection.State != ConnectionState.Open)
                    {
                        sqlCmd.Connection.Open();
                    }
                    sqlReader1 = sqlCmd.ExecuteReader();
                    try
                    {
                        if (sqlReader1.HasRows)
                        {
                            if (sqlReader1.Read())
                            {
                                // A null SQLInstance gives an empty string, so the result never
                                // carries null in these three fields when a row is read.
                                if (sqlReader1.GetValue(sqlReader1.GetOrdinal("SQLInstance")) == System.DBNull.Value)
                                {
                                    SQLInstance = "";
                                }
                                else
                                {
                                    SQLInstance = sqlReader1.GetString(sqlReader1.GetOrdinal("SQLInstance"));
                                }
                                if (sqlReader1.GetValue(sqlReader1.GetOrdinal("SQLUser")) == System.DBNull.Value)
                                {
                                    sqlUser = "";
                                }
                                else
                                {
                                    sqlUser = NGrestoreUI.StringDecrypt(sqlReader1.GetString(sqlReader1.GetOrdinal("SQLUser")));
                                }
                                if (sqlReader1.GetValue(sqlReader1.GetOrdinal("SQLUser")) == System.DBNull.Value)
                                {
                                    sqlPass = "";
                                }
                                else
                                {
                                    sqlPass = NGrestoreUI.StringDecrypt(sqlReader1.GetString(sqlReader1.GetOrdinal("SQLPass")));
                                }
                            }
                        }

                        sqlReader1.Close();
                    }
                    catch (Exception ex17)
                    {
                        sqlReader1.Close();
                    }
                }

                // The reference comparison disposes only a connection created in the PatchType 2
                // path. The shared sqlConn is left open for later calls.
                if (sqlCmd.Connection != sqlConn)
                {
                    sqlCmd.Connection.Dispose();
                }
                // The arguments are positional and must match the constructor's parameter order.
                // pS is passed both as the name and again as the eighth argument, and Type is
                // still null here.
                cRest = new cRestore(t, pS, Ext, SubFolder, SNID,
                                              DateStamp, Attrib, pS,
                                              StoreMethod, StoreName, EncryptMethod,
                                              PlugIn, sFile,
                                              OrigSize, PrepSize, PatchType,
                                              Type, bPatchExists, PatchPath,
                                              LongPathID, DeviceLocation);
                cRest.SQLInstance = SQLInstance;
                cRest.SQLUser = sqlUser;
                cRest.SQLPass = sqlPass;
                // When PatchType is 1 and a dependent folder also applies, this branch wins, and
                // bHasPatches reaches the result through AddBaseInfo instead of bBaseExists.
                if (PatchType == 2 || HasDependentFile)
                {
                    cRest.AddBaseInfo(RcdID, BaseFile, BaseExt, BaseSubFolder, BaseSNID,
                                  BaseDateStamp, BaseAttrib, BaseFile,
                                  BaseStoreMethod, BaseStoreName, BaseEncryptMethod,
                                  BaseOrigSize, BasePrepSize, bHasPatches);
                }
                else if (PatchType == 1)
                {
                    // For PatchType 1 only the existence flag from query 1 is stored. There are no
                    // base fields to add.
                    cRest.bBaseExists = bHasPatches;
                }
                if (HasDependentFile)
                {
                    cRest.HasDependentFile = true;
                    cRest.DependentFolder = DependentPath;
                }
                // 1 marks a completed lookup. The catch below sets 2 instead, so callers can check
                // which happened.
                cRest.HasFullInformation = 1;
            }
            catch (Exception ex)
            {
                // Any uncaught error discards everything gathered so far. The result is a default
                // cRestore, not the partly filled one.
                Manager.WriteLog("Error in PopulateRestore_SQLDB() - " + ex.Message.ToString());
                cRest = new cRestore();
                cRest.HasFullInformation = 2;
            }
            return cRest;
        }

        /// <summary>
        /// On closing, the handler deletes BCRestore.ini from the database folder and ends any open
        /// FTP session. Errors are swallowed and e.Cancel is never set here, so this handler does
        /// not stop the form from closing.
        /// </summary>
        private void calbeZo_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {

                // The folder comes from removing "backup.mdb" from _DBPath. For example,
                // "C:\Data\backup.mdb" becomes "C:\Data\" before AppendBS and the file name are
                // added. Replace is case-sensitive and removes every occurrence.
                if (File.Exists(Manager.AppendBS(_DBPath.Replace("backup.mdb", "")) + "BCRestore.ini"))
                {
                    File.Delete(Manager.AppendBS(_DBPath.Replace("backup.mdb", "")) + "BCRestore.ini");
                }
                Manager.WriteLog("Closing restore window", 0);
                // The FTP session is torn down only when connected, in the order Logout,
                // ReleaseFTPComponent, Disconnect.
                if (NGrestoreUI.cColRest.FTPConnected())
                {
                    Manager.WriteLog("Closing restore window ftp connection", 0);
                    NGrestoreUI.cColRest.Logout();
                    NGrestoreUI.cColRest.ReleaseFTPComponent();
                    NGrestoreUI.cColRest.Disconnect();
                }
            }
            catch (Exception ex)
            {


            }
        }
    }//end class
}
