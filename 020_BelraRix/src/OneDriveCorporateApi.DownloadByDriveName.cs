/*
 * Downloads one file from a OneDrive or SharePoint drive through Microsoft Graph to a local path,
 * then checks that the saved length matches the size reported by the source. The method first
 * resolves the path under the configured site drive or user drive. If the lookup error text
 * reports a missing resource, user or item, it falls back to the items shared with the user: it
 * either tries each drive that holds a shared folder, or matches a shared file by name. Large
 * files are fetched in byte ranges through the item's download URL and appended to the output
 * file, while smaller ones are read whole from the content stream. The method reads graphClient,
 * SHAREPOINT_SITE_ID and ONEDRIVE_USER_ID, and it writes the shared fields ONEDRIVE_FILE_ID,
 * ERROR_MESSAGE, FILE_INTEGRITY_VERIFIED and OneDriveDownloadChunckSize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Net;
using System.Linq;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Delimon.Win32.IO;

namespace BelraRix
{    
    public partial class OneDriveCorporateApi
    {
        // download OneDrive item and save filestream to local disk
        public async Task<bool> DownloadItemAndSaveAs(string driveName, string sourcePath, string sourceFilename, string saveAs)
        {
            // Sets the process-wide ServicePointManager protocol list to TLS 1.0, 1.1 and 1.2
            // before any Graph or HTTP call is made. Any exception from the setter is swallowed,
            // so the download goes ahead with whatever setting was already in place. The same
            // statement is repeated before each chunk request and before the normal routine.
            try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; } catch (Exception eSecurity) { }

            // vRet becomes true only in the verifyIntegrity block, after the saved file's length
            // has matched sourceFilesize. Every other exit returns false.
            bool vRet = false;
            // Once any branch sets this flag, the size check at verifyIntegrity is skipped and the
            // method returns false. No later step clears it.
            bool bWriteValidationLogError = false;
            // Holds the message from the first path lookup. The shared-item branches go on logging
            // this text, and some of them copy it into ERROR_MESSAGE, even after later failures.
            string sLogErrorMessage = "";
            // Expected byte count for the integrity check. It is taken from the item's Size
            // metadata or from the length of the content stream, depending on which route
            // downloads the file.
            long sourceFilesize = 0;

            // Cleared on every call. It is set again only when an item, a shared file or a drive
            // is found, so an empty value after a failed lookup means nothing was resolved.
            ONEDRIVE_FILE_ID = "";
            // Stage marker that is written into each log line. The values run as follows: 1 before
            // validation, 2 at lookup, 3 and 4 after a not-found error, 5 to 8 in the shared
            // search, 9 after lookup, 10 for a found item, 11 in chunk loops and 12 in the normal
            // routine.
            int iProcess = 0;

            string sFilePath = "";
            // Joins the folder and the file name with a single slash. For example, sourcePath
            // "Docs/Q" and sourceFilename "a.txt" give "Docs/Q/a.txt", and an empty sourcePath
            // leaves just "a.txt". A leading slash is added later, when the path is passed to
            // ItemWithPath.
            if (!string.IsNullOrEmpty(sourcePath)) sFilePath = sourcePath + "/" + sourceFilename;
            else sFilePath = sourceFilename;

            iProcess = 1;

            // Every log line in this method goes to the same "DownloadItemAndSaveAs_Temp" target,
            // so a single call can be followed from START to END there.
            WriteLog("Filename: " + sourceFilename, 0, 0, "DownloadItemAndSaveAs_Temp");
            WriteLog("START => File Path: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");

            try
            {
                // Validate_Account is called only while graphClient is null. An exception from it
                // is caught here, so the lookup below still runs even when validation failed.
                if (graphClient == null)
                {
                    Validate_Account();
                }
            }
            catch (Exception eToken)
            {
                // The expired-token case is recognised only by a lower-cased substring match on
                // the exception message. Any other failure is just logged here.
                if (eToken.Message.ToString().ToLower().Contains("access token has expired"))
                {
                    WriteLog("P-" + iProcess + " - " + "Refresh access token...", 0, 0, "DownloadItemAndSaveAs_Temp");
                    // Token refresh followed by a fixed 3 second pause. The same pair is used by
                    // every expired-token handler in this method, and the later ones also jump
                    // back to reAuth.
                    GetAccessToken(AccessToken);
                    System.Threading.Thread.Sleep(3000);
                }
                else
                    WriteLog("Excp(VA) - " + iProcess + " - " + eToken.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
            }

            try
            {
                iProcess = 2;

                // Declared as object because AdditionalData.TryGetValue returns its value through
                // an object out parameter. It is cast to string when the range requests are built.
                object url;
                DriveItem item = null;
                // Content stream shared by all the whole-file routes. Each route sizes its byte
                // array from this stream's Length and closes the stream after writing.
                System.IO.Stream stmSource = null;

            // Jump target for the expired-token handlers. Each jump repeats the path lookup and
            // everything after it, with the same local flags and retry counters still holding
            // their earlier values.
            reAuth:
                try
                {
                    // A non-empty SHAREPOINT_SITE_ID selects the site's default drive; otherwise
                    // the drive of ONEDRIVE_USER_ID is used. The normal routine further down makes
                    // the same choice when it requests the content.
                    if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                    {
                        item = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                    }
                    else
                    {
                        item = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Request().GetAsync();
                    }
                }
                catch (Exception eItem)
                {
                    // The lookup failure is classified purely by text. The three not-found
                    // patterns below lead into the shared-item search, and any other message goes
                    // to the else branch at the end of this catch.
                    sLogErrorMessage = eItem.Message.ToString();
                    iProcess = 3;
                    if (!string.IsNullOrEmpty(sLogErrorMessage))
                    {
                        // The checks are case-sensitive substring matches, so a message that words
                        // these codes differently skips the shared search and is handled as an
                        // ordinary failure.
                        if ((sLogErrorMessage.Contains("Code: ResourceNotFound")) || (sLogErrorMessage.Contains("Message: User not found")) || (sLogErrorMessage.Contains("Code: itemNotFound")))
                        {
                            //Check if file is shared in OneDrive and/or SharePoint sites
                            iProcess = 4;

                            // iRetry is counted once per call. It is shared by every drive tried
                            // in the folder search and by the shared normal routine, so together
                            // they allow two transient retries at most.
                            int iRetry = 0;
                            bool bFound = false;
                            long lFileSize = 0;

                            WriteLog("check file in shared items...", 0, 0, "DownloadItemAndSaveAs_Temp");
                            try
                            {
                                // Lists the items shared with the configured user. A null result
                                // goes to the "No shared items found." branch, and an exception
                                // goes to the eShare handler.
                                var itemShared = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();
                                var itemSharedSite = await graphClient.Sites["00000000-0000-0000-0000-000000000000"].Drive.SharedWithMe().Request().GetAsync();

                                iProcess = 5;

                                // Only this user listing drives the search below.
                                if (itemShared != null)
                                {
                                    WriteLog("itemShared.Count - " + itemShared.Count, 0, 0, "DownloadItemAndSaveAs_Temp");

                                    // A non-empty sourcePath means the file sits inside a shared
                                    // folder, so each drive holding such a folder is tried by
                                    // path. Without a folder, a shared file is matched by name
                                    // instead.
                                    if (!string.IsNullOrEmpty(sourcePath))
                                    {
                                        //L List distinct drive Ids
                                        var lstDriveIDs = itemShared
                                        .Where(c => c.File == null)
                                        .Select(x => x.RemoteItem.ParentReference.DriveId)
                                        .Distinct()
                                        .ToList();

                                        // The list holds the distinct DriveId values taken from
                                        // RemoteItem.ParentReference for the shared entries that
                                        // have no File facet. Several shared folders in one drive
                                        // therefore lead to a single attempt against that drive.
                                        WriteLog("lstDriveIDs.Count - " + lstDriveIDs.Count, 0, 0, "DownloadItemAndSaveAs_Temp");

                                        iProcess = 6;
                                        // ToList never returns null, so an empty list simply skips
                                        // the loop and reaches the not-found handling with bFound
                                        // still false.
                                        if (lstDriveIDs != null)
                                        {                                            
                                            foreach (var f in lstDriveIDs)
                                            {
                                                try
                                                {
                                                    // The full sFilePath, folder included, is resolved
                                                    // from the root of each candidate drive. The file is
                                                    // found only if that drive holds it under the same
                                                    // path.
                                                    var itemDownloaded = await graphClient.Users[ONEDRIVE_USER_ID].Drives[f].Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                                    stmSource = itemDownloaded;

                                                    iProcess = 7;
                                                    // The while(true) below is left in one of three
                                                    // ways: goto verifyIntegrity on success, goto reAuth
                                                    // on an expired token, or break after any other
                                                    // error.
                                                    if (stmSource != null)
                                                    {
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                // The expected size is taken from the length of the
                                                                // received stream rather than from item metadata,
                                                                // because no DriveItem is fetched on this route.
                                                                sourceFilesize = (int)stmSource.Length;

                                                                // write the file to local
                                                                using (var fileStream = new System.IO.FileStream(saveAs, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                                                                {
                                                                    // The whole file is held in a single array sized
                                                                    // from the stream Length. It is written with one
                                                                    // Write call, and FileMode.Create replaces any
                                                                    // existing file at saveAs.
                                                                    byte[] bytesInStream = new byte[stmSource.Length];
                                                                    stmSource.Read(bytesInStream, 0, (int)bytesInStream.Length);
                                                                    fileStream.Write(bytesInStream, 0, bytesInStream.Length);
                                                                    stmSource.Close();

                                                                    // clear memory
                                                                    bytesInStream = null;
                                                                }

                                                                bFound = true;
                                                                // On this route ONEDRIVE_FILE_ID receives the ID of
                                                                // the drive where the path resolved, not an item ID.
                                                                ONEDRIVE_FILE_ID = f;
                                                                // Leaves the loops and try blocks straight for the
                                                                // size check. This skips the not-found handling and
                                                                // the item branch, including the return false
                                                                // reached when item is null.
                                                                goto verifyIntegrity;
                                                            }
                                                            catch (Exception e)
                                                            {                                                                
                                                                string sErrMessage = e.Message.ToString();
                                                                // These three messages count as transient. Continue
                                                                // repeats the write attempt after a 2 second pause,
                                                                // with the same stmSource object, for as long as
                                                                // iRetry is below 2.
                                                                if (sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException")))
                                                                {
                                                                    WriteLog("Excp(F) - " + iProcess + " - " + sLogErrorMessage, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                    if (iRetry < 2)
                                                                    {
                                                                        iRetry++;
                                                                        System.Threading.Thread.Sleep(2000);
                                                                        WriteLog("Retry download - " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        continue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (sErrMessage.ToString().ToLower().Contains("access token has expired"))
                                                                    {
                                                                        WriteLog("P-" + iProcess + " - " + "Refresh access token...", 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        GetAccessToken(AccessToken);
                                                                        System.Threading.Thread.Sleep(3000);
                                                                        // After a refresh the whole lookup starts again from
                                                                        // reAuth, including the first path lookup on the
                                                                        // configured drive.
                                                                        goto reAuth;
                                                                    }

                                                                    bWriteValidationLogError = true;
                                                                    ERROR_MESSAGE = sErrMessage.ToString();
                                                                    WriteLog("Excp() - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                }
                                                                // Ends the attempt on this drive after a
                                                                // non-transient error, or once the retries are used
                                                                // up. The foreach then moves on to the next drive
                                                                // ID.
                                                                break;
                                                            }
                                                        }
                                                    }                                                    
                                                }
                                                catch { }                                                
                                            }

                                            // Reached when no drive produced a written file. This
                                            // covers an empty drive list as well as a series of
                                            // failed attempts.
                                            if (!bFound)
                                            {
                                                bWriteValidationLogError = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                            }
                                        }
                                        else
                                        {
                                            // No Share Items Found
                                            bWriteValidationLogError = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                        }

                                        var lstSPIDs = itemShared
                                        .Where(c => c.File == null)
                                        .Select(x => x.RemoteItem.SharepointIds)
                                        .Distinct()
                                        .ToList();

                                        WriteLog("lstSPIDs.Count - " + lstSPIDs.Count, 0, 0, "DownloadItemAndSaveAs_Temp");

                                        if (lstSPIDs != null)
                                        {
                                            try
                                            {
                                                var drives = await graphClient.Sites[lstSPIDs[0].SiteId.ToString()].Drives.Request().GetAsync();
                                                var list = await graphClient.Sites[lstSPIDs[0].SiteId.ToString()].Lists[lstSPIDs[0].ListId].Request().GetAsync();
                                                var itmFile = await graphClient.Sites[lstSPIDs[0].SiteId.ToString()].Lists[lstSPIDs[0].ListId].Items[lstSPIDs[0].ListItemUniqueId].DriveItem.ItemWithPath("/" + sFilePath).Request().GetAsync();
                                            }
                                            catch (Exception e1) { }
                                        }

                                        lstDriveIDs = null;
                                        lstSPIDs = null;
                                    }
                                    else
                                    {
                                        // No folder was given, so sFilePath equals sourceFilename.
                                        // The shared entries are searched for an exact,
                                        // case-sensitive Name match, and the first match is used.
                                        iProcess = 8;

                                        var itemSharedFile = itemShared.FirstOrDefault(x => x.Name == sFilePath);
                                        if (itemSharedFile != null)
                                        {
                                            // Records the shared item's own ID before any download
                                            // starts, so it stays set even if the download below
                                            // fails.
                                            ONEDRIVE_FILE_ID = itemSharedFile.Id;

                                            try
                                            {
                                                // Size is a nullable long. The cast throws when it
                                                // is null, and the surrounding catch {} then skips
                                                // straight to the not-found check.
                                                lFileSize = (long)itemSharedFile.Size;
                                                sourceFilesize = lFileSize;

                                                // Shared files use a 100 MiB threshold, which is
                                                // 104857600 bytes, compared strictly. A file of
                                                // exactly that size takes the normal routine.
                                                if (itemSharedFile.Size.Value > (100 * 1024 * 1024))
                                                {
                                                    WriteLog("File downloading using chunk routine(N). file name: " + sFilePath + ", file size: " + itemSharedFile.Size.Value, 0, 0, "DownloadItemAndSaveAs_Temp");

                                                    // using chunk routine
                                                    // download using dowload url
                                                    string sHostFilename = saveAs;
                                                    // The download URL comes from the item's
                                                    // AdditionalData. The range requests below add no
                                                    // authorization header, so they depend on this URL
                                                    // alone.
                                                    itemSharedFile.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out url);

                                                    // A zero setting is replaced by 5 in the shared
                                                    // field itself, so later calls also see 5. The
                                                    // setting is counted in MiB, so 5 gives 5242880
                                                    // bytes.
                                                    if (OneDriveDownloadChunckSize == 0) OneDriveDownloadChunckSize = 5;
                                                    int iChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;
                                                    // The override chunk is 32,768,000 bytes (31.25
                                                    // MiB).
                                                    if (ONEDRIVE_WRITE_FILE_OVERRIDE) iChunkSize = 32768000;
                                                    WriteLog("File downloading chunk size: " + iChunkSize, 0, 0, "DownloadItemAndSaveAs_Temp");

                                                    try
                                                    {
                                                        // Integer division gives the number of full chunks,
                                                        // and a non-zero remainder adds one partial chunk.
                                                        // For example, a 106954752-byte file (102 MiB) with
                                                        // 5242880-byte chunks gives 20 full chunks plus
                                                        // 2097152 bytes, so 21 in all. With the
                                                        // 32768000-byte override it gives 3 full chunks plus
                                                        // 8650752 bytes, so 4 in all.
                                                        int loops = Convert.ToInt32(lFileSize / iChunkSize);
                                                        long lastChunk = iChunkSize;
                                                        long lStart = 0;
                                                        long lEnd = 0;
                                                        long lNewLineSize = 0;
                                                        byte[] buffer;
                                                        bool bLoopAgain = false;

                                                        // is there a remainder when I divided? if so, add one :)
                                                        int remainder = Convert.ToInt32(lFileSize % iChunkSize);
                                                        if (remainder > 0)
                                                            loops++;
                                                        WriteLog("Total chunks: " + loops, 0, 0, "DownloadItemAndSaveAs_Temp");

                                                        iProcess = 11;
                                                        try
                                                        {
                                                            // File.Create truncates or creates saveAs once. Each
                                                            // chunk is then appended through this handle, in the
                                                            // order the loop requests them.
                                                            using (var file = System.IO.File.Create(sHostFilename))
                                                            {
                                                                for (int i = 0; i < loops; i++)
                                                                {
                                                                    try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; } catch (Exception eSecurity) { }
                                                                    WriteLog("Current chunk: " + i + "(of)" + loops, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                    // The retry counter starts again for every chunk. A
                                                                    // failure in one chunk does not use up the retries
                                                                    // of the next.
                                                                    int chunkRetryCount = 0;

                                                                loopdownload_N:
                                                                    try
                                                                    {
                                                                        // lastChunk changes only for the final iteration and
                                                                        // only when there is a remainder. All earlier ranges
                                                                        // keep the full chunk size.
                                                                        if (i == loops - 1 && remainder > 0)
                                                                            lastChunk = remainder; // Last chunk is our remainder

                                                                        // On a retry the previous lStart and lEnd are kept,
                                                                        // so the same byte range is requested again after a
                                                                        // 2 second pause. Otherwise the range starts at the
                                                                        // running offset lNewLineSize.
                                                                        if (!bLoopAgain)
                                                                        {
                                                                            lStart = lNewLineSize;
                                                                            lEnd = lastChunk + lNewLineSize - 1;
                                                                        }
                                                                        else
                                                                        {
                                                                            bLoopAgain = false;
                                                                            System.Threading.Thread.Sleep(2000);
                                                                        }

                                                                        // A fresh HttpClient and request are built for each
                                                                        // chunk attempt.
                                                                        var client = new HttpClient();
                                                                        WriteLog("Current chunk RangeFrom: " + lStart, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        WriteLog("Current chunk RangeTo: " + lEnd, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        var request = new HttpRequestMessage(HttpMethod.Get, (string)url);
                                                                        // Both ends of the Range header are inclusive. With
                                                                        // 5242880-byte chunks the first request asks for
                                                                        // bytes 0 to 5242879 and the second for 5242880 to
                                                                        // 10485759.
                                                                        request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(lStart, lEnd);
                                                                        var response = await client.SendAsync(request);

                                                                        using (System.IO.Stream stmReceivedChunked = await response.Content.ReadAsStreamAsync())
                                                                        {
                                                                            // write the file to local
                                                                            buffer = new byte[lastChunk];
                                                                            // The buffer is sized to the expected chunk length.
                                                                            // The loop below keeps reading until Read returns 0
                                                                            // and writes only the bytes it got, so a body
                                                                            // shorter or longer than the range is appended as
                                                                            // received.
                                                                            int bytesRead = 0;
                                                                            do
                                                                            {
                                                                                try
                                                                                {
                                                                                    bytesRead = stmReceivedChunked.Read(buffer, 0, buffer.Length);
                                                                                    if (bytesRead > 0)
                                                                                    {
                                                                                        // With or without the override, only the bytes
                                                                                        // actually read are written.
                                                                                        if (ONEDRIVE_WRITE_FILE_OVERRIDE) file.Write(buffer, 0, bytesRead);
                                                                                        else file.Write(buffer, 0, bytesRead);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        try
                                                                                        {
                                                                                            // End of the body: the response and the stream are
                                                                                            // released here. Any exception from this cleanup is
                                                                                            // ignored.
                                                                                            response.Dispose(); stmReceivedChunked.Flush(); stmReceivedChunked.Dispose(); stmReceivedChunked.Close(); buffer = null;
                                                                                        }
                                                                                        catch (Exception eDispose) { }
                                                                                    }
                                                                                }
                                                                                catch (Exception e)
                                                                                {
                                                                                    WriteLog("Excp(1) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                                    bWriteValidationLogError = true;
                                                                                    ERROR_MESSAGE = sLogErrorMessage.ToString();
                                                                                }
                                                                            } while (bytesRead > 0);
                                                                        }

                                                                        // clear memory
                                                                        lNewLineSize += lastChunk;
                                                                        // lNewLineSize is advanced just above, only after a
                                                                        // chunk's body has been read. When a chunk fails
                                                                        // without a retry, the next iteration's lStart is
                                                                        // still that chunk's start offset.
                                                                        client = null;
                                                                        request = null;
                                                                        response = null;
                                                                    }
                                                                    catch (Exception e)
                                                                    {
                                                                        string sErrMessage = e.Message.ToString();
                                                                        // The post-increment lets the counter values 0 and 1
                                                                        // through. The first and second failures retry, and
                                                                        // the third, with the counter at 2, falls to the
                                                                        // else branch.
                                                                        if ((sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException"))) && chunkRetryCount++ < 2)
                                                                        {
                                                                            WriteLog("Excp(2) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                            bLoopAgain = true;
                                                                            goto loopdownload_N;
                                                                        }
                                                                        else
                                                                        {
                                                                            bWriteValidationLogError = true;
                                                                            ERROR_MESSAGE = sLogErrorMessage.ToString();
                                                                            WriteLog("Excp(3) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // Catches failures outside the per-chunk handling,
                                                            // such as File.Create being unable to open saveAs.
                                                            bWriteValidationLogError = true;
                                                            WriteLog("Excp(4) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                        }

                                                        // clear memory
                                                        buffer = null;
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // Outer guard for the chunk setup, for example
                                                        // Convert.ToInt32 failing on an oversized remainder.
                                                        // The error is only flagged and logged.
                                                        bWriteValidationLogError = true;
                                                        sLogErrorMessage = eItem.Message.ToString();
                                                        WriteLog("Excp(5) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                    }

                                                    // clear memory
                                                    url = null;
                                                }
                                                else
                                                {
                                                    // using normal routine
                                                    WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + itemSharedFile.Size.Value, 0, 0, "DownloadItemAndSaveAs_Temp");

                                                    // Requests the content by the ID of the drive that
                                                    // owns the shared item, taken from
                                                    // RemoteItem.ParentReference, together with the
                                                    // item's Id, rather than by path.
                                                    var itemSharedFileDLoaded = await graphClient.Users[ONEDRIVE_USER_ID].Drives[itemSharedFile.RemoteItem.ParentReference.DriveId].Items[itemSharedFile.Id].Content.Request().GetAsync();
                                                    stmSource = itemSharedFileDLoaded;

                                                    if (stmSource != null)
                                                    {
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                // Here too the expected size is taken from the
                                                                // stream length, which replaces the value from Size
                                                                // set just above.
                                                                sourceFilesize = (int)stmSource.Length;

                                                                // write the file to local
                                                                using (var fileStream = new System.IO.FileStream(saveAs, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                                                                {
                                                                    byte[] bytesInStream = new byte[stmSource.Length];
                                                                    stmSource.Read(bytesInStream, 0, (int)bytesInStream.Length);
                                                                    fileStream.Write(bytesInStream, 0, bytesInStream.Length);
                                                                    stmSource.Close();

                                                                    // clear memory
                                                                    bytesInStream = null;
                                                                }
                                                                // A successful whole-file write goes directly to the
                                                                // size check.
                                                                bFound = true;
                                                                goto verifyIntegrity;
                                                            }
                                                            catch (Exception e)
                                                            {                                                                
                                                                string sErrMessage = e.Message.ToString();
                                                                if (sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException")))
                                                                {
                                                                    WriteLog("Excp(F) - " + iProcess + " - " + sLogErrorMessage, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                    // This uses the same iRetry counter as the folder
                                                                    // search, so the retries spent there are not
                                                                    // available again here.
                                                                    if (iRetry < 2)
                                                                    {
                                                                        iRetry++;
                                                                        System.Threading.Thread.Sleep(2000);
                                                                        WriteLog("Retry download - " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        continue;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (sErrMessage.ToString().ToLower().Contains("access token has expired"))
                                                                    {
                                                                        WriteLog("P-" + iProcess + " - " + "Refresh access token...", 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                        GetAccessToken(AccessToken);
                                                                        System.Threading.Thread.Sleep(3000);
                                                                        goto reAuth;
                                                                    }

                                                                    bWriteValidationLogError = true;
                                                                    ERROR_MESSAGE = sErrMessage.ToString();
                                                                    WriteLog("Excp() - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                                }
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    itemSharedFileDLoaded = null;
                                                }
                                            }
                                            catch { }

                                            // Reached when this branch did not leave through goto.
                                            // The flag and the not-found text written here make
                                            // the final check skip the size comparison.
                                            if (!bFound)
                                            {
                                                bWriteValidationLogError = true;
                                                ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                                WriteLog("File not found - Filename: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                            }
                                        }
                                        else
                                        {
                                            // No Share Items Found
                                            bWriteValidationLogError = true;
                                            ERROR_MESSAGE = "File not found - Filename: " + sFilePath;
                                            WriteLog("File not found - Filename: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                                        }

                                        itemSharedFile = null;
                                    }
                                }
                                else
                                {
                                    // No Share Items Found
                                    bWriteValidationLogError = true;
                                    // A null listing is recorded as an error. Because item is
                                    // still null, the method then returns false at the item check
                                    // below.
                                    ERROR_MESSAGE = "No shared items found.";
                                    WriteLog("No shared items found.", 0, 0, "DownloadItemAndSaveAs_Temp");
                                }
                                itemShared = null;
                                itemSharedSite = null;
                            }
                            catch (Exception eShare)
                            {
                                // The two not-found cases here are only logged, and the error flag
                                // stays unset. With item still null, the method returns false
                                // below without reaching the size check.
                                if ((eShare.Message.ToString().Contains("Code: ResourceNotFound")) || (eShare.Message.ToString().Contains("Message: User not found")))
                                {
                                    WriteLog("Excp(Resource/User Not Found) - " + iProcess + " - " + sLogErrorMessage, 0, 0, "DownloadItemAndSaveAs_Temp");
                                }
                                else if (eShare.Message.ToString().Contains("ItemNotFound"))
                                {
                                    WriteLog("Excp(ItemNotFound) - " + iProcess + " - " + sLogErrorMessage, 0, 0, "DownloadItemAndSaveAs_Temp");
                                }
                                else
                                {
                                    // An expired token during the shared search refreshes the
                                    // token and restarts from the original path lookup.
                                    if (eShare.Message.ToString().ToLower().Contains("access token has expired"))
                                    {
                                        WriteLog("P-" + iProcess + " - " + "Refresh access token...", 0, 0, "DownloadItemAndSaveAs_Temp");
                                        GetAccessToken(AccessToken);
                                        System.Threading.Thread.Sleep(3000);
                                        goto reAuth;
                                    }

                                    bWriteValidationLogError = true;
                                    ERROR_MESSAGE = eShare.Message.ToString();
                                    WriteLog("Excp() - " + iProcess + " - " + eShare.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                }
                            }
                        }
                        else
                        {
                            // The message checked is the one from the original lookup error, not
                            // from the two listings below.
                            if (sLogErrorMessage.ToLower().Contains("access token has expired"))
                            {
                                WriteLog("P-" + iProcess + " - " + "Refresh access token...", 0, 0, "DownloadItemAndSaveAs_Temp");
                                GetAccessToken(AccessToken);
                                System.Threading.Thread.Sleep(3000);
                                goto reAuth;
                            }

                            var itemSharedUser = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();
                            var itemSharedUserRetry = await graphClient.Users[ONEDRIVE_USER_ID].Drive.SharedWithMe().Request().GetAsync();

                            // Any lookup error other than not-found or an expired token is
                            // recorded here. The message saved from the first lookup becomes
                            // ERROR_MESSAGE.
                            bWriteValidationLogError = true;
                            ERROR_MESSAGE = sLogErrorMessage.ToString();
                            WriteLog("Excp() - " + iProcess + " - " + sLogErrorMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");

                            itemSharedUser = null;
                            itemSharedUserRetry = null;
                        }
                    }
                }

                // From here on only the item found by path is handled. The shared-item routes have
                // either jumped to verifyIntegrity already or left item null.
                iProcess = 9;

                // retrieve item/file properties
                if (item != null)
                {
                    // ONEDRIVE_FILE_ID holds the resolved item's ID from here on, whether or not
                    // the download that follows succeeds.
                    ONEDRIVE_FILE_ID = item.Id;

                    iProcess = 10;

                    // The expected size comes from the item's Size metadata. The comparison at the
                    // end therefore checks the saved bytes against what Graph reported for the
                    // file.
                    long lFileSize = (long)item.Size;
                    sourceFilesize = lFileSize;

                    // Items found by path switch to ranged downloads above 50 MiB, which is
                    // 52428800 bytes, compared strictly. This is half the threshold used for
                    // shared files.
                    if (item.Size.Value > (50 * 1024 * 1024))
                    {
                        WriteLog("File downloading using chunk routine. file name: " + sFilePath + ", file size: " + item.Size.Value, 0, 0, "DownloadItemAndSaveAs_Temp");

                        // using chunk routine
                        // download using dowload url
                        string sHostFilename = saveAs;
                        item.AdditionalData.TryGetValue("@microsoft.graph.downloadUrl", out url);

                        if (OneDriveDownloadChunckSize == 0) OneDriveDownloadChunckSize = 5;
                        int iChunkSize = OneDriveDownloadChunckSize * 1024 * 1024;
                        // With the override, chunks are 32768000 bytes (31.25 MiB) whatever
                        // OneDriveDownloadChunckSize is set to. The logged size shows which value
                        // is in effect.
                        if (ONEDRIVE_WRITE_FILE_OVERRIDE) iChunkSize = 32768000;
                        WriteLog("File downloading chunk size: " + iChunkSize, 0, 0, "DownloadItemAndSaveAs_Temp");

                        try
                        {
                            // Worked example: a 54525952-byte item (52 MiB) with 5242880-byte
                            // chunks gives 10 full chunks plus a 2097152-byte remainder, so 11
                            // requests in all.
                            int loops = Convert.ToInt32(lFileSize / iChunkSize);
                            long lastChunk = iChunkSize;
                            long lStart = 0;
                            long lEnd = 0;
                            long lNewLineSize = 0;
                            byte[] buffer;
                            bool bLoopAgain = false;

                            // is there a remainder when I divided? if so, add one :)
                            int remainder = Convert.ToInt32(lFileSize % iChunkSize);
                            if (remainder > 0)
                                loops++;
                            WriteLog("Total chunks: " + loops, 0, 0, "DownloadItemAndSaveAs_Temp");

                            iProcess = 11;
                            try
                            {
                                using (var file = System.IO.File.Create(sHostFilename))
                                {
                                    for (int i = 0; i < loops; i++)
                                    {
                                        try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; } catch (Exception eSecurity) { }
                                        WriteLog("Current chunk: " + i + "(of)" + loops, 0, 0, "DownloadItemAndSaveAs_Temp");
                                        int chunkRetryCount = 0;

                                    loopdownload:
                                        try
                                        {
                                            // In the 52 MiB example, iteration 10 is the last one,
                                            // so lastChunk drops to 2097152 there.
                                            if (i == loops - 1 && remainder > 0)
                                                lastChunk = remainder; // Last chunk is our remainder

                                            if (!bLoopAgain)
                                            {
                                                lStart = lNewLineSize;
                                                // lEnd is the last byte index of the chunk, so one
                                                // is subtracted. In the 52 MiB example the final
                                                // range runs from 52428800 to 54525951.
                                                lEnd = lastChunk + lNewLineSize - 1;
                                            }
                                            else
                                            {
                                                bLoopAgain = false;
                                                System.Threading.Thread.Sleep(2000);
                                            }

                                            var client = new HttpClient();
                                            WriteLog("Current chunk RangeFrom: " + lStart, 0, 0, "DownloadItemAndSaveAs_Temp");
                                            WriteLog("Current chunk RangeTo: " + lEnd, 0, 0, "DownloadItemAndSaveAs_Temp");
                                            var request = new HttpRequestMessage(HttpMethod.Get, (string)url);
                                            request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(lStart, lEnd);
                                            // The response status is not examined here. Whatever
                                            // body arrives is appended, and the length comparison
                                            // at verifyIntegrity is what checks the total.
                                            var response = await client.SendAsync(request);

                                            using (System.IO.Stream stmReceivedChunked = await response.Content.ReadAsStreamAsync())
                                            {
                                                // write the file to local
                                                buffer = new byte[lastChunk];
                                                int bytesRead = 0;
                                                do
                                                {
                                                    try
                                                    {
                                                        bytesRead = stmReceivedChunked.Read(buffer, 0, buffer.Length);
                                                        if (bytesRead > 0)
                                                        {
                                                            if (ONEDRIVE_WRITE_FILE_OVERRIDE) file.Write(buffer, 0, bytesRead);
                                                            else file.Write(buffer, 0, bytesRead);
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                response.Dispose(); stmReceivedChunked.Flush(); stmReceivedChunked.Dispose(); stmReceivedChunked.Close(); buffer = null;
                                                            }
                                                            catch (Exception eDispose) { }
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        WriteLog("Excp(1) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                        bWriteValidationLogError = true;
                                                        // A read error is recorded but does not end the
                                                        // do-while. The loop condition uses the last
                                                        // successful bytesRead value.
                                                        ERROR_MESSAGE = e.Message.ToString();
                                                    }
                                                } while (bytesRead > 0);
                                            }

                                            // clear memory
                                            lNewLineSize += lastChunk;
                                            client = null;
                                            request = null;
                                            response = null;
                                        }
                                        catch (Exception e)
                                        {
                                            string sErrMessage = e.Message.ToString();
                                            // The post-increment lets two retries through per
                                            // chunk. Each retry comes back with bLoopAgain set, so
                                            // the same range is requested again.
                                            if ((sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException"))) && chunkRetryCount++ < 2)
                                            {
                                                WriteLog("Excp(2) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                                bLoopAgain = true;
                                                // Only the listed transient messages retry the
                                                // chunk, at most twice. Other errors are logged and
                                                // the loop moves on to the next chunk.
                                                goto loopdownload;
                                            }
                                            else
                                            {
                                                bWriteValidationLogError = true;
                                                ERROR_MESSAGE = sErrMessage.ToString();
                                                WriteLog("Excp(3) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // File creation or other failures outside the per-chunk catch land
                                // here. Any partial file remains at saveAs, but the size check is
                                // then skipped.
                                bWriteValidationLogError = true;
                                WriteLog("Excp(4) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                            }

                            // clear memory
                            buffer = null;
                        }
                        catch (Exception e)
                        {
                            // Errors from the chunk-count setup end the download. The flag is set
                            // and the message is kept only in sLogErrorMessage.
                            bWriteValidationLogError = true;
                            sLogErrorMessage = e.Message.ToString();
                            WriteLog("Excp(5) - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                        }

                        // clear memory
                        url = null;
                    }
                    else
                    {
                        try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; } catch (Exception eSecurity) { }

                        // Normal routine for items of 50 MiB or less. The file is fetched whole
                        // and written with a single Write call.
                        iProcess = 12;

                        // using normal routine
                        WriteLog("File downloading using normal routine. file name: " + sFilePath + ", file size: " + item.Size.Value, 0, 0, "DownloadItemAndSaveAs_Temp");
                        int noChunkRetryCount = 0;

                    // Target for transient failures. The content request and the local write are
                    // both repeated, each after a 2 s pause, at most twice in all.
                    retry:
                        try
                        {
                            // The content is requested again by path, not by the ID just found,
                            // using the same choice of site drive or user drive as the lookup.
                            var item1 = null as System.IO.Stream;
                            if (!string.IsNullOrEmpty(SHAREPOINT_SITE_ID))
                            {
                                item1 = await graphClient.Sites[SHAREPOINT_SITE_ID].Drive.Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                stmSource = item1;
                            }
                            else
                            {
                                item1 = await graphClient.Users[ONEDRIVE_USER_ID].Drive.Root.ItemWithPath("/" + sFilePath).Content.Request().GetAsync();
                                stmSource = item1;
                            }

                            // delete the file first if exists
                            try
                            {
                                // Removes any earlier file before writing. A failure to delete is
                                // ignored because FileMode.Create truncates the file anyway.
                                if (System.IO.File.Exists(saveAs))
                                {
                                    System.IO.File.Delete(saveAs);
                                }
                            }
                            catch (Exception efd) { }

                            // write the file to local
                            try
                            {
                                using (var fileStream = new System.IO.FileStream(saveAs, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                                {
                                    // The byte array is sized from the stream Length, so the whole
                                    // file is in memory at once before it is written.
                                    byte[] bytesInStream = new byte[stmSource.Length];
                                    stmSource.Read(bytesInStream, 0, (int)bytesInStream.Length);
                                    fileStream.Write(bytesInStream, 0, bytesInStream.Length);
                                    stmSource.Close();

                                    // clear memory
                                    bytesInStream = null;
                                }
                            }
                            catch(Exception e)
                            {
                                string sErrMessage = e.Message.ToString();
                                // A transient failure during the local write jumps back to retry.
                                // This repeats the content request as well as the write.
                                if ((sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException"))) && noChunkRetryCount++ < 2)
                                {
                                    WriteLog("Excp(1) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                    System.Threading.Thread.Sleep(2000);
                                    goto retry;
                                }
                                else
                                {
                                    bWriteValidationLogError = true;
                                    ERROR_MESSAGE = sErrMessage.ToString();
                                    WriteLog("Excp(2) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                }
                            }

                            // clear memory
                            item1 = null;
                        }
                        catch (Exception e)
                        {
                            // Covers failures in the content request itself. These share the
                            // noChunkRetryCount counter with the write catch above.
                            string sErrMessage = e.Message.ToString();
                            if ((sErrMessage.Contains("Error while copying content to a stream") || (sErrMessage.Contains("A task was canceled")) || (sErrMessage.Contains("System.OutOfMemoryException"))) && noChunkRetryCount++ < 2)
                            {
                                WriteLog("Excp(3) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                                System.Threading.Thread.Sleep(2000);
                                goto retry;
                            }
                            else
                            {
                                bWriteValidationLogError = true;
                                ERROR_MESSAGE = sErrMessage.ToString();
                                WriteLog("Excp(4) - " + iProcess + " - " + sErrMessage.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
                            }
                        }
                    }

                    // clear memory
                    url = null;
                }
                else
                {
                    // Returned when the path lookup failed and the shared search did not jump to
                    // verifyIntegrity. The END log line is not written on this path.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception that escaped the inner handlers sets the flag, so the check below
                // is skipped and the method returns false.
                bWriteValidationLogError = true;
                ERROR_MESSAGE = e.Message.ToString();
                WriteLog("Excp() - " + iProcess + " - " + e.Message.ToString(), 0, 0, "DownloadItemAndSaveAs_Temp");
            }

        // Every jump to verifyIntegrity and every route that falls through ends here. A set error
        // flag, or a missing saveAs file, leaves vRet false and FILE_INTEGRITY_VERIFIED unchanged.
        verifyIntegrity:
            if (!bWriteValidationLogError)
            {
                if (System.IO.File.Exists(saveAs))
                {                    
                    WriteLog("DOWNLOADED => " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");

                    // The length of the saved file is read through Delimon's FileInfo and compared
                    // byte for byte against the expected size recorded earlier.
                    Delimon.Win32.IO.FileInfo fileInfo = new Delimon.Win32.IO.FileInfo(saveAs);
                    long file_size = fileInfo.Length;
                    // For example, a 54525952-byte item passes only if exactly 54525952 bytes were
                    // written. If one range is requested twice or cut short, the lengths differ
                    // and the check fails.
                    if (sourceFilesize == file_size)
                    {
                        WriteLog("INTEGRITY VERIFIED => " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                        FILE_INTEGRITY_VERIFIED = true;
                        // A successful check clears ERROR_MESSAGE, which may still hold text from
                        // retries that eventually succeeded.
                        ERROR_MESSAGE = "";
                        vRet = true;
                    }
                    else
                    {
                        // file integrity sanity check
                        WriteLog("FILE INTEGRITY VERIFY - FAILED => " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
                        // A size mismatch leaves vRet false. The downloaded file is left on disk
                        // at saveAs.
                        FILE_INTEGRITY_VERIFIED = false;
                    }

                    fileInfo = null;
                }
            }

            WriteLog("END => File Path: " + sFilePath, 0, 0, "DownloadItemAndSaveAs_Temp");
            // True only when the file exists and its size matched. The shared fields tell the
            // caller which item was used and why the call failed.
            return vRet;
        }
    }
}
