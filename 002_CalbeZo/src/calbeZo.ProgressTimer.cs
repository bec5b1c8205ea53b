/*
 * Drives the form's long-running work as a polling state machine. On each tick of tmrProgress the
 * handler reads the shared strings Manager.ENH_Status and Manager.ENH_SubStatus, and the branch
 * that matches starts one step. Most branches first rename the status to an "-ing" or "-ed" form
 * that no branch matches, so the step starts only once. Work mostly runs on a new thread kept in
 * thMain or thSub, or inline when Manager.RUN_Via_SourceCode is set. The state moves on only when
 * something writes the strings again, as the Load Grid thread does. Completion states clear the
 * strings, reset the progress bar and stopwatch and re-enable controls, and every tick then
 * refreshes the status, settings and elapsed time.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Threading;
using Restore.UIControls;

using ClsSQL = Restore.UIControls.ClsSQL;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region :: Declaration ::
        #region :: Variables ::
        
        /// <summary>
        /// Last status pair seen by the timer, kept only so a change in Manager.ENH_Status or
        /// ENH_SubStatus is logged once rather than on every tick.
        /// </summary>
        // sStatusMain, sStatusSub: declared once, static, in calbeZo.CatalogColumnsAndWindow.cs (the copy that builds)

        #endregion
        #endregion

        // ######################################################
        // tmrProgress_Tick
        // ######################################################
        private void tmrProgress_Tick(object sender, EventArgs e)
        {
            // Compares each string with its value from the previous tick, so a status is logged at
            // level 4 only when it changes; the stored copy is updated whether or not it differed.
            if (sStatusMain != Manager.ENH_Status)
            {
                Manager.WriteLog("ENH_Status : " + Manager.ENH_Status, 4);
            }
            sStatusMain = Manager.ENH_Status;

            if (sStatusSub != Manager.ENH_SubStatus)
            {
                Manager.WriteLog("ENH_SubStatus : " + Manager.ENH_SubStatus, 4);
            }
            sStatusSub = Manager.ENH_SubStatus;

            
            // Checked on every tick before any branch runs: while Manager.ENH_LastBatch is set and
            // Manager.RetryFailedFiles is not, the completion status is refreshed on each tick.
            if (Manager.ENH_LastBatch && !Manager.RetryFailedFiles)
            {
                NGrestoreUI.Update_Complete_Status();
            }
            
            // Lets queued window messages be handled before the state branches run, so the form
            // keeps repainting while this handler holds the UI thread.
            Application.DoEvents();

             
            // The Force Restart / Force Resume chain is an if of its own, and the Restore test
            // below starts a separate if, so one tick can run a step here and then one of the
            // branches further down.
            if (Manager.ENH_Status == "Force Restart")
            {
                // Status moves to Restarting before the restart call, so a later tick cannot match
                // Force Restart again.
                Manager.ENH_Status = "Restarting";
                CloseAndRestartApplication();
            }
            else if (Manager.ENH_Status == "Force Resume")
            {
                // Force Resume walks the load sub-steps under its own main status; each step
                // renames its sub-status first, so it is started once.
                if (Manager.ENH_SubStatus == "Load BackupSets")
                {
                    Manager.ENH_SubStatus = "Loading BackupSets";

                    NGrestoreUI.AddStatus("Loading BackupSets...");
                    // BindBackupSets runs inline on the UI thread here, so the tick does not
                    // return until it finishes.
                    NGrestoreUI.BindBackupSets();
                }

                else if (Manager.ENH_SubStatus == "Update Fields")
                {
                    Manager.ENH_SubStatus = "Updating Fields";
                    // get_ForceResume_Info runs inline on the UI thread.
                    get_ForceResume_Info();
                }
                else if (Manager.ENH_SubStatus == "Load FTP Details")
                {
                    Manager.ENH_SubStatus = "Loading FTP Details";
                    NGrestoreUI.AddStatus("Loading FTP Details...");
                    // With RUN_Via_SourceCode false the work goes to a new thread held in thSub
                    // and the tick returns at once; with it true the tick blocks until
                    // process_Million_Data returns. The lambda passes the form and this tick's
                    // EventArgs.
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => process_Million_Data(this, e)); thSub.Start(); }
                    else { process_Million_Data(this, e); }
                }
                else if (Manager.ENH_SubStatus == "Load Grid")
                {
                    Manager.ENH_SubStatus = "Loading Grid";
                    // The query is built on the UI thread first, so Try_Binding_Tree only begins
                    // after BuildQuery_ForBindTree has returned.
                    NGrestoreUI.BuildQuery_ForBindTree();
                    // "Bind Folders" is set only once Try_Binding_Tree has finished, so the next
                    // tick reaches Bind_Folders after the tree has been loaded.
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => { NGrestoreUI.Try_Binding_Tree(); Manager.ENH_SubStatus = "Bind Folders"; }); thMain.Start(); }
                    else { NGrestoreUI.Try_Binding_Tree(); Manager.ENH_SubStatus = "Bind Folders"; }

                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "Bind Folders")
                {
                    Manager.ENH_SubStatus = "Binding Folders";
                    // The folder count is shown only when positive; Bind_Folders is called either
                    // way, so with Folders_Count at 0 the status text is left as it was.
                    if (Manager.Folders_Count > 0)
                    {
                        NGrestoreUI.AddStatus("Binding #" + Manager.Folders_Count.ToString() + " folders, Please wait...");
                    }
                    NGrestoreUI.Bind_Folders();
                    // Folders are bound on the UI thread first, then the grid is filled by
                    // BindGrid_NEW(true) on thSub, or inline.
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => NGrestoreUI.BindGrid_NEW(true)); thSub.Start(); }
                    else { NGrestoreUI.BindGrid_NEW(true); }
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "Start ForceResume")
                {
                    // Setting Progress keeps both Force Resume and Restore from matching on later
                    // ticks. The stopwatch is started without a reset, so time already on it is
                    // kept.
                    Manager.ENH_Status = "Progress";
                    NGrestoreUI.swElapsed.Start();
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.Start_ENH_Restore(e)); thMain.Start(); }
                    else { NGrestoreUI.Start_ENH_Restore(e); }
                }
            }
            // Either test starts a restore: an ENH_Status of Restore, or an ENH_SubStatus of
            // RestoreAll whatever the main status is.
            if (Manager.ENH_Status == "Restore" || Manager.ENH_SubStatus == "RestoreAll")
            {
                Manager.ENH_Status = "Progress";
                // RestoreAll is renamed to RestoringAll so the sub-status test above fails on
                // later ticks; without it a new restore thread would start on every tick.
                if (Manager.ENH_SubStatus == "RestoreAll") { Manager.ENH_SubStatus = "RestoringAll"; }
                NGrestoreUI.swElapsed.Start();
                // The restore gets this tick's EventArgs; thMain now refers to this new thread.
                if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.Start_ENH_Restore(e)); thMain.Start(); }
                else { NGrestoreUI.Start_ENH_Restore(e); }
            }
            else if (Manager.ENH_Status == "Load")
            {
                // While the status is Load and bResumePrompt is false, the bar is set to a marquee
                // on every tick, before any sub-step runs.
                if (!bResumePrompt)
                {
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                }
                // Load begins with the connection: InitiateConnection runs on the UI thread, then
                // OtherEvents_OnLoad continues on thMain, or inline.
                if (Manager.ENH_SubStatus == "Initiate Connection")
                {
                    Manager.ENH_SubStatus = "Initiating Connection";
                    NGrestoreUI.AddStatus("Initiating Connection...");
                    InitiateConnection();
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => OtherEvents_OnLoad()); thMain.Start(); }
                    else { OtherEvents_OnLoad(); }
                }
                else if (Manager.ENH_SubStatus == "Load BackupSets")
                {

                    Manager.ENH_SubStatus = "Loading BackupSets";

                    NGrestoreUI.AddStatus("Loading BackupSets...");
                    NGrestoreUI.BindBackupSets();
                    // With ENH_RestoreAll set, marked files are reset on thMain, and
                    // Update_Selected_BackupSet runs on the UI thread right after that thread is
                    // started, not after it ends.
                    if (Manager.ENH_RestoreAll)
                    {
                        NGrestoreUI.AddStatus("Reset Marked Files...");
                        if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => ResetMarkedFiles()); thMain.Start(); }
                        else { ResetMarkedFiles(); }

                        NGrestoreUI.Update_Selected_BackupSet();
                    }
                }
                else if (Manager.ENH_SubStatus == "Resume Check")
                {
                    // Resume_Check runs on thMain; the sub-status stays Checking Resume until
                    // something writes it again.
                    Manager.ENH_SubStatus = "Checking Resume";
                    NGrestoreUI.AddStatus("Checking Resume Status...");
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => Resume_Check()); thMain.Start(); }
                    else { Resume_Check(); }
                }
                else if (Manager.ENH_SubStatus == "Reset Marked Files")
                {
                    // Same setup as the Resume Restore branch of this name: marquee bar, stopwatch
                    // started without a reset, and CheckResMarkedFile set before ResetMarkedFiles
                    // is started, so it is already true when that runs.
                    Manager.ENH_SubStatus = "Reseting Marked Files";
                    NGrestoreUI.AddStatus("Reset Marked Files...");
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;

                    Manager.CheckResMarkedFile = true;
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => ResetMarkedFiles()); thMain.Start(); }
                    else { ResetMarkedFiles(); }
                }
                else if (Manager.ENH_SubStatus == "Load FTP Details")
                {
                    Manager.ENH_SubStatus = "Loading FTP Details";
                    NGrestoreUI.AddStatus("Loading FTP Details...");
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => process_Million_Data(this, e)); thSub.Start(); }
                    else { process_Million_Data(this, e); }
                }
                else if (Manager.ENH_SubStatus == "Load(UI) Completed")
                {
                    // Load(UI) Completed hands over to Load BackupSets; since ENH_Status is still
                    // Load, the next tick runs the Load BackupSets branch above.
                    Manager.ENH_SubStatus = "Load BackupSets";
                    Application.DoEvents();
                }

            }
            else if (Manager.ENH_Status == "Load(Event) Completed")
            {
                // A finished load. Both strings are cleared before the log line, so it always
                // writes "SW-STOP : S-; Ss-". The bar goes back to Continuous at 0 and is
                // disabled, the stopwatch stops without a reset, and controls are enabled again.
                Manager.WriteLog("Load(Event) Completed");
                Manager.ENH_Status = "";
                Manager.ENH_SubStatus = "";
                NGrestoreUI.AddStatus("");
                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 0;
                tsProgressBar.Enabled = false;
                Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                NGrestoreUI.swElapsed.Stop();
                Application.DoEvents();
                NGrestoreUI.EnableControls(true);
                Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
            }
            else if (Manager.ENH_Status == "Clear Search")
            {
                // Renamed to Clear Search Start, which no branch matches, so the clear starts
                // once; controls stay disabled until Clear Search Complete is set.
                Manager.ENH_Status = "Clear Search Start";
                NGrestoreUI.EnableControls(false);
                tsProgressBar.Enabled = true;
                // Reset then Start makes the stopwatch time this clear from zero; the shown
                // elapsed time still adds Manager.RES_ElapsedTime.
                NGrestoreUI.swElapsed.Reset();
                NGrestoreUI.swElapsed.Start();
                tsProgressBar.Style = ProgressBarStyle.Marquee;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 5;
                NGrestoreUI.AddStatus("Clearing Marked Files...");
                Application.DoEvents();
                // ClearMarkedFiles runs on thMain, or inline.
                if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.ClearMarkedFiles()); thMain.Start(); }
                else { NGrestoreUI.ClearMarkedFiles(); }
            }
            else if (Manager.ENH_Status == "Clear Search Complete")
            {
                // Same teardown as Load(Event) Completed, with its own log line first.
                Manager.WriteLog("Clear Search Complete");
                Manager.ENH_Status = "";
                Manager.ENH_SubStatus = "";
                NGrestoreUI.AddStatus("");
                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 0;
                tsProgressBar.Enabled = false;
                Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                NGrestoreUI.swElapsed.Stop();
                Application.DoEvents();
                NGrestoreUI.EnableControls(true);
                Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
            }
            else if (Manager.ENH_Status == "Resume Restore")
            {
                // Under Resume Restore each sub-status starts one step: resetting marked files,
                // building the folder query, loading the tree, binding folders and grid, or
                // counting marked files.
                if (Manager.ENH_SubStatus == "Reset Marked Files")
                {
                    Manager.ENH_SubStatus = "Reseting Marked Files";
                    NGrestoreUI.AddStatus("Reset Marked Files...");
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;

                    Manager.CheckResMarkedFile = true;
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => ResetMarkedFiles()); thMain.Start(); }
                    else { ResetMarkedFiles(); }
                }
                else if (Manager.ENH_SubStatus == "BuildQuery Start")
                {
                    // BuildQuery_ForBindTree runs inline; Load Folders Start is not set here, so
                    // the tree load waits until that value is written.
                    Manager.ENH_SubStatus = "BuildQuery Started";
                    NGrestoreUI.AddStatus("Querying folders, Please wait...");
                    NGrestoreUI.BuildQuery_ForBindTree();
                }
                else if (Manager.ENH_SubStatus == "Load Folders Start")
                {
                    Manager.ENH_SubStatus = "Load Folders Started";
                    // This lambda does not set Bind Folders after Try_Binding_Tree, unlike the
                    // Load Grid step under Force Resume, so the Bind Folders step here needs that
                    // value written elsewhere.
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.Try_Binding_Tree()); thMain.Start(); }
                    else { NGrestoreUI.Try_Binding_Tree(); }
                }
                else if (Manager.ENH_SubStatus == "Bind Folders")
                {
                    Manager.ENH_SubStatus = "Binding Folders";
                    if (Manager.Folders_Count > 0)
                    {
                        NGrestoreUI.AddStatus("Binding #" + Manager.Folders_Count.ToString() + " folders, Please wait...");
                    }
                    NGrestoreUI.Bind_Folders();
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => NGrestoreUI.BindGrid_NEW(true)); thSub.Start(); }
                    else { NGrestoreUI.BindGrid_NEW(true); }
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "Get Files Count")
                {
                    Manager.ENH_SubStatus = "Getting Files Count";
                    // The marked-file count runs on thMain, or inline.
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.get_Marked_Count()); thMain.Start(); }
                    else { NGrestoreUI.get_Marked_Count(); }
                    Application.DoEvents();
                }
            }
            else if (Manager.ENH_Status == "BindGrid Complete")
            {
                // BindGrid Complete as a main status gets the same teardown as the other
                // completion states.
                Manager.ENH_Status = "";
                Manager.ENH_SubStatus = "";
                NGrestoreUI.AddStatus("");
                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 0;
                tsProgressBar.Enabled = false;
                Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                NGrestoreUI.swElapsed.Stop();
                Application.DoEvents();
                NGrestoreUI.EnableControls(true);
                Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
            }

            else if (Manager.ENH_Status == "Bind Grid")
            {
                // Mark Files only readies the UI (status text, stopwatch reset, marquee bar); it
                // starts no work, and the sub-status stays Marking Files until written again.
                if (Manager.ENH_SubStatus == "Mark Files")
                {
                    Manager.ENH_SubStatus = "Marking Files";
                    NGrestoreUI.AddStatus("Updating Files, Please wait...");
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "BindGrid")
                {
                    Manager.ENH_SubStatus = "BindingGrid";
                    // When Manager.UpdateInProgress is true the sub-status has already moved to
                    // BindingGrid, so this bind request is dropped, not retried on a later tick.
                    if (!Manager.UpdateInProgress)
                    {
                        // Manager.TVChecked is read inside the lambda, so its value is taken when
                        // the thread runs, not when the tick creates it.
                        if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => NGrestoreUI.BindGrid_NEW(Manager.TVChecked)); thSub.Start(); }
                        else { NGrestoreUI.BindGrid_NEW(Manager.TVChecked); }
                        Application.DoEvents();
                    }
                }
                else if (Manager.ENH_SubStatus == "Get Files Count")
                {
                    Manager.ENH_SubStatus = "Getting Files Count";
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.get_Marked_Count()); thMain.Start(); }
                    else { NGrestoreUI.get_Marked_Count(); }
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "Update SubFolders")
                {
                    Manager.ENH_SubStatus = "Updating SubFolders";
                    // NGRestoreUI.tnCurrentNode is read twice when the thread runs, once for the
                    // node and once for its Level, so both reflect that field at that moment, not
                    // at this tick.
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.CheckChildrenNew(NGRestoreUI.tnCurrentNode, Manager.TVChecked, NGRestoreUI.tnCurrentNode.Level)); thMain.Start(); }
                    else { NGrestoreUI.CheckChildrenNew(NGRestoreUI.tnCurrentNode, Manager.TVChecked, NGRestoreUI.tnCurrentNode.Level); }
                }

                else if (Manager.ENH_SubStatus == "BindGrid Complete")
                {
                    // BindGrid Complete as a sub-status under Bind Grid clears both strings, like
                    // the main-status form above.
                    Manager.ENH_Status = "";
                    Manager.ENH_SubStatus = "";
                    NGrestoreUI.AddStatus("");
                    tsProgressBar.Style = ProgressBarStyle.Continuous;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 0;
                    tsProgressBar.Enabled = false;
                    Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                    NGrestoreUI.swElapsed.Stop();
                    Application.DoEvents();
                    NGrestoreUI.EnableControls(true);
                    Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
                }
            }
            else if (Manager.ENH_Status == "GE-NextBatch")
            {
                // GE-NextBatch keeps its main status through both steps; NB-Start disables
                // controls and rebinds the grid with BindGrid_NEW(true).
                if (Manager.ENH_SubStatus == "NB-Start")
                {
                    Manager.ENH_SubStatus = "NB-Started";
                    NGrestoreUI.EnableControls(false);
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Application.DoEvents();
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => NGrestoreUI.BindGrid_NEW(true)); thSub.Start(); }
                    else { NGrestoreUI.BindGrid_NEW(true); }
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "NB-End")
                {
                    Manager.WriteLog("callng NB-End");
                    // NB-End clears only the sub-status, so ENH_Status stays GE-NextBatch and the
                    // log line reads "SW-STOP : S-GE-NextBatch; Ss-".
                    Manager.ENH_SubStatus = "";
                    NGrestoreUI.AddStatus("");
                    tsProgressBar.Style = ProgressBarStyle.Continuous;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 0;
                    tsProgressBar.Enabled = false;
                    Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                    NGrestoreUI.swElapsed.Stop();
                    Application.DoEvents();
                    NGrestoreUI.EnableControls(true);
                    Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
                }
            }
            else if (Manager.ENH_Status == "GRID-FILTER")
            {
                // Search From DB disables controls and runs SearchFile_InGrid on thSub, or inline;
                // Search Complete restores the UI.
                if (Manager.ENH_SubStatus == "Search From DB")
                {
                    Manager.ENH_SubStatus = "Searching From DB";
                    NGrestoreUI.EnableControls(false);
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Application.DoEvents();
                    if (!Manager.RUN_Via_SourceCode) { thSub = new Thread(() => NGrestoreUI.SearchFile_InGrid()); thSub.Start(); }
                    else { NGrestoreUI.SearchFile_InGrid(); }
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "Search Complete")
                {
                    Manager.ENH_Status = "";
                    Manager.ENH_SubStatus = "";
                    NGrestoreUI.AddStatus("");
                    tsProgressBar.Style = ProgressBarStyle.Continuous;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 0;
                    tsProgressBar.Enabled = false;
                    Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                    NGrestoreUI.swElapsed.Stop();
                    Application.DoEvents();
                    NGrestoreUI.EnableControls(true);
                    Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
                }
            }
            else if (Manager.ENH_Status == "Grid Events")
            {
                // GE-Start only readies the UI; the GE-Started test below then waits on the grid
                // flags.
                if (Manager.ENH_SubStatus == "GE-Start")
                {
                    Manager.ENH_SubStatus = "GE-Started";
                    NGrestoreUI.EnableControls(false);
                    NGrestoreUI.AddStatus("Updating Please wait...");
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "GE-End")
                {
                    Manager.WriteLog("callng GE-End");
                    Manager.ENH_Status = "";
                    Manager.ENH_SubStatus = "";
                    NGrestoreUI.AddStatus("");
                    tsProgressBar.Style = ProgressBarStyle.Continuous;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 0;
                    tsProgressBar.Enabled = false;
                    Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                    NGrestoreUI.swElapsed.Stop();
                    Application.DoEvents();
                    NGrestoreUI.EnableControls(true);
                    Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
                }
                else if (!Manager.Grid_ProcessA && !Manager.Grid_ProcessB && Manager.ENH_SubStatus == "GE-Started")
                {
                    // GE-getCount matches no branch, so the count is started once.
                    Manager.ENH_SubStatus = "GE-getCount";
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.get_Marked_Count()); thMain.Start(); }
                    else { NGrestoreUI.get_Marked_Count(); }
                    Application.DoEvents();
                }
            }
            else if (Manager.ENH_Status == "Grid Header Events")
            {
                // After GH-Start only readies the UI, GH-GetFilesCount is the step that starts the
                // marked-file count.
                if (Manager.ENH_SubStatus == "GH-Start")
                {
                    Manager.ENH_SubStatus = "GH-Started";
                    NGrestoreUI.EnableControls(false);
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Application.DoEvents();
                }
                else if (Manager.ENH_SubStatus == "GH-GetFilesCount")
                {
                    Manager.ENH_SubStatus = "GH-GettingFilesCount";
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.get_Marked_Count()); thMain.Start(); }
                    else { NGrestoreUI.get_Marked_Count(); }
                    Application.DoEvents();
                }
            }
            else if (Manager.ENH_Status == "Bind Treeview")
            {
                // Show_Search_Warning and Start_Search run inline on the UI thread.
                if (Manager.ENH_SubStatus == "Show warning")
                {
                    Manager.ENH_SubStatus = "Showing warning";
                    Show_Search_Warning();
                }
                else if (Manager.ENH_SubStatus == "Start_Search Start")
                {
                    Manager.ENH_SubStatus = "Start_Search Started";
                    NGrestoreUI.Start_Search();
                }
                else if (Manager.ENH_SubStatus == "Update_DB Start")
                {
                    // Bar and stopwatch are set before the sub-status is renamed and Update_DB is
                    // started on thMain, or inline.
                    tsProgressBar.Enabled = true;
                    NGrestoreUI.swElapsed.Reset();
                    NGrestoreUI.swElapsed.Start();
                    tsProgressBar.Style = ProgressBarStyle.Marquee;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 5;
                    Manager.ENH_SubStatus = "Update_DB Started";
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.Update_DB()); thMain.Start(); }
                    else { NGrestoreUI.Update_DB(); }
                }
                else if (Manager.ENH_SubStatus == "BuildQuery Start")
                {
                    // Unlike the Resume Restore branches of the same names, BuildQuery Start and
                    // Load Folders Start here leave ENH_SubStatus unchanged, so they run again on
                    // each tick until that value is written.
                    NGrestoreUI.AddStatus("Querying folders, Please wait...");
                    NGrestoreUI.BuildQuery_ForBindTree();
                }
                else if (Manager.ENH_SubStatus == "Load Folders Start")
                {
                    if (!Manager.RUN_Via_SourceCode) { thMain = new Thread(() => NGrestoreUI.Try_Binding_Tree()); thMain.Start(); }
                    else { NGrestoreUI.Try_Binding_Tree(); }
                }
                else if (Manager.ENH_SubStatus == "Bind Folders")
                {
                    // Bind Folders here binds only folders; no grid bind follows, unlike the other
                    // Bind Folders branches.
                    Manager.ENH_SubStatus = "Binding Folders";
                    if (Manager.Folders_Count > 0)
                    {
                        NGrestoreUI.AddStatus("Binding #" + Manager.Folders_Count.ToString() + " folders, Please wait...");
                    }
                    NGrestoreUI.Bind_Folders();
                }
                else if (Manager.ENH_SubStatus == "Show Controls")
                {
                    // Show Controls clears only the sub-status, so the main status stays Bind
                    // Treeview and the log reads "SW-STOP : S-Bind Treeview; Ss-".
                    Manager.ENH_SubStatus = "";
                    tsProgressBar.Style = ProgressBarStyle.Continuous;
                    tsProgressBar.Minimum = 0;
                    tsProgressBar.Maximum = 100;
                    tsProgressBar.Value = 0;
                    tsProgressBar.Enabled = false;
                    Manager.WriteLog("SW-STOP : S-" + Manager.ENH_Status + "; Ss-" + Manager.ENH_SubStatus);
                    NGrestoreUI.swElapsed.Stop();
                    NGrestoreUI.EnableControls(true);
                    Manager.WriteLog("-----------------------------------------------------------------------------------------------", 4);
                }
            }


            // Runs after every branch on each tick: the status label, INI values, dynamic inputs
            // and DB type label are refreshed whatever state was handled.
            toolStripStatusLabel1.Text = NGrestoreUI.Show_Status();
            ReadValuesFromINI();
            get_Dynamic_Inputs();
            Application.DoEvents();
            tsDBType.Text = NGrestoreUI.Show_DBType();

            // vStatus is the label text as shown before the completion checks below, which compare
            // it against localized prefixes.
            String vStatus = toolStripStatusLabel1.Text.Trim();
            // Elapsed time is the stopwatch plus Manager.RES_ElapsedTime; e.g. 00:01:30 on the
            // stopwatch and 00:30:00 carried over give 00:31:30 before formatting.
            String vTime = FormattedTimeFromMilliSecond(NGrestoreUI.swElapsed.Elapsed + Manager.RES_ElapsedTime);
            tsStatusTime.Text = getcultureText(langfile, "NGRestore", "tsStatusTime", "Elapsed") + ": " + vTime;

            // Either completion flag ends polling: the timer is disabled, the final status
            // replaces the label text, and the bar is shown full as 10 of 10.
            if ((Manager.RESTORE_COMPLETED || Manager.RESTORE_COMPLETED_WITH_ERRORS))
            {
                Manager.WriteLog("RESTORE_COMPLETED => " + Manager.RESTORE_COMPLETED);
                Manager.WriteLog("RESTORE_COMPLETED_WITH_ERRORS => " + Manager.RESTORE_COMPLETED_WITH_ERRORS);
                tmrProgress.Enabled = false;
                NGrestoreUI.AddStatus(Manager.Restore_Complete_Status.Trim());
                // shown now: the timer stops here, and the text read above may be from before the restore ended
                toolStripStatusLabel1.Text = NGrestoreUI.Show_Status();
                Manager.WriteLog("SW-STOP : " + Manager.Restore_Complete_Status);
                NGrestoreUI.swElapsed.Stop();

                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 10;
                tsProgressBar.Value = 10;
            }
            else if (vStatus.StartsWith(getcultureText(langfile, "NGRestore", "toolStripStatusLabel15", "Restore Complete")) || Manager.RESTORE_COMPLETED)
            {
                Manager.WriteLog("SW-STOP : Restore Complete");
                NGrestoreUI.swElapsed.Stop();

                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 10;
                tsProgressBar.Value = 10;

                tmrProgress.Enabled = false;
            }
            else if (vStatus.StartsWith(getcultureText(langfile, "NGRestore", "toolStripStatusLabel26", "Failed to connect to server")))
            {
                Manager.WriteLog("SW-STOP : Failed to connect to server");
                NGrestoreUI.swElapsed.Stop();

                tsProgressBar.Style = ProgressBarStyle.Continuous;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 10;
                tsProgressBar.Value = 10;
                tmrProgress.Enabled = false;
            }
        } // tmrProgress_Tick
    }
}
