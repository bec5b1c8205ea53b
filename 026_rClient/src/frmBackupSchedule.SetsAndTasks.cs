/*
 * Backs the backup-schedule form: it fills the backup-set combo box, reads a set's Schedule row
 * into the caller's ref variables, saves set names and purge choices, checks whether a proposed
 * schedule clashes with another set's schedule, and builds the Windows scheduled task for a set.
 * Database work goes through objDB with SQL built by string concatenation, and Global.intDBType
 * picks the column name or literal form where the databases differ. State is shared through the
 * form fields mCurrSetID, WindowsUser and WindowsPass, several Global members, and the static
 * ApplicationExe. Each method catches its own exceptions and writes them to Logs.WriteLog, so
 * callers see default or partly filled results rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace rClient
{
    public partial class frmBackupSchedule : System.Windows.Forms.Form
    {
        #region Public Functions
       

        /// <summary>
        /// Rebuilds the combo's data source from Global.objdtBackupSet: each source row is copied
        /// into a fresh table from DBModule.CreateBackSetTable. The combo binds SetID as its value
        /// and SetName as its display text. When the enumeration yields no rows, or a null table,
        /// the combo keeps whatever list it already had.
        /// </summary>
        public void LoadBackupSet(int lngSetID)
        {
            try
            {
                // The parameter is overwritten here, and afterwards it only appears in the error
                // log; the set list is requested with the form field mCurrSetID instead.
                lngSetID = 1;
                // Passes Global.objdtBackupSet by ref, so the enumeration can replace the shared
                // table that the rest of this method reads.
                DBModule.EnumcboBackupSets(ref Global.objdtBackupSet, mCurrSetID, false);

                if (Global.objdtBackupSet != null && Global.objdtBackupSet.Rows.Count > 0)
                {
                    DataTable objdtSet = DBModule.CreateBackSetTable();

                    // Holds a column name, not a table name. It selects the ID column that the
                    // current database type exposes.
                    string strTable = "";

                    for (int i = 0; i < Global.objdtBackupSet.Rows.Count; i++)
                    {
                        DataRow objdrSet = objdtSet.NewRow();

                        // With database type 1 the ID column is named plain "ID"; with any other
                        // type the copy reads the qualified "SetNames.ID" column.
                        if (Global.intDBType == 1)
                            strTable = "ID";
                        else
                            strTable = "SetNames.ID";

                        // Every value is copied as its ToString text. A DBNull becomes an empty
                        // string rather than stopping the copy.
                        objdrSet["SetID"] = Global.objdtBackupSet.Rows[i][strTable].ToString();
                        objdrSet["SetName"] = Global.objdtBackupSet.Rows[i]["Name"].ToString();
                        objdrSet["BUType"] = Global.objdtBackupSet.Rows[i]["BUType"].ToString();
                        objdrSet["PType"] = Global.objdtBackupSet.Rows[i]["PType"].ToString();

                        objdtSet.Rows.Add(objdrSet);
                    }

                    // The combo takes its values from the SetID column and its visible text from
                    // the SetName column of the copied table.
                    cmbBackupSet.ValueMember = "SetID";
                    cmbBackupSet.DisplayMember = "SetName";
                    cmbBackupSet.DataSource = objdtSet;
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the loop leaves the combo unbound for this call. Rows
                // copied so far are discarded with the local table.
                Logs.WriteLog("Excp(LoadBackupSet()) : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("LoadBackupSet() => lngSetId : " + lngSetID.ToString(), 0, 0);
            }
            finally
            {
            }
        }


        /// <summary>
        /// Reads one flag character from strBackupLoc, counting positions from 1. It returns true
        /// only when that character is "1". For example, with "1000" position 1 gives true and
        /// position 2 gives false.
        /// </summary>
        private bool getBackupLoc(string strBackupLoc, Int32 intPos)
        {
            // Starts as "0" so that an out-of-range position, or a caught exception, both end with
            // a false result.
            string strValue = "0";

            try
            {
                // Positions past the end of the string are treated as unset flags and never reach
                // Substring. Position 0 or a negative position does reach it and throws; the catch
                // logs that, and the method returns false.
                if (!(intPos > strBackupLoc.Length))
                {
                    // Subtracts one because Substring counts from 0 while callers pass positions
                    // counted from 1.
                    strValue = strBackupLoc.Substring(intPos - 1, 1);
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(getBackupLoc()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("getBackupLoc() => strBackupLoc : " + strBackupLoc.ToString(), 0, 0);
                Logs.WriteLog("getBackupLoc() => intPos : " + intPos.ToString(), 0, 0);
            }
            finally
            {
            }

            if (strValue == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the stored name of the current set (mCurrSetID). When the database lookup comes
        /// back as an empty string it falls back to the text shown in the combo box.
        /// </summary>
        public string getSetName()
        {
            string strSetName = null;

            try
            {
                strSetName = SetName(mCurrSetID);
                // SetName returns "" both when no name is stored and when its query throws, so
                // either case ends up using the combo's text.
                if (strSetName == "")
                {
                    strSetName = cmbBackupSet.Text;
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(getSetName()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }

            return strSetName;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Looks up SetNames.Name for one ID through objDB.get_Scalar. It returns "" when the query
        /// throws; otherwise it returns whatever get_Scalar gives back.
        /// </summary>
        private string SetName(int lngSetID)
        {
            string strSetName = "";
            string strSQL = "";

            try
            {
                // The ID is an int, so only digits and a sign can end up concatenated into the
                // WHERE clause.
                strSQL = "SELECT SetNames.Name from SetNames where ID = " + lngSetID;

                strSetName = objDB.get_Scalar(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetName()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("SetName() => lngSetID : " + lngSetID.ToString(), 0, 0);
            }
            finally
            {
            }

            return strSetName;
        }

        /// <summary>
        /// Reads the Schedule row for buSetID into the caller's ref variables and arrays, and sets
        /// the WindowsUser and WindowsPass fields. Only the first matching row is used. If no row
        /// exists, every ref argument keeps the value the caller passed in. An exception partway
        /// through, for example a failed bool cast, leaves the earlier refs already assigned and
        /// the later ones untouched. arrchkFreq needs at least 6 slots and arrchkWeekdays at least
        /// 7.
        /// </summary>
        public void SetScheduleCtls(int buSetID, ref int intoptFreq, ref bool[] arrchkFreq, ref bool[] arrchkWeekdays,
                ref DateTime setDate, ref DateTime setTime, ref DateTime setSvrTime, ref int setWindow, ref int setSetsOnServer,
                ref int setStoreMethod, ref bool setPermanent, ref int setPurgeByDate, ref int setPurgeDays, ref long setSessionQuota,
                ref int setCompLevel, ref int setEncryptMethod, ref int setNumPatch, ref int lngThresPatch, ref long lngPatchMode, ref int lngShutdown,
                ref bool bTaskSch, ref string strTaskUser, ref string strTaskPass, ref string strFlags, ref long intSelection, ref long bPurgeDel, ref string strNetReadyFlags,
                ref string setBackupLoc, ref string bPurge, ref string gSuspended, bool bBMR, ref string setImageBackupType, ref string setPartitioning,
                ref string setImageBackupMode, ref int KLVersioning, ref string RepeatTaskevery, ref string Foradurationof, ref bool StopAllrunningtasks,
                ref string Stoptaskifitrunslongerthan, ref Int32 BackupWindow, ref int Split, ref int ThresholdSize, ref int ChunkSize, ref string sCloudBackupLocation)
        {
            string strSQL = "";
            DataTable objdtSched = new DataTable();

            try
            {
                strSQL = "Select * From Schedule Where SetNameID = " + buSetID;

                objdtSched = objDB.get_Data(strSQL);

                // A null result or an empty table skips every assignment, so the caller's defaults
                // survive.
                if (objdtSched != null && objdtSched.Rows.Count > 0)
                {
                    // A non-numeric Frequency value, including an empty one, is treated as option
                    // 0.
                    if (Common.IsNumeric(objdtSched.Rows[0]["Frequency"].ToString()))
                        intoptFreq = Convert.ToInt32(objdtSched.Rows[0]["Frequency"].ToString());
                    else
                        intoptFreq = 0;

                        // The six frequency checks come from the Every, First to Fifth columns in
                        // that order. NULL reads as unchecked, and a non-null value must be stored
                        // as a boolean for the cast to succeed.
                        arrchkFreq[0] = objdtSched.Rows[0]["Every"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Every"] : false;
                        arrchkFreq[1] = objdtSched.Rows[0]["First"] != DBNull.Value ? (bool)objdtSched.Rows[0]["First"] : false;
                        arrchkFreq[2] = objdtSched.Rows[0]["Second"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Second"] : false;
                        arrchkFreq[3] = objdtSched.Rows[0]["Third"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Third"] : false;
                        arrchkFreq[4] = objdtSched.Rows[0]["Fourth"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Fourth"] : false;
                        arrchkFreq[5] = objdtSched.Rows[0]["Fifth"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Fifth"] : false;

                        // Weekday slots start at Sunday (index 0) and end at Saturday (index 6).
                        // CheckTaskSchedulerSet uses the same order.
                        arrchkWeekdays[0] = objdtSched.Rows[0]["Sun"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Sun"] : false;
                        arrchkWeekdays[1] = objdtSched.Rows[0]["Mon"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Mon"] : false;
                        arrchkWeekdays[2] = objdtSched.Rows[0]["Tue"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Tue"] : false;
                        arrchkWeekdays[3] = objdtSched.Rows[0]["Wed"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Wed"] : false;
                        arrchkWeekdays[4] = objdtSched.Rows[0]["Thu"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Thu"] : false;
                        arrchkWeekdays[5] = objdtSched.Rows[0]["Fri"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Fri"] : false;
                        arrchkWeekdays[6] = objdtSched.Rows[0]["Sat"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Sat"] : false;

                        // The stored SetDate, or the current time when it is NULL, goes to
                        // Global.setDate. The caller's setDate is then replaced with the current
                        // time on the next lines.
                        setDate = objdtSched.Rows[0]["SetDate"] != DBNull.Value ? (DateTime)objdtSched.Rows[0]["SetDate"] : System.DateTime.Now;
                        Global.setDate = setDate;
                        setDate = System.DateTime.Now;
                        // StartTime and ServerTime fall back to the current time when NULL. Window
                        // and BackupWindow fall back to 0.
                        setTime = objdtSched.Rows[0]["StartTime"] != DBNull.Value ? (DateTime)objdtSched.Rows[0]["StartTime"] : System.DateTime.Now;
                        setSvrTime = objdtSched.Rows[0]["ServerTime"] != DBNull.Value ? (DateTime)objdtSched.Rows[0]["ServerTime"] : System.DateTime.Now;
                        setWindow = objdtSched.Rows[0]["Window"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["Window"]) : 0;
                        BackupWindow = objdtSched.Rows[0]["BackupWindow"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["BackupWindow"]) : 0;
                        setSetsOnServer = objdtSched.Rows[0]["SetsOnServer"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["SetsOnServer"]) : 0;
                        // The store method is fixed at 1 whatever the row holds.
                        setStoreMethod = 1;
                        setPermanent = objdtSched.Rows[0]["Permanent"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Permanent"] : false;
                        // Purge-by-date is derived rather than stored: it is 1 whenever PurgeDays
                        // has a value and 0 when PurgeDays is NULL.
                        setPurgeByDate = (objdtSched.Rows[0]["PurgeDays"]) == DBNull.Value ? 0 : 1;
                        setPurgeDays = objdtSched.Rows[0]["PurgeDays"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["PurgeDays"]) : 0;
                        setSessionQuota = objdtSched.Rows[0]["SizeLimit"] != DBNull.Value ? Convert.ToInt64(objdtSched.Rows[0]["SizeLimit"]) : 0;
                        // A NULL CompLevel defaults to compression level 6, unlike most numeric
                        // columns here, which default to 0.
                        setCompLevel = objdtSched.Rows[0]["CompLevel"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["CompLevel"]) : 6;
        setEncryptMethod = objdtSched.Rows[0]["EncryptMethod"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["EncryptMethod"]) : 0;
                        setNumPatch = objdtSched.Rows[0]["PatchNumber"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["PatchNumber"]) : 0;
                        lngThresPatch = objdtSched.Rows[0]["PatchThreshold"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["PatchThreshold"]) : 0;
                        lngPatchMode = objdtSched.Rows[0]["PatchMode"] != DBNull.Value ? Convert.ToInt64(objdtSched.Rows[0]["PatchMode"]) : 0;
                        lngShutdown = objdtSched.Rows[0]["Shutdown"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["Shutdown"]) : 0;

                        // The scheduler credentials are read as stored. They are copied to the ref
                        // outputs unchanged and, separately, converted into the WindowsUser and
                        // WindowsPass fields below.
                        bTaskSch = objdtSched.Rows[0]["UseTaskScheduler"] != DBNull.Value ? (bool)objdtSched.Rows[0]["UseTaskScheduler"] : false;
                        strTaskUser = objdtSched.Rows[0]["WindowsUserName"] != DBNull.Value ? (string)objdtSched.Rows[0]["WindowsUserName"] : string.Empty;
                        strTaskPass = objdtSched.Rows[0]["WindowsPassword"] != DBNull.Value ? (string)objdtSched.Rows[0]["WindowsPassword"] : string.Empty;

                        // Any failure while converting the credentials is swallowed, leaving
                        // WindowsUser and WindowsPass as they were, so a bad stored value does not
                        // stop the rest of the load.
                        try
                            {
                            // When Global.bOverrideEncryptTaskUNPW is set, the stored text is used
                            // directly. Otherwise it goes through RKey.StringDecrypt first.
                            if (!Global.bOverrideEncryptTaskUNPW)
                                {
                                    WindowsUser = RKey.StringDecrypt(strTaskUser);
                                    WindowsPass = RKey.StringDecrypt(strTaskPass);
                                }
                            else
                                {
                                    WindowsUser = strTaskUser;
                                    WindowsPass = strTaskPass;
                                }
                        }
                        catch (Exception)
                        {
                        }
                        // Text defaults differ by column: SchedulerFlags falls back to "001",
                        // NETReady to "0", Purge to "Only Server" and Suspended to "False".
                        strFlags = objdtSched.Rows[0]["SchedulerFlags"] != DBNull.Value ? (string)objdtSched.Rows[0]["SchedulerFlags"] : "001";
                        intSelection = objdtSched.Rows[0]["FileSelection"] != DBNull.Value ? Convert.ToInt64(objdtSched.Rows[0]["FileSelection"]) : 0;
                        strNetReadyFlags = objdtSched.Rows[0]["NETReady"] != DBNull.Value ? (string)objdtSched.Rows[0]["NETReady"] : "0";
                        // An empty NETReady string is normalised to "0", the same as NULL.
                        if (strNetReadyFlags == "")
                            strNetReadyFlags = "0";
                        // Without a stored BackupLocation, the location string gets its default,
                        // and encryption method and compression level are reset to 0 and 6. This
                        // overrides whatever their own columns held.
                        if (objdtSched.Rows[0]["BackupLocation"] != DBNull.Value)
                            setBackupLoc = (string)objdtSched.Rows[0]["BackupLocation"];
                        else
                        {
                            setBackupLoc = "1000";
                            setEncryptMethod = 0;
                            setCompLevel = 6;
                        }
                        bPurgeDel = objdtSched.Rows[0]["PurgeDeleted"] != DBNull.Value ? Convert.ToInt64(objdtSched.Rows[0]["PurgeDeleted"]) : 0;
                        bPurge = objdtSched.Rows[0]["Purge"] != DBNull.Value ? (string)objdtSched.Rows[0]["Purge"] : "Only Server";
                        gSuspended = objdtSched.Rows[0]["Suspended"] != DBNull.Value ? (string)objdtSched.Rows[0]["Suspended"] : "False";
                        // An empty Suspended string is normalised to "False", so the suspended
                        // test below only has to match the text "True".
                        if (gSuspended == "")
                            gSuspended = "False";

                        string sOverlapTasks = "";
                        // The overlap setting is stored as text. "true" in any letter case gives
                        // true; every other value, empty included, gives false.
                        sOverlapTasks = objdtSched.Rows[0]["StopAllrunningtasks"] != DBNull.Value ? (string)objdtSched.Rows[0]["StopAllrunningtasks"] : "False";
                        if (sOverlapTasks == "")
                            StopAllrunningtasks = false;
                        else if (sOverlapTasks.ToLower() == "true")
                            StopAllrunningtasks = true;
                        else if (sOverlapTasks.ToLower() == "false")
                            StopAllrunningtasks = false;
                        else
                            StopAllrunningtasks = false;

                    // The repeat, duration and stop-after settings are passed through as raw
                    // strings, with empty strings for NULL.
                    KLVersioning = objdtSched.Rows[0]["KLVersion"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["KLVersion"]) : 0;
                    RepeatTaskevery = objdtSched.Rows[0]["RepeatTaskevery"] != DBNull.Value ? (string)objdtSched.Rows[0]["RepeatTaskevery"] : string.Empty;
                    Foradurationof = objdtSched.Rows[0]["Foradurationof"] != DBNull.Value ? (string)objdtSched.Rows[0]["Foradurationof"] : string.Empty;
                    Stoptaskifitrunslongerthan = objdtSched.Rows[0]["Stoptaskifitrunslongerthan"] != DBNull.Value ? (string)objdtSched.Rows[0]["Stoptaskifitrunslongerthan"] : string.Empty;
                    // The boolean Split column is turned into 1 or 0 for the int ref argument.
                    bool split = objdtSched.Rows[0]["Split"] != DBNull.Value ? (bool)objdtSched.Rows[0]["Split"] : false;
                    if (split)
                        Split = 1;
                    else
                        Split = 0;
                    ThresholdSize = objdtSched.Rows[0]["ThresholdSize"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["ThresholdSize"]) : 0;
                    ChunkSize = objdtSched.Rows[0]["ChunkSize"] != DBNull.Value ? Convert.ToInt32(objdtSched.Rows[0]["ChunkSize"]) : 0;

                    // A NULL CloudBackupLocation is replaced by a 30-character string of zeros.
                    if (objdtSched.Rows[0]["CloudBackupLocation"] != DBNull.Value)
                        sCloudBackupLocation = (string)objdtSched.Rows[0]["CloudBackupLocation"];
                    else
                        sCloudBackupLocation = "000000000000000000000000000000";

                    // A suspended schedule overrides what was loaded: the frequency option becomes
                    // 4 and every frequency and weekday check is cleared. The match is
                    // case-sensitive, so "true" is not treated as suspended.
                    if (gSuspended == "True")
                    {
                        intoptFreq = 4;
                        arrchkFreq[0] = false;
                        arrchkFreq[1] = false;
                        arrchkFreq[2] = false;
                        arrchkFreq[3] = false;
                        arrchkFreq[4] = false;
                        arrchkFreq[5] = false;

                        arrchkWeekdays[0] = false;
                        arrchkWeekdays[1] = false;
                        arrchkWeekdays[2] = false;
                        arrchkWeekdays[3] = false;
                        arrchkWeekdays[4] = false;
                        arrchkWeekdays[5] = false;
                        arrchkWeekdays[6] = false;
                    }
                    // The image settings are read only for BMR sets; for other sets those three
                    // ref arguments keep the caller's values. NULLs fall back to "Dynamic", "mbr"
                    // and "Online".
                    if (bBMR)
                    {                       
                        setImageBackupType = objdtSched.Rows[0]["ImageType"] != DBNull.Value ? (string)objdtSched.Rows[0]["ImageType"] : "Dynamic";
                                
                        setPartitioning = objdtSched.Rows[0]["Partitioning"] != DBNull.Value ? (string)objdtSched.Rows[0]["Partitioning"] : "mbr";
                        
                        setImageBackupMode = objdtSched.Rows[0]["ImageMode"] != DBNull.Value ? (string)objdtSched.Rows[0]["ImageMode"] : "Online";
                    }

                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetScheduleCtls()) : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("SetScheduleCtls() => buSetID : " + buSetID.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Renames a set in SetNames. The return value of update_Data is not checked, and errors
        /// are only logged.
        /// </summary>
        public void UpdateSet(int lngSetId, string strSetName)
        {
            int lngRet = 0;
            string strSQL = "";
            try
            {
                // Database type 0 gets a plain quoted literal. Every other type gets an N-prefixed
                // literal, which SQL Server reads as Unicode text. In both cases the name first
                // passes through Common.ReplaceSingleQuote.
                if (Global.intDBType == 0)
                    strSQL = "Update SetNames Set SetNames.Name = '" + Common.ReplaceSingleQuote(strSetName) + "' WHERE (((SetNames.ID) = " + lngSetId + "));";
                else
                    strSQL = "Update SetNames Set SetNames.Name = N'" + Common.ReplaceSingleQuote(strSetName) + "' WHERE (((SetNames.ID) = " + lngSetId + "));";
                
                lngRet = objDB.update_Data(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(UpdateSet()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("UpdateSet() => lngSetID : " + lngSetId.ToString(), 0, 0);
                Logs.WriteLog("UpdateSet() => strSetName : " + strSetName.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Stores the purge choice text in the Schedule row of one set, with the same literal rules
        /// per database type as UpdateSet.
        /// </summary>
        public void UpdatePurgeValues(int lngSetId, string strPurge)
        {
            int lngRet = 0;
            string strSQL = "";
            try
            {
                if (Global.intDBType == 0)
                    strSQL = "UPDATE [Schedule] SET [Purge] = '" + Common.ReplaceSingleQuote(strPurge) + "' WHERE [SetNameID] = " + lngSetId + "" ?? "";
                else
                    strSQL = "UPDATE [Schedule] SET [Purge] = N'" + Common.ReplaceSingleQuote(strPurge) + "' WHERE [SetNameID] = " + lngSetId + "" ?? "";

                lngRet = objDB.update_Data(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(UpdatePurgeValues()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("UpdatePurgeValues() => lngSetID : " + lngSetId.ToString(), 0, 0);
                Logs.WriteLog("UpdatePurgeValues() => strSetName : " + strPurge.ToString(), 0, 0);
            }
            finally
            {
            }
        }



        /// <summary>
        /// Checks a user name, password and domain by calling LogonUser with the arguments 2 and 0.
        /// The handle it returns is not used afterwards. Returns false when the call reports
        /// failure or throws.
        /// </summary>
        public bool IsValidateCredentials(string userName, string password, string domain)
        {
            bool retValue = false;
            try
            {               
                IntPtr handle = System.IntPtr.Zero;
                retValue = LogonUser(userName, domain, password, 2, 0, ref handle);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(IsValidateCredentials()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("IsValidateCredentials() => userName : " + userName.ToString(), 0, 0);
                Logs.WriteLog("IsValidateCredentials() => domain : " + domain.ToString(), 0, 0);
            }
            finally
            {
            }

            return retValue;
        }

        /// <summary>
        /// Returns strlock with the character at the 0-based Index set to "1", or to "0" when Rev
        /// is true. For example, ("0000", 2, false) gives "0010". If Index is out of range, the
        /// original string is logged and returned unchanged. Note that getBackupLoc counts
        /// positions from 1 while this method counts from 0.
        /// </summary>
        private string Switch(string strlock, Int32 Index, bool Rev)
        {
            try
            {
                if (!Rev)
                    strlock = strlock.Remove(Index, 1).Insert(Index, "1");
                else
                    strlock = strlock.Remove(Index, 1).Insert(Index, "0");
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Switch()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("Switch() => strlock : " + strlock.ToString(), 0, 0);
                Logs.WriteLog("Switch() => Index : " + Index.ToString(), 0, 0);
                Logs.WriteLog("Switch() => Rev : " + Rev.ToString(), 0, 0);
            }
            finally
            {
            }
            return strlock;
        }

        /// <summary>
        /// Decides whether a proposed schedule for SetID clashes with another set's schedule. A
        /// clash needs another set with the same start time text, stored under a different Windows
        /// user name, whose frequency and day settings overlap the proposal. strOpt and strFreq
        /// need at least 6 characters and strWeekday at least 7; shorter strings throw inside the
        /// try, and the method returns false.
        /// </summary>
        public bool CheckTaskSchedulerSet(long SetID, DateTime setDate, string setTime, string strUserName, string strPassword, string strOpt, string strFreq, string strWeekday)
        {
            bool retValue = false;
            try
            {
                int intday = 0;
                // Once set, blocked is never reset, so a single clash on any row decides the
                // result.
                bool blocked = false;
                int intOpt = 0;
                bool[] haOpt = new bool[6];
                bool[] haWeekday = new bool[7];
                bool[] haFreq = new bool[6];
                bool[] haFWeekday = new bool[7];
                string strSQL = "";
                DataTable dtSchedule = new DataTable();

                blocked = false;
                // Weekday numbers run 1 for Sunday to 7 for Saturday. Subtracting one lines them
                // up with the Sunday-first weekday arrays.
                intday = Microsoft.VisualBasic.DateAndTime.Weekday(setDate, Microsoft.VisualBasic.FirstDayOfWeek.Sunday);

                // intOpt ends as the index of the last "1" among the first six characters of
                // strOpt, or 0 when none is set. For example, "000100" gives 3. The same loop
                // turns strFreq into the haOpt flags.
                for (int i = 0; i <= 5; i++)
                {
                    if (strOpt.Substring(i, 1) == "1")
                        intOpt = i;

                    if (strFreq.Substring(i, 1) == "1")
                        haOpt[i] = true;
                    else
                        haOpt[i] = false;
                }

                for (int i = 0; i <= 6; i++)
                {
                    if (strWeekday.Substring(i, 1) == "1")
                        haWeekday[i] = true;
                    else
                        haWeekday[i] = false;
                }

                // Every schedule row is loaded and filtered in memory, not by the query.
                strSQL = "SELECT * FROM Schedule";
                dtSchedule = objDB.get_Data(strSQL);
                if (dtSchedule != null && dtSchedule.Rows.Count > 0)
                {
                    for (int j = 0; j < dtSchedule.Rows.Count; j++)
                    {
                        // Only rows of other sets are compared, and only when the row's StartTime
                        // text equals setTime exactly, so a different date-time format counts as
                        // no match.
                        if (dtSchedule.Rows[j]["SetNameID"].ToString() != SetID.ToString() && dtSchedule.Rows[j]["StartTime"].ToString() == setTime)
                        {
                            // The stored user name is compared with RKey.StringEncrypt of the
                            // proposed user. Rows that match are passed over without being tested,
                            // and other rows go on to the overlap checks.
                            if (dtSchedule.Rows[j]["WindowsUsername"].ToString() != RKey.StringEncrypt(strUserName))
                            {
                                // The other set's frequency and weekday checks are loaded with
                                // NULL treated as false, in the same order SetScheduleCtls uses.
                                haFreq[0] = dtSchedule.Rows[j]["Every"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Every"] : false;
                                haFreq[1] = dtSchedule.Rows[j]["First"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["First"] : false;
                                haFreq[2] = dtSchedule.Rows[j]["Second"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Second"] : false;
                                haFreq[3] = dtSchedule.Rows[j]["Third"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Third"] : false;
                                haFreq[4] = dtSchedule.Rows[j]["Fourth"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Fourth"] : false;
                                haFreq[5] = dtSchedule.Rows[j]["Fifth"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Fifth"] : false;

                                haFWeekday[0] = dtSchedule.Rows[j]["Sun"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Sun"] : false;
                                haFWeekday[1] = dtSchedule.Rows[j]["Mon"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Mon"] : false;
                                haFWeekday[2] = dtSchedule.Rows[j]["Tue"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Tue"] : false;
                                haFWeekday[3] = dtSchedule.Rows[j]["Wed"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Wed"] : false;
                                haFWeekday[4] = dtSchedule.Rows[j]["Thu"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Thu"] : false;
                                haFWeekday[5] = dtSchedule.Rows[j]["Fri"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Fri"] : false;
                                haFWeekday[6] = dtSchedule.Rows[j]["Sat"] != DBNull.Value ? (bool)dtSchedule.Rows[j]["Sat"] : false;

                                // lOpt is the other set's frequency option, and intOpt is the
                                // proposed one. The switch compares the two pairwise. Options 0 to
                                // 3 are handled; any other stored value never blocks.
                                int lOpt = 0;
                                if (Common.IsNumeric(dtSchedule.Rows[j]["Frequency"].ToString()))
                                    lOpt = Convert.ToInt32(dtSchedule.Rows[j]["Frequency"].ToString());
                                else
                                    lOpt = 0;

                                switch (lOpt)
                                {
                                    // An existing schedule with option 0 clashes with every
                                    // proposal at the same time.
                                    case 0:
                                        {
                                            blocked = true;
                                            break;
                                        }

                                    // Against existing option 1: a proposal with option 0 clashes
                                    // outright, options 1 and 2 clash when they share a checked
                                    // weekday, and option 3 clashes when the existing schedule has
                                    // setDate's weekday checked.
                                    case 1:
                                        {
                                            if (intOpt == 0)
                                            {
                                                blocked = true;
                                            }
                                            else if (intOpt == 1 || intOpt == 2)
                                            {
                                                for (int nday = 0; nday <= 6; nday++)
                                                {
                                                    if (haFWeekday[nday] && haWeekday[nday])
                                                    {
                                                        blocked = true;
                                                        break;
                                                    }
                                                }

                                            }
                                            else if (intOpt == 3)
                                            {
                                                // intday is 1-based from Sunday, so a setDate
                                                // falling on a Monday (2) tests haFWeekday[1].
                                                if (haFWeekday[intday - 1])
                                                {
                                                    blocked = true;
                                                }
                                                else
                                                {
                                                }
                                            }
                                            else
                                            {
                                            }
                                            break;
                                        }
                                    // Against existing option 2: option 0 clashes outright, option
                                    // 1 needs a shared weekday, option 2 needs a shared frequency
                                    // check and a shared weekday, and option 3 is decided by the
                                    // month count below.
                                    case 2:
                                        {
                                            if (intOpt == 0)
                                            {
                                                blocked = true;
                                            }
                                            else if (intOpt == 1)
                                            {
                                                for (int nday = 0; nday <= 6; nday++)
                                                {
                                                    if (haFWeekday[nday] && haWeekday[nday])
                                                    {
                                                        blocked = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (intOpt == 2)
                                            {
                                                // The outer index walks the six frequency checks and
                                                // the inner one walks weekday slots 0 to 5. The
                                                // break only leaves the inner loop, but blocked
                                                // stays true.
                                                for (int nday = 0; nday <= 5; nday++)
                                                {
                                                    for (int nweek = 0; nweek <= 5; nweek++)
                                                    {
                                                        if (haFreq[nday] && haOpt[nday] && haFWeekday[nweek] && haWeekday[nweek])
                                                        {
                                                            blocked = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (intOpt == 3)
                                            {
                                                for (int nweek = 0; nweek <= 6; nweek++)
                                                {
                                                    // Only the slot for setDate's weekday can qualify.
                                                    // For example, a Friday setDate has intday 6, so
                                                    // only nweek 5 is tested.
                                                    if (haFWeekday[nweek] && intday == nweek + 1)
                                                    {
                                                        DateTime dMonthStart = System.DateTime.MinValue;
                                                        DateTime dMonthEnd = System.DateTime.MinValue;
                                                        int iday = 0;

                                                        //get start of next month
                                                        dMonthStart = Microsoft.VisualBasic.DateAndTime.DateSerial(Convert.ToInt32(setDate.ToString("yyyy")), Convert.ToInt32(setDate.ToString("MM")) + 1, 1);

                                                        //get the last day of month
                                                        dMonthEnd = dMonthStart.AddDays(-1);

                                                        //get the start day of month
                                                        dMonthStart = Convert.ToDateTime(setDate).AddDays(((setDate.Day - 1) * -1));

                                                        //for each day within dMonthStart and dMonthEnd if the day matches with weeksday of this month
                                                        //increment the weekday counter.
                                                        iday = 0;
                                                        // The span runs from the first of setDate's month to
                                                        // the last day of that month. DateSerial rolls month
                                                        // 13 into January of the next year, so a December
                                                        // date still finds its month end.
                                                        double totalDays = 0;
                                                        totalDays = (dMonthEnd - dMonthStart).TotalDays;
                                                        for (int i = 0; i <= totalDays; i++)
                                                        {
                                                            // Counts the days in the span that share setDate's
                                                            // weekday. A month with five Fridays gives iday 5
                                                            // for a Friday setDate.
                                                            if (Microsoft.VisualBasic.DateAndTime.Weekday(Convert.ToDateTime(dMonthStart).AddDays(i), Microsoft.VisualBasic.FirstDayOfWeek.Sunday) == Microsoft.VisualBasic.DateAndTime.Weekday(setDate, Microsoft.VisualBasic.FirstDayOfWeek.Sunday))
                                                            {
                                                                iday = iday + 1;
                                                            }
                                                        }
                                                        if (iday > 0)
                                                        {
                                                            // The count selects a frequency check: five
                                                            // occurrences test haFreq[4], and four test
                                                            // haFreq[3].
                                                            if (haFreq[iday - 1])
                                                            {
                                                                blocked = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    // Against existing option 3, the other row's SetDate decides.
                                    // Option 0 clashes when that date is on or after setDate.
                                    // Options 1 and 2 apply their weekday and frequency tests only
                                    // in that same case. Option 3 clashes only when the dates are
                                    // equal.
                                    case 3:
                                        {
                                            if (intOpt == 0)
                                            {
                                                if (Convert.ToDateTime(dtSchedule.Rows[j]["SetDate"].ToString()) >= setDate)
                                                {
                                                    blocked = true;
                                                }
                                                else
                                                {
                                                }
                                            }
                                            else if (intOpt == 1)
                                            {
                                                if (Convert.ToDateTime(dtSchedule.Rows[j]["SetDate"].ToString()) >= setDate)
                                                {
                                                    for (int nday = 0; nday <= 6; nday++)
                                                    {
                                                        if (haFWeekday[nday] && haWeekday[nday])
                                                        {
                                                            blocked = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (intOpt == 2)
                                            {
                                                if (Convert.ToDateTime(dtSchedule.Rows[j]["SetDate"].ToString()) >= setDate)
                                                {
                                                    for (int nday = 0; nday <= 5; nday++)
                                                    {
                                                        for (int nweek = 0; nweek <= 5; nweek++)
                                                        {
                                                            if (haFreq[nday] && haOpt[nday] && haFWeekday[nweek] && haWeekday[nweek])
                                                            {
                                                                blocked = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            else if (intOpt == 3)
                                            {
                                                if (Convert.ToDateTime(dtSchedule.Rows[j]["SetDate"].ToString()) == setDate)
                                                {
                                                    blocked = true;
                                                }
                                                else
                                                {
                                                }
                                            }
                                            else
                                            {
                                            }
                                            break;
                                        }
                                }
                            }

                            // retValue is updated only for rows that pass the time filter. Because
                            // blocked never returns to false, the first clash ends the scan and
                            // becomes the result.
                            retValue = blocked;
                            if (blocked) break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(CheckTaskSchedulerSet()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => SetID : " + SetID.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => setDate : " + setDate.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => setTime : " + setTime.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => strUserName : " + strUserName.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => strOpt : " + strOpt.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => strFreq : " + strFreq.ToString(), 0, 0);
                Logs.WriteLog("CheckTaskSchedulerSet() => strWeekday : " + strWeekday.ToString(), 0, 0);
            }
            finally
            {
            }

            return retValue;
        }


        #endregion Private Functions
        #region Windows Task Scheduler Functions

        /// <summary>
        /// Shared path of the client executable. CreateWindowsTask sets it before it builds the
        /// task, and it is static, so every form instance sees the last value written.
        /// </summary>
        public static string ApplicationExe { get; set; }
        /// <summary>
        /// Builds the Windows task named "rb-" plus strTaskName in a fixed order: create the task,
        /// set the executable, set the "run &lt;name&gt;" argument, apply the flags, then set the
        /// account. Each helper returns 0 on success. A failure in the argument step is only
        /// logged, and the flags and account are still applied afterwards.
        /// </summary>
        public void CreateWindowsTask(string strTaskName, string strUser, string strPass, string strFlags, int intTaskStatus, bool bSilent)
        {
            string procName = "rClient.frmSchedule.CreateWindowsTask";
            try
            {

                bool result = false;
                string strNamee = null;

                int iRet = 0;
                bool bRet = false;

                // Common.AppendBS is applied to the application folder before "rbClient.exe" is
                // appended, so the executable path is built from Global.ApplicationFolder.
                ApplicationExe = Common.AppendBS(Global.ApplicationFolder) + "rbClient.exe";
                // If this first creation reports failure, none of the later steps run, and the
                // method returns quietly through the return below.
                result = TaskCreation("rb-" + strTaskName, intTaskStatus, bSilent);

                if (result)
                {
                    strNamee = ApplicationExe;

                    iRet = ApplicationName("rb-" + strTaskName, strNamee);
                    // A non-zero result from setting the executable triggers a single retry: the
                    // task is created again with status 1 and the executable is set once more. If
                    // the retry fails too, only a log line is written.
                    if (iRet == 0)
                    {
                        bRet = true;
                    }
                    else
                    {
                        if (TaskCreation("rb-" + strTaskName, 1, bSilent))
                        {
                            iRet = ApplicationName("rb-" + strTaskName, strNamee);
                            if (iRet == 0)
                            {
                                bRet = true;
                            }
                            else
                            {
                                if (bSilent)
                                {
                                    Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                                }
                                else
                                {
                                    Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                                }
                            }
                        }
                    }

                    if (bRet)
                    {
                        iRet = ApplicationParameter("rb-" + strTaskName, "run " + strTaskName);
                        if (iRet == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            if (bSilent)
                            {
                                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                            }
                            else
                            {
                                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                            }
                        }

                        SetScheduleFlags("rb-" + strTaskName, strFlags);

                        // An empty user or empty password sends the placeholder pair "P","P" with
                        // mode 0 instead of the given credentials.
                        if (strUser == "" || strPass == "")
                        {
                            iRet = ChangeUser("rb-" + strTaskName, "P", "P", 0);
                        }
                        else
                        {
                            iRet = ChangeUser("rb-" + strTaskName, strUser, strPass, 1);
                        }
                        if (iRet == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            if (bSilent)
                            {
                                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                            }
                            else
                            {
                                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
                            }
                        }
                    }
                }
                // A normal run returns here, so the failure log after the catch is written only
                // when an exception was caught.
                return;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(CreateWindowsTask()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("CreateWindowsTask() => strTaskName : " + strTaskName.ToString(), 0, 0);
                Logs.WriteLog("CreateWindowsTask() => strUser : " + strUser.ToString(), 0, 0);
                Logs.WriteLog("CreateWindowsTask() => strFlags : " + strFlags.ToString(), 0, 0);
                Logs.WriteLog("CreateWindowsTask() => intTaskStatus : " + intTaskStatus.ToString(), 0, 0);
                Logs.WriteLog("CreateWindowsTask() => bSilent : " + bSilent.ToString(), 0, 0);
            }
            finally
            {
            }

            // Reached only through the catch. The task name is logged on both branches of bSilent.
            if (bSilent)
            {
                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
            }
            else
            {
                Logs.WriteLog("[Failure] in Module: " + procName + ": TaskName:rb-" + strTaskName, 0, 0);
            }
        }
        #endregion Windows Task Scheduler Functions      
    }
}
