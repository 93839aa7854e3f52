/*
 * Upgrades the source database file in place through the SqlCe engine, given only a path and a
 * password.
 */
using System.Data.SqlServerCe;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// Brings the source database up to the engine's current format, in place, opened as
    /// SourceDatabaseReader opens it.
    /// </summary>
    public static class SourceDatabaseUpgrader
    {
        public static void Upgrade(SourceDatabaseUpgradeOptions options, CancellationToken cancellationToken)
        {
            // The token is checked once, before the upgrade; it does not interrupt an upgrade that
            // is already running.
            cancellationToken.ThrowIfCancellationRequested();

            // The reader is built only for its ConnectionString; the using disposes the engine
            // even when Upgrade throws.
            using (var engine = new SqlCeEngine(new SourceDatabaseReader(options.DatabasePath, options.DatabasePassword).ConnectionString))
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
