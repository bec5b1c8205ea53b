using System.IO;

/// <summary>The catalog backup.mdb and the engine's TempDB templates beside it, as rbClient creates them on a new install (its
/// DBModule), in a test's catalog folder; the path of backup.mdb.</summary>
public static class ClientCatalog
{
    public static string Create(string folder)
    {
        Directory.CreateDirectory(folder);
        rClient.Global.ClientDB = folder + "/";
        rClient.Global.intDBType = 0;
        rClient.DBModule.CheckTableExists("Preferences");
        return Path.Combine(folder, "backup.mdb");
    }
}
