/*
 * Holds a folder name paired with a type string, set either through the public properties or
 * together by the two-argument constructor.
 */
using System;
using Delimon.Win32.IO;
using System.Windows.Forms;
using RBSysLibNet82;
using Dart.PowerTCP.Ftp;
using Xceed.Compression;
using Xceed.Zip;

namespace VelreVel
{
    #region Folder_List ()
    public class Folder_List
    {
        // Define public properties
        public string Foldername { get; set; }
        public string Type { get; set; }

        // Default ctor
        public Folder_List()
        {

        }

        // Custom ctor
        public Folder_List(string sFName, string sFType)
        {
            // Both arguments are stored as given, without checks, so null or empty values stay as
            // passed.
            this.Foldername = sFName;
            this.Type = sFType;
        }
    }
    #endregion
}
