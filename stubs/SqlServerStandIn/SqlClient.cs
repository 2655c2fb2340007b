// Stand-in for System.Data.SqlClient (see README.md): the members this program calls, run on SQLite
// through StandInDatabase.
using System.Data;
using Microsoft.Data.Sqlite;
using SqlServerStandIn;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new SqliteConnection(StandInDatabase.ConnectionString(connectionString));
        }

        public void Open() => Connection.Open();

        public void Close() => Connection.Close();

        public void Dispose() => Connection.Dispose();
    }

    public class SqlCommand
    {
        internal readonly string CommandText;
        internal readonly SqlConnection Connection;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// CommandTimeout and CommandType are stored but never passed to StandInDatabase, so they
        /// change nothing in this stub. In SqlClient a timeout ends a slow command, and
        /// StoredProcedure runs the text as a procedure name.
        /// </summary>
        public int CommandTimeout { get; set; }

        public CommandType CommandType { get; set; }

        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery() => StandInDatabase.Execute(Connection.Connection, CommandText, Parameters);
    }

    public class SqlParameterCollection : Dictionary<string, object>
    {
        public void AddWithValue(string parameterName, object value) => this[parameterName] = value;
    }

    public class SqlDataAdapter
    {
        private readonly SqlCommand _selectCommand;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        public int Fill(DataTable dataTable)
        {
            using SqliteCommand command = StandInDatabase.Command(_selectCommand.Connection.Connection, _selectCommand.CommandText, _selectCommand.Parameters);
            using SqliteDataReader reader = command.ExecuteReader();
            dataTable.Load(reader);
            return dataTable.Rows.Count;
        }
    }
}
