using System;
using System.Data;
using System.Data.OleDb;

namespace Common.Parsing
{
    /// <summary>
    /// Runs queries on an OLE DB database. The connection is opened when a query needs it, so
    /// queries may follow a Dispose.
    /// </summary>
    public class DBXFer : IDisposable
    {
        private OleDbConnection connection;

        public DBXFer(string connectionString)
        {
            connection = new OleDbConnection(connectionString);
            connection.Open();
        }

        /// <returns>A reader over the rows the query gives; the caller closes it.</returns>
        public OleDbDataReader Command(string sql)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return new OleDbCommand(sql, connection).ExecuteReader();
        }

        public void Dispose()
        {
            connection.Close();
        }
    }
}
