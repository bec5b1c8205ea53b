namespace VelreVel
{
    /// <summary>
    /// Holds a numeric file ID with its path and store name, all publicly settable after
    /// construction.
    /// </summary>
    public class IntegrityFailedFiles
    {
        public string Filepath { get; set; }
        public string Storename { get; set; }
        public long FileID { get; set; }
        /// <summary>
        /// Stores the arguments unchecked, so null strings are kept as given.
        /// </summary>
        public IntegrityFailedFiles(long FileID, string sFilepath, string sStorename)
        {
            this.FileID = FileID;
            Filepath = sFilepath;
            Storename = sStorename;
        }
    }

}
