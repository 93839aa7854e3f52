/*
 * Copies tag-source instances and their combination lists, dynamic settings, recent searches and
 * QuickBooks settings from the source reader into the target databases, each inside its own logger
 * scope. Tag-source instances are saved first, and the IDs the database assigns are then used to
 * build the combination-list documents. Dynamic settings start as one new object that four steps
 * fill by reference before a single save. Recent searches and QuickBooks settings are skipped when
 * their mapper returns null.
 */
#region Standard Using Statements

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;

#endregion

internal partial class MigrationStartupService : IStartupService
{
    #region Non-Public Members

    private async Task MigrateTagCombinationList(MigrationInfo migrationInfo, CancellationToken cancelMigration)
    {
        using (Logger.BeginScope(StringResolver.GetString(5506), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info("Trying to get source tag combination list document"));
            var pairs = TagSourceHelper.CreateTagSourceInstanceDocuments(this.SourceReader, migrationInfo, cancelMigration);
            // Maps each pair's first item to the TagSourceInstanceId returned by saving that
            // pair's document. Dictionary.Add throws ArgumentException if two pairs share the same
            // first item.
            var tagIds = new Dictionary<int, int>();
            foreach (var pair in pairs)
            {
                tagIds.Add(pair.Item1, (await this.tagSourceInstanceDatabase.SaveAsync(pair.Item2, cancelMigration).ConfigureAwait(false)).TagSourceInstanceId);
            }

            // Runs only after every instance has been saved, so tagIds is complete when the cache
            // documents are built from it.
            var combinationListDtos = TagSourceHelper.CreateTagSourceInstanceCacheDocuments(this.SourceReader, tagIds, cancelMigration);
            foreach (var combinationListDto in combinationListDtos)
            {
                await this.tagCombinationListDatabase.SaveTagCombinationListAsync(combinationListDto, cancelMigration).ConfigureAwait(false);
            }
        }
    }

    private async Task MigrateDynamicSettings(MigrationInfo migrationInfo, CancellationToken cancelMigration)
    {
        using (Logger.BeginScope(StringResolver.GetString(5605), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info(StringResolver.GetString(5608)));
            var dynamicSettings = new DynamicSettings();
            // The same settings object is passed by ref through these steps in order, so each step
            // sees the changes of the ones before it.
            this.SyncServerSettings(migrationInfo, ref dynamicSettings, cancelMigration);
            this.SaveLastSourceRecordId(ref dynamicSettings, cancelMigration);
            this.ApplyPinnedTags(ref dynamicSettings, cancelMigration);
            this.ApplyTagShortcuts(ref dynamicSettings, cancelMigration);
            // Nothing is written until all four steps have returned, so the settings are saved
            // once, as a whole.
            await this.settingsDatabase.SaveDynamicSettings(dynamicSettings, cancelMigration).ConfigureAwait(false);
        }
    }

    private async Task MigrateRecentSearch(MigrationInfo migrationInfo, CancellationToken cancelMigration)
    {
        using (Logger.BeginScope(StringResolver.GetString(5501), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info("Trying to get source recent search document"));
            var recentSearches = RecentSearchesMapper.Map(this.SourceReader, migrationInfo, cancelMigration);
            // A null result means there is nothing to migrate, so the method returns without
            // writing. The using block still closes the logger scope.
            if (recentSearches == null)
            {
                return;
            }

            await this.recentSearchesDatabase.SaveRecentSearchesDocument(recentSearches, cancelMigration).ConfigureAwait(false);
        }
    }

    private async Task MigrateQuickbooksSettings(CancellationToken cancelMigration)
    {
        using (Logger.BeginScope(StringResolver.GetString(5421), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info("Trying to get source quickbooks settings document"));
            var settings = QuickBooksSettingsMapper.MapQuickBooksSettings(this.SourceReader, cancelMigration);
            // As with recent searches, a null mapping skips the save, and the scope is still
            // disposed.
            if (settings == null)
            {
                return;
            }

            await this.quickBooksSettingsDatabase.SaveQuickBooksSettingsDocument(settings, cancelMigration).ConfigureAwait(false);
        }
    }
    #endregion
}
