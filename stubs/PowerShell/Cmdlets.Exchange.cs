// Stands in for an Exchange 2010 server reached by remote PowerShell: the logon of a remote runspace and the cmdlets
// that ExchangeMailboxBackup sends (Get-ExchangeServer, Get-MailboxDatabase, Get-Mailbox, Get-MailboxFolderStatistics,
// New-/Get-/Remove-MailboxExportRequest, Get-MailboxExportRequestStatistics, New-/Get-/Remove-MailboxImportRequest,
// Get-/New-ManagementRoleAssignment). The organisation is held in a folder, %EXCHANGE_STORE% (default
// <application folder>\Exchange):
//   <store>\Accounts.txt                            lines <domain>\<user>=<password>, the accounts that may log on
//   <store>\RoleAssignments.txt                     lines <role>=<user>
//   <store>\Servers\<server>\<database>\<mailbox>\  a mailbox: its folders and item files
//   <store>\Requests\<guid>.txt                     an export or import request
// An export packs the mailbox folder (zip) into the file the request names, through System.IO (under MONO_IOMAP a
// share \\server\share\x.pst is the folder /server/share); an import unpacks such a file into the mailbox. The
// requests advance one step (Queued, InProgress, then Completed or Failed) each time a request is read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    internal static partial class Cmdlets
    {
        private sealed class ExchangeObject : PSObject
        {
            private readonly string text;
            internal ExchangeObject(string text, params object[] nameValues) : base(nameValues) { this.text = text; }
            public override string ToString() { return text; }
        }

        private static string ExStore
        {
            get { return Environment.GetEnvironmentVariable("EXCHANGE_STORE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exchange"); }
        }

        private static string Requests { get { return Path.Combine(ExStore, "Requests"); } }

        internal static void Connect(RunspaceConnectionInfo info)
        {
            string host = info.ComputerName, failed = "Connecting to remote server " + host + " failed with the following error message : ";
            if (FindServer(host) == null)
                throw new RuntimeException(failed + "WinRM cannot complete the operation. Verify that the specified computer name is valid, that the computer is accessible over the network, and that a firewall exception for the WinRM service is enabled.");
            PSCredential cred = info.Credential;
            if (cred == null || !Lines("Accounts.txt").Any(l => l.Key.Equals(cred.UserName, StringComparison.OrdinalIgnoreCase) && l.Value == cred.PlainPassword))
                throw new RuntimeException(failed + "Access is denied. For more information, see the about_Remote_Troubleshooting Help topic.");
        }

        private static void RegisterExchange()
        {
            Add("Get-ExchangeServer", "Identity|", c =>
                c.Output.AddRange(Servers().Where(s => c.Str("Identity") == null || SameServer(s, c.Str("Identity"))).Select(s => new ExchangeObject(s.Name, "Name", s.Name))));

            Add("Get-MailboxDatabase", "Identity|Server", c =>
            {
                // Identity is accepted but never used, so every database of the matching servers
                // is listed, while Exchange's Get-MailboxDatabase returns only the one named.
                foreach (DirectoryInfo s in Servers().Where(s => c.Str("Server") == null || SameServer(s, c.Str("Server"))))
                    c.Output.AddRange(s.GetDirectories().Select(d => new ExchangeObject(d.Name, "Name", d.Name, "Server", s.Name)));
            });

            Add("Get-Mailbox", "Identity|Server ResultSize", c =>
            {
                // ResultSize is accepted but ignored and every match is returned, while Exchange's
                // Get-Mailbox stops at 1000 objects by default and warns that more exist.
                List<DirectoryInfo> found = Mailboxes().Where(m => (c.Str("Server") == null || SameServer(m.Parent.Parent, c.Str("Server"))) && (c.Str("Identity") == null || IsMailbox(m, c.Str("Identity")))).ToList();
                if (found.Count == 0 && c.Str("Identity") != null) ExNotFound(c, c.Str("Identity"));
                // ProhibitSendQuota is always the fixed text Unlimited, while Exchange reports the
                // quota set on the mailbox or its database.
                c.Output.AddRange(found.Select(m => new ExchangeObject(m.Name, "Name", m.Name, "Alias", Alias(m), "ServerName", m.Parent.Parent.Name, "Database", m.Parent.Name, "ProhibitSendQuota", "Unlimited")));
            });

            Add("Get-MailboxFolderStatistics", "Identity|", c =>
            {
                DirectoryInfo m = FindMailbox(c, c.Need("Identity").ToString());
                if (m == null) return;
                foreach (DirectoryInfo f in new[] { m }.Concat(m.GetDirectories("*", SearchOption.AllDirectories)))
                {
                    long size = f.GetFiles().Sum(i => i.Length);
                    // The size is always in bytes with no digit grouping, e.g. 1536 B (1536
                    // bytes), while Exchange picks a unit and groups digits, e.g. 1.5 KB (1,536
                    // bytes).
                    c.Output.Add(new ExchangeObject(f.Name, "Name", f == m ? "Top of Information Store" : f.Name, "ItemsInFolder", f.GetFiles().Length.ToString(), "FolderSize", size + " B (" + size + " bytes)"));
                }
            });

            Add("New-MailboxExportRequest", "|Mailbox FilePath", c => NewRequest(c, "Export"));
            Add("New-MailboxImportRequest", "|Mailbox FilePath", c => NewRequest(c, "Import"));
            Add("Get-MailboxExportRequest", "Identity|", c => c.Output.AddRange(FindRequests(c, "Export", false).Select(r => Request(r, false))));
            Add("Get-MailboxImportRequest", "Identity|", c => c.Output.AddRange(FindRequests(c, "Import", false).Select(r => Request(r, false))));
            Add("Get-MailboxExportRequestStatistics", "Identity|", c => c.Output.AddRange(FindRequests(c, "Export", true).Select(r => Request(r, true))));
            // Finding the requests also advances them, so removing an InProgress request first
            // runs its export or import, while Exchange's Remove-MailboxExportRequest cancels a
            // request that has not finished.
            Add("Remove-MailboxExportRequest", "Identity|", c => FindRequests(c, "Export", true).ForEach(r => File.Delete(RequestFile(r["RequestGuid"]))));
            Add("Remove-MailboxImportRequest", "Identity|", c => FindRequests(c, "Import", true).ForEach(r => File.Delete(RequestFile(r["RequestGuid"]))));

            Add("Get-ManagementRoleAssignment", "Identity|Role RoleAssignee", c =>
                c.Output.AddRange(Lines("RoleAssignments.txt").Where(a => (c.Str("Role") == null || a.Key.Equals(c.Str("Role"), StringComparison.OrdinalIgnoreCase)) && (c.Str("RoleAssignee") == null || a.Value.Equals(c.Str("RoleAssignee"), StringComparison.OrdinalIgnoreCase)))
                    .Select(a => RoleAssignment(a.Key, a.Value))));

            Add("New-ManagementRoleAssignment", "Name|Role User", c =>
            {
                string role = c.Need("Role").ToString(), user = c.Need("User").ToString();
                File.AppendAllText(Path.Combine(ExStore, "RoleAssignments.txt"), role + "=" + user + Environment.NewLine);
                c.Output.Add(RoleAssignment(role, user));
            });
        }

        private static PSObject RoleAssignment(string role, string user)
        {
            string name = role + "-" + user.Substring(user.IndexOf('\\') + 1);
            return new ExchangeObject(name, "Name", name, "Role", role, "RoleAssigneeName", user);
        }

        private static List<KeyValuePair<string, string>> Lines(string file)
        {
            string path = Path.Combine(ExStore, file);
            if (!File.Exists(path)) return new List<KeyValuePair<string, string>>();
            return File.ReadAllLines(path).Where(l => l.Contains("=")).Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('=')), l.Substring(l.IndexOf('=') + 1))).ToList();
        }

        private static IEnumerable<DirectoryInfo> Servers()
        {
            DirectoryInfo d = new DirectoryInfo(Path.Combine(ExStore, "Servers"));
            return d.Exists ? d.GetDirectories().OrderBy(s => s.Name) : Enumerable.Empty<DirectoryInfo>();
        }

        // a server is named by its name or its fully qualified name
        private static bool SameServer(DirectoryInfo server, string name) { return server.Name.Equals(name.Split('.')[0], StringComparison.OrdinalIgnoreCase); }
        private static DirectoryInfo FindServer(string name) { return Servers().FirstOrDefault(s => SameServer(s, name)); }

        private static IEnumerable<DirectoryInfo> Mailboxes() { return Servers().SelectMany(s => s.GetDirectories()).SelectMany(d => d.GetDirectories()).OrderBy(m => m.Name); }
        private static string Alias(DirectoryInfo m) { return m.Name.Replace(" ", ""); }
        private static bool IsMailbox(DirectoryInfo m, string id) { return m.Name.Equals(id, StringComparison.OrdinalIgnoreCase) || Alias(m).Equals(id, StringComparison.OrdinalIgnoreCase); }

        private static void ExNotFound(Cmd c, string id)
        {
            c.WriteError("The operation couldn't be performed because object '" + id + "' couldn't be found.");
        }

        private static DirectoryInfo FindMailbox(Cmd c, string id)
        {
            DirectoryInfo m = Mailboxes().FirstOrDefault(x => IsMailbox(x, id));
            if (m == null) ExNotFound(c, id);
            return m;
        }

        private static void NewRequest(Cmd c, string type)
        {
            DirectoryInfo m = FindMailbox(c, c.Need("Mailbox").ToString());
            string file = c.Need("FilePath").ToString();
            if (m == null) return;
            // Any local or relative path is accepted as long as its folder exists (export) or the
            // file exists (import), while Exchange requires FilePath to be a UNC path.
            if (type == "Export" ? !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(file))) : !File.Exists(file))
            {
                c.WriteError("Unable to open PST file '" + file + "'. Error details: Could not find a part of the path '" + file + "'.");
                return;
            }
            Dictionary<string, string> r = new Dictionary<string, string>
            {
                { "RequestGuid", Guid.NewGuid().ToString() }, { "Type", type }, { "Name", "Mailbox" + type }, { "Mailbox", m.Name },
                { "Alias", Alias(m) }, { "FilePath", file }, { "Status", "Queued" }, { "PercentComplete", "0" }, { "Message", "" }
            };
            SaveRequest(r);
            c.Output.Add(Request(r, false));
        }

        private static string RequestFile(string guid) { return Path.Combine(Requests, guid + ".txt"); }
        private static void SaveRequest(Dictionary<string, string> r)
        {
            Directory.CreateDirectory(Requests);
            File.WriteAllLines(RequestFile(r["RequestGuid"]), r.Select(kv => kv.Key + "=" + kv.Value));
        }

        private static PSObject Request(Dictionary<string, string> r, bool statistics)
        {
            string id = r["Mailbox"] + "\\" + r["Name"];
            if (!statistics)
                return new ExchangeObject(id, "Name", r["Name"], "Mailbox", r["Mailbox"], "Status", r["Status"], "RequestGuid", new Guid(r["RequestGuid"]), "FilePath", r["FilePath"]);
            return new ExchangeObject(id, "Name", r["Name"], "Status", r["Status"], r["Type"] == "Export" ? "SourceAlias" : "TargetAlias", r["Alias"],
                "RequestGuid", new Guid(r["RequestGuid"]), "PercentComplete", int.Parse(r["PercentComplete"]), "Message", r["Message"]);
        }

        // the requests of this type that the Identity (a request guid or <mailbox>\<name>) names, or all of them;
        // reading them first moves each one a step on
        private static List<Dictionary<string, string>> FindRequests(Cmd c, string type, bool needIdentity)
        {
            string id = needIdentity ? c.Need("Identity").ToString() : c.Str("Identity");
            List<Dictionary<string, string>> found = new List<Dictionary<string, string>>();
            if (Directory.Exists(Requests))
                foreach (string f in Directory.GetFiles(Requests, "*.txt"))
                {
                    Dictionary<string, string> r = ReadConfig(f);
                    if (r["Type"] != type || (id != null && !id.Equals(r["RequestGuid"], StringComparison.OrdinalIgnoreCase) && !id.Equals(r["Mailbox"] + "\\" + r["Name"], StringComparison.OrdinalIgnoreCase))) continue;
                    Advance(r);
                    found.Add(r);
                }
            if (found.Count == 0 && id != null) ExNotFound(c, id);
            return found;
        }

        private static void Advance(Dictionary<string, string> r)
        {
            if (r["Status"] == "Queued") r["Status"] = "InProgress";
            else if (r["Status"] == "InProgress")
            {
                try
                {
                    DirectoryInfo m = Mailboxes().First(x => x.Name == r["Mailbox"]);
                    if (r["Type"] == "Export")
                    {
                        if (File.Exists(r["FilePath"])) File.Delete(r["FilePath"]);
                        ZipFile.CreateFromDirectory(m.FullName, r["FilePath"]);
                    }
                    else
                        using (ZipArchive pst = ZipFile.OpenRead(r["FilePath"]))
                            foreach (ZipArchiveEntry e in pst.Entries.Where(e => e.Name != ""))
                            {
                                string target = Path.Combine(m.FullName, e.FullName);
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                e.ExtractToFile(target, true);
                            }
                    r["Status"] = "Completed";
                    r["PercentComplete"] = "100";
                }
                catch (Exception ex)
                {
                    r["Status"] = "Failed";
                    r["Message"] = "Error: " + ex.Message;
                }
            }
            else return;
            SaveRequest(r);
        }
    }
}
