/*
 * Wraps a PowerShell request result and exposes Status and Mailbox as strings, or null when they
 * aren't strings, and RequestGuid as a Guid.
 */
using System;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class MailboxRequest
    {
        private PSObject m_Result;
        public MailboxRequest(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
        public string Status
        {
            get { return m_Result.Members["Status"].Value as string; }
        }
        public string Mailbox
        {
            get { return m_Result.Members["Mailbox"].Value as string; }
        }
        public Guid RequestGuid
        {
            get 
            {
                // A null RequestGuid throws instead of returning Guid.Empty, and a non-null value
                // that is not a Guid fails the cast.
                if(m_Result.Members["RequestGuid"].Value!=null)
                    return (Guid)m_Result.Members["RequestGuid"].Value; 

                throw new Exception("Invalid Property: RequestGuid");                
            }             
        }
    }
}
