/*
 * Wraps a PowerShell result object and exposes its Name member as a string, or null if it isn't
 * one.
 */
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class BackupFile
    {
        private PSObject m_Result;
        public BackupFile(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
        public string Name
        {
            get { return m_Result.Members["Name"].Value as string; }
        }
    }
}
