// rClient's Preferences: the first row of the catalog's Preferences table as DBModule.LoadPreferences reads it
// (credentials decrypted), and what frmpreferences writes back; only the members its callers use.
namespace rClient
{
    /// <summary>
    /// Holds the client's preference values as public static fields, so the whole process shares
    /// one copy that any code in the assembly can read or overwrite, with no instance to pass
    /// around. Nothing in this class loads or saves them. Until something assigns them, strings are
    /// empty rather than null, numbers are zero and flags are false.
    /// </summary>
    public class Preferences
    {
        public static string ServerURL = "";
        public static string FTPURL = "";
        public static string FTPPort = "";
        public static string FTPLogin = "";
        /// <summary>
        /// Once loaded, this is plain text in a public static field, so every class in the process
        /// sees the same value, not only the preferences form.
        /// </summary>
        public static string FTPPassword = "";
        public static string UserLogIn = "";
        public static string UserPassword = "";
        public static string Authentication = "";
        public static string EncryptPW = "";
        public static int EncryptMethod;
        public static int ENC_CHECK;
        public static string OverridePW = "";
        public static string LockFeature = "";
        public static string TempPath = "";
        public static string PatchRefPath = "";
        public static string FIBTempPath = "";
        /// <summary>
        /// Zero until a loader sets it. This class enforces no unit or range.
        /// </summary>
        public static int Timeout;
        public static bool AutoRun;
        public static bool AutoFilter;
        public static bool Advanced;
        public static int ThreatEnabled;
        public static string Modem = "";
        public static int ModemType;
        public static string EntryName = "";
        public static string DialUp1 = "";
        public static string DialUp2 = "";
        public static string Prefix = "";
        public static bool UsePrefix;
        public static string Areacode = "";
        public static bool UseAreacode;
        public static string Firstname = "";
        public static string Lastname = "";
        public static string Company = "";
        public static string Address1 = "";
        public static string Address2 = "";
        public static string City = "";
        public static string State = "";
        public static string ZipCode = "";
        public static string Country = "";
        public static string Telephone = "";
        public static string Fax = "";
        public static string EMail = "";
    }
}
