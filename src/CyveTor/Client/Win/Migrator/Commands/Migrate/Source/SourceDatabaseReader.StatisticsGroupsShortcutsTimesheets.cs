/*
 * Streams three kinds of records out of the source database for the migration: statistics groups,
 * tag shortcuts and timesheets. Statistics groups are mapped column by column, while tag shortcuts
 * and timesheets are each deserialized from a JSON document in the row's first column. Each method
 * opens its own logger scope and connection and keeps both open while the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Newtonsoft.Json;
using Shared.Storage.Sqlite;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Being an iterator, nothing here runs until the first MoveNext. The connection closes
        /// only when enumeration finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable<SourceDbStatisticsGroup> GetStatisticsGroups(CancellationToken cancellationToken)
        {
            using (Logger.BeginScope(SourceQueries.GetStatisticsGroupsScope, null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    // Columns are read by fixed position (0 id, 3 timeline, 4 name, 6 color, 12
                    // hidden, 14 order, 15 enabled, 16 parent), so the query's column order must
                    // stay in step with these indexes.
                    foreach (var statistics in connection.Query(SourceQueries.GetStatisticsGroups))
                    {
                        // Checking cancellation per row lets a long result stop between rows, not
                        // only before the connection opens.
                        cancellationToken.ThrowIfCancellationRequested();
                        yield return new SourceDbStatisticsGroup
                        {
                            StatisticsGroupId = Convert.ToInt32(statistics[0]),
                            Name = Convert.ToString(statistics[4], null),
                            TimelineId = Convert.ToInt32(statistics[3]),
                            Color = Convert.ToInt32(statistics[6]),
                            IsEnabled = Convert.ToBoolean(statistics[15]),
                            DisplayOrder = Convert.ToInt32(statistics[14]),
                            ParentId = Convert.ToInt32(statistics[16]),
                            IsHidden = Convert.ToBoolean(statistics[12])
                        };
                    }
                }
            }
        }

        #region Tag shortcut

        public IEnumerable<SourceTagShortcut> GetTagShortcuts(CancellationToken cancellationToken)
        {
            using (Logger.BeginScope(SourceQueries.GetTagShortcutScope, null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    foreach (var itemObjects in connection.Query(SourceQueries.GetTagShortcut))
                    {
                        // Column 0 holds the whole shortcut as JSON, read with the shared
                        // serializer settings. Cancellation is checked only before the connection
                        // opens, not per row.
                        yield return JsonConvert.DeserializeObject<SourceTagShortcut>(Convert.ToString(itemObjects[0], null), JsonSerializerSettings);
                    }
                }
            }
        }

        #endregion

        #region Timesheets

        public IEnumerable<SourceTimeSheet> GetTimeSheets(CancellationToken cancellationToken)
        {
            using (Logger.BeginScope(SourceQueries.GetTimeSheetsScope, null))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = OpenConnection(cancellationToken))
                {
                    foreach (var itemObjects in connection.Query(SourceQueries.GetTimeSheets))
                    {
                        // As with tag shortcuts, each row's first column is one JSON document.
                        yield return JsonConvert.DeserializeObject<SourceTimeSheet>(Convert.ToString(itemObjects[0], null), JsonSerializerSettings);
                    }
                }
            }
        }

        #endregion
    }
}
