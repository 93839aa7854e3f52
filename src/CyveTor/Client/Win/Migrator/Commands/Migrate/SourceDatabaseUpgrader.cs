using System;
using System.Data.SqlServerCe;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Helpers;
using Oblatix.ManicTime.Shared.Database;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// Brings the source database up to the engine's current format, in place. It is opened as
    /// SourceDatabaseReader opens it, with the hashed password.
    /// </summary>
    public static class SourceDatabaseUpgrader
    {
        public static void Upgrade(SourceDatabaseUpgradeOptions options, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string connectionString = DatabaseConnectionStringHelper.Create(
                SourceDatabaseDefaults.DatabaseTypeName,
                options.DatabasePath,
                SourceDatabaseDefaults.DatabaseUser,
                !String.IsNullOrEmpty(options.DatabasePassword) ? options.DatabasePassword.GetMd5String("\x0") : String.Empty);

            using (var engine = new SqlCeEngine(connectionString))
            {
                engine.Upgrade();
            }
        }
    }

    public class SourceDatabaseUpgradeOptions
    {
        public string DatabasePath { get; }
        public string DatabasePassword { get; }

        public SourceDatabaseUpgradeOptions(string databasePath, string databasePassword)
        {
            DatabasePath = databasePath;
            DatabasePassword = databasePassword;
        }
    }
}
