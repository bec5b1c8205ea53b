/*
 * Downloads one file from a Graph drive into a local path and returns true only when the saved
 * file's length matches the remote size. The drive is the SharePoint site drive when
 * SHAREPOINT_SITE_ID is set, otherwise the ONEDRIVE_USER_ID user's drive. The item is first looked
 * up by path; on a not-found error the user's shared-with-me list is searched instead, and on
 * token expiry or timeouts GetAccessToken is called and the lookup restarts at Download_Start.
 * Items above 104857600 bytes are fetched in HTTP Range chunks from the item's download URL;
 * smaller ones are read whole through the Graph content request. Results are reported through the
 * shared fields ERROR_MESSAGE, ONEDRIVE_FILE_ID and FILE_INTEGRITY_VERIFIED and through WriteLog
 * entries tagged with processStep.
 */
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelraRix
{
    public partial class OneDriveCorporateApi
    {
        /// <summary>
        /// sourcePath is a folder path inside the drive and may be empty; saveAs is the local file
        /// to create or overwrite. On each path that reaches the size check, sourceFilesize is
        /// first replaced with a size read from the remote item or stream, so the caller's value is
        /// not what gets compared.
        /// </summary>
        async Task<bool> Method_CorporateApi_DownloadFileDynamicAndSaveAs(String sourcePath, String sourceFilename, String saveAs, long sourceFilesize = 0)
        {
            // Drive-relative path built from sourcePath and sourceFilename, used by the path
            // lookups and in the log lines.
            String sFilePath = "";
            // isErrorDownload is set by the failure branches and, once true, stops Verify_Download
            // from checking the file; isSuccessDownload is the return value and only becomes true
            // after that check passes.
            bool isErrorDownload = false;
            bool isSuccessDownload = false;
            // processStep records how far the method got and is only written into log lines, e.g.
            // "Excp(5.3) - 10 - ..." for a failure after the found item's id was stored.
            int processStep = 0;
            // Cleared first so a failed call leaves no item id from a previous download; it is set
            // again from the found item or the matching shared entry.
            ONEDRIVE_FILE_ID = "";
            String methodName = "DownloadItemAndSaveAs";
            // Receives the item's @microsoft.graph.downloadUrl value from AdditionalData for the
            // chunked routines; it is cast to String when each Range request is built.
            object url = null;

            try
            {
                // Example: sourcePath "Reports/Q1" and sourceFilename "sales.xlsx" give
                // "Reports/Q1/sales.xlsx"; an empty or null sourcePath gives just "sales.xlsx".
                // The lookups prefix "/" so the path is taken from the drive root.
                if (!string.IsNullOrEmpty(sourcePath))
                    sFilePath = sourcePath + "/" + sourceFilename;
                else
                    sFilePath = sourceFilename;

                processStep = 1;
                WriteLog("Filename: " + sourceFilename, 0, 0, methodName);
                WriteLog("START => File Path: " + sFilePath, 0, 0, methodName);

                try
                {
                    // The Graph client is built only when none exists yet. If that throws with an
                    // expired-token message, a token refresh runs and the method pauses 3 seconds;
                    // any other exception is only logged and the download is still attempted.
                    if (graphClient == null)
                        Validate_Account();
                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("access token has expired"))
                    {
                        WriteLog("P-" + processStep + " - Refresh access token...", 0, 0, methodName);
                        GetAccessToken(this.AccessToken);
                        Thread.Sleep(3000);
                    }
                    else
                        WriteLog("Excp(VA) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);
                }

                processStep = 2;
                DriveItem driveItem = null;
                Stream downLoadStream = null;
                // Declared before the Download_Start label, so the jumps back to that label do not
                // reset the timeout count or the other locals.
                int timeoutRetryCount = 0;

            // Restart point for the item lookup, jumped back to after timeouts and after token
            // refreshes in the shared-items and error branches, so everything from here repeats
            // with the new token.
            Download_Start:
                try
                {
                    // A non-empty SHAREPOINT_SITE_ID selects the site's default drive; otherwise
                    // the user's drive is used. The item's metadata (Id, Size, AdditionalData)
                    // drives the rest of the method.
                    if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                    {
                        driveItem = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath(@"/" + sFilePath).Request().GetAsync();
                    }
                    else
                    {
                        driveItem = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath(@"/" + sFilePath).Request().GetAsync();
                    }
                }
                catch (Exception ex)
                {
                    processStep = 3;

                    if (!string.IsNullOrEmpty(ex.Message.ToString()))
                    {
                        // Timeouts refresh the token, wait 3 seconds and restart. The
                        // post-increment test allows two restarts: counts 0 and 1 pass, and a
                        // third timeout (count 2) falls through to the checks below.
                        if (ex.Message.ToString().ToLower().Contains("The request timed out".ToLower()) && timeoutRetryCount++ < 2)
                        {
                            WriteLog("P-" + processStep + " - Refreshing access token for The request timed out...", 0, 0, methodName);
                            GetAccessToken(this.AccessToken);
                            Thread.Sleep(3000);
                            goto Download_Start;
                        }
                    }

                    if (!string.IsNullOrEmpty(ex.Message.ToString()))
                    {
                        // if error code == ResourceNotFound, query again your shared files and get the remote item id
                        if (ex.Message.ToString().Contains("Code: ResourceNotFound") || ex.Message.ToString().Contains("Message: User not found") || ex.Message.ToString().Contains("Code: itemNotFound"))
                        {
                            // Not-found errors fall back to searching items shared with the user.
                            // A successful copy here jumps straight to Verify_Download; otherwise
                            // driveItem stays null and the method returns false at the check after
                            // this block.
                            processStep = 4;
                            // loopcount limits retries of the shared-item stream copy; it is not
                            // reset between drives, so the two retries are shared across all
                            // drives tried.
                            int loopcount = 0;
                            bool isDownloaded = false;
                            Int64 fromSharedFiles = 0;

                            WriteLog("check file in shared items...", 0, 0, methodName);

                            try
                            {
                                // The shared list is requested from the ONEDRIVE_USER_ID user's
                                // drive even when a SharePoint site was used for the first lookup,
                                // and only the page returned by this single request is searched.
                                IDriveSharedWithMeCollectionPage sharedItem = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();
                                processStep = 5;

                                if (sharedItem != null)
                                {
                                    WriteLog("itemShared.Count - " + sharedItem.Count, 0, 0, methodName);

                                    // With a folder path, the file is looked up by that path in
                                    // each drive the shared entries point to; with no folder path,
                                    // the shared entries themselves are matched by name.
                                    if (!string.IsNullOrEmpty(sourcePath))
                                    {
                                        // Takes entries whose File property is null and collects
                                        // the DriveId of their remote parent; Distinct drops
                                        // duplicates so each drive is queried once.
                                        List<String> lstDriveIDs = sharedItem.Where(c => c.File == null).Select(x => x.RemoteItem.ParentReference.DriveId).Distinct().ToList();

                                        WriteLog("lstDriveIDs.Count - " + lstDriveIDs.Count, 0, 0, methodName);
                                        processStep = 6;

                                        if (lstDriveIDs != null)
                                        {
                                            foreach (string driveID in lstDriveIDs)
                                            {
                                                String recoveredItemPath = "";

                                                try
                                                {
                                                    // The item id is fetched separately so it can be
                                                    // stored as ONEDRIVE_FILE_ID after a successful
                                                    // copy; if this fails it is only logged, the content
                                                    // request below is still tried, and the stored id
                                                    // stays empty.
                                                    DriveItem fileItem = await graphClient.Users[ONEDRIVE_USER_ID].Drives[driveID].Root.ItemWithPath(@"/" + sFilePath).Request().GetAsync();

                                                    recoveredItemPath = fileItem.Id;
                                                }
                                                catch (Exception exFileId)
                                                {
                                                    WriteLog("Excp(FileID) - " + exFileId.Message.ToString(), 0, 0, methodName);
                                                }

                                                try
                                                {
                                                    // Requests the content by the same path in this
                                                    // drive. An exception from this request is swallowed
                                                    // by the empty catch after this block, and the next
                                                    // drive is tried.
                                                    downLoadStream = await graphClient.Users[ONEDRIVE_USER_ID].Drives[driveID].Root.ItemWithPath(@"/" + sFilePath).Content.Request().GetAsync();
                                                    processStep = 7;

                                                    if (downLoadStream != null)
                                                    {
                                                    // Retry point for the copy; the stream obtained
                                                    // above is reused, not requested again, on each
                                                    // retry.
                                                    Shared_Download_Retry:
                                                        try
                                                        {
                                                            // The stream length becomes the size Verify_Download
                                                            // compares against.
                                                            sourceFilesize = (Int32)downLoadStream.Length;

                                                            // FileMode.Create truncates any existing saveAs
                                                            // file. The whole content is read into one array
                                                            // sized to the stream length and then written in a
                                                            // single call.
                                                            using (FileStream fs = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                            {
                                                                byte[] dRetVal = new byte[downLoadStream.Length];
                                                                downLoadStream.Read(dRetVal, 0, (Int32)downLoadStream.Length);

                                                                fs.Write(dRetVal, 0, dRetVal.Length);
                                                                downLoadStream.Close();
                                                                dRetVal = null;
                                                            }

                                                            // After a successful copy the recovered id is
                                                            // published and control leaves the drive loop for
                                                            // Verify_Download.
                                                            isDownloaded = true;
                                                            ONEDRIVE_FILE_ID = recoveredItemPath;
                                                            goto Verify_Download;
                                                        }
                                                        catch (Exception exDownload)
                                                        {
                                                            // These three messages count as transient and are
                                                            // retried after a 2-second pause while loopcount is
                                                            // 0 or 1. Other errors are checked for token expiry,
                                                            // which restarts from Download_Start; anything else
                                                            // marks failure and the loop goes on to the next
                                                            // drive.
                                                            if (exDownload.Message.Contains("Error while copying content to a stream") || exDownload.Message.Contains("A task was canceled") || exDownload.Message.Contains("System.OutOfMemoryException"))
                                                            {
                                                                WriteLog("Excp(F) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);

                                                                if (loopcount < 2)
                                                                {
                                                                    loopcount = loopcount + 1;
                                                                    Thread.Sleep(2000);

                                                                    WriteLog("Retry download - " + sFilePath, 0, 0, methodName);

                                                                    goto Shared_Download_Retry;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (exDownload.Message.ToString().ToLower().Contains("access token has expired"))
                                                                {
                                                                    WriteLog("P-" + processStep + " - Refresh access token...", 0, 0, methodName);
                                                                    GetAccessToken(this.AccessToken);
                                                                    Thread.Sleep(3000);

                                                                    goto Download_Start;
                                                                }

                                                                isErrorDownload = true;
                                                                ERROR_MESSAGE = exDownload.Message.ToString();
                                                                WriteLog("Excp(1.1) - " + processStep + " - " + exDownload.Message.ToString(), 0, 0, methodName);
                                                            }
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }

                                            // Reached when the loop ends without a successful
                                            // copy; ERROR_MESSAGE is overwritten with the
                                            // not-found text even if a drive set a different
                                            // message above.
                                            if (isDownloaded == false)
                                            {
                                                isErrorDownload = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, methodName);
                                            }
                                        }
                                        else
                                        {
                                            isErrorDownload = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, methodName);
                                        }

                                        lstDriveIDs = null;
                                    }
                                    else
                                    {
                                        processStep = 8;
                                        // Takes the first shared entry whose remote item name
                                        // equals sourceFilename by exact, case-sensitive string
                                        // comparison; if several entries share the name, only the
                                        // first is used.
                                        DriveItem sharedFile = sharedItem.Where(c => c.RemoteItem.Name == sourceFilename).FirstOrDefault();

                                        if (sharedFile != null)
                                        {
                                            // The shared entry's own Id is stored, and it is also
                                            // the item id used by the whole-file request below.
                                            ONEDRIVE_FILE_ID = sharedFile.Id;

                                            try
                                            {
                                                // The shared entry's Size chooses between chunked
                                                // and whole-file download and becomes the expected
                                                // size for verification.
                                                fromSharedFiles = sharedFile.Size.Value;
                                                sourceFilesize = fromSharedFiles;

                                                // 104857600 bytes is 100 MiB; larger files take a
                                                // chunked routine that follows the same steps as the
                                                // main one further down.
                                                if (sharedFile.Size.Value > 104857600)
                                                {
                                                    WriteLog("File downloading using chunk routine(N). file name: " + sFilePath + ", file size: " + sharedFile.Size.Value, 0, 0, methodName);

                                                    String localPath = saveAs;

                                                    sharedFile.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out url);

                                                    // OneDriveDownloadChunckSize is in MiB; a zero
                                                    // setting is replaced by 5 and written back to the
                                                    // field, so later calls also see 5. Example: 5 gives
                                                    // 5 * 1024 * 1024 = 5242880 bytes.
                                                    if (OneDriveDownloadChunckSize == 0)
                                                        OneDriveDownloadChunckSize = 5;

                                                    long downloadChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;

                                                    // ONEDRIVE_WRITE_FILE_OVERRIDE replaces the
                                                    // configured size with a fixed 32768000 bytes.
                                                    if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                        downloadChunkSize = 32768000;

                                                    WriteLog("File downloading chunk size: " + downloadChunkSize, 0, 0, methodName);

                                                    try
                                                    {
                                                        // Example with a 116391936-byte file and
                                                        // 5242880-byte chunks: the quotient gives 22 and the
                                                        // remainder is 1048576, so numOfChunks becomes 23
                                                        // and the last chunk is 1048576 bytes long.
                                                        int numOfChunks = Convert.ToInt32(fromSharedFiles / downloadChunkSize);
                                                        long lastChunkSize = downloadChunkSize;
                                                        long chunkOffset = 0;
                                                        long chunkOffsetTo = 0;
                                                        long chunkOffsetFrom = 0;
                                                        // isRetry tells the next attempt to resend the range
                                                        // already computed instead of taking a new one.
                                                        bool isRetry = false;

                                                        var hasLastChunkRemainder = Convert.ToInt32(fromSharedFiles % downloadChunkSize);
                                                        if (hasLastChunkRemainder > 0)
                                                            numOfChunks++;

                                                        WriteLog("Total chunks: " + numOfChunks, 0, 0, methodName);
                                                        processStep = 11;

                                                        try
                                                        {
                                                            // File.Create creates or truncates saveAs; each
                                                            // chunk is appended through this one stream in loop
                                                            // order, so the local file grows chunk by chunk.
                                                            using (FileStream fs = System.IO.File.Create(localPath))
                                                            {
                                                                for (int currentChunk = 0; currentChunk < numOfChunks; currentChunk++)
                                                                {
                                                                    try
                                                                    {
                                                                        // Sets the process-wide ServicePointManager protocol
                                                                        // flags before each chunk; a failure to set them is
                                                                        // ignored.
                                                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }
                                                                    WriteLog("Current chunk: " + currentChunk + "(of)" + numOfChunks, 0, 0, methodName);
                                                                    int chunkRetryCount = 0;

                                                                Chunk_Retry_Shared:
                                                                    try
                                                                    {
                                                                        // adjust chunk size on last chunk
                                                                        if (currentChunk == numOfChunks - 1 && hasLastChunkRemainder > 0)
                                                                        {
                                                                            // Only on the last chunk does lastChunkSize shrink
                                                                            // to the remainder; before that it equals
                                                                            // downloadChunkSize, and both the requested range
                                                                            // and the buffer size follow it.
                                                                            lastChunkSize = hasLastChunkRemainder;
                                                                        }

                                                                        // chunkOffsetTo holds the range start and
                                                                        // chunkOffsetFrom the inclusive end. In the
                                                                        // 116391936-byte example the last chunk starts at 22
                                                                        // * 5242880 = 115343360 and ends at 115343360 +
                                                                        // 1048576 - 1 = 116391935.
                                                                        if (isRetry == false)
                                                                        {
                                                                            // another range of file bytes
                                                                            chunkOffsetTo = chunkOffset;
                                                                            chunkOffsetFrom = (lastChunkSize + chunkOffset) - 1;
                                                                        }
                                                                        else
                                                                        {
                                                                            // A retry keeps the previous start and end, clears
                                                                            // the flag and waits 2 seconds before resending.
                                                                            isRetry = false;
                                                                            Thread.Sleep(2000);
                                                                        }

                                                                        // A new HttpClient is created for each attempt. The
                                                                        // request goes straight to the download URL and
                                                                        // carries only a Range header, no Graph
                                                                        // authorization header.
                                                                        HttpClient client = new HttpClient();

                                                                        WriteLog("Current chunk RangeFrom: " + chunkOffsetTo, 0, 0, methodName);
                                                                        WriteLog("Current chunk RangeTo: " + chunkOffsetFrom, 0, 0, methodName);

                                                                        HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, (String)url);
                                                                        // RangeHeaderValue takes an inclusive from/to pair,
                                                                        // which is why the end was computed with minus one.
                                                                        httpRequest.Headers.Range = new RangeHeaderValue(chunkOffsetTo, chunkOffsetFrom);

                                                                        HttpResponseMessage response = await client.SendAsync(httpRequest);

                                                                        using (Stream fileStrm = await response.Content.ReadAsStreamAsync())
                                                                        {
                                                                            // The buffer is sized to the current chunk. Read may
                                                                            // return fewer bytes, so the loop keeps reading
                                                                            // until Read returns 0 and writes only readStatus
                                                                            // bytes each time.
                                                                            byte[] buffer = new byte[lastChunkSize];
                                                                            int readStatus = 0;

                                                                            do
                                                                            {
                                                                                try
                                                                                {
                                                                                    readStatus = fileStrm.Read(buffer, 0, buffer.Length);
                                                                                    if (readStatus > 0)
                                                                                    {
                                                                                        //write the content with a specific length
                                                                                        if (ONEDRIVE_WRITE_FILE_OVERRIDE == true)
                                                                                            fs.Write(buffer, 0, readStatus);
                                                                                        else
                                                                                            fs.Write(buffer, 0, readStatus);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // When Read returns 0 the chunk's body is exhausted;
                                                                                        // the response and stream are disposed here, and any
                                                                                        // error from that cleanup is ignored.
                                                                                        try
                                                                                        {
                                                                                            response.Dispose();
                                                                                            fileStrm.Flush();
                                                                                            fileStrm.Dispose();
                                                                                            fileStrm.Close();
                                                                                            buffer = null;
                                                                                        }
                                                                                        catch (Exception) { }
                                                                                    }
                                                                                }
                                                                                catch (Exception exRead)
                                                                                {
                                                                                    // A read error marks the whole download failed and
                                                                                    // stores the message, so Verify_Download will skip
                                                                                    // the size check.
                                                                                    WriteLog("Excp(1.2) - " + processStep + " - " + exRead.Message.ToString(), 0, 0, methodName);

                                                                                    isErrorDownload = true;
                                                                                    ERROR_MESSAGE = exRead.Message.ToString();
                                                                                }
                                                                            } while (readStatus > 0);
                                                                        }

                                                                        // chunkOffset advances by the length of the chunk
                                                                        // just read, and only when the chunk's try block
                                                                        // completes without throwing.
                                                                        chunkOffset += lastChunkSize;
                                                                    }
                                                                    catch (Exception exChunk)
                                                                    {
                                                                        // Only these transient messages repeat the chunk, at
                                                                        // most twice.
                                                                        // Any other error marks failure and moves on to the
                                                                        // next chunk.
                                                                        if ((exChunk.Message.Contains("Error while copying content to a stream") || exChunk.Message.Contains("A task was canceled") || exChunk.Message.Contains("System.OutOfMemoryException")) && chunkRetryCount++ < 2)
                                                                        {
                                                                            WriteLog("Excp(2.1) - " + processStep + " - " + exChunk.Message.ToString(), 0, 0, methodName);

                                                                            isRetry = true;

                                                                            goto Chunk_Retry_Shared;
                                                                        }
                                                                        else
                                                                        {
                                                                            isErrorDownload = true;
                                                                            ERROR_MESSAGE = exChunk.Message.ToString();
                                                                            WriteLog("Excp(3.1) - " + processStep + " - " + exChunk.Message.ToString(), 0, 0, methodName);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exFile)
                                                        {
                                                            // An error creating or writing the local file ends
                                                            // the chunk loop; it is logged, but ERROR_MESSAGE is
                                                            // left unchanged.
                                                            isErrorDownload = true;
                                                            WriteLog("Excp(4.1) - " + processStep + " - " + exFile.Message.ToString(), 0, 0, methodName);
                                                        }
                                                    }
                                                    catch (Exception exChunks)
                                                    {
                                                        isErrorDownload = true;
                                                        WriteLog("Excp(5.1) - " + processStep + " - " + exChunks.Message.ToString(), 0, 0, methodName);
                                                    }

                                                    // isDownloaded is set even if some chunks failed;
                                                    // whether the result counts as success is still
                                                    // decided by isErrorDownload at Verify_Download.
                                                    isDownloaded = true;
                                                    goto Verify_Download;
                                                }
                                                else
                                                {
                                                    WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + sharedFile.Size.Value, 0, 0, methodName);
                                                    // At or below the threshold the content is requested
                                                    // by item id inside the shared entry's remote parent
                                                    // drive rather than by path.
                                                    downLoadStream = await graphClient.Users[ONEDRIVE_USER_ID].Drives[sharedFile.RemoteItem.ParentReference.DriveId].Items[sharedFile.Id].Content.Request().GetAsync();

                                                    if (downLoadStream != null)
                                                    {
                                                    // Same copy and retry handling as the path-based
                                                    // shared download: the stream is kept across
                                                    // retries, the three transient messages retry up to
                                                    // twice, and an expired token restarts from
                                                    // Download_Start.
                                                    Shared_File_Retry:
                                                        try
                                                        {
                                                            // The stream length replaces the shared entry's size
                                                            // as the expected size.
                                                            sourceFilesize = (Int32)downLoadStream.Length;

                                                            using (FileStream fs = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                            {
                                                                byte[] dRetVal = new byte[downLoadStream.Length];
                                                                downLoadStream.Read(dRetVal, 0, (Int32)downLoadStream.Length);

                                                                fs.Write(dRetVal, 0, dRetVal.Length);
                                                                downLoadStream.Close();
                                                                dRetVal = null;
                                                            }

                                                            isDownloaded = true;
                                                            goto Verify_Download;
                                                        }
                                                        catch (Exception exDownload)
                                                        {
                                                            if (exDownload.Message.Contains("Error while copying content to a stream") || exDownload.Message.Contains("A task was canceled") || exDownload.Message.Contains("System.OutOfMemoryException"))
                                                            {
                                                                WriteLog("Excp(F) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);

                                                                if (loopcount < 2)
                                                                {
                                                                    loopcount = loopcount + 1;
                                                                    Thread.Sleep(2000);

                                                                    WriteLog("Retry download - " + sFilePath, 0, 0, methodName);

                                                                    goto Shared_File_Retry;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (exDownload.Message.ToString().ToLower().Contains("access token has expired"))
                                                                {
                                                                    WriteLog("P-" + processStep + " - Refresh access token...", 0, 0, methodName);
                                                                    GetAccessToken(this.AccessToken);
                                                                    Thread.Sleep(3000);

                                                                    goto Download_Start;
                                                                }

                                                                isErrorDownload = true;
                                                                ERROR_MESSAGE = exDownload.Message.ToString();
                                                                WriteLog("Excp(2.2) - " + processStep + " - " + exDownload.Message.ToString(), 0, 0, methodName);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }

                                            // Any exception in the shared-file block is swallowed
                                            // by the empty catch above, so those failures reach
                                            // this point with isDownloaded false and are reported
                                            // as not found.
                                            if (isDownloaded == false)
                                            {
                                                isErrorDownload = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, methodName);
                                            }
                                        }
                                        else
                                        {
                                            // No shared entry had a remote item named
                                            // sourceFilename.
                                            isErrorDownload = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, methodName);
                                        }
                                    }
                                }
                                else
                                {
                                    // A null result from the shared request is reported as having
                                    // no shared items.
                                    isErrorDownload = true;
                                    ERROR_MESSAGE = "No shared items found.";
                                    WriteLog("No shared items found.", 0, 0, methodName);
                                }

                                sharedItem = null;
                            }
                            catch (Exception exShared)
                            {
                                // Not-found errors from the shared search are only logged:
                                // isErrorDownload stays false, and the method returns false at the
                                // driveItem null check below. The "ItemNotFound" test is
                                // case-sensitive.
                                if (exShared.Message.ToString().Contains("Code: ResourceNotFound") || exShared.Message.ToString().Contains("Message: User not found"))
                                {
                                    WriteLog("Excp(Resource/User Not Found) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);
                                }
                                else if (exShared.Message.ToString().Contains("ItemNotFound"))
                                {
                                    WriteLog("Excp(ItemNotFound) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);
                                }
                                else
                                {
                                    // An expired token refreshes and restarts the lookup; any
                                    // other message is recorded as the error.
                                    if (exShared.Message.ToString().ToLower().Contains("access token has expired"))
                                    {
                                        WriteLog("P-" + processStep + " - Refresh access token...", 0, 0, methodName);
                                        GetAccessToken(this.AccessToken);
                                        Thread.Sleep(3000);

                                        goto Download_Start;
                                    }

                                    isErrorDownload = true;
                                    ERROR_MESSAGE = exShared.Message.ToString();
                                    WriteLog("Excp(3.2) - " + processStep + " - " + exShared.Message.ToString(), 0, 0, methodName);
                                }
                            }
                        }
                        else
                        {
                            // Errors that are neither handled timeouts nor not-found codes: an
                            // expired token refreshes and restarts from Download_Start, others are
                            // recorded and logged.
                            if (ex.Message.ToString().ToLower().Contains("access token has expired"))
                            {
                                WriteLog("P-" + processStep + " - Refresh access token...", 0, 0, methodName);
                                GetAccessToken(this.AccessToken);
                                Thread.Sleep(3000);

                                goto Download_Start;
                            }

                            isErrorDownload = true;
                            ERROR_MESSAGE = ex.Message.ToString();
                            WriteLog("Excp(4.2) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);

                            IDriveSharedWithMeCollectionPage sharedItems = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();
                        }
                    }
                }

                processStep = 9;

                // Each shared-items outcome that did not jump to Verify_Download leaves driveItem
                // null, so the method returns false here without reaching verification or the END
                // log line.
                if (driveItem == null)
                    return false;

                // From here on the path lookup succeeded; its Id is published, and its Size
                // becomes the expected size for verification.
                ONEDRIVE_FILE_ID = driveItem.Id;
                processStep = 10;

                long remoteFileSize = driveItem.Size.Value;
                sourceFilesize = remoteFileSize;

                // Same 104857600-byte threshold as the shared routine: larger items are downloaded
                // in Range chunks from the downloadUrl in AdditionalData, others through the Graph
                // content request.
                if (driveItem.Size.Value > 104857600)
                {
                    WriteLog("File downloading using chunk routine. file name: " + sFilePath + ", file size: " + driveItem.Size.Value, 0, 0, methodName);

                    String localPath = saveAs;

                    // The URL is read once, before the loop, and reused for every chunk request
                    // and retry.
                    driveItem.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out url);

                    if (OneDriveDownloadChunckSize == 0)
                        OneDriveDownloadChunckSize = 5;

                    long downloadChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;

                    if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                        downloadChunkSize = 32768000;

                    WriteLog("File downloading chunk size: " + downloadChunkSize, 0, 0, methodName);

                    try
                    {
                        // Example with 5 MiB chunks: a 115343360-byte file divides exactly into 22
                        // chunks with remainder 0, so no extra chunk is added and every range is
                        // 5242880 bytes, the last spanning 110100480 to 115343359.
                        int numOfChunks = Convert.ToInt32(remoteFileSize / downloadChunkSize);
                        long lastChunkSize = downloadChunkSize;
                        long chunkOffset = 0;
                        long chunkOffsetTo = 0;
                        long chunkOffsetFrom = 0;
                        bool isRetry = false;

                        var hasLastChunkRemainder = Convert.ToInt32(remoteFileSize % downloadChunkSize);
                        if (hasLastChunkRemainder > 0)
                            numOfChunks++;

                        WriteLog("Total chunks: " + numOfChunks, 0, 0, methodName);
                        processStep = 11;

                        try
                        {
                            using (FileStream fs = System.IO.File.Create(localPath))
                            {
                                // One pass per chunk in ascending order; each chunk's bytes are
                                // appended to fs as soon as they are read.
                                for (int currentChunk = 0; currentChunk < numOfChunks; currentChunk++)
                                {
                                    try
                                    {
                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    WriteLog("Current chunk: " + currentChunk + "(of)" + numOfChunks, 0, 0, methodName);
                                    // chunkRetryCount is reset for each chunk, so each chunk gets
                                    // its own two transient retries.
                                    int chunkRetryCount = 0;

                                Chunk_Retry:
                                    try
                                    {
                                        // adjust chunk size on last chunk
                                        if (currentChunk == numOfChunks - 1 && hasLastChunkRemainder > 0)
                                        {
                                            // With an exact multiple such as the 115343360-byte
                                            // example, hasLastChunkRemainder is 0 and
                                            // lastChunkSize never shrinks.
                                            lastChunkSize = hasLastChunkRemainder;
                                        }

                                        if (isRetry == false)
                                        {
                                            // another range of file bytes
                                            chunkOffsetTo = chunkOffset;
                                            // Example: chunk 3 of 5242880-byte chunks starts at
                                            // 15728640 and ends at 15728640 + 5242880 - 1 =
                                            // 20971519.
                                            chunkOffsetFrom = (lastChunkSize + chunkOffset) - 1;
                                        }
                                        else
                                        {
                                            isRetry = false;
                                            Thread.Sleep(2000);
                                        }

                                        // Each attempt uses its own HttpClient; the Range header
                                        // alone selects which bytes of the file come back.
                                        HttpClient client = new HttpClient();

                                        WriteLog("Current chunk RangeFrom: " + chunkOffsetTo, 0, 0, methodName);
                                        WriteLog("Current chunk RangeTo: " + chunkOffsetFrom, 0, 0, methodName);

                                        HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, (String)url);
                                        httpRequest.Headers.Range = new RangeHeaderValue(chunkOffsetTo, chunkOffsetFrom);

                                        HttpResponseMessage response = await client.SendAsync(httpRequest);

                                        using (Stream fileStrm = await response.Content.ReadAsStreamAsync())
                                        {
                                            // One chunk-sized buffer; the inner loop copies until
                                            // Read returns 0.
                                            byte[] buffer = new byte[lastChunkSize];
                                            int readStatus = 0;

                                            do
                                            {
                                                try
                                                {
                                                    readStatus = fileStrm.Read(buffer, 0, buffer.Length);
                                                    if (readStatus > 0)
                                                    {
                                                        //write the content with a specific length
                                                        if (ONEDRIVE_WRITE_FILE_OVERRIDE == true)
                                                            fs.Write(buffer, 0, readStatus);
                                                        else
                                                            fs.Write(buffer, 0, readStatus);
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            // The response and stream are disposed once the body
                                                            // is exhausted; cleanup errors are ignored.
                                                            response.Dispose();
                                                            fileStrm.Flush();
                                                            fileStrm.Dispose();
                                                            fileStrm.Close();
                                                            buffer = null;
                                                        }
                                                        catch (Exception) { }
                                                    }
                                                }
                                                catch (Exception exRead)
                                                {
                                                    // A read error is not retried the way transient
                                                    // chunk errors are: it marks failure, stores the
                                                    // message, and sets readStatus to 0 to leave the
                                                    // read loop.
                                                    WriteLog("Excp(1.3) - " + processStep + " - " + exRead.Message.ToString(), 0, 0, methodName);

                                                    isErrorDownload = true;
                                                    ERROR_MESSAGE = exRead.Message.ToString();
                                                    readStatus = 0;
                                                }
                                            } while (readStatus > 0);
                                        }

                                        // The offset moves only after the chunk's body was fully
                                        // read, so a retry requests the same range again.
                                        chunkOffset += lastChunkSize;
                                    }
                                    catch (Exception exChunk)
                                    {
                                        // Transient messages resend this chunk, at most twice. Other errors are
                                        // recorded and the loop continues.
                                        if ((exChunk.Message.Contains("Error while copying content to a stream") || exChunk.Message.Contains("A task was canceled") || exChunk.Message.Contains("System.OutOfMemoryException")) && chunkRetryCount++ < 2)
                                        {
                                            WriteLog("Excp(2.3) - " + processStep + " - " + exChunk.Message.ToString(), 0, 0, methodName);

                                            // isRetry makes the next pass keep the current range
                                            // and pause 2 seconds before resending.
                                            isRetry = true;
                                            goto Chunk_Retry;
                                        }
                                        else
                                        {
                                            isErrorDownload = true;
                                            ERROR_MESSAGE = exChunk.Message.ToString();
                                            WriteLog("Excp(3.3) - " + processStep + " - " + exChunk.Message.ToString(), 0, 0, methodName);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exFile)
                        {
                            // Errors opening or writing the local file end the loop and are logged
                            // without setting ERROR_MESSAGE.
                            isErrorDownload = true;
                            WriteLog("Excp(4.3) - " + processStep + " - " + exFile.Message.ToString(), 0, 0, methodName);
                        }
                    }
                    catch (Exception exChunks)
                    {
                        // Catches errors from the chunk-count arithmetic, such as an
                        // OverflowException from Convert.ToInt32.
                        isErrorDownload = true;
                        WriteLog("Excp(5.2) - " + processStep + " - " + exChunks.Message.ToString(), 0, 0, methodName);
                    }
                }
                else
                {
                    try
                    {
                        // Same process-wide protocol setting as in the chunk loops, applied once
                        // before the whole-file download.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    }
                    catch (Exception)
                    {
                    }

                    processStep = 12;
                    // normalRetryCount is shared by both catch blocks below, so transient failures
                    // from fetching and from writing together get at most two retries.
                    int normalRetryCount = 0;
                    WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + driveItem.Size.Value, 0, 0, methodName);

                // Each retry requests the content stream again from the start.
                Normal_Download_Retry:
                    try
                    {
                        downLoadStream = null;

                        // Chooses the drive the same way as the first lookup and fetches the
                        // content by the same path.
                        if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                        {
                            downLoadStream = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath(@"/" + sFilePath).Content.Request().GetAsync();
                        }
                        else
                        {
                            downLoadStream = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath(@"/" + sFilePath).Content.Request().GetAsync();
                        }

                        try
                        {
                            // Removes an existing local file first; a failed delete is ignored,
                            // and FileMode.Create below truncates the file in any case.
                            if (System.IO.File.Exists(saveAs))
                            {
                                System.IO.File.Delete(saveAs);
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            using (FileStream fs = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                            {
                                // The whole file is held in memory in one array sized to the
                                // stream length before it is written; this path only handles items
                                // at or below 104857600 bytes.
                                byte[] dRetVal = new byte[downLoadStream.Length];
                                downLoadStream.Read(dRetVal, 0, (Int32)downLoadStream.Length);

                                fs.Write(dRetVal, 0, dRetVal.Length);
                                downLoadStream.Close();
                                dRetVal = null;
                            }
                        }
                        catch (Exception exWrite)
                        {
                            // Example: the first transient failure tests 0 < 2 and retries, the
                            // second tests 1 < 2 and retries, and the third tests 2 < 2 and takes
                            // the failure branch.
                            if ((exWrite.Message.Contains("Error while copying content to a stream") || exWrite.Message.Contains("A task was canceled") || exWrite.Message.Contains("System.OutOfMemoryException")) && normalRetryCount++ < 2)
                            {
                                WriteLog("Excp(1.4) - " + processStep + " - " + exWrite.Message.ToString(), 0, 0, methodName);
                                Thread.Sleep(2000);

                                goto Normal_Download_Retry;
                            }
                            else
                            {
                                isErrorDownload = true;
                                ERROR_MESSAGE = exWrite.Message.ToString();
                                WriteLog("Excp(2.4) - " + processStep + " - " + exWrite.Message.ToString(), 0, 0, methodName);
                            }
                        }

                        downLoadStream = null;
                    }
                    catch (Exception exNormal)
                    {
                        // A failure fetching the stream gets the same transient test and uses the
                        // same counter as write failures.
                        if ((exNormal.Message.Contains("Error while copying content to a stream") || exNormal.Message.Contains("A task was canceled") || exNormal.Message.Contains("System.OutOfMemoryException")) && normalRetryCount++ < 2)
                        {
                            WriteLog("Excp(3.4) - " + processStep + " - " + exNormal.Message.ToString(), 0, 0, methodName);
                            Thread.Sleep(2000);

                            goto Normal_Download_Retry;
                        }
                        else
                        {
                            isErrorDownload = true;
                            ERROR_MESSAGE = exNormal.Message.ToString();
                            WriteLog("Excp(4.4) - " + processStep + " - " + exNormal.Message.ToString(), 0, 0, methodName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything not handled inside, such as a found item with no Size value, marks
                // failure with its message.
                isErrorDownload = true;
                ERROR_MESSAGE = ex.Message.ToString();
                WriteLog("Excp(5.3) - " + processStep + " - " + ex.Message.ToString(), 0, 0, methodName);
            }

        // Reached by falling through or by the goto jumps from the shared-items downloads. Success
        // needs no flagged failure, an existing saveAs file, and a local length equal to
        // sourceFilesize.
        Verify_Download:
            if (isErrorDownload == false)
            {
                // If the file is missing with no error flagged, FILE_INTEGRITY_VERIFIED is left
                // unchanged and the method returns false.
                if (System.IO.File.Exists(saveAs))
                {
                    WriteLog("DOWNLOADED => " + sFilePath, 0, 0, methodName);

                    Delimon.Win32.IO.FileInfo destFileInfo = new Delimon.Win32.IO.FileInfo(saveAs);
                    Int64 destFilesize = destFileInfo.Length;

                    // Example: a remote size of 116391936 bytes passes only if the local file is
                    // also exactly 116391936 bytes; one byte short or over fails.
                    if (sourceFilesize == destFilesize)
                    {
                        WriteLog("INTEGRITY VERIFIED => " + sFilePath, 0, 0, methodName);

                        // FILE_INTEGRITY_VERIFIED is assigned only here and in the else branch, so
                        // after a flagged error it keeps the value from an earlier call.
                        this.FILE_INTEGRITY_VERIFIED = true;
                        // A verified download clears any message left from an earlier call.
                        ERROR_MESSAGE = "";
                        isSuccessDownload = true;
                    }
                    else
                    {
                        WriteLog("FILE INTEGRITY VERIFY - FAILED => " + sFilePath, 0, 0, methodName);

                        // A size mismatch leaves isSuccessDownload false but sets no
                        // ERROR_MESSAGE.
                        this.FILE_INTEGRITY_VERIFIED = false;
                    }

                    destFileInfo = null;
                }
            }

            WriteLog("END => File Path: " + sFilePath, 0, 0, methodName);

            // True only after the size check passed; every other route ends in false.
            return isSuccessDownload;
        }
    }
}
