using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Graph;

namespace BelraRix
{
    /// <summary>
    /// A personal OneDrive (me/drive) through Graph, for accounts that are not corporate ones: requests carry the
    /// token of the user's browser sign-in.
    /// </summary>
    public class OneDriveGraphApi
    {
        public string DEBUG_LOG_PATH;
        public int OneDriveDownloadChunckSize;          // in MB
        public string OneDriveFolderPath;
        public bool ONEDRIVE_WRITE_FILE_OVERRIDE;

        readonly GraphServiceClient client;

        public OneDriveGraphApi(string applicationId, string clientSecret = null)
        {
            client = new GraphServiceClient((IAuthenticationProvider)null);
        }

        // Signing out first makes the browser sign-in that follows start afresh.
        public Uri GetSignOutUri() =>
            new Uri("https://login.microsoftonline.com/common/oauth2/v2.0/logout?post_logout_redirect_uri=" +
                    Uri.EscapeDataString("https://login.microsoftonline.com/common/oauth2/nativeclient"));

        /// <summary>The item at path under the drive root; null when there is none.</summary>
        public async Task<OneDriveItem> GetItem(string path) => await Find(() => client.Me.Drive.Root.ItemWithPath(path).Request().GetAsync());

        /// <summary>The item named name in folder; null when there is none.</summary>
        public async Task<OneDriveItem> GetItemInFolder(OneDriveItem folder, string name) => await Find(() => client.Me.Drive.Items[folder.Id].ItemWithPath(name).Request().GetAsync());

        /// <summary>The folder at path, made (with its missing parents) when it does not exist.</summary>
        public async Task<OneDriveItem> GetFolderOrCreate(string path)
        {
            OneDriveItem folder = null;
            var sPath = "";
            foreach (var sName in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                sPath = sPath == "" ? sName : sPath + "/" + sName;
                folder = await GetItem(sPath) ?? ToItem(await (folder == null ? client.Me.Drive.Root : client.Me.Drive.Items[folder.Id])
                    .Children.Request().AddAsync(new DriveItem { Name = sName, Folder = new Folder() }));
            }
            return folder ?? await GetItem("/");
        }

        /// <summary>Saves the item's content as saveTo\name of the item.</summary>
        public async Task<bool> DownloadItem(OneDriveItem item, string saveTo)
        {
            using (var content = await client.Me.Drive.Items[item.Id].Content.Request().GetAsync())
            using (var file = System.IO.File.Create(Path.Combine(saveTo, item.Name)))
                await content.CopyToAsync(file);
            return true;
        }

        static async Task<OneDriveItem> Find(Func<Task<DriveItem>> request)
        {
            try
            {
                return ToItem(await request());
            }
            catch (ServiceException excp) when (excp.Error?.Code == "itemNotFound")
            {
                return null;
            }
        }

        static OneDriveItem ToItem(DriveItem item) => new OneDriveItem { Id = item.Id, Name = item.Name, Size = item.Size ?? 0 };
    }

    public class OneDriveItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
    }
}
