/*
 * Wraps Hyper-V WMI computer-system objects as a host and its guests. A Host runs a query in its
 * own WMI scope and wraps each matching Msvm_ComputerSystem as a Guest. A Guest in turn queries
 * settings data for its own name and wraps each result as a Snapshot.
 */
using System;
using System.Linq;
using System.Management;
using System.Management.HyperV.Model.Msvm;
using C2M = System.Management.HyperV.Model.Msvm.CIM;

namespace System.Management.HyperV.Model
{
    public sealed class Host : Msvm.ComputerSystem
    {
        internal Host(ManagementObject wmiInstance) : base(wmiInstance) { }
        /// <summary>
        /// Get All Virtual machines
        /// </summary>
        public Guest[] Guests
        {
            get
            {
                // Only entries whose Description is exactly this text are returned, so computer
                // systems with any other description never become guests.
                var query = new ObjectQuery("SELECT * FROM Msvm_ComputerSystem WHERE Description = 'Microsoft Virtual Machine' ");

                // Using the host's own scope sends the query to the same machine and namespace
                // that the host object came from.
                using (var searcher = new ManagementObjectSearcher(this.WmiInstance.Scope, query))
                {
                    var mgtObjects = searcher.Get().OfType<ManagementObject>();
                    var guests = mgtObjects.Select(mo => new Guest(mo));
                    // ToArray forces the lazy Select to run while the searcher is still open, so
                    // enumeration never happens after disposal.
                    return guests.ToArray();
                }
            }
        }
    }

    public sealed class Guest : Model.Msvm.ComputerSystem
    {
        internal Guest(ManagementObject wmiInstance) : base(wmiInstance) { }

        /// <summary>
        /// Get the host Name
        /// </summary>
        public string HostName
        {
            get
            {
                // __SERVER is the WMI system property naming the machine the object was read from.
                return this.__SERVER;
            }
        }

        public Snapshot[] Snapshots
        {
            get
            {
                // Backslashes are doubled first, then quotes escaped, so the added escape
                // backslashes are not doubled again; "a\b'c" becomes "a\\b\'c". A null name yields
                // SystemName = ''.
                var name = this.Name == null ? null : this.Name.Replace("\\", "\\\\").Replace("'", "\\'");
                var query = new ObjectQuery(string.Format("SELECT * FROM Msvm_VirtualSystemSettingData WHERE SystemName = '{0}' AND SettingType = 5", name));

                using (var searcher = new ManagementObjectSearcher(WmiInstance.Scope, query))
                {
                    var mgtObjects = searcher.Get().OfType<ManagementObject>();
                    var guests = mgtObjects.Select(mo => new Snapshot(mo));
                    return guests.ToArray();
                }
            }
        }
    }
}
