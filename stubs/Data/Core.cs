// Stand-in for Jet (Microsoft.Jet.OLEDB.4.0) and SQL Server: the shared core of the System.Data.OleDb and
// System.Data.SqlClient stand-ins. A Jet database is the SQLite file that Data Source names; a SQL Server
// database is <folder>/<name>.mdf, a SQLite file in the folder that RB_SQLSERVER_DIR names (default: sqlserver/
// beside this assembly). Files run in WAL mode, so that, as with Jet, open readers do not block writers. It hands on
// to Mono.Data.Sqlite and translates only the Jet and T-SQL the product sends.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DataStandIn
{
    internal static class Engine
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        static Engine()
        {
            // every assembly that links these sources has its own Engine, and all of them share Mono.Data.Sqlite's function list
            lock (typeof(SqliteFunction))
            foreach (var t in new[] { typeof(FnIsNull), typeof(FnRight), typeof(FnFirst), typeof(FnLast), typeof(FnDateDiff), typeof(FnCharIndex),
                typeof(FnReverse), typeof(FnDateValue), typeof(FnCLng), typeof(FnServerProperty), typeof(FnJetDate) })
                SqliteFunction.RegisterFunction(t);
        }

        /// <summary>The SQL Server stand-in's data folder: one SQLite file per database.</summary>
        public static string SqlServerFolder
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("RB_SQLSERVER_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "sqlserver");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        internal static string DbName(string s) => s.Trim().Trim(';').Trim('[', ']', '"', ' ');

        internal static string DbFile(string name)
        {
            name = DbName(name);
            var f = Directory.GetFiles(SqlServerFolder, "*.mdf").FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase));
            return f ?? Path.Combine(SqlServerFolder, name + ".mdf");
        }

        internal static List<string> Databases()
        {
            File.Open(DbFile("master"), FileMode.OpenOrCreate).Dispose();
            return Directory.GetFiles(SqlServerFolder, "*.mdf").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x).ToList();
        }

        /// <summary>Windows path as the code builds it (backslashes, any case) to the file on this system.</summary>
        internal static string LocalPath(string p)
        {
            p = p.Trim().Trim('"').Replace('\\', '/');
            if (File.Exists(p) || Directory.Exists(p)) return p;
            string dir = Path.GetDirectoryName(p), name = Path.GetFileName(p);
            if (string.IsNullOrEmpty(dir) || dir == p) return p;
            dir = LocalPath(dir);
            if (Directory.Exists(dir))
                name = Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).FirstOrDefault(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)) ?? name;
            return Path.Combine(dir, name);
        }

        internal static SqliteConnection Open(string file, bool tsql)
        {
            var c = new SqliteConnection("Data Source=" + file + ";Version=3;Journal Mode=Wal;");   // Open sets the journal mode: keep WAL
            lock (typeof(SqliteFunction)) c.Open();   // Open walks the function list that another Engine may be filling
            // other connections and programs share the file as they share a Jet file: readers must not block writers
            Run(c, "PRAGMA busy_timeout=30000; PRAGMA journal_mode=WAL");
            if (tsql)
            {
                string n = Path.GetFileNameWithoutExtension(file).Replace("'", "''"), f = file.Replace("'", "''");
                // The catalog views list only tables (U), views (V) and saved procedures (P), with
                // no rows for triggers, keys or defaults, and sys.indexes reports every index as
                // enabled, where SQL Server lists all of these objects and shows disabled indexes
                // as such.
                Run(c, "PRAGMA foreign_keys=ON; CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);" +
                    "CREATE TEMP TABLE sysdatabases(name TEXT, dbid INTEGER, database_id INTEGER, filename TEXT, recovery_model_desc TEXT);" +
                    "CREATE TEMP VIEW sysobjects AS SELECT name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype, rowid AS id FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!' UNION ALL SELECT name, 'P', 'P', -rowid FROM main.__procs;" +
                    "CREATE TEMP VIEW sys_objects AS SELECT name, id AS object_id, type FROM sysobjects;" +
                    "CREATE TEMP VIEW sys_views AS SELECT name, id AS object_id FROM sysobjects WHERE type = 'V';" +
                    "CREATE TEMP VIEW sys_indexes AS SELECT i.name, o.rowid AS object_id, 0 AS is_disabled FROM main.sqlite_master i JOIN main.sqlite_master o ON o.type = 'table' AND o.name = i.tbl_name WHERE i.type = 'index';" +
                    "CREATE TEMP VIEW sys_database_files AS SELECT 0 AS type, '" + n + "' AS name, '" + f + "' AS physical_name;");
            }
            return c;
        }

        internal static void Run(SqliteConnection c, string sql)
        {
            using (var cmd = new SqliteCommand(sql, c)) cmd.ExecuteNonQuery();
        }

        internal static void RefreshDatabases(SqliteConnection c)
        {
            Run(c, "DELETE FROM temp.sysdatabases");
            int id = 0;
            // Every database is listed with recovery model FULL, since ALTER DATABASE, which could
            // set another, is skipped here; SQL Server reports the model each database actually
            // has.
            foreach (var d in Databases())
                // the recovery model SQL Server gives a new database (model's): FULL
                using (var cmd = new SqliteCommand("INSERT INTO temp.sysdatabases VALUES (@n, @i, @i, @f, 'FULL')", c))
                {
                    cmd.Parameters.Add(new SqliteParameter("@n", d)); cmd.Parameters.Add(new SqliteParameter("@i", ++id));
                    cmd.Parameters.Add(new SqliteParameter("@f", DbFile(d)));
                    cmd.ExecuteNonQuery();
                }
        }

        /// <summary>msdb, the database where the server keeps its backup history (backupset: a row each BACKUP), attached to a
        /// connection whose statement names it.</summary>
        static void Msdb(SqliteConnection c)
        {
            using (var cmd = new SqliteCommand("SELECT 1 FROM pragma_database_list WHERE name = 'msdb'", c))
                if (cmd.ExecuteScalar() != null) return;
            using (var cmd = new SqliteCommand("ATTACH DATABASE @f AS msdb", c))
            {
                cmd.Parameters.Add(new SqliteParameter("@f", DbFile("msdb")));
                cmd.ExecuteNonQuery();
            }
            Run(c, "CREATE TABLE IF NOT EXISTS msdb.backupset(database_name TEXT COLLATE NOCASE, type TEXT, checkpoint_lsn INTEGER, database_backup_lsn INTEGER, backup_finish_date TEXT, physical_device_name TEXT COLLATE NOCASE)");
        }

        internal static object ToDb(object v, bool jet)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime d) return d.ToString(DateFormat, CultureInfo.InvariantCulture);
            if (v is bool b) return b ? (jet ? -1 : 1) : 0;
            if (v is Guid || v is TimeSpan) return v.ToString();
            if (v is Enum) return Convert.ToInt64(v);
            return v;
        }

        internal static DateTime? ParseDate(object v)
        {
            if (v is DateTime d) return d;
            if (v == null || v is DBNull) return null;
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) || DateTime.TryParse(s, out d)) return d;
            return null;
        }

        static readonly string[] Starters = { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "IF", "ELSE", "BEGIN", "END", "RETURN", "DECLARE",
            "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "USE", "TRUNCATE", "BACKUP", "RESTORE", "PRINT", "DBCC", "WHILE" };

        // ---- translation ----------------------------------------------------------------------------------------

        /// <summary>Hides '...' literals (as \x01n\x02) so that the rewrites see only code; [..] names are kept whole.</summary>
        internal static string Mask(string s, List<string> lits)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    for (; j < s.Length; j++) if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') j++; else break; }
                    lits.Add(s.Substring(i, Math.Min(j, s.Length - 1) - i + 1));
                    sb.Append('\x01').Append(lits.Count - 1).Append('\x02');
                    i = j;
                }
                else if (c == '[')
                {
                    int j = s.IndexOf(']', i);
                    if (j < 0) j = s.Length - 1;
                    sb.Append(s, i, j - i + 1);
                    i = j;
                }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    sb.Append('\n');
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string Unmask(string s, List<string> lits) => Regex.Replace(s, "\x01(\\d+)\x02", m => lits[int.Parse(m.Groups[1].Value)]);

        static string Lit(List<string> lits, string text)
        {
            lits.Add("'" + text.Replace("'", "''") + "'");
            return "\x01" + (lits.Count - 1) + "\x02";
        }

        /// <summary>Jet or T-SQL text to SQLite. Positional markers (? and, for Jet, @name) become @__p0, @__p1...</summary>
        internal static string Translate(string sql, bool jet, bool positional, out int markers)
        {
            var lits = new List<string>();
            string s = Mask(sql, lits);
            int n = 0;
            if (positional) s = Regex.Replace(s, jet ? @"\?|(?<!@)@\w+" : @"\?", m => "@__p" + n++);
            markers = n;
            if (jet)
            {
                s = Regex.Replace(s, @"#([^#\x01\x02\r\n]+)#", m => ParseDate(m.Groups[1].Value) is DateTime d ? Lit(lits, d.ToString(DateFormat, CultureInfo.InvariantCulture)) : m.Value);
                s = Regex.Replace(s, @"(?<![\[\w])(TRUE|FALSE)(?![\]\w])", m => m.Value.ToUpper() == "TRUE" ? "-1" : "0", I);
                s = s.Replace("&", "||");
                s = Regex.Replace(s, @"\bMID\s*\(", "substr(", I);
                s = Regex.Replace(s, @"^\s*CREATE\s+PROC(EDURE)?\b", "CREATE VIEW", I);
            }
            s = Regex.Replace(s, @"\[dbo\]\s*\.|\bdbo\s*\.", "", I);
            s = Regex.Replace(s, @"\[([^\]\x01\x02]*?)\s+\]", "[$1]"); // a name's trailing spaces count for nothing, as on the servers
            s = Regex.Replace(s, @"\bmaster\s*\.\s*\.?\s*(?=sysdatabases\b)", "", I);
            s = Regex.Replace(s, @"\bsys\s*\.\s*databases\b", "sysdatabases", I);
            s = Regex.Replace(s, @"\bsys\s*\.\s*(objects|views|indexes|database_files)\b", "sys_$1", I);
            s = Regex.Replace(s, @"\bN(?=\x01)", "");
            s = Regex.Replace(s, @"\b(GETDATE|NOW)\s*\(\s*\)", "datetime('now','localtime')", I);
            s = Regex.Replace(s, @"\bDATE\s*\(\s*\)", "date('now','localtime')", I);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "__isnull(", I);
            s = Regex.Replace(s, @"\bRIGHT\s*\(", "__right(", I);
            var upd = Regex.Match(s, @"^\s*UPDATE\s+\[?(\w+)\]?\s", I);
            if (upd.Success) s = Regex.Replace(s, @"(?<![\w\].])\[?" + upd.Groups[1].Value + @"\]?\s*\.\s*(?=[\[\w])", "", I);
            s = Regex.Replace(s, @"\bDATEDIFF\s*\(\s*(\w+)\s*,", "DATEDIFF('$1',", I);
            s = Regex.Replace(s, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", I);
            s = Regex.Replace(s, @"@@ROWCOUNT\b", "@__rowcount", I);
            s = Regex.Replace(s, @"\(\s*MAX\s*\)", "", I);
            s = Regex.Replace(s, @"(\x02\s*)\+|\+(\s*\x01)", "$1||$2");
            s = Regex.Replace(s, @"^\s*TRUNCATE\s+TABLE\b", "DELETE FROM", I);
            s = Regex.Replace(s, @"^\s*ALTER\s+VIEW\s+(\S+)\s+AS\b", "DROP VIEW IF EXISTS $1; CREATE VIEW $1 AS", I);
            var reseed = Regex.Match(s, @"^\s*(ALTER\s+TABLE\s+(\S+)\s+ALTER\s+COLUMN\s+\S+\s+(AUTOINCREMENT|COUNTER)\b.*|DBCC\s+CHECKIDENT\s*\(\s*\x01(\d+)\x02.*)$", I | RegexOptions.Singleline);
            if (reseed.Success)
                s = "DELETE FROM sqlite_sequence WHERE name = " + Lit(lits, Regex.Replace(reseed.Groups[2].Success ? reseed.Groups[2].Value : Unmask("\x01" + reseed.Groups[4].Value + "\x02", lits).Trim('\''), @"[\[\]]", ""));
            if (Regex.IsMatch(s, @"^\s*(CREATE|ALTER)\s+TABLE\b|^\s*CREATE\s+(UNIQUE\s+)?(NON)?CLUSTERED\s+INDEX\b", I))
            {
                bool key = false;
                s = Regex.Replace(s, @"(?<![\[\w])(AUTOINCREMENT|COUNTER)(\s*\(\s*\d+\s*,\s*\d+\s*\))?(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY)?|(\[?\w+\]?)\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?",
                    m => { key = true; return "INTEGER PRIMARY KEY AUTOINCREMENT"; }, I);
                if (key) s = Regex.Replace(s, @",\s*(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*(NON)?(CLUSTERED)?\s*\([^)]*\)", "", I);
                s = Regex.Replace(s, @"\bWITH\s*\([^)]*\)|\b(TEXTIMAGE_)?ON\s+\[PRIMARY\]|\b(NON)?CLUSTERED\b|\bFOREIGN\s+KEY\s+(?=REFERENCES\b)", "", I);
                s = Regex.Replace(s, @"(?<![\[\w])(MEMO|YES/NO|YESNO|NUMBER|LONG)(?![\]\w])", m => m.Value.ToUpper() == "MEMO" ? "TEXT" : m.Value.ToUpper() == "NUMBER" ? "DOUBLE" : m.Value.ToUpper() == "LONG" ? "INT" : "BIT", I);
                s = Regex.Replace(s, @"^(\s*ALTER\s+TABLE\s+\S+\s+ADD)\s+(?!COLUMN\b|CONSTRAINT\b)", "$1 COLUMN ", I);
                // Jet and SQL Server compare text without case
                s = Regex.Replace(s, @"(?<=[\]\w]\s+)\[?(N?VARCHAR|N?CHAR|N?TEXT|LONGTEXT)\]?(\s*\(\s*\d+\s*\))?(?![\w\]])", "$0 COLLATE NOCASE", I);
            }
            s = Top(s);
            return Unmask(s, lits);
        }

        /// <summary>SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT.</summary>
        static string Top(string s)
        {
            var re = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+|@\w+)\s*\)?", I);
            for (var m = re.Match(s); m.Success; m = re.Match(s, m.Index + 6))
            {
                int depth = 0, j = m.Index + m.Length;
                for (; j < s.Length; j++)
                {
                    if (s[j] == '(') depth++;
                    else if (s[j] == ')') { if (depth-- == 0) break; }
                    else if (s[j] == ';' && depth == 0) break;
                }
                s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length, j - m.Index - m.Length) + " LIMIT " + m.Groups[2].Value + s.Substring(j);
            }
            return s;
        }

        // ---- T-SQL batches: IF/ELSE, BEGIN/END, TRY/CATCH, DECLARE, SET, RETURN, EXEC and stored procedures -------

        sealed class Node { public string Kind, Text, Var; public Node A, B; public List<Node> Body; }

        sealed class Parser
        {
            readonly string s; readonly List<Match> t; int i;
            public Parser(string masked)
            {
                s = masked;
                t = Regex.Matches(s, "\x01\\d+\x02|\\[[^\\]]*\\]|\"[^\"]*\"|@@?\\w+|#*\\w+|\\S").Cast<Match>().ToList();
            }
            string Up(int k) => i + k < t.Count ? t[i + k].Value.ToUpperInvariant() : "";
            string Slice(int a, int b) => a >= b ? "" : s.Substring(t[a].Index, t[b - 1].Index + t[b - 1].Length - t[a].Index);

            public List<Node> List(Func<bool> stop)
            {
                var l = new List<Node>();
                while (i < t.Count && !stop()) { var n = Stmt(); if (n != null) l.Add(n); }
                return l;
            }

            Node Stmt()
            {
                string w = Up(0);
                if (w == ";") { i++; return null; }
                if (w == "BEGIN" && Up(1) == "TRY")
                {
                    i += 2;
                    var n = new Node { Kind = "try", Body = List(() => Up(0) == "END" && Up(1) == "TRY") };
                    i += 2;
                    if (Up(0) == "BEGIN" && Up(1) == "CATCH") { i += 2; n.A = new Node { Kind = "block", Body = List(() => Up(0) == "END" && Up(1) == "CATCH") }; i += 2; }
                    return n;
                }
                if (w == "BEGIN") { i++; var n = new Node { Kind = "block", Body = List(() => Up(0) == "END") }; i++; return n; }
                if (w == "IF")
                {
                    var n = new Node { Kind = "if", Text = Expr(1, "IF") };
                    while (Up(0) == ";") i++;
                    n.A = Stmt();
                    while (Up(0) == ";") i++;
                    if (Up(0) == "ELSE") { i++; n.B = Stmt(); }
                    return n;
                }
                if (w == "SET" && Up(1).StartsWith("@") && Up(2) == "=") { string v = t[i + 1].Value; return new Node { Kind = "set", Var = v, Text = Expr(3, "SET") }; }
                if (w == "SET") return new Node { Kind = "option", Text = Expr(1, "SET") };
                if (w == "RETURN") return new Node { Kind = "return", Text = Expr(1, "RETURN") };
                if (w == "DECLARE")
                {
                    var n = new Node { Kind = "block", Body = new List<Node>() };
                    foreach (var part in Split(Expr(1, "DECLARE")))
                    {
                        var m = Regex.Match(part, @"^\s*(@\w+)[^=]*(=(.*))?$", RegexOptions.Singleline);
                        n.Body.Add(new Node { Kind = "set", Var = m.Groups[1].Value, Text = m.Groups[3].Success ? m.Groups[3].Value : "NULL" });
                    }
                    return n;
                }
                if ((w == "CREATE" || w == "ALTER") && Regex.IsMatch(Up(1), "^(PROC|PROCEDURE|VIEW|FUNCTION|TRIGGER)$"))
                {
                    var n = new Node { Kind = "sql", Text = Slice(i, t.Count) };
                    i = t.Count;
                    return n;
                }
                if (w == "EXEC" || w == "EXECUTE") return new Node { Kind = "exec", Text = Expr(1, w) };
                return new Node { Kind = "sql", Text = Expr(0, w) };
            }

            /// <summary>Tokens from i+skip up to the end of the statement that starts with 'first'.</summary>
            string Expr(int skip, string first)
            {
                i += skip;
                int a = i, depth = 0, cases = 0;
                bool sawSet = false, sawValues = false;
                for (; i < t.Count; i++)
                {
                    string w = Up(0), prev = i > a ? t[i - 1].Value.ToUpperInvariant() : "";
                    if (w == "(") depth++;
                    else if (w == ")") depth--;
                    else if (depth > 0) continue;
                    else if (w == "CASE") cases++;
                    else if (w == "END" && cases > 0) cases--;
                    else if (w == ";") break;
                    else if (w == "VALUES") sawValues = true;
                    else if (cases == 0 && i > a && Array.IndexOf(Starters, w) >= 0)
                    {
                        if (w == "SELECT" && (Regex.IsMatch(prev, "^(UNION|ALL|EXCEPT|INTERSECT)$") || first == "INSERT" && !sawValues)) continue;
                        if (w == "SET" && first == "UPDATE" && !sawSet) { sawSet = true; continue; }
                        if ((w == "DELETE" || w == "UPDATE") && prev == "ON") continue;
                        if ((w == "ALTER" || w == "DROP") && first == "ALTER") continue;
                        break;
                    }
                }
                return Slice(a, i);
            }
        }

        internal static List<string> Split(string list)
        {
            var r = new List<string>();
            int depth = 0, a = 0;
            for (int k = 0; k < list.Length; k++)
            {
                if (list[k] == '(') depth++;
                else if (list[k] == ')') depth--;
                else if (list[k] == ',' && depth == 0) { r.Add(list.Substring(a, k - a)); a = k + 1; }
            }
            if (list.Trim().Length > 0) r.Add(list.Substring(a));
            return r;
        }

        /// <summary>What one T-SQL batch (or procedure call) gives back.</summary>
        internal sealed class Outcome
        {
            public List<DataTable> Tables = new List<DataTable>();
            public int Affected = -1;
            public object Return;
            public Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            internal bool NoCount, Returned;
            internal int RowCount;
            internal StandInConnection Conn;
            internal List<string> Lits;
        }

        /// <summary>The one plain SQL statement a batch is, or null when it needs the interpreter.</summary>
        internal static string Single(string sql)
        {
            var lits = new List<string>();
            var nodes = new Parser(Mask(sql, lits)).List(() => false);
            if (nodes.Count != 1 || nodes[0].Kind != "sql") return null;
            string text = Unmask(nodes[0].Text, lits);
            return Regex.IsMatch(text, @"^\s*((CREATE|DROP|ALTER|BACKUP|RESTORE|USE)\s+(DATABASE|PROC|PROCEDURE|LOG)?\b|USE\b|DBCC\b|PRINT\b)", I) ? null : text;
        }

        internal static void RunBatch(string sql, Outcome o)
        {
            var lits = new List<string>();
            var nodes = new Parser(Mask(sql, lits)).List(() => false);
            var keep = o.Lits;
            o.Lits = lits;
            try { foreach (var n in nodes) Exec(n, o); }
            finally { o.Lits = keep; }
        }

        static void Exec(Node n, Outcome o)
        {
            if (n == null || o.Returned) return;
            string text = n.Text == null ? null : Unmask(n.Text, o.Lits).Trim();
            switch (n.Kind)
            {
                case "block": foreach (var c in n.Body) Exec(c, o); break;
                case "try":
                    try { foreach (var c in n.Body) Exec(c, o); }
                    catch (Exception e) when (e is SqliteException || e is DbException) { Exec(n.A, o); }
                    break;
                case "if":
                    if (Convert.ToInt64(Eval("CASE WHEN " + text + " THEN 1 ELSE 0 END", o) ?? 0L) != 0) Exec(n.A, o); else Exec(n.B, o);
                    break;
                case "set": o.Vars[n.Var.Substring(1)] = Eval(text, o); break;
                case "option":
                    var m = Regex.Match(text, @"^NOCOUNT\s+(ON|OFF)", I);
                    if (m.Success) o.NoCount = m.Groups[1].Value.ToUpper() == "ON";
                    break;
                case "return": o.Return = text.Length == 0 ? 0 : Eval(text, o); o.Returned = true; break;
                case "exec": ExecCall(text, o); break;
                default: Statement(text, o); break;
            }
        }

        static SqliteCommand Command(string translated, Outcome o, SqliteConnection db = null)
        {
            db = db ?? o.Conn.Db;
            if (Regex.IsMatch(translated, @"\bsysdatabases\b", I)) RefreshDatabases(db);
            string masked = Mask(translated, new List<string>());
            if (Regex.IsMatch(masked, @"\bmsdb\s*\.", I)) Msdb(db);
            var cmd = new SqliteCommand(translated, db);
            foreach (var name in Regex.Matches(masked, @"(?<![@\w])@(\w+)").Cast<Match>().Select(x => x.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase))
                cmd.Parameters.Add(new SqliteParameter("@" + name, name == "__rowcount" ? o.RowCount : o.Vars.TryGetValue(name, out var v) ? ToDb(v, false) : DBNull.Value));
            return cmd;
        }

        internal static SqliteCommand Prepare(string text, Outcome o, SqliteConnection db = null) => Command(Translate(text, false, false, out _), o, db);

        static object Eval(string expr, Outcome o)
        {
            using (var cmd = Command("SELECT " + Translate(expr, false, false, out _), o))
            {
                var v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        static void ExecCall(string text, Outcome o)
        {
            var m = Regex.Match(text, @"^(\S+)\s*(.*)$", RegexOptions.Singleline);
            string name = m.Groups[1].Value, rest = m.Groups[2].Value;
            if (text.StartsWith("("))
            {
                RunBatch(Convert.ToString(Eval(text, o)), o);
                return;
            }
            name = DbName(Regex.Replace(name, @"^(\[?dbo\]?\.)", "", I));
            var args = Split(rest).Select(a => a.Trim()).ToList();
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) { RunBatch(Convert.ToString(Eval(args[0], o)), o); return; }
            // An sp_ name with no saved procedure of its own is skipped with no effect, result or
            // error, where SQL Server runs its system procedures and returns their results or
            // errors; sp_executesql is the only system procedure run here.
            if (name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) && Proc(o.Conn.Db, name) == null) return;   // server settings: nothing to set on a file
            var given = args.Select(a => Regex.Match(a, @"^(?:(@\w+)\s*=\s*)?(.*)$", RegexOptions.Singleline))
                .Select(a => new KeyValuePair<string, object>(a.Groups[1].Success ? a.Groups[1].Value : null, Eval(a.Groups[2].Value, o))).ToList();
            var r = Call(name, given, o.Conn);
            o.Tables.AddRange(r.Tables);
            if (r.Affected >= 0) o.Affected = Math.Max(o.Affected, 0) + r.Affected;
        }

        internal static string Proc(SqliteConnection c, string name)
        {
            using (var cmd = new SqliteCommand("SELECT body FROM __procs WHERE name = @n", c))
            {
                cmd.Parameters.Add(new SqliteParameter("@n", name));
                return cmd.ExecuteScalar() as string;
            }
        }

        internal sealed class ProcParam { public string Name, Type, Default; public bool Out, HasDefault; }

        /// <summary>An argument as the procedure declares it: T-SQL converts it to the parameter's type.</summary>
        static object Coerce(object v, string type)
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture);
            // Text that does not parse as the declared number or date type is passed on unchanged,
            // where SQL Server fails the call with a conversion error; decimal, numeric and money
            // arguments become double here, not exact decimals.
            switch (v == null || v is DBNull ? "" : type.ToLowerInvariant())
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "bit":
                    if (v is bool || bool.TryParse(s, out _)) return Convert.ToBoolean(v) ? 1L : 0L;
                    return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : v;
                case "float": case "real": case "decimal": case "numeric": case "money":
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : v;
                case "datetime": case "date": case "smalldatetime": case "datetime2": return ParseDate(v) ?? v;
                default: return v;
            }
        }

        /// <summary>Parameters and body of CREATE PROC name [(] @a type [= default] [OUT], ... [)] AS body.</summary>
        static List<ProcParam> ProcParts(string def, out string body)
        {
            var lits = new List<string>();
            string s = Mask(def, lits);
            var m = Regex.Match(s, @"^\s*(CREATE|ALTER)\s+PROC(EDURE)?\s+(\[[^\]]*\]|[\w.]+)(\s*\.\s*(\[[^\]]*\]|\w+))?(.*?)\bAS\b(.*)$", I | RegexOptions.Singleline);
            body = Unmask(m.Groups[7].Value, lits);
            string head = m.Groups[6].Value.Trim();
            if (head.StartsWith("(") && head.EndsWith(")")) head = head.Substring(1, head.Length - 2);
            return Split(head).Select(p => Regex.Match(Unmask(p, lits).Trim(), @"^(@\w+)\s+(?:AS\s+)?(\w+).*?(=\s*(.*?))?\s*(\bOUT(PUT)?)?\s*$", I | RegexOptions.Singleline))
                .Select(x => new ProcParam { Name = x.Groups[1].Value, Type = x.Groups[2].Value, HasDefault = x.Groups[3].Success, Default = x.Groups[4].Value, Out = x.Groups[5].Success }).ToList();
        }

        internal static string ProcName(string s) => DbName(Regex.Replace(s.Trim(), @"^\[?dbo\]?\s*\.\s*", "", I));

        /// <summary>Runs stored procedure 'name' with the given (name or position, value) arguments.</summary>
        internal static Outcome Call(string name, List<KeyValuePair<string, object>> args, StandInConnection conn)
        {
            name = ProcName(name);
            string def = Proc(conn.Db, name);
            if (def == null) throw conn.Error("Could not find stored procedure '" + name + "'.", 2812);
            var ps = ProcParts(def, out string body);
            var o = new Outcome { Conn = conn };
            for (int k = 0; k < ps.Count; k++)
            {
                var p = ps[k];
                int at = args.FindIndex(a => string.Equals(a.Key?.TrimStart('@'), p.Name.Substring(1), StringComparison.OrdinalIgnoreCase));
                if (at < 0 && k < args.Count && args[k].Key == null) at = k;
                if (at >= 0) o.Vars[p.Name.Substring(1)] = Coerce(args[at].Value, p.Type);
                else if (p.HasDefault) o.Vars[p.Name.Substring(1)] = Eval(p.Default, o);
                else if (!p.Out) throw conn.Error("Procedure or function '" + name + "' expects parameter '" + p.Name + "', which was not supplied.", 201);
                else o.Vars[p.Name.Substring(1)] = null;
            }
            RunBatch(body, o);
            if (o.Return == null) o.Return = 0;
            return o;
        }

        /// <summary>One statement: the server-level ones work on the database files, the rest go to SQLite.</summary>
        static void Statement(string text, Outcome o)
        {
            Match m;
            var conn = o.Conn;
            if ((m = Regex.Match(text, @"^USE\s+(.+)$", I)).Success) { conn.ChangeDatabase(DbName(m.Groups[1].Value)); return; }
            if ((m = Regex.Match(text, @"^CREATE\s+DATABASE\s+(\S+)", I)).Success)
            {
                string f = DbFile(m.Groups[1].Value);
                if (File.Exists(f)) throw conn.Error("Database '" + DbName(m.Groups[1].Value) + "' already exists. Choose a different database name.", 1801);
                Open(f, true).Dispose();
                return;
            }
            if ((m = Regex.Match(text, @"^DROP\s+DATABASE\s+(.+)$", I)).Success)
            {
                string f = DbFile(m.Groups[1].Value);
                if (!File.Exists(f)) throw conn.Error("Cannot drop the database '" + DbName(m.Groups[1].Value) + "', because it does not exist or you do not have permission.", 3701);
                if (string.Equals(f, conn.DbFile)) throw conn.Error("Cannot drop database \"" + DbName(m.Groups[1].Value) + "\" because it is currently in use.", 3702);
                SqliteConnection.ClearAllPools();
                foreach (var x in new[] { f, f + "-wal", f + "-shm" }) File.Delete(x);
                return;
            }
            // PRINT also delivers no message here, where SQL Server passes its text to the client
            // as an informational message; ALTER DATABASE and each DBCC command other than
            // CHECKIDENT likewise change and report nothing.
            if (Regex.IsMatch(text, @"^(ALTER\s+DATABASE|PRINT|DBCC\s+(?!CHECKIDENT))\b", I)) return;   // database options: nothing to set on a file
            if ((m = Regex.Match(text, @"^(BACKUP\s+(DATABASE|LOG)\s+(\S+)\s+TO|RESTORE\s+(DATABASE\s+(\S+)|VERIFYONLY|HEADERONLY)\s+FROM)\s+DISK\s*=\s*(N?'(?:[^']|'')*'|@\w+)", I)).Success)
            {
                string disk = LocalPath(Convert.ToString(Eval(m.Groups[6].Value, o)));
                if (m.Groups[3].Success)
                {
                    string f = DbFile(m.Groups[3].Value), name = Path.GetFileNameWithoutExtension(f);
                    if (!File.Exists(f)) throw conn.Error("Database '" + DbName(m.Groups[3].Value) + "' does not exist. Make sure that the name is entered correctly.", 911);
                    // D full, I differential, L log; a differential and a log backup rest on the last full (its checkpoint LSN)
                    string type = m.Groups[2].Value.ToUpper() == "LOG" ? "L" : Regex.IsMatch(text.Substring(m.Length), @"\bDIFFERENTIAL\b", I) ? "I" : "D";
                    Msdb(conn.Db);
                    object full;
                    using (var cmd = new SqliteCommand("SELECT checkpoint_lsn FROM msdb.backupset WHERE database_name = @n AND type = 'D' ORDER BY rowid DESC LIMIT 1", conn.Db))
                    {
                        cmd.Parameters.Add(new SqliteParameter("@n", name));
                        full = cmd.ExecuteScalar();
                    }
                    if (full == null && type == "I") throw conn.Error("Cannot perform a differential backup for database \"" + name + "\", because a current database backup does not exist.", 3035);
                    if (full == null && type == "L") throw conn.Error("BACKUP LOG cannot be performed because there is no current database backup.", 4214);
                    File.Delete(disk);
                    using (var src = f == conn.DbFile ? null : Open(f, false))
                    using (var cmd = new SqliteCommand("VACUUM INTO @disk", src ?? conn.Db))
                    {
                        cmd.Parameters.Add(new SqliteParameter("@disk", disk));
                        cmd.ExecuteNonQuery();
                    }
                    // the history row: each backup takes a checkpoint at a log sequence number past the database's last
                    using (var cmd = new SqliteCommand("INSERT INTO msdb.backupset SELECT @n, @t, COALESCE(MAX(checkpoint_lsn), 0) + 1, @full, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'), @disk FROM msdb.backupset WHERE database_name = @n", conn.Db))
                    {
                        cmd.Parameters.Add(new SqliteParameter("@n", name)); cmd.Parameters.Add(new SqliteParameter("@t", type)); cmd.Parameters.Add(new SqliteParameter("@disk", disk));
                        cmd.Parameters.Add(new SqliteParameter("@full", full ?? DBNull.Value));
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    if (!File.Exists(disk)) throw conn.Error("Cannot open backup device '" + disk + "'. Operating system error 2(The system cannot find the file specified.).", 3201);
                    if (!m.Groups[5].Success)
                    {
                        // the file's header (the LSNs its callers read): the history row of the BACKUP that wrote it, while the file is still a database copy
                        var head = new DataTable();
                        Msdb(conn.Db);
                        // The header table has only the CheckpointLSN and DatabaseBackupLSN
                        // columns, taken from this engine's own backup history rather than from
                        // the file, where SQL Server's RESTORE HEADERONLY reads a long row of
                        // media and backup set columns out of the backup itself.
                        using (var cmd = new SqliteCommand("SELECT checkpoint_lsn AS CheckpointLSN, database_backup_lsn AS DatabaseBackupLSN FROM msdb.backupset WHERE physical_device_name = @disk ORDER BY rowid DESC LIMIT 1", conn.Db))
                        {
                            cmd.Parameters.Add(new SqliteParameter("@disk", disk));
                            using (var r = cmd.ExecuteReader()) head.Load(r);
                        }
                        try
                        {
                            using (var b = new SqliteConnection("Data Source=" + disk + ";Read Only=True"))
                            using (var cmd = new SqliteCommand("PRAGMA quick_check", b))
                            {
                                lock (typeof(SqliteFunction)) b.Open();
                                if ((string)cmd.ExecuteScalar() != "ok") head.Clear();
                            }
                        }
                        catch (SqliteException) { head.Clear(); }
                        if (head.Rows.Count == 0) throw conn.Error("The media family on device '" + disk + "' is incorrectly formed. SQL Server cannot process this media family.", 3241);
                        if (m.Groups[4].Value.ToUpper() == "HEADERONLY") o.Tables.Add(head);
                        return;
                    }
                    SqliteConnection.ClearAllPools();
                    string f = DbFile(m.Groups[5].Value);
                    foreach (var x in new[] { f + "-wal", f + "-shm" }) File.Delete(x);
                    File.Copy(disk, f, true);
                }
                return;
            }
            if ((m = Regex.Match(text, @"^(CREATE|ALTER)\s+PROC(EDURE)?\s+((\[?dbo\]?\s*\.\s*)?(\[[^\]]*\]|\w+))", I)).Success)
            {
                string name = ProcName(m.Groups[3].Value);
                if (m.Groups[1].Value.ToUpper() == "CREATE" && Proc(conn.Db, name) != null) throw conn.Error("There is already an object named '" + name + "' in the database.", 2714);
                using (var cmd = new SqliteCommand("INSERT OR REPLACE INTO __procs(name, body) VALUES (@n, @b)", conn.Db))
                {
                    cmd.Parameters.Add(new SqliteParameter("@n", name)); cmd.Parameters.Add(new SqliteParameter("@b", text));
                    cmd.ExecuteNonQuery();
                }
                return;
            }
            if ((m = Regex.Match(text, @"^DROP\s+PROC(EDURE)?\s+(.+)$", I)).Success)
            {
                string name = ProcName(m.Groups[2].Value);
                using (var cmd = new SqliteCommand("DELETE FROM __procs WHERE name = @n", conn.Db))
                {
                    cmd.Parameters.Add(new SqliteParameter("@n", name));
                    if (cmd.ExecuteNonQuery() == 0) throw conn.Error("Cannot drop the procedure '" + name + "', because it does not exist or you do not have permission.", 3701);
                }
                return;
            }
            var lits = new List<string>();
            string masked = Mask(text, lits);
            if ((m = Regex.Match(masked, @"^SELECT\s+@\w+\s*=", I)).Success)
            {
                var from = Regex.Match(masked, @"\bFROM\b", I);
                string list = from.Success ? masked.Substring(6, from.Index - 6) : masked.Substring(6), tail = from.Success ? masked.Substring(from.Index) : "";
                var sets = Split(list).Select(x => Regex.Match(x, @"^\s*@(\w+)\s*=(.*)$", RegexOptions.Singleline)).ToList();
                var table = Query("SELECT " + string.Join(", ", sets.Select(x => x.Groups[2].Value)) + " " + tail, lits, o);
                foreach (DataRow row in table.Rows)
                    for (int k = 0; k < sets.Count; k++) o.Vars[sets[k].Groups[1].Value] = row[k] is DBNull ? null : row[k];
                o.RowCount = table.Rows.Count;
                return;
            }
            if (Regex.IsMatch(masked, @"^(SELECT|WITH)\b", I))
            {
                var table = Query(masked, lits, o);
                o.Tables.Add(table);
                o.RowCount = table.Rows.Count;
                return;
            }
            using (var cmd = Prepare(text, o))
            {
                int n = cmd.ExecuteNonQuery();
                if (Regex.IsMatch(masked, @"^(CREATE|DROP|ALTER)\b", I)) n = 0;
                o.RowCount = n;
                if (!o.NoCount && !Regex.IsMatch(masked, @"^(CREATE|DROP|ALTER)\b", I)) o.Affected = Math.Max(o.Affected, 0) + n;
            }
            if ((m = Regex.Match(masked, @"^CREATE\s+TABLE\s+(\[?dbo\]?\s*\.\s*)?\[?(\w+)\]?\s*\(", I)).Success) DateColumns(conn.Db, m.Groups[2].Value, masked);
        }

        /// <summary>SQL Server keeps the text written into a datetime column as a date: the table's datetime columns get the
        /// JETDATE triggers that the Jet catalog's date columns have (rClient's DBModule).</summary>
        static void DateColumns(SqliteConnection db, string table, string masked)
        {
            var cols = Regex.Matches(masked, @"[(,]\s*\[?(\w+)\]?\s+\[?(datetime|datetime2|smalldatetime|date)\]?(?![\w(])", I).Cast<Match>().Select(c => "[" + c.Groups[1].Value + "]").ToList();
            if (cols.Count == 0) return;
            string set = "UPDATE [" + table + "] SET " + string.Join(", ", cols.Select(c => c + " = JETDATE(" + c + ")")) + " WHERE rowid = NEW.rowid; END";
            Run(db, "CREATE TRIGGER [" + table + "_insert_dates] AFTER INSERT ON [" + table + "] BEGIN " + set + "; " +
                "CREATE TRIGGER [" + table + "_update_dates] AFTER UPDATE OF " + string.Join(", ", cols) + " ON [" + table + "] BEGIN " + set);
        }

        /// <summary>Jet names a saved query's column after the column it selects, where SQLite names a column that a parenthesized
        /// join holds twice "name:1": such a view is made again with Jet's names.</summary>
        internal static void JetViewNames(SqliteConnection db, string sql)
        {
            var m = Regex.Match(sql, @"^\s*CREATE\s+VIEW\s+(\[[^\]]*\]|\w+)\s+AS\b(.*)$", I | RegexOptions.Singleline);
            if (!m.Success) return;
            var cols = new List<string>();
            try
            {
                using (var cmd = new SqliteCommand("PRAGMA table_info(" + m.Groups[1].Value + ")", db))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) cols.Add(r.GetString(1));
            }
            catch (SqliteException) { return; }   // a saved query over what is not there yet stays as saved, as Jet keeps it
            var names = cols.Select(c => Regex.Replace(c, @":\d+$", "")).ToList();
            if (names.SequenceEqual(cols) || names.Distinct(StringComparer.OrdinalIgnoreCase).Count() < names.Count) return;
            Run(db, "DROP VIEW " + m.Groups[1].Value + "; CREATE VIEW " + m.Groups[1].Value + "(" + string.Join(", ", names.Select(c => "[" + c + "]")) + ") AS" + m.Groups[2].Value);
        }

        static DataTable Query(string masked, List<string> lits, Outcome o)
        {
            using (var cmd = Prepare(Unmask(masked, lits), o))
            using (var r = new StandInReader(cmd.ExecuteReader(), null, null, -1))
            {
                var table = new DataTable();
                table.Load(r);
                return table;
            }
        }
    }

    // ---- SQL functions that Jet and T-SQL have and SQLite lacks ---------------------------------------------------

    [SqliteFunction(Name = "__isnull", Arguments = -1, FuncType = FunctionType.Scalar)]
    sealed class FnIsNull : SqliteFunction
    {
        /// <summary>
        /// The two-argument form returns the replacement as given, where T-SQL's ISNULL converts it
        /// to the type of the first argument: with a varchar(2) column that is null, ISNULL(col,
        /// 'abc') gives 'ab' on SQL Server and 'abc' here.
        /// </summary>
        public override object Invoke(object[] a) => a.Length == 1 ? (a[0] == null || a[0] is DBNull ? -1 : 0) : (a[0] == null || a[0] is DBNull ? a[1] : a[0]);
    }

    [SqliteFunction(Name = "__right", Arguments = 2, FuncType = FunctionType.Scalar)]
    sealed class FnRight : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[0] is DBNull) return null;
            string s = Convert.ToString(a[0], CultureInfo.InvariantCulture);
            // A negative length gives an empty string here, where SQL Server's RIGHT raises an
            // invalid length error; a length past the end gives the whole text in both.
            return s.Substring(Math.Max(0, s.Length - Math.Max(0, Convert.ToInt32(a[1]))));
        }
    }

    [SqliteFunction(Name = "FIRST", Arguments = 1, FuncType = FunctionType.Aggregate)]
    sealed class FnFirst : SqliteFunction
    {
        public override void Step(object[] a, int n, ref object ctx) { if (n == 1) ctx = a[0]; }
        public override object Final(object ctx) => ctx;
    }

    [SqliteFunction(Name = "LAST", Arguments = 1, FuncType = FunctionType.Aggregate)]
    sealed class FnLast : SqliteFunction
    {
        public override void Step(object[] a, int n, ref object ctx) { ctx = a[0]; }
        public override object Final(object ctx) => ctx;
    }

    [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
    sealed class FnDateDiff : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            // The date part in a[0] is never read, so DATEDIFF(month, ...) or DATEDIFF(year, ...)
            // also counts days between the two dates' midnights, where SQL Server and Jet count
            // the boundaries of the part they are given.
            DateTime? x = Engine.ParseDate(a[1]), y = Engine.ParseDate(a[2]);
            if (x == null || y == null) return null;
            return (long)(y.Value.Date - x.Value.Date).TotalDays;   // the code asks only for days (DAY, "d")
        }
    }

    /// <summary>
    /// Only the two-argument form is registered, so a call with a start position fails here though
    /// SQL Server accepts it; the search also ignores case whatever the column's collation.
    /// </summary>
    [SqliteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    sealed class FnCharIndex : SqliteFunction
    {
        public override object Invoke(object[] a) => a[0] is DBNull || a[1] is DBNull ? null
            : (object)(long)(Convert.ToString(a[1]).IndexOf(Convert.ToString(a[0]), StringComparison.OrdinalIgnoreCase) + 1);
    }

    [SqliteFunction(Name = "REVERSE", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class FnReverse : SqliteFunction
    {
        public override object Invoke(object[] a) => a[0] is DBNull ? null : new string(Convert.ToString(a[0]).Reverse().ToArray());
    }

    [SqliteFunction(Name = "DATEVALUE", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class FnDateValue : SqliteFunction
    {
        /// <summary>
        /// The result is text in DateFormat at midnight rather than a date value, and text that
        /// does not parse gives null, where Jet's DateValue reports an error.
        /// </summary>
        public override object Invoke(object[] a) => Engine.ParseDate(a[0])?.Date.ToString(Engine.DateFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>JETDATE(text): the date or time text that a Jet date column is given, as Jet stores it (in the catalog's date format); the catalog's triggers call it.</summary>
    [SqliteFunction(Name = "JETDATE", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class FnJetDate : SqliteFunction
    {
        public override object Invoke(object[] a) => a[0] is string && Engine.ParseDate(a[0]) is DateTime d ? d.ToString(Engine.DateFormat, CultureInfo.InvariantCulture) : a[0];
    }

    [SqliteFunction(Name = "CLNG", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class FnCLng : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            string s = Convert.ToString(a[0], CultureInfo.InvariantCulture);
            // No check against the 32-bit Long range is made, so larger values come back as 64-bit
            // numbers, where Jet's CLng gives an overflow error.
            return s.StartsWith("&H", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt64(s.Substring(2), 16) : (long)Math.Round(Convert.ToDouble(s, CultureInfo.InvariantCulture));
        }
    }

    [SqliteFunction(Name = "SERVERPROPERTY", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class FnServerProperty : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            // ProductVersion reports the SQLite library's version, ProductLevel an empty string
            // and Edition the text SQLite, where SQL Server gives its own version, a level such as
            // RTM and its edition name; any other property, such as ServerName or MachineName,
            // gives null here though SQL Server answers it.
            switch (Convert.ToString(a[0]).ToLowerInvariant())
            {
                case "productversion": return SqliteConnection.SQLiteVersion;
                case "productlevel": return "";
                case "edition": return "SQLite";
                default: return null;
            }
        }
    }
}
