// Stand-in for Jet and SQL Server: the connection, command, parameter, reader and transaction bases that the
// System.Data.OleDb and System.Data.SqlClient stand-ins share. They hand on to Mono.Data.Sqlite (see Core.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DataStandIn
{
    public abstract class StandInConnection : DbConnection
    {
        string cs = "", database = "", source = "";
        internal SqliteConnection Db;
        internal bool Jet;
        internal string DbFile;
        internal StandInTransaction Tx;
        internal readonly List<StandInReader> Readers = new List<StandInReader>();

        protected StandInConnection() { GC.SuppressFinalize(this); }

        internal abstract Exception Error(string message, int number);
        internal abstract StandInTransaction NewTransaction(SqliteTransaction t, IsolationLevel level);

        /// <summary>Reads the connection string: Jet file, or the server and database of a T-SQL connection.</summary>
        internal abstract void Parse(DbConnectionStringBuilder b, out bool jet, out string file, out string server, out string db);

        public override string ConnectionString
        {
            get => cs;
            set
            {
                if (Db != null) throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                cs = value ?? "";
            }
        }
        public override string Database => database;
        public override string DataSource => source;
        public override string ServerVersion => SqliteConnection.SQLiteVersion;
        public override ConnectionState State => Db == null ? ConnectionState.Closed : ConnectionState.Open;

        public override void Open()
        {
            if (Db != null) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            Parse(new DbConnectionStringBuilder { ConnectionString = cs }, out Jet, out string file, out source, out string db);
            if (Jet)
            {
                file = Engine.LocalPath(file ?? "");
                if (!File.Exists(file)) throw Error("Could not find file '" + file + "'.", 0);
                database = file;
                Db = Engine.Open(file, false);
                DbFile = file;
            }
            else OpenDatabase(string.IsNullOrEmpty(db) ? "master" : db);
        }

        void OpenDatabase(string db)
        {
            string file = Engine.DbFile(db);
            if (!File.Exists(file) && !Engine.DbName(db).Equals("master", StringComparison.OrdinalIgnoreCase))
                throw Error("Cannot open database \"" + Engine.DbName(db) + "\" requested by the login. The login failed.", 4060);
            Db = Engine.Open(file, true);
            database = Engine.DbName(db);
            DbFile = file;
        }

        public override void ChangeDatabase(string databaseName)
        {
            if (Db == null) throw new InvalidOperationException("Invalid operation. The connection is closed.");
            if (Jet) throw new NotSupportedException("A Jet database has no other databases.");
            var old = Db;
            OpenDatabase(databaseName);
            old.Dispose();
        }

        public override void Close()
        {
            StandInReader[] open;
            lock (Readers) open = Readers.ToArray();
            foreach (var r in open) r.Close();
            Db?.Dispose();
            Db = null;
            Tx = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Db == null) throw new InvalidOperationException("BeginTransaction requires an open and available Connection. The connection's current state is closed.");
            return NewTransaction(Db.BeginTransaction(), isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
        }

        /// <summary>"Catalogs" lists the databases of the server.</summary>
        public override DataTable GetSchema(string collectionName)
        {
            if (Jet || !string.Equals(collectionName, "Catalogs", StringComparison.OrdinalIgnoreCase)) return base.GetSchema(collectionName);
            var t = new DataTable(collectionName);
            t.Columns.Add("CATALOG_NAME");
            t.Columns.Add("DESCRIPTION");
            foreach (var d in Engine.Databases()) t.Rows.Add(d, DBNull.Value);
            return t;
        }
    }

    public class StandInTransaction : DbTransaction
    {
        readonly SqliteTransaction t;
        readonly StandInConnection c;
        readonly IsolationLevel level;
        internal StandInTransaction(StandInConnection c, SqliteTransaction t, IsolationLevel level) { this.c = c; this.t = t; this.level = level; c.Tx = this; }
        public override IsolationLevel IsolationLevel => level;
        protected override DbConnection DbConnection => c;
        public override void Commit() { t.Commit(); End(); }
        public override void Rollback() { t.Rollback(); End(); }
        protected override void Dispose(bool disposing) { if (disposing) { t.Dispose(); End(); } base.Dispose(disposing); }
        void End() { if (c.Tx == this) c.Tx = null; }
    }

    public abstract class StandInParameter : DbParameter
    {
        string name = "", column = "";
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get => name; set => name = value ?? ""; }
        public override int Size { get; set; }
        public override string SourceColumn { get => column; set => column = value ?? ""; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() { }
        internal string Key => name.TrimStart('@');
    }

    public abstract class StandInParameterCollection : DbParameterCollection
    {
        internal readonly List<StandInParameter> List = new List<StandInParameter>();
        internal abstract StandInParameter Check(object value);
        public override int Count => List.Count;
        public override object SyncRoot => List;
        public override int Add(object value) { List.Add(Check(value)); return List.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => List.Clear();
        public override bool Contains(object value) => value is StandInParameter p && List.Contains(p);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)List).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => List.GetEnumerator();
        public override int IndexOf(object value) => value is StandInParameter p ? List.IndexOf(p) : -1;
        public override int IndexOf(string parameterName) => List.FindIndex(p => string.Equals(p.Key, (parameterName ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => List.Insert(index, Check(value));
        public override void Remove(object value) => List.Remove(Check(value));
        public override void RemoveAt(int index) => List.RemoveAt(index);
        public override void RemoveAt(string parameterName) => List.RemoveAt(Index(parameterName));
        protected override DbParameter GetParameter(int index) => List[index];
        protected override DbParameter GetParameter(string parameterName) => List[Index(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => List[index] = Check(value);
        protected override void SetParameter(string parameterName, DbParameter value) => List[Index(parameterName)] = Check(value);
        int Index(string name)
        {
            int k = IndexOf(name);
            if (k < 0) throw new IndexOutOfRangeException("A parameter with ParameterName '" + name + "' is not contained by this parameter collection.");
            return k;
        }
    }

    public abstract class StandInCommand : DbCommand
    {
        string text = "";
        internal StandInConnection Conn;
        DbTransaction tx;

        protected StandInCommand() { GC.SuppressFinalize(this); }

        internal abstract StandInParameterCollection Params { get; }
        /// <summary>OleDb binds ? markers by position; SqlClient binds @names.</summary>
        internal abstract bool Positional { get; }

        public override string CommandText { get => text; set => text = value ?? ""; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get => Conn; set => Conn = (StandInConnection)value; }
        protected override DbParameterCollection DbParameterCollection => Params;
        protected override DbTransaction DbTransaction { get => tx; set => tx = value; }
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            using (var r = Run(CommandBehavior.Default, false, false)) return r.RecordsAffected;
        }

        public override object ExecuteScalar()
        {
            using (var r = Run(CommandBehavior.Default, true, false))
            {
                if (!r.Read() || r.FieldCount == 0) return null;
                var v = r.GetValue(0);
                return v is long l && l >= int.MinValue && l <= int.MaxValue && r.GetDataTypeName(0) == "" ? (object)(int)l : v;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run(behavior, true, true);

        /// <summary>Runs the command; a reader handed to the caller reads on a connection of its own (outside a transaction),
        /// so that, as with Jet, this connection can go on writing and changing the schema while the reader is open.</summary>
        internal StandInReader Run(CommandBehavior behavior, bool rows, bool handed)
        {
            string verb = rows ? "ExecuteReader" : "ExecuteNonQuery";
            if (Conn == null) throw new InvalidOperationException(verb + ": Connection property has not been initialized.");
            if (Conn.Db == null) throw new InvalidOperationException(verb + " requires an open and available Connection. The connection's current state is closed.");
            var close = (behavior & CommandBehavior.CloseConnection) != 0 ? Conn : null;
            var ps = Params.List;
            try
            {
                if (Conn.Jet)
                {
                    string sql = Engine.Translate(text, true, true, out int n);
                    if (n > ps.Count) throw Conn.Error("No value given for one or more required parameters.", 0);
                    var cmd = new SqliteCommand(sql, rows && !sql.Contains("last_insert_rowid") ? ReaderDb(handed) : Conn.Db);
                    for (int k = 0; k < n; k++) cmd.Parameters.Add(new SqliteParameter("@__p" + k, Engine.ToDb(ps[k].Value, true)));
                    if (rows) return Reader(cmd, behavior, close, true);
                    using (cmd)
                    {
                        int count = cmd.ExecuteNonQuery();
                        Engine.JetViewNames(Conn.Db, sql);
                        return new StandInReader(null, null, close, Regex.IsMatch(sql, @"^\s*(CREATE|DROP|ALTER)\b", RegexOptions.IgnoreCase) ? 0 : count);
                    }
                }
                var o = new Engine.Outcome { Conn = Conn };
                string batch = text;
                if (Positional)
                {
                    var lits = new List<string>();
                    int n = 0;
                    batch = Engine.Unmask(Regex.Replace(Engine.Mask(text, lits), @"\?", m => "@__p" + n++), lits);
                }
                for (int k = 0; k < ps.Count; k++)
                    if (ps[k].Direction != ParameterDirection.ReturnValue) o.Vars[Positional ? "__p" + k : ps[k].Key] = Value(ps[k]);
                if (CommandType == CommandType.StoredProcedure)
                    o = Engine.Call(text, ps.Where(p => p.Direction != ParameterDirection.ReturnValue)
                        .Select(p => new KeyValuePair<string, object>(Positional ? null : p.Key, Value(p))).ToList(), Conn);
                else
                {
                    string single = rows ? Engine.Single(batch) : null;
                    if (single != null && Regex.IsMatch(single, @"^\s*SELECT\b(?!\s+@\w+\s*=)", RegexOptions.IgnoreCase))
                    {
                        return Reader(Engine.Prepare(single, o, ReaderDb(handed)), behavior, close, false);
                    }
                    Engine.RunBatch(batch, o);
                }
                foreach (var p in ps)
                    if (p.Direction == ParameterDirection.ReturnValue) p.Value = o.Return ?? DBNull.Value;
                    else if (p.Direction != ParameterDirection.Input) p.Value = o.Vars.TryGetValue(p.Key, out var v) && v != null ? v : DBNull.Value;
                var tables = o.Tables.Count > 0 ? o.Tables.ToArray() : new[] { new DataTable() };
                return new StandInReader(new DataTableReader(tables), null, close, o.Affected, null);
            }
            catch (SqliteException e)
            {
                string m = e.Message.Contains("\n") ? e.Message.Substring(e.Message.IndexOf('\n') + 1).Trim() : e.Message;
                throw Conn.Error(m, m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("FOREIGN KEY") ? 547
                    : m.Contains("UNIQUE") ? 2627 : m.Contains("syntax error") ? 102 : m.Contains("already exists") ? 2714 : 50000);
            }
        }

        internal virtual object Value(StandInParameter p) => p.Value;

        SqliteConnection ReaderDb(bool handed) => handed && Conn.Tx == null ? Engine.Open(Conn.DbFile, !Conn.Jet) : Conn.Db;

        StandInReader Reader(SqliteCommand cmd, CommandBehavior behavior, DbConnection close, bool jet)
        {
            behavior &= ~CommandBehavior.CloseConnection;
            if (cmd.Connection != Conn.Db) behavior |= CommandBehavior.CloseConnection;
            return new StandInReader(cmd.ExecuteReader(behavior), cmd, close, -1, Conn) { Narrow = jet };
        }
    }

    /// <summary>A reader over a SQLite reader or over the tables a T-SQL batch gave back.</summary>
    public class StandInReader : DbDataReader
    {
        DbDataReader r;
        readonly IDisposable owner;
        readonly DbConnection closeConnection;
        readonly int affected;
        bool closed;
        /// <summary>Jet has no 64-bit integers: its counters and counts read as Int32.</summary>
        internal bool Narrow;

        readonly StandInConnection tracked;

        internal StandInReader(DbDataReader inner, IDisposable owner, DbConnection closeConnection, int affected, StandInConnection tracked = null)
        {
            r = inner; this.owner = owner; this.closeConnection = closeConnection; this.affected = affected; this.tracked = tracked;
            if (r == null) Close();
            if (tracked != null) lock (tracked.Readers) tracked.Readers.Add(this);
        }

        public override int Depth => 0;
        public override int FieldCount => closed ? 0 : r.FieldCount;
        public override bool HasRows => !closed && r.HasRows;
        public override bool IsClosed => closed;
        public override int RecordsAffected => affected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override bool Read() => !closed && r.Read();
        public override bool NextResult() => !closed && r.NextResult();
        public override DataTable GetSchemaTable() => r?.GetSchemaTable();
        // SQLite names a view's column "Name:1" where the view has a RIGHT JOIN: the name is the part before the colon
        public override string GetName(int ordinal) => Regex.Replace(r.GetName(ordinal), @":\d+$", "");
        public override int GetOrdinal(string name) { int i = r.GetOrdinal(name); for (int k = 0; i < 0 && k < FieldCount; k++) if (string.Equals(GetName(k), name, StringComparison.OrdinalIgnoreCase)) i = k; return i; }
        public override string GetDataTypeName(int ordinal) => r.GetDataTypeName(ordinal) ?? "";
        public override Type GetFieldType(int ordinal) => Narrow && r.GetFieldType(ordinal) == typeof(long) ? typeof(int) : r.GetFieldType(ordinal);
        public override bool IsDBNull(int ordinal) => r.IsDBNull(ordinal);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override object GetValue(int ordinal)
        {
            try { var v = r.GetValue(ordinal); return Narrow && v is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : v; }
            catch (FormatException) { string s = r.GetString(ordinal); return (object)Engine.ParseDate(s) ?? s; }
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int k = 0; k < n; k++) values[k] = GetValue(k);
            return n;
        }

        object V(int i)
        {
            var v = GetValue(i);
            if (v is DBNull) throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
            return v;
        }

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(V(ordinal), CultureInfo.InvariantCulture);
        public override byte GetByte(int ordinal) => Convert.ToByte(V(ordinal), CultureInfo.InvariantCulture);
        public override char GetChar(int ordinal) => Convert.ToChar(V(ordinal), CultureInfo.InvariantCulture);
        public override DateTime GetDateTime(int ordinal) => V(ordinal) is DateTime d ? d : Engine.ParseDate(V(ordinal)) ?? throw new InvalidCastException();
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(V(ordinal), CultureInfo.InvariantCulture);
        public override double GetDouble(int ordinal) => Convert.ToDouble(V(ordinal), CultureInfo.InvariantCulture);
        public override float GetFloat(int ordinal) => Convert.ToSingle(V(ordinal), CultureInfo.InvariantCulture);
        public override Guid GetGuid(int ordinal) => V(ordinal) is Guid g ? g : Guid.Parse(Convert.ToString(V(ordinal)));
        public override short GetInt16(int ordinal) => Convert.ToInt16(V(ordinal), CultureInfo.InvariantCulture);
        public override int GetInt32(int ordinal) => Convert.ToInt32(V(ordinal), CultureInfo.InvariantCulture);
        public override long GetInt64(int ordinal) => Convert.ToInt64(V(ordinal), CultureInfo.InvariantCulture);
        public override string GetString(int ordinal) => V(ordinal) is string s ? s : Convert.ToString(V(ordinal), CultureInfo.InvariantCulture);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => r.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => r.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override void Close()
        {
            if (closed) return;
            closed = true;
            if (tracked != null) lock (tracked.Readers) tracked.Readers.Remove(this);
            r?.Close();
            owner?.Dispose();
            closeConnection?.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
