/*
 * Holds an import's settings as plain properties. The constructor keeps the PropertyData it is
 * given, and every property has an internal setter. Code outside this assembly can read the
 * values, but only code inside it can set them.
 */
using System.Management;

namespace System.Management.HyperV
{
    public class ImportSettingData
    {
        PropertyData propertyData;

        /// <summary>
        /// Stores the given PropertyData unchanged and sets no property, so strings and arrays stay
        /// null and flags stay false until assembly code assigns them.
        /// </summary>
        public ImportSettingData(PropertyData propertyData)
        {
            this.propertyData = propertyData;
        }

        public string Description { get; internal set; }

        public string Caption { get; internal set; }

        public string InstanceID { get; internal set; }

        public string ElementName { get; internal set; }

        public bool GenerateNewId { get; internal set; }

        public bool CreateCopy { get; internal set; }

        public string Name { get; internal set; }

        public string SourceVmDataRoot { get; internal set; }

        public string SourceSnapshotDataRoot { get; internal set; }

        public string SourceVhdDataRoot { get; internal set; }

        public string TargetVmDataRoot { get; internal set; }

        public string TargetSnapshotDataRoot { get; internal set; }

        public string TargetVhdDataRoot { get; internal set; }

        public string SecurityScope { get; internal set; }

        /// <summary>
        /// Each array property can be null, so check it before iterating.
        /// </summary>
        public string[] CurrentResourcePaths { get; internal set; }

        public string[] SourceResourcePaths { get; internal set; }

        public string[] TargetResourcePaths { get; internal set; }

        public string[] SourceNetworkConnections { get; internal set; }

        public string[] TargetNetworkConnections { get; internal set; }
    }
}
