/*
 * Registers the migrate command's startup services in one chain.
 * MigrateConfigurationStartupService is added first; it registers MigrateConfiguration and writes
 * the database provider and connection string settings.
 */
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.DatabaseInitialization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrateCommandStartupServiceRegistryExtensions
    {
        public static IStartupServiceRegistry AddMigrateCommandStartupServices(this IStartupServiceRegistry startupServiceRegistry)
        {
            return startupServiceRegistry
                .Add<MigrateConfigurationStartupService>()
                .Add<StorageConfigurationService>()
                .Add<DatabaseInitializationService>()
                .Add<MigrationStartupService>();
        }
    }
}
