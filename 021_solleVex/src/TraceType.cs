/*
 * Declares the trace message kinds INFO, ERROR and DEBUG.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Forms;

namespace solleVex
{
    public enum TraceType
    {
        /// <summary>
        /// Implicit underlying values follow declaration order: 0, 1, 2.
        /// </summary>
        INFO,
        ERROR,
        DEBUG
    }
}
