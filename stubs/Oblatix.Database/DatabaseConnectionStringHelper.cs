// Stands in for the maker's DatabaseConnectionStringHelper (shared database library): builds SQL CE connection strings.
using System.Data.Common;

namespace Oblatix.ManicTime.Shared.Database
{
    public static class DatabaseConnectionStringHelper
    {
        /// <summary>
        /// An empty user or password is left out; SQL CE files have no users, so the user is carried
        /// along and ignored when the file is opened.
        /// </summary>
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
