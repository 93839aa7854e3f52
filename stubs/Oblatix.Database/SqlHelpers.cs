// Stands in for the maker's SqlHelpers (shared database library): creates and opens SQL CE connections.
using System;
using System.Data.SqlServerCe;

namespace Oblatix.ManicTime.Shared.Database
{
    public static class SqlHelpers
    {
        public static SqlCeConnection CreateConnection(string connectionString)
        {
            return new SqlCeConnection(connectionString);
        }

        // False instead of an exception when the connection cannot be opened.
        public static bool TryOpenConnection(SqlCeConnection connection)
        {
            try
            {
                connection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
