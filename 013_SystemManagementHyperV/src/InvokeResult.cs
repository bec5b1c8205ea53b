/*
 * Holds one WMI method call's return code, any started job, and its output parameters.
 */
using ParametersCollection = System.Management.PropertyDataCollection;

namespace System.Management.HyperV
{
    internal class InvokeResult
    {
        public ReturnCode ReturnCode { get; set; }
        public Job        Job        { get; set; }
        public ParametersCollection OutParameters { get; set; }
    }
}
