/*
 * Calls the Msvm_VirtualSwitchManagementService WMI service to create virtual switches. It lists
 * existing switches by querying in the service instance's scope, and both kinds of result are
 * wrapped as switch objects.
 */
using System.Linq;
using System.Management;
using System.Management.HyperV.Model;

namespace System.Management.HyperV
{
    public class VirtualSwitchManagementService : ManagementServiceBase
    {
        public const string WmiClassName = "Msvm_VirtualSwitchManagementService";

        public VirtualSwitchManagementService() : base("Msvm_VirtualSwitchManagementService") { }

        public VirtualSwitch CreateSwitch(string switchName, string switchDisplayName, uint maxLearnableAddresses, string scopeOfResidence)
        {
            const string methodName = "CreateSwitch";

            using (var methodParams = this.ManagementServiceInstance.GetMethodParameters(methodName))
            {
                methodParams["FriendlyName"] = switchDisplayName;
                methodParams["Name"] = switchName;
                methodParams["NumLearnableAddresses"] = maxLearnableAddresses;
                methodParams["ScopeofResidence"] = null; // Useless reserved parameter in this version of WMI

                // The filled parameter object is passed to InvokeMethod and is disposed only after
                // the result has been read.
                var result = InvokeMethod(methodName, methodParams, true);
                // The new switch is read from the CreatedVirtualSwitch out parameter and wrapped
                // in a switch object.
                return new VirtualSwitch((ManagementObject)result.OutParameters["CreatedVirtualSwitch"].Value);
            }
        }

        public Model.VirtualSwitch[] GetVirtualSwitchList()
        {
            var query = new ObjectQuery("SELECT * FROM Msvm_VirtualSwitch");
            using (var searcher = new ManagementObjectSearcher(this.ManagementServiceInstance.Scope, query))
            {
                var mgtObjects = searcher.Get().OfType<ManagementObject>();
                var switchObjects = mgtObjects.Select(mo => new Model.VirtualSwitch(mo));
                // ToArray runs the lazy Select before the searcher is disposed.
                return switchObjects.ToArray();
            }
        }
    }
}
