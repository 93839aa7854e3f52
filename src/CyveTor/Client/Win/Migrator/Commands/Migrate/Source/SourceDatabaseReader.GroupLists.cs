/*
 * Streams one SourceGroupList per requested statistics group id from a SQL Server Compact
 * database. A path lookup keyed by group id is built in full first, then handed with each group id
 * to SourceGroupReader. Nothing runs until the caller enumerates the result.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using Oblatix.ManicTime.Common;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using Shared.Storage;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceGroupList> GetInterestingGroups(CancellationToken cancellationToken,
            int[] statisticsGroupIds)
        {
            // No ids give no groups; an empty IN list is not valid SQL.
            if (statisticsGroupIds.Length == 0)
            {
                yield break;
            }

            // Because this is an iterator, the connection opens on the first MoveNext and is
            // disposed when enumeration ends or the enumerator is disposed.
            using (SqlCeConnection connection = OpenConnection(cancellationToken))
            {
                Dictionary<int, int[]> pathDict;
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // The int ids are joined with commas, so {3,7} gives IN (3,7). The filter
                    // requires a.GroupId to be in the list, so the isnull key is always that
                    // GroupId.
                    string sqlPaths = @"SELECT DISTINCT isnull(a.GroupId, a.UserDefinedGroupId), gp.[ParentGroupId], gp.[Path]
FROM 
[ActivitiesView] a
INNER JOIN [tGroup_PathView] AS gp ON ( gp.[GroupId] = isnull(a.[GroupId], a.[UserDefinedGroupId]) )
WHERE
a.GroupId in (" + string.Join(",", statisticsGroupIds) + ")";

                    // Rows are grouped by group id, and each key maps to an array of its Path
                    // column values read as ints. A group with no joined activity gets no key.
                    pathDict = connection.Query(sqlPaths).Select(act => new
                    {
                        GroupId = SourceSqlCeValueHelper.GetInt(act[0]),
                        ParentGroupId = SourceSqlCeValueHelper.GetInt(act[1]),
                        ID = SourceSqlCeValueHelper.GetInt(act[2])
                    }).GroupBy(_ => _.GroupId).ToDictionary(_ => _.Key, _ => _.Select(p => p.ID).ToArray());
                }

                {
                    cancellationToken.ThrowIfCancellationRequested();

                    string sql = "SELECT DISTINCT ID, GroupType, UserId, PrivateFlag FROM GroupView WHERE id in (" +
                                 string.Join(",", statisticsGroupIds) + ")";

                    // Each row yields one list, and the check before each yield lets cancellation
                    // stop enumeration between rows.
                    foreach (object[] act in connection.Query(sql))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        yield return new SourceGroupList(
                            id: SourceSqlCeValueHelper.GetInt(act[0]),
                            type: SourceSqlCeValueHelper.GetInt(act[1]),
                            privateFlag: SourceSqlCeValueHelper.GetInt(act[3]),
                            groups: SourceGroupReader.ReadSourceGroupsForStatisticsGroups(pathDict, SourceSqlCeValueHelper.GetInt(act[0])));
                    }
                }
            }
        }
    }
}
