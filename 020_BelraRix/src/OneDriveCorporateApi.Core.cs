using System;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;

namespace BelraRix.Dto
{
}

namespace BelraRix
{
    // The core of the class that the download pieces share: the settings the caller sets, the Graph client,
    // the application sign-in and the log.
    public partial class OneDriveCorporateApi
    {
        public string ClientID;
        public string ClientSecret;
        public string TenantID;
        public string DEBUG_LOG_PATH;
        public string ONEDRIVE_USER_ID;
        public string SHAREPOINT_SITE_ID;
        public int OneDriveDownloadChunckSize;          // in MB
        public bool ONEDRIVE_WRITE_FILE_OVERRIDE;
        public string AccessToken;
        public string ONEDRIVE_FILE_ID = "";
        public string ERROR_MESSAGE = "";
        public bool FILE_INTEGRITY_VERIFIED;

        // OneDrive and SharePoint take no file of 250 GB or more.
        public long MaxUploadFileSize = 250L * 1024 * 1024 * 1024;

        GraphServiceClient graphClient;

        // The file name the shared-item lookups (InPath, GetFileItemWithFileName) look for.
        string sSharedFileName;

        static readonly object logLock = new object();

        public GraphServiceClient GraphClient => graphClient;

        /// <summary>
        /// The download that Zalrovel calls: the file sourceFilename in folder sourcePath of the user's drive (or the
        /// SharePoint site's) is saved as saveAs.
        /// </summary>
        public Task<bool> DownloadItemAndSaveAs(string sourcePath, string sourceFilename, long sourceFilesize, string saveAs)
        {
            sSharedFileName = sourceFilename;
            return DownloadItemAndSaveAs(sourcePath, sourceFilename, saveAs, sourceFilesize);
        }

        /// <summary>
        /// Signs the application in and checks that the user's drive can be reached. On failure the reason is in
        /// ERROR_MESSAGE and the debug log.
        /// </summary>
        public bool Validate_Account()
        {
            try
            {
                GetAccessToken(AccessToken);
                graphClient = new GraphServiceClient(new DelegateAuthenticationProvider(request =>
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                    return Task.FromResult(0);
                }));
                if (!string.IsNullOrEmpty(ONEDRIVE_USER_ID))
                {
                    var drive = graphClient.Users[ONEDRIVE_USER_ID].Drive.Request().GetAsync().GetAwaiter().GetResult();
                    WriteLog("Account validated - drive: " + drive.Id, 0, 0, "Validate_Account");
                }
                return true;
            }
            catch (Exception excp)
            {
                graphClient = null;
                ReportError(excp);
                return false;
            }
        }

        /// <summary>
        /// Gets a new application token (client credentials) for Graph into AccessToken; sPreviousToken is the one it
        /// replaces, if any.
        /// </summary>
        public string GetAccessToken(string sPreviousToken)
        {
            WriteLog(string.IsNullOrEmpty(sPreviousToken) ? "Getting access token..." : "Refreshing access token...", 0, 0, "GetAccessToken");
            var app = ConfidentialClientApplicationBuilder.Create(ClientID).WithClientSecret(ClientSecret).WithTenantId(TenantID).Build();
            var result = app.AcquireTokenForClient(new[] { "https://graph.microsoft.com/.default" }).ExecuteAsync().GetAwaiter().GetResult();
            AccessToken = result.AccessToken;
            return AccessToken;
        }

        public void ReportError(Exception excp)
        {
            ERROR_MESSAGE = excp.Message;
            WriteLog("Excp - " + excp.Message + (excp.InnerException != null ? " - " + excp.InnerException.Message : ""), 0, 0, "ReportError");
        }

        // Requests go out with authProvider, or with the account's own token when it is null.
        public void SetDebugAuthProvider(IAuthenticationProvider authProvider)
        {
            graphClient.AuthenticationProvider = authProvider ?? new DelegateAuthenticationProvider(request =>
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                return Task.FromResult(0);
            });
        }

        /// <summary>Appends one line to the debug log (DEBUG_LOG_PATH); nothing is written when no path is set.</summary>
        public void WriteLog(string sMessage, int nLogLevel, int nLogType, string sMethod)
        {
            if (string.IsNullOrEmpty(DEBUG_LOG_PATH)) return;
            try
            {
                lock (logLock)
                    System.IO.File.AppendAllText(DEBUG_LOG_PATH, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - OneDrive(" + sMethod + ") - " + sMessage + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        // A folder path as Graph takes it under a drive root: '/' separators, no empty parts, no leading or
        // trailing '/'.
        public string NormalizeSharePointRelativePath(string sPath)
        {
            if (string.IsNullOrEmpty(sPath)) return "";
            return string.Join("/", sPath.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // A local path with the characters Windows does not take in a path replaced by '_'.
        public string SafePath(string sPath)
        {
            foreach (var c in Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }))
                sPath = sPath.Replace(c, '_');
            return sPath;
        }

        // The downloaded file matches the item: its SHA-1 where Graph gives one, else its size.
        public bool VerifyHash(DriveItem driveItem, FileInfo downloadedInfo)
        {
            var sha1 = driveItem.File?.Hashes?.Sha1Hash;
            if (string.IsNullOrEmpty(sha1)) return driveItem.Size == downloadedInfo.Length;
            using (var sha = SHA1.Create())
            using (var fs = downloadedInfo.OpenRead())
                return string.Equals(BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", ""), sha1, StringComparison.OrdinalIgnoreCase);
        }

        // A shared file (not a folder) with the name being downloaded.
        bool GetFileItemWithFileName(DriveItem item) =>
            item.File != null && string.Equals(item.Name, sSharedFileName, StringComparison.OrdinalIgnoreCase);

        bool InPath(DriveItem item) => GetFileItemWithFileName(item);
    }
}
