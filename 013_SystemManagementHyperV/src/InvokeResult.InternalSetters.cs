/*
 * Holds one WMI method call's outcome: return code, an optional job object and the raw output
 * properties.
 */
namespace System.Management.HyperV
{
    using System.Management;

    internal class InvokeResult
    {
        public Job Job { get; internal set; }

        public ReturnCode ReturnCode { get; internal set; }

        public PropertyDataCollection OutParameters { get; internal set; }
    }
}
