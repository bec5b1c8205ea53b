/*
 * Saves one backup set's schedule settings to the Schedule table and then rebuilds the set's
 * scheduled-task triggers for the frmBackupSchedule form. SaveScheduleCtls reads the set's
 * existing row and builds an UPDATE or an INSERT string in one of two SQL dialects, chosen by
 * Global.intDBType. It runs that string through objDB.update_Data. After an insert it calls
 * itself, so the update path then runs against the new row. The update path sets the force-full
 * flag from the set type, re-designates archived files when Permanent flipped, and replaces the
 * "rb-" trigger. SqlText doubles single quotes in the text values placed into that SQL, and the
 * close link hides the form and clears Global.newsetid.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;

namespace rClient
{
    public partial class frmBackupSchedule : Form
    {
        /// <summary>
        /// Saves the schedule for one backup set by updating its Schedule row or inserting one if
        /// none exists. It then marks the set as full or archiving, refreshes archived file
        /// designations if Permanent changed, and rebuilds the "rb-" + strTaskName triggers.
        /// Exceptions are logged and not rethrown, so the caller cannot tell whether the save
        /// succeeded. A new row is inserted and then updated, so it also gets the columns only the
        /// update writes.
        /// </summary>
        public void SaveScheduleCtls(long buSetID,
                                    ref int intoptFreq,
                                    ref bool[] arrchkFreq,
                                    ref bool[] arrchkWeekdays,
                                    ref DateTime setDate,
                                    ref DateTime setTime,
                                    ref DateTime setServerTime,
                                    ref int setWindow,
                                    ref int setSetsOnServer,
                                    ref int setStoreMethod,
                                    ref int setPermanent,
                                    ref int setPurgeByDate,
                                    ref int setPurgeDays,
                                    ref int setSessionQuota,
                                    ref int setCompLevel,
                                    ref int setEncryptMethod,
                                    ref long lngPatchNumber,
                                    ref long lngPatchThreshold,
                                    ref long lngPatchMode,
                                    ref long lngShutdown,
                                    ref bool bTaskSch,
                                    ref string strTaskUser,
                                    ref string strTaskPass,
                                    ref string strFlags,
                                    ref int intSelection,
                                    ref int bPurgeDel,
                                    string strTaskName,
                                    string gfNETReadyFlags,
                                    string setBackupLoc,
                                    string setPurge,
                                    string gSuspended,
                                    ref int KLVersioning,
                                    ref string RepeatTaskevery,
                                    ref string Foradurationof,
                                    ref bool StopAllrunningtasks,
                                    ref string Stoptaskifitrunslongerthan,
                                    ref int BackupWindow,
                                    ref int Split,
                                    ref int ThresholdSize,
                                    ref int ChunkSize,
                                    ref string CloudBackupLocation)
        {
            // Any exception lands in the catch below, which logs it and returns normally. This
            // includes a database error, an Int32 overflow when buSetID is converted, or an index
            // error when arrchkFreq has fewer than six entries or arrchkWeekdays fewer than seven.
            try
            {
                // bCTD records that the archiving flag changed and later triggers
                // DesignatePermanentBackupSet. bServerSchedule keeps the UseTaskScheduler value
                // stored before this save. bWeekSelected marks, inside the intoptFreq 2 loop, that
                // the current week slot is checked.
                bool bCTD = false,
                     bServerSchedule = false,
                     bWeekSelected = false;
                // strSun collects the seven-character weekday mask for CreateTrigger and strMon
                // the week-slot mask. strWeekdays holds strMon after padding.
                string strSun = "",
                       strMon = "",
                       strWeekdays = "",
                       sSQL = "";
                // iReturn receives the result of update_Data and later the status code of each
                // CreateTrigger call.
                int iReturn = 0,
                    runExists = 0;
                System.Data.DataTable dts = new System.Data.DataTable();

                // buSetID is a long, so it is concatenated without quotes. The same value keys the
                // UPDATE's WHERE clause and the INSERT's SetNameID.
                sSQL = "Select * From Schedule Where SetNameID = " + buSetID;

                dts = objDB.get_Data(sSQL);
                // A null result or an empty table both mean no schedule row exists for this set,
                // so the first save of a new set takes the insert branch below.
                if (dts != null && dts.Rows.Count > 0)
                {
                    string sUserName = "",
                           sPassword = "";

                    bool bOldPermanent;
                    bool bNewPermanent;

                    // A DBNull Permanent counts as false. The new value is true only when
                    // setPermanent is exactly 1, so a stored false and a setPermanent of 0 or 2
                    // leave bCTD false.
                    bOldPermanent = dts.Rows[0]["Permanent"] != DBNull.Value ? (bool)dts.Rows[0]["Permanent"] : false;
                    bNewPermanent = (setPermanent == 1) ? true : false;

                    //If Archiving Option Changed
                    if (bOldPermanent != bNewPermanent)
                        bCTD = true;

                    // This is read from the row before the UPDATE overwrites UseTaskScheduler, so
                    // it reflects the previous save.
                    bServerSchedule = dts.Rows[0]["UseTaskScheduler"] != DBNull.Value ? (bool)dts.Rows[0]["UseTaskScheduler"] : false;

                    // By default the task credentials are stored encrypted by RKey.StringEncrypt.
                    // With the override flag set they are stored as given, after
                    // Common.ReplaceSingleQuote. Either way they are embedded below without
                    // SqlText.
                    if (Global.bOverrideEncryptTaskUNPW == false)
                    {
                        sUserName = RKey.StringEncrypt(strTaskUser);
                        sPassword = RKey.StringEncrypt(strTaskPass);
                    }
                    else
                    {
                        sUserName = Common.ReplaceSingleQuote(strTaskUser);
                        sPassword = Common.ReplaceSingleQuote(strTaskPass);
                    }

                    // Dialect 0 writes booleans as 1 or 0 with no date prefix. Any other value
                    // writes SQL Server syntax: a "Set DateFormat mdy" batch prefix,
                    // 'True'/'False' string literals and N'' Unicode literals for the credentials.
                    if (Global.intDBType == 0)
                    {
                        // Convert.ToString of a bool gives "True" or "False", which is lowercased
                        // and compared with "true". For example, arrchkFreq[2] set to true writes
                        // [Second] = 1. Index 0 feeds Every and indexes 1 to 5 feed First to
                        // Fifth.
                        sSQL = "Update [Schedule] Set " +
                            "[Frequency] = " + intoptFreq + ", " +
                            "[Every] = " + ((Convert.ToString(arrchkFreq[0]).ToLower() == "true") ? 1 : 0).ToString() + ", " +
                            "[First] = " + ((Convert.ToString(arrchkFreq[1]).ToLower() == "true") ? 1 : 0).ToString() + ", " +
                            "[Second] = " + ((Convert.ToString(arrchkFreq[2]).ToLower() == "true") ? 1 : 0).ToString() + ", " +
                            "[Third] = " + ((Convert.ToString(arrchkFreq[3]).ToLower() == "true") ? 1 : 0).ToString() + ", " +
                            "[Fourth] = " + ((Convert.ToString(arrchkFreq[4]).ToLower() == "true") ? 1 : 0).ToString() + ", " +
                            "[Fifth] = " + ((Convert.ToString(arrchkFreq[5]).ToLower() == "true") ? 1 : 0).ToString() + ", ";
                        // Index 0 is Sun through index 6 Sat. The trigger mask built later reads
                        // arrchkWeekdays in this same order.
                        sSQL += "[Sun] = " + ((Convert.ToString(arrchkWeekdays[0]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Mon] = " + ((Convert.ToString(arrchkWeekdays[1]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Tue] = " + ((Convert.ToString(arrchkWeekdays[2]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Wed] = " + ((Convert.ToString(arrchkWeekdays[3]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Thu] = " + ((Convert.ToString(arrchkWeekdays[4]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Fri] = " + ((Convert.ToString(arrchkWeekdays[5]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", [Sat] = " + ((Convert.ToString(arrchkWeekdays[6]).ToLower() == "true") ? 1 : 0).ToString() + ", ";

                        // The "/" in a .NET custom date format is replaced by the current
                        // culture's date separator. TimeOfDay is a TimeSpan and prints as
                        // hh:mm:ss, for example 14:30:00, while the insert writes HH:mm, for
                        // example 14:30.
                        sSQL += "[SetDate] = '" + setDate.ToString("MM/dd/yyyy") + "', " +
                            "[StartTime] = '" + setTime.TimeOfDay + "', " +
                            "[ServerTime] = '" + setTime.TimeOfDay + "', " +
                            "[SetsOnServer] = " + setSetsOnServer + ", " +
                            "[StoreMethod] = " + setStoreMethod + ", " +
                            "[Window] = " + setWindow + ", " +
                            "[BackupWindow] = " + BackupWindow + ", ";

                        // Permanent is written as the raw integer setPermanent, and SizeLimit
                        // takes setSessionQuota.
                        sSQL += "[Permanent] = " + Convert.ToString(setPermanent) +
                             ", [PurgeDays] = " + setPurgeDays +
                             ", [SizeLimit] = " + setSessionQuota +
                             ", [CompLevel] = " + setCompLevel + ", " +
                            "[EncryptMethod] = " + setEncryptMethod + ", " +
                            "[PatchNumber] = " + lngPatchNumber + ", " +
                            "[PatchThreshold] = " + lngPatchThreshold + ", " +
                            "[PatchMode] = " + lngPatchMode + ", ";
                        // These columns appear only in the UPDATE: Shutdown, the patch values,
                        // UseTaskScheduler, the credentials, SchedulerFlags, FileSelection,
                        // PurgeDeleted and NETReady. That is why a new row has to pass through
                        // this branch too.
                        sSQL += "[Shutdown] = " + lngShutdown +
                             ", [UseTaskScheduler] = " + ((Convert.ToString(bTaskSch).ToLower() == "true") ? 1 : 0).ToString() +
                             ", [WindowsUserName] = '" + sUserName + "', " +
                            "[WindowsPassword] = '" + sPassword + "', " +
                            "[SchedulerFlags] = '" + SqlText(strFlags) + "', " +
                            "[FileSelection] = " + intSelection + ", ";

                        // Unlike the other flags, StopAllrunningtasks is stored as the text "True"
                        // or "False" in both dialects, never as 1 or 0.
                        sSQL += "[KLVersion] = " + KLVersioning +
                             ", [RepeatTaskevery] = '" + SqlText(RepeatTaskevery) + "'" +
                             ", [Foradurationof] = '" + SqlText(Foradurationof) + "'" +
                             ", [Stoptaskifitrunslongerthan] = '" + SqlText(Stoptaskifitrunslongerthan) + "'" +
                             ", [StopAllrunningtasks] = '" + Convert.ToString(StopAllrunningtasks) + "', ";

                        // PurgeDeleted takes the int bPurgeDel directly. The text values on this
                        // and the following lines are passed through SqlText so that an embedded
                        // quote does not end the literal.
                        sSQL += "[PurgeDeleted] = " + bPurgeDel +
                            ", [NETReady] = '" + SqlText(gfNETReadyFlags) + "', " +
                            "[BackupLocation] = '" + SqlText(setBackupLoc) + "', " +
                            "[Purge] = '" + SqlText(setPurge) + "', ";

                        // CntCTD is written from Global.frmchkc2dval without SqlText. The WHERE
                        // clause limits the update to this set's single row.
                        sSQL += "[CntCTD] = '" + Global.frmchkc2dval + "', " +
                            "[Suspended] = '" + SqlText(gSuspended) + "', " +
                            "[Split] = " + Split + ", " +
                            "[ThresholdSize] = " + ThresholdSize + ", " +
                            "[ChunkSize] = " + ChunkSize + ", " +
                            "[CloudBackupLocation] = '" + SqlText(CloudBackupLocation) + "'" +
                            " Where [SetNameID] = " + buSetID;
                    }
                    else
                    {
                        // Both statements go in one batch, so DateFormat mdy is in effect when
                        // SetDate is parsed as month/day/year. The 'True'/'False' strings are
                        // converted by the server into the bit columns.
                        sSQL = "Set DateFormat mdy; Update [Schedule] Set " +
                            "[Frequency] = " + intoptFreq +
                            ", [Every] = '" + Convert.ToString(arrchkFreq[0]) + "'" +
                            ", [First] = '" + Convert.ToString(arrchkFreq[1]) + "'" +
                            ", [Second] = '" + Convert.ToString(arrchkFreq[2]) + "'" +
                            ", [Third] = '" + Convert.ToString(arrchkFreq[3]) + "'" +
                            ", [Fourth] = '" + Convert.ToString(arrchkFreq[4]) + "'" +
                            ", [Fifth] = '" + Convert.ToString(arrchkFreq[5]) + "', ";
                        sSQL += "[Sun] = '" + Convert.ToString(arrchkWeekdays[0]) + "'" +
                            ", [Mon] = '" + Convert.ToString(arrchkWeekdays[1]) + "'" +
                            ", [Tue] = '" + Convert.ToString(arrchkWeekdays[2]) + "'" +
                            ", [Wed] = '" + Convert.ToString(arrchkWeekdays[3]) + "'" +
                            ", [Thu] = '" + Convert.ToString(arrchkWeekdays[4]) + "'" +
                            ", [Fri] = '" + Convert.ToString(arrchkWeekdays[5]) + "'" +
                            ", [Sat] = '" + Convert.ToString(arrchkWeekdays[6]) + "', ";

                        // The date, time and numeric columns are the same as in the dialect 0
                        // update, so a change to one branch needs the matching change in the
                        // other.
                        sSQL += "[SetDate] = '" + setDate.ToString("MM/dd/yyyy") + "', " +
                            "[StartTime] = '" + setTime.TimeOfDay + "', " +
                            "[ServerTime] = '" + setTime.TimeOfDay + "', " +
                            "[SetsOnServer] = " + setSetsOnServer + ", " +
                            "[StoreMethod] = " + setStoreMethod + ", " +
                            "[Window] = " + setWindow + ", " +
                            "[BackupWindow] = " + BackupWindow + ", ";

                        sSQL += "[Permanent] = " + Convert.ToString(setPermanent) +
                             ", [PurgeDays] = " + setPurgeDays +
                             ", [SizeLimit] = " + setSessionQuota +
                             ", [CompLevel] = " + setCompLevel + ", " +
                            "[EncryptMethod] = " + setEncryptMethod + ", " +
                            "[PatchNumber] = " + lngPatchNumber + ", " +
                            "[PatchThreshold] = " + lngPatchThreshold + ", " +
                            "[PatchMode] = " + lngPatchMode + ", ";
                        // UseTaskScheduler takes 'True' or 'False', and the N prefix marks the
                        // already-encoded credentials as Unicode literals.
                        sSQL += "[Shutdown] = " + lngShutdown +
                             ", [UseTaskScheduler] = '" + Convert.ToString(bTaskSch) + "'" +
                             ", [WindowsUserName] = N'" + sUserName + "'" +
                             ", [WindowsPassword] = N'" + sPassword + "'" +
                             ", [SchedulerFlags] = '" + SqlText(strFlags) + "'" +
                             ", [FileSelection] = " + intSelection + ", ";

                        sSQL += "[KLVersion] = " + KLVersioning +
                             ", [RepeatTaskevery] = '" + SqlText(RepeatTaskevery) + "'" +
                             ", [Foradurationof] = '" + SqlText(Foradurationof) + "'" +
                             ", [Stoptaskifitrunslongerthan] = '" + SqlText(Stoptaskifitrunslongerthan) + "'" +
                             ", [StopAllrunningtasks] = '" + Convert.ToString(StopAllrunningtasks) + "', ";

                        sSQL += "[PurgeDeleted] = " + bPurgeDel +
                            ", [NETReady] = '" + SqlText(gfNETReadyFlags) + "', " +
                            "[BackupLocation] = '" + SqlText(setBackupLoc) + "', " +
                            "[Purge] = '" + SqlText(setPurge) + "', ";

                        sSQL += "[CntCTD] = '" + Global.frmchkc2dval + "', " +
                            "[Suspended] = '" + SqlText(gSuspended) + "', " +
                            "[Split] = " + Split + ", " +
                            "[ThresholdSize] = " + ThresholdSize + ", " +
                            "[ChunkSize] = " + ChunkSize + ", " +
                            "[CloudBackupLocation] = '" + SqlText(CloudBackupLocation) + "'" +
                            " Where [SetNameID] = " + buSetID;
                    }
                    // The returned count is not inspected; the flow continues to the designation
                    // and trigger steps whatever update_Data reports.
                    iReturn = objDB.update_Data(sSQL);
                }
                else
                {
                    //Inserting.
                    if (Global.intDBType == 0)
                    {
                        // The values list below must follow this column order exactly. Here
                        // Window, StoreMethod and SetsOnServer appear in a different order from
                        // the UPDATE, so a new column needs its value added at the same position.
                        sSQL = "Insert Into Schedule([SetNameID], [Frequency], [Every], [First], [Second], [Third], [Fourth], [Fifth], [Sun], [Mon], [Tue], [Wed], [Thu], [Fri], [Sat], [SetDate], [StartTime], [ServerTime], [Window], [StoreMethod], [SetsOnServer], [Permanent], [PurgeDays], [SizeLimit], [CompLevel], [EncryptMethod], [BackupLocation], [Purge], [CntCTD], [Suspended], [KLVersion], [RepeatTaskevery], [Foradurationof], [StopAllrunningtasks], [Stoptaskifitrunslongerthan], [BackupWindow], [Split], [ThresholdSize], [ChunkSize], [CloudBackupLocation]) ";
                        sSQL += "Values(" + buSetID +
                            ", " + intoptFreq +
                            ", " + ((Convert.ToString(arrchkFreq[0]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkFreq[1]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkFreq[2]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkFreq[3]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkFreq[4]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkFreq[5]).ToLower() == "true") ? 1 : 0).ToString();
                        sSQL += ", " + ((Convert.ToString(arrchkWeekdays[0]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[1]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[2]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[3]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[4]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[5]).ToLower() == "true") ? 1 : 0).ToString() +
                            ", " + ((Convert.ToString(arrchkWeekdays[6]).ToLower() == "true") ? 1 : 0).ToString();
                        // Permanent and SizeLimit are quoted here, although the UPDATE writes them
                        // unquoted. StartTime and ServerTime are written as 24-hour HH:mm, the
                        // latter from setServerTime.
                        sSQL += ", '" + setDate.ToString("MM/dd/yyyy") + "'" +
                            ", '" + setTime.ToString("HH:mm") + "'" +
                            ", '" + setServerTime.ToString("HH:mm") + "'" +
                            ", " + setWindow +
                            ", " + setStoreMethod +
                            ", " + setSetsOnServer +
                            ", '" + setPermanent + "'" +
                            ", " + setPurgeDays +
                            ", '" + setSessionQuota + "'" +
                            ", " + setCompLevel +
                            ", " + setEncryptMethod +
                            ", '" + SqlText(setBackupLoc) + "'" +
                            ", '" + SqlText(setPurge) + "'" +
                            ", '" + Global.frmchkc2dval + "'" +
                            ", '" + SqlText(gSuspended) + "'" +
                            ", " + KLVersioning +
                            ", '" + SqlText(RepeatTaskevery) + "'" +
                            ", '" + SqlText(Foradurationof) + "'" +
                            ", '" + Convert.ToString(StopAllrunningtasks) + "'" +
                            ", '" + SqlText(Stoptaskifitrunslongerthan) + "'" +
                            ", " + BackupWindow +
                            ", " + Split +
                            ", " + ThresholdSize +
                            ", " + ChunkSize +
                            ", '" + SqlText(CloudBackupLocation) + "')";
                    }
                    else
                    {
                        // This is the SQL Server form of the same insert, with the DateFormat
                        // prefix and 'True'/'False' flags. It uses the same column order as the
                        // dialect 0 insert.
                        sSQL = "Set DateFormat mdy; Insert Into Schedule([SetNameID], [Frequency], [Every], [First], [Second], [Third], [Fourth], [Fifth], [Sun], [Mon], [Tue], [Wed], [Thu], [Fri], [Sat], [SetDate], [StartTime], [ServerTime], [Window], [StoreMethod], [SetsOnServer], [Permanent], [PurgeDays], [SizeLimit], [CompLevel], [EncryptMethod], [BackupLocation], [Purge], [CntCTD], [Suspended], [KLVersion], [RepeatTaskevery], [Foradurationof], [StopAllrunningtasks], [Stoptaskifitrunslongerthan], [BackupWindow], [Split], [ThresholdSize], [ChunkSize], [CloudBackupLocation]) ";
                        sSQL += "Values(" + buSetID +
                            ", " + intoptFreq +
                            ", '" + Convert.ToString(arrchkFreq[0]) + "'" +
                            ", '" + Convert.ToString(arrchkFreq[1]) + "'" +
                            ", '" + Convert.ToString(arrchkFreq[2]) + "'" +
                            ", '" + Convert.ToString(arrchkFreq[3]) + "'" +
                            ", '" + Convert.ToString(arrchkFreq[4]) + "'" +
                            ", '" + Convert.ToString(arrchkFreq[5]) + "'";
                        sSQL += ", '" + Convert.ToString(arrchkWeekdays[0]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[1]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[2]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[3]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[4]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[5]) + "'" +
                            ", '" + Convert.ToString(arrchkWeekdays[6]) + "'";
                        sSQL += ", '" + setDate.ToString("MM/dd/yyyy") + "'" +
                            ", '" + setTime.ToString("HH:mm") + "'" +
                            ", '" + setServerTime.ToString("HH:mm") + "'" +
                            ", " + setWindow +
                            ", " + setStoreMethod +
                            ", " + setSetsOnServer +
                            ", '" + setPermanent + "'" +
                            ", " + setPurgeDays +
                            ", '" + setSessionQuota + "'" +
                            ", " + setCompLevel +
                            ", " + setEncryptMethod +
                            ", '" + SqlText(setBackupLoc) + "'" +
                            ", '" + SqlText(setPurge) + "'" +
                            ", '" + Global.frmchkc2dval + "'" +
                            ", '" + SqlText(gSuspended) + "'" +
                            ", " + KLVersioning +
                            ", '" + SqlText(RepeatTaskevery) + "'" +
                            ", '" + SqlText(Foradurationof) + "'" +
                            ", '" + Convert.ToString(StopAllrunningtasks) + "'" +
                            ", '" + SqlText(Stoptaskifitrunslongerthan) + "'" +
                            ", " + BackupWindow +
                            ", " + Split +
                            ", " + ThresholdSize +
                            ", " + ChunkSize +
                            ", '" + SqlText(CloudBackupLocation) + "')";
                    }
                    // The row now exists, so the nested call below finds it with get_Data and
                    // takes the update branch.
                    iReturn = objDB.update_Data(sSQL);
                    // The insert leaves out the columns only the update writes (FileSelection, Shutdown, NETReady...):
                    // the row stands now, so the update writes them, then the designation and triggers follow once.
                    SaveScheduleCtls(buSetID, ref intoptFreq, ref arrchkFreq, ref arrchkWeekdays, ref setDate, ref setTime, ref setServerTime, ref setWindow, ref setSetsOnServer, ref setStoreMethod, ref setPermanent, ref setPurgeByDate, ref setPurgeDays, ref setSessionQuota, ref setCompLevel, ref setEncryptMethod, ref lngPatchNumber, ref lngPatchThreshold, ref lngPatchMode, ref lngShutdown, ref bTaskSch, ref strTaskUser, ref strTaskPass, ref strFlags, ref intSelection, ref bPurgeDel, strTaskName, gfNETReadyFlags, setBackupLoc, setPurge, gSuspended, ref KLVersioning, ref RepeatTaskevery, ref Foradurationof, ref StopAllrunningtasks, ref Stoptaskifitrunslongerthan, ref BackupWindow, ref Split, ref ThresholdSize, ref ChunkSize, ref CloudBackupLocation);
                    // Without this return, the outer call would fall through and rebuild the
                    // trigger a second time after the nested call had already done so.
                    return;
                }

                //Designate the Set as a Full-type or Archiving-type.

                //Archiving or GFS
                if (GetSetType(Convert.ToInt32(buSetID)) == 3)
                    UpdateForceFull(Convert.ToInt32(buSetID), "True");
                else
                    UpdateForceFull(Convert.ToInt32(buSetID), "False");

                //End of Designation

                //CTD files need to be updated if the backup level changes.
                if (bCTD)
                    DesignatePermanentBackupSet(Convert.ToInt32(buSetID), setPermanent == 1 ? true : false);

                //Scheduler Trigger assignment
                bTaskSch = true;
                // Trigger assignment starts here. The nested call on a new row runs it itself; the
                // outer call skips it by the return above.
                if (bTaskSch)
                {
                    // The old trigger is removed first, so each save replaces the "rb-" task's
                    // schedule instead of adding to it.
                    DeleteTrigger("rb-" + strTaskName);
                    // When intoptFreq is 4 or more, no trigger is created, and the task is left
                    // without the trigger just deleted.
                    if (intoptFreq < 4)
                    {
                        // This builds one character per weekday, Sunday first. For example, Monday
                        // and Friday checked gives strSun "0100010".
                        for (int intOffset = 0; intOffset <= 6; intOffset++)
                        {
                            if (arrchkWeekdays[intOffset])
                                strSun += "1";
                            else
                                strSun += "0";
                        }

                        // intoptFreq 2 creates one trigger per checked week slot. Other values
                        // below 4 create one trigger with an empty strMon.
                        if (intoptFreq == 2)
                        {
                            // Only slots 1 to 5 (First to Fifth) are read here; slot 0, Every, is
                            // skipped.
                            for (int intOffset = 1; intOffset <= 5; intOffset++)
                            {
                                if (arrchkFreq[intOffset])
                                {
                                    // Each pass appends one character, so after pass n strMon is n
                                    // characters long. For example, with slot 2 checked, pass 2
                                    // ends with strMon "01".
                                    strMon += "1";
                                    bWeekSelected = true;
                                }
                                else
                                {
                                    strMon += "0";
                                }
                                if (bWeekSelected)
                                {
                                    // The partial mask is padded with "0" to five characters, so
                                    // each trigger's week mask carries a single 1, at this slot.
                                    strWeekdays = Common.PadStr(strMon, "0", 5, true);
                                    // The hour and minute come from setTime and the start date
                                    // from setDate. intoptFreq is passed as its decimal text,
                                    // along with the two masks.
                                    iReturn = CreateTrigger("rb-" + strTaskName, setTime.Hour, setTime.Minute, intoptFreq.ToString(), strSun, strWeekdays, setDate.Year, setDate.Month, setDate.Day);
                                    // A nonzero status is only logged; the loop goes on to create
                                    // triggers for the remaining slots.
                                    if (iReturn != 0)
                                    {
                                        Logs.WriteLog("PadStr() => Ex : Error in assigning Schedules for the Scheduled Task, Name: rb-" + strTaskName, 0, 0);
                                    }
                                    // strMon is reset to intOffset zeros. For example, after slot
                                    // 2 it becomes "00", so slot 4 later builds "0001" before
                                    // padding.
                                    strMon = Common.PadStr("", "0", intOffset, true);
                                    bWeekSelected = false;
                                }
                            }
                        }
                        else
                        {
                            // For intoptFreq 0, 1 or 3, strMon is still the empty string here and
                            // is passed as the week mask.
                            iReturn = CreateTrigger("rb-" + strTaskName, setTime.Hour, setTime.Minute, intoptFreq.ToString(), strSun, strMon, setDate.Year, setDate.Month, setDate.Day);
                            if (iReturn != 0)
                            {
                                Logs.WriteLog("PadStr() => Ex : Error in assigning Schedules for the Scheduled Task, Name: rb-" + strTaskName, 0, 0);
                            }
                        }
                    }
                }
                else
                {
                    if (bServerSchedule)
                    {
                        runExists = TaskStatus("rb-" + strTaskName);
                        runExists = 0; //Bad Hack to force recreate task. Added for 12245.
                        if (runExists != 1)
                        {
                            deleteTask("rb-" + strTaskName);

                            string sFilePath = "";
                            sFilePath = Common.AppendBS(Global.ClientDB) + "SchWrap.exe";

                            if (!(File.Exists(sFilePath)))
                            {
                                Logs.WriteLog("Cannot Run " + Common.AppendBS(Global.ClientDB) + "SchWrap.exe", 0, 0);
                            }
                            else
                            {
                                string sShellArg = " \"/s\" \"rb-" + strTaskName + "\" \"S\" \"S\" \"D\"";

                                Logs.WriteLog("PadStr() => sShellArgument : " + sShellArg, 0, 0);
                                Common.RunExternalExe(sFilePath, sShellArg, "Hidden");
                            }
                        }
                    }
                }
                //End of Scheduler Trigger assignment
            }
            catch (Exception exp)
            {
                // The error text and the identifying string arguments are written one per log
                // line. The exception is not rethrown, so the method returns as if it had
                // succeeded.
                Logs.WriteLog("Excp(SaveScheduleCtls()) - Ex : " + exp.Message.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => buSetID : " + buSetID.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => strTaskName : " + strTaskName.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => gfNETReadyFlags : " + gfNETReadyFlags.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => setBackupLoc : " + setBackupLoc.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => setPurge : " + setPurge.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls() => gSuspended : " + gSuspended.ToString(), 0, 0);
            }
            finally { }
        }


        /// <summary>
        /// This closes the form without disposing it. Resetting Global.newsetid to 0 clears the
        /// new-set id.
        /// </summary>
        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Global.newsetid = 0;
            // Hide keeps the form instance and its controls alive, so it can be shown again later.
            this.Hide();
            // Setting Parent to null removes the form from its parent's Controls collection.
            this.Parent = null;
        }


        /// <summary>
        /// This prepares text for embedding between single quotes in the SQL built above. A null
        /// becomes "", and every ' is doubled, so "it's" becomes "it''s".
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
