// Stands in for SQL Server Compact's SqlCeConnection: the .sdf file is a SQLite file.
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        // The password a file was made with is kept in this table; no table means no password.
        private const string PasswordTable = "__SqlCePassword";

        static SqlCeConnection()
        {
            SQLitePCL.Batteries.Init();
        }

        private string connectionString;

        public SqlCeConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal SqliteConnection Inner { get; private set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public override string Database => string.Empty;

        public override string DataSource => ReadConnectionString(connectionString).DataSource;

        public override string ServerVersion => "4.0.0.0";

        public override ConnectionState State => Inner == null ? ConnectionState.Closed : ConnectionState.Open;

        public override void Open()
        {
            var settings = ReadConnectionString(connectionString);
            if (!File.Exists(settings.DataSource))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + settings.DataSource + " ]");
            }

            // SQL Server Compact uses the password to open a protected file. This stub opens any
            // file without it and only compares the given password with the one kept in the file's
            // password table.
            var inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = settings.DataSource, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
            inner.Open();
            if (ReadPassword(inner) != settings.Password)
            {
                inner.Dispose();
                throw new SqlCeException("The specified password does not match the database password. [ Data Source = " + settings.DataSource + " ]");
            }

            Inner = inner;
        }

        public override void Close()
        {
            Inner?.Dispose();
            Inner = null;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // This stub returns the SQLite transaction itself, not a SqlCeTransaction as SQL
            // Server Compact does.
            return Inner.BeginTransaction(isolationLevel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }

            base.Dispose(disposing);
        }

        private static string ReadPassword(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='" + PasswordTable + "'";
                if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                {
                    return string.Empty;
                }

                command.CommandText = "SELECT Value FROM " + PasswordTable;
                return command.ExecuteScalar() as string ?? string.Empty;
            }
        }

        // Reads the keywords the callers use: data source and password; others are ignored.
        private static (string DataSource, string Password) ReadConnectionString(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            string dataSource = null, password = string.Empty;
            foreach (string key in builder.Keys)
            {
                var value = Convert.ToString(builder[key]);
                switch (key.Replace(" ", string.Empty).ToLowerInvariant())
                {
                    case "datasource":
                        dataSource = value;
                        break;
                    case "password":
                        password = value;
                        break;
                }
            }

            return (dataSource, password);
        }
    }
}
