/*
 * Builds the whole multi-release change history as one block of plain text in a StringBuilder and
 * returns it. GetDevelopmentNotes puts a fresh builder into the strDevNotes field and appends
 * release blocks in the order the calls appear, from v13.00.002 at the top down to 11.7.0 at the
 * bottom. Each block is built from a header line, a rule line, optional area subheadings and entry
 * lines. All spacing comes from how many AppendLine calls follow each Append; no formatting step
 * is applied. A few lines go to the strChangeLog field instead, so they never appear in the
 * returned text, and that field must already hold a builder when this method runs.
 */
#pragma warning disable
using System;
using System.Text;

namespace build
{
    public partial class clVersions
    {
        /// <summary>
        /// The method returns the builder held in strDevNotes itself, not a string and not a copy,
        /// so the caller and the field share one object. Text the caller appends afterwards also
        /// shows through the field until the next call replaces it. Callers get the text with
        /// ToString(). The method takes no input and reads no settings, files or registry keys, so
        /// every call yields the same text for strDevNotes. Nothing is cached, and each call
        /// repeats more than a thousand Append calls. Besides strDevNotes, only strChangeLog is
        /// touched.
        /// </summary>
        public StringBuilder GetDevelopmentNotes()
        {
            // A new builder is assigned on every call so that repeated calls do not double the
            // history. If the old builder were reused, a second call would append every block
            // again after the first copy, and the text would grow with each call. A builder
            // returned by an earlier call is not cleared; it is only dropped from the field. A
            // caller that still holds it keeps its text unchanged and separate from the new one.
            strDevNotes = new StringBuilder();

            // Append returns the same builder, which is why AppendLine can be chained onto it.
            // Each AppendLine() adds Environment.NewLine, so two calls end the header line and
            // then add one empty line. On Windows, this call adds "Change Log for Release
            // v13.00.002::" followed by "\r\n\r\n". The header wording and its trailing double
            // colon are the only marks of a release boundary. Nothing here tags, counts or indexes
            // the blocks, so anything that splits this text per release has to match on the header
            // wording.
            strDevNotes.Append("Change Log for Release v13.00.002::").AppendLine().AppendLine();
            // The rule gets the same double AppendLine as the header, so the output has a blank
            // line above and below it: header, empty line, rule, empty line, then the first entry.
            // The blocks from here down to v12.00.005 use a rule of underscores. From v12.00.004
            // on, the rule is a row of dashes. The rule is decoration only; no code here measures
            // its length or looks for it.
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();

            // The number, the dot and the New or Fix label are all typed into each literal. There
            // is no counter, so nothing checks, sorts or renumbers the entries. Inserting an entry
            // in the middle of a block means editing the number inside every later literal of that
            // block by hand. This block holds 40 entries: 1 to 13 are marked New and 14 to 40 are
            // marked Fix. Each entry ends with a blank line from its second AppendLine, so the
            // entries are evenly double-spaced.
            strDevNotes.Append("1.New : Threat Analysis feature is integrated with RBackup client to notify users on Malicious File names and file extensions.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Dropbox storage report is added to RBS Manager.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : SharePoint files can now be backed up to OneDrive.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Multiple File Transfer Module is added for SQL backend.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : Client connection attempt and failure is now recorded in backup log.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : New Installation screens added to RBS Installer.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : .net based Encryption & Decryption module is added for saving credentials of Cloud Backups.").AppendLine().AppendLine();
            strDevNotes.Append("8.New : Auto Fix info added to the RBackup client on handling certain errors.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : Sync queries are optimized for better performance.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : New Backup Schedule window is available.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : Email notification displays the number of possible threats in the successful backup, partial backup, and failed backup emails.").AppendLine().AppendLine();
            strDevNotes.Append("12.New : Option to close Delete Window after completion is now available.").AppendLine().AppendLine();
            strDevNotes.Append("13.New : Option to select all files except the Last Backed up version is now included in the Delete Window").AppendLine().AppendLine();
            // This is the first Fix entry of the block. The order New-then-Fix is kept only by the
            // order of the calls, and moving a call moves its text. Because the label sits inside
            // the literal, turning an entry from New into Fix means editing both its label and, to
            // keep the grouping, its position and number.
            strDevNotes.Append("14.Fix : Issues with Maximum file size limit fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : Rare instance of session info transfer failure is fixed. Client will retry and send the files.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Discrepancy in restore failure count fixed.").AppendLine().AppendLine();
            // Quoted terms in entries use single quotes because they need no escaping in a regular
            // C# string literal, and they print exactly as typed. A double quote would have to be
            // written as \" inside the literal, as one entry in the 11.17.006 block does.
            strDevNotes.Append("17.Fix : 'Keyword not supported' in DSN set on outside SQL Server on RBS Manager is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Issue with Grid Search on restore window is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Error count on Delete Window is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : Network drive not updating in UI is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Rare occurrence of TRetryCount not taking the set value on BackupSetup.ini is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : Rare issue of Grid Search not working on Delete window is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : RBS server Manager not loading on the New UI with Include column Error is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Updated SMTP Mail provision for G-Mail, Yahoo & Office 365.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : Rare occurrence of OneDrive Authentication issue is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : special characters not accepted during New Registration of users is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : Encryption Key form selecting the DES method by default is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : Backup failing because of the previously failed backup set of flat files and plugins is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : Active Directory backup throwing an error as 'Excp: 429 ActiveX component can't create object' is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix : Email Notification not being sent to the CC Address, if user has multiple IP address is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix : Restore stalling with Zip header is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix : Rare instances of SQL backup failing as Login Failed due to wrong path is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix : One drive stalling after a failed file is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("34.Fix : At rare instances scanning missing folders in fixed.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix : DR re-prompting after a successful DR is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix : Backup sets not showing up when created from the old interface is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix : Rare occurrence of Incorrect file count on Session info file & Backup log is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix : Timeout Error for OneDrive (Business Account) after 2 hours is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("39.Fix : Rare occurrence of Incorrect file count & size in the backup window is fixed.").AppendLine().AppendLine();
            // The last entry of a block ends with the same double AppendLine as the others, so
            // exactly one empty line separates it from the next header. The empty source line
            // below adds nothing to the output, because only AppendLine calls create line breaks.
            // Blank lines in the source can be added or removed freely without changing the text.
            // Adding or removing an AppendLine changes the output at once.
            strDevNotes.Append("40.Fix : Restore failing with error message 'Excp(Longpath) - The filename, directory name, or volume label syntax is incorrect' is now fixed.").AppendLine().AppendLine();

            // This block holds 18 entries: 1 to 10 marked New and 11 to 18 marked Fix, in the same
            // header, rule and entry shape as the block above. The blocks are emitted strictly in
            // call order. A new release block placed above the v13.00.002 header would become the
            // first text a reader sees, and one placed below the last block would come at the end.
            strDevNotes.Append("Change Log for Release v13.00.000::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();

            // A long entry is still one Append call that produces one physical line in the output.
            // The builder grows its capacity as needed and inserts no line breaks of its own, so
            // this paragraph-sized entry becomes a single line several hundred characters long.
            // Any wrapping of this text is left to whatever control, window or file later shows
            // it.
            strDevNotes.Append("1.New : DropBox Plug-in enables the user to backup clients data (Compressed and encrypted data) to DropBox. You can Enable/Configure DropBox backup from clients backup schedule window with DropBox login credentials.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Simple, Smart and light RBS Manager added for easy user journey, with simple one click switches to advanced interface.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Rbackup can now backup files stored in windows OneDrive virtual folders. RBackup scan module can now backup the new and changed files from windows OneDrive virtual folder. RBclient supports both Personal and Business O365 accounts.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : To mitigate internal threats, you can now password protect Rbackup local store from RBclient.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : SQL Plugin autodetects Any Differential Backup failures and protectively initiates Full backup.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : RBackup Split backup Chunk size can now be configured from rbackup.ini, while creating new backup sets.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : Smart Search engine added to restore engine to find files.").AppendLine().AppendLine();
            strDevNotes.Append("8.New : New Client Registration wizard added.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : More secured and easier Encryption Key generation module added.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : Design changes while setting up 'Temp Path'.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : Rare instance of Account type not changing for SQL Endpoints is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : Split Backup stalling issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : Rare instance of Disaster recovery failing is now fixed.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : Issues with SQL multiple large DB fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : File count mismatch issues with OneDrive fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Cleared all Duplicate file entries in client restore with 'All backup Sets'.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : Registration Wizard is now optimized along with better fool proof system.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Issues with Key gen module in Registration wizard fixed.").AppendLine().AppendLine();

            // The v12.00.010 block holds 8 entries, 5 marked New and 3 marked Fix. Like every
            // block from the top down to v12.00.006, it has no area subheadings, so all entries
            // sit directly under the rule and are numbered from 1 without interruption.
            strDevNotes.Append("Change Log for Release v12.00.010::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();

            // A single entry can hold more than one sentence, and here a New entry also reports a
            // fix. The label only names the literal's first part. Nothing in the method sorts or
            // filters by label, so such mixed entries print in place like any other.
            strDevNotes.Append("1.New : New Exchange module added to backup and restore the latest Exchange servers. Also issues in restoring multiple Mailboxes is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : RBClient now supports custom made plugin backup jobs. You can run multiple jobs on these client plugins (Hyper-V, VMWare & Full Image backup sets).").AppendLine().AppendLine();
            strDevNotes.Append("3.New : All new WebManager, which allows RBS admin to securely remote manage RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : New RBS Server notification module now supports all secured mail transfer protocol.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : RBClient SQL plugin backup is more optimized, and you can backup SQL Transaction Logs.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : DR failure issues with client(With slow internet connection)fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : Draterel restore issues with large Draterel files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : Rare issues with MYSQL Plugin failing to display some of DB's fixed.").AppendLine().AppendLine();

            // The v12.00.009 block holds 16 entries, 1 to 4 marked New and 5 to 16 marked Fix, in
            // the same shape as the blocks above it.
            strDevNotes.Append("Change Log for Release v12.00.009::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();

            strDevNotes.Append("1.New : All new exchange plugin makes exchange backup and restore 20x faster.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : DR interface now shows the SQL Version of the clients Database.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : For customers having Multiple Licenses of RBackup O365 can now use centralized SQL server for database.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : For customers having Multiple Licenses of RBackup GSuite can now use centralized SQL server for database.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : At rare instances the file count mismatch on Destination & Source using the RBS Mirror Plugin is fixed.").AppendLine().AppendLine();
            // The parenthesised name, the colon and the single-quoted word in this entry all print
            // as typed. None of this punctuation means anything to the builder, and the full stop
            // inside the entry does not end the line. Only AppendLine does that.
            strDevNotes.Append("6.Fix : At instances when running the backup without setting up the Email Notification gives an error as Excp(SendMail_User) - The parameter 'from' cannot be an empty string. is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : At rare instances query issue created when using 'Save As' for a new backup is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : At rare instances when the value given for Maximum File Size in the RBackup client does not get validated on plugin backups is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Username can now be created with over 50 characters.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : At rare instances while using 'Save As' new backup set did not take the parent backups sets Username/Password for creating scheduled backup task is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : At rare instances when running Exchange Database level backup, the temp by default resolved to Drive C is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : At rare instances while running the backup gives an error 'Attempted to divide by zero' is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : At rare instances when failed restore displayed the message as Completed Successfully for Exchange Mailbox Backup is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : At rare instances the temp files were not getting cleared after Restore of Exchange Box is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : At rare instances the stalling of restore for SQL database backed up differentially using Microsoft Access Database is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Mailboxes not getting displayed in the client interface after the recent security updates is fixed.").AppendLine().AppendLine();

            // The v12.00.008 block holds 11 entries, 1 to 5 marked New and 6 to 11 marked Fix. The
            // source line after the rule call holds only spaces and produces no output. The blank
            // line under the rule comes from the rule's own second AppendLine.
            strDevNotes.Append("Change Log for Release v12.00.008::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();
            
            // This entry describes a menu path in words inside parentheses, separated by hyphens.
            // It is free text: the method resolves no path and checks no setting. Editing the
            // wording here has no effect outside the returned notes.
            strDevNotes.Append("1.New : New Express Restore feature added to both RBS Server and RBClient Restore module. You can selectively enable Express Restore for an end point from (RBS Manager - Edit users - Enable Express restore). RBS Server now enables http mode to restore for this selected end point. RBClient restore module automatically switches to http mode and performs 20X faster restore.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : RBClient Advanced Restore Engine now performs 15X faster than the old restore engine. Rb client restore engine now has inbuilt fault tolerance module for better restore stability.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Updated backup engine makes backups 5X faster than previous versions.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : New Append module added to RBClient restore module to handle connection drop and speed up large file restore.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : Admin Over-ride password is now made case sensitive.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : Rare instances of duplicates in RBClient session info catalogue table fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : DR module issues in selecting targeted root directory mentioned in DR.ini fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : Incremental backup issues with files with long file names (Path + file name more than 256 Char) fixed. Long files defaults to Modified data time file selection criteria.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Issues in restoring SQL DB (Full and incremental backup by RBClient SQL agents) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : Restore module failure to delete the temp files after successful restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : Rare instances of Hyper-V restore failure due of the Wrong File path is fixed.").AppendLine().AppendLine();

            // The v12.00.007 block holds 29 entries, 1 to 21 marked New and 22 to 29 marked Fix.
            // That is the largest New group among the blocks without area subheadings, so the
            // switch from New to Fix comes late in the list.
            strDevNotes.Append("Change Log for Release v12.00.007::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();

            strDevNotes.Append("1.New : Default Client fingerprint authentication added to RBS Server - Client authentication module to prevent unauthorised reinstall or data restore.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Access control using locks to protect data from unauthorised deletion.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Backup Engine can now skip all hidden and system files. You can enable or disable this function from client admin options.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Restore module is updated to handle and successfully restore all header corrupt zip files.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : All Client-side database plugins MSSQL, MySQL & PSQL can automatically add newly created database on to corresponding backup job.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : Backup engine Split files module updated to handle Open files.").AppendLine().AppendLine();
            // The apostrophe in this entry is a curly one, a non-ASCII character, while most
            // entries use the plain ASCII apostrophe. The builder stores UTF-16 text, so the
            // character is kept exactly in memory. Whether it shows correctly depends on the
            // encoding used when the caller writes the text to a file or a control. With an
            // ASCII-only encoding it would be replaced.
            strDevNotes.Append("7.New : Redundancy feature added to RBS Server Mirror plugin to backup RBS Server client’s data as well as all custom settings to multiple locations (Onsite and Offsite).").AppendLine().AppendLine();
            strDevNotes.Append("8.New : Auto error correction added to Restore module to speed up and avoid issues during large files restore.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : Fool proof Validation checks added to RBackup client interface.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : Fool proof Validation checks added to Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : Fool proof Validation checks added to Restore window.").AppendLine().AppendLine();
            strDevNotes.Append("12.New : Security update to client-side Cloud Settings which can ONLY be accessed with Admin Override Password.").AppendLine().AppendLine();
            strDevNotes.Append("13.New : Database auto covert module added to RBackup client to handle large database migration.").AppendLine().AppendLine();
            strDevNotes.Append("14.New : Updates to scheduler module to handle new cloud backup settings.").AppendLine().AppendLine();
            strDevNotes.Append("15.New : Validations added to Remote Backup Scheduler Window to avoid conflicts.").AppendLine().AppendLine();
            strDevNotes.Append("16.New : Log settings added to debug backup or restore issues.").AppendLine().AppendLine();
            strDevNotes.Append("17.New : Local Mirror settings now has more flexible backup options.").AppendLine().AppendLine();
            strDevNotes.Append("18.New : RBClient SQL plugin module updated to handle database login failures.").AppendLine().AppendLine();
            strDevNotes.Append("19.New : RBClient Database plugin (SQL, MYSQL & PSQL plugin) UI updated with fool proof system to avoid any mishap in backup configuration.").AppendLine().AppendLine();
            strDevNotes.Append("20.New : More Options added to RBS Server Mirror plugin to handle changes in destination locations.").AppendLine().AppendLine();
            strDevNotes.Append("21.New : Updates to Delete files from Server module to be more proactive and keeps clients well informed with detailed warning messages.").AppendLine().AppendLine();
            // The first Fix entry of this block. The figure inside it is part of the sentence
            // only; the method neither computes nor checks any file count.
            strDevNotes.Append("22.Fix : Rare issues with Disaster Recovery module with old clients having huge data more than 80K files in RBS Server root directory fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : Rare errors while saving RBackup client preferences password fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Minor UI issues with client Preferences Window fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : Mirror issues with RBClient Database migration module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : Mirror UI issues with RBClient auto-select window fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : Schedule issues with Run Once while doing a Copy to Disc for Full Image Backup fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : Issues with purging the BASE file in Draterel fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : Issues with clearing Draterel cache files fixed.").AppendLine().AppendLine();

            // The v12.00.006 block holds 32 entries, 1 to 12 marked New and 13 to 32 marked Fix.
            // There is no empty source line between the rule call and the first entry here, yet
            // the output spacing matches the other blocks. The rule call itself adds the blank
            // line with its second AppendLine.
            strDevNotes.Append("Change Log for Release v12.00.006::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();
            strDevNotes.Append("1.New : Updated Image backup module. Fixed rare issues with split Full Image backups.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Customers can now code sign their installers with own Code Signing certificate using partner portal.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : KL Versioning is now available in the Remote Management window.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Using RBS Disk Restore you can now restore the entire clients root folder.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : Updates to DB module to handle DB dead lock in all DB transactions.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : Full image backup progress now displays work in progress details by showing Drive and Volume currently being processed.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : Restore module updated to handle decompression issues due to Invalid Header Signature error fixed. Also, added multiple integrity checks to avoid restore failures.").AppendLine().AppendLine();
            strDevNotes.Append("8.New : Updates to RBClient SQL plugin to handle large number of SQL Database. Also, added multiple integrity check, to make sure SQL database is backed up successfully. RBClient MS SQL plugin now can handle any number of MS SQL database irrespective of size.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : RBClient Split files module can now handle files even without extensions.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : Disaster Recovery module now identifies and validates the SQL client version and alerts admin to avoid SQL version conflict issues during restore.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : Updates to RBClient to handle Disconnected Mapped Drive.").AppendLine().AppendLine();
            strDevNotes.Append("12.New : Client now updates the File size in client log, when the file is greater than the set File Size Limit value.").AppendLine().AppendLine();
            // The first Fix entry of the block. It follows the last New entry directly, and the
            // only thing that marks the change in the output is the label inside the literal.
            strDevNotes.Append("13.Fix : Issues with MS Access to MS SQL in handling long file name paths fixed.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : File selection issues with RBS Server side restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : Rare instances of failure to load plugins in restore interface (with MS Access back end) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Catalogue DB failure to load on RBS Server side restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : Rare instances of extra folders been displayed on the left pane with long name files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Estimator and Exchange feature set lock issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Test email notifications issues with Multitenant fixed.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : WebManager Dashboard page issues with SSL fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Rare issues with WebManager Reports page fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : Rare instances of multiple ZalroVel running in system fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : RBS Server start failure, due to RBS Manager icon fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Failure to update the Backup and Shutdown options to new backup set from the default set fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : Rare DB issue with temporary transaction DB's fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : Failure to restore Zero KB files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : Issues in purging Transaction logs with SQL plugin fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : Default KL versioning update issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : Issues with Delete files from server clearing the orphan records/ files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix : Rare issues with DrateRel handling 0Kb files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix : RBClient SQL Temp DB issues with SQL Authentication fixed.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix : Backup issues with Temp open files (hidden files) fixed.").AppendLine().AppendLine();

            // Reading down, v12.00.005 is the first block to group its entries under area
            // subheadings that end in a colon. Numbering restarts at 1 under each subheading: 38
            // entries in the first group, 5 in the second and 1 in the third. It is also the last
            // block whose rule is a row of underscores.
            strDevNotes.Append("Change Log for Release v12.00.005::").AppendLine().AppendLine();
            strDevNotes.Append("_________________________________________________________").AppendLine().AppendLine();
            // A subheading gets the same double AppendLine as an entry, so one blank line follows
            // it, and it looks like an unnumbered entry. Only its trailing colon and its lack of a
            // number set it apart. A reader or parser can tell subheadings from entries only by
            // that text pattern.
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // In the first group, entries 1 to 13 are marked New and 14 to 38 are marked Fix. The
            // numbers start again at 1 here, so the same number, such as 1, appears once per group
            // and once per block across the whole text.
            strDevNotes.Append("1.New : Wasabi Plug-in enables the user to backup clients data (Compressed and encrypted data ) to Wasabi cloud storage. You can Enable/Configure Wasabi backup from client's backup schedule window with Wasabi login credentials.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Delete files from server module, with advanced search and cloud files delete options.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : You can now delete the old and incomplete full image backups.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Advanced users can now avoid all warning messages by selecting Don't show this again.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : Advanced error handling module added to RBClient SQL Plugin to handle DB backup failures and log appropriate error messages. On failure, plugin continues to backup next DB and also tries the failed DB.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : Advanced Date/time module added to both backup and restore module to handle all date and time formats also supports custom formats.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : Incremental Full image backups - when combined with Draterel/ Split files RBClient can backup VHD files in small chunks to remote locations (RBS Server and cloud) and also send incremental chunks to remote and local store. Restore module recreates the full VHD from full and incremental chunks.").AppendLine().AppendLine();
            strDevNotes.Append("8.New : Incremental VMWare backups - when combined with Draterel/ Split files RBClient can backup VMware snapshots in small chunks to remote locations (RBS Server and cloud) and also send incremental chunks. Restore module recreates the full VMWare Image from full and incremental chunks.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : Incremental Hyper -V backups - when combined with Draterel/ split files RBClient can backup Hyper V backups in small chunks to remote locations (RBS Server and cloud) and also send incremental chunks. Restore module recreates the full Hyper V image from full and incremental chunks.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : New Split module added to RBClient backup and restore which enables Split delta backups. RBClient draterel when combined with split files, now sends only the delta chunks. This feature allows the user to backup large files to remote server and cloud locations.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : All new Client registration wizard added for easy unattended client registration.").AppendLine().AppendLine();
            strDevNotes.Append("12.New : Restore optimized with dynamic stack size, to handle stack overflow issues.").AppendLine().AppendLine();
            strDevNotes.Append("13.New : Backup and restore DB operations optimized to effectively handle long file path.").AppendLine().AppendLine();
            // The first Fix entry of the group. Like every literal, it is appended as written, so
            // a repeated word such as "fixed" at the end of a label stays in the output.
            strDevNotes.Append("14.Fix : Fixed rare instance of performance monitor crash issues, with slower old windows servers fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : Full Image Backup icon issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : VSS and Long Path files temp location issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : Issues with inappropriate delete of full image VHD file fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Restore issues with small files less then 1KB size fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Restore to original location will automatically hide redirected restore location.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : Rare restore issue Decryption failure with Blowfish encryption method fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Restore issue or Excp(set_Data) - String or binary data would be truncated. Changed database context to 'master' fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : Rare Decompression failure in restore with long file path names fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : Restore module will now clear all residual files from Temp location.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Restore - Resume failure issues (client with MS Access backend) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : Rare issues of Draterel restore, skipping the local store and retrieving files from remote location fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : Rare issue of decompression failure with long file path name fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : UI issues with long file path names fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : Rare download failure (slow connection) with restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : Restore filter issues with large DB fixed.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix : Rare cases of Object reference errors with backup and restore module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix : Draterel/restore issues with Long file path names files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix : Rare decompression issues with Unicode file names fixed.").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix : Backup and restore issues with Draterel - Split files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("34.Fix : Rare issues with Save As Backupset failure fixed.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix : Issues with MySQL restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix : Rare issues with client failure to transfer log and client catalogue file to remote backup locations fixed.").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix : Rare cases of folder exclusion issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix : Issues with large DB SQL plugin incremental backups fixed.").AppendLine().AppendLine();

            // The blank source line above adds no output. The single empty line between entry 38
            // of the previous group and this subheading comes from that entry's second AppendLine.
            // This group runs 1 to 3 marked New and 4 to 5 marked Fix.
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("1.New : RBS Server mirror service performance optimized.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : New Mirror Monitor added to RBS Manager to monitor the RBS Server Mirror progress.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Restore all feature added to RBS Serverside Restore.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix : Rare case of RBS Server Failure to start (Event log) issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : Removed redundant Google Drive prompts in RBS Server restore").AppendLine().AppendLine();
            // This subheading follows the previous group's entry 5 with no blank source line, yet
            // the output still has one empty line between them, from entry 5's second AppendLine.
            // It heads a single entry, so the block ends after one more line and its blank line.
            strDevNotes.Append("RBS Web Manager:").AppendLine().AppendLine();
            strDevNotes.Append("1.New : New Mirror monitor page, similar to that of RBS Monitor added to RBS WebManager to monitor the Mirror server backup progress.").AppendLine().AppendLine();

            // From this block on, the rule is a row of dashes instead of underscores. This block
            // mixes numbered entries with unnumbered detail lines, adds a group whose subheading
            // has its own short dash underline, and places New entries among the Fix ones. It is
            // laid out by hand call by call rather than by any fixed scheme.
            strDevNotes.Append("Change Log for Release v12.00.004::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // Entry 1 is followed by unnumbered detail lines that belong to it. They print flush
            // left with no indentation, because these literals start with no spaces and nothing in
            // the method indents lines. A reader sees where the entry ends only where numbering
            // resumes at 2.
            strDevNotes.Append("1.New : RBClient can now throttle clients system resources. Backup progress window now monitors both CPU and Memory and can Pause and Resume backups as per the threshold settings.").AppendLine().AppendLine();
            // Three AppendLine calls end this line and then add two empty lines. With Windows line
            // endings, this call appends the text followed by "\r\n\r\n\r\n". The next two detail
            // lines use the same triple spacing, and after them the spacing drops back to one
            // blank line. Removing one AppendLine from each of these calls would make them match
            // the rest of the text.
            strDevNotes.Append("Resource Monitor Setting(s) Navigation from Rclient & Zalrovel window").AppendLine().AppendLine().AppendLine();
            strDevNotes.Append("Rclient : Options->Preferences->Settings->ResourceThrottling(GroupBox)").AppendLine().AppendLine().AppendLine();
            strDevNotes.Append("ZalroVel : Backupprogresswindow->RecourceMonitor (ToggleSwitch ON/OFF)").AppendLine().AppendLine().AppendLine();
            // This line returns to a double AppendLine, so a single empty line follows it.
            strDevNotes.Append("Information destination (BackupSetup.ini)").AppendLine().AppendLine();
            // The value ranges here are only text. The method reads no ini file and checks no
            // value, so changing 1-100 in the literal changes what a reader sees and nothing else.
            // The real limits live wherever those keys are read, not here.
            strDevNotes.Append("Key Names : For Cpu - CpuThreshold=(1-100) , For Memory - MemoryThreshold=(1-100)").AppendLine().AppendLine();
            strDevNotes.Append("TimeOut Settings(RM)").AppendLine().AppendLine();

            // The two key=value pairs print on one line, with the comma as part of the literal. No
            // file is written, so the numbers 60 and 120 are text here and have no effect on any
            // timeout.
            strDevNotes.Append("BackupSetup.ini : PauseTimeout=60,ResumeTimeout=120").AppendLine().AppendLine();
            strDevNotes.Append("PauseTimeout : Pause Backups if threshold value exceeds on continious timeouts,to avoid sudden Pause and Resume").AppendLine().AppendLine();
            strDevNotes.Append("ResumeTimeout : Resume Backups if threshold value exceeds on continious timeouts,to avoid sudden Resume and Pause").AppendLine().AppendLine();
            strDevNotes.Append("Disable Memory Threshold from Toggle Swtich (Memory Threshold(ON/OFF)").AppendLine().AppendLine();
            strDevNotes.Append("Disable CPU Threshold from Toggle Swtich (CPU Threshold(ON/OFF)").AppendLine().AppendLine();
            strDevNotes.Append("Diable (RM) Pause for all backup job or Current backup job only , by resume button in backup window").AppendLine().AppendLine();

            // Numbering resumes at 2 after the detail lines of entry 1. The label is written
            // "2.New:" with no space before the colon, while the top blocks use "New : " with
            // spaces. Code that later splits this text on a fixed label pattern has to accept both
            // spellings and also the "Fix -" and "Fixed:" forms used in other blocks.
            strDevNotes.Append("2.New: FileView Slow Loading issue.").AppendLine().AppendLine();
            strDevNotes.Append("3.New: Wildcard file search added to Restore Interface.").AppendLine().AppendLine();
            strDevNotes.Append("4.New: SQL DB can be restored to redirected restore.").AppendLine().AppendLine();
            strDevNotes.Append("5.New: Client with SQLExpress backend now uses SQL transaction db makes client backup 10X faster.").AppendLine().AppendLine();
            // These two unnumbered detail lines belong to entry 5 above. Each is followed by a
            // blank line, the same as a full entry, so they look like separate items.
            strDevNotes.Append("Override for SQL tempdb transactions").AppendLine().AppendLine();
            strDevNotes.Append("IsSQLTempDatabase = True(Default True) in BackupSetup.ini").AppendLine().AppendLine();

            strDevNotes.Append("6.Fix: Fix: Restore issues with Draterel files due to the incomplete full folder specifications fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix: RBRestore - SQL DB restore - if instance name not exist - stuck.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix: RBRestore - Restore completed with errors case clears the selections.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix:Draterel Temp Automatically changed to C - Drive if original DrateRel temp is not accessible.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix: RBRestore - SQL DB restore - if instance name not exist - stuck.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix: Client triggers the old backup interface if MySQL plugin is included for backup.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix: Delete backup set for GDrive, S3.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix: Delete backup set for split files not working for SQL Backend.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix: Delete backup set for split files not working for SQL Backend.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix: MUM-300-40653 - Backup window setting is not working correctly.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix: delete after scan and before prepapering files not handled.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix: SQL Plugin not backing if NUmber of db's is high").AppendLine().AppendLine();
            strDevNotes.Append("18.New: New PostgreSQL plugin added to client to exclusivly backup PostgresSQL DB.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix: RBRestore - BackupSetName not fully visible.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix: InsertCatalogforPrepBatch_Mdb] Queue limit [Error] : The changes you requested to the table were not successful because they would create duplicate values in the index, primary key, or relationship.Change the data in the field or fields that contain duplicate data, remove the index, or redefine the index to permit duplicate entries and try again.").AppendLine().AppendLine();
            // In a regular C# literal, each \\ is the escape for one backslash. The \\remote
            // backup written in the source therefore prints as a single backslash followed by
            // remote backup. The entry runs several sentences into one Append, so it comes out as
            // one long line.
            strDevNotes.Append("21.Fix: Suggestion: Have rbclient write a file in \\remote backup which contains the name of the currently in-progress file. (folder and filename).Next time IMAGE runs, before launching VHDBackup, check for presence of that file. If the file exists, then we have cleanup to do.To be extra sure, we could have VHDBackup write C_2019...vhd_In_progress - and have that renamed once written into catalog.There are some permutations here, but I think you get the idea I am proposing. Basically, a checkpoint file which tell rbclient if the last backup ended normally, and if not, do check if there is cleanup to do.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix: RBRestore - Stalled if Server is stopped or restart.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix: RBRestore - Server Side - Shows multiple versions of SQL DB files & multiple nodes on left pane.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix: RBRestore - BackupSetName not fully visible.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix: RBRestore - Server Side - force to set redirect location.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix: RBRestore - Server Side - SQL DB trying to original location or file backed up in different temp path.").AppendLine().AppendLine();
            // This entry has a label but no number. It prints with the same double spacing as the
            // numbered entries around it, because the method never assigns numbers itself;
            // whatever digits the literal holds are what appear.
            strDevNotes.Append("Fix: RBRestore - If restoring SQL database failed, copy the file from temp to redirect location.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix: RBRestore - Server Side - Preserve Have disk path on clear event.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix: RBRestore - Date filter query issue on SQL catalog while loading folders.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix: RBRestore - Unicode file issue on decompress.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix: RRBRestore - Out of memory exception causes application stalled.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix: Include and Clear not working Properly for MySQL.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix: Google Drive Folder hidden issue.").AppendLine().AppendLine();
            strDevNotes.Append("32.New: SQL DB can be restored to redirected restore.").AppendLine().AppendLine();
            // The subheading and its short dash underline each get two AppendLine calls, so a
            // blank line falls between them. The output reads "Installer issues:", an empty line,
            // the dashes, another empty line, then entry 1. Numbering restarts at 1 under this
            // subheading.
            strDevNotes.Append("Installer issues:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // The doubled backslashes in this path print as single ones. In the output the path
            // reads with normal Windows separators, as does the folder name later in the sentence.
            strDevNotes.Append("1.Fix: I tested 12.3 (with patches) and the c:\\windows\\syswow64\\rbsyslib82.dll library did NOT register properly. I have to manually register it on latest win10 .Suggest you unpack it directly in the \\remote backup folder so that activation is automatic.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix: Have you tested on the win10 new 1909 release?Fabrikam v12.2-R1 rbclient V12.00.002 Anonymous frmBackupSet.Form_Load() Excp: -2147221164 Class not registered").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix: Stop the clinet installation if Clinet OS is XP or Server 2003").AppendLine().AppendLine();

            // This is another subheading with its own short dash underline, spaced the same way as
            // the one above. It heads two entries numbered from 1, and these close the v12.00.004
            // block.
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1.New: All new RBS Mirror plugin which supports RBS Server offsite mirror. Now you can mirror RBS Server to offsite location.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix: user session report not updating if enotify is not registered properly").AppendLine().AppendLine();

            // The v12.00.003 block has one subheading with 24 entries, 1 to 12 marked New and 13
            // to 24 marked Fix. It also uses a row of dashes as its rule.
            strDevNotes.Append("Change Log for Release v12.00.003::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1.New: Amazon S3 plguin enables the user to backup clients data ( Compressed and Encrypted data ) to Amazon S3 buckets. You can Enable/Configure  S3 backup from clients backup schedule window with secret and access key.More(info)").AppendLine().AppendLine();
            strDevNotes.Append("2.New: GDrive plugin enables the user to backup clients data ( Compressed and encrypted data ) to google drive.  You can Enable/Configure GDrive backup from clients backup schedule window with Gdrive login credentials.More(info)").AppendLine().AppendLine();
            strDevNotes.Append("3.New: Enterprise class chunk(Split) Engine breaks down the file in to smaller chunks for faster transfer. You can Enable/Configure Chunk settings from client’s backup schedule window. Any file larger than the specified threshold size will be split in to chunks. The number of chunks is controlled by the chunk size.").AppendLine().AppendLine();
            strDevNotes.Append("4.New: New 4X faster DrateRel Engine exclusively for 64 BIT Operating systems. New Draterel engine will be auto enabled on all 64 operating systems.").AppendLine().AppendLine();
            strDevNotes.Append("5.New: Feature: MySQL plugin enables the users to do full/incremental  backup and restore of  individual MYSQL Database. This plugin will be auto enabled  on  all machines with MYSQL DB and requires instance name, port, user name/password to backup MYSQL DB.").AppendLine().AppendLine();
            strDevNotes.Append("6.New: Image backup can now be transferred to multiple locations, remote RBS Server and cloud drives. ").AppendLine().AppendLine();
            // Numbers written in words or figures inside an entry are only description. The method
            // sets no thread count and selects no mode, so the text and the program's actual
            // behaviour are kept in step by hand.
            strDevNotes.Append("7.New : Client backup engine now supports multi processer and can threads can be controlled.Also, clients can do backup with compression mode ONLY.").AppendLine().AppendLine();
            strDevNotes.Append("8.New: 10X faster New Restore engine, enables the user to do quick restore. One click 'Restore all' to do restore all data backed up till date.").AppendLine().AppendLine();
            strDevNotes.Append("9.New: Cloud backup reports added to RBS Manager and Webmanager reports").AppendLine().AppendLine();
            strDevNotes.Append("10.New: Changing the DrateRel Temp location will now move the files stored in the old location to the New Location.").AppendLine().AppendLine();
            strDevNotes.Append("11.New: If selected files are Deleted before Preparation will now be treated as a 'Warning' and not as a 'Exception'.If backup is not able to process files with a 'Non-Standard Unicode Character' this will be considered as an exception.").AppendLine().AppendLine();
            strDevNotes.Append("12.New: Added date & Time to the Encryption Key.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix: Rare purge issues( root folder directory naming ) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix: Restore throwing 'Exception : Access Denied ' if the destination drive is more than 256 Characters is fixed").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix: Full Image Restore completes occasionally without files in the selected destination is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : On rare instances when the Restore fails with 'Error on Decompression - Invalid Decryption Password'.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix: On rare occations settings not getting saved in the Backup Scheduler Window.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix: Account tab displaying as Null Value is now is fixed").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : RBClient throwing 'System Invalid OperationException: Collection was modified; enumeration operation may not execute.' While saving the Encryption Key").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix: Fresh Install onWindows 10 (Version 1903) throwing DLL not registered error in the session log.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : On rare instances when the Restore fails with 'Error on Decompression - Invalid Decryption Password'.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : On rare occation when the restore throws 'WARN: File size is zero (or) File not exists in server.' while attempting to restore files locally from the client.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix: Exchange backups on Windows Server 2007 getting stuck on mailbox's with Unicode characters").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix: RBS Server on rare instances resetting to Eval Version.").AppendLine().AppendLine();
            // This header follows entry 24 of the previous block with no empty source line in
            // between. The output still has one blank line before it, from entry 24's second
            // AppendLine. The spacing between blocks depends only on the AppendLine calls, never
            // on how the source is laid out.
            strDevNotes.Append("Change Log for Release v12.00.002::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // This block has 47 numbered entries under one subheading, and entry 19 carries an
            // extra sub-list of eight items.
            strDevNotes.Append("1.New: DND Settings.").AppendLine().AppendLine();
            strDevNotes.Append("2.New: WebManger PayPal Pay with debit card option.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix: Processing priority not saving properly in NGClient.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix: only compression for backup.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix: Create New Backup Set = Should open the schedule with Purge Settings open without override password and should provide a preview screen").AppendLine().AppendLine();
            strDevNotes.Append("6.New : Icons has been added for plugins in the NG Restore interface.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : RBackup now supports both multi-core and multi-processor with optimized system utilization.").AppendLine().AppendLine();
            strDevNotes.Append("8.New : New advanced more secure AES 256 encryption module added.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : You will now be able to schedule the backup with Pause and Resume option while running a scheduled backup.").AppendLine().AppendLine();
            strDevNotes.Append("10.New : Customized Text in EULA.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : Admin Override Password Required for Printing Encryption Key.").AppendLine().AppendLine();
            strDevNotes.Append("12.New : RBclient retains the last state of the file and folder structure.").AppendLine().AppendLine();
            strDevNotes.Append("13.New : Full image backup can be forced to be backed up in VHDX format.").AppendLine().AppendLine();
            strDevNotes.Append("14.New : New restore module added with simple one click restore and 10X faster.").AppendLine().AppendLine();
            strDevNotes.Append("15.New : Now clients can do local backups with just compression.").AppendLine().AppendLine();
            strDevNotes.Append("16.New : Creating New Backup set opens Purge settings without having to type the override password.").AppendLine().AppendLine();
            strDevNotes.Append("17.New : UI Assistance on the Client.").AppendLine().AppendLine();
            strDevNotes.Append("18.New : Backup Window setting can be set for Individual Backup sets.").AppendLine().AppendLine();
            // Entry 19 introduces a sub-list whose items are numbered 1) to 8) in their own
            // literals. They print flush left with the same double spacing as the top-level
            // entries. In the output they differ from top-level items only by the closing
            // parenthesis after the number, so the text gives no indentation to show the nesting.
            strDevNotes.Append("19.New : Exchange plug-in - 10X faster and can handle large backups and the issues mentioned below are fixed:").AppendLine().AppendLine();
            strDevNotes.Append("1) Index Out of Range.").AppendLine().AppendLine();
            strDevNotes.Append("2) Incomplete Exchange Backups.").AppendLine().AppendLine();
            strDevNotes.Append("3) Mailboxes error and false positive issues.").AppendLine().AppendLine();
            strDevNotes.Append("4) Connection issues with .com and .in domains.").AppendLine().AppendLine();
            strDevNotes.Append("5) Creating exchange backup temp folder and exceptions are added to log.").AppendLine().AppendLine();
            strDevNotes.Append("6) 'OverrideTempShare' in registry now logs and ends the backup.").AppendLine().AppendLine();
            strDevNotes.Append("7) Powershell Exceptions are written to log level 0 EXCHPSxxx.log.").AppendLine().AppendLine();
            strDevNotes.Append("8) Exchange Backup issues with override registry key.").AppendLine().AppendLine();
            // After the sub-list, top-level numbering picks up at 20. It continues from entry 19
            // before the sub-list, not from the sub-list's last item, 8.
            strDevNotes.Append("20.Fix : Rare issues in saving RBclient schedule(Once only option)fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix :VSS Snapshot Timeout on Full Image Backup fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix :Issues with Active Directory backup on Windows 2003 fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix :issues with Include/Exclude/Clear on Exchange Plug-in fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Rare issues with Client not Opening with Error 'Not Proceed to Load(Trace)' fixed.").AppendLine().AppendLine();
            // From entry 25 to 47, the number is written with a closing parenthesis before the
            // dot, as in "25).Fix". That is only text, and no step depends on the number format. A
            // pattern that expects "25.Fix" would not match these entries.
            strDevNotes.Append("25).Fix : Backup issues with multilingual client fixed. Connection issues with client set on Greece language issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26).Fix : Rare issues with client file transfer module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27).Fix : DrateRel issues on exchange backup fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28).Fix : Issues with exchange backup user name fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29).Fix : Rare cases of file transfer with Buffer size is set to 64Mbps fixed.").AppendLine().AppendLine();
            strDevNotes.Append("30).Fix : Issues with Registration Wizard's Default IP address fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31).Fix : Issues with Full Image Backup syncing with multiple backup locations fixed.").AppendLine().AppendLine();
            strDevNotes.Append("32).Fix : Issues with Mapped drive letter 'B' fixed.").AppendLine().AppendLine();
            strDevNotes.Append("33).Fix : Issues with printer selection in Printing Encryption Key fixed.").AppendLine().AppendLine();
            strDevNotes.Append("34).Fix : 'Switch to Simple Interface' over ride error fixed.").AppendLine().AppendLine();
            strDevNotes.Append("35).Fix : Issues creating backup set with -  fixed.").AppendLine().AppendLine();
            strDevNotes.Append("36).Fix : Issues in backups with Special characters in Encryption Key fixed.").AppendLine().AppendLine();
            strDevNotes.Append("37).Fix : Client rbackup.ini exclusion issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("38).Fix : Client EK truncates contents on printcap.ini").AppendLine().AppendLine();
            strDevNotes.Append("39).Fix : Saving/ Deleting Wildcard files and folders on the Client fixed.").AppendLine().AppendLine();
            strDevNotes.Append("40).Fix : Issues in renaming backup set with single Quote/ Unicode Characters fixed.").AppendLine().AppendLine();
            strDevNotes.Append("41).Fix : Issues with renaming backup set and windows task scheduler fixed.").AppendLine().AppendLine();
            strDevNotes.Append("42).Fix : Rare occasions when VSS of other backup software interfering with Microsoft VSS, which in turn affects backing up open files with RB Client fixed.").AppendLine().AppendLine();
            strDevNotes.Append("43).Fix : Rare cases of deleted backup set task not been removed from windows task scheduler fixed.").AppendLine().AppendLine();
            strDevNotes.Append("44).Fix : Rare issues in saving IP address in preferences window fixed.").AppendLine().AppendLine();
            strDevNotes.Append("45).Fix : Issues with email notifications to send out emails as per account group SMTP settings fixed.").AppendLine().AppendLine();
            strDevNotes.Append("46).Fix : Advance Task Scheduler not updating if Interval and Duration are of the same value fixed.").AppendLine().AppendLine();
            strDevNotes.Append("47).Fix : Minor UI issues on server OS fixed.").AppendLine().AppendLine();

            // The v12.00.001 block holds 49 numbered entries under one subheading, mostly marked
            // Fix, with New entries mixed in among them rather than grouped first.
            strDevNotes.Append("Change Log for Release v12.00.001::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1.Fix : reset - portal password not working properly.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix : Restore all input Form is not well designed.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix : issue Exchange MB file selection from Right pane.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix : Windows task scheduler, username and password is encrypted when displayed.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : Write DB type in DRBS log file.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : Write DB type in Restore log and Interface.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : exchange mailbox restore does not prompt for .pst restore.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : exchange mailbox restore only downloads the file to temp location.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Sync hangs NG Client.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : Schedule time not updated properly.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : NGRestore - No files selected if we check the 'Data Files' node.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : NGRestore - Showing prompt Resume Restore everytime.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : NGRestore - PlugIn files should not load during RestoreAll.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : NGRestore - Most recent version files not loading properly for Exchange Mailbox files.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : NGRestore - While using Search Filter, all files should be loaded to grid with check mark which are met the criteria.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : NGRestore - Right pane(grid) tooltip shows filename instead of filepath.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : NGRestore - While check folders in left pane the application crashed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Delete backupset not working properly.").AppendLine().AppendLine();
            // This entry is marked New in the middle of a run of Fix entries. Its place is set
            // only by where the call sits, because no code orders the entries by label.
            strDevNotes.Append("19.New : NGRestore - Added SelectAll/DeselectAll check box to Gridview header.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : Delete backupset not working properly.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : NGRestore - Selecting Drive/Folder in Treeview, loads the corresponding.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : RBS Monitor not shows client version properly.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : Sometimes Temp Path not updating properly from preferences page in rClient.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Error Unable to associate rbClient.exe.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : KL Version not update properly While using 'Save As' in rbClient.exe.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : exception 13 run time error on clicking left pane SQL icon.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : NGRestore - Add Cancel option to the exchange mailbox .pst prompt.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : NGRestore - Grid refreshed multiple times for exch MB, while using search filter.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : NGRestore - Add additional node for 'Mailbox01' in treeview.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix : NGRestore - Show customized text in Fullpath column of Grid for Exch MB, SQL plugins.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix : NGRestore - Uncheck item in Grid should uncheck the same in treeview for plugins.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix : NGRestore - Add Multi-Lingual support.").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix : NGRestore - Search with full filename not working.").AppendLine().AppendLine();
            // The square brackets and the comma-separated list inside this entry print as written.
            // This is the longest entry in its block and still one Append call, so it becomes one
            // long output line.
            strDevNotes.Append("34.New : ComputerName in Session Info [rbclient, backupprogress, rbsmgr, rbs, webmanager, newcolumn in serverside]Feature Request: Store in FTPUsers the Windows Computer Name and report it at the top of the backup log file.Hopefully, we can at least include the actual computer name in the log file in V12.If we can store it in the database, like we do the operating system,that would make it available for reporting to the customer with a custom database query.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix : Some times Test connection failes on restore statge(first three encryption key).").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix : exchange mailbox restore only downloads the file to temp location.").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix : NGRestore - HaveDisk option not working properly, if we choose path before clicking Search button.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix : exchange mailbox restore only downloads the file to temp location.").AppendLine().AppendLine();
            strDevNotes.Append("39.New : Network Drives functionality missing - no way to easily define mapped drive settings for when client is run from task scheduler.").AppendLine().AppendLine();
            strDevNotes.Append("40.New : Icons has been added for plugins in the NG Restore interface.").AppendLine().AppendLine();
            strDevNotes.Append("41.Fix : The resolution of the restore interface is enhanced for better display on Server 2008 Operating System").AppendLine().AppendLine();
            strDevNotes.Append("42.Fix : Fixed minor issue in Disaster Recovery & Disk Restore with older version of clients.").AppendLine().AppendLine();
            strDevNotes.Append("43.New : Fix : Issue with Automatic upgrades on Partner Portal fixed.").AppendLine().AppendLine();
            strDevNotes.Append("44.New : Fix : Issue with rbsclient installer in older version.").AppendLine().AppendLine();
            strDevNotes.Append("45.New : Fix : NGClient crashes with different culture region fixed.").AppendLine().AppendLine();
            strDevNotes.Append("46.New : Fix : Issue with Mirror Server for different culture region fixed.").AppendLine().AppendLine();
            strDevNotes.Append("47.New : Fix : Issue with Backward compatibility with older versions of client fixed.").AppendLine().AppendLine();
            strDevNotes.Append("48.New : Fix : Exchange server login prompt issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("49.New : Fix : Active directory icon mismatch issue fixed.").AppendLine().AppendLine();


            // The two blank source lines above add nothing to the output. As everywhere else,
            // exactly one empty line separates the previous entry from this header, from that
            // entry's second AppendLine.
            strDevNotes.Append("Change Log for Release v12.00.000::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // The labels in this block vary between "Fix:", "Fix :" and "Fixed:", all typed by
            // hand into the literals. Numbering in the first group jumps from 25 to 27, because
            // the digits are written directly into each string.
            strDevNotes.Append("1.Fix: folderview not showing if folder name has cab or zip at end.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix: Exchange 2007 - mailbox restore issue.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix: Exchange 2007 - Multiple mailbox issue.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fixed: The sessioninfo.ini file now records the Client Copy to Disk location.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : Exchange 2007 - mailbox restore issue.").AppendLine().AppendLine();
            strDevNotes.Append("6.New:New RBclient Interface: The new interface has been built from the ground up, focused on a much more streamlined customer experience. The interface is much simpler and easier to use, and reflects the latest Windows themes. The new v12 client is now completely multilingual and white labelled.").AppendLine().AppendLine();
            strDevNotes.Append("7.New:New Backup Engine:  Our new v12 is not just new on the outside. A new enterprise-class backup engine can handle large volumes of data with ease. The v12 backup engine is foolproof and has an advanced automatic fault detection and correction system to allow it to detect and recover without user intervention. It not only handles much large data loads, it handles all type of data. Our new, updated progress screen shows a simple live display of the backup progress.").AppendLine().AppendLine();
            strDevNotes.Append("8.New:New Restore Engine: Restore is now much simpler than ever before. You can restore all data with just the click of a button. The v12 restore engine has more advanced filers for quick restores, and can handle large restores both locally and over the Internet.").AppendLine().AppendLine();
            strDevNotes.Append("9.New:New Purge Module: The v12 Client has a new Smart Purge module, which can handle large volumes of data while reducing overall backup time.").AppendLine().AppendLine();
            strDevNotes.Append("10.New:New Client Plugins: All client plugins have been reengineered and added to the v12 Client.").AppendLine().AppendLine();
            strDevNotes.Append("11.New :  New Image Backup Plugin: New Image Backup plugin can back up entire volumes, including corrupted volumes. It ignores corrupt sectors and continues the backup.").AppendLine().AppendLine();
            strDevNotes.Append("12.New :  New Client Help File: A new white labeled Client help file has been added to the default Client installers. You can edit this file to include your own branding.").AppendLine().AppendLine();
            strDevNotes.Append("13.New : New:  The RBackup Client scheduler is now foolproof, validating Windows scheduler credentials.").AppendLine().AppendLine();
            strDevNotes.Append("14.New : New:  The new backup engine is optimized to more effectively use system resources (Processor and memory).").AppendLine().AppendLine();
            strDevNotes.Append("15.New:  A more advanced error capture algorithm has been added to the new backup engine to record all errors and exceptions in a Client log.").AppendLine().AppendLine();
            strDevNotes.Append("16.New: The Client SQL Plugin has been enhanced to backup and restore large SQL databases.").AppendLine().AppendLine();
            strDevNotes.Append("17.New: The Backup Log now records Clients’ DrateRel threshold setting.").AppendLine().AppendLine();
            strDevNotes.Append("18.New: The RBS Server and Client can now report back-end MDB database overload and request the customer to convert the database to SQL.").AppendLine().AppendLine();
            strDevNotes.Append("19.New: The v12 Client now monitors the temporary folder and recycles it before and after backups.").AppendLine().AppendLine();
            strDevNotes.Append("20.New:  A new log module has been added to monitor the database conversion.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fixed:  A rare issue with the Client sending multiple session info").AppendLine().AppendLine();
            strDevNotes.Append("22.Fixed:  Scheduled task issues in the Client after Disaster Recovery").AppendLine().AppendLine();
            strDevNotes.Append("23.Fixed: Rare issues with the Task Scheduler when backup set names contain a blank space").AppendLine().AppendLine();
            strDevNotes.Append("24.Fixed: Simple Interface issues with Admin Override password").AppendLine().AppendLine();
            strDevNotes.Append("25.Fixed: Minor fixes with Exchange mailbox (Exchange 2007) backup and restore").AppendLine().AppendLine();
            strDevNotes.Append("27.Fixed: The sessioninfo.ini file now records the Client Copy to Disk location.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fixed: The Client can now display .cab and .zip extensions.").AppendLine().AppendLine();
            // The second subheading of this block is followed by a full-length dash rule rather
            // than a short underline, and both lines are double-spaced. The group under them holds
            // 9 entries.
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.New :New ENotify Plugin: The new ENotify Plugin has been built from the ground up to handle SSL enabled email providers.").AppendLine().AppendLine();
            strDevNotes.Append("2.New :New Web Manager: An all new responsive white labelled Web Manger allows you to create your own responsive site in no time. A new Admin panel lets you control your RBS Server from almost any device.").AppendLine().AppendLine();
            // The doubled backslashes in this registry path print as single separators. The path
            // is only text shown to a reader. This method opens no registry key and reads no quota
            // value.
            strDevNotes.Append("3.New: WebManager,RBSManager,RBS Server, Quota Size based on registry Key HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\RBSServer\\Enotify Quota=Compressed or native").AppendLine().AppendLine();
            strDevNotes.Append("4.New:You can now release the Client fingerprint (enabling the Client to reinstall) from the Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("5.New: An advanced transfer module has been added to the Portal Connector to automatically back up critical RBS server files to the Portal Server.").AppendLine().AppendLine();
            strDevNotes.Append("6.New: The RBS Server DB Covert module has been updated to handle SQL timeout issues.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fixed:  The Web Manager can now read the Client logs from mapped root directories.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fixed:  Rare case of a license count mismatch issue with the RBS Manager.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fixed:  A rare issue with the Client sending multiple session info").AppendLine().AppendLine();

            // From this block down, headers drop the "v" before the version number. A search for
            // "Release v" finds only the blocks above. This block has 11 entries in its first
            // group and 3 in its second.
            strDevNotes.Append("Change Log for Release 11.17.007::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // The first group of this block numbers its entries from 1 to 11, with two spaces
            // after some labels' colons. The spacing is part of each literal.
            strDevNotes.Append("1.New:  Suspend backup set - Back up job can be put to suspend mode from client schedule or from RBS Remote Manage.").AppendLine().AppendLine();
            strDevNotes.Append("2.New:  Update made to restore module to avoid DB dead lock.").AppendLine().AppendLine();
            strDevNotes.Append("3.New: Updates made to restore module to reduce UI refresh rate.").AppendLine().AppendLine();
            strDevNotes.Append("4.New:  Redundancy check added to client sync module to verify client catalogue transfer.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fixed: A rare issue with the Client sending multiple session info").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix: Issues with 'Resume' in Restore module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix: DR.ini is retained irrespective of  purge sync settings.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix: Random 530 errors on transfer module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix: Rare issues with restore interface (Not responding mode) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix: Rare UI issues with restore interface fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix: Issues with 'Restore all' fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.New: You can view entire client’s schedule jobs from web manager – Backup schedule report.").AppendLine().AppendLine();
            strDevNotes.Append("2.New: Updated RBS Server to handle older version of clients effectively.").AppendLine().AppendLine();
            // The setting named in this entry is text only. The method writes nothing to any
            // settings file, so the note tells a reader what to change and changes nothing itself.
            strDevNotes.Append("3.New: Advanced Security module added to client restore and delete module to prevent data access. In case of reinstall, client fingerprint must be refreshed from RBS Manager / Web manager client account settings.Note:  add 'TokenCheck=True' to 'Backupsetup.ini' (default client installer folder or client installed folder – for existing clients).").AppendLine().AppendLine();

            // The 11.17.006 block holds 23 entries in its first group and 4 in its second.
            strDevNotes.Append("Change Log for Release 11.17.006::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // No space follows the colon in this label, while the next entry has one. Each literal
            // fixes its own spacing.
            strDevNotes.Append("1.New:Client advanced interface now shows the file properties along with file size.").AppendLine().AppendLine();
            strDevNotes.Append("2.New: Backup log now displays the IP Address of RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix: Rare issues with Exchange mailbox level restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix: Rare issues with Exchange Mailbox Backup with 2010 and higher versions fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix: Issue with backing up Exchange Mailbox (Exchange Server 2010 and Higher) with Special Character in the mailbox name Fixed.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix: Issue with Exchange Mailbox backup for Exchange 2007 is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix: Issue with Partial/Success notification with Exchange Mailbox Backups Fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix: Are issues with restore file names (Changed to uppercase) fixed. Issue with files restored in uppercase during restore.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Issues with Restore All Option in advanced restore interface fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix: Rare cases of Error in decryption/Decompress catalog file during RBS Server side restore is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix: Exchange mail box restore issue (.pst restore ) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix:Issues backing up Digital camera.jpb files with invalid Created date example, year 2153 is fixed").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix: [Ticket ID DYI-497-37500]  Rare issues with SQL Plugin backups fixed").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix: Issue with Unicode files during Synch Purge is fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix: DrateRel issues with Unicode files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix: Issues in deleting the Unicode files from RBS Server backups fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix: Local/Cloud backup issues with Unicode files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix: In Advanced GUI display, please show ATTRIBUTES i.e., Archive flag, System, Hidden").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix: In Advanced GUI, right click folder in left pane to set Archive Flag for files > 259 characters in length").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix: Sporatic ODBC Errors during Synch Purge. (Jordan to get DEBUG mode log for Sam)").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix: Fixed false positive on MaxFileSize").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix: Issue with Portal Connector Service fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix: Rare cases of Error - Invalid Cast Exception) in Delete Control fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.New: Backup log now displays the IP Address of RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("2.New: Backup log now displays the product name used for the RBS Server during client customization.").AppendLine().AppendLine();
            strDevNotes.Append("3.New: Mirror server now has the option to specially include and exclude endpoints.").AppendLine().AppendLine();
            // \" is the escape for a double quote, so the word inside the escaped quotes prints
            // with straight double quotes. Each \\ in the paths prints as one backslash, so the
            // first path reads c:\data\level1\level1\restoreme.txt in the output. This is the
            // longest entry in its block and is still a single Append.
            strDevNotes.Append("4.Fix: looks like I found a small bug in DISKRESTORE utility. (Works in rbclient restore). Basically if there is a nesting of subfolders with the same name, diskrestore query doesn't display correctly. i.e., if i have a file I am backing up from c:\\data\\level1\\level1\\restoreme.txt and I do a search for restoreme.txt in the mask field, the result tree shows: c:\\data\\level1\\restoreme.txt and not the correct result of C:\\data\\level1\\level1\\restoreme.txt.  Good news is that if I select the file for restore, it DOES restore correctly into the correct file hierarchy to the disk. So, the issue appears to be some \"deduplication\" of file paths if they have the same name. does this make sense to you?  Again, it works fine on rbclient restore, just not disk restore. 11.17").AppendLine().AppendLine();

            // The 11.17.000 block holds 26 entries under the first subheading and 11 under the
            // second.
            strDevNotes.Append("Change Log for Release 11.17.000::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // Labels in this block mostly read "New : " and "Fix : " with spaces around the colon,
            // but entry 4 uses a hyphen. The form is chosen literal by literal.
            strDevNotes.Append("1.New : Client can sense the disk changes and creates default temporary backup folders and local stores automatically.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Client initiates a full backup when you change the backup type to Full from Incremental.").AppendLine().AppendLine();
            strDevNotes.Append("3.New: Smart Full Backup – In case of failure or partial first full backup the client automatically initiates another full backup in next session.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix - Changes made to the Client GUI to be more responsive to user actions.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : Rare backup issues with 32 Bit operating systems fixed.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : Rare issues with Full Image backups with 32 bit operating systems fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : Fare issues in client SQL back end conversion fixed").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : Issues with Full Image backup scheduled fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : SQL plugin auto include new database fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix: Issues with Disk restore fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : Issues in restoring mailbox to .PST files fixed").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : Latest backup engine - Hot site backup issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : Restore logs updated to give more info on restore progress.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : Issues creating Windows task scheduler jobs (accounts with special character password fixed).").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : Rare cases of Client schedule setting missing on the RBS Server fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Installer issues with icon changes fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : Rare cases of subscript Error 9 – SQL plugin fixed").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Issues creating task from simple interface fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Client task scheduler issue after settings update (schedule changed from RBS Server Remote manage) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : Full Image backup status update issues (With partial backups) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : File logging issues with session info fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : Copy to disk logging issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : Rare cases of incremental backups triggering full backups fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : SQL plugin purge issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : Minor UI issues with delete interface fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : Draterel open file issues with latest backup engine fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            // This entry uses an en dash, another non-ASCII character. Its text is the same as the
            // first entry of the second group in the 11.16.020 block below. The two are separate
            // literals, so editing one leaves the other unchanged.
            strDevNotes.Append("1.New : RBS Mirror Plugin – When installed and configured on the RBS Server the Mirror PlugIn runs in the background copying the RBS Server installation folder, database, and respective root directories to a local or network location. After the first copy is done the Mirror Plugin will constantly update the mirror location to make sure it is exactly same as the primary.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : RBS Server now records client's SQL server version number, which can be used for the RBS Server disk restore.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Webmanager now by default builds the Client with custom icon files (Even after upgrade).").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Added purge settings for the RBS Monitor and portal connector log files.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : RBS Server SQL database backup now retains 7 copies of the RBS Server's database.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix - Mirror issues with SQL plugin DB selection fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : Mirror InstallShield issues with the Client fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : Client auto update features in Config files issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Mirror dll update issues with RBS Manager fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : rare case of client version mismatch in RBS Server fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.New : Additional RBS Server status checks added to portal connector.").AppendLine().AppendLine();
 
            // The source line above holds only spaces and produces no output. The 11.16.020 block
            // holds 50 entries in its first group and 12 in its second.
            strDevNotes.Append("Change Log for Release 11.16.020::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1.New: New purge module is 70% more efficient and faster. Now latest backup engine can handle large number of files with all types of retention settings.").AppendLine().AppendLine();
            strDevNotes.Append("2.New: Restore interface has files root Directory sorting, making restore file selection much easier.").AppendLine().AppendLine();
            strDevNotes.Append("3.New: RBClient sends base SQL database in case there are issues sending just the patch.").AppendLine().AppendLine();
            // The path prints with single backslashes, as in C:\Program Files (x86)\... The value
            // 240 inside the quoted key is text, not a setting this method reads or applies.
            strDevNotes.Append("4.New: We can set the time for the Synchronization process by adding the Key 'PurgeMinutes=240' in 'BackupSetUp.ini' File ( C:\\Program Files (x86)\\Remote Backup\\BackupSetUp.ini).").AppendLine().AppendLine();
            strDevNotes.Append("5.New: Remote manage can now handle purge location settings.").AppendLine().AppendLine();
            strDevNotes.Append("6.New: RBS Server side restore has new 'Restore all' module for faster full restore reducing the full restore time by 40%.").AppendLine().AppendLine();
            strDevNotes.Append("7.New: Backup set global exceptions updated to handle virtual directories.").AppendLine().AppendLine();
            strDevNotes.Append("8.New: Client side restore module updated for faster file restore.").AppendLine().AppendLine();
            strDevNotes.Append("9.New: File restore engine updated. It is now 50% faster than before.").AppendLine().AppendLine();
            strDevNotes.Append("10.New: Date sort option added to Restore interface").AppendLine().AppendLine();
            strDevNotes.Append("11.New: Image backup plugin now uses the latest fast backup engine.").AppendLine().AppendLine();
            // This is the first Fix entry of the group, after 11 New entries.
            strDevNotes.Append("12.Fix: DrateRel issues with client SQL backend fixed.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix: Issues with delete interface (large files delete) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix: Delete files from Server UI issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix: Removed redundant UI messages .").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix: Unicode character backup issues with Modified/ Date time issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix: Issues with coupons (Tied to plans) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix: Issues with web manager (any canceled operations) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix: Plans missing in web-manager partner login fixed.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix: Rare cases of Restore issues with upper case files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix: Rare cases of Restore issues with upper case files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix: Issues with client side DB Convert (Access to MSSQL) utility fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix: Rare cases of backup termination due to false positive (temp space threshold) report issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix: Temp folder redirection issue with client SQL backend fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix: Rare cases of Sync Exception 3464 fixed.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix: Unicode files backup issues with client SQL backend fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix: Issues with 'Max file size' backup restrictions fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix: Rare case of restore issues with empty key files (No encryption and compression) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix: Latest backup engine can now handle all files with Unicode characters.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix: Rare cases of issues with 'last modified date/ time' fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix: Changes made to clients purge settings to hold the base backup set.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix: Client files root directory reference fixed.").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix: Restore catalogue reference issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("34.Fix: Rare cases of backup set creation failure fixed.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix: Client DB covert module updated to handle long file names.").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix: Latest backup engine updated to handle file expectations due to database lockup during large backup.").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix: Session log now has complete backup fingerprint on each phase updated.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix: Temp space exceeded (Dead lock with prepare and transfer) issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("39.Fix: Purge error  -  Excp  6 over issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("40.Fix: Sync error Excp – 91 object variable issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("41.Fix: Volume restore status updated on restore interface.").AppendLine().AppendLine();
            strDevNotes.Append("42.Fix: Scheduler Box now updates backup sets from dropdown option.").AppendLine().AppendLine();
            strDevNotes.Append("43.Fix: SQL time out issue fixed in latest backup engine.").AppendLine().AppendLine();
            strDevNotes.Append("44.Fix: NG Client writing Global Filter exclusions twice in the backup log.").AppendLine().AppendLine();
            strDevNotes.Append("45.Fix: SQL Plugin Backup logs contains the DB name entry twice.").AppendLine().AppendLine();
            strDevNotes.Append("46.Fix: Sync failure with single quotes and Unicode character files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("47.Fix: Client restore UI can now be moved across the screen without getting to Not Responding state.").AppendLine().AppendLine();
            strDevNotes.Append("48.Fix:  Scan module performance updated (Modified Date/Time), Scan time reduced by 50% in latest backup engine.").AppendLine().AppendLine();
            strDevNotes.Append("49.Fix: Client side Restore error on log as 'File not exists' fixed").AppendLine().AppendLine();
            strDevNotes.Append("50.Fix: NTFS permission restore issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            // This text is the same as an entry in the 11.17.000 block above. There is no shared
            // constant, so both copies appear in the returned text. An edit meant for both has to
            // be made in both literals.
            strDevNotes.Append("1.New : RBS Mirror Plugin – When installed and configured on the RBS Server the Mirror PlugIn runs in the background copying the RBS Server installation folder, database, and respective root directories to a local or network location. After the first copy is done the Mirror Plugin will constantly update the mirror location to make sure it is exactly same as the primary.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix: Rare issues in sending email notifications fixed.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix: RBS manage quota report discrepancy fixed.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix: Issues with 'Import data' Module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix: RBS Server side restore issues with long file names fixed.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix: Rare cases of Endpoints/ Account group delete issues from web-manager fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix: Image preview issues with web-manager fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix: Rare issues with disk restore time out issues (with SQL backed) Fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix: Rare cases of RBS license update failure issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix: RBS Server DB convert module updated to handle updated failures.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix: Disk Resource report issues with Web Manager fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix: Disk Resource report issues with Web Manager fixed.").AppendLine().AppendLine();

            // The 11.16.007 block has one subheading and a single entry. The entry's detail lines
            // are indented by leading spaces in their literals.
            strDevNotes.Append("Change Log for Release 11.16.007::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1.New : OverrideCAuth - RBS Server").AppendLine().AppendLine();
            // The four leading spaces are part of the literal and are the only source of
            // indentation in the output. Trimming the literal would flatten the layout and make
            // the detail lines look like separate entries.
            strDevNotes.Append("    When click testconnection/runnow from the endpoint and If enable below the registry, the end user will update their user crentials(username, password, accountgroup) automatically to the RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("    HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\RBSServer\\Settings").AppendLine().AppendLine();
            // Three AppendLine calls leave two empty lines after this line. This block is
            // therefore separated from the next header by one more blank line than the usual gap.
            strDevNotes.Append("    OverrideCAuth=True").AppendLine().AppendLine().AppendLine();

            // The 11.16.003 block holds 21 entries in its first group and 7 in its second. The
            // second group's subheading has a short dash underline.
            strDevNotes.Append("Change Log for Release 11.16.003::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1.New : NG Client-Copy to Disk option in Simple interface.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix : Purge previous backup debug logs when new back starts.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix : DrateRel Issue.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix : Drive Missing (Local, C2D).").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : Temp with Sub Folder and purge subfolder end of the backup.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : While Backuping files using Incremental type with 0 Files,Backup didn't completes in NG Client.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : Prep DrateRel Issue.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : 256 Incremental Backup.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Win10 Transfer Issue.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : Add Backupauditlog for transfer.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : Failed to load exchange mailboxes (100+).").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : Automatic Update is not working in NGClient.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : In Simple Interface, always asking the location for copy to disk.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : VSS File, backup log information in Detaild log level.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : File is not transferred to copy to Disk path - Rare.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : DR Failed in decompress.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : move delimon dll to Remote Backup/DR folder.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Cancel Backup failed in Tempspace threshold.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Restore(Client) - Data reader value conversion issue & support multiple datareader fix.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : NGClient - Long path incremental using Delimon & Modified datetime fix.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Restore(Client) - Retry download issue if file's size mismatch in server.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // Labels in the second group use a hyphen, "Fix - ". That is a third spelling beside
            // "Fix:" and "Fix : ", and any code that splits entries on the label text has to allow
            // for it.
            strDevNotes.Append("1.Fix - Registration wizard runs with out enable from RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix - Enotify - Partial Backup Subject issue.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix - Email notifications mismatch fixed.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix - License Issue - Activation Failed.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix - Data Port not accepting more than 29100 in RBS Manager (installer settings).").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix - Restore(Server) - Long path issue - creates temp folder in redirect location.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix - session reports shows two times in RBS Manager.").AppendLine().AppendLine();

            // The 11.16.000 block has one group of 46 entries. Its subheading is followed by a
            // second full-length dash rule, so the output stacks the header, the rule, the
            // subheading and another rule, each with a blank line after it.
            strDevNotes.Append("Change Log for Release 11.16.000::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.Fix : Open file backup failed on 32 bit machines.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix : Backup progress failed with No Encryption/ No compression option.").AppendLine().AppendLine();
            strDevNotes.Append("3.Fix : [ATV-360-63883] Support for disablefirstfull in NG/Client.").AppendLine().AppendLine();
            strDevNotes.Append("4.Fix : [HQX-199-30508] Consolidation of Log files.").AppendLine().AppendLine();
            strDevNotes.Append("5.Fix : [CDI-758-27501] RBS Server does not properly handle multiple NIC Servers.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : [LNF-497-56423 P1] Failure to Resume in-Progress file transfer of large file (critical).").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : [PDB-415-59680] - Image Backup - Disk Space Calculation when Skip Free Space option selected.").AppendLine().AppendLine();
            // \t is the tab escape, so a tab character sits after the closing bracket. How wide it
            // appears depends on the viewer's tab stops, so the alignment of these entries varies
            // between displays and between a text box and a file viewer.
            strDevNotes.Append("8.Fix : [MNJ-747-63670]\t Connection Timeout/Retry Support For Full Image Backup.").AppendLine().AppendLine();
            // The percent and dollar signs print literally. This is a regular string literal, not
            // an interpolated one marked with a leading $, so no placeholder is filled in and no
            // environment variable is expanded.
            strDevNotes.Append("9.Fix : [TGL-100-76079] Failure to update Exception Counter in %session$info.ini.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : [BPR-703-77480] NGClient/SQL does not honor Maximum Transfer Speed Settings.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : [VKS-184-80886]\tP1 - Stress Test 32-bit Workstation - Program Stops Transferring Files..").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : [GOM-934-69640\tP3] - Closing Program Down After Backup..").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : [QYU-681-73718]  Backup Stalls mid-Job - Possible VSS/queueing issue.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : [AHR-505-35655]\tP1 - NGclient Scans Folders Which Are Excluded..").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : [SLL-631-94082] Cancel Button in NGClient/SQL doesn't seem to ever work.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : [SUW-782-94220] P1 - Disaster Recovery of account created b4 11.11 FAILS.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : [UTW-157-21406]  - Security of Encryption Key.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : [GRH-914-32381] - Scan engine fails to accurate count files on ultra large backup..").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : [CSX-142-95160] – NGClient incorrectly follows/processes Directory Junctions/Links..").AppendLine().AppendLine();
            // Entries 20 to 29 each hold a summary and a detail sentence in one literal, joined by
            // a full stop. The output keeps both on the same line, since only AppendLine breaks a
            // line.
            strDevNotes.Append("20.Fix : NGClient – Scan Module – Logged scanned files info. Logged total files scanned info which included skipped file count.(for incremental backups).").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Incremental – Second time backup, creates more temp dbs. Handled it properly in NGClient scan module.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : NGClient – Scan Module Speed up integration & testing.  Integrated scan module performance tuning module to latest code.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : NGClient – Excluded files backed up issue. If excluded folder contains multiple sub folders, its failed in some cases.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Restore – Date validation issue while loading a interface. Null or empty value in StartTimeStamp column of BackupAudit table caused the issue, its validated now.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : DrateRel – Session Quota. Handled properly SessionQuota for draterel.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : NGClient – Cancel Backup. Validation changes in Cancel backup done.Temporary databases are removed when the user clicks Cancel backup button.").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix : HOY-582-78669 P2 – SubFolderLimit registry value not honored by NGClient.  Creating sub folders based on registry key 'SubFolderLimit', fixed.  Creating sub folders for draterel based on registry key DrateRelFolderLimit, fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix : ZXK-188-11247 MaxFileSize not honored in NGClient/SQL.  Validation issue, handled properly.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix : BQG-685-85719 StoreNameChar not honored in NGClient/SQL. Validation issue, handled properly.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix : NG Client is sending all the log files to Server.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix : Failed to establish connection to the server, Error: Value cannot be null. in Transfer Module.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix : The request failed with HTTP status 417: Expectation failed. (Activate License).").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix : [CDV-718-17231] - Reliable File Transfer Protocol - VerifyFileinServer option ignored .").AppendLine().AppendLine();
            strDevNotes.Append("34.Fix : Send Diagnostics failed in Client and Server side.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix : In rbClient Handles are increasing(4 handles per second) while backup is running.").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix : [CLU-289-32151]: P3 - Use of View Logs function in Advanced Client/NG.").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix : [EMJ-353-20710]: P2 - File/Folder Warning Messages Missing from NGClient.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix : [FRP-980-76425]: P1 - SQL/AdvancedClient - Run Copy to Disk Option disabled.").AppendLine().AppendLine();
            strDevNotes.Append("39.Fix : Copy to Clipboard option in Simple interface..").AppendLine().AppendLine();
            strDevNotes.Append("40.Fix : [NZE-214-34730] - Copy to Disk Run once option in NG Client.").AppendLine().AppendLine();
            strDevNotes.Append("41.Fix : [TPZ-494-98241]  - Autoselect Edits (user defined types) are not properly displayed.").AppendLine().AppendLine();
            strDevNotes.Append("42.Fix : [CNK-653-82885] - RBSUtility for correct switches update in Registry.").AppendLine().AppendLine();
            strDevNotes.Append("43.Fix : [JAK-498-82176] - Admin Mode - OK button on control does not work NGclient/SQL Ticket.").AppendLine().AppendLine();
            strDevNotes.Append("44.Fix : [XBV-126-63017] - Catalog Synchronize/Update throw program exceptions, fails.").AppendLine().AppendLine();
            strDevNotes.Append("45.Fix : [CLP-865-60473] - P2 - Delay in Preparing Files before Transferring (Performance).").AppendLine().AppendLine();
            strDevNotes.Append("46.Fix : [YCM-459-38671] -  P1 - DR with SQL Engine Fail.").AppendLine().AppendLine();


            // The 11.15.002 block holds 26 entries in its first group, 1 to 5 marked New and 6 to
            // 26 marked Fix. It then has 2 entries in its second group and 1 in its third.
            strDevNotes.Append("Change Log for Release 11.15.002::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.New : Updates made to new scan module to speed up scan process.").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Backup.mdb file size check added.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Backup window/session quota added to latest client.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : Attempt window and backup window added to latest version.").AppendLine().AppendLine();
            strDevNotes.Append("5.New : Added multiple level debugging logs.").AppendLine().AppendLine();
            strDevNotes.Append("6.Fix : Rare cases of endpoint upgrade settings reset issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7.Fix : Issues with incremental backups of certain filenames containing single quotes fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8.Fix : Path not found exception during preparation fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9.Fix : Scanning issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix : Issues with Store name char fixed.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix : File exclusions issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix : MaxFileSizeLimit issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("13.Fix : Default to the new restore interface on client with SQL backend.").AppendLine().AppendLine();
            strDevNotes.Append("14.Fix : Backup stopped due to ID mismatch in tempdb.").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix : Failed to prepare DrateRel issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix : Rare cases of encryption failure fixed. The error reported is Path cannot be Null or White space.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix : Issues with client compression module fixed.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix : Value was either too large or too small for an Int32.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix : Temp space threshold validation issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix : DB dead lock during large backup fixed.").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix : Free space threshold issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix : Issues with multiple RBS Server IP location fixed.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix : Backup stuck due to ID mismatch in tempdb.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix : Issues with Resume and Pause fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix : RCDID process for Resume Backup.").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix : Issues with DrateRel threshold fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // This entry carries no number, so the group prints one unnumbered entry followed by
            // one numbered 2.
            strDevNotes.Append("Fix:RBS Server installer issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("2.Fix: Rare cases of RBS Manager settings reset fixed.").AppendLine().AppendLine();
            strDevNotes.Append("WebManager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // The three blank source lines that follow do not change the output. One empty line
            // still separates this entry from the next header, from this call's second AppendLine.
            strDevNotes.Append("1.New:Endpoint logs option in Web Manager.").AppendLine().AppendLine();



            // The 11.15.000 block has three groups with 53, 11 and 11 entries. The first group
            // mixes numbered entries with detail lines. The third group's numbers run 1 to 10 and
            // then 12, as typed.
            strDevNotes.Append("Change Log for Release 11.15.000::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.New : Client can now support Exchange 2016").AppendLine().AppendLine();
            strDevNotes.Append("2.New : Client can now support latest versions of Hyper V.").AppendLine().AppendLine();
            strDevNotes.Append("3.New : Latest Backup engine supports all languages ( Files names and operating systems). Simple interface is customizable to all display all languages.").AppendLine().AppendLine();
            strDevNotes.Append("4.New : You can throttle the client bandwidth from ( Client - options preferences )").AppendLine().AppendLine();
            // Here each separator in the quoted key path is written as four backslashes, which
            // print as two. This path therefore shows doubled separators in the output, while the
            // other paths in the method print single separators.
            strDevNotes.Append("5.New : You can now customize the client  restore  'Retry'  by adding a new registry key, you can increase retry count for downloading large files in case of slow bandwidth.Registry Key setting:  'Software\\\\Quantum Tech, Inc.\\\\Remote Backup\\\\Settings' Defaultvalue:  'DownloadRetryCount' = 5.").AppendLine().AppendLine();
            strDevNotes.Append("6.New : New automated  pre backup scripts added to exchange plug-in backups to avoid backup failures.").AppendLine().AppendLine();
            strDevNotes.Append("7.New : Enhanced backup modules to  handle open files in case of VSS failure.").AppendLine().AppendLine();
            strDevNotes.Append("8.New :  At the time of restore if the client fails to create a long file/folder path, it will restore  files with out folder structure.").AppendLine().AppendLine();
            strDevNotes.Append("9.New : Incremental backups even in 'Archive bit' mode,  can pick the new files added to the backup folders.").AppendLine().AppendLine();
            strDevNotes.Append("10.New :  By default the log size threshold is set to 50 MB, you can control the log size by changing the threshold values.").AppendLine().AppendLine();
            // Detail lines that start with \t get a leading tab, and that tab is their indentation
            // under entry 10. Lines without it print flush left. The tab's width depends on the
            // viewer, as with the other tab escapes.
            strDevNotes.Append("\tHKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings  - ' Log Size   100'").AppendLine().AppendLine();
            strDevNotes.Append("\tYou can set the client in debug mode with 'Dlog' registry key. 'DLog' is set to 'True',").AppendLine().AppendLine();
            strDevNotes.Append("\tNote:  ' Dlog is most advanced debugging  mode', it's  not recommended to set it, unless you are asked to do so by RBS Tech.").AppendLine().AppendLine();
            strDevNotes.Append("11.New - Added new 'Restore all' option for a quick full restore. You can do complete backup set restore  using this option, without having to wait for the files to load  up").AppendLine().AppendLine();
            strDevNotes.Append("12.New  Beta : Added new restore interface for large files restore, You change over to new restore interface  by setting the 'Switch Restore' value to '2'.").AppendLine().AppendLine();
            // This detail line starts with two spaces and a full stop. The spaces are its
            // indentation, and the full stop prints as typed in front of the path.
            strDevNotes.Append("  .HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings - SwitchRestore - value '2'").AppendLine().AppendLine();
            strDevNotes.Append("   Note: Beta works only for flat files, not for plug-in. Works only for clients with clients with SQL backend.").AppendLine().AppendLine();
            strDevNotes.Append("13.New - Beta :  Server Purge - You can set the RBS Server to purge files locally from the root directory  once the client backup and synchronization  completes. You can set the client to invoke server side purge by setting the following registry key.").AppendLine().AppendLine();
            // The leading tab indents this line. The quoted words inside are plain text, and no
            // value is read from the registry.
            strDevNotes.Append("\tOverrideServerPurge' under 'HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings'").AppendLine().AppendLine();
            strDevNotes.Append("\tThe possible values for this Key is 'True'/'False'. Default value is 'False'").AppendLine().AppendLine();
            // This detail line starts with three spaces. It belongs to entry 13 above, and with
            // its double AppendLine it closes that entry before entry 14.
            strDevNotes.Append("   Client creates a purge.ini with list of files and folders that needs to be purged and passed on to RBS Server. RBS Server validates the purge.ini and purges the files accordingly.This is very helpful for clients with large amount and  size of data in the RBS Root directory.").AppendLine().AppendLine();
            strDevNotes.Append("14.New : Latest Backup engine supports all languages ( Files names and operating systems). Simple interface is customizable to all display all languages. ").AppendLine().AppendLine();
            strDevNotes.Append("15.Fix - Temp Path and DrateRel Path Prompt issues with installer ( Web manager ) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("16.Fix - Fixed rare cases Disaster Recovery failure with 'Run-time Error '53'' errors fixed.").AppendLine().AppendLine();
            strDevNotes.Append("17.Fix - Application throws error on session log after the installation.").AppendLine().AppendLine();
            strDevNotes.Append("18.Fix - Rare cases of backup error 'Error on Sync Catalog' Fixed.").AppendLine().AppendLine();
            strDevNotes.Append("19.Fix - Rbclient SQL Server transaction time out fixed").AppendLine().AppendLine();
            strDevNotes.Append("20.Fix - Backup progress error ' Incorrect syntax near WHERE clause' Fixed").AppendLine().AppendLine();
            strDevNotes.Append("21.Fix - Backup error in updating the file name, especially with file/folder path above 256Char fixed.").AppendLine().AppendLine();
            strDevNotes.Append("22.Fix - Fixed the backup progress issues, especially  client stuck up on a  infinite loop with permission errors '[File which don’t have permission is not backup by rbclient]' frmBackupSet.BCVssOpenFilesProcess.").AppendLine().AppendLine();
            strDevNotes.Append("23.Fix - Restore interface 'OutOfMemoryException' error especially  handing large files fixed.").AppendLine().AppendLine();
            strDevNotes.Append("24.Fix - Issues with incremental backups (File selection method - Modified Date/time ) with client SQL backend fixed.").AppendLine().AppendLine();
            strDevNotes.Append("25.Fix - Fixed issues in backing up Unicode files").AppendLine().AppendLine();
            strDevNotes.Append("26.Fix - Rare Restore issues ( Particular encryption keys)  with AES 256 & Blowfish encryption methods, fixed").AppendLine().AppendLine();
            strDevNotes.Append("27.Fix -  Issues with SQL pluign auto include DB fixed.").AppendLine().AppendLine();
            strDevNotes.Append("28.Fix - Rare issues with inc backups with SQL plug-in fixed.").AppendLine().AppendLine();
            strDevNotes.Append("29.Fix - Rare cases of DR key failure fixed.").AppendLine().AppendLine();
            strDevNotes.Append("30.Fix - Exchange pst restore ( Especially large mail box)issues fixed.").AppendLine().AppendLine();
            strDevNotes.Append("31.Fix - Fixed backup and restore issues with file/ folder name above 256 char.").AppendLine().AppendLine();
            strDevNotes.Append("32.Fix - rbclient client '7Error code : Excp 13' error fixed,").AppendLine().AppendLine();
            strDevNotes.Append("33.Fix  - Exchange automation scripts for assign roles").AppendLine().AppendLine();
            strDevNotes.Append("34.Fix - Fixed issues with restore interface missing some mailbox.").AppendLine().AppendLine();
            strDevNotes.Append("35.Fix - Rare cases of remote backup client not responding mode ( Especially with plug-in backups ) fixed.").AppendLine().AppendLine();
            strDevNotes.Append("36.Fix - Rare cases of Disaster recovery issues fixed ( Dll registration  issues, manual over ride options).").AppendLine().AppendLine();
            strDevNotes.Append("37.Fix - Simple interface can now handle all unique code characters.").AppendLine().AppendLine();
            strDevNotes.Append("38.Fix - Rare case of incorrect file and size count issues fixed. Also fixed the incorrect issues reported in session info and Backup log").AppendLine().AppendLine();
            strDevNotes.Append("39.Fix - Issues with rbclient Resume backups fixed ( case of unexpected backup termination).").AppendLine().AppendLine();
            strDevNotes.Append("40.Fix - Rare cases of Incremental backup issues with file  Time Stamp  ( dd/mm/yy) fixed. Especially with client ( SQL backend).").AppendLine().AppendLine();
            strDevNotes.Append("41.Fix -  Fixed issues adding  new auto select file extensions with rbclient ( SQL backend).").AppendLine().AppendLine();
            strDevNotes.Append("42.Fix - Fixed issues in creating backup job with simple interface fixed.").AppendLine().AppendLine();
            strDevNotes.Append("43.Fix - Issues in restoring SQL DB with SQL Authentication fixed.").AppendLine().AppendLine();
            strDevNotes.Append("44.Fix -  Removed the command window popup at the time of client installation.").AppendLine().AppendLine();
            strDevNotes.Append("45.Fix - Rbclient Multiple instance issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("46.Fix - Full image backup missed notification issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("47.Fix - Fixed Copy to Disk Run once option in Rbclient.").AppendLine().AppendLine();
            strDevNotes.Append("48.Fix - Fixed duplicates issues while  including files and folders from rbclient").AppendLine().AppendLine();
            strDevNotes.Append("49.Fix - Fixed issue loading client after new registration.").AppendLine().AppendLine();
            strDevNotes.Append("50.Fix - Fixed issues with new client registration.").AppendLine().AppendLine();
            strDevNotes.Append("51.Fix -Fixed issues in displaying the client DB details.").AppendLine().AppendLine();
            strDevNotes.Append("52.Fix - Fixed issues with 'Delete files from Server' option.").AppendLine().AppendLine();
            strDevNotes.Append("53.Fix - Installer issues with windows 10 fixed.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // Entries in this group put a space after the number's dot, as in "1. New", unlike the
            // first group. Entries 10 and 11 drop that space.
            strDevNotes.Append("1. New - You can now remotely throttle client bandwidth from Remote Manage window ( RBS manager/ Web Manager)").AppendLine().AppendLine();
            strDevNotes.Append("2. New -  You can set the RBS Server to over Account group authentication . Once you over ride the Account group authentication, you can change the clients account group without having to change the client side settings").AppendLine().AppendLine();
            // This detail line is indented by three leading spaces in the literal and belongs to
            // entry 2 above.
            strDevNotes.Append("   RBS Manager - Tools - Properties - Manager preferences - check ' Groups over ride'.Create a registry key 'OverrideAGroup' and set it to 'True'").AppendLine().AppendLine();
            strDevNotes.Append("3. New -  New launch pad added").AppendLine().AppendLine();
            strDevNotes.Append("4. New - RBS Server Backend info can be found from RBS Manager/ Web manager ( Help- About).").AppendLine().AppendLine();
            strDevNotes.Append("5. New - Automated sanity check added to client reports ( RBS Manager/ Web manager).").AppendLine().AppendLine();
            strDevNotes.Append("6. Fix - Rare cases of RBS Manager restore files failure fixed.").AppendLine().AppendLine();
            strDevNotes.Append("7. Fix - RBS Manager files restore issues ' System out of memory exception' fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8. Fix - Email notifications mismatch fixed.").AppendLine().AppendLine();
            strDevNotes.Append("9. Fix - Fixed issues with RBS Manager endpoint import option.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix - Changes made to RBS Manager to synchronize with Web manager.").AppendLine().AppendLine();
            strDevNotes.Append("11.Fix - Incorrect end point reports fixed.").AppendLine().AppendLine();
            // The third group's subheading is followed by a short dash underline, spaced the same
            // way as in the groups above.
            strDevNotes.Append("WebManager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1. New - You can now find the RBS Server backend details from web manager.").AppendLine().AppendLine();
            strDevNotes.Append("2. New -  Web Manager now automatically checks the Disk storage report and compares with the actual  disk utilization and runs a sanity check.").AppendLine().AppendLine();
            strDevNotes.Append("3. New - You can now throttle the client bandwidth remotely from Web manager.").AppendLine().AppendLine();
            strDevNotes.Append("4. Fix - Issues in creating a Generic client installer fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5. Fix - Fixed issues with Endpoint signup ( Other country/ State ).").AppendLine().AppendLine();
            strDevNotes.Append("6. Fix - Fixed Validation issue in Quota report.").AppendLine().AppendLine();
            strDevNotes.Append("7. Fix - Rare cases of issues with Web manager summary details Fixed.").AppendLine().AppendLine();
            strDevNotes.Append("8. Fix - Fixed issues in viewing missed backup logs .").AppendLine().AppendLine();
            strDevNotes.Append("9. Fix - Issues with Executive summary report fixed.").AppendLine().AppendLine();
            strDevNotes.Append("10.Fix - Wrong frequency in Summary Details Report fixed.").AppendLine().AppendLine();
            strDevNotes.Append("12.Fix - Executive summary default frequency is set to 24 hours.").AppendLine().AppendLine();


            // The header text says this release was not released, yet the method emits the block
            // like every other. There is no flag or condition anywhere in the method, so every
            // block is always included in the returned text.
            strDevNotes.Append("Change Log for Release 11.12.002 - Not released::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            // Entries here put a tab right after the number's dot, so the label text starts at the
            // next tab stop. Its position depends on the viewer's tab width.
            strDevNotes.Append("1.\tBug Fix - Temp Path and DrateRel Path Prompt not working from webmanager client installer").AppendLine().AppendLine();
            strDevNotes.Append("2.\tChange Request – Added a new option in Bandwidth (Bits/sec) size").AppendLine().AppendLine();
            // A single AppendLine ends this line without a blank line, so the next literal
            // continues the same entry on the line directly below. On Windows, the output is this
            // text, "\r\n", then the continuation. The last line of the entry, which has two
            // AppendLine calls, closes it with a blank line.
            strDevNotes.Append("3.\tChange Request - Added new registry key for increase retry count for downloading file - ").AppendLine();
            strDevNotes.Append("   CalbeZo.dll DownloadRetryCount").AppendLine();
            strDevNotes.Append("   Registry Key setting: 'Software\\\\Quantum Tech, Inc.\\\\Remote Backup\\\\Settings'").AppendLine();
            // This double AppendLine closes the four-line entry that starts at item 3.
            strDevNotes.Append("   Defaultvalue : 'DownloadRetryCount' = 5").AppendLine().AppendLine();
            strDevNotes.Append("4.\tBug Fix - Run-time Error '53': File not found on new DR").AppendLine().AppendLine();
            strDevNotes.Append("5.\tBug Fix - Application throws error on sessionlog after the installation").AppendLine().AppendLine();
            strDevNotes.Append("6.\tExchange script have been automated in rbClient").AppendLine().AppendLine();
            strDevNotes.Append("7.\tBug Fix - LPV-272-95141: Error on Sync Catalog Module").AppendLine().AppendLine();
            strDevNotes.Append("8.\tBug Fix –[QVN-154-34942]Sql Server Login Timeout expired ").AppendLine().AppendLine();
            // This is a three-line entry. The first two literals end with a single AppendLine and
            // the third with two, so the error text wraps across three adjacent output lines at
            // the points where the source splits the literals.
            strDevNotes.Append("9.\tBug Fix - Error on Backup Progress: Incorrect syntax near WHERE caluse. Violation of ").AppendLine();
            strDevNotes.Append("   PRIMARY KEY constraint 'PK__BackupAudit__7C8480AE'. Cannot insert duplicate key in ").AppendLine();
            strDevNotes.Append("   object 'dbo.BackupAudit'. The statement has been terminated").AppendLine().AppendLine();
            // This is a two-line entry in the same pattern. The break falls exactly where the
            // literal is split, and the second line keeps its three leading spaces.
            strDevNotes.Append("10.Bug Fix – Error thrown when updating the File, FileName columns on Catalog, If the backup ").AppendLine();
            strDevNotes.Append("   file path length is greater than 255").AppendLine().AppendLine();
            strDevNotes.Append("11.Change Request – If the VSS operation failed on backup progress, rbclient will try to backup ").AppendLine();
            strDevNotes.Append("   the files using FileCopy method with No Encryption and No Compression procedure").AppendLine().AppendLine();
            strDevNotes.Append("12.Bug Fix - DLQ-266-83655 [File which don’t have permission is not backup by rbclient] Infinite ").AppendLine();
            strDevNotes.Append("   Loop - Subscript out of range Phase=1 on frmBackupSet.BCVssOpenFilesProcess").AppendLine().AppendLine();
            strDevNotes.Append("13.Bug Fix - JRO-190-77066 - Restore throws 'OutOfMemoryException' on Search(4 lakhs files)'string' value exceeds its limit so it throws above exception.Now handled it properly").AppendLine().AppendLine();
            strDevNotes.Append("14.Bug Fix - FYF-530-15988 - Backing up files > 255 creates program exception. Now if the path exceeds > 255, then it tries to restore only the file without creating folder").AppendLine().AppendLine();
            strDevNotes.Append("15.Bug Fix - GXA-302-90170 - Incremental w/ Modified Date/time Backup and SQL backend database(Jordan’s issue). Validation issue not handled properly for SQL database.").AppendLine().AppendLine();
            strDevNotes.Append("16.Bug Fix - VBG-790-60206 – Newly added files won’t backup by rbClient during incremental backup. Newly added files always skipped with Achieve Bit not set reason").AppendLine().AppendLine();
            strDevNotes.Append("17.Bug Fix - HLF-608-22995 - Issue with non-ASCII characters in file names(Casey Morgan). Unable to read modified datetime info for Unicode files.").AppendLine().AppendLine();
            strDevNotes.Append("18.Change Request - RBClient – Split log files issue. Now, if the registry key 'DLog' is set to 'True', log files split if it reached to '20MB'").AppendLine().AppendLine();
            strDevNotes.Append("19.Bug Fix - CSN-172-79393 - Restore decompressing errors(Taylor Reed) Occurred in rare cases, test backup & restore using AES 256 & Blowfish encryption methods ").AppendLine().AppendLine();
            strDevNotes.Append("20.Bug Fix – Multiple windows open from icon tray, this is happening only for Simple Interface ").AppendLine().AppendLine();

            // The trailing space after the colon is part of the literal and is printed. It cannot
            // be seen in the output but affects exact matching.
            strDevNotes.Append("RBS Server: ").AppendLine().AppendLine();
            strDevNotes.Append("---------------------").AppendLine().AppendLine();
            // "Fixes: " is a second-level subheading within the group. It has its own longer dash
            // underline, and both lines are double-spaced.
            strDevNotes.Append("Fixes: ").AppendLine().AppendLine();
            strDevNotes.Append("----------------------").AppendLine().AppendLine();
            strDevNotes.Append("1.\tBug Fix - Restore Window not opening for RBS Manager ").AppendLine().AppendLine();
            strDevNotes.Append("2.\tChange Request - Changed Bandwidth (Bits/sec)- Dropdown list to Text box in Remote Management Window ").AppendLine().AppendLine();
            // This is a four-line entry: three literals end with a single AppendLine and the last
            // with two. The quoted message and the registry note therefore stay together on
            // adjacent lines.
            strDevNotes.Append("3.\tChange Request - Added a new warning when change the state of 'Groups over ride' check  ").AppendLine();
            strDevNotes.Append("   box. New message is 'This option requires RBS Server restart. Can you please restart the  ").AppendLine();
            strDevNotes.Append("   RBS Server application or RBS Server Service?' ").AppendLine();
            strDevNotes.Append("   Create a registry key 'OverrideAGroup' and set it to 'True' ").AppendLine().AppendLine();

            strDevNotes.Append("WebManager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            // This group holds 7 entries numbered 1 to 7. Two of them span more than one literal.
            strDevNotes.Append("1.Bug Fix - Build installer not build based on plan settings in WebMnager. Setup->Customize Endpoint Installer->Client options->Build Client Installer ").AppendLine().AppendLine();
            strDevNotes.Append("2.Bug Fix - Endpoint signup not working if we selest other Country or States ").AppendLine().AppendLine();
            strDevNotes.Append("3.Change Request - Changed Bandwidth (Bits/sec) - Dropdown list to Text box in Remote Management Window ").AppendLine().AppendLine();
            strDevNotes.Append("4.Bug Fix - Validation issue in Quota report. Rare cases it occurred. Now fixed.  ").AppendLine().AppendLine();
            strDevNotes.Append("5.Change Request – New option added to find RBS server Database[Webmanager->Help->About]  ").AppendLine().AppendLine();
            strDevNotes.Append("6.Bug Fix - WSR-305-89834 - Web manager summary details shows '0'(Rare cases) There is some validation issue while converting bytes value to MB/GB, its fixed now. ").AppendLine().AppendLine();
            // The first two lines of this entry end with a single AppendLine and the next two with
            // two each. The output therefore has a blank line inside the entry, between its third
            // and fourth lines.
            strDevNotes.Append("7.Bug Fix - Web Manager - Disk Resources report  ").AppendLine();
            strDevNotes.Append("  Now we can able to swap results, either to get info from root directory or from database based on registry key. ").AppendLine();
            strDevNotes.Append("  Added manual override registry key WMDROverride, if its set to 'True' it will get info from database. ").AppendLine().AppendLine();
            strDevNotes.Append("  Key path : HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\RBSServer\\Settings, WMDROverride(Default - 'False')  ").AppendLine().AppendLine();



            // The 11.12.001 block has 2 entries in its first group and 1 in its second. Each group
            // subheading has a short dash underline.
            strDevNotes.Append("Change Log for Release 11.12.001::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1. Error in backing up catalog file, Error: -2147024770-Automation error. The specified module could not be found. in CalbeZo.exe").AppendLine().AppendLine();
            strDevNotes.Append("2. Design Issue in Server Side Restore").AppendLine().AppendLine();

            strDevNotes.Append("WebManager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1. Web Manager Reports issue").AppendLine().AppendLine();


            // The 11.12.000 block has groups of 26, 6, 18 and 1 entries. Several first-group
            // entries span two literals, with the first ending in a single AppendLine.
            strDevNotes.Append("Change Log for Release 11.12.000::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1.DR Issues - Error in integrating catalog file").AppendLine().AppendLine();
            // The braces print literally because Append(string) does no composite formatting. If
            // this text were moved into an AppendFormat call, the braces would be read as a
            // placeholder, and since their contents are not a number, that call would throw a
            // FormatException.
            strDevNotes.Append("2. Error :: Retrieving the COM class factory for component with CLSID {7E32AD71-E758-455D-8956-E7DB781F624A} failed due to the following error: 8007007e. Dll :: SQLBackupAgent.dll").AppendLine().AppendLine();
            strDevNotes.Append("3.converted exchange to sql db").AppendLine().AppendLine();
            strDevNotes.Append("4.account group bypass(OverrideAGroup)").AppendLine().AppendLine();
            strDevNotes.Append("5.converted 256char to sql").AppendLine().AppendLine();
            strDevNotes.Append("6.DR issues - kill rbclient and rbackup.exe, delete files in temp folder and if db is exists then delete the existing db and create it.").AppendLine().AppendLine();
            strDevNotes.Append("7.SQL DB patch - when do sqlserver backup patch file is not sending to server(sql database)").AppendLine().AppendLine();
            strDevNotes.Append("8.When do exchange server backup, client goes to not responding(added Doevents)").AppendLine().AppendLine();
            strDevNotes.Append("9. For exchange backup Restore interface is not showing the files correctly(added 'update.ini')").AppendLine().AppendLine();
            strDevNotes.Append("10.DR Issues - Override latest folder").AppendLine().AppendLine();
            strDevNotes.Append("11.DR Issues - Automation Issue dll").AppendLine().AppendLine();
            // This is a two-line entry: the summary ends with a single AppendLine, and the detail
            // line below, indented by four spaces, ends with two.
            strDevNotes.Append("12.Exchange Restore issue – Showing temp location in restore interface.").AppendLine();
            strDevNotes.Append("    Validation issue in rbClient caused the data updated wrongly in database.").AppendLine().AppendLine();
            strDevNotes.Append("13.SQL Server plug-in restore issue.").AppendLine();
            strDevNotes.Append("    Reader status not checked caused unable to read SQL Instance Name from Database.").AppendLine().AppendLine();
            strDevNotes.Append("14.Enabled all plug-ins for RBClient SQL database.").AppendLine();
            strDevNotes.Append("    Now, RBClient will show all plug-ins, for MS SQL database.").AppendLine().AppendLine();
            strDevNotes.Append("15.Disabled warning message while click 'Convert to SQL' option.").AppendLine().AppendLine();
            strDevNotes.Append("16.LSC-526-20372 - Unable to exclude database in SQL Plug-in").AppendLine().AppendLine();
            strDevNotes.Append("17.Reports & Email Notification issue").AppendLine();
            strDevNotes.Append("    During copy-to-disk backup, BackupLocation field wrongly updated in userinfo table").AppendLine().AppendLine();
            strDevNotes.Append("18.Exchange Restore issue – Showing temp location in restore interface.").AppendLine();
            strDevNotes.Append("    Validation issue in rbClient caused the data updated wrongly in database.").AppendLine().AppendLine();
            strDevNotes.Append("19. SQL Server plug-in restore issue.").AppendLine();
            strDevNotes.Append("     Reader status not checked caused unable to read SQL Instance Name from Database").AppendLine().AppendLine();
            strDevNotes.Append("20.Enabled all plug-ins for RBClient SQL database.").AppendLine();
            strDevNotes.Append("     Now, RBClient will show all plug-ins, for MS SQL database.").AppendLine().AppendLine();
            strDevNotes.Append("21.Disabled warning message while click 'Convert to SQL' option.").AppendLine().AppendLine();
            strDevNotes.Append("22.[#FMT-883-86360]: SQL Migration - Full Image Backup").AppendLine();
            strDevNotes.Append("    rbclient SQL migration for Full Image backup plugin.").AppendLine().AppendLine();
            strDevNotes.Append("23.[#GVV-414-67974]: SQL Migration - Hyper V").AppendLine();
            strDevNotes.Append("    rbclient SQL migration for Hyper-V plugin.").AppendLine().AppendLine();
            strDevNotes.Append("24.[#NLN-183-87231]: SQL Migration - VM Backup").AppendLine();
            strDevNotes.Append("    rbclient SQL migration for VM Backup plugin.").AppendLine().AppendLine();
            // This is a four-line entry: three literals end with a single AppendLine and the last
            // with two. Each detail line is indented with spaces inside its literal.
            strDevNotes.Append("25. [#IVE-175-41516]: BMR Changes.").AppendLine();
            strDevNotes.Append("     Passing the parameter value for Image Mode as 'Offline', if the volume type is 'Removable'.").AppendLine();
            strDevNotes.Append("     BMR backup run fails via Schedule call if the backup location selected as 'Image Backup Location'").AppendLine();
            strDevNotes.Append("     Selected bytes value on backup progress window shows Total volume size all the time even though the user choose 'Skip Free Space' in Image backup settings.").AppendLine().AppendLine();
            strDevNotes.Append("26. Endpoint Version changes automatically, after the Restore.").AppendLine().AppendLine();

            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1.BEV-509-93069 - Reports - Data Mismatch in RBS Manager & Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("2.Quota not loaded during Edit user screen.").AppendLine().AppendLine();
            strDevNotes.Append("3.Enabled macros in email notification.").AppendLine().AppendLine();
            strDevNotes.Append("4.Enotify – Customer 'Daily Backup Status report' issue for SQL database.").AppendLine().AppendLine();
            strDevNotes.Append("5.MRP-510-61041 - change Subject default text in WM Email Notifications.").AppendLine().AppendLine();
            strDevNotes.Append("6.RBS server design issue.").AppendLine().AppendLine();

            strDevNotes.Append("WebManager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1. WM displaying '??' for Chinese characters").AppendLine().AppendLine();
            strDevNotes.Append("2. PEY-878-90793 - WM starts on the Manage Endpoints screen").AppendLine().AppendLine();
            strDevNotes.Append("3. ABO-319-46983 - WM Server Locator not saved").AppendLine().AppendLine();
            strDevNotes.Append("4. IUV-801-66424 - WM jumpy screens").AppendLine().AppendLine();
            strDevNotes.Append("5. Monitor Page sending email Continuously").AppendLine().AppendLine();
            strDevNotes.Append("6. NQL-962-92596 - WM Groups Login incorrect menu").AppendLine().AppendLine();
            strDevNotes.Append("7. CAR-307-93782 - change the WM logins to accept any case. They are currently case sensitive.").AppendLine().AppendLine();
            strDevNotes.Append("8. XRA-670-95360 - Advanced Mode option is not working if the installer is downloaded from the web manager. Client interface opens in the Simple Interface even if the Start Mode is set to 'Advanced'").AppendLine().AppendLine();
            strDevNotes.Append("9. SCW-282-94521 - Executable File name is not working if we create the installer on Web Manager").AppendLine().AppendLine();
            // This entry's sentence is split across two literals, and each ends with two
            // AppendLine calls. In the output, an empty line falls between the two halves of the
            // quoted message.
            strDevNotes.Append("10. SKD-189-53242 - If i make any changes on the Web Manager Remote Manage window and if i try to change it again, it should show a message 'An update is already configured for this ").AppendLine().AppendLine();
            strDevNotes.Append("client, Do you want to change it'").AppendLine().AppendLine();
            strDevNotes.Append("11. Macros in Test Email Notification from webmanager").AppendLine().AppendLine();
            strDevNotes.Append("12. WM Email notification - validation for Email Fields.").AppendLine().AppendLine();
            strDevNotes.Append("13.  If i set the Allow users to view the compressed file size to false, didnt show the Total file size in Reports.").AppendLine().AppendLine();
            // Sub-items a) to c) are single-spaced continuation lines, each starting with one
            // space. The last one closes the entry with a blank line.
            strDevNotes.Append("14. YIT-917-47539 - Issues after upgrade.").AppendLine();
            strDevNotes.Append(" a)     Issue 1 - Executive summary report, not showing data.").AppendLine();
            strDevNotes.Append(" b)     Issue 2 - Reports - Groups(Dropdown) not in alphabetical order.").AppendLine();
            strDevNotes.Append(" c)     Fixed the paging issue in summary details page.").AppendLine().AppendLine();
            strDevNotes.Append("15.  QWA-187-38801 - Improper phrase replacement + Button Issue.").AppendLine().AppendLine();
            strDevNotes.Append("16.  BEV-509-93069 - Reports - Data Mismatch in RBS Manager & Web Manager").AppendLine().AppendLine();
            strDevNotes.Append("17.  Enabled macros in email notification.").AppendLine().AppendLine();
            strDevNotes.Append("18. MRP-510-61041 - change Subject default text in WM Email Notifications.").AppendLine().AppendLine();
            // The fourth group has a subheading and a short underline and holds a single entry
            // whose literal starts with a space.
            strDevNotes.Append("Portal:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append(" MVA-761-64061 Fix Portal's Ticket Generator").AppendLine().AppendLine();

            // The 11.11.009 block has 2 entries in its first group. The second group nests a
            // "Fixes :" subheading with its own short underline above a single entry.
            strDevNotes.Append("Change Log for Release 11.11.009::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1. Warning Message for SQL Conversion").AppendLine().AppendLine();
            strDevNotes.Append("2. Simple Interface Plugins are blocked for SQL Client").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine().AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  ENotify Issues").AppendLine().AppendLine();

            // The 11.11.008 block has a single group with one nested subheading and one entry.
            strDevNotes.Append("Change Log for Release 11.11.008::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine().AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  Enotify Issues").AppendLine().AppendLine();

            // The 11.11.007 block has one entry in each of its two groups. The second group nests
            // a "Fixes :" subheading as the block above does.
            strDevNotes.Append("Change Log for Release 11.11.007::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("1.  Restroe Issues").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine().AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  SQL Schedule backup in Server").AppendLine().AppendLine();

            // The 11.11.006 block has one group with an upper-case "FIXES :" line and no
            // underline, and a second group with the nested subheading and its underline.
            strDevNotes.Append("Change Log for Release 11.11.006::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine().AppendLine();
            strDevNotes.Append("1.  Restore issues in client").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine().AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  Restore issues in Server(Encryption)").AppendLine().AppendLine();
            strDevNotes.Append("2.  New: Shrink DB for RBS Server SQL Database").AppendLine().AppendLine();

            // This header has a space before the double colon. An exact search for "11.11.005::"
            // would not find it, while "11.11.005 ::" would.
            strDevNotes.Append("Change Log for Release 11.11.005 ::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine().AppendLine();
            // This line ends with a single AppendLine, so the indented detail line below prints
            // directly under it, and the pair closes with a blank line.
            strDevNotes.Append("1.  New : Multi –Lingual support.").AppendLine();
            strDevNotes.Append("    Now our RBClient interface shows all Unicode filenames(Non-English) instead of showing  ????.").AppendLine().AppendLine();
            strDevNotes.Append("2   Bug fix : Zip archive in desktop causes unable to load RBClient").AppendLine();
            // The ampersand and the greater-than sign need no escaping in a C# string and print as
            // typed.
            strDevNotes.Append("    If Large Zip archive(say 10 lakhs files & > 5GB) is in desktop, the RBClient interface not loaded.").AppendLine().AppendLine();
            strDevNotes.Append("3.  RBClient – Restore Issue").AppendLine();
            // This line ends with only one AppendLine, so entry 4 starts on the very next output
            // line with no blank line before it.
            strDevNotes.Append("    In some cases, files not restored to proper location while using AES 256 Encryption method").AppendLine();
            strDevNotes.Append("4   Bug fix : Disaster Recovery").AppendLine();
            strDevNotes.Append("    Error in reading key files issue fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5.  New: Shrink DB for rbClient SQL Database").AppendLine().AppendLine();
            strDevNotes.Append("6.  Bug Fix: If delete a backup set it is not removed from the Scheduler window").AppendLine().AppendLine();



            // The 11.11.000 block has 27 numbered entries in its first group, then an unnumbered
            // notes section, then groups of 15, 28 and 3 entries.
            strDevNotes.Append("Change Log for Release 11.11.000 ::").AppendLine().AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine().AppendLine();
            // The blank source lines between these entries add nothing. Each entry still ends with
            // its own double AppendLine.
            strDevNotes.Append("1.  Bug Fix –  Fixed False missed backup alert on 'Full Image Backups' fixed, especially with desktop and personal edition. ").AppendLine().AppendLine();

            strDevNotes.Append("2.  Bug Fix - In case of Personal /Desktop edition the Full Image backup task will be automatically removed from the windows task scheduler.").AppendLine().AppendLine();

            strDevNotes.Append("3.  New - Auto Select option on main menu is now permanently disabled for Full Image backup set and VMWare backup.").AppendLine().AppendLine();
            strDevNotes.Append("4.  Bug Fix - Incorrect error message in the backup log  'complete with exception' (seemed to include some application data even though it was not selected in the client ) fixed. ").AppendLine().AppendLine();
            strDevNotes.Append("5.  Bug Fix - Fixed Error thrown from scheduled backup.'Object variable not set' error message was sometimes displayed when the backup was completed").AppendLine().AppendLine();
            // This is a two-line entry. The summary ends with one AppendLine and the indented
            // restatement below it ends with two.
            strDevNotes.Append("6.  Bug Fix - Fixed  System State 'Invalid use of null' error while preparing the backup set:").AppendLine();
            strDevNotes.Append("    'Invalid use of null' error message sometimes thrown when preparing the backup set.").AppendLine().AppendLine();
            // Entry 7 lists five path patterns on the lines below. Each is indented by four
            // spaces, starts with a question mark, and uses escaped backslashes that print single.
            // Only the last pattern gets the closing blank line.
            strDevNotes.Append("7.  New - ' CustomFolderExclusion.ini '( C:/Program files/Remote backup) can be used to add   global exclusion.  The list of runtime global exclusion values which is used with Directory Junctions.").AppendLine().AppendLine();
            strDevNotes.Append("    ?\\Documents and Settings\\?").AppendLine();
            strDevNotes.Append("    ?\\ProgramData\\Application Data\\?").AppendLine();
            strDevNotes.Append("    ?\\ProgramData\\Desktop\\?").AppendLine();
            strDevNotes.Append("    ?\\ProgramData\\Documents\\?").AppendLine();
            strDevNotes.Append("    ?\\ProgramData\\Favorites\\?").AppendLine().AppendLine();
            strDevNotes.Append("8.  Bug Fix -   Wild card folder exclusion and virtual exclusion is set only for the default backup set. When a new backup set was created manually it is not set automatically. ").AppendLine().AppendLine();
            strDevNotes.Append("9.  Bug Fix – Built in scheduler creates 2 backup logs: Duplicate backup log created when the backup process starts from the built in scheduler.").AppendLine().AppendLine();
            strDevNotes.Append("10. New - Client SQL plugin auto refresh feature added to update all the latest MSSQL DB attached the connected instance").AppendLine().AppendLine();
            strDevNotes.Append("11. Fix - Now the RBClient will send failed notifications when free space threshold size is exceeded.").AppendLine().AppendLine();
            strDevNotes.Append("12. Bug Fix -  Changes made to client's first time load of default backup set, in order to avoid excluding all drives.").AppendLine().AppendLine();
            strDevNotes.Append("13. Fix -   – The Options button disabled when client is scheduled using rbackup inbuilt scheduler.").AppendLine().AppendLine();
            strDevNotes.Append("14. Bug Fix – Intermittent application crash during exchange 2010 Backup fixed.").AppendLine().AppendLine();
            strDevNotes.Append("15. Bug Fix - Exchange subfolder was not available on the restore window even if the  'EInclude' registry key is turned ON. If this registry key value is set to True, on the restore window all the mailboxes should have a + button to view their folders (inbox, outbox, etc.) ").AppendLine().AppendLine();
            strDevNotes.Append("16. Bug Fix - Issues fixed on Exchange connections  ( Exchange 2013)with  local, .com, etc domains .").AppendLine().AppendLine();
            strDevNotes.Append("17. New - 'Delete from Server' interface design and behavior has been changed to work like the restore interface.").AppendLine().AppendLine();
            strDevNotes.Append("18. Bug Fix - Changes made to fix issues  when resuming the last backup").AppendLine().AppendLine();
            strDevNotes.Append("19. Bug Fix - Changes made to fix the 256 character file name issue ( especially when large number of files  with more than 256 characters are qualified in a backup job)").AppendLine().AppendLine();
            strDevNotes.Append("20. New -  Client proactively adds the registry key 'EseutilPath'  when  Exchange Server (VSS) requires it.").AppendLine().AppendLine();
            strDevNotes.Append("21. New - Full Image Backup module now has support for MBR and GPT partitions. It will also now backup only used space on the drive, skipping unused space, thereby making the resulting VHD file smaller.").AppendLine().AppendLine();
            strDevNotes.Append("22. New – Hyper-V now supported both onsite and offsite.  New backset named 'HyperV' integrated in to the client, which will display the all instance and exclusively backup and one or all instance. This plug-in is part of client Server edition").AppendLine().AppendLine();
            strDevNotes.Append("23. Fix -  Restore window 'Close' button was not working: If files on the restore window were selected, then the 'Start Restore' button, there would sometimes be a prompt window that could not be closed.").AppendLine().AppendLine();
            strDevNotes.Append("24. New - Changed 'Account group ' to 'Group' and 'Users name ' to 'login' in rbclient interface both Advanced and Simple interface.").AppendLine().AppendLine();
            // This is a four-line entry whose detail lines are indented four spaces. The quoted
            // setting names and values are text only.
            strDevNotes.Append("25. New - Override key added to change the default client failover to hot site.").AppendLine();
            strDevNotes.Append("    'OverideHS' need to be set to 'True' in order to avoid client failover to hotsite.").AppendLine();
            strDevNotes.Append("    Default value is False, 'OverrideHS' = 'True' ").AppendLine();
            strDevNotes.Append("    You can add this to your custom distribution client, by adding 'OverrideHS' =' True' to Rbackup.reg file").AppendLine().AppendLine();
            strDevNotes.Append("26. Fix -  Simple interface graphics break down with high resolution screens fixed.").AppendLine().AppendLine();
            strDevNotes.Append("27. New - You can now enable and update Auto update settings in existing clients ( Help - Configure updates)").AppendLine().AppendLine();
            // This unnumbered section has its own underline and a "Notes: " line. The five lines
            // below fall into two pairs and a single line, grouped by where the double AppendLine
            // calls are placed.
            strDevNotes.Append("New SQL Client Beta").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Notes: ").AppendLine().AppendLine();
            // This line ends with one AppendLine and the next with two, so these two notes print
            // on adjacent lines and are then followed by a blank line.
            strDevNotes.Append("Clients can be configured  to  FULL version or Express version of MSSQL ").AppendLine();
            strDevNotes.Append("Client supports all version of  MSSQL 2005 and above.").AppendLine().AppendLine();
            strDevNotes.Append("Server edition of client can be converted to MSSQL using  'CovertDB' option ( Advanced Interface - options - Convert database to SQL. Now you can select the instance and covert the client DB to SQL.").AppendLine().AppendLine();
            strDevNotes.Append("SQL backend is only enabled for server edition of client.").AppendLine();
            strDevNotes.Append("SQL backend does not support the client plugins").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine().AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  New - RBS Server installer will install and configure RBS Server and web manager along with the web manager prerequisites and web manager settings.").AppendLine().AppendLine();
            strDevNotes.Append("2.  Fix - License Credit Balance issue with fresh install: While doing a fresh install, the RBS Server displayed a credit balance error message. Removed the message box for fresh installs.").AppendLine().AppendLine();
            strDevNotes.Append("3.  Bug Fix - The RBS Server and the Portal server communication failure fixed, special authentication  module added to ensure additional security. ").AppendLine().AppendLine();
            strDevNotes.Append("4.  Fix - A popup message on the RBS Server has been removed when run in service mode.").AppendLine().AppendLine();
            strDevNotes.Append("5.  Bug Fix - Unable to retrieve the backup.mdb in web restore.").AppendLine().AppendLine();
            strDevNotes.Append("6.  New -  RBS Manager / Monitor service command line added for the new installer.").AppendLine().AppendLine();
            strDevNotes.Append("7.  New -  Additional security changes made to RBS Server software activation method").AppendLine().AppendLine();
            strDevNotes.Append("8.  Fix – Email Notifications, trouble translating emails to French: Email template updated to support Unicode characters .").AppendLine().AppendLine();
            strDevNotes.Append("9.  New - Partial Backup Notification: The RBS Server now sends a Partial Backup notification if there is mismatch in file count (files selected vs. files transferred.) This was formerly reported in a Failed Backup notification.").AppendLine().AppendLine();
            strDevNotes.Append("10. New - Daily Backup Report: Added a daily backup summary email. It contains a summary of all Failed, Partial, Missed, Over Quota, and Successful backups.").AppendLine().AppendLine();
            strDevNotes.Append("11. New – The RBS Manager now shows the client’s operating system information in the Edit Users page.").AppendLine().AppendLine();
            strDevNotes.Append("12. New -  Changed 'Account' to 'Groups' and 'Users' to 'Endpoints' in the RBS Manager / RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("13. New -  Added 'IPLog' option in RBS Server to track each transaction between the Server and Client. This is used for communications debugging.").AppendLine().AppendLine();
            strDevNotes.Append("14. Bug Fix – Erroneous error message: 'You HAVE SELECTED SOME FILES TO RESTORE. DO YOU WANT TO RELOAD' when opening the Restore  screens for the first time.").AppendLine().AppendLine();
            strDevNotes.Append("15. New -  You can now enable and update Auto update settings in existing clients from RBS Manager  - Remote manage window ").AppendLine().AppendLine();
            strDevNotes.Append("Web Manager:").AppendLine().AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine().AppendLine();
            strDevNotes.Append("1.  Fix – Web Manager->Help->About Page design issue. Also added the Web Manager version number.").AppendLine().AppendLine();
            strDevNotes.Append("2.  Fix - Changed the trial plan button 'Buy Now' to 'FREE' on the Products page.").AppendLine().AppendLine();
            strDevNotes.Append("3.  Fix - Issues with plan migration across different account groups fixed.").AppendLine().AppendLine();
            strDevNotes.Append("4.  Fix - Build Client Installer function was not deleting temporary installer files.").AppendLine().AppendLine();
            strDevNotes.Append("5.  Fix - Unable to build the installer with the same name as an existing installer in the Build Client Installer function.").AppendLine().AppendLine();
            strDevNotes.Append("6.  New - IPLog Option added to Web Manager->Setup->Properties Page.").AppendLine().AppendLine();
            strDevNotes.Append("7.  New - Detailed Log Option added to Web Manager->Web Manager Setup Page.").AppendLine().AppendLine();
            strDevNotes.Append("8.  Fix - New backup sets added in the Web Manager didn’t show up immediately on the drop down menu.").AppendLine().AppendLine();
            strDevNotes.Append("9.  New - Build Client Installer Option added to Web Manager->Customize Client installer Page for all tabs").AppendLine().AppendLine();
            strDevNotes.Append("10. New – Added a 'Download Installe' button on the Manage Endpoints page.").AppendLine().AppendLine();
            strDevNotes.Append("11. New - Added support for the Registration Wizard in the Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("12. Fix – Fixed an Account Group issue with the 'Build Client Installer' function").AppendLine().AppendLine();
            strDevNotes.Append("13. Fix - Fixed an issue with secured URLs in the Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("14. New - Added new Client Lock for the 'Hyper-V Plugin'.").AppendLine().AppendLine();
            strDevNotes.Append("15. Fix - Web Manager was failing on Preview Graphics on the Branding page").AppendLine().AppendLine();
            strDevNotes.Append("16. Fix – Fixed some issues with the Personal Edition Client Locks. ").AppendLine().AppendLine();
            strDevNotes.Append("17. New - Changed 'Accounts Groups' to 'Groups' and 'Users' to 'Endpoints'.").AppendLine().AppendLine();
            strDevNotes.Append("18. New - Quota Value and Group Name added to User Home Page.").AppendLine().AppendLine();
            strDevNotes.Append("19. New – Added a Client Automatic Update option on the Remote Management Page.").AppendLine().AppendLine();
            strDevNotes.Append("20. Fix – Fixed an issue with the Reinstall Download function.").AppendLine().AppendLine();
            strDevNotes.Append("21. New - Executive Summary Report was split into Consolidated and Detailed reports.").AppendLine().AppendLine();
            strDevNotes.Append("22. New - Added two new email notifications – Partial and Daily Status Report.").AppendLine().AppendLine();
            strDevNotes.Append("23. New - Added operating system information to the Endpoint Details page.").AppendLine().AppendLine();
            strDevNotes.Append("24. New - Server Launchpad Option. Web Manager->Help->Server Launchpad").AppendLine().AppendLine();
            strDevNotes.Append("25. New - Design changes in the Products Menu.").AppendLine().AppendLine();
            strDevNotes.Append("26. New – New installer completely automates installation of the Web Manager").AppendLine().AppendLine();
            strDevNotes.Append("27. New – The Web Manager installer is now automatically downloaded and run by the RBS Server installer.").AppendLine().AppendLine();
            strDevNotes.Append("28. New – The Web Manager is now included in all software packages.").AppendLine().AppendLine();

            // The heading, the rule and "FIXES :" each end with a single AppendLine, so they stack
            // on three adjacent lines. The short dash line after them adds the blank line before
            // the entries.
            strDevNotes.Append("Partner Portal:").AppendLine();
            strDevNotes.Append("-------------------------").AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            // The tab escape is followed by a space, so the label starts one character past the
            // tab stop.
            strDevNotes.Append("1.\t Fix – Fixed an issue with the Registration Wizard in the Partner’s Portal.").AppendLine().AppendLine();
            strDevNotes.Append("2.\t New - Added an End of Trial option in the Registration Wizard.").AppendLine().AppendLine();
            strDevNotes.Append("3.\t New -New icon 'Server backup' added to partner portal to  download portal connector backups offsite backup of RBS Server folder.  You can download the latest version of complete RBS Server folder backup including the Database in a zip format using.").AppendLine().AppendLine();



            // Headers from here to the end are worded "Development Notes", and most end with a
            // single AppendLine, so the rule sits on the line directly below. On Windows, this
            // header and the next rule produce the header, "\r\n", the dashes, then "\r\n\r\n".
            strDevNotes.Append("Development Notes for Release 11.10.005 Patch::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            // Group subheadings here also take a single AppendLine, so each sits directly on its
            // underline. The blank line comes after the underline instead.
            strDevNotes.Append("RBS Client:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            // The double colon inside this entry is only text. No code detects headers, so it has
            // no effect on how the notes are split.
            strDevNotes.Append("1.  256 character issue :: Failed on customer machine app crash").AppendLine().AppendLine();
            strDevNotes.Append("2.  Deleted backup set it is not removed from the Scheduler window.").AppendLine().AppendLine();
            strDevNotes.Append("3.  YAN-179-97273 - Failed Notification when Free space threshold exceeded").AppendLine().AppendLine();
            strDevNotes.Append("4.  Exchange crash 2010 :: Application crashes during exchange 2010 Backup").AppendLine().AppendLine();
            strDevNotes.Append("5.  Exchange Sub folder is not available on the restore window even if 'EInclude' registry key is turned ON").AppendLine().AppendLine();
            strDevNotes.Append("6.  Client app crash :: Invalid procedure crash app crash").AppendLine().AppendLine();
            strDevNotes.Append("7.  Exchange connection issue with 2013 :: Exchange Connection issue(.local)").AppendLine().AppendLine();
            strDevNotes.Append("8.  Trying to delete a mailbox but it shows the same text when we try to restore, not sure whether it does a restore functionality and delete functionality here, please correct the text").AppendLine().AppendLine();
            strDevNotes.Append("9.  Added 'EseutilPath' registry key to Exchange Server(VSS)").AppendLine().AppendLine();
            strDevNotes.Append("10. Exchange crash 2010 :: Application crashes during exchange 2010 Backup").AppendLine().AppendLine();

            strDevNotes.Append("Web Manager:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  ZK-500-65690 - Executive summary reports issue in Webmanager").AppendLine().AppendLine();


            // The 11.10.005 block has 11 entries in its first group and 13 in its second. The
            // third and fourth groups are each split into a fixes list and a new feature list.
            strDevNotes.Append("Development Notes for Release 11.10.005 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  FYE-361-89839 - BUG: Infinite Loop when 2 or more oversized files + open files present.").AppendLine().AppendLine();
            strDevNotes.Append("2.  XHV-963-69808 - Unable to Restore Files over 2GB.").AppendLine().AppendLine();
            strDevNotes.Append("3.  OPB-300-92440 - Bug: Minor Changes on 'Full Image Backup'.").AppendLine().AppendLine();
            strDevNotes.Append("4.  DIW-925-16176 - Portal Connector service and db service configured on new portal server.").AppendLine().AppendLine();
            strDevNotes.Append("5.  EFL-147-13510 - SQL plugin backup failed for increment/differential.").AppendLine().AppendLine();
            strDevNotes.Append("6.  XPZ-153-24206 - Issues with Restore utility reported by Jordan.").AppendLine().AppendLine();
            strDevNotes.Append("7.  TJR-451-49575 - Log File for Hot Site Server backups").AppendLine().AppendLine();
            strDevNotes.Append("8.  QJP-498-52120 - Delete Files From Server.").AppendLine().AppendLine();
            strDevNotes.Append("9. IJC-730-33884 - Client: Verify (and fix) if the Client saves file selections automatically").AppendLine().AppendLine();
            strDevNotes.Append("10. NTB-444-16874 - session info has been wiped out due to recent update.").AppendLine().AppendLine();
            strDevNotes.Append("11. XUX-275-43950 - Subject: Zip Files on the client interface.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("Fixes :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            // Runs of spaces after the number pad this text to line up with entries that carry an
            // identifier after the number. The alignment holds only in a fixed-width font.
            strDevNotes.Append("1.                  Fix Hit Site Server for SQL.").AppendLine().AppendLine();
            strDevNotes.Append("2.                  Error: (94):Invalid use of Null at UpdateClientInfo.").AppendLine().AppendLine();
            strDevNotes.Append("3.  RLW-205-69958 - Bug Report - Feature Locks on Desktops").AppendLine().AppendLine();
            strDevNotes.Append("4.  VPB-797-83921 - Added Notification Log in RBS Manager's Reports window.").AppendLine().AppendLine();
            strDevNotes.Append("5.  PMQ-743-65389 - ENotify issues in Mail Server setting page.").AppendLine().AppendLine();
            strDevNotes.Append("6.  KSD-599-45630 - RBS Server issues(Log cleanup & Duplicate email notification).").AppendLine().AppendLine();
            strDevNotes.Append("7.  DSA-824-34215 - (integer to datetime conversion) issue after completing backup.").AppendLine().AppendLine();
            strDevNotes.Append("8.  SRH-227-34110 - New User on RBS Server.").AppendLine().AppendLine();
            strDevNotes.Append("9.  QXO-859-51111 - Desktop Edition Client Locks.").AppendLine().AppendLine();
            strDevNotes.Append("10.                 Removed DEBUG Message from RBS Server small window.").AppendLine().AppendLine();
            // Numbering in this group skips 11, going from 10 to 12, exactly as written in the
            // literals.
            strDevNotes.Append("12. NTB-444-16874 - Reports issue both on RBS Server and Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("13. AYV-272-42794 - Issue with help doc in advanced interface on Win 8.").AppendLine().AppendLine();
            strDevNotes.Append("14. SUR-732-15769 - Disk Restore Utility - Locks up at selection time.").AppendLine().AppendLine();
            strDevNotes.Append("Web Manager:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  BBK-271-60252 - Added custome User license agreement in Web Manager.").AppendLine().AppendLine();
            strDevNotes.Append("2.  SPU-474-59397 - Web Manager Client Locks.").AppendLine().AppendLine();
            strDevNotes.Append("3.  AMF-106-78226 - Webmanager issues.").AppendLine().AppendLine();
            strDevNotes.Append("4.                  Status Report not showing in Backup Status Chart.").AppendLine().AppendLine();
            strDevNotes.Append("5.                  Report not showing in web manager(SQL Database).").AppendLine().AppendLine();
            // "NEW FEATURE :" is a second-level subheading within the group. It has its own
            // underline, spaced like "FIXES :".
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.  RQC-265-78296 – Web Manager - Monthly discounted pricing.").AppendLine().AppendLine();
            strDevNotes.Append("2.  XNB-248-40276 – Guest account for Express Checkout.").AppendLine().AppendLine();
            strDevNotes.Append("Partner Portal:").AppendLine();
            strDevNotes.Append("-------------------------").AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  BBK-271-60252 - Use licence not displayed during setup in Portal.").AppendLine().AppendLine();
            strDevNotes.Append("2.  EST-166-22319 - Portal issue - Unable to save custom EULA.").AppendLine().AppendLine();
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.                  Hotsite report for partner portal").AppendLine().AppendLine();
            strDevNotes.Append("2.                  Portal Connector Report for partner portal.").AppendLine().AppendLine();
            strDevNotes.Append("3.                  New Tool : Hotsite automation.").AppendLine().AppendLine();

            // The 11.10.004 block has four groups, and each is split into new feature and fix
            // lists by second-level subheadings.
            strDevNotes.Append("Development Notes for Release 11.10.004 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine().AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.  KBA-345-29568 - Reserved file names exclusion.").AppendLine().AppendLine();
            strDevNotes.Append("2.  PAK-401-47823 - Exchange login issue and / Automatic domain name retrieval.").AppendLine().AppendLine();
            strDevNotes.Append("3.  YZD-951-19692 - Client - Run as Administrator - Allow backup schedules.").AppendLine();
            // This continuation line is indented four spaces. It follows entry 3 on the next line
            // because entry 3 ends with a single AppendLine.
            strDevNotes.Append("    New option runas administrator included in rbsBMR.dll which is used to run the full image back without selecting runas administrator option manually.").AppendLine().AppendLine();
            strDevNotes.Append("4.  changes made to client authentication module to send the serial number.").AppendLine().AppendLine();
            strDevNotes.Append("5.  GEB-409-71187 – rbs auto upgrade fails on invoking rbsUpdate.exe from the client interface").AppendLine().AppendLine();
            strDevNotes.Append("6.  WVZ-750-18891 - BMR utility included into rbclient with latest updates. Now the utility have the ability to kill by self if the parent controls are not in process.").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  OPB-300-92440 - Jordan issues with BMR and latest version.").AppendLine().AppendLine();
            // Sub-items (a) to (f) under entry 1 are indented four spaces by their literals. Items
            // (e) and (f) continue on extra lines indented eight spaces.
            strDevNotes.Append("    (a).Purging of old versions not working right in synch at end of jobFixed issues with purging module for Full image backup.").AppendLine().AppendLine();
            strDevNotes.Append("    (b).No ability to schedule Image job – controls are blanked out.Backup schedule options enabled for Full Image backup.").AppendLine().AppendLine();
            strDevNotes.Append("    (c).Restore log needs cleanup (re compression missing) Fixed and corrected the restore log for Full Image backup sets.").AppendLine().AppendLine();
            strDevNotes.Append("    (d).Catalog prep size recorded in backup.catalog.prepsize as 0 – should be size of image? Fixed. Vhd size will be updated in prep size column in Catalog table for Full Image backup.").AppendLine().AppendLine();
            strDevNotes.Append("    (e).In logfile for 11.10 jobs, including Image backup, RcdID = session ID shows as 'blank' Fixed. ").AppendLine();
            strDevNotes.Append("        Full Image backup set and others backup sets generates RcdId as expected and shared across rbclient and rbs server.").AppendLine().AppendLine();
            strDevNotes.Append("    (f).In logfile for 11.10 jobs, including Image backup, RcdID = session ID shows as 'blank' Fixed. ").AppendLine();
            strDevNotes.Append("        If cloud storage is unavailable for full image backup, then the session file left on the server should have appropriate error msg.").AppendLine();
            strDevNotes.Append("        This now works on non-full image job but is not working on full image jobs i.e., if cloud storage not available, diagnostic on server in session$info.ini file should be: Exception=…  (appropriate message).").AppendLine();
            strDevNotes.Append("        Again, this works on regular jobs where cloud is selected as destination, just not the Full Image Backup job Fixed.").AppendLine();
            strDevNotes.Append("        Loged clean up and appropriate messages written on backup log if the cloud location is missed.").AppendLine().AppendLine();
            strDevNotes.Append("2.  SDI-873-13257 - RBClient - Test Installing identical logins. Rbstoken.tlb is not registered properly also it refers to 'C:\\Windows\\System32' folder instead of 'C:Program Files\\Remote Backup' folder. ").AppendLine();
            strDevNotes.Append("    It caused rbClient to unable to generate token data during Test Connection").AppendLine().AppendLine();
            strDevNotes.Append("3.  TOM-405-94809 - Simple interface, unable to save Admin login credentials in Windows task scheduler settings.").AppendLine().AppendLine();
            strDevNotes.Append("4.  VUA-801-97625 - Registration Wizard Failed. Error in frmBackupSet.LockOptions method caused skip the current method execution, its fixed.").AppendLine().AppendLine();
            strDevNotes.Append("5.  YPU-294-56254 - RemoteBackup Tray icon not appears once the client is installed.").AppendLine().AppendLine();
            strDevNotes.Append("6.  SPE-746-84410 – All the existing backup sets are not loaded in backup set dropdown on Simple Interface application.").AppendLine().AppendLine();
            strDevNotes.Append("7.  EBN-671-24691 - Restore Change Location. : Folder structure  not created when the restore location changed on Restore interface.").AppendLine().AppendLine();
            strDevNotes.Append("RBS Server:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.  QXP-282-62306 - RBS Server - Add an Test Login.").AppendLine().AppendLine();
            strDevNotes.Append("2.  VVP-196-17544 - RBS Server- Add Foreign Login Feature.").AppendLine().AppendLine();
            strDevNotes.Append("3.  XYO-377-83536 - Backup set wise User Sessions Report.").AppendLine().AppendLine();
            strDevNotes.Append("4.  UNU-696-86568 - SQL Import / Export for Server Mirroring.").AppendLine().AppendLine();
            strDevNotes.Append("5.  ZME-851-78846 –Portal Connector.").AppendLine();
            strDevNotes.Append("    New feature added to monitor the rbs server and synchronize the rbs server data with our  portal server.").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  IXZ-217-13456 - License Issue(Mac address is not updating correctly in rbspuid.rma).").AppendLine().AppendLine();
            strDevNotes.Append("2.  BJZ-981-77855 - Fix the Diagnostics for Client and Server").AppendLine().AppendLine();
            strDevNotes.Append("3.  JQC-292-20291  - Enotify issues on cloud backup.").AppendLine().AppendLine();
            strDevNotes.Append("4.  RBS Server DBConvert - schedules table not updating properly.").AppendLine().AppendLine();
            strDevNotes.Append("Web Manager:").AppendLine();
            strDevNotes.Append("-----------").AppendLine().AppendLine();
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.  XYO-377-83536 - Web Manager, RBS Manager - Add Backup Set to User Sessions Report").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            strDevNotes.Append("1.  Updates made to fix IE 8 issues reported").AppendLine().AppendLine();
            strDevNotes.Append("2.  XRA-670-95360 - Advanced Mode option is not working if the installer is downloaded from the web manager. Client interface opens in the Simple Interface even if the Start Mode is set to 'Advanced'").AppendLine().AppendLine();
            strDevNotes.Append("Partner Portal:").AppendLine();
            strDevNotes.Append("---------------").AppendLine().AppendLine();
            strDevNotes.Append("NEW FEATURE :").AppendLine();
            strDevNotes.Append("-------------").AppendLine().AppendLine();
            strDevNotes.Append("1.  Portal-> Admin Login ->Login Report ->Changes made in customer details page.").AppendLine().AppendLine();
            strDevNotes.Append("FIXES :").AppendLine();
            strDevNotes.Append("-------").AppendLine().AppendLine();
            // Three AppendLine calls leave two empty lines before the next header.
            strDevNotes.Append("1.  GUI Fixes in Software Updates Page(Download Button)").AppendLine().AppendLine().AppendLine();

            // In this block the rule and entries 1 to 3 end with a single AppendLine, so they
            // print on adjacent lines. The spacing changes from entry to entry.
            strDevNotes.Append("Development Notes for Release 11.10.003 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1. Client Help--About is not working. It doesn’t show any window.").AppendLine();
            strDevNotes.Append("2. Not able to open the client from the task bar in ADVANVED INTERFACE, client window opens and then close automatically. No error in the session log. I can open the client from the task bar in SIMPLE INTERFACE.").AppendLine();
            strDevNotes.Append("3. BMR: If i select the drive on the left pane or right pane of the client interface and save the backup set selection goes off.").AppendLine();
            strDevNotes.Append("4.  SDI-873-13257: RBClient - Test Installing identical logins.").AppendLine().AppendLine();
            strDevNotes.Append("    Rbstoken.tlb is not registered properly also it refers to 'C:\\Windows\\System32' folder instead of 'C:\\Program Files\\Remote Backup' folder.").AppendLine().AppendLine();
            strDevNotes.Append("    It caused rbClient to unable to generate token data during Test Connection.").AppendLine();
            strDevNotes.Append("5.  VUA-801-97625  - Registration Wizard Failed.").AppendLine();
            // This line ends with a single AppendLine, and the blank source lines after it add
            // nothing. The subheading below lands on the next output line with no blank line above
            // it.
            strDevNotes.Append("    Error in frmBackupSet.LockOptions method caused skip the current method execution, its fixed.").AppendLine();


            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("1. When I run the backup on RBS Server small window and RBS Manager window it shows ZERO FILES. See the attached screen shot.").AppendLine();
            // Three AppendLine calls put two empty lines before the indented detail line that
            // follows.
            strDevNotes.Append("1.  IXZ-217-13456 - Rbs server was not able to get the correct mac address from the server.").AppendLine().AppendLine().AppendLine();
            strDevNotes.Append("    Rbs server fixed it in rbsmgr.exe and rbs.exe.").AppendLine().AppendLine();

            // In the 11.10.002 block, the four client entries are appended to strChangeLog, not
            // strDevNotes. In the returned text, the client subheading is followed by one blank
            // line and then directly by the next subheading.
            strDevNotes.Append("Development Notes for Release 11.10.002 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // strChangeLog is not created in this method, so it must already refer to a builder
            // when the method runs. If it were null, this call would throw NullReferenceException
            // after strDevNotes had already received every block above. strChangeLog is never
            // reset here, so each call to GetDevelopmentNotes appends these lines to it again.
            strChangeLog.Append("1. Full Image backup - restore message pop up changed.").AppendLine();
            strChangeLog.Append("2. Full Image backup and VM Backup not shows on Backup set All search on restore interface.").AppendLine();
            strChangeLog.Append("3. Tree view not bind properly for Full Image Backup.").AppendLine();
            strChangeLog.Append("4. Image Backup Location on scheuler window shows the pop up message twice..").AppendLine();

            // The second group holds three entries, each single-spaced, so they print on adjacent
            // lines.
            strDevNotes.Append("RBS Server:").AppendLine().AppendLine();
            strDevNotes.Append("1. Email not triggerred for all operations such as Success/Failure/Mised and etc.").AppendLine();
            strDevNotes.Append("2. Fixed the not responding error on RBS Server when the ENotify.exe fails.").AppendLine();
            strDevNotes.Append("3. Server side restore fixed by Robin.").AppendLine();

            // The 11.9.4 block has a header, a rule and a subheading, and the rule ends with a
            // single AppendLine.
            strDevNotes.Append("Development Notes for Release 11.9.4 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            // The numbered entry goes to strChangeLog, while the detail lines below go to
            // strDevNotes. The returned text shows the subheading, a blank line, and then the
            // indented "pros :" line with no numbered entry above it.
            strChangeLog.Append("1.  Current solution has no limit, We have tested -  Folder structure Length - 284  + File Length - 249  = Total size of 533 char ( backup and restore ).").AppendLine();
            // Five leading spaces in the literal indent these detail lines. The numbered items
            // under the pros and limitations headings are indented the same way.
            strDevNotes.Append("     pros :").AppendLine();
            strDevNotes.Append("     1.  Can backup and restore any length.").AppendLine();
            strDevNotes.Append("     2.  Can restore to original location.").AppendLine();
            strDevNotes.Append("     3.  can do redirected restore as well.").AppendLine();
            strDevNotes.Append("     4.  Original file name is retained in backup and restore window.").AppendLine();
            strDevNotes.Append("     5.  We have over rides for this option.").AppendLine();
            strDevNotes.Append("     Limitations :").AppendLine();
            strDevNotes.Append("     1.  Full backup all time (Does not matter what the backup type is).").AppendLine();
            // This line ends with a single AppendLine, and no later call adds a blank line, so the
            // next header prints directly below it.
            strDevNotes.Append("     2.  scanning will take bit longer time ( 13% more than original time, let's say normal scan takes 60 mts, new procedure will take about 70 mts).").AppendLine();



            // In the 11.9.0 block, the header and the rule each end with one AppendLine, and the
            // next four calls go to strChangeLog. In the returned text, the rule is followed
            // directly by the next subheading.
            strDevNotes.Append("Development Notes for Release 11.9.0 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            // These strChangeLog calls use two AppendLine calls each, so strChangeLog also
            // receives blank lines between its lines.
            strChangeLog.Append("1. SDC-487-56498 : Estimator not working. Error logged on backup log when click the Run Estimator menu.").AppendLine().AppendLine();
            strChangeLog.Append("2. Replace the message 'Activation Server updated.' with 'Running..' and 'License file found' with 'Starting Up'").AppendLine().AppendLine();
            strChangeLog.Append("3. RSX-112-64260 : Directory junction issue - Reported by Jordan issue").AppendLine().AppendLine();
            strChangeLog.Append("   Default Global Folder exclusion are added manually").AppendLine().AppendLine();
            // The manager group holds three entries, and the third spans two literals.
            strDevNotes.Append("RBS Manager:").AppendLine().AppendLine();
            strDevNotes.Append("1. Fixed the License issue(die = TRUE then log it in the log and halt the software).New feature code 'Die' added license server. If the value of Die is True the RBS Server will be stop running on server").AppendLine().AppendLine();
            strDevNotes.Append("2. Fixed the license file validation(null value in 'expirelicense') issue in RBS Server. Error on RBS.exe, (CODE: EXP1) Licence not updated. Validation issue on RBS Server If the expirelicense value is null.").AppendLine();
            strDevNotes.Append("3. New Feature : Reporting GB and Credits").AppendLine();
            // The default value mentioned here is text only. No registry key is read and no script
            // is run by this method.
            strDevNotes.Append("   The reporting function should be turned on by a feature code 'SUB' and should be OFF unless SUB is present in the features. Check the registry key  'CrDate' under HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\RBSServer\\RBSMgr. The Default value of CrDate is 7 days even the key CrDate not found on Registry. Based on the CrDate value script will execute with the GB storage used and Number of Credit used.").AppendLine();

            // In the 11.7.8 block, only the header goes to strDevNotes, and its two items go to
            // strChangeLog. In the returned text, this header is followed directly by the 11.7.5
            // header on the next line.
            strDevNotes.Append("Development Notes for Release 11.7.8 ::").AppendLine();
            strChangeLog.Append("1. Die and ExpireLicense added to LCS file and rbs server halt if Die is true and expirelice>currentdate.").AppendLine().AppendLine();
            strChangeLog.Append("2. Replace the message 'Activation Server updated.' with 'Running..' and 'License file found' with 'Starting Up'").AppendLine().AppendLine();

            // The 11.7.5 block has one entry whose steps are single-spaced continuation lines
            // indented three spaces.
            strDevNotes.Append("Development Notes for Release 11.7.5 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            strDevNotes.Append("RBS Manager:").AppendLine().AppendLine();
            strDevNotes.Append("1. Client showing Offline").AppendLine().AppendLine();
            strDevNotes.Append("   Stop and Close server. Go to task manager, close rbs.exe, rbsmgr.exe and enotify.exe.").AppendLine();
            strDevNotes.Append("   Go to start>run>regedit,").AppendLine();
            strDevNotes.Append("   Search for Registry key options 'InactivityTimeout' & 'CTimeout' for avoiding DOS attacks.").AppendLine();
            strDevNotes.Append("   HKEY_LOCAL_MACHINE\\SOFTWARE\\Quantum Tech, Inc.\\RBSServer\\Settings.").AppendLine();
            // The numbers in these step lines are text. No timeout is set by this method.
            strDevNotes.Append("   Create two 'string value' keys as below and double click to enter their values as 300.").AppendLine();
            strDevNotes.Append("   'InactivityTimeout'").AppendLine();
            strDevNotes.Append("   'CTimeout'").AppendLine();
            strDevNotes.Append("   'InactivityTimeout' – xxx (value in seconds). This will automatically remove any sessions (or timeout) that are not active after xxx seconds.").AppendLine();
            strDevNotes.Append("   Value for xxx being roughly 300 to 500.").AppendLine();
            // This line ends with a single AppendLine, so the 11.7.0 header prints on the next
            // line with no blank line between them.
            strDevNotes.Append("   'CTimeout' – xx (value in seconds). This will clear out invalid sessions, and logins created during a DOS attack after xx seconds. (60 to 100)").AppendLine();

            // 11.7.0 is the last block in the text, with two entries under one subheading.
            strDevNotes.Append("Development Notes for Release 11.7.0 ::").AppendLine();
            strDevNotes.Append("--------------------------------").AppendLine();
            strDevNotes.Append("RBS Client:").AppendLine().AppendLine();
            strDevNotes.Append("1. Migrated 'Delete file from server' module to dotnet").AppendLine().AppendLine();
            // The final append ends with a single AppendLine, so the returned text ends with
            // exactly one line break and no blank line.
            strDevNotes.Append("2. Feature set update will be updated restarting the RBS Server. This is done by updating the rbspuid0.rma file with the values from LCS File after restart.").AppendLine();


            // This returns the builder now stored in strDevNotes. Nothing here calls ToString, so
            // converting the text and any trimming are left to the caller.
            return strDevNotes;

        }


    }
}
