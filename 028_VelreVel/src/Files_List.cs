using System;

namespace VelreVel
{
    // Missing from the first commit: one file of a server listing, as sync_GetServerFiles fills it and 014 reads it.
    public class Files_List
    {
        public string Filename { get; set; }
        public long FileSize { get; set; }
        public string Type { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Foldername { get; set; }

        public Files_List(string sFName, long lSize, string sType, DateTime dtTimeStamp, string sFolder)
        {
            this.Filename = sFName;
            this.FileSize = lSize;
            this.Type = sType;
            this.TimeStamp = dtTimeStamp;
            this.Foldername = sFolder;
        }
    }
}
