using System;
using System.Linq;
using System.Management.Automation;

namespace Exchange.Mailbox.Backup
{
    /// <summary>
    /// The errors a remote command left in its error stream, as one exception.
    /// </summary>
    public class ExchangePSException : Exception
    {
        public ExchangePSException(PSDataCollection<ErrorRecord> errors)
            : base(string.Join(Environment.NewLine, errors.Select(e => e.Exception.Message)))
        {
        }
    }
}
