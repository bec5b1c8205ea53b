/*
 * Wraps one PowerShell result object and reads each member by name on every property access, so
 * values always come from the wrapped PSObject and nothing is cached.
 */
using System;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    /// <summary>
    /// Read-only view over one Get-MailboxExportRequestStatistics result.
    /// </summary>
    public class MailboxRequestStatistics
    {
        private PSObject m_Result;
        public MailboxRequestStatistics(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }
        public string Name
        {
            get { return m_Result.Members["Name"].Value as string; }
        }
        public string Status
        {
            get { return m_Result.Members["Status"].Value as string; }
        }
        public string SourceAlias
        {
            get { return m_Result.Members["SourceAlias"].Value as string; }
        }
        public Guid RequestGuid
        {
            // Unboxing throws InvalidCastException when the value is not a Guid, and
            // NullReferenceException when it is null.
            get { return (Guid)m_Result.Members["RequestGuid"].Value; }
        }
        public int PercentComplete
        {
            // Convert.ToInt32 accepts any boxed numeric type and yields 0 for null.
            get { return Convert.ToInt32(m_Result.Members["PercentComplete"].Value); }
        }
    }
}
