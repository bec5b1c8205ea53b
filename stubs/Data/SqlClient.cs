// Stand-in for System.Data.SqlClient and System.Data.Sql (SQL Server): the classes the product uses. A database is
// one SQLite file <name>.mdf in the folder Engine.SqlServerFolder (RB_SQLSERVER_DIR); master lists them. T-SQL
// batches and the stored procedures the product creates run through the interpreter in Core.cs, which hands on to
// Mono.Data.Sqlite.
// Logins: when the data folder holds a file logins.txt (lines "name=password", seeded by the test or the user, as a
// server keeps its SQL logins), a SQL login (User ID/Password) must match a line (name in any case) or Open fails
// with "Login failed for user 'name'." (18456); Windows integrated login (Integrated Security/Trusted_Connection
// true, yes or SSPI) is always let in. With no logins.txt every login is let in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using DataStandIn;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : StandInConnection
    {
        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        internal override Exception Error(string message, int number) => new SqlException(message, number);
        internal override StandInTransaction NewTransaction(SqliteTransaction t, IsolationLevel level) => new SqlTransaction(this, t, level);

        internal override void Parse(DbConnectionStringBuilder b, out bool jet, out string file, out string server, out string db)
        {
            if (b.ContainsKey("Provider")) throw new ArgumentException("Keyword not supported: 'provider'.");
            jet = false;
            file = null;
            server = new[] { "Data Source", "Server", "Address", "Addr", "Network Address" }.Select(k => b.TryGetValue(k, out object v) ? Convert.ToString(v) : null).FirstOrDefault(v => v != null) ?? "";
            db = b.TryGetValue("Initial Catalog", out object d) || b.TryGetValue("Database", out d) ? Convert.ToString(d) : "";
            string Key(params string[] keys) => keys.Select(k => b.TryGetValue(k, out object v) ? Convert.ToString(v) : null).FirstOrDefault(v => v != null) ?? "";
            string logins = IO.Path.Combine(Engine.SqlServerFolder, "logins.txt"), user = Key("User ID", "UID", "User", "User Name"), pwd = Key("Password", "PWD");
            if (IO.File.Exists(logins) && !new[] { "true", "yes", "sspi" }.Contains(Key("Integrated Security", "Trusted_Connection").Trim().ToLowerInvariant())
                && !IO.File.ReadAllLines(logins).Select(l => l.Split(new[] { '=' }, 2)).Any(l => l.Length == 2 && string.Equals(l[0].Trim(), user, StringComparison.OrdinalIgnoreCase) && l[1] == pwd))
                throw Error("Login failed for user '" + user + "'.", 18456);
        }

        public new SqlTransaction BeginTransaction() => (SqlTransaction)base.BeginTransaction();
        public new SqlTransaction BeginTransaction(IsolationLevel iso) => (SqlTransaction)base.BeginTransaction(iso);
        protected override DbCommand CreateDbCommand() => new SqlCommand("", this);
    }

    public sealed class SqlTransaction : StandInTransaction
    {
        internal SqlTransaction(SqlConnection c, SqliteTransaction t, IsolationLevel level) : base(c, t, level) { }
    }

    public sealed class SqlCommand : StandInCommand
    {
        readonly SqlParameterCollection parameters = new SqlParameterCollection();
        public SqlCommand() { }
        public SqlCommand(string cmdText) { CommandText = cmdText; }
        public SqlCommand(string cmdText, SqlConnection connection) { CommandText = cmdText; Conn = connection; }
        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction) : this(cmdText, connection) { Transaction = transaction; }

        internal override StandInParameterCollection Params => parameters;
        internal override bool Positional => false;
        internal override object Value(StandInParameter p) => ((SqlParameter)p).Typed();
        public new SqlConnection Connection { get => (SqlConnection)Conn; set => Conn = value; }
        public new SqlTransaction Transaction { get => (SqlTransaction)base.Transaction; set => base.Transaction = value; }
        public new SqlParameterCollection Parameters => parameters;
        public new SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public new SqlDataReader ExecuteReader(CommandBehavior behavior) => new SqlDataReader(Run(behavior, true, true));
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);
        protected override DbParameter CreateDbParameter() => new SqlParameter();
    }

    public sealed class SqlParameter : StandInParameter
    {
        SqlDbType? type;
        public SqlParameter() { }
        public SqlParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }
        public SqlParameter(string parameterName, SqlDbType dbType) { ParameterName = parameterName; type = dbType; }
        /// <summary>
        /// An unset type reads as NVarChar whatever the Value holds, while SqlClient infers the
        /// SqlDbType from the Value's type (Int for an int, for example).
        /// </summary>
        public SqlDbType SqlDbType { get => type ?? SqlDbType.NVarChar; set => type = value; }

        /// <summary>The value as SQL Server takes it for the declared SqlDbType.</summary>
        internal object Typed()
        {
            var v = Value;
            if (type == null || v == null || v is DBNull) return v;
            switch (type.Value)
            {
                case SqlDbType.Int: case SqlDbType.BigInt: case SqlDbType.SmallInt: case SqlDbType.TinyInt: return Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case SqlDbType.Bit: return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
                // Decimal and Money values become double here, so they can lose digits that
                // SqlClient would keep by sending them as decimal.
                case SqlDbType.Float: case SqlDbType.Real: case SqlDbType.Decimal: case SqlDbType.Money: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case SqlDbType.DateTime: case SqlDbType.Date: case SqlDbType.SmallDateTime: case SqlDbType.DateTime2: return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                default: return v;
            }
        }
    }

    public sealed class SqlParameterCollection : StandInParameterCollection
    {
        internal override StandInParameter Check(object value) => value as SqlParameter
            ?? throw new InvalidCastException("The SqlParameterCollection only accepts non-null SqlParameter type objects, not " + (value?.GetType().Name ?? "null") + " objects.");
        public new SqlParameter this[string parameterName] { get => (SqlParameter)GetParameter(parameterName); set => SetParameter(parameterName, value); }
        public SqlParameter Add(SqlParameter value) { Add((object)value); return value; }
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, sqlDbType));
        public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));
    }

    public sealed class SqlDataReader : StandInReader
    {
        internal SqlDataReader(StandInReader r) : base(r, null, null, r.RecordsAffected) { }
    }

    public sealed class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter() { GC.SuppressFinalize(this); }
        public SqlDataAdapter(SqlCommand selectCommand) : this() { SelectCommand = selectCommand; }
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection) : this(new SqlCommand(selectCommandText, selectConnection)) { }
        public new SqlCommand SelectCommand { get => (SqlCommand)base.SelectCommand; set => base.SelectCommand = value; }
    }

    public sealed class SqlException : DbException
    {
        internal SqlException(string message, int number) : base(message)
        {
            Number = number;
            Errors = new SqlErrorCollection(new SqlError(message));
        }
        public int Number { get; }
        public SqlErrorCollection Errors { get; }
    }

    /// <summary>
    /// SqlError here offers only ToString, without the Number, Message, State or other properties
    /// that SqlClient's SqlError has.
    /// </summary>
    public sealed class SqlError
    {
        readonly string message;
        internal SqlError(string message) { this.message = message; }
        public override string ToString() => typeof(SqlError).FullName + ": " + message;
    }

    /// <summary>
    /// Unlike SqlClient's SqlErrorCollection, this one implements no ICollection or IEnumerable, so
    /// it can be read only through Count and the indexer and not with foreach.
    /// </summary>
    public sealed class SqlErrorCollection
    {
        readonly SqlError[] errors;
        internal SqlErrorCollection(params SqlError[] e) { errors = e; }
        public int Count => errors.Length;
        public SqlError this[int index] => errors[index];
    }

    public sealed class SqlBulkCopyColumnMapping
    {
        public SqlBulkCopyColumnMapping(string sourceColumn, string destinationColumn) { SourceColumn = sourceColumn; DestinationColumn = destinationColumn; }
        public string SourceColumn { get; set; }
        public string DestinationColumn { get; set; }
    }

    public sealed class SqlBulkCopyColumnMappingCollection : CollectionBase
    {
        public SqlBulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
        {
            var m = new SqlBulkCopyColumnMapping(sourceColumn, destinationColumn);
            List.Add(m);
            return m;
        }
        public SqlBulkCopyColumnMapping this[int index] => (SqlBulkCopyColumnMapping)List[index];
    }

    /// <summary>Copies rows into a table of the database as INSERTs, in one savepoint.</summary>
    public sealed class SqlBulkCopy : IDisposable
    {
        readonly SqlConnection conn;
        readonly bool own;
        readonly SqlBulkCopyOptions options;
        public SqlBulkCopy(string connectionString, SqlBulkCopyOptions copyOptions) { conn = new SqlConnection(connectionString); own = true; options = copyOptions; }
        /// <summary>
        /// The external transaction is ignored here, while SqlClient runs the copy inside it.
        /// </summary>
        public SqlBulkCopy(SqlConnection connection, SqlBulkCopyOptions copyOptions, SqlTransaction externalTransaction) { conn = connection; options = copyOptions; }
        public string DestinationTableName { get; set; }
        /// <summary>
        /// BulkCopyTimeout and BatchSize are stored but never read, so the copy has no time limit
        /// and is never split into batches, unlike SqlClient.
        /// </summary>
        public int BulkCopyTimeout { get; set; } = 30;
        public int BatchSize { get; set; }
        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; } = new SqlBulkCopyColumnMappingCollection();

        public void WriteToServer(DataTable table) => WriteToServer(table.CreateDataReader());

        public void WriteToServer(IDataReader reader)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            string table = Engine.ProcName(DestinationTableName ?? "");
            var cols = new List<string>();
            string key = null;
            using (var info = new SqliteCommand("PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")", conn.Db))
            using (var r = info.ExecuteReader())
                while (r.Read())
                {
                    cols.Add(r.GetString(1));
                    if (Convert.ToInt32(r.GetValue(5)) == 1 && string.Equals(r.GetString(2), "INTEGER", StringComparison.OrdinalIgnoreCase)) key = r.GetString(1);
                }
            if (cols.Count == 0) throw new InvalidOperationException("Cannot access destination table '" + DestinationTableName + "'.");
            var map = ColumnMappings.Count > 0
                ? ColumnMappings.Cast<SqlBulkCopyColumnMapping>().Select(m => (src: reader.GetOrdinal(m.SourceColumn), dst: cols.First(c => string.Equals(c, m.DestinationColumn, StringComparison.OrdinalIgnoreCase)))).ToList()
                : Enumerable.Range(0, Math.Min(reader.FieldCount, cols.Count)).Select(k => (src: k, dst: cols[k])).ToList();
            if ((options & SqlBulkCopyOptions.KeepIdentity) == 0) map.RemoveAll(m => m.dst == key);
            string sql = "INSERT INTO \"" + table + "\" (" + string.Join(", ", map.Select(m => "\"" + m.dst + "\"")) + ") VALUES (" + string.Join(", ", map.Select((m, k) => "@b" + k)) + ")";
            try
            {
                Engine.Run(conn.Db, "SAVEPOINT bulkcopy");
                while (reader.Read())
                    using (var cmd = new SqliteCommand(sql, conn.Db))
                    {
                        for (int k = 0; k < map.Count; k++) cmd.Parameters.Add(new SqliteParameter("@b" + k, Engine.ToDb(reader.GetValue(map[k].src), false)));
                        cmd.ExecuteNonQuery();
                    }
                Engine.Run(conn.Db, "RELEASE bulkcopy");
            }
            catch (SqliteException e)
            {
                Engine.Run(conn.Db, "ROLLBACK TO bulkcopy; RELEASE bulkcopy");
                // Every SQLite failure other than a foreign key is reported as 2627, while SQL
                // Server gives each error its own number, such as 515 for a NULL put into a NOT
                // NULL column.
                throw new SqlException(e.Message.Substring(e.Message.IndexOf('\n') + 1).Trim(), e.Message.Contains("FOREIGN KEY") ? 547 : 2627);
            }
        }

        public void Close() { if (own) conn.Close(); }
        void IDisposable.Dispose() => Close();
    }
}

namespace System.Data.Sql
{
    /// <summary>The one server there is here: this machine, holding the stand-in's databases.</summary>
    public sealed class SqlDataSourceEnumerator
    {
        public static SqlDataSourceEnumerator Instance { get; } = new SqlDataSourceEnumerator();
        public DataTable GetDataSources()
        {
            var t = new DataTable("SqlDataSources");
            foreach (var c in new[] { "ServerName", "InstanceName", "IsClustered", "Version" }) t.Columns.Add(c);
            // Only this machine is listed, and Version holds the SQLite library's version, while
            // the real enumerator lists the SQL Server instances it finds on the network with
            // their server versions.
            t.Rows.Add(Environment.MachineName, "", "No", SqliteConnection.SQLiteVersion);
            return t;
        }
    }
}
