/*
 * Fills an organizational unit with generated users that have mailboxes, by sending PowerShell and
 * Exchange commands through a RemoteExec. CreateOUPS makes sure the Active Directory module is
 * loaded, then runs New-ADOrganizationalUnit when a one-level search finds no OU with that name.
 * CreateUsers loads the Exchange snap-in, ensures the OU through ADStore, picks the first mailbox
 * database and sets $password, then runs New-Mailbox once per user. Progress goes both to the
 * caller's TextWriter and to Mailbox.WriteLog at level 3. Every value placed into a command is
 * escaped for single-quoted PowerShell strings.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class UserBulkCreator
    {
        const string AdObjectInstanceCmd = "$domainObj = [ADSI]\" LDAP://{0}:389/ DC=demo, DC=com\"";
        const string AddOUCmd = "$domainObj.Create(\"OrganizationalUnit\",\"ou=UsersTest\")";
        const string AddOUUpdateCmd = "$domainGroup.SetInfo()";
        const string GetMailboxDatabase = "Get-MailboxDatabase";
        const string GetModuleActiveDirectory = "Get-Module ActiveDirectory";
        const string ImportModuleActiveDirectory = "Import-Module ActiveDirectory";
        /// <summary>
        /// -SearchScope OneLevel limits the search to direct children of the search base.
        /// </summary>
        const string GetADOrganizationalUnit = "Get-ADOrganizationalUnit -Filter 'Name -like \"{0}\"' -SearchScope OneLevel";
        const string UsersPassword = "$password = convertto-securestring -String CHANGE_ME_PASSWORD -AsPlainText -Force";
        const string NewADOrganizationalUnit = "New-ADOrganizationalUnit '{0}'";
        /// <summary>
        /// {0} is the generated user name, used for the UPN prefix, alias, name and first, last and
        /// display names; {1} is the domain, {2} the database and {3} the OU. The command refers to
        /// $password, which must already be defined.
        /// </summary>
        const string CreateMailbox = "New-Mailbox -UserPrincipalName '{0}@{1}' -Alias '{0}' -Database '{2}' -Name '{0}' -OrganizationalUnit '{3}' -Password $password -FirstName '{0}' -LastName '{0}' -DisplayName '{0}' -ResetPasswordOnNextLogon $false";
        const string EXCHANGE_SNAPIN= "Add-PSSnapin Microsoft.Exchange.Management.PowerShell.E2010";

        RemoteExec m_Exec;

        public UserBulkCreator(RemoteExec exec)
        {
            m_Exec = exec;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted PowerShell string,
        /// turning a'b into a''b; null is returned unchanged.
        /// </summary>
        private static string EscapePS(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns false only when the Active Directory module cannot be loaded. Otherwise it
        /// returns true whether the OU already existed, was created, or New-ADOrganizationalUnit
        /// returned some other number of results.
        /// </summary>
        public bool CreateOUPS(string OUName, string DomainName, int UserCount, TextWriter outLog)
        {
            Mailbox.WriteLog("Calling CreateOUPS()...", 3);
            m_Exec.ExecPWshellCommand("ImportSystemModules");

            outLog.WriteLine("Checking Active Directory powershell module.");
            Mailbox.WriteLog("Checking Active Directory powershell module.", 3);
            if (CheckAndInstallActiveDirectoryModule())
            {
                outLog.WriteLine("Active Directory powershell module installed.");
                Mailbox.WriteLog("Active Directory powershell module installed.", 3);
            }
            else
            {
                outLog.WriteLine("Failed Active Directory powershell module installation. Make sure that the server have the Active Directory PowerShell Moduled Installed.");
                Mailbox.WriteLog("Failed Active Directory powershell module installation. Make sure that the server have the Active Directory PowerShell Moduled Installed.", 3);
                return false;
            }

            //
            // Check if the Organizacional Unit exist
            //
            outLog.WriteLine("Checking if the Organizacional Unit {0} exist.", OUName);
            Mailbox.WriteLog("Checking if the Organizacional Unit " + OUName + " exist.", 3);

            Collection<PSObject> psObjOU = m_Exec.ExecPWshellCommand(string.Format(GetADOrganizationalUnit, EscapePS(OUName)));
            // No result from the one-level search means no OU with that name exists, so it is
            // created.
            if (psObjOU.Count == 0)
            {
                outLog.WriteLine("The Organizacional Unit {0} don't exist. Creating it ...", OUName);
                Mailbox.WriteLog("The Organizacional Unit " + OUName + " don't exist. Creating it ...", 3);
                psObjOU = m_Exec.ExecPWshellCommand(string.Format(NewADOrganizationalUnit, EscapePS(OUName)));
                // The result count only decides whether creation is reported; the method returns
                // true either way.
                if (psObjOU.Count == 1)
                {
                    outLog.WriteLine("The Organizacional Unit {0} created", OUName);
                    Mailbox.WriteLog("The Organizacional Unit " + OUName + " created", 3);
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Stops quietly after a message when the OU cannot be ensured, and logs any exception at
        /// level 0 before rethrowing it. Each user is named "John_" followed by a new GUID in its
        /// hyphenated form, so repeated runs never collide on names.
        /// </summary>
        public void CreateUsers(string OUName, string DomainName, int UserCount, TextWriter outLog)
        {
            Mailbox.WriteLog("Calling CreateUsers()...", 3);
            Mailbox.WriteLog("OUName : " + OUName, 3);
            Mailbox.WriteLog("DomainName : " + DomainName, 3);
            Mailbox.WriteLog("UserCount : " + UserCount.ToString(), 3);

            try
            {
                outLog.WriteLine("Importing exchange snapin powershell modules...");
                Mailbox.WriteLog("Importing exchange snapin powershell modules...", 3);

                m_Exec.ExecPWshellCommand(EXCHANGE_SNAPIN); ;

                //
                // Create oraginzacional unit
                //
                outLog.WriteLine("Organizacional Unit {0}. Creating it ...", OUName);
                Mailbox.WriteLog("Organizacional Unit " + OUName + ". Creating it ...", 3);

                // The OU is ensured through ADStore under the forest's first domain, not through
                // the PowerShell path that CreateOUPS uses.
                if (!ADStore.Intance.CreateOUInRoot(OUName))
                {
                    outLog.WriteLine("Fail creating the Organizacional Unit {0}", OUName);
                    Mailbox.WriteLog("Fail creating the Organizacional Unit " + OUName, 3);
                    return;
                }

                outLog.WriteLine("Organizacional Unit {0} created or already exist.", OUName);
                Mailbox.WriteLog("Organizacional Unit " + OUName + " created or already exist.", 3);

                //
                // Get a Mailbox database
                //
                outLog.WriteLine("Getting MailBox database");
                Mailbox.WriteLog("Getting MailBox database.", 3);
                // Throws when the Exchange command returns no databases; otherwise the first
                // database is used for every user.
                string mbx = GetMailboxDataBaseName();
                Mailbox.WriteLog("mbx : " + mbx, 3);

                outLog.WriteLine("MailBox database used to create users will be: {0}", mbx);
                Mailbox.WriteLog("MailBox database used to create users will be: " + mbx, 3);

                // Logs the password step masked. That step defines $password, which every
                // New-Mailbox command below refers to, so it has to run before the loop.
                Mailbox.WriteLog("UsersPassword : ********", 3);

                // Create users password.
                m_Exec.ExecPWshellCommand(UsersPassword);

                outLog.WriteLine("Creating {0} users and mailboxes...", UserCount);
                Mailbox.WriteLog("UsersPassword : ********", 3);

                string userName = "John";

                // A UserCount of zero or less creates no users.
                for (int i = 0; i < UserCount; i++)
                {
                    Guid moduleId = Guid.NewGuid();
                    

                    string userName1 = userName + "_" + moduleId;

                    Mailbox.WriteLog("UserName : " + userName1, 3);

                    string createCmd = string.Format(CreateMailbox, EscapePS(userName1), EscapePS(DomainName), EscapePS(mbx), EscapePS(OUName));
                    Mailbox.WriteLog("createCmd : " + createCmd, 3);

                    var psObjCreate = m_Exec.ExecPWshellCommand(createCmd);
                    // Only a single result object is reported as a created user; any other count
                    // goes unreported and the loop moves on to the next user.
                    if (psObjCreate.Count == 1)
                    {
                        outLog.WriteLine("Created user {0}", userName1);
                        Mailbox.WriteLog("Created user " + userName1, 3);
                    }
                }
            }
            catch(Exception e)
            {
                Mailbox.WriteLog("Error in CreateUsers(). Err --- " + e.Message.ToString(), 0);
                throw e;
            }
        }
        /// <summary>
        /// Checks for the ActiveDirectory module and imports it if Get-Module returns nothing, then
        /// checks again. It returns true only when exactly one module object comes back.
        /// </summary>
        private bool CheckAndInstallActiveDirectoryModule()
        {
            Mailbox.WriteLog("Error in CheckAndInstallActiveDirectoryModule().", 3);
            var psObjects = m_Exec.ExecPWshellCommand(GetModuleActiveDirectory);
            if (psObjects.Count == 0)
            {
                //
                // Try to install the ActiveDirecotry module
                //
                m_Exec.ExecPWshellCommand(ImportModuleActiveDirectory);
            }
            //
            // Check again if we have the ActiveDirecotyr installed
            //
            psObjects = m_Exec.ExecPWshellCommand(GetModuleActiveDirectory);
            return psObjects.Count == 1;
        }
        /// <summary>
        /// Returns the Name of the first mailbox database the Exchange command lists, or null if
        /// that value is not a string. It logs at level 0 and throws when there is none.
        /// </summary>
        private string GetMailboxDataBaseName()
        {
            Mailbox.WriteLog("Error in GetMailboxDataBaseName().", 3);
            var psObjMbx = m_Exec.ExecExchangeCommand(GetMailboxDatabase);
            if (psObjMbx.Count == 0)
            {
                Mailbox.WriteLog("Unable to get a mailbox database where the users will be created.", 0);
                throw new Exception("Unable to get a mailbox database where the users will be created.");
            }
            return psObjMbx[0].Members["Name"].Value as string;
        }
    }
}
