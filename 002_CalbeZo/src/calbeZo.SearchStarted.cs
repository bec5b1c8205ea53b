/*
 * Handles the restore browse window's search-started event by reading catalog rows for the chosen
 * backup set and adding each one to the restore UI as a selectable item. It first resolves the
 * language file from the registry, makes sure the database connection is open on the first batch,
 * and loads the long-path table for the set. It then branches on Manager.DBType: 0 reads an OleDb
 * reader and 1 reads a SqlClient reader, both taken from NGrestoreUI. In restore-all or batch mode
 * the rows go to get_Million_Data and process_Million_Data instead of the per-row loop. Otherwise
 * each row becomes a cRestore whose category and display name come from its plugin and set name,
 * and NGrestoreUI.DelegateAddItem receives it. Progress, status text and flags are passed back
 * through NGrestoreUI properties, the form's sMsg1/sMsg2 fields and Manager.
 */
#region ***Using Section***
using System;
using System.Collections;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using Restore.UIControls;
#endregion

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {

        #region ***Events***
        /// <summary>
        /// The method returns nothing; its results are the items sent to
        /// NGrestoreUI.DelegateAddItem, the loading count in NGrestoreUI.lng_LoadingFilesCount, the
        /// status texts sMsg1/sMsg2 and several Manager fields. It expects NGrestoreUI to already
        /// hold the reader (Data_MDB or Data_SQL) that matches Manager.DBType.
        /// </summary>
        void RBrestoreUI_SearchStarted(object sender, SelectInfoEventArgs e)
        {
            Manager.WriteLog("CALLING RBrestoreUI_SearchStarted()...");

            // Only the reader that matches Manager.DBType is used; both are copied from
            // NGrestoreUI rather than opened here.
            OleDbDataReader Data_MDB;
            SqlDataReader Data_SQL;

            // Catalog row ID of the current row, or 0 when the ID column is null. It is also
            // copied into Manager.strLPBSID for each row.
            long lCatID = 0;

            string sCatName = "";
            string sPlugIn = "";
            string sDeptText = "";
            // Number of rows shown so far. Each row adds one at the end of the loop, and a skipped
            // VMware row first subtracts one, so for such a row the count stays the same.
            long lCount = 0;

            // The restore record built for each row and handed to the UI together with its display
            // name.
            cRestore cr;
            DateTime dtime;

            // Display name of the current row, built from cr.FileName and then reshaped by plugin,
            // with a date suffix added for most categories.
            string shortfilename;
            long lthisSet;
            DateTime dDate;
            string sAttribs;
            int iStorageMethod;
            string sStoreName;
            int iEncryptMethod;
            string sPlugIname;
            string sOrigName;
            string sFileName;
            string sFileExt;
            string sSubFolder;
            string sBkupLocation;
            double dOrigSize;
            // The per-row values from here up to the previous declarations are reassigned for each
            // row before cRestore is built, so no row inherits them from an earlier one.
            double dPrepSize;

            // Full patch folder of the row, stored on cr.FullPFolder; empty when the column is
            // null or empty.
            string sPatchPath = null;
            // Category label used for Hyper-V rows, built as "Hyper-V - " plus the set's file name
            // without ".vhdx".
            string VMViewSetName = null;

            // ID of the selected backup set; 0 when e.BackupSet is empty. A value of 0 hides
            // VMware rows and Full Image Backup rows in the add step below.
            long FileSetId = 0;
            // Value of the Patch column, passed to cRestore; 0 when the column is null.
            long DID = 0;
            string sPatch = null;
            bool bPatchExist = false;
            // Patch file path of the row, later stored on cr.PatchName. VMware and Hyper-V rows
            // overwrite it with a fixed label.
            string PName = null;
            // Value of DependentFolder; the value "Full" is turned into an empty string.
            string sDependentFolder = null;
            // Category label used for VMware rows, built as "VMware - " plus the set's file name
            // without ".vmx".
            string HVViewSetName = null;
            // True when the row has a nonzero LPathID, meaning its original name should come from
            // the long-path table.
            bool bLoadBit64Path = false;

            // Reset at the start of each search, before the early return below can occur.
            Manager.isVHDVolumeCompleted = false;

            // The culture is read from the local machine's client settings key. A missing key or a
            // missing "Culture" value leaves gCulture null.
            RegistryKey keyMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            // OpenSubKey returns null when the key does not exist; the next line checks for that
            // before reading the value.
            RegistryKey keyBkUP = keyMachine.OpenSubKey(REG_CLIENT_SETTINGS);
            gCulture = (keyBkUP != null && keyBkUP.GetValue("Culture") != null) ? keyBkUP.GetValue("Culture").ToString() : null;
            if (gCulture != null)
            {
                // For "English US", and when gCulture is null, bLoadCustom is left as it was, so a
                // value set by an earlier search still applies.
                if (gCulture != "English US")
                {
                    // bLoadCustom becomes true only when GetLangFilePath returns a path and the
                    // file exists there; it decides whether the final status texts come from that
                    // file.
                    langfile = GetLangFilePath(gCulture);
                    if (langfile != null)
                    {
                        if (File.Exists(langfile))
                        {
                            bLoadCustom = true;
                        }else{
                            bLoadCustom = false;
                        }
                    }
                    else
                    {
                        bLoadCustom = false;
                    }
                }
            }
            


            // On the last batch with no retry of failed files, the method stops here. This return
            // skips the status message, the connection check, loading and the final reset of
            // Manager.ENH_LoadingFiles.
            if (Manager.ENH_LastBatch == true && Manager.RetryFailedFiles == false)
            {
                Manager.WriteLog("RetryFailedFiles - " + Manager.RetryFailedFiles);
                    return;
            }

            //load status message in restore browse window
            sMsg1 = Restore.UIControls.CultureText.s_Loadingwait;
            // Shows the loading message in the restore browse window before any database work
            // starts.
            NGrestoreUI.AddStatus(sMsg1);

            // Gives the UI the reference path from getRefPath() with an empty second parameter.
            NGrestoreUI.setTempPathParams(getRefPath(), "");


            // The connection is checked only on the first batch; later batches use the connection
            // left by earlier calls.
            if (Manager.ENH_FirstBatch == true)
            {
                try
                {
                    Manager.WriteLog("Trace : DBType = " + Manager.DBType.ToString());
                    // DBType 0 uses the OleDb connection oleDB and DBType 1 uses the SqlClient
                    // connection sqlConn; any other value skips the check.
                    if (Manager.DBType == 0)
                    {
                        // The null check has to come before State is read, because reading State
                        // on a null reference would throw.
                        if (oleDB == null)
                        {
                            InitiateConnection();
                        }

                        // This check also runs right after the null branch above, so
                        // InitiateConnection is called again if the connection is still not open.
                        if (oleDB.State != ConnectionState.Open)
                        {
                            InitiateConnection();
                        }

                    }
                    else if (Manager.DBType == 1)
                    {
                        if (sqlConn == null)
                        {
                            InitiateConnection();
                        }

                        if (sqlConn.State != ConnectionState.Open)
                        {
                            InitiateConnection();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure here is only logged; the method goes on and may fail again when it
                    // reads the connection or reader.
                    Manager.WriteLog("Error in RBrestoreUI_SearchStarted(1) - " + ex.Message.ToString());
                }
            }
           
            // An empty BackupSet leaves FileSetId at 0, which hides VMware rows and Full Image
            // Backup rows further down.
            if (e.BackupSet != "")
            {
                FileSetId = getBackupSetID(e.BackupSet);
            }

                // strLPBSID is cleared here and then set to the current catalog ID for each row in
                // the loops below.
                Manager.strLPBSID = "";
                // The set ID as text, for example "0" when no set was chosen; GetLongPaths256
                // receives it next.
                Manager.strLPID = FileSetId.ToString();
                
                GetLongPaths256(Manager.strLPID, "");
                // The long-path table is shared with Manager through objds256 and scanned per row
                // below to rebuild paths that are stored by LPathID.
                Manager.objds256 = dsLPaths256;

            // VMSetName and HVSetName hold the set file name of the current run of VMware or
            // Hyper-V rows; a row of another set type resets them.
            string VMSetName = "";
            bool bMutipleVM = true;
            // Plugin names already seen for VMware or Hyper-V rows, used to detect repeats within
            // this search.
            ArrayList filenames = new ArrayList();
            string HVSetName = "";
            bool bMutipleHV = true;
            // Access database path: reads OleDb rows, where most columns are read with typed
            // getters that check only for DBNull.
            if (Manager.DBType == 0)
            {
                try
                {
                    // In restore-all or batch mode process_Million_Data runs once before and once
                    // after get_Million_Data reads the reader, and Data_MDB is then set to null so
                    // the per-row loop is skipped.
                    if (Manager.RestoreAll || Manager.ENH_Batch)
                    {
                        process_Million_Data(this, e);
                    }
                    Data_MDB = NGrestoreUI.Data_MDB;

                    if (Manager.RestoreAll || Manager.ENH_Batch)
                    {
                        get_Million_Data(Data_MDB);
                        process_Million_Data(this, e);
                        Data_MDB = null;
                    }
                    if (Data_MDB != null)
                    {
                        // Each Read moves to the next catalog row; the loop ends when the reader
                        // has no more rows or an exception jumps to the outer catch.
                        while (Data_MDB.Read())
                        {
                            // A null or DBNull ID gives 0; otherwise Convert.ToInt32 produces the
                            // value, which is stored in a long.
                            if (Data_MDB["ID"] != null && Data_MDB["ID"] != System.DBNull.Value)
                            {
                                lCatID = Convert.ToInt32(Data_MDB["ID"]);

                            }
                            else
                            {
                                lCatID = 0;
                            }


                            Manager.WriteLog("lCatID : " + lCatID.ToString());

                            sOrigName = "";
                            // Both branches assign the same value, so after the loop strLPBSID
                            // holds the last row's catalog ID.
                            if (Manager.strLPBSID == "")
                            {
                                Manager.strLPBSID = lCatID.ToString();
                            }
                            else
                            {
                                Manager.strLPBSID = lCatID.ToString();
                            }

                            // Convert.ToString turns a DBNull LPathID into an empty string, so an
                            // empty value and "0" both mean the row has no long-path entry.
                            string sLongPathId = Convert.ToString(Data_MDB.GetValue(Data_MDB.GetOrdinal("LPathID")));
                            bLoadBit64Path = false;
                            long lngPathID = 0;
                            if (!string.IsNullOrEmpty(sLongPathId))
                            {
                                if (sLongPathId.Trim() != "0")
                                {
                                    bLoadBit64Path = true;
                                    // A non-numeric LPathID makes Convert.ToInt32 throw, which
                                    // ends the loop through the outer catch.
                                    lngPathID = Convert.ToInt32(sLongPathId);
                                    Manager.WriteLog("**lngPathID - " + lngPathID.ToString());
                                }
                            }
                            // The OrigName column is the default name, used as is unless the
                            // long-path table has a matching entry.
                            sOrigName = Data_MDB.GetString(Data_MDB.GetOrdinal("OrigName"));
                            // Linear scan of the long-path table; the first row with the same
                            // LPathID wins. For example, LPathID 7 with SourceFolder
                            // "D:\Data\Deep" and SourceFile "a.txt" gives "D:\Data\Deep\a.txt".
                            // With no match the OrigName value stays.
                            if (bLoadBit64Path && dsLPaths256 != null)
                            {
                                if (dsLPaths256.Rows.Count > 0)
                                {
                                    for (int sk = 0; sk < dsLPaths256.Rows.Count; sk++)
                                    {
                                        if (lngPathID == Convert.ToInt32(dsLPaths256.Rows[sk]["LPathID"]))
                                        {
                                            string SourceFolder = Convert.ToString(dsLPaths256.Rows[sk]["SourceFolder"]);
                                            string SourceFile = Convert.ToString(dsLPaths256.Rows[sk]["SourceFile"]);
                                            sOrigName = SourceFolder + "\\" + SourceFile;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (sOrigName == string.Empty)
                            {
                                sOrigName = Data_MDB.GetString(Data_MDB.GetOrdinal("OrigName"));
                            }

                            // A null File column falls back to the original name, so sFileName,
                            // and with it the display name, is never taken from DBNull.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("File")) == System.DBNull.Value)
                            {
                                sFileName = sOrigName;
                            }
                            else
                            {
                                sFileName = Data_MDB.GetString(Data_MDB.GetOrdinal("File"));
                            }
                            // Extension, SetNameID and DateStamp are read with typed getters and
                            // no DBNull check, so these columns must hold values; a null raises an
                            // exception that ends the loop.
                            sFileExt = Data_MDB.GetString(Data_MDB.GetOrdinal("Extension"));
                            lthisSet = Data_MDB.GetInt32(Data_MDB.GetOrdinal("SetNameID"));
                            dDate = Data_MDB.GetDateTime(Data_MDB.GetOrdinal("DateStamp"));
                            // Attributes are stored encrypted and are turned back into text with
                            // NGrestoreUI.DecryptString before they go to cRestore.
                            sAttribs = NGrestoreUI.DecryptString(Data_MDB.GetString(Data_MDB.GetOrdinal("Attributes")));
                            // A null StoreMethod counts as method 0.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("StoreMethod")) == System.DBNull.Value)
                            {
                                iStorageMethod = 0;
                            }
                            else
                            {
                                iStorageMethod = Data_MDB.GetInt32(Data_MDB.GetOrdinal("StoreMethod"));
                            }
                            // For method 0 the stored name is the Filename column plus a dot and
                            // the extension, for example Filename "A1B2" with extension "doc"
                            // gives "A1B2.doc". Any other method reads the StoreName column
                            // directly.
                            if (iStorageMethod == 0)
                            {
                                sStoreName = Data_MDB.GetString(Data_MDB.GetOrdinal("Filename")) + "." + sFileExt;
                            }
                            else
                            {
                                sStoreName = Data_MDB.GetString(Data_MDB.GetOrdinal("StoreName"));
                            }
                            // A null EncryptMethod counts as 0.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("EncryptMethod")) == System.DBNull.Value)
                            {
                                iEncryptMethod = 0;
                            }
                            else
                            {
                                iEncryptMethod = Data_MDB.GetInt32(Data_MDB.GetOrdinal("EncryptMethod"));
                            }
                            // A null SubFolder becomes an empty string before it is passed to
                            // cRestore.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("SubFolder")) == System.DBNull.Value)
                            {
                                sSubFolder = "";
                            }
                            else
                            {
                                sSubFolder = Data_MDB.GetString(Data_MDB.GetOrdinal("SubFolder"));
                            }
                            // A null BackupLocation is replaced by the string "1000", the same
                            // default the SQL branch uses.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("BackupLocation")) == System.DBNull.Value)
                            {
                                sBkupLocation = "1000";
                            }
                            else
                            {
                                sBkupLocation = Data_MDB.GetString(Data_MDB.GetOrdinal("BackupLocation"));
                            }
                            // Sizes are read by column name and converted to double; null or
                            // DBNull gives 0.
                            if (Data_MDB["OrigSize"] == null || Data_MDB["OrigSize"] == System.DBNull.Value)
                            {
                                dOrigSize = 0;
                            }
                            else
                            {
                                dOrigSize = Convert.ToDouble(Data_MDB["OrigSize"]);
                            }
                            if (Data_MDB["PrepSize"] == null || Data_MDB["PrepSize"] == System.DBNull.Value)
                            {
                                dPrepSize = 0;
                            }
                            else
                            {
                                dPrepSize = Convert.ToDouble(Data_MDB["PrepSize"]);
                            }
                            // The Patch column gives the DID value passed to cRestore; null gives
                            // 0.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("Patch")) == System.DBNull.Value)
                            {
                                DID = 0;
                            }
                            else
                            {
                                DID = Data_MDB.GetInt32(Data_MDB.GetOrdinal("Patch"));
                            }

                            // A null Plugin gives an empty string, which later sends the row to
                            // the no-plugin category rule.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("Plugin")) == System.DBNull.Value)
                            {
                                sPlugIname = "";
                            }
                            else
                            {
                                sPlugIname = Data_MDB.GetString(Data_MDB.GetOrdinal("Plugin"));
                            }

                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("DependentFolder")) == System.DBNull.Value)
                            {
                                sDependentFolder = "";
                            }
                            else
                            {
                                sDependentFolder = Data_MDB.GetString(Data_MDB.GetOrdinal("DependentFolder"));
                            }
                            // A DependentFolder of "Full" is stored as empty, the same as a null
                            // column.
                            if (sDependentFolder == "Full")
                            {
                                sDependentFolder = "";
                            }
                            // A null FullPFolder gives an empty patch path on cr.FullPFolder.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("FullPFolder")) == System.DBNull.Value)
                            {
                                sPatchPath = "";
                            }
                            else
                            {
                                sPatchPath = Data_MDB.GetString(Data_MDB.GetOrdinal("FullPFolder"));
                            }

                            // bPatchExist is reset for each row and set only when that row's
                            // patch file exists on disk. PName keeps the previous row's value
                            // when PatchName is non-null but the inner condition does not assign
                            // it.
                            if (Data_MDB.GetValue(Data_MDB.GetOrdinal("PatchName")) == System.DBNull.Value)
                            {
                                PName = null;
                            }
                            else
                            {
                                sPatch = Data_MDB.GetString(Data_MDB.GetOrdinal("PatchName"));
                                if (sPatch != null || sPatch != "" || sPatch != " ")
                                {
                                    // The patch path is the result of AppendBS applied to
                                    // getPatchRefPath(), followed by the PatchName value.
                                    PName = NGrestoreUI.AppendBS(getPatchRefPath()) + sPatch;
                                }
                            }
                            bPatchExist = false;
                            // File.Exists is checked on disk for every row that has a patch name,
                            // and the result goes to cr.bPatchExists.
                            if (PName != null && File.Exists(PName))
                            {
                                bPatchExist = true;
                            }

                            // VMware rows are grouped into sets. The first VMware row, or a row
                            // whose plugin name differs from VMSetName, starts a new set from its
                            // own sFileName. sPlugIname is then rebuilt by replacing the
                            // FileNameOnly part of VMSetName with the FileNameOnly part of
                            // sOrigName.
                            if (Data_MDB.GetString(Data_MDB.GetOrdinal("SetName")) == "VMware")
                            {

                                if (VMSetName == "")
                                {
                                    VMSetName = sFileName;
                                    sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                }
                                else
                                {
                                    // When the row's plugin name equals the current set name, the
                                    // set is kept and only sPlugIname is rebuilt for this row.
                                    if (sPlugIname == VMSetName)
                                    {
                                        sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                    else
                                    {
                                        VMSetName = sFileName;
                                        sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                }
                                // Category label for VMware items, for example "VMware - web" when
                                // FileNameOnly of VMSetName returns "web.vmx".
                                HVViewSetName = "VMware - " + NGrestoreUI.FileNameOnly(VMSetName).Replace(".vmx", "");
                                // PName is first passed through Replace and then set to
                                // "VMBackup", so every VMware row ends with cr.PatchName
                                // "VMBackup". bPatchExist was already computed from the path built
                                // above.
                                PName = PName.Replace("DrateRel", "VMBackup");
                                PName = "VMBackup";
                                
                                // A plugin name seen before sets bMutipleVM to false, which later
                                // keeps the row out of the UI and cancels its count.
                                if (filenames.Count > 0)
                                {
                                    if (!filenames.Contains(sPlugIname))
                                    {
                                        filenames.Add(sPlugIname);
                                        bMutipleVM = true;
                                    }
                                    else
                                    {
                                        bMutipleVM = false;
                                    }
                                }
                                else
                                {
                                    filenames.Add(sPlugIname);
                                    bMutipleVM = true;
                                }
                                // Manager keeps the last VMware row's original name. bSIsVMBackup
                                // is set here and is not cleared anywhere in this method.
                                Manager.strVMFilePath = sOrigName;
                                Manager.bSIsVMBackup = true;
                            }
                            else
                            {
                                // A non-VMware row clears the VMware set name and label, so the
                                // next VMware row starts a new set.
                                HVViewSetName = "";
                                VMSetName = "";
                            }


                            // Hyper-V rows use the same set grouping as VMware, with HVSetName as
                            // the current set.
                            if (Data_MDB.GetString(Data_MDB.GetOrdinal("SetName")) == "Hyper-V")
                            {
                                if (HVSetName == "")
                                {
                                    HVSetName = sFileName;
                                    sPlugIname = HVSetName.Replace(NGrestoreUI.FileNameOnly(HVSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                }
                                else
                                {
                                    if (sPlugIname == HVSetName)
                                    {
                                        sPlugIname = HVSetName.Replace(NGrestoreUI.FileNameOnly(HVSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                    else
                                    {
                                        HVSetName = sFileName;
                                        sPlugIname = HVSetName.Replace(NGrestoreUI.FileNameOnly(HVSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                }
                                // Category label for Hyper-V items, with ".vhdx" removed from the
                                // set's file name.
                                VMViewSetName = "Hyper-V - " + NGrestoreUI.FileNameOnly(HVSetName).Replace(".vhdx", "");
                                PName = PName.Replace("DrateRel", "Hyperv");
                                // As with VMware, the patch name of every Hyper-V row ends as the
                                // fixed label "Hyperv".
                                PName = "Hyperv";

                                // Every branch here sets bMutipleHV to true, so unlike VMware a
                                // repeated Hyper-V plugin name is still added to the UI; the list
                                // still records new names.
                                if (filenames.Count > 0)
                                {
                                    if (!filenames.Contains(sPlugIname))
                                    {
                                        filenames.Add(sPlugIname);
                                        bMutipleHV = true;
                                    }
                                    else
                                    {
                                        bMutipleHV = true;
                                    }
                                }
                                else
                                {
                                    filenames.Add(sPlugIname);
                                    bMutipleHV = true;
                                }
                                // Manager keeps the last Hyper-V row's original name. bSIsHVBackup
                                // is set here and not cleared in this method.
                                Manager.strHVFilePath = sOrigName;
                                Manager.bSIsHVBackup = true;
                            }
                            else
                            {
                                // A non-Hyper-V row clears the Hyper-V label and set name. The
                                // VMware label HVViewSetName is not touched here, so a VMware row
                                // keeps the label it set above.
                                VMViewSetName = "";
                                HVSetName = "";
                            }

                            // sOrigName is passed in two positions. The three fixed arguments "",
                            // false and "" are the same for every row, and the long-path ID and
                            // backup location are the last two.
                            cr = new cRestore(lCatID, sOrigName, sFileExt, sSubFolder, lthisSet, dDate, sAttribs, sOrigName, iStorageMethod, sStoreName, iEncryptMethod, sPlugIname, sFileName, dOrigSize, dPrepSize, DID, "", false, "", lngPathID, sBkupLocation);
                            // These properties are set after construction, so cRestore receives
                            // them only through these assignments.
                            cr.bPathID = bLoadBit64Path;
                            cr.FullPFolder = sPatchPath;
                            cr.PatchName = PName;
                            cr.bPatchExists = bPatchExist;

                            cr.DependentFolder = sDependentFolder;
                            // Display name, date and plugin are read back from cr rather than from
                            // the local variables, so any change cRestore makes to them is what
                            // the UI shows.
                            shortfilename = cr.FileName;
                            dtime = cr.DateStamp;
                            sPlugIn = cr.PlugIn;
                            // A nonempty plugin chooses the category from the plugin; an empty one
                            // takes the category from the start of the path.
                            if (sPlugIn != "")
                            {
                                // For these five plugins the category and display name are both
                                // the plugin name.
                                if (sPlugIn == "System State" || sPlugIn == "Active Directory" || sPlugIn == "Exchange Server(VSS)" || sPlugIn == "Exchange Server-Database Level" || sPlugIn == "Active Directory(VSS)")
                                {
                                    sCatName = sPlugIn;
                                    shortfilename = sPlugIn;
                                }
                                else if (sPlugIn == "SQL Server")
                                {
                                    sCatName = sPlugIn;
                                }
                                else if (sPlugIn == "SharePoint")
                                {
                                    // SharePoint: when Manager.GetUpOneFolderLevel of the file's
                                    // folder returns "Site Collections", the name becomes
                                    // "SharePoint\" plus ConvertSPWebsite of the file name without
                                    // extension. Any other SharePoint row becomes
                                    // "SharePoint\SharePoint (Full)".
                                    sCatName = sPlugIn;
                                    string sSite = Path.GetDirectoryName(shortfilename);
                                    string sSitesOneUp = Manager.GetUpOneFolderLevel(sSite);
                                    if (sSitesOneUp == "Site Collections")
                                    {
                                        string webname = Path.GetFileNameWithoutExtension(shortfilename);
                                        shortfilename = sCatName + "\\" + Manager.ConvertSPWebsite(webname, true);

                                    }
                                    else
                                    {
                                        shortfilename = sCatName + "\\" + sPlugIn + " (Full)";
                                    }
                                }
                                else if (sPlugIn == "Exchange Server")
                                {
                                    // Exchange Server and Full Image Backup items show the raw
                                    // File column, which must not be null here because GetString
                                    // is used.
                                    sCatName = "Exchange Server";
                                    shortfilename = Data_MDB.GetString(Data_MDB.GetOrdinal("File"));
                                }
                                else if (sPlugIn == "Full Image Backup")
                                {
                                    sCatName = "Full Image Backup";
                                    shortfilename = Data_MDB.GetString(Data_MDB.GetOrdinal("File"));
                                }
                                else
                                {
                                    // Plugin names longer than 15 characters are checked from
                                    // index 1 for 15 characters. For example "XExchange Server
                                    // 2010" yields "Exchange Server" and is grouped under Exchange
                                    // Server. Any other name is both the category and the display
                                    // name.
                                    if(sPlugIn.Length>15)
                                    {
                                        if(sPlugIn.Substring(1,15)=="Exchange Server")
                                        {
                                            sCatName = "Exchange Server";
                                            shortfilename = Data_MDB.GetString(Data_MDB.GetOrdinal("File"));
                                        }
                                        else
                                        {
                                            sCatName = sPlugIn;
                                            shortfilename = sPlugIn;
                                        }
                                    }
                                    else
                                    {
                                        sCatName = sPlugIn;
                                        shortfilename = sPlugIn;
                                    }                                  
                                }
                                // SQL Server items are shown as "SQL Server\" joined by
                                // Path.Combine with the result of OnlyFileName applied to
                                // FileNameOnly of the current name.
                                if (sCatName == "SQL Server")
                                {
                                    shortfilename = Path.Combine(sCatName, NGrestoreUI.OnlyFileName(NGrestoreUI.FileNameOnly(shortfilename)));
                                }
                                else if (sPlugIn == "System State" || sPlugIn == "Active Directory" || sPlugIn == "Exchange Server(VSS)" || sPlugIn == "Exchange Server-Database Level" || sPlugIn == "Active Directory(VSS)")
                                {

                                    sPlugIn = sCatName;
                                    shortfilename = sCatName + "\\" + sPlugIn;
                                }
                            }
                            else
                            {
                                // With no plugin the category is the first three characters of the
                                // name, for example "C:\" for "C:\Users\a.txt". The name must be
                                // at least three characters long, or Substring throws.
                                if (sDeptText == "")
                                {
                                    sCatName = shortfilename.Substring(0, 3);

                                }
                                else
                                {
                                    sCatName = sDeptText.Substring(0, 3);
                                }
                            }

                            // Exchange Server items are added without the date suffix and are not
                            // filtered by set.
                            if (sCatName == "Exchange Server")
                            {
                                NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                            }
                            else
                            {
                                if (sDeptText == "")
                                {
                                    // Adds " - " and the row's DateStamp, formatted by DateTime's
                                    // default conversion for the current culture.
                                    shortfilename = shortfilename + " - " + dtime;
                                }
                                else
                                {
                                    shortfilename = sDeptText + " - " + dtime;
                                }
                                // VMware items appear only when a backup set was chosen and the
                                // plugin name is not a repeat. They are grouped under the "VMware
                                // - ..." label.
                                if (Data_MDB.GetString(Data_MDB.GetOrdinal("SetName")) == "VMware")
                                {
                                    if (FileSetId != 0)
                                    {
                                        if (bMutipleVM == true)
                                        {
                                            NGrestoreUI.DelegateAddItem(HVViewSetName, shortfilename, cr);
                                        }
                                        else
                                        {
                                            // Cancels the increment at the end of the loop, so a
                                            // hidden row is not counted. For example, three VMware
                                            // rows where the third repeats a name give a count of
                                            // 2.
                                            lCount--;
                                        }
                                    }
                                }
                                else if (Data_MDB.GetString(Data_MDB.GetOrdinal("SetName")) == "Hyper-V")
                                {
                                    // Hyper-V items appear only when a backup set was chosen,
                                    // grouped under the "Hyper-V - ..." label.
                                    if (FileSetId != 0)
                                    {
                                        if (bMutipleHV == true)
                                        {
                                            NGrestoreUI.DelegateAddItem(VMViewSetName, shortfilename, cr);
                                        }
                                        else
                                        {
                                            lCount--;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no set chosen, Full Image Backup rows are not added to
                                    // the UI, although they are still counted.
                                    if (FileSetId == 0)
                                    {
                                        if (Data_MDB.GetString(Data_MDB.GetOrdinal("SetName")) != "Full Image Backup")
                                        {
                                            // Names containing "\Temp\NTFS\p@" go under
                                            // "Permission Files", and every occurrence of their
                                            // first 12 characters is replaced by "Permission
                                            // Files:". The name must be at least 12 characters
                                            // long because Substring runs before the Contains
                                            // test.
                                            string permisssiondisp = shortfilename.Replace(shortfilename.Substring(0, 12), "Permission Files:");
                                            if (shortfilename.Contains(@"\Temp\NTFS\p@"))
                                            {
                                                NGrestoreUI.DelegateAddItem("Permission Files", permisssiondisp, cr);
                                            }
                                            else
                                            {
                                                NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same permission-file handling when a set is chosen; Full
                                        // Image Backup rows are not filtered out here.
                                        string permisssiondisp = shortfilename.Replace(shortfilename.Substring(0, 12), "Permission Files:");
                                        if (shortfilename.Contains(@"\Temp\NTFS\p@"))
                                        {
                                            NGrestoreUI.DelegateAddItem("Permission Files", permisssiondisp, cr);
                                        }
                                        else
                                        {
                                            NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                                        }
                                    }
                                }
                            }
                            // The running count is passed to the UI after every row so the window
                            // can show loading progress.
                            lCount = lCount + 1;
                            sMsg1 = Restore.UIControls.CultureText.s_Loadingwait;
                            NGrestoreUI.lng_LoadingFilesCount = lCount;
                        }
                        // The reader is closed only after a full read; an exception skips this
                        // line and goes to the catch.
                        Data_MDB.Close();
                    }
                    // With a language file loaded, the texts come from getcultureText. Its last
                    // argument matches the English text used when no file is loaded.
                    if (bLoadCustom == true)
                    {
                        sMsg1 = getcultureText(langfile, "NGRestore", "toolStripStatusLabel32", "Select files to restore") ;
                        sMsg2 = " " + getcultureText(langfile, "NGRestore", "msgfileselection2", "Files") + ")";
                    }
                    else
                    {
                        sMsg1 = "Select files to restore";
                        sMsg2 = " Files)";
                    }
                    // The final count, including Full Image Backup rows that were counted but not
                    // shown.
                    NGrestoreUI.lng_LoadingFilesCount = lCount;
                    // The Access connection is closed after each search, so the first-batch check
                    // at the top opens it again next time.
                    oleDB.Close();
                }
                catch (System.Exception ex)
                {
                    // Any exception ends row loading. Items already passed to DelegateAddItem stay
                    // in the UI, and the count keeps its last per-row value.
                    Manager.WriteLog("Error in RBrestoreUI_SearchStarted() - " + ex.Message.ToString());
                    oleDB.Close();
                }

            }
            else if (Manager.DBType == 1)
            {
                // SQL Server path: unlike the Access branch, each column is read through the
                // indexer and checked for DBNull and empty text, so missing values get defaults
                // instead of throwing.
                try
                {
                    Manager.WriteLog("SS 0");
                    // Here process_Million_Data runs before reading only on the first batch, while
                    // the Access branch calls it before reading on every batch.
                    if (Manager.RestoreAll || Manager.ENH_Batch)
                    {
                        if (Manager.ENH_FirstBatch == true)
                        {
                            process_Million_Data(this, e);
                        }
                    }

                    // Stored in the shared sFunction field.
                    sFunction = "SearchStarted";

                    // DoEvents processes pending window messages so the status text is repainted
                    // before the query; other UI events can run at this point.
                    NGrestoreUI.AddStatus("Querying database, please wait...");
                    Application.DoEvents();
                    // Stays true while rows load and is cleared at the end of the method, unless
                    // the early return above was taken.
                    Manager.ENH_LoadingFiles = true;
                    Manager.WriteLog("UI_SearchStarted..");
                    Data_SQL = NGrestoreUI.Data_SQL;
                    Manager.WriteLog("SS 1");
                    if (Manager.RestoreAll || Manager.ENH_Batch)
                    {
                        get_Million_Data(Data_SQL);
                        process_Million_Data(this, e);
                        Data_SQL = null;
                    }
                    if (Data_SQL != null)
                    {

                        Manager.WriteLog("SS 2");
                        while (Data_SQL.Read())
                        {
                            // An ID that is DBNull or converts to empty text gives 0.
                            if (!Data_SQL["ID"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["ID"]) != "")
                            {
                                lCatID = Convert.ToInt32(Data_SQL["ID"]);
                            }
                            else
                            {
                                lCatID = 0;
                            }
                            Manager.WriteLog("SS 3");

                            // sDeptText is cleared for each row, so the display name always comes
                            // from cr.FileName below.
                            sDeptText = "";

                            sOrigName = "";

                            if (Manager.strLPBSID == "")
                            {
                                Manager.strLPBSID = lCatID.ToString();
                            }
                            else
                            {
                                Manager.strLPBSID = lCatID.ToString();
                            }
                            string sLongPathId = Convert.ToString(Data_SQL.GetValue(Data_SQL.GetOrdinal("LPathID")));
                            bLoadBit64Path = false;
                            long lngPathID = 0;
                            if (!string.IsNullOrEmpty(sLongPathId))
                            {
                                if (sLongPathId.Trim() != "0")
                                {
                                    bLoadBit64Path = true;
                                    lngPathID = Convert.ToInt32(sLongPathId);
                                }
                            }
                            sOrigName = Data_SQL.GetString(Data_SQL.GetOrdinal("OrigName"));
                            if (bLoadBit64Path && dsLPaths256 != null)
                            {
                                if (dsLPaths256.Rows.Count > 0)
                                {
                                    for (int sk = 0; sk < dsLPaths256.Rows.Count; sk++)
                                    {
                                        if (lngPathID == Convert.ToInt32(dsLPaths256.Rows[sk]["LPathID"]))
                                        {
                                            string SourceFolder = Convert.ToString(dsLPaths256.Rows[sk]["SourceFolder"]);
                                            string SourceFile = Convert.ToString(dsLPaths256.Rows[sk]["SourceFile"]);
                                            sOrigName = SourceFolder + "\\" + SourceFile;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Falls back to the OrigName column, and to an empty string when that
                            // column is null or empty.
                            if (sOrigName == string.Empty)
                            {
                                if (!Data_SQL["OrigName"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["OrigName"]) != "")
                                {
                                    sOrigName = Convert.ToString(Data_SQL["OrigName"]);
                                }
                                else
                                {
                                    sOrigName = "";
                                }
                            }

                            // A null or empty File column falls back to the original name; the
                            // Access branch falls back only on null.
                            if (!Data_SQL["File"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["File"]) != "")
                            {
                                sFileName = Convert.ToString(Data_SQL["File"]);
                            }
                            else
                            {
                                sFileName = sOrigName;
                            }

                            if (!Data_SQL["Extension"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["Extension"]) != "")
                            {
                                sFileExt = Convert.ToString(Data_SQL["Extension"]);
                            }
                            else
                            {
                                sFileExt = "";
                            }

                            // A missing SetNameID gives set 0.
                            if (!Data_SQL["SetNameID"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["SetNameID"]) != "")
                            {
                                lthisSet = Convert.ToInt32(Data_SQL["SetNameID"]);
                            }
                            else
                            {
                                lthisSet = 0;
                            }

                            // A missing DateStamp is replaced by DateTime.Now, so the item's date
                            // suffix shows the time of loading.
                            if (!Data_SQL["DateStamp"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["DateStamp"]) != "")
                            {
                                dDate = Convert.ToDateTime(Data_SQL["DateStamp"]);
                            }
                            else
                            {
                                dDate = DateTime.Now;
                            }

                            if (!Data_SQL["Attributes"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["Attributes"]) != "")
                            {
                                sAttribs = NGrestoreUI.DecryptString(Convert.ToString(Data_SQL["Attributes"]));
                            }
                            else
                            {
                                sAttribs = "";
                            }

                            // The value is converted with Convert.ToInt16 and stored in an int.
                            if (!Data_SQL["StoreMethod"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["StoreMethod"]) != "")
                            {
                                iStorageMethod = Convert.ToInt16(Data_SQL["StoreMethod"]);
                            }
                            else
                            {
                                iStorageMethod = 0;
                            }

                            // Same store-name rule as the Access branch, except that a missing
                            // Filename or StoreName gives an empty store name instead of an
                            // exception.
                            if (iStorageMethod == 0)
                            {
                                if (!Data_SQL["Filename"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["Filename"]) != "")
                                {
                                    sStoreName = Convert.ToString(Data_SQL["Filename"]) + "." + sFileExt;
                                }
                                else
                                {
                                    sStoreName = "";
                                }
                            }
                            else
                            {
                                if (!Data_SQL["StoreName"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["StoreName"]) != "")
                                {
                                    sStoreName = Convert.ToString(Data_SQL["StoreName"]);
                                }
                                else
                                {
                                    sStoreName = "";
                                }
                            }

                            if (!Data_SQL["EncryptMethod"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["EncryptMethod"]) != "")
                            {
                                iEncryptMethod = Convert.ToInt16(Data_SQL["EncryptMethod"]);
                            }
                            else
                            {
                                iEncryptMethod = 0;
                            }

                            if (!Data_SQL["SubFolder"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["SubFolder"]) != "")
                            {
                                sSubFolder = Convert.ToString(Data_SQL["SubFolder"]);
                            }
                            else
                            {
                                sSubFolder = "";
                            }

                            // A missing backup location gives the default "1000", as in the Access
                            // branch.
                            if (!Data_SQL["BackupLocation"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["BackupLocation"]) != "")
                            {
                                sBkupLocation = Convert.ToString(Data_SQL["BackupLocation"]);
                            }
                            else
                            {
                                sBkupLocation = "1000";
                            }

                            if (!Data_SQL["OrigSize"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["OrigSize"]) != "")
                            {
                                dOrigSize = Convert.ToDouble(Data_SQL["OrigSize"]);
                            }
                            else
                            {
                                dOrigSize = 0;
                            }

                            if (!Data_SQL["PrepSize"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["PrepSize"]) != "")
                            {
                                dPrepSize = Convert.ToDouble(Data_SQL["PrepSize"]);
                            }
                            else
                            {
                                dPrepSize = 0;
                            }

                            if (!Data_SQL["Patch"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["Patch"]) != "")
                            {
                                DID = Convert.ToInt32(Data_SQL["Patch"]);
                            }
                            else
                            {
                                DID = 0;
                            }


                            // A missing plugin gives an empty string, which sends the row to the
                            // no-plugin category rule.
                            if (!Data_SQL["Plugin"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["Plugin"]) != "")
                            {
                                sPlugIname = Convert.ToString(Data_SQL["Plugin"]);
                            }
                            else
                            {
                                sPlugIname = "";
                            }

                            if (!Data_SQL["DependentFolder"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["DependentFolder"]) != "")
                            {
                                sDependentFolder = Convert.ToString(Data_SQL["DependentFolder"]);
                            }
                            else
                            {
                                sDependentFolder = "";
                            }

                            // A DependentFolder of "Full" is treated as empty, as in the Access
                            // branch.
                            if (sDependentFolder == "Full")
                            {
                                sDependentFolder = "";
                            }

                            if (!Data_SQL["FullPFolder"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["FullPFolder"]) != "")
                            {
                                sPatchPath = Convert.ToString(Data_SQL["FullPFolder"]);
                            }
                            else
                            {
                                sPatchPath = "";
                            }

                            // As in the Access branch, bPatchExist is reset for each row, and
                            // PName keeps the previous row's value when the
                            // inner condition does not assign it.
                            if (!Data_SQL["PatchName"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["PatchName"]) != "")
                            {
                                sPatch = Convert.ToString(Data_SQL["PatchName"]);
                                if (sPatch != null || sPatch != "" || sPatch != " ")
                                {
                                    PName = NGrestoreUI.AppendBS(getPatchRefPath()) + sPatch;
                                }
                            }
                            else
                            {
                                PName = null;
                            }
                            // The patch file is checked on disk for each row, and the result goes
                            // to cr.bPatchExists.
                            bPatchExist = false;
                            if (PName != null && File.Exists(PName))
                            {
                                bPatchExist = true;
                            }

                            // In this branch only VMware gets set grouping; Hyper-V rows go
                            // through the general category and add steps below.
                            if (!Data_SQL["SetName"].Equals(DBNull.Value) && Convert.ToString(Data_SQL["SetName"]) == "VMware")
                            {
                                if (VMSetName == "")
                                {
                                    VMSetName = sFileName;
                                    sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                }
                                else
                                {
                                    if (sPlugIname == VMSetName)
                                    {
                                        sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                    else
                                    {
                                        VMSetName = sFileName;
                                        sPlugIname = VMSetName.Replace(NGrestoreUI.FileNameOnly(VMSetName), NGrestoreUI.FileNameOnly(sOrigName));

                                    }
                                }
                                // Category label for VMware items, with ".vmx" removed from the
                                // set's file name.
                                HVViewSetName = "VMware - " + NGrestoreUI.FileNameOnly(VMSetName).Replace(".vmx", "");
                                PName = PName.Replace("DrateRel", "VMBackup");
                                // As in the Access branch, every VMware row ends with the patch
                                // name "VMBackup".
                                PName = "VMBackup";


                                // A repeated plugin name sets bMutipleVM to false, which hides the
                                // row and cancels its count below.
                                if (filenames.Count > 0)
                                {
                                    if (!filenames.Contains(sPlugIname))
                                    {
                                        filenames.Add(sPlugIname);
                                        bMutipleVM = true;
                                    }
                                    else
                                    {
                                        bMutipleVM = false;
                                    }
                                }
                                else
                                {
                                    filenames.Add(sPlugIname);
                                    bMutipleVM = true;
                                }
                                Manager.strVMFilePath = sOrigName;
                                Manager.bSIsVMBackup = true;
                            }
                            else
                            {
                                // A non-VMware row clears the VMware set and label, so the next
                                // VMware row starts a new set.
                                HVViewSetName = "";
                                VMSetName = "";
                            }


                            // Logs the backup location with a second argument of 4.
                            Manager.WriteLog("sBkupLoc - " + sBkupLocation.ToString(), 4);


                            // Same arguments as the Access branch, so both database types give
                            // cRestore objects built the same way.
                            cr = new cRestore(lCatID,
                                                    sOrigName,
                                                    sFileExt,
                                                    sSubFolder,
                                                    lthisSet,
                                                    dDate,
                                                    sAttribs,
                                                    sOrigName,
                                                     iStorageMethod,
                                                     sStoreName,
                                                     iEncryptMethod,
                                                     sPlugIname,
                                                    sFileName,
                                                    dOrigSize,
                                                    dPrepSize,
                                                    DID,
                                                    "",
                                                    false,
                                                    "",
                                                    lngPathID
                                                     , sBkupLocation
                                                    );
                            cr.bPathID = bLoadBit64Path;
                            cr.FullPFolder = sPatchPath;
                            cr.PatchName = PName;
                            cr.bPatchExists = bPatchExist;
                            cr.DependentFolder = sDependentFolder;

                            // Display name, date and plugin are read back from the new cRestore.
                            shortfilename = cr.FileName;
                            dtime = cr.DateStamp;
                            sPlugIn = cr.PlugIn;

                            if (sPlugIn != "")
                            {
                                if (sPlugIn == "System State" || sPlugIn == "Active Directory" || sPlugIn == "Exchange Server(VSS)" || sPlugIn == "Exchange Server-Database Level" || sPlugIn == "Active Directory(VSS)")
                                {
                                    sCatName = sPlugIn;
                                    shortfilename = sPlugIn;
                                }
                                else if (sPlugIn == "SQL Server")
                                {
                                    sCatName = sPlugIn;
                                }
                                else if (sPlugIn == "SharePoint")
                                {
                                    // SharePoint naming works as in the Access branch:
                                    // "SharePoint\" plus ConvertSPWebsite for items under "Site
                                    // Collections", otherwise "SharePoint\SharePoint (Full)".
                                    sCatName = sPlugIn;
                                    string sSite = Path.GetDirectoryName(shortfilename);
                                    string sSitesOneUp = Manager.GetUpOneFolderLevel(sSite);
                                    if (sSitesOneUp == "Site Collections")
                                    {
                                        string webname = Path.GetFileNameWithoutExtension(shortfilename);
                                        shortfilename = sCatName + "\\" + Manager.ConvertSPWebsite(webname, true);

                                    }
                                    else
                                    {
                                        shortfilename = sCatName + "\\" + sPlugIn + " (Full)";
                                    }
                                }
                                else if (sPlugIn == "Exchange Server")
                                {
                                    // Exchange Server and Full Image Backup items show the File
                                    // column, read with GetString here, so that column must be
                                    // non-null for these rows.
                                    sCatName = "Exchange Server";
                                    shortfilename = Data_SQL.GetString(Data_SQL.GetOrdinal("File"));
                                }
                                else if (sPlugIn == "Full Image Backup")
                                {
                                    sCatName = "Full Image Backup";
                                    shortfilename = Data_SQL.GetString(Data_SQL.GetOrdinal("File"));
                                }
                                else
                                {
                                    // Long plugin names are compared from index 1 for 15
                                    // characters, as in the Access branch.
                                    if(sPlugIn.Length>15)
                                    {
                                        if(sPlugIn.Substring(1,15)=="Exchange Server")
                                        {
                                            sCatName = "Exchange Server";
                                            shortfilename = Data_SQL.GetString(Data_SQL.GetOrdinal("File"));
                                        }
                                        else
                                        {
                                            sCatName = sPlugIn;
                                            shortfilename = sPlugIn;
                                        }
                                    }
                                    else
                                    {
                                        sCatName = sPlugIn;
                                        shortfilename = sPlugIn;
                                    }                                 
                                }
                                // SQL Server items are shown as "SQL Server\" plus the file-name
                                // part, joined with Path.Combine.
                                if (sCatName == "SQL Server")
                                {
                                    shortfilename = Path.Combine(sCatName, NGrestoreUI.OnlyFileName(NGrestoreUI.FileNameOnly(shortfilename)));
                                }
                                else if (sPlugIn == "System State" || sPlugIn == "Active Directory" || sPlugIn == "Exchange Server(VSS)" || sPlugIn == "Exchange Server-Database Level" || sPlugIn == "Active Directory(VSS)")
                                {
                                    sPlugIn = sCatName;
                                    shortfilename = sCatName + @"\" + sPlugIn;


                                }
                            }
                            else
                            {
                                // With no plugin the category is the first three characters of the
                                // display name, so names shorter than three characters make
                                // Substring throw.
                                if (sDeptText == "")
                                {
                                    sCatName = shortfilename.Substring(0, 3);

                                }
                                else
                                {
                                    sCatName = sDeptText.Substring(0, 3);
                                }
                            }

                            // Exchange Server items get no date suffix and are added whatever the
                            // set.
                            if (sCatName == "Exchange Server")
                            {
                                NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                            }
                            else
                            {
                                if (sDeptText == "")
                                {
                                    shortfilename = shortfilename + " - " + dtime;
                                }
                                else
                                {

                                    shortfilename = sDeptText + " - " + dtime;
                                }
                                // Only VMware rows have their own rule here; Hyper-V rows are
                                // handled by the general branch below.
                                if (Data_SQL.GetString(Data_SQL.GetOrdinal("SetName")) == "VMware")
                                {
                                    if (FileSetId != 0)
                                    {
                                        if (bMutipleVM == true)
                                        {
                                            NGrestoreUI.DelegateAddItem(HVViewSetName, shortfilename, cr);
                                        }
                                        else
                                        {
                                            // Cancels the end-of-loop increment for a repeated
                                            // VMware name, so hidden rows are not counted.
                                            lCount--;
                                        }
                                    }

                                }
                                else
                                {
                                    // With no set chosen, Full Image Backup rows are counted but
                                    // not shown.
                                    if (FileSetId == 0)
                                    {
                                        if (Data_SQL.GetString(Data_SQL.GetOrdinal("SetName")) != "Full Image Backup")
                                        {
                                            // Permission files, recognised by "\Temp\NTFS\p@" in
                                            // the name, are grouped under "Permission Files" with
                                            // their first 12 characters replaced. The name needs
                                            // at least 12 characters.
                                            string permisssiondisp = shortfilename.Replace(shortfilename.Substring(0, 12), "Permission Files:");
                                            if (shortfilename.Contains(@"\Temp\NTFS\p@"))
                                            {
                                                NGrestoreUI.DelegateAddItem("Permission Files", permisssiondisp, cr);
                                            }
                                            else
                                            {
                                                NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string permisssiondisp = shortfilename.Replace(shortfilename.Substring(0, 12), "Permission Files:");
                                        if (shortfilename.Contains(@"\Temp\NTFS\p@"))
                                        {
                                            NGrestoreUI.DelegateAddItem("Permission Files", permisssiondisp, cr);
                                        }
                                        else
                                        {
                                            NGrestoreUI.DelegateAddItem(sCatName, shortfilename, cr);
                                        }
                                    }
                                }
                            }
                            // The count is passed to the UI after every row so progress is visible
                            // while loading.
                            lCount = lCount + 1;
                            sMsg1 = Restore.UIControls.CultureText.s_Loadingwait;
                            NGrestoreUI.lng_LoadingFilesCount = lCount;
                        }
                        Data_SQL.Close();
                    }

                    // Status texts come from the language file when one was found, otherwise from
                    // the English texts.
                    if (bLoadCustom == true)
                    {
                        sMsg1 = getcultureText(langfile, "NGRestore", "toolStripStatusLabel32", "Select files to restore") ;
                        sMsg2 = " " + getcultureText(langfile, "NGRestore", "msgfileselection2", "Files") + ")";
                    }
                    else
                    {
                        sMsg1 = "Select files to restore";
                        sMsg2 = " Files)";
                    }
                    NGrestoreUI.lng_LoadingFilesCount = lCount;
                    // The SQL connection is closed after each search, also on the error path
                    // below, so the first-batch check at the top reopens it.
                    sqlConn.Close();
                }
                catch (System.Exception ex)
                {
                    // An exception ends row loading; items already added stay in the UI.
                    Manager.WriteLog("Error in RBrestoreUI_SearchStarted() - " + ex.Message.ToString());
                    sqlConn.Close();
                }
            }

            // Reached after either database branch, including after a caught exception, but not
            // after the early return for the last batch.
            Manager.ENH_LoadingFiles = false;
        }

        #endregion
    }
}
