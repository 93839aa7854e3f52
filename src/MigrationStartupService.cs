/*
 * Migrates data from a source database into a target SQLite store when the app starts. The
 * constructor opens both ends: a reader over the source file using the configured path and
 * password, and the target database through the provider. ReadTimelinesAsync walks the source
 * timelines in sorted order. It creates a target timeline and its view record for each one, each
 * timeline in its own transaction. ApplyTagShortcuts and ApplyPinnedTags read items through the
 * same source reader and fold them into a DynamicSettings value supplied by the caller.
 * ReadTimelinesAsync rewrites the caller's MigrationInfo for every timeline before that timeline's
 * view is created.
 */
using System;
using Oblatix.ManicTime.Shared;
using System.Linq;
using Shared.Storage.Sqlite;
using System.Collections.Generic;
using Shared.Storage.Databases.Sql;
using System.Runtime.CompilerServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Databases;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using Shared.Storage.QuickBooksSettings;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.Timesheets;
using Shared.Storage.AppSettings;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;

internal partial class MigrationStartupService : IStartupService
{
    private readonly TargetCoreDatabase      targetCoreDatabase;
    private readonly IDeviceInfoReader       deviceInfoReader;
    private readonly ISqlDatabase            sqlDatabase;
    private readonly ITimelineService        timelineService;
    private readonly IChangeLogEntityKeyIndexDatabase changeLogEntityKeyIndexDatabase;
    private readonly GlobalAppSettings globalAppSettings;
    private readonly ProgressReport progressReport;
    private readonly StatisticsDatabase statisticsDatabase;
    private readonly TimesheetDatabase timesheetDatabase;
    private readonly LastActiveTagDatabase lastActiveTagDatabase;
    private readonly RecentSearchesDatabase recentSearchesDatabase;
    private readonly QuickBooksSettingsDatabase quickBooksSettingsDatabase;
    private readonly SettingsDatabase settingsDatabase;
    private readonly TagSourceInstanceDatabase tagSourceInstanceDatabase;
    private readonly TagCombinationListDatabase tagCombinationListDatabase;
    private readonly IStringProtector      stringProtector;
    /// <summary>
    /// Built once in the constructor and shared by the timeline, tag shortcut and pinned tag reads,
    /// so all of them read the same source database.
    /// </summary>
    private readonly SourceDatabaseReader SourceReader;
    private const double CompletionPercent = 95D;

    /// <summary>
    /// Only the injected services are kept as fields. The configuration and the provider are used
    /// here to open the source reader and the target database, and are not stored.
    /// </summary>
    public MigrationStartupService(MigrateConfiguration migrateConfiguration,
                                                    SqliteSqlDatabaseProvider sqlDatabaseProvider,
                                                    TargetCoreDatabase       targetCoreDatabase,
                                                    IDeviceInfoReader        deviceInfoReader,
                                                    ITimelineService         timelineService,
                                                    IChangeLogEntityKeyIndexDatabase changeLogEntityKeyIndexDatabase,
                                                    GlobalAppSettings               globalAppSettings,
                                                    ProgressReport                        progressReport,
                                                    StatisticsDatabase statisticsDatabase,
                                                    TimesheetDatabase                          timesheetDatabase,
                                                    LastActiveTagDatabase                             lastActiveTagDatabase,
                                                    RecentSearchesDatabase                        recentSearchesDatabase,
                                                    QuickBooksSettingsDatabase            quickBooksSettingsDatabase,
                                                    SettingsDatabase                 settingsDatabase,
                                                    TagSourceInstanceDatabase                          tagSourceInstanceDatabase,
                                                    TagCombinationListDatabase                    tagCombinationListDatabase,
                                                    IStringProtector               stringProtector)
    {
        this.targetCoreDatabase                         = targetCoreDatabase;
        this.deviceInfoReader                         = deviceInfoReader;
        this.timelineService                         = timelineService;
        this.changeLogEntityKeyIndexDatabase                         = changeLogEntityKeyIndexDatabase;
        this.globalAppSettings                        = globalAppSettings;
        this.progressReport                            = progressReport;
        this.statisticsDatabase                     = statisticsDatabase;
        this.timesheetDatabase                         = timesheetDatabase;
        this.lastActiveTagDatabase                = lastActiveTagDatabase;
        this.recentSearchesDatabase                  = recentSearchesDatabase;
        this.quickBooksSettingsDatabase      = quickBooksSettingsDatabase;
        this.settingsDatabase           = settingsDatabase;
        this.tagSourceInstanceDatabase                 = tagSourceInstanceDatabase;
        this.tagCombinationListDatabase             = tagCombinationListDatabase;
        this.stringProtector                    = stringProtector;
        // The source is read with the path and password from the migration configuration, while
        // the target opened below uses no password.
        SourceReader         = new SourceDatabaseReader
        (
            migrateConfiguration.SourceDatabasePath,
            migrateConfiguration.DatabasePassword
        );
        // The target database is opened through the SQLite provider, using the connection string
        // the configuration step wrote into the global app settings; that store was created
        // without a password.
        sqlDatabase = sqlDatabaseProvider.Create
        (
            ConnectionStringHelper.WithPassword(
                (string)globalAppSettings.GetSnapshot()["DatabaseConnectionString"],
                string.Empty,
                null)
        );
    }

    /// <summary>
    /// Returns one triple per migrated timeline: the source timeline, the created target timeline,
    /// and the view record, which may be null. Skipped timelines produce no entry, so with 3 source
    /// timelines of which one fails plugin migration, the array holds 2 triples.
    /// </summary>
    private async Task<Tuple<SourceTimeline, Timeline, ViewTimeline>[]> ReadTimelinesAsync(MigrationInfo info, CancellationToken cancellationToken)
    {
        var timelines = new List<Tuple<SourceTimeline, Timeline, ViewTimeline>>();
        using (Logger.BeginScope("Migrating timelines", null))
        {
            // ToArray materializes the whole sorted sequence before the loop opens its first
            // transaction. SortTimelines decides the order in which target timelines are created.
            foreach (var sourceTimeline in SortTimelines(SourceReader.GetTimelines(cancellationToken)).ToArray())
            {
                // Checked once per timeline, so cancellation stops before the next one. Timelines
                // committed in earlier iterations stay in the target.
                cancellationToken.ThrowIfCancellationRequested();
                // A timeline whose plugin values cannot be migrated is left out.
                if (!TimelinePluginsHelper.MigrateTargetValues(sourceTimeline, Guid.NewGuid().ToString(), info, out var timelineKey, out var sourceAddress, out var schemaName, out var properties))
                {
                    continue;
                }

                // Each timeline gets its own transaction, so its timeline and view record are
                // committed together. Commit is reached only when both create calls return without
                // throwing.
                using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
                {
                    var timeline = await timelineService.CreateTimelineAsync(transaction, schemaName, cancellationToken).ConfigureAwait(false);
                    // The view record reads the change log key and properties of this timeline from info.
                    info.ChangeLogKey = timeline.FileName;
                    // A null property map becomes an empty dictionary, so view creation always
                    // gets a map. Both values overwrite whatever the previous timeline left in
                    // info.
                    info.TimelineProperties = properties ?? new Dictionary<string, object>();
                    var viewTimeline = await targetCoreDatabase.CreateViewTimelineAsync(transaction, sourceTimeline, timelineKey, sourceAddress, schemaName, info, cancellationToken).ConfigureAwait(false);
                    transaction.Commit();
                    // A null view is not added to info.ViewTimelines, but the triple is still
                    // returned with a null third item.
                    if (viewTimeline != null)
                    {
                        info.ViewTimelines.Add(viewTimeline);
                    }
                    timelines.Add(Tuple.Create(sourceTimeline, timeline, viewTimeline));
                }
            }
        }
        return timelines.ToArray();
    }

    /// <summary>
    /// DynamicSettings is passed by ref because With returns a new value that is assigned back. The
    /// caller sees the updated settings only when the reader returns at least one shortcut; an
    /// empty array leaves them unchanged.
    /// </summary>
    private void ApplyTagShortcuts(ref DynamicSettings dynamicSettings, 
                                                                  CancellationToken ct)
    {
        // The scope is disposed in finally, so the log scope closes even when reading throws or is
        // cancelled.
        IDisposable scope = Logger.BeginScope(StringResolver.GetString(5757), null);
        try
        {
            TagShortcut[] tagShortcuts = TagShortcutReader.Read(this.SourceReader, ct);
            if (tagShortcuts.Any())
            {
                dynamicSettings = dynamicSettings.With(StringResolver.GetString(5644), tagShortcuts);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as ApplyTagShortcuts, reading through the shared source reader and
    /// assigning the With result back through ref.
    /// </summary>
    private void ApplyPinnedTags(ref DynamicSettings dynamicSettings, 
                                                            CancellationToken ct)
    {
        IDisposable scope = Logger.BeginScope(StringResolver.GetString(5671), null);
        try
        {
            PinnedTag[] pinnedTags = PinnedTagReader.Read(this.SourceReader, ct);
            // The test here is only for null, unlike the Any check for shortcuts, so an empty
            // pinned tag array is still written into the settings.
            if (pinnedTags != null)
            {
                dynamicSettings = dynamicSettings.With(StringResolver.GetString(5672), pinnedTags);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }
    }
}
