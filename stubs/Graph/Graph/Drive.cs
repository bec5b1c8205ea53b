// Stand-in for the Microsoft Graph service: answers the requests from the stand-in folder (../Store.cs), checks the
// bearer tokens that the MSAL stand-in issues, and serves download and upload URLs on a loopback HTTP listener.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;

namespace GraphStandIn
{
    internal static class Service
    {
        internal static ServiceException Error(HttpStatusCode status, string code, string message) =>
            new ServiceException(new Error { Code = code, Message = message }, status);

        internal static ServiceException NotFound() => Error(HttpStatusCode.NotFound, "itemNotFound", "The resource could not be found.");

        internal static async Task Authorize(GraphServiceClient client, string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (client.AuthenticationProvider != null) await client.AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
            var token = request.Headers.Authorization?.Parameter;
            if (string.IsNullOrEmpty(token)) throw Error(HttpStatusCode.Unauthorized, "InvalidAuthenticationToken", "Access token is empty.");
            var parts = token.Split('.');
            string[] claims = null;
            try { claims = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0])).Split('|'); } catch (FormatException) { }
            var app = parts.Length == 2 && claims?.Length == 3 ? Store.FindApp(claims[0], claims[1]) : null;
            if (app == null || Store.Sign(parts[0], app[2]) != parts[1])
                throw Error(HttpStatusCode.Unauthorized, "InvalidAuthenticationToken", "Access token validation failure.");
            if (new DateTime(long.Parse(claims[2]), DateTimeKind.Utc) <= DateTime.UtcNow)
                throw Error(HttpStatusCode.Unauthorized, "InvalidAuthenticationToken", "Access token has expired or is not yet valid.");
        }

        // Every token is an application's own (client credentials): there is no signed-in user for "me".
        internal static string Me() =>
            throw Error(HttpStatusCode.BadRequest, "BadRequest", "/me request is only valid with delegated authentication flow.");

        // The entry of dir named name, matched without regard to case as Graph does; null when there is none.
        static string Child(string dir, string name) =>
            Directory.Exists(dir) ? Directory.EnumerateFileSystemEntries(dir).FirstOrDefault(e => Store.Same(Path.GetFileName(e), name)) : null;

        internal static string Full(string drive, string rel) => rel == "" ? drive : Path.Combine(drive, rel.Replace('/', Path.DirectorySeparatorChar));

        static string Rel(string root, string full) => full.Length == root.Length ? "" : full.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');

        internal static string UserDrive(string user)
        {
            var dir = string.IsNullOrEmpty(user) ? null : Child(Path.Combine(Store.Root, "users"), user);
            if (dir == null || !Directory.Exists(dir)) throw Error(HttpStatusCode.NotFound, "ResourceNotFound", "User not found");
            return dir;
        }

        /// <summary>
        /// A site id here is only the folder's name under sites, matched without regard to case,
        /// while Graph's own site ids join the host name and two GUIDs with commas.
        /// </summary>
        internal static string Site(string id)
        {
            var dir = string.IsNullOrEmpty(id) ? null : Child(Path.Combine(Store.Root, "sites"), id);
            if (dir == null) throw Error(HttpStatusCode.NotFound, "itemNotFound", "Requested site could not be found");
            return dir;
        }

        internal static string DefaultLibrary(string site) =>
            Child(site, "Documents") ?? Directory.GetDirectories(site).OrderBy(d => d).FirstOrDefault() ?? throw NotFound();

        internal static string ListId(string library) =>
            new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Rel(Store.Root, library).ToLowerInvariant()))).ToString();

        internal static string Library(string site, string listId) =>
            Directory.GetDirectories(site).FirstOrDefault(d => ListId(d) == listId) ?? throw NotFound();

        // A drive id is "b!" and the drive folder's path under the root in URL-safe base64.
        internal static string DriveId(string dir) =>
            "b!" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Rel(Store.Root, dir))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        internal static string DriveDir(string id, string within = null)
        {
            string rel = null;
            try
            {
                var b64 = id.Substring(2).Replace('-', '+').Replace('_', '/');
                rel = Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
            }
            catch (Exception) { }
            var dir = rel == null || !id.StartsWith("b!") || rel.Contains("..") ? null : Full(Store.Root, rel);
            if (dir == null || !Directory.Exists(dir) || (within != null && Path.GetDirectoryName(dir) != within)) throw NotFound();
            return dir;
        }

        internal static Drive Drive(string dir) => new Drive { Id = DriveId(dir), Name = Path.GetFileName(dir) };

        /// <summary>
        /// An item id here comes from the drive id and the lower-cased path, so renaming or moving
        /// an item changes its id and two paths that differ only in case share one id, while Graph
        /// keeps an item's id across renames and moves.
        /// </summary>
        internal static string ItemId(string drive, string rel)
        {
            using (var sha = SHA1.Create())
                return "01" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(DriveId(drive) + "/" + rel.ToLowerInvariant()))).Replace("-", "").Substring(0, 32);
        }

        internal static string FindItem(string drive, string id)
        {
            if (id == "root" || id == ItemId(drive, "")) return "";
            return Directory.EnumerateFileSystemEntries(drive, "*", SearchOption.AllDirectories).Select(e => Rel(drive, e))
                .FirstOrDefault(r => ItemId(drive, r) == id) ?? throw NotFound();
        }

        // rel followed by path, each part spelled as it stands in the drive where it exists.
        internal static string Locate(string drive, string rel, string path)
        {
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = Path.GetFileName(Child(Full(drive, rel), part) ?? part);
                rel = rel == "" ? name : rel + "/" + name;
            }
            return rel;
        }

        internal static DriveItem Item(string drive, string rel)
        {
            var full = Full(drive, rel);
            if (!System.IO.File.Exists(full) && !Directory.Exists(full)) throw NotFound();
            var parent = rel.Contains('/') ? rel.Substring(0, rel.LastIndexOf('/')) : "";
            var item = new DriveItem
            {
                Id = ItemId(drive, rel),
                Name = rel == "" ? "root" : Path.GetFileName(full),
                ParentReference = new ItemReference { DriveId = DriveId(drive), Id = rel == "" ? null : ItemId(drive, parent), Path = "/drive/root:/" + parent },
            };
            if (System.IO.File.Exists(full))
            {
                item.Size = new FileInfo(full).Length;
                using (var sha = SHA1.Create())
                using (var fs = System.IO.File.OpenRead(full))
                    item.File = new FileObject { Hashes = new Hashes { Sha1Hash = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "") } };
                item.AdditionalData["@microsoft.graph.downloadUrl"] = DownloadServer.Url("download", drive, rel);
            }
            else
            {
                item.Size = Directory.GetFiles(full, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                item.Folder = new Folder { ChildCount = Directory.GetFileSystemEntries(full).Length };
            }
            return item;
        }

        internal static Stream Content(string drive, string rel)
        {
            var full = Full(drive, rel);
            if (!System.IO.File.Exists(full)) throw NotFound();
            return new MemoryStream(System.IO.File.ReadAllBytes(full));
        }

        // The items that users/<user>.shared lists; a drive that is no user's has none.
        internal static IDriveSharedWithMeCollectionPage SharedWithMe(string drive)
        {
            var page = new SharedWithMePage();
            var list = drive + ".shared";
            if (!System.IO.File.Exists(list)) return page;
            foreach (var line in System.IO.File.ReadAllLines(list).Select(l => l.Trim('/', ' ')).Where(l => l.Contains('/')))
            {
                var parts = line.Split('/');
                // users/<user>/<path> or sites/<site>/<library>/<path>
                var owner = parts[0] == "sites" && parts.Length > 2 ? Full(Store.Root, string.Join("/", parts.Take(3))) : Full(Store.Root, string.Join("/", parts.Take(2)));
                var rel = Locate(owner, "", line.Substring(Rel(Store.Root, owner).Length));
                if (!System.IO.File.Exists(Full(owner, rel)) && !Directory.Exists(Full(owner, rel))) continue;
                var item = Item(owner, rel);
                item.RemoteItem = new RemoteItem
                {
                    Id = item.Id, Name = item.Name, Size = item.Size, File = item.File, Folder = item.Folder, ParentReference = item.ParentReference,
                    SharepointIds = parts[0] == "sites" ? new SharepointIds { SiteId = parts[1], SiteUrl = SiteUrl(parts[1]), ListId = ListId(owner) } : null,
                };
                page.Add(item);
            }
            return page;
        }

        static string SiteUrl(string site) => "https://sharepoint.localhost/sites/" + Uri.EscapeDataString(site);

        internal static IGraphServiceSitesCollectionPage Sites()
        {
            var page = new SitesPage();
            var sites = Path.Combine(Store.Root, "sites");
            if (Directory.Exists(sites))
                page.AddRange(Directory.GetDirectories(sites).OrderBy(d => d).Select(d => Path.GetFileName(d)).Select(n =>
                    new Site { Id = n, Name = n, WebUrl = SiteUrl(n), SharepointIds = new SharepointIds { SiteId = n, SiteUrl = SiteUrl(n) } }));
            return page;
        }

        internal static DriveItem AddFolder(string drive, string rel, DriveItem child)
        {
            if (!Directory.Exists(Full(drive, rel))) throw NotFound();
            if (child.Folder == null) throw Error(HttpStatusCode.BadRequest, "invalidRequest", "Either 'folder' or 'file' must be provided, but not both.");
            var path = Locate(drive, rel, child.Name);
            if (Directory.Exists(Full(drive, path)) || System.IO.File.Exists(Full(drive, path)))
                throw Error(HttpStatusCode.Conflict, "nameAlreadyExists", "The specified item name already exists.");
            Directory.CreateDirectory(Full(drive, path));
            return Item(drive, path);
        }

        internal static UploadSession UploadSession(string drive, string rel)
        {
            if (rel == "" || !Directory.Exists(Path.GetDirectoryName(Full(drive, rel)))) throw NotFound();
            return new UploadSession { UploadUrl = DownloadServer.Url("upload", drive, rel), ExpirationDateTime = DateTimeOffset.UtcNow.AddDays(1) };
        }

        /// <summary>
        /// Only entry names are matched, by case-insensitive substring, unranked and all in one
        /// page, while Graph's search also looks at file content and metadata.
        /// </summary>
        internal static IDriveItemSearchCollectionPage Search(string drive, string rel, string q)
        {
            var full = Full(drive, rel);
            if (!Directory.Exists(full)) throw NotFound();
            var page = new SearchPage();
            page.AddRange(Directory.EnumerateFileSystemEntries(full, "*", SearchOption.AllDirectories)
                .Where(e => Path.GetFileName(e).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Select(e => Item(drive, Rel(drive, e))));
            return page;
        }
    }

    // The pre-authenticated URLs: GET /download/<key> (with Range) and PUT /upload/<key> (with Content-Range).
    internal static class DownloadServer
    {
        static HttpListener listener;
        static string prefix;
        static readonly ConcurrentDictionary<string, Tuple<string, string>> keys = new ConcurrentDictionary<string, Tuple<string, string>>();

        /// <summary>
        /// Each call mints a new key that only Forget removes, so these URLs never expire, while
        /// Graph's download and upload URLs stop working after a time.
        /// </summary>
        internal static string Url(string kind, string drive, string rel)
        {
            Start();
            var key = Guid.NewGuid().ToString("N");
            keys[key] = Tuple.Create(drive, rel);
            return prefix + kind + "/" + key;
        }

        static string Key(string url) => url.Substring(url.LastIndexOf('/') + 1);

        internal static Tuple<string, string> Target(string url) => keys.TryGetValue(Key(url), out var t) ? t : throw Service.NotFound();

        internal static void Forget(string url) => keys.TryRemove(Key(url), out _);

        static void Start()
        {
            lock (keys)
            {
                if (listener != null) return;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                prefix = "http://127.0.0.1:" + port + "/";
                var http = new HttpListener();
                http.Prefixes.Add(prefix);
                http.Start();
                listener = http;
                new Thread(() => { while (true) { var ctx = http.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(ctx)); } }) { IsBackground = true }.Start();
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            var response = ctx.Response;
            try
            {
                var path = ctx.Request.Url.AbsolutePath;
                if (!keys.TryGetValue(Key(path), out var target)) { response.StatusCode = 404; return; }
                var full = Service.Full(target.Item1, target.Item2);
                // Each fragment is written where its Content-Range says, in any order and without
                // checking the body's length, and the reply is a bare 202, or 201 for the fragment
                // that ends at the last byte. Graph's 202 reply lists the next expected ranges,
                // and its final reply carries the item.
                if (path.StartsWith("/upload/") && ctx.Request.HttpMethod == "PUT")
                {
                    var range = Regex.Match(ctx.Request.Headers["Content-Range"] ?? "", @"bytes (\d+)-(\d+)/(\d+)");
                    long from = long.Parse(range.Groups[1].Value), to = long.Parse(range.Groups[2].Value), total = long.Parse(range.Groups[3].Value);
                    using (var fs = new FileStream(full, from == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        fs.Position = from;
                        ctx.Request.InputStream.CopyTo(fs);
                    }
                    response.StatusCode = to + 1 == total ? 201 : 202;
                    return;
                }
                if (!path.StartsWith("/download/") || !System.IO.File.Exists(full)) { response.StatusCode = 404; return; }
                using (var fs = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    long from = 0, to = fs.Length - 1;
                    var range = Regex.Match(ctx.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
                    if (range.Success)
                    {
                        from = long.Parse(range.Groups[1].Value);
                        if (range.Groups[2].Value != "") to = Math.Min(to, long.Parse(range.Groups[2].Value));
                        if (from > to) { response.StatusCode = 416; return; }
                        response.StatusCode = 206;
                        response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + fs.Length);
                    }
                    response.ContentLength64 = to - from + 1;
                    fs.Position = from;
                    var buffer = new byte[81920];
                    for (long left = to - from + 1; left > 0;)
                    {
                        var read = fs.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                        if (read == 0) break;       // the file was cut short meanwhile
                        response.OutputStream.Write(buffer, 0, read);
                        left -= read;
                    }
                }
            }
            catch (Exception) { try { response.StatusCode = 500; } catch (Exception) { } }
            finally { try { response.Close(); } catch (Exception) { } }
        }
    }
}
