// Google Drive through the Drive v3 client, signed in with the token that rbClient keeps under <program>\Json.
using System;
using System.Collections.Generic;
using System.IO;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;

namespace velreVelPlugins
{
    public partial class velreVelPlugin
    {
        /// <summary>
        /// The MIME type Drive uses to mark folders. It is used both when creating folders and to
        /// separate folders from files in searches.
        /// </summary>
        private const string GoogleDriveFolderType = "application/vnd.google-apps.folder";

        /// <summary>The ID of the folder (or file) of that name directly under the parent, or "" when there is none.</summary>
        public string GoogleDriveCheckFileOrFolderExists(string sName, bool bIsFolder, string sParentFolderID)
        {
            try
            {
                using (DriveService service = GetDriveService())
                {
                    FilesResource.ListRequest request = service.Files.List();
                    // Backslashes and single quotes in the name are escaped for the query string,
                    // so O'Brien becomes O\'Brien. The = or != on mimeType selects folders or
                    // non-folders, and trashed items are excluded.
                    request.Q = "name = '" + sName.Replace("\\", "\\\\").Replace("'", "\\'") + "' and '" + sParentFolderID + "' in parents and trashed = false and mimeType "
                        + (bIsFolder ? "=" : "!=") + " '" + GoogleDriveFolderType + "'";
                    request.Fields = "files(id, name)";
                    IList<Google.Apis.Drive.v3.Data.File> files = request.Execute().Files;
                    // When several items share the name, only the first one returned is used.
                    return files.Count > 0 ? files[0].Id : "";
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(GoogleDriveCheckFileOrFolderExists) - " + sName + ": " + Inner(ex).Message, 0, DebugLog);
                // A failed query also returns "", so callers see the same result as when nothing
                // was found.
                return "";
            }
        }

        /// <summary>Creates the folder under the parent; its ID, or "" on failure.</summary>
        public string GoogleDriveCreateFolder(string sFolderName, string sParentFolderID)
        {
            try
            {
                using (DriveService service = GetDriveService())
                {
                    // Nothing here checks for an existing folder of that name, and Drive accepts
                    // duplicate names. GoogleDriveCheckFileOrFolderExists is what answers whether
                    // one already exists.
                    FilesResource.CreateRequest request = service.Files.Create(new Google.Apis.Drive.v3.Data.File
                    {
                        Name = sFolderName,
                        MimeType = GoogleDriveFolderType,
                        Parents = new List<string> { sParentFolderID },
                    });
                    // Restricting Fields to "id" means the response carries only the ID that is
                    // returned.
                    request.Fields = "id";
                    return request.Execute().Id;
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(GoogleDriveCreateFolder) - " + sFolderName + ": " + Inner(ex).Message, 0, BackupLog, DebugLog);
                return "";
            }
        }

        /// <summary>Uploads the file into the folder; the new file's ID, or "" on failure.</summary>
        public string UploadFileToGoogleDrive(string sParentFolderID, string sFileName, string sFilePath, string sOriginalFileName)
        {
            // Public upload entry for store files. It returns the new file ID, or "" when the
            // upload failed.
            return UploadFileToGoogleDriveFolder(sParentFolderID, sFileName, sFilePath, sOriginalFileName);
        }

        // 014 sends its catalog, logs and session info this way; the upload is the same.
        public string UploadFileToGoogleDriveTestConnection(string sParentFolderID, string sFileName, string sFilePath, string sOriginalFileName)
        {
            return UploadFileToGoogleDriveFolder(sParentFolderID, sFileName, sFilePath, sOriginalFileName);
        }

        /// <summary>Deletes the file by its ID (sFilePath is not used).</summary>
        public bool DeleteFileFromGoogleDrive(string sFileID, string sFilePath, string sFileName, string sOriginalFileName)
        {
            try
            {
                using (DriveService service = GetDriveService())
                {
                    service.Files.Delete(sFileID).Execute();
                }
                WriteLog("Google Drive: deleted " + sFileName + " (" + sOriginalFileName + ")", 2, DebugLog);
                return true;
            }
            catch (Exception ex)
            {
                WriteLog("Excp(DeleteFileFromGoogleDrive) - " + sFileName + ": " + Inner(ex).Message, 0, DebugLog);
                return false;
            }
        }

        /// <summary>
        /// Shared upload path. It shows sOriginalFileName in GoogleDriveUploadStatus for the whole
        /// upload, and the finally block clears it on every outcome.
        /// </summary>
        private string UploadFileToGoogleDriveFolder(string sParentFolderID, string sFileName, string sFilePath, string sOriginalFileName)
        {
            try
            {
                GoogleDriveUploadStatus = sOriginalFileName;
                using (DriveService service = GetDriveService())
                using (FileStream stream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The Drive name comes from NameOnly(sFileName) rather than from the local
                    // path. Content is sent as generic binary whatever the file type.
                    FilesResource.CreateMediaUpload request = service.Files.Create(new Google.Apis.Drive.v3.Data.File
                    {
                        Name = NameOnly(sFileName),
                        Parents = new List<string> { sParentFolderID },
                    }, stream, "application/octet-stream");
                    request.Fields = "id";
                    // Upload reports failure through the returned progress object rather than by
                    // throwing, so its status has to be checked.
                    IUploadProgress progress = request.Upload();
                    // A status other than Completed is thrown into the catch below, using the
                    // upload's own exception when it has one. The caller then gets "" and a log
                    // entry.
                    if (progress.Status != UploadStatus.Completed)
                        throw progress.Exception ?? new IOException("upload " + progress.Status);
                    WriteLog("Google Drive: uploaded " + sOriginalFileName + " as " + request.ResponseBody.Id, 2, DebugLog);
                    // ResponseBody is the created file, which carries only the id requested above.
                    return request.ResponseBody.Id;
                }
            }
            catch (Exception ex)
            {
                WriteLog("Excp(UploadFileToGoogleDrive) - " + sOriginalFileName + ": " + Inner(ex).Message, 0, BackupLog, DebugLog);
                return "";
            }
            finally
            {
                GoogleDriveUploadStatus = "";
            }
        }

        /// <summary>
        /// Reads the token stored under the key "user" from a FileDataStore folder at
        /// Json\&lt;GoogleDriveJasonName&gt; under the program directory; the true argument makes
        /// the store use that path as given. The credential is built from the stored access token
        /// alone.
        /// </summary>
        private static DriveService GetDriveService()
        {
            string sTokenPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Json", GoogleDriveJasonName);
            TokenResponse token = new FileDataStore(sTokenPath, true).GetAsync<TokenResponse>("user").GetAwaiter().GetResult();
            // A missing store, a missing token or an empty access token throws here, and each
            // caller's catch turns that into "" or false.
            if (token == null || string.IsNullOrEmpty(token.AccessToken))
                throw new InvalidOperationException("Google Drive is not signed in (no token in " + sTokenPath + ")");
            return new DriveService(new BaseClientService.Initializer
            {
                HttpClientInitializer = GoogleCredential.FromAccessToken(token.AccessToken),
                ApplicationName = "Remote Backup",
            });
        }
    }
}
