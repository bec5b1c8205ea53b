/*
 * Builds a temporary client for the delete tests: a client folder with a new Jet catalog, a
 * storage folder served by a BackupServer.FtpServer on a port picked at start, registry settings
 * that point the client at that folder, and three cataloged files, each with a store file on the
 * server. The constructor's order matters: the catalog and accounts.ini exist before the server
 * starts, and the Preferences row needs Server.Port, which is known only after Start. Tests use
 * Ids, StoreOf and CatalogIds to check what a delete removed. Dispose closes open forms, stops the
 * server and removes everything under Root.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Delete.Tests
{
    /// <summary>A client after a backup: settings (rbClient's SwitchDelete=True), a Jet catalog (backup.mdb) of one set
    /// with three files, and their store files kept by the backup server stand-in on a free loopback port.</summary>
    public sealed class DeleteSetup : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each instance means repeated or parallel tests never share a
        /// catalog or a storage tree.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "del-" + Guid.NewGuid().ToString("N"));
        public readonly string ClientDB, Storage, Mdb;
        public readonly BackupServer.FtpServer Server;
        /// <summary>
        /// Maps each file name, not its path, to the catalog ID of its row, so file names must be
        /// unique in the backed-up set.
        /// </summary>
        public readonly Dictionary<string, long> Ids = new Dictionary<string, long>();

        public DeleteSetup()
        {
            ClientDB = Directory.CreateDirectory(Path.Combine(Root, "client")).FullName;
            Storage = Directory.CreateDirectory(Path.Combine(Root, "storage")).FullName;
            Mdb = ClientCatalog.Create(ClientDB);
            // accounts.ini gives the server one active account whose login, password and group
            // match the encrypted values written to Preferences below.
            File.WriteAllText(Path.Combine(Storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=Active\n");
            // Port 0 lets the server choose a free port; Server.Port is read later for the
            // Preferences row.
            Server = new BackupServer.FtpServer(Storage, 0);
            Server.Start();
            // the key the client and run.sh write (no Wow6432Node twin: Mono does not redirect)
            foreach (string path in new[] { @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings" })
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(path))
                {
                    k.SetValue("ClientDB", ClientDB);
                    k.SetValue("DBType", "0");
                    k.SetValue("Culture", "English US");
                    k.SetValue("SwitchDelete", "True");
                }
            // The log goes under Root, so Dispose removes it with everything else.
            Restore.UIControls.Manager.LogFile = Path.Combine(Root, "delete.log");
            Restore.UIControls.Manager.LogLevel = 4;
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Mdb))
            {
                db.Open();
                // The UPDATE has no WHERE, so every Preferences row takes these values. The six
                // parameters are matched to the ? marks by position, so the order of the array
                // below must follow the column list.
                var pref = new OleDbCommand("UPDATE [Preferences] SET [FTPLogin] = ?, [FTPPassword] = ?, [ServerURL] = ?, [FTPPort] = ?, [Authentication] = ?, [TempPath] = ?", db);
                // Login, password, server address and group are stored encrypted with
                // RKey.StringEncrypt; the port and the temp path are stored as plain text.
                foreach (string v in new[] { RBCommon.RKey.StringEncrypt("alice"), RBCommon.RKey.StringEncrypt("s3cret"), RBCommon.RKey.StringEncrypt("127.0.0.1"),
                    Server.Port.ToString(), RBCommon.RKey.StringEncrypt("grp1"), Path.Combine(Root, "temp") })
                    pref.Parameters.AddWithValue("?", v);
                pref.ExecuteNonQuery();
                // This set is expected to get SetNameID 1, which every Catalog row inserted below
                // refers to.
                new OleDbCommand("INSERT INTO [SetNames]([Name]) VALUES ('Documents')", db).ExecuteNonQuery();
                foreach (string rel in new[] { "docs/report.txt", "docs/notes/todo.txt", "pics/cat.jpg" })
                    BackedUp(db, rel);
            }
        }

        /// <summary>A file of /tmp/data (a path without a drive, as a backup under Mono catalogs it) that the backup stored
        /// as /set1/F&lt;n&gt;.x01 on the server and cataloged.</summary>
        void BackedUp(OleDbConnection db, string rel)
        {
            string name = Path.GetFileName(rel);
            string store = "F" + (Ids.Count + 1) + ".x01";
            Directory.CreateDirectory(Path.Combine(Storage, "alice", "set1"));
            File.WriteAllText(StoreFile(store), name);
            var ins = new OleDbCommand("INSERT INTO [Catalog]([DateStamp], [SetNameID], [Extension], [File], [Restore], [Delete], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [OrigSize], [PrepSize], [EncryptMethod], [SubFolder], [Patch], [Plugin], [BackupLocation], [LPathID]) VALUES (?, 1, 'x01', ?, 0, 0, 2, '32', ?, 1, ?, 10, 10, 7, '/set1', 0, '', '1000', 0)", db);
            // Each row's DateStamp is one hour after the previous row's, and Filename is the
            // drive-less path under /tmp/data.
            foreach (object v in new object[] { new DateTime(2026, 12, 1, 8, 0, 0).AddHours(Ids.Count), name, "/tmp/data/" + rel, store })
                ins.Parameters.AddWithValue("?", v);
            ins.ExecuteNonQuery();
            // Reading MAX(ID) right after the insert gives the new row's ID, because this
            // connection is the only writer during setup.
            Ids[name] = Convert.ToInt64(new OleDbCommand("SELECT MAX([ID]) FROM [Catalog]", db).ExecuteScalar());
        }

        public string StoreFile(string store) { return Path.Combine(Storage, "alice", "set1", store); }

        /// <summary>
        /// Rebuilds the store name from the catalog ID. It matches the name BackedUp chose only
        /// when each ID equals the count-based number used there.
        /// </summary>
        public string StoreOf(string name) { return StoreFile("F" + Ids[name] + ".x01"); }

        /// <summary>
        /// where is pasted into the SQL text as it stands, for example "WHERE [Delete] = -1". An
        /// empty string lists every row, and the result is always in ID order.
        /// </summary>
        public long[] CatalogIds(string where = "")
        {
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Mdb))
            {
                db.Open();
                var ids = new List<long>();
                using (var r = new OleDbCommand("SELECT [ID] FROM [Catalog] " + where + " ORDER BY [ID]", db).ExecuteReader())
                    while (r.Read()) ids.Add(Convert.ToInt64(r[0]));
                return ids.ToArray();
            }
        }

        public void Dispose()
        {
            // Forms left open by a test are disposed before the server stops. OpenForms is copied
            // with ToArray first, because disposing a form changes that collection.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
            Server.Stop();
            // Deletion errors are swallowed, so a file that is still locked cannot fail a test
            // whose assertions have already passed.
            try { Directory.Delete(Root, true); } catch (Exception) { }
        }

        /// <summary>
        /// Walks up the base types, because GetField with NonPublic does not return private fields
        /// declared on a base class. Throws MissingFieldException when no type in the chain has the
        /// field.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }
    }
}
