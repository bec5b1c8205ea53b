// Members of frmBackupSchedule that its pieces call but the first commit defines nowhere: the form's own fields,
// constructor and Load/Activated/FormClosed, the Task Scheduler calls (task "rb-<set>" running
// "rbClient.exe run <set>", through Microsoft.Win32.TaskScheduler) and the small helpers, written from their callers.
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;

namespace rClient
{
    /// <summary>Global.BACKUPSET_TYPE values (frmBackupSchedule.SetAllControls.cs: 3 image, 2 Hyper-V, 1 VMware).</summary>
    public enum BACKUPSET_BACKUP_TYPE { files = 0, vmware = 1, hyperv = 2, bmr = 3 }

    /// <summary>The image-backup set name the schedule pieces read as BMR.BackupSetNameBMR: Global's.</summary>
    internal static class BMR
    {
        public static string BackupSetNameBMR { get => Global.BackupSetNameBMR; set => Global.BackupSetNameBMR = value; }
    }

    public partial class frmBackupSchedule
    {
        private System.ComponentModel.IContainer components = null;
        private INIFile objINI;
        private DBModule objDB = new DBModule();
        private frmTaskSchedule objTaskSch = new frmTaskSchedule();
        private bool bLoading, bLoadSchedule, bFlagLoad, bCldActivated, bKeepDND, bPurgeDelete, btaskLoading, MANUAL_EVENT, PAD_LOCK_ENABLED, isTopPanelDragged, skipclick, bStopAllrunningtasks;
        private int mCurrSetID, intTaskStatus, i_BUType, mcurFileSelection, iBB_Height, iFIB_Height, iTotal_Height, Split, ThresholdSize, ChunkSize;
        private long PurgeDel;
        private string WindowsUser = "", WindowsPass = "", Flags = "001", NETReadyFlags = "0", bPurge = "", gSuspended = "False", CloudBackupLocation = "";
        private string messageboxcaption = "", DNDmessage1 = "", DNDmessage2 = "", sattmptwindow = "", sbackupwindow = "", sfolder = "", stBackupLocation = "";
        private string sRepeatTaskevery = "", sForadurationof = "", sStoptaskifitrunslongerthan = "";
        private Point offset;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        public frmBackupSchedule()
        {
            InitializeComponent();
        }

        private void frmBackupSchedule_Load(object sender, EventArgs e)
        {
            bLoading = true;
            bLoadSchedule = true;
            ChangeCulture();
            BindStartTime();
            BindCompressionLevel();
            BindEncryptionMethod();
            mCurrSetID = Global.StartupSetID;
            SetAllControls();
            position_Controls_Based_On_Culture();   // again, now that the stored choices are shown in bold
            bLoadSchedule = false;
            get_CloudSettings_Info(mCurrSetID);
            Cloud_Activated();
            bLoading = false;
            Global.IsDirty = false;
        }

        private void frmBackupSchedule_Activated(object sender, EventArgs e)
        {
            bCldActivated = false;
        }

        private void frmBackupSchedule_FormClosed(object sender, FormClosedEventArgs e)
        {
            Global.IsDirty = false;
        }

        #region Task Scheduler
        private static int WithTask(string sTaskName, Action<TaskService, TaskDefinition> change)
        {
            using (TaskService ts = new TaskService())
            {
                Microsoft.Win32.TaskScheduler.Task t = ts.GetTask(sTaskName);
                if (t == null) return -1;
                TaskDefinition td = t.Definition;
                change(ts, td);
                ts.RootFolder.RegisterTaskDefinition(sTaskName, td, Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, td.UserId, null, td.LogonType, null);
                return 0;
            }
        }

        private static ExecAction Exec(TaskDefinition td)
        {
            if (td.Actions.Count == 0) td.Actions.Add(new ExecAction());
            return (ExecAction)td.Actions[0];
        }

        /// <summary>Creates the task when it does not exist yet; 1 once it stands.</summary>
        private int createTask(string sTaskName)
        {
            using (TaskService ts = new TaskService())
                if (ts.GetTask(sTaskName) == null)
                    ts.RootFolder.RegisterTaskDefinition(sTaskName, ts.NewTask(), Microsoft.Win32.TaskScheduler.TaskCreation.Create, "SYSTEM", null, TaskLogonType.ServiceAccount, null);
            return 1;
        }

        private void deleteTask(string sTaskName)
        {
            using (TaskService ts = new TaskService())
                ts.RootFolder.DeleteTask(sTaskName, false);
        }

        /// <summary>1 when the task exists.</summary>
        private int TaskStatus(string sTaskName)
        {
            using (TaskService ts = new TaskService())
                return ts.GetTask(sTaskName) != null ? 1 : 0;
        }

        private int ApplicationName(string sTaskName, string sExe) => WithTask(sTaskName, (ts, td) => Exec(td).Path = sExe);

        private int ApplicationParameter(string sTaskName, string sArgs) => WithTask(sTaskName, (ts, td) => Exec(td).Arguments = sArgs);

        /// <summary>The stored scheduler flags have no counterpart in the task definition: the task is only checked.</summary>
        private int SetScheduleFlags(string sTaskName, string strFlags) => WithTask(sTaskName, (ts, td) => { });

        /// <summary>iType 0: the task runs as SYSTEM; 1: under the given Windows account.</summary>
        private int ChangeUser(string sTaskName, string sUser, string sPass, int iType)
        {
            using (TaskService ts = new TaskService())
            {
                Microsoft.Win32.TaskScheduler.Task t = ts.GetTask(sTaskName);
                if (t == null) return -1;
                if (iType == 0)
                    ts.RootFolder.RegisterTaskDefinition(sTaskName, t.Definition, Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount, null);
                else
                    ts.RootFolder.RegisterTaskDefinition(sTaskName, t.Definition, Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, sUser, sPass, TaskLogonType.Password, null);
                return 0;
            }
        }

        private int DeleteTrigger(string sTaskName) => WithTask(sTaskName, (ts, td) => td.Triggers.Clear());

        /// <summary>
        /// strFreq as SaveSchedule numbers it: 0 daily, 1 weekly, 2 monthly, 3 once. strDays is the Sunday-first day
        /// mask, strWeeks the mask of weeks 1 to 5 of the month.
        /// </summary>
        private int CreateTrigger(string sTaskName, int iHour, int iMinute, string strFreq, string strDays, string strWeeks, int iYear, int iMonth, int iDay)
        {
            DateTime start = new DateTime(iYear, iMonth, iDay, iHour, iMinute, 0);
            DaysOfTheWeek days = 0;
            WhichWeek weeks = 0;
            for (int i = 0; i < 7 && i < strDays.Length; i++)
                if (strDays[i] == '1') days |= (DaysOfTheWeek)(1 << i);
            for (int i = 0; i < 5 && i < strWeeks.Length; i++)
                if (strWeeks[i] == '1') weeks |= (WhichWeek)(1 << i);
            Trigger trigger;
            switch (strFreq)
            {
                case "0": trigger = new DailyTrigger(); break;
                case "1": trigger = new WeeklyTrigger { DaysOfWeek = days }; break;
                case "2": trigger = new MonthlyDOWTrigger { DaysOfWeek = days, WeeksOfMonth = weeks }; break;
                default: trigger = new TimeTrigger(); break;
            }
            trigger.StartBoundary = start;
            return WithTask(sTaskName, (ts, td) => td.Triggers.Add(trigger));
        }
        #endregion

        private string Read_Text_From_File(string sPath) => File.ReadAllText(sPath);

        /// <summary>The set's pre-/post-backup scripts (&lt;ClientDB&gt;\pre-&lt;set&gt;.bat, post-&lt;set&gt;.bat) into their boxes.</summary>
        private void Load_Batch_File()
        {
            string sPre = Common.AppendBS(Global.ClientDB) + "pre-" + cmbBackupSet.Text + ".bat";
            string sPost = Common.AppendBS(Global.ClientDB) + "post-" + cmbBackupSet.Text + ".bat";
            txtBeforeBackup.Text = File.Exists(sPre) ? Read_Text_From_File(sPre) : "";
            txtAfterBackup.Text = File.Exists(sPost) ? Read_Text_From_File(sPost) : "";
            cbBeforeBackup.Checked = txtBeforeBackup.Text != "";
            cbAfterBackup.Checked = txtAfterBackup.Text != "";
        }

        /// <summary>Writes the checked scripts to the set's .bat files and removes the unchecked ones.</summary>
        private void Save_Batch_File()
        {
            string sPre = Common.AppendBS(Global.ClientDB) + "pre-" + cmbBackupSet.Text + ".bat";
            string sPost = Common.AppendBS(Global.ClientDB) + "post-" + cmbBackupSet.Text + ".bat";
            if (cbBeforeBackup.Checked) File.WriteAllText(sPre, txtBeforeBackup.Text); else if (File.Exists(sPre)) File.Delete(sPre);
            if (cbAfterBackup.Checked) File.WriteAllText(sPost, txtAfterBackup.Text); else if (File.Exists(sPost)) File.Delete(sPost);
        }

        /// <summary>The backup window of an existing Schedule row (SaveScheduleCtls, run after it, writes it too).</summary>
        private void savebackupwindow(bool bShow)
        {
            int iBackupWindow = cbbackupwindow.Checked ? 23 - cmbBackupWindow.SelectedIndex : 0;
            DBModule.Execute("UPDATE [Schedule] SET [BackupWindow] = @p0 WHERE [SetNameID] = @p1", iBackupWindow, mCurrSetID);
        }

        /// <summary>The set's cloud target flags (Schedule.CloudBackupLocation) into Global.stCloudBackupLocation; none stored: no cloud
        /// (30 zeros, as SetScheduleCtls reads a null column), so Apply without a target falls back to the server.</summary>
        private void get_CloudSettings_Info(int iSetID)
        {
            DataTable dt = DBModule.Query("SELECT [CloudBackupLocation] FROM [Schedule] WHERE [SetNameID] = @p0", iSetID);
            Global.stCloudBackupLocation = dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value ? dt.Rows[0][0].ToString() : new string('0', 30);
        }

        /// <summary>The checked backup type shows in bold, the others plain.</summary>
        private void set_BackupType_Controls()
        {
            foreach (RadioButton rb in new[] { rbFull, rbIncremental, rbDifferential, rbDrateRel })
                rb.Font = rb.Checked ? colors.FONT_LABEL_SCH_BOLD : colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>The checked schedule type shows in bold, the others plain.</summary>
        private void set_Schedule_Controls()
        {
            foreach (RadioButton rb in new[] { rbDaily, rbWeekly, rbMonthly, rbOnceOnly, rbOndemand, rbNetReady })
                rb.Font = rb.Checked ? colors.FONT_LABEL_SCH_BOLD : colors.FONT_LABEL_SCH_NORMAL;
        }
    }

    /// <summary>The Windows account dialog of the scheduled task (objTaskSch): user, password, OK.</summary>
    public class frmTaskSchedule : Form
    {
        internal TextBox txtUserName = new TextBox { Location = new Point(12, 12), Width = 260 };
        internal TextBox txtPassword = new TextBox { Location = new Point(12, 42), Width = 260, UseSystemPasswordChar = true };

        public frmTaskSchedule()
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 72) };
            Controls.AddRange(new Control[] { txtUserName, txtPassword, ok });
            AcceptButton = ok;
            ClientSize = new Size(284, 104);
        }

        public bool EditUserInfo(ref string sUser, ref string sPass, ref string sError, bool bFirst, ref string sRepeatTaskevery, ref string sForadurationof, ref bool bStopAllrunningtasks, ref string sStoptaskifitrunslongerthan)
        {
            txtUserName.Text = sUser;
            txtPassword.Text = sPass;
            if (ShowDialog() != DialogResult.OK) return false;
            sUser = txtUserName.Text;
            sPass = txtPassword.Text;
            return true;
        }
    }
}
