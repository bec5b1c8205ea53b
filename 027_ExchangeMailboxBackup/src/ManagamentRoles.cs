using System;

namespace Exchange.Mailbox.Backup
{
    /// <summary>
    /// Role assignments of the Exchange organisation. The commands go as script text, since the role name holds
    /// spaces.
    /// </summary>
    public class ManagamentRoles
    {
        const string MailboxImportExportRole = "Mailbox Import Export";
        RemoteExec m_Exec;

        public ManagamentRoles(RemoteExec exec)
        {
            m_Exec = exec;
        }
        public bool IsInMailboxImportExportRole(string userName)
        {
            return m_Exec.ExecExchangeCommand_New1("Get-ManagementRoleAssignment -Role '" + MailboxImportExportRole + "' -RoleAssignee '" + userName.Replace("'", "''") + "'").Count > 0;
        }
        /// <summary>
        /// False when the assignment fails.
        /// </summary>
        public bool AssignMailboxImportExportRole(string userName)
        {
            try
            {
                m_Exec.ExecExchangeCommand_New1("New-ManagementRoleAssignment -Role '" + MailboxImportExportRole + "' -User '" + userName.Replace("'", "''") + "'");
                return true;
            }
            catch (Exception ex)
            {
                Mailbox.WriteLog("Error in AssignMailboxImportExportRole(). Err : " + ex.Message, 0);
                return false;
            }
        }
    }
}
