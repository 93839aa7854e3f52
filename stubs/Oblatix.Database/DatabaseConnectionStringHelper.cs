// Stands in for the maker's DatabaseConnectionStringHelper (shared database library): builds SQL CE connection strings.
using System.Data.Common;

namespace Oblatix.ManicTime.Shared.Database
{
    public static class DatabaseConnectionStringHelper
    {
        // An empty user or password is left out; the user is ignored when the file is opened.
        public static string Create(string databaseType, string databasePath, string user, string password)
        {
            var builder = new DbConnectionStringBuilder();
            builder["Data Source"] = databasePath;
            if (!string.IsNullOrEmpty(user))
            {
                builder["User ID"] = user;
            }

            if (!string.IsNullOrEmpty(password))
            {
                builder["Password"] = password;
            }

            return builder.ConnectionString;
        }
    }
}
