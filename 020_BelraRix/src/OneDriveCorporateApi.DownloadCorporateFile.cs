/*
 * Downloads a file shared with the signed-in user through Microsoft Graph and saves it under a
 * path passed through SafePath. DownloadCorporateFile finds the item by name in the SharedWithMe
 * listing of the user's first drive. It then pages through the visible sites for one on the item's
 * SharePoint host whose drive Id equals the item's list Id, and on a match hands site, list and
 * item to DownloadSiteFile. Otherwise DownloadItemFile fetches the content by plain HTTP. Both
 * paths write a ".download" file, check it with VerifyHash, then move it to the target.
 */
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Threading.Tasks;

namespace BelraRix
{
    public partial class OneDriveCorporateApi
    {

        public async Task<bool> DownloadCorporateFile(string sourcePath, string sourceFilename, long sourceFilesize, string saveAs)
        {
            // SafePath is applied before anything else, so both download paths receive the already
            // adjusted target path.
            saveAs = this.SafePath(saveAs);

            // The test is <=, so a size equal to the limit is rejected too: with MaxUploadFileSize
            // 100, a sourceFilesize of 100 throws before any Graph call.
            if (this.MaxUploadFileSize <= sourceFilesize)
            {            
                throw new Exception("The file retrieved is exceeding the size constraint, you may change the maximum size in the library");
            }

            var sFilePath = sourcePath + "/" + sourceFilename;

            // Only the first drive the Graph returns for the user is used, and its Id anchors the
            // SharedWithMe request.
            var drives = await this.GraphClient.Me.Drives.Request().GetAsync();
            var drive = drives[0];

            var sharedWithMe = await this.GraphClient.Drives[drive.Id].SharedWithMe().Request().GetAsync();

            DriveItem driveItem;
            #region Find SharedWithMe ITEM details


            // Walks the SharedWithMe pages until a name matches. The name is compared with
            // sourceFilename, case-sensitive, so the first match wins and running
            // out of pages throws.
            while (true)
            {
                driveItem = sharedWithMe.CurrentPage.FirstOrDefault(x => x.Name == sourceFilename);
                if (driveItem != null)
                {
                    break;
                }

                if (sharedWithMe.NextPageRequest != null)
                {
                    sharedWithMe = await sharedWithMe.NextPageRequest.GetAsync();
                }
                else
                {
                    throw new Exception("Not found in Me/SharedWithMe.");
                }
            }


            #endregion

            // Now, we need to access the actual library that supports this shared Item.
            //- Request site info by sharepoint URL/path.
            // 1. Parse out the server.
            var escapedAbsolutePath = Uri.UnescapeDataString(driveItem.RemoteItem.SharepointIds.SiteUrl);
            // Only the host part of the unescaped SharePoint site URL is kept, so sites can be
            // matched later by substring.
            var urlDomain = new Uri(escapedAbsolutePath).Host;

            // 2. Get a list of sites, then find a matching host name set.
            var sites = await this.GraphClient.Sites.Request().GetAsync();

            // The drives page variable is reused across pages and set to null to end the inner
            // loop.
            ISiteDrivesCollectionPage sitedrives;
            do
            {
                // Go through the pages checking for our remote host...
                foreach (var site in sites)
                {
                    // Sites without a SharePoint URL cannot be matched by host and are skipped.
                    if (string.IsNullOrEmpty(site.SharepointIds?.SiteUrl))
                    {
                        continue;
                    }
                    // A case-insensitive substring test, so every site on the same host qualifies,
                    // and each one's drives are searched in turn until one matches.
                    if (Uri.UnescapeDataString(site.SharepointIds.SiteUrl).IndexOf(urlDomain, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        // Okay, we found the site host.  Now, check to make sure it's got the library next. 
                        sitedrives = await this.GraphClient.Sites[site.Id].Drives.Request().GetAsync();
                        // Pages through the drives of one matching site; the first drive whose Id
                        // equals the item's ListId ends the whole search.
                        do
                        {
                                // Check the above drives and see if the ID's match. 
                                foreach (var d in sitedrives.CurrentPage)
                                {
                                    // Match! Found it. 
                                    if (d.Id == driveItem.RemoteItem.SharepointIds.ListId)
                                    {
                                        // Success.  Get the drive item based upon its remote id.
                                        var item = await this.GraphClient.Sites[site.Id].Drives[d.Id].Items[driveItem.RemoteItem.Id].Request().GetAsync();

                                        // The list is fetched with the same ListId that matched
                                        // the drive, and both item and list must be non-null
                                        // before downloading.
                                        var list = await this.GraphClient.Sites[site.Id].Lists[driveItem.RemoteItem.SharepointIds.ListId].Request().GetAsync();
                                        if (item == null)
                                        {
                                            throw new Exception("Item is not found");
                                        }

                                        if (list == null)
                                        {
                                            throw new Exception("List is not found");
                                        }

                                        // Returns straight out of both loops, so later sites and
                                        // pages are never requested.
                                        return await this.DownloadSiteFile(site, list, item, saveAs);
                                    }
                                }
                            // We simply don't have it.  Look on the next page...
                            var nextDrivesRequest = sitedrives.NextPageRequest;
                            // Clearing the page before fetching the next one makes the do-while
                            // stop when there is no next page.
                            sitedrives = null;
                            if (nextDrivesRequest != null)
                            {
                                sitedrives = await nextDrivesRequest.GetAsync();
                            }
                        }
                        while (sitedrives != null);
                    }
                }
                // After a sites page is exhausted the next one is fetched; with no more pages the
                // loop is left by break and the direct item download is used.
                if (sites.NextPageRequest != null)
                {
                    // Okay, the assumption here is that our file MUST exist in the Sites list root drives.  
                    // However, because we can't harass the API by getting an all sites listing, we have to be careful about 
                    // repeated retrievals.
                    var nextSitesRequest = sites.NextPageRequest;
                    sites = null;
                    sites = await nextSitesRequest.GetAsync();
                }
                else
                {
                    break;
                }
            }
            while (sites != null);
            
            // This means we have a shared item, but sharepoint had no mention of it.
            return await this.DownloadItemFile(driveItem, sourceFilename, saveAs);
        }

        /// <summary>
        /// Downloads the item's content through the site's list drive into a temporary file and
        /// keeps it only if VerifyHash accepts it. A null site or list skips straight to the Access
        /// DENIED exception.
        /// </summary>
        private async Task<bool> DownloadSiteFile(Site site, List list, DriveItem driveItem, string filename)
        {
            filename = this.SafePath(filename);
            var fileInfo = new Delimon.Win32.IO.FileInfo(filename);

            long from = 0;

            if (site != null && list != null)
            {
                const double fragInMb = 1.5;
                var fragSize = 1024 * 1024 * fragInMb;
                // With fragSize 1,572,864 bytes, a 3,000,000-byte item gives a bound of about
                // 2.91, yet every pass ends in a return or a throw, so only the first pass runs
                // and the whole content comes from one request. Size is nullable in the Graph
                // model, and a null Size makes the comparison false, so the loop is skipped.
                for (int i = 0; i < driveItem.Size / fragSize + 1; i++)
                {
                    // The temporary file sits beside the target as filename plus ".download" and
                    // is only renamed after the hash check.
                    var temporaryDownloadFilename = this.SafePath(filename + ".download");
                    Stream fs;
                    try
                    {
                        fs = System.IO.File.Create(temporaryDownloadFilename);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // When the target folder refuses the write, a path built from the temp
                        // folder and the same name is tried instead.
                        fs = System.IO.File.Create(Path.Combine(Path.GetTempPath() + temporaryDownloadFilename));
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    // The content request carries no range, so the full file is returned.
                    var downloadStream = await this.GraphClient
                        .Sites[site.Id]
                        .Lists[list.Id]
                        .Drive
                        .Items[driveItem.Id]
                        .Content.Request().GetAsync();

                    downloadStream.CopyTo(fs);
                    fs.Flush();
                    // The stream is flushed and closed before FileInfo reads the length and before
                    // the file is moved, since an open handle would block the move.
                    fs.Close();

                    fs = null;
                    // Calculate the hashes.
                    var downloadedInfo = new FileInfo(temporaryDownloadFilename);

                    from += downloadedInfo.Length;

                    // VerifyHash alone decides success; FileInfo.MoveTo throws IOException if a
                    // file already exists at the target.
                    if (this.VerifyHash(driveItem, downloadedInfo))
                    {
                        downloadedInfo.MoveTo(filename);
                        return true;
                    }
                    else
                    {
                        // A failed check removes the temporary file and throws rather than leaving
                        // partial data.
                        downloadedInfo.Delete();
                        throw new Exception("Unhandled data.");
                    }
                }
            }
            throw new Exception("Access DENIED.");
        }

        /// <summary>
        /// Fallback download for a shared item that no site lookup matched; the filename argument
        /// is replaced by SafePath(saveAs), so the passed name does not affect where the file
        /// lands.
        /// </summary>
        private async Task<bool> DownloadItemFile(DriveItem item, string filename, string saveAs)
        {
            filename = this.SafePath(saveAs);
            var fileInfo = new Delimon.Win32.IO.FileInfo(filename);

            long from = 0;

            const double fragInMb = 10;
            var fragSize = 1024 * 1024 * fragInMb;
            long sourceFilesize = 0;
            // sourceFilesize is zero here, so the bound is 0 / fragSize + 1 = 1 and the body runs
            // exactly once.
            for (int i = 0; i < sourceFilesize / fragSize + 1; i++)
            {
                var temporaryDownloadFilename = this.SafePath(filename + ".download");
                FileStream fs;
                try
                {
                    fs = System.IO.File.Create(System.IO.Path.GetFullPath(temporaryDownloadFilename));
                }
                catch (UnauthorizedAccessException)
                {
                    fs = System.IO.File.Create(Path.Combine(Path.GetTempPath() + temporaryDownloadFilename));
                }
                catch (Exception e)
                {
                    throw e;
                }

                var httpClient = new HttpClient();
                // from is zero on the only pass, so no Range header is sent and the whole content
                // is requested.
                if (0 < from)
                {
                    httpClient.DefaultRequestHeaders.Range = new RangeHeaderValue(from, from + (int)fragSize - 1);
                }

                // By default, GET is the Http Method
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                    item.RemoteItem == null
                        ? $"https://graph.microsoft.com/v1.0/sites/root/drives/{item.ParentReference.DriveId}/items/{item.Id}/content"
                        : $"https://graph.microsoft.com/v1.0/drives/{item.RemoteItem.ParentReference.DriveId}/items/{item.RemoteItem.Id}/content");
                // Items without RemoteItem are addressed under sites/root by their parent drive
                // Id, while shared items use the remote item's drive and Id; the Graph client's
                // authentication provider then adds credentials to this hand-built request.
                await this.GraphClient.AuthenticationProvider.AuthenticateRequestAsync(httpRequestMessage);

                // Get response.
                var response = await httpClient.SendAsync(httpRequestMessage);

                // On a failed status the temporary file is closed and deleted, then the status
                // code and reason phrase are reported in the exception.
                if (!response.IsSuccessStatusCode)
                {
                    fs.Flush();
                    fs.Close();
                    fs.Dispose();
                    System.IO.File.Delete(temporaryDownloadFilename);
                    throw new Exception
                    (
                        $"Error code: {response.StatusCode}, reason phrase: {response.ReasonPhrase}"
                    );
                }

                // Gets the file
                var stream = await response.Content.ReadAsStreamAsync();
                await stream.CopyToAsync(fs);
                fs.Flush();
                fs.Close();
                fs = null;

                // Calculate the hashes.
                var downloadedInfo = new FileInfo(temporaryDownloadFilename);

                from += downloadedInfo.Length;

                // Same acceptance rule as the site path: a matching hash moves the file into
                // place, a mismatch deletes it and throws.
                if (this.VerifyHash(item, downloadedInfo))
                {
                    downloadedInfo.MoveTo(filename);
                    return true;
                }
                else
                {
                    downloadedInfo.Delete();
                    throw new Exception("Unhandled data.");
                }
            }

             throw new Exception("Access DENIED.");
            
        }
    }        
}
