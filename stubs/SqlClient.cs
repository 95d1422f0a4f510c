// Stands in for SQL Server's client (System.Data.SqlClient: SqlConnection, SqlCommand, SqlParameter), which the
// EXPORT_TO_SQL command script (001 Support/BlueprintsImpl.cs, 002 SqlGenerator.cs) calls and whose server can't be
// had here. Only the members that the export calls are given; each hands on to SQLite (Microsoft.Data.Sqlite).
// Every connection, whatever its connection string, opens the one SQLite database file that SqliteDataSource names,
// so that exported rows land in a file that can be read back.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    internal sealed class SqlConnection : IDisposable
    {
        /// <summary>
        /// The SQLite database file that stands in for every server and database.
        /// </summary>
        internal static string SqliteDataSource = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sqlserver-standin.db");

        internal readonly SqliteConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = SqliteDataSource }.ToString());
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    internal sealed class SqlCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            command = connection.Connection.CreateCommand();
            command.CommandText = commandText;
            Parameters = new SqlParameterCollection(command);
        }

        public SqlParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    internal sealed class SqlParameterCollection
    {
        private readonly SqliteCommand command;

        internal SqlParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        public SqlParameter Add(SqlParameter parameter)
        {
            command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            return parameter;
        }
    }

    internal sealed class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; private set; }

        public object Value { get; private set; }
    }
}
