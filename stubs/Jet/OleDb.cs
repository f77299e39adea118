// Stand-in for the Jet OLE DB provider (the Access database engine), which Mono's
// System.Data.OleDb does not implement. Declares OleDbConnection, OleDbCommand and
// OleDbDataReader with only the members the library calls, and hands them on to SQLite through
// Mono.Data.Sqlite: the connection opens the file named by the connection string's Data Source.
// Compiled into RenviRen.dll only when not building on Windows.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection
    {
        readonly SqliteConnection connection;

        public OleDbConnection(string connectionString)
        {
            connection = new SqliteConnection("Data Source=" + DataSource(connectionString) + ";Version=3;Read Only=True;FailIfMissing=True;");
        }

        public ConnectionState State { get { return connection.State; } }

        internal SqliteConnection Sqlite { get { return connection; } }

        /// <summary>The value of the Data Source key; an OLE DB connection string needs one.</summary>
        static string DataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(eq + 1).Trim();
            }
            throw new ArgumentException("The connection string names no Data Source.", "connectionString");
        }

        public void Open() { connection.Open(); }

        public void Close() { connection.Close(); }
    }

    public sealed class OleDbCommand
    {
        readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            command = new SqliteCommand(cmdText, connection.Sqlite);
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }
    }

    public sealed class OleDbDataReader
    {
        readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() { return reader.Read(); }

        /// <summary>Column names are matched without regard to case, as Jet does.</summary>
        public int GetOrdinal(string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        public bool IsDBNull(int i) { return reader.IsDBNull(i); }
        public object GetValue(int i) { return reader.GetValue(i); }
        public string GetString(int i) { return reader.GetString(i); }
        public short GetInt16(int i) { return reader.GetInt16(i); }
        public int GetInt32(int i) { return reader.GetInt32(i); }
        public double GetDouble(int i) { return reader.GetDouble(i); }
        public bool GetBoolean(int i) { return reader.GetBoolean(i); }
        public DateTime GetDateTime(int i) { return reader.GetDateTime(i); }

        public void Close() { reader.Close(); }
    }
}
