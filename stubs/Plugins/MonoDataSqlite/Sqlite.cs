// Stand-in of Mono.Data.Sqlite: connection, command, parameter, reader and exception with the members the game calls.
// Hands every call on to Microsoft.Data.Sqlite and accepts Mono's "URI=file:<path>" connection strings.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteException : DbException
    {
        public SqliteException(string message) : base(message) { }

        public SqliteException(string message, Exception inner) : base(message, inner) { }

        internal static SqliteException From(Ms.SqliteException e)
        {
            return new SqliteException(e.Message, e);
        }
    }

    public class SqliteConnection : IDisposable
    {
        internal Ms.SqliteConnection inner;

        public SqliteConnection() { }

        public SqliteConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            // Opening a connection that is already open returns quietly here, whereas
            // Mono.Data.Sqlite throws InvalidOperationException.
            if (inner != null)
                return;
            try
            {
                inner = new Ms.SqliteConnection(Translate(ConnectionString));
                inner.Open();
            }
            catch (Ms.SqliteException e)
            {
                inner = null;
                throw SqliteException.From(e);
            }
        }

        public void Close()
        {
            if (inner == null)
                return;
            inner.Dispose();
            inner = null;
        }

        public void Dispose()
        {
            Close();
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(null, this);
        }

        // Mono writes "URI=file:<path>" (and an optional "Version=3"); Microsoft.Data.Sqlite wants "Data Source=<path>".
        // Pooling is off as in Mono, so Close lets go of the file.
        static string Translate(string connectionString)
        {
            List<string> parts = new List<string> { "Pooling=False" };
            foreach (string part in (connectionString ?? string.Empty).Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = part.Substring(0, eq).Trim();
                string value = part.Substring(eq + 1).Trim();
                if (key.Equals("URI", StringComparison.OrdinalIgnoreCase))
                {
                    if (value.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                        value = value.Substring(5);
                    parts.Add("Data Source=" + value);
                }
                else if (!key.Equals("Version", StringComparison.OrdinalIgnoreCase))
                {
                    // Keys other than URI and Version are passed on as written, so a key that
                    // Microsoft.Data.Sqlite does not know makes Open throw its ArgumentException,
                    // which is not wrapped; Mono.Data.Sqlite ignores keys it does not use.
                    parts.Add(key + "=" + value);
                }
            }
            return string.Join(";", parts);
        }
    }

    public class SqliteParameter
    {
        public SqliteParameter() { }

        public SqliteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public class SqliteParameterCollection : List<SqliteParameter>
    {
        public new SqliteParameter Add(SqliteParameter parameter)
        {
            base.Add(parameter);
            return parameter;
        }

        public SqliteParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqliteParameter(parameterName, value));
        }
    }

    public class SqliteCommand : IDisposable
    {
        Ms.SqliteCommand m_Running;

        public SqliteCommand() { }

        public SqliteCommand(string commandText, SqliteConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public SqliteConnection Connection { get; set; }

        public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

        Ms.SqliteCommand Prepare()
        {
            if (Connection == null || Connection.inner == null)
                throw new InvalidOperationException("The connection is not open.");
            Ms.SqliteCommand command = Connection.inner.CreateCommand();
            command.CommandText = CommandText;
            foreach (SqliteParameter p in Parameters)
                command.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            m_Running = command;
            return command;
        }

        public SqliteDataReader ExecuteReader()
        {
            try
            {
                return new SqliteDataReader(Prepare().ExecuteReader());
            }
            catch (Ms.SqliteException e)
            {
                throw SqliteException.From(e);
            }
        }

        public int ExecuteNonQuery()
        {
            try
            {
                return Prepare().ExecuteNonQuery();
            }
            catch (Ms.SqliteException e)
            {
                throw SqliteException.From(e);
            }
        }

        public object ExecuteScalar()
        {
            try
            {
                return Prepare().ExecuteScalar();
            }
            catch (Ms.SqliteException e)
            {
                throw SqliteException.From(e);
            }
        }

        public void Cancel()
        {
            if (m_Running != null)
                m_Running.Cancel();
        }

        public void Dispose()
        {
            if (m_Running != null)
                m_Running.Dispose();
            m_Running = null;
        }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader m_Inner;

        internal SqliteDataReader(Ms.SqliteDataReader inner)
        {
            m_Inner = inner;
        }

        public bool HasRows { get { return m_Inner.HasRows; } }

        public int FieldCount { get { return m_Inner.FieldCount; } }

        public object this[int ordinal] { get { return GetValue(ordinal); } }

        public object this[string name] { get { return GetValue(m_Inner.GetOrdinal(name)); } }

        public bool Read()
        {
            try
            {
                return m_Inner.Read();
            }
            catch (Ms.SqliteException e)
            {
                throw SqliteException.From(e);
            }
        }

        public object GetValue(int ordinal) { return m_Inner.GetValue(ordinal); }

        public string GetString(int ordinal) { return m_Inner.GetString(ordinal); }

        public short GetInt16(int ordinal) { return m_Inner.GetInt16(ordinal); }

        public int GetInt32(int ordinal) { return m_Inner.GetInt32(ordinal); }

        public bool GetBoolean(int ordinal) { return m_Inner.GetBoolean(ordinal); }

        public DateTime GetDateTime(int ordinal) { return m_Inner.GetDateTime(ordinal); }

        public void Close()
        {
            m_Inner.Close();
        }

        public void Dispose()
        {
            m_Inner.Dispose();
        }
    }
}
