// The product's own delete control library Delete.UIControls is missing from the first commit; its catalog record and
// search arguments are Restore.UIControls' ones with the argument order and search fields 016 uses.
using System;

namespace Delete.UIControls
{
    /// <summary>One catalog file listed for deletion.</summary>
    public class cRestore : Restore.UIControls.cRestore
    {
        public cRestore() { }

        public cRestore(string patchName, string basePatchName)
        {
            PatchName = patchName;
            BasePatchName = basePatchName;
        }

        public cRestore(long rcdID, string fileName, string ext, string subFolder, long snID, DateTime dateStamp, string attrib, string fullName,
            int storeMethod, string storeName, int encryptMethod, string plugIn, string file, double origSize, double prepSize, long patchType,
            string patchName, bool patchExists, string basePatchName, string backupLocation, long lPathID)
            : base(rcdID, fileName, ext, subFolder, snID, dateStamp, attrib, fullName, storeMethod, storeName, encryptMethod, plugIn, file,
                  origSize, prepSize, patchType, patchName, patchExists, basePatchName, lPathID, backupLocation)
        {
        }
    }

    /// <summary>The search the user asked for: set ("" for all), name mask, dates and backup location.</summary>
    public class SelectInfoEventArgs : Restore.UIControls.SelectInfoEventArgs
    {
        public bool Latest, AllDate;
        public string SearchString = "", SearchDate = "", BackupLocation;
        public DateTime DateFrom, DateTo;

        public SelectInfoEventArgs(string backupSet) : base(backupSet) { }
    }

    public delegate void SearchEventHandler(object sender, SelectInfoEventArgs e);
}
