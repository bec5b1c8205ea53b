/*
 * Builds Windows batch scripts that pass one source file through GSplit, and resets the RSplit
 * working folder and table. The shadow-copy builder writes a two-pass script: VSHADOW snapshots
 * the source drive, the snapshot is mapped to a free drive letter, and the file is read from
 * there. The portable builder writes a one-pass script that reads the live drive. Both builders
 * write the same GSplit\GsplitWithVSS.bat under gsClientPath, so the later call replaces the
 * earlier script. Each script takes the source file as its first argument and the destination
 * folder as its second. It reports trouble through GS-##...##.TXT marker files in that folder.
 */
#region Using directives

using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Threading;
using System.Management;

#endregion

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// This method writes batch file content to a defined text file.
        /// This batch file will communicates with GsplitWithVSS.exe while splitting files.
        /// </summary>
        /// <param name="sSplitSize"></param>
        private void Create_GsplitWithVSS_BatchFile(string sSplitSize, string sGPFName, string sMinFileSize, bool isMinFile, string sBBCatID)
        {
            // Builds the shadow-copy variant. The script runs twice. In the first pass it receives
            // the source file, the destination folder and an OS suffix, then starts VSHADOW, which
            // snapshots the source drive and runs this same script again as a callback. The
            // callback pass maps the snapshot to a free drive letter and either copies or splits
            // the file from there. Any failure while writing the script is only logged; nothing is
            // returned or rethrown to the caller.
            try
            {
                // Relative name under the client folder. The portable builder uses this same name,
                // so each call replaces whatever the other wrote.
                string sFileName = AppendBS("GSplit") + "GsplitWithVSS.bat";

                //need to delete if file is already exists
                try
                {
                    // A failed delete is ignored here. The StreamWriter below overwrites an
                    // existing file anyway, so only a file that cannot be opened reaches the outer
                    // catch.
                    if (File.Exists(AppendBS(gsClientPath) + sFileName))
                    {
                        File.Delete(AppendBS(gsClientPath) + sFileName);
                    }
                }
                catch (Exception ex)
                {
                }

                string strFilePath = "Q";

                // getAvailableDriveLetters supplies the letter the snapshot will be mounted on.
                // The initial Q is replaced by its result and restored only when that result is
                // null or empty.
                strFilePath = getAvailableDriveLetters();



                // A bare letter is expected, because a colon is appended when it is written; e.g.
                // a result of R becomes SET FREE_DRIVE_LETTER=R:.
                if (string.IsNullOrEmpty(strFilePath)) { strFilePath = "Q"; }

                // The callback pass runs these top lines again, then jumps away before the
                // argument parsing. It therefore relies on inheriting SOURCE_RELATIVE_PATH,
                // DESTINATION_PATH and FILE_TO_COPY from the environment of the first pass.
                StreamWriter sw = new StreamWriter(AppendBS(gsClientPath) + sFileName);
                sw.WriteLine("SETLOCAL");
                sw.WriteLine("");
                // Values are stored with their quotes. Later uses strip the quotes with the :"=
                // substitution, e.g. CHUNK_SIZE="100" is echoed as PieSize=100.
                sw.WriteLine("SET MIN_FILE_SIZE=\"" + sMinFileSize + "\"");
                sw.WriteLine("SET FREE_DRIVE_LETTER=" + strFilePath + ":");
                sw.WriteLine("SET CHUNK_SIZE=\"" + sSplitSize + "\"");
                sw.WriteLine("SET CHUNK_UNITS=\"MB\"");
                sw.WriteLine("");

                // The third script argument picks the VSHADOW executable; e.g. an argument of XP
                // makes the script run VSHADOWXP.EXE from its own folder.
                sw.WriteLine("SET OS=%3");
                sw.WriteLine("");

                // Detects the second pass. The first pass sets CALLBACK_SCRIPT before starting
                // VSHADOW. The copy that VSHADOW runs therefore inherits a non-empty value and
                // jumps straight to IS_CALLBACK.
                sw.WriteLine("IF NOT \"%CALLBACK_SCRIPT%\"==\"\" GOTO :IS_CALLBACK");
                sw.WriteLine("");

                // Batch modifiers split the first argument: %~d1 is its drive, %~pnx1 its path and
                // name without the drive, and %~nx1 its name alone. For example, D:\Mail\a.pst
                // gives D:, \Mail\a.pst and a.pst. The quoted SET form keeps characters such as &
                // in the path from being parsed as syntax.
                sw.WriteLine("SET SOURCE_DRIVE_LETTER=%~d1");
                sw.WriteLine("SET \"SOURCE_RELATIVE_PATH=%~pnx1\"");
                sw.WriteLine("SET DESTINATION_PATH=%2");
                sw.WriteLine("SET FILE_TO_COPY=%~nx1");
                sw.WriteLine("");

                // %~dpnx0 is this script's own full path, handed to VSHADOW as the command to run
                // once the snapshot exists.
                sw.WriteLine("SET CALLBACK_SCRIPT=%~dpnx0");
                sw.WriteLine("");

                // An error marker is written before the snapshot is attempted. The callback
                // deletes every GS- file in the destination, so this marker survives only if the
                // callback never gets that far, e.g. when no snapshot is made.
                sw.WriteLine("ECHO VSSGSPLITERROR-%FILE_TO_COPY%(VSSError) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITERROR##.TXT\"");
                sw.WriteLine("");

                // Relative name, so the file VSHADOW writes and the file the callback CALLs
                // resolve against the same current directory. The callback reads SHADOW_DEVICE_1
                // from it.
                sw.WriteLine("SET TEMP_GENERATED_SCRIPT=GeneratedVarsTempScript.cmd");
                sw.WriteLine("");
                // Three cases for the writer options. A real value is inserted verbatim. The
                // literal text null, in any case, adds no option. An empty value falls to the last
                // branch, which passes -nw.
                if (!string.IsNullOrEmpty(BackupSetUp_INI_Info.VSSWriterOptions) && BackupSetUp_INI_Info.VSSWriterOptions.ToLower() != "null")
                {
                    sw.WriteLine("\"%~dp0VSHADOW%OS%.EXE\" " + BackupSetUp_INI_Info.VSSWriterOptions + " -script=\"%TEMP_GENERATED_SCRIPT%\" -exec=\"%CALLBACK_SCRIPT%\" %SOURCE_DRIVE_LETTER%");
                }
                else if (BackupSetUp_INI_Info.VSSWriterOptions.ToLower() == "null")
                {
                    sw.WriteLine("\"%~dp0VSHADOW%OS%.EXE\" -script=\"%TEMP_GENERATED_SCRIPT%\" -exec=\"%CALLBACK_SCRIPT%\" %SOURCE_DRIVE_LETTER%");
                }
                else
                {
                    sw.WriteLine("\"%~dp0VSHADOW%OS%.EXE\" -nw -script=\"%TEMP_GENERATED_SCRIPT%\" -exec=\"%CALLBACK_SCRIPT%\" %SOURCE_DRIVE_LETTER%");
                }
                sw.WriteLine("");

                // Runs once VSHADOW returns, so the generated variables file is removed before the
                // next source file is processed.
                sw.WriteLine("DEL /F %TEMP_GENERATED_SCRIPT%");
                sw.WriteLine("");

                // Ends the first pass. Without this jump, execution would fall into the callback
                // section with no snapshot variables defined.
                sw.WriteLine("GOTO :EOF");
                sw.WriteLine("");

                // Second pass, run by VSHADOW while the snapshot exists. The nested SETLOCAL keeps
                // the variables loaded from the generated script local to this pass.
                sw.WriteLine(":IS_CALLBACK");
                sw.WriteLine("SETLOCAL");
                sw.WriteLine("");

                sw.WriteLine("CALL %TEMP_GENERATED_SCRIPT%");
                sw.WriteLine("");

                // The free letter is first released and then bound to the snapshot device.
                // FREE_DRIVE_LETTER plus SOURCE_RELATIVE_PATH then names the file as it was in the
                // snapshot; e.g. R: and \Mail\a.pst give R:\Mail\a.pst.
                sw.WriteLine("\"%~dp0DOSDEV\" -d -r %FREE_DRIVE_LETTER%");
                sw.WriteLine("\"%~dp0DOSDEV\" %FREE_DRIVE_LETTER% %SHADOW_DEVICE_1%");
                sw.WriteLine("");

                // Clears earlier GS- outputs and markers in the destination, including the error
                // marker written by the first pass, before this file's result is produced.
                sw.WriteLine("DEL /Q \"%DESTINATION_PATH:\"=%\\GS-*.*\"");
                sw.WriteLine("");

                // Size.vbs receives the snapshot path, a quoted > and MIN_FILE_SIZE. START /w
                // makes the script wait for it, so its exit code is in place for the tests below.
                sw.WriteLine("START /w cscript \"%~dp0Size.vbs\" \"%FREE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\" \">\" %MIN_FILE_SIZE%");
                sw.WriteLine("");

                // IF NOT ERRORLEVEL n is true when the code is below n. The chain therefore maps 0
                // to RUNGSPLIT, 1 to TOOSMALL, 2 to WARNSTALE, and 3 or more to the error marker
                // that follows, which is why the tests must stay in this order.
                sw.WriteLine("IF NOT ERRORLEVEL 1 GOTO RUNGSPLIT");
                sw.WriteLine("");

                sw.WriteLine("IF NOT ERRORLEVEL 2 GOTO TOOSMALL");
                sw.WriteLine("");

                sw.WriteLine("IF NOT ERRORLEVEL 3 GOTO WARNSTALE");
                sw.WriteLine("");

                sw.WriteLine("ECHO VSSGSPLITERROR-%FILE_TO_COPY%(GsplitError) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITERROR##.TXT\"");
                sw.WriteLine("GOTO EOF");
                sw.WriteLine("");

                // isMinFile decides the name given to a file that is copied whole instead of
                // split. For example, with catalog id 17 and file a.pst the copy is 17-a.pst when
                // true and GS-a.pst when false.
                if (isMinFile)
                {
                    sw.WriteLine(":TOOSMALL");
                    sw.WriteLine("");

                    // Copy the file adding the catalog id as prefix
                    sw.WriteLine("COPY /Y \"%FREE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\" \"%DESTINATION_PATH:\"=%\\" + sBBCatID + "-%FILE_TO_COPY%\"");
                    // COPY /B name +,, writes its result into the current directory. Changing to
                    // the destination first makes it touch the copy in place, giving the copy a
                    // fresh modification time without changing its content.
                    sw.WriteLine("cd /d \"%DESTINATION_PATH:\"=%\"");

                    sw.WriteLine("COPY /B \"%DESTINATION_PATH:\"=%\\" + sBBCatID + "-%FILE_TO_COPY%\" +,,");
                    sw.WriteLine("GOTO :EOF");
                    sw.WriteLine("");
                }
                else
                {
                    sw.WriteLine(":TOOSMALL");
                    sw.WriteLine("");

                    // Copy the file adding prefix "GS-"
                    sw.WriteLine("COPY /Y \"%FREE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\" \"%DESTINATION_PATH:\"=%\\GS-%FILE_TO_COPY%\"");
                    sw.WriteLine("cd /d \"%DESTINATION_PATH:\"=%\"");

                    sw.WriteLine("COPY /B \"%DESTINATION_PATH:\"=%\\GS-%FILE_TO_COPY%\" +,,");
                    sw.WriteLine("GOTO :EOF");
                    sw.WriteLine("");
                }

                // WARNSTALE only writes a warning marker and then falls through into RUNGSPLIT, so
                // the file is still split.
                sw.WriteLine(":WARNSTALE");
                sw.WriteLine("ECHO VSSGSPLITSTALEWARNING-%FILE_TO_COPY%(GsplitStaleWarning) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITWARNSTALE##.TXT\"");
                sw.WriteLine("");

                sw.WriteLine(":RUNGSPLIT");
                sw.WriteLine("");

                // Create the GSP file
                sw.WriteLine("Echo [MAIN]> \"%~dp0gsplit.gsf\"");
                // set /p writes the Source line with the value kept inside quotes and with no line
                // end. The following Echo. supplies the line end, so DestFolder starts on its own
                // line.
                sw.WriteLine("Echo|set /p=\"Source=%FREE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\">> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo. >>\"%~dp0gsplit.gsf\"");  // CRLF
                sw.WriteLine("Echo DestFolder=%DESTINATION_PATH:\"=%>> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo PieSize=%CHUNK_SIZE:\"=% >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo PieSizeUnit=%CHUNK_UNITS:\"=% >> \"%~dp0gsplit.gsf\"");

                // Piece names are sGPFName followed by the {ofw} and {oru} placeholders, which are
                // left for gsplit.exe to expand.
                sw.WriteLine("Echo PieMask=" + sGPFName + "-{ofw}.{oru} >> \"%~dp0gsplit.gsf\"");

                sw.WriteLine("Echo SplitMethod=0 >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo TypePieSpanned=0 >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo Title=Gsplit-Backup >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("");

                // Runs GSplit on the settings file just written next to the script. Its exit code
                // decides the outcome below.
                sw.WriteLine("\"%~dp0gsplit.exe\" \"no\" \"-s-b-i-t\" \"%~dp0gsplit.gsf\"");
                sw.WriteLine("");

                // On a nonzero exit, any GS- files in the destination are removed first and the
                // error marker is written afterwards, so the marker is what remains.
                sw.WriteLine("IF %ERRORLEVEL% EQU 0 GOTO :EOF");
                sw.WriteLine("DEL /Q \"%DESTINATION_PATH:\"=%\\GS-*.*\"");
                sw.WriteLine("ECHO VSSGSPLITERROR-%FILE_TO_COPY%(GsplitError) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITERROR##.TXT\"");
                sw.WriteLine("");
                sw.WriteLine(":EOF");

                sw.Flush();
                sw.Close();
                sw.Dispose();
            }
            catch (Exception Ex)
            {
                // Errors are logged at LOG0 to SESSION_LOG and not rethrown, so the caller carries
                // on whether or not the script was written.
                log.WriteLog("Excp(Create_GsplitWithVSS_BatchFile()) - " + Ex.Message.ToString(), LOG0, SESSION_LOG,"");
            }
        }

        /// <summary>
        /// This method writes batch file content to a defined text file.
        /// This batch file splits files without using a shadow copy.
        /// </summary>
        /// <param name="sSplitSize"></param>
        private void Create_GsplitPortable_BatchFile(string sSplitSize, string sGPFName)
        {
            // Builds a one-pass variant that reads the source file directly from its own drive,
            // with no snapshot. It writes the same GSplit\GsplitWithVSS.bat as the shadow-copy
            // builder, so whichever ran last decides which script exists. Compared with that
            // builder, it has no free drive letter and no OS argument. It also uses a fixed
            // minimum size and only the GS- prefix for copied files.
            try
            {
                string sFileName = AppendBS("GSplit") + "GsplitWithVSS.bat";

                //need to delete if file is already exists
                try
                {
                    if (File.Exists(AppendBS(gsClientPath) + sFileName))
                    {
                        File.Delete(AppendBS(gsClientPath) + sFileName);
                    }
                }
                catch (Exception ex)
                {
                }

                StreamWriter sw = new StreamWriter(AppendBS(gsClientPath) + sFileName);
                sw.WriteLine("SETLOCAL");
                sw.WriteLine("");
                // The threshold is fixed at 1024 here rather than passed in. It reaches Size.vbs
                // in the same way as in the shadow-copy script.
                sw.WriteLine("SET MIN_FILE_SIZE=\"1024\"");
                sw.WriteLine("SET CHUNK_SIZE=\"" + sSplitSize + "\"");
                sw.WriteLine("SET CHUNK_UNITS=\"MB\"");
                sw.WriteLine("");

                sw.WriteLine("SET SOURCE_DRIVE_LETTER=%~d1");
                sw.WriteLine("SET \"SOURCE_RELATIVE_PATH=%~pnx1\"");
                sw.WriteLine("SET DESTINATION_PATH=%2");
                sw.WriteLine("SET FILE_TO_COPY=%~nx1");
                sw.WriteLine("");

                // Paths use the source drive itself; e.g. D: plus \Mail\a.pst gives D:\Mail\a.pst,
                // so the file is read as it is at that moment.
                sw.WriteLine("START /w cscript \"%~dp0Size.vbs\" \"%SOURCE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\" \">\" %MIN_FILE_SIZE%");
                sw.WriteLine("");

                // Same exit-code chain as the shadow-copy script: 0 splits, 1 copies whole, 2
                // warns and then splits, and 3 or more writes the error marker.
                sw.WriteLine("IF NOT ERRORLEVEL 1 GOTO RUNGSPLIT");
                sw.WriteLine("");

                sw.WriteLine("IF NOT ERRORLEVEL 2 GOTO TOOSMALL");
                sw.WriteLine("");

                sw.WriteLine("IF NOT ERRORLEVEL 3 GOTO WARNSTALE");
                sw.WriteLine("");

                sw.WriteLine("ECHO VSSGSPLITERROR-%FILE_TO_COPY%(GsplitError) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITERROR##.TXT\"");
                sw.WriteLine("GOTO EOF");
                sw.WriteLine("");

                // Only the GS- prefix is used here; this script has no catalog-id naming.
                sw.WriteLine(":TOOSMALL");
                sw.WriteLine("");

                // Copy the file adding prefix "GS-"
                sw.WriteLine("COPY /Y \"%SOURCE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\" \"%DESTINATION_PATH:\"=%\\GS-%FILE_TO_COPY%\"");
                sw.WriteLine("cd /d \"%DESTINATION_PATH:\"=%\"");

                sw.WriteLine("COPY /B \"%DESTINATION_PATH:\"=%\\GS-%FILE_TO_COPY%\" +,,");
                sw.WriteLine("GOTO :EOF");
                sw.WriteLine("");

                sw.WriteLine(":WARNSTALE");
                sw.WriteLine("ECHO VSSGSPLITSTALEWARNING-%FILE_TO_COPY%(GsplitStaleWarning) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITWARNSTALE##.TXT\"");
                sw.WriteLine("");

                sw.WriteLine(":RUNGSPLIT");
                sw.WriteLine("");

                // Create the GSP file
                sw.WriteLine("Echo [MAIN]> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo|set /p=\"Source=%SOURCE_DRIVE_LETTER%%SOURCE_RELATIVE_PATH%\">> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo. >>\"%~dp0gsplit.gsf\"");  // CRLF
                sw.WriteLine("Echo DestFolder=%DESTINATION_PATH:\"=%>> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo PieSize=%CHUNK_SIZE:\"=% >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo PieSizeUnit=%CHUNK_UNITS:\"=% >> \"%~dp0gsplit.gsf\"");

                sw.WriteLine("Echo PieMask=" + sGPFName + "-{ofw}.{oru} >> \"%~dp0gsplit.gsf\"");

                sw.WriteLine("Echo SplitMethod=0 >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo TypePieSpanned=0 >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("Echo Title=Gsplit-Backup >> \"%~dp0gsplit.gsf\"");
                sw.WriteLine("");

                sw.WriteLine("\"%~dp0gsplit.exe\" \"no\" \"-s-b-i-t\" \"%~dp0gsplit.gsf\"");
                sw.WriteLine("");

                // On failure only the error marker is written. Unlike the shadow-copy script, this
                // one leaves existing GS- files in the destination in place.
                sw.WriteLine("IF %ERRORLEVEL% EQU 0 GOTO :EOF");
                sw.WriteLine("ECHO VSSGSPLITERROR-%FILE_TO_COPY%(GsplitError) > \"%DESTINATION_PATH:\"=%\\GS-##VSSGSPLITERROR##.TXT\"");
                sw.WriteLine("");
                sw.WriteLine(":EOF");

                sw.Flush();
                sw.Close();
                sw.Dispose();
            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(Create_GsplitPortable_BatchFile()) - " + Ex.Message.ToString(), LOG0, SESSION_LOG,"");
            }
        }

        /// <summary>
        /// Maps Environment.OSVersion to a short label. On Win32Windows, minors 0, 10 and 90 give
        /// 95, 98 or 98SE, and Me. On Win32NT, majors 3 and 4 give NT 3.51 and NT 4.0, and major 5
        /// gives 2000, XP or 2003 for minors 0, 1 and 2. NT majors of 6 or above give Others, as
        /// does any exception. Combinations no case matches, such as 5.3 or another platform,
        /// return the empty string.
        /// </summary>
        public static string GetOSInfo()
        {
            string strOSVersion = "";
            try
            {
                OperatingSystem OS = Environment.OSVersion;
                Version VS = OS.Version;

                switch (OS.Platform)
                {
                    case PlatformID.Win32Windows:

                        // The minor version alone separates the 9x releases here; e.g. version
                        // 4.10 falls in case 10.
                        switch (VS.Minor)
                        {
                            case 0:
                                strOSVersion = "95";
                                break;
                            case 10:
                                if (VS.Revision.ToString() == "2222A")
                                {
                                    strOSVersion = "98SE";
                                }
                                else
                                {
                                    strOSVersion = "98";
                                }
                                break;
                            case 90:
                                strOSVersion = "Me";
                                break;
                        }
                        break;

                    case PlatformID.Win32NT:
                        // The major version picks the case, e.g. 5.1 gives XP, while 6.1 falls to
                        // default and gives Others.
                        switch (VS.Major)
                        {
                            case 3:
                                strOSVersion = "NT 3.51";
                                break;
                            case 4:
                                strOSVersion = "NT 4.0";
                                break;
                            case 5:
                                if (VS.Minor == 0)
                                {
                                    strOSVersion = "2000";
                                }
                                else if (VS.Minor == 1)
                                {
                                    strOSVersion = "XP";
                                }
                                else if (VS.Minor == 2)
                                {
                                    strOSVersion = "2003";
                                }
                                break;
                            default:
                                strOSVersion = "Others";
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                strOSVersion = "Others";
            }
            return strOSVersion;
        }

        /// <summary>
        /// This method is used to delete all the RSplit details which are scanned last time that
        /// might be corrupted because of system error or sudden shutdown etc.
        /// </summary>
        private void Clear_RSplit_DB_Folder()
        {
            // Resets the RSplit working area in two parts. First, the RSplit folder under
            // Preferences.TempPath is deleted with its contents and recreated empty. Then every
            // row of the RSplit table is deleted and its numbering restarted. DBConn.DB_Type picks
            // the provider: 0 goes through OleDb with retries, and any other value goes through
            // SqlClient with one attempt per statement.
            try
            {
                //Clear rsplit folder and tables
                log.WriteLog("Calling Clear_RSplit_DB_Folder()...", LOG3, SESSION_LOG, "S");

                // Delete RSplit folder
                try
                {
                    // The recursive delete removes files and subfolders. If it fails, the error is
                    // logged and the step below finds the folder still present.
                    if (Directory.Exists(AppendBS(Preferences.TempPath) + AppendBS("RSplit")))
                    {
                        Directory.Delete(AppendBS(Preferences.TempPath) + AppendBS("RSplit"), true);
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Clear_RSplit_DB_Folder()) => Ex : " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                }

                // Recreate RSplit folder
                try
                {
                    // Recreates the folder only if it is missing; a failure here is swallowed
                    // without logging.
                    if (!Directory.Exists(AppendBS(Preferences.TempPath) + AppendBS("RSplit")))
                    {
                        Directory.CreateDirectory(AppendBS(Preferences.TempPath) + AppendBS("RSplit"));
                    }
                }
                catch
                { }

                // Delete all records in RSplit databse file.
                if (DBConn.DB_Type == 0)
                {
                    // The counters are declared before the Entry1 label, so jumping back does not
                    // reset them. rec_cnt counts retries of the placed-in-a-state error and
                    // rec_cnt1 counts retries of the currently-locked error. Each allows up to
                    // MDB_RETRY_COUNT retries after a MDB_DELAY pause, so with a count of 3 the
                    // delete runs at most four times for each error kind.
                    int rec_cnt = 0;
                    int rec_cnt1 = 0;
                Entry1:
                    try
                    {

                        // Each attempt opens a fresh connection. A goto out of this using block
                        // still runs the finally and disposes the old connection first.
                        using (OleDbConnection con = new OleDbConnection(DBConn.ConnectionString))
                        {
                            con.Open();
                            string strQry = "";
                            try
                            {


                                strQry = "Delete from [RSplit]";
                                using (OleDbCommand cmd = new OleDbCommand(strQry, con))
                                {
                                    try
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors are told apart by their lowercased English
                                        // message text. "placed in a state by user" goes back to
                                        // Entry1, leaving the using block so a new connection is
                                        // opened. "currently locked" also goes back to Entry1.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            // When retries run out, the full exception goes to
                                            // BACKUP_LOG and control falls through to the checks
                                            // below.
                                            if (rec_cnt < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                rec_cnt = rec_cnt + 1;
                                                goto Entry1;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (rec_cnt1 < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                rec_cnt1 = rec_cnt1 + 1;
                                                goto Entry1;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        // Reached only when no retry jump was taken. A locked
                                        // error lands here after its retries are used up, while
                                        // system resource exceeded and unspecified error land here
                                        // at once. These three kinds are stored in sScan_DBError
                                        // and reported through WriteBackupErrorinSessioninfo;
                                        // other errors are only logged.
                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                    cmd.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (rec_cnt < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        rec_cnt = rec_cnt + 1;
                                        goto Entry1;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (rec_cnt1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        rec_cnt1 = rec_cnt1 + 1;
                                        goto Entry1;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - query : " + strQry.ToString(), LOG0, SESSION_LOG, "S");
                            }
                            finally
                            {
                                con.Close();
                                con.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (rec_cnt < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                rec_cnt = rec_cnt + 1;
                                goto Entry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                    }
                    // The identity reset has its own counters and label, so it gets a full set of
                    // retries whatever happened during the delete. It runs even if the delete
                    // failed.
                    int count1 = 0;
                    int count2 = 0;
                Entry2:
                    try
                    {
                        using (OleDbConnection cnn = new OleDbConnection(DBConn.ConnectionString))
                        {
                            cnn.Open();
                            string StrQr = "";
                            try
                            {


                                // Restarts the RSplitID autoincrement with seed 1 and step 1, so
                                // the first row added after the clear is numbered 1.
                                StrQr = "ALTER TABLE RSplit ALTER COLUMN RSplitID AUTOINCREMENT(1, 1)";
                                using (OleDbCommand cmd1 = new OleDbCommand(StrQr, cnn))
                                {
                                    try
                                    {
                                        cmd1.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (count1 < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                count1 = count1 + 1;
                                                goto Entry2;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (count2 < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                count2 = count2 + 1;
                                                goto Entry2;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    }


                                    cmd1.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (count1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        count1 = count1 + 1;
                                        goto Entry2;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (count2 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        count2 = count2 + 1;
                                        goto Entry2;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - query : " + StrQr.ToString(), LOG0, SESSION_LOG, "S");

                            }
                            finally
                            {
                                cnn.Close();
                                cnn.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (count1 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                count1 = count1 + 1;
                                goto Entry2;
                            }
                            else
                            {
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                    }
                }
                else
                {
                    // This branch has no retry loop. Each statement is tried once, and any failure
                    // is only logged to SESSION_LOG; sScan_DBError is not touched.
                    try
                    {
                        using (SqlConnection con = new SqlConnection(DBConn.ConnectionString))
                        {
                            con.Open();
                            string strQry = "";
                            try
                            {


                                strQry = "Delete from [RSplit]";
                                using (SqlCommand cmd = new SqlCommand(strQry, con))
                                {
                                    try
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                    cmd.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {

                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - query : " + strQry.ToString(), LOG0, SESSION_LOG, "S");
                            }
                            finally
                            {
                                con.Close();
                                con.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                    }
                    // The reseed runs only when bRsplit_CreatedNow is false. After RESEED 0, SQL
                    // Server gives the next row identity 1 on a table that has held rows, but 0 on
                    // a table that never has.
                    if (!bRsplit_CreatedNow)
                    {
                        try
                        {
                            using (SqlConnection con = new SqlConnection(DBConn.ConnectionString))
                            {
                                con.Open();
                                string strQry = "";
                                try
                                {

                                    // Runs on its own connection after the delete, whether or not
                                    // the delete succeeded.
                                    strQry = "DBCC CHECKIDENT ('[RSplit]', RESEED, 0)";
                                    using (SqlCommand cmd = new SqlCommand(strQry, con))
                                    {
                                        try
                                        {
                                            cmd.ExecuteNonQuery();
                                        }
                                        catch (Exception ex)
                                        {
                                            log.WriteLog("Excp(Clear_RSplit_DB_Folder()) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                        }
                                        cmd.Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {

                                    log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - query : " + strQry.ToString(), LOG0, SESSION_LOG, "S");
                                }
                                finally
                                {
                                    con.Close();
                                    con.Dispose();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Catches anything the inner handlers did not, such as a failure in the first log
                // call, and logs it to SESSION_LOG.
                log.WriteLog("Excp(Clear_RSplit_DB_Folder()) - " + ex.Message.ToString(), LOG0, SESSION_LOG,"");
            }
        }


    }
}
