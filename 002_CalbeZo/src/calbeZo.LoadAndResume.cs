/*
 * Loads startup settings and saved resume state for the restore form, and handles the prompt about
 * files still marked in the catalog database. On load, BackupSetUp.ini in the client folder (found
 * through the registry) fills shared fields on Restore.UIControls.Manager. When ForceRestart is
 * on, the force-restart section supplies the saved selection and counters. That section can also
 * switch on RestoreAll before the rest of the load reads that flag. Resume_Check asks whether to
 * load the marked Catalog rows, then either resumes the restore or clears the marks through
 * ResetMarkedFiles. Database work uses OLE DB or SQL Server depending on Manager.DBType.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.IsolatedStorage; 
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security.Permissions; 
using System.Threading;
using Microsoft.Win32;
using Microsoft.VisualBasic; 

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Puts the shared restore state back to its starting values: flags off, counters zero,
        /// default batch and page sizes. Run this before ReadValuesFromINI so its defaults survive
        /// wherever the INI value is "0". Under a force restart, get_ForceResume_Info later
        /// overwrites the zeroed counters.
        /// </summary>
        private void set_Defaults_To_Variables()
        {
            Restore.UIControls.Manager.FRestart = false;
            Restore.UIControls.Manager.RESTORE_COMPLETED = false;
            Restore.UIControls.Manager.RESTORE_COMPLETED_WITH_ERRORS = false;
            Restore.UIControls.Manager.ENH_LastBatch = false;
            Restore.UIControls.Manager.ENH_DownloadDone = false;
            // Batch size used by the enhanced loading path. It is set only here and not read from
            // the INI.
            Restore.UIControls.Manager.ENH_Batch_Size = 25000;            
            Restore.UIControls.Manager.Counter_colRemoved = 0; 
            // Default grid batch size. ReadValuesFromINI replaces it only with a non-"0"
            // GridBatchSize and raises it to at least Grid_PageSize.
            Restore.UIControls.Manager.Grid_BatchSize = 500000;
            Restore.UIControls.Manager.Grid_PageSize = 1000;
            Restore.UIControls.Manager.ENH_LoadingFiles = false;
            Restore.UIControls.Manager.Adjust_Counters = false;
            Restore.UIControls.Manager.ENH_LastBatch = false;
            Restore.UIControls.Manager.RetryFailedFiles = false;
            // An empty client path makes ReadValuesFromINI and get_Dynamic_Inputs look up the
            // ClientDB value in the registry again.
            Restore.UIControls.Manager.CLIENT_PATH = "";
            Restore.UIControls.Manager.Filters_Filename = "";
            Restore.UIControls.Manager.Filters_Date = "";
            Restore.UIControls.Manager.Filters_SetName = "";
            Restore.UIControls.Manager.ForceRestart_Limit = 50000000; // This is 50MB            
            // These restore totals are zeroed here so a normal start shows no progress. Under a
            // force restart, get_ForceResume_Info reloads them from the INI.
            Restore.UIControls.Manager.RES_Total_Files_Selected = 0;
            Restore.UIControls.Manager.RES_Total_Bytes_Selected = 0;
            Restore.UIControls.Manager.RES_Restore_Done_Count = 0;
            Restore.UIControls.Manager.RES_Restore_Done_Bytes = 0;
            Restore.UIControls.Manager.RES_Restore_Error_Count = 0;
            Restore.UIControls.Manager.RES_Not_Restored_Bytes = 0;
            Restore.UIControls.Manager.Counter_colRemoved = 0;
            Restore.UIControls.Manager.RES_Coll_Removed_Bytes = 0;
        }

        /// <summary>
        /// Load-time setup whose order matters. ReadValuesFromINI must come first because it sets
        /// ForceRestart. The force-resume block must come before the RestoreAll checks because
        /// get_ForceResume_Info can set ENH_RestoreAll from the INI.
        /// </summary>
        private void OtherEvents_OnLoad()
        {
            try
            {                                     
                // Read values from Ini file
                ReadValuesFromINI();

                // A force restart continues a restore whose selection and counters were saved in
                // the force-restart section of BackupSetUp.ini.
                if (Restore.UIControls.Manager.ForceRestart)
                {
                    // Update the ForceResume LogFile
                    if (!String.IsNullOrEmpty(Restore.UIControls.Manager.RES_LOGFileName))
                    {
                        // Logging moves to the saved log file only if that file exists. The old
                        // file name is logged first so the switch can be traced in both files.
                        if (File.Exists(Restore.UIControls.Manager.RES_LOGFileName))
                        {
                            Restore.UIControls.Manager.WriteLog("Manager.LogFile(old) - " + Restore.UIControls.Manager.LogFile, 4);
                            Restore.UIControls.Manager.LogFile = Restore.UIControls.Manager.RES_LOGFileName;
                            Restore.UIControls.Manager.WriteLog("Force Restart Enabled.", 4);
                            Restore.UIControls.Manager.WriteLog("Manager.LogFile(new) - " + Restore.UIControls.Manager.LogFile, 4);
                        }
                    }

                    // Update Status
                    Restore.UIControls.Manager.ENH_Status = "Force Resume";
                    // The sub-status is set before the INI is read. A normal load instead ends
                    // with "Load(UI) Completed" below.
                    Restore.UIControls.Manager.ENH_SubStatus = "Load BackupSets";
                    get_ForceResume_Info();
                }

                // Restore All shows the progress view and turns off ResumeRestore, so the
                // marked-file resume path is not used.
                if (Restore.UIControls.Manager.ENH_RestoreAll)
                {
                    NGrestoreUI.Visible_Progress();
                    Restore.UIControls.Manager.ResumeRestore = false;                    

                    // With a custom language loaded, the header comes from the language file with
                    // "Restore All" as the fallback; otherwise the English text is used.
                    if (bLoadCustom)
                        lblHeader.Text = getcultureText(langfile, "NGRestore", "lblHeaderrestoreall", "Restore All");
                    else
                        lblHeader.Text = "Restore All";
                } 

                // Batch mode is switched on for every load, whatever mode was chosen.
                Restore.UIControls.Manager.ENH_Batch = true;
                Restore.UIControls.Manager.WriteLog("ENH_Batch :" + Restore.UIControls.Manager.ENH_Batch.ToString());

                if (Restore.UIControls.Manager.ENH_RestoreAll)
                {
                    // A Restore All disk location, when one is set, replaces the current disk
                    // path.
                    if (!String.IsNullOrEmpty(Restore.UIControls.Manager.HaveADiskLoc_RestoreAll))
                        Restore.UIControls.Manager.strHaveDiskPath = Restore.UIControls.Manager.HaveADiskLoc_RestoreAll;
                }

                // When marked files are being checked, both resume flags are cleared so this load
                // does not start a resume.
                if (Restore.UIControls.Manager.CheckResMarkedFile)
                {
                    Restore.UIControls.Manager.ResumeRestore = false;
                    Restore.UIControls.Manager.ResumeRestoreAll = false;
                }

                // Control positions depend on whether a custom language file is loaded.
                if (bLoadCustom)
                {
                    Dynamiccontrolposistion_nonEnglish();
                }
                else
                {
                    Dynamiccontrolposistion_English();
                }

                // Under a force restart the sub-status stays "Load BackupSets" so the force-resume
                // flow can pick it up.
                if (!Restore.UIControls.Manager.ForceRestart)
                    Restore.UIControls.Manager.ENH_SubStatus = "Load(UI) Completed";
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Warns that loading the whole endpoint database takes long. Yes moves the sub-status on
        /// to the database update; No gives the controls back to the user and changes no status.
        /// </summary>
        private void Show_Search_Warning()
        {
            try
            {
                string strMessage = "Scanning and loading all files from the Endpoint Database will take too long. Instead, Search only for critical files and folders."
                    + "\n\nSelect Yes to continue anyway. Select No to cancel.";

                string strTitle = "NGRestore";

                if (MessageBox.Show(strMessage, strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) // Continue
                {
                    Restore.UIControls.Manager.ENH_SubStatus = "Update_DB Start";
                }
                else // Stop
                {
                    NGrestoreUI.EnableControls(true);
                }
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(Show_Search_Warning) - " + err.Message.ToString());
            }
        }

        /// <summary>
        /// Runs only when not in Restore All mode. Controls stay disabled while the choice is made.
        /// If ENH_ResumeRestore is set, the user picks between resuming the marked files and
        /// clearing their marks. CheckResMarkedFile is always reset at the end, unless an exception
        /// skips that line.
        /// </summary>
        private void Resume_Check()
        {
            try
            {
                Restore.UIControls.Manager.WriteLog("Calling Resume_Check()...");

                if (!Restore.UIControls.Manager.ENH_RestoreAll)
                {
                    NGrestoreUI.EnableControls(false);
                    NGrestoreUI.AddStatus("");

                    if (Restore.UIControls.Manager.ENH_ResumeRestore)
                    {
                        // Prompt text comes from the language file when a custom language is
                        // loaded; otherwise the English text is used.
                        if (bLoadCustom)
                        {
                            sMsg1 = getcultureText(langfile, "NGRestore", "sMsg43", "You have some files marked for Restore, Do you want to load those files?"); //'You have some files marked for Restore, Do you want to load those files?'
                            sMsg2 = getcultureText(langfile, "NGRestore", "sMsg44", "Resume Restore");
                        }
                        else
                        {
                            sMsg1 = "You have some files marked for Restore, Do you want to load those files?";
                            sMsg2 = "Resume Restore";                            
                        }

                        // While the question is open, the progress bar is idle and disabled, and
                        // bResumePrompt marks that the prompt is showing.
                        tsProgressBar.Style = ProgressBarStyle.Continuous;
                        tsProgressBar.Minimum = 0;
                        tsProgressBar.Maximum = 100;
                        tsProgressBar.Value = 0;
                        tsProgressBar.Enabled = false;
                        bResumePrompt = true;
                        // Yes resumes the restore from the rows still marked in the Catalog table.
                        if (MessageBox.Show(sMsg1, sMsg2, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            bResumePrompt = false;
                            NGrestoreUI.AddStatus("Initializing Resume Restore...");
                            // Sets the shared checked flag on colRestore before the resume starts.
                            Restore.UIControls.colRestore.SChecked = true; 
                            tsProgressBar.Enabled = true;
                            NGrestoreUI.swElapsed.Start();
                            tsProgressBar.Style = ProgressBarStyle.Marquee;
                            tsProgressBar.Minimum = 0;
                            tsProgressBar.Maximum = 100;
                            tsProgressBar.Value = 5;
                            // Lets the form repaint the marquee bar before the longer work below.
                            Application.DoEvents();

                            // The backup set name is fetched before the status flags are set and
                            // Resume_Restore starts.
                            getBackupSetNameWhileResume();
                            Restore.UIControls.Manager.ENH_ResumeRestore = true;
                            Restore.UIControls.Manager.ENH_Status = "Resume Restore";
                            NGrestoreUI.Resume_Restore();
                        }
                        else
                        {
                            // No clears every mark with ResetMarkedFiles. The progress bar runs as
                            // a marquee while the update runs.
                            bResumePrompt = false;
                            tsProgressBar.Enabled = true;
                            NGrestoreUI.swElapsed.Start();
                            tsProgressBar.Style = ProgressBarStyle.Marquee;
                            tsProgressBar.Minimum = 0;
                            tsProgressBar.Maximum = 100;
                            tsProgressBar.Value = 5;
                            Application.DoEvents();

                            Restore.UIControls.Manager.ENH_SubStatus = "Reset Marked Files";
                            NGrestoreUI.AddStatus("Reset Marked Files...");
                            // Set just before the reset and cleared again at the end of this
                            // method.
                            Restore.UIControls.Manager.CheckResMarkedFile = true;
                            ResetMarkedFiles();
                        }
                    }
                    else
                    {
                        // Nothing is marked, so loading ends here.
                        Restore.UIControls.Manager.ENH_Status = "Load(Event) Completed";
                    }
                }

                Restore.UIControls.Manager.CheckResMarkedFile = false;
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(Resume_Check) - " + err.Message.ToString());
            }
        }

        /// <summary>
        /// Returns true when at least one Catalog row has Restore set to 1 or -1. The outer SELECT
        /// returns the first ID only when the EXISTS subquery finds such a row. With no rows,
        /// ExecuteScalar returns null, Convert.ToInt32 turns that into 0, and the result is false.
        /// Any database error is logged and also gives false.
        /// </summary>
        private bool MarkedForRestore()
        {
            Restore.UIControls.Manager.WriteLog("CALLING MarkedForRestore()...");
            bool bStatus = false;
            String sQuery = "";

            try
            {
                sQuery = @"SELECT TOP 1 [ID] FROM [Catalog] WHERE EXISTS(SELECT TOP 1 [ID] FROM [Catalog] WHERE [Restore] = 1 OR [Restore] = -1)";
                Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);

                // Called before building this method's own connection from _ConnString.
                InitiateConnection();

                // DBType 0 uses OLE DB and 1 uses SQL Server. Any other value runs no query and
                // returns false.
                if (Restore.UIControls.Manager.DBType == 0)
                {
                    try
                    {
                        using (OleDbConnection cnn = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, cnn);
                            
                            cnn.Open();

                            // A CommandTimeout of 0 lets the query run without a time limit on
                            // large catalogs.
                            cmd.CommandTimeout = 0;

                            // Example: a marked row with ID 42 returns 42, which is above 0, so
                            // the result is true.
                            if (Convert.ToInt32(cmd.ExecuteScalar()) > 0) // Found
                            {
                                bStatus = true; 
                            }

                            cnn.Close();
                            cmd = null; 
                        }
                    }
                    catch (Exception err)
                    {
                        bStatus = false;
                        Restore.UIControls.Manager.WriteLog("Excp(MarkedForRestore) - " + err.Message.ToString(), 0);
                    }
                }
                else if (Restore.UIControls.Manager.DBType == 1)
                {
                    try
                    {
                        using (SqlConnection cnn = new SqlConnection(_ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, cnn);

                            cnn.Open();

                            cmd.CommandTimeout = 0;

                            if (Convert.ToInt32(cmd.ExecuteScalar()) > 0) // Found
                            {
                                bStatus = true; 
                            }

                            cnn.Close();
                            cmd = null;                        
                        }
                    }
                    catch (Exception err)
                    {
                        bStatus = false;
                        Restore.UIControls.Manager.WriteLog("Excp(MarkedForRestore) - " + err.Message.ToString(), 0);
                    }
                }
            }
            catch (Exception err)
            {
                bStatus = false;
                Restore.UIControls.Manager.WriteLog("Excp(MarkedForRestore) - " + err.Message.ToString(), 0);
            }

            return bStatus;
        }

        /// <summary>
        /// Clears the marks by setting Restore to 0 on every row marked 1 or -1, using the shared
        /// oleDB or sqlConn connection. After success the set-name status shows zero counts. The
        /// return value is true only if the UPDATE ran. The status update afterwards runs whether
        /// or not the UPDATE succeeded.
        /// </summary>
        private bool ResetMarkedFiles()
        {
            Restore.UIControls.Manager.WriteLog("CALLING ResetMarkedFiles()...");
            bool bStatus = false;
            String sQuery = "";
            int iRecs = 0;

            sQuery = @"UPDATE [Catalog] Set [Restore] = 0 WHERE ([Restore] = 1 OR [Restore] = -1)";
            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);

            try
            {
                if (Restore.UIControls.Manager.DBType == 0)
                {
                    System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                    try
                    {
                        // The shared connection is rebuilt if it is missing or not open, so the
                        // command never runs on a closed connection.
                        if (oleDB == null)
                            InitiateConnection();

                        if (oleDB.State != System.Data.ConnectionState.Open)
                            InitiateConnection();

                        cmd.Connection = oleDB;
                        cmd.CommandText = sQuery;

                        cmd.CommandTimeout = 0;
                        // ExecuteNonQuery returns the number of rows changed, which is logged at
                        // the end. Example: three marked rows give 3. If the UPDATE fails, 0 is
                        // logged.
                        iRecs = cmd.ExecuteNonQuery();                        
                        bStatus = true;
                        // Shows zero marked files and bytes now that no row is marked.
                        NGrestoreUI.Update_SetNames_Status(0, 0);
                    }
                    catch (Exception err)
                    {                        
                        Restore.UIControls.Manager.WriteLog("Excp(ResetMarkedFiles) - " + err.Message.ToString(), 0);
                        // On failure the shared connection is closed. The next caller that checks
                        // its State then reopens it through InitiateConnection.
                        oleDB.Close();                        
                        cmd = null; 
                        bStatus = false;                        
                    }
                }
                else if (Restore.UIControls.Manager.DBType == 1)
                {
                    System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                    try
                    {
                        if (sqlConn == null)
                            InitiateConnection();

                        if (sqlConn.State != System.Data.ConnectionState.Open)
                            InitiateConnection();
                        
                        cmd.Connection = sqlConn;
                        cmd.CommandTimeout = 0;

                        cmd.CommandText = sQuery;
                        iRecs = cmd.ExecuteNonQuery();
                        bStatus = true;
                        NGrestoreUI.Update_SetNames_Status(0, 0);
                    }
                    catch (Exception err)
                    {
                        Restore.UIControls.Manager.WriteLog("Excp(ResetMarkedFiles) - " + err.Message.ToString());
                        sqlConn.Close();
                        cmd = null;
                        bStatus = false;
                    }
                }
                                
                // Restore All moves on to its own sub-status; a normal load is marked as
                // completed.
                if (Restore.UIControls.Manager.ENH_RestoreAll)
                    Restore.UIControls.Manager.ENH_SubStatus = "RestoreAll"; 
                else
                    Restore.UIControls.Manager.ENH_Status = "Load(Event) Completed";
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(ResetMarkedFiles) - " + err.Message.ToString(), 0);
                bStatus = false;
            }

            Restore.UIControls.Manager.WriteLog("Files Unmarked - " + iRecs);

            return bStatus;
        }

        /// <summary>
        /// Reads the BackupSetUp.ini settings that control grid paging, the SQL service name and
        /// force restart. If the registry key is missing, OpenSubKey returns null and the next call
        /// throws. The same happens when a boolean value is not "True" or "False". In either case
        /// the exception is logged and every later setting in this method keeps its previous value.
        /// </summary>
        private void ReadValuesFromINI()
        {
            String sTempValue = "";

            try
            {
                if (String.IsNullOrEmpty(Restore.UIControls.Manager.CLIENT_PATH))
                {
                    RegistryKey BaseKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS);
                    Restore.UIControls.Manager.CLIENT_PATH = BaseKey.GetValue("ClientDB").ToString();
                }

                String intPath = Path.Combine(Restore.UIControls.Manager.CLIENT_PATH, "BackupSetUp.ini");
                // The INI path is stored so get_ForceResume_Info can read the same file without
                // another registry lookup.
                Restore.UIControls.Manager.BkupSetUp_INI_Path = intPath;                

                Restore.UIControls.Manager.Adjust_Counters = Convert.ToBoolean(GetIniFileString(intPath, "NGRestore", "AdjustCounters", "False"));

                // A GridBatchSize of "0" keeps the current batch size. Any other value replaces
                // it, and non-numeric text throws.
                sTempValue = GetIniFileString(intPath, "NGRestore", "GridBatchSize", "0");
                if (sTempValue != "0")
                    Restore.UIControls.Manager.Grid_BatchSize = Convert.ToInt32(sTempValue);

                // Example: GridBatchSize=200 with a page size of 1000 raises the batch to 1000, so
                // one batch always covers at least one grid page.
                if (Restore.UIControls.Manager.Grid_BatchSize < Restore.UIControls.Manager.Grid_PageSize)
                    Restore.UIControls.Manager.Grid_BatchSize = Restore.UIControls.Manager.Grid_PageSize;

                Restore.UIControls.Manager.SQLServiceName = GetIniFileString(intPath, "NGRestore", "SQLServiceName", "");

                // ForceResume
                Restore.UIControls.Manager.ForceRestart = Convert.ToBoolean(GetIniFileString(intPath, "NGRestore", "ForceRestart", "False"));
                // ForceRestart and FRestart are both read from the NGRestore section. The saved
                // log file name comes from the force-restart section.
                Restore.UIControls.Manager.FRestart = Convert.ToBoolean(GetIniFileString(intPath, "NGRestore", "FRestart", "False"));
                // Cleared first so a failed read below leaves an empty name. OtherEvents_OnLoad
                // then keeps the current log file.
                Restore.UIControls.Manager.RES_LOGFileName = "";
                Restore.UIControls.Manager.RES_LOGFileName = GetIniFileString(intPath, Restore.UIControls.Manager.ForceRestart_SectionName, "RLogFileName", "");
                
                // "0" keeps the current limit, the 50000000 default when set_Defaults_To_Variables
                // ran. A value beyond Int32 range throws during conversion.
                sTempValue = GetIniFileString(intPath, "NGRestore", "ForceRestartLimit", "0");
                if (sTempValue != "0")
                    Restore.UIControls.Manager.ForceRestart_Limit = Convert.ToInt32(sTempValue);
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(ReadValuesFromINI) - " + err.Message.ToString());
            }
        }

        /// <summary>
        /// Reads LogLevel and DLog from Settings.ini in the client folder, then deletes the file.
        /// The values therefore apply to one run only, and later runs keep whatever log settings
        /// are already set. A missing file changes nothing.
        /// </summary>
        private void get_Dynamic_Inputs()
        {
            try
            {
                if (String.IsNullOrEmpty(Restore.UIControls.Manager.CLIENT_PATH))
                {
                    RegistryKey BaseKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS);
                    Restore.UIControls.Manager.CLIENT_PATH = BaseKey.GetValue("ClientDB").ToString();
                }

                String intPath = Path.Combine(Restore.UIControls.Manager.CLIENT_PATH, "Settings.ini");

                if (File.Exists(intPath))
                {
                    Restore.UIControls.Manager.LogLevel = Convert.ToInt32(GetIniFileString(intPath, "NGRestore", "LogLevel", "0"));
                    Restore.UIControls.Manager.DEVLog = Convert.ToBoolean(GetIniFileString(intPath, "NGRestore", "DLog", "False"));

                    // The delete runs only after both values are read. A conversion error skips
                    // it, so the file stays for the next run.
                    File.Delete(intPath); 
                }
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(get_Dynamic_Inputs) - " + err.Message.ToString());
            }
        }

        /// <summary>
        /// Loads the saved state of an interrupted restore: mode, search filters, backup set,
        /// backup location, restore path, date range, counters and elapsed time. The values come
        /// from BackupSetUp.ini and are then shown in the UI. Any conversion error stops the reads
        /// at that key, and the UI update is skipped.
        /// </summary>
        private void get_ForceResume_Info()
        {
            try
            {
                // Falls back to the registry client path when ReadValuesFromINI did not store the
                // INI path.
                if (String.IsNullOrEmpty(Restore.UIControls.Manager.BkupSetUp_INI_Path))
                {                    
                    RegistryKey BaseKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS);
                    String sPath = BaseKey.GetValue("ClientDB").ToString();
                    Restore.UIControls.Manager.BkupSetUp_INI_Path = Path.Combine(sPath, "BackupSetUp.ini");
                } 
                                
                // This value can switch on Restore All. OtherEvents_OnLoad checks that flag after
                // this method returns.
                Restore.UIControls.Manager.ENH_RestoreAll = Convert.ToBoolean(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RRestoreAll", "False"));
                Restore.UIControls.Manager.RES_FileSearch = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RFileSearch", "");
                Restore.UIControls.Manager.RES_SetName = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RSetName", "All");

                // The set ID is needed only for one named set. It is read from the NGRestore
                // section, not the force-restart section, and Convert.ToInt16 throws outside
                // -32768 to 32767.
                if (Restore.UIControls.Manager.RES_SetName != "All")
                {
                    Restore.UIControls.Manager.RES_SetNameID = Convert.ToInt16(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                        "NGRestore", "RSetNameID", "0"));
                }

                Restore.UIControls.Manager.RES_BackupLoc = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RBkupLoc", "All");

                // A location path is read only when one specific backup location was chosen.
                if (Restore.UIControls.Manager.RES_BackupLoc != "All") 
                {
                    Restore.UIControls.Manager.RES_BackupLocPath = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                        Restore.UIControls.Manager.ForceRestart_SectionName, "RBkupLocPath", "");
                }

                Restore.UIControls.Manager.RES_RestorePath = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RRestorePath", "");
                Restore.UIControls.Manager.RES_DateSearch = GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RDtSearch", "All");

                // "All" means no date filter. Any other value needs a start date, and "Between
                // Dates" also needs an end date.
                if (Restore.UIControls.Manager.RES_DateSearch != "All")
                {
                    // A missing date uses the current time. It is written with the current culture
                    // and parsed back with the same culture.
                    Restore.UIControls.Manager.RES_DateFrom = Convert.ToDateTime(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                        Restore.UIControls.Manager.ForceRestart_SectionName, "RDtFrom", DateTime.Now.ToString()));

                    if (Restore.UIControls.Manager.RES_DateSearch == "Between Dates")
                    {
                        Restore.UIControls.Manager.RES_DateTo = Convert.ToDateTime(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                            Restore.UIControls.Manager.ForceRestart_SectionName, "RDtTo", DateTime.Now.ToString()));
                    }
                }

                Restore.UIControls.Manager.RES_OMRV = Convert.ToBoolean(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "ROMRV", "False"));
                // The counters give the saved totals, the files and bytes already restored, failed
                // and removed. The restore resumes its progress from these values instead of from
                // zero.
                Restore.UIControls.Manager.RES_Total_Files_Selected = Convert.ToInt32(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RTotalFilesCount", "0"));
                Restore.UIControls.Manager.RES_Total_Bytes_Selected = Convert.ToDouble(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RTotalFilesSize", "0"));                

                Restore.UIControls.Manager.RES_Restore_Done_Count = Convert.ToInt32(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RRestoreDoneCount", "0"));
                Restore.UIControls.Manager.RES_Restore_Done_Bytes = Convert.ToDouble(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RRestoredBytes", "0"));

                Restore.UIControls.Manager.RES_Restore_Error_Count = Convert.ToInt32(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RRestoreErrorCount", "0"));
                Restore.UIControls.Manager.RES_Not_Restored_Bytes = Convert.ToDouble(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RNotRestoredBytes", "0"));
                Restore.UIControls.Manager.Counter_colRemoved = Convert.ToInt32(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RCollRemovedCount", "0"));
                Restore.UIControls.Manager.RES_Coll_Removed_Bytes = Convert.ToDouble(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RCollRemovedBytes", "0"));

                // The saved elapsed time is parsed as a TimeSpan. Example: "01:30:00" gives 1.5
                // hours, and the fallback "0" gives zero.
                Restore.UIControls.Manager.RES_ElapsedTime = TimeSpan.Parse(GetIniFileString(Restore.UIControls.Manager.BkupSetUp_INI_Path,
                    Restore.UIControls.Manager.ForceRestart_SectionName, "RElapsedTime", "0"));

                // Update UI Fields
                NGrestoreUI.update_Fields_For_ForceResume(); 
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Excp(get_ForceResume_Info) - " + err.Message.ToString());
            }
        }

        /// <summary>
        /// Restarts the application. The current process id is recorded before Application.Restart
        /// starts a new instance. Among processes named "PrineRel", only the one with that id is
        /// killed, so the new instance, which has a different id, keeps running. Any exception ends
        /// the method without logging.
        /// </summary>
        private void CloseAndRestartApplication()
        {
            try
            {
                Int32 id = Process.GetCurrentProcess().Id;                
                Restore.UIControls.Manager.WriteLog("CALLING CloseAndRestartApplication()..." + id);

                Application.Restart();

                Process[] prs = Process.GetProcessesByName("PrineRel");
                foreach (Process pr in prs)
                {
                    if (pr.ProcessName == "PrineRel" && pr.Id == id)
                    {
                        pr.Kill();
                        break;
                    }
                }

                prs = null; 
                Application.ExitThread();
                Environment.Exit(0);
                Environment.Exit(Environment.ExitCode);
                Application.Exit();
                Close();

                return;
            }
            catch (Exception err)
            {
                return;
            }
        }

        /// <summary>
        /// true starts the elapsed stopwatch and shows a moving marquee bar. false shows a full,
        /// disabled bar at 10 of 10. The stopwatch is not stopped here.
        /// </summary>
        private void Enable_ProgressBar(Boolean bStatus)
        {
            if (bStatus == true)
            {
                NGrestoreUI.swElapsed.Start();
                tsProgressBar.Style = ProgressBarStyle.Marquee;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 5;
                tsProgressBar.Enabled = true;
            }
            else
            {
                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 10;
                tsProgressBar.Value = 10;
                tsProgressBar.Enabled = false;
            }
        }

        /// <summary>
        /// Builds _ConnString from registry values and opens the shared connection matching DBType:
        /// oleDB for 0, sqlConn for 1. A failure is logged when bSilentInterface is set; otherwise
        /// it is shown in a message box.
        /// </summary>
        private void InitiateConnection_OLD()
        {
            try
            {
                Restore.UIControls.Manager.WriteLog("CALLING InitiateConnection(Ctrl)...");

                try
                {
                    RegistryKey BaseKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS);
                    String SwitchSQL = BaseKey.GetValue("SwitchSQL").ToString();
                    Restore.UIControls.Manager.WriteLog("_DBPath - " + _DBPath.ToString());
                    Restore.UIControls.Manager.WriteLog("intDBType - " + intDBType.ToString());
                    Restore.UIControls.Manager.WriteLog("sDBServer - " + sDBServer.ToString());
                    Restore.UIControls.Manager.WriteLog("sDBDatabase - " + sDBDatabase.ToString());
                    Restore.UIControls.Manager.WriteLog("sDEVLOG - " + Restore.UIControls.Manager.sDEVLOG.ToString());

                    // An empty DBType value means 0, OLE DB.
                    if (String.IsNullOrEmpty(BaseKey.GetValue("DBType").ToString()))
                        intDBType = 0;
                    else
                        intDBType = Convert.ToInt32(BaseKey.GetValue("DBType").ToString());

                    Restore.UIControls.Manager.DBType = intDBType;

                    // The DLog value is stored in upper case so it can be compared without regard
                    // to case.
                    if (String.IsNullOrEmpty(BaseKey.GetValue("DLog").ToString()))
                        Restore.UIControls.Manager.sDEVLOG = "";
                    else
                        Restore.UIControls.Manager.sDEVLOG = BaseKey.GetValue("DLog").ToString().ToUpper();

                    // SQL Server uses Windows authentication with MultipleActiveResultSets on.
                    // Connection Timeout=0 waits for the connection with no time limit. Server and
                    // database names change only when their registry values are not empty.
                    if (intDBType == 1)
                    {
                        Restore.UIControls.Manager.WriteLog("STEP 1");
                        if (!String.IsNullOrEmpty(BaseKey.GetValue("DBServer").ToString()))
                            sDBServer = BaseKey.GetValue("DBServer").ToString();

                        if (!String.IsNullOrEmpty(BaseKey.GetValue("DBName").ToString()))
                            sDBDatabase = BaseKey.GetValue("DBName").ToString();

                        _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connection Timeout=0;";
                    }
                    else
                    {
                        Restore.UIControls.Manager.WriteLog("STEP 2");
                        Restore.UIControls.Manager.WriteLog("_DBPath  - " + _DBPath.ToString());
                        if (_DBPath == null)
                            _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";

                        if (intDBType == 0)
                        {
                            _ConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                        }
                    }
                }
                catch (Exception err)
                {
                    Restore.UIControls.Manager.WriteLog("ERROR STEP 3");
                    Restore.UIControls.Manager.WriteLog("Error - " + err.Message.ToString());
                }

                Restore.UIControls.Manager.WriteLog("DBType - " + Restore.UIControls.Manager.DBType.ToString());

                // Runs when a registry read failed before a connection string was built. OLE DB
                // then uses the default database path.
                if (_ConnString == null)
                {
                    if (_DBPath == null)
                        _DBPath = @"C:\Program Files\Remote Backup\backup.mdb";

                    if (intDBType == 0)
                    {
                        _ConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + _DBPath;
                    }
                }

                Restore.UIControls.Manager.WriteLog("InitiateConnection() _ConnString - " + _ConnString.ToString());
                // Opens the shared connection used by ResetMarkedFiles. Any DBType other than 0 or
                // 1 opens neither connection.
                if (Restore.UIControls.Manager.DBType == 0)
                {
                    oleDB = new OleDbConnection(_ConnString);
                    oleDB.Open();
                    Restore.UIControls.Manager.WriteLog("oleDB opened.");
                }
                else if (Restore.UIControls.Manager.DBType == 1)
                {
                    sqlConn = new SqlConnection(_ConnString);
                    sqlConn.Open();
                    Restore.UIControls.Manager.WriteLog("sqlConn opened.");
                }
            }
            catch (Exception err)
            {
                Restore.UIControls.Manager.WriteLog("Error --- " + err.Message);
                if (bSilentInterface)
                    Restore.UIControls.Manager.WriteLog("Error in establishing connection to the database " + err.Message, 0);
                else
                    MessageBox.Show("Error in establishing connection to the database " + err.Message);
            }
        }

        /// <summary>
        /// Starts the restore through NGrestoreUI so callers outside this form can start it.
        /// </summary>
        public void Start_Restore()
        {
            NGrestoreUI.Restore_Start();
        }


        /// <summary>
        /// Returns the value of strField from the "Culture Info" section of cinfo.ini in the client
        /// folder. Any error, including a missing registry key, returns an empty string.
        /// </summary>
        public string GetCultureCode(string strField)
        {
            try
            { 
                RegistryKey BaseKey = Registry.LocalMachine.OpenSubKey(REG_CLIENT_SETTINGS);
                String sSelectedPath = BaseKey.GetValue("ClientDB").ToString();

                String sCPath = "";
                // AppendBS is applied to the folder before the file name is added.
                sCPath = NGrestoreUI.AppendBS(sSelectedPath) + @"cinfo.ini";
                FileInfo file = new FileInfo(sCPath);

                return GetIniFileString(file.FullName, "Culture Info", strField, "");
            }
            catch (Exception err)
            {
                return "";
            }
        }


    }
}
