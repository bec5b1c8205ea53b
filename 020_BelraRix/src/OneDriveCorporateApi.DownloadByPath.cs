/*
 * Downloads one file from a OneDrive or SharePoint drive through Microsoft Graph into a local
 * file, then compares the saved length with the expected size. The path is first looked up in the
 * site drive or the user's drive. When Graph reports it missing, the user's shared-with-me items
 * are searched instead: by shared-folder drive ids when a folder is given, or by InPath for a bare
 * filename. Items over 100 MB arrive as ranged HTTP chunks and smaller ones as one content stream.
 * An expired token sets retryLookup and restarts the lookup, and ONEDRIVE_FILE_ID, ERROR_MESSAGE
 * and FILE_INTEGRITY_VERIFIED carry results out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Microsoft.Graph;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using BelraRix;

namespace BelraRix
{
    // new api class for new routines/scenarios.
    public partial class OneDriveCorporateApi
    {
        /// <summary>
        /// sourcePath is a folder path relative to the drive root and may be empty; sourceFilename
        /// is appended to it. saveAs is the local file that gets created or overwritten.
        /// sourceFilesize is only a starting value, because each route that reaches the file
        /// replaces it with the item's reported size or the stream length. The method returns true
        /// only when no step set isError, saveAs exists afterwards and its length equals that size.
        /// Every other outcome returns false, with the reason in ERROR_MESSAGE when one was
        /// recorded.
        /// </summary>
        public async Task<bool> DownloadItemAndSaveAs(string sourcePath, string sourceFilename, string saveAs, long sourceFilesize = 0)
        {
            // Joined drive-relative path, used in every Graph path lookup and in every log line.
            string sFilePath;
            // Set by any step that records a failure, and nothing sets it back to false. A failed
            // chunk or a failed copy on one shared drive therefore still makes the method return
            // false, even if later steps succeed.
            bool isError = false;
            // Becomes true only in the integrity check at the end.
            bool isSuccess = false;
            // Receives the message of a chunk-setup failure. It is local, so that message never
            // reaches ERROR_MESSAGE.
            string ONEDRIVE_ACTION_ERRMSG = "";
            // Progress marker written into log lines so a logged exception can be placed in the
            // flow. It takes values from 1 to 12 as the call moves from path building through
            // lookup, shared search and download.
            int currentStep = 0;
            // Receives the "@microsoft.graph.downloadUrl" entry from the item's AdditionalData and
            // is cast to string for the ranged requests. It stays null when the entry is absent.
            object downloadUrl = null;
            // Result of the direct path lookup. It stays null when that lookup throws, and a null
            // here after the loop leads to the early false return.
            DriveItem itemDrive = null;
            // Content stream for the single-request downloads, reused by the shared-folder,
            // shared-item and direct routes.
            Stream fileStream = null;
            // Size reported by the directly found item; the chunk arithmetic on the direct route
            // is based on it.
            long lFileSize = 0;
            // True once a shared route has handled the file. It skips the direct download block
            // after the lookup loop.
            bool isFound = false;
            // Set only where an expired token was refreshed; it makes the do-while run the lookup
            // again.
            bool retryLookup;

            // Set to default - empty
            sFilePath = "";
            // The file id is reset on every call. Each found-path sets it again, either to a drive
            // id or to an item id.
            ONEDRIVE_FILE_ID = "";

            // Tag passed to every WriteLog call in this method.
            string functionName = "DownloadItemAndSaveAs";

            // Any exception not handled by an inner catch ends in the catch at the bottom, which
            // sets isError and logs Excp(5).
            try
            {
                // Example: sourcePath "Reports" and sourceFilename "a.txt" give "Reports/a.txt",
                // and the lookups below request "/Reports/a.txt". An empty sourcePath gives
                // "a.txt" and "/a.txt". Nothing is trimmed, so both parts are joined exactly as
                // passed.
                if (!string.IsNullOrEmpty(sourcePath))
                    sFilePath = sourcePath + "/" + sourceFilename;
                else
                    sFilePath = sourceFilename;
                currentStep = 1;
                WriteLog("Filename: " + sourceFilename, 0, 0, functionName);

                WriteLog("START => File Path: " + sFilePath, 0, 0, functionName);

                // Validate_Account is called only when graphClient is null, and whatever it throws
                // is handled here without stopping the method. If graphClient is still null
                // afterwards, the lookup throws, the catch's else branch calls graphClient again,
                // and that second failure ends in the outer catch as Excp(5).
                try
                {
                    // Check SDK Graph Client
                    if (graphClient == null)
                        Validate_Account();
                }
                catch (Exception ex)
                {
                    var excep10 = ex;
                    // An expired token here leads to a refresh and a 3 second wait, then the
                    // lookup goes ahead. Other errors are only logged.
                    if (excep10.Message.ToString().ToLower().Contains("access token has expired"))
                    {
                        WriteLog("P-" + currentStep + " - Refresh access token...", 0, 0, functionName);
                        // Thread.Sleep blocks the calling thread instead of awaiting, so this
                        // async method holds its thread for the whole pause.
                        GetAccessToken(AccessToken);
                        Thread.Sleep(3000);
                    }
                    else
                        WriteLog("Excp(VA) - " + currentStep + " - " + excep10.Message.ToString(), 0, 0, functionName);
                }

                // Both result holders are cleared once before the first lookup pass. Passes
                // started by a token refresh do not clear them again.
                currentStep = 2;
                itemDrive = null;
                fileStream = null;

                // The lookup repeats only while a token refresh has set retryLookup. Each pass
                // starts from the site or user drive again.
                do
                {
                    // There is no cap on passes. The loop ends on the first pass in which no
                    // branch sets the flag again.
                    retryLookup = false;

                    // This try covers only the direct lookup. The whole shared-items search runs
                    // inside its catch block, so errors there are handled by the nested catches
                    // below.
                    try
                    {
                        // use first site id if ONEDRIVE_SHAREPOINT_SITE. else use users path.
                        if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                        {
                            // When SHAREPOINT_SITE_ID is set, the site's default drive is searched
                            // and ONEDRIVE_USER_ID plays no part in this lookup. The returned item
                            // carries Size and, in AdditionalData, the download URL annotation the
                            // chunk routine needs.
                            itemDrive = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                        }
                        else
                        {
                            // Without a site id, the lookup goes to the drive of ONEDRIVE_USER_ID.
                            // The shared-items search below always uses this user, even when a
                            // site id is set.
                            itemDrive = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        var excep9 = ex;
                        // Stage 3 marks that the direct lookup failed.
                        currentStep = 3;

                        // The decision below rests only on substrings of this message. Not-found
                        // texts lead to the shared search, an expired token to a retry, and
                        // anything else to a recorded error.
                        var excepErrorMessage9 = excep9.Message.ToString();

                        // With an empty message nothing is recorded: itemDrive stays null and
                        // isFound stays false. The method then returns false right after the loop,
                        // with no error message set.
                        if (String.IsNullOrEmpty(excepErrorMessage9))
                        {
                            // nothing to handle
                        }
                        else if (excepErrorMessage9.Contains("Code: ResourceNotFound")
                            || excepErrorMessage9.Contains("Message: User not found")
                            || excepErrorMessage9.Contains("Code: itemNotFound"))
                        {
                            currentStep = 4;
                            // Declared once for the whole shared search. Copy retries spent on one
                            // shared drive therefore reduce those left for the next drive.
                            int attempt = 0;
                            isFound = false;
                            // Holds the shared item's Size and is used only on the bare-filename
                            // route.
                            long lSharedFileSize = 0;

                            // check file on shared items
                            WriteLog("check file in shared items...", 0, 0, functionName);

                            try
                            {
                                // Only the page this request returns is searched; no next page is
                                // requested, so shared items beyond it are not considered.
                                IDriveSharedWithMeCollectionPage itemShared = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();
                                currentStep = 5;

                                // A null collection is recorded as an error below with "No shared
                                // items found."
                                if (itemShared != null)
                                {
                                    // Count is the number of items on the page just received.
                                    WriteLog("itemShared.Count - " + itemShared.Count, 0, 0, functionName);

                                    // If a folder path is given, the file is searched for under
                                    // the drives of shared folders. A bare filename is matched
                                    // against the shared items themselves.
                                    if (!string.IsNullOrEmpty(sourcePath))
                                    {
                                        // iterate found file in a shared link that doesnt have drive root that path is written in onedrive id's notation
                                        // for corporate apps.
                                        List<string> lstDriveIDs = itemShared.Where(c => c.File == null)
                                                .Select(x => x.RemoteItem.ParentReference.DriveId)
                                                .Distinct()
                                                .ToList();

                                        // Items with File == null are the non-file shared entries.
                                        // For each one, the id of the drive holding its parent is
                                        // taken, and Distinct keeps each drive once. Each such
                                        // entry must carry RemoteItem and ParentReference,
                                        // otherwise the Select throws into the shared-search
                                        // catch. An empty list skips the loop and ends in the
                                        // not-found error.
                                        WriteLog("lstDriveIDs.Count - " + lstDriveIDs.Count, 0, 0, functionName);

                                        currentStep = 6;

                                        if (lstDriveIDs != null)
                                        {
                                            // Every drive is asked for the same full path,
                                            // resolved from that drive's own root.
                                            foreach (var driveid in lstDriveIDs)
                                            {
                                                // A drive without that path throws on the content
                                                // request. The empty catch drops it, and the loop
                                                // moves to the next drive without recording
                                                // anything.
                                                try
                                                {
                                                    // individually process each driveids found.
                                                    fileStream = await graphClient.Users[ONEDRIVE_USER_ID].Drives[driveid].Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                                    currentStep = 7;

                                                    // A null stream skips to the next drive with nothing
                                                    // written.
                                                    if (fileStream != null)
                                                    {
                                                        // Only continue repeats this loop; every other path
                                                        // leaves it through break.
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                // The stream length becomes the size the integrity
                                                                // check compares against. The cast to int limits
                                                                // this route to files under 2 GB.
                                                                sourceFilesize = (int)fileStream.Length;

                                                                // Save the received stream to a file.
                                                                using (FileStream outputFileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                                {
                                                                    // store readed file stream into byte object
                                                                    byte[] data = new byte[fileStream.Length];
                                                                    // The whole file is buffered in memory with a single
                                                                    // Read call. Any shortfall in that read is not
                                                                    // checked here.
                                                                    fileStream.Read(data, 0, (int)fileStream.Length);

                                                                    outputFileStream.Write(data, 0, data.Length);
                                                                    // The Graph stream is closed once its bytes are in
                                                                    // memory, and the using block then disposes the
                                                                    // output file.
                                                                    fileStream.Close();
                                                                    data = null;
                                                                }

                                                                // isFound also keeps the direct download block after
                                                                // the lookup loop from running, and lets the
                                                                // integrity check run if no error was set.
                                                                isFound = true;
                                                                // On this route, ONEDRIVE_FILE_ID receives the drive
                                                                // id, not an item id. A non-empty value marks that
                                                                // the file was found.
                                                                ONEDRIVE_FILE_ID = driveid; // this will signify that file was found.
                                                                break;
                                                            }
                                                            catch (Exception exCopy)
                                                            {
                                                                // The message text, not the exception type, picks
                                                                // the handling below.
                                                                var excepErrorMessage = exCopy.Message.ToString();

                                                                // Read as the positive case: the branch is taken
                                                                // when the message contains either transient copy
                                                                // phrase, or names an out-of-memory failure.
                                                                // Anything else falls to the else branch, where only
                                                                // an expired token leads to a retry.
                                                                if (!(!excepErrorMessage.Contains("Error while copying content to a stream") && !excepErrorMessage.Contains("A task was canceled")) ||
                                                                    excepErrorMessage.Contains("System.OutOfMemoryException"))
                                                                {
                                                                    // This logs the original lookup error
                                                                    // (excepErrorMessage9), not the copy error that
                                                                    // triggered the retry.
                                                                    WriteLog("Excp(F) - " + currentStep + " - " + excepErrorMessage9, 0, 0, functionName);
                                                                    //retry download
                                                                    if (attempt < 2)
                                                                    {
                                                                        // Example: the first two transient failures raise
                                                                        // attempt from 0 to 1 and then to 2, each followed
                                                                        // by a 2 second sleep. A third failure finds attempt
                                                                        // at 2, skips the retry and reaches the final break
                                                                        // with isError still false. If no other drive yields
                                                                        // the file, the not-found error after the loop is
                                                                        // the one recorded.
                                                                        attempt++;
                                                                        Thread.Sleep(2000);
                                                                        WriteLog("Retry download - " + sFilePath, 0, 0, functionName);
                                                                        // The retry copies again from the stream already
                                                                        // held; no new content request is sent.
                                                                        continue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Checked only for errors that did not pass the
                                                                    // transient test.
                                                                    if (excepErrorMessage.ToLower().Contains("access token has expired"))
                                                                    {
                                                                        WriteLog("P-" + currentStep + " - Refresh access token...", 0, 0, functionName);
                                                                        GetAccessToken(AccessToken);
                                                                        Thread.Sleep(3000);
                                                                        retryLookup = true;
                                                                        // Leaves the copy loop with retryLookup set. The
                                                                        // outer do-while then restarts the whole lookup with
                                                                        // the renewed token.
                                                                        break;
                                                                    }

                                                                    // Example: a disk error while writing saveAs sets
                                                                    // isError and ERROR_MESSAGE here, and the loop then
                                                                    // tries the next drive. If none delivers the file,
                                                                    // the not-found message after the loop replaces this
                                                                    // one in ERROR_MESSAGE.
                                                                    isError = true;
                                                                    ERROR_MESSAGE = excepErrorMessage;
                                                                    WriteLog("Excp(1) - " + currentStep + " - " + excepErrorMessage, 0, 0, functionName);
                                                                }
                                                                // Leaves the copy loop for every outcome not retried
                                                                // above.
                                                                break;
                                                            }
                                                        }

                                                        // Stops at the first drive that delivers the file,
                                                        // or when a token refresh needs a fresh lookup from
                                                        // the top.
                                                        if (isFound || retryLookup)
                                                            break;
                                                    }
                                                }
                                                catch
                                                {
                                                    // let exception be eaten.
                                                }
                                            }

                                            // Reached after every drive was tried with no copy
                                            // succeeding and no refresh pending.
                                            if (!isFound && !retryLookup)
                                            {
                                                // Runs after every drive was tried; any message set
                                                // by a failed copy is replaced here.
                                                isError = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, functionName);
                                            }
                                        }
                                        else
                                        {
                                            isError = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, functionName);
                                        }
                                        lstDriveIDs = null;
                                    }
                                    else
                                    {
                                        // Goes here if file was not found on the root of drive.
                                        currentStep = 8;
                                        // With no sourcePath, the file is matched directly among
                                        // the shared items by InPath.
                                        DriveItem item = itemShared.FirstOrDefault(InPath);

                                        // A null result from FirstOrDefault means no shared item
                                        // satisfied InPath.
                                        if (item != null)
                                        {
                                            // ONEDRIVE_FILE_ID gets the shared item's Id before
                                            // any download, so it stays set even when the download
                                            // below fails.
                                            ONEDRIVE_FILE_ID = item.Id;

                                            // Failures in this try, such as item.Size having no
                                            // value so that .Value throws, are swallowed by the
                                            // empty catch. isFound then stays false and the
                                            // not-found message below is recorded.
                                            try
                                            {
                                                lSharedFileSize = item.Size.Value;
                                                // The shared item's reported size becomes the
                                                // expected size for the integrity check.
                                                sourceFilesize = lSharedFileSize;

                                                // Items larger than 104857600 bytes (100 MB) go
                                                // through the ranged-download route, using the
                                                // pre-authenticated downloadUrl. Smaller items are
                                                // fetched whole through the SDK content request.
                                                if (item.Size.Value > 104857600)
                                                {
                                                    WriteLog("File downloading using chunk routine(N). file name: " + sFilePath + ", file size: " + item.Size.Value, 0, 0, functionName);
                                                    // Local alias of saveAs through which the chunked
                                                    // routine creates the output file.
                                                    string dl_saveAs = saveAs;
                                                    // Get DownloadUrl property value
                                                    item.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out downloadUrl);

                                                    // A setting of zero falls back to 5 MB. The value is
                                                    // written back to the shared field, so later calls
                                                    // see 5.
                                                    if (OneDriveDownloadChunckSize == 0)
                                                        OneDriveDownloadChunckSize = 5; // 5MB
                                                    // Example: a setting of 5 gives 5 * 1024 * 1024 =
                                                    // 5242880 bytes per chunk.
                                                    int iChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;
                                                    // ONEDRIVE_WRITE_FILE_OVERRIDE replaces the setting
                                                    // with fixed 32768000-byte chunks. Example: a
                                                    // 200000000-byte file then gives 6 full chunks
                                                    // totalling 196608000 bytes, plus a 3392000-byte
                                                    // remainder, so 7 requests in all.
                                                    if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                        iChunkSize = 32768000;

                                                    WriteLog("File downloading chunk size: " + iChunkSize, 0, 0, functionName);

                                                    // Buffer for one chunk, allocated again for every
                                                    // request with that chunk's exact length.
                                                    byte[] bChunkContent = null;
                                                    try
                                                    {
                                                        long lTotalChunks;
                                                        int iTotalChunks;
                                                        int iRemainChunkBytes;
                                                        // lRangeFrom and lRangeTo survive across passes of
                                                        // the retry loop, which is how a retry resends the
                                                        // same range.
                                                        long lRangeFrom = 0;
                                                        long lRangeTo = 0;
                                                        int bytesRead = 0;
                                                        // Running offset into the file. It grows by one
                                                        // chunk length per completed request and sets the
                                                        // start of the next range.
                                                        long totalBytesCopied = 0;
                                                        // Set by the retry branch of the chunk catch. The
                                                        // next pass reads it once, pausing instead of
                                                        // recalculating the range.
                                                        bool doneWithRetry = false;

                                                        // get total chunks
                                                        iTotalChunks = Convert.ToInt32(lSharedFileSize / iChunkSize);
                                                        // lTotalChunks holds the byte length of the current
                                                        // chunk, not a chunk count. It starts at the full
                                                        // chunk size and is cut to the remainder only for
                                                        // the last chunk.
                                                        lTotalChunks = iChunkSize;
                                                        // Example with 5 MB chunks (5242880 bytes) and a
                                                        // 110000000-byte file: 110000000 / 5242880 = 20 full
                                                        // chunks, with a remainder of 5142400 bytes. That
                                                        // gives 21 requests in total, the last one covering
                                                        // 5142400 bytes.
                                                        iRemainChunkBytes = Convert.ToInt32(lSharedFileSize % iChunkSize);

                                                        // A remainder adds one shorter request. An exact
                                                        // multiple gives none: 209715200 bytes with
                                                        // 5242880-byte chunks is exactly 40 chunks.
                                                        if (iRemainChunkBytes > 0)
                                                        {
                                                            iTotalChunks = iTotalChunks + 1;
                                                        }
                                                        WriteLog("Total chunks: " + iTotalChunks, 0, 0, functionName);

                                                        // Stage 11 marks the chunk transfer in both chunk
                                                        // routines.
                                                        currentStep = 11;
                                                        // Errors creating or writing the output file that
                                                        // escape the per-chunk handling land in the Excp(4)
                                                        // catch below.
                                                        try
                                                        {
                                                            // create temp file on local machine (based on FilePath).
                                                            using (FileStream outFile = System.IO.File.Create(dl_saveAs))
                                                            {
                                                                // Chunks are fetched strictly in order and appended
                                                                // to outFile, so the file grows by exactly the bytes
                                                                // each chunk delivers.
                                                                for (int chunkLoop = 0; chunkLoop < iTotalChunks; chunkLoop++)
                                                                {
                                                                    try
                                                                    {
                                                                        // Enables TLS 1.0, 1.1 and 1.2 for the HttpClient
                                                                        // requests sent to downloadUrl. The setting is
                                                                        // process-wide and is reapplied before each chunk.
                                                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }

                                                                    WriteLog("Current chunk: " + chunkLoop + "(of)" + iTotalChunks, 0, 0, functionName);
                                                                    // chunkAttempt restarts at 0 for each chunk, so
                                                                    // every chunk gets its own two retries.
                                                                    int chunkAttempt = 0;
                                                                    // Left through the break after the catch, unless a
                                                                    // retry continues.
                                                                    while (true)
                                                                    {
                                                                        try
                                                                        {
                                                                            // determine if this is last chunk
                                                                            if (chunkLoop == iTotalChunks - 1 && iRemainChunkBytes > 0)
                                                                            {
                                                                                // lTotalChunks is lowered only for the last chunk,
                                                                                // and the loop ends after it, so no later chunk sees
                                                                                // the short length.
                                                                                lTotalChunks = iRemainChunkBytes;
                                                                            }

                                                                            // On a retry, lRangeFrom and lRangeTo keep their
                                                                            // earlier values, so the same byte range is
                                                                            // requested again after a 2 second pause. The offset
                                                                            // only moves forward when a chunk completes.
                                                                            if (!doneWithRetry)
                                                                            {
                                                                                lRangeFrom = totalBytesCopied;  // Starts at 0
                                                                                // Range ends are inclusive. With 5242880-byte
                                                                                // chunks, the first request asks for bytes 0-5242879
                                                                                // and the second for 5242880-10485759.
                                                                                lRangeTo = lTotalChunks + totalBytesCopied - 1;
                                                                            }
                                                                            else
                                                                            {
                                                                                // retry a chunk
                                                                                doneWithRetry = false;
                                                                                // Pause first before retry
                                                                                Thread.Sleep(2000);
                                                                            }

                                                                            // A new HttpClient is built for every request,
                                                                            // retries included, and no authorization header is
                                                                            // set. The request relies on downloadUrl alone.
                                                                            var client = new HttpClient();
                                                                            WriteLog("Current chunk RangeFrom: " + lRangeFrom, 0, 0, functionName);
                                                                            WriteLog("Current chunk RangeTo: " + lRangeTo, 0, 0, functionName);

                                                                            // When the annotation was missing, downloadUrl is
                                                                            // null and the request has no URI. SendAsync then
                                                                            // throws, and the catch below records that as a
                                                                            // non-transient error for each chunk.
                                                                            var requestMsg = new HttpRequestMessage(HttpMethod.Get, (string)downloadUrl);
                                                                            // Set range header.
                                                                            requestMsg.Headers.Range = new RangeHeaderValue(lRangeFrom, lRangeTo);

                                                                            var response = await client.SendAsync(requestMsg);
                                                                            var stream = await response.Content.ReadAsStreamAsync();
                                                                            try
                                                                            {
                                                                                bChunkContent = new byte[lTotalChunks];
                                                                                // Reset before the read loop so a value left from
                                                                                // the previous chunk cannot carry over.
                                                                                bytesRead = 0;
                                                                                do
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        // Reads loop until the stream returns 0. The caught
                                                                                        // read failure above sets bytesRead to 0 so the loop
                                                                                        // ends, and it marks the whole download as failed.
                                                                                        bytesRead = stream.Read(bChunkContent, 0, bChunkContent.Length);
                                                                                        // A read may return fewer bytes than the buffer
                                                                                        // holds. Only the bytes actually read are appended,
                                                                                        // and reading goes on until the stream reports 0.
                                                                                        if (bytesRead > 0)
                                                                                        {
                                                                                            // write each chunk in temp file
                                                                                            if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                                                                outFile.Write(bChunkContent, 0, bytesRead);
                                                                                            else
                                                                                                outFile.Write(bChunkContent, 0, bytesRead);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Reading is done.
                                                                                            try
                                                                                            {
                                                                                                // Once the body is exhausted, the response and
                                                                                                // stream are released inside the read loop. The
                                                                                                // finally below calls Dispose again, and a repeated
                                                                                                // Dispose on a stream does nothing further.
                                                                                                response.Dispose();
                                                                                                stream.Flush();
                                                                                                stream.Dispose();
                                                                                                stream.Close();
                                                                                                bChunkContent = null;
                                                                                            }
                                                                                            catch (Exception)
                                                                                            {
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    catch (Exception exRead)
                                                                                    {
                                                                                        // A read failure is logged and marks the download
                                                                                        // failed, but never reaches the chunk catch. The
                                                                                        // chunk is not retried, and the offset still
                                                                                        // advances to the next range.
                                                                                        WriteLog("Excp(1) - " + currentStep + " - " + exRead.Message.ToString(), 0, 0, functionName);
                                                                                        isError = true;
                                                                                        ERROR_MESSAGE = exRead.Message.ToString();
                                                                                        bytesRead = 0;
                                                                                    }
                                                                                } while (bytesRead > 0);
                                                                            }
                                                                            finally
                                                                            {
                                                                                // Runs on every exit from the read loop, including
                                                                                // exceptions from the buffer allocation.
                                                                                if (stream != null)
                                                                                    stream.Dispose();
                                                                            }

                                                                            stream = null;
                                                                            // The offset advances by the requested chunk length,
                                                                            // not by the bytes actually read. The next range
                                                                            // therefore assumes the whole chunk arrived.
                                                                            totalBytesCopied += lTotalChunks;
                                                                            client = null;
                                                                            requestMsg = null;
                                                                            response = null;
                                                                        }
                                                                        catch (Exception exChunk)
                                                                        {
                                                                            // For retry.
                                                                            var excepErrorChunk = exChunk.Message.ToString();

                                                                            // The same transient test as in the stream routes:
                                                                            // either copy phrase, or an out-of-memory message.
                                                                            if (!(!excepErrorChunk.Contains("Error while copying content to a stream") && !excepErrorChunk.Contains("A task was canceled")) ||
                                                                                excepErrorChunk.Contains("System.OutOfMemoryException"))
                                                                            {
                                                                                WriteLog("Excp(2) - " + currentStep + " - " + excepErrorChunk, 0, 0, functionName);
                                                                                // Transient failures re-enter the while loop with
                                                                                // doneWithRetry set, so the same range is fetched
                                                                                // again, up to two more times.
                                                                                if (chunkAttempt < 2)
                                                                                {
                                                                                    // Example: chunk 3 fails twice with "A task was
                                                                                    // canceled", so chunkAttempt goes from 0 to 1 to 2
                                                                                    // and the range is requested again after each 2
                                                                                    // second pause. A third failure falls through,
                                                                                    // records the error, and the for loop moves on to
                                                                                    // chunk 4.
                                                                                    chunkAttempt++;
                                                                                    doneWithRetry = true;
                                                                                    continue;
                                                                                }
                                                                            }

                                                                            // The exception skipped the offset update, so the
                                                                            // next chunk's range starts at the same offset the
                                                                            // failed chunk had.
                                                                            isError = true;
                                                                            ERROR_MESSAGE = excepErrorChunk;
                                                                            WriteLog("Excp(3) - " + currentStep + " - " + excepErrorChunk, 0, 0, functionName);
                                                                        }
                                                                        // A non-transient chunk failure sets isError and
                                                                        // breaks. The for loop still goes on to request the
                                                                        // remaining chunks.
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exChunkFile)
                                                        {
                                                            // Only logged and flagged; ERROR_MESSAGE is not
                                                            // updated here.
                                                            isError = true;
                                                            WriteLog("Excp(4) - " + currentStep + " - " + exChunkFile.Message.ToString(), 0, 0, functionName);
                                                        }

                                                        bChunkContent = null;
                                                    }
                                                    catch (Exception exChunkSetup)
                                                    {
                                                        // Example: a OneDriveDownloadChunckSize of 4096
                                                        // makes 4096 * 1024 * 1024 wrap to 0 in unchecked
                                                        // int arithmetic. The size division then throws
                                                        // DivideByZeroException into this catch before any
                                                        // file is opened.
                                                        isError = true;
                                                        ONEDRIVE_ACTION_ERRMSG = exChunkSetup.Message.ToString();
                                                        WriteLog("Excp(5) - " + currentStep + " - " + exChunkSetup.Message.ToString(), 0, 0, functionName);
                                                    }

                                                    dl_saveAs = null;
                                                    // The file is marked found even when chunking
                                                    // failed. isError still carries the failure, which
                                                    // keeps the integrity check from running.
                                                    isFound = true;
                                                }
                                                else
                                                {
                                                    // Items of exactly 104857600 bytes or fewer take
                                                    // this route, because the test above is strictly
                                                    // greater.
                                                    WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + item.Size.Value, 0, 0, functionName);
                                                    // Smaller shared files are fetched by drive id and
                                                    // item id from the remote reference, not by path.
                                                    fileStream = await graphClient.Users[ONEDRIVE_USER_ID].Drives[item.RemoteItem.ParentReference.DriveId].Items[item.Id].Content.Request().GetAsync();

                                                    // A null stream writes nothing, leaves isFound false
                                                    // and leads to the not-found message below.
                                                    if (fileStream != null)
                                                    {
                                                        // Same retry shape as the shared-folder copy,
                                                        // sharing its attempt counter.
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                // The expected size switches here from item.Size to
                                                                // the stream length. The later check therefore
                                                                // compares the stream length with the file written
                                                                // from it.
                                                                sourceFilesize = (int)fileStream.Length;

                                                                // Save the received stream to a file.
                                                                using (FileStream outputFileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                                {
                                                                    // store readed file stream into byte object
                                                                    byte[] data = new byte[fileStream.Length];
                                                                    fileStream.Read(data, 0, (int)fileStream.Length);

                                                                    outputFileStream.Write(data, 0, data.Length);
                                                                    fileStream.Close();
                                                                    data = null;
                                                                }

                                                                // ONEDRIVE_FILE_ID already holds item.Id from above,
                                                                // so only isFound needs setting.
                                                                isFound = true;
                                                                break;
                                                            }
                                                            catch (Exception exCopy)
                                                            {
                                                                var excepErrorMessage = exCopy.Message.ToString();

                                                                if (!(!excepErrorMessage.Contains("Error while copying content to a stream") && !excepErrorMessage.Contains("A task was canceled")) ||
                                                                    excepErrorMessage.Contains("System.OutOfMemoryException"))
                                                                {
                                                                    // As in the shared-folder copy, this logs the direct
                                                                    // lookup's message rather than the copy error.
                                                                    WriteLog("Excp(F) - " + currentStep + " - " + excepErrorMessage9, 0, 0, functionName);
                                                                    //retry download
                                                                    if (attempt < 2)
                                                                    {
                                                                        // Up to two more copies from the stream already
                                                                        // held. When they run out, the break leaves isFound
                                                                        // false and the not-found error below is recorded.
                                                                        attempt++;
                                                                        Thread.Sleep(2000);
                                                                        WriteLog("Retry download - " + sFilePath, 0, 0, functionName);
                                                                        continue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (excepErrorMessage.ToLower().Contains("access token has expired"))
                                                                    {
                                                                        WriteLog("P-" + currentStep + " - Refresh access token...", 0, 0, functionName);
                                                                        GetAccessToken(AccessToken);
                                                                        Thread.Sleep(3000);
                                                                        retryLookup = true;
                                                                        // With retryLookup set, the not-found block below is
                                                                        // skipped and the do-while starts the lookup again.
                                                                        break;
                                                                    }

                                                                    isError = true;
                                                                    ERROR_MESSAGE = excepErrorMessage;
                                                                    WriteLog("Excp(2) - " + currentStep + " - " + excepErrorMessage, 0, 0, functionName);
                                                                }
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                // let exception be eaten.
                                            }

                                            // Reached with isFound false when the stream was null,
                                            // copy retries ran out, or the try above threw. This
                                            // message then replaces any copy error.
                                            if (!isFound && !retryLookup)
                                            {
                                                isError = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, functionName);
                                            }
                                        }
                                        else
                                        {
                                            // InPath matched nothing among the shared items.
                                            isError = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, functionName);
                                        }
                                        item = null;
                                    }
                                }
                                else
                                {
                                    // drive is null
                                    isError = true;
                                    // Recorded as an error, so the method returns false with this
                                    // message.
                                    ERROR_MESSAGE = "No shared items found.";
                                    WriteLog("No shared items found.", 0, 0, functionName);
                                }

                                itemShared = null;
                            }
                            catch (Exception exShared)
                            {
                                // Reached when the shared search itself throws, for example a
                                // failing SharedWithMe request or the Select meeting a missing
                                // RemoteItem.
                                var excepErrorMessage = exShared.Message.ToString();

                                // These not-found cases only log, without setting isError. The
                                // method can then return false with no ERROR_MESSAGE set.
                                if (excepErrorMessage.Contains("Code: ResourceNotFound")
                                    || excepErrorMessage.Contains("Message: User not found"))
                                {
                                    // These branches log excepErrorMessage9, the direct lookup's
                                    // message, rather than exShared's. Contains is case-sensitive,
                                    // so the next test matches "ItemNotFound" and not the
                                    // lower-case "itemNotFound" tested earlier.
                                    WriteLog("Excp(Resource/User Not Found) - " + currentStep + " - " + excepErrorMessage9, 0, 0, functionName);
                                }
                                else if (excepErrorMessage.Contains("ItemNotFound"))
                                {
                                    // for removed folder somewhere towards the end of the hierarchy.
                                    WriteLog("Excp(ItemNotFound) - " + currentStep + " - " + excepErrorMessage9, 0, 0, functionName);
                                }
                                else
                                {
                                    // An expired token during the shared search triggers a refresh
                                    // and a full lookup retry.
                                    if (excepErrorMessage.ToLower().Contains("access token has expired"))
                                    {
                                        WriteLog("P-" + currentStep + " - Refresh access token...", 0, 0, functionName);
                                        GetAccessToken(AccessToken);
                                        Thread.Sleep(3000);
                                        retryLookup = true;
                                    }
                                    else
                                    {
                                        isError = true;
                                        ERROR_MESSAGE = excepErrorMessage;
                                        WriteLog("Excp(3) - " + currentStep + " - " + excepErrorMessage, 0, 0, functionName);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached for lookup errors that are neither empty nor one of the
                            // not-found codes.
                            if (excepErrorMessage9.ToLower().Contains("access token has expired"))
                            {
                                WriteLog("P-" + currentStep + " - Refresh access token...", 0, 0, functionName);
                                GetAccessToken(AccessToken);
                                Thread.Sleep(3000);
                                // The flag makes the do-while send the direct lookup again with
                                // the refreshed token.
                                retryLookup = true;
                            }
                            else
                            {
                                // This call runs only after the token check, so if it throws, the
                                // outer catch records the failure.
                                await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();

                                // The direct lookup's message becomes the failure. itemDrive is
                                // still null, so the block after the loop returns false at once.
                                isError = true;
                                ERROR_MESSAGE = excepErrorMessage9;
                                WriteLog("Excp(4) - " + currentStep + " - " + excepErrorMessage9, 0, 0, functionName);
                            }
                        }
                    }
                } while (retryLookup);

                // Skipped when a shared-item route already ran. Otherwise the item found by the
                // direct path lookup is downloaded.
                if (!isFound)
                {
                    currentStep = 9;

                    // With no item and no error recorded, the method returns false straight away,
                    // so the END log line is skipped.
                    if (itemDrive == null)
                        return false;

                    // On the direct route, the file id is the found item's own Id.
                    ONEDRIVE_FILE_ID = itemDrive.Id;

                    currentStep = 10;
                    // Size.Value throws when Size has no value, and that ends in the outer catch
                    // as Excp(5).
                    lFileSize = itemDrive.Size.Value;
                    sourceFilesize = lFileSize;

                    // Same 100 MB threshold as the shared route: larger files are downloaded in
                    // ranged chunks.
                    if (itemDrive.Size.Value > 104857600)
                    {
                        WriteLog("File downloading using chunk routine. file name: " + sFilePath + ", file size: " + itemDrive.Size.Value, 0, 0, functionName);
                        // new routine using byte chunk read
                        string dl_saveAs = saveAs;
                        // Get DownloadUrl property value
                        itemDrive.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out downloadUrl);

                        // Same zero fallback as the shared route, writing 5 back to
                        // OneDriveDownloadChunckSize for later calls.
                        if (OneDriveDownloadChunckSize == 0)
                            OneDriveDownloadChunckSize = 5; // 5MB
                        int iChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;
                        if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                            iChunkSize = 32768000;

                        WriteLog("File downloading chunk size: " + iChunkSize, 0, 0, functionName);

                        byte[] bChunkContent = null;
                        try
                        {
                            long lTotalChunks;
                            int iTotalChunks;
                            int iRemainChunkBytes;
                            long lRangeFrom = 0;
                            long lRangeTo = 0;
                            int bytesRead = 0;
                            long totalBytesCopied = 0;
                            bool doneWithRetry = false;

                            // get total chunks
                            iTotalChunks = Convert.ToInt32(lFileSize / iChunkSize);
                            // Starts as a full chunk length and is cut only for the last chunk.
                            lTotalChunks = iChunkSize;
                            // Example: a 300000000-byte file with 5242880-byte chunks gives 57
                            // full chunks totalling 298844160 bytes and a remainder of 1155840, so
                            // 58 requests. The last one asks for bytes 298844160-299999999.
                            iRemainChunkBytes = Convert.ToInt32(lFileSize % iChunkSize);

                            if (iRemainChunkBytes > 0)
                            {
                                iTotalChunks = iTotalChunks + 1;
                            }
                            WriteLog("Total chunks: " + iTotalChunks, 0, 0, functionName);

                            currentStep = 11;
                            try
                            {
                                // create temp file on local machine (based on FilePath).
                                using (FileStream outFile = System.IO.File.Create(dl_saveAs))
                                {
                                    // Chunks are requested in order and appended to outFile.
                                    for (int chunkLoop = 0; chunkLoop < iTotalChunks; chunkLoop++)
                                    {
                                        try
                                        {
                                            // The protocol setting is process-wide and is applied
                                            // again before every chunk.
                                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        WriteLog("Current chunk: " + chunkLoop + "(of)" + iTotalChunks, 0, 0, functionName);
                                        // Each chunk starts with its own count of two retries.
                                        int chunkAttempt = 0;
                                        while (true)
                                        {
                                            try
                                            {
                                                // determine if this is last chunk
                                                if (chunkLoop == iTotalChunks - 1 && iRemainChunkBytes > 0)
                                                {
                                                    lTotalChunks = iRemainChunkBytes;
                                                }

                                                if (!doneWithRetry)
                                                {
                                                    lRangeFrom = totalBytesCopied;  // Starts at 0
                                                    // Inclusive end. The last byte requested is always
                                                    // the range start plus the chunk length minus 1.
                                                    lRangeTo = lTotalChunks + totalBytesCopied - 1;
                                                }
                                                else
                                                {
                                                    // retry a chunk
                                                    doneWithRetry = false;
                                                    // Pause first before retry
                                                    Thread.Sleep(2000);
                                                }

                                                // New HttpClient per request with no authorization
                                                // header; downloadUrl alone carries access.
                                                var client = new HttpClient();
                                                WriteLog("Current chunk RangeFrom: " + lRangeFrom, 0, 0, functionName);
                                                WriteLog("Current chunk RangeTo: " + lRangeTo, 0, 0, functionName);

                                                var requestMsg = new HttpRequestMessage(HttpMethod.Get, (string)downloadUrl);
                                                // Set range header.
                                                requestMsg.Headers.Range = new RangeHeaderValue(lRangeFrom, lRangeTo);

                                                var response = await client.SendAsync(requestMsg);
                                                var stream = await response.Content.ReadAsStreamAsync();
                                                try
                                                {
                                                    // Buffer sized to this chunk. Short reads are
                                                    // written as they come, and the loop reads again.
                                                    bChunkContent = new byte[lTotalChunks];
                                                    bytesRead = 0;
                                                    do
                                                    {
                                                        try
                                                        {
                                                            bytesRead = stream.Read(bChunkContent, 0, bChunkContent.Length);
                                                            if (bytesRead > 0)
                                                            {
                                                                // write each chunk in temp file
                                                                if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                                    outFile.Write(bChunkContent, 0, bytesRead);
                                                                else
                                                                    outFile.Write(bChunkContent, 0, bytesRead);
                                                            }
                                                            else
                                                            {
                                                                // Reading is done.
                                                                try
                                                                {
                                                                    response.Dispose();
                                                                    stream.Flush();
                                                                    stream.Dispose();
                                                                    stream.Close();
                                                                    bChunkContent = null;
                                                                }
                                                                catch (Exception)
                                                                {
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exRead)
                                                        {
                                                            // A read failure flags the download as failed and
                                                            // ends this chunk's read loop. The offset still
                                                            // advances, and the chunk is not retried.
                                                            var excepErrorstreamCopyTo = exRead.Message.ToString();

                                                            WriteLog("Excp(1) - " + currentStep + " - " + excepErrorstreamCopyTo, 0, 0, functionName);
                                                            isError = true;
                                                            ERROR_MESSAGE = excepErrorstreamCopyTo;
                                                            bytesRead = 0;
                                                        }
                                                    } while (bytesRead > 0);
                                                }
                                                finally
                                                {
                                                    if (stream != null)
                                                        stream.Dispose();
                                                }

                                                stream = null;
                                                // This assumes the whole chunk was received. The
                                                // offset moves forward by the requested length, not
                                                // by the bytes read.
                                                totalBytesCopied += lTotalChunks;
                                                client = null;
                                                requestMsg = null;
                                                response = null;
                                            }
                                            catch (Exception exChunk)
                                            {
                                                // For retry.
                                                var excepErrorChunk = exChunk.Message.ToString();

                                                if (!(!excepErrorChunk.Contains("Error while copying content to a stream") && !excepErrorChunk.Contains("A task was canceled")) ||
                                                    excepErrorChunk.Contains("System.OutOfMemoryException"))
                                                {
                                                    WriteLog("Excp(2) - " + currentStep + " - " + excepErrorChunk, 0, 0, functionName);
                                                    // The same range is retried after the pause in the
                                                    // else branch above, up to two more times.
                                                    if (chunkAttempt < 2)
                                                    {
                                                        // Example: two transient failures are retried after
                                                        // 2 second pauses. The third is recorded, and the
                                                        // for loop goes on with the next chunk from the
                                                        // offset that was not advanced.
                                                        chunkAttempt++;
                                                        doneWithRetry = true;
                                                        continue;
                                                    }
                                                }

                                                isError = true;
                                                ERROR_MESSAGE = excepErrorChunk;
                                                WriteLog("Excp(3) - " + currentStep + " - " + excepErrorChunk, 0, 0, functionName);
                                            }
                                            // Non-transient chunk errors are recorded but do not
                                            // stop the remaining chunks.
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception exChunkFile)
                            {
                                // Logged only; ERROR_MESSAGE keeps whatever it held before.
                                isError = true;
                                WriteLog("Excp(4) - " + currentStep + " - " + exChunkFile.Message.ToString(), 0, 0, functionName);
                            }

                            bChunkContent = null;
                        }
                        catch (Exception exChunkSetup)
                        {
                            isError = true;
                            ONEDRIVE_ACTION_ERRMSG = exChunkSetup.Message.ToString();
                            WriteLog("Excp(5) - " + currentStep + " - " + exChunkSetup.Message.ToString(), 0, 0, functionName);
                        }

                        dl_saveAs = null;
                    }
                    else
                    {
                        try
                        {
                            // Applied once before the single-request download.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        }
                        catch (Exception)
                        {
                        }
                        // Stage 12 is the single-request download of an item of at most 104857600
                        // bytes.
                        currentStep = 12;
                        WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + itemDrive.Size.Value, 0, 0, functionName);
                        // fetchAttempt is shared by the save catch and the request catch, so
                        // together they allow at most two retries of the whole fetch. Example: two
                        // transient save failures move it from 0 to 1 to 2. A third tests 2 < 2,
                        // which is false, and is recorded, while the post-increment still raises
                        // the count to 3.
                        int fetchAttempt = 0;
                        while (true)
                        {
                            try
                            {
                                // Cleared so that each attempt works only with the stream from its
                                // own request.
                                fileStream = null;
                                if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                                {
                                    // The content is requested again by path, even though the item
                                    // was already resolved above.
                                    fileStream = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                }
                                else
                                {
                                    fileStream = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                }

                                // ensure file is deleted first
                                try
                                {
                                    // Removes the old copy before writing. A failed delete is
                                    // ignored, because FileMode.Create truncates anyway.
                                    if (System.IO.File.Exists(saveAs))
                                    {
                                        System.IO.File.Delete(saveAs);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                // Save the received stream to a file.
                                try
                                {
                                    using (FileStream outputFileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                    {
                                        // store readed file stream into byte object
                                        byte[] data = new byte[fileStream.Length];
                                        // The whole file is buffered in one array. The int cast
                                        // caps this at 2 GB, which is well above the 100 MB
                                        // threshold.
                                        fileStream.Read(data, 0, (int)fileStream.Length);

                                        outputFileStream.Write(data, 0, data.Length);
                                        fileStream.Close();
                                        data = null;
                                    }
                                }
                                catch (Exception exSave)
                                {
                                    // Reached for any failure while reading fileStream or writing
                                    // saveAs, including a stream whose Length is not available.
                                    var excepErrorSave = exSave.Message.ToString();

                                    if ((!(!excepErrorSave.Contains("Error while copying content to a stream") && !excepErrorSave.Contains("A task was canceled")) ||
                                        excepErrorSave.Contains("System.OutOfMemoryException")) && fetchAttempt++ < 2)
                                    {
                                        WriteLog("Excp(1) - " + currentStep + " - " + excepErrorSave, 0, 0, functionName);
                                        Thread.Sleep(2000);
                                        // A transient save error fetches the content again from
                                        // the start, up to two more times with the fetches.
                                        continue;
                                    }

                                    isError = true;
                                    ERROR_MESSAGE = excepErrorSave;
                                    // A save failure that is not retried sets isError, and the
                                    // loop then leaves through the break at the end.
                                    WriteLog("Excp(2) - " + currentStep + " - " + excepErrorSave, 0, 0, functionName);
                                }
                                fileStream = null;
                            }
                            catch (Exception ex)
                            {
                                // Failures of the content request reach this catch; save failures
                                // are handled by the inner catch above.
                                var excepErrorMessage = ex.Message.ToString();

                                if (!(!excepErrorMessage.Contains("Error while copying content to a stream") && !excepErrorMessage.Contains("A task was canceled")) ||
                                    excepErrorMessage.Contains("System.OutOfMemoryException"))
                                {
                                    WriteLog("Excp(3) - " + currentStep + " - " + excepErrorMessage, 0, 0, functionName);
                                    // Transient fetch errors repeat the request up to two more times.
                                    // Other errors, and repeated failures, end the loop with isError set.
                                    if (fetchAttempt < 2)
                                    {
                                        fetchAttempt++;
                                        Thread.Sleep(2000);
                                        continue;
                                    }
                                }

                                // Any other message, for instance one naming an item that is not
                                // found, is recorded without a retry.
                                isError = true;
                                ERROR_MESSAGE = excepErrorMessage;
                                WriteLog("Excp(4) - " + currentStep + " - " + excepErrorMessage, 0, 0, functionName);
                            }
                            // Ends the fetch loop after a success, a recorded failure or the last
                            // retry.
                            break;
                        }
                    }

                    downloadUrl = null;
                    itemDrive = null;
                    fileStream = null;
                }
            }
            catch (Exception ex)
            {
                // ERROR_MESSAGE is overwritten with this message even when an earlier step had
                // already set one.
                isError = true;
                ERROR_MESSAGE = ex.Message.ToString();
                WriteLog("Excp(5) - " + currentStep + " - " + ex.Message.ToString(), 0, 0, functionName);
            }

            // Integrity check - after write loop.
            if (!isError)
            {
                // FILE_INTEGRITY_VERIFIED is written only inside this block. After an error or a
                // missing saveAs it keeps the value from an earlier call, and the method returns
                // false.
                if (System.IO.File.Exists(saveAs))
                {
                    WriteLog("DOWNLOADED => " + sFilePath, 0, 0, functionName);
                    // check file size if it matches from drive item.
                    Delimon.Win32.IO.FileInfo fi = new Delimon.Win32.IO.FileInfo(saveAs);
                    // On the single-stream routes, the expected size came from the same stream
                    // whose length sized the written buffer, so the check confirms the write. On
                    // the chunked routes, it compares the item's reported Size with the bytes
                    // actually appended, so a short or extra chunk shows as a mismatch.
                    long fileSize = fi.Length;

                    // sourceFilesize holds the size reported by the drive item or by the stream.
                    // If no branch updated it, it keeps the caller's value, which defaults to 0.
                    if (sourceFilesize == fileSize)
                    {
                        WriteLog("INTEGRITY VERIFIED => " + sFilePath, 0, 0, functionName);
                        FILE_INTEGRITY_VERIFIED = true;
                        // The error message is cleared only on verified success. A size mismatch
                        // leaves any earlier message in place.
                        ERROR_MESSAGE = "";
                        // The only place isSuccess becomes true.
                        isSuccess = true;
                    }
                    else
                    {
                        WriteLog("FILE INTEGRITY VERIFY - FAILED => " + sFilePath, 0, 0, functionName);
                        // A size mismatch sets no ERROR_MESSAGE; the method returns false with
                        // FILE_INTEGRITY_VERIFIED false.
                        FILE_INTEGRITY_VERIFIED = false;
                    }
                    fi = null;
                }
            }

            // Reached on every path except the early return when no item was found.
            WriteLog("END => File Path: " + sFilePath, 0, 0, functionName);
            return isSuccess;
        }
    }
}
