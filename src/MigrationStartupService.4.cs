using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos;
using CyveTor.Client.Win.Migrator.Service.Common;
using CyveTor.Client.Win.Migrator.Service.Common.Source;
using CyveTor.Client.Win.Migrator.Service.Common.Target;
using CyveTor.Client.Win.Migrator.Service.Core.Target;
using Finkit.ManicTime.Common.Proxies.Interfaces;
using Finkit.ManicTime.Common.Proxies.Interfaces.Logger;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.Helpers;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Connection;
using Shared.Storage.Timelines.Storage;
using Shared.Storage.Timelines.Storage.Core;
using Shared.Storage.Timelines.Timelines.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal partial class MigrationStartupService : IStartupService
{
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }

    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        // Order matters: data folder and database settings are stored before settings, timelines,
        // changes and tags are migrated. The lock is released only after every step finishes, so a
        // thrown exception or cancellation leaves it held.
        var migrationInfo = MigrationInfoReader.Read();
        await LoadDocumentsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateSettings(migrationInfo, cancellationToken).ConfigureAwait(false);
        await ReadTimelinesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateTimelines(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateTags(migrationInfo, cancellationToken).ConfigureAwait(false);
        MigrationInProgressLockManager.Release(true);
        return StartupServiceStartResult.Success;
    }

    private static IEnumerable<SourceTimeline> SortTimelines(IEnumerable<SourceTimeline> sourceTimelines)
    {
        // Timelines are ordered by when their views changed, then by change log time, so older
        // timelines come first.
        return sourceTimelines.OrderBy(o => o.ViewsLastModifiedOn).ThenBy(o => o.ChangeLogLastModifiedOn);
    }

    private async Task LoadDocumentsAsync(CancellationToken cancellationToken)
    {
        using (Logger.BeginScope("Saving database settings in registry from database", null))
        {
            var databaseSettings = SourceDatabaseSettingsReader.Read(SourceReader, cancellationToken);
            // With no database settings nothing is written at all, neither the data folder nor the
            // database type; the rest of the migration still runs.
            if (databaseSettings == null)
            {
                Logger.Warning("No data settings were found in database. Settings will not be initialized.");
                return;
            }

            // An empty or null DataFolder skips the global settings update, but the database type
            // below is still saved.
            if (!string.IsNullOrEmpty(databaseSettings.DataFolder))
            {
                var isDefaultDataFolder = databaseSettings.IsDefaultDataFolder;
                // Uses the database folder when it is marked non-default, or, when the flag is
                // null, only if it differs from the default data folder. A true flag or a matching
                // path leaves the global setting unset.
                if (isDefaultDataFolder == false
                    || (!isDefaultDataFolder.HasValue && databaseSettings.DataFolder != Directories.Default.DataFolder))
                {
                    using (var settingsUpdater = await globalAppSettings.GetSettingsAsync(cancellationToken).ConfigureAwait(false))
                    {
                        settingsUpdater.SetValue("DataFolder", databaseSettings.DataFolder);
                        await settingsUpdater.UpdateSettingsAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            // The database type is written in its own transaction and committed only if the save
            // completes.
            using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await targetCoreDatabase.SaveDatabaseSettingsAsync(transaction, databaseSettings.DatabaseType, cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }
        }
    }
}
