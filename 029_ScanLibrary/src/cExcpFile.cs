/*
 * Carries the error record of one file: its original and encrypted names, subfolder, numeric error
 * code and message, each a plain get/set over its own field with no checks.
 */
namespace ScanLibrary
{
    /// <summary>
    /// Summary description for cExcpFile.
    /// </summary>
    internal class cExcpFile
    {
        public cExcpFile()
        {
        }
        /// <summary>
        /// Starts as an empty string, while the name and subfolder fields stay null until they are
        /// set.
        /// </summary>
        private string sEMessage = string.Empty;
        private string mOriginalName;
         
        private string mEncryptedName;
        private string sSubFolder;
        private int iErrorCode;
        
        public string OriginalName
        {
            get { return mOriginalName; }
            set { mOriginalName = value; }
        }
        
        public string EncryptedName
        {
            get { return mEncryptedName; }
            set { mEncryptedName = value; }
        }
        
        public string SubFolder
        {
            get { return sSubFolder; }
            set { sSubFolder = value; }
        }
        
        public int ErrorCode
        {
            get { return iErrorCode; }
            set { iErrorCode = value; }
        }

        public string EMessage
        {
            get { return sEMessage; }
            set { sEMessage = value; }
        }      
    }
}
