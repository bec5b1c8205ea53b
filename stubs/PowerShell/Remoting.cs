// Stands in for PowerShell remoting (WSManConnectionInfo, PSCredential): a runspace made from a connection logs on
// to the server it names when it opens (Cmdlets.Connect, with the accounts of the Exchange stand-in's folder).
using System;
using System.Net;
using System.Security;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }
        public string UserName { get; }
        public SecureString Password { get; }
        internal string PlainPassword { get { return new NetworkCredential("", Password).Password; } }
    }
}

namespace System.Management.Automation.Runspaces
{
    public abstract class RunspaceConnectionInfo
    {
        public abstract string ComputerName { get; }
        public abstract PSCredential Credential { get; }
        public int OpenTimeout { get; set; }
        public int OperationTimeout { get; set; }
        public int CancelTimeout { get; set; }
        public int IdleTimeout { get; set; }
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        private readonly Uri uri;
        private readonly PSCredential credential;

        /// <summary>
        /// shellUri is ignored here, while in PowerShell it selects the remote session
        /// configuration; the timeout properties are stored but never applied.
        /// </summary>
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            this.uri = uri;
            this.credential = credential;
        }

        public WSManConnectionInfo(bool useSsl, string computerName, int port, string appName, string shellUri, PSCredential credential)
            : this(new Uri((useSsl ? "https" : "http") + "://" + computerName + ":" + port + appName), shellUri, credential) { }

        public override string ComputerName { get { return uri.Host; } }
        public override PSCredential Credential { get { return credential; } }
    }
}
