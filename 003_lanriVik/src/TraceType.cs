/*
 * Declares a three-value enum for tagging trace messages by level.
 */
using System.Management.Automation;
using System.Windows.Forms;
using System.Security.Permissions;

namespace lanriVik
{
    /// <summary>
    /// Values are implicitly 0, 1, 2, so default(TraceType) is INFO.
    /// </summary>
    public enum TraceType
    {
        INFO,
        ERROR,
        DEBUG
    }
}
