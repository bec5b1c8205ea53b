// rbRegWizard's Global: the Advanced connection settings that frmAdvSettings edits and Form1 keeps in the Settings
// key (UsePassive, Timeout: where the backup engine reads them); the client folder and culture are rbClient's Global.
namespace rbRegWizard
{
    public class Global
    {
        public static bool AO_UsePassive = true;
        public static string AO_Timeout = "30";
        public static string ClientDB => rClient.Global.ClientDB;
        public static string sCulture => rClient.Global.strCulture;
    }
}
