/*
 * Holds the result of a patch record lookup: whether the record exists, its base patch name, its
 * patch count and its catalog ID.
 */
namespace ScanLibrary
{
    internal class clsPatch
    {
        /// <summary>
        /// Sets nothing, so RecordExists starts false, the name null and both numbers 0.
        /// </summary>
        public clsPatch()
        {
        }
        private bool bRecordExists;
        private string strBasePatchName;

        private long lngPatchCount;

        private long lngCatalogID;

        public bool RecordExists
        {
            get { return bRecordExists; }
            set { bRecordExists = value; }
        }
        
        public string BasePatchName
        {
            get { return strBasePatchName; }
            set { strBasePatchName = value; }
        }
        
        public long PatchCount
        {
            get { return lngPatchCount; }
            set { lngPatchCount = value; }
        }
        
        public long CatalogID
        {
            get { return lngCatalogID; }
            set { lngCatalogID = value; }
        }
    }
}
