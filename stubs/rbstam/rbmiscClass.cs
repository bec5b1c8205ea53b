// Stand-in for the COM class rbstam.rbmiscClass (029 ScanEngine.CalculateCRC): the CRC-32 of the given name as
// eight upper-case hex digits, through DotNetZip's CRC32.
using System.IO;
using System.Text;

namespace rbstam
{
    public class rbmiscClass
    {
        public string CalculateCRC(ref string strText)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(strText)))
                return new Ionic.Crc.CRC32().GetCrc32(ms).ToString("X8");
        }
    }
}
