/*
 * Runs a one-time data migration at startup as a fixed sequence of awaited steps. It first saves
 * the data folder setting and creates the environment document, then migrates dynamic settings,
 * timelines, the tag combination list and the remaining data. A single MigrationInfo is passed
 * through each step so later steps can read what earlier ones stored. The migration lock is
 * released once the last step returns, and stopping does nothing.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos;
using Oblatix.ManicTime.Common.Proxies.Interfaces;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal partial class MigrationStartupService : IStartupService
{
    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Nothing runs in the background, so stopping only returns an already completed task.
        return Task.FromResult(true);
    }

    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        // This one instance carries the shared state from each step to the next.
        var migrationInfo = new MigrationInfo();
        await LoadDocumentsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateDynamicSettings(migrationInfo, cancellationToken).ConfigureAwait(false);
        // The timelines are stored on the info object before MigrateTimelines runs.
        migrationInfo.Timelines = await ReadTimelinesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateTimelines(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateTagCombinationList(migrationInfo, cancellationToken).ConfigureAwait(false);
        // Timesheets read the timeline map in info, so these steps run after the timelines.
        await MigrateAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        // Reached only if every earlier step finished without throwing.
        MigrationInProgressLockManager.Release(true);
        return StartupServiceStartResult.Success;
    }

    /// <summary>
    /// Both keys sort ascending, and OrderBy is stable, so timelines that are equal on both keys
    /// keep their input order.
    /// </summary>
    private static IEnumerable<SourceTimeline> SortTimelines(IEnumerable<SourceTimeline> sourceTimelines)
    {
        // Application timelines come first, so the activity ids they record are mapped before
        // other timelines refer to them; otherwise timelines keep their source order.
        return sourceTimelines.OrderBy(DelegateCache.Instance.GetTimelineApplicationStatus).ThenBy(o => o.TimelineId);
    }

    private async Task LoadDocumentsAsync(CancellationToken cancellationToken)
    {
        using (Logger.BeginScope("Saving database settings in registry from database", null))
        {
            var databaseSettings = SourceReader.GetDatabaseSettings(cancellationToken);
            // When no settings are found, neither the data folder nor the environment document is
            // written.
            if (databaseSettings == null)
            {
                Logger.Warning("No data settings were found in database. Settings will not be initialized.");
                return;
            }

            if (!string.IsNullOrEmpty(databaseSettings.InstanceName))
            {
                var isDefaultDataFolder = databaseSettings.IsDefaultInstanceName;
                // IsDefaultInstanceName false always saves the folder, and true never does. Null
                // saves it only when the name differs from the default data folder.
                if (isDefaultDataFolder == false
                    || (!isDefaultDataFolder.HasValue && databaseSettings.InstanceName != Directories.Default.DataFolder))
                {
                    // Disposing the updater after SaveAsync ends the update.
                    using (var settingsUpdater = await globalAppSettings.BeginUpdate(cancellationToken).ConfigureAwait(false))
                    {
                        settingsUpdater.SetValue("DataFolder", databaseSettings.InstanceName);
                        await settingsUpdater.SaveAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            // Commit is reached only if the environment document was created without an exception.
            using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await targetCoreDatabase.CreateEnvironmentDocumentAsync(transaction, databaseSettings.DatabaseId, cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }
        }
    }
}
