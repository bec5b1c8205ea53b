/*
 * Compresses one source file into an Xceed zip archive and drives that step, followed by
 * encryption, for a queue of pending files. ProcessCompress drains a ConcurrentQueue and works out
 * each item's output paths from shared folder fields. It then calls BCCompress, removes temporary
 * sources, calls Encrypt and writes the size and status back into the lstcFile_List record with
 * the same EncryptedName. BCCompress either copies the file unchanged or builds an archive from
 * the instance's compression and encryption settings, then reopens the archive to check it and
 * retries up to three times. OnItemException and OnByteProgression pass library callbacks on to
 * ZipFileException, ZipProgressEvent and ZipFinished. OnSplitTimedEvent and GetSplitCounts turn
 * chunk files on disk into progress text in SplitProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Security;
using System.Data.SqlClient;
using System.Threading;
using System.Linq;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Data.Common;
using System.Security.AccessControl;

using Xceed.Zip;
using Xceed.Compression;
using Xceed.FileSystem;

using System.Timers;
namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Returns true only when output exists at compfilename: either a plain copy in
        /// encryption-only mode, or an archive that could be reopened after writing. It reads and
        /// writes several instance fields (originalFileSize, SplitProgress, strSplitSize,
        /// bpreservepath), so two calls running at once on the same ScanEngine share that state.
        /// </summary>
        public bool BCCompress(List<cFile_List> lst, string sourcefilename, string compfilename,
        bool IsOnlyEncryption, int EncryptMethod, int PatchType, string CompressedName, bool bSplit
        , long lngFileCount, string SplitTemp)
        {
            // Verbose tracing is on only when strNpLog holds one of these three values.
            // OnItemException uses the same test for its detail logs.
            if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
            {
                clsLog.WriteLog("BCCompress() Begin", 2, 2);
            }
            // intPhase records how far the current attempt got, so the outer catch can report it.
            // It is 1 once both DiskFile objects exist, 2 after the archive file is prepared, and
            // so on up to 6 just before the copy.
            int intPhase = 0;
            // The name as passed in is kept here because compfilename can gain a ".zip" suffix
            // further down, and the catalog update keys on the original file name.
            string orig_compFilePath = string.Empty;
            orig_compFilePath = compfilename;
            // SplitProgress is shared status text. It is cleared here and again in the finally
            // block of each attempt.
            SplitProgress = string.Empty;            
            bool bl_Return=false;
            // A split request ends here with false, before the source is checked or any output
            // file is created or removed.
            if (bSplit == true)
            {
                return false;
            }
            // In encryption-only mode the source is copied byte for byte to compfilename,
            // overwriting any existing file. The Encrypt call in ProcessCompress then works on
            // that copy. A copy failure is logged and gives false.
            if (IsOnlyEncryption == true)
            {
                try
                {
                    clsLog.WriteLog("BCCompress()  IsOnlyEncryption : Start", 3, 2);
                    File.Copy(sourcefilename, compfilename, true);
                    clsLog.WriteLog("BCCompress()  IsOnlyEncryption : End", 3, 2);
                    bl_Return = true;
                }
                catch (Exception ex)
                {
                    clsLog.WriteLog("Excp(BCCompress()), Ex: " + ex.Message.ToString(), 0, 1);
                    bl_Return = false;
                }
            }
            else
            {
                // intRes counts retries after a failed verification. Each pass of the loop is one
                // attempt, which ends with break, or with continue when the code tries again.
                int intRes = 0;
                while (true)
                {                    
                    // A fresh FileInfo is made on every attempt, so the length reflects the file
                    // as it is on disk at that moment.
                    System.IO.FileInfo fi = new System.IO.FileInfo(sourcefilename);
                    Int64 fi_length = 0;                    
                    try
                    {
                        // originalFileSize is shared state. It ends up as the source size, or as 0
                        // when the file is missing or its length cannot be read.
                        originalFileSize = 0;
                        if (fi.Exists)
                        {
                            fi_length = fi.Length;
                            originalFileSize = fi_length;
                        }
                    }
                    catch (Exception) { }
                    // A missing file, an unreadable length and an empty file all leave the length
                    // at 0. Each of these ends the call with false before any archive is touched.
                    if (fi_length == 0)
                    {
                        return false;
                    }
                    if (bSplit == true)
                    {
                        try
                        {
                            ini_Culture = new IniReadWrite(sCulturePath);

                            if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                            {
                                SplitProgress = "Compressing (" + FileSize(fi_length) + ") Please wait...";
                            }
                            else
                            {
                                if (sCulture != "English US")
                                {
                                    SplitProgress = ini_Culture.IniReadValue("frmZalroVel", "rbcompress_MSG1", "Compressing") + " (" + FileSize(fi_length) + ") " + ini_Culture.IniReadValue("frmZalroVel", "rbcompress_MSG2", "Please wait...");
                                }
                                else
                                {
                                    SplitProgress = "Compressing (" + FileSize(fi_length) + ") Please wait...";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            clsLog.WriteLog("(BCVssOpenFilesProcess64() - Culture_Settings: " + ex.Message, 0, 0);
                        }
                        compfilename = compfilename + ".zip";
                    }
                    try
                    {
                        // DiskFile objects only wrap the paths; nothing on disk changes until
                        // Create, Delete or CopyTo is called.
                        DiskFile zipFile = new DiskFile(compfilename);
                        DiskFile fileToCompress = new DiskFile(sourcefilename);
                        intPhase = 1;
                        if (!fileToCompress.Exists)
                        {
                            bl_Return = false;
                            break;
                        }

                        // An existing archive at compfilename is deleted and created again, so new
                        // entries never mix with old content. A failed create or delete ends the
                        // call with false. A failed re-create after a successful delete is only
                        // logged, and the attempt carries on.
                        if (!zipFile.Exists)
                        {
                            try
                            {
                                zipFile.Create();
                            }
                            catch (Exception expcF)
                            {
                                // When Multiprocessor is true these errors are not logged, and the
                                // caller sees only the false result.
                                if (Multiprocessor == false)
                                {
                                    clsLog.WriteLog("Compress: zipFile.Created-Error : " + expcF.InnerException.ToString(), 0, 2);
                                }
                                bl_Return = false;
                                break;
                            }
                        }
                        else
                        {
                            try
                            {
                                zipFile.Delete();
                            }
                            catch (Exception expcFD)
                            {
                                if (Multiprocessor == false)
                                {
                                    clsLog.WriteLog("Compress: zipFile.Deleted-Error : " + expcFD.InnerException.ToString(), 0, 2);
                                }
                                bl_Return = false;
                                break;
                            }
                            try
                            {
                                zipFile.Create();
                            }
                            catch (Exception ecF1)
                            {
                                if (Multiprocessor == false)
                                {
                                    clsLog.WriteLog("Compress: zipFile.Created-1-Error : " + ecF1.ToString(), 0, 2);
                                }
                            }
                        }

                        // From here on the archive file exists and is empty.
                        intPhase = 2;

                        // These defaults are set before any entry is added, so the file copied in
                        // below uses this compression level, method, password and strength.
                        ZipArchive zipArchive = new ZipArchive(zipFile);
                        // TempFolder is the scratch location the library uses while building the
                        // archive. Ordinary runs use TempPath; split runs use an SPT_Temp folder
                        // under SplitTemp.
                        DiskFolder TempUse = bSplit == true ? new DiskFolder(AppendBS(SplitTemp) + "SPT_Temp") : new DiskFolder(TempPath);
                        zipArchive.DefaultCompressionLevel = GetCompressionLevel();
                        zipArchive.DefaultCompressionMethod = CompMethod;

                        // The method is chosen from the field intEncryptMethod, not from the
                        // EncryptMethod argument. A value of 7 selects encMethod_Aes and any other
                        // value selects encmethod. The strength is set to 256 whichever method is
                        // picked.
                        if (intEncryptMethod == 7)
                        {
                            zipArchive.DefaultEncryptionMethod = encMethod_Aes;
                        }
                        else
                        {
                            zipArchive.DefaultEncryptionMethod = encmethod;
                        }
                        zipArchive.DefaultEncryptionPassword = UnsecureKey;
                        zipArchive.DefaultEncryptionStrength = 256;
                        zipArchive.TempFolder = TempUse;
                        // save mapping file
                        if (PatchType == 2)
                        {
                            // For PatchType 2 the archive comment stores strExtension, a backslash
                            // and CompressedName. For example, "Map" and "a.dat" give "Map\a.dat".
                            // For every other PatchType the comment is empty.
                            zipArchive.Comment = AppendBS(strExtension) + CompressedName;
                        }
                        else
                        {
                            zipArchive.Comment = "";
                        }

                        // strSplitSize is cleared on each attempt so that no value from an earlier
                        // run stays behind.
                        intPhase = 3;
                        strSplitSize = "";
                        if (bSplit == true)
                        {
                            zipArchive.SplitNameFormat = SplitNameFormat.ZipFirst;
                            int intTemp = 0;
                            if (int.TryParse(ChunkSize, out intTemp))
                            {
                                zipArchive.SplitSize = (long)intTemp * 1024 * 1024;
                            }
                            else
                            {
                                zipArchive.SplitSize = 1073741824;
                            }
                        }
                        if (bSplit == true)
                        {
                            bpreservepath = false;
                        }
                        else
                        {
                            // Plain archives keep the source's folder path inside the zip, so
                            // extraction can rebuild the directory layout.
                            bpreservepath = true;
                        }
                        ZippedFolder destinationFolderInTheZip = null;

                        if (bpreservepath)
                        {
                            intPhase = 4;
                            // The drive root is cut off the directory to get a path relative to
                            // the root. For "C:\Data\Sub\a.txt" the root is "C:\" (length 3) and
                            // the directory "C:\Data\Sub" becomes "Data\Sub". For "C:\a.txt" the
                            // directory "C:\" becomes empty and is replaced by "\", which means
                            // the archive root.
                            string driveroot = Path.GetPathRoot(sourcefilename);
                            string foldepath = Path.GetDirectoryName(sourcefilename);
                            foldepath = foldepath.Substring(driveroot.Length, foldepath.Length - driveroot.Length);
                            if (foldepath == string.Empty)
                            {
                                foldepath = "\\";
                            }

                            // GetFolder addresses that path inside the archive. The cast lets the
                            // copy below target it as a destination folder.
                            destinationFolderInTheZip = (ZippedFolder)zipArchive.GetFolder(foldepath);
                        }
                        else
                        {
                            intPhase = 5;
                            // Without path preservation the file goes straight into the archive
                            // root.
                            destinationFolderInTheZip = zipArchive;
                        }
                        intPhase = 6;

                        if (bSplit == true)
                        {
                            Split_timer = new System.Timers.Timer(500);
                            Split_timer.Enabled = true;
                            Split_timer.Elapsed += OnSplitTimedEvent; ;
                        }
                        // The actual compression and encryption happen in this call, which copies
                        // the source into the chosen folder of the archive. events is passed so
                        // the library can raise its item and progress callbacks during the copy,
                        // and the final true replaces an entry of the same name.
                        fileToCompress.CopyTo(events, null, destinationFolderInTheZip, true);

                        try
                        {
                            // Verification: opening compfilename again as a ZipArchive throws when
                            // the written file cannot be read as an archive. On the first three
                            // failures the code waits two minutes, deletes the output and starts
                            // over. That allows up to four attempts and six minutes of waiting in
                            // total; after the third retry fails, the error is logged and false is
                            // returned.
                            new ZipArchive(new DiskFile(compfilename));
                        }
                        catch (Exception ex1)
                        {
                            if (intRes < 3)
                            {
                                intRes++;
                                Thread.Sleep(120000);
                                if (System.IO.File.Exists(compfilename))
                                {
                                    System.IO.File.Delete(compfilename);
                                }
                                continue;
                            }
                            clsLog.WriteLog("Excp(BCCompress(zArch)) => Ex : " + ex1.Message, 0, 1);
                            bl_Return = false;
                            break;
                        }
                        try
                        {
                            // The StoreName key is the original output file name without its
                            // folder, taken from the value saved before any ".zip" suffix was
                            // added.
                            string origFile = FileNameOnly(orig_compFilePath);
                            string sSql = "";
                            if (bSplit == true)
                            {                               
                                long lngSplitcount = 0;

                                try
                                {
                                    //Check if there are any chunks
                                    DirectoryInfo di = new DirectoryInfo(SplitTemp);
                                    lngSplitcount = di.GetFiles().Length;
                    
                                    if(IsSQLTempDatabase)
                                    {
                                        sSql = "UPDATE [" + SqlTempTableName + "] SET [ProcessStage] = 1, [SplitCount] = " + lngSplitcount
                                    + " WHERE [StoreName] = N'" + origFile.Replace("'", "''") + "'";
                                    }
                                    else
                                    {
                                        if (IsOneLocation)
                                        {
                                            sSql = "UPDATE [Catalog] SET [ProcessStage] = 1, [SplitCount] = " + lngSplitcount
                                    + " WHERE [StoreName] = '" + origFile.Replace("'", "''") + "'";
                                        }
                                        else
                                        {
                                            sSql = "UPDATE [Catalog_Temp] SET [ProcessStage] = 1, [SplitCount] = " + lngSplitcount
                                    + " WHERE [StoreName] = '" + origFile.Replace("'", "''") + "'";
                                        }
                                    }
                                    
                                    Exec_Crudoperation_Tempdb(sSql);                                    
                                }
                                catch (Exception ex2)
                                {
                                    clsLog.WriteLog("Excp(BCCompress(lngCount)) => Ex : " + ex2.Message, 0, 2);                                    
                                    clsLog.WriteLog("Excp(BCCompress(lngCount)-1) => Splitcount : " + lngSplitcount, 0, 2);
                                }
                            }                            
                        }
                        catch (Exception ex3)
                        {
                            clsLog.WriteLog("Excp(BCCompress()-1) => Ex : " + ex3.Message, 0, 2);
                        }
                        // Reaching this point means the archive was written and reopened. Errors
                        // in the catalog update above are only logged and do not change the
                        // result.
                        bl_Return = true;
                        break;
                    }
                    catch (Exception excp)
                    {
                        // Exceptions whose message contains "could not be opened for reading" skip
                        // the phase log but still reach the inner-exception log when
                        // Multiprocessor is false.
                        if (!excp.Message.Contains("could not be opened for reading") && Multiprocessor == false)
                        {
                            clsLog.WriteLog("Error in BCCompress() in phase " + intPhase + ", excp = " + excp.Message, 0, 2);
                            clsLog.WriteLog("Invoke ZipFileException [BCCompress-2] for file: " + sourcefilename, 0, 2);
                        }
                        if (Multiprocessor == false)
                        {
                            clsLog.WriteLog("Error in BCCompress(), Innerexception: " + (excp.InnerException != null ? excp.InnerException.Message : ""), 0, 2);
                        }
                        // Any exception in an attempt, other than a failed verification, ends the
                        // loop with false. Only the verification step retries.
                        bl_Return = false;
                        break;
                    }
                    finally
                    {
                        // This runs on break and on continue alike, so SplitProgress is empty
                        // whenever an attempt ends.
                        SplitProgress = string.Empty;
                    }
                }
            }   
            return bl_Return;
        }

        /// <summary>
        /// Timer callback that estimates split progress from the chunk files in an SPT_Temp folder.
        /// Once at least three files exist, it takes the largest file length and gets the expected
        /// count from GetSplitCounts. If more files exist than that estimate, it stops Split_timer;
        /// otherwise it writes "n of m" text into SplitProgress. That text is read from the culture
        /// file unless sCulture is "English US" or no culture path is set. Every exception is
        /// swallowed, so a failed tick leaves the text as it was.
        /// </summary>
        private void OnSplitTimedEvent(Object source, ElapsedEventArgs e)
        {
            string strTemppath = "";
            try
            {
                DirectoryInfo di = new DirectoryInfo(AppendBS(strTemppath) + "SPT_Temp");
                if (di.Exists)
                {
                    FileInfo[] fi = di.GetFiles();
                    if (fi.Length >= 3)
                    {
                        // ChunkSize is in megabytes, so "100" gives 104857600 bytes. Non-numeric
                        // text throws here, and the outer catch ends the tick.
                        Int64 chunkSize = Convert.ToInt64(ChunkSize) * 1024 * 1024;
                        // Only the largest length is kept. GetFileLength gives 0 for a file that
                        // has disappeared since the listing, so a missing file cannot raise the
                        // maximum.
                        var largestFileLength = fi.Select(@file => new
                        {
                            file,
                            len = GetFileLength(@file)
                        }).Select(a => a.len).Max();
                        string sCount = GetSplitCounts(largestFileLength, chunkSize);
                        // For example, with an estimate of "3" and four files present, the timer
                        // stops; with three files the progress text reads "3 of 3".
                        if (fi.Length > Convert.ToInt64(sCount))
                        {
                            Split_timer.Stop();
                        }
                        else
                        {
                            try
                            {
                                ini_Culture = new IniReadWrite(sCulturePath);

                                if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                                {
                                    SplitProgress = "Currently Spliting File (" + fi.Length.ToString() + " of " + sCount.ToString() + ")";
                                }
                                else
                                {
                                    if (sCulture != "English US")
                                    {
                                        SplitProgress = ini_Culture.IniReadValue("frmZalroVel", "rbcompress_MSG3", "Currently Spliting File") + " (" + fi.Length.ToString() + " " + ini_Culture.IniReadValue("frmZalroVel", "rbcompress_MSG4", "of") + " " + sCount.ToString() + ")";
                                    }
                                    else
                                    {
                                        SplitProgress = "Currently Spliting File (" + fi.Length.ToString() + " of " + sCount.ToString() + ")";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                clsLog.WriteLog("(BCVssOpenFilesProcess64() - Culture_Settings: " + ex.Message, 0, 0);
                            }
                        }
                    }
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Works out an expected chunk count: size divided by chunk size, rounded to the nearest
        /// whole number, plus one, returned as text. Math.Round uses its default midpoint-to-even
        /// rule. So 250 MB over 100 MB chunks gives 2.5, which rounds to 2, giving "3"; 240 MB
        /// gives 2.4, also giving "3"; 260 MB gives 2.6, which rounds to 3, giving "4".
        /// </summary>
        private string GetSplitCounts(double lngCompressedsize, Int64 lngChunkSize)
        {
            string strCount = string.Empty;
            double iCount = 0;

            try
            {
                // The quotient goes through text and back with the current culture on both sides,
                // so the parse matches the format that ToString produced.
                strCount = (lngCompressedsize / lngChunkSize).ToString();
                if (double.TryParse(strCount, out iCount))
                {
                    iCount = Math.Round(iCount);
                    strCount = (Convert.ToInt64(iCount) + 1) + "";
                }
            }
            catch (Exception) { }
            return strCount;
        }

        /// <summary>
        /// Returns 0 only for FileNotFoundException; any other exception passes up to the caller's
        /// catch.
        /// </summary>
        private long GetFileLength(FileInfo fi)
        {
            try
            {
                return fi.Length;
            }
            catch (FileNotFoundException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Library callback for an item that failed during the copy. It logs the item's details,
        /// with the extra lines only under the verbose strNpLog values. It then reports the item's
        /// full hosted name, last-write time, error message and the shared FileCount through
        /// ZipFileException. Exceptions raised in here are logged and not passed back into the
        /// library.
        /// </summary>
        public void OnItemException(object sender, ItemExceptionEventArgs e)
        {
            string compfilename = "";
            try
            {
                if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                {
                    clsLog.WriteLog("OnitemException, HostedFullName: " + e.CurrentItem.HostedFullName.ToString(), 0, 2);
                    clsLog.WriteLog("OnitemException, compfilename: " + compfilename.ToString(), 0, 2);
                    clsLog.WriteLog("OnitemException, LastWriteDateTime: " + e.CurrentItem.LastWriteDateTime.ToString(), 0, 2);
                    clsLog.WriteLog("OnitemException, Exception.Message: " + e.Exception.Message.ToString(), 0, 2);
                    clsLog.WriteLog("OnitemException, lngFileCount: " + FileCount.ToString(), 0, 2);
                }
                // This line is logged whatever strNpLog holds, so every failed item leaves a
                // trace.
                clsLog.WriteLog("OnitemException, Invoke ZipFileException [OnitemException] for file: " + e.CurrentItem.HostedFullName.ToString(), 0, 2);                
                ZipFileException(e.CurrentItem.HostedFullName, Path.GetFileName(compfilename),
                    e.CurrentItem.LastWriteDateTime, e.Exception.Message, FileCount);
            }
            catch (Exception se)
            {
                clsLog.WriteLog("Error in OnitemException, excep: " + se.Message, 0, 2);
            }
        }
        /// <summary>
        /// Library progress callback. When zipprogressevent has a handler and the event names a
        /// current item, it forwards that file's processed and total byte counts to
        /// ZipProgressEvent. Once the file reaches 100 percent, it also calls ZipFinished with
        /// FileCount.
        /// </summary>
        public void OnByteProgression(object sender, ByteProgressionEventArgs e)
        {
            string strFileName = "";
            try
            {
                if (zipprogressevent != null && e.CurrentItem != null)
                {
                    // ZipProgressEvent failures are caught here on their own, so ZipFinished still
                    // runs for a file that reaches 100 percent.
                    try
                    {
                        if (zipprogressevent != null)
                        {
                            if (zipprogressevent != null)
                            {
                                ZipProgressEvent(e.CurrentItem.HostedFullName, e.CurrentFileBytes.Processed, e.CurrentFileBytes.Total);
                            }
                        }
                    }
                    catch (Exception ep)
                    {
                        clsLog.WriteLog("Exception in OnByteProgression-zipprogressevent, excep: " + ep.Message, 0, 2);
                    }

                    if (e.CurrentFileBytes.Percent == 100)
                    {
                        ZipFinished(e.CurrentItem.HostedFullName, e.CurrentFileBytes.Processed, e.CurrentFileBytes.Total, FileCount, strFileName);
                    }
                }
            }
            catch (Exception ep)
            {
                clsLog.WriteLog("Exception in OnByteProgression, excep: " + ep.Message, 0, 2);
            }
        }

        /// <summary>
        /// Takes items off the queue until it is empty. Each item is compressed with BCCompress,
        /// then encrypted into its cache folder, and the result is written back into lstcFile_List.
        /// The inner TryDequeue loop drains the queue, and the outer IsEmpty check runs that drain
        /// again if items arrived in between. Exceptions from one item are caught inside the loop,
        /// so the remaining items are still processed.
        /// </summary>
        public void ProcessCompress(System.Collections.Concurrent.ConcurrentQueue<StructCompressEncrypt> fileQueue)
        {
            try
            {
                while (!fileQueue.IsEmpty)
                {
                    StructCompressEncrypt filePath;
                    while (fileQueue.TryDequeue(out filePath))
                    {
                        string sourcefilename = "";
                        string compfilename = "";
                        bool IsOnlyEncryption = false;
                        int EncryptMethod = 0;
                        int PatchType = 0;
                        string CompressedName = "";
                        bool bSplit = false;
                        long FileCount = 0;
                        string SplitTemp = "";
                        string sSubFolder = "";
                        long OriginalSize = 0;
                        string sEncryptedEname = "";
                        try
                        {
                            clsLog.WriteLog("ProcessCompress() Filename: " + filePath.EncryptedName, 3, 2);

                            // The record for this item is found by EncryptedName. Its
                            // CompAndEncStatus and CompressesdBytes are updated at this index
                            // after compression and encryption.
                            int lstIndex = lstcFile_List.FindIndex(val => val.EncryptedName == filePath.EncryptedName);

                            clsLog.WriteLog("ProcessCompress() index: " + lstIndex, 3, 2);

                            sourcefilename = filePath.OriginalName;

                            clsLog.WriteLog("ProcessCompress() sourcefilename: " + sourcefilename, 3, 2);

                            IsOnlyEncryption = filePath.IsOnlyEncryption;

                            clsLog.WriteLog("ProcessCompress() IsOnlyEncryption: " + IsOnlyEncryption.ToString(), 3, 2);

                            EncryptMethod = filePath.EncryptMethod;

                            clsLog.WriteLog("ProcessCompress() EncryptMethod: " + EncryptMethod, 3, 2);
                            PatchType = filePath.PatchType;

                            clsLog.WriteLog("ProcessCompress() PatchType: " + PatchType, 3, 2);
                            CompressedName = filePath.CompressedName;

                            clsLog.WriteLog("ProcessCompress() CompressedName: " + CompressedName, 3, 2);

                            bSplit = filePath.Split;

                            clsLog.WriteLog("ProcessCompress() bSplit: " + bSplit.ToString(), 3, 2);

                            FileCount = filePath.FileCount;

                            clsLog.WriteLog("ProcessCompress() lngFileCount: " + FileCount, 3, 2);

                            sSubFolder = filePath.SubFolder;

                            clsLog.WriteLog("ProcessCompress() sSubFolder: " + sSubFolder, 3, 2);

                            // sSubFolderforCompress is a shared field that holds the subfolder of
                            // the item currently being processed.
                            sSubFolderforCompress = sSubFolder.ToString();

                            OriginalSize = filePath.OriginalSize;

                            clsLog.WriteLog("ProcessCompress() OriginalSize: " + OriginalSize, 3, 2);

                            //Line for Cloud to Disk
                            if (IsC2DTrans == true)
                            {
                                // Each transfer flag sets its own destination folder
                                // independently. Forward slashes are removed from the subfolder
                                // before it is added to the base path.
                                C2dDestinationFolder = AppendBS(TempPathLocation_C2D) + sSubFolder.Replace("/", "");
                                clsLog.WriteLog("ProcessCompress() C2dDestinationFolder: " + C2dDestinationFolder, 3, 2);
                            }

                            //Line for Preparation to Local
                            if (bIsLocalTrans == true)
                            {
                                LocalDestinationFolder = AppendBS(LocalPath) + sSubFolder.Replace("/", "");
                                clsLog.WriteLog("ProcessCompress() LocalDestinationFolder: " + LocalDestinationFolder, 3, 2);
                            }

                            //Line for Preparation to Cloud
                            if (bIsCloudTrans == true)
                            {
                                CloudDestinationFolder = AppendBS(CloudPath) + sSubFolder.Replace("/", "");
                                clsLog.WriteLog("ProcessCompress() CloudDestinationFolder: " + CloudDestinationFolder, 3, 2);
                            }

                            // If Only Encryoption
                            if (EncryptMethod == 10)
                            {
                                // For EncryptMethod 10 the archive is written straight into the
                                // folder returned by getDestinationPathOnlyCompression, which is
                                // created if missing. Other methods write into TempPath. When
                                // bSplit is set, compfilename stays empty.
                                string destinationfolder = getDestinationPathOnlyCompression(sSubFolder.Replace("/", ""));
                                
                                if (!Directory.Exists(destinationfolder))
                                {
                                    Directory.CreateDirectory(destinationfolder);
                                }
                                if (!bSplit)
                                {
                                    compfilename = AppendBS(destinationfolder) + CompressedName;
                                }
                            }
                            else if(!bSplit)
                            {
                                compfilename = AppendBS(TempPath) + CompressedName;
                            }

                            clsLog.WriteLog("ProcessCompress() DestCount: " + DestCount, 3, 2);
                            clsLog.WriteLog("ProcessCompress() compfilename: " + compfilename, 3, 2);
                            // The PREPARE line is logged only for items whose ProcessStage is not
                            // "1".
                            if (filePath.ProcessStage != "1")
                            {
                                clsLog.WriteLog("PREPARE    : " + filePath.FilenameForLog, 2, 1);
                            }

                            // The result of BCCompress decides the path taken: on success, source
                            // cleanup and encryption follow; on failure, the record is marked as
                            // failed.
                            if (BCCompress(lstcFile_List, sourcefilename, compfilename,
                                IsOnlyEncryption, EncryptMethod, PatchType, CompressedName, bSplit, FileCount, SplitTemp))
                            {
                                {
                                    try
                                    {
                                        // The source is deleted only for plugin entries, and never
                                        // when its path contains "\DrateRel\".
                                        if (!string.IsNullOrEmpty(filePath.PluginName) && System.IO.File.Exists(sourcefilename))
                                        {
                                            if (!sourcefilename.Contains("\\DrateRel\\"))
                                            {
                                                clsLog.WriteLog("Deleting compFile :" + sourcefilename, 0, 0);
                                                System.IO.File.Delete(sourcefilename);
                                            }                                                    
                                        }
                                    }
                                    catch (Exception exCompFile)
                                    {
                                        clsLog.WriteLog("Excp(DelCompFile) :" + exCompFile.Message.ToString() + "; Filename: " + sourcefilename, 0, 0);
                                    }

                                    // Sources with a LongPathID greater than zero are removed
                                    // after compression unless DrateRel is set. Any error during
                                    // that delete is ignored.
                                    try
                                    {
                                        // added code for tmp file delete from the long patg temp directory                                   
                                        if (filePath.LongPathID > 0 && !DrateRel)
                                        {
                                            if (System.IO.File.Exists(sourcefilename))
                                            {
                                                System.IO.File.Delete(sourcefilename);
                                            }
                                        }
                                    }
                                    catch (Exception ex1) { }

                                    clsLog.WriteLog("COMPRESSED : " + filePath.FilenameForLog, 2, 1);                                            
                                    // getDestinationPath gives the cache folder where Encrypt
                                    // writes its output. The folder is created if it is missing.
                                    string strCache = getDestinationPath(sSubFolder.Replace("/", ""));

                                    if (!Directory.Exists(strCache))
                                    {
                                        Directory.CreateDirectory(strCache);
                                    }

                                    clsLog.WriteLog("ProcessCompress() strCache: " + strCache, 3, 2);

                                    sEncryptedEname = AppendBS(strCache) + CompressedName;

                                    clsLog.WriteLog("ProcessCompress() sEncryptedEname: " + sEncryptedEname, 3, 2);

                                    // Encrypt reads the archive at compfilename and writes to
                                    // sEncryptedEname. A false return takes the branch that logs
                                    // ENCRYPTED (not for method 10), records the output size and
                                    // sets CompAndEncStatus to true. A true return marks the
                                    // record as failed.
                                    if (!Encrypt(compfilename, sEncryptedEname, "", EncryptMethod))
                                    {
                                        if (EncryptMethod != 10)
                                        {
                                            clsLog.WriteLog("ENCRYPTED  : " + filePath.FilenameForLog, 2, 1);
                                        }

                                        // The size and status are recorded only when the encrypted
                                        // file exists. Otherwise the record keeps whatever values
                                        // it had before.
                                        if (System.IO.File.Exists(sEncryptedEname))
                                        {
                                            System.IO.FileInfo fi = new System.IO.FileInfo(sEncryptedEname);
                                            lstcFile_List[lstIndex].CompressesdBytes = fi.Length;
                                            lstcFile_List[lstIndex].CompAndEncStatus = true;
                                        }

                                        try
                                        {
                                            // The intermediate archive is deleted unless the
                                            // method is 10 and either DestCount is 1 or
                                            // IsServerTrans is set. In those cases compfilename
                                            // was written straight into its destination folder.
                                            // Delete errors are ignored.
                                            if (!(EncryptMethod == 10 & DestCount == 1) && !(EncryptMethod == 10 & IsServerTrans) && System.IO.File.Exists(compfilename))
                                            {
                                                System.IO.File.Delete(compfilename);
                                            }
                                        }
                                        catch (Exception exDelCompZip) { }
                                    }
                                    else
                                    {
                                        lstcFile_List[lstIndex].CompAndEncStatus = false;
                                        clsLog.WriteLog("ProcessCompress() => Encryption Failed: " + sourcefilename, 3, 2);
                                    }
                                }                                        
                            }
                            else
                            {
                                // A compression failure skips encryption and marks the record's
                                // CompAndEncStatus false.
                                lstcFile_List[lstIndex].CompAndEncStatus = false;
                                clsLog.WriteLog("ProcessCompress() => Compress Failed: " + sourcefilename, 3, 2);
                            }
                        }
                        catch (Exception exf)
                        {
                            
                        }
                    }
                }
            }
            catch (Exception exec)
            {
               
            }
        }
    }
}
