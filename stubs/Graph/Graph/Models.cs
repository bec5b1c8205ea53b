// Stand-in for Microsoft.Graph v4: the model classes, collection pages, errors and authentication provider
// types that the code uses.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public class Entity
    {
        public string Id { get; set; }
        public IDictionary<string, object> AdditionalData { get; set; } = new Dictionary<string, object>();
    }

    public class BaseItem : Entity
    {
        public string Name { get; set; }
        public string WebUrl { get; set; }
        public ItemReference ParentReference { get; set; }
    }

    public class DriveItem : BaseItem
    {
        public long? Size { get; set; }
        public FileObject File { get; set; }
        public Folder Folder { get; set; }
        public RemoteItem RemoteItem { get; set; }
    }

    public class RemoteItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long? Size { get; set; }
        public FileObject File { get; set; }
        public Folder Folder { get; set; }
        public ItemReference ParentReference { get; set; }
        public SharepointIds SharepointIds { get; set; }
    }

    public class ItemReference
    {
        public string DriveId { get; set; }
        public string Id { get; set; }
        public string Path { get; set; }
    }

    public class SharepointIds
    {
        public string SiteId { get; set; }
        public string SiteUrl { get; set; }
        public string ListId { get; set; }
    }

    public class FileObject
    {
        public Hashes Hashes { get; set; }
    }

    public class Hashes
    {
        public string Sha1Hash { get; set; }
    }

    public class Folder
    {
        public int? ChildCount { get; set; }
    }

    public class Drive : BaseItem { }

    public class Site : BaseItem
    {
        public SharepointIds SharepointIds { get; set; }
    }

    public class List : BaseItem { }

    public class User : Entity { }

    public class UploadSession
    {
        public string UploadUrl { get; set; }
        public DateTimeOffset? ExpirationDateTime { get; set; }
    }

    public class UploadResult<T>
    {
        public bool UploadSucceeded => ItemResponse != null;
        public T ItemResponse { get; set; }
    }

    public interface ICollectionPage<T> : IList<T>
    {
        IList<T> CurrentPage { get; }
    }

    public class CollectionPage<T> : List<T>, ICollectionPage<T>
    {
        public IList<T> CurrentPage => this;
    }

    // Every page holds the whole listing, so NextPageRequest is always null.
    public interface IDriveSharedWithMeRequest { Task<IDriveSharedWithMeCollectionPage> GetAsync(); }
    public interface IDriveSharedWithMeCollectionPage : ICollectionPage<DriveItem> { IDriveSharedWithMeRequest NextPageRequest { get; } }
    public interface ISiteDrivesCollectionRequest { Task<ISiteDrivesCollectionPage> GetAsync(); }
    public interface ISiteDrivesCollectionPage : ICollectionPage<Drive> { ISiteDrivesCollectionRequest NextPageRequest { get; } }
    public interface IGraphServiceSitesCollectionRequest { Task<IGraphServiceSitesCollectionPage> GetAsync(); }
    public interface IGraphServiceSitesCollectionPage : ICollectionPage<Site> { IGraphServiceSitesCollectionRequest NextPageRequest { get; } }
    /// <summary>
    /// These two pages have no NextPageRequest at all, unlike the SDK's interfaces.
    /// </summary>
    public interface IUserDrivesCollectionPage : ICollectionPage<Drive> { }
    public interface IDriveItemSearchCollectionPage : ICollectionPage<DriveItem> { }

    class SharedWithMePage : CollectionPage<DriveItem>, IDriveSharedWithMeCollectionPage { public IDriveSharedWithMeRequest NextPageRequest => null; }
    class SiteDrivesPage : CollectionPage<Drive>, ISiteDrivesCollectionPage { public ISiteDrivesCollectionRequest NextPageRequest => null; }
    class SitesPage : CollectionPage<Site>, IGraphServiceSitesCollectionPage { public IGraphServiceSitesCollectionRequest NextPageRequest => null; }
    class UserDrivesPage : CollectionPage<Drive>, IUserDrivesCollectionPage { }
    class SearchPage : CollectionPage<DriveItem>, IDriveItemSearchCollectionPage { }

    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(Code)) text.AppendFormat("Code: {0}", Code).Append(Environment.NewLine);
            if (!string.IsNullOrEmpty(Message)) text.AppendFormat("Message: {0}", Message).Append(Environment.NewLine);
            return text.ToString();
        }
    }

    public class ServiceException : Exception
    {
        public ServiceException(Error error, Exception innerException = null) : base(error?.ToString(), innerException) { Error = error; }
        public ServiceException(Error error, HttpStatusCode statusCode) : this(error) { StatusCode = statusCode; }
        public Error Error { get; }
        public HttpStatusCode StatusCode { get; }
    }

    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticateRequestAsyncDelegate) { AuthenticateRequestAsyncDelegate = authenticateRequestAsyncDelegate; }
        public AuthenticateRequestAsyncDelegate AuthenticateRequestAsyncDelegate { get; set; }
        /// <summary>
        /// A null delegate, or one that returns null, completes at once without touching the
        /// request, while the SDK's provider calls the delegate as it is.
        /// </summary>
        public Task AuthenticateRequestAsync(HttpRequestMessage request) => AuthenticateRequestAsyncDelegate?.Invoke(request) ?? Task.FromResult(0);
    }
}
