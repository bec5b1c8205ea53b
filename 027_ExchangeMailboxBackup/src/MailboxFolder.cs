/*
 * Wraps a PowerShell folder result and exposes its Name, ItemsInFolder and FolderSize members as
 * strings; each property returns null when the member's value is not a string.
 */
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class MailboxFolder
    {
        private PSObject m_Result;
        public MailboxFolder(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
        public string Name
        {
            get { return m_Result.Members["Name"].Value as string; }
        }

        public string ItemsInFolder
        {
            get { return m_Result.Members["ItemsInFolder"].Value as string; }
        }

        public string FolderSize
        {
            get { return m_Result.Members["FolderSize"].Value as string; }
        }
    }
}
