/*
 * Turns catalogue rows from a data reader into cRestore entries in NGrestoreUI.cRestoreList, and
 * hands the transfer settings to the restore UI. One get_Million_Data overload reads an OleDb
 * reader for Access, and the other reads a SqlDataReader for SQL Server. Both resolve each row's
 * path through dsLPaths256, fill defaults, group virtual machine disk rows, post a running count
 * and end with SearchFinishedDelegate. dsLPaths256 and CultureText.s_Loadingwait must be set
 * first, and the reader must be open on a live connection. process_Million_Data reads the first
 * Preferences row and passes its decrypted fields to NGrestoreUI.FTPParameters.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;

using Restore.UIControls;


namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Reads the Access catalogue rows into NGrestoreUI.cRestoreList, one cRestore per row, and
        /// posts a running count to the status bar. Rows are handled only when Manager.DBType is
        /// Access; for any other type the reader is neither read nor closed here.
        /// </summary>
        private void get_Million_Data(OleDbDataReader oReader)
        {
            try
            {
                Manager.WriteLog("CALLING get_Million_Data(Ctrl)...");

                long lCatID;
                // lCount goes up only after a row's cRestore has been added, so a row dropped by
                // the per-row catch never counts toward the status number.
                long lCount = 0;
                long lLPID = 0; string sFile = "";
                string sFileOnly, sExt, sIndexDate, sStoreMethod;
                string sBckPath = "";
                string sBackupLocation = "";
                long lSetNameID;
                Int32 iStoreMethod;
                Int32 iEncryptMethod = 0;
                DateTime dtDate;
                double dOrigSize, dPrepSize;
                Int32 iIsPatch;
                string sPlugin, sDependentFolder, sFullPFolder;
                // sPatchName, sPatchPath, sVMPath and sHVPath are declared outside the row loop,
                // so a value left by one row is still there when the next row starts. The VMware
                // and Hyper-V grouping below depends on that.
                string sPatchName = "", sPatchPath = ""; bool bIsPatchExist = false;

                // strLPBSID is cleared so the first row takes the empty branch. strLPID always
                // becomes "0", because lLPID is never changed in this method.
                Manager.strLPBSID = "";
                Manager.strLPID = lLPID.ToString();

                string sVMPath = "";
                ArrayList arrList = new ArrayList();
                System.Collections.ArrayList arrListAll = new System.Collections.ArrayList(); ;


                string sHVPath = "";

                Manager.WriteLog("step 1");

                // The cast lets the int DBType be compared with the Access member of DBFileType.
                // SQL Server readers are handled by the other overload.
                if (Manager.DBType == (int)DBFileType.FileTypeAccess)
                {
                    try
                    {

                        if (oReader != null)
                        {
                            //Loop of files
                            while (oReader.Read())
                            {
                                // Each row has its own try block, so a row that throws is logged
                                // and skipped and the rest still load. Such a row is not counted
                                // in lCount.
                                try
                                {
                                    Manager.WriteLog("step 2");

                                    // GetInt32 does no conversion, so ID must come back from the
                                    // provider as a 32-bit integer, and any other type throws and
                                    // skips the row. The ID is logged before the rest of the row
                                    // is read, so a later failure in the same row can be traced to
                                    // it.
                                    lCatID = oReader.GetInt32(oReader.GetOrdinal("ID"));
                                    Manager.WriteLog("lCatID - " + lCatID);

                                    sFile = "";
                                    if (Manager.strLPBSID == "")
                                    {
                                        // Both branches store the current ID, so after the loop
                                        // strLPBSID holds the ID of the last row read.
                                        Manager.strLPBSID = lCatID.ToString();
                                    }
                                    else
                                    {
                                        Manager.strLPBSID = lCatID.ToString();
                                    }

                                    cRestore restoreObj;
                                    // Convert.ToString turns DBNull into an empty string, so a
                                    // null LPathID is handled like 0. For example, "42" gives
                                    // lngPathID 42 with bPathID true, while " 0 " trims to "0" and
                                    // means there is no long path entry.
                                    string sValue = Convert.ToString(oReader.GetValue(oReader.GetOrdinal("LPathID")));
                                    bool bPathID = false; long lngPathID = 0;
                                    // An LPathID of null, empty or "0" means the row has no long
                                    // path entry, and OrigName is used as the path.
                                    // Convert.ToInt32 throws for a value that is not a whole
                                    // number, which drops the row.
                                    if ((!string.IsNullOrEmpty(sValue) && sValue.Trim() != "0"))
                                    {
                                        bPathID = true;
                                        lngPathID = Convert.ToInt32(sValue);
                                        Manager.WriteLog("**lngPathID - " + lngPathID.ToString());
                                    }

                                    // GetString throws on a null OrigName, so such a row is
                                    // skipped even when it has a long path entry that would have
                                    // replaced the name.
                                    sFile = oReader.GetString(oReader.GetOrdinal("OrigName"));

                                    // A matching long path row replaces OrigName with SourceFolder
                                    // + "\" + SourceFile. For example, "C:\Data" and "a.txt" give
                                    // "C:\Data\a.txt". The first match wins.
                                    if (bPathID && dsLPaths256 != null && dsLPaths256.Rows.Count > 0)
                                    {
                                        // The long path table is scanned from the top for every
                                        // catalogue row that has an LPathID. The work therefore
                                        // grows with the number of catalogue rows times the number
                                        // of long path rows.
                                        for (int i = 0; i < dsLPaths256.Rows.Count; i++)
                                        {
                                            // A DBNull LPathID in dsLPaths256 makes
                                            // Convert.ToInt32 throw, which skips the catalogue row
                                            // being read.
                                            if (lngPathID == Convert.ToInt32(dsLPaths256.Rows[i]["LPathID"]))
                                            {
                                                sFile = Convert.ToString(dsLPaths256.Rows[i]["SourceFolder"]) + "\\" + Convert.ToString(dsLPaths256.Rows[i]["SourceFile"]);
                                                break;
                                            }
                                        }
                                    }

                                    // This falls back to OrigName only when it was read as an
                                    // empty string or the matched long path parts were both empty.
                                    // In the second case the path is "\", which is not empty.
                                    if (sFile == string.Empty)
                                    {
                                        sFile = oReader.GetString(oReader.GetOrdinal("OrigName"));
                                    }

                                    Manager.WriteLog("step 3");

                                    // A null File column falls back to the full path, so sFileOnly
                                    // is never null for the VM path logic below.
                                    if (oReader.GetValue(oReader.GetOrdinal("File")) == System.DBNull.Value)
                                    {
                                        sFileOnly = sFile;
                                    }
                                    else
                                    {
                                        sFileOnly = oReader.GetString(oReader.GetOrdinal("File"));
                                    }

                                    // Extension, SetNameID and DateStamp are read with no null
                                    // check, so a null in any of them throws and the row is
                                    // skipped. The SQL loader gives these columns defaults
                                    // instead.
                                    sExt = oReader.GetString(oReader.GetOrdinal("Extension"));

                                    lSetNameID = oReader.GetInt32(oReader.GetOrdinal("SetNameID"));
                                    dtDate = oReader.GetDateTime(oReader.GetOrdinal("DateStamp"));

                                    // Attributes is passed through DecryptString and stored as the
                                    // index date string.
                                    sIndexDate = NGrestoreUI.DecryptString(oReader.GetString(oReader.GetOrdinal("Attributes")));
                                    // A null StoreMethod becomes 0, which then takes the Filename
                                    // plus Extension branch below.
                                    if (oReader.GetValue(oReader.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                                    {
                                        iStoreMethod = 0;
                                    }
                                    else
                                    {
                                        iStoreMethod = oReader.GetInt32(oReader.GetOrdinal("StoreMethod"));
                                    }

                                    // Store method 0 builds the stored name from Filename and
                                    // Extension. For example, "abc" and "txt" give "abc.txt". Any
                                    // other value uses StoreName as it is.
                                    if (iStoreMethod == 0)
                                    {
                                        // Filename and StoreName are read without a null check, so
                                        // a null in whichever one this branch uses drops the row.
                                        sStoreMethod = oReader.GetString(oReader.GetOrdinal("Filename")) + "." + sExt;
                                    }
                                    else
                                    {
                                        sStoreMethod = oReader.GetString(oReader.GetOrdinal("StoreName"));
                                    }

                                    if (oReader.GetValue(oReader.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                                    {
                                        iEncryptMethod = 0;
                                    }
                                    else
                                    {
                                        iEncryptMethod = oReader.GetInt32(oReader.GetOrdinal("EncryptMethod"));
                                    }

                                    if (oReader.GetValue(oReader.GetOrdinal("SubFolder")) == System.DBNull.Value)
                                    {
                                        sBckPath = "";
                                    }
                                    else
                                    {
                                        sBckPath = oReader.GetString(oReader.GetOrdinal("SubFolder"));
                                    }

                                    if (oReader.GetValue(oReader.GetOrdinal("BackupLocation")) == System.DBNull.Value)
                                    {
                                        // A null BackupLocation becomes "1000". The SQL reader
                                        // uses the same default.
                                        sBackupLocation = "1000";
                                    }
                                    else
                                    {
                                        sBackupLocation = oReader.GetString(oReader.GetOrdinal("BackupLocation"));
                                    }

                                    Manager.WriteLog("step 4");
                                    // The indexer returns DBNull, not null, for an empty column.
                                    // Either one gives a size of 0.
                                    if (oReader["OrigSize"] == null || oReader["OrigSize"] == System.DBNull.Value)
                                    {
                                        dOrigSize = 0;
                                    }
                                    else
                                    {
                                        dOrigSize = Convert.ToDouble(oReader["OrigSize"]);
                                    }

                                    if (oReader["PrepSize"] == null || oReader["PrepSize"] == System.DBNull.Value)
                                    {
                                        dPrepSize = 0;
                                    }
                                    else
                                    {
                                        dPrepSize = Convert.ToDouble(oReader["PrepSize"]);

                                    }



                                    // GetInt32 still needs Patch to be a 32-bit value when it is
                                    // not null. Otherwise the row is skipped, as with ID.
                                    if (oReader.GetValue(oReader.GetOrdinal("Patch")) == System.DBNull.Value)
                                    {
                                        iIsPatch = 0;
                                    }
                                    else
                                    {
                                        iIsPatch = oReader.GetInt32(oReader.GetOrdinal("Patch"));
                                    }

                                    // Plugin is read from the row here. For VMware and Hyper-V
                                    // rows it is then compared with the group path and replaced
                                    // below.
                                    if (oReader.GetValue(oReader.GetOrdinal("Plugin")) == System.DBNull.Value)
                                    {
                                        sPlugin = "";
                                    }
                                    else
                                    {
                                        sPlugin = oReader.GetString(oReader.GetOrdinal("Plugin"));
                                    }

                                    if (oReader.GetValue(oReader.GetOrdinal("DependentFolder")) == System.DBNull.Value)
                                    {
                                        sDependentFolder = "";
                                    }
                                    else
                                    {
                                        sDependentFolder = oReader.GetString(oReader.GetOrdinal("DependentFolder"));
                                    }

                                    // A DependentFolder of "Full" is stored as empty, the same as
                                    // a null value.
                                    if (sDependentFolder == "Full")
                                    {
                                        sDependentFolder = "";
                                    }

                                    if (oReader.GetValue(oReader.GetOrdinal("FullPFolder")) == System.DBNull.Value)
                                    {
                                        sFullPFolder = "";
                                    }
                                    else
                                    {
                                        sFullPFolder = oReader.GetString(oReader.GetOrdinal("FullPFolder"));
                                    }

                                    Manager.WriteLog("step 5");

                                    // A null PatchName sets the path to null, but sPatchName keeps
                                    // its value from an earlier row.
                                    if (oReader.GetValue(oReader.GetOrdinal("PatchName")) == System.DBNull.Value)
                                    {
                                        sPatchPath = null;
                                    }
                                    else
                                    {
                                        sPatchName = oReader.GetString(oReader.GetOrdinal("PatchName"));
                                        // This condition is true for any string, so every non-null
                                        // PatchName builds a path under the patch reference
                                        // folder.
                                        if (sPatchName != null || sPatchName != "" || sPatchName != " ")
                                        {
                                            // getPatchRefPath is called again for every row that
                                            // has a PatchName, and process_Million_Data uses the
                                            // same path for its log file argument.
                                            sPatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sPatchName;
                                        }
                                    }

                                    // bIsPatchExist is set again for each row, from whether that
                                    // row's patch file exists.
                                    bIsPatchExist = false;
                                    // File.Exists returns false, rather than throwing, for an
                                    // empty, invalid or unreachable path, so a bad patch path only
                                    // leaves bIsPatchExist false. Each row with a patch path costs
                                    // one file system check.
                                    if (sPatchPath != null && File.Exists(sPatchPath))
                                    {
                                        bIsPatchExist = true;
                                    }

                                    // For VMware rows, sVMPath follows the File value of the
                                    // current group of rows. sPlugin becomes that path with its
                                    // file name part replaced by the file name of sFile, so each
                                    // disk file maps into the folder of the .vmx.
                                    if (oReader.GetString(oReader.GetOrdinal("SetName")) == "VMware")
                                    {
                                        // sVMPath is empty for the first VMware row of the load
                                        // and for the first one after any non-VMware row, so such
                                        // a row always starts a new group from its File value.
                                        if (sVMPath == "")
                                        {
                                            sVMPath = sFileOnly;
                                            // String.Replace swaps every occurrence, not only the
                                            // name at the end. For example, with sVMPath
                                            // "D:\VM\a.vmx", whose name part is "a.vmx", and an
                                            // sFile named "a-flat.vmdk", sPlugin becomes
                                            // "D:\VM\a-flat.vmdk". A folder name containing that
                                            // same text would be changed as well.
                                            sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        else if (sPlugin == sVMPath)
                                        {
                                            // A group goes on only when this row's own Plugin
                                            // value equals the path that started it. Otherwise the
                                            // else branch starts a new group from this row's File
                                            // value, doing the same work as the first branch.
                                            sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        else
                                        {
                                            sVMPath = sFileOnly;
                                            sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        string sValue1 = "VMware - " + NGrestoreUI.FileNameOnly(sVMPath).Replace(".vmx", "");

                                        if (sPatchPath != null)
                                        {
                                            sPatchPath = sPatchPath.Replace("DrateRel", "VMBackup");
                                        }
                                        // PatchName is always "VMBackup" for VMware rows. The
                                        // Replace just above has no effect on the stored value.
                                        sPatchPath = "VMBackup";

                                        // arrList gathers the distinct plugin paths. The Count
                                        // check just guards the Contains call, and both branches
                                        // add only paths that are not yet in the list.
                                        if (arrList.Count > 0)
                                        {
                                            if (!arrList.Contains(sPlugin))
                                            {
                                                arrList.Add(sPlugin);
                                            }
                                        }
                                        else
                                        {
                                            arrList.Add(sPlugin);
                                        }

                                        // These shared flags tell the restore UI a VM backup is
                                        // present. strVMFilePath keeps the path of the last VMware
                                        // row.
                                        Manager.strVMFilePath = sFile;
                                        Manager.bSIsVMBackup = true;
                                    }
                                    else
                                    {
                                        // A row from any other set ends the current VMware group,
                                        // so the next VMware row starts a new one.
                                        sVMPath = "";
                                    }

                                    // Hyper-V rows follow the same grouping as VMware, using
                                    // sHVPath and "Hyperv" as the PatchName.
                                    if (oReader.GetString(oReader.GetOrdinal("SetName")) == "Hyper-V")
                                    {
                                        if (sHVPath == "")
                                        {
                                            sHVPath = sFileOnly;
                                            sPlugin = sHVPath.Replace(NGrestoreUI.FileNameOnly(sHVPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        else if (sPlugin == sHVPath)
                                        {
                                            sPlugin = sHVPath.Replace(NGrestoreUI.FileNameOnly(sHVPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        else
                                        {
                                            sHVPath = sFileOnly;
                                            sPlugin = sHVPath.Replace(NGrestoreUI.FileNameOnly(sHVPath), NGrestoreUI.FileNameOnly(sFile));
                                        }
                                        string sValue1 = "Hyper-V - " + NGrestoreUI.FileNameOnly(sHVPath).Replace(".vhdx", "");
                                        if (sPatchPath != null)
                                        {
                                            sPatchPath = sPatchPath.Replace("DrateRel", "Hyperv");
                                        }
                                        sPatchPath = "Hyperv";

                                        if (arrList.Count > 0)
                                        {
                                            if (!arrList.Contains(sPlugin))
                                            {
                                                arrList.Add(sPlugin);
                                            }
                                        }
                                        else
                                        {
                                            arrList.Add(sPlugin);
                                        }

                                        // strHVFilePath keeps the path of the last Hyper-V row.
                                        // Like the VMware flags, bSIsHVBackup stays true for the
                                        // rest of the run once any such row is seen, because
                                        // neither is cleared at the start of this method.
                                        Manager.strHVFilePath = sFile;
                                        Manager.bSIsHVBackup = true;
                                    }
                                    else
                                    {
                                        sHVPath = "";
                                    }
                                    // These three log lines, plus the step markers above, are
                                    // written for every row, so the log grows with the size of the
                                    // catalogue.
                                    Manager.WriteLog("step 6");
                                    Manager.WriteLog("sfile - " + sFile);
                                    Manager.WriteLog("sFileOnly - " + sFileOnly);
                                    // sFile is passed three times, and OrigName-derived sFileOnly
                                    // is not passed. The path of each restore entry comes from
                                    // sFile.
                                    restoreObj = new cRestore(lCatID, sFile, sExt, sBckPath, lSetNameID, dtDate, sIndexDate, sFile, iStoreMethod, sStoreMethod, iEncryptMethod,
                                                                            sPlugin, sFile, dOrigSize, dPrepSize, iIsPatch, "", false, "", lngPathID, sBackupLocation);
                                    restoreObj.bPathID = bPathID;

                                    restoreObj.FullPFolder = sFullPFolder;
                                    // PatchName receives the built path, "VMBackup", "Hyperv" or
                                    // null, never the bare column value held in sPatchName.
                                    restoreObj.PatchName = sPatchPath;
                                    restoreObj.bPatchExists = bIsPatchExist;
                                    restoreObj.DependentFolder = sDependentFolder;

                                    Manager.WriteLog("step 7");
                                    string newSearchString1 = restoreObj.FileName;
                                    DateTime newSearchInt = restoreObj.DateStamp;

                                    // The status is updated after every row, and the count is also
                                    // published through lng_LoadingFilesCount.
                                    NGrestoreUI.cRestoreList.Add(restoreObj);

                                    lCount++;
                                    // sMsg1 is a shared field. It is overwritten on every row and
                                    // again with the final status text after the loop.
                                    sMsg1 = CultureText.s_Loadingwait;

                                    NGrestoreUI.lng_LoadingFilesCount = lCount;
                                    // AddStatus is called once per row, so a catalogue of N rows
                                    // posts N status updates before the final one.
                                    NGrestoreUI.AddStatus(sMsg1 + " (" + lCount + ")");
                                }
                                catch (Exception ex)
                                {
                                    // Only the message is logged here. The lCatID line logged at
                                    // the start of the row tells which row failed, unless ID
                                    // itself could not be read.
                                    Manager.WriteLog("Excp(get_Million_Data) - " + ex.Message.ToString());
                                }

                            }

                            // The reader is closed after the last row, before the shared oleDB
                            // connection is closed below.
                            oReader.Close();
                            Manager.WriteLog("step 8");

                        }


                        // After the loop the status switches to the "select files" text with the
                        // final count. With bLoadCustom the text comes from the language file,
                        // with English as the default.
                        if (bLoadCustom)
                        {
                            sMsg1 = getcultureText(langfile, "NGRestore", "toolStripStatusLabel32", "Select files to restore");
                            sMsg2 = " " + getcultureText(langfile, "NGRestore", "msgfileselection2", "Files") + ")";
                        }
                        else
                        {
                            sMsg1 = "Select files to restore";
                            sMsg2 = " Files)";
                        }

                        // The count is published again with the final total, which is the number
                        // of entries this call added to cRestoreList.
                        NGrestoreUI.lng_LoadingFilesCount = lCount;
                        NGrestoreUI.AddStatus(sMsg1 + " (" + lCount + sMsg2);

                        // This tells the UI that loading has finished. It runs even when oReader
                        // is null and no rows were loaded.
                        NGrestoreUI.SearchFinishedDelegate();

                        // The shared Access connection is closed on both success and failure.
                        oleDB.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error(get_Million_Data) - " + ex.Message.ToString());
                        oleDB.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch only sees failures outside the Access block, such as those from
                // the logging calls or the Manager fields set at the start.
                Manager.WriteLog("Error(get_Million_Data) - " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This is the SQL Server version of the loader. Every column is checked for DBNull and for
        /// empty text before it is converted, so a missing value gets a default instead of dropping
        /// the row. There is no per-row try block, so an exception ends the whole load.
        /// </summary>
        public void get_Million_Data(SqlDataReader sqlReader)
        {
            try
            {
                Manager.WriteLog("CALLING get_Million_Data(SQL-ctrl)...");

                long lCatID;
                long lCount = 0; long lLPID = 0;
                string sFile = "";
                string sFileOnly, sExt, sIndexDate, sStoreMethod;
                string sBckPath = "";
                string sBackupLocation = "";
                long lSetNameID;
                Int32 iStoreMethod, iEncryptMethod = 0;
                DateTime dtDate;
                double dOrigSize, dPrepSize;
                Int32 iIsPatch;
                string sPlugin, sDependentFolder, sFullPFolder;
                string sPatchName = "", sPatchPath = ""; bool bIsPatchExist = false;

                Manager.strLPBSID = "";
                // As in the Access loader, strLPBSID is cleared and strLPID is always set to "0".
                Manager.strLPID = lLPID.ToString();

                string sVMPath = "";
                ArrayList arrList = new ArrayList();
                System.Collections.ArrayList arrListAll = new System.Collections.ArrayList(); ;

                Manager.WriteLog("MD1", 4);

                // A null reader skips the loop, and the method still posts a final count of 0 and
                // signals that the search has finished.
                if (sqlReader != null)
                {
                    //Loop of files
                    while (sqlReader.Read())
                    {
                        Manager.WriteLog("MD2", 4);

                        // A missing ID becomes 0.
                        if (!sqlReader["ID"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["ID"]) != "")
                        {
                            // Each column here must pass two tests: it is not DBNull, and it is
                            // not empty once turned into text. For example, DBNull and "" both
                            // give 0, and 17 gives 17. A value outside the Int32 range makes
                            // Convert.ToInt32 throw and ends the whole load.
                            lCatID = Convert.ToInt32(sqlReader["ID"]);
                        }
                        else
                        {
                            lCatID = 0;
                        }

                        sFile = "";
                        if (Manager.strLPBSID == "")
                        {
                            // As in the Access loader, strLPBSID ends up holding the ID of the
                            // last row read.
                            Manager.strLPBSID = lCatID.ToString();
                        }
                        else
                        {
                            Manager.strLPBSID = lCatID.ToString();
                        }

                        Manager.WriteLog("MD3", 4);

                        cRestore restoreObj;
                        // GetOrdinal and the string indexer throw IndexOutOfRangeException when
                        // the result set lacks the named column. The query that fed this reader
                        // must therefore return every column used in this loop.
                        string sValue = Convert.ToString(sqlReader.GetValue(sqlReader.GetOrdinal("LPathID")));
                        bool bPathID = false; long lngPathID = 0;
                        if ((!string.IsNullOrEmpty(sValue) && sValue.Trim() != "0"))
                        {
                            bPathID = true;
                            lngPathID = Convert.ToInt32(sValue);
                        }

                        // GetString throws when OrigName is null. Because there is no per-row try
                        // block, this stops the load.
                        sFile = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));

                        // This is the same first-match lookup in dsLPaths256 as in the Access
                        // loader.
                        if (bPathID && dsLPaths256 != null && dsLPaths256.Rows.Count > 0)
                        {
                            for (int i = 0; i < dsLPaths256.Rows.Count; i++)
                            {
                                if (lngPathID == Convert.ToInt32(dsLPaths256.Rows[i]["LPathID"]))
                                {
                                    sFile = Convert.ToString(dsLPaths256.Rows[i]["SourceFolder"]) + "\\" + Convert.ToString(dsLPaths256.Rows[i]["SourceFile"]);
                                    break;
                                }
                            }
                        }

                        if (sFile == string.Empty)
                        {
                            if (!sqlReader["OrigName"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["OrigName"]) != "")
                            {
                                sFile = Convert.ToString(sqlReader["OrigName"]);
                            }
                            else
                            {
                                sFile = "";
                            }
                        }

                        // Unlike the Access loader, an empty File value also falls back to sFile,
                        // not only a null one.
                        if (!sqlReader["File"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["File"]) != "")
                        {
                            sFileOnly = Convert.ToString(sqlReader["File"]);
                        }
                        else
                        {
                            sFileOnly = sFile;
                        }

                        // A null or empty Extension becomes "". The StoreMethod 0 branch then
                        // appends that empty text after a dot.
                        if (!sqlReader["Extension"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["Extension"]) != "")
                        {
                            sExt = Convert.ToString(sqlReader["Extension"]);
                        }
                        else
                        {
                            sExt = "";
                        }

                        // A missing SetNameID becomes 0. Unlike the Access loader, a missing
                        // SetNameID or DateStamp does not drop the row.
                        if (!sqlReader["SetNameID"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["SetNameID"]) != "")
                        {
                            lSetNameID = Convert.ToInt32(sqlReader["SetNameID"]);
                        }
                        else
                        {
                            lSetNameID = 0;
                        }

                        if (!sqlReader["DateStamp"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["DateStamp"]) != "")
                        {
                            // Convert.ToDateTime keeps a datetime value as it is, and parses a
                            // text value with the current culture.
                            dtDate = Convert.ToDateTime(sqlReader["DateStamp"]);
                        }
                        else
                        {
                            // A missing DateStamp becomes the current time. The load time is then
                            // shown as the file's date.
                            dtDate = System.DateTime.Now; ;
                        }

                        if (!sqlReader["Attributes"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["Attributes"]) != "")
                        {
                            // DecryptString is only called on a non-empty Attributes value. A null
                            // or empty one gives an empty sIndexDate.
                            sIndexDate = NGrestoreUI.DecryptString(Convert.ToString(sqlReader["Attributes"]));
                        }
                        else
                        {
                            sIndexDate = "";
                        }

                        if (!sqlReader["StoreMethod"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["StoreMethod"]) != "")
                        {
                            // Convert.ToInt16 limits StoreMethod and EncryptMethod to the Int16
                            // range. Larger values throw.
                            iStoreMethod = Convert.ToInt16(sqlReader["StoreMethod"]);
                        }
                        else
                        {
                            iStoreMethod = 0;
                        }

                        // With StoreMethod 0 and no Extension, the stored name ends in a dot, so
                        // Filename "abc" gives "abc.". With no Filename, the stored name is empty.
                        if (iStoreMethod == 0)
                        {
                            if (!sqlReader["Filename"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["Filename"]) != "")
                            {
                                sStoreMethod = Convert.ToString(sqlReader["Filename"]) + "." + sExt;
                            }
                            else
                            {
                                sStoreMethod = "";
                            }

                        }
                        else
                        {
                            if (!sqlReader["StoreName"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["StoreName"]) != "")
                            {
                                sStoreMethod = Convert.ToString(sqlReader["StoreName"]);
                            }
                            else
                            {
                                sStoreMethod = "";
                            }

                        }

                        if (!sqlReader["EncryptMethod"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["EncryptMethod"]) != "")
                        {
                            iEncryptMethod = Convert.ToInt16(sqlReader["EncryptMethod"]);
                        }
                        else
                        {
                            iEncryptMethod = 0;
                        }

                        if (!sqlReader["SubFolder"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["SubFolder"]) != "")
                        {
                            sBckPath = Convert.ToString(sqlReader["SubFolder"]);
                        }
                        else
                        {
                            sBckPath = "";
                        }

                        if (!sqlReader["BackupLocation"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["BackupLocation"]) != "")
                        {
                            sBackupLocation = Convert.ToString(sqlReader["BackupLocation"]);
                        }
                        else
                        {
                            // The "1000" default matches the value add_BackupLocation writes into
                            // existing rows, and the default the Access loader uses.
                            sBackupLocation = "1000";
                        }

                        if (!sqlReader["OrigSize"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["OrigSize"]) != "")
                        {
                            dOrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                        }
                        else
                        {
                            dOrigSize = 0;
                        }

                        if (!sqlReader["PrepSize"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["PrepSize"]) != "")
                        {
                            dPrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                        }
                        else
                        {
                            dPrepSize = 0;
                        }

                        if (!sqlReader["Patch"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["Patch"]) != "")
                        {
                            // Patch goes through Convert.ToInt32, so a bit column arrives as 0 or
                            // 1 rather than throwing as GetInt32 would.
                            iIsPatch = Convert.ToInt32(sqlReader["Patch"]);
                        }
                        else
                        {
                            iIsPatch = 0;
                        }

                        if (!sqlReader["Plugin"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["Plugin"]) != "")
                        {
                            sPlugin = Convert.ToString(sqlReader["Plugin"]);
                        }
                        else
                        {
                            sPlugin = "";
                        }

                        if (!sqlReader["DependentFolder"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["DependentFolder"]) != "")
                        {
                            sDependentFolder = Convert.ToString(sqlReader["DependentFolder"]);
                        }
                        else
                        {
                            sDependentFolder = "";
                        }

                        if (sDependentFolder == "Full")
                        {
                            sDependentFolder = "";
                        }

                        if (!sqlReader["FullPFolder"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["FullPFolder"]) != "")
                        {
                            sFullPFolder = Convert.ToString(sqlReader["FullPFolder"]);
                        }
                        else
                        {
                            sFullPFolder = "";
                        }

                        // Unlike the Access loader, an empty PatchName is treated like a null one.
                        // It sets sPatchPath to null, so no patch file check is made for it.
                        if (!sqlReader["PatchName"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["PatchName"]) != "")
                        {
                            sPatchName = Convert.ToString(sqlReader["PatchName"]);
                            if (sPatchName != null || sPatchName != "" || sPatchName != " ")
                            {
                                sPatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + sPatchName;
                            }
                        }
                        else
                        {
                            sPatchPath = null;
                        }

                        bIsPatchExist = false;
                        if (sPatchPath != null && File.Exists(sPatchPath))
                        {
                            bIsPatchExist = true;
                        }

                        Manager.WriteLog("MD4", 4);

                        // The SQL path only does VMware grouping. It has no Hyper-V handling.
                        if (!sqlReader["SetName"].Equals(System.DBNull.Value) && Convert.ToString(sqlReader["SetName"]) == "VMware")
                        {
                            Manager.WriteLog("sVMPath - " + sVMPath, 4);
                            Manager.WriteLog("sFileOnly - " + sFileOnly, 4);
                            Manager.WriteLog("sfile - " + sFile, 4);


                            // The group start, the name swap and the VMBackup patch name follow
                            // the same rules as in the Access loader.
                            if (sVMPath == "")
                            {
                                sVMPath = sFileOnly;
                                sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                            }
                            else if (sPlugin == sVMPath)
                            {
                                sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                            }
                            else
                            {
                                sVMPath = sFileOnly;
                                sPlugin = sVMPath.Replace(NGrestoreUI.FileNameOnly(sVMPath), NGrestoreUI.FileNameOnly(sFile));
                            }
                            string sValue1 = "VMware - " + NGrestoreUI.FileNameOnly(sVMPath).Replace(".vmx", "");

                            if (sPatchPath != null)
                            {
                                sPatchPath = sPatchPath.Replace("DrateRel", "VMBackup");
                            }
                            sPatchPath = "VMBackup";
                            if (arrList.Count > 0)
                            {
                                if (!arrList.Contains(sPlugin))
                                {
                                    arrList.Add(sPlugin);
                                }
                            }
                            else
                            {
                                arrList.Add(sPlugin);
                            }

                            Manager.strVMFilePath = sFile;
                            Manager.bSIsVMBackup = true;
                        }
                        else
                        {
                            // A non-VMware row, including one whose SetName is null, ends the
                            // current VMware group.
                            sVMPath = "";
                        }
                        Manager.WriteLog("MD5", 4);
                        Manager.WriteLog("sfile - " + sFile, 4);
                        Manager.WriteLog("sFileOnly - " + sFileOnly, 4);
                        try
                        {
                            // "<" and ">" in paths are changed to "[" and "]" before the entry is
                            // built. The Access loader does not do this.
                            sFile = sFile.Replace("<", "[");
                            sFile = sFile.Replace(">", "]");
                            sFileOnly = sFileOnly.Replace("<", "[");
                            sFileOnly = sFileOnly.Replace(">", "]");
                        }
                        catch
                        {
                        }

                        // The entry is built from sFile after the bracket swap, so its paths can
                        // differ from OrigName. For example, "C:\a<1>.txt" becomes "C:\a[1].txt".
                        restoreObj = new cRestore(lCatID, sFile, sExt, sBckPath, lSetNameID, dtDate, sIndexDate, sFile, iStoreMethod, sStoreMethod, iEncryptMethod,
                                                                sPlugin, sFile, dOrigSize, dPrepSize, iIsPatch, "", false, "", lngPathID, sBackupLocation);
                        restoreObj.bPathID = bPathID;

                        restoreObj.FullPFolder = sFullPFolder;
                        restoreObj.PatchName = sPatchPath;
                        restoreObj.bPatchExists = bIsPatchExist;
                        restoreObj.DependentFolder = sDependentFolder;

                        string newSearchString1 = restoreObj.FileName;
                        DateTime newSearchInt = restoreObj.DateStamp;

                        NGrestoreUI.cRestoreList.Add(restoreObj);

                        lCount++;
                        // sMsg1 holds the loading text during the loop and is replaced by the
                        // final status text after it.
                        sMsg1 = CultureText.s_Loadingwait;

                        NGrestoreUI.lng_LoadingFilesCount = lCount;
                        NGrestoreUI.AddStatus(sMsg1 + " (" + lCount + ")");
                    }

                    
                    // The reader is closed here only when it was not null. sqlConn is not closed
                    // anywhere in this method.
                    sqlReader.Close();
                }

                // As the Access loader: the final count, then the UI is told that loading has finished.
                sMsg1 = bLoadCustom ? getcultureText(langfile, "NGRestore", "toolStripStatusLabel32", "Select files to restore") : "Select files to restore";
                sMsg2 = bLoadCustom ? " " + getcultureText(langfile, "NGRestore", "msgfileselection2", "Files") + ")" : " Files)";
                // lng_LoadingFilesCount already holds the final count from the last row, so it is
                // not set again here.
                NGrestoreUI.AddStatus(sMsg1 + " (" + lCount + sMsg2);
                NGrestoreUI.SearchFinishedDelegate();
            }
            catch (Exception ex)
            {
                // An exception in any row ends the load here. SearchFinishedDelegate is then not
                // called, and the rows read so far stay in cRestoreList.
                Manager.WriteLog("Error(get_Million_Data(SQL)) - " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// An event handler that reads the transfer settings from the first row of Preferences. It
        /// passes them, with the local and cloud backup paths, to NGrestoreUI.FTPParameters. If
        /// there are no rows, nothing is passed.
        /// </summary>
        private void process_Million_Data(object sender, EventArgs e)
        {
            try
            {
                Manager.WriteLog("CALLING process_Million_Data(ctrl)...");

                string sFtpUser, sFtpPass, sFtpServer, sFtpPort, sFtpMethod, sLogFile;

                bool bTransferLocal = true;
                string sLocalBackupPath = "";
                string sCloudTransfer = "";
                // Only the LocalTransfer result controls bTransferLocal. The CS value is read into
                // sCloudTransfer, but it is not passed on.
                bTransferLocal = GetLocalBackupPath(ref sLocalBackupPath, "LocalTransfer");
                GetLocalBackupPath(ref sCloudTransfer, "CS");

                string sSelect = "SELECT FTPLogin, FTPPassword, ServerURL, FTPPort, Authentication FROM Preferences";
                Manager.WriteLog("QUERY - " + sSelect);
                if (Manager.DBType == (int)DBFileType.FileTypeAccess)
                {
                    OleDbCommand oCMD = new OleDbCommand();

                    try
                    {
                        // The connection is created if it is missing and opened again if it is not
                        // open, before the command uses it.
                        if (oleDB == null)
                        {
                            InitiateConnection();
                        }
                        if (oleDB.State != System.Data.ConnectionState.Open)
                        {
                            InitiateConnection();
                        }

                        oCMD.Connection = oleDB;
                        oCMD.CommandText = sSelect;

                        OleDbDataReader oReader = oCMD.ExecuteReader();
                        if (oReader.Read())
                        {
                            // Login, password, server and authentication are stored encrypted and
                            // decrypted here. The port is stored as plain text.
                            sFtpUser = NGrestoreUI.DecryptString(oReader.GetString(0));
                            sFtpPass = NGrestoreUI.DecryptString(oReader.GetString(1));
                            sFtpServer = NGrestoreUI.DecryptString(oReader.GetString(2));
                            // GetString needs each of the five columns to hold text. A null or
                            // non-text value, such as a numeric FTPPort, throws, the catch
                            // disposes the connection, and FTPParameters is not called.
                            sFtpPort = oReader.GetString(3);
                            sFtpMethod = NGrestoreUI.DecryptString(oReader.GetString(4));
                            // The log file argument is the same patch reference path that the
                            // loaders use to build patch file paths.
                            sLogFile = getPatchRefPath();

                            // The arguments go in this order: user, password, server, port,
                            // method, the getRefPath value, the log file, the LocalTransfer flag
                            // and the local backup path.
                            string sSetPathID = getRefPath();
                            
                            NGrestoreUI.FTPParameters(sFtpUser, sFtpPass, sFtpServer, sFtpPort, sFtpMethod, sSetPathID, sLogFile, bTransferLocal, sLocalBackupPath);
                        }
                        // oleDB is also closed on success, so the next call of this method finds
                        // it not open and reopens it through InitiateConnection.
                        oleDB.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in process_Million_Data() - " + ex.Message.ToString());
                        // On an error the connection is disposed, not just closed. A later call
                        // has to create it again through InitiateConnection.
                        oleDB.Dispose();
                        oCMD = null;
                    }
                }
                else if (Manager.DBType == (int)DBFileType.FileTypeSQL)
                {
                    // The SQL Server branch mirrors the Access one on sqlConn, with the same
                    // create-or-reopen checks and a command timeout of 0.
                    SqlCommand oCMD = new SqlCommand();
                    try
                    {
                        if (sqlConn == null)
                        {
                            InitiateConnection();
                        }
                        if (sqlConn.State != System.Data.ConnectionState.Open)
                        {
                            InitiateConnection();
                        }

                        oCMD.Connection = sqlConn;
                        oCMD.CommandText = sSelect;
                        // A CommandTimeout of 0 lets the SQL query wait without a time limit.
                        oCMD.CommandTimeout = 0;

                        // Only the first row of the reader is read before sqlConn is closed.
                        SqlDataReader oReader = oCMD.ExecuteReader();
                        if (oReader.Read())
                        {
                            sFtpUser = NGrestoreUI.DecryptString(oReader.GetString(0));
                            sFtpPass = NGrestoreUI.DecryptString(oReader.GetString(1));
                            sFtpServer = NGrestoreUI.DecryptString(oReader.GetString(2));
                            sFtpPort = oReader.GetString(3);
                            sFtpMethod = NGrestoreUI.DecryptString(oReader.GetString(4));
                            sLogFile = getPatchRefPath();

                            string sSetPathID = getRefPath();

                            NGrestoreUI.FTPParameters(sFtpUser, sFtpPass, sFtpServer, sFtpPort, sFtpMethod, sSetPathID, sLogFile, bTransferLocal, sLocalBackupPath);
                        }
                        sqlConn.Close();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in process_Million_Data() - " + ex.Message.ToString());
                        sqlConn.Dispose();
                        oCMD = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the two branches, such as one in GetLocalBackupPath, are caught
                // and logged here.
                Manager.WriteLog("Error(process_Million_Data) - " + ex.Message.ToString());
            }
        }

    }
}
