using System.Management.Automation;
using System.Text.RegularExpressions;

namespace Exchange.Mailbox.Backup
{
    /// <summary>
    /// An Exchange server's AdminDisplayVersion, such as "Version 14.3 (Build 123.4)": the major number names the
    /// release (8 is Exchange 2007, 14 is Exchange 2010) and the minor number its service pack.
    /// </summary>
    public class ServerVersion
    {
        private readonly string m_Text;
        private readonly int m_Major;
        private readonly int m_Minor;

        public ServerVersion(PSObject ob)
        {
            m_Text = ob.ToString();
            Match m = Regex.Match(m_Text, @"(\d+)\.(\d+)");
            if (m.Success)
            {
                m_Major = int.Parse(m.Groups[1].Value);
                m_Minor = int.Parse(m.Groups[2].Value);
            }
        }
        public bool IsExch2007 { get { return m_Major == 8; } }
        public bool IsExch2007SP3OrUp { get { return IsExch2007 && m_Minor >= 3; } }
        public bool IsExch2010 { get { return m_Major == 14; } }
        public bool IsExch2010SP1OrUp { get { return IsExch2010 && m_Minor >= 1; } }
        public override string ToString()
        {
            return m_Text;
        }
    }
}
