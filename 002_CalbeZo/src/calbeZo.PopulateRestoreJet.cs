/*
 * Builds a cRestore record from the current row of a catalog reader, then adds patch-base details
 * drawn from further queries on its own connection. First every needed column is copied out of the
 * incoming reader, and the reader is closed. The row's Patch value then picks a branch. For 1, the
 * Patch table is checked for a reference file tied to this catalog ID. For 2, the newest Catalog
 * row marked Patch = 1 for the same file and set is looked up, and its reference file is checked.
 * Plugin type "Active Directory" can stop the build with a message, and any exception yields an
 * empty cRestore.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Works on the reader's current row, so the caller must already have called Read() on it.
        /// On the normal path the reader is closed here. The result is a filled cRestore, or null
        /// when Active Directory is online for an "Active Directory" entry, or a default cRestore
        /// after any exception, so callers must tell these three cases apart.
        /// </summary>
        private cRestore PopulateRestore(OleDbDataReader oleReader)
        {
            Manager.WriteLog("CALLING PopulateRestore(oleReader)...");
            string sFileName = null,
                        sExt,
                        sSubFolder;
            long lCatalogID,
                        lSetNameID;
            DateTime dModDate;
            string sAttrib,
                        strBackupFileName;
            int iStoreMethod;
            int iEncryption;
            string sPluginType,
                        sBackupLocation;
            double dOrigSize, dCompSize;
            string sOrigFile;
            long lPatch;
            string sPatchFile = "";
            // These o-prefixed locals hold the base record's fields for Patch = 2. They start at
            // defaults, so AddBaseInfo still gets defined values when no base row is found.
            string sOrifile = null, oExt = null, oSubFolder = null;
            long oSetID = 0;
            DateTime oModDate = default(DateTime);
            string oAttrib = null;
            int oStore = 0, oEncryption = 0;
            string oStoreName = null;
            double oOrigSize = 0, oCompSize = 0;
            long lOrigID = 0, lLongIDa = 0;
            string fullPluginFolder;
            string cmdText, patchRef = null, ofile;
            // pexist stays false unless a matching Patch row names a reference file that exists on
            // disk. It ends up in bBaseExists for Patch = 1, or in AddBaseInfo for Patch = 2.
            bool pexist = false;
            bool patchavailable;

            bool bIsLongPath;
            // lLongID stays 0 when LongPathID is null, and that 0 is what the cRestore receives.
            long lLongID = 0;

            // cmd1 is reused for every follow-up query. Its parameters are cleared before each new
            // text because OleDb binds ? placeholders by position, so leftover values would shift
            // into the wrong slots.
            OleDbCommand cmd1 = new OleDbCommand();
            cmd1.Connection = getConnection();

            try
            {
                lCatalogID = oleReader.GetInt32(oleReader.GetOrdinal("ID"));
                // A null LongPathID means the row is found by Filename. Any value switches the
                // later Catalog lookups to match on LongPathID instead and to bind no filename
                // parameter.
                if (oleReader.GetValue(oleReader.GetOrdinal("LongPathID")) == DBNull.Value)
                {
                    bIsLongPath = false;
                }
                else
                {
                    bIsLongPath = true;
                    lLongID = oleReader.GetInt32(oleReader.GetOrdinal("LongPathID"));
                }

                sFileName = oleReader.GetString(oleReader.GetOrdinal("OrigName")); // THIS IS THE ORIGINAL NAME FROM OS
                sOrigFile = oleReader.GetString(oleReader.GetOrdinal("File"));
                sExt = oleReader.GetString(oleReader.GetOrdinal("Extension"));
                lSetNameID = oleReader.GetInt32(oleReader.GetOrdinal("SetNameID"));
                dModDate = oleReader.GetDateTime(oleReader.GetOrdinal("DateStamp"));
                // Attributes is passed through NGrestoreUI.DecryptString before use. Unlike most
                // columns here it has no DBNull guard, so a null value makes GetString throw and
                // ends in the catch block.
                sAttrib = NGrestoreUI.DecryptString(oleReader.GetString(oleReader.GetOrdinal("Attributes")));
                // A null StoreMethod is treated the same as 0.
                if (oleReader.GetValue(oleReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                {
                    iStoreMethod = 0;
                }
                else
                {
                    iStoreMethod = oleReader.GetInt32(oleReader.GetOrdinal("StoreMethod"));
                }

                // With store method 0, the backup name is built from the Filename column plus the
                // extension, so "report" and "docx" give "report.docx". Any other method uses
                // StoreName exactly as stored.
                if (iStoreMethod == 0)
                {
                    strBackupFileName = oleReader.GetString(oleReader.GetOrdinal("Filename")) + "." + sExt;
                }
                else
                {
                    strBackupFileName = oleReader.GetString(oleReader.GetOrdinal("StoreName")); // SYSTEM NAME
                }

                if (oleReader.GetValue(oleReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                {
                    iEncryption = 0;
                }
                else
                {
                    iEncryption = oleReader.GetInt32(oleReader.GetOrdinal("EncryptMethod"));
                }

                if (oleReader.GetValue(oleReader.GetOrdinal("SubFolder")) == DBNull.Value)
                {
                    sSubFolder = "";
                }
                else
                {
                    sSubFolder = oleReader.GetString(oleReader.GetOrdinal("SubFolder"));
                }

                // A null BackupLocation falls back to the literal string "1000". For Patch = 2
                // entries with a base row, the base's value replaces this later on.
                if (oleReader.GetValue(oleReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                {
                    sBackupLocation = "1000";
                }
                else
                {
                    sBackupLocation = oleReader.GetString(oleReader.GetOrdinal("BackupLocation"));
                }

                if (oleReader["OrigSize"] is null || oleReader["OrigSize"] == DBNull.Value)
                {
                    dOrigSize = 0;
                }
                else
                {
                    dOrigSize = Convert.ToDouble(oleReader["OrigSize"]);
                }

                if (oleReader["PrepSize"] is null || oleReader["PrepSize"] == DBNull.Value)
                {
                    dCompSize = 0;
                }
                else
                {
                    dCompSize = Convert.ToDouble(oleReader["PrepSize"]);
                }

                // Patch decides the later branches. 1 and 2 each run their own lookups, while 0
                // (also used for null) and any other value skip all patch work.
                if (oleReader.GetValue(oleReader.GetOrdinal("Patch")) == DBNull.Value)
                {
                    lPatch = 0;
                }
                else
                {
                    lPatch = oleReader.GetInt32(oleReader.GetOrdinal("Patch"));
                }

                // Only the values "Active Directory" and "SQL Server" trigger extra steps below. A
                // null plugin becomes "" and takes neither.
                if (oleReader.GetValue(oleReader.GetOrdinal("Plugin")) == DBNull.Value)
                {
                    sPluginType = "";
                }
                else
                {
                    sPluginType = oleReader.GetString(oleReader.GetOrdinal("Plugin"));
                }

                // A non-empty FullPFolder switches the Patch = 2 lookup to match on SubFolder
                // instead of limiting by catalog ID.
                if (oleReader.GetValue(oleReader.GetOrdinal("FullPFolder")) == DBNull.Value)
                {
                    fullPluginFolder = "";
                }
                else
                {
                    fullPluginFolder = oleReader.GetString(oleReader.GetOrdinal("FullPFolder"));
                }

                // All columns must be read before this Close, because reading from a closed data
                // reader throws.
                oleReader.Close();
                // Patch = 1: look for a reference file recorded against this exact catalog entry.
                if (lPatch == 1L)
                {
                    // PATCH CHECK.... CONSIDERINGTHAT NO PATCH FILES THAT HAVE BEEN CHANGED WILL HAVE A PATCH
                    // CHECK FOR PATCH REFRENCE FILE
                    if (sFileName.Length > 255)
                    {
                        // Names longer than 255 characters are cut to their first 250 before the
                        // lookup. A 300-character name gives 250 characters, while a 255-character
                        // name stays whole.
                        ofile = sFileName.Substring(0, 250);
                    }
                    else
                    {
                        ofile = sFileName;
                    }

                    // FileName is bound as a parameter, and SetNameID is spliced in as a number.
                    // Only rows with PatchStatus 0 are considered.
                    cmdText = "SELECT * FROM Patch WHERE FileName = ? AND SetNameID = " + lSetNameID + " AND PatchStatus = 0";
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.AddWithValue("?", ofile);
                    cmd1.CommandText = cmdText;
                    Manager.WriteLog("QUERY 1 - " + cmd1.CommandText);
                    // The connection is opened only when it is not already open, because calling
                    // Open on an open OleDbConnection throws.
                    if (cmd1.Connection.State != ConnectionState.Open)
                        cmd1.Connection.Open();
                    var PatchReader = cmd1.ExecuteReader();
                    if (PatchReader.HasRows)
                    {
                        while (PatchReader.Read())
                        {
                            // A row counts only when its CatalogID is this entry's ID. The first
                            // matching row decides pexist and ends the loop.
                            if (lCatalogID == PatchReader.GetInt32(PatchReader.GetOrdinal("CatalogID")))
                            {
                                // patchRef is set whenever a row matches, even if the file is
                                // missing. So it can be non-null while pexist is false.
                                patchRef = NGrestoreUI.AppendBS(getPatchRefPath()) + PatchReader.GetString(PatchReader.GetOrdinal("BasePatchName"));
                                if (System.IO.File.Exists(patchRef))
                                {
                                    pexist = true;
                                }
                                else
                                {
                                    pexist = false;
                                }
                                break;
                            }
                            else
                            {
                                pexist = false;
                            }
                        }
                    }
                    else
                    {
                        pexist = false;
                    }

                    PatchReader.Close();
                }

                // These two reach the cRestore constructor with these values on every path.
                patchavailable = false;
                sPatchFile = "";
                // Patch = 2: find a base record marked Patch = 1 and check its reference file
                // instead.
                if (lPatch == 2L)
                {
                    // HAS PATCH RECORDS - AVAIL FOR PATCH


                    // FIND THE LAST FILE
                    cmd1.Parameters.Clear();
                    if (fullPluginFolder != "")
                    {
                        // THIS IS A SQL OR SHADOWCOPY(PATCHES WILL BE FULL PATH)
                        string folderFilter;
                        // Without a trailing slash, both forms are accepted. For example,
                        // "DB/Data" binds "DB/Data" and "DB/Data/", while "DB/Data/" binds only
                        // itself.
                        if (!fullPluginFolder.EndsWith("/"))
                        {
                            folderFilter = " (([SubFolder] LIKE ?) OR ([SubFolder] LIKE ?)) ";
                        }
                        else
                        {
                            folderFilter = " ([SubFolder] LIKE ?) ";
                        }

                        if (bIsLongPath)
                        {
                            // In this folder branch there is no ID < lCatalogID limit, so the
                            // newest Patch = 1 row by DateStamp is taken whatever its ID.
                            cmdText = "SELECT * FROM Catalog WHERE LongPathID = " + lLongID + " AND SetNameID = " + lSetNameID + " AND " + folderFilter + " AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        else
                        {
                            cmdText = "SELECT * FROM Catalog WHERE Filename = ? AND SetNameID = " + lSetNameID + " AND " + folderFilter + " AND Patch = 1 ORDER BY DateStamp DESC";
                            // The filename parameter is added before the folder values because its
                            // ? comes first in the query text.
                            cmd1.Parameters.AddWithValue("?", sFileName);
                        }

                        cmd1.Parameters.AddWithValue("?", fullPluginFolder);
                        if (!fullPluginFolder.EndsWith("/"))
                        {
                            cmd1.Parameters.AddWithValue("?", fullPluginFolder + "/");
                        }
                    }
                    else
                    {
                        // NOT SQL OR SHADOWCOPY, NO NEED FOR subfolder
                        if (bIsLongPath)
                        {
                            // ID < lCatalogID limits the search to rows catalogued before this
                            // entry. The newest of those by DateStamp comes first.
                            cmdText = "SELECT * FROM Catalog WHERE LongPathID = " + lLongID + " AND SetNameID = " + lSetNameID + " AND ID < " + lCatalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        else
                        {
                            cmdText = "SELECT * FROM Catalog WHERE Filename = ? AND SetNameID = " + lSetNameID + " AND ID < " + lCatalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                            cmd1.Parameters.AddWithValue("?", sFileName);
                        }
                    }

                    cmd1.CommandText = cmdText;
                    Manager.WriteLog("QUERY 2 - " + cmd1.CommandText);
                    if (cmd1.Connection.State != ConnectionState.Open)
                        cmd1.Connection.Open();
                    var PatchReader = cmd1.ExecuteReader();
                    // When the first lookup finds nothing, a second query is built. In the folder
                    // case it compares SubFolder for equality with FirstSlash(fullPluginFolder).
                    if (!PatchReader.HasRows) // Try older versions...
                    {
                        cmd1.Parameters.Clear();
                        // SEARCH SUBFOLDER IF ITS IN A SUBFOLDER
                        if (fullPluginFolder != "")
                        {
                            // THIS IS A SQL OR SHADOWCOPY(PATCHES WILL BE FULL PATH)
                            var subfolder = FirstSlash(fullPluginFolder);
                            if (bIsLongPath)
                            {
                                cmdText = "SELECT * FROM Catalog WHERE LongPathID = " + lLongID + " AND SetNameID = " + lSetNameID + " AND SubFolder = ? AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                cmdText = "SELECT * FROM Catalog WHERE Filename = ? AND SetNameID = " + lSetNameID + " AND SubFolder = ? AND Patch = 1 ORDER BY DateStamp DESC";
                                cmd1.Parameters.AddWithValue("?", sFileName);
                            }

                            // A null result from FirstSlash is bound as "", so the parameter count
                            // still matches the placeholders.
                            cmd1.Parameters.AddWithValue("?", subfolder ?? "");
                        }
                        else
                        {
                            // NOT SQL OR SHADOWCOPY, NO NEED FOR subfolder
                            if (bIsLongPath)
                            {
                                cmdText = "SELECT * FROM Catalog WHERE LongPathID = " + lLongID + " AND SetNameID = " + lSetNameID + " AND ID < " + lCatalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                cmdText = "SELECT * FROM Catalog WHERE Filename = ? AND SetNameID = " + lSetNameID + " AND ID < " + lCatalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                                cmd1.Parameters.AddWithValue("?", sFileName);
                            }
                        }

                        // The empty reader is closed before cmd1 runs a new command text.
                        PatchReader.Close();
                        cmd1.CommandText = cmdText;
                        Manager.WriteLog("QUERY 3 - " + cmd1.CommandText);
                        if (cmd1.Connection.State != ConnectionState.Open)
                            cmd1.Connection.Open();
                        PatchReader = cmd1.ExecuteReader();
                    }

                    // Only the first row is used, which is the newest by DateStamp because of the
                    // ORDER BY.
                    if (PatchReader.HasRows)
                    {
                        if (PatchReader.Read())
                        {
                            lOrigID = PatchReader.GetInt32(PatchReader.GetOrdinal("ID"));
                            // A base row with no Filename takes its name from LongPaths, found
                            // through its own LongpathID.
                            if (PatchReader.GetValue(PatchReader.GetOrdinal("Filename")) == DBNull.Value)
                            {
                                lLongIDa = PatchReader.GetInt32(PatchReader.GetOrdinal("LongpathID"));
                                var lcmd = new OleDbCommand("SELECT * FROM LongPaths WHERE PathID = " + lLongIDa, cmd1.Connection);
                                Manager.WriteLog("QUERY 4 - " + lcmd.CommandText);
                                if (cmd1.Connection.State != ConnectionState.Open)
                                    cmd1.Connection.Open();
                                var lreader = lcmd.ExecuteReader();
                                if (lreader.Read())
                                {
                                    sOrifile = lreader.GetString(lreader.GetOrdinal("LongPath"));
                                }

                                lreader.Close();
                            }
                            else
                            {
                                sOrifile = PatchReader.GetString(PatchReader.GetOrdinal("Filename"));
                            }

                            // The base row's columns are copied with the same null defaults as the
                            // main row.
                            oExt = PatchReader.GetString(PatchReader.GetOrdinal("Extension"));
                            oSetID = PatchReader.GetInt32(PatchReader.GetOrdinal("SetNameID"));
                            oModDate = PatchReader.GetDateTime(PatchReader.GetOrdinal("DateStamp"));
                            oAttrib = NGrestoreUI.DecryptString(PatchReader.GetString(PatchReader.GetOrdinal("Attributes")));
                            if (PatchReader.GetValue(PatchReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                            {
                                oStore = 0;
                            }
                            else
                            {
                                oStore = PatchReader.GetInt32(PatchReader.GetOrdinal("StoreMethod"));
                            }

                            // The base store name follows the same rule as the main row: store
                            // method 0 joins Filename with sExt, and any other method uses
                            // StoreName.
                            if (oStore == 0)
                            {
                                oStoreName = PatchReader.GetString(PatchReader.GetOrdinal("Filename")) + "." + sExt;
                            }
                            else
                            {
                                oStoreName = PatchReader.GetString(PatchReader.GetOrdinal("StoreName")); // SYSTEM NAME
                            }

                            if (PatchReader.GetValue(PatchReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                            {
                                oEncryption = 0;
                            }
                            else
                            {
                                oEncryption = PatchReader.GetInt32(PatchReader.GetOrdinal("EncryptMethod"));
                            }

                            if (PatchReader.GetValue(PatchReader.GetOrdinal("SubFolder")) == DBNull.Value)
                            {
                                oSubFolder = "";
                            }
                            else
                            {
                                oSubFolder = PatchReader.GetString(PatchReader.GetOrdinal("SubFolder"));
                            }

                            // This overwrites the main row's BackupLocation, so the cRestore
                            // carries the base record's location whenever a base row was found.
                            if (PatchReader.GetValue(PatchReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                            {
                                sBackupLocation = "1000";
                            }
                            else
                            {
                                sBackupLocation = PatchReader.GetString(PatchReader.GetOrdinal("BackupLocation"));
                            }

                            if (PatchReader["OrigSize"] is null || PatchReader["OrigSize"] == DBNull.Value)
                            {
                                oOrigSize = 0;
                            }
                            else
                            {
                                oOrigSize = Convert.ToDouble(PatchReader["OrigSize"]);
                            }

                            if (PatchReader["PrepSize"] is null || PatchReader["PrepSize"] == DBNull.Value)
                            {
                                oCompSize = 0;
                            }
                            else
                            {
                                oCompSize = Convert.ToDouble(PatchReader["PrepSize"]);
                            }

                            // All base columns are read, so PatchReader is closed before cmd1 is
                            // reused for the reference lookup.
                            PatchReader.Close();
                            if (sOrifile.Length > 255)
                            {
                                ofile = sOrifile.Substring(0, 250);
                            }
                            else
                            {
                                ofile = sOrifile;
                            }

                            // This is the same Patch table query as for Patch = 1, but with the
                            // base record's name. Matches are tested against lOrigID rather than
                            // this entry's ID.
                            cmdText = "SELECT * FROM Patch WHERE FileName = ? AND SetNameID = " + lSetNameID + " AND PatchStatus = 0";
                            cmd1.Parameters.Clear();
                            cmd1.Parameters.AddWithValue("?", ofile);
                            cmd1.CommandText = cmdText;
                            Manager.WriteLog("QUERY 5 - " + cmd1.CommandText);
                            if (cmd1.Connection.State != ConnectionState.Open)
                                cmd1.Connection.Open();
                            var PatchReader2 = cmd1.ExecuteReader();
                            if (PatchReader2.HasRows)
                            {
                                while (PatchReader2.Read())
                                {
                                    // The base's reference file is accepted only when the Patch
                                    // row belongs to the base record's catalog ID. As in the first
                                    // loop, the first matching row decides pexist.
                                    if (lOrigID == PatchReader2.GetInt32(PatchReader2.GetOrdinal("CatalogID")))
                                    {
                                        patchRef = NGrestoreUI.AppendBS(getPatchRefPath()) + PatchReader2.GetString(PatchReader2.GetOrdinal("BasePatchName"));
                                        if (System.IO.File.Exists(patchRef))
                                        {
                                            pexist = true;
                                        }
                                        else
                                        {
                                            pexist = false;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        pexist = false;
                                    }
                                }
                            }
                            else
                            {
                                pexist = false;
                            }

                            PatchReader2.Close();
                        }
                    }
                    else  // No Patch was made that made file, Patch check
                    {
                        // No base row was found, so the entry's own name is checked in the Patch
                        // table instead.
                        PatchReader.Close();

                        // CHECK FOR PATCH REFRENCE FILE
                        if (sFileName.Length > 255)
                        {
                            ofile = sFileName.Substring(0, 250);
                        }
                        else
                        {
                            ofile = sFileName;
                        }

                        // Unlike the other two Patch table lookups, the first row is accepted here
                        // without any CatalogID comparison. AddBaseInfo still receives the default
                        // base values, with lOrigID at 0.
                        cmdText = "SELECT * FROM Patch WHERE FileName = ? AND SetNameID = " + lSetNameID + " AND PatchStatus = 0";
                        cmd1.Parameters.Clear();
                        cmd1.Parameters.AddWithValue("?", ofile);
                        cmd1.CommandText = cmdText;
                        Manager.WriteLog("QUERY 6 - " + cmd1.CommandText);
                        if (cmd1.Connection.State != ConnectionState.Open)
                            cmd1.Connection.Open();
                        var PatchReader3 = cmd1.ExecuteReader();
                        if (PatchReader3.HasRows)
                        {
                            if (PatchReader3.Read())
                            {
                                patchRef = NGrestoreUI.AppendBS(getPatchRefPath()) + PatchReader3.GetString(PatchReader3.GetOrdinal("BasePatchName"));
                                if (System.IO.File.Exists(patchRef))
                                {
                                    pexist = true;
                                }
                                else
                                {
                                    pexist = false;
                                }
                            }
                            else
                            {
                                pexist = false;
                            }
                        }
                        else
                        {
                            pexist = false;
                        }
                        PatchReader3.Close();
                    }

                    PatchReader.Close();
                }

                if (sPluginType == "Active Directory")
                {
                    // When the machine reports Active Directory, a message is shown and null is
                    // returned before any cRestore is built.
                    if (NGrestoreUI.hasActDir(Environment.MachineName))
                    {
                        // bLoadCustom chooses between the text looked up in langfile through
                        // getcultureText, which has its own fallback string, and the fixed
                        // message.
                        if (bLoadCustom)
                            MessageBox.Show(getcultureText(langfile, "NGRestore", "sMsg45", "Active Directory is Online, please restart the System in Safe Mode: Directory Services Repair Mode to restore Active Directory"));
                        else
                            MessageBox.Show("Active Directory is Online, please restart the System in Safe Mode: Directory Services Repair Mode to restore Active Directory");
                        return null;
                    }
                }
                else if (sPluginType == "SQL Server")
                {
                    // SQL Server entries read their set's SQLInstance, SQLUser and SQLPass columns
                    // from SetNames by ID.
                    cmdText = "SELECT * FROM SetNames WHERE ID = " + lSetNameID;
                    cmd1.Parameters.Clear();
                    cmd1.CommandText = cmdText;
                    Manager.WriteLog("QUERY 7 - " + cmd1.CommandText);
                    if (cmd1.Connection.State != ConnectionState.Open)
                        cmd1.Connection.Open();
                    var cReader = cmd1.ExecuteReader();
                    if (cReader.HasRows)
                    {
                        if (cReader.Read())
                        {
                            string sInstance, sUser, sPass;
                            // Each null column becomes "". SQLUser and SQLPass go through
                            // StringDecrypt, not the DecryptString used for Attributes.
                            if (cReader.GetValue(cReader.GetOrdinal("SQLInstance")) == DBNull.Value)
                            {
                                sInstance = "";
                            }
                            else
                            {
                                sInstance = cReader.GetString(cReader.GetOrdinal("SQLInstance"));
                            }

                            if (cReader.GetValue(cReader.GetOrdinal("SQLUser")) == DBNull.Value)
                            {
                                sUser = "";
                            }
                            else
                            {
                                sUser = NGrestoreUI.StringDecrypt(cReader.GetString(cReader.GetOrdinal("SQLUser")));
                            }

                            if (cReader.GetValue(cReader.GetOrdinal("SQLPass")) == DBNull.Value)
                            {
                                sPass = "";
                            }
                            else
                            {
                                sPass = NGrestoreUI.StringDecrypt(cReader.GetString(cReader.GetOrdinal("SQLPass")));
                            }
                        }
                    }

                    cReader.Close();
                }

                // sFileName is passed twice, and patchRef is null unless some Patch row matched.
                // lLongID and sBackupLocation come from the values set above.
                var rstore = new cRestore(lCatalogID, sFileName, sExt, sSubFolder, lSetNameID, dModDate, sAttrib, sFileName, iStoreMethod, strBackupFileName, iEncryption, sPluginType, sOrigFile, dOrigSize, dCompSize, lPatch, sPatchFile, patchavailable, patchRef, lLongID, sBackupLocation);
                // For Patch = 2, the base details always get attached. When no base row was found
                // they are the defaults: 0, null and default(DateTime).
                if (lPatch == 2L)
                {
                    rstore.AddBaseInfo(lOrigID, sOrifile, oExt, oSubFolder, oSetID, oModDate, oAttrib, sOrifile, oStore, oStoreName, oEncryption, oOrigSize, oCompSize, pexist);
                }
                else if (lPatch == 1L)
                {
                    // Patch = 1 records only whether the reference file exists. Any other Patch
                    // value leaves the base information unset.
                    rstore.bBaseExists = pexist;
                }

                return rstore;
            }
            catch (Exception e)
            {
                // Any exception in reading the row or running the queries ends here. A message is
                // shown, localised when bLoadCustom is set, and the caller gets a default cRestore
                // rather than null.
                if (bLoadCustom)
                    MessageBox.Show(getcultureText(langfile, "NGRestore", "sMsg38", "Error in retriving file information from the catalog, Error Information:") + " " + e.Message);
                else
                    MessageBox.Show("Error in retriving file information from the catalog, Error Information: " + e.Message);
                return new cRestore();
            }
        }
    }
}
