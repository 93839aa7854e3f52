/*
 * Holds the source database path and backup password, which cannot change after construction. The
 * password is null when no backup password setting exists.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfiguration
    {
        public string SourceDatabasePath => _sourceDatabasePath;
        public string DatabasePassword => _databasePassword;

        private readonly string _sourceDatabasePath;
        private readonly string _databasePassword;

        public MigrateConfiguration(
            string sourceDatabasePath,
            string databasePassword)
        {
            _sourceDatabasePath = sourceDatabasePath;
            _databasePassword = databasePassword;
        }
    }
}
