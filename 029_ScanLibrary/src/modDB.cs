// DBModule.modDB, the older COM catalog module that ScanEngine's script API (InitializeDB, AppendCatalog, CloseDB;
// ScanEngine.Vss32AndCatalog.cs) drives. It is missing from the first commit and nothing in the repo says where it kept its
// catalog or its global filters, so it is not written: the module reports itself not open, and an append fails
// with LastError saying so. No part of the repo calls that API.
using System;
using System.Collections;

namespace DBModule
{
    public class modDB
    {
        public string SecureKey, Extension, Version, SessionLog, ExchTempFolder;
        public long SetID, FilesSelected, BytesSelected;
        public int EncryptMethod;
        public string LastError { get; private set; } = "";

        public bool IsDBOpen { get { return false; } }

        public ArrayList GetGlobalFilters()
        {
            return new ArrayList();
        }

        public void CloseDB() { }

        public bool AppendCatalog(string fullname, string storename, string compname, DateTime lastwrite, string plugin, string depFolder, string backupStamp,
            string basePatchName, long patchCount, long baseRes, long patchType, string targetFile, string fullPFolder)
        {
            LastError = "The COM catalog module (DBModule) is not available: " + fullname + " not appended";
            return false;
        }
    }
}
