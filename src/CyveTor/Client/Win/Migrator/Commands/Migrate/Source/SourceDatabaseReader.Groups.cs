/*
 * Reads tag source groups and folders from the source database, filtered by ids or names, and
 * yields them as SourceGroup and SourceFolder objects. Each method opens its own connection inside
 * a logging scope, builds an IN list and streams rows lazily, so the connection stays open until
 * enumeration finishes or the enumerator is disposed. Cancellation is checked once before the
 * query and again before each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.ManicTime.Common.Proxies.Interfaces.Logger;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		/// <summary>
		/// Ids are written straight into the SQL text as a comma-separated list, so ids 3 and 7
		/// give "GroupId in (3,7)".
		/// </summary>
		public IEnumerable<SourceGroup> GetGroups(CancellationToken cancellationToken, params int[] ids)
		{
			// Because the method is an iterator, the scope, connection and query start only on the
			// first MoveNext, not when GetGroups is called.
			using (Logger.BeginScope(StringResolver.GetString(277), null))
			using (var connection = OpenConnection(cancellationToken)) {
				cancellationToken.ThrowIfCancellationRequested();
				string sql = "select SourceId, SourceIdentifier, GroupId, Name, Pattern, Enabled, Condition, MinDuration, MinCount, AssignStartedAt, AssignEndedAt from tag_source_groups where GroupId in (" + string.Join(",", ids) + ")";
				// No parameters are bound here because the ids are already part of the SQL text.
				foreach (object[] row in CommandBuilder.Query(connection, sql, Array.Empty<KeyValuePair<string, object>>())) {
					cancellationToken.ThrowIfCancellationRequested();
					// Values are read by position, so the order of the select list must match
					// these index reads.
					yield return new SourceGroup(SourceSqlCeValueHelper.GetInt(row[0]), NullableValueConverter.Convert(row[1], null), SourceSqlCeValueHelper.GetInt(row[2]), row[3] as byte[], row[4] as byte[], SourceSqlCeValueHelper.GetNullableInt(row[5]), NullableValueConverter.Convert(row[6], null), NullableValueConverter.Convert(row[7], null), SourceSqlCeValueHelper.GetBoolean(row[8]), SourceSqlCeValueHelper.GetBoolean(row[9]));
				}
			}
		}

		public IEnumerable<SourceGroup> GetGroups(CancellationToken cancellationToken, params string[] names)
		{
			using (Logger.BeginScope(StringResolver.GetString(277), null))
			using (var connection = OpenConnection(cancellationToken)) {
				cancellationToken.ThrowIfCancellationRequested();
				// Each name gets its own numbered parameter, so ("A","B") becomes "Name in
				// (@name0,@name1)" with the values bound separately.
				KeyValuePair<string, object>[] parameters = names.Select((name, index) => new KeyValuePair<string, object>("@name" + index, name)).ToArray();
				string sql = "select SourceId, SourceIdentifier, GroupId, Name, Pattern, Enabled, Condition, MinDuration, MinCount, AssignStartedAt, AssignEndedAt from tag_source_groups where Name in (" + string.Join(",", parameters.Select(parameter => parameter.Key)) + ")";
				foreach (object[] row in CommandBuilder.Query(connection, sql, parameters)) {
					cancellationToken.ThrowIfCancellationRequested();
					yield return new SourceGroup(SourceSqlCeValueHelper.GetInt(row[0]), NullableValueConverter.Convert(row[1], null), SourceSqlCeValueHelper.GetInt(row[2]), row[3] as byte[], row[4] as byte[], SourceSqlCeValueHelper.GetNullableInt(row[5]), NullableValueConverter.Convert(row[6], null), NullableValueConverter.Convert(row[7], null), SourceSqlCeValueHelper.GetBoolean(row[8]), SourceSqlCeValueHelper.GetBoolean(row[9]));
				}
			}
		}

		public IEnumerable<SourceFolder> GetDocuments(CancellationToken cancellationToken, params string[] names)
		{
			using (Logger.BeginScope(StringResolver.GetString(91), null))
			using (var connection = OpenConnection(cancellationToken)) {
				cancellationToken.ThrowIfCancellationRequested();
				KeyValuePair<string, object>[] parameters = names.Select((name, index) => new KeyValuePair<string, object>("@name" + index, name)).ToArray();
				string sql = "select FolderCode, ParentFolderCode, Name, ParentPath from folders where Name in (" + string.Join(",", parameters.Select(parameter => parameter.Key)) + ")";
				foreach (object[] row in CommandBuilder.Query(connection, sql, parameters)) {
					cancellationToken.ThrowIfCancellationRequested();
					// Column 2 (Name) is passed before column 1 (ParentFolderCode), which follows
					// the constructor's argument order rather than the select order.
					yield return new SourceFolder(SourceSqlCeValueHelper.GetInt(row[0]), NullableValueConverter.Convert(row[2], null), SourceSqlCeValueHelper.GetInt(row[1]), NullableValueConverter.Convert(row[3], null));
				}
			}
		}
	}
}
