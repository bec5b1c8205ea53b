using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    /// <summary>
    /// One mailbox size result (DisplayName, TotalItemSize); GetMailbox_Size reads the text of the result itself.
    /// </summary>
    public class MailboxRequestSize
    {
        private PSObject m_Result;
        public MailboxRequestSize(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
    }
}
