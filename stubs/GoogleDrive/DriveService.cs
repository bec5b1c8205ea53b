// Stand-in for Google.Apis.Drive.v3 (Google Drive v3 client; not served) and the Google Drive service behind it.
// A folder plays the drive: GOOGLE_DRIVE_ROOT names it (default: gdrive/ beside the program). A file's or folder's
// ID is its path under that folder ('/'-separated); "root" is the folder itself. Only the calls that velreVelPlugins
// makes: Files.List with a query (name, mimeType, 'id' in parents, trashed), Files.Create (folder, or media upload)
// and Files.Delete. The types around it (Initializer, IUploadProgress, GoogleApiException) are the served Google.Apis.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Google.Apis.Services;
using Google.Apis.Upload;

namespace Google.Apis.Drive.v3
{
    public class DriveService : IDisposable
    {
        public DriveService(BaseClientService.Initializer initializer)
        {
            // The service answers no request without credentials.
            if (initializer == null || initializer.HttpClientInitializer == null)
                throw FilesResource.Error(HttpStatusCode.Unauthorized, "Login Required.");
            Files = new FilesResource();
        }

        public FilesResource Files { get; }

        public void Dispose() { }
    }

    public class FilesResource
    {
        internal const string FolderType = "application/vnd.google-apps.folder";

        internal static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("GOOGLE_DRIVE_ROOT");
                return Path.GetFullPath(string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gdrive") : root);
            }
        }

        internal static GoogleApiException Error(HttpStatusCode status, string message) =>
            new GoogleApiException("drive", message) { HttpStatusCode = status };

        // The disk path of an existing item, by its ID.
        internal static string Find(string id)
        {
            var root = Root;
            Directory.CreateDirectory(root);
            var path = id == "root" ? root : Path.GetFullPath(Path.Combine(root, id ?? ""));
            if (string.IsNullOrEmpty(id) || !path.StartsWith(root) || !(File.Exists(path) || Directory.Exists(path)))
                throw Error(HttpStatusCode.NotFound, "File not found: " + id + ".");
            return path;
        }

        internal static Data.File Item(string path) => new Data.File
        {
            Id = path.Substring(Root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'),
            Name = Path.GetFileName(path),
            MimeType = Directory.Exists(path) ? FolderType : "application/octet-stream",
            Size = File.Exists(path) ? new FileInfo(path).Length : (long?)null,
        };

        // The folder a new item goes into: its first parent, else the root.
        internal static string Parent(Data.File body)
        {
            var parent = Find(body.Parents != null && body.Parents.Count > 0 ? body.Parents[0] : "root");
            if (!Directory.Exists(parent)) throw Error(HttpStatusCode.BadRequest, "The parent is not a folder.");
            return Path.Combine(parent, body.Name);
        }

        public ListRequest List() => new ListRequest();

        public CreateRequest Create(Data.File body) => new CreateRequest(body);

        /// <summary>
        /// contentType and body.MimeType are ignored, and the file is later reported as
        /// application/octet-stream, while Drive keeps the type given.
        /// </summary>
        public CreateMediaUpload Create(Data.File body, Stream stream, string contentType) => new CreateMediaUpload(body, stream);

        public DeleteRequest Delete(string fileId) => new DeleteRequest(fileId);

        public class ListRequest
        {
            public string Q { get; set; }
            public string Fields { get; set; }
            public string Spaces { get; set; }

            public Data.FileList Execute()
            {
                string parent = null, name = null, mime = null, notMime = null;
                foreach (var term in Regex.Split(Q ?? "", @"\s+and\s+").Where(t => t.Trim() != ""))
                {
                    Match m;
                    if ((m = Regex.Match(term, @"^\s*name\s*=\s*'((?:\\.|[^'])*)'\s*$")).Success) name = Unquote(m);
                    else if ((m = Regex.Match(term, @"^\s*mimeType\s*=\s*'((?:\\.|[^'])*)'\s*$")).Success) mime = Unquote(m);
                    else if ((m = Regex.Match(term, @"^\s*mimeType\s*!=\s*'((?:\\.|[^'])*)'\s*$")).Success) notMime = Unquote(m);
                    else if ((m = Regex.Match(term, @"^\s*'((?:\\.|[^'])*)'\s+in\s+parents\s*$")).Success) parent = Unquote(m);
                    else if (!Regex.IsMatch(term, @"^\s*trashed\s*=\s*(false|true)\s*$"))
                        throw Error(HttpStatusCode.BadRequest, "Invalid Value: " + term);
                }
                var folder = Find(parent ?? "root");
                var items = Directory.Exists(folder)
                    ? Directory.GetFileSystemEntries(folder, "*", parent == null ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                    : new string[0];
                var files = items.Select(Item).Where(f => (name == null || f.Name == name) && (mime == null || f.MimeType == mime)
                                                          && (notMime == null || f.MimeType != notMime)).ToList();
                // All matches come back in one list with no NextPageToken, while Drive returns
                // results in pages.
                return new Data.FileList { Files = files };
            }

            private static string Unquote(Match m) => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");
        }

        public class CreateRequest
        {
            private readonly Data.File body;
            internal CreateRequest(Data.File body) { this.body = body; }
            public string Fields { get; set; }

            // Creates the folder (or an empty file) the metadata names.
            public Data.File Execute()
            {
                // Drive creates a new item with its own ID even when the name is taken, but here
                // the same path is reused: an existing folder is returned as it is, and an
                // existing file is overwritten.
                var path = Parent(body);
                if (body.MimeType == FolderType) Directory.CreateDirectory(path);
                else File.WriteAllBytes(path, new byte[0]);
                return Item(path);
            }
        }

        public class CreateMediaUpload
        {
            private readonly Data.File body;
            private readonly Stream stream;
            internal CreateMediaUpload(Data.File body, Stream stream) { this.body = body; this.stream = stream; }
            public string Fields { get; set; }
            public Data.File ResponseBody { get; private set; }

            // Like the real upload, a failure comes back in the progress, not as an exception.
            public IUploadProgress Upload()
            {
                try
                {
                    var path = Parent(body);
                    using (var file = File.Create(path)) stream.CopyTo(file);
                    ResponseBody = Item(path);
                    return new Progress { Status = UploadStatus.Completed, BytesSent = ResponseBody.Size ?? 0 };
                }
                catch (Exception ex)
                {
                    return new Progress { Status = UploadStatus.Failed, Exception = ex };
                }
            }
        }

        public class DeleteRequest
        {
            private readonly string fileId;
            internal DeleteRequest(string fileId) { this.fileId = fileId; }

            public string Execute()
            {
                var path = Find(fileId);
                if (path == Root) throw Error(HttpStatusCode.Forbidden, "The root folder cannot be deleted.");
                if (Directory.Exists(path)) Directory.Delete(path, true);
                else File.Delete(path);
                return "";
            }
        }

        private class Progress : IUploadProgress
        {
            public UploadStatus Status { get; set; }
            public long BytesSent { get; set; }
            public Exception Exception { get; set; }
        }
    }
}

namespace Google.Apis.Drive.v3.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
        public IList<string> Parents { get; set; }
        public long? Size { get; set; }
    }

    public class FileList
    {
        public IList<File> Files { get; set; }
    }
}
