// Stands in for SQL Server Compact's SqlCeEngine: upgrades (opens and checks) .sdf files that are SQLite files.
namespace System.Data.SqlServerCe
{
    public class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // SQLite files need no format upgrade: the file is opened with its password and checked.
        public void Upgrade()
        {
            using (var connection = new SqlCeConnection(connectionString))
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
