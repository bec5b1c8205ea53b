/*
 * Parses an XML document of named PROPERTY elements into read-only disk details. All values are
 * set once in the constructor through private setters.
 */
using System.Xml;

namespace System.Management.HyperV
{
    public class VirtualHardDiskInfo
    {
        private VirtualHardDiskType diskType;
        private UInt64 fileSize;
        private UInt64 maxInternalSize;
        private bool inSavedState;
        private bool inUse;
        private string parentPath;
        internal VirtualHardDiskInfo(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);

            // XPath template that picks the text inside the VALUE child of the PROPERTY whose NAME
            // matches. With "Type" it becomes //PROPERTY[@NAME = 'Type']/VALUE/child::text().
            var valueFormat = @"//PROPERTY[@NAME = '{0}']/VALUE/child::text()";
            // These five properties are required: a missing node makes .Value throw
            // NullReferenceException, and unparsable text throws FormatException. Type is parsed
            // as a 16-bit number, then cast to the enum.
            this.DiskType = (VirtualHardDiskType) UInt16.Parse(doc.SelectSingleNode(string.Format(valueFormat, "Type")).Value);
            this.FileSize = UInt64.Parse(doc.SelectSingleNode(string.Format(valueFormat, "FileSize")).Value);
            this.MaxInternalSize = UInt64.Parse(doc.SelectSingleNode(string.Format(valueFormat, "MaxInternalSize")).Value);
            this.InSavedState = Boolean.Parse(doc.SelectSingleNode(string.Format(valueFormat, "InSavedState")).Value);
            this.InUse = Boolean.Parse(doc.SelectSingleNode(string.Format(valueFormat, "InUse")).Value);
            // ParentPath is optional, so a missing node yields an empty string instead of an
            // exception.
            var lastVersionNode = doc.SelectSingleNode(string.Format(valueFormat, "ParentPath"));
            this.ParentPath = lastVersionNode != null ? lastVersionNode.InnerText : string.Empty;
        }

        public VirtualHardDiskType DiskType
        {
            get { return diskType; }
            private set { diskType = value; }
        }

        public UInt64 FileSize
        {
            get { return fileSize; }
            private set { fileSize = value; }
        }

        public UInt64 MaxInternalSize
        {
            get { return maxInternalSize; }
            private set { maxInternalSize = value; }
        }

        public bool InSavedState
        {
            get { return inSavedState; }
            private set { inSavedState = value; }
        }

        public bool InUse
        {
            get { return inUse; }
            private set { inUse = value; }
        }

        public string ParentPath
        {
            get { return parentPath; }
            private set { parentPath = value; }
        }
    }
}
