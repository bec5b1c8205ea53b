/*
 * Checks, before a command runs, that each Exchange server returned for the remote session is
 * supported and that the session user holds the Mailbox Import Export role. It tries to assign
 * that role when it is missing. Progress messages go both to the caller's writer and to the
 * Mailbox log. The checks run in order: servers first, then roles, and the method stops at the
 * first failure.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Exchange.Mailbox.Backup
{
    public class CheckPrerequisites
    {
        /// <summary>
        /// Returns true only when every server passed its check and the user already had the role
        /// or was just given it.
        /// </summary>
        public static bool Check(RemoteExec exec, TextWriter outLog)
        {
            List<ExchangeServer> oExchangeServers = ExchangeServer.GetServers(exec);

            outLog.WriteLine("Checking Exchange version prerequisites....");
            Mailbox.WriteLog("Checking Exchange version prerequisites....", Mailbox.LogType.File);

            foreach (ExchangeServer Server in oExchangeServers)
            {
                // A null or empty string means the server is supported; any other text is the
                // reason and is reported as it stands.
                string strErrorMessage = Server.IsSupported();

                if (!String.IsNullOrEmpty(strErrorMessage))
                {
                    outLog.WriteLine(strErrorMessage);
                    // Unlike the other messages, which are logged to file, this one is logged with
                    // the console log type.
                    Mailbox.WriteLog(strErrorMessage, Mailbox.LogType.Console);
                    // Returning here skips the remaining servers and the whole role step.
                    return false;
                }
            }


            outLog.WriteLine("Exchange version supported. Running command...");
            Mailbox.WriteLog("Exchange version supported. Running command...", Mailbox.LogType.File);

            //Check if the user have the necessary permissions or roles
            ManagamentRoles roles = new ManagamentRoles(exec);

            outLog.WriteLine("Checking role assignments prerequisites....");
            Mailbox.WriteLog("Checking role assignments prerequisites...", Mailbox.LogType.File);
            // A missing role is not a failure by itself; the method fails only if assigning the
            // role fails.
            if (!roles.IsInMailboxImportExportRole(exec.UserName))
            {
                outLog.WriteLine("Failed role assignments check. The user need to be in the Mailbox Import Export role.");
                Mailbox.WriteLog("Failed role assignments check. The user need to be in the Mailbox Import Export role.", Mailbox.LogType.File);

                //Add the user to the role

                outLog.WriteLine("Adding the user {0} to the Mailbox Import Export role.", exec.UserName);
                Mailbox.WriteLog("Adding the user " + exec.UserName + " to the Mailbox Import Export role.", Mailbox.LogType.File);
                if (roles.AssignMailboxImportExportRole(exec.UserName))
                {
                    outLog.WriteLine("The user {0} was added to the Mailbox Import Export role.", exec.UserName);
                    Mailbox.WriteLog("The user " + exec.UserName + " was added to the Mailbox Import Export role.", Mailbox.LogType.File);
                }
                else
                {
                    outLog.WriteLine("Failed adding the user {0} to the Mailbox Import Export role.", exec.UserName);
                    Mailbox.WriteLog("Failed adding the user " + exec.UserName + " to the Mailbox Import Export role.", Mailbox.LogType.File);
                    return false;
                }
            }

            return true;
        }
    }
}
