/*
 * Loads the stored settings of one backup set into the schedule form's controls, which covers the
 * schedule, backup type, retention, purge, encryption, compression, splitting, locations and
 * scripts. SetAllControls first makes sure a set is selected and reads its type from
 * Global.objdtBackupSet. It then publishes the set's name to the image, Hyper-V or VMware globals,
 * and later name comparisons depend on those globals. SetScheduleCtls hands the stored values back
 * through ref locals, and the method maps each one onto a control. One of three branches (image
 * set, VMware set, all other sets) then decides which backup types, split options and schedule
 * controls stay enabled. The method ends by loading the pre and post batch scripts and calling
 * EditForm with bLoading held true; several later steps read control states that earlier steps
 * set, so the order of steps matters.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Win32.TaskScheduler;

using RBCommon;

using Delimon.Win32.IO;

using Task = Microsoft.Win32.TaskScheduler.Task;



namespace rClient
{
	public partial class frmBackupSchedule : System.Windows.Forms.Form
	{
        /// <summary>
        /// Runs as one pass guarded by an outer try. Any exception is logged and ends the pass, so
        /// controls set before the throw keep their new values and later ones keep their old ones.
        /// Most inputs come back from SetScheduleCtls in the ref locals declared below. The method
        /// also writes form fields (mCurrSetID, i_BUType, PurgeDel, bPurgeDelete,
        /// mcurFileSelection, stBackupLocation) and several Global members that other parts of the
        /// form read.
        /// </summary>
        private void SetAllControls()
        {
            try
            {
                // Both credentials are cleared before SetScheduleCtls fills them by ref. The
                // account choice below depends on both being empty, so a value left over from the
                // previously shown set would wrongly select the Windows account.
                WindowsUser = "";
                WindowsPass = "";

                // These locals only receive values. Each one is passed by ref to SetScheduleCtls,
                // which returns the stored settings in them, so the starting values matter only if
                // that call leaves a slot untouched.
                int rSIType = 0;
                // arrChkWeekly holds the monthly week-of-month flags, and only indexes 1 to 5 are
                // read, for first to fifth. arrChkDaily holds one flag per weekday, from index 0
                // for Sunday to 6 for Saturday.
                bool[] arrChkWeekly = new bool[6];
                bool[] arrChkDaily = new bool[7];
                DateTime dtStart = DateTime.Now;
                DateTime dtTime = DateTime.Now;
                DateTime backupdate = DateTime.Now;

                int tmpisetwindow = 0;
                int NoOfOnlineVer = 0;
                int optionFlag = 0;
                bool KLV = false;
                int LocalLocPurgeDataSrc = 0;
                int PurgeDataSource = 0;
                Int64 TmpSessionQuota = 0;
                int compLevel = 0;
                int tmpEnBackupFiles = 0;
                int RollFwdCnt = 0;
                int TmpNoOfVer = 0;
                string tmpTPath = "";
                Int64 drateRelMode = 0;
                int prebkupcmd = 0;
                bool hasTask = false;
                Int64 fileSelType = 0;
                Int64 tmpPurgeDel = 0;
                string stroute = "";
                string strSkipFreeSpace = "";
                string strProcName = "";
                string strVolumeLock = "";
                int KLVNOVer = 0;
                string NETType = "";
                string strDuration = "";
                bool keepspwdset = false;
                string strRank = "";
                int tmpIBackupwindow = 0;
                int fibThreshold = 0;
                int LocFIBThres = 0;
                int tmpLocNoOfOnlineVer = 0;
                string cloudBackupLocation = "";

                // optionFlag goes into SetScheduleCtls as 1, so it works as an input as well as an
                // output of that call.
                rSIType = 0;
                optionFlag = 1;

                // The chunk controls start hidden here. They are shown again only when splitting
                // turns out to be checked, either from the earlier state below or from the stored
                // threshold flag.
                lblChunkThresholdSize.Visible = false;
                txtChunkThreshold.Visible = false; 
                txtChunkThreshold.Enabled = true;
                lblChunkTo.Visible = false;
                lblChunkSize.Visible = false;
                txtChkSize.Visible = false;
                txtChkSize.Enabled = true;

                // When nothing is selected, the set list is filled from the database and the
                // startup set is preselected. If the list stays empty, SelectedValue is null,
                // Convert.ToInt32 returns 0 and mCurrSetID becomes 0.
                if (cmbBackupSet.SelectedIndex == -1)
                {
                    DBModule.EnumcboBackupSets(ref Global.objdtBackupSet, mCurrSetID, false);
                    if (Global.objdtBackupSet != null && Global.objdtBackupSet.Rows.Count > 0)
                    {
                        // DBModule.EnumcboBackupSets names the set list's columns SetID, SetName, PType (as frmRbclient binds them).
                        if (Global.intDBType == 1)
                            cmbBackupSet.ValueMember = "SetID";
                        else
                            cmbBackupSet.ValueMember = "SetID";

                        cmbBackupSet.DisplayMember = "SetName";
                        cmbBackupSet.DataSource = Global.objdtBackupSet;
                        cmbBackupSet.SelectedValue = Global.StartupSetID;
                    }

                    // SelectedValue holds the SetID because ValueMember was just set to "SetID".
                    // The conversion throws if a set ID does not fit an Int32, and the outer catch
                    // then logs it.
                    mCurrSetID = Convert.ToInt32(cmbBackupSet.SelectedValue);
                }
                else
                    mCurrSetID = Convert.ToInt32(cmbBackupSet.SelectedValue);

                // Global.BACKUPSET_TYPE is reset to 0 before the search, so a set with no matching
                // row, or a search that throws, counts as type 0. Type 0 takes none of the image,
                // Hyper-V or VMware paths below.
                if (Global.objdtBackupSet != null && Global.objdtBackupSet.Rows.Count > 0)
                {
                    string backupsettype = "";
                    string strColumnId = "SetID";                    
                    Global.BACKUPSET_TYPE = 0;

                    try
                    {
                        if (Global.intDBType != 1)
                            strColumnId = "SetID";

                        for (int j = 0; j < Global.objdtBackupSet.Rows.Count; j++)
                        {
                            // The first row whose SetID equals mCurrSetID and whose PType is not
                            // empty decides the type. A matching row with an empty PType does not
                            // stop the loop. Convert.ToInt16 throws OverflowException for IDs
                            // above 32767, and the inner catch only logs it.
                            if (mCurrSetID == Convert.ToInt16(Global.objdtBackupSet.Rows[j][strColumnId]))
                            {
                                backupsettype = Convert.ToString(Global.objdtBackupSet.Rows[j]["PType"]);
                                if (!string.IsNullOrEmpty(backupsettype))
                                {
                                    Global.BACKUPSET_TYPE = Convert.ToInt16(backupsettype);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog("Excp(SetAllControls) - " + ex.Message.ToString(), 0, 0);
                    }

                    // All three special-set names are cleared on every load, so a name kept from
                    // the previous set cannot match the new set in the case-insensitive name
                    // comparisons that decide the branches below.
                    Global.BackupSetNameBMR = "";
                    BMR.BackupSetNameBMR = "";
                    Global.BackupSetNameHyperV = "";
                    Global.BackupSetNameVMWare = "";
                    cbSplit.Enabled = true;

                    // Type 3 is the type whose name goes to BackupSetNameBMR and that gets the
                    // full image panel. Type 2 feeds BackupSetNameHyperV and type 1 feeds
                    // BackupSetNameVMWare. In every case the set's name is cmbBackupSet.Text.
                    if (Global.BACKUPSET_TYPE == 3)
                    {
                        Global.StartupSetName = cmbBackupSet.Text;
                        Global.BackupSetNameBMR = cmbBackupSet.Text;
                        BMR.BackupSetNameBMR = cmbBackupSet.Text;                        

                        // rbDrateRel and cbSplit still hold the state from before this load at
                        // this point, because the backup type and split flag are applied further
                        // down.
                        if (rbDrateRel.Checked)
                        {
                            // The image panel sits lower, at y=104 instead of y=69, while draterel
                            // is checked. The offset is 35 pixels, which makes room for the
                            // differential-mode row that draterel shows.
                            pnlFullImageBackupSettings.Location = new System.Drawing.Point(3, 104);
                        }
                        else
                        {
                            pnlFullImageBackupSettings.Location = new System.Drawing.Point(3, 69);
                        }

                        pnlFullImageBackupSettings.Visible = true;

                        if (cbSplit.Checked)
                        {
                            lblChunkThresholdSize.Visible = true;
                            txtChunkThreshold.Visible = true;                            
                            txtChunkThreshold.Enabled = true;
                            lblChunkTo.Visible = true;
                            lblChunkSize.Visible = true;
                            txtChkSize.Visible = true;
                            txtChkSize.Enabled = true;
                        }

                        // When splitting is on but a chunk field is empty or "0", the field gets a
                        // default: 1000 for the threshold and 250 for the chunk size. The same
                        // defaults are applied again near the end of the method, after the stored
                        // values have been written.
                        if (cbSplit.Checked)
                        {
                            if (txtChunkThreshold.Text.Trim() == "" || txtChunkThreshold.Text.Trim() == "0")
                            {
                                txtChunkThreshold.Text = "1000";
                                txtChunkThreshold.Focus();
                            }

                            if (txtChkSize.Text.Trim() == "" || txtChkSize.Text.Trim() == "0")
                            {
                                txtChkSize.Text = "250";
                            }
                        }
                    }
                    else if (Global.BACKUPSET_TYPE == 2)
                    {
                        Global.StartupSetName = cmbBackupSet.Text;
                        Global.BackupSetNameHyperV = cmbBackupSet.Text;
                    }
                    else if (Global.BACKUPSET_TYPE == 1)
                    {
                        Global.StartupSetName = cmbBackupSet.Text;
                        Global.BackupSetNameVMWare = cmbBackupSet.Text;
                    }
                }

                try
                {
                    // Failures while binding the window lists or reading C2DPath from the registry
                    // are swallowed, so the load continues with whatever those steps managed to
                    // set. C2DPath is read only while it is empty, so a value already loaded is
                    // kept.
                    BindBackupWindow();
                    BindServerWindow();
                    if (string.IsNullOrEmpty(Global.C2DPath))
                        Global.C2DPath = rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", "");
                }
                catch { }

                set_ecp_controls();

                // Both calls pass the same arguments. The only difference is the unnamed boolean:
                // true when the selected set's name equals BMR.BackupSetNameBMR, compared
                // case-insensitively. That name is set only for type 3 sets, above.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                    SetScheduleCtls(mCurrSetID,
                        ref rSIType,
                        ref arrChkWeekly,
                        ref arrChkDaily,
                        ref dtStart,
                        ref dtTime,
                        ref backupdate,
                        ref tmpisetwindow,
                        ref NoOfOnlineVer,
                        ref optionFlag,
                        ref KLV,							/* Keep One Live Version*/
                        ref LocalLocPurgeDataSrc,
                        ref PurgeDataSource,				/* Purge data source*/
                        ref TmpSessionQuota,
                        ref compLevel,						/* Compression level */
                        ref tmpEnBackupFiles,				/* Data compression/encryption */
                        ref RollFwdCnt,					/* No. of RollForward backup Sets*/
                        ref TmpNoOfVer,
                        ref drateRelMode,
                        ref prebkupcmd,
                        ref hasTask,
                        ref WindowsUser,
                        ref WindowsPass,
                        ref Flags,
                        ref fileSelType,					/* Option selection */
                        ref tmpPurgeDel,
                        ref NETReadyFlags,
                        ref stroute,
                        ref bPurge,
                        ref gSuspended,
                        true,
                        ref strSkipFreeSpace,
                        ref strProcName,
                        ref strVolumeLock,
                        ref KLVNOVer,
                        ref NETType,
                        ref strDuration,
                        ref keepspwdset,
                        ref strRank,
                        ref tmpIBackupwindow,
                        ref fibThreshold,
                        ref LocFIBThres,
                        ref tmpLocNoOfOnlineVer,
                        ref cloudBackupLocation);
                else
                    SetScheduleCtls(mCurrSetID,
                        ref rSIType,
                        ref arrChkWeekly,
                        ref arrChkDaily,
                        ref dtStart,
                        ref dtTime,
                        ref backupdate,
                        ref tmpisetwindow,
                        ref NoOfOnlineVer,
                        ref optionFlag,
                        ref KLV,							/* Keep One Live Version*/
                        ref LocalLocPurgeDataSrc,
                        ref PurgeDataSource,				/* Purge data source*/
                        ref TmpSessionQuota,
                        ref compLevel,						/* Compression level */
                        ref tmpEnBackupFiles,				/* Data compression/encryption */
                        ref RollFwdCnt,						/* No. of RollForward backup Sets*/
                        ref TmpNoOfVer,
                        ref drateRelMode,
                        ref prebkupcmd,
                        ref hasTask,
                        ref WindowsUser,
                        ref WindowsPass,
                        ref Flags,
                        ref fileSelType,					/* Option selection */
                        ref tmpPurgeDel,
                        ref NETReadyFlags,
                        ref stroute,
                        ref bPurge,
                        ref gSuspended,
                        false,
                        ref strSkipFreeSpace,
                        ref strProcName,
                        ref strVolumeLock,
                        ref KLVNOVer,
                        ref NETType,
                        ref strDuration,
                        ref keepspwdset,
                        ref strRank,
                        ref tmpIBackupwindow,
                        ref fibThreshold,
                        ref LocFIBThres,
                        ref tmpLocNoOfOnlineVer,
                        ref cloudBackupLocation);

                // With no stored user and no stored password, the set runs under the local system
                // account. If either value is present, the Windows account option is chosen.
                if (string.IsNullOrEmpty(WindowsUser) && string.IsNullOrEmpty(WindowsPass))
                    rbLocalSystemAccount.Checked = true;
                else
                    rbWindowsAccount.Checked = true;

                // The window values are copied into globals before the attempt and terminate
                // combos are set from the same locals further down.
                Global.iBackupwindow = tmpIBackupwindow;
                Global.isetwindow = tmpisetwindow;

                // Whatever the set type, fibThreshold == 1 checks split and any other value clears
                // it. The flag is applied again at the next step and once more in the image-set
                // branch.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    if (fibThreshold == 1)
                    {
                        cbSplit.Checked = true;
                    }
                    else
                        cbSplit.Checked = false;
                }
                else
                {
                    if (fibThreshold == 1)
                        cbSplit.Checked = true;
                    else
                        cbSplit.Checked = false;
                }

                // Only showing is done here. Hiding is left to the reset at the top of the method
                // and to the image-set prompt, so the chunk controls are visible exactly when
                // split was checked at some step of this pass.
                if (cbSplit.Checked)
                {
                    lblChunkThresholdSize.Visible = true;
                    txtChunkThreshold.Visible = true;                    
                    lblChunkSize.Visible = true;
                    txtChkSize.Visible = true;
                    lblChunkTo.Visible = true;
                }                

                // The stored threshold replaces any default written earlier, so a stored 0 shows
                // as "0" until the final default step turns it into "1000" while split is checked.
                txtChunkThreshold.Text = LocFIBThres.ToString();

                if (fibThreshold == 1)
                    cbSplit.Checked = true;
                else
                    cbSplit.Checked = false;

                // The chunk-size box shows the last ref value that SetScheduleCtls returns,
                // tmpLocNoOfOnlineVer.
                txtChkSize.Text = tmpLocNoOfOnlineVer.ToString();

                // The test is an exact string match, so only the text "True" marks the set as
                // suspended. A suspended set has all five settings panels disabled, which leaves
                // only the suspend toggle usable.
                if (gSuspended == "True")
                {
                    tsSuspendBackupSet.Checked = true;                    
                    ecpBackupLocations.Enabled = false;
                    ecpBackupType.Enabled = false;
                    ecpSchedule.Enabled = false;
                    ecpSettings.Enabled = false;
                    ecpPurgeRetention.Enabled = false;
                }
                else
                {
                    tsSuspendBackupSet.Checked = false;                    
                    ecpBackupLocations.Enabled = true;
                    ecpBackupType.Enabled = true;
                    ecpSchedule.Enabled = true;
                    ecpSettings.Enabled = true;
                    ecpPurgeRetention.Enabled = true;
                }

                // getBackupLoc tests one location code against the route string: 1 drives
                // chkServer, 2 chkLocal, 3 the cloud flag and 4 chkC2D. Global.bServerTransfer
                // mirrors the server box after the load.
                chkServer.Checked = getBackupLoc(stroute, 1);
                if (chkServer.Checked)
                {
                    chkServer.Enabled = true;
                    Global.bServerTransfer = true;
                }
                else
                    Global.bServerTransfer = false;

                // The local box reflects the stored route only when local transfer is turned on
                // and a mirror path exists. Otherwise it is cleared and disabled, whatever the
                // route says.
                if (Global.bLocalTransfer && Global.LocalMirrorPath != "")
                {
                    chkLocal.Enabled = true;
                    chkLocal.Checked = getBackupLoc(stroute, 2);
                }
                else
                {
                    chkLocal.Enabled = false;
                    chkLocal.Checked = false;
                }

                // A single character of LockFeature is copied into Global.bDisableCloudService. It
                // is taken from position 28 when the string has 30 characters, and from position
                // 36 for any other length, so any other non-empty length needs at least 37
                // characters for Substring to succeed.
                if (Preferences.LockFeature != "")
                {
                    if (Preferences.LockFeature.Length == 30)
                        Global.bDisableCloudService = Preferences.LockFeature.Substring(28, 1);
                    else
                        Global.bDisableCloudService = Preferences.LockFeature.Substring(36, 1);
                }

                // chkC2D.Enabled still holds its state from before this load here, because it is
                // set to true only later. A stored copy-to-disk route therefore locks the server
                // box only when C2D was already enabled.
                chkC2D.Checked = getBackupLoc(stroute, 4);
                if (chkC2D.Checked && chkC2D.Enabled)
                {
                    chkServer.Enabled = false;
                    Global.bCopy2Disk = true;
                }
                else
                    Global.bCopy2Disk = false;

                // btaskLoading is true only while the task status text is fetched. Because hasTask
                // is set just before the test, the label is filled from Common.GetTaskStatus on
                // every load, and intTaskStatus receives the status by ref.
                btaskLoading = true;
                hasTask = true;

                #region Get Current Backup Task Status
                if (hasTask)
                {
                    lblTaskStatus.Text = "Status: " + Common.GetTaskStatus(getSetName(), ref intTaskStatus);
                }
                else
                {
                    lblTaskStatus.Text = "";
                }
                #endregion

                btaskLoading = false;

                int myType = GetSetType(mCurrSetID);
                // A stored type of 0 is shown as incremental. Types 1 to 4 map to incremental,
                // differential, full and draterel; anything else also falls back to incremental.
                if (myType == 0) myType = 1;
                switch (myType)
                {
                    case 1: rbIncremental.Checked = true; break;
                    case 2: rbDifferential.Checked = true; break;
                    case 3: rbFull.Checked = true; break;
                    case 4: rbDrateRel.Checked = true; break;
                    default: rbIncremental.Checked = true; break;
                }

                // The differential-mode toggle is visible only for draterel. The test below hides
                // it again for image, Hyper-V and VMware sets.
                if (rbDrateRel.Checked)
                {
                    lblDifferentialMode.Visible = true;
                    tsDifferentialMode.Visible = true;
                }
                else
                {
                    lblDifferentialMode.Visible = false;
                    tsDifferentialMode.Visible = false;
                }

                // For image, Hyper-V and VMware sets, differential mode is hidden again even after
                // draterel showed it above, and the roll-forward threshold option is locked.
                if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower() ||
                    cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower() ||
                    cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                    {
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }

                // i_BUType keeps the normalized type, so a stored 0 or an unknown value is kept as
                // 1.
                i_BUType = myType;

                // Start time and C2D begin enabled for every schedule type. Only the On Demand
                // case turns them off again.
                cmbStartTime.Enabled = true;
                chkC2D.Enabled = true;

                // This first pass over the schedule type shows or hides the date and NET Ready
                // controls and loads the weekday and week flags. It also replaces a one-time
                // schedule whose date has passed with type 4 before the radio buttons are chosen
                // below.
                switch (rSIType)
                {
                    case 0:					/* Daily */
                        lblDate.Visible = false;
                        dtpDate.Visible = false;
                        break;

                    case 1:					/* Weekly */
                        lblDate.Visible = false;
                        dtpDate.Visible = false;

                        chkSunday.Checked = arrChkDaily[0];
                        chkSunday.Enabled = true;
                        chkMonday.Checked = arrChkDaily[1];
                        chkMonday.Enabled = true;
                        chkTuesday.Checked = arrChkDaily[2];
                        chkTuesday.Enabled = true;
                        chkWednesday.Checked = arrChkDaily[3];
                        chkWednesday.Enabled = true;
                        chkThursday.Checked = arrChkDaily[4];
                        chkThursday.Enabled = true;
                        chkFriday.Checked = arrChkDaily[5];
                        chkFriday.Enabled = true;
                        chkSaturday.Checked = arrChkDaily[6];
                        chkSaturday.Enabled = true;

                        cmbStartTime.Enabled = true;

                        if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                        break;

                    case 2:					/* Monthly */
                        lblDate.Visible = false;
                        dtpDate.Visible = false;

                        chkEvery.Checked = false;
                        ChkFirst.Checked = arrChkWeekly[1];
                        chkSecond.Checked = arrChkWeekly[2];
                        chkThird.Checked = arrChkWeekly[3];
                        chkFourth.Checked = arrChkWeekly[4];
                        chkFifth.Checked = arrChkWeekly[5];

                        chkSunday.Checked = arrChkDaily[0];
                        chkMonday.Checked = arrChkDaily[1];
                        chkTuesday.Checked = arrChkDaily[2];
                        chkWednesday.Checked = arrChkDaily[3];
                        chkThursday.Checked = arrChkDaily[4];
                        chkFriday.Checked = arrChkDaily[5];
                        chkSaturday.Checked = arrChkDaily[6];

                        cmbStartTime.Enabled = true;

                        if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                        break;

                    case 3:					/* One time backup */
                        dtpDate.Visible = true;

                        // Example: a one-time start dated yesterday hides the date picker and sets
                        // rSIType to 4. The set then opens as On Demand, and the later switches
                        // and the final date step see type 4 as well.
                        if ((dtStart.Date < DateTime.Now.Date))
                        {
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            rSIType = 4;
                        }

                        cmbStartTime.Enabled = true;
                        if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                        dtpDate.Value = dtStart;
                        break;

                    case 4:					/* On Demand */
                        cmbStartTime.Enabled = false;
                        chkC2D.Enabled = false;
                        break;

                    case 5:					/* NET Ready */
                        lblDate.Visible = false;
                        dtpDate.Visible = false;
                        cmbNETReadyAction.Visible = true;
                        lblAction.Visible = true;

                        // The second character of NETReadyFlags is the action's index in
                        // cmbNETReadyAction. For example, "12" selects index 2. The string needs
                        // at least two characters here, or Substring throws and the outer catch
                        // ends the load.
                        cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
                        break;

                    default:
                        lblDate.Visible = false;
                        dtpDate.Visible = false;
                        break;
                }

                // A stored version count of 0 selects the roll-forward threshold mode, and a
                // roll-forward count of 0 in that mode shows "Unlimited" with a threshold of "0".
                // Any non-zero version count selects the threshold-size combo instead and resets
                // both roll-forward boxes to "10".
                if (TmpNoOfVer == 0)
                {
                    rbRollFwdThreshold.Checked = true;
                    txtRollFwd.Enabled = true;
                    txtRollFwdThreshold.Enabled = true;
                    cmbThresholdSize.Enabled = false;
                    if (RollFwdCnt == 0)
                    {
                        txtRollFwd.Text = "Unlimited";
                        txtRollFwdThreshold.Text = "0";
                    }
                    else
                    {
                        txtRollFwd.Text = RollFwdCnt.ToString();
                        txtRollFwdThreshold.Text = RollFwdCnt.ToString();
                    }

                    cmbThresholdSize.SelectedIndex = -1;
                }
                else
                {
                    rbRollFwdThreshold.Checked = false;
                    cmbThresholdSize.Enabled = true;
                    txtRollFwd.Enabled = false;
                    txtRollFwdThreshold.Enabled = false;
                    // If no item's text equals TmpNoOfVer, the value is appended and the search
                    // runs again so the new item gets selected. For example, with items "5" and
                    // "10" and a stored 7, the list gains "7" and selects it. The loop ends only
                    // once an item is selected.
                    cmbThresholdSize.SelectedIndex = -1;
                    // TmpNoOfVer is added as an int, and its ToString matches the comparison
                    // string, so the second pass always finds the new item. If several items
                    // match, the last one is the one selected.
                    while (true)
                    {
                        for (int i = 0; i < cmbThresholdSize.Items.Count; i++)
                        {
                            if (cmbThresholdSize.Items[i].ToString() == TmpNoOfVer.ToString())
                            {
                                cmbThresholdSize.SelectedIndex = i;
                            }
                        }

                        if (cmbThresholdSize.SelectedIndex == -1)
                        {
                            cmbThresholdSize.Items.Add(TmpNoOfVer);
                            continue;
                        }

                        break;
                    }

                    txtRollFwd.Text = "10";
                    txtRollFwdThreshold.Text = "10";
                }


                // Only a mode of exactly 1 turns on differential mode. Every other value leaves it
                // off.
                if (drateRelMode == 1)
                {
                    tsDifferentialMode.Checked = true;
                }
                else
                    tsDifferentialMode.Checked = false;

                // prebkupcmd 1 means log off and 2 means shut down. Any other value, including 0,
                // leaves both boxes cleared, so the two never end up checked together.
                switch (prebkupcmd)
                {
                    case 0:
                        cbLogoff.Checked = false;
                        cbShutdown.Checked = false;
                        break;

                    case 1:
                        cbLogoff.Checked = true;
                        cbShutdown.Checked = false;
                        break;

                    case 2:
                        cbLogoff.Checked = false;
                        cbShutdown.Checked = true;
                        break;

                    default:
                        cbLogoff.Checked = false;
                        cbShutdown.Checked = false;
                        break;
                }

                // The temp path defaults to the DrateRel folder under Preferences.PatchRefPath.
                if (tmpTPath != "")
                    txtTempPatch.Text = tmpTPath;
                else
                    txtTempPatch.Text = Common.AppendBS(Preferences.PatchRefPath) + "DrateRel";

                // Each frequency radio button is set between skipclick = true and skipclick =
                // false, so the flag is true only while the button changes. Because rSIType may
                // already be 4 here, a past one-time schedule selects On Demand.
                switch (rSIType)
                {
                    case 0:
                        skipclick = true;
                        rbDaily.Checked = true;
                        skipclick = false;
                        break;

                    case 1:
                        skipclick = true;
                        rbWeekly.Checked = true;
                        skipclick = false;
                        break;

                    case 2:
                        skipclick = true;
                        rbMonthly.Checked = true;
                        skipclick = false;
                        break;

                    case 3:
                        skipclick = true;
                        rbOnceOnly.Checked = true;
                        skipclick = false;
                        break;

                    case 4:
                        skipclick = true;
                        rbOndemand.Checked = true;
                        skipclick = false;
                        break;

                    case 5:
                        skipclick = true;
                        rbNetReady.Checked = true;
                        skipclick = false;
                        break;

                    default:
                        skipclick = true;
                        rbDaily.Checked = true;
                        skipclick = false;
                        break;
                }

                // The start time is matched as the "HH:mm" text of dtTime. For example, 14:30
                // selects the item "14:30". If no item matches, the first item is selected.
                for (int i = 0; i < cmbStartTime.Items.Count; i++)
                {
                    if (cmbStartTime.Items[i].ToString() == dtTime.ToString("HH:mm"))
                    {
                        cmbStartTime.SelectedIndex = i;
                        break;
                    }
                }

                if (cmbStartTime.SelectedIndex == -1) cmbStartTime.SelectedIndex = 0;

                // BindServerTime fills cmbServer before it is searched. The server combo uses the
                // same stored time and the same fallback to its first item.
                BindServerTime();

                for (int i = 0; i < cmbServer.Items.Count; i++)
                {
                    if (cmbServer.Items[i].ToString() == dtTime.ToString("HH:mm"))
                    {
                        cmbServer.SelectedIndex = i;
                        break;
                    }
                }

                if (cmbServer.SelectedIndex == -1) cmbServer.SelectedIndex = 0;

                // Fonts and enabled states are reset to their normal look first. The following
                // steps make the attempt and terminate windows bold and enabled only when a limit
                // is stored.
                cbbackupwindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbBackupWindow.Enabled = false;
                cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbAttemptWindow.Enabled = false;
                cbdndsettings.Font = colors.FONT_LABEL_SCH_NORMAL;

                cbbackupwindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbAttemptWindow.Visible = true;
                lblattemptnotes.Visible = true;
                // The combo runs from index 0 to 23, so the stored value maps as 23 minus the
                // value. A value of 0 gives index 23, which counts as no limit and leaves the box
                // unchecked; a value of 5 gives index 18 and checks it. A value outside 0 to 23
                // gives an index out of range, which throws and ends the load in the outer catch.
                cmbAttemptWindow.SelectedIndex = 23 - tmpisetwindow;

                if (cmbAttemptWindow.SelectedIndex != 23)
                {
                    cbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                    cbAttemptWindow.Checked = true;
                }
                else
                    cbAttemptWindow.Checked = false;

                cmbBackupWindow.Visible = true;
                lblterminatewindow.Visible = true;
                // The terminate window uses the same 23-minus mapping and the same rule that index
                // 23 means no limit.
                cmbBackupWindow.SelectedIndex = 23 - tmpIBackupwindow;

                if (cmbBackupWindow.SelectedIndex != 23)
                {
                    cbbackupwindow.Font = colors.FONT_LABEL_SCH_BOLD;
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                    cbbackupwindow.Checked = true;
                }
                else
                    cbbackupwindow.Checked = false;

                try
                {
                    // Looks for a pause schedule with a positive frequency for
                    // Global.SchedulestartupsetID, not for mCurrSetID. A match checks the
                    // do-not-disturb box and clears the terminate-window box, and the enable step
                    // below then disables that combo.
                    string sqlqry = "Select * From [PauseSchedule] Where [Frequency] > 0 AND  [SetNameID] = " + Global.SchedulestartupsetID + "";

                    DataTable dt = new DataTable();
                    dt = objDB.get_Data(sqlqry);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        cbdndsettings.Font = colors.FONT_LABEL_SCH_BOLD;
                        cbbackupwindow.Checked = false;
                        cbdndsettings.Checked = true;
                        pBoxSettings.Visible = true;
                    }
                    else
                    {
                        cbdndsettings.Checked = false;
                        pBoxSettings.Visible = false;
                    }
                }
                catch (Exception)
                {

                }

                try
                {
                    INIFile objinistr = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                    // Each note shows the text of its "not set" key when the combo shows
                    // "Unlimited"; otherwise it shows the text of its "set" key followed by
                    // sattmptwindow or sbackupwindow. The texts come from the culture INI file,
                    // with English fallbacks. Any failure here only skips the notes.
                    lblattemptnotes.Text = cmbAttemptWindow.SelectedItem.ToString() == "Unlimited" ? "(" + objinistr.IniReadValue("frmschedulepausesettings", "lblattemptnotes1", "Connection retry not set") + ")" : "(" + objinistr.IniReadValue("frmschedulepausesettings", "lblattemptnotes", "Connection retry set to") + " " + sattmptwindow + ")";

                    lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + objinistr.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")" : "(" + objinistr.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + " " + sbackupwindow + ")";
                }
                catch { }

                // Enabled state and font are taken from the checkbox as the pause-schedule check
                // left it, not from the combo index alone.
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                // The purge-days text is written first. When purging by age turns out to be off,
                // the else branch below overwrites it with "0".
                txtPurgeDays.Text = PurgeDataSource.ToString();                

                if (Common.IsNumeric(KLVNOVer.ToString()))
                    txtKLVersioning.Text = KLVNOVer.ToString();
                else
                    txtKLVersioning.Text = "0";

                Global.sRepeatTaskevery = NETType;
                Global.sForadurationof = strDuration;
                Global.bStopAllrunningtasks = keepspwdset;
                Global.sStoptaskifitrunslongerthan = strRank;
                // A stored count of 0 means no limit on sets kept online and is shown as
                // "Unlimited".
                txtNoOfBackupSetstoKeepOnline.Text = NoOfOnlineVer.ToString();

                if (NoOfOnlineVer == 0)
                    txtNoOfBackupSetstoKeepOnline.Text = "Unlimited";

                // A positive age in days selects purge by age and disables the keep-online count.
                // A value of 0 or less selects the keep-online count and shows the age as 0. The
                // days box stays enabled in both modes.
                if (PurgeDataSource > 0)
                {
                    rbPurgeFilesolderthan.Checked = true;
                    rbNumberOfBackupSetstoKeepOnline.Checked = false;
                    txtPurgeDays.Enabled = true;
                    lblDays.Enabled = true;
                    lblNumberOfBackupSetstoKeepOnline.Enabled = false;
                    txtNoOfBackupSetstoKeepOnline.Enabled = false;
                    txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = false;
                }
                else
                {
                    rbNumberOfBackupSetstoKeepOnline.Checked = true;
                    rbPurgeFilesolderthan.Checked = false;
                    txtPurgeDays.Text = "0";
                    txtPurgeDays.Enabled = true;
                    lblDays.Enabled = true;
                    lblNumberOfBackupSetstoKeepOnline.Enabled = true;
                    txtNoOfBackupSetstoKeepOnline.Enabled = true;
                    txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = true;
                }

                // Keep-last-version decides whether the version box can be edited. The per-culture
                // cases differ only in font and by a pixel or so of position and width; a culture
                // not listed keeps the label's current layout.
                chkKLVofFilesOnline.Checked = KLV;
                if (!chkKLVofFilesOnline.Checked)
                {
                    txtKLVersioning.Enabled = false;
                    txtKLVersioning.Font = colors.FONT_LABEL_NORMAL;
                    lblKLVersioning.Font = colors.FONT_LABEL_NORMAL;
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblKLVersioning.Location = new System.Drawing.Point(339, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "French (Canadian)":
                            lblKLVersioning.Location = new System.Drawing.Point(433, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(106, 15);
                            break;
                        case "German":
                            lblKLVersioning.Location = new System.Drawing.Point(462, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(101, 15);
                            break;
                        case "Hungarian":
                            lblKLVersioning.Location = new System.Drawing.Point(480, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(58, 15);
                            break;
                        case "Italian":
                            lblKLVersioning.Location = new System.Drawing.Point(481, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "Portuguese":
                            lblKLVersioning.Location = new System.Drawing.Point(485, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(78, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblKLVersioning.Location = new System.Drawing.Point(490, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(94, 15);
                            break;
                        case "Swedish":
                            lblKLVersioning.Location = new System.Drawing.Point(459, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                    }
                }
                else
                {
                    txtKLVersioning.Enabled = true;
                    txtKLVersioning.Font = colors.FONT_LABEL_SCH_NORMAL;
                    lblKLVersioning.Font = colors.FONT_LABEL_SCH_NORMAL;
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblKLVersioning.Location = new System.Drawing.Point(339, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15); 
                            break;
                        case "French (Canadian)":
                            lblKLVersioning.Location = new System.Drawing.Point(434, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(111, 15);
                            break;
                        case "German":
                            lblKLVersioning.Location = new System.Drawing.Point(461, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(102, 15);
                            break;
                        case "Hungarian":
                            lblKLVersioning.Location = new System.Drawing.Point(480, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(59, 15);
                            break;
                        case "Italian":
                            lblKLVersioning.Location = new System.Drawing.Point(481, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "Portuguese":
                            lblKLVersioning.Location = new System.Drawing.Point(484, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(79, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblKLVersioning.Location = new System.Drawing.Point(489, 90); 
                            lblKLVersioning.Size = new System.Drawing.Size(95, 15);
                            break;
                        case "Swedish":
                            lblKLVersioning.Location = new System.Drawing.Point(459, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                    }
                }

                // A version count of 0 is shown as 1.
                if (txtKLVersioning.Text.Trim() == "0") txtKLVersioning.Text = "1";

                // Any non-zero purge-if-deleted value checks the toggle, sets bPurgeDelete and
                // colours the label with the error colour. The raw value is kept in PurgeDel.
                PurgeDel = tmpPurgeDel;
                bPurgeDelete = false;
                if (tmpPurgeDel == 0)
                {
                    lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    tsPurgeIfDeleted.Checked = false;
                }
                else
                {
                    bPurgeDelete = true;
                    tsPurgeIfDeleted.Checked = true;
                    lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_ERROR;
                }

                // The text shows "Unlimited" for 0 or the number followed by " Mb". Tag keeps the
                // raw number in both cases, so the quota can be read back without parsing the
                // text. For example, 500 shows "500 Mb" with Tag 500.
                if (TmpSessionQuota == 0)
                {
                    txtSessionQuota.Text = "Unlimited";
                    txtSessionQuota.Tag = TmpSessionQuota;
                }
                else
                {
                    txtSessionQuota.Text = TmpSessionQuota + " Mb";
                    txtSessionQuota.Tag = TmpSessionQuota;
                }

                // Encryption shows as on for the stored values 1 and 10, and as off for every
                // other value.
                if (tmpEnBackupFiles == 1) tsEncryption.Checked = true;
                else if (tmpEnBackupFiles == 10) tsEncryption.Checked = true; else tsEncryption.Checked = false;
                cmbEncryptionMethod.SelectedValue = Preferences.EncryptMethod;   // the method of the key, as Preferences' Apply sets it in every schedule

                // Only the levels 0, 3, 6 and 9 are recognised, and they map to indexes 0 to 3.
                // For example, 6 selects index 2, while any other level, such as 5, falls back to
                // index 0.
                switch (compLevel)
                {
                    case 0: cmbCompressionLevel.SelectedIndex = 0; break;
                    case 3: cmbCompressionLevel.SelectedIndex = 1; break;
                    case 6: cmbCompressionLevel.SelectedIndex = 2; break;
                    case 9: cmbCompressionLevel.SelectedIndex = 3; break;
                    default: cmbCompressionLevel.SelectedIndex = 0; break;
                }

                if (Global.intRetail == 1) tmpEnBackupFiles = 1;

                // File-selection types 1 to 3 select the same combo index, and anything else
                // selects 0. mcurFileSelection records the index that was applied.
                if (fileSelType == 1)
                {
                    cmbFileSelection.SelectedIndex = 1;
                    mcurFileSelection = 1;
                }
                else if (fileSelType == 2)
                {
                    cmbFileSelection.SelectedIndex = 2;
                    mcurFileSelection = 2;
                }
                else if (fileSelType == 3)
                {
                    cmbFileSelection.SelectedIndex = 3;
                    mcurFileSelection = 3;
                }
                else
                {
                    cmbFileSelection.SelectedIndex = 0;
                    mcurFileSelection = 0;
                }

                // The date set here does not last. The final step sets the picker to
                // Global.setDate for one-time schedules and to today for all others.
                dtpDate.Value = dtStart;

                // The first character of NETReadyFlags says whether NET Ready is active, and the
                // second is the action index. For example, "13" shows the action combo and selects
                // index 3, while "0" hides it. An empty string leaves the controls as they were.
                if (NETReadyFlags != "")
                {
                    int NetReadyType = Convert.ToInt16(NETReadyFlags.Substring(0, 1));
                    if (NetReadyType == 1)
                    {
                        cmbNETReadyAction.Visible = true;
                        lblAction.Visible = true;
                        cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
                    }
                    else
                    {
                        cmbNETReadyAction.Visible = false;
                        lblAction.Visible = false;
                    }
                }
                // Server only selects purge option 0 and local only selects option 1, and both
                // lock the combo. Both or neither select option 0 and leave it editable. Later
                // steps may replace the selection with the stored bPurge text, but they do not
                // change the enabled state set here.
                if (chkServer.Checked && !chkLocal.Checked)
                {
                    cmbpurge.SelectedIndex = 0;
                    cmbpurge.Enabled = false;
                }
                else if (!chkServer.Checked && chkLocal.Checked)
                {
                    cmbpurge.SelectedIndex = 1;
                    cmbpurge.Enabled = false;
                }
                else
                {
                    cmbpurge.SelectedIndex = 0;
                    cmbpurge.Enabled = true;
                }

                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {

                    try
                    {
                        // A stored purge text is applied by setting Text. Any error while doing so
                        // is swallowed, leaving the selection made above.
                        if (string.IsNullOrEmpty(bPurge))
                            cmbpurge.SelectedIndex = 0;
                        else
                            cmbpurge.Text = bPurge;
                    }
                    catch { }

                    pnlFullImageBackupSettings.Visible = true;

                    // set_ecp_controls runs a second time for image sets, here after the image
                    // panel has been made visible.
                    set_ecp_controls();

                    // An empty skip-free-space value defaults to checked. Otherwise only the exact
                    // text "Dynamic" checks it.
                    if (strSkipFreeSpace.Trim() != "")
                    {
                        if (strSkipFreeSpace == "Dynamic")
                            chkSkipFreeSpace.Checked = true;
                        else
                            chkSkipFreeSpace.Checked = false;
                    }
                    else
                        chkSkipFreeSpace.Checked = true;

                    // Only the exact text "Offline" checks volume lock, and an empty value leaves
                    // it unchecked.
                    if (strVolumeLock.Trim() != "")
                    {
                        if (strVolumeLock == "Offline")
                            chkVolumelockonbackup.Checked = true;
                        else
                            chkVolumelockonbackup.Checked = false;
                    }
                    else
                        chkVolumelockonbackup.Checked = false;

                    #region Chunking Threshold Settings

                    // The stored threshold and split flag are applied once more here. This undoes
                    // any defaults set earlier, so the prompt below sees the stored state.
                    txtChunkThreshold.Text = LocFIBThres.ToString();
                    if (fibThreshold == 1)
                        cbSplit.Checked = true;
                    else
                        cbSplit.Checked = false;

                    // An image set that sends to the server without splitting asks the user,
                    // during the load, to turn on chunking. OK turns split on and shows the chunk
                    // fields. Cancel hides them and leaves split off. The prompt is logged first.
                    if (!cbSplit.Checked && chkServer.Checked)
                    {
                        Logs.WriteLog("FIB Prompt(SAC)", 0, 0);
                        DialogResult res = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"),
                            objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"),
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1);

                        if (res == DialogResult.OK)
                        {
                            cbSplit.Checked = true;
                            lblChunkThresholdSize.Visible = true;
                            txtChunkThreshold.Visible = true;
                            txtChunkThreshold.Enabled = true;
                            lblChunkTo.Visible = true;
                            lblChunkSize.Visible = true;
                            txtChkSize.Visible = true;
                            txtChkSize.Enabled = true;
                        }
                        else
                        {
                            lblChunkThresholdSize.Visible = false;
                            txtChunkThreshold.Visible = false;
                            txtChunkThreshold.Enabled = true;
                            lblChunkTo.Visible = false;
                            lblChunkSize.Visible = false;
                            txtChkSize.Visible = false;
                            txtChkSize.Enabled = true;
                        }
                    }

                    #endregion

                    // For an empty purge text, index 0 is selected.
                    if (bPurge != "")
                        cmbpurge.Text = bPurge;
                    else
                        cmbpurge.SelectedIndex = 0;

                }
                else
                {
                    if (bPurge != "")
                        cmbpurge.Text = bPurge;
                    else
                        cmbpurge.SelectedIndex = 0;

                    pnlFullImageBackupSettings.Visible = false;

                }

                // The FIB location button starts hidden. Only the image-set branch below shows and
                // enables it.
                chkC2D.Visible = true;

                btnFIBLocation.Visible = false;

                // From here one of three branches sets which options may be used: image sets,
                // VMware sets, or every other set. Each branch repeats the schedule switch,
                // because the backup-type rules above may have changed the enabled controls.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    // Image sets cannot use NET Ready, incremental or differential, so those three
                    // options are cleared and disabled.
                    rbNetReady.Checked = false;
                    rbNetReady.Enabled = false;
                    rbIncremental.Checked = false;
                    rbDifferential.Checked = false;
                    rbIncremental.Enabled = false;
                    rbDifferential.Enabled = false;
                    cbSplit.Enabled = true;

                    // The draterel extras are shown here, but when the name matches one of the
                    // special-set globals the next step hides them again and disables the
                    // roll-forward option.
                    if (rbDrateRel.Checked)
                    {
                        lblDifferentialMode.Visible = true;
                        tsDifferentialMode.Visible = true;

                        rbRollFwdThreshold.Enabled = true;
                        if (rbRollFwdThreshold.Checked)
                        {
                            txtRollFwd.Enabled = true;
                            txtRollFwdThreshold.Enabled = true;
                        }
                        else
                        {
                            txtRollFwd.Enabled = false;
                            txtRollFwdThreshold.Enabled = false;
                        }
                    }

                    // For this set, draterel forces split on and locks it. Other backup types
                    // leave split editable.
                    if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
                    {
                        // Example: with draterel checked, split is forced on and locked even if
                        // the stored flag was 0. With any other type, split keeps the stored or
                        // prompted value and can be changed.
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblFIBLocation.Font = colors.FONT_LABEL_SCH_BOLD;
                        btnFIBLocation.Text = "";
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }

                    // The differential-mode label is bold when the toggle is on. The roll-forward
                    // option is bold only while it is enabled, so a locked option looks plain.
                    if (tsDifferentialMode.Checked)
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_BOLD;
                    else
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;

                    if (rbRollFwdThreshold.Enabled)
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                    else
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;

                    btnFIBLocation.Visible = true;

                    // The local box is re-enabled here only when local transfer and a mirror path
                    // are both available, the same rule used when the stored route was applied.
                    if (Global.bLocalTransfer && Global.LocalMirrorPath != "")
                        chkLocal.Enabled = true;
                    else
                        chkLocal.Enabled = false;

                    btnFIBLocation.Enabled = true;
                    cmbStartTime.Enabled = true;
                    chkC2D.Enabled = true;

                    // This switch repeats the schedule handling for image sets. It runs with
                    // rSIType as already adjusted, so a past one-time date has become On Demand
                    // and reaches case 4.
                    switch (rSIType)
                    {
                        case 0:					/* Daily */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 1:					/* Weekly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkSunday.Checked = arrChkDaily[0];
                            chkSunday.Enabled = true;
                            chkMonday.Checked = arrChkDaily[1];
                            chkMonday.Enabled = true;
                            chkTuesday.Checked = arrChkDaily[2];
                            chkTuesday.Enabled = true;
                            chkWednesday.Checked = arrChkDaily[3];
                            chkWednesday.Enabled = true;
                            chkThursday.Checked = arrChkDaily[4];
                            chkThursday.Enabled = true;
                            chkFriday.Checked = arrChkDaily[5];
                            chkFriday.Enabled = true;
                            chkSaturday.Checked = arrChkDaily[6];
                            chkSaturday.Enabled = true;

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 2:					/* Monthly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkEvery.Checked = false;
                            ChkFirst.Checked = arrChkWeekly[1];
                            chkSecond.Checked = arrChkWeekly[2];
                            chkThird.Checked = arrChkWeekly[3];
                            chkFourth.Checked = arrChkWeekly[4];
                            chkFifth.Checked = arrChkWeekly[5];

                            chkSunday.Checked = arrChkDaily[0];
                            chkMonday.Checked = arrChkDaily[1];
                            chkTuesday.Checked = arrChkDaily[2];
                            chkWednesday.Checked = arrChkDaily[3];
                            chkThursday.Checked = arrChkDaily[4];
                            chkFriday.Checked = arrChkDaily[5];
                            chkSaturday.Checked = arrChkDaily[6];

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 3:					/* One time backup */
                            dtpDate.Visible = true;

                            if ((dtStart.Date < DateTime.Now.Date))
                            {
                                lblDate.Visible = false;
                                dtpDate.Visible = false;
                                rSIType = 4;
                            }

                            cmbStartTime.Enabled = true;
                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            dtpDate.Value = dtStart;
                            break;

                        case 4:					/* On Demand */
                            cmbStartTime.Enabled = false;
                            chkC2D.Enabled = false;
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 5:					/* NET Ready */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            cmbNETReadyAction.Visible = true;
                            lblAction.Visible = true;

                            // As in the first switch, NET Ready needs at least two characters in
                            // NETReadyFlags.
                            cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
                            break;
                    }
                }
                else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                {
                    cbSplit.Enabled = true;

                    // For VMware sets the draterel extras are shown and then hidden again by the
                    // matching name test below. That leaves split forced on only under draterel.
                    if (rbDrateRel.Checked)
                    {
                        lblDifferentialMode.Visible = true;
                        tsDifferentialMode.Visible = true;

                        rbRollFwdThreshold.Enabled = true;
                        if (rbRollFwdThreshold.Checked)
                        {
                            txtRollFwd.Enabled = true;
                            txtRollFwdThreshold.Enabled = true;
                        }
                        else
                        {
                            txtRollFwd.Enabled = false;
                            txtRollFwdThreshold.Enabled = false;
                        }
                    }

                    if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                    {
                        // Older Hyper-V backups force and lock split under draterel. Newer ones
                        // always leave split editable.
                        if (Global.IsOldHyperVBackup)
                        {
                            if (rbDrateRel.Checked)
                            {
                                cbSplit.Enabled = false;
                                cbSplit.Checked = true;
                            }
                            else
                            {
                                cbSplit.Enabled = true;
                            }
                        }
                        else
                        {
                            if (rbIncremental.Checked)
                            {
                                cbSplit.Enabled = true;
                            }
                            else
                            {
                                cbSplit.Enabled = true;
                            }
                        }
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }

                    if (tsDifferentialMode.Checked)
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_BOLD;
                    else
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;

                    if (rbRollFwdThreshold.Enabled)
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                    else
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;

                    // VMware sets, like image sets, cannot use incremental, differential or NET
                    // Ready. The frequency buttons, encryption, compression and the logoff and
                    // shutdown options are re-enabled.
                    rbIncremental.Checked = false;
                    rbDifferential.Checked = false;
                    rbIncremental.Enabled = false;
                    rbDifferential.Enabled = false;
                    rbNetReady.Checked = false;
                    rbNetReady.Enabled = false;

                    rbDaily.Enabled = true;
                    rbWeekly.Enabled = true;
                    rbMonthly.Enabled = true;
                    rbOnceOnly.Enabled = true;
                    rbOndemand.Enabled = true;
                    chkNoEncryption.Enabled = true;
                    cmbCompressionLevel.Enabled = true;
                    cbLogoff.Enabled = true;
                    cbShutdown.Enabled = true;

                    // Unlike the image branch, this copy does not touch the weekday boxes' Enabled
                    // state; it only sets their checked values.
                    switch (rSIType)
                    {
                        case 0:					/* Daily */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 1:					/* Weekly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkSunday.Checked = arrChkDaily[0];
                            chkMonday.Checked = arrChkDaily[1];
                            chkTuesday.Checked = arrChkDaily[2];
                            chkWednesday.Checked = arrChkDaily[3];
                            chkThursday.Checked = arrChkDaily[4];
                            chkFriday.Checked = arrChkDaily[5];
                            chkSaturday.Checked = arrChkDaily[6];

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 2:					/* Monthly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkEvery.Checked = false;
                            ChkFirst.Checked = arrChkWeekly[1];
                            chkSecond.Checked = arrChkWeekly[2];
                            chkThird.Checked = arrChkWeekly[3];
                            chkFourth.Checked = arrChkWeekly[4];
                            chkFifth.Checked = arrChkWeekly[5];

                            chkSunday.Checked = arrChkDaily[0];
                            chkMonday.Checked = arrChkDaily[1];
                            chkTuesday.Checked = arrChkDaily[2];
                            chkWednesday.Checked = arrChkDaily[3];
                            chkThursday.Checked = arrChkDaily[4];
                            chkFriday.Checked = arrChkDaily[5];
                            chkSaturday.Checked = arrChkDaily[6];

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 3:					/* One time backup */
                            dtpDate.Visible = true;

                            if ((dtStart.Date < DateTime.Now.Date))
                            {
                                lblDate.Visible = false;
                                dtpDate.Visible = false;
                                rSIType = 4;
                            }

                            cmbStartTime.Enabled = true;
                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            dtpDate.Value = dtStart;
                            break;

                        case 4:					/* On Demand */
                            cmbStartTime.Enabled = false;
                            chkC2D.Enabled = false;
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 5:					/* NET Ready */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            cmbNETReadyAction.Visible = true;
                            lblAction.Visible = true;

                            cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
                            break;
                    }
                }
                else
                {

                    #region General Backup Schedule

                    if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                    {
                        chkLocal.Enabled = true;
                        chkC2D.Enabled = true;
                        chkServer.Enabled = true;
                    }

                    // Old Hyper-V backups drop incremental and differential. Newer ones drop bit
                    // backup, which happens before the rbDrateRel test below, so no draterel
                    // extras are shown for them.
                    if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                    {
                        if (Global.IsOldHyperVBackup)
                        {
                            rbIncremental.Checked = false;
                            rbDifferential.Checked = false;
                            rbIncremental.Enabled = false;
                            rbDifferential.Enabled = false;
                        }
                        else
                        {
                            rbDrateRel.Checked = false;
                            rbIncremental.Enabled = false;
                            rbDifferential.Enabled = false;
                        }
                    }

                    // Split starts editable for general sets. Only a special-set name combined
                    // with draterel locks it on.
                    cbSplit.Enabled = true;

                    if (rbDrateRel.Checked)
                    {
                        lblDifferentialMode.Visible = true;
                        tsDifferentialMode.Visible = true;

                        rbRollFwdThreshold.Enabled = true;
                        if (rbRollFwdThreshold.Checked)
                        {
                            txtRollFwd.Enabled = true;
                            txtRollFwdThreshold.Enabled = true;
                        }
                        else
                        {
                            txtRollFwd.Enabled = false;
                            txtRollFwdThreshold.Enabled = false;
                        }
                    }

                    if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }
                    else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                    {
                        if (rbDrateRel.Checked)
                        {
                            cbSplit.Enabled = false;
                            cbSplit.Checked = true;
                        }
                        else
                        {
                            cbSplit.Enabled = true;
                        }

                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }

                    if (tsDifferentialMode.Checked)
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_BOLD;
                    else
                        lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;

                    if (rbRollFwdThreshold.Enabled)
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                    else
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;

                    // Logoff, shutdown and the two account options are bold when checked, so the
                    // chosen options stand out.
                    if (cbShutdown.Checked)
                        cbShutdown.Font = colors.FONT_LABEL_SCH_BOLD;
                    else
                        cbShutdown.Font = colors.FONT_LABEL_SCH_NORMAL;

                    if (cbLogoff.Checked)
                        cbLogoff.Font = colors.FONT_LABEL_SCH_BOLD;
                    else
                        cbLogoff.Font = colors.FONT_LABEL_SCH_NORMAL;

                    if (rbLocalSystemAccount.Checked)
                    {
                        rbLocalSystemAccount.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    else
                    {
                        rbLocalSystemAccount.Font = colors.FONT_LABEL_SCH_NORMAL;
                    }

                    if (rbWindowsAccount.Checked)
                    {
                        rbWindowsAccount.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    else
                    {
                        rbWindowsAccount.Font = colors.FONT_LABEL_SCH_NORMAL;
                    }

                    // Every frequency option and the full and draterel types are enabled for
                    // general sets. Incremental and differential are enabled except for Hyper-V
                    // sets, whose restriction was applied above.
                    rbNetReady.Enabled = true;
                    rbDaily.Enabled = true;
                    rbWeekly.Enabled = true;
                    rbMonthly.Enabled = true;
                    rbOnceOnly.Enabled = true;
                    rbNetReady.Enabled = true;
                    rbOndemand.Enabled = true;
                    if (cmbBackupSet.Text.Trim().ToLower() != Global.BackupSetNameHyperV.Trim().ToLower())
                    {
                        rbIncremental.Enabled = true;
                        rbDifferential.Enabled = true;
                    }
                    rbDrateRel.Enabled = true;
                    rbFull.Enabled = true;
                    cmbCompressionLevel.Enabled = true;
                    cbLogoff.Enabled = true;
                    cbShutdown.Enabled = true;

                    switch (rSIType)
                    {
                        case 0:					/* Daily */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 1:					/* Weekly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkSunday.Checked = arrChkDaily[0];
                            chkMonday.Checked = arrChkDaily[1];
                            chkTuesday.Checked = arrChkDaily[2];
                            chkWednesday.Checked = arrChkDaily[3];
                            chkThursday.Checked = arrChkDaily[4];
                            chkFriday.Checked = arrChkDaily[5];
                            chkSaturday.Checked = arrChkDaily[6];

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 2:					/* Monthly */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;

                            chkEvery.Checked = false;
                            // In this branch the monthly "every" box is also disabled, so monthly
                            // schedules run only on the stored week positions.
                            chkEvery.Enabled = false;
                            ChkFirst.Checked = arrChkWeekly[1];
                            chkSecond.Checked = arrChkWeekly[2];
                            chkThird.Checked = arrChkWeekly[3];
                            chkFourth.Checked = arrChkWeekly[4];
                            chkFifth.Checked = arrChkWeekly[5];

                            chkSunday.Checked = arrChkDaily[0];
                            chkMonday.Checked = arrChkDaily[1];
                            chkTuesday.Checked = arrChkDaily[2];
                            chkWednesday.Checked = arrChkDaily[3];
                            chkThursday.Checked = arrChkDaily[4];
                            chkFriday.Checked = arrChkDaily[5];
                            chkSaturday.Checked = arrChkDaily[6];

                            cmbStartTime.Enabled = true;

                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            break;

                        case 3:					/* One time backup */
                            dtpDate.Visible = true;

                            if ((dtStart.Date < DateTime.Now.Date))
                            {
                                lblDate.Visible = false;
                                dtpDate.Visible = false;
                                rSIType = 4;
                            }

                            cmbStartTime.Enabled = true;
                            if (Global.AllowLocal != 2) chkC2D.Enabled = true;

                            dtpDate.Value = dtStart;
                            break;

                        case 4:					/* On Demand */
                            cmbStartTime.Enabled = false;
                            chkC2D.Enabled = false;
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            break;

                        case 5:					/* NET Ready */
                            lblDate.Visible = false;
                            dtpDate.Visible = false;
                            cmbNETReadyAction.Visible = true;
                            lblAction.Visible = true;

                            cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
                            break;
                    }

                    #endregion

                }

                try
                {
                    // The date picker shows Global.setDate only when the schedule is still
                    // one-time. This includes the case where a past date turned the schedule into
                    // On Demand, which then shows today. Errors in this block, including a purge
                    // text the combo rejects, are swallowed.
                    if (rSIType == 3)
                    {
                        dtpDate.Value = Global.setDate;
                    }
                    else
                    {
                        dtpDate.Value = DateTime.Now;
                    }

                    if (bPurge != "")
                        cmbpurge.Text = bPurge;
                    else
                        cmbpurge.SelectedIndex = 0;

                }
                catch (Exception)
                {

                }

                // The cloud flag is written from location code 3 and then set true again if the
                // same test passes. Global.bCloudServe therefore matches that code after the load.
                Global.bCloudServe = getBackupLoc(stroute, 3);

                // This is the last chance to fill empty or zero chunk fields while split is
                // checked. For example, a stored threshold of 0 becomes "1000" and a size of 0
                // becomes "250".
                if (cbSplit.Checked)
                {
                    if (txtChunkThreshold.Text.Trim() == "" || txtChunkThreshold.Text.Trim() == "0")
                    {
                        txtChunkThreshold.Text = "1000";
                    }

                    if (txtChkSize.Text.Trim() == "" || txtChkSize.Text.Trim() == "0")
                    {
                        txtChkSize.Text = "250";
                    }
                }

                // The raw route string is kept in stBackupLocation, so the form still has the
                // location codes after the load.
                stBackupLocation = stroute;

                if (getBackupLoc(stroute, 3))
                {
                    Global.bCloudServe = true;
                }

                #region Read pre and post script settings

                try
                {
                    // The pre script is the file pre-<set name>.bat in the client DB folder. For
                    // example, a set named "Docs" uses pre-Docs.bat. A missing or empty file
                    // leaves the option unchecked and the text box disabled; content checks it and
                    // makes it bold.
                    string scriptPath = Common.AppendBS(Global.ClientDB) + "pre-" + cmbBackupSet.Text + ".bat";

                    txtBeforeBackup.Text = "";
                    cbBeforeBackup.Checked = false;
                    txtBeforeBackup.Enabled = false;

                    if (Delimon.Win32.IO.File.Exists(scriptPath))
                    {
                        txtBeforeBackup.Text = Read_Text_From_File(scriptPath);
                    }

                    if (string.IsNullOrEmpty(txtBeforeBackup.Text))
                    {
                        cbBeforeBackup.Checked = false;
                        txtBeforeBackup.Enabled = false;
                        cbBeforeBackup.Font = colors.FONT_LABEL_SCH_NORMAL;
                        lblPreBatchScript.Font = colors.FONT_LABEL_SCH_NORMAL;
                    }
                    else
                    {
                        cbBeforeBackup.Checked = true;
                        txtBeforeBackup.Enabled = true;
                        cbBeforeBackup.Font = colors.FONT_LABEL_SCH_BOLD;
                        lblPreBatchScript.Font = colors.FONT_LABEL_SCH_BOLD;
                    }

                    // The post script follows the same rule with post-<set name>.bat. A failure
                    // while reading either file is swallowed, leaving the option in the state it
                    // had at that point.
                    string scriptPath1 = Common.AppendBS(Global.ClientDB) + "post-" + cmbBackupSet.Text + ".bat";

                    txtAfterBackup.Text = "";
                    cbAfterBackup.Checked = false;
                    txtAfterBackup.Enabled = false;

                    if (Delimon.Win32.IO.File.Exists(scriptPath1))
                    {
                        txtAfterBackup.Text = Read_Text_From_File(scriptPath1);
                    }

                    if (string.IsNullOrEmpty(txtAfterBackup.Text))
                    {
                        cbAfterBackup.Checked = false;
                        txtAfterBackup.Enabled = false;
                        cbAfterBackup.Font = colors.FONT_LABEL_SCH_NORMAL;
                        lblPostBatchScript.Font = colors.FONT_LABEL_SCH_NORMAL;
                    }
                    else
                    {
                        cbAfterBackup.Checked = true;
                        txtAfterBackup.Enabled = true;
                        cbAfterBackup.Font = colors.FONT_LABEL_SCH_BOLD;
                        lblPostBatchScript.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                }

                catch { }
                #endregion

                txtRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;                

                // The cloud backup location comes from the last ref slot of SetScheduleCtls.
                Global.stCloudBackupLocation = cloudBackupLocation;
                // EditForm always runs with bLoading true. If a load was already in progress the
                // flag is left alone; otherwise it is raised for the call and lowered afterwards.
                if (bLoading)
                    EditForm();
                else
                {
                    bLoading = true;
                    EditForm();
                    bLoading = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure not caught by an inner handler ends the load at that step and is
                // logged. Controls set before it keep their new values.
                Logs.WriteLog("Excp(SetAllControls()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }
    }
}
