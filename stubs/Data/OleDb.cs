// Stand-in for System.Data.OleDb with the Jet 4.0 provider (Provider=Microsoft.Jet.OLEDB.4.0): the classes the
// product uses, over the SQLite file that Data Source names. Provider=SQLOLEDB/SQLNCLI strings reach the SQL Server
// stand-in's databases (see Core.cs). Hands on to Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using DataStandIn;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Imitates the OLE DB connection, command, parameter, reader, adapter and command-builder
    /// classes over a SQLite-backed base; a provider starting with "SQL" selects the server path
    /// and any other provider opens Data Source as a file, unlike the real classes, which load the
    /// named provider.
    /// </summary>
    public sealed class OleDbConnection : StandInConnection
    {
        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        internal override Exception Error(string message, int number) => new OleDbException(message, number);
        internal override StandInTransaction NewTransaction(SqliteTransaction t, IsolationLevel level) => new StandInTransaction(this, t, level);

        internal override void Parse(DbConnectionStringBuilder b, out bool jet, out string file, out string server, out string db)
        {
            string provider = b.TryGetValue("Provider", out object p) ? Convert.ToString(p) : "";
            if (provider == "") throw new ArgumentException("An OLE DB Provider was not specified in the ConnectionString.  An example would be, 'Provider=SQLOLEDB;'.");
            jet = !provider.StartsWith("SQL", StringComparison.OrdinalIgnoreCase);
            file = server = b.TryGetValue("Data Source", out object f) ? Convert.ToString(f) : "";
            db = b.TryGetValue("Initial Catalog", out object d) ? Convert.ToString(d) : "";
        }

        protected override DbCommand CreateDbCommand() => new OleDbCommand("", this);
    }

    public sealed class OleDbCommand : StandInCommand
    {
        readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
        public OleDbCommand() { }
        public OleDbCommand(string cmdText) { CommandText = cmdText; }
        public OleDbCommand(string cmdText, OleDbConnection connection) { CommandText = cmdText; Conn = connection; }
        public OleDbCommand(string cmdText, OleDbConnection connection, DbTransaction transaction) : this(cmdText, connection) { Transaction = transaction; }

        internal override StandInParameterCollection Params => parameters;
        internal override bool Positional => true;
        public new OleDbConnection Connection { get => (OleDbConnection)Conn; set => Conn = value; }
        public new OleDbParameterCollection Parameters => parameters;
        public new OleDbDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior) => new OleDbDataReader(Run(behavior, true, true));
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);
        protected override DbParameter CreateDbParameter() => new OleDbParameter();
    }

    public sealed class OleDbParameter : StandInParameter
    {
        public OleDbParameter() { }
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
    }

    public sealed class OleDbParameterCollection : StandInParameterCollection
    {
        internal override StandInParameter Check(object value) => value as OleDbParameter
            ?? throw new InvalidCastException("The OleDbParameterCollection only accepts non-null OleDbParameter type objects, not " + (value?.GetType().Name ?? "null") + " objects.");
        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var p = new OleDbParameter(parameterName, value);
            Add(p);
            return p;
        }
    }

    public sealed class OleDbDataReader : StandInReader
    {
        internal OleDbDataReader(StandInReader r) : base(r, null, null, r.RecordsAffected) { }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter() { GC.SuppressFinalize(this); }
        public OleDbDataAdapter(OleDbCommand selectCommand) : this() { SelectCommand = selectCommand; }
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) : this(new OleDbCommand(selectCommandText, selectConnection)) { }
        public new OleDbCommand SelectCommand { get => (OleDbCommand)base.SelectCommand; set => base.SelectCommand = value; }
        public new OleDbCommand UpdateCommand { get => (OleDbCommand)base.UpdateCommand; set => base.UpdateCommand = value; }
    }

    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter) { GC.SuppressFinalize(this); DataAdapter = adapter; }
        public new OleDbCommand GetUpdateCommand() => (OleDbCommand)base.GetUpdateCommand();
        /// <summary>
        /// Empty in this stub, so generated parameters get no type or size from the schema row,
        /// unlike the real builder.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) => "p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => "@" + parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => "?";
        /// <summary>
        /// Attaches no RowUpdating handler, unlike the real builder.
        /// </summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { }
    }

    public sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
        public string DataSource => TryGetValue("Data Source", out object v) ? Convert.ToString(v) : "";
    }

    public sealed class OleDbException : DbException
    {
        /// <summary>
        /// The number argument is ignored, so every error carries the same ErrorCode, unlike the
        /// real exception.
        /// </summary>
        internal OleDbException(string message, int number) : base(message, unchecked((int)0x80004005)) { }
    }
}
