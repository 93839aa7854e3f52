// Stands in for the maker's storage library: the SQLite store the storage classes work on.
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
        private string connectionString;

        static SqliteDatabaseProvider()
        {
            SQLitePCL.Batteries.Init();
        }

        public void Configure(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public SqliteConnection OpenConnection()
        {
            return Open(connectionString);
        }

        public static SqliteConnection Open(string connectionString)
        {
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
