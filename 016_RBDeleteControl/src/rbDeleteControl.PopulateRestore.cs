/*
 * Builds a cRestore item for one catalogued backup file from the row the caller's SqlDataReader is
 * positioned on. For patched entries it also finds the base file the entry depends on. Columns are
 * copied with database nulls mapped to 0 or empty strings, the reader is closed, and one
 * SqlCommand on getSQLConnection() then runs follow-up queries against the Patch, Catalog,
 * LongPaths and SetNames tables. A Patch value of 1 checks the entry's own base patch file in the
 * patch reference folder. A value of 2 finds the newest matching Patch = 1 catalog row and
 * attaches it through AddBaseInfo. An Active Directory entry can end with null while the directory
 * is online, and any exception shows a message and yields an empty cRestore.
 */
using Delete.UIControls;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RBDeleteControl
{
    public partial class rbDeleteControl : CalbeZo.CatalogForm
    {
        /// <summary>
        /// Supplies DecryptString, AppendBS and hasActDir to PopulateRestore, so it must be set
        /// before that method is called; if it is null, the first DecryptString call throws and the
        /// catch hands back an empty cRestore.
        /// </summary>
        private RestoreUI RBrestoreUI;

        /// <summary>
        /// Expects sqlReader to be on a row already, with Read done by the caller and the Catalog
        /// columns named below present; it closes that reader, so the caller cannot read further
        /// rows from it. Returns null only in the Active Directory case and an empty cRestore on
        /// any exception.
        /// </summary>
        private cRestore PopulateRestore(SqlDataReader sqlReader)
        {
            Manager.WriteLog("CALLING PopulateRestore(sqldb)...", 0);
            string origName = null;
            string extension;
            long catalogID;
            long setNameID;
            DateTime dateStamp;
            string attributes;
            int storeMethod;
            string backupFile;
            int encryptMethod;
            string subFolder;
            string pluginName;
            double origSize;
            double prepSize;
            string baseName = null;
            string baseExtension = null;
            long baseCatalogID = 0L;
            long baseSetNameID = 0L;
            DateTime baseDateStamp = default(DateTime);
            string baseAttributes = null;
            int baseStoreMethod = 0;
            string baseBackupFile = null;
            int baseEncryptMethod = 0;
            string baseSubFolder = null;
            double baseOrigSize = 0.0;
            double basePrepSize = 0.0;
            string checksum = null;
            string baseFile = null;
            string fullPFolder = null;
            string firstFolder = null;
            string fileName = null;
            string machineName;
            string catalogQuery;
            string patchQuery;
            long patchType;
            bool bBaseExists = false;
            bool hasChecksum;
            long longPathID = 0L;
            bool hasLongPath = false;
            string patchFileName;
            long pathID = 0L;
            // One command object is reused for every follow-up query; each use sets CommandText
            // and clears Parameters first, so no parameter from an earlier query leaks into the
            // next one.
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.Connection = getSQLConnection();
            string backupLocation = string.Empty;
            long backupID = 0L;
            try
            {
                // ID and the other integer keys are read with GetInt32 and widened to long, so the
                // columns must hold int values or GetInt32 throws into the catch.
                catalogID = sqlReader.GetInt32(sqlReader.GetOrdinal("ID"));
                // A null LongPathID means the name lives in the Filename column; when it is set,
                // the Patch = 2 lookups below match catalog rows by this path id instead of by
                // name.
                if (sqlReader.GetValue(sqlReader.GetOrdinal("LongPathID")) == DBNull.Value)
                {
                    hasLongPath = false;
                }
                else
                {
                    hasLongPath = true;
                    longPathID = sqlReader.GetInt32(sqlReader.GetOrdinal("LongPathID"));
                }
                origName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));
                backupLocation = sqlReader.GetString(sqlReader.GetOrdinal("BackupLocation"));
                fileName = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                extension = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
                setNameID = sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
                dateStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
                // Attributes are stored encrypted in the catalog and are decrypted as they are
                // read, so the cRestore carries plain attribute text.
                attributes = RBrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));
                if (sqlReader.GetValue(sqlReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                {
                    storeMethod = 0;
                }
                else
                {
                    storeMethod = sqlReader.GetInt32(sqlReader.GetOrdinal("StoreMethod"));
                }
                // With StoreMethod 0 (or null), the stored file name is Filename plus the
                // extension, for example "report" and "docx" give "report.docx"; any other method
                // uses StoreName as it stands.
                if (storeMethod == 0)
                {
                    backupFile = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + extension;
                }
                else
                {
                    backupFile = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                {
                    encryptMethod = 0;
                }
                else
                {
                    encryptMethod = sqlReader.GetInt32(sqlReader.GetOrdinal("EncryptMethod"));
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("SubFolder")) == DBNull.Value)
                {
                    subFolder = "";
                }
                else
                {
                    subFolder = sqlReader.GetString(sqlReader.GetOrdinal("SubFolder"));
                }
                if (sqlReader["OrigSize"] == null || sqlReader["OrigSize"] == DBNull.Value)
                {
                    origSize = 0.0;
                }
                else
                {
                    origSize = Convert.ToDouble(sqlReader["OrigSize"]);
                }
                if (sqlReader["PrepSize"] == null || sqlReader["PrepSize"] == DBNull.Value)
                {
                    prepSize = 0.0;
                }
                else
                {
                    prepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("Patch")) == DBNull.Value)
                {
                    patchType = 0L;
                }
                else
                {
                    patchType = sqlReader.GetInt32(sqlReader.GetOrdinal("Patch"));
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("Plugin")) == DBNull.Value)
                {
                    pluginName = "";
                }
                else
                {
                    pluginName = sqlReader.GetString(sqlReader.GetOrdinal("Plugin"));
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("FullPFolder")) == DBNull.Value)
                {
                    fullPFolder = "";
                }
                else
                {
                    fullPFolder = sqlReader.GetString(sqlReader.GetOrdinal("FullPFolder"));
                }
                // Every column of the row has been copied by now, and nothing below reads this
                // reader again.
                sqlReader.Close();
                // Patch 1 marks an entry that is itself a patch base; the check below decides
                // whether its base file is still present.
                if (patchType == 1)
                {
                    // Names longer than 255 characters are matched by their first 250, so a
                    // 300-character name is looked up by its 250-character prefix; shorter names
                    // are matched whole.
                    if (origName.Length > 255)
                    {
                        patchFileName = origName.Substring(0, 250);
                    }
                    else
                    {
                        patchFileName = origName;
                    }
                    // Only Patch rows with PatchStatus 0 in this entry's set are considered; the
                    // file name goes in as a parameter.
                    patchQuery = "SELECT * FROM [Patch] WHERE [FileName] = @FileName AND SetNameID = " + setNameID + " AND PatchStatus = 0";
                    Manager.WriteLog("Query(1) - " + patchQuery);
                    sqlCommand.CommandText = patchQuery;
                    sqlCommand.Parameters.Clear();
                    sqlCommand.Parameters.AddWithValue("@FileName", patchFileName);
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    if (sqlDataReader.HasRows)
                    {
                        // A row for another CatalogID resets the flag to false, and a row for this
                        // catalog entry sets it from File.Exists. The flag therefore reflects the
                        // last row read: if a matching row is followed by a row for another entry,
                        // it ends false.
                        while (sqlDataReader.Read())
                        {
                            if (catalogID != sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("CatalogID")))
                            {
                                bBaseExists = false;
                                continue;
                            }
                            // The base path is the patch reference folder, with a trailing
                            // backslash from AppendBS, followed by the BasePatchName column.
                            baseFile = RBrestoreUI.AppendBS(getPatchRefPath()) + sqlDataReader.GetString(sqlDataReader.GetOrdinal("BasePatchName"));
                            if (File.Exists(baseFile))
                            {
                                bBaseExists = true;
                            }
                            else
                            {
                                bBaseExists = false;
                            }
                        }
                    }
                    else
                    {
                        bBaseExists = false;
                    }
                    sqlDataReader.Close();
                }
                // Checksum fields are always empty and false here, whatever the patch type.
                hasChecksum = false;
                checksum = "";
                // Patch 2 marks an entry that depends on an earlier base. Catalog rows with Patch
                // = 1 in the same set are searched newest first by DateStamp.
                if (patchType == 2)
                {
                    sqlCommand.Parameters.Clear();
                    // With a FullPFolder, the base is matched by SubFolder LIKE that folder;
                    // without one, only rows with a smaller ID, which were catalogued before this
                    // entry, qualify. Either way the match uses LongPathID when the entry has one,
                    // and otherwise Filename = origName.
                    if (fullPFolder != "")
                    {
                        if (hasLongPath)
                        {
                            catalogQuery = "SELECT * FROM Catalog WHERE LongPathID = " + longPathID + " AND SetNameID = " + setNameID + " AND SubFolder LIKE @SubFolder AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        else
                        {
                            catalogQuery = "SELECT * FROM Catalog WHERE [Filename] = @FileName AND SetNameID = " + setNameID + " AND SubFolder LIKE @SubFolder AND Patch = 1 ORDER BY DateStamp DESC";
                            sqlCommand.Parameters.AddWithValue("@FileName", origName);
                        }
                        sqlCommand.Parameters.AddWithValue("@SubFolder", fullPFolder);
                    }
                    else if (hasLongPath)
                    {
                        catalogQuery = "SELECT * FROM Catalog WHERE LongPathID = " + longPathID + " AND SetNameID = " + setNameID + " AND ID < " + catalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                    }
                    else
                    {
                        catalogQuery = "SELECT * FROM Catalog WHERE [Filename] = @FileName AND SetNameID = " + setNameID + " AND ID < " + catalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                        sqlCommand.Parameters.AddWithValue("@FileName", origName);
                    }
                    Manager.WriteLog("Query(2) - " + catalogQuery);
                    sqlCommand.CommandText = catalogQuery;
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    // If the first search finds nothing, a second one runs. When there is a
                    // FullPFolder, it asks for an exact SubFolder match on
                    // FirstSlash(fullPFolder); when there is none, it repeats the same ID-based
                    // query.
                    bool hasRows = sqlDataReader.HasRows;
                    if (!hasRows)
                    {
                        sqlCommand.Parameters.Clear();
                        if (fullPFolder != "")
                        {
                            firstFolder = FirstSlash(fullPFolder);
                            if (hasLongPath)
                            {
                                catalogQuery = "SELECT * FROM Catalog WHERE LongPathID = " + longPathID + " AND SetNameID = " + setNameID + " AND SubFolder = @SubFolder AND Patch = 1 ORDER BY DateStamp DESC";
                            }
                            else
                            {
                                catalogQuery = "SELECT * FROM Catalog WHERE [Filename] = @FileName AND SetNameID = " + setNameID + " AND SubFolder = @SubFolder AND Patch = 1 ORDER BY DateStamp DESC";
                                sqlCommand.Parameters.AddWithValue("@FileName", origName);
                            }
                            sqlCommand.Parameters.AddWithValue("@SubFolder", firstFolder);
                        }
                        else if (hasLongPath)
                        {
                            catalogQuery = "SELECT * FROM Catalog WHERE LongPathID = " + longPathID + " AND SetNameID = " + setNameID + " AND ID < " + catalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                        }
                        else
                        {
                            catalogQuery = "SELECT * FROM Catalog WHERE [Filename] = @FileName AND SetNameID = " + setNameID + " AND ID < " + catalogID + " AND Patch = 1 ORDER BY DateStamp DESC";
                            sqlCommand.Parameters.AddWithValue("@FileName", origName);
                        }
                        // The first reader is closed before the retry executes, and the variable
                        // is reassigned, so the read and the close below act on the retry's
                        // reader.
                        sqlDataReader.Close();
                        Manager.WriteLog("Query(3) - " + catalogQuery);
                        sqlCommand.CommandText = catalogQuery;
                        sqlDataReader = sqlCommand.ExecuteReader();
                    }
                    if (sqlDataReader.HasRows)
                    {
                        // Only the first row, the most recent by DateStamp, is taken as the base;
                        // any other rows are ignored.
                        if (sqlDataReader.Read())
                        {
                            baseCatalogID = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("ID"));
                            // A null Filename means the base's name is kept in LongPaths and is
                            // fetched by its LongpathID. If no LongPaths row exists, baseName
                            // stays null, the Length check further down throws, and the catch
                            // returns an empty cRestore.
                            if (sqlDataReader.GetValue(sqlDataReader.GetOrdinal("Filename")) == DBNull.Value)
                            {
                                pathID = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("LongpathID"));
                                sqlCommand.Parameters.Clear();
                                sqlCommand.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + pathID;
                                Manager.WriteLog("Query(4) - " + sqlCommand.CommandText);
                                SqlDataReader longPathReader = sqlCommand.ExecuteReader();
                                if (longPathReader.Read())
                                {
                                    baseName = longPathReader.GetString(longPathReader.GetOrdinal("LongPath"));
                                }
                                longPathReader.Close();
                            }
                            else
                            {
                                baseName = sqlDataReader.GetString(sqlDataReader.GetOrdinal("Filename"));
                            }
                            baseExtension = sqlDataReader.GetString(sqlDataReader.GetOrdinal("Extension"));
                            baseSetNameID = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("SetNameID"));
                            baseDateStamp = sqlDataReader.GetDateTime(sqlDataReader.GetOrdinal("DateStamp"));
                            // This overwrites the entry's own BackupLocation with the base's, so
                            // the cRestore built below carries the base's location.
                            backupLocation = sqlDataReader.GetString(sqlDataReader.GetOrdinal("BackupLocation"));
                            baseAttributes = RBrestoreUI.DecryptString(sqlDataReader.GetString(sqlDataReader.GetOrdinal("Attributes")));
                            if (sqlDataReader.GetValue(sqlDataReader.GetOrdinal("StoreMethod")) == DBNull.Value)
                            {
                                baseStoreMethod = 0;
                            }
                            else
                            {
                                baseStoreMethod = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("StoreMethod"));
                            }
                            if (baseStoreMethod == 0)
                            {
                                // The base backup file name is built from the base Filename (or its
                                // LongPaths name) plus this entry's own extension, not baseExtension.
                                baseBackupFile = baseName + "." + extension;
                            }
                            else
                            {
                                baseBackupFile = sqlDataReader.GetString(sqlDataReader.GetOrdinal("StoreName"));
                            }
                            if (sqlDataReader.GetValue(sqlDataReader.GetOrdinal("EncryptMethod")) == DBNull.Value)
                            {
                                baseEncryptMethod = 0;
                            }
                            else
                            {
                                baseEncryptMethod = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal("EncryptMethod"));
                            }
                            if (sqlDataReader.GetValue(sqlDataReader.GetOrdinal("SubFolder")) == DBNull.Value)
                            {
                                baseSubFolder = "";
                            }
                            else
                            {
                                baseSubFolder = sqlDataReader.GetString(sqlDataReader.GetOrdinal("SubFolder"));
                            }
                            if (sqlDataReader["OrigSize"] == null || sqlDataReader["OrigSize"] == DBNull.Value)
                            {
                                baseOrigSize = 0.0;
                            }
                            else
                            {
                                baseOrigSize = Convert.ToDouble(sqlDataReader["OrigSize"]);
                            }
                            if (sqlDataReader["PrepSize"] == null || sqlDataReader["PrepSize"] == DBNull.Value)
                            {
                                basePrepSize = 0.0;
                            }
                            else
                            {
                                basePrepSize = Convert.ToDouble(sqlDataReader["PrepSize"]);
                            }
                            // The same 255 and 250 truncation rule is applied to the base name
                            // before the Patch table is searched.
                            if (baseName.Length > 255)
                            {
                                patchFileName = baseName.Substring(0, 250);
                            }
                            else
                            {
                                patchFileName = baseName;
                            }
                            // The Patch search uses the base's name but this entry's setNameID. As
                            // in the Patch 1 loop, rows for any CatalogID other than baseCatalogID
                            // reset the flag, and the last row read decides it.
                            patchQuery = "SELECT * FROM Patch WHERE [FileName] = @FileName AND SetNameID = " + setNameID + " AND PatchStatus = 0";
                            sqlCommand.CommandText = patchQuery;
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.AddWithValue("@FileName", patchFileName);
                            Manager.WriteLog("Query(5) - " + sqlCommand.CommandText);
                            SqlDataReader basePatchReader = sqlCommand.ExecuteReader();
                            if (basePatchReader.HasRows)
                            {
                                while (basePatchReader.Read())
                                {
                                    if (baseCatalogID != basePatchReader.GetInt32(basePatchReader.GetOrdinal("CatalogID")))
                                    {
                                        bBaseExists = false;
                                        continue;
                                    }
                                    baseFile = RBrestoreUI.AppendBS(getPatchRefPath()) + basePatchReader.GetString(basePatchReader.GetOrdinal("BasePatchName"));
                                    if (File.Exists(baseFile))
                                    {
                                        bBaseExists = true;
                                    }
                                    else
                                    {
                                        bBaseExists = false;
                                    }
                                }
                            }
                            else
                            {
                                bBaseExists = false;
                            }
                            basePatchReader.Close();
                        }
                    }
                    else
                    {
                        // When no Patch = 1 catalog row is found, the Patch table is searched by
                        // this entry's own name instead. The first row's base file decides the
                        // flag, without a CatalogID check, and base info stays at its defaults.
                        if (origName.Length > 255)
                        {
                            patchFileName = origName.Substring(0, 250);
                        }
                        else
                        {
                            patchFileName = origName;
                        }
                        patchQuery = "SELECT * FROM Patch WHERE [FileName] = @FileName AND SetNameID = " + setNameID + " AND PatchStatus = 0";
                        sqlCommand.CommandText = patchQuery;
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.AddWithValue("@FileName", patchFileName);
                        Manager.WriteLog("Query(6) - " + sqlCommand.CommandText);
                        SqlDataReader patchReader = sqlCommand.ExecuteReader();
                        if (patchReader.HasRows)
                        {
                            if (patchReader.Read())
                            {
                                baseFile = RBrestoreUI.AppendBS(getPatchRefPath()) + patchReader.GetString(patchReader.GetOrdinal("BasePatchName"));
                                if (File.Exists(baseFile))
                                {
                                    bBaseExists = true;
                                }
                                else
                                {
                                    bBaseExists = false;
                                }
                            }
                            else
                            {
                                bBaseExists = false;
                            }
                        }
                        else
                        {
                            bBaseExists = false;
                        }
                        patchReader.Close();
                    }
                    sqlDataReader.Close();
                }
                // Backup location is logged for every entry; an empty one only adds identifying
                // details to the log, and the cRestore is still built.
                Manager.WriteLog("BackupLocation   " + backupLocation);
                if (string.IsNullOrEmpty(backupLocation))
                {
                    Manager.WriteLog("PopulateRestore(SQL DataReader)   " + catalogID);
                    Manager.WriteLog("Catalog ID  " + catalogID);
                    Manager.WriteLog("File Name " + origName);
                    Manager.WriteLog("File Extension   " + extension);
                }
                // Active Directory entries are refused while hasActDir reports the directory
                // online on this machine; the user is told to use Directory Services Repair Mode,
                // and the caller receives null instead of an item.
                if (pluginName == "Active Directory")
                {
                    machineName = Environment.MachineName;
                    if (RBrestoreUI.hasActDir(machineName))
                    {
                        MessageBox.Show("Active Directory is Online, please restart the System in Safe Mode: Directory Services Repair Mode to restore Active Directory");
                        return null;
                    }
                }
                else if (pluginName == "SQL Server")
                {
                    // For SQL Server entries, the set's SetNames row is looked up by setNameID,
                    // and its SQLInstance and the decrypted SQLUser and SQLPass values are read
                    // when present.
                    patchQuery = "SELECT * FROM SetNames WHERE ID = " + setNameID;
                    sqlCommand.CommandText = patchQuery;
                    sqlCommand.Parameters.Clear();
                    Manager.WriteLog("Query(7) - " + sqlCommand.CommandText);
                    SqlDataReader setNameReader = sqlCommand.ExecuteReader();
                    if (setNameReader.HasRows && setNameReader.Read())
                    {
                        if (setNameReader.GetValue(setNameReader.GetOrdinal("SQLInstance")) != DBNull.Value)
                        {
                            setNameReader.GetString(setNameReader.GetOrdinal("SQLInstance"));
                        }
                        if (setNameReader.GetValue(setNameReader.GetOrdinal("SQLUser")) != DBNull.Value)
                        {
                            RBrestoreUI.DecryptString(setNameReader.GetString(setNameReader.GetOrdinal("SQLUser")));
                        }
                        if (setNameReader.GetValue(setNameReader.GetOrdinal("SQLUser")) != DBNull.Value)
                        {
                            RBrestoreUI.DecryptString(setNameReader.GetString(setNameReader.GetOrdinal("SQLPass")));
                        }
                    }
                    setNameReader.Close();
                }
                // origName fills both name slots of the constructor, baseFile is whatever the
                // patch checks left (null when none ran), and backupID is always 0 here.
                cRestore restoreItem = new cRestore(catalogID, origName, extension, subFolder, setNameID, dateStamp, attributes, origName, storeMethod, backupFile, encryptMethod, pluginName, fileName, origSize, prepSize, patchType, checksum, hasChecksum, baseFile, backupLocation, backupID);
                // Full base details are attached only for Patch 2, where they came from the base
                // catalog row; Patch 1 only records whether its base file exists, and other values
                // keep the constructor's defaults.
                if (patchType == 2)
                {
                    restoreItem.AddBaseInfo(baseCatalogID, baseName, baseExtension, baseSubFolder, baseSetNameID, baseDateStamp, baseAttributes, baseName, baseStoreMethod, baseBackupFile, baseEncryptMethod, baseOrigSize, basePrepSize, bBaseExists);
                }
                else if (patchType == 1)
                {
                    restoreItem.bBaseExists = bBaseExists;
                }
                return restoreItem;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column, a type mismatch or a failed query, is
                // shown to the user and turned into an empty cRestore, so callers never see an
                // exception and must tell this result apart from the Active Directory null.
                MessageBox.Show("ERROR in retriving file information from the catalog, Error Information: " + ex.Message);
                return new cRestore();
            }
        }
    }
}
