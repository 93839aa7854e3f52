/*
 * Reads a source database for a migration: it loads timelines, folders, groups, group lists and
 * activities, usage statistics, timesheet and tag-shortcut rows, and settings values stored as
 * JSON. Each public method opens its own connection through OpenConnection using the connection
 * string built once in the constructor. It then checks the cancellation token, runs one SQL query,
 * and either maps rows onto Source* types or deserializes a single Setting value. Methods that
 * return IEnumerable are iterators. Nothing in them runs, not even the cancellation check or
 * argument use, until the caller starts enumerating. Their connection stays open until enumeration
 * ends or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.ManicTime.Shared.Database;
using CyveTor.Client.Win.Migrator.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		/// <summary>
		/// Set only by the constructor and used by every OpenConnection call, so one instance can
		/// serve any number of independent queries.
		/// </summary>
		private readonly string connectionString;

		/// <summary>
		/// A null or empty password is passed on as String.Empty. Any other password is first
		/// transformed by GetMd5String with the "\x0" argument, and only that transformed value
		/// reaches the connection string, never the raw password.
		/// </summary>
		public SourceDatabaseReader(string databasePath, string databasePassword)
		{
			this.connectionString = DatabaseConnectionStringHelper.Create(
				SourceDatabaseDefaults.DatabaseTypeName,
				databasePath,
				SourceDatabaseDefaults.DatabaseUser,
				!String.IsNullOrEmpty(databasePassword) ? databasePassword.GetMd5String("\x0") : String.Empty);
		}

		/// <summary>
		/// Not an iterator, so it runs at once. It returns null when ExecuteScalar yields null, for
		/// example when no 'DatabaseSettings' row exists; otherwise it deserializes the stored JSON
		/// with the raw serializer settings.
		/// </summary>
		public SourceDatabaseSettings GetDatabaseSettings(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT Value
				FROM Setting
				WHERE Name='DatabaseSettings'";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var value = connection.ExecuteScalar<string>(sql);
				return value == null
					? null
					: JsonConvert.DeserializeObject<SourceDatabaseSettings>(value, JsonSerializerSettingsFactory.CreateRaw());
			}
		}

		/// <summary>
		/// Only non-deleted timelines are returned. The inner join on Folder also drops any
		/// timeline whose FolderId has no matching Folder row. Rows come in TimelineId order.
		/// </summary>
		public IEnumerable<SourceTimeline> GetTimelines(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT
					t.TimelineId,
					t.TimelineKey,
					t.FolderId,
					t.ShortName,
					t.Name,
					t.Significance,
					t.Description,
					t.CreateTime,
					t.UpdateTime
				FROM Timeline t
				INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
				WHERE t.IsDeleted=0
				ORDER BY t.TimelineId";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var data = connection
					.ExecuteList<SourceTimeline>(sql);
				// Because the using block sits inside an iterator, the connection is released only
				// after the last item is yielded or the caller disposes the enumerator early.
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Combines the timeline's own folder, labelled 'r', with folders attached through
		/// FolderLink, labelled 'a'. UNION removes only rows identical in every column. A folder
		/// that is both the timeline's own folder and linked to it therefore appears twice, once
		/// per Relation value. The result is sorted by the folder's Order column.
		/// </summary>
		public IEnumerable<SourceFolder> GetFolders(int timelineId, CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT
					f.FolderId,
					f.FolderKey,
					f.FolderType,
					f.Name,
					f.Significance,
					f.[Order],
					'r' AS Relation
				FROM [Folder] f
				INNER JOIN [Timeline] t ON (t.FolderId=f.FolderId)
				WHERE t.TimelineId=@timelineId
				UNION
				SELECT
					f.FolderId,
					f.FolderKey,
					f.FolderType,
					f.Name,
					f.Significance,
					f.[Order],
					'a' AS Relation
				FROM [Folder] f
				INNER JOIN [FolderLink] l ON (l.FolderId=f.FolderId)
				WHERE l.TimelineId=@timelineId
				ORDER BY [Order]
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var parameters = new Dictionary<string, object>
				{
					{"timelineId", timelineId}
				};
				// ToArray reads every row before the first yield, so all rows are read before the
				// caller handles the first one. The connection still stays open until the loop
				// below finishes.
				var data = connection
					.ExecuteList<SourceFolder>(sql, parameters)
					.ToArray();
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		public IEnumerable<SourceFolder> GetFolders(int[] folderIds, CancellationToken cancellationToken)
		{
			var parameters = new Dictionary<string, object>();
			var folderIdRelationNames = new List<string>();
			for(int index = 0; index < folderIds.Length; index++)
			{
				// FolderRelation.Key is matched against the key built from the id, not against the
				// raw id, so the helper's output format must match what is stored.
				parameters.Add("@folderIdRelation" + index, SourceFolderRelationKeyHelper.Create(folderIds[index]));
				folderIdRelationNames.Add("@folderIdRelation" + index);
			}
			// Only parameter names enter the SQL text; the values themselves stay in the
			// parameters dictionary.
			String folderIdRelationList = String.Join(",", folderIdRelationNames);
			// The recursive CTE starts at the matching FolderRelation rows and follows ParentId
			// links downward, so every descendant folder is included. The UNION adds one synthetic
			// '__root__' row, with FolderType 1, for each non-deleted timeline whose folder is in
			// that set.
			String sql = @"
				WITH RecursiveCTE AS (
				    SELECT
						n.FolderId,
						n.ParentId
				    FROM FolderRelation n
					WHERE n.[Key] IN (" + folderIdRelationList + @")
				UNION
				    SELECT
						nc.FolderId,
						nc.ParentId
				    FROM FolderRelation nc
				    INNER JOIN RecursiveCTE r ON r.FolderId=nc.ParentId
				)
				SELECT
					f.FolderId,
					f.FolderKey,
					f.FolderType,
					f.[Name],
					f.Significance,
					f.[Order],
					'' AS Relation
				FROM [Folder] f
				WHERE EXISTS (SELECT FolderId FROM RecursiveCTE WHERE RecursiveCTE.FolderId=f.FolderId)
				UNION
				SELECT
					t.FolderId,
					'__root__' AS FolderKey,
					1 AS FolderType,
					'' AS [Name],
					0 AS Significance,
					0 AS [Order],
					'' AS Relation
				FROM Timeline t
				WHERE t.IsDeleted=0 AND EXISTS (SELECT FolderId FROM RecursiveCTE WHERE RecursiveCTE.FolderId=t.FolderId)
				ORDER BY [Order]";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var data = connection
					.ExecuteList<SourceFolder>(sql, parameters)
					.ToArray();
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		public IEnumerable<SourceFolder> GetFolders(string[] folderKeys, CancellationToken cancellationToken)
		{
			var parameters = new Dictionary<string, object>();
			var folderKeyNames = new List<string>();
			for(int index = 0; index < folderKeys.Length; index++)
			{
				parameters.Add("@folderKey" + index, folderKeys[index]);
				folderKeyNames.Add("@folderKey" + index);
			}
			String folderKeyList = String.Join(",", folderKeyNames);
			String sql = @"
				WITH RecursiveCTE AS (
				    SELECT
						n.FolderId,
						n.ParentId
				    FROM FolderRelation n
					WHERE n.[Key] IN (" + folderKeyList + @")
				UNION
				    SELECT
						nc.FolderId,
						nc.ParentId
				    FROM FolderRelation nc
				    INNER JOIN RecursiveCTE r ON r.FolderId=nc.ParentId
				)
				SELECT
					f.FolderId,
					f.FolderKey,
					f.FolderType,
					f.[Name],
					f.Significance,
					f.[Order],
					'' AS Relation
				FROM [Folder] f
				WHERE EXISTS (SELECT FolderId FROM RecursiveCTE WHERE RecursiveCTE.FolderId=f.FolderId)
				UNION
				SELECT
					t.FolderId,
					'__root__' AS FolderKey,
					1 AS FolderType,
					'' AS [Name],
					0 AS Significance,
					0 AS [Order],
					'' AS Relation
				FROM Timeline t
				WHERE t.IsDeleted=0 AND EXISTS (SELECT FolderId FROM RecursiveCTE WHERE RecursiveCTE.FolderId=t.FolderId)
				ORDER BY [Order]";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				// Materialized before yielding, as in the other folder queries.
				var data = connection
					.ExecuteList<SourceFolder>(sql, parameters)
					.ToArray();
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// The ids are matched against GroupTreeId, not GroupId. SelectedGroups turns those tree
		/// rows into their GroupIds. SelectedGroupTrees then takes every tree row of those groups.
		/// The final filter keeps roots and rows whose parent is also in that set. Example: group 5
		/// has tree rows 10 (root), 11 (parent 10) and 12 (parent 99 in unselected group 6); rows
		/// 10 and 11 are returned and 12 is dropped.
		/// </summary>
		public IEnumerable<SourceGroup> GetGroups(int[] groupIds, CancellationToken cancellationToken)
		{
			const string sql = @"
				WITH SelectedGroups AS (
					SELECT GroupId
					FROM [GroupTree]
					WHERE GroupTreeId IN @groupIdList
				),
				SelectedGroupTrees AS (
					SELECT
						gt.GroupTreeId,
						gt.GroupKey,
						gt.GroupId,
						gt.TimelineId,
						gt.ListId,
						gt.TimelineAttributeType,
						gt.ParentId,
						gt.AllowBreaks,
						gt.MaximumBreakDuration,
						gt.OverlapsParent,
						gt.[Order],
						gt.GroupType,
						gt.Significance,
						gt.Configuration,
						gt.[Description]
					FROM [GroupTree] gt
					INNER JOIN SelectedGroups sg ON (sg.GroupId=gt.GroupId)
				)
				SELECT *
				FROM SelectedGroupTrees
				WHERE
					ParentId IS NULL
					OR ParentId IN (
						SELECT GroupTreeId
						FROM SelectedGroupTrees
					)
				ORDER BY GroupId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				// The whole array is bound to the single @groupIdList parameter used after IN.
				var parameters = new Dictionary<string, object>
				{
					{ "@groupIdList", groupIds }
				};
				var data = connection
					.ExecuteList<SourceGroup>(sql, parameters);
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Keys are first matched against GroupNode.NodeKey, and the resulting GroupNodeId values
		/// are then treated as GroupTreeId values. From there the group expansion and parent filter
		/// work exactly as in the id overload.
		/// </summary>
		public IEnumerable<SourceGroup> GetGroups(string[] groupKeys, CancellationToken cancellationToken)
		{
			const string sql = @"
				WITH SelectedGroupNodes AS (
					SELECT GroupNodeId
					FROM dbo.GroupNode
					WHERE NodeKey IN @groupKeyList
				),
				SelectedGroups AS (
					SELECT GroupId
					FROM GroupTree
					WHERE GroupTreeId IN (SELECT GroupNodeId FROM SelectedGroupNodes)
				),
				SelectedGroupTrees AS (
					SELECT
						gt.GroupTreeId,
						gt.GroupKey,
						gt.GroupId,
						gt.TimelineId,
						gt.ListId,
						gt.TimelineAttributeType,
						gt.ParentId,
						gt.AllowBreaks,
						gt.MaximumBreakDuration,
						gt.OverlapsParent,
						gt.[Order],
						gt.GroupType,
						gt.Significance,
						gt.Configuration,
						gt.[Description]
					FROM [GroupTree] gt
					INNER JOIN SelectedGroups sg ON (sg.GroupId=gt.GroupId)
				)
				SELECT *
				FROM SelectedGroupTrees
				WHERE
					ParentId IS NULL
					OR ParentId IN (
						SELECT GroupTreeId
						FROM SelectedGroupTrees
					)
				ORDER BY GroupId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var parameters = new Dictionary<string, object>
				{
					{ "@groupKeyList", groupKeys }
				};
				var data = connection
					.ExecuteList<SourceGroup>(sql, parameters);
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Only lists whose GroupListId is in the array are returned, ordered by their Order
		/// column, and the array is bound as one parameter.
		/// </summary>
		public IEnumerable<SourceGroupList> GetGroupLists(int[] groupListIds, CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT
					gl.GroupListId,
					gl.Key,
					gl.Name,
					gl.GroupId,
					gl.TimelineId,
					gl.ListType,
					gl.Options,
					gl.[Order]
				FROM [GroupList] gl
				WHERE GroupListId IN @groupListIds
				ORDER BY gl.[Order]
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var parameters = new Dictionary<string, object>
				{
					{ "@groupListIds", groupListIds }
				};
				var data = connection
					.ExecuteList<SourceGroupList>(sql, parameters);
				foreach(var item in data)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Runs at once, unlike the iterators. The int is interpolated straight into the SQL, which
		/// is only possible because an int renders as plain digits. The count includes every
		/// Activity row of the timeline, whatever its Deleted value.
		/// </summary>
		public int CountActivities(int timelineId, CancellationToken cancellationToken)
		{
			string sql = $@"
				SELECT COUNT(*)
				FROM Activity
				WHERE TimelineId={timelineId}";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				return connection
					.ExecuteScalar<int>(sql);
			}
		}

		/// <summary>
		/// The first branch returns the timeline's own activities and is capped at TOP 100000 rows.
		/// The second branch adds other timelines' activities from folders linked to the timeline
		/// through FolderLink. The combined result is ordered by StartTime.
		/// </summary>
		public IEnumerable<SourceActivity> GetActivities(int timelineId, CancellationToken cancellationToken)
		{
			// TimelineId<>@timelineId keeps the two branches disjoint. StartTime<EndTime in the
			// second branch drops linked activities with zero or negative length, so one starting
			// and ending at the same moment is skipped.
			const string sql = @"
				WITH ActiveCte AS (
					SELECT TOP 100000
						a.ActivityId,
						a.Key,
						a.TimelineId,
						a.FolderId,
						a.ActivityType,
						a.StartTime,
						a.EndTime,
						a.Text,
						a.Tag,
						a.Context,
						a.HasContext,
						a.Source,
						a.Deleted,
						a.ContentRevision,
						a.UpdateTime
					FROM Activity a
					WHERE TimelineId=@timelineId

					UNION

					SELECT
						a.ActivityId,
						a.Key,
						a.TimelineId,
						a.FolderId,
						a.ActivityType,
						a.StartTime,
						a.EndTime,
						a.Text,
						a.Tag,
						a.Context,
						a.HasContext,
						a.Source,
						a.Deleted,
						a.ContentRevision,
						a.UpdateTime
					FROM Activity a
					WHERE StartTime<a.EndTime AND TimelineId<>@timelineId AND FolderId IN (
						SELECT FolderId FROM FolderLink WHERE TimelineId=@timelineId
					)
				)
				SELECT *
				FROM ActiveCte
				ORDER BY StartTime
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				// The one @timelineId value is used by both branches and by the FolderLink
				// subquery.
				var parameters = new Dictionary<string, object>
				{
					{ "@timelineId", timelineId }
				};

				var activities = connection
					.ExecuteList<SourceActivity>(sql, parameters);

				foreach(var activity in activities)
				{
					yield return activity;
				}
			}
		}

		/// <summary>
		/// Runs no query. It returns normally only if OpenConnection succeeds with the stored
		/// credentials, and otherwise lets OpenConnection's exception propagate to the caller. It
		/// runs at once, since it is not an iterator.
		/// </summary>
		public void AssertPassword(CancellationToken cancellationToken)
		{
			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
			}
		}

		/// <summary>
		/// Yields one row per GroupTree row with a TimelineId, so a group with several such tree
		/// rows is reported several times. Per group it counts tree rows (CountPipelineUsed) and
		/// those with a parent (CountPipelineFiltered). CountDefinitionUsed is the child count of a
		/// non-root tree row of the group. CountActivityUsed counts distinct activities tied to the
		/// group through ActivityGroup, on timelines that have a folder. Example: group 3 has root
		/// A and child B, and B has 2 children, giving 2, 1, 2. ISNULL turns a group with no match
		/// in either CTE into 0.
		/// </summary>
		public IEnumerable<Statistics.SourceDbGroupStatistics> GetGroupStatistics(CancellationToken cancellationToken)
		{
			String sql = @"
				WITH GroupTreeChildCountCte AS (
					SELECT
						gt.GroupTreeId AS ParentGroupTreeId,
						MAX(gt.GroupTreeChildCount) AS GroupTreeOrDefinitionChildCount,
						MAX(gt.GroupId) AS GroupId,
						MAX(gt.TimelineId) AS TimelineId,
						MAX(gt.GroupKey) AS GroupKey,
						MAX(gt.GroupType) AS GroupType,
						MAX(gt.Significance) AS Significance
					FROM (
						SELECT
							gt.GroupKey,
							gt.GroupId,
							gt.TimelineId,
							gt.GroupType,
							gt.Significance,
							gt.GroupTreeId,
							gt.ParentId,
							gt.[Order],
							(
								SELECT COUNT(GroupTreeId)
								FROM GroupTree
								WHERE ParentId=gt.GroupTreeId
							) AS GroupTreeChildCount
						FROM GroupTree gt
					) gt
					WHERE gt.ParentId IS NOT NULL
					GROUP BY gt.GroupTreeId
				),
				ActivityChildCountCte AS (
					SELECT
						ag.GroupId,
						COUNT(DISTINCT a.ActivityId) AS TimelineActivityChildCount
					FROM (
						SELECT DISTINCT ActivityId, GroupId
						FROM dbo.ActivityGroup
					) ag
					INNER JOIN (
						SELECT
							a.ActivityId,
							a.FolderId,
							a.TimelineId,
							a.StartTime,
							a.EndTime
						FROM Activity a
						INNER JOIN [Timeline] t ON (a.TimelineId=t.TimelineId)
						INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
					) a ON (a.ActivityId=ag.ActivityId)
					INNER JOIN (
						SELECT
							gt.GroupKey,
							gt.GroupId,
							gt.TimelineId,
							gt.GroupType,
							gt.Significance,
							gt.GroupTreeId,
							gt.ParentId,
							gt.[Order]
						FROM GroupTree gt
						INNER JOIN [Timeline] t ON (gt.TimelineId=t.TimelineId)
						INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
					) gt ON (gt.GroupId=ag.GroupId)
					GROUP BY ag.GroupId
				)
				SELECT
					g.GroupId,
					g.TimelineId,
					g.GroupKey,
					g.GroupType,
					g.Significance,
					(
						SELECT COUNT(GroupTreeId)
						FROM GroupTree
						WHERE GroupId=g.GroupId
					) AS CountPipelineUsed,
					(
						SELECT COUNT(GroupTreeId)
						FROM GroupTree
						WHERE GroupId=g.GroupId AND ParentId IS NOT NULL
					) AS CountPipelineFiltered,
					ISNULL(gtcc.GroupTreeOrDefinitionChildCount, 0) AS CountDefinitionUsed,
					ISNULL(accc.TimelineActivityChildCount, 0) AS CountActivityUsed
				FROM (
					SELECT
						GroupKey,
						GroupId,
						TimelineId,
						GroupType,
						Significance
					FROM GroupTree
				) g
				LEFT JOIN GroupTreeChildCountCte gtcc ON (gtcc.GroupId=g.GroupId)
				LEFT JOIN ActivityChildCountCte accc ON (accc.GroupId=g.GroupId)
				WHERE g.TimelineId IS NOT NULL
				ORDER BY g.GroupId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				// The statistics type must expose properties matching these column aliases for the
				// mapping to fill them.
				var stats = connection
					.ExecuteList<Statistics.SourceDbGroupStatistics>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// Returns at most 20 timelines, busiest first, with Significance breaking ties; deleted
		/// timelines are not filtered out. RowCountTotal sums Job.RowCount and
		/// TimelineImport.ActivityTotal for the timeline's key. RowCountProcessed sums only rows
		/// whose State is not 0. Example: jobs 100 (State 0) and 40 (State 2) plus an import of 60
		/// (State 1) give processed 100 and total 200. UNION ALL keeps equal counts: two jobs of 50
		/// add up to 100, where UNION would collapse them to 50.
		/// </summary>
		public IEnumerable<Statistics.SourceDbTopStatistics> GetTopStatistics(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT TOP 20
					t.Significance,
					t.[Key] AS TimelineKey,
					t.CountActivityUsed,
					t.RowCountProcessed,
					t.RowCountTotal
				FROM (
					SELECT
						t.TimelineId,
						t.[Key],
						t.Significance,
						(
							SELECT COUNT(a.ActivityId)
							FROM Activity a
							INNER JOIN [Timeline] tl ON (a.TimelineId=tl.TimelineId)
							INNER JOIN [Folder] f ON (tl.FolderId=f.FolderId)
							WHERE f.FolderId=tl.FolderId AND tl.TimelineId=t.TimelineId
						) AS CountActivityUsed,
						(
							SELECT ISNULL(SUM(AffectedCount), 0)
							FROM (
								SELECT [RowCount] AS AffectedCount
								FROM Job
								INNER JOIN Timeline ON (Job.TimelineId=Timeline.TimelineId)
								INNER JOIN [Folder] f ON (Timeline.FolderId=f.FolderId)
								WHERE TimelineKey=t.[Key] AND [State]<>0

								UNION ALL

								SELECT ActivityTotal AS AffectedCount
								FROM TimelineImport
								INNER JOIN [Timeline] it ON (TimelineImport.TimelineId=it.TimelineId)
								INNER JOIN [Folder] f ON (it.FolderId=f.FolderId)
								WHERE TimelineKey=t.[Key] AND [State]<>0
							) x
						) AS RowCountProcessed,
						(
							SELECT ISNULL(SUM(AffectedCount), 0)
							FROM (
								SELECT [RowCount] AS AffectedCount
								FROM Job
								INNER JOIN Timeline ON (Job.TimelineId=Timeline.TimelineId)
								INNER JOIN [Folder] f ON (Timeline.FolderId=f.FolderId)
								WHERE TimelineKey=t.[Key]

								UNION ALL

								SELECT ActivityTotal AS AffectedCount
								FROM TimelineImport
								INNER JOIN [Timeline] it ON (TimelineImport.TimelineId=it.TimelineId)
								INNER JOIN [Folder] f ON (it.FolderId=f.FolderId)
								WHERE TimelineKey=t.[Key]
							) x
						) AS RowCountTotal
					FROM [Timeline] t
				) t
				ORDER BY CountActivityUsed DESC, Significance DESC
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var stats = connection
					.ExecuteList<Statistics.SourceDbTopStatistics>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// Collapses tree rows to one row per group and list combination, keeping the smallest
		/// Order. The inner joins drop groups without a GroupList, and tree rows without a timeline
		/// that has a folder. Example: group 4 in lists 1 and 2 with tree rows of Order 3 and 5
		/// yields two rows, both with Order 3.
		/// </summary>
		public IEnumerable<Statistics.SourceDbGroupStatisticsGroup> GetGroupStatisticsGroup(CancellationToken cancellationToken)
		{
			String sql = @"
				SELECT
					GroupId,
					TimelineId,
					GroupKey,
					GroupType,
					GroupListId,
					Significance,
					MIN([Order]) AS [Order]
				FROM
				(
					SELECT
						gt.[Order],
						gt.GroupKey,
						gt.GroupId,
						gt.TimelineId,
						gt.GroupType,
						gl.GroupListId,
						gt.Significance
					FROM GroupTree gt
					INNER JOIN GroupList gl ON (gt.GroupId=gl.GroupId)
					INNER JOIN [Timeline] t ON (gt.TimelineId=t.TimelineId)
					INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
				) s
				WHERE TimelineId IS NOT NULL
				GROUP BY
					GroupKey,
					GroupId,
					TimelineId,
					GroupType,
					GroupListId,
					Significance
				ORDER BY GroupId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var stats = connection
					.ExecuteList<Statistics.SourceDbGroupStatisticsGroup>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// A timeline counts as realtime when a SettingOverride row whose Name contains
		/// DataModel_Realtime has it as Instance. CountActivityRealtime sums activities of those
		/// timelines. CountActivity and CountActivityOther both sum the remaining timelines with
		/// the same filter. SUM over no rows is NULL, so with no realtime timelines
		/// CountActivityRealtime comes back NULL, not 0. The single-row aggregates are cross joined
		/// with db, giving one output row per db row.
		/// </summary>
		public IEnumerable<Statistics.SourceDbStatistics> GetStatisticsByColumns(CancellationToken cancellationToken)
		{
			const string sql = @"
				WITH GroupActInstance AS (
					SELECT Instance AS TimelineId
					FROM SettingOverride
					WHERE Name LIKE '%DataModel_Realtime%'
				),
				GroupActCountCte AS (
					SELECT
						t.TimelineId,
						COUNT(a.ActivityId) AS ActivityCount
					FROM Activity a
					INNER JOIN [Timeline] t ON (a.TimelineId=t.TimelineId)
					INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
					WHERE f.FolderId=t.FolderId
					GROUP BY t.TimelineId
				),
				ActivityCountCte AS (
					SELECT TimelineId, ActivityCount
					FROM GroupActCountCte
					WHERE TimelineId Not IN (SELECT TimelineId FROM GroupActInstance)
				),
				RealtimeActivityCountCte AS (
					SELECT TimelineId, ActivityCount
					FROM GroupActCountCte
					WHERE TimelineId IN (SELECT TimelineId FROM GroupActInstance)
				),
				ActivityCountCte2 AS (
					SELECT CAST(SUM(ActivityCount) AS INT) AS ActivityCount
					FROM ActivityCountCte
				),
				ActivityCountCte3 AS (
					SELECT CAST(SUM(ActivityCount) AS INT) AS ActivityCountRealtime
					FROM RealtimeActivityCountCte
				),
				ActivityCountCte4 AS (
					SELECT TimelineId, ActivityCount
					FROM GroupActCountCte
					WHERE TimelineId Not IN (SELECT TimelineId FROM GroupActInstance)
				),
				ActivityCountCte5 AS (
					SELECT CAST(SUM(ActivityCount) AS INT) AS ActivityCountOther
					FROM ActivityCountCte4
				),
				ProcessedCte AS (
					SELECT
						(
							SELECT ISNULL(SUM(AffectedCount), 0)
							FROM (
								SELECT [RowCount] AS AffectedCount
								FROM Job

								UNION ALL

								SELECT ActivityTotal AS AffectedCount
								FROM TimelineImport
							) x
						) AS CountProcessed
				),
				ProcessedCte2 AS (
					SELECT
						(
							SELECT ISNULL(SUM(AffectedCount), 0)
							FROM (
								SELECT [RowCount] AS AffectedCount
								FROM Job
								INNER JOIN Timeline ON (Job.TimelineId=Timeline.TimelineId)
								INNER JOIN [Folder] f ON (Timeline.FolderId=f.FolderId)
								WHERE TimelineId IN (SELECT TimelineId FROM GroupActInstance) AND [State]<>0

								UNION ALL

								SELECT ActivityTotal AS AffectedCount
								FROM TimelineImport
								INNER JOIN [Timeline] t ON (TimelineImport.TimelineId=t.TimelineId)
								INNER JOIN [Folder] f ON (t.FolderId=f.FolderId)
								WHERE TimelineId IN (SELECT TimelineId FROM GroupActInstance) AND [State]<>0
							) x
						) AS CountProcessed
				)
				SELECT
					[db].Version AS [Version],
					db.CreateTime AS CreateTime,
					db.UpdateTime AS UpdateTime,
					CAST(DATABASEPROPERTYEX(DB_NAME(), 'MaxSizeInBytes') AS BIGINT) AS CapacityInBytes,
					CAST(DATABASEPROPERTYEX(DB_NAME(), 'MaxSizeInBytes') AS BIGINT) -
						(SELECT convert(bigint, sum(size)*8.0*1024)
						FROM sys.master_files
						WHERE database_id = db_id()) AS RemainingCapacityInBytes,
					(SELECT SUM(convert(bigint, df.size) * 8.0 * 1024) FROM sys.database_files df) AS UsedCapacityInBytes,
					actCountCte2.ActivityCount AS CountActivity,
					actCountCte3.ActivityCountRealtime AS CountActivityRealtime,
					actCountCte5.ActivityCountOther AS CountActivityOther,
					tagCountCte.TagCount AS CountTag
				FROM ActivityCountCte2 actCountCte2, ActivityCountCte3 actCountCte3, ActivityCountCte5 actCountCte5, 
				(
					SELECT COUNT(*) AS TagCount
					FROM Tag tag
					INNER JOIN [Folder] f ON (tag.FolderId=f.FolderId)
					INNER JOIN [Timeline] t ON (t.FolderId=f.FolderId)
				) tagCountCte, db
			";

			// Sizes come from SQL Server's DATABASEPROPERTYEX and its file catalog views, where
			// size is counted in 8 KB pages. The query multiplies pages by 8.0*1024: 1280 pages
			// give 10,485,760 bytes.
			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var stats = connection
					.ExecuteList<Statistics.SourceDbStatistics>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// One row per GroupKey. TimelineTagCount is not correlated with the group, so every row
		/// carries the same count of tags whose folder belongs to a timeline. GroupPreset counts
		/// Group rows with that key whose DefaultConfiguration is not null, because COUNT of a
		/// column skips nulls.
		/// </summary>
		public IEnumerable<Statistics.SourceDbStatisticsGroup> GetStatisticsGroupsByColumns(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT
					MAX(gt.Significance) AS Significance,
					(
						SELECT COUNT(tag.TagId)
						FROM Tag tag
						INNER JOIN [Folder] f ON (tag.FolderId=f.FolderId)
						INNER JOIN [Timeline] t ON (t.FolderId=f.FolderId)
					) AS TimelineTagCount,
					COUNT(gt.GroupId) AS GroupCount,
					(
						SELECT COUNT(DefaultConfiguration)
						FROM dbo.[Group]
						WHERE [Key]=gt.GroupKey
					) AS GroupPreset
				FROM GroupTree gt
				GROUP BY gt.GroupKey
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				var stats = connection
					.ExecuteList<Statistics.SourceDbStatisticsGroup>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// One row per TimelineSetting row, in TimelineId order, with no join, so settings of any
		/// timeline are returned.
		/// </summary>
		public IEnumerable<Timesheets.SourceTimeSheet> GetTimesheets(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT TimelineId, LastActiveTimeSheetKey, BillingDaysTimeSheetKey, IsMonday
				FROM TimelineSetting
				ORDER BY TimelineId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var stats = connection
					.ExecuteList<Timesheets.SourceTimeSheet>(sql);

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// Returns every shortcut in ShortcutId order; the rows are read in full before the first
		/// one is yielded.
		/// </summary>
		public IEnumerable<TagShortcuts.SourceTagShortcut> GetTagShortcutsByColumns(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT ShortcutId, TagId, Shortcut
				FROM TagShortcut
				ORDER BY ShortcutId
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var stats = connection
					.ExecuteList<TagShortcuts.SourceTagShortcut>(sql)
					.ToArray();

				foreach(var stat in stats)
				{
					yield return stat;
				}
			}
		}

		/// <summary>
		/// Runs at once and returns an array, not an iterator. It returns null when the scalar read
		/// for the 'PinnedTags' setting is null. Otherwise it deserializes a wrapper document and
		/// hands back only its PinnedTags array.
		/// </summary>
		public PinnedTags.SourcePinnedTag[] GetPinnedTags(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT *
				FROM Setting
				WHERE Name='PinnedTags'
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var value = connection
					.ExecuteScalar<string>(sql);

				if(value == null)
				{
					return null;
				}

				var document = JsonConvert
					.DeserializeObject<PinnedTags.SourcePinnedTagsDocument>(value, JsonSerializerSettingsFactory.CreateRaw());

				return document.PinnedTags;
			}
		}

		/// <summary>
		/// Same read-then-deserialize pattern for the 'ActiveTagController_LastTag' setting; it
		/// returns null when no value is read.
		/// </summary>
		public ActiveTag.SourceLastActiveTagController GetLastActiveTagController(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT *
				FROM Setting
				WHERE Name='ActiveTagController_LastTag'
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var value = connection
					.ExecuteScalar<string>(sql);

				if(value == null)
				{
					return null;
				}

				return JsonConvert
					.DeserializeObject<ActiveTag.SourceLastActiveTagController>(value, JsonSerializerSettingsFactory.CreateRaw());
			}
		}

		/// <summary>
		/// Reads the 'ActiveTagController_StopwatchTag' setting the same way, returning null when
		/// no value is read.
		/// </summary>
		public ActiveTag.SourceLastStopwatchTag GetLastStopwatchTag(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT *
				FROM Setting
				WHERE Name='ActiveTagController_StopwatchTag'
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var value = connection
					.ExecuteScalar<string>(sql);

				if(value == null)
				{
					return null;
				}

				return JsonConvert
					.DeserializeObject<ActiveTag.SourceLastStopwatchTag>(value, JsonSerializerSettingsFactory.CreateRaw());
			}
		}

		/// <summary>
		/// Reads the 'ActiveTagController_TimerDurations' setting the same way, returning null when
		/// no value is read and the deserialized object otherwise.
		/// </summary>
		public ActiveTag.SourceLastTimerDurations GetLastTimerDurations(CancellationToken cancellationToken)
		{
			const string sql = @"
				SELECT *
				FROM Setting
				WHERE Name='ActiveTagController_TimerDurations'
			";

			using(var connection = this.OpenConnection(cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var value = connection
					.ExecuteScalar<string>(sql);

				if(value == null)
				{
					return null;
				}

				return JsonConvert
					.DeserializeObject<ActiveTag.SourceLastTimerDurations>(value, JsonSerializerSettingsFactory.CreateRaw());
			}
		}
	}
}
