/*
 * Streams the rows of two statistics tables from the source SQL Server CE database as typed
 * records. Each method is an iterator, so nothing runs, not even opening the connection, until the
 * caller starts enumerating. The connection and the logger scope stay open until enumeration
 * finishes or the enumerator is disposed. Cancellation is checked before the query and again
 * before each row.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupStatisticsGroups(CancellationToken cancelToken)
        {
            using (Logger.BeginScope("GetGroupStatisticsGroups", null))
            {
                using (var connection = OpenConnection(cancelToken))
                {
                    cancelToken.ThrowIfCancellationRequested();
                    // Columns are read by position from SELECT *, so the mapping below depends on
                    // the table's column order.
                    var result = connection.Query(@"SELECT * FROM StatisticsGroups");

                    foreach (var row in result)
                    {
                        // A cancellation thrown here ends the enumeration, and the using blocks
                        // still dispose the connection and the logger scope.
                        cancelToken.ThrowIfCancellationRequested();
                        yield return new SourceDbGroupStatisticsGroup
                        {
                            GroupStatisticsGroupId = Convert.ToInt32(row[0]),
                            GroupStatisticsId = Convert.ToInt32(row[1]),
                            Name = Convert.ToString(row[2]),
                            Color = Convert.ToString(row[3]),
                        };
                    }
                }
            }
        }

        public IEnumerable<SourceDbStatistics> GetStatistics(CancellationToken cancelToken)
        {
            using (Logger.BeginScope("GetStatistics", null))
            {
                using (var connection = OpenConnection(cancelToken))
                {
                    cancelToken.ThrowIfCancellationRequested();
                    var result = connection.Query(@"SELECT * FROM Statistics");

                    foreach (var row in result)
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        // Only GroupId turns DBNull into null. Comment and Name become null
                        // through "as string", while a DBNull in any Convert.ToInt32 column throws
                        // InvalidCastException.
                        yield return new SourceDbStatistics
                        {
                            StatisticsId = Convert.ToInt32(row[0]),
                            Comment = row[1] as string,
                            TimelineTagId = Convert.ToInt32(row[2]),
                            GroupId = row[3] == DBNull.Value ? (int?)null : Convert.ToInt32(row[3]),
                            Name = row[4] as string,
                            StatisticsDefault = Convert.ToInt32(row[5]),
                            Color = Convert.ToInt32(row[6]),
                        };
                    }
                }
            }
        }
    }
}
