// Stands in for the maker's storage library: the SQLite store the storage classes work on.
using System;
using Microsoft.Data.Sqlite;

namespace Shared.Storage.Sqlite
{
    public interface ISqliteDatabaseProvider
    {
        void Configure(string connectionString);

        SqliteConnection OpenConnection();
    }

    public class SqliteDatabaseProvider : ISqliteDatabaseProvider
    {
        private static readonly object InitLock = new object();
        private static bool initialized;

        private string connectionString;

        public void Configure(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public SqliteConnection OpenConnection()
        {
            if (connectionString == null)
                throw new InvalidOperationException("The SQLite store has not been configured");
            return Open(connectionString);
        }

        public static SqliteConnection Open(string connectionString)
        {
            lock (InitLock)
            {
                if (!initialized)
                {
                    SQLitePCL.Batteries.Init();
                    initialized = true;
                }
            }

            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }
    }

    public interface ISqliteConnectionStringFactory
    {
        string Create(string path, string password, bool createIfMissing);
    }

    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        public string Create(string path, string password, bool createIfMissing)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = createIfMissing ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite
            };
            // Debian's libsqlite3 has no encryption, so a password makes the open fail with that message.
            if (!string.IsNullOrEmpty(password))
                builder.Password = password;
            return builder.ToString();
        }
    }
}
