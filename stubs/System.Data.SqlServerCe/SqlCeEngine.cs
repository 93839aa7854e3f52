// Stands in for SQL Server Compact's SqlCeEngine: creates and upgrades (opens and checks) .sdf files that are SQLite files.
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString)
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        /// <summary>
        /// Makes an empty database file; the password of the connection string is stored in it.
        /// </summary>
        public void CreateDatabase()
        {
            var settings = SqlCeConnection.ReadConnectionString(LocalConnectionString);
            if (File.Exists(settings.DataSource))
            {
                throw new SqlCeException("File already exists. Try using a different database name. [ File name = " + settings.DataSource + " ]");
            }

            using (var connection = SqlCeConnection.OpenFile(settings.DataSource, SqliteOpenMode.ReadWriteCreate))
            {
                if (settings.Password.Length > 0)
                {
                    var command = connection.CreateCommand();
                    command.CommandText = "CREATE TABLE " + SqlCeConnection.PasswordTable + " (Value NVARCHAR(256)); INSERT INTO " + SqlCeConnection.PasswordTable + " VALUES (@password)";
                    command.Parameters.AddWithValue("@password", settings.Password);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// SQLite files need no format upgrade: the file is opened with its password and checked.
        /// </summary>
        public void Upgrade()
        {
            using (var connection = new SqlCeConnection(LocalConnectionString))
            {
                connection.Open();
                var command = connection.Inner.CreateCommand();
                command.CommandText = "PRAGMA quick_check";
                var result = command.ExecuteScalar() as string;
                if (result != "ok")
                {
                    throw new SqlCeException("The database file is corrupted: " + result + " [ Data Source = " + connection.DataSource + " ]");
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
