using System.Runtime.InteropServices;
using System.Text;

namespace ScanLibrary
{
    /// <summary>
    /// Thin wrapper over the private-profile functions for the INI file at path (RBCommon's INIFile does the work).
    /// </summary>
    class IniReadWrite
    {
        public string path;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileSection")]
        static extern int WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);



        public IniReadWrite()
        {
        }

        public IniReadWrite(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            new INIFile(this.path).IniWriteValue(Section, Key, Value);
        }

        public string IniReadValue(string Section, string Key)
        {
            // A value longer than the buffer is cut to 254 chars. A missing key gives an empty
            // string.
            StringBuilder temp = new StringBuilder(255);
            // This will read until 255c chars into temp.
            // Increase it if the other end can send more than 255
            // char per value
            temp.Append(new INIFile(this.path).IniReadValue(Section, Key, ""));
            return temp.ToString(0, System.Math.Min(temp.Length, 254));
        }
        /// <summary>
        /// The default value is optional, so a call with exactly two arguments selects the overload
        /// above, not this one. Values are cut to 2047 chars.
        /// </summary>
        public string IniReadValue(string Section, string Key, string sDefault = "")
        {
            StringBuilder temp = new StringBuilder(2048);
            // This will read until 2048c chars into temp.
            // Increase it if the other end can send more than 2048
            // char per value
            temp.Append(new INIFile(this.path).IniReadValue(Section, Key, sDefault));
            return temp.ToString(0, System.Math.Min(temp.Length, 2047));
        }

        /// <summary>
        /// Returns the raw Win32 result, where zero means the write failed.
        /// </summary>
        public int WriteSection(string section, string value)
        {
            return new INIFile(path).WriteSection(section, value);
        }


    }
}
