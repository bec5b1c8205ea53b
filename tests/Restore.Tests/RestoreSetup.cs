/*
 * Builds the client state that the restore tests start from. It creates folders under one
 * temporary root, starts the loopback FtpServer with an account list, writes the registry settings
 * with the encrypted store key, and fills the Jet catalog's Preferences and two sets. It then
 * makes four real backups through xzip, with report.txt backed up twice. Files and Ids keep each
 * file's latest bytes and catalog ID for the assertions. The static Call, Field and Pump helpers
 * let tests run private handlers, read private controls, and spin the message loop until a
 * condition holds. Dispose stops the server and deletes the root.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Restore.UIControls;

namespace Restore.Tests
{
    /// <summary>A client after a backup: the settings, a Jet catalog (backup.mdb) of two sets, and the store files
    /// rbCompress.xzip made of the backed-up files (AES-256 with the client's key), kept by the backup server.</summary>
    public sealed class RestoreSetup : IDisposable
    {
        /// <summary>
        /// Hex text of the store key. The same string is written encrypted to the registry and
        /// handed to xzip as StrHexKey, so a restore reads back with the key BackUp used.
        /// </summary>
        public const string HexKey = "00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "rst-" + Guid.NewGuid().ToString("N"));
        public string ClientDB, Storage, Source, Mdb;
        public readonly BackupServer.FtpServer Server;
        /// <summary>
        /// Keyed by the path relative to Source with '/' separators. A second backup of the same
        /// path overwrites both entries.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, long> Ids = new Dictionary<string, long>();
        /// <summary>docs/report.txt is backed up twice: Files and Ids hold the latest version, this the first one.</summary>
        public byte[] OldReport;
        /// <summary>
        /// Counts store files so their names run F1.x01, F2.x01 and so on, in backup order.
        /// </summary>
        int stores;

        public RestoreSetup()
        {
            ClientDB = Dir("client");
            Storage = Dir("storage");
            Source = Dir("source");
            Mdb = ClientCatalog.Create(ClientDB);
            // Unlike the sync tests, this account also carries Status=Active.
            File.WriteAllText(Path.Combine(Storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=Active\n");
            Server = new BackupServer.FtpServer(Storage, 0);
            Server.Start();
            string key = HexKey;
            // the key the client and run.sh write (no Wow6432Node twin: Mono does not redirect)
            foreach (string path in new[] { @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings" })
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(path))
                {
                    // Pairs() reads the flat array two items at a time, name then value, giving
                    // eleven settings.
                    foreach (var v in new[] { "ClientDB", ClientDB, "Culture", "English US", "DBType", "0", "DBName", "", "DBServer", "", "DBUser", "", "DBPass", "",
                        "DisAES256", "False", "LocalTransfer", "False", "LocalTransferPath", "", "CS", "False", "CSPath", "" }.Pairs())
                        k.SetValue(v.Key, v.Value);
                    // EncryptBYTES takes key by ref, so key is set back to HexKey afterwards in
                    // case the call changed it.
                    k.SetValue("NP_HKey", new DESBytes.clsDESBytes().EncryptBYTES(ref key));
                    key = HexKey;
                    k.Flush(); // Mono writes a key's values to disk some seconds later, and a key opened again reads the disk
                }
            // The log goes under Root, where Pump's timeout message reads its last lines.
            Manager.LogFile = Path.Combine(Root, "restore.log");
            Manager.LogLevel = 4;
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Mdb))
            {
                db.Open();
                // OleDb fills ? placeholders by position, so the AddWithValue calls below must
                // follow the column order of this statement.
                var pref = new OleDbCommand("UPDATE [Preferences] SET [FTPLogin] = ?, [FTPPassword] = ?, [ServerURL] = ?, [FTPPort] = ?, [Authentication] = ?, [TempPath] = ?, [PatchRefPath] = ?", db);
                // Login, password, server and group are encrypted with RKey.StringEncrypt; the
                // port stays plain. Dir creates the temp and patch reference folders as it names
                // them.
                foreach (string v in new[] { RBCommon.RKey.StringEncrypt("alice"), RBCommon.RKey.StringEncrypt("s3cret"), RBCommon.RKey.StringEncrypt("127.0.0.1"),
                    Server.Port.ToString(), RBCommon.RKey.StringEncrypt("grp1"), Dir("temp"), Dir("patchref") })
                    pref.Parameters.AddWithValue("?", v);
                pref.ExecuteNonQuery();
                // BackUp's set numbers 1 and 2 refer to these two rows in insert order.
                new OleDbCommand("INSERT INTO [SetNames]([Name]) VALUES ('Documents')", db).ExecuteNonQuery();
                new OleDbCommand("INSERT INTO [SetNames]([Name]) VALUES ('Photos')", db).ExecuteNonQuery();
                BackUp(db, 1, "docs/report.txt", new DateTime(2026, 11, 2, 10, 0, 0));
                BackUp(db, 1, "docs/notes/todo.txt", new DateTime(2026, 11, 20, 9, 30, 0));
                BackUp(db, 2, "pics/cat.jpg", new DateTime(2026, 12, 1, 8, 0, 0));
                OldReport = Files["docs/report.txt"];
                BackUp(db, 1, "docs/report.txt", new DateTime(2026, 12, 5, 18, 0, 0));
            }
        }

        string Dir(string name)
        {
            string d = Path.Combine(Root, name);
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Backs one file up as 029 does through xzip (store file "&lt;id&gt;.x01" in sub folder "set&lt;n&gt;" on the server) and catalogs it.</summary>
        void BackUp(OleDbConnection db, int set, string rel, DateTime stamp)
        {
            string file = Path.Combine(Source, rel.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Size grows with the path length. "docs/report.txt" has 15 characters, so its data is
            // 3000 + 1500 = 4500 bytes.
            var data = new byte[3000 + rel.Length * 100];
            // The seed mixes path length with the number of files so far. The first report backup
            // uses 15 + 0 × 7 = 15; the second, with three files already recorded, uses 15 + 21 =
            // 36, so its bytes differ.
            new Random(rel.Length + Files.Count * 7).NextBytes(data);
            File.WriteAllBytes(file, data);
            Files[rel] = data;
            string store = "F" + (++stores) + ".x01";
            // xzip writes into Root\prep, and the output is then moved to the server. The Catalog
            // row below records the same EncryptMethod value 7.
            var zip = new rbCompress.xzip { Source = file, Destination = Path.Combine(Root, "prep", store), EncryptMethod = 7, StrHexKey = HexKey, intCompressionLevel = 6 };
            zip.ProcessZip();
            Directory.CreateDirectory(Path.Combine(Storage, "alice", "set" + set));
            // Server layout is <storage>\<account>\set<n>\<store>, matching the "/set<n>"
            // SubFolder stored in the Catalog.
            File.Move(zip.Destination, Path.Combine(Storage, "alice", "set" + set, store));
            // Restore starts at 0, so no file is marked. Filename holds the full source path and
            // File only its name.
            var ins = new OleDbCommand("INSERT INTO [Catalog]([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [OrigSize], [PrepSize], [EncryptMethod], [SubFolder], [Patch], [Plugin], [BackupLocation], [LPathID]) VALUES (?, ?, 'x01', ?, 0, 2, '32', ?, 1, ?, ?, ?, 7, ?, 0, '', '1000', 0)", db);
            // Values follow the placeholder order. OrigSize and PrepSize both take the
            // uncompressed length as a double.
            foreach (object v in new object[] { stamp, set, Path.GetFileName(file), file, store, (double)data.Length, (double)data.Length, "/set" + set })
                ins.Parameters.AddWithValue("?", v);
            ins.ExecuteNonQuery();
            // MAX(ID) right after the insert is this row's ID.
            Ids[rel] = Convert.ToInt64(new OleDbCommand("SELECT MAX([ID]) FROM [Catalog]", db).ExecuteScalar());
        }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(Root, true); } catch (Exception) { }
        }

        // ---- driving the program as it runs: private handlers and fields, and the message loop the timer needs

        public static object Call(object o, string method, params object[] args)
        {
            // Finds the method by the runtime types of the arguments, public or not, so no
            // argument may be null (GetType would throw).
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null,
                Array.ConvertAll(args, a => a.GetType()), null).Invoke(o, args);
        }

        public static T Field<T>(object o, string name)
        {
            // Reads an instance field of any visibility and casts it to T.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>Runs the message loop (timer ticks, invokes from the worker threads) until the condition holds.</summary>
        public static void Pump(Func<bool> until, int seconds = 120)
        {
            // Polls the condition, pumping Windows messages every 10 ms. Past the deadline it
            // throws with Manager's status and the last four log lines, newest first.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Status " + Manager.ENH_Status + " / " + Manager.ENH_SubStatus + "; log: " + string.Join(" | ", File.ReadLines(Manager.LogFile).Reverse().Take(4)));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    static class PairsExt
    {
        public static IEnumerable<KeyValuePair<string, string>> Pairs(this string[] a)
        {
            // Stops at the last full pair, so an odd trailing item is dropped.
            for (int i = 0; i + 1 < a.Length; i += 2) yield return new KeyValuePair<string, string>(a[i], a[i + 1]);
        }
    }
}
