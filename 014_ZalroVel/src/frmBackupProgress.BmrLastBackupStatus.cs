/*
 * Records the path of the last full image backup in a setup INI file, and later checks that path
 * against a catalog, deleting the image file when the catalog has no matching store name.
 * Check_BMR_LastBackup_Status has two modes that share the INI key BMRCheck/LastBackupLocation:
 * with a non-empty location it only stores it, and with an empty one it reads the stored path,
 * queries the Catalog table of the CloudDrive source, deletes the file when the result is null or
 * has no rows, then clears the key. Two static helpers report total and available physical memory,
 * and PROCWAITEXCECUTION runs a program and waits for it while the form keeps handling messages.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Diagnostics;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Pass a path to record it; pass null or empty to check the recorded path. A check only
        /// finds something if an earlier call recorded a path that has not yet been cleared.
        /// </summary>
        private void Check_BMR_LastBackup_Status(string sBackupLocation)
        {
            log.WriteLog("Check_BMR_LastBackup_Status() Begin", LOG3, SESSION_LOG, "S");
            log.WriteLog("Check_BMR_LastBackup_Status() sBackupLocation: " + sBackupLocation, LOG3, SESSION_LOG, "S");

            string lastBackuplocation = "";
            string bmrstorename = "";
            INIFile inifile = null;
            try
            {
                // The INI file path is the configured folder passed through AppendBS, joined to
                // the configured file name.
                string sBkupSetUpINI = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;
                log.WriteLog("Check_BMR_LastBackup_Status() sBkupSetUpINI: " + sBkupSetUpINI, LOG3, SESSION_LOG, "S");
                if (File.Exists(sBkupSetUpINI))
                {
                    string value;

                    try
                    {
                        value = "";

                        inifile = new INIFile(sBkupSetUpINI);

                        // In recording mode the method writes the key and returns at once, so the
                        // catalog query and cleanup below are skipped; the finally block still
                        // logs End.
                        if (!String.IsNullOrEmpty(sBackupLocation))
                        {
                            inifile.IniWriteValue("BMRCheck", "LastBackupLocation", sBackupLocation);
                            return;
                        }

                        try
                        {
                            value = inifile.IniReadValue("BMRCheck", "LastBackupLocation");
                            // An empty stored value means no path is pending, so the method
                            // returns without querying or clearing the key.
                            if (!string.IsNullOrEmpty(value))
                            {
                                lastBackuplocation = value;
                                // Only the file name is compared with StoreName: a stored path
                                // C:\B\set1.img gives "set1.img".
                                bmrstorename = Path.GetFileName(lastBackuplocation);
                                log.WriteLog("Check_BMR_LastBackup_Status() Last Backup Location: " + lastBackuplocation, LOG3, SESSION_LOG, "S");
                                log.WriteLog("Check_BMR_LastBackup_Status() sStorename: " + bmrstorename, LOG3, SESSION_LOG, "S");
                            }
                            else
                            {
                                return;
                            }
                        }
                        catch
                        {

                        }
                    }
                    catch (Exception ex) { }
                }

                log.WriteLog("Check_BMR_LastBackup_Status() BackupSet_Info.SetNameID : " + BackupSet_Info.SetNameID.ToString(), LOG3, SESSION_LOG, "S");

                DataTable catalog = new DataTable();

                // Single quotes are doubled so the name stays inside the SQL string literal. If no
                // path was read, bmrstorename is still empty and the query looks for an empty
                // StoreName.
                sQuery = "Select [StoreName] from [Catalog] Where [StoreName] = '" + bmrstorename.Replace("'", "''") + "'";
                log.WriteLog("Check_BMR_LastBackup_Status() sQuery : " + sQuery.ToString(), LOG3, SESSION_LOG, "S");

                catalog = RBScanningDAL.get_Data(sQuery,"CloudDrive");
                // A null result and a result with zero rows lead to the same action: the image at
                // lastBackuplocation is deleted if it exists.
                if (catalog != null)
                {
                    log.WriteLog("Check_BMR_LastBackup_Status() Found BMR info. Count: " + catalog.Rows.Count, LOG3, SESSION_LOG, "S");
                    if (catalog.Rows.Count <= 0)
                    {
                        // File.Exists returns false for an empty path, so nothing is deleted when
                        // no location was read.
                        if (File.Exists(lastBackuplocation))
                        {
                            File.Delete(lastBackuplocation);
                            log.WriteLog("WARN: Image file from previous backup: " + lastBackuplocation + " did not complete and has been purged.", LOG0, BACKUP_LOG, "S");
                        }

                        log.WriteLog("Orphan Full Image Backup file is removed because file did not backup properly", LOG0, SESSION_LOG, "S");
                        log.WriteLog("Check_BMR_LastBackup_Status(1) BMR Info not found", LOG3, SESSION_LOG, "S");
                    }
                }
                else
                {
                    //delete, file may be orphaned, causes recube to fail
                    if (File.Exists(lastBackuplocation))
                    {
                        File.Delete(lastBackuplocation);
                        log.WriteLog("WARN: Image file from previous backup: " + lastBackuplocation + " did not complete and has been purged.", LOG0, BACKUP_LOG, "S");
                    }

                    log.WriteLog("Orphan Full Image Backup file is removed because file did not backup properly", LOG0, SESSION_LOG, "S");
                    log.WriteLog("Check_BMR_LastBackup_Status(2) BMR Info not found", LOG3, SESSION_LOG, "S");
                }

                // Clearing the key makes the next check call read an empty value and return early,
                // so the same path is not checked twice.
                inifile.IniWriteValue("BMRCheck", "LastBackupLocation", "");

                try
                {
                    // When get_Data returned null, catalog is null here, and the resulting
                    // exception is swallowed so it does not reach the outer handler.
                    catalog.Dispose();
                }
                catch (Exception ex)
                {
                    //do nothing
                }

                return;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a failed delete, is logged at LOG0 and not rethrown,
                // so the caller cannot tell whether the check finished.
                log.WriteLog("Error(Check_BMR_LastBackup_Status) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                return;
            }
            finally
            {
                log.WriteLog("Check_BMR_LastBackup_Status() End", LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Both helpers read from a new ComputerInfo and widen its unsigned byte count to double.
        /// </summary>
        static double GetTotalMemoryInBytes()
        {
            var managementClass = new Microsoft.VisualBasic.Devices.ComputerInfo();
            return managementClass.TotalPhysicalMemory;
        }
        static double GetTotalFreeBytes()
        {
            var managementClass = new Microsoft.VisualBasic.Devices.ComputerInfo();
            return managementClass.AvailablePhysicalMemory;
        }

        /// <summary>
        /// Blocks the caller until the started process exits. Application.DoEvents keeps the form
        /// responsive, but the loop spins without sleeping. A failure to start the process is
        /// logged and swallowed, and the exit code is not read.
        /// </summary>
        public void PROCWAITEXCECUTION(string Filepath)
        {
            log.WriteLog("Calling PROCWAITEXCECUTION()...", LOG3, SESSION_LOG, "S");
            try
            {
                log.WriteLog("PROCWAITEXCECUTION() Batch File Path " + Filepath, LOG3, SESSION_LOG, "S");
                using (Process p = new Process())
                {
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.FileName = Filepath;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    do
                    {
                        Application.DoEvents();
                    }
                    while (!p.HasExited);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(PROCWAITEXCECUTION) - " + ex.Message, LOG0, SESSION_LOG, "S");
            }
        }
    }
}
