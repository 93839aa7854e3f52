// Stands in for the maker's storage library: the startup services that point the storage at the store and create its tables.
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases.Sql.Timelines.Reocrds;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

namespace Shared.Storage
{
    // Reads the store the settings name; only SQLite stores are known.
    public class StorageConfigurationService : IStartupService
    {
        private readonly GlobalAppSettings appSettings;
        private readonly ISqliteDatabaseProvider databaseProvider;

        public StorageConfigurationService(GlobalAppSettings appSettings, ISqliteDatabaseProvider databaseProvider)
        {
            this.appSettings = appSettings;
            this.databaseProvider = databaseProvider;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            var snapshot = appSettings.GetSnapshot();
            if (snapshot["DatabaseProvider"]?.ToString() != "Sqlite")
                return Task.FromResult(StartupServiceStartResult.Fail);

            databaseProvider.Configure(snapshot["DatabaseConnectionString"]?.ToString());
            return Task.FromResult(StartupServiceStartResult.Success);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
    }
}

namespace Shared.Storage.DatabaseInitialization
{
    // Creates the tables every store has; document, change and content tables are made when their collection or timeline is first used.
    public class DatabaseInitializationService : IStartupService
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public DatabaseInitializationService(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            using (var connection = databaseProvider.OpenConnection())
            {
                foreach (var sql in new[]
                {
                    $"create table if not exists {SequenceSchema.Name} ({SequenceSchema.NameColumn} text not null primary key, {SequenceSchema.ValueColumn} integer not null)",
                    SqliteChangeLogEntityKeyIndexDatabase.CreateTableSql
                })
                {
                    using (var command = new SqliteCommand(sql, connection))
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            return StartupServiceStartResult.Success;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
    }
}
