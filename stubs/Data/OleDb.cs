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
    public sealed class OleDbConnection : StandInConnection, ICloneable
    {
        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public string Provider => new DbConnectionStringBuilder { ConnectionString = ConnectionString }.TryGetValue("Provider", out object p) ? Convert.ToString(p) : "";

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

        public new OleDbCommand CreateCommand() => new OleDbCommand("", this);
        protected override DbCommand CreateDbCommand() => CreateCommand();
        object ICloneable.Clone() => new OleDbConnection(ConnectionString);
    }

    public sealed class OleDbCommand : StandInCommand, ICloneable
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
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior) => new OleDbDataReader(Run(behavior, true));
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);
        protected override DbParameter CreateDbParameter() => new OleDbParameter();
        object ICloneable.Clone()
        {
            var c = new OleDbCommand(CommandText, Connection) { CommandType = CommandType, CommandTimeout = CommandTimeout };
            foreach (OleDbParameter p in parameters) c.Parameters.Add(new OleDbParameter(p.ParameterName, p.Value) { Direction = p.Direction, OleDbType = p.OleDbType, SourceColumn = p.SourceColumn });
            return c;
        }
    }

    public sealed class OleDbParameter : StandInParameter
    {
        public OleDbParameter() { }
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
        public OleDbParameter(string name, OleDbType dataType) { ParameterName = name; OleDbType = dataType; }
        public OleDbParameter(string name, OleDbType dataType, int size) : this(name, dataType) { Size = size; }
        public OleDbType OleDbType { get; set; } = OleDbType.VarWChar;
    }

    public sealed class OleDbParameterCollection : StandInParameterCollection
    {
        internal override StandInParameter Check(object value) => value as OleDbParameter
            ?? throw new InvalidCastException("The OleDbParameterCollection only accepts non-null OleDbParameter type objects, not " + (value?.GetType().Name ?? "null") + " objects.");
        public new OleDbParameter this[int index] { get => (OleDbParameter)List[index]; set => SetParameter(index, value); }
        public new OleDbParameter this[string parameterName] { get => (OleDbParameter)GetParameter(parameterName); set => SetParameter(parameterName, value); }
        public OleDbParameter Add(OleDbParameter value) { Add((object)value); return value; }
        public OleDbParameter Add(string parameterName, OleDbType oleDbType) => Add(new OleDbParameter(parameterName, oleDbType));
        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size) => Add(new OleDbParameter(parameterName, oleDbType, size));
        public OleDbParameter AddWithValue(string parameterName, object value) => Add(new OleDbParameter(parameterName, value));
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
        public OleDbDataAdapter(string selectCommandText, string selectConnectionString) : this(selectCommandText, new OleDbConnection(selectConnectionString)) { }
        public new OleDbCommand SelectCommand { get => (OleDbCommand)base.SelectCommand; set => base.SelectCommand = value; }
        public new OleDbCommand InsertCommand { get => (OleDbCommand)base.InsertCommand; set => base.InsertCommand = value; }
        public new OleDbCommand UpdateCommand { get => (OleDbCommand)base.UpdateCommand; set => base.UpdateCommand = value; }
        public new OleDbCommand DeleteCommand { get => (OleDbCommand)base.DeleteCommand; set => base.DeleteCommand = value; }
    }

    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter) { GC.SuppressFinalize(this); DataAdapter = adapter; }
        public new OleDbCommand GetUpdateCommand() => (OleDbCommand)base.GetUpdateCommand();
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) => "p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => "@" + parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => "?";
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { }
    }

    public sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
        public string DataSource => TryGetValue("Data Source", out object v) ? Convert.ToString(v) : "";
    }

    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message, int number) : base(message, unchecked((int)0x80004005)) { }
    }
}
