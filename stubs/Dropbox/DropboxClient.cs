// Stand-in for Dropbox.Api (Dropbox .NET SDK; not served) and the Dropbox service behind it. A folder plays the
// account's Dropbox: DROPBOX_ROOT names it (default: dropbox/ beside the program); "/a/b" is <root>/a/b. Only the
// calls that velreVelPlugins makes: upload sessions (start, append, finish) and delete. An upload session gathers
// its bytes in <root>/.upload_sessions/<session id> and, like the service, refuses a chunk at the wrong offset.
// The work is local, so every task comes back already completed.
using System;
using System.IO;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Files.Routes;

namespace Dropbox.Api
{
    public class DropboxClientConfig
    {
        public DropboxClientConfig(string userAgent) { UserAgent = userAgent; }
        public string UserAgent { get; }
        public int MaxRetriesOnError { get; set; } = 4;
    }

    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken, string oauth2RefreshToken, string appKey, string appSecret, DropboxClientConfig config)
        {
            // The service takes an access token, or a refresh token with the app's key to get one.
            if (string.IsNullOrEmpty(oauth2AccessToken) && (string.IsNullOrEmpty(oauth2RefreshToken) || string.IsNullOrEmpty(appKey)))
                throw new AuthException("invalid_access_token");
            Files = new FilesUserRoutes();
        }

        public FilesUserRoutes Files { get; }

        public void Dispose() { }
    }

    public class DropboxException : Exception
    {
        public DropboxException(string message) : base(message) { }
    }

    public class AuthException : DropboxException
    {
        public AuthException(string message) : base(message) { }
    }
}

namespace Dropbox.Api.Files.Routes
{
    public class FilesUserRoutes
    {
        private static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("DROPBOX_ROOT");
                return Path.GetFullPath(string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dropbox") : root);
            }
        }

        private static string Local(string path)
        {
            var full = Path.GetFullPath(Path.Combine(Root, (path ?? "").TrimStart('/')));
            // Errors come as a plain DropboxException with the error tag in Message, while the SDK
            // throws ApiException<T>, whose typed error can be inspected.
            if (!full.StartsWith(Root) || !(path ?? "").StartsWith("/")) throw new DropboxException("path/malformed_path/");
            return full;
        }

        private static string Session(string sessionId)
        {
            var file = Path.Combine(Root, ".upload_sessions", sessionId ?? "");
            if (!File.Exists(file)) throw new DropboxException("lookup_failed/not_found/");
            return file;
        }

        /// <summary>
        /// The close flag is ignored here and in append, so a session that was closed still takes
        /// chunks, which the service refuses.
        /// </summary>
        public Task<UploadSessionStartResult> UploadSessionStartAsync(bool close = false, Stream body = null)
        {
            var id = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Root, ".upload_sessions"));
            using (var file = File.Create(Path.Combine(Root, ".upload_sessions", id))) body?.CopyTo(file);
            return Task.FromResult(new UploadSessionStartResult(id));
        }

        public Task UploadSessionAppendV2Async(UploadSessionCursor cursor, bool close = false, Stream body = null)
        {
            Append(cursor, body);
            return Task.FromResult(0);
        }

        public Task<FileMetadata> UploadSessionFinishAsync(UploadSessionCursor cursor, CommitInfo commit, Stream body = null)
        {
            var session = Append(cursor, body);
            var target = Local(commit.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // commit.Mode is never read, so an existing file is always replaced, while the
            // service's default Add mode reports a conflict instead.
            if (File.Exists(target)) File.Delete(target);
            File.Move(session, target);
            return Task.FromResult(new FileMetadata(Path.GetFileName(target), commit.Path, (ulong)new FileInfo(target).Length));
        }

        public Task<DeleteResult> DeleteV2Async(string path, string parentRev = null)
        {
            var target = Local(path);
            if (Directory.Exists(target)) Directory.Delete(target, true);
            else if (File.Exists(target)) File.Delete(target);
            else throw new DropboxException("path_lookup/not_found/");
            return Task.FromResult(new DeleteResult(new Metadata(Path.GetFileName(target), path)));
        }

        private static string Append(UploadSessionCursor cursor, Stream body)
        {
            var session = Session(cursor.SessionId);
            if ((ulong)new FileInfo(session).Length != cursor.Offset) throw new DropboxException("incorrect_offset/");
            using (var file = new FileStream(session, FileMode.Append)) body?.CopyTo(file);
            return session;
        }
    }
}

namespace Dropbox.Api.Files
{
    public class UploadSessionStartResult
    {
        public UploadSessionStartResult(string sessionId) { SessionId = sessionId; }
        public string SessionId { get; }
    }

    public class UploadSessionCursor
    {
        public UploadSessionCursor(string sessionId, ulong offset) { SessionId = sessionId; Offset = offset; }
        public string SessionId { get; }
        public ulong Offset { get; }
    }

    public class CommitInfo
    {
        public CommitInfo(string path, WriteMode mode = null) { Path = path; Mode = mode; }
        public string Path { get; }
        public WriteMode Mode { get; }
    }

    // Only Overwrite is called: a finished upload replaces the file at its path.
    public class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();
        }
    }

    public class Metadata
    {
        public Metadata(string name, string pathDisplay) { Name = name; PathDisplay = pathDisplay; }
        public string Name { get; }
        public string PathDisplay { get; }
    }

    public class FileMetadata : Metadata
    {
        public FileMetadata(string name, string pathDisplay, ulong size) : base(name, pathDisplay) { Size = size; }
        public ulong Size { get; }
    }

    public class DeleteResult
    {
        public DeleteResult(Metadata metadata) { Metadata = metadata; }
        public Metadata Metadata { get; }
    }
}
