// Stand-in for Microsoft.Graph v4: GraphServiceClient and the request builders the code calls. Every request
// first puts its URL through the client's authentication provider and checks the bearer token (Service.Authorize),
// then is answered from the stand-in folder (Drive.cs).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GraphStandIn;

namespace Microsoft.Graph
{
    public class GraphServiceClient
    {
        public GraphServiceClient(IAuthenticationProvider authenticationProvider) { AuthenticationProvider = authenticationProvider; }
        public IAuthenticationProvider AuthenticationProvider { get; set; }
        public string BaseUrl { get; } = "https://graph.microsoft.com/v1.0";

        // "me" has no user behind an application's token: Service.Me refuses it as Graph does.
        public UserRequestBuilder Me => new UserRequestBuilder(this, BaseUrl + "/me", Service.Me);
        public DriveRequestBuilder Drive => Me.Drive;
        public DrivesCollectionRequestBuilder Drives => new DrivesCollectionRequestBuilder(this, BaseUrl + "/drives", null);
        public UsersCollectionRequestBuilder Users => new UsersCollectionRequestBuilder(this, BaseUrl + "/users");
        public SitesCollectionRequestBuilder Sites => new SitesCollectionRequestBuilder(this, BaseUrl + "/sites");
    }

    public abstract class BaseRequestBuilder
    {
        protected BaseRequestBuilder(GraphServiceClient client, string url) { Client = client; RequestUrl = url; }
        public GraphServiceClient Client { get; }
        public string RequestUrl { get; }
    }

    public class GraphRequest<T>
    {
        readonly BaseRequestBuilder builder;
        readonly Func<T> answer;
        internal GraphRequest(BaseRequestBuilder builder, Func<T> answer) { this.builder = builder; this.answer = answer; }

        public async Task<T> GetAsync()
        {
            await Service.Authorize(builder.Client, builder.RequestUrl).ConfigureAwait(false);
            return answer();
        }

        public Task<T> PostAsync() => GetAsync();
    }

    class SharedWithMeRequest : GraphRequest<IDriveSharedWithMeCollectionPage>, IDriveSharedWithMeRequest
    {
        internal SharedWithMeRequest(BaseRequestBuilder b, Func<IDriveSharedWithMeCollectionPage> f) : base(b, f) { }
    }

    class SiteDrivesRequest : GraphRequest<ISiteDrivesCollectionPage>, ISiteDrivesCollectionRequest
    {
        internal SiteDrivesRequest(BaseRequestBuilder b, Func<ISiteDrivesCollectionPage> f) : base(b, f) { }
    }

    class SitesRequest : GraphRequest<IGraphServiceSitesCollectionPage>, IGraphServiceSitesCollectionRequest
    {
        internal SitesRequest(BaseRequestBuilder b, Func<IGraphServiceSitesCollectionPage> f) : base(b, f) { }
    }

    public class UsersCollectionRequestBuilder : BaseRequestBuilder
    {
        internal UsersCollectionRequestBuilder(GraphServiceClient c, string url) : base(c, url) { }
        public UserRequestBuilder this[string id] => new UserRequestBuilder(Client, RequestUrl + "/" + id, () => Service.UserDrive(id));
    }

    public class UserRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> user;
        internal UserRequestBuilder(GraphServiceClient c, string url, Func<string> user) : base(c, url) { this.user = user; }
        public DriveRequestBuilder Drive => new DriveRequestBuilder(Client, RequestUrl + "/drive", user);
        public DrivesCollectionRequestBuilder Drives => new DrivesCollectionRequestBuilder(Client, RequestUrl + "/drives", user);
    }

    // The drives of a user (users/{id}/drives) or, with no user, of the whole tenant (/drives).
    public class DrivesCollectionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> user;
        internal DrivesCollectionRequestBuilder(GraphServiceClient c, string url, Func<string> user) : base(c, url) { this.user = user; }

        public DriveRequestBuilder this[string id] =>
            new DriveRequestBuilder(Client, RequestUrl + "/" + id, () => { user?.Invoke(); return Service.DriveDir(id); });

        public GraphRequest<IUserDrivesCollectionPage> Request() =>
            new GraphRequest<IUserDrivesCollectionPage>(this, () => { var p = new UserDrivesPage(); p.Add(Service.Drive(user())); return p; });
    }

    public class DriveRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> drive;
        internal DriveRequestBuilder(GraphServiceClient c, string url, Func<string> drive) : base(c, url) { this.drive = drive; }

        public DriveItemRequestBuilder Root => new DriveItemRequestBuilder(Client, RequestUrl + "/root", () => Tuple.Create(drive(), ""));
        public DriveItemsCollectionRequestBuilder Items => new DriveItemsCollectionRequestBuilder(Client, RequestUrl + "/items", drive);
        public GraphRequest<Drive> Request() => new GraphRequest<Drive>(this, () => Service.Drive(drive()));

        public DriveSharedWithMeRequestBuilder SharedWithMe() => new DriveSharedWithMeRequestBuilder(Client, RequestUrl + "/sharedWithMe()", drive);
    }

    public class DriveSharedWithMeRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> drive;
        internal DriveSharedWithMeRequestBuilder(GraphServiceClient c, string url, Func<string> drive) : base(c, url) { this.drive = drive; }
        public IDriveSharedWithMeRequest Request() => new SharedWithMeRequest(this, () => Service.SharedWithMe(drive()));
    }

    public class DriveItemsCollectionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> drive;
        internal DriveItemsCollectionRequestBuilder(GraphServiceClient c, string url, Func<string> drive) : base(c, url) { this.drive = drive; }

        public DriveItemRequestBuilder this[string id] =>
            new DriveItemRequestBuilder(Client, RequestUrl + "/" + id, () => { var d = drive(); return Tuple.Create(d, Service.FindItem(d, id)); });
    }

    // An item as (drive folder, path in the drive); the item need not exist until a request reads it.
    public class DriveItemRequestBuilder : BaseRequestBuilder
    {
        readonly Func<Tuple<string, string>> item;
        internal DriveItemRequestBuilder(GraphServiceClient c, string url, Func<Tuple<string, string>> item) : base(c, url) { this.item = item; }

        public DriveItemRequestBuilder ItemWithPath(string path) =>
            new DriveItemRequestBuilder(Client, RequestUrl + ":/" + path.TrimStart('/') + ":",
                () => { var i = item(); return Tuple.Create(i.Item1, Service.Locate(i.Item1, i.Item2, path)); });

        public GraphRequest<DriveItem> Request() => new GraphRequest<DriveItem>(this, () => { var i = item(); return Service.Item(i.Item1, i.Item2); });
        public DriveItemContentRequestBuilder Content => new DriveItemContentRequestBuilder(Client, RequestUrl + "/content", item);
        public DriveItemChildrenCollectionRequestBuilder Children => new DriveItemChildrenCollectionRequestBuilder(Client, RequestUrl + "/children", item);

        public DriveItemCreateUploadSessionRequestBuilder CreateUploadSession() =>
            new DriveItemCreateUploadSessionRequestBuilder(Client, RequestUrl + "/createUploadSession", item);

        public DriveItemSearchRequestBuilder Search(string q) => new DriveItemSearchRequestBuilder(Client, RequestUrl + "/search(q='" + q + "')", item, q);
    }

    public class DriveItemContentRequestBuilder : BaseRequestBuilder
    {
        readonly Func<Tuple<string, string>> item;
        internal DriveItemContentRequestBuilder(GraphServiceClient c, string url, Func<Tuple<string, string>> item) : base(c, url) { this.item = item; }
        public GraphRequest<Stream> Request() => new GraphRequest<Stream>(this, () => { var i = item(); return Service.Content(i.Item1, i.Item2); });
    }

    public class DriveItemChildrenCollectionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<Tuple<string, string>> item;
        internal DriveItemChildrenCollectionRequestBuilder(GraphServiceClient c, string url, Func<Tuple<string, string>> item) : base(c, url) { this.item = item; }
        public DriveItemChildrenCollectionRequest Request() => new DriveItemChildrenCollectionRequest(this, item);
    }

    public class DriveItemChildrenCollectionRequest
    {
        readonly BaseRequestBuilder builder;
        readonly Func<Tuple<string, string>> item;
        internal DriveItemChildrenCollectionRequest(BaseRequestBuilder builder, Func<Tuple<string, string>> item) { this.builder = builder; this.item = item; }

        public Task<DriveItem> AddAsync(DriveItem driveItem) =>
            new GraphRequest<DriveItem>(builder, () => Service.AddFolder(item().Item1, item().Item2, driveItem)).PostAsync();
    }

    public class DriveItemCreateUploadSessionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<Tuple<string, string>> item;
        internal DriveItemCreateUploadSessionRequestBuilder(GraphServiceClient c, string url, Func<Tuple<string, string>> item) : base(c, url) { this.item = item; }
        public GraphRequest<UploadSession> Request() => new GraphRequest<UploadSession>(this, () => Service.UploadSession(item().Item1, item().Item2));
    }

    public class DriveItemSearchRequestBuilder : BaseRequestBuilder
    {
        readonly Func<Tuple<string, string>> item;
        readonly string q;
        internal DriveItemSearchRequestBuilder(GraphServiceClient c, string url, Func<Tuple<string, string>> item, string q) : base(c, url) { this.item = item; this.q = q; }
        public GraphRequest<IDriveItemSearchCollectionPage> Request() => new GraphRequest<IDriveItemSearchCollectionPage>(this, () => Service.Search(item().Item1, item().Item2, q));
    }

    public class SitesCollectionRequestBuilder : BaseRequestBuilder
    {
        internal SitesCollectionRequestBuilder(GraphServiceClient c, string url) : base(c, url) { }
        public SiteRequestBuilder this[string id] => new SiteRequestBuilder(Client, RequestUrl + "/" + id, () => Service.Site(id));
        public IGraphServiceSitesCollectionRequest Request() => new SitesRequest(this, Service.Sites);
    }

    public class SiteRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> site;
        internal SiteRequestBuilder(GraphServiceClient c, string url, Func<string> site) : base(c, url) { this.site = site; }
        public DriveRequestBuilder Drive => new DriveRequestBuilder(Client, RequestUrl + "/drive", () => Service.DefaultLibrary(site()));
        public SiteDrivesCollectionRequestBuilder Drives => new SiteDrivesCollectionRequestBuilder(Client, RequestUrl + "/drives", site);
        public SiteListsCollectionRequestBuilder Lists => new SiteListsCollectionRequestBuilder(Client, RequestUrl + "/lists", site);
    }

    public class SiteDrivesCollectionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> site;
        internal SiteDrivesCollectionRequestBuilder(GraphServiceClient c, string url, Func<string> site) : base(c, url) { this.site = site; }

        public DriveRequestBuilder this[string id] => new DriveRequestBuilder(Client, RequestUrl + "/" + id, () => Service.DriveDir(id, site()));

        public ISiteDrivesCollectionRequest Request() => new SiteDrivesRequest(this, () =>
        {
            var page = new SiteDrivesPage();
            page.AddRange(Directory.GetDirectories(site()).OrderBy(d => d).Select(Service.Drive));
            return page;
        });
    }

    public class SiteListsCollectionRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> site;
        internal SiteListsCollectionRequestBuilder(GraphServiceClient c, string url, Func<string> site) : base(c, url) { this.site = site; }
        public ListRequestBuilder this[string id] => new ListRequestBuilder(Client, RequestUrl + "/" + id, () => Service.Library(site(), id));
    }

    // A document library seen as a SharePoint list.
    public class ListRequestBuilder : BaseRequestBuilder
    {
        readonly Func<string> library;
        internal ListRequestBuilder(GraphServiceClient c, string url, Func<string> library) : base(c, url) { this.library = library; }
        public DriveRequestBuilder Drive => new DriveRequestBuilder(Client, RequestUrl + "/drive", library);
        public GraphRequest<List> Request() =>
            new GraphRequest<List>(this, () => new List { Id = Service.ListId(library()), Name = Path.GetFileName(library()) });
    }

    public class LargeFileUploadTask<T>
    {
        readonly UploadSession session;
        readonly Stream stream;
        readonly int maxSliceSize;

        public LargeFileUploadTask(UploadSession uploadSession, Stream uploadStream, int maxSliceSize = 5 * 1024 * 1024)
        {
            session = uploadSession; stream = uploadStream; this.maxSliceSize = maxSliceSize;
        }

        // PUTs the stream to the session's upload URL slice by slice, as Graph takes it.
        public async Task<UploadResult<T>> UploadAsync(IProgress<long> progress = null)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                var buffer = new byte[maxSliceSize];
                long sent = 0, total = stream.Length;
                System.Net.Http.HttpResponseMessage response = null;
                do
                {
                    var read = stream.Read(buffer, 0, buffer.Length);
                    var content = new System.Net.Http.ByteArrayContent(buffer, 0, read);
                    content.Headers.ContentRange = new System.Net.Http.Headers.ContentRangeHeaderValue(sent, sent + read - 1, total);
                    // Each slice is sent once, and the first status that is not a success throws,
                    // while the SDK's UploadAsync takes a maxTries argument and retries slices.
                    response = await http.PutAsync(session.UploadUrl, content).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        throw new ServiceException(new Error { Code = "generalException", Message = response.ReasonPhrase }, response.StatusCode);
                    sent += read;
                    progress?.Report(sent);
                } while (sent < total);
                // The item is read back from the drive folder, not parsed from the last response
                // as the SDK does, since the upload server here sends no body.
                var target = DownloadServer.Target(session.UploadUrl);
                return new UploadResult<T> { ItemResponse = (T)(object)Service.Item(target.Item1, target.Item2) };
            }
        }

        public Task DeleteSessionAsync()
        {
            // This only drops the key locally and always succeeds without sending a request, while
            // the SDK's DeleteSessionAsync sends a DELETE to the upload URL.
            DownloadServer.Forget(session.UploadUrl);
            return Task.FromResult(0);
        }
    }
}
