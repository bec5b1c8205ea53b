using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;

using Microsoft.Win32;
using System.Data;
using Delete.UIControls;

namespace RBDeleteControl
{
    public partial class rbDeleteControl : CalbeZo.CatalogForm
    {
        #region Events

        /// <summary>
        /// Returns nothing. Results reach the user only through RBrestoreUI calls: AddStatus for
        /// progress text, DelegateAddItem once per accepted row and SearchFinishedDelegate at the
        /// end. Everything else goes to the log. The filters in e (backup set, latest-only, search
        /// string, date range, all-dates flag, search date, backup location) are passed unchanged
        /// to the query method for the active database type.
        /// </summary>
        private void RBrestoreUI_SearchStarted(object sender, Delete.UIControls.SelectInfoEventArgs e)
        {
            Manager.WriteLog("CALLING - RBrestoreUI_SearchStarted()...", 2);
            Manager.WriteLog("Serach Started...");
            OleDbDataReader oledbReader;
            SqlDataReader sqlReader;
            // bAll becomes true only when no backup set is named. lngBackupSetID then stays 0, and
            // both values are passed to the query.
            bool bAll = false;
            long lngBackupSetID = 0;
            string file = "", filepath = "", strNodeValue = "";
            // Counts the rows that end up in the tree. It is decremented when a duplicate
            // virtual-machine row is suppressed, so that row's later increment leaves the total
            // unchanged.
            long counter = 0;
            DateTime datetimestamp;
            cRestore oRes;
            string strFile = null;
            string strAttribs, strExtension_1, strPlugIn;
            // lngLPathID and bLPathID are reset at the start of every row, so a long-path ID from
            // one row never carries over to the next.
            long lngID, lngSetNameID, lngPatch, lngLPathID = 0;
            double lngOrigSize, lngPrepSize;
            DateTime dateStamp;
            int intStoreMethod, intEncryptMethod;
            string strFilename, strSubFolder;
            string strOrigName;
            bool bLPathID = false;
            string fullPfolder = null;
            string ppathFile = null;
            bool patchFileExists = false;
            string strDependentFolder = null;
            string pFilename = null;
            String BackupLocation = string.Empty;
            // Reused for every row that needs the long-path lookup by record ID; each call
            // replaces it.
            DataTable dtgetLPath = new DataTable();

            RegistryKey objReg0 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey objRegSubKey0 = objReg0.OpenSubKey("Software\\Quantum Tech, Inc.\\Remote Backup\\Settings");
            // A culture other than "English US" switches to the language INI file only when
            // GetLangFilePath returns an existing file. For a null culture or "English US",
            // bLoadCustom is not touched and keeps whatever value an earlier call left in the
            // field.
            if (gCulture != null && gCulture != "English US")
            {
                langfile = GetLangFilePath(gCulture);
                if (langfile != null && File.Exists(langfile))
                {
                    bLoadCustom = true;
                }
                else
                {
                    bLoadCustom = false;
                }
            }
            if (bLoadCustom)
            {
                // The English text is passed as the fallback argument, so the custom path still
                // yields a loading message when the key is absent from the INI file.
                sMsg1 = GetIniFileString(langfile, "restore", "MsgLoading", "Loading Please Wait ...");
            }
            else { sMsg1 = "Loading Please Wait ..."; }

            // This status appears before the connection check and the index rebuild below, which
            // run before any row is read.
            RBrestoreUI.AddStatus(sMsg1);
            RBrestoreUI.setTempPathParams(getRefPath(), "");

            // A missing connection is created, and one not in the Open state is re-initiated. A
            // failure here is only logged, so the query further down runs against the connection
            // in whatever state it was left, and its own catch deals with the result.
            try
            {
                // DBType 0 selects the OLE DB connection and 1 the SqlClient one. For any other
                // value no connection is checked and, further down, no query branch runs, so
                // SearchFinishedDelegate is never called.
                if (Manager.DBType == 0)
                {
                    if (oleDB == null) { InitiateConnection(); }
                    if (oleDB.State != System.Data.ConnectionState.Open) { InitiateConnection(); }
                }
                else if (Manager.DBType == 1)
                {
                    if (sqlConn == null) { InitiateConnection(); }
                    if (sqlConn.State != System.Data.ConnectionState.Open) { InitiateConnection(); }
                }
            }
            catch (Exception ex) { Manager.WriteLog("ERROR in RBrestoreUI_SearchStarted(1) - " + ex.Message.ToString()); }

            // Rebuilds the catalog file index before querying. Any exception is logged and the
            // search carries on against whatever index state remains.
            try
            {
                Manager.WriteLog("Updating catalog file index...", 3);
                add_FileIndex();
                FileIndex_Reset();
                if (Manager.DBType == 0)
                {
                    // lngFileIndexCatID is zeroed before the first pass. The loop keeps calling
                    // Update_FileIndex_MDB for as long as a call leaves the field non-zero, so the
                    // MDB index is updated in successive passes until one reports zero.
                    lngFileIndexCatID = 0;
                    Update_FileIndex_MDB();
                    while (lngFileIndexCatID != 0)
                    {
                        if (lngFileIndexCatID == 0)
                        {
                            break;
                        }
                        else
                        {
                            Update_FileIndex_MDB();
                        }
                    }
                }
                // The SqlClient back end is updated with a single Update_FileIndex_BackEnd call.
                // update_FileIndex then runs for either database type.
                if (Manager.DBType == 1)
                {
                    Update_FileIndex_BackEnd();
                }
                update_FileIndex();
                Manager.WriteLog("Catalog file index updated.", 3);
            }
            catch (System.Exception ex)
            {
                Manager.WriteLog("Error - " + ex.Message.ToString());
            }

            // Only the exact empty string means all sets. A null BackupSet passes this test and is
            // handed to getBackupSetID.
            if (e.BackupSet != "")
            {
                lngBackupSetID = getBackupSetID(e.BackupSet);
            }
            else
            {
                bAll = true;
            }
            // The set ID is stored as text on Manager ("0" when searching all sets) and also used
            // to load the long-path data. Each row's LPathID is later matched against
            // dsLongPaths256.
            Manager.strLPID = lngBackupSetID.ToString();

            GetLongPaths(Manager.strLPID, "");
            // Virtual-machine grouping state that lives across rows. The tstr variables hold the
            // File value of the current group's first row, and the strPlugInDisplay variables hold
            // its node label. vPathsVM collects every resolved plug-in path already seen for both
            // hypervisor set names.
            string strPlugInDisplay = "";
            string tstrPlugInDisplay = "";
            bool bVMware = true;
            ArrayList vPathsVM = new ArrayList();
            string strPlugInDisplayHyper = "";
            string tstrPlugInDisplayHyper = "";
            bool bHyperV = true;

            Manager.WriteLog("Manager.DBType - " + Manager.DBType);
            if (Manager.DBType == 0)
            {
                try
                {
                    // OLE DB branch. RestoreQuery gets every filter from e plus bAll and returns
                    // an open reader over the matching catalog rows.
                    oledbReader = RestoreQuery(lngBackupSetID, e.Latest, e.SearchString, e.DateFrom, e.DateTo, bAll, e.AllDate, e.SearchDate, e.BackupLocation);
                    int nounofFields = oledbReader.FieldCount;
                    Manager.WriteLog("Number of Fields in Reader :" + nounofFields);
                    if (oledbReader != null)
                    {
                        while (oledbReader.Read())
                        {
                            // A null or empty ID becomes 0 rather than failing the row.
                            if (!oledbReader["ID"].Equals(DBNull.Value) && Convert.ToString(oledbReader["ID"]) != "")
                            {
                                lngID = Convert.ToInt32(oledbReader["ID"]);
                            }
                            else
                            {
                                lngID = 0;
                            }
                            // Convert.ToString turns a DBNull LPathID into an empty string, so a
                            // null column and an empty one are handled alike below.
                            string lpID = Convert.ToString(oledbReader.GetValue(oledbReader.GetOrdinal("LPathID")));
                            bLPathID = false;
                            lngLPathID = 0;

                            // A null OrigName becomes an empty string here, so the checks below
                            // can try other sources for the name.
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("OrigName")) == DBNull.Value)
                                strOrigName = "";
                            else
                                strOrigName = oledbReader.GetString(oledbReader.GetOrdinal("OrigName"));

                            // With neither a long-path ID nor an original name, the name is taken
                            // from the LongPath column of the first row that GetLongPathFile
                            // returns for this record ID. Otherwise the OrigName column is read
                            // directly.
                            if (string.IsNullOrEmpty(lpID) && string.IsNullOrEmpty(strOrigName))
                            {
                                Manager.WriteLog("Inside LongPaths OLD DEFINITION SECTION...", 3);
                                dtgetLPath = GetLongPathFile(lngID);
                                if (dtgetLPath != null && dtgetLPath.Rows.Count > 0)
                                {
                                    strOrigName = dtgetLPath.Rows[0]["LongPath"].ToString();
                                    Manager.WriteLog("File Name From LongPath Table" + strOrigName);
                                }
                                else
                                {
                                    strOrigName = oledbReader.GetString(oledbReader.GetOrdinal("OrigName"));
                                }
                            }

                            // LPathID counts as set only when it is non-empty and not "0" after
                            // trimming. For example, " 0" leaves it unset and "42" gives
                            // lngLPathID 42. Non-numeric text makes Convert.ToInt32 throw, which
                            // ends the whole search through the outer catch.
                            if (!string.IsNullOrEmpty(lpID) && lpID.Trim() != "0")
                            {
                                bLPathID = true;
                                lngLPathID = Convert.ToInt32(lpID);
                            }
                            if (!bLPathID)
                            {
                                // Rows without a long-path ID keep the OrigName column value and
                                // re-read it only if it is still empty.
                                if (string.IsNullOrEmpty(strOrigName))
                                    strOrigName = oledbReader.GetString(oledbReader.GetOrdinal("OrigName"));

                            }
                            else
                            {
                                // Linear scan of dsLongPaths256 for the first row with the same
                                // LPathID. The name becomes SourceFolder + "\" + SourceFile; for
                                // example, "D:\Data\Projects" and "plan.xlsx" give
                                // "D:\Data\Projects\plan.xlsx". If no row matches, strOrigName
                                // keeps its earlier value, and the check after this block covers
                                // the empty case.
                                if (dsLongPaths256 != null && dsLongPaths256.Rows.Count > 0)
                                {
                                    for (int i = 0; i < dsLongPaths256.Rows.Count; i++)
                                    {
                                        if (lngLPathID == Convert.ToInt32(dsLongPaths256.Rows[i]["LPathID"]))
                                        {
                                            strOrigName = Convert.ToString(dsLongPaths256.Rows[i]["SourceFolder"]) + "\\" + Convert.ToString(dsLongPaths256.Rows[i]["SourceFile"]);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    strOrigName = oledbReader.GetString(oledbReader.GetOrdinal("OrigName"));
                                }
                            }
                            // Last fallback: whatever path was taken above, an empty name is
                            // replaced by the OrigName column.
                            if (string.IsNullOrEmpty(strOrigName))
                                strOrigName = oledbReader.GetString(oledbReader.GetOrdinal("OrigName"));

                            // strFile falls back to the resolved original name when the File
                            // column is null. It later seeds the virtual-machine group path.
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("File")) == DBNull.Value) strFile = strOrigName;
                            else strFile = oledbReader.GetString(oledbReader.GetOrdinal("File"));
                            BackupLocation = oledbReader.GetString(oledbReader.GetOrdinal("BackupLocation"));
                            strExtension_1 = oledbReader.GetString(oledbReader.GetOrdinal("Extension"));
                            lngSetNameID = oledbReader.GetInt32(oledbReader.GetOrdinal("SetNameID"));
                            dateStamp = oledbReader.GetDateTime(oledbReader.GetOrdinal("DateStamp"));
                            // The Attributes column is stored encrypted and is decrypted through
                            // RBrestoreUI.DecryptString before it goes into cRestore.
                            strAttribs = RBrestoreUI.DecryptString(oledbReader.GetString(oledbReader.GetOrdinal("Attributes")));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("StoreMethod")) == DBNull.Value) intStoreMethod = 0;
                            else intStoreMethod = oledbReader.GetInt32(oledbReader.GetOrdinal("StoreMethod"));
                            // With StoreMethod 0, the stored file name is the Filename column plus
                            // "." plus the extension; for example, "a1b2" and "txt" give
                            // "a1b2.txt". Any other method uses the StoreName column as it is. A
                            // null StoreMethod counts as 0.
                            if (intStoreMethod == 0)
                                strFilename = oledbReader.GetString(oledbReader.GetOrdinal("Filename")) + "." + strExtension_1;
                            else
                                strFilename = oledbReader.GetString(oledbReader.GetOrdinal("StoreName"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("EncryptMethod")) == DBNull.Value) intEncryptMethod = 0;
                            else intEncryptMethod = oledbReader.GetInt32(oledbReader.GetOrdinal("EncryptMethod"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("SubFolder")) == DBNull.Value) strSubFolder = "";
                            else strSubFolder = oledbReader.GetString(oledbReader.GetOrdinal("SubFolder"));
                            // Sizes are read as doubles and default to 0 when null. Null Patch,
                            // Plugin, DependentFolder and FullPFolder likewise become 0 or an
                            // empty string.
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("OrigSize")) == DBNull.Value) lngOrigSize = 0;
                            else lngOrigSize = oledbReader.GetDouble(oledbReader.GetOrdinal("OrigSize"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("PrepSize")) == DBNull.Value) lngPrepSize = 0;
                            else lngPrepSize = oledbReader.GetDouble(oledbReader.GetOrdinal("PrepSize"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("Patch")) == DBNull.Value) lngPatch = 0;
                            else lngPatch = oledbReader.GetInt32(oledbReader.GetOrdinal("Patch"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("Plugin")) == DBNull.Value) strPlugIn = "";
                            else strPlugIn = oledbReader.GetString(oledbReader.GetOrdinal("Plugin"));
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("DependentFolder")) == DBNull.Value) strDependentFolder = "";
                            else strDependentFolder = oledbReader.GetString(oledbReader.GetOrdinal("DependentFolder"));
                            if (strDependentFolder == "Full") strDependentFolder = ""; // backwards compatible
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("FullPFolder")) == DBNull.Value) fullPfolder = "";
                            else fullPfolder = oledbReader.GetString(oledbReader.GetOrdinal("FullPFolder"));
                            // A null PatchName clears ppathFile for this row. Otherwise the patch
                            // name is appended to the patch reference path after AppendBS has been
                            // applied to it.
                            if (oledbReader.GetValue(oledbReader.GetOrdinal("PatchName")) == DBNull.Value) ppathFile = null;
                            else
                            {
                                pFilename = oledbReader.GetString(oledbReader.GetOrdinal("PatchName"));
                                if (pFilename != null || pFilename != "" || pFilename != " ")
                                {
                                    ppathFile = RBrestoreUI.AppendBS(getPatchRefPath()) + pFilename;
                                }
                            }
                            // Whether the patch file is present on disk is fixed here, before the
                            // virtual-machine branches overwrite ppathFile, so bPatchExists always
                            // reflects the real patch path.
                            patchFileExists = false;
                            if (ppathFile != null && File.Exists(ppathFile))
                            {
                                patchFileExists = true;
                            }
                            // First hypervisor set name. A new group starts when no group is open
                            // or when the row's Plugin differs from the group's first File value.
                            // In every case strPlugIn becomes the group path with its file-name
                            // part replaced by that of strOrigName. If FileNameOnly yields
                            // "vm1.vmx" for "E:\VMs\vm1\vm1.vmx" and "disk1.vmdk" for the original
                            // name, the result is "E:\VMs\vm1\disk1.vmdk"; Replace swaps every
                            // occurrence of that name, not only the last segment.
                            if (oledbReader.GetString(oledbReader.GetOrdinal("SetName")) == "VMware")
                            {

                                if (tstrPlugInDisplay == "")
                                {
                                    tstrPlugInDisplay = strFile;
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else if (strPlugIn == tstrPlugInDisplay)
                                {
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else
                                {
                                    tstrPlugInDisplay = strFile;
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                // The group's node label is a fixed prefix plus the group file's
                                // name with ".vmx" removed.
                                strPlugInDisplay = "VMware - " + RBrestoreUI.FileNameOnly(tstrPlugInDisplay).Replace(".vmx", "");
                                // For these rows the value stored later as PatchName is the fixed
                                // folder name, not a patch file path. bPatchExists keeps the
                                // result already computed from the real path.
                                if (ppathFile != null) ppathFile = ppathFile.Replace("DrateRel", "VMBackup");
                                ppathFile = "VMBackup";
                                // Duplicate detection. A resolved path already in vPathsVM clears
                                // bVMware, so the row is not added to the tree and the counter is
                                // stepped back. A new path is recorded and allowed.
                                if (vPathsVM.Count > 0)
                                {
                                    if (!vPathsVM.Contains(strPlugIn))
                                    {
                                        vPathsVM.Add(strPlugIn);
                                        bVMware = true;
                                    }
                                    else
                                    {
                                        bVMware = false;
                                    }
                                }
                                else
                                {
                                    vPathsVM.Add(strPlugIn);
                                    bVMware = true;
                                }
                            }
                            else
                            {
                                // Any row from another set closes the open group, so the next row
                                // of this kind starts a fresh one.
                                strPlugInDisplay = "";
                                tstrPlugInDisplay = "";
                            }

                            // Second hypervisor set name, grouped the same way, with ".vhdx"
                            // removed from the label and "Hyperv" stored as PatchName. bHyperV is
                            // set true on every path here, so these rows are added to the tree
                            // whether or not strPlugIn was already in vPathsVM.
                            if (oledbReader.GetString(oledbReader.GetOrdinal("SetName")) == "Hyper-V")
                            {

                                if (tstrPlugInDisplayHyper == "")
                                {
                                    tstrPlugInDisplayHyper = strFile;
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else if (strPlugIn == tstrPlugInDisplayHyper)
                                {
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else
                                {
                                    tstrPlugInDisplayHyper = strFile;
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                strPlugInDisplayHyper = "Hyper-V - " + RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper).Replace(".vhdx", "");
                                if (ppathFile != null) ppathFile = ppathFile.Replace("DrateRel", "Hyperv");
                                ppathFile = "Hyperv";
                                if (vPathsVM.Count > 0)
                                {
                                    if (!vPathsVM.Contains(strPlugIn))
                                    {
                                        vPathsVM.Add(strPlugIn);
                                        bHyperV = true;
                                    }
                                    else
                                    {
                                        bHyperV = true;
                                    }
                                }
                                else
                                {
                                    vPathsVM.Add(strPlugIn);
                                    bHyperV = true;
                                }
                            }
                            else
                            {
                                // Rows from any other set close the second hypervisor's group in
                                // the same way.
                                strPlugInDisplayHyper = "";
                                tstrPlugInDisplayHyper = "";
                            }

                            oRes = new cRestore(ppathFile, "");
                            // The resolved original name fills both the second and the eighth
                            // constructor arguments. The long-path flag, full folder, patch name,
                            // patch-exists flag and dependent folder are set afterwards as
                            // properties.
                            oRes = new cRestore(lngID, strOrigName, strExtension_1, strSubFolder, lngSetNameID, dateStamp, strAttribs, strOrigName, intStoreMethod, strFilename, intEncryptMethod, strPlugIn, strFile, lngOrigSize, lngPrepSize, lngPatch, "", false, "", BackupLocation, lngLPathID);
                            oRes.bPathID = bLPathID;
                            oRes.FullPFolder = fullPfolder;
                            oRes.PatchName = ppathFile;
                            oRes.bPatchExists = patchFileExists;
                            oRes.DependentFolder = strDependentFolder;

                            // The tree label, timestamp and node choice are taken back from the
                            // cRestore object, not from the local variables.
                            filepath = oRes.FileName;
                            datetimestamp = oRes.DateStamp;
                            file = oRes.PlugIn;

                            // A non-empty plug-in name picks the node. For the five system-level
                            // names, both node and label are the plug-in name. The database
                            // plug-in keeps the file path for now, and the remaining named
                            // plug-ins use the row's File column as the label.
                            if (file != "")
                            {
                                if (file == "System State" || file == "Active Directory" || file == "Exchange Server(VSS)" || file == "Exchange Server-Database Level" || file == "Active Directory(VSS)")
                                {
                                    strNodeValue = file;
                                    filepath = file;
                                }
                                else if (file == "SQL Server")
                                {
                                    strNodeValue = file;
                                }
                                else if (file == "SharePoint")
                                {
                                    strNodeValue = file;
                                    string strPath1 = Path.GetDirectoryName(filepath);
                                    string strPath1dir = Manager.GetUpOneFolderLevel(strPath1);
                                    if (strPath1dir == "Site Collections")
                                    {
                                        string tempFile = Path.GetFileNameWithoutExtension(filepath);
                                        filepath = strNodeValue + "\\" + Manager.ConvertSPWebsite(tempFile, true);
                                    }
                                    else
                                        filepath = strNodeValue + "\\" + file + " (Full)";
                                }
                                else if (file == "Exchange Server")
                                {
                                    strNodeValue = "Exchange Server";
                                    filepath = oledbReader.GetString(oledbReader.GetOrdinal("File"));
                                }
                                else if (file == "Full Image Backup")
                                {
                                    strNodeValue = "Full Image Backup";
                                    filepath = oledbReader.GetString(oledbReader.GetOrdinal("File"));
                                }
                                else if (file.Length > 15)
                                {
                                    if (file.Substring(1, 15) == "Exchange Server")
                                    {
                                        strNodeValue = "Exchange Server";
                                        filepath = oledbReader.GetString(oledbReader.GetOrdinal("File"));
                                    }
                                    else
                                    {
                                        strNodeValue = file;
                                        filepath = file;
                                    }
                                }
                                else
                                {
                                    strNodeValue = file;
                                    filepath = file;
                                }
                                // The database plug-in's label is the node name joined by
                                // Path.Combine to the bare name from
                                // OnlyFileName(FileNameOnly(path)). The five system-level names
                                // get the label "<name>\<name>".
                                if (strNodeValue == "SQL Server")
                                    filepath = Path.Combine(strNodeValue, RBrestoreUI.OnlyFileName(RBrestoreUI.FileNameOnly(filepath)));
                                else
                                   if (file == "System State" || file == "Active Directory" || file == "Exchange Server(VSS)" || file == "Exchange Server-Database Level" || file == "Active Directory(VSS)")
                                {
                                    file = strNodeValue;
                                    filepath = strNodeValue + "\\" + file;
                                }
                            }
                            else
                            {
                                // the drive ("C:\"); a path without a drive (Mono's) has "\" or "/" as its root
                                strNodeValue = filepath.Substring(0, filepath.IndexOf(':') == 1 ? 3 : 1);
                            }

                            // Mail-server rows are added without a timestamp suffix. Every other
                            // label gets " - " plus DateStamp.ToString() in the current culture,
                            // so the same path backed up at two times appears as two entries.
                            if (strNodeValue == "Exchange Server")
                            {
                                RBrestoreUI.DelegateAddItem(strNodeValue, filepath, oRes);
                            }
                            else
                            {
                                filepath = filepath + " - " + datetimestamp.ToString();

                                // Virtual-machine rows go under their group label. A suppressed
                                // duplicate adds nothing and cancels the increment that follows.
                                // All other rows go under the node chosen above.
                                if (oledbReader.GetString(oledbReader.GetOrdinal("SetName")) == "VMware")
                                {
                                    if (bVMware)
                                    {
                                        RBrestoreUI.DelegateAddItem(strPlugInDisplay, filepath, oRes);
                                    }
                                    else
                                        counter--;
                                }
                                else if (oledbReader.GetString(oledbReader.GetOrdinal("SetName")) == "Hyper-V")
                                {
                                    if (bHyperV)
                                    {
                                        RBrestoreUI.DelegateAddItem(strPlugInDisplayHyper, filepath, oRes);
                                    }
                                    else
                                        counter--;
                                }
                                else
                                {
                                    RBrestoreUI.DelegateAddItem(strNodeValue, filepath, oRes);
                                }
                            }

                            // The loading text is fetched again from the INI file for every row,
                            // and the count shown includes this row.
                            counter++;
                            if (bLoadCustom)
                            {
                                sMsg1 = GetIniFileString(langfile, "restore", "MsgLoading", "Loading Please Wait ...");
                            }
                            else { sMsg1 = "Loading Please Wait ..."; }
                            RBrestoreUI.AddStatus(sMsg1 + " (" + counter + ")");
                        }
                        // The reader is closed before the summary is built. An exception before
                        // this point leaves closing to the connection close in the catch.
                        oledbReader.Close();
                    }
                    // The summary text depends on whether the control is in delete mode or restore
                    // mode, and it reads the matching INI section. The default text gives, for
                    // example, "Select files to restore (12 Files)". The custom path adds a
                    // leading space to the INI value, so its fallback gives two spaces before
                    // "Files)".
                    if (bLoadCustom)
                    {
                        if (bSwitchDelete)
                        {
                            sMsg1 = GetIniFileString(langfile, "delete", "MsMsgRestore", "Select files to delete");
                            sMsg2 = " " + GetIniFileString(langfile, "delete", "Msg7", " Files)");
                        }
                        else
                        {
                            sMsg1 = GetIniFileString(langfile, "restore", "MsMsgRestore", "Select files to restore");
                            sMsg2 = " " + GetIniFileString(langfile, "restore", "Msg7", " Files)");
                        }
                    }
                    else
                    {
                        if (bSwitchDelete)
                        {
                            sMsg1 = "Select files to delete";
                            sMsg2 = " Files)";
                        }
                        else
                        {
                            sMsg1 = "Select files to restore";
                            sMsg2 = " Files)";
                        }
                    }
                    // SearchFinishedDelegate is called after every row has been added. If an
                    // exception is thrown during the loop, the catch below logs it, calls
                    // SearchFinishedDelegate and closes the connection.
                    RBrestoreUI.AddStatus(sMsg1 + " (" + counter + sMsg2);
                    RBrestoreUI.SearchFinishedDelegate();
                    // Written at log level 0, so it appears even with minimal logging.
                    Manager.WriteLog("Files identified : " + counter, 0);
                    // The OLE DB connection is closed after each search and is reopened by the
                    // connection check at the start of the next one.
                    oleDB.Close();
                }
                catch (Exception ex)
                {
                    // The summary status is not written here, so the status line keeps the last
                    // loading count. Any error in a single row stops the whole listing at that
                    // row.
                    Manager.WriteLog("ERROR in RBrestoreUI_SearchStarted() - " + ex.Message.ToString());
                    RBrestoreUI.SearchFinishedDelegate();
                    oleDB.Close();
                }
            }
            else if (Manager.DBType == 1)
            {
                // SqlClient branch, mirroring the OLE DB one. It differs in reading OrigName
                // before LPathID, defaulting BackupLocation, converting numeric columns with
                // Convert, building the patch path without a further check and constructing
                // cRestore once.
                try
                {
                    sqlReader = RestoreQuery_SQL(lngBackupSetID, e.Latest, e.SearchString, e.DateFrom, e.DateTo, bAll, e.AllDate, e.SearchDate, e.BackupLocation);
                    if (sqlReader != null)
                    {
                        while (sqlReader.Read())
                        {
                            // Same ID handling as the OLE DB branch: null or empty gives 0.
                            if (!sqlReader["ID"].Equals(DBNull.Value) && Convert.ToString(sqlReader["ID"]) != "")
                            {
                                lngID = Convert.ToInt32(sqlReader["ID"]);
                            }
                            else
                            {
                                lngID = 0;
                            }

                            // OrigName is read first here. A null column gives string.Empty, which
                            // the long-path checks below use as the trigger for other sources.
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("OrigName")) == DBNull.Value)
                                strOrigName = string.Empty;
                            else
                                strOrigName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));
                            string lpID = Convert.ToString(sqlReader.GetValue(sqlReader.GetOrdinal("LPathID")));
                            bLPathID = false;
                            lngLPathID = 0;
                            // Old-style rows without LPathID or OrigName take their name from the
                            // first LongPath value that GetLongPathFile returns for the record ID.
                            if (string.IsNullOrEmpty(lpID) && string.IsNullOrEmpty(strOrigName))
                            {
                                Manager.WriteLog("Inside LongPaths OLD DEFINITION SECTION...");
                                dtgetLPath = GetLongPathFile(lngID);
                                if (dtgetLPath != null && dtgetLPath.Rows.Count > 0)
                                {
                                    strOrigName = dtgetLPath.Rows[0]["LongPath"].ToString();
                                    Manager.WriteLog("File Name From LongPath Table" + strOrigName);
                                }
                                else
                                {
                                    strOrigName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));
                                }
                            }

                            // Same rule as above: only a non-empty LPathID that is not "0" after
                            // trimming counts, and the value must parse as an integer.
                            if (!string.IsNullOrEmpty(lpID) && lpID.Trim() != "0")
                            {
                                bLPathID = true;
                                lngLPathID = Convert.ToInt32(lpID);
                            }
                            if (!bLPathID)
                            {
                                if (string.IsNullOrEmpty(strOrigName))
                                    strOrigName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));

                            }
                            else
                            {
                                // Same linear lookup in dsLongPaths256, building SourceFolder +
                                // "\" + SourceFile for the first matching LPathID.
                                if (dsLongPaths256 != null && dsLongPaths256.Rows.Count > 0)
                                {
                                    for (int i = 0; i < dsLongPaths256.Rows.Count; i++)
                                    {
                                        if (lngLPathID == Convert.ToInt32(dsLongPaths256.Rows[i]["LPathID"]))
                                        {
                                            strOrigName = Convert.ToString(dsLongPaths256.Rows[i]["SourceFolder"]) + "\\" + Convert.ToString(dsLongPaths256.Rows[i]["SourceFile"]);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    strOrigName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));
                                }
                            }
                            // Final fallback to the OrigName column when no source produced a
                            // name.
                            if (strOrigName == string.Empty)
                                strOrigName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));

                            if (sqlReader.GetValue(sqlReader.GetOrdinal("File")) == DBNull.Value) strFile = strOrigName;
                            else strFile = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                            strExtension_1 = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
                            // A null BackupLocation, or any error reading it, gives the value
                            // "1000". Unlike the OLE DB branch, a bad value here never ends the
                            // search.
                            try
                            {
                                if (sqlReader.GetValue(sqlReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                                    BackupLocation = "1000";
                                else
                                    BackupLocation = sqlReader.GetString(sqlReader.GetOrdinal("BackupLocation"));
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("ERROR in BackupLocation() - " + ex.Message.ToString());
                                BackupLocation = "1000";
                            }

                            Manager.WriteLog("BackupLocation: " + BackupLocation, 3);
                            lngSetNameID = sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
                            dateStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
                            strAttribs = RBrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));
                            // DBNull.ToString() returns an empty string, so a null column maps to
                            // 0. Convert.ToInt32 accepts any numeric column type, where GetInt32
                            // would require an exact int. The same pattern is used for
                            // EncryptMethod, the two sizes and Patch.
                            if (string.IsNullOrEmpty(sqlReader["StoreMethod"].ToString())) intStoreMethod = 0;
                            else intStoreMethod = Convert.ToInt32(sqlReader["StoreMethod"]);
                            // Stored name as in the OLE DB branch: Filename + "." + extension for
                            // method 0, the StoreName column otherwise.
                            if (intStoreMethod == 0)
                                strFilename = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + strExtension_1;
                            else
                                strFilename = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
                            if (string.IsNullOrEmpty(sqlReader["EncryptMethod"].ToString())) intEncryptMethod = 0;
                            else intEncryptMethod = Convert.ToInt32(sqlReader["EncryptMethod"]);
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("SubFolder")) == DBNull.Value) strSubFolder = "";
                            else strSubFolder = sqlReader.GetString(sqlReader.GetOrdinal("SubFolder"));
                            if (string.IsNullOrEmpty(sqlReader["OrigSize"].ToString())) lngOrigSize = 0;
                            else lngOrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                            if (string.IsNullOrEmpty(sqlReader["PrepSize"].ToString())) lngPrepSize = 0;
                            else lngPrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                            if (string.IsNullOrEmpty(sqlReader["Patch"].ToString())) lngPatch = 0;
                            else lngPatch = Convert.ToInt32(sqlReader["Patch"]);
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("Plugin")) == DBNull.Value) strPlugIn = "";
                            else strPlugIn = sqlReader.GetString(sqlReader.GetOrdinal("Plugin"));
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("DependentFolder")) == DBNull.Value) strDependentFolder = "";
                            else strDependentFolder = sqlReader.GetString(sqlReader.GetOrdinal("DependentFolder"));
                            if (strDependentFolder == "Full") strDependentFolder = ""; // backwards compatible
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("FullPFolder")) == DBNull.Value) fullPfolder = "";
                            else fullPfolder = sqlReader.GetString(sqlReader.GetOrdinal("FullPFolder"));
                            // A non-null PatchName is always joined to the patch reference path.
                            // Existence on disk is checked right after.
                            if (sqlReader.GetValue(sqlReader.GetOrdinal("PatchName")) == DBNull.Value) ppathFile = null;
                            else
                            {
                                pFilename = sqlReader.GetString(sqlReader.GetOrdinal("PatchName"));
                                ppathFile = RBrestoreUI.AppendBS(getPatchRefPath()) + pFilename;
                            }
                            patchFileExists = false;
                            if (ppathFile != null && File.Exists(ppathFile))
                            {
                                patchFileExists = true;
                            }
                            // Same first-hypervisor grouping as the OLE DB branch: a new group
                            // starts on the first such row or when Plugin differs from the group
                            // path, and strPlugIn takes the original name's file name.
                            if (sqlReader.GetString(sqlReader.GetOrdinal("SetName")) == "VMware")
                            {

                                if (tstrPlugInDisplay == "")
                                {
                                    tstrPlugInDisplay = strFile;
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else if (strPlugIn == tstrPlugInDisplay)
                                {
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else
                                {
                                    tstrPlugInDisplay = strFile;
                                    strPlugIn = tstrPlugInDisplay.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplay), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                strPlugInDisplay = "VMware - " + RBrestoreUI.FileNameOnly(tstrPlugInDisplay).Replace(".vmx", "");
                                if (ppathFile != null) ppathFile = ppathFile.Replace("DrateRel", "VMBackup");
                                ppathFile = "VMBackup";
                                // vPathsVM is shared with the second hypervisor's rows, so a path
                                // recorded by either kind counts as already seen for this one.
                                if (vPathsVM.Count > 0)
                                {
                                    if (!vPathsVM.Contains(strPlugIn))
                                    {
                                        vPathsVM.Add(strPlugIn);
                                        bVMware = true;
                                    }
                                    else
                                    {
                                        bVMware = false;
                                    }
                                }
                                else
                                {
                                    vPathsVM.Add(strPlugIn);
                                    bVMware = true;
                                }
                            }
                            else
                            {
                                strPlugInDisplay = "";
                                tstrPlugInDisplay = "";
                            }

                            // Second hypervisor grouping, with ".vhdx" stripped from the label.
                            // bHyperV ends true on every path, so each such row is added.
                            if (sqlReader.GetString(sqlReader.GetOrdinal("SetName")) == "Hyper-V")
                            {

                                if (tstrPlugInDisplayHyper == "")
                                {
                                    tstrPlugInDisplayHyper = strFile;
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else if (strPlugIn == tstrPlugInDisplayHyper)
                                {
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                else
                                {
                                    tstrPlugInDisplayHyper = strFile;
                                    strPlugIn = tstrPlugInDisplayHyper.Replace(RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper), RBrestoreUI.FileNameOnly(strOrigName));
                                }
                                strPlugInDisplayHyper = "Hyper-V - " + RBrestoreUI.FileNameOnly(tstrPlugInDisplayHyper).Replace(".vhdx", "");
                                if (ppathFile != null) ppathFile = ppathFile.Replace("DrateRel", "Hyperv");
                                ppathFile = "Hyperv";
                                if (vPathsVM.Count > 0)
                                {
                                    if (!vPathsVM.Contains(strPlugIn))
                                    {
                                        vPathsVM.Add(strPlugIn);
                                        bHyperV = true;
                                    }
                                    else
                                    {
                                        bHyperV = true;
                                    }
                                }
                                else
                                {
                                    vPathsVM.Add(strPlugIn);
                                    bHyperV = true;
                                }
                            }
                            else
                            {
                                strPlugInDisplayHyper = "";
                                tstrPlugInDisplayHyper = "";
                            }

                            // One cRestore per row, carrying the same arguments and the same
                            // follow-up properties as in the OLE DB branch.
                            oRes = new cRestore(lngID, strOrigName, strExtension_1, strSubFolder, lngSetNameID, dateStamp, strAttribs, strOrigName, intStoreMethod, strFilename, intEncryptMethod, strPlugIn, strFile, lngOrigSize, lngPrepSize, lngPatch, "", false, "", BackupLocation, lngLPathID);
                            oRes.bPathID = bLPathID;
                            oRes.FullPFolder = fullPfolder;
                            oRes.PatchName = ppathFile;
                            oRes.bPatchExists = patchFileExists;
                            oRes.DependentFolder = strDependentFolder;

                            filepath = oRes.FileName;
                            datetimestamp = oRes.DateStamp;
                            file = oRes.PlugIn;
                            // Node and label selection identical to the OLE DB branch:
                            // system-level names, the database plug-in, the site-collection
                            // plug-in, File-column labels for the mail-server and image plug-ins,
                            // and otherwise the plug-in name itself.
                            if (file != "")
                            {
                                if (file == "System State" || file == "Active Directory" || file == "Exchange Server(VSS)" || file == "Exchange Server-Database Level" || file == "Active Directory(VSS)")
                                {
                                    strNodeValue = file;
                                    filepath = file;
                                }
                                else if (file == "SQL Server")
                                {
                                    strNodeValue = file;
                                }
                                else if (file == "SharePoint")
                                {
                                    // Site-collection check on the grandparent folder name;
                                    // otherwise the label is "<node>\<node> (Full)".
                                    strNodeValue = file;
                                    string strPath1 = Path.GetDirectoryName(filepath);
                                    string strPath1dir = Manager.GetUpOneFolderLevel(strPath1);
                                    if (strPath1dir == "Site Collections")
                                    {
                                        string tempFile = Path.GetFileNameWithoutExtension(filepath);
                                        filepath = strNodeValue + "\\" + Manager.ConvertSPWebsite(tempFile, true);
                                    }
                                    else
                                        filepath = strNodeValue + "\\" + file + " (Full)";
                                }
                                else if (file == "Exchange Server")
                                {
                                    strNodeValue = "Exchange Server";
                                    filepath = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                                }
                                else if (file == "Full Image Backup")
                                {
                                    strNodeValue = "Full Image Backup";
                                    filepath = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                                }
                                else if (file.Length > 15)
                                {
                                    if (file.Substring(1, 15) == "Exchange Server")
                                    {
                                        strNodeValue = "Exchange Server";
                                        filepath = sqlReader.GetString(sqlReader.GetOrdinal("File"));
                                    }
                                    else
                                    {
                                        strNodeValue = file;
                                        filepath = file;
                                    }
                                }
                                else
                                {
                                    strNodeValue = file;
                                    filepath = file;
                                }
                                // Final label shaping for the database plug-in and the five
                                // system-level names, the same as in the OLE DB branch.
                                if (strNodeValue == "SQL Server")
                                    filepath = Path.Combine(strNodeValue, RBrestoreUI.OnlyFileName(RBrestoreUI.FileNameOnly(filepath)));
                                else
                                   if (file == "System State" || file == "Active Directory" || file == "Exchange Server(VSS)" || file == "Exchange Server-Database Level" || file == "Active Directory(VSS)")
                                {
                                    file = strNodeValue;
                                    filepath = strNodeValue + "\\" + file;
                                }

                            }
                            else
                            {
                                // the drive ("C:\"); a path without a drive (Mono's) has "\" or "/" as its root
                                strNodeValue = filepath.Substring(0, filepath.IndexOf(':') == 1 ? 3 : 1);
                            }

                            // Mail-server rows skip the timestamp suffix. Other rows are placed
                            // under their group label or node, and duplicate first-hypervisor rows
                            // are dropped with the counter stepped back.
                            if (strNodeValue == "Exchange Server")
                            {
                                RBrestoreUI.DelegateAddItem(strNodeValue, filepath, oRes);
                            }
                            else
                            {
                                filepath = filepath + " - " + datetimestamp.ToString();

                                if (sqlReader.GetString(sqlReader.GetOrdinal("SetName")) == "VMware")
                                {
                                    if (bVMware)
                                    {
                                        RBrestoreUI.DelegateAddItem(strPlugInDisplay, filepath, oRes);
                                    }
                                    else
                                        counter--;
                                }
                                else if (sqlReader.GetString(sqlReader.GetOrdinal("SetName")) == "Hyper-V")
                                {
                                    if (bHyperV)
                                    {
                                        RBrestoreUI.DelegateAddItem(strPlugInDisplayHyper, filepath, oRes);
                                    }
                                    else
                                        counter--;
                                }
                                else
                                {
                                    RBrestoreUI.DelegateAddItem(strNodeValue, filepath, oRes);
                                }
                            }

                            // Per-row progress update; the INI lookup repeats for each row when
                            // custom language text is loaded.
                            counter++;
                            if (bLoadCustom)
                            {
                                sMsg1 = GetIniFileString(langfile, "restore", "MsgLoading", "Loading Please Wait ...");
                            }
                            else { sMsg1 = "Loading Please Wait ..."; }
                            RBrestoreUI.AddStatus(sMsg1 + " (" + counter + ")");
                        }
                        sqlReader.Close();
                    }

                    // Summary text chosen by delete or restore mode, with the same default and INI
                    // keys as the OLE DB branch.
                    if (bLoadCustom)
                    {
                        if (bSwitchDelete)
                        {
                            sMsg1 = GetIniFileString(langfile, "delete", "MsMsgRestore", "Select files to delete");
                            sMsg2 = " " + GetIniFileString(langfile, "delete", "Msg7", " Files)");
                        }
                        else
                        {
                            sMsg1 = GetIniFileString(langfile, "restore", "MsMsgRestore", "Select files to restore");
                            sMsg2 = " " + GetIniFileString(langfile, "restore", "Msg7", " Files)");
                        }
                    }
                    else
                    {
                        if (bSwitchDelete)
                        {
                            sMsg1 = "Select files to delete";
                            sMsg2 = " Files)";
                        }
                        else
                        {
                            sMsg1 = "Select files to restore";
                            sMsg2 = " Files)";
                        }
                    }

                    RBrestoreUI.AddStatus(sMsg1 + " (" + counter + sMsg2);
                    RBrestoreUI.SearchFinishedDelegate();
                    Manager.WriteLog("Files identified : " + counter, 0);
                    // The SqlClient connection is closed after each search; the start-of-search
                    // check re-initiates it next time.
                    sqlConn.Close();
                }
                catch (Exception ex)
                {
                    // Errors are logged and the UI is still told the search finished. The summary
                    // status line is not written, so the last loading count remains shown.
                    Manager.WriteLog("ERROR in RBrestoreUI_SearchStarted() - " + ex.Message.ToString());
                    RBrestoreUI.SearchFinishedDelegate();
                    sqlConn.Close();
                }
            }

        }
        #endregion
    }
}
