/*
 * Exception raised for Hyper-V WMI failures. When it is built from a failed Job, its message comes
 * from the job's ErrorDescription, and the job's full MOF text is written to debug output.
 */
using System.Diagnostics;

namespace System.Management.HyperV
{
    public class HyperVException
        : ApplicationException
    {
        private Job sourceJob = null;
        public HyperVException() { }
        public HyperVException(string message) : base(message) { }
        public HyperVException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// A null sourceJob throws NullReferenceException here, before the body runs.
        /// </summary>
        public HyperVException(Job sourceJob) : base((string)sourceJob.RawJob.Properties["ErrorDescription"].Value)
        {
            this.sourceJob = sourceJob;
            Debug.WriteLine(string.Empty.PadRight(50, '-'));
            Debug.WriteLine(">>> EXCEPTION <<<");
            Debug.WriteLine(string.Empty.PadRight(50, '-'));
            Debug.WriteLine(sourceJob.RawJob.GetText(TextFormat.Mof));
            Debug.WriteLine(string.Empty.PadRight(50, '-'));
        }
    }
}
