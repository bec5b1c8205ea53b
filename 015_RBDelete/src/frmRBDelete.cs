// RBDelete.exe's window, missing from the first commit: 016's delete window, with the marked files queued for
// FtpSession's sessions instead of the control's own.
using System.Collections.Generic;
using System.Linq;
using Delete.UIControls;

namespace RBDelete
{
    public class frmRBDelete : RBDeleteControl.rbDeleteControl
    {
        protected override List<cRestore> DeleteFromServer(List<cRestore> items)
        {
            // An empty list is returned at once, before the FTP settings are read or a session is
            // built.
            if (items.Count == 0) return items;
            ReadFtpSettings();
            Preferences.ServerURL = Global.HOST = sFtpServer;
            Preferences.FTPPort = Global.PORT = sFtpPort;
            Global.USER = sFtpUser;
            Global.PASS = sFtpPass;
            Global.ACCT = sFtpAccount;
            FtpSession session = new FtpSession { sUName = sFtpUser, sPassword = sFtpPass, sAccount = sFtpAccount, strVersion = sFtpVersion, sThrottle = Global.THROTTLE };
            List<FtpDownload> queued = items.Select(i => new FtpDownload { RemotePath = i.StoreName, SubFolder = i.SubFolder, lngCatID = i.RcdID, lstItem = new DeleteListItem { OrigName = i.FileName } }).ToList();
            // Every download is enqueued before AddToSessionQueue runs, so the session starts with
            // the whole batch queued.
            queued.ForEach(session.deleteQueue.Enqueue);
            session.AddToSessionQueue();
            // Item n is paired with queued[n], the download built from it. The result keeps, in
            // their original order, only the items whose delete set DELETED_FROM_SERVER.
            return items.Where((item, n) => queued[n].lstItem.DELETED_FROM_SERVER).ToList();
        }
    }
}
