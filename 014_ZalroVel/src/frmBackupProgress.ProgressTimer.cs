/*
 * Refreshes the backup progress window on each timer tick from counters that other parts of the
 * backup keep updating. Scan totals come from Counter, prepare totals from objPrepSet, transfer
 * totals from intTotalFilesTransferred and lngTraTotOrigSize, and status text from the transfer
 * library, plugins, compressor and sync objects. Each tick takes one of three paths: a
 * file-and-byte counter path for bare-metal backups with the split override or several
 * destinations, an image-percentage path for other bare-metal backups, and a counter path for all
 * other backups that repeats the first path's logic. The counter paths update the selected and
 * prepared rows, mirror or compute the transferred row, copy every counter into the BA_ fields,
 * and recalculate all three stages only once th_Main has stopped. Status text is picked by a fixed
 * priority, and the handler turns its own timer off once all three percentage labels read 100% and
 * Counter.Files_Inserted is zero.
 */
using System;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Timer handler that refreshes the whole progress window from shared counters. Non-BMR
        /// backups, and bare-metal backups with the split override or several destinations, use
        /// file and byte counters; other bare-metal backups read a percentage string. The outer
        /// catch discards any exception, leaving whatever was already updated this tick. The next
        /// tick tries again while the timer stays enabled.
        /// </summary>
        private void tmr_Progress_Tick(object sender, EventArgs e)
        {
            // CheckPauseWindows and the elapsed-time label run before any progress work, so a
            // throw from either one skips every progress update for that tick, not just the clock.
            try
            {
                CheckPauseWindows();
                // the session clock (the designer's caption is only a sample); other cultures name it in their INI
                StatuslblTime.Text = (RKey.strCulture != "English US" ? ini_Culture.IniReadValue("frmZalroVel", "StatuslblTime", "Elapsed") : "Elapsed") + ": " + FormattedTimeFromMilliSecond(sw1.Elapsed);
                // OverrideSplit is read once per tick and only the bare-metal branch looks at it;
                // the ordinary counter path ignores it.
                bool bTemp = BackupSetUp_INI_Info.OverrideSplit;
                // The path is chosen again on every tick, so it follows BackupSet_Info.BMR,
                // OverrideSplit and BMRDestinationCount as they stand at that moment.
                if (BackupSet_Info.BMR)
                {
                    // With the split override set or more than one destination, bare-metal backups
                    // report through the same file and byte counters as ordinary backups.
                    // Otherwise progress comes from BMR_Prop's percentage string and status.
                    if (bTemp == true || BMRDestinationCount > 1)
                    {
                        //---- Check Sync Status---------------------------------
                        if (NSync_Progress == "Started")
                        {
                            // While a sync is started, its status message goes to the tool strip
                            // and to the log on every tick. The log gains one entry per tick for
                            // as long as NSync_Progress stays "Started".
                            string Status = objRBSyncPurge.Status_Message;
                            // The sync report runs only for the exact, case-sensitive value
                            // "Started"; a null or any other NSync_Progress compares unequal
                            // without throwing, and the block is simply skipped.
                            UpdateToolStripStatus(Status);
                            log.WriteLog("SP:: Status : " + Status, LOG0, SESSION_LOG, "");
                            // Refresh forces an immediate repaint so the sync message appears
                            // before the rest of the tick's work.
                            Refresh();
                        }
                        // The selected row shows the scan counters as they are at this instant;
                        // the count is turned into a string before ToFormattedThousands receives
                        // it.
                        lblFileSelected.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                        // Convert.ToInt64 turns Bytes_Inserted into a long for SizeSuffix; a value
                        // outside long range would throw OverflowException and end the tick in the
                        // outer catch.
                        lblBytesSelected.Text = SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));
                        // For example, with schFilesToProcess at 5,000 and Files_Inserted at 3,000
                        // the prepared label shows 3,000; once Files_Inserted reaches 5,000 it
                        // shows FilesPrepared.
                        long lgnPrepSchFilesToProcess= objPrepSet.schFilesToProcess;

                        // While the scheduled count of files to process exceeds the inserted
                        // count, the prepared label shows the inserted count instead of
                        // FilesPrepared.
                        if (lgnPrepSchFilesToProcess > Counter.Files_Inserted)
                            lblFilePrepared.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                        else
                            lblFilePrepared.Text = ToFormattedThousands(objPrepSet.FilesPrepared.ToString());

                        long lngPrepBAtemp = objPrepSet.BA_BytesPrepared;
                        // Prepared bytes shown are capped at the selected total. If
                        // BA_BytesPrepared runs past Bytes_Inserted, the selected figure is shown
                        // instead.
                        if (objPrepSet.BA_BytesPrepared > Counter.Bytes_Inserted)
                            lblBytesPrepared.Text = ToFormattedThousands(Counter.Bytes_Inserted.ToString());
                        else
                            lblBytesPrepared.Text = SizeSuffix(Convert.ToInt64(objPrepSet.BA_BytesPrepared));
                        // Repaint after the selected and prepared labels so they are visible
                        // before the transfer figures are worked out.
                        Refresh();

                        // Without a server backup, the transfer counters are set from the prepare
                        // counters on every tick, and the transferred labels copy the prepared
                        // text.
                        if (IsServerBackup == false)
                        {
                            // These are form fields, so assigning them here changes what the BA_
                            // snapshot and the end-of-scan transfer formula read later in the same
                            // tick.
                            intTotalFilesTransferred = objPrepSet.FilesPrepared;
                            lngTraTotOrigSize = objPrepSet.BA_BytesPrepared;
                           
                            // Copying the label text instead of formatting again keeps the
                            // transferred row identical to the prepared row, including when the
                            // prepared text came from the capped branches above.
                            lblFileTransferred.Text = lblFilePrepared.Text;
                            lblBytesTransferred.Text = lblBytesPrepared.Text;
                        }

                        // bMDBC2D applies the same mirroring even to server backups. Because it
                        // runs before the server-backup block, that block then shows these
                        // mirrored values.
                        if (bMDBC2D == true)
                        {
                            // When IsServerBackup is also false, this repeats the assignments just
                            // made with the same values.
                            intTotalFilesTransferred = objPrepSet.FilesPrepared;
                            lngTraTotOrigSize = objPrepSet.BA_BytesPrepared;
                            lblFileTransferred.Text = lblFilePrepared.Text;
                            lblBytesTransferred.Text = lblBytesPrepared.Text;
                        }
                        // Only server backups with at least one inserted file compute a transfer
                        // percentage here. Other backups get theirs in the end-of-scan code below.
                        if (Counter.Files_Inserted > 0 && IsServerBackup == true)
                        {
                            // On this path the transferred row is formatted from the transfer
                            // fields themselves, replacing any mirrored text written just above.
                            lblFileTransferred.Text = ToFormattedThousands(intTotalFilesTransferred.ToString());
                            lblBytesTransferred.Text = SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));
                            // The division is done in float, so a zero Bytes_Inserted yields
                            // infinity or NaN instead of a DivideByZeroException. Files_Inserted >
                            // 0 does not rule that out, because all inserted files can be empty.
                            // Converting NaN or infinity to int in an unchecked context gives an
                            // unspecified value.
                            float x = (float)((float)100 * (Convert.ToInt64(lngTraTotOrigSize) + Convert.ToInt64(lngTraErrOrigSize) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                            // Adding 0.5 before the int cast rounds to the nearest whole percent
                            // for non-negative values. For example, 600 transferred, 100 failed
                            // and 50 skipped bytes out of 1,000 selected gives 75.0, so 75; a raw
                            // 74.6 becomes 75.1 and also gives 75. Failed and skipped bytes count
                            // as done, so this stage can reach 100 without every byte being
                            // stored.
                            int JKK = (int)(0.5f + x);
                            // JKK is negative only when a byte counter is negative or the int
                            // conversion of NaN or infinity comes out negative; the bars then keep
                            // their previous values.
                            if (JKK >= 0)
                            {
                                // The lower bound is set explicitly on every pass, so the range is
                                // 0-based whatever path ran on an earlier tick.
                                pgBarTransferred.Minimum = 0;
                                // The transferred bar and its cp control take their maximum from
                                // the scanning ones. A ProgressBar throws
                                // ArgumentOutOfRangeException when Value falls outside
                                // Minimum..Maximum. Here that exception reaches the outer catch,
                                // which skips the rest of the tick, the BA_ snapshot included.
                                pgBarTransferred.Maximum = this.pgBarScanning.Maximum;
                                // cpScan.Maximum holds whatever the scanning stage last received:
                                // 10000 after the image path, JK (normally 100) after the
                                // end-of-scan code, and 100 after the completion block.
                                this.cpTransfer.Maximum = (int)cpScan.Maximum;

                                // The clamp is always to 100, whatever the Maximum is, so when the
                                // image path has left the scanning Maximum at 10000 a clamped
                                // Value of 100 fills only 1% of the transferred bar.
                                if (JKK >= 100)
                                {
                                    pgBarTransferred.Value = 100;
                                    // The cp controls stay at 0 until IsScanCompleted, while the
                                    // bars advance. The percentage label follows JKK either way.
                                    if (IsScanCompleted == true)
                                        cpTransfer.Value = 100;
                                    else
                                        cpTransfer.Value = 0;
                                }
                                else
                                {
                                    // For example, a JKK of 42 sets the bar to 42 and, once
                                    // IsScanCompleted is true, cpTransfer to 42 as well.
                                    pgBarTransferred.Value = JKK;
                                    if (IsScanCompleted == true)
                                        cpTransfer.Value = JKK;
                                    else
                                        cpTransfer.Value = 0;
                                }
                                // The bar is capped at 100 by the branch above and the label by
                                // this check. A JKK of exactly 100 takes the else path and also
                                // prints "100%".
                                if (JKK > 100)
                                    lblFileTransferredPerct.Text = "100%";
                                else
                                    lblFileTransferredPerct.Text = (JKK).ToString() + "%";
                            }
                            else
                            {
                                if (Counter.Files_Inserted == 0)
                                {
                                    if (lblFileSelectedPerct.Text == "100%")
                                        lblFileTransferredPerct.Text = "100%";
                                }
                            }

                            // If a counter holds a value outside int range, Convert.ToInt32 throws
                            // OverflowException, which ends the tick in the outer catch. The green
                            // colour is set only on an exact match and is never changed back here.
                            if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                                lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                        }
                        // Every counter is copied into the BA_ fields on each tick, before the
                        // completion check. If anything above throws, the snapshot is skipped for
                        // that tick and the fields keep the previous values.
                        BA_Skipped = Counter.Files_Inserted_Excp;
                        // BA_Selected and BA_SelectedBytes take the scan counters directly, so
                        // they hold the raw totals even while the prepared row on screen is
                        // capped.
                        BA_Selected = Counter.Files_Inserted;
                        BA_SelectedBytes = Counter.Bytes_Inserted;
                        // FilesPrepared is converted to long before it is stored; the transferred
                        // count gets the same conversion below.
                        BA_Prepared = Convert.ToInt64(objPrepSet.FilesPrepared);
                        BA_PreparedBytes = objPrepSet.BA_BytesPrepared;
                        // Warnings come from objPrepSet.FilesNotPrepared, while skipped files
                        // above come from Counter.Files_Inserted_Excp, so the two counts are read
                        // from different objects.
                        BA_Warnings = objPrepSet.FilesNotPrepared;
                        BA_SkippedBytes = objPrepSet.BA_SkippedBytes;
                        // After the mirroring above, a non-server backup stores its prepared
                        // totals here as its transferred totals.
                        BA_Transferred = Convert.ToInt64(intTotalFilesTransferred);
                        BA_TransferredBytes = lngTraTotOrigSize;
                        // intErrorCount and lngTraErrOrigSize are recorded as not stored. The same
                        // error bytes still count as done in the transfer percentage.
                        BA_NotStored = intErrorCount;
                        BA_NotStoredBytes = lngTraErrOrigSize;

                        // This inner try covers only the stage recalculation and status text; a
                        // throw inside it still lets the completion check and AppendFileSizetoIni
                        // run, whereas a throw earlier in the tick skips them.
                        try
                        {
                            // Once th_Main has stopped, all three stages are recalculated; until
                            // then only a status message is updated. A null th_Main throws here,
                            // and the inner catch skips straight to the completion check.
                            if (th_Main.ThreadState == System.Threading.ThreadState.Stopped)
                            {
                                // Controls are re-enabled on every tick after the thread stops,
                                // not just once.
                                EnableControls(true);

                                // Numerator and denominator are the same total, so y is exactly
                                // 100 whenever Bytes_Inserted is non-zero, and the scanning stage
                                // reads 100% once the main thread has stopped. With zero bytes the
                                // float division gives NaN, whose int conversion is unspecified.
                                // The else branch writes "100%" only when no files were inserted.
                                float y = (float)(100f * Convert.ToInt64(Counter.Bytes_Inserted) / Convert.ToInt64(Counter.Bytes_Inserted));
                                // With y exactly 100, adding 0.5 gives 100.5 and the cast
                                // truncates it to 100.
                                int JK = (int)(0.5f + y);
                                // The else branch is taken only when JK comes out negative, which
                                // here needs a zero byte total and a negative result from
                                // converting NaN.
                                if (JK >= 0)
                                {
                                    pgBarScanning.Minimum = 0;
                                    // The scanning maximum becomes JK, which is 100 for any
                                    // non-zero byte total. The prepared and transferred bars copy
                                    // this maximum, so their Values of up to 100 stay inside the
                                    // range.
                                    pgBarScanning.Maximum = JK;
                                    // cpScan gets the same maximum; the prepared and transferred
                                    // cp controls copy it below through the int cast.
                                    cpScan.Maximum = JK;
                                    if (JK >= 100)
                                    {
                                        // In the usual case JK is exactly 100, so this branch runs
                                        // and Maximum and Value both end at 100.
                                        pgBarScanning.Value = 100;
                                        cpScan.Value = 100;
                                    }
                                    else
                                    {
                                        pgBarScanning.Value = JK;
                                        cpScan.Value = JK;
                                    }

                                    // For a non-zero byte total this prints "100%", one of the
                                    // three label values the completion check looks for.
                                    lblFileSelectedPerct.Text = (JK).ToString() + "%";
                                }
                                else
                                {
                                    if (Counter.Files_Inserted == 0)
                                        lblFileSelectedPerct.Text = "100%";
                                }

                                // The scanning label turns green as soon as the main thread stops,
                                // whatever the percentage.
                                lblFileSelected.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                                // Prepared progress counts skipped bytes as done. For example, 700
                                // prepared plus 100 skipped out of 1,000 selected gives 80, plus
                                // 0.5 is 80.5, truncated to 80.
                                float x = (float)(100f * (Convert.ToInt64(objPrepSet.BA_BytesPrepared) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                                int JK1 = (int)(0.5f + x);
                                if (JK1 >= 0)
                                {
                                    pgBarPrepared.Minimum = 0;
                                    // The prepared bar copies the scanning Maximum that was just
                                    // set to JK, so in the usual case its range is 0 to 100 and
                                    // the clamped values below fit.
                                    pgBarPrepared.Maximum = this.pgBarScanning.Maximum;
                                    cpPrepare.Maximum = (int)cpScan.Maximum;

                                    // JK1 reaches 100 or more once prepared plus skipped bytes
                                    // meet or pass the selected total; for example, 950 prepared
                                    // and 60 skipped of 1,000 gives 101, plus 0.5 is 101.5,
                                    // truncated to 101, and the bar is held at 100.
                                    if (JK1 >= 100)
                                    {
                                        pgBarPrepared.Value = 100;
                                        if (IsScanCompleted == true)
                                            cpPrepare.Value = 100;
                                        else
                                            cpPrepare.Value = 0;
                                    }
                                    else
                                    {
                                        pgBarPrepared.Value = JK1;
                                        if (IsScanCompleted == true)
                                            cpPrepare.Value = JK1;
                                        else
                                            cpPrepare.Value = 0;
                                    }
                                    // A JK1 above 100 shows "100%", and exactly 100 prints "100%"
                                    // through the else branch, so skipped bytes that overshoot
                                    // never push the label past 100%.
                                    if (JK1 > 100)
                                        lblFilePreparedPerct.Text = "100%";
                                    else
                                        lblFilePreparedPerct.Text = (JK1).ToString() + "%";
                                }
                                else
                                {
                                    if (Counter.Files_Inserted == 0)
                                        lblFilePreparedPerct.Text = "100%";
                                }

                                // The prepared count turns green only when FilesPrepared equals
                                // Files_Inserted exactly. The same int-range limit applies as in
                                // the transferred check.
                                if (Convert.ToInt32(objPrepSet.FilesPrepared) == Convert.ToInt32(Counter.Files_Inserted))
                                    lblFilePrepared.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                                // The transferred row is formatted from the transfer fields again,
                                // so for non-server backups it shows the mirrored prepared totals
                                // and for server backups the transfer totals.
                                lblFileTransferred.Text = ToFormattedThousands(intTotalFilesTransferred.ToString());
                                lblBytesTransferred.Text = SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));

                                // These bars take pgBarTransferred.Value before Tr is computed
                                // below, so they show the value set by the server-backup block or
                                // by an earlier tick.
                                newProgressBar.Value = pgBarTransferred.Value;
                                newProgressBar1.Value = pgBarTransferred.Value;

                                // The overall bar is likewise set before the transfer stage is
                                // recalculated, so it can trail pgBarTransferred by one tick.
                                progressBar.Value = pgBarTransferred.Value;
                                // The overall text is built from lblFileTransferredPerct, so it
                                // shows whatever percentage that label holds at this point.
                                if (RKey.strCulture != "English US")
                                {
                                    // strComp comes from the culture file under lblProgresstxt9,
                                    // with "Completed" passed to IniReadValue as the fallback.
                                    string strComp = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed");
                                    lblProgressVal.Text = lblFileTransferredPerct.Text + " " + strComp;
                                    // lblProgressVal1 copies the finished text of lblProgressVal,
                                    // so both overall labels show the same text on non-US
                                    // cultures.
                                    lblProgressVal1.Text = lblProgressVal.Text;
                                }
                                else
                                {
                                    lblProgressVal.Text = lblFileTransferredPerct.Text + " Completed";
                                    // The US branch builds the same string twice instead of
                                    // copying it, with the same result.
                                    lblProgressVal1.Text = lblFileTransferredPerct.Text + " Completed";
                                }
                                // Each cp control shows its stage's file count above its byte
                                // size.
                                cpTransfer.Text = ToFormattedThousands(intTotalFilesTransferred.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));
                                // cpPrepare shows FilesPrepared and BA_BytesPrepared as they are,
                                // while the prepared labels cap both at the selected totals.
                                cpPrepare.Text = ToFormattedThousands(objPrepSet.FilesPrepared.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(objPrepSet.BA_BytesPrepared));
                                // cpScan shows the raw scan counters, the same source the selected
                                // labels use.
                                cpScan.Text = ToFormattedThousands(Counter.Files_Inserted.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));
                                // This is the same transfer formula as the server-backup block
                                // above, now applied to every backup type once the main thread has
                                // stopped. For non-server backups lngTraTotOrigSize equals the
                                // prepared bytes, so this stage tracks prepared bytes plus failed
                                // and skipped bytes.
                                float t = (float)(100f * (Convert.ToInt64(lngTraTotOrigSize) + Convert.ToInt64(lngTraErrOrigSize) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                                // For example, 900 transferred, 50 failed and 50 skipped of 1,000
                                // selected gives 100.0, plus 0.5 is 100.5, so Tr is 100 and the
                                // transferred label reads "100%".
                                int Tr = (int)(0.5f + t);

                                if (Tr >= 0)
                                {
                                    pgBarTransferred.Minimum = 0;
                                    // The scanning Maximum is copied again so this bar's range
                                    // matches the one the scanning bar received earlier in this
                                    // block.
                                    pgBarTransferred.Maximum = this.pgBarScanning.Maximum;
                                    cpTransfer.Maximum = (int)cpScan.Maximum;

                                    if (Tr >= 100)
                                    {
                                        pgBarTransferred.Value = 100;
                                        if (IsScanCompleted == true)
                                            cpTransfer.Value = 100;
                                        else
                                            cpTransfer.Value = 0;
                                    }
                                    else
                                    {
                                        pgBarTransferred.Value = Tr;
                                        if (IsScanCompleted == true)
                                            cpTransfer.Value = Tr;
                                        else
                                            cpTransfer.Value = 0;
                                    }
                                    if (Tr > 100) 
                                        lblFileTransferredPerct.Text = "100%";
                                    else
                                        lblFileTransferredPerct.Text = (Tr).ToString() + "%";
                                }
                                else
                                {
                                    if (Counter.Files_Inserted == 0)
                                        lblFileTransferredPerct.Text = "100%";
                                }

                                if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                                    lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                                // With bMillion set, the prepared row copies the transferred row's
                                // count, size and percentage.
                                if (bMillion == true)
                                {
                                    // The copy happens after Tr is computed, so the prepared row
                                    // ends this tick with the final transferred text rather than
                                    // the JK1 values computed from BA_BytesPrepared.
                                    lblFilePrepared.Text = lblFileTransferred.Text;
                                    lblBytesPrepared.Text = lblBytesTransferred.Text;
                                    lblFilePreparedPerct.Text = lblFileTransferredPerct.Text;
                                }
                                if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                                    lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                                // objTransfer is created on first use so the status reads below do
                                // not hit a null reference.
                                if (objTransfer == null)
                                    objTransfer = new VelreVel.TransferLibrary();
                                // Status text priority per tick is: cancelling, server connection,
                                // S3 or Wasabi upload, Google Drive upload, prepare progress,
                                // transfer progress, and finally a phase message derived from the
                                // counters. Only the first source with text is shown. Cancelling
                                // needs the exact, case-sensitive value "Cancel".
                                if (sBackupProgressStatus == "Cancel")
                                {
                                    // This block runs only while the compression side reports a
                                    // finished split archive. The deduction happens only when the
                                    // increment lands xcount on 1, that is, only if xcount was 0
                                    // before. The second increment takes xcount to 2 and
                                    // Zipcomplete is cleared, so later ticks cannot repeat it. For
                                    // example, 10,000 prepared bytes with 2,000 split bytes leaves
                                    // 8,000.
                                    if (rbCompress.xzip.Zipcomplete == true && rbCompress.xzip.bSplit == true)
                                    {
                                        xcount = xcount + 1;
                                        if (xcount == 1)
                                        {
                                            xcount = xcount + 1;
                                            // BA_BytesPrepared and BA_CBytesPrepared are both
                                            // lowered by the same split byte count. The prepared
                                            // percentage reads BA_BytesPrepared on later ticks, so
                                            // that figure drops by the same amount.
                                            objPrepSet.BA_BytesPrepared = objPrepSet.BA_BytesPrepared - rbCompress.xzip.Lngsplitbytes;
                                            objPrepSet.BA_CBytesPrepared = objPrepSet.BA_CBytesPrepared - rbCompress.xzip.Lngsplitbytes;
                                            rbCompress.xzip.Zipcomplete = false;
                                        }
                                    }

                                    string progerssstatus = "Cancelling backup";

                                    // Non-US cultures read their text from the culture ini,
                                    // section frmZalroVel, key lblProgresstxt5, with the
                                    // English wording passed as the last argument.
                                    if (RKey.strCulture != "English US")
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                                    else
                                        StatuslblBackup.Text = "Cancelling backup";

                                    if (RKey.strCulture != "English US")
                                    {
                                        if (progerssstatus == "Cancelling backup")
                                        {
                                            progerssstatus = "Cancelling backup.";
                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + ".";
                                        }
                                        else if (progerssstatus == "Cancelling backup.")
                                        {
                                            progerssstatus = "Cancelling backup..";
                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "..";
                                        }
                                        else if (progerssstatus == "Cancelling backup..")
                                        {
                                            progerssstatus = "Cancelling backup...";
                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "...";
                                        }
                                        else if (progerssstatus == "Cancelling backup...")
                                        {
                                            progerssstatus = "Cancelling backup";
                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                                        }
                                    }
                                    else
                                    {
                                        if (progerssstatus == "Cancelling backup")
                                        {
                                            progerssstatus = "Cancelling backup.";
                                            StatuslblBackup.Text = "Cancelling backup.";
                                        }
                                        else if (progerssstatus == "Cancelling backup.")
                                        {
                                            progerssstatus = "Cancelling backup..";
                                            StatuslblBackup.Text = "Cancelling backup..";
                                        }
                                        else if (progerssstatus == "Cancelling backup..")
                                        {
                                            progerssstatus = "Cancelling backup...";
                                            StatuslblBackup.Text = "Cancelling backup...";
                                        }
                                        else if (progerssstatus == "Cancelling backup...")
                                        {
                                            progerssstatus = "Cancelling backup";
                                            StatuslblBackup.Text = "Cancelling backup";
                                        }
                                    }
                                }
                                else
                                {
                                    // ---- Server connection status ------------------
                                    if (!string.IsNullOrEmpty(objTransfer.ST_ServerStatus))
                                    {
                                        // Only the exact text "Connecting to server..." replaces
                                        // lblProgress with the product-named message. Any other
                                        // non-empty server status leaves that text unchanged but
                                        // still toggles its colour below.
                                        if (objTransfer.ST_ServerStatus == "Connecting to server...")
                                        {
                                            // Non-US text is assembled from two ini keys around
                                            // the product name, lblProgresstxt1 before it and
                                            // lblProgresstxt2 after it, followed by three dots.
                                            if (RKey.strCulture != "English US")
                                            {
                                                // The product name is converted to text and trimmed,
                                                // so spaces around it in RKey do not widen the gaps
                                                // in the message.
                                                lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RKey.ProductName.ToString().Trim() + " "
                                                    + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...";
                                                // The tool strip receives the same text as
                                                // lblProgress, built again from the same ini reads.
                                                UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RKey.ProductName.ToString().Trim() + " "
                                                    + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...");
                                            }
                                            else
                                            {
                                                // The US text has the same layout: "Connecting to ",
                                                // the trimmed product name, then " Server...".
                                                lblProgress.Text = "Connecting to " + RKey.ProductName.ToString().Trim() + " Server...";
                                                UpdateToolStripStatus("Connecting to " + RKey.ProductName.ToString().Trim() + " Server...");
                                            }
                                        }
                                        // lblProgress alternates between green and red on each
                                        // tick while a server status is present. Any starting
                                        // colour other than that green turns green first.
                                        if (lblProgress.ForeColor == System.Drawing.ColorTranslator.FromHtml("#008000"))
                                            lblProgress.ForeColor = System.Drawing.ColorTranslator.FromHtml("#FF0000");
                                        else
                                            lblProgress.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                                    }
                                    else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                    {
                                        // CloudBackupLocation is read as a string of flag
                                        // characters: position 0 selects the Amazon S3 label and
                                        // position 3 the Wasabi label. Both flags are checked, so
                                        // when both are "1" the Wasabi text is the one left
                                        // showing. The string must be at least four characters
                                        // long, or Substring throws and the catch ends this status
                                        // update. If neither flag is "1", the status text keeps
                                        // its previous content.
                                        if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                        {
                                            StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                        }
                                        if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                        {
                                            StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                        }

                                    }
                                    else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                    {
                                        // The Google Drive status is shown verbatim after a fixed
                                        // English prefix; cloud upload labels get no culture
                                        // lookup.
                                        StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                    }
                                    else if (!string.IsNullOrEmpty(objPrepSet.PrepareProgress))
                                    {
                                        // Emptiness is tested on PrepareProgress, but the text
                                        // shown is PrepareProgressDisplay.
                                        UpdateToolStripStatus(objPrepSet.PrepareProgressDisplay);
                                    }
                                    else if (!string.IsNullOrEmpty(objTransfer.ST_TransferProgress))
                                    {
                                        // ST_TransferProgress goes to the tool strip as it is; it
                                        // is used only when there is no cancel, server, cloud
                                        // upload or prepare text.
                                        UpdateToolStripStatus(objTransfer.ST_TransferProgress);
                                    }
                                    else if (intTotalFilesTransferred != Counter.Files_Inserted)
                                    {
                                        // Phase message: if every inserted file is prepared but
                                        // not all are transferred, the transfer message is shown.
                                        // Otherwise preparation is shown alone while nothing has
                                        // been transferred, or together with transfer once
                                        // something has.
                                        if (Counter.Files_Inserted == objPrepSet.FilesPrepared)
                                        {
                                            // Once isTransCompleted is set, the transfer message
                                            // is no longer written and the status keeps its last
                                            // text.
                                            if (!isTransCompleted)
                                            {
                                                gTemp = "Transfer in progress";

                                                if (RKey.strCulture != "English US")
                                                {
                                                    if (gTemp == "Transfer in progress")
                                                    {
                                                        gTemp = "Transfer in progress.";
                                                        // Non-US text adds the dots to the looked-up
                                                        // StatuslblBackup3 value, so a translated message
                                                        // takes the same dot suffixes as the English one.
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + ".";
                                                    }
                                                    else if (gTemp == "Transfer in progress.")
                                                    {
                                                        gTemp = "Transfer in progress..";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + "..";
                                                    }
                                                    else if (gTemp == "Transfer in progress..")
                                                    {
                                                        gTemp = "Transfer in progress...";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + "...";
                                                    }
                                                    else if (gTemp == "Transfer in progress...")
                                                    {
                                                        gTemp = "Transfer in progress";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress");
                                                    }
                                                }
                                                else
                                                {
                                                    if (gTemp == "Transfer in progress")
                                                    {
                                                        gTemp = "Transfer in progress.";
                                                        StatuslblBackup.Text = "Transfer in progress.";
                                                    }
                                                    else if (gTemp == "Transfer in progress.")
                                                    {
                                                        gTemp = "Transfer in progress..";
                                                        StatuslblBackup.Text = "Transfer in progress..";
                                                    }
                                                    else if (gTemp == "Transfer in progress..")
                                                    {
                                                        gTemp = "Transfer in progress...";
                                                        StatuslblBackup.Text = "Transfer in progress...";
                                                    }
                                                    else if (gTemp == "Transfer in progress...")
                                                    {
                                                        gTemp = "Transfer in progress";
                                                        StatuslblBackup.Text = "Transfer in progress";
                                                    }
                                                }
                                            }
                                        }
                                        else // show prepare in progress status message
                                        {
                                            // For non-server backups intTotalFilesTransferred was
                                            // set from FilesPrepared earlier in this tick, so zero
                                            // here also means nothing has been prepared yet.
                                            if (intTotalFilesTransferred == 0)
                                            {
                                                // A split-archive progress message outranks the
                                                // cloud upload and phase messages in both
                                                // preparation cases.
                                                if (!string.IsNullOrEmpty(rbCompress.xzip.SplitProgress))
                                                {
                                                    // SplitProgress is shown as it is, with no culture
                                                    // lookup and no dots.
                                                    StatuslblBackup.Text = rbCompress.xzip.SplitProgress;
                                                }
                                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                                {
                                                    if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                                    {
                                                        StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                    }
                                                    if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                                    {
                                                        StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                    }

                                                }
                                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                                {
                                                    StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                                }
                                                else
                                                {
                                                    gTemp = "Preparation in progress";
                                                    // Non-US cultures read the preparation text from the
                                                    // StatuslblBackup4 key, with the English wording as
                                                    // the fallback.
                                                    if (RKey.strCulture != "English US")
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress");
                                                    else
                                                        StatuslblBackup.Text = "Preparation in progress";
                                                    if (RKey.strCulture != "English US")
                                                    {
                                                        if (gTemp == "Preparation in progress")
                                                        {
                                                            gTemp = "Preparation in progress.";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + ".";
                                                        }
                                                        else if (gTemp == "Preparation in progress.")
                                                        {
                                                            gTemp = "Preparation in progress..";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + "..";
                                                        }
                                                        else if (gTemp == "Preparation in progress..")
                                                        {
                                                            gTemp = "Preparation in progress...";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + "...";
                                                        }
                                                        else if (gTemp == "Preparation in progress...")
                                                        {
                                                            gTemp = "Preparation in progress";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (gTemp == "Preparation in progress")
                                                        {
                                                            gTemp = "Preparation in progress.";
                                                            StatuslblBackup.Text = "Preparation in progress.";
                                                        }
                                                        else if (gTemp == "Preparation in progress.")
                                                        {
                                                            gTemp = "Preparation in progress..";
                                                            StatuslblBackup.Text = "Preparation in progress..";
                                                        }
                                                        else if (gTemp == "Preparation in progress..")
                                                        {
                                                            gTemp = "Preparation in progress...";
                                                            StatuslblBackup.Text = "Preparation in progress...";
                                                        }
                                                        else if (gTemp == "Preparation in progress...")
                                                        {
                                                            gTemp = "Preparation in progress";
                                                            StatuslblBackup.Text = "Preparation in progress";
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(rbCompress.xzip.SplitProgress))
                                                {
                                                    StatuslblBackup.Text = rbCompress.xzip.SplitProgress;
                                                }
                                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                                {
                                                    if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                                    {
                                                        StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                    }
                                                    if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                                    {
                                                        StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                    }

                                                }
                                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                                {
                                                    StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                                }
                                                else
                                                {
                                                    gTemp = "Preparation and transfer in progress";
                                                    // Non-US cultures read the combined preparation and
                                                    // transfer text from the StatuslblBackup5 key, with
                                                    // the English wording as the fallback.
                                                    if (RKey.strCulture != "English US")
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress");
                                                    else
                                                        StatuslblBackup.Text = "Preparation and transfer in progress";
                                                    if (RKey.strCulture != "English US")
                                                    {
                                                        if (gTemp == "Preparation and transfer in progress")
                                                        {
                                                            gTemp = "Preparation and transfer in progress.";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + ".";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress.")
                                                        {
                                                            gTemp = "Preparation and transfer in progress..";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + "..";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress..")
                                                        {
                                                            gTemp = "Preparation and transfer in progress...";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + "...";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress...")
                                                        {
                                                            gTemp = "Preparation and transfer in progress";
                                                            StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (gTemp == "Preparation and transfer in progress")
                                                        {
                                                            gTemp = "Preparation and transfer in progress.";
                                                            StatuslblBackup.Text = "Preparation and transfer in progress.";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress.")
                                                        {
                                                            gTemp = "Preparation and transfer in progress..";
                                                            StatuslblBackup.Text = "Preparation and transfer in progress..";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress..")
                                                        {
                                                            gTemp = "Preparation and transfer in progress...";
                                                            StatuslblBackup.Text = "Preparation and transfer in progress...";
                                                        }
                                                        else if (gTemp == "Preparation and transfer in progress...")
                                                        {
                                                            gTemp = "Preparation and transfer in progress";
                                                            StatuslblBackup.Text = "Preparation and transfer in progress";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (IsPluginBackup == true)
                            {
                                // Plugin backups cycle gTemp through
                                // StatusMessage_For_PluginBackupTemp plus zero to three dots,
                                // while the shown text comes from StatusMessage_For_PluginBackup.
                                // gTemp keeps its value between ticks, so the dots advance one
                                // step per tick. The cycle starts only when gTemp is exactly
                                // "Scanning in progress". If the Temp message changes mid-cycle,
                                // gTemp matches no case and the status stops changing until gTemp
                                // is set again.
                                if (gTemp == "Scanning in progress")
                                {
                                    // From this step on, gTemp holds the Temp variant rather than
                                    // the displayed message, so the two fields may differ without
                                    // stopping the cycle.
                                    gTemp = StatusMessage_For_PluginBackupTemp;
                                    // The tool strip shows StatusMessage_For_PluginBackup with no
                                    // dots on this first step, and again when the cycle wraps from
                                    // three dots back to none.
                                    UpdateToolStripStatus(StatusMessage_For_PluginBackup);
                                }
                                else if (gTemp == StatusMessage_For_PluginBackupTemp)
                                {
                                    // For example, with a Temp text of "Scan", successive ticks
                                    // store "Scan", "Scan.", "Scan..", "Scan..." and then "Scan"
                                    // again, while the tool strip shows the other message with the
                                    // same number of dots.
                                    gTemp = StatusMessage_For_PluginBackupTemp + ".";
                                    UpdateToolStripStatus(StatusMessage_For_PluginBackup + ".");
                                }
                                else if (gTemp == StatusMessage_For_PluginBackupTemp + ".")
                                {
                                    gTemp = StatusMessage_For_PluginBackupTemp + "..";
                                    UpdateToolStripStatus(StatusMessage_For_PluginBackup + "..");
                                }
                                else if (gTemp == StatusMessage_For_PluginBackupTemp + "..")
                                {
                                    gTemp = StatusMessage_For_PluginBackupTemp + "...";
                                    UpdateToolStripStatus(StatusMessage_For_PluginBackup + "...");
                                }
                                else if (gTemp == StatusMessage_For_PluginBackupTemp + "...")
                                {
                                    gTemp = StatusMessage_For_PluginBackupTemp;
                                    UpdateToolStripStatus(StatusMessage_For_PluginBackup);
                                }
                            }
                            else
                            {
                                gTemp = "Scanning in progress";
                                // Non-US cultures read the scanning text from the StatuslblBackup6
                                // key, with the English wording as the fallback.
                                if (RKey.strCulture != "English US")
                                {
                                    if (gTemp == "Scanning in progress")
                                    {
                                        gTemp = "Scanning in progress.";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + ".";
                                    }
                                    else if (gTemp == "Scanning in progress.")
                                    {
                                        gTemp = "Scanning in progress..";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + "..";
                                    }
                                    else if (gTemp == "Scanning in progress..")
                                    {
                                        gTemp = "Scanning in progress...";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + "...";
                                    }
                                    else if (gTemp == "Scanning in progress...")
                                    {
                                        gTemp = "Scanning in progress";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress");
                                    }
                                }
                                else
                                {
                                    if (gTemp == "Scanning in progress")
                                    {
                                        gTemp = "Scanning in progress.";
                                        StatuslblBackup.Text = "Scanning in progress.";
                                    }
                                    else if (gTemp == "Scanning in progress.")
                                    {
                                        gTemp = "Scanning in progress..";
                                        StatuslblBackup.Text = "Scanning in progress..";
                                    }
                                    else if (gTemp == "Scanning in progress..")
                                    {
                                        gTemp = "Scanning in progress...";
                                        StatuslblBackup.Text = "Scanning in progress...";
                                    }
                                    else if (gTemp == "Scanning in progress...")
                                    {
                                        gTemp = "Scanning in progress";
                                        StatuslblBackup.Text = "Scanning in progress";
                                    }
                                }
                            }
                        }
                        catch
                        { }

                        // Completion requires all three percentage labels to read exactly "100%"
                        // and no inserted files. When both hold, every bar and cp control is
                        // forced to 100 of 100 and the timer is disabled. Nothing in this handler
                        // enables the timer again.
                        if (lblFileSelectedPerct.Text == "100%" && lblFilePreparedPerct.Text == "100%" && lblFileTransferredPerct.Text == "100%" && Counter.Files_Inserted == 0)
                        {
                            // Each Maximum is set before its Value, so the Value of 100 is inside
                            // the range whatever Maximum a previous tick left behind.
                            pgBarScanning.Maximum = 100;
                            pgBarScanning.Value = 100;
                            cpScan.Maximum = 100;
                            cpScan.Value = 100;

                            pgBarPrepared.Maximum = 100;
                            pgBarPrepared.Value = 100;
                            cpPrepare.Maximum = 100;
                            cpPrepare.Value = 100;

                            pgBarTransferred.Maximum = 100;
                            pgBarTransferred.Value = 100;
                            cpTransfer.Maximum = 100;
                            cpTransfer.Value = 100;


                            if (Counter.Files_Inserted > 0)
                                isTransCompleted = true;

                            // This entry is written only on the tick that stops the timer, because
                            // a disabled timer raises no further ticks.
                            log.WriteLog("tmr_Progress Disabled...", LOG0, SESSION_LOG, "");
                            // Code after this line still runs once in the current tick, so
                            // AppendFileSizetoIni below gets one last call.
                            tmr_Progress.Enabled = false;
                        }

                        // Called on every tick while sLoginRcdID is set, after the completion
                        // check, so the last call sees the final counter values.
                        if (string.IsNullOrEmpty(sLoginRcdID) == false)
                        {
                            AppendFileSizetoIni(sLoginRcdID);
                        }
                    }
                    else
                    {
                        // A throw anywhere on the image path, such as from EnableControls or a
                        // Value outside 0..10000, jumps to the logging catch and also skips the
                        // overall-progress block below.
                        try
                        {
                            // Controls are enabled on every image-progress tick, with no check on
                            // thread state.
                            EnableControls(true);

                            // The ranges are reset on every tick, so any 0..100 range left by the
                            // counter paths is replaced before a Value is written.
                            pgBarScanning.Minimum = 0;
                            // Image progress is measured in hundredths of a percent, so every bar
                            // and cp control on this path runs from 0 to 10000. The parsed
                            // progress number is written to Value directly, with no rescaling.
                            pgBarScanning.Maximum = 10000;
                            cpScan.Maximum = 10000;

                            pgBarPrepared.Minimum = 0;
                            pgBarPrepared.Maximum = 10000;
                            cpPrepare.Maximum = 10000;

                            pgBarTransferred.Minimum = 0;
                            pgBarTransferred.Maximum = 10000;
                            cpTransfer.Maximum = 10000;

                            // The overall bars get only a new Maximum here; their Minimum stays as
                            // it was before.
                            newProgressBar.Maximum = 10000;
                            newProgressBar1.Maximum = 10000;
                            // The overall bars share the 10000 scale, so their Values can be
                            // copied from pgBarTransferred without conversion.
                            progressBar.Maximum = 10000;
                            // An empty progress string leaves the bars as they are; only the
                            // overall text below is refreshed.
                            if (BMR_Prop.BMR_INIProgress != "")
                            {
                                string testTile;
                                // BMR_INIProgress is expected as a percentage with exactly two
                                // decimals, so stripping "%" and "." gives hundredths of a percent
                                // on the 0..10000 scale set above. For example, "45.67%" becomes
                                // "4567" and "100.00%" becomes "10000". A value written with one
                                // decimal, such as "45.6%", would parse as 456 and show as 4.56%.
                                testTile = BMR_Prop.BMR_INIProgress.Replace("%", "").Replace(".", "");
                                string testPackageCreationStatus;
                                testPackageCreationStatus = BMR_Prop.BMR_INIStatus;

                                int intParsedValue;
                                // If the stripped text does not parse as an int, the bars keep
                                // their last values this tick. Only the overall text below is
                                // refreshed.
                                if (int.TryParse(testTile, out intParsedValue) == true)
                                {
                                    // The container-preparation status is compared exactly, two
                                    // dots included. While it holds, the bars are held at zero and
                                    // the tool strip shows the preparing message instead of a
                                    // percentage.
                                    if (BMR_Prop.BMR_INIStatus != "Preparing backup container..")
                                    {
                                        // Only the exact string "100.00%" counts as finished; a
                                        // plain "100%" would parse as 100, which is 1% on this
                                        // scale. The finished branch fills every stage and copies
                                        // the selected counts into the prepared and transferred
                                        // labels, so all three rows show the same totals.
                                        if (BMR_Prop.BMR_INIProgress == "100.00%")
                                        {
                                            // Scan, prepare and transfer are filled to 10000, the
                                            // top of the 0..10000 range, and each of their labels
                                            // is set to "100%".
                                            pgBarScanning.Value = 10000;
                                            lblFileSelectedPerct.Text = "100%";

                                            cpScan.Value = 10000;
                                            cpScan.Text = "100%";

                                            pgBarPrepared.Value = 10000;
                                            lblFilePreparedPerct.Text = "100%";
                                            cpPrepare.Value = 10000;
                                            cpPrepare.Text = "100%";

                                            pgBarTransferred.Value = 10000;
                                            lblFileTransferredPerct.Text = "100%";
                                            cpTransfer.Value = 10000;
                                            cpTransfer.Text = "100%";

                                            newProgressBar.Value = 10000;
                                            newProgressBar1.Value = 10000;
                                            progressBar.Maximum = 10000;

                                           lblFileSelected.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                                           lblBytesSelected.Text = SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));

                                            lblFileTransferred.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                                            lblBytesTransferred.Text = SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));

                                            lblFilePrepared.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                                            lblBytesPrepared.Text = SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));
                                            // Non-US cultures use the StatuslblBackup1 text with
                                            // three dots appended.
                                            if (RKey.strCulture != "English US")
                                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup1", "Please wait") + "...";
                                            else
                                                StatuslblBackup.Text = "Please wait...";

                                            // progressBar shares the 10000 scale, so copying 10000
                                            // fills it.
                                            progressBar.Value = pgBarTransferred.Value;
                                            if (RKey.strCulture != "English US")
                                            {
                                                // pgBarTransferred.Value is 10000 here, so this text
                                                // reads "10000" followed by the completed word,
                                                // until the overall block below rewrites it from
                                                // cpTransfer.Value / 100 as "100%".
                                                lblProgressVal.Text = pgBarTransferred.Value + " " + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed");
                                                lblProgressVal1.Text = lblProgressVal.Text;
                                            }
                                            else
                                            {
                                                lblProgressVal.Text = pgBarTransferred.Value + " Completed";
                                                lblProgressVal1.Text = pgBarTransferred.Value + " Completed";
                                            }

                                            cpTransfer.Text = lblFileSelected.Text + Environment.NewLine + lblBytesTransferred.Text;
                                            cpPrepare.Text = lblFilePrepared.Text + Environment.NewLine + lblBytesPrepared.Text;
                                            cpScan.Text = lblFileTransferred.Text + Environment.NewLine + lblBytesSelected.Text;

                                        }
                                        else
                                        {
                                            // Any parsed value other than the finished one goes
                                            // straight to all three stages, so scanning, prepared
                                            // and transferred always show the same image
                                            // percentage. A value above 10000 makes the
                                            // ProgressBar throw ArgumentOutOfRangeException, which
                                            // the logging catch below records.
                                            pgBarScanning.Value = intParsedValue;
                                            // The labels show the raw progress string with its two
                                            // decimals, for example "45.67%".
                                            lblFileSelectedPerct.Text = BMR_Prop.BMR_INIProgress.ToString();

                                            cpScan.Value = intParsedValue;

                                            pgBarPrepared.Value = intParsedValue;
                                            lblFilePreparedPerct.Text = BMR_Prop.BMR_INIProgress.ToString();
                                            cpPrepare.Value = intParsedValue;

                                            pgBarTransferred.Value = intParsedValue;
                                            lblFileTransferredPerct.Text = BMR_Prop.BMR_INIProgress.ToString();
                                            cpTransfer.Value = intParsedValue;

                                            if (RKey.strCulture != "English US")
                                            {
                                                // This comparison ignores case, unlike the exact
                                                // "Cancel" check in the file-counter paths. A null
                                                // sBackupProgressStatus throws here and lands in the
                                                // logging catch below.
                                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                                {
                                                    // The cancel text goes to the tool strip while the
                                                    // normal text goes to StatuslblBackup, so during a
                                                    // cancel StatuslblBackup keeps its previous text.
                                                    UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "...");
                                                }
                                                else
                                                {
                                                    // Non-US cultures use the StatuslblBackup2 text with
                                                    // three dots appended.
                                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup2", "Volume Backup is in progress") + "...";
                                                }
                                            }
                                            else
                                            {
                                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                                {
                                                    UpdateToolStripStatus("Cancelling backup...");
                                                }
                                                else
                                                {
                                                    // Only the English text names the source volume; the
                                                    // translated text leaves out BMR_SourceVolume.
                                                    StatuslblBackup.Text = BMR_Prop.BMR_SourceVolume + " Volume Backup is in progress...";
                                                }
                                            }
                                            cpTransfer.Text = lblFileSelected.Text + Environment.NewLine + lblBytesSelected.Text;
                                            cpPrepare.Text = lblFilePrepared.Text + Environment.NewLine + lblBytesPrepared.Text;
                                            cpScan.Text = lblFileTransferred.Text + Environment.NewLine + lblBytesTransferred.Text;
                                        }
                                    }
                                    else
                                    {
                                        if (RKey.strCulture != "English US")
                                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt16", "Preparing backup container") + "...");
                                        else
                                            UpdateToolStripStatus("Preparing backup container..");

                                        // Writing "0" back means a stale percentage from before
                                        // container preparation is not parsed again. "0" still
                                        // parses, so later ticks pass through the same status
                                        // check and leave the bars at zero until the status
                                        // changes.
                                        BMR_Prop.BMR_INIProgress = "0";

                                        // All three stages are set to zero, values and labels
                                        // alike, so no part of the window shows a percentage while
                                        // the container is being prepared.
                                        pgBarScanning.Value = 0;
                                        lblFileSelectedPerct.Text = "0%";
                                        cpScan.Value = 0;
                                        cpScan.Text = "0%";

                                        pgBarPrepared.Value = 0;
                                        lblFilePreparedPerct.Text = "0%";
                                        cpPrepare.Value = 0;
                                        cpPrepare.Text = "0%";

                                        pgBarTransferred.Value = 0;
                                        lblFileTransferredPerct.Text = "0%";
                                        cpTransfer.Value = 0;
                                        cpTransfer.Text = "0%";

                                    }

                                }
                            }
                            // This block runs on every image-progress tick, whether or not a
                            // progress string was present, so the overall bar and text always
                            // follow the transferred bar's current value. Its own catch keeps a
                            // failure here away from the logging catch below.
                            try
                            {
                                progressBar.Value = pgBarTransferred.Value;
                                // 'Overall Progress
                                if (RKey.strCulture != "English US")
                                {
                                    string strComp = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed");
                                    // Integer division turns the 0..10000 value into whole
                                    // percent, dropping the fraction rather than rounding it. A
                                    // Value of 4567 shows "45% Completed".
                                    lblProgressVal.Text = (cpTransfer.Value / 100) + "% " + strComp;
                                    lblProgressVal1.Text = (cpTransfer.Value / 100) + "% " + strComp;
                                }
                                else
                                {
                                    lblProgressVal.Text = (cpTransfer.Value / 100) + "% Completed";
                                    lblProgressVal1.Text = (cpTransfer.Value / 100) + "% Completed";
                                }
                                cpTransfer.Text = lblFileSelected.Text + Environment.NewLine + lblBytesSelected.Text;
                                cpPrepare.Text = lblFilePrepared.Text + Environment.NewLine + lblBytesPrepared.Text;
                                cpScan.Text = lblFileTransferred.Text + Environment.NewLine + lblBytesTransferred.Text;
                                // The cp values are copied from the bars after the text lines, so
                                // cp controls and bars stay in step even on ticks that skipped the
                                // parsed-value block.
                                cpScan.Value = pgBarScanning.Value;
                                cpPrepare.Value = pgBarPrepared.Value;
                                cpTransfer.Value = pgBarTransferred.Value;
                                newProgressBar.Value = pgBarTransferred.Value;
                                newProgressBar1.Value = pgBarTransferred.Value;
                            }
                            catch (Exception exceptions)
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the image-progress path logs its exceptions. The file-counter
                            // paths discard theirs without a log entry.
                            log.WriteLog("BMR:: tmr_Progress_Tick => ex : " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
                        }

                    }
                }
                else
                {
                    //---- Check Sync Status---------------------------------
                    if (NSync_Progress == "Started")
                    {
                        // Same sync reporting as the bare-metal counter path: one log entry per
                        // tick while NSync_Progress is "Started".
                        string Status = objRBSyncPurge.Status_Message;
                        UpdateToolStripStatus(Status);
                        log.WriteLog("SP:: Status : " + Status, LOG0, SESSION_LOG, "");
                        Refresh();
                    }
                    lblFileSelected.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                    lblBytesSelected.Text = SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));
                    long lgnPrepSchFilesToProcess = objPrepSet.schFilesToProcess;

                    // Same caps on the displayed prepared count and bytes as in the bare-metal
                    // counter path.
                    if (lgnPrepSchFilesToProcess > Counter.Files_Inserted)
                        lblFilePrepared.Text = ToFormattedThousands(Counter.Files_Inserted.ToString());
                    else
                        lblFilePrepared.Text = ToFormattedThousands(objPrepSet.FilesPrepared.ToString());

                    long lngPrepBAtemp = objPrepSet.BA_BytesPrepared;
                    if (objPrepSet.BA_BytesPrepared > Counter.Bytes_Inserted)
                        lblBytesPrepared.Text = ToFormattedThousands(Counter.Bytes_Inserted.ToString());
                    else
                        lblBytesPrepared.Text = SizeSuffix(Convert.ToInt64(objPrepSet.BA_BytesPrepared));
                    Refresh();

                    // Transfer counters mirror the prepare counters for non-server backups, and
                    // again below whenever bMDBC2D is set.
                    if (IsServerBackup == false)
                    {
                        intTotalFilesTransferred = objPrepSet.FilesPrepared;
                        lngTraTotOrigSize = objPrepSet.BA_BytesPrepared;
                        // lblFilePrepared and lblBytesPrepared were written earlier in this tick,
                        // so the copy here carries this tick's capped or uncapped prepared text.
                        lblFileTransferred.Text = lblFilePrepared.Text;
                        lblBytesTransferred.Text = lblBytesPrepared.Text;
                    }

                    if (bMDBC2D == true)
                    {
                        intTotalFilesTransferred = objPrepSet.FilesPrepared;
                        lngTraTotOrigSize = objPrepSet.BA_BytesPrepared;
                        lblFileTransferred.Text = lblFilePrepared.Text;
                        lblBytesTransferred.Text = lblBytesPrepared.Text;
                    }
                    if (Counter.Files_Inserted > 0 && IsServerBackup == true)
                    {
                        lblFileTransferred.Text = ToFormattedThousands(intTotalFilesTransferred.ToString());
                        lblBytesTransferred.Text = SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));
                        // Same rounding as above: (transferred + failed + skipped bytes) /
                        // selected bytes × 100, plus 0.5, truncated. For example, 2,500 + 0 + 0
                        // out of 10,000 gives 25.
                        float x = (float)((float)100 * (Convert.ToInt64(lngTraTotOrigSize) + Convert.ToInt64(lngTraErrOrigSize) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                        int JKK = (int)(0.5f + x);
                        if (JKK >= 0)
                        {
                            pgBarTransferred.Minimum = 0;
                            pgBarTransferred.Maximum = this.pgBarScanning.Maximum;
                            this.cpTransfer.Maximum = (int)cpScan.Maximum;

                            if (JKK >= 100)
                            {
                                pgBarTransferred.Value = 100;
                                if (IsScanCompleted == true)
                                    cpTransfer.Value = 100;
                                else
                                    cpTransfer.Value = 0;
                            }
                            else
                            {
                                pgBarTransferred.Value = JKK;
                                if (IsScanCompleted == true)
                                    cpTransfer.Value = JKK;
                                else
                                    cpTransfer.Value = 0;
                            }
                            if (JKK > 100)
                                lblFileTransferredPerct.Text = "100%";
                            else
                                lblFileTransferredPerct.Text = (JKK).ToString() + "%";
                        }
                        else
                        {
                            if (Counter.Files_Inserted == 0)
                            {
                                if (lblFileSelectedPerct.Text == "100%")
                                    lblFileTransferredPerct.Text = "100%";
                            }
                        }

                        if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                            lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                    }
                    // The snapshot is taken before the inner try, so a throw in the end-of-scan
                    // block never stops it; only a throw above this point does.
                    BA_Skipped = Counter.Files_Inserted_Excp;
                    BA_Selected = Counter.Files_Inserted;
                    BA_SelectedBytes = Counter.Bytes_Inserted;
                    BA_Prepared = Convert.ToInt64(objPrepSet.FilesPrepared);
                    BA_PreparedBytes = objPrepSet.BA_BytesPrepared;
                    BA_Warnings = objPrepSet.FilesNotPrepared;
                    BA_SkippedBytes = objPrepSet.BA_SkippedBytes;
                    BA_Transferred = Convert.ToInt64(intTotalFilesTransferred);
                    BA_TransferredBytes = lngTraTotOrigSize;
                    BA_NotStored = intErrorCount;
                    BA_NotStoredBytes = lngTraErrOrigSize;

                    // This inner try catches failures such as a null th_Main or a ProgressBar
                    // Value out of range, so the completion check and AppendFileSizetoIni below
                    // still run.
                    try
                    {
                        // Same end-of-scan recalculation as in the bare-metal counter path. Until
                        // th_Main reports Stopped, only the plugin or scanning status is touched.
                        if (th_Main.ThreadState == System.Threading.ThreadState.Stopped)
                        {
                            EnableControls(true);

                            // For example, a Bytes_Inserted of 4,096 gives 100 × 4,096 / 4,096 =
                            // 100, so JK is 100.
                            float y = (float)(100f * Convert.ToInt64(Counter.Bytes_Inserted) / Convert.ToInt64(Counter.Bytes_Inserted));
                            int JK = (int)(0.5f + y);
                            if (JK >= 0)
                            {
                                pgBarScanning.Minimum = 0;
                                pgBarScanning.Maximum = JK;
                                cpScan.Maximum = JK;
                                if (JK >= 100)
                                {
                                    pgBarScanning.Value = 100;
                                    cpScan.Value = 100;
                                }
                                else
                                {
                                    pgBarScanning.Value = JK;
                                    cpScan.Value = JK;
                                }

                                lblFileSelectedPerct.Text = (JK).ToString() + "%";
                            }
                            else
                            {
                                if (Counter.Files_Inserted == 0)
                                    lblFileSelectedPerct.Text = "100%";
                            }

                            lblFileSelected.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                            // For example, 3,000 prepared plus 0 skipped of 4,000 selected gives
                            // 75, plus 0.5 is 75.5, truncated to 75.
                            float x = (float)(100f * (Convert.ToInt64(objPrepSet.BA_BytesPrepared) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                            int JK1 = (int)(0.5f + x);
                            if (JK1 >= 0)
                            {
                                pgBarPrepared.Minimum = 0;
                                pgBarPrepared.Maximum = this.pgBarScanning.Maximum;
                                cpPrepare.Maximum = (int)cpScan.Maximum;

                                if (JK1 >= 100)
                                {
                                    pgBarPrepared.Value = 100;
                                    if (IsScanCompleted == true)
                                        cpPrepare.Value = 100;
                                    else
                                        cpPrepare.Value = 0;
                                }
                                else
                                {
                                    pgBarPrepared.Value = JK1;
                                    if (IsScanCompleted == true)
                                        cpPrepare.Value = JK1;
                                    else
                                        cpPrepare.Value = 0;
                                }
                                if (JK1 > 100)
                                    lblFilePreparedPerct.Text = "100%";
                                else
                                    lblFilePreparedPerct.Text = (JK1).ToString() + "%";
                            }
                            else
                            {
                                if (Counter.Files_Inserted == 0)
                                    lblFilePreparedPerct.Text = "100%";
                            }

                            if (Convert.ToInt32(objPrepSet.FilesPrepared) == Convert.ToInt32(Counter.Files_Inserted))
                                lblFilePrepared.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                            lblFileTransferred.Text = ToFormattedThousands(intTotalFilesTransferred.ToString());
                            lblBytesTransferred.Text = SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));

                            newProgressBar.Value = pgBarTransferred.Value;
                            newProgressBar1.Value = pgBarTransferred.Value;

                            // The overall bar and text copy the transferred bar and label before
                            // Tr below recalculates them, so they can trail by one tick.
                            progressBar.Value = pgBarTransferred.Value;
                            if (RKey.strCulture != "English US")
                            {
                                string strComp = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed");
                                lblProgressVal.Text = lblFileTransferredPerct.Text + " " + strComp;
                                lblProgressVal1.Text = lblProgressVal.Text;
                            }
                            else
                            {
                                lblProgressVal.Text = lblFileTransferredPerct.Text + " Completed";
                                lblProgressVal1.Text = lblFileTransferredPerct.Text + " Completed";
                            }
                            cpTransfer.Text = ToFormattedThousands(intTotalFilesTransferred.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(lngTraTotOrigSize));
                            cpPrepare.Text = ToFormattedThousands(objPrepSet.FilesPrepared.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(objPrepSet.BA_BytesPrepared));
                            cpScan.Text = ToFormattedThousands(Counter.Files_Inserted.ToString()) + Environment.NewLine + SizeSuffix(Convert.ToInt64(Counter.Bytes_Inserted));
                            // For non-server backups lngTraTotOrigSize was set from
                            // BA_BytesPrepared earlier in this tick; for example, 3,000 prepared,
                            // 0 failed and 1,000 skipped of 4,000 selected gives 100.
                            float t = (float)(100f * (Convert.ToInt64(lngTraTotOrigSize) + Convert.ToInt64(lngTraErrOrigSize) + Convert.ToInt64(objPrepSet.BA_SkippedBytes)) / Convert.ToInt64(Counter.Bytes_Inserted));
                            int Tr = (int)(0.5f + t);

                            if (Tr >= 0)
                            {
                                pgBarTransferred.Minimum = 0;
                                pgBarTransferred.Maximum = this.pgBarScanning.Maximum;
                                cpTransfer.Maximum = (int)cpScan.Maximum;

                                if (Tr >= 100)
                                {
                                    pgBarTransferred.Value = 100;
                                    if (IsScanCompleted == true)
                                        cpTransfer.Value = 100;
                                    else
                                        cpTransfer.Value = 0;
                                }
                                else
                                {
                                    pgBarTransferred.Value = Tr;
                                    if (IsScanCompleted == true)
                                        cpTransfer.Value = Tr;
                                    else
                                        cpTransfer.Value = 0;
                                }
                                if (Tr > 100)
                                    lblFileTransferredPerct.Text = "100%";
                                else
                                    lblFileTransferredPerct.Text = (Tr).ToString() + "%";
                            }
                            else
                            {
                                if (Counter.Files_Inserted == 0)
                                    lblFileTransferredPerct.Text = "100%";
                            }

                            if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                                lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");

                            if (bMillion == true)
                            {
                                lblFilePrepared.Text = lblFileTransferred.Text;
                                lblBytesPrepared.Text = lblBytesTransferred.Text;
                                lblFilePreparedPerct.Text = lblFileTransferredPerct.Text;
                            }
                            if (Convert.ToInt32(intTotalFilesTransferred) == Convert.ToInt32(Counter.Files_Inserted))
                                lblFileTransferred.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                            if (objTransfer == null)
                                objTransfer = new VelreVel.TransferLibrary();
                            // Cancel handling and the one-time split deduction follow the same
                            // rules as in the bare-metal counter path, sharing the same xcount.
                            if (sBackupProgressStatus == "Cancel")
                            {
                                if (rbCompress.xzip.Zipcomplete == true && rbCompress.xzip.bSplit == true)
                                {
                                    xcount = xcount + 1;
                                    if (xcount == 1)
                                    {
                                        xcount = xcount + 1;
                                        // The BA_ snapshot has already been taken this tick, so
                                        // BA_PreparedBytes shows the lowered prepared figure from
                                        // the next tick on.
                                        objPrepSet.BA_BytesPrepared = objPrepSet.BA_BytesPrepared - rbCompress.xzip.Lngsplitbytes;
                                        objPrepSet.BA_CBytesPrepared = objPrepSet.BA_CBytesPrepared - rbCompress.xzip.Lngsplitbytes;

                                        rbCompress.xzip.Zipcomplete = false;
                                    }
                                }

                                string progerssstatus = "Cancelling backup";

                                if (RKey.strCulture != "English US")
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                                else
                                    StatuslblBackup.Text = "Cancelling backup";

                                if (RKey.strCulture != "English US")
                                {
                                    if (progerssstatus == "Cancelling backup")
                                    {
                                        progerssstatus = "Cancelling backup.";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + ".";
                                    }
                                    else if (progerssstatus == "Cancelling backup.")
                                    {
                                        progerssstatus = "Cancelling backup..";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "..";
                                    }
                                    else if (progerssstatus == "Cancelling backup..")
                                    {
                                        progerssstatus = "Cancelling backup...";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "...";
                                    }
                                    else if (progerssstatus == "Cancelling backup...")
                                    {
                                        progerssstatus = "Cancelling backup";
                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                                    }
                                }
                                else
                                {
                                    if (progerssstatus == "Cancelling backup")
                                    {
                                        progerssstatus = "Cancelling backup.";
                                        StatuslblBackup.Text = "Cancelling backup.";
                                    }
                                    else if (progerssstatus == "Cancelling backup.")
                                    {
                                        progerssstatus = "Cancelling backup..";
                                        StatuslblBackup.Text = "Cancelling backup..";
                                    }
                                    else if (progerssstatus == "Cancelling backup..")
                                    {
                                        progerssstatus = "Cancelling backup...";
                                        StatuslblBackup.Text = "Cancelling backup...";
                                    }
                                    else if (progerssstatus == "Cancelling backup...")
                                    {
                                        progerssstatus = "Cancelling backup";
                                        StatuslblBackup.Text = "Cancelling backup";
                                    }
                                }
                            }
                            else
                            {
                                // ---- Server connection status ------------------
                                if (!string.IsNullOrEmpty(objTransfer.ST_ServerStatus))
                                {
                                    if (objTransfer.ST_ServerStatus == "Connecting to server...")
                                    {
                                        if (RKey.strCulture != "English US")
                                        {
                                            lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RKey.ProductName.ToString().Trim() + " "
                                                + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...";
                                            UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt1", "Connecting to") + " " + RKey.ProductName.ToString().Trim() + " "
                                                + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt2", "Server") + "...");
                                        }
                                        else
                                        {
                                            lblProgress.Text = "Connecting to " + RKey.ProductName.ToString().Trim() + " Server...";
                                            UpdateToolStripStatus("Connecting to " + RKey.ProductName.ToString().Trim() + " Server...");
                                        }
                                    }
                                    // With no server status this toggle is skipped, so lblProgress
                                    // keeps whatever colour the last toggle gave it.
                                    if (lblProgress.ForeColor == System.Drawing.ColorTranslator.FromHtml("#008000"))
                                        lblProgress.ForeColor = System.Drawing.ColorTranslator.FromHtml("#FF0000");
                                    else
                                        lblProgress.ForeColor = System.Drawing.ColorTranslator.FromHtml("#008000");
                                }
                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                {
                                    // Same four-character minimum and Wasabi-last ordering as in
                                    // the bare-metal counter path.
                                    if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                    {
                                        StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                    }
                                    if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                    {
                                        StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                    }

                                }
                                else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                {
                                    StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                }
                                else if (!string.IsNullOrEmpty(objPrepSet.PrepareProgress))
                                {
                                    UpdateToolStripStatus(objPrepSet.PrepareProgressDisplay);
                                }
                                else if (!string.IsNullOrEmpty(objTransfer.ST_TransferProgress))
                                {
                                    UpdateToolStripStatus(objTransfer.ST_TransferProgress);
                                }
                                else if (intTotalFilesTransferred != Counter.Files_Inserted)
                                {
                                    // Unlike the bare-metal counter path, there is no
                                    // isTransCompleted check here, so the transfer message is
                                    // written on every tick while files remain untransferred.
                                    if (Counter.Files_Inserted == objPrepSet.FilesPrepared)
                                    {
                                        gTemp = "Transfer in progress";

                                        if (RKey.strCulture != "English US")
                                        {
                                            if (gTemp == "Transfer in progress")
                                            {
                                                gTemp = "Transfer in progress.";
                                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + ".";
                                            }
                                            else if (gTemp == "Transfer in progress.")
                                            {
                                                gTemp = "Transfer in progress..";
                                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + "..";
                                            }
                                            else if (gTemp == "Transfer in progress..")
                                            {
                                                gTemp = "Transfer in progress...";
                                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress") + "...";
                                            }
                                            else if (gTemp == "Transfer in progress...")
                                            {
                                                gTemp = "Transfer in progress";
                                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup3", "Transfer in progress");
                                            }
                                        }
                                        else
                                        {
                                            if (gTemp == "Transfer in progress")
                                            {
                                                gTemp = "Transfer in progress.";
                                                StatuslblBackup.Text = "Transfer in progress.";
                                            }
                                            else if (gTemp == "Transfer in progress.")
                                            {
                                                gTemp = "Transfer in progress..";
                                                StatuslblBackup.Text = "Transfer in progress..";
                                            }
                                            else if (gTemp == "Transfer in progress..")
                                            {
                                                gTemp = "Transfer in progress...";
                                                StatuslblBackup.Text = "Transfer in progress...";
                                            }
                                            else if (gTemp == "Transfer in progress...")
                                            {
                                                gTemp = "Transfer in progress";
                                                StatuslblBackup.Text = "Transfer in progress";
                                            }
                                        }


                                    }
                                    else // show prepare in progress status message
                                    {
                                        // Zero transferred files selects the preparation-only
                                        // wording; once any file is transferred, the combined
                                        // wording is used.
                                        if (intTotalFilesTransferred == 0)
                                        {
                                            if (!string.IsNullOrEmpty(rbCompress.xzip.SplitProgress))
                                            {
                                                StatuslblBackup.Text = rbCompress.xzip.SplitProgress;
                                            }
                                            else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                            {
                                                if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                                {
                                                    StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                }
                                                if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                                {
                                                    StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                }

                                            }
                                            else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                            {
                                                StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                            }
                                            else
                                            {
                                                gTemp = "Preparation in progress";
                                                if (RKey.strCulture != "English US")
                                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress");
                                                else
                                                    StatuslblBackup.Text = "Preparation in progress";
                                                if (RKey.strCulture != "English US")
                                                {
                                                    if (gTemp == "Preparation in progress")
                                                    {
                                                        gTemp = "Preparation in progress.";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + ".";
                                                    }
                                                    else if (gTemp == "Preparation in progress.")
                                                    {
                                                        gTemp = "Preparation in progress..";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + "..";
                                                    }
                                                    else if (gTemp == "Preparation in progress..")
                                                    {
                                                        gTemp = "Preparation in progress...";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + "...";
                                                    }
                                                    else if (gTemp == "Preparation in progress...")
                                                    {
                                                        gTemp = "Preparation in progress";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress");
                                                    }
                                                }
                                                else
                                                {
                                                    if (gTemp == "Preparation in progress")
                                                    {
                                                        gTemp = "Preparation in progress.";
                                                        StatuslblBackup.Text = "Preparation in progress.";
                                                    }
                                                    else if (gTemp == "Preparation in progress.")
                                                    {
                                                        gTemp = "Preparation in progress..";
                                                        StatuslblBackup.Text = "Preparation in progress..";
                                                    }
                                                    else if (gTemp == "Preparation in progress..")
                                                    {
                                                        gTemp = "Preparation in progress...";
                                                        StatuslblBackup.Text = "Preparation in progress...";
                                                    }
                                                    else if (gTemp == "Preparation in progress...")
                                                    {
                                                        gTemp = "Preparation in progress";
                                                        StatuslblBackup.Text = "Preparation in progress";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(rbCompress.xzip.SplitProgress))
                                            {
                                                StatuslblBackup.Text = rbCompress.xzip.SplitProgress;
                                            }
                                            else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSUploadStatus))
                                            {
                                                if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                                                {
                                                    StatuslblBackup.Text = "Amazon S3 Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                }
                                                if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                                                {
                                                    StatuslblBackup.Text = "Wasabi Upload: " + velreVelPlugins.velreVelPlugin.rbAWSUploadStatus;
                                                }

                                            }
                                            else if (!string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus))
                                            {
                                                StatuslblBackup.Text = "Google Drive Upload: " + velreVelPlugins.velreVelPlugin.GoogleDriveUploadStatus;
                                            }
                                            else
                                            {
                                                gTemp = "Preparation and transfer in progress";
                                                if (RKey.strCulture != "English US")
                                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress");
                                                else
                                                    StatuslblBackup.Text = "Preparation and transfer in progress";
                                                if (RKey.strCulture != "English US")
                                                {
                                                    if (gTemp == "Preparation and transfer in progress")
                                                    {
                                                        gTemp = "Preparation and transfer in progress.";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + ".";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress.")
                                                    {
                                                        gTemp = "Preparation and transfer in progress..";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + "..";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress..")
                                                    {
                                                        gTemp = "Preparation and transfer in progress...";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress") + "...";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress...")
                                                    {
                                                        gTemp = "Preparation and transfer in progress";
                                                        StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup5", "Preparation and transfer in progress");
                                                    }
                                                }
                                                else
                                                {
                                                    if (gTemp == "Preparation and transfer in progress")
                                                    {
                                                        gTemp = "Preparation and transfer in progress.";
                                                        StatuslblBackup.Text = "Preparation and transfer in progress.";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress.")
                                                    {
                                                        gTemp = "Preparation and transfer in progress..";
                                                        StatuslblBackup.Text = "Preparation and transfer in progress..";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress..")
                                                    {
                                                        gTemp = "Preparation and transfer in progress...";
                                                        StatuslblBackup.Text = "Preparation and transfer in progress...";
                                                    }
                                                    else if (gTemp == "Preparation and transfer in progress...")
                                                    {
                                                        gTemp = "Preparation and transfer in progress";
                                                        StatuslblBackup.Text = "Preparation and transfer in progress";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (IsPluginBackup == true)
                        {
                            // Same plugin status cycle as above. gTemp is shared by both paths and
                            // keeps its value between ticks.
                            if (gTemp == "Scanning in progress")
                            {
                                gTemp = StatusMessage_For_PluginBackupTemp;
                                UpdateToolStripStatus(StatusMessage_For_PluginBackup);
                            }
                            else if (gTemp == StatusMessage_For_PluginBackupTemp)
                            {
                                gTemp = StatusMessage_For_PluginBackupTemp + ".";
                                UpdateToolStripStatus(StatusMessage_For_PluginBackup + ".");
                            }
                            else if (gTemp == StatusMessage_For_PluginBackupTemp + ".")
                            {
                                gTemp = StatusMessage_For_PluginBackupTemp + "..";
                                UpdateToolStripStatus(StatusMessage_For_PluginBackup + "..");
                            }
                            else if (gTemp == StatusMessage_For_PluginBackupTemp + "..")
                            {
                                gTemp = StatusMessage_For_PluginBackupTemp + "...";
                                UpdateToolStripStatus(StatusMessage_For_PluginBackup + "...");
                            }
                            else if (gTemp == StatusMessage_For_PluginBackupTemp + "...")
                            {
                                gTemp = StatusMessage_For_PluginBackupTemp;
                                UpdateToolStripStatus(StatusMessage_For_PluginBackup);
                            }
                        }
                        else
                        {
                            gTemp = "Scanning in progress";
                            // Backups that are neither finished nor plugin backups show the
                            // scanning text, which non-US cultures read from StatuslblBackup6.
                            if (RKey.strCulture != "English US")
                            {
                                if (gTemp == "Scanning in progress")
                                {
                                    gTemp = "Scanning in progress.";
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + ".";
                                }
                                else if (gTemp == "Scanning in progress.")
                                {
                                    gTemp = "Scanning in progress..";
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + "..";
                                }
                                else if (gTemp == "Scanning in progress..")
                                {
                                    gTemp = "Scanning in progress...";
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + "...";
                                }
                                else if (gTemp == "Scanning in progress...")
                                {
                                    gTemp = "Scanning in progress";
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress");
                                }
                            }
                            else
                            {
                                if (gTemp == "Scanning in progress")
                                {
                                    gTemp = "Scanning in progress.";
                                    StatuslblBackup.Text = "Scanning in progress.";
                                }
                                else if (gTemp == "Scanning in progress.")
                                {
                                    gTemp = "Scanning in progress..";
                                    StatuslblBackup.Text = "Scanning in progress..";
                                }
                                else if (gTemp == "Scanning in progress..")
                                {
                                    gTemp = "Scanning in progress...";
                                    StatuslblBackup.Text = "Scanning in progress...";
                                }
                                else if (gTemp == "Scanning in progress...")
                                {
                                    gTemp = "Scanning in progress";
                                    StatuslblBackup.Text = "Scanning in progress";
                                }
                            }
                        }
                    }
                    catch
                    { }

                    // Same completion rule: the timer stops only when all three labels read "100%"
                    // and no file was inserted.
                    if (lblFileSelectedPerct.Text == "100%" && lblFilePreparedPerct.Text == "100%" && lblFileTransferredPerct.Text == "100%" && Counter.Files_Inserted == 0)
                    {
                        // On completion every bar and cp control gets a fixed 0..100 range,
                        // replacing the JK-based or 10000-based range from earlier ticks.
                        pgBarScanning.Maximum = 100;
                        pgBarScanning.Value = 100;
                        cpScan.Maximum = 100;
                        cpScan.Value = 100;

                        pgBarPrepared.Maximum = 100;
                        pgBarPrepared.Value = 100;
                        cpPrepare.Maximum = 100;
                        cpPrepare.Value = 100;

                        pgBarTransferred.Maximum = 100;
                        pgBarTransferred.Value = 100;
                        cpTransfer.Maximum = 100;
                        cpTransfer.Value = 100;


                        if (Counter.Files_Inserted > 0)
                            isTransCompleted = true;

                        log.WriteLog("tmr_Progress Disabled...", LOG0, SESSION_LOG, "");
                        tmr_Progress.Enabled = false;
                    }

                    if (string.IsNullOrEmpty(sLoginRcdID) == false)
                    {
                        // Runs on every tick, including the one that stops the timer.
                        AppendFileSizetoIni(sLoginRcdID);
                    }

                }
            }
            catch
            { }
        }
    }
}
