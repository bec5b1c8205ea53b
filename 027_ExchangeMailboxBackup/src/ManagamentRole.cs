/*
 * Captures the Identity member of a PowerShell result object as the Indentity string.
 */
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class ManagamentRole
    {
        public readonly string Indentity;
        public ManagamentRole(PSObject ob)
        {
            Indentity = (string)ob.Members["Identity"].Value;
        }
    }
}
