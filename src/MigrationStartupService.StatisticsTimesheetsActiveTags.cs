/*
 * Copies statistics, timesheets and last-used tag state from SourceReader into the target stores,
 * as part of a partial startup service. MigrateAsync runs its five migration steps in a fixed
 * order, awaiting each before starting the next. Each step shown here opens a logging scope,
 * writes a console progress line, builds objects with a factory and then saves them. The same
 * cancellation token reaches every factory call and every save.
 */
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;
using Oblatix.ManicTime.Shared.StartupServices;
using System;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Steps run strictly in sequence, so an exception or cancellation in one step skips all later
    /// steps.
    /// </summary>
    private async Task MigrateAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        await MigrateRecentSearch(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateQuickbooksSettings(cancellationToken).ConfigureAwait(false);
        await MigrateStatisticsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateTimesheetsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateActiveTagsAsync(cancellationToken).ConfigureAwait(false);
    }

    private async Task MigrateStatisticsAsync(CancellationToken cancellationToken)
    {
        // The scope covers the factory call and every save, and it ends when the using block
        // exits, including on an exception.
        using (Logger.BeginScope(StringResolver.GetString(5250), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info(StringResolver.GetString(5267)));
            StatisticsGroupDto[] statistics = StatisticsGroupsFactory.Create(SourceReader, cancellationToken);
            // Groups are saved one at a time. If a save fails partway, the earlier groups stay
            // saved. An empty array saves nothing, but the progress line is still written.
            foreach (StatisticsGroupDto group in statistics)
            {
                await statisticsDatabase.SaveAsync(group, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    private async Task MigrateTimesheetsAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
    {
        using (Logger.BeginScope(StringResolver.GetString(5291), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info(StringResolver.GetString(5309)));
            // Unlike the statistics factory, this one also receives migrationInfo, which the same
            // caller also passes to MigrateRecentSearch.
            Timesheet[] timesheets = TimesheetsFactory.Create(SourceReader, migrationInfo, cancellationToken);
            foreach (Timesheet timesheet in timesheets)
            {
                await timesheetDatabase.SaveTimesheetAsync(timesheet, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    private async Task MigrateActiveTagsAsync(CancellationToken cancellationToken)
    {
        using (Logger.BeginScope(StringResolver.GetString(5461), null))
        {
            MigratorConsoleWriter.Write(new ConsoleEntry.Info(StringResolver.GetString(5478)));
            // Each of the four lookups is independent. A null result skips only that kind's
            // update, and the remaining lookups still run in order.
            LastActiveTagController lastActiveTagController = ActiveTagLookupFactory.Create(SourceReader, cancellationToken);
            if (lastActiveTagController != null)
            {
                await lastActiveTagDatabase.UpdateLastActiveTagControllerAsync(lastActiveTagController, cancellationToken).ConfigureAwait(false);
            }
            LastStopwatchTag lastStopwatchTag = StopwatchTagLookupFactory.Create(SourceReader, cancellationToken);
            if (lastStopwatchTag != null)
            {
                await lastActiveTagDatabase.UpdateLastStopwatchTagAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
            }
            LastTimerDurations lastTimerDurations = TimerDurationsLookupFactory.Create(SourceReader, cancellationToken);
            if (lastTimerDurations != null)
            {
                await lastActiveTagDatabase.UpdateLastTimerDurationsAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
            }
            LastPomodoroTag lastPomodoroTag = PomodoroTagLookupFactory.Create(SourceReader, cancellationToken);
            if (lastPomodoroTag != null)
            {
                await lastActiveTagDatabase.UpdateLastPomodoroTagAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
