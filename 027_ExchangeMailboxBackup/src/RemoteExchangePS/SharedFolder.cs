/*
 * Wraps one PowerShell result object and reads its Name and Path members by name; a member value
 * that is not a string comes back as null.
 */
using System.Management.Automation;
using System.Security.Principal;

namespace RemoteExchangePS
{
    public class SharedFolder
    {
        private PSObject m_Result = null;

        public SharedFolder(PSObject cmdResult)
        {
            m_Result = cmdResult;
        }

        public string Name
        {
            get
            {
                return m_Result.Members["Name"].Value as string;
            }
        }

        public string Path
        {
            get
            {
                return m_Result.Members["Path"].Value as string;
            }
        }
    }

}
