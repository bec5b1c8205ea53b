/*
 * Lists bare-metal-recovery volumes, Hyper-V instances and VMware machines in the tree view dTree
 * and the file view filevw, and stores which items the user checked as Backupset rows with
 * FilePath 'ADDED_PLUGINS' for the set Global.StartupSetID. The BMR methods read the shared
 * DiskInfo array, whose entries split on a literal backslash-equals pair into a volume name at
 * index 0 and a physical drive name at index 1. The Bind methods fill the views, and the Load
 * methods then match stored rows against the file view items by extension (.vhd, .vhdx or .vmx),
 * so a Load has nothing to match until its Bind has run. The Save methods update existing rows or
 * insert rows for checked items, then call DBModule.SaveSet. Errors are logged and swallowed, so a
 * failed step leaves the views or rows partly updated.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.VisualBasic.CompilerServices;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Delimon.Win32.IO;
using Microsoft.VisualBasic;
using System.Security;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        #region Bind Treeview on Form load - BMR / System State / Registry Hive All
        /// <summary>
        /// Builds one root node per distinct physical drive found in DiskInfo, then lists the first
        /// drive's volumes in the file view. For entries "A\=Disk0", "B\=Disk0" and "C\=Disk1",
        /// this adds nodes Disk0 and Disk1 and shows A and B. Entries that are null, empty or "n/a"
        /// are skipped. An entry with no backslash-equals pair makes DriveSplit2[1] throw; the
        /// exception is caught and logged, and no later entries are read.
        /// </summary>
        public void BindTreeView_BMR()
        {
            string parameter = "";

            try
            {
                if (DiskInfo != null)
                {
                    if (DiskInfo.Length > 0)
                    {
                        Logs.WriteLog("BindTreeView_BMR(): Total Volumes: " + DiskInfo.Length.ToString(), (int)Log.Info, (int)LogType.FILE);

                        // Each entry is logged with its index before it is parsed, so the log
                        // shows which entry was being read when an exception occurred.
                        for (int i = 0; i < DiskInfo.Length; i++)
                        {
                            Logs.WriteLog("BindTreeView_BMR(): Volume: " + i.ToString() + ". " + DiskInfo[i].ToString(), (int)Log.Info, (int)LogType.FILE);
                            parameter = DiskInfo[i];

                            if (!string.IsNullOrEmpty(parameter))
                            {
                                if (parameter != "n/a")
                                {
                                    // Both splits break the entry at each literal backslash-equals
                                    // pair: the string literal is backslash plus equals, and the
                                    // regex escapes both characters. Only DriveSplit2 is read
                                    // below.
                                    DriveSplit1 = parameter.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                    DriveSplit2 = Regex.Split(parameter, @"\\\=");

                                    // tempPhysicalDriveValue is a field and keeps its value
                                    // between calls. When consecutive entries name the same drive,
                                    // this test skips the node scan for every entry after the
                                    // first.
                                    if (tempPhysicalDriveValue != DriveSplit2[1])
                                    {
                                        // The first drive is recorded only while the field is
                                        // empty, so a value left by an earlier call stays in place
                                        // and decides which drive is shown below.
                                        if (string.IsNullOrEmpty(firstPhysicalDriveValue))
                                        {
                                            firstPhysicalDriveValue = DriveSplit2[1];
                                        }

                                        tempPhysicalDriveValue = DriveSplit2[1];
                                        bool isNew = true;

                                        // Nodes are compared by Text. A drive that appears again
                                        // after other drives, so that it escapes the test above,
                                        // still gets only one node.
                                        for (int j = 0; j < dTree.Nodes.Count; j++)
                                        {
                                            if (tempPhysicalDriveValue == dTree.Nodes[j].Text)
                                            {
                                                isNew = false;
                                                break;
                                            }
                                        }

                                        // The drive name is used as the node key, the node text
                                        // and the image key.
                                        if (isNew)
                                            dTree.Nodes.Add(tempPhysicalDriveValue, tempPhysicalDriveValue, tempPhysicalDriveValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in BindTreeView_BMR(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }

            // This runs outside the try block. A drive recorded before an exception is therefore
            // still shown.
            if (!string.IsNullOrEmpty(firstPhysicalDriveValue))
            {
                BindChildTreeView_BMR(firstPhysicalDriveValue);
            }
        }
        #endregion

        #region Bind TreeView Child on Tree Node click - BMR / System State / Registry Hive All

        /// <summary>
        /// Fills the file view with every volume whose DiskInfo entry names sPhysicalDrive, for
        /// example A and B for Disk0 in the example above. Volume parts equal to "n/a" are left
        /// out. Matching is exact and case-sensitive. The status bar shows "Ready" while items are
        /// added, then the item count.
        /// </summary>
        public void BindChildTreeView_BMR(string sPhysicalDrive)
        {
            // Folders are hidden so that the view shows only the custom volume items added below.
            filevw.ShowFolders = false;
            filevw.RefreshView();
            ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            string parameter = "";

            try
            {
                if (DiskInfo != null)
                {
                    if (DiskInfo.Length > 0)
                    {
                        for (int i = 0; i < DiskInfo.Length; i++)
                        {
                            parameter = DiskInfo[i];

                            if (!string.IsNullOrEmpty(parameter))
                            {
                                if (parameter != "n/a")
                                {
                                    DriveSplit1 = parameter.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                    DriveSplit2 = Regex.Split(parameter, @"\\\=");

                                    // Index 1 is the drive part of the entry; only volumes on the
                                    // requested drive are added.
                                    if (sPhysicalDrive == DriveSplit2[1])
                                    {
                                        if (DriveSplit2[0] != "n/a")
                                        {
                                            // The volume name becomes the item text.
                                            // LoadBackupSet_BMR and SaveBackupSet_BMR later match
                                            // this text against stored file names.
                                            filevw.AddCustomItem(DriveSplit2[0], Global.customiconfibix);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in BindChildTreeView_BMR(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }

            // ItemCount is read after the loop, so it includes any items already in the view
            // before the loop ran.
            if (filevw.ItemCount > 0)
            {
                // The n0 format adds group separators and no decimals; for example 1234 becomes
                // "1,234" under an en-US culture. The cCaption character separates the number from
                // the label text read from the ini file.
                ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
            }
            else
            {
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            }

            //Update selectednode based on files and folders count in FileView
            SetFileListStatus(folderView1.SelectedNode, -1, false);
        }
        #endregion

        #region Bind Volume Size in FileView - BMR / System State / Registry Hive All

        /// <summary>
        /// Looks up sVolumeName in a fresh list from clsDiskInfoEx.GetAllLocalDrives, not in
        /// DiskInfo. It returns the text before the first comma of the field at iPos + 1. For the
        /// entry "V\=D\=100,x" and iPos 1, field 2 is "100,x", so the result is "100". The result
        /// is "" when the volume is not found, when iPos + 1 is past the last field, or when any
        /// exception is caught.
        /// </summary>
        public string BindVolumeSizeFileView_BMR(string sVolumeName, int iPos)
        {
            string parameter = "";
            string parameter2 = "";
            // The 100-element arrays are replaced by the split and lookup results, so their size
            // is not a limit.
            string[] strArray = new string[100];
            string[] strDrives = new string[100];
            getDiskPartition.clsDiskInfoEx objDiskInfoEx = new getDiskPartition.clsDiskInfoEx();

            try
            {
                strDrives = objDiskInfoEx.GetAllLocalDrives();
                if (strDrives != null)
                {
                    if (strDrives.Length > 0)
                    {
                        for (int i = 0; i < strDrives.Length; i++)
                        {
                            parameter = strDrives[i];

                            if (!string.IsNullOrEmpty(parameter))
                            {
                                if (parameter != "n/a")
                                {
                                    DriveSplit1 = parameter.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                    DriveSplit2 = Regex.Split(parameter, @"\\\=");

                                    // The first entry whose volume part matches wins; later
                                    // entries with the same volume name are not read.
                                    if (DriveSplit2[0] == sVolumeName)
                                    {
                                        // Index 0 holds the volume name, so field iPos + 1 is
                                        // counted from the first field after it.
                                        strArray = DriveSplit2[iPos + 1].ToString().Split(',');
                                        parameter2 = strArray[0];
                                        return parameter2;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in BindVolumeSizeFileView_BMR(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
            return parameter2;
        }

        #endregion

        #region SaveBackupSet_BMR function - BMR / System State / Registry Hive All

        /// <summary>
        /// Writes the BMR check state to Backupset, with one row per file view item named as the
        /// item text plus ".vhd". If a row exists, its Status and Temp_Status become 2 when the
        /// item is checked and 1 when it is not. If no row exists, a row is inserted only for a
        /// checked item, so an unchecked item that was never stored stays absent. The set-level
        /// save runs afterwards.
        /// </summary>
        public void SaveBackupSet_BMR()
        {
            string strSQL = "";
            DataTable dt = new DataTable();

            try
            {
                if (filevw.ItemCount > 0 && filevw != null)
                {
                    int sChecked, sTempChecked;
                    // File view items are addressed from 1 to ItemCount inclusive, and the count
                    // is read again on each pass of the loop.
                    for (int i = 1; i <= filevw.ItemCount; i++)
                    {
                        // The item text is passed through Common.ReplaceSingleQuote before it goes
                        // into the quoted FileName literal. The same transformed text with ".vhd"
                        // appended is used in the UPDATE and INSERT below, so the lookup and the
                        // write address the same row.
                        strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Type, Backupset.Status, Backupset.Permanent, Backupset.Temp_Status FROM Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileName='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + ".vhd' AND Backupset.FileExt='.vhd'";

                        // A null table or zero rows both lead to the insert branch.
                        dt = objDB.get_Data(strSQL);
                        if ((dt != null) && (dt.Rows.Count > 0))
                        {
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;
                            }
                            else
                            {
                                sChecked = 1;
                                sTempChecked = 1;
                            }

                            strSQL = "UPDATE [Backupset] SET [Status] =" + sChecked + ",[Temp_Status]=" + sTempChecked + " WHERE [FilePath]='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + ".vhd' AND [FileExt]='.vhd'";
                            // update_Data returns a count; a value of 0 or less is logged as a
                            // failure at Info level and the loop goes on to the next item.
                            if (objDB.update_Data(strSQL) > 0)
                            {
                                Logs.WriteLog("SaveBackupSet_BMR - UPDATE - Success", (int)Log.Info, (int)LogType.FILE);
                            }
                            else
                            {
                                Logs.WriteLog("SaveBackupSet_BMR - UPDATE - Fail", (int)Log.Info, (int)LogType.FILE);
                            }
                        }
                        else
                        {
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;

                                // Inserted rows get Type 2 and Permanent 'Y', and Status and
                                // Temp_Status are set to 2 from sChecked and sTempChecked.
                                strSQL = "INSERT INTO Backupset([SetNameID],[FilePath],[FileName],[FileExt],[Type],[Status],[Permanent],[Temp_Status]) ";
                                strSQL = strSQL + "VALUES(" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + ".vhd','.vhd',2," + sChecked + ",'Y'," + sTempChecked + ")";
                                if (objDB.update_Data(strSQL) > 0)
                                {
                                    Logs.WriteLog("SaveBackupSet_BMR - INSERT - Success", (int)Log.Info, (int)LogType.FILE);
                                }
                                else
                                {
                                    Logs.WriteLog("SaveBackupSet_BMR - INSERT - Fail", (int)Log.Info, (int)LogType.FILE);
                                }
                            }
                        }
                    }
                }

                //Save selected files and folders 
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage1", "Saving Backup Set ") + Global.StartupSetName + "  ...");
                // This runs even when the file view is empty, because it is outside the item
                // check. It saves the set with the type returned by DBModule.GetCBUType for the
                // same set ID.
                DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "lblBackupset", "Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage3", "Saved"));
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in SaveBackupSet_BMR(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region LoadBackupSet_BMR Function - BMR / System State / Registry Hive All

        /// <summary>
        /// Restores check marks in the BMR file view from stored .vhd rows. Each row's FileName is
        /// reduced to its name without path or extension and compared with each item's text,
        /// ignoring case; for example "A.vhd" matches item "a". A Status of 2 checks the item and
        /// any other status unchecks it. Items with no stored row keep their current state.
        /// </summary>
        public void LoadBackupSet_BMR()
        {
            DataTable dt = new DataTable();
            string strFileName = "";
            int iStatus;
            string parameter = "";
            string tDriveValue = "";
            string strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt='.vhd'";

            try
            {
                dt = objDB.get_Data(strSQL);

                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    // The item count is read once, so it must already reflect the view filled by
                    // BindChildTreeView_BMR.
                    int iFilev = filevw.ItemCount;
                    for (int iBSet = 0; iBSet < dt.Rows.Count; iBSet++)
                    {
                        for (int i = 1; i <= iFilev; i++)
                        {
                            // A DBNull or empty FileName is treated as "" and the row is skipped
                            // for every item.
                            strFileName = dt.Rows[iBSet]["FileName"] != DBNull.Value ? Convert.ToString(dt.Rows[iBSet]["FileName"]) : string.Empty;
                            if (!string.IsNullOrEmpty(strFileName))
                            {
                                strFileName = Common.GetFileNameWithoutExtension(Common.FileNameOnly(strFileName));
                                if (filevw.GetListItem(i).Text.ToLower() == (strFileName.ToLower()))
                                {
                                    // A DBNull Status counts as 0, so that item is unchecked.
                                    iStatus = dt.Rows[iBSet]["Status"] != DBNull.Value ? Convert.ToInt32(dt.Rows[iBSet]["Status"]) : 0;
                                    if (iStatus == 2)
                                    {
                                        filevw.GetListItem(i).Checked = true;

                                        // For a checked item, the DiskInfo entry whose volume part
                                        // equals the item text is looked up, ignoring case. The
                                        // last matching entry's drive part is kept in tDriveValue.
                                        if (DiskInfo != null)
                                        {
                                            if (DiskInfo.Length > 0)
                                            {
                                                for (int j = 0; j < DiskInfo.Length; j++)
                                                {
                                                    parameter = DiskInfo[j];

                                                    if (!string.IsNullOrEmpty(parameter))
                                                    {
                                                        if (parameter != "n/a")
                                                        {
                                                            DriveSplit1 = parameter.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                                            DriveSplit2 = Regex.Split(parameter, @"\\\=");

                                                            if (filevw.GetListItem(i).Text.ToLower() == (DriveSplit2[0].ToLower()))
                                                            {
                                                                tDriveValue = DriveSplit2[1];
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        filevw.GetListItem(i).Checked = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in LoadBackupSet_BMR(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }

        #endregion

        #region Bind Treeview on Form load - Hyper-V

        /// <summary>
        /// Lists the Hyper-V instance names from rbHypervLib, sorted, as tree nodes and as file
        /// view items with icon index 9. The name serves as the node key, text and image key. If
        /// objInstance is null, nothing is added.
        /// </summary>
        public void BindTreeView_HyperV()
        {
            rbHypervLib.hyperv objHyperV = new rbHypervLib.hyperv();
            string[] objInstance = null;
            string[] objInstanceWithVMPath = null;
            bool isPathAvailable = false;
            string tmpInstanceValue = "";
            string tmpVMPathValue = "";

            try
            {
                //Get Available Hyper-V instances it will return instance name
                objInstance = objHyperV.GetHypervInstances();
                // A second call fills objInstanceWithVMPath, and its length is compared with the
                // first result. If this second result is null while the first is not, the length
                // test throws, the exception is logged, and nothing is added.
                objInstanceWithVMPath = objHyperV.GetHypervInstances();
                if (objInstance != null)
                {
                    if (objInstance.Length == objInstanceWithVMPath.Length)
                    {
                        isPathAvailable = true;
                    }

                    if (objInstance.Length > 0)
                    {
                        try
                        {
                            // Array.Sort on strings uses the default culture-aware comparison. Any
                            // exception from the sort is ignored and the instances are added in
                            // their original order.
                            Array.Sort(objInstance);
                        }
                        catch (Exception)
                        {
                        }

                        for (int i = 0; i < objInstance.Length; i++)
                        {
                            tmpInstanceValue = objInstance[i].ToString();
                            // tmpVMPathValue is reset to "" for each instance.
                            tmpVMPathValue = "";

                            // Null or empty instance names are skipped. A null array element
                            // throws at ToString first; that exception is caught and logged, and
                            // no later instances are added.
                            if (!string.IsNullOrEmpty(tmpInstanceValue))
                            {
                                if (isPathAvailable)
                                {
                                    if (tmpVMPathValue == "")
                                    {
                                        //Instance Name added to tree view
                                        dTree.Nodes.Add(tmpInstanceValue, tmpInstanceValue, tmpInstanceValue);
                                        // The item text is the instance name, which
                                        // LoadBackupSet_HyperV and SaveBackupSet_HyperV use as the
                                        // stored FileName.
                                        filevw.AddCustomItem(tmpInstanceValue, 9);
                                    }
                                    else
                                    {
                                        //Instance Name added to tree view
                                        dTree.Nodes.Add(tmpInstanceValue, tmpInstanceValue, tmpInstanceValue);
                                        filevw.AddCustomItem(tmpInstanceValue, 9);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in BindTreeView_HyperV(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region LoadBackupSet function for HyperV

        /// <summary>
        /// Restores Hyper-V check marks from rows with FileExt '.vhdx'. Unlike the BMR version,
        /// FileName is compared whole with each item's text, ignoring case, because
        /// SaveBackupSet_HyperV stores the bare instance name. A Status of 2 checks the item and
        /// every tree node whose Text matches. Other statuses leave the item as it is.
        /// </summary>
        public void LoadBackupSet_HyperV()
        {
            DataTable dt = new DataTable();
            string strFileName = "";
            int iStatus;
            string strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt='.vhdx'";

            try
            {
                dt = objDB.get_Data(strSQL);
                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    // The count is read once, so BindTreeView_HyperV must have filled the view
                    // first.
                    int iFilev = filevw.ItemCount;
                    for (int iBSet = 0; iBSet < dt.Rows.Count; iBSet++)
                    {
                        for (int i = 1; i <= iFilev; i++)
                        {
                            strFileName = dt.Rows[iBSet]["FileName"] != DBNull.Value ? Convert.ToString(dt.Rows[iBSet]["FileName"]) : string.Empty;
                            if (!string.IsNullOrEmpty(strFileName))
                            {
                                if (filevw.GetListItem(i).Text.ToLower() == (strFileName.ToLower()))
                                {
                                    iStatus = dt.Rows[iBSet]["Status"] != DBNull.Value ? Convert.ToInt32(dt.Rows[iBSet]["Status"]) : 0;
                                    if (iStatus == 2)
                                    {
                                        filevw.GetListItem(i).Checked = true;

                                        // Tree nodes are matched by Text, which for Hyper-V nodes
                                        // is the instance name.
                                        for (int j = 0; j < dTree.Nodes.Count; j++)
                                        {
                                            if (dTree.Nodes[j].Text.ToLower() == (strFileName.ToLower()))
                                            {
                                                dTree.Nodes[j].Checked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in LoadBackupSet_HyperV(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region SaveBackupSet_HyperV

        /// <summary>
        /// Same upsert as SaveBackupSet_BMR, but the FileName stored is the item text with nothing
        /// appended, and FileExt is '.vhdx'. For a row that exists, a checked item gives Status 2
        /// and an unchecked item gives Status 1. A row is inserted only for a checked item. The
        /// set-level save runs afterwards.
        /// </summary>
        public void SaveBackupSet_HyperV()
        {
            string strSQL = "";
            DataTable dt = new DataTable();

            try
            {
                if (filevw.ItemCount > 0 && filevw != null)
                {
                    int sChecked, sTempChecked;
                    for (int i = 1; i <= filevw.ItemCount; i++)
                    {
                        // Global.intDBType selects the literal form. Type 0 uses a plain quoted
                        // literal, and type 1 prefixes it with N, the T-SQL form of a Unicode
                        // string literal, so names outside the code page compare intact. No other
                        // type value changes strSQL here.
                        if (Global.intDBType == 0)
                            strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Type, Backupset.Status, Backupset.Permanent, Backupset.Temp_Status FROM Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileName='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND Backupset.FileExt='.vhdx'";
                        else if (Global.intDBType == 1)
                            strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Type, Backupset.Status, Backupset.Permanent, Backupset.Temp_Status FROM Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileName=N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND Backupset.FileExt='.vhdx'";

                        dt = objDB.get_Data(strSQL);
                        if ((dt != null) && (dt.Rows.Count > 0))
                        {
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;
                            }
                            else
                            {
                                sChecked = 1;
                                sTempChecked = 1;
                            }

                            // The UPDATE uses the same literal form as the lookup, so it targets
                            // the row that was just found.
                            if (Global.intDBType == 0)
                                strSQL = "UPDATE [Backupset] SET [Status] =" + sChecked + ",[Temp_Status]=" + sTempChecked + " WHERE [FilePath]='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND [FileExt]='.vhdx'";
                            else if (Global.intDBType == 1)
                                strSQL = "UPDATE [Backupset] SET [Status] =" + sChecked + ",[Temp_Status]=" + sTempChecked + " WHERE [FilePath]='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND [FileExt]='.vhdx'";

                            if (objDB.update_Data(strSQL) > 0)
                            {
                                Logs.WriteLog("SaveBackupSet_HyperV - UPDATE - Success", (int)Log.Info, (int)LogType.FILE);
                            }
                            else
                            {
                                Logs.WriteLog("SaveBackupSet_HyperV - UPDATE - Fail", (int)Log.Info, (int)LogType.FILE);
                            }
                        }
                        else
                        {
                            // Unchecked items with no row are not written, so a row exists only
                            // for items that have been checked at least once.
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;

                                strSQL = "INSERT INTO Backupset([SetNameID],[FilePath],[FileName],[FileExt],[Type],[Status],[Permanent],[Temp_Status]) ";

                                // Inserted rows get Type 2, Permanent 'Y' and Status and
                                // Temp_Status 2, as in the BMR insert, with '.vhdx' as the
                                // extension.
                                if (Global.intDBType == 0)
                                    strSQL = strSQL + "VALUES(" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "','.vhdx',2," + sChecked + ",'Y'," + sTempChecked + ")";
                                else if (Global.intDBType == 1)
                                    strSQL = strSQL + "VALUES(" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "','.vhdx',2," + sChecked + ",'Y'," + sTempChecked + ")";

                                if (objDB.update_Data(strSQL) > 0)
                                {
                                    Logs.WriteLog("SaveBackupSet_HyperV - INSERT - Success", (int)Log.Info, (int)LogType.FILE);
                                }
                                else
                                {
                                    Logs.WriteLog("SaveBackupSet_HyperV - INSERT - Fail", (int)Log.Info, (int)LogType.FILE);
                                }

                            }
                        }
                    }
                }

                //Save selected files and folders 
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage1", "Saving Backup Set ") + Global.StartupSetName + "  ...");
                // Runs after all rows are written, including when the view has no items.
                DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "lblBackupset", "Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage3", "Saved"));
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in SaveBackupSet_HyperV(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region Bind Treeview on Form load - VMWare

        /// <summary>
        /// Lists VMware machines read from VMInstances.ini in the Global.ClientDB folder. Each
        /// non-blank line is split on the separator "@&amp;#&amp;@" into a display name before it
        /// and a .vmx path after it. A line without the separator makes strA[1] throw; because
        /// nodes are added only after every line is parsed, no nodes are added in that case.
        /// </summary>
        public void BindTreeView_VMWare()
        {
            string[] vmInstance = null;
            string[] vmInstanceName = null;
            string[] objInstance = null;
            bool isPathAvailable = false;
            string tmpInstanceValue = "";
            string tmpVMPathValue = "";

            try
            {
                //Get Available VMWare instances from Ini File it will return instance name
                objInstance = ReadAllVMs(Common.AppendBS(Global.ClientDB) + "VMInstances.ini");

                if (objInstance != null)
                {
                    if (objInstance.Length > 0)
                    {
                        // Both arrays get one slot per ini line. Blank lines leave their slots
                        // null, and the second loop turns nulls into "" and skips them.
                        vmInstance = new string[objInstance.Length];
                        vmInstanceName = new string[objInstance.Length];

                        for (int i = 0; i < objInstance.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(objInstance[i]))
                            {
                                // A limit of -1 returns every piece, and Binary comparison matches
                                // the separator exactly by ordinal value. Only the first two
                                // pieces are used.
                                string[] strA = Microsoft.VisualBasic.Strings.Split(objInstance[i].ToString(), "@&#&@", -1, Microsoft.VisualBasic.CompareMethod.Binary);

                                vmInstance[i] = strA[1];
                                vmInstanceName[i] = strA[0];
                            }
                        }

                    }
                }

                if (vmInstance != null)
                {
                    // Both arrays are allocated with the same length, so this test passes whenever
                    // parsing reached this point.
                    if (vmInstance.Length == vmInstanceName.Length)
                    {
                        isPathAvailable = true;
                    }

                    if (vmInstance.Length > 0)
                    {
                        for (int i = 0; i < vmInstance.Length; i++)
                        {
                            tmpInstanceValue = vmInstanceName[i] ?? "";
                            tmpVMPathValue = vmInstance[i] ?? "";
                            if (!string.IsNullOrEmpty(tmpInstanceValue))
                            {
                                if (isPathAvailable)
                                {
                                    // With no path, the name serves as the key, text, image key
                                    // and item text. With a path, the node shows the name, but its
                                    // key, its image key and the file view item use the path. For
                                    // "VM1@&#&@X.vmx", the node text is "VM1" and its key, image
                                    // key and item text are "X.vmx".
                                    if (tmpVMPathValue == "")
                                    {
                                        //Instance Name added to tree view
                                        dTree.Nodes.Add(tmpInstanceValue, tmpInstanceValue, tmpInstanceValue);
                                        filevw.AddCustomItem(tmpInstanceValue, 9);
                                    }
                                    else
                                    {
                                        //VM File Path added to tree view
                                        dTree.Nodes.Add(tmpVMPathValue, tmpInstanceValue, tmpVMPathValue);
                                        filevw.AddCustomItem(tmpVMPathValue, 9);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in BindTreeView_HyperV(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region LoadBackupSet

        /// <summary>
        /// Restores VMware check marks from rows with FileExt '.vmx'. FileName is compared with
        /// each item's text, which is the .vmx path when one was given, ignoring case. A Status of
        /// 2 checks the item and every tree node whose ImageKey matches. Other statuses leave the
        /// item as it is.
        /// </summary>
        public void LoadBackupSet_VMWare()
        {
            DataTable dt = new DataTable();
            string strFileName = "";
            int iStatus;
            string strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt='.vmx'";

            try
            {
                dt = objDB.get_Data(strSQL);

                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    // The count is read once, so BindTreeView_VMWare must have filled the view
                    // first.
                    int iFilev = filevw.ItemCount;
                    for (int iBSet = 0; iBSet < dt.Rows.Count; iBSet++)
                    {
                        for (int i = 1; i <= iFilev; i++)
                        {
                            strFileName = dt.Rows[iBSet]["FileName"] != DBNull.Value ? Convert.ToString(dt.Rows[iBSet]["FileName"]) : string.Empty;
                            if (!string.IsNullOrEmpty(strFileName))
                            {
                                if (filevw.GetListItem(i).Text.ToLower() == (strFileName.ToLower()))
                                {
                                    iStatus = dt.Rows[iBSet]["Status"] != DBNull.Value ? Convert.ToInt32(dt.Rows[iBSet]["Status"]) : 0;
                                    if (iStatus == 2)
                                    {
                                        filevw.GetListItem(i).Checked = true;

                                        for (int j = 0; j < dTree.Nodes.Count; j++)
                                        {
                                            // Nodes are matched by ImageKey rather than Text,
                                            // because BindTreeView_VMWare stores the path there
                                            // and shows the display name as Text.
                                            if (dTree.Nodes[j].ImageKey.ToLower() == (strFileName.ToLower()))
                                            {
                                                dTree.Nodes[j].Checked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in LoadBackupSet_VMWare(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion

        #region SaveBackupSet_VMWare

        /// <summary>
        /// Same upsert as SaveBackupSet_HyperV with FileExt '.vmx'. The stored FileName is the file
        /// view item text, which is the .vmx path, or the display name when the ini line had an
        /// empty path. That is the value LoadBackupSet_VMWare compares against.
        /// </summary>
        public void SaveBackupSet_VMWare()
        {
            string strSQL = "";
            DataTable dt = new DataTable();

            try
            {
                if (filevw.ItemCount > 0 && filevw != null)
                {
                    int sChecked, sTempChecked;
                    for (int i = 1; i <= filevw.ItemCount; i++)
                    {
                        // As in the Hyper-V save, intDBType 1 adds the N prefix to the FileName
                        // literal and type 0 does not.
                        if (Global.intDBType == 0)
                            strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Type, Backupset.Status, Backupset.Permanent, Backupset.Temp_Status FROM Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileName='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND Backupset.FileExt='.vmx'";
                        else if (Global.intDBType == 1)
                            strSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Type, Backupset.Status, Backupset.Permanent, Backupset.Temp_Status FROM Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileName=N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND Backupset.FileExt='.vmx'";

                        dt = objDB.get_Data(strSQL);
                        if ((dt != null) && (dt.Rows.Count > 0))
                        {
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;
                            }
                            else
                            {
                                sChecked = 1;
                                sTempChecked = 1;
                            }

                            if (Global.intDBType == 0)
                                strSQL = "UPDATE [Backupset] SET [Status] =" + sChecked + ",[Temp_Status]=" + sTempChecked + " WHERE [FilePath]='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND [FileExt]='.vmx'";
                            else if (Global.intDBType == 1)
                                strSQL = "UPDATE [Backupset] SET [Status] =" + sChecked + ",[Temp_Status]=" + sTempChecked + " WHERE [FilePath]='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "' AND [FileExt]='.vmx'";

                            if (objDB.update_Data(strSQL) > 0)
                            {
                                Logs.WriteLog("SaveBackupSet_VMWare - UPDATE - Success", (int)Log.Info, (int)LogType.FILE);
                            }
                            else
                            {
                                Logs.WriteLog("SaveBackupSet_VMWare - UPDATE - Fail", (int)Log.Info, (int)LogType.FILE);
                            }
                        }
                        else
                        {
                            // Only checked items are inserted, each with Type 2, Permanent 'Y' and
                            // Status and Temp_Status 2.
                            if (filevw.GetListItem(i).Checked == true)
                            {
                                sChecked = 2;
                                sTempChecked = 2;

                                strSQL = "INSERT INTO Backupset([SetNameID],[FilePath],[FileName],[FileExt],[Type],[Status],[Permanent],[Temp_Status]) ";

                                if (Global.intDBType == 0)
                                    strSQL = strSQL + "VALUES(" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "','.vmx',2," + sChecked + ",'Y'," + sTempChecked + ")";
                                else if (Global.intDBType == 1)
                                    strSQL = strSQL + "VALUES(" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(filevw.GetListItem(i).Text) + "','.vmx',2," + sChecked + ",'Y'," + sTempChecked + ")";

                                if (objDB.update_Data(strSQL) > 0)
                                {
                                    Logs.WriteLog("SaveBackupSet_VMWare - INSERT - Success", (int)Log.Info, (int)LogType.FILE);
                                }
                                else
                                {
                                    Logs.WriteLog("SaveBackupSet_VMWare - INSERT - Fail", (int)Log.Info, (int)LogType.FILE);
                                }

                            }
                        }
                    }
                }

                //Save selected files and folders 
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage1", "Saving Backup Set ") + Global.StartupSetName + "  ...");
                // The whole set is saved after the per-item rows, whatever the outcome of each
                // update or insert.
                DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "lblBackupset", "Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage3", "Saved"));
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in SaveBackupSet_VMWare(): " + exc.Message.ToString(), (int)Log.Error, (int)LogType.FILE);
            }
            finally
            {
            }
        }
        #endregion
    }
}
