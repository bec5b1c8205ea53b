/*
 * Represents one server returned by Get-ExchangeServer, run through a RemoteExec, and checks
 * whether its version is supported. GetServers wraps each result object in its own instance, all
 * sharing the same RemoteExec. GetVersion runs a second command built from the server's Name and
 * passes the single result to ServerVersion. IsSupported turns that version into either a message
 * or null.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    public class ExchangeServer
    {
        const string GetExchangeserver = "Get-ExchangeServer";
        /// <summary>
        /// serverNameTag is replaced with the server's Name by plain text substitution before the
        /// command runs.
        /// </summary>
        const string GetExchangeServerVersion = "(Get-ExchangeServer serverNameTag).AdminDisplayVersion";

        RemoteExec m_Exec;
        PSObject m_ob;

        public static List<ExchangeServer> GetServers(RemoteExec exec)
        {
            var serverPsObjects = exec.ExecExchangeCommand(GetExchangeserver);
            List<ExchangeServer> serverLt = new List<ExchangeServer>();
            foreach (var p in serverPsObjects)
            {
                serverLt.Add(new ExchangeServer(exec, p));
            }
            return serverLt;
        }
        public ExchangeServer(RemoteExec exec, PSObject ob)
        {
            m_Exec = exec;
            m_ob = ob;
        }
        public string Name
        {
            get { return (string)m_ob.Members["Name"].Value; }
        }
        /// <summary>
        /// Returns null when the version passes and a message containing the current version
        /// otherwise. A version for which neither IsExch2007 nor IsExch2010 is true also returns
        /// null. Exceptions from GetVersion propagate to the caller.
        /// </summary>
        public string IsSupported()
        {
            //
            // Validate if this exchange version is supported
            //
            ServerVersion svr = GetVersion();
            if (svr.IsExch2007)
            {
                if (!svr.IsExch2007SP3OrUp)
                {
                    return string.Format("This Exchange 2007 version is unsupported. Supported version start with SP3 or up. Current Exchange version is:" + svr.ToString());
                }
            }
            if(svr.IsExch2010)
            {
                if(!svr.IsExch2010SP1OrUp)
                {
                    return string.Format("This Exchange 2010 version is unsupported. Supported version start with SP1 or up. Current Exchange version is:" + svr.ToString());
                }
            }
            return null;
        }
        public ServerVersion GetVersion()
        {
            var versionPsObjects = m_Exec.ExecExchangeCommand(GetExchangeServerVersion.Replace("serverNameTag", Name));
            // Any result count other than exactly one, including zero, is treated as failure.
            if (versionPsObjects.Count != 1)
            {
                throw new Exception("Unable to get the server version.");
            }
            return new ServerVersion(versionPsObjects[0]);
        }
    }
}
