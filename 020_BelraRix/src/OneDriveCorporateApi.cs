/*
 * Downloads one file from Microsoft Graph storage to a local path, then checks that the saved
 * file's length matches the size the source reported. DownloadItemAndSaveAs first looks the item
 * up in one of three places, chosen by SHAREPOINT_SITE_ID and the drive id argument: a given
 * SharePoint drive, the site's default drive, or the user's OneDrive. If Graph answers that the
 * item or user was not found, it searches the user's shared-with-me list instead, and after one
 * particular Graph error it searches every drive of the site. Items over 104857600 bytes are
 * fetched in HTTP range chunks through the item's download URL, and smaller ones are read as one
 * stream. Results go out through shared members such as ONEDRIVE_FILE_ID, ERROR_MESSAGE and
 * FILE_INTEGRITY_VERIFIED. Token-related failures call GetAccessToken and jump back to repeat the
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using BelraRix.Dto;
using System.Net;
using User = Microsoft.Graph.User;
using IO = System.IO;

namespace BelraRix
{
    public partial class OneDriveCorporateApi
    {
        #region DOWNLOAD methods

        /// <summary>
        /// Returns true only when three things hold: no error was recorded, saveAs exists
        /// afterwards, and its length equals sourceFilesize. A non-empty sSharePointDriveID
        /// addresses that drive directly; otherwise the site or user drive is used. Exceptions
        /// inside the main try block are caught and logged through WriteLog, and many branches also
        /// copy the message to ERROR_MESSAGE rather than throwing. The method overwrites saveAs. It
        /// changes ONEDRIVE_FILE_ID and FILE_INTEGRITY_VERIFIED, and it may change
        /// OneDriveDownloadChunckSize.
        /// </summary>
        public async Task<bool> DownloadItemAndSaveAs(string sSharePointDriveID, string sourcePath, string sourceFilename, string saveAs)
        {
            // Set to true in one place only, the verification block at the end, so every path that
            // skips verification returns false.
            var FILE_DOWNLOAD_SUCCESS = false;

            string FILE_SIZE_FOUND = "";

            // Once any branch sets this flag, the verification block is skipped and the method
            // returns false, even if bytes were written to saveAs.
            var ERRORS_FOUND = false;

            // Stage marker, raised as the method moves on so that each log line shows how far it
            // got. It is written into log text only and never steers control flow.
            var nCURRENT_PROCESS = 0;

            var sFilePath = "";

            // Size reported by the source: the DriveItem size, or the content stream's Length in
            // the whole-stream branches. The verification step compares it with the saved file's
            // length.
            long sourceFilesize = 0;

            // Cleared at the start so a failed lookup does not leave the id from an earlier call
            // in place. It is set again only when an item is found.
            ONEDRIVE_FILE_ID = "";

            var sMethod = "DownloadItemAndSaveAs";

            try
            {
                // Joins the normalized folder and the file name with "/". For example, a
                // normalized path of "Shared/Reports" and a file "a.xlsx" give
                // "Shared/Reports/a.xlsx", while an empty normalized path gives just "a.xlsx".
                // Most Graph lookups below then prepend "/" to address the item from the drive
                // root.
                var sNormalizedSourcePath = NormalizeSharePointRelativePath(sourcePath);
                if (!string.IsNullOrEmpty(sNormalizedSourcePath))
                    sFilePath = $"{sNormalizedSourcePath}/{sourceFilename}";
                else
                    sFilePath = sourceFilename;

                nCURRENT_PROCESS = 1;

                WriteLog("START => File Path: " + sFilePath, 0, 0, sMethod);
                WriteLog("Filename: " + sourceFilename, 0, 0, sMethod);
                WriteLog("SP-SiteID: " + SHAREPOINT_SITE_ID, 0, 0, sMethod);
                WriteLog("SP-DrivID: " + sSharePointDriveID, 0, 0, sMethod);

                try
                {
                    // Validate_Account is called only when no Graph client exists yet. If it fails
                    // with an "access token has expired" message, GetAccessToken is called with
                    // the current AccessToken and the method waits 3 seconds. Any other failure is
                    // only logged, and the method goes on to the lookup.
                    if (graphClient == null)
                    {
                        Validate_Account();
                    }
                }
                catch (Exception excp)
                {
                    //  Token expired? - then refresh it
                    if (excp.Message.ToString().ToLower().Contains("access token has expired"))
                    {
                        WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                        GetAccessToken(AccessToken);
                        Thread.Sleep(3000);
                    }
                    else
                        WriteLog( $"Excp(VA) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                }

                nCURRENT_PROCESS = 2;

                // Filled by TryGetValue from the item's "@microsoft.graph.downloadUrl" entry in
                // AdditionalData, and cast to string when the range requests are built. It stays
                // null if the entry is absent.
                object downloadUrl;

                // Set only by a successful lookup in the block below. The check after the
                // shared-item search uses it to choose between downloading the main item and
                // returning false.
                DriveItem driveitem = null;

                // Content stream used by the shared-item branches. The main path uses its own
                // stream variables.
                Stream ditem = null;

                int nRetryDownload = 1;

            // Jump target for every token refresh in this method. The metadata lookup runs again
            // from here, but locals declared above, such as ERRORS_FOUND and driveitem, keep
            // whatever values they had. Nothing in the method counts these jumps.
            RetryDownload:
                try
                {
                    
                    WriteLog("SHAREPOINT_SITE_ID: " + SHAREPOINT_SITE_ID, 0, 0, sMethod);

                    // Chooses one of three lookup routes: a SharePoint drive by id when both site
                    // id and drive id are set, the site's default drive when only the site id is
                    // set, or the OneDrive of ONEDRIVE_USER_ID when no site id is set. The later
                    // whole-stream download follows the same choice.
                    if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                    {
                        WriteLog($"sSharePointDriveID: {sSharePointDriveID}", 0, 0, sMethod);

                        if (!string.IsNullOrEmpty(sSharePointDriveID))
                        {
                            // Only metadata is requested here. The content is fetched later,
                            // either as one stream or in ranges, depending on the size this item
                            // reports.
                            var dstreamItem = await graphClient.Drives[sSharePointDriveID].Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                            
                            driveitem = dstreamItem;
                        }
                        else
                        {
                            
                            // With a site id but no drive id, the item is looked up in the site's
                            // default drive. The result is kept as driveitem just as in the other
                            // routes.
                            var dstreamItem = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath)
                                .Request().GetAsync();
                            
                            driveitem = dstreamItem;
                            
                            WriteLog("cannot download file, Sharepoint site driver id is empty", 0, 0, sMethod);
                        }



                    }
                    else
                    {
                        //  Get FileId
                        WriteLog($"ONEDRIVE_USER_ID: {ONEDRIVE_USER_ID}", 0, 0, sMethod);

                        // Without a SharePoint site id, the file path is resolved from the root of
                        // the user's own OneDrive.
                        var dstreamItem = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                        
                        driveitem = dstreamItem;
                    }
                }
                catch (Exception excpDriveItem)
                {
                    // Any exception from the lookup lands here. Its message text decides what
                    // happens next: a token refresh, a shared-item search, or a recorded error.
                    WriteLog($"Excp() - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);
                    nCURRENT_PROCESS = 3;

                    // Timeout and token messages are matched case-insensitively, since both sides
                    // are lowercased. A match refreshes the token, waits 3 seconds and repeats the
                    // lookup from RetryDownload.
                    if (!string.IsNullOrEmpty(excpDriveItem.Message.ToString()))
                    {
                        //  The request timed out: Refresh the access
                        if (excpDriveItem.Message.ToString().ToLower().Contains("The request timed out".ToLower()) 
                            || excpDriveItem.Message.ToString().ToLower().Contains("code: invalidauthenticationtoken")
                            || excpDriveItem.Message.ToString().ToLower().Contains("the token is expired"))
                        {
                            WriteLog($"P-" + nCURRENT_PROCESS + " - Refreshing access token for The request timed out...", 0, 0, sMethod);

                            GetAccessToken(AccessToken);
                            Thread.Sleep(3000);

                            goto RetryDownload;
                        }

                    }

                    if (!string.IsNullOrEmpty(excpDriveItem.Message.ToString()))
                    {
                        // The not-found messages are matched case-sensitively. A message
                        // containing "Code: itemNotFound", "Code: ResourceNotFound" or "Message:
                        // User not found" sends the method into the shared-item search below. Any
                        // other message goes to the else branch at the end of this catch.
                        if ((excpDriveItem.Message.ToString().Contains("Code: ResourceNotFound") || excpDriveItem.Message.ToString().Contains("Message: User not found")) || excpDriveItem.Message.ToString().Contains("Code: itemNotFound"))
                        {

                            nCURRENT_PROCESS = 4;

                            // One counter for the whole shared search. All three whole-stream
                            // loops below share it, so transient stream errors get at most two
                            // retries in total, across all drives tried.
                            var nSharedFileRetryDownload = 0;

                            // Set only where a whole stream has been written to saveAs, just
                            // before the jump to VerifyDownloadedFile.
                            var bFILE_IS_FOUND_IN_SHARED = false;

                            long lFileSize = 0;

                            WriteLog("check file in shared items...", 0, 0, sMethod);

                            try
                            {
                                try
                                {
                                    // Lists the items shared with ONEDRIVE_USER_ID. Only the page
                                    // returned by this single request is examined; no further
                                    // pages are requested.
                                    var itemShared = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();

                                    nCURRENT_PROCESS = 5;

                                    // A null list records "No shared items found." as the error
                                    // and skips the whole search.
                                    if (itemShared != null)
                                    {
                                        WriteLog("itemShared.Count - " + itemShared.Count, 0, 0, sMethod);

                                        string sItemSharedId = "";

                                        string sItemDrvId = "";

                                        string sDirveItemId = "";

                                        // The raw sourcePath, not the normalized one, chooses the
                                        // search. With a folder given, the search collects the
                                        // distinct owner drive ids of shared entries that have no
                                        // File facet, and tries the full path in each of those
                                        // drives. With no folder, it looks for a matching file
                                        // entry directly in the shared list.
                                        if (!string.IsNullOrEmpty(sourcePath))
                                        {
                                            //  List of distinct drive id
                                            List<string> lstDriveIDs = itemShared.Where(c => c.File == null).Select(x => x.RemoteItem.ParentReference.DriveId).Distinct().ToList();

                                            WriteLog("lstDriveIDs.Count - " + lstDriveIDs.Count, 0, 0, sMethod);

                                            nCURRENT_PROCESS = 6;

                                            if (lstDriveIDs != null)
                                            {
                                                // Each drive is tried in turn. The id lookup and the
                                                // content fetch are separate requests, and a failed
                                                // id lookup is only logged, leaving sFileID empty.
                                                // An exception from the content fetch is swallowed
                                                // by the empty catch further down, and the loop
                                                // moves on to the next drive.
                                                foreach (var sDriveID in lstDriveIDs)
                                                {
                                                    string sFileID = "";

                                                    try
                                                    {
                                                        var sDriveUrlItem = await graphClient.Users[ONEDRIVE_USER_ID].Drives[sDriveID].Root.ItemWithPath("/" + sFilePath).Request().GetAsync();

                                                        sFileID = sDriveUrlItem.Id;
                                                    }
                                                    catch (Exception excp2)
                                                    {
                                                        WriteLog($"Excp(FileID) - {excp2.Message.ToString()}", 0, 0, sMethod);

                                                    }

                                                    try
                                                    {
                                                        ditem = await graphClient.Users[ONEDRIVE_USER_ID].Drives[sDriveID].Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();

                                                        nCURRENT_PROCESS = 7;

                                                        if (ditem != null)
                                                        {
                                                            // Retry loop for writing the stream. It is left by
                                                            // the jump to verification on success, by continue
                                                            // after a transient error while retries remain, or
                                                            // by break otherwise.
                                                            while (true)
                                                            {
                                                                try
                                                                {
                                                                    // The stream length is the size later compared with
                                                                    // the saved file.
                                                                    sourceFilesize = (int)ditem.Length;

                                                                    // FileMode.Create replaces any existing saveAs. The
                                                                    // code sizes one buffer to the stream's Length,
                                                                    // reads it with a single Read call, and writes
                                                                    // bytes.Length bytes.
                                                                    using (var fileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                                    {
                                                                        byte[] bytes = new byte[ditem.Length];
                                                                        ditem.Read(bytes, 0, (int)ditem.Length);

                                                                        fileStream.Write(bytes, 0, bytes.Length);

                                                                        ditem.Close();
                                                                        bytes = null;
                                                                    }

                                                                    // On success, the file id comes from the separate id
                                                                    // lookup above, and the jump goes straight to
                                                                    // verification past the rest of the search.
                                                                    bFILE_IS_FOUND_IN_SHARED = true;

                                                                    ONEDRIVE_FILE_ID = sFileID;

                                                                    goto VerifyDownloadedFile;
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    // Transient failures are recognized by these three
                                                                    // message fragments. While the shared counter is
                                                                    // below 2, the loop waits 2 seconds and rewrites the
                                                                    // file. Once both retries are used, a transient
                                                                    // failure falls through to the break without setting
                                                                    // ERRORS_FOUND, and the next drive is tried.
                                                                    if (excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException"))
                                                                    {
                                                                        WriteLog($"Excp(F) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);

                                                                        if (nSharedFileRetryDownload < 2)
                                                                        {
                                                                            nSharedFileRetryDownload++;
                                                                            Thread.Sleep(2000);
                                                                            WriteLog("Retry download - " + sFilePath, 0, 0, sMethod);
                                                                            continue;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // An expired token refreshes the access token and
                                                                        // restarts from the metadata lookup, not from this
                                                                        // drive.
                                                                        if (excp.Message.ToString().ToLower().Contains("access token has expired"))
                                                                        {
                                                                            WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                                                                            GetAccessToken(AccessToken);
                                                                            Thread.Sleep(3000);

                                                                            goto RetryDownload;
                                                                        }

                                                                        // Any other failure records the error, and the break
                                                                        // below moves on to the next drive. The recorded
                                                                        // ERRORS_FOUND stays set afterwards.
                                                                        ERRORS_FOUND = true;
                                                                        ERROR_MESSAGE = excp.Message.ToString();
                                                                        WriteLog($"Excp(1.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                                    }

                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }
                                                }

                                                // Reached when no drive in the list led to the jump
                                                // to VerifyDownloadedFile. This records a not-found
                                                // error for the full path.
                                                if (!bFILE_IS_FOUND_IN_SHARED)
                                                {
                                                    ERRORS_FOUND = true;
                                                    ERROR_MESSAGE = $"File not found - Filename: {sFilePath}";
                                                    WriteLog($"File not found - Filename: {sFilePath}", 0, 0, sMethod);
                                                }


                                            }
                                            else
                                            {
                                                ERRORS_FOUND = true;
                                                ERROR_MESSAGE = $"File not found - Filename: {sFilePath}";
                                                WriteLog($"File not found - Filename: {sFilePath}", 0, 0, sMethod);
                                            }

                                            lstDriveIDs = null;

                                        }
                                        else
                                        {
                                            // No folder was given, so the shared list itself is
                                            // searched.
                                            nCURRENT_PROCESS = 8;

                                            // Takes the first shared entry accepted by
                                            // GetFileItemWithFileName, or null if none is.
                                            var shareItem = itemShared.FirstOrDefault(GetFileItemWithFileName);

                                            if (shareItem != null)
                                            {
                                                // The shared entry's id becomes the reported file id
                                                // before any download is attempted.
                                                ONEDRIVE_FILE_ID = shareItem.Id;

                                                try
                                                {
                                                    // If Size has no value, reading .Value throws. The
                                                    // empty catch at the end of this block then swallows
                                                    // the exception, and the not-found check that
                                                    // follows records the error.
                                                    lFileSize = shareItem.Size.Value;

                                                    sourceFilesize = lFileSize;

                                                    // Entries larger than 104857600 bytes (100 × 1024 ×
                                                    // 1024) use the chunked routine, fed by the entry's
                                                    // download URL. Smaller entries are fetched as one
                                                    // stream by their item id.
                                                    if (shareItem.Size.Value > 104857600)
                                                    {
                                                        WriteLog(
                                                            $"File downloading using chunk routine(N). file name: {sFilePath}, file size: {shareItem.Size.Value}",
                                                            0, 0, sMethod);

                                                        string downloadFilepath = saveAs;

                                                        shareItem.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out downloadUrl);

                                                        // A chunk setting of zero is replaced with 5 in the
                                                        // member itself, so later calls see 5 as well.
                                                        if (OneDriveDownloadChunckSize == 0) OneDriveDownloadChunckSize = 5;

                                                        // The setting counts mebibytes. For example, 5 gives
                                                        // 5 × 1024 × 1024 = 5242880 bytes per range request.
                                                        int nChunkSize = (int)(OneDriveDownloadChunckSize * 1024) * 1024;

                                                        // With the override flag, the chunk size ignores the
                                                        // setting and is 32 × 1024 × 1000 = 32768000 bytes.
                                                        if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                            nChunkSize = (int)(32 * 1024) * 1000;

                                                        WriteLog($"File downloading chunk size: {nChunkSize}", 0, 0, sMethod);

                                                        try
                                                        {
                                                            // Same chunk arithmetic as the main path below: full
                                                            // chunks by integer division, plus one more when the
                                                            // remainder is not zero.
                                                            int chunkCount = Convert.ToInt32(lFileSize / nChunkSize);

                                                            int chunkSize = nChunkSize;

                                                            var totalBytesRead = 0L;

                                                            byte[] buffer;

                                                            long currentChunkRangeFrom = 0;

                                                            long currentChunkRangeTo = 0;

                                                            var needToRetryDownload = false;

                                                            int finalChunkSize = Convert.ToInt32(lFileSize % nChunkSize);

                                                            if (finalChunkSize > 0)
                                                                chunkCount++;

                                                            WriteLog("Total chunks: " + chunkCount, 0, 0, sMethod);

                                                            nCURRENT_PROCESS = 11;

                                                            try
                                                            {
                                                                // Creates or truncates saveAs once. Each chunk is
                                                                // appended in order through this single handle.
                                                                using (var file = IO.File.Create(downloadFilepath))
                                                                {
                                                                    for (int currentChunk = 0; currentChunk < chunkCount; currentChunk++)
                                                                    {
                                                                        try
                                                                        {
                                                                            // Sets TLS 1.2 as the process-wide protocol for
                                                                            // ServicePointManager before each chunk. A failure
                                                                            // here is ignored.
                                                                            ServicePointManager.SecurityProtocol = 
                                                                                SecurityProtocolType.Tls12;

                                                                        }
                                                                        catch (Exception excp)
                                                                        {
                                                                        }

                                                                        WriteLog("Current chunk: " + currentChunk + "(of)" + chunkCount, 0, 0, sMethod);
                                                                        // Counts retries for this chunk only. It starts at
                                                                        // zero for every chunk.
                                                                        int chunkRetryCount = 0;

                                                                    RetryChunkShared:
                                                                        try
                                                                        {
                                                                            // Only the last chunk, and only when the file size
                                                                            // is not a whole multiple of the chunk size, is
                                                                            // shortened to the remainder.
                                                                            if (currentChunk == chunkCount - 1 && finalChunkSize > 0)
                                                                            {
                                                                                chunkSize = finalChunkSize;
                                                                            }

                                                                            // A retry keeps the From and To values of the failed
                                                                            // attempt and only waits 2 seconds. A first attempt
                                                                            // computes an inclusive range that starts at
                                                                            // totalBytesRead.
                                                                            if (!needToRetryDownload)
                                                                            {
                                                                                currentChunkRangeFrom = totalBytesRead;
                                                                                currentChunkRangeTo = chunkSize + totalBytesRead - 1;
                                                                            }
                                                                            else
                                                                            {
                                                                                needToRetryDownload = false;

                                                                                Thread.Sleep(2000);
                                                                            }

                                                                            // The request goes straight to the download URL,
                                                                            // carrying only a Range header. No authorization
                                                                            // header is set on this client.
                                                                            var clientBlockDl = new HttpClient();

                                                                            WriteLog($"Current chunk RangeFrom: {currentChunkRangeFrom}", 0, 0, sMethod);
                                                                            WriteLog($"Current chunk RangeTo: {currentChunkRangeTo}", 0, 0, sMethod);

                                                                            var request = new HttpRequestMessage(HttpMethod.Get, (string)downloadUrl);
                                                                            request.Headers.Range = new RangeHeaderValue(currentChunkRangeFrom, currentChunkRangeTo);

                                                                            var xHttpResponseMessage = await clientBlockDl.SendAsync(request);

                                                                            // A non-success status throws here. Its message
                                                                            // matches none of the transient fragments, so the
                                                                            // catch below records it as an error.
                                                                            xHttpResponseMessage.EnsureSuccessStatusCode();

                                                                            using (var ditemStream = await xHttpResponseMessage.Content.ReadAsStreamAsync())
                                                                            {
                                                                                // Buffer sized to the planned chunk. Reads are
                                                                                // repeated until the response stream returns 0.
                                                                                buffer = new byte[chunkSize];

                                                                                int bytesRead = 0;

                                                                                do
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        // Each read writes exactly bytesRead bytes, and both
                                                                                        // branches of the override check write the same
                                                                                        // count.
                                                                                        bytesRead = ditemStream.Read(buffer, 0, buffer.Length);

                                                                                        if (bytesRead > 0)
                                                                                        {
                                                                                            // With the override flag only the bytes received are
                                                                                            // written. Otherwise the same count of bytes is
                                                                                            // written for each read.
                                                                                            if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                                                                file.Write(buffer, 0, bytesRead);  
                                                                                            else
                                                                                                file.Write(buffer, 0, bytesRead);
                                                                                        }
                                                                                        else
                                                                                        {


                                                                                            // At end of stream, the response and the stream are
                                                                                            // disposed early. Errors while closing are ignored,
                                                                                            // and the using block disposes the stream again.
                                                                                            try
                                                                                            {
                                                                                                xHttpResponseMessage.Dispose();

                                                                                                ditemStream.Flush();
                                                                                                ditemStream.Dispose();
                                                                                                ditemStream.Close();

                                                                                                buffer = null;
                                                                                            }
                                                                                            catch (Exception excpCloseBytesRead)
                                                                                            {

                                                                                            }

                                                                                        }


                                                                                    }
                                                                                    catch (Exception excp)
                                                                                    {
                                                                                        // Read and write failures are handled here inside
                                                                                        // the loop. They set ERRORS_FOUND and never reach
                                                                                        // the chunk retry.
                                                                                        WriteLog($"Excp(1.2) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                                                        ERRORS_FOUND = true;
                                                                                        ERROR_MESSAGE = excp.Message.ToString();
                                                                                    }
                                                                                }
                                                                                while (bytesRead > 0);
                                                                            }

                                                                            // The offset advances by chunkSize, the planned
                                                                            // length of the range, which is also the next
                                                                            // range's start.
                                                                            totalBytesRead += chunkSize;
                                                                        }
                                                                        catch (Exception excp)
                                                                        {
                                                                            // Same transient messages as the whole-file path:
                                                                            // each retry re-requests the same range after 2
                                                                            // seconds, at most twice.
                                                                            if ((excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException")) && chunkRetryCount++ < 2)
                                                                            {
                                                                                // A transient failure from the request or the stream
                                                                                // setup retries the same range at most twice, after
                                                                                // a 2-second wait.
                                                                                WriteLog($"Excp(2.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);

                                                                                needToRetryDownload = true;

                                                                                goto RetryChunkShared;
                                                                            }

                                                                            // Once retries are used up, or for any other
                                                                            // message, the error is recorded and the loop goes
                                                                            // on to the next chunk. The method still ends
                                                                            // without success because ERRORS_FOUND is set.
                                                                            ERRORS_FOUND = true;
                                                                            ERROR_MESSAGE = excp.Message.ToString();
                                                                            WriteLog($"Excp(3.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                // Catches failures from creating the file or from
                                                                // outside the per-chunk handler.
                                                                ERRORS_FOUND = true;
                                                                WriteLog($"Excp(4.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                            }

                                                            buffer = null;
                                                        }
                                                        catch (Exception excp)
                                                        {
                                                            ERRORS_FOUND = true;
                                                            FILE_SIZE_FOUND = excpDriveItem.Message.ToString();
                                                            WriteLog($"Excp(5.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                        }
                                                    }
                                                    else
                                                    {

                                                        WriteLog(
                                                            $"File downloading using normal routine. file name: {sFilePath}, file size: {shareItem.Size.Value}",
                                                            0, 0, sMethod);

                                                        // Content is fetched by item id from the owner's
                                                        // drive, named by
                                                        // RemoteItem.ParentReference.DriveId. If RemoteItem
                                                        // is null, the exception is swallowed by the empty
                                                        // catch below.
                                                        ditem = await graphClient.Users[ONEDRIVE_USER_ID].Drives[shareItem.RemoteItem.ParentReference.DriveId].Items[shareItem.Id]
                                                            .Content.Request().GetAsync();

                                                        // Same write-and-retry loop as in the folder search,
                                                        // sharing the same retry counter.
                                                        if (ditem != null)
                                                        {
                                                            while (true)
                                                            {
                                                                try
                                                                {
                                                                    sourceFilesize = (int)ditem.Length;

                                                                    using (var fileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                                    {
                                                                        byte[] bytes = new byte[ditem.Length];
                                                                        ditem.Read(bytes, 0, (int)ditem.Length);


                                                                        fileStream.Write(bytes, 0, bytes.Length);

                                                                        ditem.Close();
                                                                        bytes = null;


                                                                    }

                                                                    // ONEDRIVE_FILE_ID was already set from the shared
                                                                    // entry, so only the flag is set before the jump.
                                                                    bFILE_IS_FOUND_IN_SHARED = true;

                                                                    goto VerifyDownloadedFile;
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    // Transient fragments retry with the shared counter;
                                                                    // otherwise the same handling as in the folder
                                                                    // search applies.
                                                                    if (excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException"))
                                                                    {
                                                                        WriteLog($"Excp(F) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);

                                                                        if (nSharedFileRetryDownload < 2)
                                                                        {
                                                                            nSharedFileRetryDownload++;
                                                                            Thread.Sleep(2000);
                                                                            WriteLog("Retry download - " + sFilePath, 0, 0, sMethod);
                                                                            continue;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // An expired token restarts the whole download from
                                                                        // the metadata lookup.
                                                                        if (excp.Message.ToString().ToLower().Contains("access token has expired"))
                                                                        {
                                                                            WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                                                                            GetAccessToken(AccessToken);
                                                                            Thread.Sleep(3000);

                                                                            goto RetryDownload;
                                                                        }

                                                                        ERRORS_FOUND = true;
                                                                        ERROR_MESSAGE = excp.Message.ToString();
                                                                        WriteLog($"Excp(2.2) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                                    }

                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }


                                            }

                                            // Reached when the entry was missing, or when no
                                            // whole-stream write jumped to VerifyDownloadedFile.
                                            // This records a not-found error for the path.
                                            if (!bFILE_IS_FOUND_IN_SHARED)
                                            {
                                                ERRORS_FOUND = true;
                                                ERROR_MESSAGE = $"File not found - Filename: {sFilePath}";
                                                WriteLog($"File not found - Filename: {sFilePath}", 0, 0, sMethod);
                                            }

                                            shareItem = null;
                                        }

                                        sItemSharedId = null;

                                        sItemDrvId = null;

                                        sDirveItemId = null;

                                    }
                                    else
                                    {
                                        // A null shared list counts as a failure of the search.
                                        ERRORS_FOUND = true;
                                        ERROR_MESSAGE = "No shared items found.";
                                        WriteLog("No shared items found.", 0, 0, sMethod);
                                    }
                                    itemShared = null;
                                }
                                catch (ServiceException exsp)
                                {
                                    // Only a ServiceException whose message contains "General
                                    // exception while processing" starts the site-wide scan. Any
                                    // other ServiceException is caught here without setting an
                                    // error. The method then reaches the check on driveitem with
                                    // no item and returns false.
                                    if (exsp.Message.Contains("General exception while processing"))
                                    {
                                        try
                                        {
                                            WriteLog("Downloaded shared file(N): " + SHAREPOINT_SITE_ID, 0, 0, sMethod);

                                            // Lists every drive of SHAREPOINT_SITE_ID and tries
                                            // the file path in each one.
                                            var siteDrives = await graphClient.Sites[SHAREPOINT_SITE_ID].Drives.Request().GetAsync();

                                            WriteLog("Downloaded shared file(N1): " + sFilePath, 0, 0, sMethod);

                                            // In each drive, the metadata lookup gives the file
                                            // id, and a second request gets the content. A
                                            // ServiceException from either is logged with the
                                            // drive's name and error code, and the next drive is
                                            // tried.
                                            foreach (var siteDrive in siteDrives)
                                            {
                                                try
                                                {
                                                    WriteLog(string.Format("Found file in drive: {0} ; ID: {1}", siteDrive.Name, siteDrive.Id), 0, 0, sMethod);

                                                    var siteDriveItem = await graphClient.Sites[SHAREPOINT_SITE_ID].Drives[siteDrive.Id].Root.ItemWithPath(sFilePath).Request().GetAsync();

                                                    var sFileID = siteDriveItem.Id;

                                                    WriteLog(string.Format("sFileID: {0}", siteDriveItem.Id), 0, 0, sMethod);

                                                    var siteDriveStream = await graphClient.Sites[SHAREPOINT_SITE_ID].Drives[siteDrive.Id].Root.ItemWithPath(sFilePath).Content.Request().GetAsync();

                                                    WriteLog("Downloaded shared file(N3): " + sFilePath, 0, 0, sMethod);

                                                    if (siteDriveStream != null)
                                                    {
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                WriteLog("Downloaded shared file(N4): " + sFilePath, 0, 0, sMethod);

                                                                // Same single-buffer write as the other whole-stream
                                                                // branches. On success, the file id is set and
                                                                // control jumps to verification.
                                                                sourceFilesize = (int)siteDriveStream.Length;

                                                                using (var fileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                                                {
                                                                    byte[] bytes = new byte[siteDriveStream.Length];
                                                                    siteDriveStream.Read(bytes, 0, (int)siteDriveStream.Length);

                                                                    fileStream.Write(bytes, 0, bytes.Length);

                                                                    siteDriveStream.Close();
                                                                    bytes = null;
                                                                }

                                                                bFILE_IS_FOUND_IN_SHARED = true;

                                                                ONEDRIVE_FILE_ID = sFileID;

                                                                WriteLog("Downloaded shared file(N5): " + sFilePath, 0, 0, sMethod);

                                                                goto VerifyDownloadedFile;
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                // Transient stream failures use the same shared
                                                                // two-retry counter as the other shared-item
                                                                // branches.
                                                                if (excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException"))
                                                                {
                                                                    WriteLog($"Excp(F) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);

                                                                    if (nSharedFileRetryDownload < 2)
                                                                    {
                                                                        nSharedFileRetryDownload++;
                                                                        Thread.Sleep(2000);
                                                                        WriteLog("Retry download - " + sFilePath, 0, 0, sMethod);
                                                                        continue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Token failures here match three messages: expired
                                                                    // access token, invalid authentication token, or
                                                                    // expired token. Each refreshes the token and
                                                                    // restarts from RetryDownload.
                                                                    if (excp.Message.ToString().ToLower().Contains("access token has expired")
                                                                        || excp.Message.ToString().ToLower().Contains("code: invalidauthenticationtoken")
                                                                        || excp.Message.ToString().ToLower().Contains("the token is expired"))
                                                                    {
                                                                        WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                                                                        GetAccessToken(AccessToken);
                                                                        Thread.Sleep(3000);

                                                                        goto RetryDownload;
                                                                    }

                                                                    // Any other write failure records the error and
                                                                    // breaks out, and the next site drive is tried.
                                                                    ERRORS_FOUND = true;
                                                                    ERROR_MESSAGE = excp.Message.ToString();
                                                                    WriteLog($"Excp(1.1) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                                }

                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (ServiceException excpDrive)
                                                {
                                                    WriteLog($"Excp(3.2-N1) ServiceExcp1 - {nCURRENT_PROCESS} - {excpDrive.Message.ToString()}", 0, 0, sMethod);
                                                    WriteLog(string.Format("Drive {0}: {1} - {2}", siteDrive.Name, excpDrive.Error.Code, excpDrive.Message), 0, 0, sMethod);
                                                }
                                            }
                                        }
                                        catch (ServiceException excpDrives)
                                        {
                                            WriteLog($"Excp(3.2-N2) ServiceExcp1 - {nCURRENT_PROCESS} - {excpDrives.Message.ToString()}", 0, 0, sMethod);
                                        }
                                    }
                                }
                                catch (Exception excp)
                                {
                                    // Catches non-Graph exceptions from the shared search and
                                    // records them as the error.
                                    ERRORS_FOUND = true;
                                    ERROR_MESSAGE = excp.Message.ToString();
                                    WriteLog($"Excp(3.2) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                }
                            }
                            catch (ServiceException excpService)
                            {
                                // Handles a ServiceException that escapes the inner handlers. The
                                // message, the inner exception and the stack trace are logged
                                // separately.
                                ERRORS_FOUND = true;
                                ERROR_MESSAGE = excpService.Message.ToString();
                                WriteLog($"Excp(3.2) ServiceExcp - {nCURRENT_PROCESS} - {excpService.Message.ToString()}", 0, 0, sMethod);

                                if (excpService.InnerException != null)
                                    WriteLog($"Excp(3.2) ServiceExcp - {nCURRENT_PROCESS} - {excpService.InnerException.ToString()}", 0, 0, sMethod);

                                if (excpService.StackTrace != null)
                                    WriteLog($"Excp(3.2) ServiceExcp - {nCURRENT_PROCESS} - {excpService.StackTrace.ToString()}", 0, 0, sMethod);
                            }
                            catch (Exception excp)
                            {
                                // For exceptions that escape the inner handlers, not-found
                                // messages are only logged, without setting ERRORS_FOUND. An
                                // expired token restarts the lookup, and any other message is
                                // recorded as the error.
                                if (excp.Message.ToString().Contains("Code: ResourceNotFound") || excp.Message.ToString().Contains("Message: User not found"))
                                {
                                    WriteLog($"Excp(Resource/User Not Found) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);
                                }
                                else if (excp.Message.ToString().Contains("ItemNotFound"))
                                {
                                    WriteLog($"Excp(ItemNotFound) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);
                                }
                                else
                                {
                                    if (excp.Message.ToString().ToLower().Contains("access token has expired"))
                                    {
                                        WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                                        GetAccessToken(AccessToken);
                                        Thread.Sleep(3000);

                                        goto RetryDownload;
                                    }

                                    ERRORS_FOUND = true;
                                    ERROR_MESSAGE = excp.Message.ToString();
                                    WriteLog($"Excp(3.2) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                }
                            }

                        }
                        else
                        {
                            // Reached when the lookup failed with a message that is neither
                            // not-found nor one of the three refresh messages at the top of this
                            // catch. The shared list is requested once more before the token
                            // check. If that request throws, the outer catch at the end of the
                            // method records the failure.
                            var itemSharedRecheck = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();

                            if (excpDriveItem.Message.ToString().ToLower().Contains("access token has expired")
                                || excpDriveItem.Message.ToString().ToLower().Contains("code: invalidauthenticationtoken")
                                || excpDriveItem.Message.ToString().ToLower().Contains("the token is expired"))
                            {
                                WriteLog("P-" + nCURRENT_PROCESS + " - Refresh access token...", 0, 0, sMethod);

                                GetAccessToken(AccessToken);
                                Thread.Sleep(3000);

                                goto RetryDownload;
                            }

                            // No refresh message matched, so the lookup error itself becomes the
                            // recorded error.
                            ERRORS_FOUND = true;
                            ERROR_MESSAGE = excpDriveItem.Message.ToString();
                            WriteLog($"Excp(4.2) - {nCURRENT_PROCESS} - {excpDriveItem.Message.ToString()}", 0, 0, sMethod);
                        }
                    }
                }



                // The main item path starts here. It is reached after a successful lookup, or
                // after a shared search that did not jump to verification.
                nCURRENT_PROCESS = 9;

                if (driveitem != null)
                {
                    // The id of the item found by the main lookup becomes the reported file id.
                    ONEDRIVE_FILE_ID = driveitem.Id;

                    nCURRENT_PROCESS = 10;

                    // Get the meta data                        
                    long lFileSize = (long)(driveitem.Size.Value);

                    // The size reported by the metadata is what the saved file must match.
                    sourceFilesize = lFileSize;

                    // Items larger than 104857600 bytes are downloaded in ranges through the
                    // download URL. Smaller ones are fetched again as one content stream.
                    if (driveitem.Size.Value > 104857600)
                    {
                        WriteLog($"File downloading using chunk routine. file name: {sFilePath}, file size: {driveitem.Size.Value}", 0, 0, sMethod);

                        string downloadFilepath = saveAs;



                        // Reads the download URL from the item's additional data. The range
                        // requests below use it without Graph credentials.
                        driveitem.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out downloadUrl);



                        // Same default as in the shared path: a zero setting becomes 5, and the
                        // member keeps that value.
                        if (OneDriveDownloadChunckSize == 0) OneDriveDownloadChunckSize = 5;

                        // Chunk length in bytes. For example, a setting of 8 gives 8 × 1024 × 1024
                        // = 8388608.
                        int nChunkSize = (int)(OneDriveDownloadChunckSize * 1024) * 1024;

                        if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                            nChunkSize = (int)(32 * 1024) * 1000;

                        WriteLog($"File downloading chunk size: {nChunkSize}", 0, 0, sMethod);

                        try
                        {
                            // Example with 5242880-byte chunks and a 120000000-byte file:
                            // 120000000 / 5242880 gives 22 full chunks, the remainder is 4656640,
                            // and so chunkCount becomes 23.
                            int chunkCount = Convert.ToInt32(lFileSize / nChunkSize);

                            int chunkSize = nChunkSize;

                            var totalBytesRead = 0L;

                            byte[] buffer;

                            long currentChunkRangeFrom = 0;

                            long currentChunkRangeTo = 0;

                            var needToRetryDownload = false;

                            // For the example above, the last chunk runs from 115343360 to
                            // 119999999, which is 4656640 bytes, so the ranges end exactly at the
                            // file's last byte.
                            int finalChunkSize = Convert.ToInt32(lFileSize % nChunkSize);

                            if (finalChunkSize > 0)
                                chunkCount++;

                            WriteLog("Total chunks: " + chunkCount, 0, 0, sMethod);

                            nCURRENT_PROCESS = 11;

                            try
                            {
                                // saveAs is created or truncated once, and every chunk is appended
                                // through this one handle in order.
                                using (var file = IO.File.Create(downloadFilepath))
                                {
                                    for (int currentChunk = 0; currentChunk < chunkCount; currentChunk++)
                                    {
                                        try
                                        {
                                            // Sets TLS 1.2 process-wide before each chunk. A
                                            // failure here is ignored.
                                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                        }
                                        catch (Exception excp)
                                        {
                                        }

                                        WriteLog("Current chunk: " + currentChunk + "(of)" + chunkCount, 0, 0, sMethod);
                                        // Starts at zero for each chunk. The post-increment test
                                        // in the catch allows attempts at counts 0 and 1, which
                                        // makes two retries.
                                        int chunkRetryCount = 0;

                                    // Retry target for transient chunk failures. The From/To range
                                    // is kept, for at most two retries.
                                    RetryChunk:
                                        try
                                        {
                                            // Shortens only the last chunk, and only when there is
                                            // a remainder. With no remainder, every chunk keeps
                                            // the full size.
                                            if (currentChunk == chunkCount - 1 && finalChunkSize > 0)
                                            {
                                                chunkSize = finalChunkSize;
                                            }

                                            // For chunk 0 of 5242880 bytes, the range is 0 to
                                            // 5242879, and chunk 1 is 5242880 to 10485759. A retry
                                            // skips this computation and reuses the range of the
                                            // failed attempt.
                                            if (!needToRetryDownload)
                                            {
                                                currentChunkRangeFrom = totalBytesRead;
                                                currentChunkRangeTo = chunkSize + totalBytesRead - 1;
                                            }
                                            else
                                            {
                                                needToRetryDownload = false;

                                                Thread.Sleep(2000);
                                            }

                                            // A new HttpClient is created for each attempt, and
                                            // the request goes straight to the download URL.
                                            var clientBlockDl = new HttpClient();

                                            WriteLog($"Current chunk RangeFrom: {currentChunkRangeFrom}", 0, 0, sMethod);
                                            WriteLog($"Current chunk RangeTo: {currentChunkRangeTo}", 0, 0, sMethod);



                                            var request = new HttpRequestMessage(HttpMethod.Get, (string)downloadUrl);
                                            // RangeHeaderValue takes inclusive bounds, so To is
                                            // From plus chunkSize minus one.
                                            request.Headers.Range = new RangeHeaderValue(currentChunkRangeFrom, currentChunkRangeTo);

                                            var xHttpResponseMessage = await clientBlockDl.SendAsync(request);

                                            // Throws for any non-success status. That message is
                                            // not a transient one, so the chunk is recorded as an
                                            // error.
                                            xHttpResponseMessage.EnsureSuccessStatusCode();

                                            using (var ditemStream = await xHttpResponseMessage.Content.ReadAsStreamAsync())
                                            {
                                                // Buffer sized to the planned chunk length. The loop
                                                // below reads until the response stream returns 0.
                                                buffer = new byte[chunkSize];

                                                int bytesRead = 0;



                                                do
                                                {
                                                    try
                                                    {
                                                        // Each read writes only the bytes returned by that
                                                        // read, whichever branch the override flag picks.
                                                        bytesRead = ditemStream.Read(buffer, 0, buffer.Length);

                                                        if (bytesRead > 0)
                                                        {

                                                            // Writes are trimmed to the bytes actually read,
                                                            // with or without the override flag.
                                                            if (ONEDRIVE_WRITE_FILE_OVERRIDE)
                                                                file.Write(buffer, 0, bytesRead);
                                                            else
                                                                file.Write(buffer, 0, bytesRead);


                                                        }
                                                        else
                                                        {


                                                            try
                                                            {
                                                                // At end of stream, the response and the stream are
                                                                // disposed early. Failures while closing are
                                                                // ignored.
                                                                xHttpResponseMessage.Dispose();

                                                                ditemStream.Flush();
                                                                ditemStream.Dispose();
                                                                ditemStream.Close();

                                                                buffer = null;
                                                            }
                                                            catch (Exception excpCloseBytesRead)
                                                            {

                                                            }

                                                        }

                                                    }
                                                    catch (Exception excp)
                                                    {
                                                        // Read and write errors are caught inside the read
                                                        // loop. They set ERRORS_FOUND and are never retried.
                                                        WriteLog($"Excp(1.3) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                                        ERRORS_FOUND = true;
                                                        ERROR_MESSAGE = excp.Message.ToString();
                                                    }
                                                }
                                                while (bytesRead > 0);
                                            }

                                            // Advances the next range start by the planned chunk
                                            // length, not by a count of bytes read.
                                            totalBytesRead += chunkSize;
                                        }
                                        catch (Exception excp)
                                        {
                                            // Trace: the first failure tests 0 < 2 and retries
                                            // with the count now 1, the second tests 1 < 2 and
                                            // retries, and the third tests 2 < 2, fails, and
                                            // records the error.
                                            if ((excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException")) && chunkRetryCount++ < 2)
                                            {
                                                WriteLog($"Excp(2.3) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);

                                                needToRetryDownload = true;

                                                goto RetryChunk;
                                            }

                                            // After a non-retryable failure, the loop continues
                                            // with the next chunk. The method still returns false
                                            // because ERRORS_FOUND is set.
                                            ERRORS_FOUND = true;
                                            ERROR_MESSAGE = excp.Message.ToString();
                                            WriteLog($"Excp(3.3) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                        }
                                    }
                                }
                            }
                            catch (Exception excp)
                            {
                                // Catches failures from creating saveAs or from outside the
                                // per-chunk handler. ERROR_MESSAGE is not changed here.
                                ERRORS_FOUND = true;
                                WriteLog($"Excp(4.3) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                            }

                            buffer = null;
                        }
                        catch (Exception excp)
                        {
                            ERRORS_FOUND = true;
                            FILE_SIZE_FOUND = excp.Message.ToString();
                            WriteLog($"Excp(5.2) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                        }
                    }
                    else
                    {


                        // Sets the process-wide TLS protocol before the single-stream download. A
                        // failure to set it is ignored.
                        try
                        {
                            //Download file using SSL - Security protfacol TLS 1.2:
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        }
                        catch (Exception excp)
                        {
                        }

                        nCURRENT_PROCESS = 12;

                        // One counter shared by both catch blocks below, so transient errors get
                        // two retries in total for this download.
                        int noChunkRetryCount = 0;
                        WriteLog($"File downloading using normal routine. file name: {sFilePath}, file size: {driveitem.Size.Value}", 0, 0, sMethod);

                    // Transient stream errors jump back here and refetch the content after 2
                    // seconds, at most twice.
                    RetryDownloadNoChunk:
                        try
                        {
                            Stream ditemNoChunkSize = null;


                            // The content is fetched by the same route as the metadata lookup.
                            // With a site id but no drive id, the metadata is looked up again as
                            // well.
                            if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                            {


                                if (!string.IsNullOrEmpty(sSharePointDriveID))
                                {
                                    ditemNoChunkSize = await graphClient.Drives[sSharePointDriveID].Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();

                                }
                                else
                                {
                                    // With no drive id, the item metadata and the content are
                                    // fetched from the site's default drive.
                                    driveitem = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath)
                                            .Request().GetAsync();
                                    ditemNoChunkSize = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath)
                                            .Content.Request().GetAsync();


                                }
                            }
                            else
                            {

                                // Without a site id, the content comes from the user's OneDrive
                                // root by path.
                                ditemNoChunkSize = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();

                            }


                            try
                            {
                                // Removes any earlier copy of saveAs. A failure here is ignored,
                                // and FileMode.Create below truncates the file anyway.
                                if (IO.File.Exists(saveAs))
                                {
                                    IO.File.Delete(saveAs);
                                }
                            }
                            catch (Exception excp)
                            {
                                //  Silent excp... it may or maynot delete
                            }


                            try
                            {

                                using (var fileStream = new FileStream(saveAs, FileMode.Create, FileAccess.Write))
                                {
                                    // The buffer is sized to the stream's Length, filled by a
                                    // single Read call, and written out in full.
                                    byte[] bytes = new byte[ditemNoChunkSize.Length];
                                    ditemNoChunkSize.Read(bytes, 0, (int)ditemNoChunkSize.Length);

                                    fileStream.Write(bytes, 0, bytes.Length);

                                    ditemNoChunkSize.Close();
                                    bytes = null;


                                }
                            }
                            catch (Exception excp)
                            {
                                // Transient fragments retry the whole content request after 2
                                // seconds while the shared counter allows. Any other failure
                                // records the error.
                                if ((excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException")) && noChunkRetryCount++ < 2)
                                {
                                    WriteLog($"Excp(1.4) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);

                                    //  Retry after the silence
                                    Thread.Sleep(2000);
                                    goto RetryDownloadNoChunk;
                                }
                                else
                                {
                                    ERRORS_FOUND = true;
                                    ERROR_MESSAGE = excp.Message.ToString();
                                    WriteLog($"Excp(2.4) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                                }

                            }
                            ditemNoChunkSize = null;
                        }
                        catch (Exception excp)
                        {
                            // Catches failures of the content request itself and applies the same
                            // two-retry rule, sharing the counter with the inner catch.
                            if ((excp.Message.Contains("Error while copying content to a stream") || excp.Message.Contains("A task was canceled") || excp.Message.Contains("System.OutOfMemoryException")) && noChunkRetryCount++ < 2)
                            {
                                WriteLog($"Excp(3.4) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);

                                Thread.Sleep(2000);
                                goto RetryDownloadNoChunk;
                            }

                            ERRORS_FOUND = true;
                            ERROR_MESSAGE = excp.Message.ToString();
                            WriteLog($"Excp(4.4) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
                        }
                    }


                }
                else
                {
                    // Reached when the main lookup found no item and the shared search did not
                    // jump to verification. It returns at once, without verification or the END
                    // log, whatever error the search recorded.
                    return false;
                }




                // Drops the references to the URL, the item and the stream before verification.
                downloadUrl = null;

                driveitem = null;

                ditem = null;
            }
            catch (Exception excp)
            {
                ERRORS_FOUND = true;
                ERROR_MESSAGE = excp.Message.ToString();
                WriteLog($"Excp(5.3) - {nCURRENT_PROCESS} - {excp.Message.ToString()}", 0, 0, sMethod);
            }

        // Reached by falling through from the main path and by the jumps from the shared-item
        // branches. Verification runs only when no error was recorded.
        VerifyDownloadedFile:
            if (!ERRORS_FOUND)
            {

                //  Verify file integrity
                //  make sure the file exist:
                if (IO.File.Exists(saveAs))
                {
                    //  Then verify the file size is equavaletto the source:
                    WriteLog("DOWNLOADED => " + sFilePath, 0, 0, sMethod);


                    // Reads the length of the saved file to compare it with the size the source
                    // reported.
                    Delimon.Win32.IO.FileInfo fDownloadedFile = new Delimon.Win32.IO.FileInfo(saveAs);

                    long fDownloadedFileSize = fDownloadedFile.Length;

                    // For example, a source size of 2048 and a saved length of 2048 set
                    // FILE_INTEGRITY_VERIFIED, clear ERROR_MESSAGE and make the method return
                    // true.
                    if (sourceFilesize == fDownloadedFileSize)
                    {
                        //  File integrity has been verified
                        WriteLog("INTEGRITY VERIFIED => " + sFilePath, 0, 0, sMethod);
                        FILE_INTEGRITY_VERIFIED = true;
                        ERROR_MESSAGE = "";
                        FILE_DOWNLOAD_SUCCESS = true;
                    }
                    else
                    {
                        // On a size mismatch, FILE_INTEGRITY_VERIFIED is cleared and the method
                        // returns false, with ERROR_MESSAGE left as it was.
                        WriteLog("FILE INTEGRITY VERIFY - FAILED => " + sFilePath, 0, 0, sMethod);
                        FILE_INTEGRITY_VERIFIED = false;

                    }

                    fDownloadedFile = null;
                }
            }

            WriteLog("END => File Path: " + sFilePath, 0, 0, sMethod);

            // True only when verification passed. A missing file, a recorded error or a size
            // mismatch all return false.
            return FILE_DOWNLOAD_SUCCESS;
        }
        #endregion DOWNLOAD methods
    }
}
