// Stands in for SQL Server Compact's SqlCeException.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message)
            : base(message)
        {
        }
    }
}
