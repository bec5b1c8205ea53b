// Stand-in for ADODB (Microsoft ActiveX Data Objects): Connection and a read-only Recordset over SQL Server
// connection strings, handed on to System.Data.SqlClient (the SQL Server stand-in of stubs/Data).
using System;
using System.Data;
using System.Data.SqlClient;

namespace ADODB
{
    public enum CursorLocationEnum { adUseServer = 2, adUseClient = 3 }
    public enum CursorTypeEnum { adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3 }

    public class Connection
    {
        internal SqlConnection con;
        public string ConnectionString { get; set; } = "";
        public int ConnectionTimeout { get; set; } = 15;
        public int CommandTimeout { get; set; } = 30;
        public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;
        /// <summary>0 closed, 1 open (adStateOpen).</summary>
        public int State => con != null && con.State == System.Data.ConnectionState.Open ? 1 : 0;

        /// <summary>
        /// UserID, Password, Options, ConnectionTimeout and CursorLocation are ignored in this
        /// stub, unlike ADO, which applies them when it opens the connection.
        /// </summary>
        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (!string.IsNullOrEmpty(ConnectionString)) this.ConnectionString = ConnectionString;
            // an OLE DB connection string names its provider; SqlClient does not take it
            string cs = System.Text.RegularExpressions.Regex.Replace(this.ConnectionString, @"Provider\s*=[^;]*;?", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            con = new SqlConnection(cs);
            con.Open();
        }

        public void Close()
        {
            if (con != null) con.Close();
            con = null;
        }
    }

    public class Field
    {
        private readonly DataRow row;
        private readonly int index;
        internal Field(DataRow r, int i) { row = r; index = i; }
        /// <summary>
        /// At EOF this stub gives DBNull, whereas ADO raises an error when a field is read with no
        /// current record.
        /// </summary>
        public object Value => row == null ? DBNull.Value : row[index];
    }

    public class Fields
    {
        private readonly Recordset rs;
        internal Fields(Recordset r) { rs = r; }
        public int Count => rs.table == null ? 0 : rs.table.Columns.Count;
        public Field this[object index] => new Field(rs.Current, index is string s ? rs.table.Columns.IndexOf(s) : Convert.ToInt32(index));
    }

    public class Recordset
    {
        internal DataTable table;
        private int pos;
        internal DataRow Current => table != null && pos < table.Rows.Count ? table.Rows[pos] : null;
        public bool EOF => table == null || pos >= table.Rows.Count;
        public Fields Fields => new Fields(this);

        /// <summary>
        /// CursorType, LockType and Options are ignored in this stub: the whole result is read into
        /// memory at once. ADO opens the cursor and locking that were asked for.
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType = CursorTypeEnum.adOpenForwardOnly, LockTypeEnum LockType = LockTypeEnum.adLockReadOnly, int Options = -1)
        {
            Connection c = (Connection)ActiveConnection;
            table = new DataTable();
            using (SqlCommand cmd = new SqlCommand(Convert.ToString(Source), c.con))
            {
                cmd.CommandTimeout = c.CommandTimeout;
                using (SqlDataReader rd = cmd.ExecuteReader()) table.Load(rd);
            }
            pos = 0;
        }

        public void MoveNext() => pos++;

        public void Close() { table = null; }
    }
}
